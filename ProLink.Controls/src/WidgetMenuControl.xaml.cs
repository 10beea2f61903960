/*
 * Holds the context menu that WidgetMenuControl builds on each press.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace ProLink.Controls
{
    public partial class WidgetMenuControl
    {
        private ContextMenu _ContextMenu;
    }
}
