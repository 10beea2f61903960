/*
 * Define the status group widget, which adds nothing to WidgetDefinition, and the single status
 * entry. StatusDefinition derives from AlertDefinition but declares its own Resolution,
 * AcknowledgeItemName, SeverityItemName, ActiveItemName and Code with separate backing fields.
 * These hide the inherited members rather than share them.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [System.Serializable]
    public class StatusGroupDefinition : WidgetDefinition { }

    [System.Serializable]
    public class StatusDefinition : AlertDefinition
    {
        #region Attributes 

        /// <summary>
        /// These fields are separate from AlertDefinition's. A value set through a StatusDefinition
        /// reference is not seen through an AlertDefinition reference to the same object, and the
        /// reverse holds as well. Both start empty.
        /// </summary>
        private string _resolution = string.Empty;
        private string _acknowledgeItemName = string.Empty;
        private string _severityItemName = string.Empty;
        private string _activeItemName = string.Empty;
        private string _code = string.Empty;


        [ConfigXMLField("resolution")]
        public string Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        [ConfigXMLField("acknowledgeItem")]
        public string AcknowledgeItemName
        {
            get { return _acknowledgeItemName; }
            set { _acknowledgeItemName = value; }
        }

        [ConfigXMLField("severityItem")]
        public string SeverityItemName
        {
            get { return _severityItemName; }
            set { _severityItemName = value; }
        }

        [ConfigXMLField("activeItem")]
        public string ActiveItemName
        {
            get { return _activeItemName; }
            set { _activeItemName = value; }
        } 

         /// <summary>
        /// Alert Code for status
        /// </summary>
         [ConfigXMLField("code")]
         public string Code
         {
             get { return _code; }
             set { _code = value; }
         }
        #endregion
    }
}
