using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    #region CheckGasLinearizationLicense
    /// <summary>
    /// This class checks bit is enabled in feature key
    /// 
    /// This class provides:
    /// + Detecting bit is enabled in feature key
    /// 
    /// </summary>
    public class IsGen5FeatureKeyBitEnabled : FeatureBase, IFeature
    {
        #region Fields variable

        //FEATURE_KEY_CODE_TEMP_LICENSE, FEATURE_KEY_CODE_PERM_LICENSE
        private UInt32 m_TemporaryLicense;
        /// <summary>
        /// These are bit masks. Only bit 0x0002 is tested, in either the temporary or the permanent
        /// licence.
        /// </summary>
        private UInt32 m_PermanentLicense;

        //EnableLinearization
        private bool enableLinearization;
        #endregion

        #region Fields

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the IsGen5FeatureKeyBitEnabled class.
        /// </summary>
        public IsGen5FeatureKeyBitEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Add the required item from the device for the feature
        /// </summary>
        private void Initialize()
        {
            // Over a HART connection nothing is monitored, so both masks stay 0 and the feature is
            // always false.
            if (_Device.Identity.ConnectionType.Contains("hart") == false)
            {
                AddMonitoredItem("FeatureKeyCodeLicense", "FeatureKeyCode", true);
                AddMonitoredItem("FeatureKeyCodePermanentLicense", "FeatureKeyCode", true);
                AddMonitoredItem("EnableLinearization", "FeatureKeyCode", true);
            }
        }

        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("FeatureKeyCodeLicense") && (itemValueCollection["FeatureKeyCodeLicense"].Value != null))
            {
                // A value that cannot be parsed sets the mask to 0, which removes the licence.
                UInt32.TryParse(itemValueCollection["FeatureKeyCodeLicense"].Value.ToString(), out m_TemporaryLicense);
            }
            if (itemValueCollection.Contains("FeatureKeyCodePermanentLicense") && (itemValueCollection["FeatureKeyCodePermanentLicense"].Value != null))
            {
                UInt32.TryParse(itemValueCollection["FeatureKeyCodePermanentLicense"].Value.ToString(), out m_PermanentLicense);
            }
            if (itemValueCollection.Contains("EnableLinearization"))
            {
                enableLinearization = Convert.ToBoolean(itemValueCollection["EnableLinearization"].Value);
            }

        }

        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            bool ret_value = false;
            // Either licence with bit 0x0002 set is enough, but linearization must also be
            // enabled. For example, a temporary licence of 0x0003 with linearization off gives
            // false.
            if (((m_TemporaryLicense & 0x0002) > 0) && (enableLinearization == true))
            {
                ret_value = true;
            }
            else if (((m_PermanentLicense & 0x0002) > 0) && (enableLinearization == true))
            {
                ret_value = true;
            }
            return ret_value;
        }
        #endregion
    }
    #endregion
}
