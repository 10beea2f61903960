/*
 * Reports whether the connected sensor type is one of a fixed set of codes. SensorType is
 * monitored only when the device configuration has a tag for it and the device does not report
 * IsHart; otherwise the flag stays false. Each update containing SensorType recomputes the flag,
 * and IsFeatureEnabled returns it for any name.
 */
using ProLink.Core.Client;
using System;
using ProLink.Core;

namespace GALRAVIO.Device
{
    public class IsValidSensor : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// Starts false and changes only when a SensorType value arrives.
        /// </summary>
        bool IsValidSensorConnected = false;
        #endregion Variable Members
        #region Properties
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Constructor of the IsValidSensor Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public IsValidSensor(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Runs the conditional registration once, during construction.
            Initialize();

        }
        #endregion Constructor

        #region Private Function

        /// <summary>
        /// Initialize method to initilaize features
        /// </summary>
        private void Initialize()
        {
           
            // Both conditions are evaluated only here, so a device that gains the tag or drops
            // IsHart later is not picked up.
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("SensorType") != null)
            {
                if (!_Device.IsFeatureEnabled("IsHart"))
                     AddMonitoredItem("SensorType", "FeatureKeyCode", true);
            }
        }
        #endregion Private Function

        #region Public Function

        /// <summary>
        /// IsFeatureEnabled public method
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            return IsValidSensorConnected;
        }

        #endregion Public Function

        #region EventHandling

        /// <summary>
        /// To add filters on the ItemValueCollection
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("SensorType"))
            {
                // Convert.ToUInt16 turns a null value into 0, which is not in the accepted set.
                ushort sensorType = Convert.ToUInt16(itemValueCollection["SensorType"].Value);
                // Fourteen codes are accepted. Example: 103 gives true and 104 gives false. Each
                // update replaces the previous result.
                IsValidSensorConnected = ((sensorType == 7) || (sensorType == 119) || (sensorType == 10) || (sensorType == 28) ||
                                          (sensorType == 80) || (sensorType == 81) || (sensorType == 82) || (sensorType == 83) ||
                                          (sensorType == 103) || (sensorType == 106) || (sensorType == 107) || (sensorType == 8) ||
                                          (sensorType == 129) || (sensorType == 131)
                                        );
            }
        }

        #endregion EventHandling
    }
}
