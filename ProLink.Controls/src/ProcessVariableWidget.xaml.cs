/*
 * Fills a process-variable panel with three selectable top gauges and six bottom gauges, and
 * decides which device data item each slot shows. Initialize wires the child controls and builds a
 * name-keyed value cache from two device subscriptions. SetupUI then resolves the slots in a fixed
 * order: a saved per-slot setting is used if its item is still in the group; the top slots on one
 * device identity try a device enumeration lookup; otherwise the next unused priority from the
 * groupSection configuration is taken, with NoneOption as the last resort. Subscription events,
 * value-container changes, settings changes and the header menus rerun parts of this resolution.
 * The cached PrimaryMAOVariableCode value decides which top gauge header carries the AnalogOutput
 * assignment label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Media;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System.Windows.Media.Effects;
using System.Windows.Input;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProcessVariableWidget.xaml
    /// </summary>
    public partial class ProcessVariableWidget : ProLinkWidgetControl
    {
        /// <summary>
        /// Cache of the latest value for each item of the ChannelVariableAssignment and
        /// EnableGasStdVolCalcs subscriptions, keyed by item name. Initialize creates the entries
        /// with no value, the subscription handler fills them, and Readvalue reads them.
        /// </summary>
        public ItemValueResultCollection _ItemResultCollection = new ItemValueResultCollection();
        /// <summary>
        /// Holds the collection from the most recent subscription event; the handler looks values
        /// up in it by item name.
        /// </summary>
        ItemValueResultCollection _ResultCollection = new ItemValueResultCollection();

        // The logger instance.
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Keep and value are static, so the tallest header height is shared by every instance of
        /// this widget in the process, and value is only ever raised.
        /// </summary>
        static double Keep;
        static double value = 0;


        /// <summary>
        /// Signature used to re-invoke the subscription handler through the dispatcher when an
        /// event arrives off the UI thread.
        /// </summary>
        private delegate void DeviceSubscribeDelegateDelegate(object sender, SubscriptionEvent eventArgs);
        /// <summary>
        /// Last known gas/liquid state. The subscription handler compares it with the Gas feature
        /// so the UI is rebuilt only when that feature flips; Initialize sets it false if Gas is
        /// already enabled.
        /// </summary>
        private bool _IsLiquid = true;
        /// <summary>
        /// Builds the XAML tree, then sends size changes of all three gauge headers to one handler
        /// so the headers share a common height.
        /// </summary>
        public ProcessVariableWidget()
        {
            InitializeComponent();

            // Setting the height of single guage control.
            Guage1Header.SizeChanged += IsGuage1_SizeChanged;
            Guage2Header.SizeChanged += IsGuage1_SizeChanged;
            Guage3Header.SizeChanged += IsGuage1_SizeChanged;
        }


        /// <summary>
        /// Equalizes the header heights upward. Example: headers report 40, 52 and 48 in turn. At
        /// 40 all three are set to 40; at 52 all are set to 52; at 48 nothing happens because 48 is
        /// not above 52. A follow-up event at the height just applied fails the &gt; test, so
        /// setting Height here does not repeat the update.
        /// </summary>
        void IsGuage1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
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

        #region Privates
        /// <summary>
        /// On a language switch, re-translates each header's title and assignment label from the
        /// resource keys stored on the header.
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            ResetHeaderlabel(Guage1Header);
            ResetHeaderlabel(Guage2Header);
            ResetHeaderlabel(Guage3Header);
        }
        #endregion

        #region Public Propeties 

        /// <summary>
        /// Detaches the language and settings handlers attached in Initialize and removes
        /// DeviceWidget from the device before the base class closes.
        /// </summary>
        public override void Close()
        {
            // Unsubscribing the events.
            Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            Context.Device.Settings.PropertyChanged -= Settings_PropertyChanged;

            Context.Device.RemoveControl(DeviceWidget);
            base.Close();
        }

        /// <summary>
        /// Typed view of Definition. The getter yields null when Definition is not a
        /// WidgetDefinition; the setter writes straight through to Definition.
        /// </summary>
        public WidgetDefinition WidgetDefinition
        {
            get { return Definition as WidgetDefinition; }
            set { this.Definition = value; }
        }
        #endregion

        /// <summary>
        /// Replaces the content of containerControl with a display bound to the data item name.
        /// Nothing is shown when DisplayType is blank; "Digital" gives a digital control, and any
        /// other value gives a gauge. Both use the Float formatter and take the container's own
        /// Name.
        /// </summary>
        public void ShowOnGauge(ProLinkContentControl containerControl, string name)
        {
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.DisplayType))
            {
                if (Context.Device.Settings.DisplayType == "Digital")
                {
                    DigitalControlDefinition digitalControl = new DigitalControlDefinition();
                    digitalControl.Name = containerControl.Name;
                    digitalControl.DataItem = name;
                    digitalControl.Formatter = "Float";
                    containerControl.ShowControl(digitalControl);
                }
                else
                {
                    ProLinkGuageControlDefinition gaugeControl = new ProLinkGuageControlDefinition();
                    gaugeControl.Name = containerControl.Name;
                    gaugeControl.DataItem = name;
                    gaugeControl.Formatter = "Float";
                    containerControl.ShowControl(gaugeControl);

                }
            }
        }

        /// <summary>
        /// Binds the first top gauge to itemName. It writes itemName into the ProcessVariable11
        /// setting, so a later InitializePV1 picks it from its first branch while it stays in the
        /// group. It tags the header with the name for ProcessVariableAssignment to compare, and
        /// sets the title from the item's localized label only when a definition exists. It then
        /// shows the display and recomputes the assignment label.
        /// </summary>
        private void SetupGauge1(string itemName)
        {
            Guage1Header.Context = this.Context;
            Guage1Header.DeviceWidget = DeviceWidget;
            Context.Device.Settings.ProcessVariableSettings.ProcessVariable11 = itemName;
            Guage1Header.Tag = itemName;
            DataItemDefinition def = Context.Device.GetDataItemDefinition(itemName);
            if (def != null)
            {
                Guage1Header.ItemLabel = def.Label;
                Guage1Header.Title = Context.ResourceProvider.GetString(def.Label);
            }

            ShowOnGauge(ProcessVariable11, itemName);
            ProcessVariableAssignment(Guage1Header);
        }
        /// <summary>
        /// Same steps as SetupGauge1, for the second top gauge and the ProcessVariable12 setting.
        /// </summary>
        private void SetupGauge2(string itemName)
        {

            Guage2Header.Context = this.Context;
            Guage2Header.DeviceWidget = DeviceWidget;
            Context.Device.Settings.ProcessVariableSettings.ProcessVariable12 = itemName;
            Guage2Header.Tag = itemName;
            DataItemDefinition def = Context.Device.GetDataItemDefinition(itemName);
            if (def != null)
            {
                Guage2Header.ItemLabel = def.Label;
                Guage2Header.Title = Context.ResourceProvider.GetString(def.Label);
            }

            ShowOnGauge(ProcessVariable12, itemName);
            ProcessVariableAssignment(Guage2Header);
        }
        /// <summary>
        /// Follows SetupGauge1's order for the third gauge and ProcessVariable13, except that no
        /// Context or DeviceWidget is assigned to the header. The Tag is read back from the setting
        /// just written.
        /// </summary>
        private void SetupGauge3(string itemName)
        {
            Context.Device.Settings.ProcessVariableSettings.ProcessVariable13 = itemName;
            Guage3Header.Tag = Context.Device.Settings.ProcessVariableSettings.ProcessVariable13;
            DataItemDefinition def = Context.Device.GetDataItemDefinition(itemName);
            if (def != null)
            {
                Guage3Header.ItemLabel = def.Label;
                Guage3Header.Title = Context.ResourceProvider.GetString(def.Label);
            }

            ShowOnGauge(ProcessVariable13, itemName);
            ProcessVariableAssignment(Guage3Header);
        }

        /// <summary>
        /// Re-resolves all nine slots. It requires both the ProcessVariables group (top row) and
        /// the AllProcessVariables group (bottom rows); if either is missing, nothing changes.
        /// </summary>
        private void SetupUI()
        {
            Group PVGroup = Context.Device.GetGroup("ProcessVariables");
            Group group = Context.Device.GetGroup("AllProcessVariables");
            if (PVGroup != null && group != null)
            {
                // startcount and endcount chain the default-priority search, so each slot starts
                // one past the priority the previous slot used. If slot 1 has a valid saved
                // setting, endcount stays 1 and slot 2 searches from 2. If slot 1 fell back to
                // priority 3, slot 2 searches from 4.
                int startcount = 1;
                int endcount = 1;
                InitializePV1(PVGroup, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV2(PVGroup, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV3(PVGroup, startcount, out endcount);
                startcount = endcount + 1;
                // From here the slots search AllProcessVariables, but they continue the counter
                // left by the top slots.
                InitializePV4(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV5(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV6(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV7(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV8(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV9(group, startcount, out endcount);
            }
        }

        /// <summary>
        /// Re-resolves only the six bottom slots. The priority search restarts at a fixed 4,
        /// regardless of which priorities the top slots used.
        /// </summary>
        private void PVSetupUI()
        {
            Group group = Context.Device.GetGroup("AllProcessVariables");
            if (group != null)
            {
                int startcount = 4;
                int endcount = 3;
                InitializePV4(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV5(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV6(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV7(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV8(group, startcount, out endcount);
                startcount = endcount + 1;
                InitializePV9(group, startcount, out endcount);
            }
        }
        /// <summary>
        /// Resolves the first top slot. A saved ProcessVariable11 is used if it is non-blank and
        /// still in the group. Otherwise the device-specific enumeration is used on one device
        /// identity, and otherwise the first default priority at or after startcount.
        /// </summary>
        private void InitializePV1(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            // endcount reports the priority this slot used up; only the GetDefaultPV branch moves
            // it past startcount.
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable11;
            }
            else if (Context.Device.Identity.DeviceTypeCode == 0x3A && Context.Device.Identity.VendorCode == 38)
            {
                // For this device type and vendor code, the slot follows the device's
                // PrimaryMAOVariableCode, mapped to an item name through PVEnumeration.
                itemName = GetGuageVariable("PVEnumeration", "PrimaryMAOVariableCode");
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }

            // NoneOption is the fallback key when nothing resolved, for example when GetDefaultPV
            // found no matching priority or the enumeration had no match.
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }

            SetupGauge1(itemName);
        }
        /// <summary>
        /// Reads the integer in the EnumDataItem device value and returns the name of the matching
        /// item in the Enumeration definition. It returns an empty string when the context, device
        /// configuration, enumeration or matching item is missing, or when the item's name is
        /// empty.
        /// </summary>
        public string GetGuageVariable(string Enumeration, string EnumDataItem)
        {
            string variable = string.Empty;
            EnumItemDefinition EnumVar = null;
            if (Context != null && Context.Device != null && Context.Device.NDDADeviceConfiguration != null)
            {
                EnumerationDefinition NDDAVariables = Context.Device.NDDADeviceConfiguration.GetEnumeration(Enumeration);
                int index = Context.Device.ReadValue<int>(EnumDataItem);
                if (NDDAVariables != null)
                {
                    EnumVar = NDDAVariables.GetItemMatchingValue(index);
                    if (EnumVar != null)
                        variable = !string.IsNullOrEmpty(EnumVar.Name) ? EnumVar.Name : string.Empty;
                }
            }
            return variable;
        }

        /// <summary>
        /// Resolves the second top slot like InitializePV1. Here the device-specific branch also
        /// requires SoftwareRevision below 126 and reads SecondaryVariableCodeHART.
        /// </summary>
        private void InitializePV2(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable12;
            }
            else if (Context.Device.Identity.DeviceTypeCode == 0x3A && Context.Device.Identity.VendorCode == 38 && Context.Device.Identity.SoftwareRevision < 126)
            {
                itemName = GetGuageVariable("PVEnumeration", "SecondaryVariableCodeHART");
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }
            SetupGauge2(itemName);
        }

        /// <summary>
        /// Resolves the third top slot like InitializePV2, using FreqPulseOutputVariableCode for
        /// the device-specific branch.
        /// </summary>
        private void InitializePV3(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable13;
            }
            else if (Context.Device.Identity.DeviceTypeCode == 0x3A && Context.Device.Identity.VendorCode == 38 && Context.Device.Identity.SoftwareRevision < 126)
            {
                itemName = GetGuageVariable("PVEnumeration", "FreqPulseOutputVariableCode");
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }
            SetupGauge3(itemName);
        }

        /// <summary>
        /// Bottom-slot rule: the saved ProcessVariable21 if it is present in the group, else the
        /// next default priority, else NoneOption. The result is shown on the row 2, column 1
        /// bottom control and is not written back to the settings.
        /// </summary>
        private void InitializePV4(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable21;
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }
            SetTotalVariable(ProcessVariable21, itemName, group);
        }

        /// <summary>
        /// Same rule as InitializePV4, for ProcessVariable22 and the row 2, column 2 control.
        /// </summary>
        private void InitializePV5(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable22;
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }
            SetTotalVariable(ProcessVariable22, itemName, group);
        }

        /// <summary>
        /// Same rule as InitializePV4, for ProcessVariable23 and the row 2, column 3 control.
        /// </summary>
        private void InitializePV6(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable23;
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }
            SetTotalVariable(ProcessVariable23, itemName, group);
        }

        /// <summary>
        /// Same rule as InitializePV4, for ProcessVariable31 and the row 3, column 1 control.
        /// </summary>
        private void InitializePV7(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable31;
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }
            SetTotalVariable(ProcessVariable31, itemName, group);
        }

        /// <summary>
        /// Same rule as InitializePV4, for ProcessVariable32 and the row 3, column 2 control.
        /// </summary>
        private void InitializePV8(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable32;
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }
            SetTotalVariable(ProcessVariable32, itemName, group);
        }

        /// <summary>
        /// Same rule as InitializePV4, for ProcessVariable33 and the row 3, column 3 control; its
        /// endcount is not used by SetupUI or PVSetupUI.
        /// </summary>
        private void InitializePV9(Group group, int startcount, out int endcount)
        {
            string itemName = string.Empty;
            endcount = startcount;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33) && group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33))
            {
                itemName = Context.Device.Settings.ProcessVariableSettings.ProcessVariable33;
            }
            else
            {
                itemName = GetDefaultPV(group, startcount, out endcount);
            }
            if (string.IsNullOrWhiteSpace(itemName))
            {
                itemName = "NoneOption";
            }
            SetTotalVariable(ProcessVariable33, itemName, group);
        }
        public override void Initialize()
        {
            base.Initialize();
            // Only the top three content controls are wired here; the bottom six get their widget
            // and container inside SetTotalVariable.
            ProcessVariable11.DeviceWidget = this.DeviceWidget;
            ProcessVariable11.ContainerControl = this;
            ProcessVariable12.DeviceWidget = this.DeviceWidget;
            ProcessVariable12.ContainerControl = this;
            ProcessVariable13.DeviceWidget = this.DeviceWidget;
            ProcessVariable13.ContainerControl = this;

            // Each item of both subscriptions gets an empty cache entry first, because the
            // subscription handler only stores values for names already in the cache.
            foreach (string key in new string[] { "ChannelVariableAssignment", "EnableGasStdVolCalcs" })
            {
                IDeviceDataSubscription PVsubscription = Context.Device.GetOrCreateSubscription(key);
                if (PVsubscription != null)
                {
                    foreach (var PV in PVsubscription.GetItems())
                    {
                        var item = new ItemValueResult();
                        item.Name = PV.Name;
                        _ItemResultCollection.Add(item);
                    }
                    PVsubscription.DeviceSubscriptionEvent += ProcessVariableSubscription_DeviceSubscriptionEvent;
                }
            }
            // Seeds _IsLiquid from the current Gas feature, so a later EnableGasStdVolCalcs event
            // rebuilds only if the feature has changed since start-up.
            if (Context.Device.IsFeatureEnabled("Gas"))
            {
                _IsLiquid = false;
            }
            // The settings and language handlers are attached only after SetupUI, so the setting
            // writes made during this first resolution do not reach Settings_PropertyChanged.
            ShowHeader();
            SetupUI();
            DeviceWidget.Subscribe();
            Context.Device.Settings.PropertyChanged += Settings_PropertyChanged;
            Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

            // A change in any of these device values re-resolves all nine slots, except
            // TotalizerConfiguration, which re-resolves only the bottom six. A container that
            // comes back null is skipped.
            var TransmitterModeContainer = Context.Device.GetOrCreateValueContainer("TransmitterMode");
            if (TransmitterModeContainer != null)
            {
                TransmitterModeContainer.ValueChanged += TransmitterModeContainer_ValueChanged;
            }

            var processfluidcontainer = Context.Device.GetOrCreateValueContainer("ProcessFluid");
            if (processfluidcontainer != null)
            {
                processfluidcontainer.ValueChanged += ProcessFluidContainer_ValueChanged;
            }
            var totalizerconfigurationContainer = Context.Device.GetOrCreateValueContainer("TotalizerConfiguration");
            if (totalizerconfigurationContainer != null)
            {
                totalizerconfigurationContainer.ValueChanged += TotalizerContainer_ValueChanged;
            }

            var TemperatureModeContainer = Context.Device.GetOrCreateValueContainer("TemperatureMode");
            if (TemperatureModeContainer != null)
            {
                TemperatureModeContainer.ValueChanged += TemperatureModeContainer_ValueChanged;
            }

            var ProcessFluidContainerMv = Context.Device.GetOrCreateValueContainer("ProcessFluidmv");
            if (ProcessFluidContainerMv != null)
            {
                ProcessFluidContainerMv.ValueChanged += ProcessFluidMVContainer_ValueChanged;
            }
            var License = Context.Device.GetOrCreateValueContainer("license_state_0");
            if (License != null)
            {
                License.ValueChanged += licenseEnableDisableContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Re-resolves every slot when the ProcessFluid value changes.
        /// </summary>
        private void ProcessFluidContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            SetupUI();
        }

        /// <summary>
        /// Re-resolves every slot; same body as ProcessFluidContainer_ValueChanged.
        /// </summary>
        private void Process_FluidContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            SetupUI();
        }

        /// <summary>
        /// Re-resolves every slot when the TransmitterMode value changes.
        /// </summary>
        private void TransmitterModeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            SetupUI();
        }
        /// <summary>
        /// Re-resolves every slot; same body as TransmitterModeContainer_ValueChanged.
        /// </summary>
        private void Transmitter_ModeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            SetupUI();
        }
        /// <summary>
        /// Re-resolves only the six bottom slots through PVSetupUI.
        /// </summary>
        private void TotalizerContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            PVSetupUI();
        }

        /// <summary>
        /// Re-resolves every slot when the TemperatureMode value changes.
        /// </summary>
        private void TemperatureModeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            SetupUI();
        }
        /// <summary>
        /// Re-resolves every slot when the ProcessFluidmv value changes.
        /// </summary>
        private void ProcessFluidMVContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            SetupUI();
        }
        /// <summary>
        /// Re-resolves every slot when the license_state_0 value changes.
        /// </summary>
        private void licenseEnableDisableContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            SetupUI();
        }

        /// <summary>
        /// On any settings property change, reapplies all nine saved selections as they stand. This
        /// skips the group-membership and default-priority fallback of the InitializePV methods,
        /// though SetTotalVariable still turns unknown bottom names into NoneOption. The SetupGauge
        /// calls write the same values back into the settings.
        /// </summary>
        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetupGauge1(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11);
            SetupGauge2(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12);
            SetupGauge3(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13);
            SetRow2Column1(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21);
            SetRow2Column2(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22);
            SetRow2Column3(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23);
            SetRow3Column1(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31);
            SetRow3Column2(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32);
            SetRow3Column3(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33);
        }
       
        /// <summary>
        /// Method to show the Guage on UI
        /// </summary>
        /// <param name="contentControl"></param>
        /// <param name="name"></param>
        public void SetTotalVariable(ProLinkContentControl contentControl, string name, Group group)
        {
            contentControl.DeviceWidget = this.DeviceWidget;
            contentControl.ContainerControl = this;
            GaugeBottomControlDefinition bottomGuageDef = new GaugeBottomControlDefinition();
            bottomGuageDef.Name = contentControl.Name;
            if (group != null)
            {
                if (group.ItemList.Contains(name))
                {
                    bottomGuageDef.DataItem = name;
                }
                else
                {
                    bottomGuageDef.DataItem = "NoneOption";
                }
            }
            bottomGuageDef.TypeOf = "GaugeBottomControl";
            bottomGuageDef.Valign = "Stretch";
            bottomGuageDef.Halign = "Stretch";
            contentControl.ShowControl(bottomGuageDef);

        }
        /// <summary>
        /// Fetches AllProcessVariables afresh and shows itemName on the row 2, column 1 bottom
        /// control.
        /// </summary>
        private void SetRow2Column1(string itemName)
        {
            Context.Device.GetGroupDefinition("AllProcessVariables");
            Group group = Context.Device.GetGroup("AllProcessVariables");
            SetTotalVariable(ProcessVariable21, itemName, group);
        }

        /// <summary>
        /// Fetches AllProcessVariables afresh and shows itemName on the row 2, column 2 bottom
        /// control.
        /// </summary>
        private void SetRow2Column2(string itemName)
        {
            Context.Device.GetGroupDefinition("AllProcessVariables");
            Group group = Context.Device.GetGroup("AllProcessVariables");
            SetTotalVariable(ProcessVariable22, itemName, group);
        }
        /// <summary>
        /// Fetches AllProcessVariables afresh and shows itemName on the row 2, column 3 bottom
        /// control.
        /// </summary>
        private void SetRow2Column3(string itemName)
        {
            Context.Device.GetGroupDefinition("AllProcessVariables");
            Group group = Context.Device.GetGroup("AllProcessVariables");
            SetTotalVariable(ProcessVariable23, itemName, group);
        }
        /// <summary>
        /// Fetches AllProcessVariables afresh and shows itemName on the row 3, column 1 bottom
        /// control.
        /// </summary>
        private void SetRow3Column1(string itemName)
        {
            Context.Device.GetGroupDefinition("AllProcessVariables");
            Group group = Context.Device.GetGroup("AllProcessVariables");
            SetTotalVariable(ProcessVariable31, itemName, group);
        }
        /// <summary>
        /// Fetches AllProcessVariables afresh and shows itemName on the row 3, column 2 bottom
        /// control.
        /// </summary>
        private void SetRow3Column2(string itemName)
        {
            Context.Device.GetGroupDefinition("AllProcessVariables");
            Group group = Context.Device.GetGroup("AllProcessVariables");
            SetTotalVariable(ProcessVariable32, itemName, group);
        }
        /// <summary>
        /// Fetches AllProcessVariables afresh and shows itemName on the row 3, column 3 bottom
        /// control.
        /// </summary>
        private void SetRow3Column3(string itemName)
        {
            Context.Device.GetGroupDefinition("AllProcessVariables");
            Group group = Context.Device.GetGroup("AllProcessVariables");
            SetTotalVariable(ProcessVariable33, itemName, group);
        }
        /// <summary>
        /// Receives value updates from both subscriptions, stores them in the cache, and decides
        /// whether to rebuild the slots or only refresh the header assignment labels.
        /// </summary>
        void ProcessVariableSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Dispatcher.Invoke runs this same method synchronously on the UI thread with the same
            // arguments, so the cache and controls are only touched in the else branch on that
            // thread.
            if (!this.Dispatcher.CheckAccess())
            {
                // Delegate is required.
                Dispatcher.Invoke(DispatcherPriority.Normal,
                    new DeviceSubscribeDelegateDelegate(ProcessVariableSubscription_DeviceSubscriptionEvent),
                    sender, eventArgs);
            }
            else
            {
                _ResultCollection = eventArgs.ItemValueResultCollection;
                foreach (ItemValueResult PVresult in eventArgs.ItemValueResultCollection)
                {
                    try
                    {
                        if (_ItemResultCollection != null)
                        {
                            // Only names seeded in Initialize are updated; other items in the
                            // event are not cached.
                            if (_ItemResultCollection.Contains(PVresult.Name))
                                _ItemResultCollection[PVresult.Name].Value = _ResultCollection[PVresult.Name].Value;
                        }
                        // EnableGasStdVolCalcs triggers a full rebuild only on a real transition:
                        // liquid to gas when the Gas feature is now enabled, and gas to liquid
                        // when it is not. Repeated events with no change do nothing.
                        if (PVresult.Name == "EnableGasStdVolCalcs")
                        {
                            if (_IsLiquid == true && Context.Device.IsFeatureEnabled("Gas"))
                            {
                                SetupUI();
                                _IsLiquid = false;
                            }
                            if (_IsLiquid == false && Context.Device.IsFeatureEnabled("Gas") == false)
                            {
                                SetupUI();
                                _IsLiquid = true;
                            }
                        }
                        else
                        {
                            // Any other item may be the PrimaryMAOVariableCode, so all three
                            // header labels are recomputed from the refreshed cache, once for each
                            // such item in the event.
                            ProcessVariableAssignment(Guage1Header);
                            ProcessVariableAssignment(Guage2Header);
                            ProcessVariableAssignment(Guage3Header);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is logged, and the loop continues with the next
                        // item.
                        log.Error("Exception Captured", ex);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the cached value for name as text. It returns null when the name is not tracked
        /// or no event has supplied a value yet.
        /// </summary>
        public string Readvalue(string name)
        {
            if (_ItemResultCollection.Contains(name))
            {
                ItemValueResult item = _ItemResultCollection[name];
                if (item != null && item.Value != null)
                    return item.Value.ToString();
            }
            return null;
        }
        /// <summary>
        /// Labels a top header when it shows the variable the device has selected as
        /// PrimaryMAOVariableCode. The cached code is matched to its PVEnumeration item by name. If
        /// the configuration is missing, the method logs and returns without touching the header.
        /// </summary>
        private void ProcessVariableAssignment(GaugeHeader Header)
        {
            NDDADataItemDefinition PrimaryMAOindex;
            EnumItemDefinition PrimaryMAOenumVar = null;

            if (Context == null || Context.Device == null || Context.Device.NDDADeviceConfiguration == null)
            {
                log.Error("ProcessVariableWidget:: ProcessVariableAssignment():Context or Context.Device or Context.Device.NDDADeviceConfiguration is null");
                return;
            }


            EnumerationDefinition PrimaryMAOVariables = Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
            PrimaryMAOindex = Context.Device.NDDADeviceConfiguration.GetDataItemTag("PrimaryMAOVariableCode");
            if (PrimaryMAOVariables != null && PrimaryMAOindex != null)
            {
                PrimaryMAOenumVar = PrimaryMAOVariables.GetItemMatchingValue(Readvalue("PrimaryMAOVariableCode"));
            }
            string PrimaryMAOVariable = string.Empty;
            if (PrimaryMAOenumVar != null)
            {
                PrimaryMAOVariable = PrimaryMAOenumVar.Name;
            }

            // Headers without a Tag are left unchanged. A tagged header gets the AnalogOutput key
            // if its item name equals the enumeration name, and an empty key otherwise. Example:
            // if the code maps to item X and only gauge 2 is tagged X, only gauge 2 shows the
            // label.
            if (Header.Tag != null)
            {
                if (PrimaryMAOVariable == Header.Tag.ToString())
                {
                    SetLabel("AnalogOutput", Header);
                }
                else
                {
                    SetLabel(string.Empty, Header);
                }
            }
        }

        /// <summary>
        /// Shows the localized text for name as the header's assignment and keeps the untranslated
        /// key in TagName, so ResetHeaderlabel can translate it again later. Both branches end with
        /// the same Assignment and TagName.
        /// </summary>
        public void SetLabel(string name, GaugeHeader Header)
        {
            if (string.IsNullOrWhiteSpace(Header.Assignment))
            {
                Header.Assignment = Context.Device.ResourceProvider.GetString(name);
                Header.TagName = name;
            }
            else
            {
                Header.Assignment = string.Empty;
                Header.Assignment = Context.Device.ResourceProvider.GetString(name);
                Header.TagName = name;
            }
        }
        /// <summary>
        /// Re-translates from the keys stored on the header: Assignment from TagName, and Title
        /// from ItemLabel.
        /// </summary>
        public void ResetHeaderlabel(GaugeHeader Header)
        {
            Header.Assignment = string.Empty;
            Header.Assignment = Context.Device.ResourceProvider.GetString(Header.TagName);
            Header.Title = Context.ResourceProvider.GetString(Header.ItemLabel);
        }
        /// <summary>
        /// Sets up the navigation header from the widget definition, and styles the surrounding
        /// group box depending on whether the header is shown.
        /// </summary>
        private void ShowHeader()
        {
            NavigationControl.Device = this.Context.Device;
            NavigationControl.WidgetDefinition = this.Definition as WidgetDefinition;
            NavigationControl.Context = this.Context;
            NavigationControl.DeviceWidget = DeviceWidget;
            NavigationControl.Initialize();
            NavigationControl.Visibility = WidgetDefinition.ShowHeader ? Visibility.Visible : Visibility.Collapsed;
            // The localized label and the bold style are applied only when the header is shown and
            // no context menu is defined.
            if (WidgetDefinition.ShowHeader && string.IsNullOrWhiteSpace(WidgetDefinition.ContextMenu))
            {
                WidgetGroup.Header = Context.ResourceProvider.GetString(WidgetDefinition.Label);
                WidgetGroup.Style = this.FindResource("GroupBoxBoldStyle") as Style;
            }

            // With the header hidden, the group box is extended by 2 units on each side and loses
            // its effect. If the style resource is missing, FindResource throws, and the error is
            // logged.
            if (!WidgetDefinition.ShowHeader)
            {
                try
                {
                    WidgetGroup.Margin = new Thickness(-2, -2, -2, -2);
                    WidgetGroup.Effect = null;
                    WidgetGroup.Style = this.FindResource("gpStylewithoutHeader") as Style;
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }

        /// <summary>
        /// Finds the lowest priority from startcount up to the group's child-element count whose
        /// configured item is also in the group's item list. It returns that item's name and
        /// reports the priority in endCount. Example: with startcount 3 and five children, if
        /// priority 3's item is absent from ItemList but priority 4's is present, it returns that
        /// name with endCount 4. With no groupSection or no match, it returns an empty string and
        /// endCount equals startcount.
        /// </summary>
        public string GetDefaultPV(Group group, int startcount, out int endCount)
        {
            string groupItemName = string.Empty;
            endCount = startcount;
            var element = Context.Device.DeviceConfiguration.GetSection("groupSection");
            if (element != null)
            {
                IConfigurationElement groupElement = element.GetElement(group.Name);
                for (int i = startcount; i <= groupElement.GetElementCount(); i++)
                {
                    GroupItemDefinition name = GetElementDefinitionforPV(group, i);
                    if (name != null)
                    {
                        groupItemName = name.Name;
                        endCount = i;
                        break;
                    }
                }
            }
            return groupItemName;
        }

        /// <summary>
        /// Returns the first child definition of the group's groupSection element that has the
        /// given numeric Priority and a name in the group's item list; otherwise it returns null.
        /// </summary>
        private GroupItemDefinition GetElementDefinitionforPV(Group group, int priority)
        {
            var element = Context.Device.DeviceConfiguration.GetSection("groupSection");
            try
            {
                if (element != null)
                {
                    foreach (GroupItemDefinition itemDef in element.GetElement(group.Name).Children)
                    {
                        // Convert.ToInt16 throws on a non-numeric or out-of-range Priority. The
                        // catch then logs and returns null for this priority, even if a later
                        // child would match.
                        if (!string.IsNullOrWhiteSpace(itemDef.Priority) && ((Convert.ToInt16(itemDef.Priority) == priority) && group.ItemList.Contains(itemDef.Name)))
                        {
                            return itemDef;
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

        public override void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Opens the selection menu for gauge 1 unless the device reports a long-running operation
        /// in progress.
        /// </summary>
        private void Guage1Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus)
            {
                ShowGuageMenu(Guage1Header);
            }
        }

        /// <summary>
        /// Opens the selection menu for gauge 2 under the same long-running-operation check.
        /// </summary>
        private void Guage2Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus)
            {
                ShowGuageMenu(Guage2Header);
            }
        }
        /// <summary>
        /// Opens the selection menu for gauge 3 under the same long-running-operation check.
        /// </summary>
        private void Guage3Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus)
            {
                ShowGuageMenu(Guage3Header);
            }
        }
        /// <summary>
        /// Display text used to sort the menu. It prefers the data item's localized label, then a
        /// resource string keyed by the name itself, and finally the raw name.
        /// </summary>
        private string GetLocalizedstring(string Name)
        {
            DataItemDefinition dataItem = Context.Device.GetDataItemDefinition(Name);
            if (dataItem != null)
            {
                return Context.ResourceProvider.GetString(dataItem.Label);
            }
            string localizedstring = Context.ResourceProvider.GetString(Name);
            if (!string.IsNullOrWhiteSpace(localizedstring))
            {
                return localizedstring;
            }
            return Name;
        }
        /// <summary>
        /// Builds and opens a menu below the header's icon. The menu lists every ProcessVariables
        /// item that has a data item definition, sorted by localized text. Choosing an entry goes
        /// to context_Click.
        /// </summary>
        public void ShowGuageMenu(GaugeHeader Header)
        {
            try
            {
                ContextMenu hamMenu = new ContextMenu();
                Group group = Context.Device.GetGroup("ProcessVariables");
                if (group != null)
                {
                    foreach (var variable in group.ItemList.OrderBy(variable => GetLocalizedstring(variable.Name)))
                    {
                        DataItemDefinition dataItem = Context.Device.GetDataItemDefinition(variable.Name);
                        if (dataItem != null)
                        {
                            MenuItem menuItem = new MenuItem();
                            menuItem.Header = Context.ResourceProvider.GetString(dataItem.Label);
                            // The tag pairs the header's element name with the data item name.
                            // context_Click switches on that element name, so it must equal one of
                            // its case labels.
                            KeyValuePair<string, string> tag = new KeyValuePair<string, string>(Header.Name, dataItem.Name);
                            menuItem.Tag = tag;
                            hamMenu.Items.Add(menuItem);
                            menuItem.Click += context_Click;
                        }
                    }
                    // Menus with more than 20 entries get a fixed height of 200.
                    if (hamMenu.Items.Count > 20)
                        hamMenu.Height = 200;
                    hamMenu.PlacementTarget = (UIElement)Header.PathIcon;
                    hamMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    hamMenu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// Sends a menu choice to the SetupGauge method of the header that opened the menu; a
        /// header name with no matching case does nothing.
        /// </summary>
        private void context_Click(object sender, RoutedEventArgs e)
        {
            KeyValuePair<string, string> tags = (KeyValuePair<string, string>)(e.OriginalSource as MenuItem).Tag;

            switch (tags.Key)
            {
                case "Guage1Header":
                    SetupGauge1(tags.Value);
                    break;
                case "Guage2Header":
                    SetupGauge2(tags.Value);
                    break;
                case "Guage3Header":
                    SetupGauge3(tags.Value);
                    break;
            }
        }

        /// <summary>
        /// Detaches the size, language and settings handlers and disposes both value collections
        /// and the widget definition, then lets the base class dispose.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                Guage1Header.SizeChanged -= IsGuage1_SizeChanged;
                Guage2Header.SizeChanged -= IsGuage1_SizeChanged;
                Guage3Header.SizeChanged -= IsGuage1_SizeChanged;

                if (Context != null && Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }

                if (Context != null && Context.Device != null && Context.Device.Settings != null)
                {
                    Context.Device.Settings.PropertyChanged -= Settings_PropertyChanged;
                }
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
                if (WidgetDefinition != null)
                {
                    WidgetDefinition.Dispose();
                    // Assigning null through the WidgetDefinition property also clears Definition.
                    WidgetDefinition = null;
                }
            }
            base.Dispose(isDisposable);
        }
    }
}
