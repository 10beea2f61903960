using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for progress bar control
    /// </summary>
    [Serializable]
    public class ProgressBarDefinition : ControlDefinition
    {
        /// <summary>
        /// Alignment is kept as written; null when the attribute is absent.
        /// </summary>
        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment { get; set; }
    }
}
