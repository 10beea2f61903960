/*
 * Drives a WPF widget that shows three process variables for a device reached through
 * Context.Device, as gauges or digital values, with six totals or inventories in two rows below
 * them. Initialize registers data-item subscriptions and value-container handlers, and each undo
 * step is recorded in eventUnhooks. The Loaded event then runs SetupUI and
 * InitializeTotalAndInventory, and most later events (settings, language, output type, feature
 * key, byte order, enhanced density) run one or both again. SetupUI picks each gauge item from
 * literals, group defaults and saved settings, writes the choice back into the settings and calls
 * ShowOnGauge, while ProcessVariableAssignment labels each gauge header with the outputs its
 * variable feeds, using values cached from subscription events. SetupUI, SetTotalVariable and the
 * subscription handler re-invoke themselves on the UI thread, and Close and Dispose run the
 * recorded undo steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using System.ComponentModel;
using NLog;
using ProLink.Core.Configuration;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for Gen5ProcessVariableWidget.xaml
    /// </summary>
    public partial class Gen5ProcessVariableWidget : ProLinkWidgetControl
    {
        #region "Global Variable Declarations"
        /// <summary>
        /// NLog logger named after this class; it records the exceptions caught in the subscription
        /// handler, ShowHeader, ShowGuageMenu and the group-priority lookup.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Cache of the latest value of each subscribed data item, keyed by item name. Initialize
        /// adds one entry per subscription item with no value, and the subscription handler copies
        /// incoming values only into entries whose name is already present. Readvalue reads these
        /// values for the header assignment labels.
        /// </summary>
        public ItemValueResultCollection _ItemResultCollection = new ItemValueResultCollection();
        /// <summary>
        /// Holds the collection carried by the most recent subscription event; every event replaces
        /// it, and only that handler reads it.
        /// </summary>
        ItemValueResultCollection _ResultCollection = new ItemValueResultCollection();

        /// <summary>
        /// Keep holds the most recently reported header height, and value holds the largest height
        /// seen so far. Both are static, so one running maximum serves every instance of this
        /// widget, and nothing in this class ever lowers it.
        /// </summary>
        static double Keep;
        static double value;

        /// <summary>
        /// Last subscription returned in Initialize's loop; Dispose unhooks its event directly, and
        /// every hooked subscription is also unhooked through eventUnhooks.
        /// </summary>
        private IDeviceDataSubscription subscription;

        /// <summary>
        /// Undo actions, one per event handler hooked on a subscription or value container in
        /// Initialize. UnhookEvents runs and then empties them.
        /// </summary>
        private readonly List<Action> eventUnhooks = new List<Action>();

        /// <summary>
        /// Last observed Gas feature state, inverted: true means Gas was off. The subscription
        /// handler compares it with the device's current state, so an EnableGasStdVolCalcs update
        /// causes a rebuild only when Gas has actually switched.
        /// </summary>
        private bool _IsLiquid = true;

        /// <summary>
        /// Group whose ItemList decides which items the total and inventory rows may show.
        /// InitializeTotalAndInventory replaces it with the device's AllProcessVariables group each
        /// time it runs, and every SetRow method checks membership against whatever group is
        /// current.
        /// </summary>
        private Group AllProcessVargroup = new Group();

        #endregion "Global Variable Declarations"

        #region "Constructors"

        public Gen5ProcessVariableWidget()
        {
            // InitializeComponent must run first because it creates the named header elements
            // hooked below.
            InitializeComponent();
            // All three headers share one SizeChanged handler so their heights can be kept equal;
            // Dispose removes the same three hooks.
            Guage1Header.SizeChanged += new SizeChangedEventHandler(IsGuage1_SizeChanged);
            Guage2Header.SizeChanged += new SizeChangedEventHandler(IsGuage1_SizeChanged);
            Guage3Header.SizeChanged += new SizeChangedEventHandler(IsGuage1_SizeChanged);
        }
        #endregion "Constructors"

        #region "Methods"

        /// <summary>
        /// This function is used to get the height of Gauge headers to adjust guage widget's height
        /// The maximum height of guage header will be assigned to all the gauge headers
        /// </summary>
        private void IsGuage1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: the headers report 20, 34 and 28 in turn. value becomes 20, then 34, and
            // all three headers are set to 34; the 28 is ignored because it is not larger. A later
            // SizeChanged at exactly 34 fails the test below, so setting the heights does not
            // loop.
            Keep = e.NewSize.Height;
            if (Keep > value)
            {
                value = Keep;

                if (Guage1Header != null)
                    Guage1Header.Height = value;
                if (Guage2Header != null)
                    Guage2Header.Height = value;
                if (Guage3Header != null)
                    Guage3Header.Height = value;
            }
        }

        /// <summary>
        ///     This function is used to refresh all the widget UI and 
        ///     headers when resource provider culture change event is trigger. 
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            // SetupUI reloads the gauge titles from ResourceProvider and
            // InitializeTotalAndInventory rebuilds the lower rows, so both pick up strings for the
            // new culture.
            SetupUI();
            InitializeTotalAndInventory();
        }

        /// <summary>
        ///     This function is used to cleaup device and all event subscriptions.
        /// </summary>
        public override void Close()
        {
            // Handlers hooked directly in Initialize are removed first, then the recorded
            // subscription and value-container handlers. After that the device widget is detached
            // from the device and the base class closes.
            Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            Context.Device.Settings.PropertyChanged -= Settings_PropertyChanged;
            UnhookEvents();
            Context.Device.RemoveControl(DeviceWidget);
            base.Close();
        }
        /// <summary>
        /// Gets or sets the widget definition
        /// </summary>
        public WidgetDefinition WidgetDefinition { get { return Definition as WidgetDefinition; } set { Definition = value; } }

        /// <summary>
        /// This function is used to show variables based on type in the gauges
        /// </summary>
        public void ShowOnGauge(ProLinkContentControl containerControl, string name)
        {
            // Nothing is shown when the device settings have no DisplayType. "Digital" gives the
            // three gauge slots automatic height (NaN), and any other display type fixes them at
            // 128.
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.DisplayType))
            {
                if (Context.Device.Settings.DisplayType == "Digital")
                {
                    ProcessVariable11.Height = double.NaN;
                    ProcessVariable12.Height = double.NaN;
                    ProcessVariable13.Height = double.NaN;
                }
                else
                {
                    ProcessVariable11.Height = 128;
                    ProcessVariable12.Height = 128;
                    ProcessVariable13.Height = 128;
                }

                // For device type codes 70 to 74, 76, 78, 79 and 82, PhaseGeniusFlowSeverity is
                // always shown as a digital value, whatever DisplayType says. The slots return to
                // automatic height only when all three gauges are set to this item; otherwise the
                // heights chosen above stand. The return skips the DisplayType branch at the end.
                if (this.Context.Device.Identity.DeviceTypeCode == 70 || this.Context.Device.Identity.DeviceTypeCode == 71
                    || this.Context.Device.Identity.DeviceTypeCode == 72 || this.Context.Device.Identity.DeviceTypeCode == 73
                    || this.Context.Device.Identity.DeviceTypeCode == 74 || this.Context.Device.Identity.DeviceTypeCode == 78
                    || this.Context.Device.Identity.DeviceTypeCode == 76 || this.Context.Device.Identity.DeviceTypeCode == 79
                    || this.Context.Device.Identity.DeviceTypeCode == 82)
                {
                    if (name == "PhaseGeniusFlowSeverity")
                    {
                        DigitalControlDefinition definition = new DigitalControlDefinition();

                        definition.Name = containerControl.Name;
                        definition.DataItem = name;
                        definition.Formatter = "Float";

                        if (Context.Device.Settings.ProcessVariableSettings.ProcessVariable11 == "PhaseGeniusFlowSeverity" &&
                            Context.Device.Settings.ProcessVariableSettings.ProcessVariable12 == "PhaseGeniusFlowSeverity" &&
                            Context.Device.Settings.ProcessVariableSettings.ProcessVariable13 == "PhaseGeniusFlowSeverity")
                        {
                            ProcessVariable11.Height = double.NaN;
                            ProcessVariable12.Height = double.NaN;
                            ProcessVariable13.Height = double.NaN;
                        }
                        containerControl.ShowControl(definition);
                        return;
                    }
                }
                // Same device list and handling as above, for FlowRateSwitchStatus.
                if (this.Context.Device.Identity.DeviceTypeCode == 70 || this.Context.Device.Identity.DeviceTypeCode == 71
                    || this.Context.Device.Identity.DeviceTypeCode == 72 || this.Context.Device.Identity.DeviceTypeCode == 73
                    || this.Context.Device.Identity.DeviceTypeCode == 74 || this.Context.Device.Identity.DeviceTypeCode == 78
                    || this.Context.Device.Identity.DeviceTypeCode == 76 || this.Context.Device.Identity.DeviceTypeCode == 79
                    || this.Context.Device.Identity.DeviceTypeCode == 82)
                {
                    if (name == "FlowRateSwitchStatus")
                    {
                        DigitalControlDefinition definition = new DigitalControlDefinition();

                        definition.Name = containerControl.Name;
                        definition.DataItem = name;
                        definition.Formatter = "Float";

                        if (Context.Device.Settings.ProcessVariableSettings.ProcessVariable11 == "FlowRateSwitchStatus" &&
                            Context.Device.Settings.ProcessVariableSettings.ProcessVariable12 == "FlowRateSwitchStatus" &&
                            Context.Device.Settings.ProcessVariableSettings.ProcessVariable13 == "FlowRateSwitchStatus")
                        {
                            ProcessVariable11.Height = double.NaN;
                            ProcessVariable12.Height = double.NaN;
                            ProcessVariable13.Height = double.NaN;
                        }
                        containerControl.ShowControl(definition);
                        return;
                    }
                }
                // All other items follow DisplayType: "Digital" gives a digital control and
                // anything else a Gen5 gauge. Both format the value as Float.
                if (Context.Device.Settings.DisplayType == "Digital")
                {
                    DigitalControlDefinition definition = new DigitalControlDefinition();
                    definition.Name = containerControl.Name;
                    definition.DataItem = name;
                    definition.Formatter = "Float";

                    containerControl.ShowControl(definition);
                }
                else
                {
                    Gen5GuageControlDefinition definition = new Gen5GuageControlDefinition();
                    definition.Name = containerControl.Name;
                    definition.DataItem = name;
                    definition.Formatter = "Float";
                    containerControl.ShowControl(definition);
                }
            }
        }

        /// <summary>
        /// This function is used to show top one header for main variables if nothing is configured.
        /// </summary>
        private void SetupGauge1(string itemName)
        {
            // Assigns the item to the top gauge. It saves the item in ProcessVariable11 so later
            // SetupUI runs keep it, and tags the header with the item name that
            // ProcessVariableAssignment compares against. It sets the localized title only when
            // the device defines the item, so an unknown item keeps the old title. Finally it
            // builds the gauge control and refreshes the header's output label.
            Guage1Header.Context = this.Context;
            Guage1Header.DeviceWidget = DeviceWidget;

            Context.Device.Settings.ProcessVariableSettings.ProcessVariable11 = itemName;

            Guage1Header.Tag = itemName;
            var dataItemDefinition = Context.Device.GetDataItemDefinition(itemName);
            if (dataItemDefinition != null)
            {
                Guage1Header.Title = Context.ResourceProvider.GetString(dataItemDefinition.Label);
            }
            ShowOnGauge(ProcessVariable11, itemName);
            ProcessVariableAssignment(Guage1Header);
        }

        /// <summary>
        /// This function is used to show middle one header for main variables if nothing is configured.
        /// </summary>
        private void SetupGauge2(string itemName)
        {
            // Same steps as SetupGauge1 for the middle gauge, saving the item in
            // ProcessVariable12.
            Guage2Header.Context = this.Context;
            Guage2Header.DeviceWidget = DeviceWidget;

            Context.Device.Settings.ProcessVariableSettings.ProcessVariable12 = itemName;

            Guage2Header.Tag = itemName;
            var dataItemDefinition = Context.Device.GetDataItemDefinition(itemName);
            if (dataItemDefinition != null)
            {
                Guage2Header.Title = Context.ResourceProvider.GetString(dataItemDefinition.Label);
            }
            ShowOnGauge(ProcessVariable12, itemName);
            ProcessVariableAssignment(Guage2Header);
        }
        /// <summary>
        /// This function is used to show last header for main variables if nothing is configured.
        /// </summary>
        private void SetupGauge3(string itemName)
        {
            // Same steps for the last gauge, saving the item in ProcessVariable13; the header Tag
            // is read back from that setting.
            Context.Device.Settings.ProcessVariableSettings.ProcessVariable13 = itemName;

            Guage3Header.Tag = Context.Device.Settings.ProcessVariableSettings.ProcessVariable13;
            var dataItemDefinition = Context.Device.GetDataItemDefinition(itemName);
            if (dataItemDefinition != null)
            {
                Guage3Header.Title = Context.ResourceProvider.GetString(dataItemDefinition.Label);
            }
            ShowOnGauge(ProcessVariable13, itemName);
            ProcessVariableAssignment(Guage3Header);
        }

        /// <summary>
        /// This function is used to configure gauge widget while loading, 
        /// when language or culture change is triggered and when settings are changed.
        /// </summary>
        private void SetupUI()
        {
            // Works only on the UI thread; calls from other threads re-enter through
            // Dispatcher.Invoke below. Each gauge item starts as a literal, is replaced by a group
            // definition default, and is replaced again by the saved setting if that item belongs
            // to the ProcessVariables group. CheckFlowType then adjusts the result for the Gas
            // feature. Nothing changes when the device has no ProcessVariables group.
            if (this.Dispatcher.CheckAccess())
            {
                string mdefaultPV1 = "MassFlowRate";
                string mdefaultPV2 = "VolumeFlowRate";
                string mdefaultPV3 = "Density";
                Group groupProcVar = Context.Device.GetGroup("ProcessVariables");

                // Output types 2, 4 and 6 on a non-HART device use DefaultPV1 to DefaultPV3 of the
                // group definition without a membership check. Every other case uses DefaultPV4 to
                // DefaultPV6, and only when the group contains them.
                ushort outputType = Context.Device.ReadValue<ushort>("OutputType");
                if ((outputType == 2 || outputType == 4 || outputType == 6) && !this.Context.Device.IsFeatureEnabled("IsHart"))
                {
                    if (groupProcVar != null)
                    {
                        GroupDefinition group = Context.Device.GetGroupDefinition(groupProcVar.Name);
                        if (group != null && !string.IsNullOrWhiteSpace(group.DefaultPV1))
                        {
                            mdefaultPV1 = group.DefaultPV1;
                        }
                        // Example: a saved ProcessVariable11 of Temperature wins only if the group
                        // lists it. A stale value that is not in the group is ignored, the default
                        // is kept, and SetupGauge1 then overwrites the saved setting with that
                        // default.
                        if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11)
                            && groupProcVar.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11))
                        {
                            mdefaultPV1 = Context.Device.Settings.ProcessVariableSettings.ProcessVariable11;
                        }

                        mdefaultPV1 = CheckFlowType(mdefaultPV1);

                        SetupGauge1(mdefaultPV1);

                        if (group != null && !string.IsNullOrWhiteSpace(group.DefaultPV2))
                        {
                            mdefaultPV2 = group.DefaultPV2;
                        }
                        if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12)
                            && groupProcVar.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12))
                        {
                            mdefaultPV2 = Context.Device.Settings.ProcessVariableSettings.ProcessVariable12;
                        }

                        mdefaultPV2 = CheckFlowType(mdefaultPV2);

                        SetupGauge2(mdefaultPV2);

                        if (group != null && !string.IsNullOrWhiteSpace(group.DefaultPV3))
                        {
                            mdefaultPV3 = group.DefaultPV3;
                        }
                        if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13)
                            && groupProcVar.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13))
                        {
                            mdefaultPV3 = Context.Device.Settings.ProcessVariableSettings.ProcessVariable13;
                        }

                        mdefaultPV3 = CheckFlowType(mdefaultPV3);

                        SetupGauge3(mdefaultPV3);
                    }
                }
                else
                {
                    if (groupProcVar != null)
                    {
                        GroupDefinition group = Context.Device.GetGroupDefinition(groupProcVar.Name);
                        // Here the group default must also be a member of the group; otherwise the
                        // literal default, such as MassFlowRate, remains.
                        if (group != null && !string.IsNullOrWhiteSpace(group.DefaultPV4)
                            && groupProcVar.ItemList.Contains(group.DefaultPV4))
                        {
                            mdefaultPV1 = group.DefaultPV4;
                        }
                        if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11)
                            && groupProcVar.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11))
                        {
                            mdefaultPV1 = Context.Device.Settings.ProcessVariableSettings.ProcessVariable11;
                        }

                        mdefaultPV1 = CheckFlowType(mdefaultPV1);

                        SetupGauge1(mdefaultPV1);

                        if (group != null && !string.IsNullOrWhiteSpace(group.DefaultPV5)
                            && groupProcVar.ItemList.Contains(group.DefaultPV5))
                        {
                            mdefaultPV2 = group.DefaultPV5;
                        }
                        if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12)
                            && groupProcVar.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12))
                        {
                            mdefaultPV2 = Context.Device.Settings.ProcessVariableSettings.ProcessVariable12;
                        }

                        mdefaultPV2 = CheckFlowType(mdefaultPV2);

                        SetupGauge2(mdefaultPV2);

                        if (group != null && !string.IsNullOrWhiteSpace(group.DefaultPV6)
                            && groupProcVar.ItemList.Contains(group.DefaultPV6))
                        {
                            mdefaultPV3 = group.DefaultPV6;
                        }
                        if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13)
                            && groupProcVar.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13))
                        {
                            mdefaultPV3 = Context.Device.Settings.ProcessVariableSettings.ProcessVariable13;
                        }


                        mdefaultPV3 = CheckFlowType(mdefaultPV3);

                        SetupGauge3(mdefaultPV3);
                    }
                }
            }
            else
            {
                // Dispatcher.Invoke blocks the calling thread until SetupUI has finished on the UI
                // thread.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetupUIDelegate(SetupUI));
            }
        }

        /// <summary>
        /// Keeps the volume flow item consistent with the Gas feature. With Gas enabled,
        /// VolumeFlowRate becomes GSVRefVolumeFlowRate; with Gas disabled, the reverse happens; any
        /// other name is returned unchanged. Example: a saved VolumeFlowRate on a device with Gas
        /// enabled is shown as GSVRefVolumeFlowRate.
        /// </summary>
        private string CheckFlowType(string variable)
        {
            if (variable == "VolumeFlowRate" && Context.Device.IsFeatureEnabled("Gas"))
            {
                return "GSVRefVolumeFlowRate";
            }
            else if (variable == "GSVRefVolumeFlowRate" && !Context.Device.IsFeatureEnabled("Gas"))
            {
                return "VolumeFlowRate";
            }
            else
                return variable;
        }

        /// <summary>
        ///     This function is used to configure widget while loading gauge widget.
        /// </summary>
        public override void Initialize()
        {
            // Only wiring happens here; the gauges and rows are first built when the Loaded event
            // fires.
            base.Initialize();

            this.Loaded += Gen5ProcessVariableWidget_Loaded;

            // Each gauge container gets this widget's DeviceWidget and this widget as its
            // ContainerControl before any control is shown in it.
            ProcessVariable11.DeviceWidget = this.DeviceWidget;
            ProcessVariable11.ContainerControl = this;
            ProcessVariable12.DeviceWidget = this.DeviceWidget;
            ProcessVariable12.ContainerControl = this;
            ProcessVariable13.DeviceWidget = this.DeviceWidget;
            ProcessVariable13.ContainerControl = this;

            // Each name selects a subscription whose items are registered in
            // _ItemResultCollection, so the subscription handler can cache their values for
            // Readvalue.
            string[] tempDataItemList = { "ChannelAssignment", "ChannelVariableAssignment", "EnableGasStdVolCalcs" };

            foreach (string listName in tempDataItemList)
            {
                // The field keeps only the last subscription created. Every hooked subscription is
                // also recorded so that its event can be unhooked later.
                subscription = Context.Device.GetOrCreateSubscription(listName);
                if (subscription != null)
                {
                    // Entries start without values, so Readvalue returns null for them until a
                    // subscription event fills them in.
                    foreach (var item in subscription.GetItems())
                    {
                        ItemValueResult itemrow = new ItemValueResult();

                        itemrow.Name = item.Name;

                        _ItemResultCollection.Add(itemrow);
                    }
                    subscription.DeviceSubscriptionEvent += Gen5ProcessVariableSubscription_DeviceSubscriptionEvent;
                    // A local copy is captured so each undo action removes the handler from its
                    // own subscription, not from whatever the subscription field holds when the
                    // action runs.
                    IDeviceDataSubscription hookedSubscription = subscription;
                    eventUnhooks.Add(() => hookedSubscription.DeviceSubscriptionEvent -= Gen5ProcessVariableSubscription_DeviceSubscriptionEvent);
                }
            }

            // Seeds _IsLiquid with the current Gas state, so the first EnableGasStdVolCalcs update
            // does not trigger a rebuild unless the state has changed since.
            if (Context.Device.IsFeatureEnabled("Gas"))
            {
                _IsLiquid = false;
            }

            // ShowHeader configures the navigation header before the device widget starts its data
            // subscription.
            ShowHeader();
            DeviceWidget.Subscribe();

            Context.Device.Settings.PropertyChanged += Settings_PropertyChanged;
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;

            // Shrinkage factor mode and OutputType are watched only on non-HART devices. Both lead
            // to the same OutputType handler, which reads OutputType from the device rather than
            // from the event.
            IValueContainer shrinkageFactorMode = Context.Device.GetOrCreateValueContainer("ShrinkageFactorCalculation_On");
            if (shrinkageFactorMode != null && !this.Context.Device.IsFeatureEnabled("IsHart"))
            {
                shrinkageFactorMode.ValueChanged += OutputTypeContainer_ValueChanged;
                eventUnhooks.Add(() => shrinkageFactorMode.ValueChanged -= OutputTypeContainer_ValueChanged);
            }

            IValueContainer externalWaterCutInput = Context.Device.GetOrCreateValueContainer("ExternalWaterCutInput");
            if (externalWaterCutInput != null)
            {
                externalWaterCutInput.ValueChanged += ExternalWaterCutInput_ValueChanged;
                eventUnhooks.Add(() => externalWaterCutInput.ValueChanged -= ExternalWaterCutInput_ValueChanged);
            }

            IValueContainer outputTypeContainer = Context.Device.GetOrCreateValueContainer("OutputType");
            if (outputTypeContainer != null && !this.Context.Device.IsFeatureEnabled("IsHart"))
            {
                outputTypeContainer.ValueChanged += OutputTypeContainer_ValueChanged;
                eventUnhooks.Add(() => outputTypeContainer.ValueChanged -= OutputTypeContainer_ValueChanged);
            }

            IValueContainer featureKeyCode = Context.Device.GetOrCreateValueContainer("FeatureKeyCode");
            if (featureKeyCode != null)
            {
                featureKeyCode.ValueChanged += FeatureKeyCode_ValueChanged;
                eventUnhooks.Add(() => featureKeyCode.ValueChanged -= FeatureKeyCode_ValueChanged);
            }

            // The two byte-order containers store their new value in the data source's byte-order
            // settings before the gauges are rebuilt.
            IValueContainer floatingPointByteOrder = Context.Device.GetOrCreateValueContainer("FloatingPointByteOrderCode");
            if (floatingPointByteOrder != null)
            {
                floatingPointByteOrder.ValueChanged += FloatingPointByteOrderContainer_ValueChanged;
                eventUnhooks.Add(() => floatingPointByteOrder.ValueChanged -= FloatingPointByteOrderContainer_ValueChanged);
            }

            IValueContainer doublefloatingPointByteOrder = Context.Device.GetOrCreateValueContainer("ModbusDoublePrecisionFloatingPointByteOrder");
            if (doublefloatingPointByteOrder != null)
            {
                doublefloatingPointByteOrder.ValueChanged += DoubleFloatingPointByteOrderContainer_ValueChanged;
                eventUnhooks.Add(() => doublefloatingPointByteOrder.ValueChanged -= DoubleFloatingPointByteOrderContainer_ValueChanged);
            }

            IValueContainer fuelConsumptionTypeContainer = Context.Device.GetOrCreateValueContainer("EnableFuelConsumption");
            if (fuelConsumptionTypeContainer != null)
            {
                fuelConsumptionTypeContainer.ValueChanged += FuelConsumptionType_ValueChanged;
                eventUnhooks.Add(() => fuelConsumptionTypeContainer.ValueChanged -= FuelConsumptionType_ValueChanged);
            }

            // EnableEnhancedDensity and EnhancedDensityMode share one handler. It forwards to the
            // external water cut handler, so a change to either rebuilds gauges and rows.
            IValueContainer enableEnhancedDensityValueContainer = Context.Device.GetOrCreateValueContainer("EnableEnhancedDensity");
            if (enableEnhancedDensityValueContainer != null)
            {
                enableEnhancedDensityValueContainer.ValueChanged += EnableEnhancedDensity_ValueChanged;
                eventUnhooks.Add(() => enableEnhancedDensityValueContainer.ValueChanged -= EnableEnhancedDensity_ValueChanged);
            }

            IValueContainer enhancedDensityModeValueContainer = Context.Device.GetOrCreateValueContainer("EnhancedDensityMode");
            if (enhancedDensityModeValueContainer != null)
            {
                enhancedDensityModeValueContainer.ValueChanged += EnableEnhancedDensity_ValueChanged;
                eventUnhooks.Add(() => enhancedDensityModeValueContainer.ValueChanged -= EnableEnhancedDensity_ValueChanged);
            }
        }

        /// <summary>
        /// Runs every recorded undo action and empties the list. Both Close and Dispose call it, so
        /// the second call finds nothing to do.
        /// </summary>
        private void UnhookEvents()
        {
            foreach (Action unhook in eventUnhooks)
            {
                unhook();
            }
            eventUnhooks.Clear();
        }

        /// <summary>
        /// Reuses the water cut handler: a non-null value rebuilds gauges and rows.
        /// </summary>
        private void EnableEnhancedDensity_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            ExternalWaterCutInput_ValueChanged(sender, args);
        }

        private void FuelConsumptionType_ValueChanged(object sender, ValueChangedEventArgs args)
        {

            // Any non-null value, whatever it is, resets the six rows to this definition's
            // defaults and the gauges to MassFlowRate, VolumeFlowRate and Density, saving the
            // gauge choices. Each SetRow call shows the passed default when AllProcessVargroup
            // contains it; otherwise that row's own fallback chain decides.
            GroupDefinition groupDefinition = Context.Device.GetGroupDefinition("AllProcessVariables");

            if (args != null && args.Value != null)
            {
                SetRow2Column1(groupDefinition.DefaultRow2Column1PV);
                SetRow2Column2(groupDefinition.DefaultRow2Column2PV);
                SetRow2Column3(groupDefinition.DefaultRow2Column3PV);

                SetRow3Column1(groupDefinition.DefaultRow3Column1PV);
                SetRow3Column2(groupDefinition.DefaultRow3Column2PV);
                SetRow3Column3(groupDefinition.DefaultRow3Column3PV);

                SetupGauge1("MassFlowRate");
                SetupGauge2("VolumeFlowRate");
                SetupGauge3("Density");
            }
        }

        /// <summary>
        /// First build of the UI. InitializeTotalAndInventory reloads AllProcessVargroup before it
        /// fills the rows.
        /// </summary>
        private void Gen5ProcessVariableWidget_Loaded(object sender, RoutedEventArgs e)
        {
            SetupUI();
            InitializeTotalAndInventory();
        }

        /// <summary>
        /// Stops the System.Timers.Timer that raised the event, so it fires only once.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            (sender as System.Timers.Timer).Stop();
        }

        private void ExternalWaterCutInput_ValueChanged(object sender, ValueChangedEventArgs args)
        {

            // A null value is ignored; any other value rebuilds gauges and rows from the current
            // settings.
            if (args != null && args.Value != null)
            {
                SetupUI();
                InitializeTotalAndInventory();
            }
        }

        private void OutputTypeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // The output type is read back from the device, so args.Value only gates the first
            // part. OutputType 2, 4 or 6 sets and saves the gauges NetFlowOilAtLine,
            // NetFlowWaterAtLine and DensityOilAtLineSGU. OutputType 1 or 3 changes only the rows,
            // and any other value restores the group defaults and the MassFlowRate, VolumeFlowRate
            // and Density gauges. SetupUI and InitializeTotalAndInventory then run even when
            // args.Value is null.
            ushort outputType = Context.Device.ReadValue<ushort>("OutputType");

            GroupDefinition groupDefinition = Context.Device.GetGroupDefinition("AllProcessVariables");

            if (args.Value != null)
            {
                if (outputType == 2 || outputType == 4 || outputType == 6)
                {
                    SetupGauge1("NetFlowOilAtLine");
                    SetupGauge2("NetFlowWaterAtLine");
                    SetupGauge3("DensityOilAtLineSGU");

                    SetRow2Column1("ConfigInventry4");
                    SetRow2Column2("ConfigInventry6");
                    SetRow2Column3("WaterCutAtLine");

                    SetRow3Column1("DriveGain");
                    SetRow3Column2("GasVoidFraction");
                    SetRow3Column3("Temperature");
                }
                else if (outputType == 1 || outputType == 3)
                {
                    SetRow2Column1(groupDefinition.DefaultRow2Column1PV);
                    SetRow2Column2(groupDefinition.DefaultRow2Column2PV);
                    SetRow2Column3("DriveGain");

                    SetRow3Column1(groupDefinition.DefaultRow3Column1PV);
                    SetRow3Column2("GasVoidFraction");
                    SetRow3Column3("Temperature");
                }
                else
                {
                    SetRow2Column1(groupDefinition.DefaultRow2Column1PV);
                    SetRow2Column2(groupDefinition.DefaultRow2Column2PV);
                    SetRow2Column3(groupDefinition.DefaultRow2Column3PV);

                    SetRow3Column1(groupDefinition.DefaultRow3Column1PV);
                    SetRow3Column2(groupDefinition.DefaultRow3Column2PV);
                    SetRow3Column3(groupDefinition.DefaultRow3Column3PV);

                    SetupGauge1("MassFlowRate");
                    SetupGauge2("VolumeFlowRate");
                    SetupGauge3("Density");
                }
            }
            SetupUI();
            InitializeTotalAndInventory();
        }

        private void DoubleFloatingPointByteOrderContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // The new value is converted with Convert.ToInt32, which throws on a non-numeric
                // value, and stored in the double precision byte order setting before SetupUI
                // redraws the gauges.
                Context.Device.DataSource.DoubleFloatingPointByteorderSettings.DoubleFloatingPointByteorder = Convert.ToInt32(args.Value);
                SetupUI();
            }
        }

        private void FloatingPointByteOrderContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Same as the double precision handler, for the single precision byte order
                // setting.
                Context.Device.DataSource.FloatingPointByteorderSettings.FloatingPointByteorder = Convert.ToInt32(args.Value);
                SetupUI();
            }
        }

        private void FeatureKeyCode_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Device type code 0x41 with the FrequencyInputOnly feature ignores feature key
            // changes; on other devices a non-null value rebuilds gauges and rows.
            if (this.Context.Device.Identity.DeviceTypeCode == 0x41 && this.Context.Device.IsFeatureEnabled("FrequencyInputOnly"))
            {
                return;
            }
            if (args != null && args.Value != null)
            {
                SetupUI();
                InitializeTotalAndInventory();
            }
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Any settings property change rebuilds everything, rereading the gauge choices from
            // the settings that SetupUI itself writes.
            SetupUI();
            InitializeTotalAndInventory();
        }

        public void SetTotalVariable(ProLinkContentControl contentControl, string name, string DefaultName, Group group)
        {
            // Works only on the UI thread; other threads are marshalled through Dispatcher.Invoke,
            // which passes contentControl plus the remaining three arguments back to this method.
            // The item shown is name when the group lists it, or when it is one of
            // NetTotalOilAtLine, NetTotalWaterAtLine, WaterCutAtLine or GasVoidFraction; otherwise
            // it is DefaultName. Example: WaterCutAtLine outside the group is still shown. When
            // group is null, DataItem is left unset.
            if (this.Dispatcher.CheckAccess())
            {
                contentControl.DeviceWidget = this.DeviceWidget;
                contentControl.ContainerControl = this;
                GaugeBottomControlDefinition definition = new GaugeBottomControlDefinition();
                definition.Name = contentControl.Name;

                if (group != null)
                {
                    if (group.ItemList.Contains(name) || name == "NetTotalOilAtLine" || name == "NetTotalWaterAtLine" || name == "WaterCutAtLine" || name == "GasVoidFraction")
                    {
                        definition.DataItem = name;
                    }
                    else
                    {
                        definition.DataItem = DefaultName;
                    }
                }

                definition.TypeOf = "GaugeBottomControl";

                definition.Valign = "Stretch";
                definition.Halign = "Stretch";

                contentControl.ShowControl(definition);

            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetTotalVariableDelegate(SetTotalVariable), contentControl, new Object[] { name, DefaultName, group });
            }
        }

        private void SetRow2Column1(string itemName)
        {
            GroupDefinition groupDefinition = Context.Device.GetGroupDefinition("AllProcessVariables");

            // Fallback passed to SetTotalVariable as DefaultName. It starts as MassTotal, becomes
            // DefaultRow2Column1PV when the group contains it, and becomes the saved
            // ProcessVariable21 when the group contains that. Example: a saved VolumeTotal in the
            // group gives VolumeTotal whatever the definition default is, but itemName still wins
            // if the group lists it. A null group definition skips the middle step.
            string massTotal = "MassTotal";
            if (groupDefinition != null && !string.IsNullOrWhiteSpace(groupDefinition.DefaultRow2Column1PV)
                && AllProcessVargroup.ItemList.Contains(groupDefinition.DefaultRow2Column1PV))
            {
                massTotal = groupDefinition.DefaultRow2Column1PV;
            }
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21)
                && AllProcessVargroup.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21))
            {
                massTotal = Context.Device.Settings.ProcessVariableSettings.ProcessVariable21;
            }

            SetTotalVariable(ProcessVariable21, itemName, massTotal, AllProcessVargroup);
        }

        private void SetRow2Column2(string itemName)
        {
            // Same fallback chain as SetRow2Column1 for row 2 column 2, starting from VolumeTotal
            // and ProcessVariable22.
            GroupDefinition groupDefinition = Context.Device.GetGroupDefinition("AllProcessVariables");

            string volumeTotal = "VolumeTotal";
            if (groupDefinition != null && !string.IsNullOrWhiteSpace(groupDefinition.DefaultRow2Column2PV)
                && AllProcessVargroup.ItemList.Contains(groupDefinition.DefaultRow2Column2PV))
            {
                volumeTotal = groupDefinition.DefaultRow2Column2PV;
            }
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22)
                && AllProcessVargroup.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22))
            {
                volumeTotal = Context.Device.Settings.ProcessVariableSettings.ProcessVariable22;
            }

            SetTotalVariable(ProcessVariable22, itemName, volumeTotal, AllProcessVargroup);
        }

        private void SetRow2Column3(string itemName)
        {
            // Same fallback chain for row 2 column 3, starting from DriveGain and
            // ProcessVariable23.
            GroupDefinition groupDefinition = Context.Device.GetGroupDefinition("AllProcessVariables");

            string dirveGain = "DriveGain";
            if (groupDefinition != null && !string.IsNullOrWhiteSpace(groupDefinition.DefaultRow2Column3PV)
                && AllProcessVargroup.ItemList.Contains(groupDefinition.DefaultRow2Column3PV))
            {
                dirveGain = groupDefinition.DefaultRow2Column3PV;
            }
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23)
                && AllProcessVargroup.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23))
            {
                dirveGain = Context.Device.Settings.ProcessVariableSettings.ProcessVariable23;
            }

            SetTotalVariable(ProcessVariable23, itemName, dirveGain, AllProcessVargroup);
        }

        private void SetRow3Column1(string itemName)
        {
            // Same fallback chain for row 3 column 1, starting from MassInventory and
            // ProcessVariable31.
            GroupDefinition groupDefinition = Context.Device.GetGroupDefinition("AllProcessVariables");

            string massInventory = "MassInventory";
            if (groupDefinition != null && !string.IsNullOrWhiteSpace(groupDefinition.DefaultRow3Column1PV)
                && AllProcessVargroup.ItemList.Contains(groupDefinition.DefaultRow3Column1PV))
            {
                massInventory = groupDefinition.DefaultRow3Column1PV;
            }
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31)
                && AllProcessVargroup.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31))
            {
                massInventory = Context.Device.Settings.ProcessVariableSettings.ProcessVariable31;
            }

            SetTotalVariable(ProcessVariable31, itemName, massInventory, AllProcessVargroup);
        }

        private void SetRow3Column2(string itemName)
        {
            // Same fallback chain for row 3 column 2, starting from VolumeInventory and
            // ProcessVariable32.
            GroupDefinition groupDefinition = Context.Device.GetGroupDefinition("AllProcessVariables");

            string volumeInventory = "VolumeInventory";
            if (groupDefinition != null && !string.IsNullOrWhiteSpace(groupDefinition.DefaultRow3Column2PV)
                && AllProcessVargroup.ItemList.Contains(groupDefinition.DefaultRow3Column2PV))
            {
                volumeInventory = groupDefinition.DefaultRow3Column2PV;
            }
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32)
                && AllProcessVargroup.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32))
            {
                volumeInventory = Context.Device.Settings.ProcessVariableSettings.ProcessVariable32;
            }

            SetTotalVariable(ProcessVariable32, itemName, volumeInventory, AllProcessVargroup);
        }

        private void SetRow3Column3(string itemName)
        {
            // Same fallback chain for row 3 column 3, starting from Temperature and
            // ProcessVariable33.
            GroupDefinition groupDefinition = Context.Device.GetGroupDefinition("AllProcessVariables");

            string temperature = "Temperature";
            if (groupDefinition != null && !string.IsNullOrWhiteSpace(groupDefinition.DefaultRow3Column3PV)
                && AllProcessVargroup.ItemList.Contains(groupDefinition.DefaultRow3Column3PV))
            {
                temperature = groupDefinition.DefaultRow3Column3PV;
            }
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33)
                && AllProcessVargroup.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33))
            {
                temperature = Context.Device.Settings.ProcessVariableSettings.ProcessVariable33;
            }

            SetTotalVariable(ProcessVariable33, itemName, temperature, AllProcessVargroup);
        }

        private void InitializeTotalAndInventory()
        {
            // The group is refreshed first because every SetRow call checks membership in it. Each
            // row is then given its saved setting, so a row with an unset or unknown setting shows
            // its fallback default.
            AllProcessVargroup = Context.Device.GetGroup("AllProcessVariables");

            SetRow2Column1(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21);
            SetRow2Column2(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22);
            SetRow2Column3(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23);

            SetRow3Column1(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31);
            SetRow3Column2(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32);
            SetRow3Column3(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33);
        }

        /// <summary>
        ///     This function is attached to subscription which doesn't take any of the parameters. 
        /// </summary>
        private void Gen5ProcessVariableSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Subscription events are re-invoked synchronously on the UI thread. eventArgs must be
            // a ResultValueItemsEventArgs, because the casts here sit outside the per-item try.
            if (!(this.Dispatcher.CheckAccess()))
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Gen5DeviceSubscribeDelegateDelegate(Gen5ProcessVariableSubscription_DeviceSubscriptionEvent), sender, new object[] { eventArgs });
                return;
            }

            // Each incoming value is copied into the matching cache entry. An EnableGasStdVolCalcs
            // item triggers a full rebuild only when the Gas feature differs from the state last
            // recorded in _IsLiquid. Every other item refreshes the three header assignment
            // labels, which read the cache through Readvalue. An exception on one item is logged
            // and the loop moves on.
            _ResultCollection = ((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection;
            foreach (ItemValueResult item in ((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection)
            {
                try
                {
                    if (this.Context != null && this.Context.Device != null)
                    {
                        if (_ResultCollection != null && _ResultCollection.Contains(item.Name))
                        {
                            if (_ItemResultCollection != null && _ItemResultCollection.Contains(item.Name))
                                _ItemResultCollection[item.Name].Value = _ResultCollection[item.Name].Value;

                            //Check whether gas is enabled or not because we are waiting for ESM to process these values.
                            if (item.Name == "EnableGasStdVolCalcs")
                            {
                                // Example: Gas was off (_IsLiquid true) and is now enabled, so the
                                // UI is rebuilt and _IsLiquid becomes false; a second update with
                                // Gas still on changes nothing.
                                if (_IsLiquid == true && this.Context.Device.IsFeatureEnabled("Gas"))
                                {
                                    SetupUI();
                                    InitializeTotalAndInventory();
                                    _IsLiquid = false;
                                }
                                else if (_IsLiquid == false && !this.Context.Device.IsFeatureEnabled("Gas"))
                                {
                                    SetupUI();
                                    InitializeTotalAndInventory();
                                    _IsLiquid = true;
                                }
                            }
                            else
                            {

                                ProcessVariableAssignment(Guage1Header);
                                ProcessVariableAssignment(Guage2Header);
                                ProcessVariableAssignment(Guage3Header);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                    ;
                }
            }
        }

        /// <summary>
        /// Returns the cached value of a subscribed item as a string. It returns null when the name
        /// was never registered or no value has arrived yet.
        /// </summary>
        public string Readvalue(string name)
        {
            if (_ItemResultCollection != null && this._ItemResultCollection.Contains(name))
            {
                var tempItemvalueResult = this._ItemResultCollection[name];
                if (tempItemvalueResult != null && tempItemvalueResult.Value != null)
                {
                    return tempItemvalueResult.Value.ToString();
                }
            }
            return null;
        }

        private void ProcessVariableAssignment_4200(GaugeHeader header)
        {
            // Label builder used for device type codes 75 and 82. Each output's variable code is
            // mapped through PVEnumeration to an item name and compared with the header's Tag,
            // which holds the item shown in that gauge. Matches are added in this order: Milliamp1
            // on channel A, Milliamp2 on channel B when ChannelBSecondaryOutput is enabled, and FO
            // on channel B when ChannelBFrequencyOutput is enabled.
            EnumItemDefinition mAOPrimaryVarDefinition = null;
            EnumItemDefinition secondaryVarHARTDefinition = null;
            EnumItemDefinition freqOutputDefinition = null;

            List<string> listassaignment = new List<string>();
            string assaignment = string.Empty;

            EnumerationDefinition enumDefinition = this.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
            if (enumDefinition != null)
            {
                mAOPrimaryVarDefinition = enumDefinition.GetItemMatchingValue(Readvalue("PrimaryMAOVariableCode"));
                secondaryVarHARTDefinition = enumDefinition.GetItemMatchingValue(Readvalue("SecondaryVariableCodeHART"));
                freqOutputDefinition = enumDefinition.GetItemMatchingValue(Readvalue("FreqPulseOutputVariableCode"));
            }

            string MAOval = "";
            string secondaryval = "";
            string freqval = "";

            if (mAOPrimaryVarDefinition != null)
                MAOval = mAOPrimaryVarDefinition.Name;
            if (secondaryVarHARTDefinition != null)
                secondaryval = secondaryVarHARTDefinition.Name;
            if (freqOutputDefinition != null)
                freqval = freqOutputDefinition.Name;


            // Without a Tag, the header has no item to compare and its label is left as it is.
            if (header.Tag == null)
                return;

            if (MAOval == header.Tag.ToString())
            {
                string ProcessVariableAssignment = Context.ResourceProvider.GetString("Milliamp1") + " (" + Context.ResourceProvider.GetString("ChannelALabel") + ")";
                listassaignment.Add(ProcessVariableAssignment);
            }
            if (secondaryval == header.Tag.ToString() && this.Context.Device.IsFeatureEnabled("ChannelBSecondaryOutput"))
            {
                string ProcessVariableAssignment = Context.ResourceProvider.GetString("Milliamp2") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + ")";
                listassaignment.Add(ProcessVariableAssignment);
            }
            if (freqval == header.Tag.ToString() && this.Context.Device.IsFeatureEnabled("ChannelBFrequencyOutput"))
            {
                string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + ")";
                listassaignment.Add(ProcessVariableAssignment);
            }
            // get the order from multiple maos
            int i = 0;
            // Example: a match on channel A and one on the frequency output give "X (A), Y (B)",
            // where X, Y, A and B are the localized strings for Milliamp1, FO, ChannelALabel and
            // ChannelBLabel. No match gives an empty string, which clears the label.
            foreach (string text in listassaignment)
            {
                if (i == 0)
                {
                    assaignment = text;
                }
                else
                {
                    assaignment = assaignment + ", " + text;
                }
                i++;
            }
            SetLabel(assaignment, header);

        }

        private void ProcessVariableAssignment(GaugeHeader Header)
        {
            // Does nothing until the device and its configuration are available. Device types 75
            // and 82 use the simpler builder. Other devices resolve five output sources through
            // PVEnumeration, only for data items the configuration defines, then read the channel
            // type assignments to decide which sources count.
            if (this.Context == null || this.Context.Device == null || this.Context.Device.NDDADeviceConfiguration == null)
            {
                return;
            }

            if (this.Context.Device.Identity.DeviceTypeCode == 75 || this.Context.Device.Identity.DeviceTypeCode == 82)
            {
                if (Header != null)
                {
                    ProcessVariableAssignment_4200(Header);
                    return;
                }
            }
            NDDADataItemDefinition def = null;
            EnumItemDefinition mAOPrimaryVarDefinition = null;
            EnumItemDefinition secondaryVarHARTDefinition = null;
            EnumItemDefinition tertiaryVarFixedDefinition = null;
            EnumItemDefinition freqOutputDefinition = null;
            EnumItemDefinition secondaryfreqOutputDefinition = null;

            EnumerationDefinition enumDefinition = this.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
            
            // def only tells whether the configuration defines the item; the value itself comes
            // from the cache through Readvalue.
            def = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("PrimaryMAOVariableCode");

            if (enumDefinition != null && def != null)
            {
                mAOPrimaryVarDefinition = enumDefinition.GetItemMatchingValue(Readvalue("PrimaryMAOVariableCode"));
            }

            def = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("SecondaryVariableCodeHART");

            if (enumDefinition != null && def != null)
            {
                secondaryVarHARTDefinition = enumDefinition.GetItemMatchingValue(Readvalue("SecondaryVariableCodeHART"));
            }

            def = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("TertiaryMAOSource");

            if (enumDefinition != null && def != null)
            {
                tertiaryVarFixedDefinition = enumDefinition.GetItemMatchingValue(Readvalue("TertiaryMAOSource"));
            }

            def = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("FreqPulseOutputVariableCode");

            if (enumDefinition != null && def != null)
            {
                freqOutputDefinition = enumDefinition.GetItemMatchingValue(Readvalue("FreqPulseOutputVariableCode"));
            }

            def = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("SecondaryfrequencyOutputSource");

            if (enumDefinition != null && def != null)
            {
                secondaryfreqOutputDefinition = enumDefinition.GetItemMatchingValue(Readvalue("SecondaryfrequencyOutputSource"));
            }

            string mAOval = string.Empty;
            string secondaryval = string.Empty;
            string tertiaryom = string.Empty;
            string freqval = string.Empty;
            string secondaryfreqval = string.Empty;

            string maochD = string.Empty;
            string maochB = string.Empty;
            string maochC = string.Empty;
            string maochAssg = string.Empty;

            // These codes are compared as strings against the channel type assignments:
            // ch2Freqmode ("3") admits the secondary HART source and ch3Freqmode ("9") the
            // tertiary source. "1" admits the frequency output, and maodefaultval ("10") admits
            // the secondary frequency output.
            string maodefaultval = "10";
            string ch2Freqmode = "3";
            string ch3Freqmode = "9";

            // For device types 76 and 79, the primary source counts only when channel A's type
            // assignment reads "0". Other devices never read channel A's type, so maochAssg stays
            // empty for them.
            if (this.Context.Device.Identity.DeviceTypeCode == 76 || this.Context.Device.Identity.DeviceTypeCode == 79)
            {
                def = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelATypeAssignment");
                if (def != null)
                {
                    maochAssg = Readvalue("OutputChannelATypeAssignment");
                }

                if (mAOPrimaryVarDefinition != null && maochAssg == "0")
                {
                    mAOval = mAOPrimaryVarDefinition.Name;
                }
            }
            else
            {
                if (mAOPrimaryVarDefinition != null)
                    mAOval = mAOPrimaryVarDefinition.Name;
            }

            // Channel B, C and D types are read only when a secondary HART or tertiary source
            // resolved. Otherwise every derived value except mAOval stays empty, so no frequency
            // or secondary frequency label can appear either.
            if (secondaryVarHARTDefinition != null || tertiaryVarFixedDefinition != null)
            {
                NDDADataItemDefinition chBdef = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                if (chBdef != null)
                {
                    maochB = Readvalue("OutputChannelBTypeAssignment");
                }

                def = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment");
                if (def != null)
                {
                    maochC = Readvalue("OutputChannelCTypeAssignment");
                }

                NDDADataItemDefinition chDdef = this.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelDTypeAssignment");
                if (chDdef != null)
                {
                    maochD = Readvalue("OutputChannelDTypeAssignment");
                }

                // Types the configuration does not define are forced back to empty so they match
                // no code. At this point def holds channel C's tag, looked up just above.
                if (chBdef == null)
                {
                    maochB = string.Empty;
                }
                if (def == null)
                {
                    maochC = string.Empty;
                }
                if (chDdef == null)
                {
                    maochD = string.Empty;
                }

                #region "Getting Assignment of HART and Tertiary"
                //HART Assignment
                if (secondaryVarHARTDefinition != null)
                {
                    // Example: the secondary source resolves to MassFlowRate and channel C's type
                    // is "3". secondaryval becomes MassFlowRate even though channel B is not "3",
                    // but the label step below still needs maochB to be "3" before anything is
                    // added.
                    if (maochB == ch2Freqmode || maochC == ch2Freqmode)
                    {
                        secondaryval = secondaryVarHARTDefinition.Name;
                    }
                }
                //Tertiary Assignment
                if (tertiaryVarFixedDefinition != null)
                {
                    if (maochB == ch3Freqmode || maochC == ch3Freqmode)
                    {
                        tertiaryom = tertiaryVarFixedDefinition.Name;
                    }
                }

                if (freqOutputDefinition != null)
                {
                    // The frequency source counts when channel A (read only for 76 and 79), B, C
                    // or D has type "1".
                    if (maochAssg == "1" || maochB == "1" || maochC == "1" || maochD == "1")
                    {
                        freqval = freqOutputDefinition.Name;
                    }
                }
                if (secondaryfreqOutputDefinition != null)
                {
                    // The secondary frequency source counts when channel A, B or D has type "10";
                    // channel C is not checked.
                    if (maochAssg == maodefaultval || maochB == maodefaultval || maochD == maodefaultval)
                    {
                        secondaryfreqval = secondaryfreqOutputDefinition.Name;
                    }
                }

                #endregion ""Getting Assignment of HART and Tertiary"

            }

            if (Header.Tag == null)
                return;

            List<string> listassaignment = new List<string>();
            string assaignment = string.Empty;

            // Each matching source adds a localized "output (channel)" text. Channel A's milliamp
            // output needs the IsChannelALicensed feature and uses the Milliamp string on device
            // type 79 and Milliamp1 elsewhere.
            if (mAOval == Header.Tag.ToString() && this.Context.Device.IsFeatureEnabled("IsChannelALicensed"))
            {
                string ProcessVariableAssignment = (this.Context.Device.Identity.DeviceTypeCode == 79 ? Context.ResourceProvider.GetString("Milliamp") : Context.ResourceProvider.GetString("Milliamp1")) + " (" + Context.ResourceProvider.GetString("ChannelALabel") + ")";
                listassaignment.Add(ProcessVariableAssignment);
            }
            // Secondary source with channel B type "3": device types 70, 71 and 76 need
            // IsChannelBLicensed and show Milliamp2; 73 and 74 show Milliamp without a licence
            // check; other types add nothing.
            if (secondaryval == Header.Tag.ToString())
            {
                if (this.Context.Device.Identity.DeviceTypeCode == 70 || this.Context.Device.Identity.DeviceTypeCode == 71
                    || this.Context.Device.Identity.DeviceTypeCode == 76)
                {
                    if (maochB == "3" && this.Context.Device.IsFeatureEnabled("IsChannelBLicensed"))
                    {
                        string ProcessVariableAssignment = Context.ResourceProvider.GetString("Milliamp2") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + ")";
                        listassaignment.Add(ProcessVariableAssignment);
                    }
                }
                else
                {
                    if (maochB == "3" && (this.Context.Device.Identity.DeviceTypeCode == 73 || (this.Context.Device.Identity.DeviceTypeCode == 74)))
                    {
                        string ProcessVariableAssignment = Context.ResourceProvider.GetString("Milliamp") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + ")";
                        listassaignment.Add(ProcessVariableAssignment);
                    }
                }
            }
            // Tertiary source with channel C type "9": device types 70 and 71 need
            // IsChannelCLicensed and show Milliamp3; 72 to 74 show Milliamp; other types add
            // nothing.
            if (tertiaryom == Header.Tag.ToString())
            {
                if (this.Context.Device.Identity.DeviceTypeCode == 70 || this.Context.Device.Identity.DeviceTypeCode == 71)
                {
                    if (maochC == "9" && this.Context.Device.IsFeatureEnabled("IsChannelCLicensed"))
                    {
                        string ProcessVariableAssignment = Context.ResourceProvider.GetString("Milliamp3") + " (" + Context.ResourceProvider.GetString("ChannelCLabel") + ")";
                        listassaignment.Add(ProcessVariableAssignment);
                    }
                }
                else
                {
                    if (maochC == "9")
                    {
                        if (this.Context.Device.Identity.DeviceTypeCode == 72 || this.Context.Device.Identity.DeviceTypeCode == 73
                            || this.Context.Device.Identity.DeviceTypeCode == 74)
                        {
                            string ProcessVariableAssignment = Context.ResourceProvider.GetString("Milliamp") + " (" + Context.ResourceProvider.GetString("ChannelCLabel") + ")";
                            listassaignment.Add(ProcessVariableAssignment);
                        }
                    }
                }
            }
            // Frequency source: channel C type "1" gives FO1 on 70 and 71 (licensed) or FO on 72
            // to 74. Otherwise, device 76 shows FO2 on channel A when channel B is "10", or FO1 on
            // channel B when channel B is "1". Device 79 shows FO on channel B when channel B is
            // "1".
            if (freqval == Header.Tag.ToString())
            {
                if (this.Context.Device.Identity.DeviceTypeCode == 70 || this.Context.Device.Identity.DeviceTypeCode == 71)
                {
                    if (maochC == "1" && this.Context.Device.IsFeatureEnabled("IsChannelCLicensed"))
                    {
                        string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO1") + " (" + Context.ResourceProvider.GetString("ChannelCLabel") + ")";
                        listassaignment.Add(ProcessVariableAssignment);
                    }
                }
                else
                {
                    if (maochC == "1" && (this.Context.Device.Identity.DeviceTypeCode == 72 || this.Context.Device.Identity.DeviceTypeCode == 73
                        || this.Context.Device.Identity.DeviceTypeCode == 74))
                    {
                        string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO") + " (" + Context.ResourceProvider.GetString("ChannelCLabel") + ")";
                        listassaignment.Add(ProcessVariableAssignment);
                    }
                    else if (this.Context.Device.Identity.DeviceTypeCode == 76 && maochB == maodefaultval)
                    {
                        string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO2") + " (" + Context.ResourceProvider.GetString("ChannelALabel") + ")";
                        listassaignment.Add(ProcessVariableAssignment);
                    }
                    else if (this.Context.Device.Identity.DeviceTypeCode == 76 && maochB == "1")
                    {
                        string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO1") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + ")";
                        listassaignment.Add(ProcessVariableAssignment);
                    }
                    else if (this.Context.Device.Identity.DeviceTypeCode == 79 && maochB == "1")
                    {
                        string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + ")";
                        listassaignment.Add(ProcessVariableAssignment);
                    }
                }
            }

            // Secondary frequency source. Example: with B "10" and D "10", the first two tests
            // fail and the third adds FO2 for channels B and D together. With B "10" and D "0",
            // only the first adds FO2 on channel B. All three need
            // FrequencyOutputSingleModeFeature. The device type 76 branches run only when the
            // third test fails.
            if (secondaryfreqval == Header.Tag.ToString())
            {
                if (maochB == maodefaultval && maochD != maodefaultval && this.Context.Device.IsFeatureEnabled("FrequencyOutputSingleModeFeature"))
                {
                    string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO2") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + ")";
                    listassaignment.Add(ProcessVariableAssignment);
                }
                if (maochD == maodefaultval && maochB != maodefaultval && this.Context.Device.IsFeatureEnabled("FrequencyOutputSingleModeFeature"))
                {
                    string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO2") + " (" + Context.ResourceProvider.GetString("ChannelDLabel") + ")";
                    listassaignment.Add(ProcessVariableAssignment);
                }
                if (maochD == maodefaultval && maochB == maodefaultval && this.Context.Device.IsFeatureEnabled("FrequencyOutputSingleModeFeature"))
                {
                    string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO2") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + "," + Context.ResourceProvider.GetString("ChannelDLabel") + ")";
                    listassaignment.Add(ProcessVariableAssignment);
                }
                else if (this.Context.Device.Identity.DeviceTypeCode == 76 && maochAssg == maodefaultval)
                {
                    string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO2") + " (" + Context.ResourceProvider.GetString("ChannelALabel") + ")";
                    listassaignment.Add(ProcessVariableAssignment);
                }
                else if (this.Context.Device.Identity.DeviceTypeCode == 76 && maochAssg == "1")
                {
                    string ProcessVariableAssignment = Context.ResourceProvider.GetString("FO1") + " (" + Context.ResourceProvider.GetString("ChannelBLabel") + ")";
                    listassaignment.Add(ProcessVariableAssignment);
                }
            }

            // get the order from multiple maos
            int i = 0;
            // Joins the matches in the order checked, with ", " between them, as
            // ProcessVariableAssignment_4200 does.
            foreach (string text in listassaignment)
            {
                if (i == 0)
                {
                    assaignment = text;
                }
                else
                {
                    assaignment = assaignment + ", " + text;
                }
                i++;
            }
            SetLabel(assaignment, Header);

        }

        public void SetLabel(string name, GaugeHeader Header)
        {
            // An empty Assignment is set directly. Otherwise it is first cleared and then set, so
            // a non-empty label always passes through an empty value before taking the new text.
            if (string.IsNullOrWhiteSpace(Header.Assignment))
            {
                Header.Assignment = name;
                return;
            }

            Header.Assignment = string.Empty;
            Header.Assignment = name;
        }

        private void ShowHeader()
        {
            // The navigation control gets the device, definition, context and widget before
            // Initialize, and is collapsed when the definition hides the header.
            NavigationControl.Device = Context.Device;
            NavigationControl.WidgetDefinition = Definition as WidgetDefinition;
            NavigationControl.Context = this.Context;
            NavigationControl.DeviceWidget = DeviceWidget;
            NavigationControl.Initialize();
            NavigationControl.Visibility = WidgetDefinition.ShowHeader ? Visibility.Visible : Visibility.Collapsed;

            // The group box shows the localized widget label in bold only when the header is
            // visible and no context menu is defined.
            if (WidgetDefinition.ShowHeader && string.IsNullOrWhiteSpace(this.WidgetDefinition.ContextMenu))
            {
                WidgetGroup.Header = Context.ResourceProvider.GetString(WidgetDefinition.Label);
                WidgetGroup.Style = this.FindResource("GroupBoxBoldStyle") as Style;
            }

            // A hidden header switches the group box to the header-less style with a -2 margin and
            // no effect. FindResource throws when the style key is missing, and that exception is
            // caught and logged here.
            if (!WidgetDefinition.ShowHeader)
            {
                try
                {
                    this.WidgetGroup.Margin = new Thickness(-2, -2, -2, -2);
                    this.WidgetGroup.Effect = null;
                    this.WidgetGroup.Style = FindResource("gpStylewithoutHeader") as Style;
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                    ;
                }
            }
        }

        /// <summary>
        /// This function is used to get the default Process variables for gauges
        /// </summary>
        public string GetDefaultPV(Group group, int startcount, out int endCount)
        {
            // Scans priorities from startcount up to GetElementCount() inclusive and returns the
            // first item GetElementDefinitionforPV accepts, setting endCount to that priority.
            // Example: with startcount 1, priority 1 rejected and priority 2 accepted, it returns
            // that item's name with endCount 2, and a later call starting at 3 continues past it.
            // With no match, or no groupSection, the result is empty and endCount equals
            // startcount.
            string defaultPV = string.Empty;
            endCount = startcount;

            Section sections = Context.Device.DeviceConfiguration.GetSection("groupSection");
            if (sections != null)
            {
                var element = sections.GetElement(group.Name);
                for (int item = startcount; item <= element.GetElementCount(); item++)
                {
                    GroupItemDefinition GroupItemdefinition_Add = GetElementDefinitionforPV(group, item);
                    if (GroupItemdefinition_Add != null)
                    {
                        defaultPV = GroupItemdefinition_Add.Name;
                        endCount = item;
                        break;
                    }
                }
            }
            return defaultPV;
        }

        private GroupItemDefinition GetElementDefinitionforPV(Group group, int priority)
        {
            // Looks for a child of the group's configuration element whose Priority equals the
            // given number. A match that is in the group's ItemList is returned. A match not in
            // the list is skipped when IsSamePriorityExist is "true" in any case, so a later child
            // with the same priority can be tried; otherwise the search ends with null. Errors
            // such as a non-numeric Priority are logged and also give null.
            Section sections = Context.Device.DeviceConfiguration.GetSection("groupSection");
            try
            {
                if (sections != null)
                {
                    var element = sections.GetElement(group.Name);
                    foreach (IConfigurationElement item in element.Children)
                    {
                        GroupItemDefinition gitemdefinition = item as GroupItemDefinition;
                        if (!string.IsNullOrWhiteSpace(gitemdefinition.Priority) && Convert.ToInt16(gitemdefinition.Priority) == priority)
                        {
                            if (group.ItemList.Contains(gitemdefinition.Name))
                            {
                                return gitemdefinition;
                            }
                            else if (!string.IsNullOrWhiteSpace(gitemdefinition.IsSamePriorityExist)
                                && gitemdefinition.IsSamePriorityExist.ToLower() == "true")
                            {
                                continue;
                            }
                            else
                                return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("failed to get GroupItemDefinition in GetElementDefinition(string GroupName,int priority) method", ex);
            }
            return null;
        }

        /// <summary>
        /// Left empty; culture changes reach this widget through the ResourceProvider
        /// LanguageChanged handler hooked in Initialize.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
        }

        private void Guage1Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // A header click opens the item menu only while no file transfer is running on the
            // device.
            if (!this.Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                this.ShowGuageMenu(Guage1Header);
            }
        }

        private void Guage2Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (!this.Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                this.ShowGuageMenu(Guage2Header);
            }
        }

        private void Guage3Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (!this.Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                this.ShowGuageMenu(Guage3Header);
            }
        }

        private string GetLocalizedstring(string Name)
        {
            // Label used to sort the menu: the data item's localized label, else a resource string
            // stored under the raw name, else the raw name itself.
            var diff = Context.Device.GetDataItemDefinition(Name);
            if (diff != null)
                return Context.ResourceProvider.GetString(diff.Label);
            string name1 = Context.ResourceProvider.GetString(Name);
            if (!string.IsNullOrWhiteSpace(name1))
                return name1;
            return Name;
        }


        public void ShowGuageMenu(GaugeHeader Header)
        {
            try
            {
                // Lists every item of the ProcessVariables group that has a data item definition,
                // sorted by localized label. Each MenuItem's Tag pairs the header's Name with the
                // item name, and context_Click switches on that Name, so the headers must keep the
                // names Guage1Header to Guage3Header. Menus with more than 20 items get a fixed
                // height of 200 and open below the header's PathIcon. Any exception is logged and
                // no menu opens.
                ContextMenu pvContextMenu = new ContextMenu();
                Group groupProcVar = Context.Device.GetGroup("ProcessVariables");
                if (groupProcVar != null)
                {
                    foreach (GroupItemName gin in (from variable in groupProcVar.ItemList orderby GetLocalizedstring(variable.Name) select variable))
                    {
                        DataItemDefinition definitionPV = Context.Device.GetDataItemDefinition(gin.Name);
                        if (definitionPV != null)
                        {
                            MenuItem contextmItem = new MenuItem();
                            contextmItem.Header = Context.ResourceProvider.GetString(definitionPV.Label);
                            KeyValuePair<string, string> selItem = new KeyValuePair<string, string>(Header.Name.ToString(), definitionPV.Name);
                            contextmItem.Tag = selItem;
                            pvContextMenu.Items.Add(contextmItem);
                            contextmItem.Click += new RoutedEventHandler(context_Click);
                        }
                    }
                    if (pvContextMenu.Items.Count > 20)
                    {
                        pvContextMenu.Height = 200;
                    }
                    pvContextMenu.PlacementTarget = Header.PathIcon as UIElement;
                    pvContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    pvContextMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
                ;
            }
        }

        private void context_Click(object sender, RoutedEventArgs e)
        {
            // Routes the chosen item to the matching SetupGauge method, which saves it in settings
            // and redraws that gauge; a Tag key naming no header is ignored.
            KeyValuePair<string, string> itemName = (KeyValuePair<string, string>)(e.OriginalSource as MenuItem).Tag;
            switch (itemName.Key)
            {
                case "Guage1Header":
                    SetupGauge1(itemName.Value);
                    break;
                case "Guage2Header":
                    SetupGauge2(itemName.Value);
                    break;
                case "Guage3Header":
                    SetupGauge3(itemName.Value);
                    break;
            }
        }

        /// <summary>
        ///     This function is used to cleaup device, event subscriptions 
        ///     when widget is closed or closing.
        /// </summary>
        /// <param name="isDisposable"></param>
        protected override void Dispose(bool isDisposable)
        {
            // Releases the caches, the definition and the group, then undoes the event hooks. The
            // subscription field's handler is removed directly as well as through UnhookEvents.
            // The SizeChanged removals work because delegates with the same target and method
            // compare equal.
            if (isDisposable)
            {
                if (_ItemResultCollection != null)
                {
                    _ItemResultCollection.Dispose();
                    _ItemResultCollection = null;
                }

                if (_ResultCollection != null)
                {
                    _ResultCollection.Dispose();
                    _ResultCollection = null;
                }

                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }

                if (AllProcessVargroup != null && AllProcessVargroup.ItemList != null)
                {
                    AllProcessVargroup.ItemList.Clear();
                    AllProcessVargroup = null;
                }
                
                //To dispose the subscriprion event outside the ItemResultCollection.
                if (subscription != null)
                {
                    subscription.DeviceSubscriptionEvent -= Gen5ProcessVariableSubscription_DeviceSubscriptionEvent;
                }
                UnhookEvents();

                if (Context != null && Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }

                if (Context != null && Context.Device != null && Context.Device.Settings != null)
                {
                    Context.Device.Settings.PropertyChanged -= Settings_PropertyChanged;
                }

                Guage1Header.SizeChanged -= new SizeChangedEventHandler(IsGuage1_SizeChanged);
                Guage2Header.SizeChanged -= new SizeChangedEventHandler(IsGuage1_SizeChanged);
                Guage3Header.SizeChanged -= new SizeChangedEventHandler(IsGuage1_SizeChanged);
            }

            base.Dispose(isDisposable);
        }

        #endregion "Methods"

        #region "Delegates"

        /// <summary>
        /// Delegate types matching the methods that re-invoke themselves through Dispatcher.Invoke
        /// from other threads.
        /// </summary>
        private delegate void Gen5DeviceSubscribeDelegateDelegate(object sender, SubscriptionEvent eventArgs);
        private delegate void SetTotalVariableDelegate(ProLinkContentControl contentControl, string name, string DefaultName, Group group);
        private delegate void SetupUIDelegate();

        #endregion "Delegates"
    }
}
