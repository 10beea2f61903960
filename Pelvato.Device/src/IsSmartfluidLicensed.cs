using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Number of features are detected using tag MV108
    /// This class handles feature based on MV108
    /// so that the widget and widget items can be enabled or disabled
    /// </summary>
	public class IsSmartfluidLicensed : FeatureBase, IFeature
	{

        /// <summary>
        /// Last licence bit field read from license_state_0; stays 0 until a value arrives, which
        /// disables the licence bit test.
        /// </summary>
        private ushort featureKeyCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsSmartfluidLicensed"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsSmartfluidLicensed(string value, ClientNDDADevice device)
			: base(value, device)
		{
            Initialize();
		}

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            //Response Code 2 or 3
            AddMonitoredItemforRF("license_state_0", "license_state_0", true);
        }
		/// <summary>
		/// Updates the cached licence bits when license_state_0 changes; a value that does not
		/// parse leaves featureKeyCode at 0.
		/// </summary>
		protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
		{
            //Response Code 2 or 3

            base.OnMonitoredItemValueChanged(itemValueCollection);
            if (itemValueCollection.Contains("license_state_0")
                && itemValueCollection["license_state_0"].Value != null)
            {
                ushort.TryParse(itemValueCollection["license_state_0"].Value.ToString(), out featureKeyCode);
            }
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
            if (_Device != null)
            {
                // Bit 0 of the licence field enables the feature.
                if ((featureKeyCode & 1) != 0)
                {
                    return true;
                }
                // Simulated and offline connections are always treated as licensed, since no
                // licence value can be read from a device.
                if (_Device.Identity.ConnectionType.Contains("simulation") || _Device.Identity.ConnectionType.Contains("offline"))
                {
                    return true;
                }
            }

            return false;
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
