using ProLink.DataEntityLibrary;

namespace ProLink.DataEntityLibrary
{
    /// <summary>
    /// This class act as a super class to all the data base tables
    /// </summary>
    public class BaseTable
    {
    }
}
