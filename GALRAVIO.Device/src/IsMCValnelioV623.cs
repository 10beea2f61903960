using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Class to enable Valnelio enhancements for v6.23 firmware
    /// </summary>
    public class IsMCValnelioV623 : FeatureBase, IFeature
    {
        #region Private Variables
        private bool isValnelioConnected;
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
        public IsMCValnelioV623(string value, ClientNDDADevice device)
            : base(value, device)
        {

        }

        public override void InitializeFeature()
        {
            // The base initialisation runs first, before the firmware is read.
            base.InitializeFeature();
            // HART and Modbus expose the firmware under different parameter names, so the tag is
            // picked by connection type.
            bool isHart = _Device.IsFeatureEnabled("IsHart");
            int firmwareVersionNumber = isHart ? _Device.ReadValue<int>("TransmitterSoftwareRevision") : _Device.ReadValue<int>("TransmitterSoftwareVersionNumber");

            if (_Device.Identity.DeviceTypeCode == 42 ||
                _Device.Identity.DeviceTypeCode == 41)
            {
                // HART firmware passes at 62 or more, Modbus firmware at 623 or more. Simulated and
                // offline devices hold the short HART-style revision in both items, so 62 applies.
                // Board type 24 is required too.
                bool isShortRevision = isHart || _Device.IsFeatureEnabled("IsSimulation") || _Device.IsFeatureEnabled("IsOffline");
                if ((_Device.Identity.BoardType == 24) && (isShortRevision ? firmwareVersionNumber >= 62 : firmwareVersionNumber >= 623))
                {
                    // The flag is set once here and never cleared or recomputed afterwards.
                    isValnelioConnected = true;
                }
            }

        }
        /// <summary>
        /// Gets the feature status
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            return isValnelioConnected;
        }
    }
}
