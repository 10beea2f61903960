using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// This class implements IsETO23235Present
    /// 
    /// This class provides:
    /// + Detecting ETO23235
    /// 
    /// </summary>
    public class IsETO23235Present : FeatureBase, IFeature
    {
        #region Fields

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Starts at -1 so the feature reads false until a CEQ number has been read.
        /// </summary>
        private int CEQNumber = -1;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the IsETO23235Present class.
        /// </summary>
        public IsETO23235Present(string value, ClientNDDADevice device)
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

            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }
        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("CEQNumber"))
            {
                CEQNumber = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
            }

        }

        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            if (CEQNumber == 23235)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
