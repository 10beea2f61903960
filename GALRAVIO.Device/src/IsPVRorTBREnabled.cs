/*
 * Decides whether the feature is on from the device type code and the cached transmitter software
 * version. Initialize subscribes to TransmitterSoftwareVersionNumber, the change handler caches it
 * as a ushort, and IsFeatureEnabled applies one threshold table for offline or simulated devices
 * and another, with larger numbers, for Modbus devices.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace GALRAVIO.Device
{
    public class IsPVRorTBREnabled : FeatureBase, IFeature
    {
        #region Private Variables
        /// <summary>
        /// Zero until the first notification; Convert.ToUInt16 maps a null value to 0 and throws
        /// OverflowException above 65535.
        /// </summary>
        private ushort TransmitterSoftwareRevision;
        #endregion
        #region Public Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public IsPVRorTBREnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        /// <summary>
        /// Description: Monitors TransmitterSoftwareVersion Number
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("TransmitterSoftwareVersionNumber", "FeatureKeyCode", true);
        }
        /// <summary>
        ///  Description:Monitors TransmitterSoftwareVersion Number
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("TransmitterSoftwareVersionNumber"))
            {
                TransmitterSoftwareRevision = Convert.ToUInt16(itemValueCollection["TransmitterSoftwareVersionNumber"].Value);
            }
        }

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            bool retVal = false;
            int deviceType = _Device.Identity.DeviceTypeCode;
            // Offline or simulation is tested first, so a device that also reports Modbus uses
            // these short thresholds; a device that is neither offline, simulated nor Modbus
            // always gets false.
            if (_Device.IsFeatureEnabled("IsOffline") || _Device.IsFeatureEnabled("IsSimulation"))
            {
                // Types 71, 74, 76, 78, 79 and 82 pass at any revision; type 50 needs more than
                // 46, so revision 47 passes and 46 fails.
                if ((TransmitterSoftwareRevision > 46 && deviceType == 50) ||
                    (deviceType == 74 || deviceType == 78) ||
                    (deviceType == 76 || deviceType == 82) ||
                    (deviceType == 71 || deviceType == 79))
                {
                    retVal = true;
                }
                else if ((TransmitterSoftwareRevision > 28 && deviceType == 70))
                {
                    retVal = true;
                }
                else if ((TransmitterSoftwareRevision > 18 && deviceType == 72))
                {
                    retVal = true;
                }
                else if ((TransmitterSoftwareRevision >= 20 && deviceType == 73))
                {
                    retVal = true;
                }
            }
            else if (_Device.IsFeatureEnabled("IsModbus"))
            {
                // Modbus thresholds: type 50 needs at least 465, type 70 more than 288, type 72
                // more than 180, type 73 at least 175; for example type 70 at 289 passes and at
                // 288 fails. Type codes not listed fall through to false.
                if ((TransmitterSoftwareRevision >= 465 && deviceType == 50) ||
                    (deviceType == 74 || deviceType == 78) ||
                    (deviceType == 76 || deviceType == 82) ||
                    (deviceType == 71 || deviceType == 79))
                {
                    retVal = true;
                }
                else if ((TransmitterSoftwareRevision > 288 && deviceType == 70))
                {
                    retVal = true;
                }
                else if ((TransmitterSoftwareRevision > 180 && deviceType == 72))
                {
                    retVal = true;
                }
                else if ((TransmitterSoftwareRevision >= 175 && deviceType == 73))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        #endregion
    }
}
