using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for the ProLinkLabelAssignment widget
    /// </summary>
    [Serializable]
    public class ProLinkLabelAssignmentDefinition : WidgetDefinition
    {
        /// <summary>
        /// Sets TypeOf to "LineText" for this widget.
        /// </summary>
        public ProLinkLabelAssignmentDefinition()
            : base()
        {
            TypeOf = "LineText";
        }
    }
}
