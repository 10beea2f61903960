using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace Pelvato.Device
{
    /// <summary>
    /// Based on this item status, possible to enable or disable the RFCW widget open at device disconnect
    /// </summary>
    public class RFCWWidgetLaunchFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RFCWWidgetLaunchFeature"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public RFCWWidgetLaunchFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if [is feature enabled] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            {
                // Reads the commissioning wizard launch setting; the feature name argument is not
                // used.
                CWSettings RFCWactivateAtFlowConDeSettings = _Device.Settings.GetCommissioningWizardSettings("CWDefaultLaunch");
                // A missing setting means the wizard is not launched by default.
                if (RFCWactivateAtFlowConDeSettings == null) return false;
                return RFCWactivateAtFlowConDeSettings.IsCWDefaultLaunch;
                
            }
        }

        #region IFeature Members

        /// <summary>
        /// Gets or sets the old value DIC.
        /// </summary>
        /// <value>
        /// The old value DIC.
        /// </value>
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the current value DIC.
        /// </summary>
        /// <value>
        /// The current value DIC.
        /// </value>
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }

        #endregion
    }
}
