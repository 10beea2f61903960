/*
 * Decides whether an enhanced core is connected. The constructor settles the answer at once for
 * devices reporting Is8XX (true) or type code 40 (false). Other devices monitor
 * DeviceTypeCodeForAttachedCore and recompute the flag on each change. IsFeatureEnabled returns
 * the flag for any name.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;

namespace GALRAVIO.Device
{
    /// <summary>
    /// IsEnhancedCoreConnected 
    /// </summary>
    public class IsEnhancedCoreConnected : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// The answer returned by IsFeatureEnabled. It is false until the constructor or an update
        /// sets it.
        /// </summary>
        bool IsEcoreConnected = false;
        #endregion Variable Members

        #region Properties
        /// <summary>
        /// IsEnhancedCoreConnected base class features
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        /// <summary>
        /// IsEnhancedCoreConnected
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// IsEnhancedCoreConnected constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public IsEnhancedCoreConnected(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Is8XX is checked first, so it wins even when the device's own type code is 40.
            if (_Device.IsFeatureEnabled("Is8XX"))
            {
                IsEcoreConnected = true;
            }
            else if(_Device.Identity.DeviceTypeCode == 40)
            {
                // A type 40 device monitors nothing, so its answer stays false.
                IsEcoreConnected = false;
            }
            else
            {
                // Only devices that match neither case above watch the attached core's type code.
                Initialize();
            }
        }
        #endregion Constructor

        #region Private Function
        /// <summary>
        /// IsECpresent
        /// </summary>
        private void Initialize()
        {
            // Without a definition for the item nothing is monitored, and the flag stays false.
            if (_Device.GetDataItemDefinition("DeviceTypeCodeForAttachedCore") != null)
            {
                AddMonitoredItem("DeviceTypeCodeForAttachedCore", "FeatureKeyCode", true);
            }
        }
        #endregion Private Function

        #region Public Function
        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored.
            return IsEcoreConnected;
        }
        #endregion Public Function

        #region EventHandling
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("DeviceTypeCodeForAttachedCore"))
            {
                uint attachedCoreTypeCode = Convert.ToUInt32(itemValueCollection["DeviceTypeCodeForAttachedCore"].Value);
                // Code 50 counts for any device, while code 77 counts only when the device's own
                // type is 76. Example: a type 75 device with core 77 answers false. Any other code
                // clears the flag.
                if (attachedCoreTypeCode == 50 || 
                   (_Device.Identity.DeviceTypeCode == 76 &&
                    attachedCoreTypeCode == 77))
                {
                    IsEcoreConnected = true;
                }
                else
                {
                    IsEcoreConnected = false;
                }
            }
        }
        #endregion EventHandling
    }
}
