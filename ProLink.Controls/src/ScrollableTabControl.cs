using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// The widget tab control; its tab strip scrolls when the tabs do not fit.
    /// </summary>
    public class ScrollableTabControl : TabControl
    {
    }
}
