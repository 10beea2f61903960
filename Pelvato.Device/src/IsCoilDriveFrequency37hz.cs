/*
 * Reports whether the coil_drive_frequency value is 1. The value is read once at construction and,
 * if the device configuration defines that tag, kept current through the value container's
 * ValueChanged event. The name passed to IsFeatureEnabled is ignored.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace Pelvato.Device
{
    public class IsCoilDriveFrequency37hz : FeatureBase, IFeature, IDisposable
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// -1 means no value has been read yet, which reports the feature as disabled.
        /// </summary>
        private int _coildrivefrequency = -1;

        public IsCoilDriveFrequency37hz(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Subscribes only when the configuration has the tag; otherwise only the initial read
            // sets the value.
            if (device.NDDADeviceConfiguration.GetDataItemTag("coil_drive_frequency") != null)
            {
                var container = device.GetOrCreateValueContainer("coil_drive_frequency");
                if (container != null)
                    container.ValueChanged += container_ValueChanged;

            }
            Initialize();
        }
        void container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                // A null event value keeps the last known frequency.
                _coildrivefrequency = Convert.ToInt16(args.Value);
            }
        }

        private void Initialize()
        {
            object cdfResult = null;
            // A failed or null read leaves the value at -1 until a change event arrives.
            var statuscode = _Device.Read("coil_drive_frequency", out cdfResult);
            if (StatusCode.IsGood(statuscode) && cdfResult != null)
            {
                _coildrivefrequency = Convert.ToInt16(cdfResult);

            }
        }
        public new bool IsFeatureEnabled(string name)
        {
            var result = false;
            if (_coildrivefrequency == 1)
            {
                result = true;
            }
            return result;
        }
    }
}
