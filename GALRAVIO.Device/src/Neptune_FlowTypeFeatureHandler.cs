using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace GALRAVIO.Device
{
    #region Neptune_FlowTypeFeatureHandler

    /// <summary>
    /// Neptune_FlowTypeFeatureHandler to handle the feature of the gas and liquid for Neptune need to handle it well..
    /// the reason to write the class individual rather than using old FlowTypeFeatureHandler is because
    /// the configuration register is readed when user selects the sensor, thus any modification to old
    /// FlowTypeFeatureHandler class would bring breaking issue for other device type, however for
    /// neptune we only need configuration register to be read when user selects the sensor as well, 
    /// so its better to have a new handler class for the some scenarios and do not break other project.
    /// </summary>
    public class Neptune_FlowTypeFeatureHandler : FeatureBase, IFeature
    {
        #region IFeature
        /// <summary>
        /// OldValueDic
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        /// <summary>
        /// CurrentValueDic
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion

        #region Variable Members
        /// <summary>
        /// featureEnabled
        /// </summary>
        private bool featureEnabled;
        /// <summary>
        /// sensorValue
        /// </summary>
        readonly string sensorValue = string.Empty;
        #endregion Variable Members
        #region Constructor
        /// <summary>
        /// Constructor of the Neptune_FlowTypeFeatureHandler Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public Neptune_FlowTypeFeatureHandler(string value, ClientNDDADevice device) : base(value, device)
        {
            // A null key leaves sensorValue empty, which makes CheckSensorFlowType do nothing and
            // keeps the last result.
            if (value != null)
            {
                sensorValue = value;
            }
        }
        #endregion Constructor
        #region Private Function

        /// <summary>
        /// Check Sensor FlowType
        /// </summary>
        private void CheckSensorFlowType()
        {
            // Works out gas or liquid flow for the sensor named by this handler's key, which may
            // differ from the sensor the device currently points at.
            if (!string.IsNullOrWhiteSpace(sensorValue))
            {
                string sensorIndex = string.Empty;
                bool flag = false;
                // just for the SP / Offline / Simulation mode flow, we need to get the current device sensor index and then set it back when after we read the config parameter.
                if (_Device.IsFeatureEnabled("IsServicePort") || _Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                    // In these modes the sensor index is switched through SensorIndexSP, read
                    // from, and switched back.
                    sensorIndex = "SensorIndexSP";
                    flag = true;
                }
                else if (_Device.Identity.sensorIndex != value)
                {
                    // On a live link to another sensor the register is read once from the other
                    // sensor's address, without changing the selected sensor.
                    ItemCollection registers = new ItemCollection();
                    ItemValueResultCollection results = null;
                    DiagnosticInfoCollection diags = null;
                    Item item = new Item("EnableGasStdVolCalcs");
                    registers.Add(item);
                    StatusCode statusCode = _Device.Read(new OperationContext(), registers, out results, out diags, (int)_Device.Identity.OthrSensorAddress);
                    // A failed read keeps the previous featureEnabled value.
                    if (StatusCode.IsGood(statusCode))
                    {
                        featureEnabled = Convert.ToBoolean(results[0].Value);
                    }
                    return;
                }
                else
                {
                    // On the live link when the key already matches the current sensor; no write
                    // happens below because the indexes are equal.
                    sensorIndex = "SensorIndexRTU";
                }
                if (!string.IsNullOrWhiteSpace(sensorIndex))
                {
                    string curSensorIndex = _Device.Identity.sensorIndex;
                    if (sensorValue != curSensorIndex)
                    {
                        if (flag)
                        {
                            _Device.Write(sensorIndex, sensorValue);
                        }
                        else
                        {
                            // This false is overwritten by the read just below, so it never
                            // reaches the caller.
                            featureEnabled = false;
                        }
                    }
                    // Must run after the index switch above so the value belongs to the sensor
                    // being asked about.
                    bool enableGasStdVolCalcs = _Device.ReadValue<bool>("EnableGasStdVolCalcs");
                    featureEnabled = enableGasStdVolCalcs;
                    // Restores the index saved before the switch so the device is left on its
                    // original sensor.
                    if ((sensorValue != curSensorIndex) && (flag))
                    {
                        _Device.Write(sensorIndex, curSensorIndex);
                    }
                }
            }
        }

        #endregion Private Function
        #region IFeature Members
        /// <summary>
        /// Method which enables/disable features according to the current configuration
        /// </summary>
        /// <param name="name">Tagname</param>
        /// <returns>True if the feature is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Each call may read registers and, in service port, simulation or offline mode, write
            // the sensor index twice.
            CheckSensorFlowType();
            // Substring matching: any tag containing "Gas" or "Liquid" qualifies, unlike
            // FlowTypeFeatureHandler which needs exact names.
            if (name.Contains("Gas") && featureEnabled)
            {
                return true;
            }
            else if (name.Contains("Liquid") && !featureEnabled)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
    #endregion Neptune_FlowTypeFeatureHandler
}
