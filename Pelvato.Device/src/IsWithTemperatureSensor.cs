using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Reports whether the transmitter runs with an RTD temperature sensor, from the monitored
    /// TransmitterMode value.
    /// </summary>
    public class IsWithTemperatureSensor : FeatureBase, IFeature
    {
        private int transmitterMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsWithTemperatureSensor"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsWithTemperatureSensor(string value, ClientNDDADevice device)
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
            AddMonitoredItemforRF("TransmitterMode", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            //Response Code 2 or 3
            base.OnMonitoredItemValueChanged(itemValueCollection);
            if (itemValueCollection.Contains("TransmitterMode")
                && itemValueCollection["TransmitterMode"].Value != null)
            {
                // A failed parse resets transmitterMode to 0, and the feature is then enabled only
                // if 0 equals With_RTD.
                int.TryParse(itemValueCollection["TransmitterMode"].Value.ToString(), out transmitterMode);
            }
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// true if transmitter mode is With RTD
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            return transmitterMode == (int)TemperatureMode.With_RTD;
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
