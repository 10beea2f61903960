/*
 * Reports whether the device's EnableExternalTempVisc flag is set. When the device configuration
 * defines that tag, the constructor subscribes to data changes for it, registers the subscription
 * with the device and takes an initial value via Initialize. Subscription events then keep the
 * stored flag current, and IsFeatureEnabled returns it.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace ProLink.Density
{
    public class IsRefViscTemperatureInputCoilEnabled : FeatureBase, IFeature
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// False by default, and it stays false if the configuration does not define the tag.
        /// </summary>
        private bool IsTempCoilEnabled { get; set; }
        private readonly DeviceDataChangeSubscription _Subscription;
        #endregion

        #region Constructor
        public IsRefViscTemperatureInputCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _Subscription = new DeviceDataChangeSubscription(device);
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableExternalTempVisc") != null)
            {
                _Subscription.AddItem(new Item("EnableExternalTempVisc"));
            }

            // With an empty subscription nothing is hooked, subscribed or read.
            if (_Subscription.GetItems().Count > 0)
            {
                _Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                _Subscription.Subscribe();
                _Subscription.PublishingInterval = 10;
                device.AddSubscription(_Subscription);
                Initialize();
            }
        }

        void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Only events that include EnableExternalTempVisc affect the flag.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null
                                        && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempVisc"))
            {
                ItemValueResult value = eventArgs.ItemValueResultCollection["EnableExternalTempVisc"];
                try
                {
                    // Null values are ignored. Numbers convert as 0 to false and non-zero to true,
                    // text other than "True" or "False" throws, and a failed conversion is logged
                    // without changing the flag.
                    if (value.Value != null)
                    {
                        IsTempCoilEnabled = Convert.ToBoolean(value.Value);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Exception Captured-failed to convert 'EnableExternalTempVisc' value to boolean in 'IsInputCoilEnabled' class ", e);
                }
            }
        }

        #endregion

        #region Methods
        void Initialize()
        {
            object value = null;
            StatusCode result = StatusCode.Good;

            // A non-null value from the load-time cache avoids a device read; otherwise Read
            // supplies both the value and its status.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("EnableExternalTempVisc")
                && _Device.DataSource.ReadonLoadValueResultCollection["EnableExternalTempVisc"].Value != null)
            {
                value = _Device.DataSource.ReadonLoadValueResultCollection["EnableExternalTempVisc"].Value;
            }
            else
            {
                result = _Device.Read("EnableExternalTempVisc", out value);
            }

            // Nothing is stored on a bad status or null value. A conversion failure at this point
            // is not caught and escapes the constructor.
            if (StatusCode.IsGood(result) && value != null)
            {
                IsTempCoilEnabled = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Checks feature is enabled or not
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored.
            if (IsTempCoilEnabled)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
