using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// This class check two stage batching correctness
    /// 
    /// This class provides:
    /// + Detecting two stage batching
    /// 
    /// </summary>
    public class TwoStageBatcher : FeatureBase, IFeature
    {
        #region Fields variable
        /// <summary>
        /// Zero until the stage count is first read, so the feature reads as off until then.
        /// </summary>
        private ushort TwoStageBatcherCheck;
        #endregion

        #region Fields

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the TwoStageBatcher class.
        /// </summary>
        public TwoStageBatcher(string value, ClientNDDADevice device)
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

            AddMonitoredItem("DiscreteBatchNumberOfStages", "FeatureKeyCode", true);
        }


        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            // The name is ignored. The feature is on only when exactly two batch stages are
            // configured.
            if (TwoStageBatcherCheck == 2)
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

            if ((itemValueCollection.Contains("DiscreteBatchNumberOfStages")))
            {
                TwoStageBatcherCheck = Convert.ToUInt16(itemValueCollection["DiscreteBatchNumberOfStages"].Value);
            }
        }
        #endregion
    }
}
