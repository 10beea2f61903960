/*
 * Caches the EnableMVDTBR device value as a bool that IsFeatureEnabled returns regardless of the
 * name passed; the value is refreshed only through monitored-item notifications and never read
 * directly.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    public class IsTBRCoilEnabled : FeatureBase, IFeature, IDisposable
    {
        #region Declarations
        /// <summary>
        /// TBR coil value
        /// </summary>
        private bool tBRCoil;

        #endregion

        #region Properties

        /// <summary>
        /// Old Dictionary Value
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Current Dictionary Value
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        #endregion

        #region Constructor
        public IsTBRCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Support method

        /// <summary>
        /// Initializing the class with the defaults
        /// </summary>
        private void Initialize()
        {
            // Monitoring EnableMVDTBR is the only way tBRCoil changes, so until a qualifying
            // notification arrives the feature reads as false.
            base.AddMonitoredItem("EnableMVDTBR", "FeatureKeyCode");
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Called when [monitored item value changed].
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // All three nested checks must pass (device type code 50, Modbus, and EnableMVDTBR
            // present in this notification); otherwise tBRCoil is left as it was.
            if (_Device.Identity.DeviceTypeCode == 50)
            {
                if (_Device.IsFeatureEnabled("IsModbus"))
                {
                    if (itemValueCollection.Contains("EnableMVDTBR"))
                    {
                        // A numeric 0 gives false and any other number true; null gives false, and
                        // a string that is not True or False throws FormatException.
                        tBRCoil = Convert.ToBoolean(itemValueCollection["EnableMVDTBR"].Value);

                    }
                }
            }

        }

        public bool IsFeatureEnabled(string name)
        {
            return tBRCoil;
        }
        #endregion

    }

}
