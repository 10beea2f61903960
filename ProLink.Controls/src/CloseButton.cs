using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// The close button of the inline popup views (the connection, simulation and offline screens): a button
    /// with the close mark; the views handle its Click.
    /// </summary>
    public class CloseButton : Button
    {
        public CloseButton()
        {
            Content = "\u2715";
            ToolTip = "Close";
        }
    }
}
