using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    /// <summary>
    /// True only while the device's CEQNumber reads 46650. The value is recomputed from a fresh
    /// read on each notification.
    /// </summary>
    public class IsETO46650 : FeatureBase, IFeature, IDisposable
    {
        #region Declarations
        /// <summary>
        /// ETO 46650 is enabled
        /// </summary>
        private bool IsETO46650Enabled;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="IsETO46650"/>
        /// </summary>
        /// <param name="value">Value of the feature.</param>
        public IsETO46650(string value, ClientNDDADevice device)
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
            base.AddMonitoredItem("CEQNumber", "FeatureKeyCode");
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Called when [monitored item value changed].
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // The order number is read from the device rather than from the notification
            // collection, so every notification triggers this read.
            UInt32 ceqNumber = this._Device.ReadValue<UInt32>("CEQNumber");

            // Before the first notification the flag is false.
            IsETO46650Enabled = ((ceqNumber == 46650) ? true : false);
             

        }
        #endregion

        #region IFeature Members
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }

        /// <summary>
        /// The name argument is ignored.
        /// </summary>
        public bool IsFeatureEnabled(string name) 
        {
            return this.IsETO46650Enabled;
        }
        #endregion
    }

}
