/*
 * Hold the image names an alert group widget uses for each alert state, each tied to an XML
 * attribute by ConfigXMLField. Error, advisory and maintenance start with built-in image names,
 * check-function and out-of-specification start empty, and the active and inactive images start
 * null. A value from configuration replaces the default, and a missing attribute keeps it.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [System.Serializable]
    public class AlertGroupDefinition : WidgetDefinition
    {
        /// <summary>
        /// Initializers act as defaults: a configuration that leaves out errorStatusImageSource,
        /// advisoryImageSource or maintenanceImageSource still gets these image names.
        /// </summary>
        private string _ErrorStatusImageSource = "DeviceStatusFault";
        private string _AdvisoryImageSource = "Advisory";
        /// <summary>
        /// Empty by default, so with no checkFunctionImageSource attribute this state has no image
        /// name. The out-of-specification field below works the same way.
        /// </summary>
        private string _CheckFunctionImageSource = string.Empty;
        private string _MaintenanceImageSource = "DeviceStatusMaintenance";
        private string _OutOfSpecificationImageSource = string.Empty;

        #region Attributes
        /// <summary>
        /// Auto-properties with no initializer, so ActiveImageSource and InActiveImageSource stay
        /// null until configured.
        /// </summary>
        [ConfigXMLField("activeImageSource")]
        public string ActiveImageSource
        {
            get;
            set;
        }

        [ConfigXMLField("inActiveImageSource")]
        public string InActiveImageSource
        {
            get;
            set;
        }

        /// <summary>
        /// error status image source.
        /// </summary>
        [ConfigXMLField("errorStatusImageSource")]
        public string ErrorStatusImageSource
        {
            get { return _ErrorStatusImageSource; }
            set { _ErrorStatusImageSource = value; }
        }

        /// <summary>
        /// advisory image source.
        /// </summary>
        [ConfigXMLField("advisoryImageSource")]
        public string AdvisoryImageSource
        {
            get { return _AdvisoryImageSource; }
            set { _AdvisoryImageSource = value; }
        }

        /// <summary>
        /// checkFunction image source.
        /// </summary>
        [ConfigXMLField("checkFunctionImageSource")]
        public string CheckFunctionImageSource
        {
            get { return _CheckFunctionImageSource; }
            set { _CheckFunctionImageSource = value; }
        }

        /// <summary>
        /// maintenance image source.
        /// </summary>
        [ConfigXMLField("maintenanceImageSource")]
        public string MaintenanceImageSource
        {
            get { return _MaintenanceImageSource; }
            set { _MaintenanceImageSource = value; }
        }

        /// <summary>
        /// outOfSpecification image source.
        /// </summary>
        [ConfigXMLField("outOfSpecificationImageSource")]
        public string OutOfSpecificationImageSource
        {
            get { return _OutOfSpecificationImageSource; }
            set { _OutOfSpecificationImageSource = value; }
        }
        #endregion
    }
}
