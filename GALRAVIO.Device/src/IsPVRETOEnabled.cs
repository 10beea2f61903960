/*
 * Turns the feature on when the device's EnableMVDTBR flag is set and its CEQ number is 22166 or
 * 22701. Initialize subscribes only to the items that exist in the device configuration, the
 * change handler recomputes the cached flag, and IsFeatureEnabled returns it.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsPVRETOEnabled : FeatureBase, IFeature
    {
        #region Private Variables
        private bool IsPvrEnabled;
        #endregion
        #region Public Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        public IsPVRETOEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            {
                // Both items must be present and non-null in the same notification; otherwise the
                // previous result stands, so a change to only one of them does not update the
                // flag.
                if (itemValueCollection.Contains("CEQNumber") && itemValueCollection.Contains("EnableMVDTBR") && itemValueCollection["CEQNumber"].Value != null && (itemValueCollection["EnableMVDTBR"].Value != null))
                {
                    bool monitor = Convert.ToBoolean(itemValueCollection["EnableMVDTBR"].Value);
                    ushort ceqNumber = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
                    // Example: flag true with CEQ 22701 gives true; flag true with 22700, or flag
                    // false with 22166, gives false.
                    IsPvrEnabled = monitor && (ceqNumber == 22166 || ceqNumber == 22701);
                }
            }
        }
        private void Initialize()
        {

            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null)
            {
                AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
            }
            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("EnableMVDTBR") != null)
            {
                AddMonitoredItem("EnableMVDTBR", "FeatureKeyCode", true);
            }

        }
        public bool IsFeatureEnabled(string name)
        {
            return IsPvrEnabled;
        }

    }
}
