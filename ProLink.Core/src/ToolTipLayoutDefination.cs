/*
 * A stack layout definition that adds ToolTipText and TooltipPosition strings under the
 * toolTipText and tooltipPosition keys, with no defaults or validation here.
 */
#region Imports
using System;
using ProLink.Core.Configuration;
#endregion

namespace ProLink.Core
{
    [Serializable]
    public class ToolTipLayoutDefination : StackLayoutDefinition
    {
        public ToolTipLayoutDefination()
        {
           
        }

        #region Public Variables
        [ConfigXMLField("toolTipText")]
        public string ToolTipText { get; set; }

        [ConfigXMLField("tooltipPosition")]
        public string TooltipPosition { get; set; }
        #endregion
    }
}
