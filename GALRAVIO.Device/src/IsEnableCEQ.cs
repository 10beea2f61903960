using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature which is used to check current device is 202181 or 229587
    /// </summary>
    public class IsEnableCEQ : FeatureBase, IFeature
    {
        bool _isCEQEnabled = false;

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public IsEnableCEQ(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // If the configuration has no CEQNumber tag, nothing is monitored and the feature
            // always reports false.
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null)
            {
                Initialize();
            }
        }

        /// <summary>
        /// method for intialization
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }


        /// <summary>
        /// method to return the values as whether current configured device is CEQ or not
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // The requested name is ignored, so every name gets the same answer.
            return _isCEQEnabled;
        }

        /// <summary>
        /// Tag change event handler
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("CEQNumber"))
            {
                int v = Convert.ToInt32(itemValueCollection["CEQNumber"].Value);

                // Three CEQ numbers qualify: 16918, 16919 and 17467. Any other value clears the
                // flag.
                _isCEQEnabled = (v == 16918 || v == 16919 || v == 17467);//implemented as per section 2.4.1 Detection of 202181 and 229587 Elect
            }
        }
    }
}
