/*
 * A control definition holding a ControlType string and a HorizontalAlignment setting stored in a
 * backing field.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Definition  Class for PVControl
    /// </summary>
    [Serializable]
    public class PVAssignmentDefinition : ControlDefinition
    {
        /// <summary>
        /// Gets or sets Control Type
        /// </summary>
        [ConfigXMLField("controltype")]
        public string ControlType { get; set; }

        /// <summary>
        /// Here horizontal alignment is a bool defaulting to false, unlike the string alignment in
        /// ButtonDefinition and ProgressBarDefinition.
        /// </summary>
        private bool _horizontalAlignment;
        [ConfigXMLField("horizontalAlignment")]
        public bool HorizontalAlignment 
        { 
            get
            {
                return _horizontalAlignment;
            }
            set
            {
                _horizontalAlignment = value;
            }
        }
    }
}
