/*
 * Reports whether the device's EnableExternalTemperatureforGasCalc flag is set. The constructor
 * builds a device data-change subscription that holds that item only when the device configuration
 * defines its tag. With the item present, it hooks the event handler, subscribes, registers the
 * subscription with the device and seeds the flag through Initialize. Later subscription events
 * overwrite the flag, and IsFeatureEnabled returns it.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace ProLink.Density
{
    public class IsGasTemperatureInputCoilEnabled : FeatureBase, IFeature
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Stays false when the configuration lacks the tag, because then neither the subscription
        /// nor Initialize runs.
        /// </summary>
        private bool IsTempCoilEnabled { get; set; }
        private readonly DeviceDataChangeSubscription _Subscription;
        #endregion

        #region Constructor
        public IsGasTemperatureInputCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _Subscription = new DeviceDataChangeSubscription(device);
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableExternalTemperatureforGasCalc") != null)
            {
                _Subscription.AddItem(new Item("EnableExternalTemperatureforGasCalc"));
            }

            // When no item was added, the subscription is never subscribed or registered.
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
            // Only events that carry this item change the flag; all other events are ignored.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null
                                        && eventArgs.ItemValueResultCollection.Contains("EnableExternalTemperatureforGasCalc"))
            {
                ItemValueResult value = eventArgs.ItemValueResultCollection["EnableExternalTemperatureforGasCalc"];
                try
                {
                    // Convert.ToBoolean maps numeric 0 to false and any other number to true.
                    // Strings must read "True" or "False"; anything else throws, and the catch
                    // below logs it and keeps the old flag.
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

            // The value cached at load is used when present and non-null; otherwise the device is
            // read directly.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("EnableExternalTemperatureforGasCalc")
                && _Device.DataSource.ReadonLoadValueResultCollection["EnableExternalTemperatureforGasCalc"].Value != null)
            {
                value = _Device.DataSource.ReadonLoadValueResultCollection["EnableExternalTemperatureforGasCalc"].Value;
            }
            else
            {
                result = _Device.Read("EnableExternalTemperatureforGasCalc", out value);
            }

            // A bad read status or a null value leaves the flag false. Unlike in the event
            // handler, a conversion failure here is not caught and propagates out of the
            // constructor.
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
            // The name argument is not used.
            if (IsTempCoilEnabled)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
