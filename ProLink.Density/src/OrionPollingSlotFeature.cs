/*
 * Works out which measurement codes occupy the device's polled-variable slots and answers named
 * polling-slot queries. Initialize subscribes to whichever of the four slot code items the
 * configuration defines (PolledVariableCode1, PolledVariableCode2, DEN_PolledVariable_Code3 and
 * DEN_PolledVariable_Code4). It reads them once, and subscription events keep them refreshed after
 * that. Each call to UpdateResult clears nine flags and then sets one flag for each recognized
 * code found in any slot. IsFeatureEnabled maps a feature name onto one of those flags.
 */
namespace ProLink.Density
{
    using System;
    using System.Collections.Generic;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DataEntityLibrary;

    /// <summary>
    /// Class OrionPollingSlotFeature.
    /// </summary>
    public class OrionPollingSlotFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// The log
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These flags start false and are rebuilt from scratch by every call to UpdateResult; the
        /// flag set depends only on the latest collection.
        /// </summary>
        private bool CO2Enabled, COEnabled, N2Enabled, H2Enabled, ExtPressureEnabled, ExtTempEnabled,
                      MassFlowEnabled, VolumeFlowEnabled,DiagnosticDensityEnabled;

        private bool pollingfeature;

        /// <summary>
        /// The _ subscription
        /// </summary>
        private DeviceDataChangeSubscription _Subscription;

        /// <summary>
        /// The item result collection
        /// </summary>
        private ItemValueResultCollection ItemResultCollection;

        /// <summary>
        /// The dig information collection
        /// </summary>
        private DiagnosticInfoCollection digInfoCollection;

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
        /// Initializes a new instance of the <see cref="OrionPollingSlotFeature" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public OrionPollingSlotFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // As with the other features, the subscription and the first read happen during
            // construction.
            this.Initialize();
        }

        /// <summary>
        /// Updates the result.
        /// </summary>
        /// <param name="dataCollection">The data collection.</param>
        private void UpdateResult(ItemValueResultCollection dataCollection)
        {
            // Clearing all flags first means a code that appears in none of the slots of this
            // collection turns its flag off.
            this.CO2Enabled = false;
            this.COEnabled = false;
            this.N2Enabled = false;
            this.H2Enabled = false;
            this.ExtPressureEnabled = false;
            this.ExtTempEnabled = false;
            this.MassFlowEnabled = false;
            this.VolumeFlowEnabled = false;
            this.DiagnosticDensityEnabled = false;

            // A value that Convert.ToInt16 rejects ends the scan. The flags set so far stay true,
            // and the rest stay false.
            try
            {

                // Slot order does not matter, and a code appearing in two slots simply sets its
                // flag twice. For example, slots holding 53, 176, 178 and 0 set ExtPressureEnabled
                // and CO2Enabled, and all other flags stay false.
                foreach (ItemValueResult item in dataCollection)
                {
                    // A null value converts to 0, which matches no case, so an empty slot sets no
                    // flag.
                    switch (Convert.ToInt16(item.Value))
                    {
                        case 53:
                            //Pressure
                            this.ExtPressureEnabled = true;
                            break;
                        case 55:
                            //Temperature
                            this.ExtTempEnabled = true;
                            break;
                       case 176:
                            //CO2
                            this.CO2Enabled = true;
                            break;
                       case 177:
                            this.VolumeFlowEnabled = true;
                            break;
                       case 181:
                            //N2
                            this.N2Enabled = true;
                            break;
                       case 182:
                            //H2
                            this.H2Enabled = true;
                            break;
                       case 183:
                            //CO
                            this.COEnabled = true;
                            break;
                       case 185:
                            this.MassFlowEnabled = true;
                            break;
                       case 188:
                            //DiagnosticDensity
                            this.DiagnosticDensityEnabled = true;
                           break;
                       // The codes 178, 179, 180, 184, 186 and 187 are listed but set nothing,
                       // which is the same as any unlisted code.
                       case 178:
                            // None
                            break;
                       case 179:
                            // observed density
                            break;
                       case 180:
                            // temperature
                            break;
                       case 184:
                            // GasTotalDensity
                            break;
                       case 186:
                            // reynolds
                            break;
                       case 187:
                            // ResolverAngle
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Handles the DeviceSubscriptionEvent event of the Subscription control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.SubscriptionEvent" /> instance containing the event data.</param>
        private void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // An event without arguments or without a result collection is ignored, and the flags
            // keep their previous values.
            if (eventArgs != null)
            {
                if (eventArgs.ItemValueResultCollection != null)
                {
                    this.UpdateResult(eventArgs.ItemValueResultCollection);
                }
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Each slot item is subscribed only when the configuration defines its tag, so the
            // subscription may hold anywhere from zero to four items.
            this._Subscription = new DeviceDataChangeSubscription(this._Device);

            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("PolledVariableCode1") != null)
            {
                this._Subscription.AddItem(new Item("PolledVariableCode1"));
            }

            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("PolledVariableCode2") != null)
            {
                this._Subscription.AddItem(new Item("PolledVariableCode2"));
            }

            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("DEN_PolledVariable_Code3") != null)
            {
                this._Subscription.AddItem(new Item("DEN_PolledVariable_Code3"));
            }

            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("DEN_PolledVariable_Code4") != null)
            {
                this._Subscription.AddItem(new Item("DEN_PolledVariable_Code4"));
            }

            // Unlike in OrionDeviceTypeFeature, this read is not gated on any tag. A non-good
            // status leaves every flag false until a subscription event arrives.
            if (StatusCode.IsGood(_Device.Read(new OperationContext(), _Subscription.GetItems(), out ItemResultCollection, out digInfoCollection)))
            {
                if (ItemResultCollection != null)
                {
                    this.UpdateResult(ItemResultCollection);
                }
            }

            this._Subscription.DeviceSubscriptionEvent += this.Subscription_DeviceSubscriptionEvent;
            _Subscription.PublishingInterval = 60;
            this._Subscription.Subscribe();
            this._Device.AddSubscription(this._Subscription);
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if [is feature enabled] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            // Each name maps to exactly one flag, and the flag shows whether its code was found in
            // some slot at the last update.
            switch (name)
            {
                case "IsVolumeFlowPollingSlot":
                    pollingfeature = VolumeFlowEnabled;
                    break;
                case "IsMassFlowPollingSlot":
                    pollingfeature = MassFlowEnabled;
                    break;
                case "IsCO2PollingSlot":
                    pollingfeature = CO2Enabled;
                    break;
                case "IsPercentN2PollingSlot":
                    pollingfeature = N2Enabled;
                    break;
                case "IsPercentCOPollingSlot":
                    pollingfeature = COEnabled;
                    break;
                case "IsPercentH2PollingSlot":
                    pollingfeature = H2Enabled;
                    break;
                case "IsPressurePollingSlot":
                    pollingfeature = ExtPressureEnabled;
                    break;
                case "IsTemperaturePollingSlotExt":
                    pollingfeature = ExtTempEnabled;
                    break;
                case  "IsDiagnosticInputDensityPollingSlot":
                    pollingfeature = DiagnosticDensityEnabled;
                    break;
                // hack/special case for times device is polling temp
                case "IsTemperaturePollingSlot":
                    // This name and IsTemperaturePollingSlotExt both answer from ExtTempEnabled,
                    // which is set by code 55.
                    pollingfeature = ExtTempEnabled;
                    break;
            }
            return pollingfeature;
        }
    }
}
