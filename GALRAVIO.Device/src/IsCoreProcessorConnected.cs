/*
 * Reports from a device type code whether the connected core is of a given kind. A device whose
 * own type code is 40 takes that code directly and monitors nothing. Other devices monitor
 * DeviceTypeCodeForAttachedCore, if it is defined, and cache it on each change. IsFeatureEnabled
 * compares the cached code with the set of codes for the requested name.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;

namespace GALRAVIO.Device
{
    /// <summary>
    /// IsCoreProcessorConnected to monitored the core connection
    /// </summary>
    public class IsCoreProcessorConnected : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// Type code of the core being checked. It stays 0, so every query answers false, when
        /// nothing is monitored or received.
        /// </summary>
        int ConnectedCoreTypeCode;
        #endregion Variable Members

        #region Properties
        /// <summary>
        /// IsCoreProcessorConnected base class features
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        /// <summary>
        /// IsCoreProcessorConnected base class features
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Constructor of the IsCoreProcessorConnected Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public IsCoreProcessorConnected(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // For a type 40 device the code is fixed at 40. "IsCoreProcessorConnected" then always
            // answers true and "IsECPConnected" always false.
            if (_Device.Identity.DeviceTypeCode == 40)
            {
                ConnectedCoreTypeCode = _Device.Identity.DeviceTypeCode;
            }
            else
            {
                // Only devices that are not type 40 reach this call, so only they watch the
                // attached core's code.
                Initialize();
            }
        }
        #endregion Constructor

        #region Private Function

        /// <summary>
        /// Initialize method to initilaize features
        /// </summary>
        private void Initialize()
        {
            // Without a definition for the item nothing is monitored, and the code stays 0.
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
            // Any name other than the two checked here answers false.
            if (name == "IsCoreProcessorConnected")
            {
                if (ConnectedCoreTypeCode == 40)
                {
                    return true;
                }
            }
            else if (name == "IsECPConnected")
            {
                // A code of 50 or 77 counts. Example: 77 answers true here but false for
                // "IsCoreProcessorConnected".
                if (ConnectedCoreTypeCode == 50 ||
                    ConnectedCoreTypeCode == 77)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion Public Function

        #region EventHandling
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("DeviceTypeCodeForAttachedCore"))
            {
                // Convert.ToInt32 turns a null value into 0, which matches no name.
                ConnectedCoreTypeCode = Convert.ToInt32(itemValueCollection["DeviceTypeCodeForAttachedCore"].Value);
            }
        }
        #endregion EventHandling
    }
}
