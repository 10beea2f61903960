/*
 * Mirrors the ApplicationStatus_TMR device value into a cached bool: the constructor registers it
 * for monitoring, the change handler copies it in, and IsFeatureEnabled returns it for every name.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    public class IsTMRCoilEnabled : FeatureBase, IFeature, IDisposable
    {
        #region Declarations
        /// <summary>
        /// TMR coil value
        /// </summary>
        private bool tMRCoil;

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
        public IsTMRCoilEnabled(string value, ClientNDDADevice device)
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
            // ApplicationStatus_TMR is the single monitored item; no other value affects tMRCoil.
            base.AddMonitoredItem("ApplicationStatus_TMR", "FeatureKeyCode");
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Called when [monitored item value changed].
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Only device type code 50 over Modbus accepts updates; notifications for other
            // devices or lacking ApplicationStatus_TMR leave tMRCoil unchanged, so it stays false
            // if none ever qualifies.
            if (_Device.Identity.DeviceTypeCode == 50)
            {
                if (_Device.IsFeatureEnabled("IsModbus"))
                {
                    if (itemValueCollection.Contains("ApplicationStatus_TMR"))
                    {
                        // The status is reduced to a bool: a numeric status of 3 becomes true, 0
                        // becomes false, and null becomes false.
                        tMRCoil = Convert.ToBoolean(itemValueCollection["ApplicationStatus_TMR"].Value);

                    }
                }
            }

        }

        public bool IsFeatureEnabled(string name)
        {
            return tMRCoil;
        }
        #endregion

    }

}
