using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// A Row contained in a Table
    /// </summary>
    [Serializable]
    public class TableRowDefinition : RowDefinition
    {
       
    }
}
