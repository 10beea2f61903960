using System;
using System.Collections.Generic;
using log4net;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Enable condition that is true while the device does not report a sensor failure; the state
    /// is re-read from the device on every check.
    /// </summary>
    public class IsSensorConnected : FeatureBase, IFeature
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(IsSensorConnected));
        private bool SensorCon;

        /// <summary>
        /// This represents the old value of the feature
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// This represents the current value of the feature 
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Constructor for IsSensorConnected.
        /// </summary>
        /// <param name="value">The enable condition in config xml file.</param>
        public IsSensorConnected(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Initialize repeats this read, so construction performs two device reads.
            SensorExist();
            Initialize();
        }
        private bool SensorExist()
        {
            Object deviceValue;
            bool deviceBoolValue = false;
            // The device tag reports sensor failure, so its meaning is inverted: true here means
            // the sensor is not connected.
            StatusCode result = _Device.Read("3_SensorFailure", out deviceValue);//Read from device
            // A failed read or a null value leaves the flag false, so an unreadable device is
            // reported as connected.
            if (StatusCode.IsGood(result))
            {
                if (deviceValue != null)
                {
                    deviceBoolValue = Convert.ToBoolean(deviceValue);
                }
            }
            if (deviceBoolValue == true)
            {
                this.SensorCon = false;
            }
            else
            {
                this.SensorCon = true;
            }
            return SensorCon;
        }
        /// <summary>
        /// This method will initialize the current object.
        /// </summary>
        private void Initialize()
        {
            SensorExist();
        }
        /// <summary>
        /// This method returns a boolean value indicating if feature is enabled or disabled, whenever, 
        /// it is call from condition manager.
        /// </summary>
        /// <param name="name">The name of the feature.</param>
        /// <returns>True,If the feature is enabled else false.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Re-read on each call so the result follows the live device rather than the value
            // seen at construction.
            SensorExist();

            return this.SensorCon;
        }
    }
}
