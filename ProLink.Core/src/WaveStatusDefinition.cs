/*
 * Extends the image-over-text control with a statusInfo string and an isLabel flag. The setter of
 * IsLabel also records that the flag was given, so readers can tell an explicit false from a
 * missing attribute.
 */
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [System.Serializable]
    public class WaveStatusDefinition : WaveImageOverTextControlDefinition
    {
        #region Attribute

        /// <summary>
        /// _statusInfo starts null and _isLabel starts false.
        /// </summary>
        private string _statusInfo;
        private bool _isLabel;

        [ConfigXMLField("statusInfo")]
        public string StatusInfo
        {
            get { return _statusInfo; }
            set { _statusInfo = value; }
        }
        [ConfigXMLField("isLabel")]
        public bool IsLabel
        {
            get { return _isLabel; }
            // Any call to this setter sets IsLabelMentioned, even a call with false. Reading
            // IsLabel does not set it, and nothing in this class sets it back to false.
            set { IsLabelMentioned = true; _isLabel = value; }
        }

        /// <summary>
        /// Used to determine whether is label option is set 
        /// or not.
        /// </summary>
        public bool IsLabelMentioned { get; set; }
        #endregion  Attribute
    }
}
