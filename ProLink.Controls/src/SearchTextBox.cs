using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// The text box the search controls type their search text into.
    /// </summary>
    public class SearchTextBox : TextBox
    {
    }
}
