using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// This class implements IsRS485OutputOptionFeatureKey
    /// 
    /// This class provides:
    /// + Detecting XMTR_OUTPUT_OPTION_CODE variable
    /// 
    /// </summary>
    public class IsRS485OutputOptionFeatureKey : FeatureBase, IFeature
    {
        #region Fields variable
        /// <summary>
        /// Zero until the output option is first read, which reports the feature as off.
        /// </summary>
        private ushort Value;
        #endregion

        #region Fields

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the IsRS485OutputOptionFeatureKey class.
        /// </summary>
        public IsRS485OutputOptionFeatureKey(string value, ClientNDDADevice device)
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

            AddMonitoredItem("OutputOption", "FeatureKeyCode", true);
        }


        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            // The name is ignored. Only output option code 16 enables the feature.
            if (Value == 16)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            if ((itemValueCollection.Contains("OutputOption")))
            {
                Value = Convert.ToUInt16(itemValueCollection["OutputOption"].Value);
            }
        }
        #endregion
    }
}
