using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// The text box of the trend and logging screens (interval, file name).
    /// </summary>
    public class ProTextBox : TextBox
    {
    }
}
