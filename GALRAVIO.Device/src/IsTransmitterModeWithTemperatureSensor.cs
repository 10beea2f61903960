/*
 * Keeps a flag that is true while the device's "TransmitterMode" value is 1. On devices whose
 * configuration defines that tag, the constructor wires three sources to the flag: a data-change
 * subscription registered with the device, an initial read in Initialize, and a value container's
 * ValueChanged event. Whichever source reports last sets the flag. Without the tag nothing is
 * wired, and the flag stays false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsTransmitterModeWithTemperatureSensor : FeatureBase, IFeature
    {
        #region Variables / Properties

        private Boolean isTransmitterMode;
        /// <summary>
        /// Created only when the configuration defines "TransmitterMode"; it stays null otherwise.
        /// </summary>
        private readonly DeviceDataChangeSubscription _Subscription;
         #region Dictionary Properties
         public Dictionary<string, object> OldValueDic { get; set; }
         
         public Dictionary<string, object> CurrentValueDic { get; set; }

        #endregion

        #endregion

              /// <summary>
              /// Records conversion failures raised in the subscription handler.
              /// </summary>
              private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public IsTransmitterModeWithTemperatureSensor(string value, ClientNDDADevice device) : base(value, device)
        {

            if (device.NDDADeviceConfiguration.GetDataItemTag("TransmitterMode") != null)
            {
                // The subscription watches only "TransmitterMode". The handler is attached before
                // Subscribe, and the subscription is then handed to the device with
                // AddSubscription.
                _Subscription = new DeviceDataChangeSubscription(device);
                _Subscription.AddItem(new Item("TransmitterMode"));
                _Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                _Subscription.Subscribe();

                device.AddSubscription(_Subscription);

                Initialize();

                // A second path: the device's value container for the same item raises
                // ValueChanged, which updates the flag as well.
                IValueContainer transmitterMode = _Device.GetOrCreateValueContainer("TransmitterMode");
                if (transmitterMode != null)
                    transmitterMode.ValueChanged += TransmitterModeContainer_ValueChanged;
            }
        }

        void TransmitterModeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null value leaves the flag unchanged. Here, a conversion failure is not caught,
            // unlike in the subscription handler.
            if (args.Value != null)
            {
                // Only 1 enables the flag; 0 or 2 clears it. Non-numeric text, or values outside
                // -32768 to 32767, throw in Convert.ToInt16.
                if (Convert.ToInt16(args.Value) == 1)
                {
                    this.isTransmitterMode = true;
                }
                else
                {
                    this.isTransmitterMode = false;
                }
            }
        }

        void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Events without a result collection, or without a "TransmitterMode" entry, are
            // ignored.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("TransmitterMode"))
            {
                var itemValueResult = eventArgs.ItemValueResultCollection["TransmitterMode"];
                // A value that fails to convert is logged, and the flag keeps its previous state.
                try
                {
                    if (Convert.ToInt16(itemValueResult.Value) == 1)
                    {
                        this.isTransmitterMode = true;
                    }
                    else
                    {
                        this.isTransmitterMode = false;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }

        private void Initialize()
        {
            Object parameterValue = null;
            StatusCode statusCode = StatusCode.Good;          
          
            // Prefers a value already read on load, if one is present and not null. Otherwise it
            // falls back to a direct device read, whose status decides whether the value is used.
            if(_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("TransmitterMode") && _Device.DataSource.ReadonLoadValueResultCollection["TransmitterMode"].Value != null)
            {
                 parameterValue = _Device.DataSource.ReadonLoadValueResultCollection["TransmitterMode"].Value;
            }
            else
            {
                 statusCode = _Device.Read("TransmitterMode", out parameterValue);
            }

            // A bad status or a null value leaves the flag at its current state, which is false on
            // first construction.
            if (StatusCode.IsGood(statusCode))
            {
                if (parameterValue != null)
                {
                    if(Convert.ToInt16(parameterValue) == 1)
                    {
                        this.isTransmitterMode = true;
                    }
                    else
                    {
                        this.isTransmitterMode = false;
                    }
                   
                }
            }
        }

        public Boolean IsFeatureEnabled(string name)
        {
            return isTransmitterMode;
        }
    }
}
