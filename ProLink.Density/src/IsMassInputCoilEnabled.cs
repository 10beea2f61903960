namespace ProLink.Density
{
    using System;
    using System.Collections.Generic;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// Defines the <see cref="IsMassInputCoilEnabled" />
    /// </summary>
    public class IsMassInputCoilEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// Reports whether mass flow calculation from HART is enabled; every feature name gets the
        /// same answer.
        /// </summary>
        private bool IsMassCoilEnabled;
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
        /// Initializes a new instance of the <see cref="IsMassInputCoilEnabled"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsMassInputCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
           
            this._Subscription = new DeviceDataChangeSubscription(device);
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableMassFlowCalcFrmHART") != null)
            {
                this._Subscription.AddItem(new Item("EnableMassFlowCalcFrmHART"));
            }
            // Subscribing, the initial read and the value container hook all happen only when the
            // device defines the tag; without it the flag is always false.
            if (this._Subscription.GetItems().Count > 0)
            {
                this._Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                this._Subscription.Subscribe();
                // The interval is set after Subscribe, so whether it applies to the first publish
                // depends on the subscription.
                this._Subscription.PublishingInterval = 60;
                device.AddSubscription(this._Subscription);
                this.Initialize();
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
                    if (eventArgs.ItemValueResultCollection.Contains("EnableMassFlowCalcFrmHART"))
                    {
                        var itemValue = eventArgs.ItemValueResultCollection["EnableMassFlowCalcFrmHART"];
                        // A value that cannot convert to bool is logged and the previous flag
                        // kept.
                        try
                        {
                            if (itemValue.Value != null)
                            {
                                IsMassCoilEnabled = Convert.ToBoolean(itemValue.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            this.log.Error("Exception Captured-failed to convert 'EnableMassFlowCalcFrmHART' value to boolean in 'IsInputCoilEnabled' class ", ex);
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
            // A value cached by the load-time read is used first; otherwise the device is read at
            // high priority.
            if (this._Device.DataSource.ReadonLoadValueResultCollection != null && this._Device.DataSource.ReadonLoadValueResultCollection.Contains("EnableMassFlowCalcFrmHART") && this._Device.DataSource.ReadonLoadValueResultCollection["EnableMassFlowCalcFrmHART"].Value != null)
            {
                result = this._Device.DataSource.ReadonLoadValueResultCollection["EnableMassFlowCalcFrmHART"].Value;
            }
            else
            {
                sc = this._Device.Read("EnableMassFlowCalcFrmHART", new OperationContext(IOPriority.High), out result);
            }

            // A failed read or null leaves the flag false; a non-bool value here throws, since
            // this path has no catch.
            if (StatusCode.IsGood(sc) && result != null)
            {
                this.IsMassCoilEnabled = Convert.ToBoolean(result);
            }

            // The container is hooked after the initial read, so an interface edit overrides the
            // device value from then on.
            var enableCorrectedVolFrmHARTValue = _Device.GetOrCreateValueContainer("EnableMassFlowCalcFrmHART");
            if (enableCorrectedVolFrmHARTValue != null)
            {
                enableCorrectedVolFrmHARTValue.ValueChanged += enableMassFlowCalcFrmHART_ValueChanged;
            }

        }

        /// <summary>
        /// Handles the ValueChanged event of the enableCorrectedVolFrmHARTValue control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="ProLink.Core.ValueChangedEventArgs" /> instance containing the event data.</param>
        void enableMassFlowCalcFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                try
                {
                    IsMassCoilEnabled = Convert.ToBoolean(args.Value);
                }
                catch (Exception ex)
                {
                    this.log.Error("Exception Captured-failed to convert 'EnableMassFlowCalcFrmHART' value to boolean in 'IsInputCoilEnabled' class ", ex);
                }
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
            return IsMassCoilEnabled;
        }
    }
}
