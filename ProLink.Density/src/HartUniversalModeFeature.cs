/*
 * Tracks the device's HartUniversalMode value through change notifications and treats the feature
 * as enabled only while that value is 7. Initialize registers the item with the base class, and
 * the overridden change handler stores each value it reports in _modeType. IsFeatureEnabled then
 * compares that stored number.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
namespace ProLink.Density
{
    public class HartUniversalModeFeature : FeatureBase, IFeature
    {
        #region Properties
        public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Holds 0 until the first change notification arrives, so queries answer false until then.
        /// </summary>
        private int _modeType;
        #endregion

        #region Constructor
        public HartUniversalModeFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        /// <summary>
        /// on value change of HartUniversalMode
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Notifications that do not include HartUniversalMode leave the stored mode unchanged.
            if (itemValueCollection.Contains("HartUniversalMode"))
            {
                // Convert.ToUInt16 throws if the value is negative, above 65535, or not numeric.
                _modeType = Convert.ToUInt16(itemValueCollection["HartUniversalMode"].Value);
            }
        }
        #endregion

        #region Methods

        private void Initialize()
        {
            AddMonitoredItem("HartUniversalMode", "FeatureKeyCode", true);
        }

        /// <summary>
        /// returns HartUniversalMode enabled or not
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            // The name argument is not used; any mode other than 7, such as 0 or 6, gives false.
            if (_modeType == 7)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
