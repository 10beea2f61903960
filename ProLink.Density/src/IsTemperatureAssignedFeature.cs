/*
 * Reports whether the device's EnableUseExternalTempForCalcs flag is set. When the device
 * configuration defines that tag, the constructor builds a data-change subscription for it, hooks
 * the event handler, subscribes and registers the subscription with the device, then reads a
 * starting value through Initialize. Each subscription event that carries the item updates
 * IsTemperatureAssigned, and IsFeatureEnabled returns it directly.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace ProLink.Density
{
    public class IsTemperatureAssignedFeature : FeatureBase, IFeature
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Starts false and stays false if the tag is absent, because the subscription and initial
        /// read are then skipped.
        /// </summary>
        private bool IsTemperatureAssigned { get; set; }
        private readonly DeviceDataChangeSubscription _Subscription;
        #endregion

        #region Constructor
        public IsTemperatureAssignedFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _Subscription = new DeviceDataChangeSubscription(device);
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableUseExternalTempForCalcs") != null)
            {
                _Subscription.AddItem(new Item("EnableUseExternalTempForCalcs"));
            }

            // Only a subscription holding the item is wired up and registered.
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
            // Events without the item, or with a null collection, leave the flag unchanged.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null
                                        && eventArgs.ItemValueResultCollection.Contains("EnableUseExternalTempForCalcs"))
            {
                ItemValueResult value = eventArgs.ItemValueResultCollection["EnableUseExternalTempForCalcs"];
                try
                {
                    // A null value changes nothing. Non-zero numbers give true and 0 gives false,
                    // while unparseable text throws and is logged with the old flag kept.
                    if (value.Value != null)
                    {
                        IsTemperatureAssigned = Convert.ToBoolean(value.Value);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Exception Captured-failed to convert 'EnableUseExternalTempForCalcs' value to Boolean in 'IsTemperatureAssignedFeature' class ", e);
                }
            }
        }

        #endregion

        #region Methods
        void Initialize()
        {
            object value = null;
            StatusCode result = StatusCode.Good;

            // The value cached at load is preferred; the direct read runs only when that entry is
            // missing or null.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("EnableUseExternalTempForCalcs")
               && _Device.DataSource.ReadonLoadValueResultCollection["EnableUseExternalTempForCalcs"].Value != null)
            {
                value = _Device.DataSource.ReadonLoadValueResultCollection["EnableUseExternalTempForCalcs"].Value;
            }
            else
            {
                result = _Device.Read("EnableUseExternalTempForCalcs", out value);
            }

            // A bad status or null value leaves the flag false. A conversion exception here is not
            // caught, so it propagates out of the constructor.
            if (StatusCode.IsGood(result) && value != null)
            {
                IsTemperatureAssigned = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Checks feature is enabled or not
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            // The flag is returned as is, whatever name is passed.
            return IsTemperatureAssigned;
        }
        #endregion
    }
}
