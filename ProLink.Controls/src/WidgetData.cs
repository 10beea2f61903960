using ProLink.Core;
using ProLink.UI;
using System.Linq;

namespace ProLink.Controls
{
    /// <summary>
    /// Groups the launch widget definition, the widget definition it refers to, and the widget
    /// instance launched from it, so the three can be passed around together.
    /// </summary>
    class WidgetData
    {
        /// <summary>
        /// Gets or sets the launch widget definition.
        /// </summary>
        internal LaunchWidgetDefinition LaunchWidgetDef { get; set; }

        /// <summary>
        /// Gets or sets the widget definition associated with a launch widget.
        /// </summary>
        internal WidgetDefinition WidgetDef { get; set; }

        /// <summary>
        /// Gets or sets the widget that is launched from a launch widget.
        /// </summary>
        internal IWidget Widget { get; set; }
    }
}
