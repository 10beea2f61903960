/*
 * Reports whether the device's EnableExternalTempModulusComp flag is set. A data-change
 * subscription for that item is created only if the device configuration defines the tag. In that
 * case the constructor hooks the handler, subscribes, adds the subscription to the device and
 * reads an initial value through Initialize. Each later event carrying the item replaces the
 * stored flag, which IsFeatureEnabled returns.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace ProLink.Density
{
    public class IsLineTemperatureInputCoilEnabled : FeatureBase, IFeature
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Remains false if the tag is missing, since no subscription or initial read happens in
        /// that case.
        /// </summary>
        private bool IsTempCoilEnabled { get; set; }
        private readonly DeviceDataChangeSubscription _Subscription;
        #endregion

        #region Constructor
        public IsLineTemperatureInputCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _Subscription = new DeviceDataChangeSubscription(device);
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableExternalTempModulusComp") != null)
            {
                _Subscription.AddItem(new Item("EnableExternalTempModulusComp"));
            }

            // The handler, subscription and initial read all depend on the item having been added
            // above.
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
            // Events that lack this item, or that have a null collection, leave the flag as it
            // was.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null
                                        && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempModulusComp"))
            {
                ItemValueResult value = eventArgs.ItemValueResultCollection["EnableExternalTempModulusComp"];
                try
                {
                    // A null value is skipped. A numeric value of 0 gives false and any other
                    // number gives true, while non-boolean text throws and is logged below with
                    // the flag unchanged.
                    if (value.Value != null)
                    {
                        IsTempCoilEnabled = Convert.ToBoolean(value.Value);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Exception Captured-failed to convert 'EnableMassFlowCalcFrmHART' value to boolean in 'IsInputCoilEnabled' class ", e);
                }
            }
        }

        #endregion

        #region Methods
        void Initialize()
        {
            object value = null;
            StatusCode result = StatusCode.Good;

            // The load-time cache is checked first; the direct read is used only when the cache
            // has no non-null entry.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("EnableExternalTempModulusComp")
                && _Device.DataSource.ReadonLoadValueResultCollection["EnableExternalTempModulusComp"].Value != null)
            {
                value = _Device.DataSource.ReadonLoadValueResultCollection["EnableExternalTempModulusComp"].Value;
            }
            else
            {
                result = _Device.Read("EnableExternalTempModulusComp", out value);
            }

            // A failed status or null value keeps the flag false. A conversion exception here is
            // not caught and ends the constructor.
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
