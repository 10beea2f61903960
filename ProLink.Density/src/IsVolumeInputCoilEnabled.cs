using System;

namespace ProLink.Density
{
    using System.Collections.Generic;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// Defines the <see cref="IsVolumeInputCoilEnabled" />
    /// </summary>
    public class IsVolumeInputCoilEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// Reports whether corrected volume from HART is enabled; every feature name gets the same
        /// answer.
        /// </summary>
        private bool IsVolumeCoilEnabled;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly DeviceDataChangeSubscription _Subscription;
        /// <summary>
        /// Gets or sets the old value dic.
        /// </summary>
        /// <value>The old value dic.</value>
        public Dictionary<string, Object> OldValueDic { get; set; }

        /// <summary>
        /// Gets or sets the current value dic.
        /// </summary>
        /// <value>The current value dic.</value>
        public Dictionary<string, Object> CurrentValueDic { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="IsVolumeInputCoilEnabled"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsVolumeInputCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
           
            this._Subscription = new DeviceDataChangeSubscription(device);
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableCorrectedVolFrmHART") != null)
            {
                this._Subscription.AddItem(new Item("EnableCorrectedVolFrmHART"));
            }
            // Subscribing and the initial read happen only when the device defines the tag;
            // otherwise the flag stays false unless the value container changes.
            if (this._Subscription.GetItems().Count > 0)
            {
                this._Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                this._Subscription.Subscribe();
                // The interval here is set after Subscribe, unlike the other features, so whether
                // it applies to the first publish depends on the subscription.
                this._Subscription.PublishingInterval = 60;
                device.AddSubscription(this._Subscription);
                this.Initialize();
            }

            // The value container is hooked even when the tag is absent, so an interface edit
            // still updates the flag.
            var enableCorrectedVolFrmHARTValue = _Device.GetOrCreateValueContainer("EnableCorrectedVolFrmHART");
            if (enableCorrectedVolFrmHARTValue != null)
            {
                enableCorrectedVolFrmHARTValue.ValueChanged += enableCorrectedVolFrmHART_ValueChanged;
            }

        }

        /// <summary>
        /// Handles the ValueChanged event of the enableCorrectedVolFrmHARTValue control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="ProLink.Core.ValueChangedEventArgs" /> instance containing the event data.</param>
        void enableCorrectedVolFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                // A value that cannot convert to bool is logged and the previous flag kept.
                try
                {IsVolumeCoilEnabled = Convert.ToBoolean(args.Value);
                }
                catch (Exception ex)
                {
                    this.log.Error("Exception Captured-failed to convert 'EnableCorrectedVolFrmHART' value to boolean in 'IsInputCoilEnabled' class ", ex);
                }
            }
        }

        /// <summary>
        /// The Subscription_DeviceSubscriptionEvent.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="eventArgs">The eventArgs<see cref="SubscriptionEvent"/>.</param>
        private void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null)
            {
                if (eventArgs.ItemValueResultCollection != null)
                {
                    if (eventArgs.ItemValueResultCollection.Contains("EnableCorrectedVolFrmHART"))
                    {
                        var itemValue = eventArgs.ItemValueResultCollection["EnableCorrectedVolFrmHART"];
                        try
                        {
                            if (itemValue.Value != null)
                            {
                                IsVolumeCoilEnabled = Convert.ToBoolean(itemValue.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            this.log.Error("Exception Captured-failed to convert 'EnableCorrectedVolFrmHART' value to boolean in 'IsInputCoilEnabled' class ", ex);
                        } 
                  }
                }
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            object result = null;
            var sc = StatusCode.Good;
            // A value cached by the load-time read is used first, saving a device read; the device
            // is read only when no cached value exists.
            if (this._Device.DataSource.ReadonLoadValueResultCollection != null && this._Device.DataSource.ReadonLoadValueResultCollection.Contains("EnableCorrectedVolFrmHART") && this._Device.DataSource.ReadonLoadValueResultCollection["EnableCorrectedVolFrmHART"].Value != null)
            {
                result = this._Device.DataSource.ReadonLoadValueResultCollection["EnableCorrectedVolFrmHART"].Value;
            }
            else
            {
                sc = this._Device.Read("EnableCorrectedVolFrmHART", out result);
            }

            // A failed read or null leaves the flag false; a non-bool value here throws, since
            // this path has no catch.
            if (StatusCode.IsGood(sc) && result != null)
            {
                this.IsVolumeCoilEnabled = Convert.ToBoolean(result);
            }
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns><c>true</c> if [is feature enabled] [the specified name]; otherwise, <c>false</c>.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // The name is ignored.
            return IsVolumeCoilEnabled;
        }

    }
}
