/*
 * Caches four device configuration codes (OutputOptionBoard, GasMeasurementType, ForkType and
 * InterfaceType) and answers named feature queries from them. Initialize subscribes to whichever
 * of the four items the device configuration defines. It reads them once when OutputOptionBoard is
 * defined, and UpdateResult then refreshes them from subscription events. GasMeasurementType is
 * also overwritten by value changes of SGMDeviceSelect. IsFeatureEnabled turns each feature name
 * into an equality test on the cached codes. A code still at its initial -1 matches no case, so
 * every query about it returns false.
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
    /// Class OrionDeviceTypeFeature.
    /// </summary>
    public class OrionDeviceTypeFeature : FeatureBase, IFeature
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// This holds the only subscription for the four codes; it is created in Initialize and
        /// registered with the device there.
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
        /// The output option board
        /// </summary>
        private int OutputOptionBoard = -1;

        /// <summary>
        /// The gas measurement type
        /// </summary>
        private int GasMeasurementType = -1;

        /// <summary>
        /// The fork type
        /// </summary>
        private int ForkType = -1;

        /// <summary>
        /// The interface type
        /// </summary>
        private int InterfaceType = -1;


        /// <summary>
        /// Initializes a new instance of the <see cref="OrionDeviceTypeFeature"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public OrionDeviceTypeFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // The subscription, the first read and the value-change hook are all set up while the
            // object is being constructed.
            this.Initialize();
        }

        /// <summary>
        /// Updates the result.
        /// </summary>
        /// <param name="dataCollection">The data collection.</param>
        private void UpdateResult(ItemValueResultCollection dataCollection)
        {
            // One try covers all four items. A value that Convert.ToInt32 rejects is logged, and
            // every item after it in this order keeps its old value, while the items before it
            // keep their new ones.
            try
            {
                // An item that is missing from the collection, or that carries a null value,
                // leaves its cached code untouched, so a partial collection updates only what it
                // carries.
                if (dataCollection.Contains("OutputOptionBoard"))
                {
                    var itemValue = dataCollection["OutputOptionBoard"];
                    if (itemValue.Value != null)
                    {
                        // For example, a value of 21 stored here makes OrionSGM true and unlocks
                        // the gas measurement cases in IsFeatureEnabled.
                        this.OutputOptionBoard = Convert.ToInt32(itemValue.Value);
                    }
                }

                if (dataCollection.Contains("GasMeasurementType"))
                {

                    var itemValue = dataCollection["GasMeasurementType"];
                    if (itemValue.Value != null)
                    {
                        this.GasMeasurementType = Convert.ToInt32(itemValue.Value);
                    }
                }

                if (dataCollection.Contains("ForkType"))
                {

                    var itemValue = dataCollection["ForkType"];
                    if (itemValue.Value != null)
                    {
                        this.ForkType = Convert.ToInt32(itemValue.Value);
                    }
                }

                if (dataCollection.Contains("InterfaceType"))
                {

                    var itemValue = dataCollection["InterfaceType"];
                    if (itemValue.Value != null)
                    {
                        this.InterfaceType = Convert.ToInt32(itemValue.Value);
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
            // An event without arguments or without a result collection is ignored, and the cached
            // codes stay as they are.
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
            this._Subscription = new DeviceDataChangeSubscription(this._Device);

            // Each item is subscribed only when the device configuration defines its tag. A device
            // without that tag keeps -1 for the code, so every query about it returns false.
            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("OutputOptionBoard") != null)
            {
                this._Subscription.AddItem(new Item("OutputOptionBoard"));
            }

            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("GasMeasurementType") != null)
            {
                this._Subscription.AddItem(new Item("GasMeasurementType"));
            }

            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("ForkType") != null)
            {
                this._Subscription.AddItem(new Item("ForkType"));
            }

            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("InterfaceType") != null)
            {
                this._Subscription.AddItem(new Item("InterfaceType"));
            }

            // The one-time read is gated only on OutputOptionBoard, yet it fetches every item
            // added above. Without this read, the codes are filled only once subscription events
            // arrive.
            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("OutputOptionBoard") != null)
            {
                // A non-good status skips the update, and the codes stay at -1 until an event
                // delivers them.
                if (StatusCode.IsGood(_Device.Read(new OperationContext(), _Subscription.GetItems(), out ItemResultCollection, out digInfoCollection)))
                {
                    if (ItemResultCollection != null)
                    {
                        this.UpdateResult(ItemResultCollection);
                    }
                }
            }

            this._Subscription.DeviceSubscriptionEvent += this.Subscription_DeviceSubscriptionEvent;
            _Subscription.PublishingInterval = 60;
            this._Subscription.Subscribe();
            this._Device.AddSubscription(this._Subscription);

            // GasMeasurementType has two sources, this container and the subscription. Whichever
            // reports last sets the value that the gas cases compare against.
            var gasMeasurementTypeValue = _Device.GetOrCreateValueContainer("SGMDeviceSelect");
            if (gasMeasurementTypeValue != null)
            {
                gasMeasurementTypeValue.ValueChanged += gasMeasurementTypeValue_ValueChanged;
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the gasMeasurementTypeValue control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="ProLink.Core.ValueChangedEventArgs" /> instance containing the event data.</param>
        void gasMeasurementTypeValue_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                // Unlike in UpdateResult, this conversion is not wrapped in a try/catch, so a
                // value that Convert.ToInt32 rejects throws out of the handler.
                this.GasMeasurementType = Convert.ToInt32(args.Value); //Get the device type from PV
            }
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns><c>true</c> if [is feature enabled] [the specified name]; otherwise, <c>false</c>.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Names that match no case fall through and return false.
            var ret = false;
            switch (name)
            {
                // The board code alone selects the family: 21 for OrionSGM, 22 for OrionForks and
                // 23 for OrionCDM.
                case "OrionSGM":
                    ret = this.OutputOptionBoard == 21;
                    break;
                case "OrionForks":
                    ret = this.OutputOptionBoard == 22;
                    break;
                case "OrionCDM":
                    ret = this.OutputOptionBoard == 23;
                    break;
                // The gas cases first require board 21 and otherwise break with ret still false.
                // For example, board 21 with GasMeasurementType 4 gives true for
                // IsOrionMolecularWeight, while board 22 with the same type gives false.
                case "IsOrionGasDensity":
                    if (this.OutputOptionBoard != 21)
                        break;
                    // The gas types are compared by exact equality against 0, 1, 2, 4 and 8. A
                    // value outside that set, such as 3, makes all five gas queries false.
                    ret = this.GasMeasurementType == 0;
                    break;
                case "IsOrionSpecificGravity":
                    if (this.OutputOptionBoard != 21)
                        break;
                    ret = this.GasMeasurementType == 1;
                    break;
                case "IsOrionRelativeDensity":
                    if (this.OutputOptionBoard != 21)
                        break;
                    ret = this.GasMeasurementType == 2;
                    break;
                case "IsOrionMolecularWeight":
                    if (this.OutputOptionBoard != 21)
                        break;
                    ret = this.GasMeasurementType == 4;
                    break;
                case "IsOrionGasBasic":
                    if (this.OutputOptionBoard != 21)
                        break;
                    ret = this.GasMeasurementType == 8;
                    break;
                // The fork cases mirror the gas cases. They require board 22 and compare ForkType
                // by equality against 0, 1, 2, 4 and 8.
                case "IsOrionForkDensity":
                    if (this.OutputOptionBoard != 22)
                        break;
                    ret = this.ForkType == 0;
                    break;
                case "IsOrionVisconic":
                    if (this.OutputOptionBoard != 22)
                        break;
                    ret = this.ForkType == 1;
                    break;
                case "IsOrionViscomaster":
                    if (this.OutputOptionBoard != 22)
                        break;
                    ret = this.ForkType == 2;
                    break;
                case "IsOrionViscomasterDynamic":
                    if (this.OutputOptionBoard != 22)
                        break;
                    ret = this.ForkType == 4;
                    break;
                case "IsOrionViscDradatia":
                    if (this.OutputOptionBoard != 22)
                        break;
                    ret = this.ForkType == 8;
                    break;
                // The interface queries do not check the board code; they only compare
                // InterfaceType against 1, 0 and 2.
                case "IsAnalogInterface":
                    ret = this.InterfaceType == 1;
                    break;
                case "IsSTPInterface":
                    ret = this.InterfaceType == 0;
                    break;
                case "IsRemoteInterface":
                    ret = this.InterfaceType == 2;
                    break;
            }
            return ret;
        }
    }
}
