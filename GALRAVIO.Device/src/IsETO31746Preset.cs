/*
 * Reports whether a non-HART device carries CEQ number 31746. Initialize subscribes to CEQNumber
 * only when the device is not HART, the change handler caches the value under the same check, and
 * IsFeatureEnabled compares the cached number.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsETO31746Preset : FeatureBase, IFeature
    {
        #region Private Variables
        /// <summary>
        /// Zero until a non-null CEQNumber arrives, so HART devices, which never subscribe, always
        /// report false.
        /// </summary>
        private ushort _ceqNumber;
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
        public IsETO31746Preset(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored; the result depends only on the cached CEQ number.
            return (_ceqNumber == 31746);
        }
        #endregion
        #region Private method
        /// <summary>
        /// Description:-Intialize method will call AddMonitoredItem function only for non-Hart devices
        /// </summary>
        private void Initialize()
        {
            if (!this._Device.IsFeatureEnabled("IsHart"))
            {
                AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
            }
        }
        /// <summary>
        /// Description:-OnMonitoredItemValueChanged method monitors ceqNumber
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (!this._Device.IsFeatureEnabled("IsHart"))
            {
                // Null values are skipped so the previous number is kept; values above 65535 make
                // Convert.ToUInt16 throw OverflowException.
                if (itemValueCollection.Contains("CEQNumber") && itemValueCollection["CEQNumber"].Value != null)
                {
                    _ceqNumber = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
                }
            }
        }
        #endregion
    }
}
