/*
 * Widget configuration for an alert group that binds image sources for the active, inactive and
 * several status states, plus a showAck value, from XML attributes. The error, advisory and
 * maintenance images start with fixed default names. The check-function and out-of-specification
 * images start empty, and the active and inactive sources have no initializer, so they stay null
 * until assigned.
 */
using System;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// alert widget defintion. this file defines 
    /// alert onfiguration.
    /// </summary>
    [Serializable]
    public class MCAlertGroupDefinition : WidgetDefinition
    {
        [ConfigXMLField("activeImageSource")]
        public string ActiveImageSource { get; set; }

        [ConfigXMLField("inActiveImageSource")]
        public string InActiveImageSource { get; set; }

        /// <summary>
        /// Default image name that is kept when no errorStatusImageSource value is assigned.
        /// </summary>
        private string _ErrorStatusImageSource = "DeviceStatusFault";

        [ConfigXMLField("errorStatusImageSource")]
        public string ErrorStatusImageSource {
            get { return this._ErrorStatusImageSource; }
            set { this._ErrorStatusImageSource = value; }
        }

        private string _AdvisoryImageSource = "Advisory";

        [ConfigXMLField("advisoryImageSource")]
        public string AdvisoryImageSource {
            get { return this._AdvisoryImageSource; }
            set { this._AdvisoryImageSource = value; }
        }

        /// <summary>
        /// Empty by default, unlike the error, advisory and maintenance images, so no
        /// check-function image is named unless one is assigned.
        /// </summary>
        private string _CheckFunctionImageSource = String.Empty;

        [ConfigXMLField("checkFunctionImageSource")]
        public string CheckFunctionImageSource {
            get { return this._CheckFunctionImageSource; }
            set { this._CheckFunctionImageSource = value; }
        }

        private string _MaintenanceImageSource = "DeviceStatusMaintenance";

        [ConfigXMLField("maintenanceImageSource")]
        public string MaintenanceImageSource {
            get { return this._MaintenanceImageSource; }
            set { this._MaintenanceImageSource = value; }
        }

        private string _OutOfSpecificationImageSource = String.Empty;

        [ConfigXMLField("outOfSpecificationImageSource")]
        public string OutOfSpecificationImageSource {
            get { return this._OutOfSpecificationImageSource; }
            set { this._OutOfSpecificationImageSource = value; }
        }

	    /// <summary>
	    /// Held as a string rather than a bool, and empty unless assigned.
	    /// </summary>
	    private string _ShowAck = String.Empty;

	    [ConfigXMLField("showAck")]
	    public string ShowAck {
		    get { return this._ShowAck; }
		    set { this._ShowAck = value; }
	    }

    }
	
}
