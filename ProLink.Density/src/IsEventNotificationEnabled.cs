/*
 * Answers whether the device's HART7EventNotifyControl item equals 1, keeping a local copy of that
 * value. The constructor first hooks the item's value container when the device configuration
 * defines the tag, so later changes update _eventNotification. Initialize then seeds the copy from
 * the values cached at load, or from a direct device read when no cached value exists.
 * IsFeatureEnabled only compares the stored number.
 */
using ProLink.Core.Client;
using System;
namespace ProLink.Density
{
    public class IsEventNotificationEnabled : FeatureBase, IFeature
    {
        #region Properties
        public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Stays 0, and so reports disabled, when neither the cache nor the read produced a usable
        /// value.
        /// </summary>
        private int _eventNotification;
        #endregion

        #region Constructor
        public IsEventNotificationEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // If the configuration has no such tag, no change handler is attached, but Initialize
            // still attempts one read.
            if (device.NDDADeviceConfiguration.GetDataItemTag("HART7EventNotifyControl") != null)
            {
                var container = device.GetOrCreateValueContainer("HART7EventNotifyControl");
                if (container != null)
                {
                    container.ValueChanged += container_ValueChanged;
                }
            }
            Initialize();
        }

        private void container_ValueChanged(object sender, ProLink.Core.ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                // Null values are skipped, which keeps the previous number. Convert.ToInt16 throws
                // for numbers outside -32768..32767 or for non-numeric text.
                _eventNotification = Convert.ToInt16(args.Value);
            }
        }
        #endregion

        #region Methods
        private void Initialize()
        {
            object value = null;
            ProLink.Core.StatusCode result = ProLink.Core.StatusCode.Good;
            // The load-time cache is preferred. In that branch result stays Good, so only a failed
            // direct read can block the assignment below.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("HART7EventNotifyControl")
                && _Device.DataSource.ReadonLoadValueResultCollection["HART7EventNotifyControl"].Value != null)
            {
                value = _Device.DataSource.ReadonLoadValueResultCollection["HART7EventNotifyControl"].Value;
            }
            else
            {
                result = _Device.Read("HART7EventNotifyControl", out value);
            }

            if (ProLink.Core.StatusCode.IsGood(result) && value != null)
            {
                _eventNotification = Convert.ToInt16(value);
            }
        }

        /// <summary>
        /// returns Event Notification is visible
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            // Any other stored value, such as 0 or 2, gives false; the name argument is not used.
            if (_eventNotification == 1)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
