using System;
using System.Collections.Generic;
using log4net;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    public class PulseOutputModeFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// Common log to trace the exceptions/information which will be logged and used for future analysis.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(IsTBREnabled));
        /// <summary>
        /// Pulse output mode value.
        /// </summary>
        private int _pulseValue;

        /// <summary>
        /// This represents the old value of the feature
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// This represents the current value of the feature 
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Constructor for PulseOutputModeFeature.
        /// </summary>
        /// <param name="value">The enable condition in config xml file.</param>
        public PulseOutputModeFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Subscribe only when the configuration defines the tag, so devices without a pulse
            // output mode are left at the default value 0.
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("PulseOutputMode") != null)
            {
                IValueContainer curContainer = device.GetOrCreateValueContainer("PulseOutputMode");
                if (curContainer != null)
                {
                    // Keeps the cached mode in step with later device changes without reading
                    // again on each check.
                    curContainer.ValueChanged += new ValueChangedDelegate(container_ValueChanged);
                }
            }
            Initialize();
        }
        void container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                // Null values are ignored and the previous mode is kept; Convert.ToInt16 throws
                // for values outside the Int16 range.
                _pulseValue = Convert.ToInt16(args.Value);
            }
        }
        /// <summary>
        /// This method will initialize the current object.
        /// </summary>
        private void Initialize()
        {
            Object configValue = null;
            StatusCode result = StatusCode.Good;
            // Prefer the value captured during the load read and fall back to a direct device read
            // only when it is absent or null.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null
                && _Device.DataSource.ReadonLoadValueResultCollection.Contains("PulseOutputMode")
                && _Device.DataSource.ReadonLoadValueResultCollection["PulseOutputMode"].Value != null)
            {
                configValue = _Device.DataSource.ReadonLoadValueResultCollection["PulseOutputMode"].Value;
            }
            else
            {
                result = _Device.Read("PulseOutputMode", out configValue);//Read from device
            }
            // On a bad status or null value the mode stays at 0, so IsPulseOutputModeOff reports
            // true.
            if (StatusCode.IsGood(result))
            {
                if (configValue != null)
                {
                    _pulseValue = Convert.ToInt16(configValue);
                }
            }
        }
        /// <summary>
        /// This method returns a boolean value indicating if feature is enabled or disabled, whenever, 
        /// it is call from condition manager.
        /// </summary>
        /// <param name="name">The name of the feature.</param>
        /// <returns>True,If the feature is enabled else false.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // One instance serves two condition names: 1 enables direct mode and 0 enables mode
            // off; any other name or value gives false.
            if (name == "IsDirectPulseOutputMode" && _pulseValue == 1)
            {
                return true;
            }
            if (name == "IsPulseOutputModeOff" && _pulseValue == 0)
            {
                return true;
            }
            return false;
        }
    }
}
