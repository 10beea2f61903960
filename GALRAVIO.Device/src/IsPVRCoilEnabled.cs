/*
 * Tracks the EnableNOC device value as a cached flag: the constructor registers it for monitoring,
 * change notifications update the flag, and IsFeatureEnabled returns the last stored value for any
 * name.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    public class IsPVRCoilEnabled : FeatureBase, IFeature, IDisposable
    {
        #region Declarations
        /// <summary>
        /// PVR coil value
        /// </summary>
        private bool pVRCoil;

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
        public IsPVRCoilEnabled(string value, ClientNDDADevice device)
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
            // Registers EnableNOC for monitoring under FeatureKeyCode; the flag is only ever set
            // from notifications that contain it.
            base.AddMonitoredItem("EnableNOC", "FeatureKeyCode");
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Called when [monitored item value changed].
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Updates happen only for device type code 50 with Modbus; for any other device, or a
            // notification without EnableNOC, the flag keeps its previous value, which is false
            // from construction.
            if (_Device.Identity.DeviceTypeCode == 50)
            {
                if (_Device.IsFeatureEnabled("IsModbus"))
                {
                    if (itemValueCollection.Contains("EnableNOC"))
                    {
                        // Convert.ToBoolean maps null to false and any nonzero number to true, and
                        // throws on a string other than True or False.
                        pVRCoil = Convert.ToBoolean(itemValueCollection["EnableNOC"].Value);

                    }
                }
            }

        }

        public bool IsFeatureEnabled(string name)
        {
            return pVRCoil;
        }
        #endregion

    }

}
