using System;
using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic Feature that is enabled when the transmitter mode is set
    /// </summary>
    public class IsTransmitterModeWithTemperatureSensor_8600D : FeatureBase, IFeature
    {
        #region IFeature properties
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>

        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion IFeature properties  

        /// <summary>
        /// Store Transmitter Mode to show Gas Density on Variable-1
        /// </summary>
        private bool isTransmitterMode;

        /// <summary>
        /// Initializes a new instance of the IsTransmitterModeWithTemperatureSensor_8600D class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsTransmitterModeWithTemperatureSensor_8600D(string value, ClientNDDADevice device)
                : base(value, device)
        {
            //Transmitter Mode is Enabled only when RTD Sensor is present in the IPT
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("TransmitterMode") != null)
            {
                // Reads the initial value before subscribing, so IsFeatureEnabled has an answer
                // before the first change event.
                Initialize();
                // Subscribing keeps the flag current after construction. No handler is attached if
                // the container is null.
                IValueContainer transmitterModeContainer = _Device.GetOrCreateValueContainer("TransmitterMode");
                if (transmitterModeContainer != null)
                {
                    transmitterModeContainer.ValueChanged += TransmitterModeContainer_ValueChanged;
                }
            }
        }

       
        /// <summary>
        /// Handles the ValueChanged event of the TransmitterModeContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="ValueChangedEventArgs"/> instance containing the event data.</param>
        private void TransmitterModeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null value keeps the previous state rather than clearing it.
            if (args.Value != null)
            {
                // Only value 1 means transmitter mode. Any other value clears the flag.
                if (Convert.ToUInt16(args.Value) == 1)
                {
                    isTransmitterMode = true;
                }
                else
                {
                    isTransmitterMode = false;
                }
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            object transmitterModeValue = null;
            ProLink.Core.StatusCode status = StatusCode.Good;
            // Prefers the value already read during load, and falls back to a direct device read
            // only if that value is missing.
            if ((_Device.DataSource.ReadonLoadValueResultCollection != null) &&
                        (_Device.DataSource.ReadonLoadValueResultCollection.Contains("TransmitterMode"))&&
                        (_Device.DataSource.ReadonLoadValueResultCollection["TransmitterMode"].Value != null))
            {
                transmitterModeValue = _Device.DataSource.ReadonLoadValueResultCollection["TransmitterMode"].Value;
            }
            else
            {
                status = _Device.Read("TransmitterMode", out transmitterModeValue);
            }
            // A failed read or a null value leaves the flag false.
            if (StatusCode.IsGood(status) && transmitterModeValue!=null)
            {
                // Uses Int16 here while the change handler uses UInt16. Both give the same result
                // for value 1.
                if (Convert.ToInt16(transmitterModeValue) == 1)
                {
                    isTransmitterMode = true;
                }
                else
                {
                    isTransmitterMode = false;
                }
            }
        }

        /// <summary>
        /// Determines whether the specified name is feature enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the transmitter mode is set</returns>
        public bool IsFeatureEnabled(string name)
        {
            return isTransmitterMode;
        }
    }
}
