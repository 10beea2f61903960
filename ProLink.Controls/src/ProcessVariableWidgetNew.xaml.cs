/*
 * Displays up to three live process variables as gauges or digital readouts, with bottom cells for
 * totals and inventories, and lets the user pick each gauge's variable from a sorted context menu.
 * Initialize wires the child controls, registers subscribed item names, builds the layout once
 * through SetupUI and then attaches handlers. Device value changes, settings changes and language
 * changes all rebuild through SetupUI. SetupUI picks each variable from saved settings, group
 * definition defaults, configured priorities or fixed fallbacks, depending on device type and
 * features, and writes gauge choices back to the device settings. Subscription results are copied
 * into _ItemResultCollection so ProcessVariableAssignment can label each gauge with the outputs it
 * drives, and the static fields are shared by every instance of the widget.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProcessVariableWidget.xaml
    /// </summary>
    public partial class ProcessVariableWidgetNew : ProLinkWidgetControl
    {
        /// <summary>
        /// Class-wide logger used by the catch blocks, which record exceptions rather than letting
        /// them escape from UI event handlers.
        /// </summary>
        private static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Tallest gauge header height seen so far. Being static, it is shared by every instance of
        /// this widget, and nothing here lowers it, so header heights only grow.
        /// </summary>
        private static double value = 0;
        /// <summary>
        /// Holds the height from the most recent SizeChanged event; static like value, so it is
        /// also shared across instances.
        /// </summary>
        private static double Keep;
        /// <summary>
        /// Definition last looked up by one of the SetupGauge methods; each lookup overwrites it,
        /// and Dispose releases whichever one is left.
        /// </summary>
        private DataItemDefinition _DataItemDef = null;
        /// <summary>
        /// Detached from the subscription handler in Dispose when it is not null.
        /// </summary>
        private IDeviceDataSubscription _Subscription = null;
        /// <summary>
        /// True from Initialize until the first device settings change, which clears it. Only the
        /// FrequencyInputOnly layout reads it, to keep gauges 2 and 3 collapsed while the widget is
        /// first loading from the connection.
        /// </summary>
        private bool _IsLoadingGaugeFromConnection = false;
        /// <summary>
        /// Latest value of each item this widget reads, keyed by item name. Initialize adds an
        /// empty entry per name, the subscription handler overwrites values only for names already
        /// present, and Readvalue returns them for the output assignment labels.
        /// </summary>
        public ItemValueResultCollection _ItemResultCollection = new ItemValueResultCollection();
        /// <summary>
        /// Last batch of results received from a subscription event; replaced on every event.
        /// </summary>
        private ItemValueResultCollection _ResultCollection = new ItemValueResultCollection();
        /// <summary>
        /// True while the Gas feature was last seen off, so an EnableGasStdVolCalcs update rebuilds
        /// the layout only when that feature has flipped.
        /// </summary>
        private bool _IsLiquid = true;
        /// <summary>
        /// Item name behind a gauge title that is dynamic (DynamicLabel or Curve set); empty means
        /// a fixed title. The subscription handler re-reads the dynamic label for each non-empty
        /// entry on every event, and since these fields are static all instances share them.
        /// </summary>
        private static string header1Data = string.Empty;
        private static string header2Data = string.Empty;
        private static string header3Data = string.Empty;

        public ProcessVariableWidgetNew()
        {
            //Mandatory to call this method.
            InitializeComponent();

            // All three headers feed one handler, so whichever grows tallest sets the height of
            // all three and their rows stay aligned.
            Guage1Header.SizeChanged += IsGuage1_SizeChanged;
            Guage2Header.SizeChanged += IsGuage1_SizeChanged;
            Guage3Header.SizeChanged += IsGuage1_SizeChanged;

        }

        #region Public Delegates

        /// <summary>
        /// Signature matching ProcessVariableSubscription_DeviceSubscriptionEvent, used to
        /// re-invoke that handler on the UI thread through Dispatcher.Invoke.
        /// </summary>
        private delegate void DeviceSubscribeDelegateDelegate(object sender, SubscriptionEvent eventArgs);

        #endregion Public Delegates

        /// <summary>
        /// Equalizes the header heights with a running maximum. Example: sizes 40, 52 and 48 arrive
        /// in that order; 40 sets all three to 40, 52 raises all three to 52, and 48 changes
        /// nothing.
        /// </summary>
        private void IsGuage1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Keep = e.NewSize.Height;
            // Only a strictly larger height is applied, which also ends the chain when the Height
            // assignments below raise SizeChanged again with the same height.
            if (Keep > value)
            {
                value = Keep;
 
                if (Guage1Header != null)
                {
                    Guage1Header.Height = value;
                }
                if (Guage2Header != null)
                {
                    Guage2Header.Height = value;
                }
                if (Guage3Header != null)
                {
                    Guage3Header.Height = value;
                }
            }
        }

        /// <summary>
        /// Eventhandler function to handle the ChangedEvents on language change
        /// event. If there is any change on language event it will raise and update
        /// the UI with that respect language.
        /// </summary>
        /// <param name="culture">Text of the culture Ex: en-US</param>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            // Rebuilds with IsFormatChanged false, so on device type 61, or 43 with
            // IsOrionConnected, the gauges are rebuilt from configured priorities rather than
            // saved selections; titles are fetched again in the new culture.
            SetupUI(false);
        }

        /// <summary>
        /// Detaches the language and settings handlers and removes DeviceWidget from the device
        /// before the base close runs.
        /// </summary>
        public override void Close()
        {
            Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            Context.Device.Settings.PropertyChanged -= Settings_PropertyChanged;
            Context.Device.RemoveControl(DeviceWidget);
            base.Close();
        }

        #region Public Properties

        public WidgetDefinition WidgetDefinition
        {
            // Reads as null when Definition holds some other type, because it uses an as cast.
            get { return Definition as WidgetDefinition; }
            set { Definition = value; }
        }

        /// <summary>
        /// Shows nothing when the device settings have no DisplayType. "Digital" gives a digital
        /// readout and any other non-blank value a gauge; either definition takes the container's
        /// name, binds to the given item and uses the Float formatter.
        /// </summary>
        public void ShowOnGauge(ProLinkContentControl containerControl, string name)
        {
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.DisplayType))
            {
                if (Context.Device.Settings.DisplayType == "Digital")
                {
                    DigitalControlDefinition d = new DigitalControlDefinition();
                    d.Name = containerControl.Name;
                    d.DataItem = name;
                    d.Formatter = "Float";
                    containerControl.ShowControl(d);
                }
                else
                {
                    GuageControlDefinition g = new GuageControlDefinition();
                    g.Name = containerControl.Name;
                    g.DataItem = name;
                    g.Formatter = "Float";
                    containerControl.ShowControl(g);
                }

            }
        }

        /// <summary>
        /// Binds the first gauge to itemName: saves it as ProcessVariable11 in the device settings,
        /// tags the header with it so ProcessVariableAssignment can match it against output
        /// assignments, sets the title, shows the control and refreshes the assignment label.
        /// </summary>
        private void SetupGauge1(string itemName)
        {
            Guage1Header.Context = Context;
            Guage1Header.DeviceWidget = DeviceWidget;
            // SetupUI reads this setting back as the preferred first gauge on later rebuilds.
            Context.Device.Settings.ProcessVariableSettings.ProcessVariable11 = itemName;
            Guage1Header.Tag = itemName;
            // Only the mass flow rate and mass total items can get special titles, and only on
            // device type 30 or 7; every other case takes its title from the item's data item
            // definition.
            if ((itemName.Equals("MassFlowRate")) || (itemName.Equals("MassTotal")))
            {
                // On these two device types the titles are the generic FlowRate and Total resource
                // strings, and _DataItemDef and header1Data are left as they were.
                if (Context.Device.Identity.DeviceTypeCode == 30 ||  Context.Device.Identity.DeviceTypeCode == 7)
                {
                    switch (itemName)
                    {
                        case "MassFlowRate":
                            Guage1Header.Title = Context.ResourceProvider.GetString("FlowRate");
                            break;
                        case "MassTotal":
                            Guage1Header.Title = Context.ResourceProvider.GetString("Total");
                            break;
                    }

                }
                else
                {
                    _DataItemDef = Context.Device.GetDataItemDefinition(itemName);
                    // When no definition exists for itemName, the previous title and header1Data
                    // stay in place, but the control and assignment label below are still updated.
                    if (_DataItemDef != null)
                    {
                        // An item with a DynamicLabel or Curve gets its title from the device's
                        // dynamic label, and its name is kept in header1Data so each subscription
                        // event refreshes that title; otherwise the static label is used and
                        // header1Data is cleared so no refresh happens.
                        if (!string.IsNullOrWhiteSpace(_DataItemDef.DynamicLabel) || (!string.IsNullOrWhiteSpace(_DataItemDef.Curve)))
                        {
                            string name = Context.Device.GetDynamicLabel(_DataItemDef.Name);
                            Guage1Header.Title = Context.ResourceProvider.GetString(name);
                            header1Data = itemName;
                        }
                        else
                        {
                            Guage1Header.Title = Context.ResourceProvider.GetString(_DataItemDef.Label);
                            header1Data = string.Empty;
                        }
                    }
                }
            }
            else
            {
                // Every item other than mass flow rate and mass total takes this path, with the
                // same dynamic-or-static title rule as above.
                _DataItemDef = Context.Device.GetDataItemDefinition(itemName);
                if (_DataItemDef != null)
                {
                    if (!string.IsNullOrWhiteSpace(_DataItemDef.DynamicLabel) || (!string.IsNullOrWhiteSpace(_DataItemDef.Curve)))
                    {
                        string name = Context.Device.GetDynamicLabel(_DataItemDef.Name);
                        Guage1Header.Title = Context.ResourceProvider.GetString(name);
                        header1Data = itemName;
                    }
                    else
                    {
                        Guage1Header.Title = Context.ResourceProvider.GetString(_DataItemDef.Label);
                        header1Data = string.Empty;
                    }
                }
            }
            // Shows the value control first, then ProcessVariableAssignment compares the new Tag
            // with the output assignments to set the header's assignment label.
            ShowOnGauge(ProcessVariable11, itemName);
            ProcessVariableAssignment(Guage1Header);
            
        }

        /// <summary>
        /// Second gauge counterpart of SetupGauge1, saving ProcessVariable12, without the special
        /// mass flow titles.
        /// </summary>
        private void SetupGauge2(string itemName)
        {
            Guage2Header.Context = Context;
            Guage2Header.DeviceWidget = DeviceWidget;
            Context.Device.Settings.ProcessVariableSettings.ProcessVariable12 = itemName;
            Guage2Header.Tag = itemName;
            // The definition lookup, title rule and header2Data handling match the general path of
            // SetupGauge1.
            _DataItemDef = Context.Device.GetDataItemDefinition(itemName);
            if (_DataItemDef != null)
            {
                if (!string.IsNullOrWhiteSpace(_DataItemDef.DynamicLabel) || (!string.IsNullOrWhiteSpace(_DataItemDef.Curve)))
                {
                    string name = Context.Device.GetDynamicLabel(_DataItemDef.Name);
                    Guage2Header.Title = Context.ResourceProvider.GetString(name);
                    header2Data = itemName;
                }
                else
                {
                    Guage2Header.Title = Context.ResourceProvider.GetString(_DataItemDef.Label);
                    header2Data = string.Empty;
                }
            }
            ShowOnGauge(ProcessVariable12, itemName);
            ProcessVariableAssignment(Guage2Header);
            
           
        }

        /// <summary>
        /// Third gauge counterpart, saving ProcessVariable13; the header Tag is read back from the
        /// setting just written.
        /// </summary>
        private void SetupGauge3(string itemName)
        {
            Context.Device.Settings.ProcessVariableSettings.ProcessVariable13 = itemName;
            Guage3Header.Tag = Context.Device.Settings.ProcessVariableSettings.ProcessVariable13;
            _DataItemDef = Context.Device.GetDataItemDefinition(itemName);
            if (_DataItemDef != null)
            {
                if (!string.IsNullOrWhiteSpace(_DataItemDef.DynamicLabel) || (!string.IsNullOrWhiteSpace(_DataItemDef.Curve)))
                {
                    string name = Context.Device.GetDynamicLabel(_DataItemDef.Name);
                    Guage3Header.Title = Context.ResourceProvider.GetString(name);
                    header3Data = itemName;
                }
                else
                {
                    header3Data = string.Empty;
                    Guage3Header.Title = Context.ResourceProvider.GetString(_DataItemDef.Label);
                }
            }

           ShowOnGauge(ProcessVariable13, itemName);
           ProcessVariableAssignment(Guage3Header);
        }

        #endregion Public Properties
        /// <summary>
        /// Method to setup the UI for PV1,PV2,PV3.
        /// </summary>
       
        private void SetupUI(bool IsFormatChanged)
        {
            // One-gauge layout: gauge 1 and the first cell of rows 2 and 3 come from saved
            // settings when the ProcessVariables group holds them, otherwise MassFlowRate, Density
            // and Temperature; gauges 2 and 3 are collapsed.
            if (Context.Device.Identity.DeviceTypeCode == 30 || Context.Device.Identity.DeviceTypeCode == 7)
            {
                string defaultValue = "MassFlowRate";
                Group groupPV = Context.Device.GetGroup("ProcessVariables");
                if (groupPV != null)
                {
                    // A saved name not in the group, or a missing group, leaves the literal
                    // default in place.
                    if (groupPV.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11))
                    {
                        defaultValue = Context.Device.Settings.ProcessVariableSettings.ProcessVariable11;
                    }
                }
                SetupGauge1(defaultValue);

                string defaultValue2 = "Density";
                if (groupPV != null)
                {
                    if (groupPV.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21))
                    {
                        defaultValue2 = Context.Device.Settings.ProcessVariableSettings.ProcessVariable21;
                    }
                }
                // SetRow2Column1 shows this name only if the all-variables group contains it,
                // otherwise its own fallback.
                SetRow2Column1(defaultValue2);

                string defaultValue3 = "Temperature";
                if (groupPV != null)
                {
                    if (groupPV.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31))
                    {
                        defaultValue3 = Context.Device.Settings.ProcessVariableSettings.ProcessVariable31;
                    }
                }
                SetRow3Column1(defaultValue3);
                Gauge3Control.Visibility = System.Windows.Visibility.Collapsed;
                Gauge2Control.Visibility = System.Windows.Visibility.Collapsed;
                
            }
            else
            {
                // Fixed frequency input items fill gauge 1 and the first cells of rows 2 and 3;
                // saved settings are not consulted.
                if (Context.Device.IsFeatureEnabled("FrequencyInputOnly"))
                {
                    SetupGauge1("FrequencyInputMeasFlowrate");
                    SetRow2Column1("FrequencyInputMeasTotal");
                    SetRow3Column1("FrequencyInputMeasInventory");
                    // Gauges 2 and 3 stay collapsed while first loading from the connection and
                    // become visible once a settings change has cleared the flag.
                    if (_IsLoadingGaugeFromConnection)
                    {
                        Gauge2Control.Visibility = System.Windows.Visibility.Collapsed;
                        Gauge3Control.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        Gauge3Control.Visibility = System.Windows.Visibility.Visible;
                        Gauge2Control.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    // Literal fallbacks, replaced below by group definition defaults and then by
                    // saved settings when the group contains them.
                    string DefaultPV1Name = "MassFlowRate";
                    string DefaultPV2Name = "VolumeFlowRate";
                    string DefaultPV3Name = "Density";
                    Group groupPVs = Context.Device.GetGroup("ProcessVariables");
                    // On device type 43 with an attached core of type 61, the remote-type features
                    // replace the group. The three checks are independent, so with more than one
                    // feature enabled the last one, FDMProcessVariables, wins.
                    if (Context.Device.Identity.DeviceTypeCode == 43)
                    {
                        object attachedDeviceType;
                        Context.Device.Read("DeviceTypeCodeForAttachedCore", out attachedDeviceType);
                        // Convert.ToInt16 turns a null read result into 0, which does not match.
                        if (Convert.ToInt16(attachedDeviceType) == 61)
                        {
                            if (Context.Device.IsFeatureEnabled("IsOrionCDMRemote"))
                            {
                                groupPVs = Context.Device.GetGroup("CDMProcessVariables");
                            }
                            if (Context.Device.IsFeatureEnabled("IsOrionVisconicRemote"))
                            {
                                groupPVs = Context.Device.GetGroup("FVMProcessVariables");
                            }
                            if (Context.Device.IsFeatureEnabled("IsOrionForkDensityRemote"))
                            {
                                groupPVs = Context.Device.GetGroup("FDMProcessVariables");
                            }
                        }
                    }
                    
                        // Set when the format-change path below has already filled the bottom
                        // rows, so they are not filled again at the end.
                        bool PVInINIReset = false;
                        // Device type 61, or 43 while IsOrionConnected, also uses a group listing
                        // every variable, chosen by the same remote-type rules as groupPVs.
                        if ((Context.Device.Identity.DeviceTypeCode == 61) || (Context.Device.Identity.DeviceTypeCode == 43 && Context.Device.IsFeatureEnabled("IsOrionConnected")))
                        {
                            Group allPVGroup = Context.Device.GetGroup("AllProcessVariables");
                            if (Context.Device.Identity.DeviceTypeCode == 43)
                            {
                                object remoteDeviceType;
                                Context.Device.Read("DeviceTypeCodeForAttachedCore", out remoteDeviceType);
                                if (Convert.ToInt16(remoteDeviceType) == 61)
                                {
                                    if (Context.Device.IsFeatureEnabled("IsOrionCDMRemote"))
                                    {
                                        allPVGroup = Context.Device.GetGroup("CDMAllProcessVariables");
                                    }
                                    if (Context.Device.IsFeatureEnabled("IsOrionVisconicRemote"))
                                    {
                                        allPVGroup = Context.Device.GetGroup("FVMAllProcessVariables");
                                    }
                                    if (Context.Device.IsFeatureEnabled("IsOrionForkDensityRemote"))
                                    {
                                        allPVGroup = Context.Device.GetGroup("FDMAllProcessVariables");
                                    }
                                }
                            }
                            // Saved selections are reused only on a format change, with a
                            // non-blank saved first gauge, and when each of the nine saved names
                            // is either blank or in the all-variables group. Then the bottom rows
                            // are filled from settings and the gauges are set up by the general
                            // code further down.
                            if (IsFormatChanged && (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11)) && (ValidatePVinINIFile(allPVGroup)))
                            {
                                InitializeTotalAndInventory(true);
                                PVInINIReset = true;

                            }
                            else
                            {
                                // Otherwise every gauge and cell comes from configured priorities:
                                // gauges from groupPVs, row 2 from allPVGroup, row 3 set to
                                // NoneOption. Each step starts one past the priority the previous
                                // step used. Example: PV1 finds priority 1 and reports 1, PV2
                                // starts at 2 and finds priority 3, PV3 starts at 4.
                                if ((groupPVs != null)&&(allPVGroup != null))
                                {
                                    int startcount=1;
                                    int endcount =1;
                                    InitializePV1(groupPVs,startcount, out endcount);
                                    startcount = endcount + 1;
                                    InitializePV2(groupPVs, startcount, out endcount);
                                    startcount = endcount + 1;
                                    InitializePV3(groupPVs, startcount, out endcount);
                                    startcount = endcount + 1;
                                    // Row 2 continues the same priority count but searches the
                                    // all-variables group.
                                    InitializePV4(allPVGroup, startcount, out endcount);
                                    startcount = endcount + 1;
                                    InitializePV5(allPVGroup, startcount, out endcount);
                                    startcount = endcount + 1;
                                    InitializePV6(allPVGroup, startcount, out endcount);
                                    InitializePV7(allPVGroup);
                                    InitializePV8(allPVGroup);
                                    InitializePV9(allPVGroup);
                                }
                                // Returns early so the saved-settings code below does not
                                // overwrite the priority-based choices; if either group is missing
                                // nothing is changed at all.
                                return;
                            }
                        }

                        if (groupPVs != null)
                        {
                            ProLink.Core.GroupDefinition groupPVDefinition = Context.Device.GetGroupDefinition(groupPVs.Name);
                            // With any of these TMR or TBR features, the defaults switch to the
                            // _TMR items by writing them into the definition object returned by
                            // GetGroupDefinition before it is read below.
                            if (Context.Device.IsFeatureEnabled("IsTMREnabled") || Context.Device.IsFeatureEnabled("Is22706TMRAndSMV") || Context.Device.IsFeatureEnabled("IsTBRETOEnabled") ||
                                Context.Device.IsFeatureEnabled("IsTMRETO18922") || Context.Device.IsFeatureEnabled("Is0TBR") || Context.Device.IsFeatureEnabled("Is16483TBRAndSMV") ||
                                Context.Device.IsFeatureEnabled("Is13386TBR") || Context.Device.IsFeatureEnabled("Is25699TBRAndSMV"))
                            {
                                groupPVDefinition.DefaultPV1 = "MassFlowRate_TMR";
                                groupPVDefinition.DefaultPV2 = "VolumeFlowRate_TMR";
                                groupPVDefinition.DefaultRow2Column1PV = "MassTotal_TMR";
                                groupPVDefinition.DefaultRow2Column2PV = "VolumeTotal_TMR";
                                groupPVDefinition.DefaultRow3Column1PV = "MassInventory_TMR";
                                groupPVDefinition.DefaultRow3Column2PV = "VolumeInventory_TMR";
                            }

                            // A group definition default is used only if it is non-blank and in
                            // the group.
                            if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultPV1)) && (groupPVs.ItemList.Contains(groupPVDefinition.DefaultPV1)))
                            {
                                DefaultPV1Name = groupPVDefinition.DefaultPV1;
                            }
                            // The saved choice wins over the group default, except that when the
                            // group includes DifferentialMassFlow saved settings are ignored for
                            // all three gauges. Example: saved PV11 is Density and the group lists
                            // Density and DifferentialMassFlow, so the default stays.
                            if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11)) && (groupPVs.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11)) && (!groupPVs.ItemList.Contains("DifferentialMassFlow")))
                            {
                                DefaultPV1Name = Context.Device.Settings.ProcessVariableSettings.ProcessVariable11;
                            }
                            // Swaps volume flow and GSV volume flow to match the Gas feature
                            // before the gauge is set up.
                            DefaultPV1Name = CheckFlowType(DefaultPV1Name);
                            
                            SetupGauge1(DefaultPV1Name);
                            // Same order for the second gauge: literal, then group definition
                            // default, then saved ProcessVariable12.
                            if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultPV2)) && (groupPVs.ItemList.Contains(groupPVDefinition.DefaultPV2)))
                            {
                                DefaultPV2Name = groupPVDefinition.DefaultPV2;
                            }
                            if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12)) && (groupPVs.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12)) && (!groupPVs.ItemList.Contains("DifferentialMassFlow")))
                            {
                                DefaultPV2Name = Context.Device.Settings.ProcessVariableSettings.ProcessVariable12;
                            }
                            DefaultPV2Name = CheckFlowType(DefaultPV2Name);
                            
                            SetupGauge2(DefaultPV2Name);
                            // Same order for the third gauge with ProcessVariable13.
                            if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultPV3)) && (groupPVs.ItemList.Contains(groupPVDefinition.DefaultPV3)))
                            {
                                DefaultPV3Name = groupPVDefinition.DefaultPV3;
                            }
                            if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13)) && (groupPVs.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13)) && (!groupPVs.ItemList.Contains("DifferentialMassFlow")))
                            {
                                DefaultPV3Name = Context.Device.Settings.ProcessVariableSettings.ProcessVariable13;
                            }
                            DefaultPV3Name = CheckFlowType(DefaultPV3Name);
                            
                            SetupGauge3(DefaultPV3Name);
                            // Fills the bottom rows unless the format-change path already did.
                            if (!PVInINIReset)
                            {
                                InitializeTotalAndInventory(true);
                            }
                            
                        }
                    
                }

            }
        }

        /// <summary>
        /// Like the other value container handlers in this class, ignores events without a value
        /// and otherwise rebuilds with IsFormatChanged false.
        /// </summary>
        private void FuelConsumptionType_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
            
        }
        /// <summary>
        /// Method takes the selected Process variables from ini file and finds if thay are available in the process variables group,
        /// returns true if all avaible from the group else false.
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private bool ValidatePVinINIFile(Group group)
        {
            // The else-if chain stops at the first saved name that is non-blank and not in the
            // group. Blank settings always pass, so nine blank settings give true.
            bool isValid = true;
            if (!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable11)))
            {
                isValid = false;
            }
            else if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12)) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable12)))
            {
                isValid = false;
            }
            else if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13)) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable13)))
            {
                isValid = false;
            }
            else if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21)) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21)))
            {
                isValid = false;
            }
            else if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22)) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22)))
            {
                isValid = false;
            }
            else if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23)) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23)))
            {
                isValid = false;
            }
            else if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31)) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31)))
            {
                isValid = false;
            }
            else if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32)) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32)))
            {
                isValid = false;
            }
            else if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33)) && (!group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33)))
            {
                isValid = false;
            }
            return isValid;
        }
        /// <summary>
        /// loops all the pvs in pv groups of gauge type(design time), starting from startcount initializes each pv found in the group.
        /// so gets the pv from the group else sets none option. 
        /// </summary>
        /// <param name="group"></param>
        /// <param name="startcount"></param>
        private void InitializePV1(Group group, int startcount,out int endcount)
        {
            string defaultValue = string.Empty;
            // endcount becomes the priority where an item was found, or stays at startcount when
            // none was, so the caller's next search starts one above it either way. Example: no
            // match from 2 leaves endcount 2 and the next search starts at 3.
            endcount = startcount;
            defaultValue= GetDefaultPV(group, startcount,out endcount);
            if (string.IsNullOrWhiteSpace(defaultValue))
            {
                // An empty result is shown as the NoneOption item rather than left blank.
                defaultValue = "NoneOption";
            }
            SetupGauge1(defaultValue);
            
        }
        private void InitializePV2(Group group, int startcount, out int endcount)
        {
            string defaultValue = string.Empty;
            endcount = startcount;
            defaultValue = GetDefaultPV(group, startcount, out endcount);
            if (string.IsNullOrWhiteSpace(defaultValue))
            {
                defaultValue = "NoneOption";
            }
            // Same rule as InitializePV1, applied to the second gauge.
            SetupGauge2(defaultValue);
        }
        private void InitializePV3(Group group, int startcount, out int endcount)
        {
            string defaultValue = string.Empty;
            endcount = startcount;
            defaultValue = GetDefaultPV(group, startcount, out endcount);
            if (string.IsNullOrWhiteSpace(defaultValue))
            {
                defaultValue = "NoneOption";
            }
            // Same rule again, for the third gauge.
            SetupGauge3(defaultValue);

        }
        private void InitializePV4(Group group, int startcount, out int endcount)
        {
            string defaultValue = string.Empty;
            endcount = startcount;
            defaultValue = GetDefaultPV(group, startcount, out endcount);
            if (string.IsNullOrWhiteSpace(defaultValue))
            {
                defaultValue = "NoneOption";
            }

            // Bottom cells go through SetTotalVariable with the all-variables group; NoneOption is
            // the fallback both for no priority match and for a name missing from the group.
            SetTotalVariable(ProcessVariable21, defaultValue, "NoneOption", group);
        }
        private void InitializePV5(Group group, int startcount, out int endcount)
        {
            string defaultValue = string.Empty;
            endcount = startcount;
            defaultValue = GetDefaultPV(group, startcount, out endcount);
            if (string.IsNullOrWhiteSpace(defaultValue))
            {
                defaultValue = "NoneOption";
            }
            SetTotalVariable(ProcessVariable22, defaultValue, "NoneOption", group);
        }
        private void InitializePV6(Group group, int startcount, out int endcount)
        {
            string defaultValue = string.Empty;
            endcount = startcount;
            defaultValue = GetDefaultPV(group, startcount, out endcount);
            if (string.IsNullOrWhiteSpace(defaultValue))
            {
                defaultValue = "NoneOption";
            }
            SetTotalVariable(ProcessVariable23, defaultValue, "NoneOption", group);
        }
        private void InitializePV7(Group group)
        {
            // Row 3 cells are set to NoneOption without any priority lookup.
            string defaultValue = "NoneOption";
            SetTotalVariable(ProcessVariable31, defaultValue, "NoneOption", group);
        }
        private void InitializePV8(Group group)
        {
            string defaultValue = "NoneOption";
            SetTotalVariable(ProcessVariable32, defaultValue, "NoneOption", group);
        }
       /// <summary>
        /// initializes the 9th pv to none option.
       /// </summary>
       /// <param name="group"></param>
        private void InitializePV9(Group group)
        {
            string defaultValue = "NoneOption";
            SetTotalVariable(ProcessVariable33, defaultValue, "NoneOption", group);
        }

        /// <summary>
        /// Checks For GSV Type Calculation 
        /// Volume Flow Rate -->>  GSV Type if  Device FC supports Gas
        /// GSV Type --> Volume Flow Rate if Device FC does not support gas.
        /// </summary>

        private string CheckFlowType(string variable)
        {
            // Example: VolumeFlowRate with Gas on becomes GSVRefVolumeFlowRate;
            // GSVRefVolumeFlowRate with Gas off becomes VolumeFlowRate; every other name comes
            // back unchanged.
            if (variable == "VolumeFlowRate" && Context.Device.IsFeatureEnabled("Gas"))
            {
                return "GSVRefVolumeFlowRate";
            }
            else if (variable == "GSVRefVolumeFlowRate" && !Context.Device.IsFeatureEnabled("Gas"))
            {
                return "VolumeFlowRate";
            }
            return variable;
        }
        #region Public Methods
        /// <summary>
        /// Order matters here: the three gauge containers get their DeviceWidget and container
        /// before SetupUI shows anything in them, result entries are registered before values can
        /// arrive, and the change handlers are attached only after the first SetupUI and Subscribe.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ProcessVariable11.DeviceWidget = DeviceWidget;
            ProcessVariable11.ContainerControl = this;
            ProcessVariable12.DeviceWidget = DeviceWidget;
            ProcessVariable12.ContainerControl = this;
            ProcessVariable13.DeviceWidget = DeviceWidget;
            ProcessVariable13.ContainerControl = this;
            // For device types 57 and 59, and 37 at software revision 43 or 44,
            // EnableDiscreteBatcher is subscribed and given an entry so its value is kept.
            if (Context.Device.Identity.DeviceTypeCode == 57 || (Context.Device.Identity.DeviceTypeCode == 59) || (Context.Device.Identity.DeviceTypeCode == 37 && (Context.Device.Identity.SoftwareRevision >= 43 && Context.Device.Identity.SoftwareRevision <= 44)))
            {
                DeviceWidget.SubscribeItem("EnableDiscreteBatcher");
                DeviceWidget.WidgetSubscription.DeviceSubscriptionEvent += ProcessVariableSubscription_DeviceSubscriptionEvent;
                _ItemResultCollection.Add(new ItemValueResult("EnableDiscreteBatcher"));
            }

            // Every item in these three subscriptions gets an empty entry in
            // _ItemResultCollection; the subscription handler only stores values for names
            // registered here.
            foreach (string name in new string[] { "ChannelAssignment", "ChannelVariableAssignment", "EnableGasStdVolCalcs" })
            {
                IDeviceDataSubscription subscription = Context.Device.GetOrCreateSubscription(name);
                if (subscription != null)
                {
                    
                    foreach (Item item in subscription.GetItems())
                    {
                        ItemValueResult result = new ItemValueResult();
                        result.Name = item.Name;
                        _ItemResultCollection.Add(result);
                    }
                    subscription.DeviceSubscriptionEvent += ProcessVariableSubscription_DeviceSubscriptionEvent;
                }
            }

            // Records the starting Gas state so later EnableGasStdVolCalcs updates can detect a
            // change.
            if (Context.Device.IsFeatureEnabled("Gas"))
            {
                _IsLiquid = false;
            }
            ShowHeader();
            // Marks the first build, so the FrequencyInputOnly layout keeps gauges 2 and 3
            // collapsed; SetupUI(true) lets saved selections be reused.
            _IsLoadingGaugeFromConnection = true;
            SetupUI(true);

            
            // Curve names are copied into settings after the first build, before subscribing.
            AssignCurveNames();
            DeviceWidget.Subscribe();
            bool isFast = false;
            // Over Modbus, a connection counts as fast when the identity's BAUDRATE is 38400, or,
            // without that key, when the connection type equals the given string; only then is the
            // publishing interval set to 1.
            if (Context.Device.IsFeatureEnabled("IsModbus"))
            {
                isFast = (Context.Device.Identity.ContainsKey("BAUDRATE") ? Context.Device.Identity["BAUDRATE"].ToString() == "38400" : Context.Device.Identity.ConnectionType == "galravio.modbus.serial.tcp");
            }
            if (isFast)
            {
                DeviceWidget.WidgetSubscription.PublishingInterval = 1;
            }
            // Settings changes rebuild with saved selections allowed, and language changes rebuild
            // titles; both are detached in Close and Dispose.
            Context.Device.Settings.PropertyChanged += Settings_PropertyChanged;
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            // Only device type 61 watches output board, fork type, gas measurement type, interface
            // type and the two HART flow source items.
            if (Context.Device.Identity.DeviceTypeCode == 61)
            {
                IValueContainer containerA = Context.Device.GetOrCreateValueContainer("OutputOptionBoard");
                if (containerA != null)
                {
                    containerA.ValueChanged += OutputOptionBoardContainer_ValueChanged;
                }
                IValueContainer containerC = Context.Device.GetOrCreateValueContainer("ForkType");
                if (containerC != null)
                {
                    containerC.ValueChanged += ForkTypeContainer_ValueChanged;
                }
                IValueContainer containerE = Context.Device.GetOrCreateValueContainer("GasMeasurementType");
                if(containerE!=null)
                {
                    containerE.ValueChanged += GasMeasurementType_ValueChanged;
                }
                IValueContainer containerD = Context.Device.GetOrCreateValueContainer("InterfaceType");
                if (containerD != null)
                {
                    containerD.ValueChanged += InterfaceTypeContainer_ValueChanged;
                }
                IValueContainer containereh =Context.Device.GetOrCreateValueContainer("EnableMassFlowCalcFrmHART");
                if(containereh!= null)
                {
                    containereh.ValueChanged += MassFlowsourceContainer_ValueChanged;
                }
                IValueContainer containerf = Context.Device.GetOrCreateValueContainer("EnableCorrectedVolFrmHART");
                if (containerf != null)
                {
                    containerf.ValueChanged += VolumeFlowsourceContainer_ValueChanged;
                }
            }
            // Each value container below is created or fetched by item name and, when present,
            // rebuilds the layout when its value changes.
            IValueContainer containerB = Context.Device.GetOrCreateValueContainer("FeatureKeyCode");
            if (containerB != null)
            {
                containerB.ValueChanged += FeatureKeyCodeContainer_ValueChanged;
            }
            IValueContainer containerG = Context.Device.GetOrCreateValueContainer("EnableFuelConsumption");
            if (containerG != null)
            {
                containerG.ValueChanged += FuelConsumptionType_ValueChanged;
            }
            IValueContainer containerHart = Context.Device.GetOrCreateValueContainer("HartUniversalMode");
            if (containerHart != null)
            {
                containerHart.ValueChanged += UniverslaHartMode_ValueChanged;
            }
            // The enhanced density and API 2540 items are watched only over Modbus and when the
            // named license check fails.
            if (!Context.LicenseService.IsValid("VelledexService") && Context.Device.IsFeatureEnabled("IsModbus"))
            {
                IValueContainer containerk = Context.Device.GetOrCreateValueContainer("EnableEnhancedDensity");
                if (containerk != null)
                {
                    containerk.ValueChanged += EnableEnhancedDensityCode_ValueChanged;
                }
                IValueContainer containerAPI = Context.Device.GetOrCreateValueContainer("EnableAPI2540");
                if (containerAPI != null)
                {
                    containerAPI.ValueChanged += EnableAPI2540Code_ValueChanged;
                }
            }
            IValueContainer containerFP = Context.Device.GetOrCreateValueContainer("FloatingPointByteOrderCode");
            if (containerFP != null)
            {
                containerFP.ValueChanged += FloatingPointByteOrderContainer_ValueChanged;
            }
            IValueContainer containerDiagnostic = Context.Device.GetOrCreateValueContainer("EnableDiagnosticInputDensity");
            if (containerDiagnostic != null)
            {
                containerDiagnostic.ValueChanged += EnableDiagnosticInputDensityContainer_ValueChanged;
            }
            IValueContainer containerCalcDiagnostic = Context.Device.GetOrCreateValueContainer("EnableCalculatedDiagnosticDensity");
            if (containerCalcDiagnostic != null)
            {
                containerCalcDiagnostic.ValueChanged += EnableCalculatedDiagnosticDensityContainer_ValueChanged;
            }
            IValueContainer container0TBR = Context.Device.GetOrCreateValueContainer("EnableMVDTBR");
            if (container0TBR != null)
            {
                container0TBR.ValueChanged += EnableMVDTBRContainer_ValueChanged;
            }
            IValueContainer containerShrinkFac = Context.Device.GetOrCreateValueContainer("ShrinkageFactorCalculation_On");
            if (containerShrinkFac != null)
            {
                containerShrinkFac.ValueChanged += ShrinkageFactorCalculation_ValueChanged;
            }
            IValueContainer containerEnhncDensityMode = Context.Device.GetOrCreateValueContainer("EnhancedDensityMode");
            if (containerEnhncDensityMode != null)
            {
                containerEnhncDensityMode.ValueChanged += EnhancedDensityMode_ValueChanged;
            }
            // CPCEQNumber is watched only on these device types.
            if (Context.Device.Identity.DeviceTypeCode == 37 || Context.Device.Identity.DeviceTypeCode == 41 ||
                Context.Device.Identity.DeviceTypeCode == 39 || Context.Device.Identity.DeviceTypeCode == 361 ||
                Context.Device.Identity.DeviceTypeCode == 36 || Context.Device.Identity.DeviceTypeCode == 38 ||
                Context.Device.Identity.DeviceTypeCode == 50 || Context.Device.Identity.DeviceTypeCode == 42)
            {
                IValueContainer CPCEQNumberContainer = Context.Device.GetOrCreateValueContainer("CPCEQNumber");
                if (CPCEQNumberContainer != null)
                {
                    CPCEQNumberContainer.ValueChanged += CPCEQNumberContainer_ValueChanged;
                }
            }
        }

        /// <summary>
        /// For device type 61 with the specific gravity or molecular weight feature, copies the
        /// four curve names read from the device into the settings' curve labels.
        /// </summary>
        private void AssignCurveNames()
        {
            if (Context.Device.Identity.DeviceTypeCode == 61 && (Context.Device.IsFeatureEnabled("IsOrionSpecificGravity") || Context.Device.IsFeatureEnabled("IsOrionMolecularWeight")))
            {
                object curve1Obj;
                object curve2Obj;
                object curve3Obj;
                object curve4Obj;
                object curve5Obj;
                // The index is read before the four names and written back after them with the
                // value read here.
                Context.Device.Read("CurveConfigurationIndex", out curve5Obj);
                Context.Device.Read("Curve1Name_Str12", out curve1Obj);
                Context.Device.Read("Curve2Name_Str12", out curve2Obj);
                Context.Device.Read("Curve3Name_Str12", out curve3Obj);
                Context.Device.Read("Curve4Name_Str12", out curve4Obj);
                Context.Device.Settings.CurveLabels.Curve1Label = curve1Obj.ToString();
                Context.Device.Settings.CurveLabels.Curve2Label = curve2Obj.ToString();
                Context.Device.Settings.CurveLabels.Curve3Label = curve3Obj.ToString();
                Context.Device.Settings.CurveLabels.Curve4Label = curve4Obj.ToString();
                Context.Device.Write("CurveConfigurationIndex", curve5Obj);
            }
        }

        private void EnableCalculatedDiagnosticDensityContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void EnableMVDTBRContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void EnableDiagnosticInputDensityContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void EnableAPI2540Code_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void EnableEnhancedDensityCode_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void ShrinkageFactorCalculation_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }
        private void EnhancedDensityMode_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }
        /// <summary>
        /// called when eq number changes updates the default process variables enumeration for 18922.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void CPCEQNumberContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Rebuilds only when the device's CEQNumber reads 22871 and the new value is 18922.
            // InitializeTotalAndInventory(false) then refreshes the bottom rows only on device
            // types other than 30, 7 and 61.
            short cpcEQNum = Context.Device.ReadValue<short>("CEQNumber");
            if (args != null)
            {
                int eqnum = Convert.ToInt16(args.Value);
                if (cpcEQNum == 22871 && eqnum == 18922)
                {
                    SetupUI(false);
                    InitializeTotalAndInventory(false);
                }
            }
        }
        private void FloatingPointByteOrderContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                
                // The new byte order is stored on the data source before the rebuild, which uses
                // IsFormatChanged true so saved selections can be kept.
                Context.Device.DataSource.FloatingPointByteorderSettings.FloatingPointByteorder = Convert.ToInt32(args.Value);
                SetupUI(true);
            }
        }

        private void GasMeasurementType_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            object value;

            // Rebuilds only when OutputOptionBoard reads with a good status and equals 21; the
            // event's own value is not checked.
            if (StatusCode.IsGood(Context.Device.Read("OutputOptionBoard", out value)))
            {
                if ((value != null) && ((Convert.ToInt32(value) == 21)))
                {
                    SetupUI(false);
                }
            }
        }

        private void ForkTypeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            object value;

            // Same pattern as GasMeasurementType_ValueChanged, but the board value must equal 22.
            if (StatusCode.IsGood(Context.Device.Read("OutputOptionBoard", out value)))
            {
                if ((value != null) && ((Convert.ToInt32(value) == 22)))
                {
                    SetupUI(false);
                }
            }
        }

        private void InterfaceTypeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void FeatureKeyCodeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            //As in case of Promax Using FrequencyInput as source we should not rebind the process variable widget with the updated feature key code.
            if (Context.Device.Identity.DeviceTypeCode == 65 && Context.Device.IsFeatureEnabled("FrequencyInputOnly"))
            {
                return;
            }

            // Every other device rebuilds when the key code event carries a value.
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void UniverslaHartMode_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void OutputOptionBoardContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any device settings change ends the first-load state, so a FrequencyInputOnly layout
            // shows gauges 2 and 3, and rebuilds with saved selections allowed.
            _IsLoadingGaugeFromConnection = false;
            SetupUI(true);
        }

        private void VolumeFlowsourceContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }

        private void MassFlowsourceContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                SetupUI(false);
            }
        }
        /// <summary>
        /// Shows a stretched bottom cell in contentControl bound to name when the group contains
        /// it, otherwise to DefaultName. With a null group no data item is set on the definition.
        /// Example: name Density not in the group and DefaultName MassTotal gives MassTotal.
        /// </summary>
        public void SetTotalVariable(ProLinkContentControl contentControl, string name, string DefaultName, Group group)
        {
            contentControl.DeviceWidget = DeviceWidget;
            contentControl.ContainerControl = this;
            GaugeBottomControlDefinition t = new GaugeBottomControlDefinition();
            t.Name = contentControl.Name;
            if (group != null)
            {
                if (group.ItemList.Contains(name))
                {
                    t.DataItem = name;
                }
                else
                {
                    t.DataItem = DefaultName;
                }
            }
            t.TypeOf = "GaugeBottomControl";
            t.Valign = "Stretch";
            t.Halign = "Stretch";
            contentControl.ShowControl(t);
        }

        /// <summary>
        /// Returns the all-variables group name, or a remote-type variant for device type 43 with
        /// an attached core of type 61. Unlike SetupUI, these checks are exclusive, so with several
        /// features enabled CDM is chosen before FVM and FDM.
        /// </summary>
        private string GetGroupName()
        {
            string groupName = "AllProcessVariables";
            if (Context.Device.Identity.DeviceTypeCode == 43)
            {
                object remoteDeviceType;
                Context.Device.Read("DeviceTypeCodeForAttachedCore", out remoteDeviceType);
                if (Convert.ToInt16(remoteDeviceType) == 61)
                {

                    if (Context.Device.IsFeatureEnabled("IsOrionCDMRemote"))
                    {
                        groupName = "CDMAllProcessVariables";
                    }
                    else if (Context.Device.IsFeatureEnabled("IsOrionVisconicRemote"))
                    {
                        groupName = "FVMAllProcessVariables";
                    }
                    else if (Context.Device.IsFeatureEnabled("IsOrionForkDensityRemote"))
                    {
                        groupName = "FDMAllProcessVariables";
                    }

                }
            }
            return groupName;

        }
        /// <summary>
        /// Fallback order for the first cell of row 2: MassTotal, then the group definition default
        /// if in the group, then saved ProcessVariable21 if in the group; itemName itself is shown
        /// when the group contains it. Example: itemName Density is absent and saved MassTotal_TMR
        /// is present, so MassTotal_TMR is shown.
        /// </summary>
        private void SetRow2Column1(string itemName)
        {
            string groupName = GetGroupName();
            ProLink.Core.GroupDefinition groupPVDefinition = Context.Device.GetGroupDefinition(groupName);
            Group group = Context.Device.GetGroup(groupName);
            string defaultVariable = "MassTotal";

            if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultRow2Column1PV)) && (group.ItemList.Contains(groupPVDefinition.DefaultRow2Column1PV)))
            {
                defaultVariable = groupPVDefinition.DefaultRow2Column1PV;
            }
            if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21)) && (group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21)))
            {
                defaultVariable = Context.Device.Settings.ProcessVariableSettings.ProcessVariable21;
            }
             
            
            SetTotalVariable(ProcessVariable21, itemName, defaultVariable, group);
        }

        /// <summary>
        /// Same rule as SetRow2Column1, with VolumeTotal, DefaultRow2Column2PV and
        /// ProcessVariable22.
        /// </summary>
        private void SetRow2Column2(string itemName)
        {
            string groupName = GetGroupName();
            ProLink.Core.GroupDefinition groupPVDefinition = Context.Device.GetGroupDefinition(groupName);
            Group group = Context.Device.GetGroup(groupName);
            string defaultVariable = "VolumeTotal";

            if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultRow2Column2PV)) && (group.ItemList.Contains(groupPVDefinition.DefaultRow2Column2PV)))
            {
                defaultVariable = groupPVDefinition.DefaultRow2Column2PV;
            }
            if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22)) && (group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22)))
            {
                defaultVariable = Context.Device.Settings.ProcessVariableSettings.ProcessVariable22;
            }
            


                SetTotalVariable(ProcessVariable22, itemName, defaultVariable, group);
        }
        
        /// <summary>
        /// Same rule, with DriveGain, DefaultRow2Column3PV and ProcessVariable23.
        /// </summary>
        private void SetRow2Column3(string itemName)
        {
            string groupName = GetGroupName();
            ProLink.Core.GroupDefinition groupPVDefinition = Context.Device.GetGroupDefinition(groupName);
            Group group = Context.Device.GetGroup(groupName);
            string defaultVariable = "DriveGain";
            if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultRow2Column3PV)) && (group.ItemList.Contains(groupPVDefinition.DefaultRow2Column3PV)))
            {
                defaultVariable = groupPVDefinition.DefaultRow2Column3PV;
            }

            if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23)) && (group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23)))
            {
                defaultVariable = Context.Device.Settings.ProcessVariableSettings.ProcessVariable23;
            }
                SetTotalVariable(ProcessVariable23, itemName, defaultVariable, group);
        }

        /// <summary>
        /// Same rule, with MassInventory, DefaultRow3Column1PV and ProcessVariable31.
        /// </summary>
        private void SetRow3Column1(string itemName)
        {

                string groupName = GetGroupName();
                ProLink.Core.GroupDefinition groupPVDefinition = Context.Device.GetGroupDefinition(groupName);
                Group group = Context.Device.GetGroup(groupName);
                string defaultVariable = "MassInventory";

                if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultRow3Column1PV)) && (group.ItemList.Contains(groupPVDefinition.DefaultRow3Column1PV)))
                {
                    defaultVariable = groupPVDefinition.DefaultRow3Column1PV;
                }
                if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31)) && (group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31)))
                {
                    defaultVariable = Context.Device.Settings.ProcessVariableSettings.ProcessVariable31;
                }
                    SetTotalVariable(ProcessVariable31, itemName, defaultVariable, group);
        
        }

        /// <summary>
        /// Same rule, with VolumeInventory, DefaultRow3Column2PV and ProcessVariable32.
        /// </summary>
        private void SetRow3Column2(string itemName)
        {

                string groupName = GetGroupName();
                ProLink.Core.GroupDefinition groupPVDefinition = Context.Device.GetGroupDefinition(groupName);
                Group group = Context.Device.GetGroup(groupName);
                string defaultVariable = "VolumeInventory";

                if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultRow3Column2PV)) && (group.ItemList.Contains(groupPVDefinition.DefaultRow3Column2PV)))
                {
                    defaultVariable = groupPVDefinition.DefaultRow3Column2PV;
                }
                if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32)) && (group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32)))
                {
                    defaultVariable = Context.Device.Settings.ProcessVariableSettings.ProcessVariable32;
                }
                    SetTotalVariable(ProcessVariable32, itemName, defaultVariable, group);

        }
        /// <summary>
        /// Same rule, with Temperature, DefaultRow3Column3PV and ProcessVariable33.
        /// </summary>
        private void SetRow3Column3(string itemName)
        {

                string groupName = GetGroupName();
                ProLink.Core.GroupDefinition groupPVDefinition = Context.Device.GetGroupDefinition(groupName);
                Group group = Context.Device.GetGroup(groupName);
                string defaultVariable = "Temperature";

                if ((groupPVDefinition != null) && (!string.IsNullOrWhiteSpace(groupPVDefinition.DefaultRow3Column3PV)) && (group.ItemList.Contains(groupPVDefinition.DefaultRow3Column3PV)))
                {
                    defaultVariable = groupPVDefinition.DefaultRow3Column3PV;
                }
                if ((!string.IsNullOrWhiteSpace(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33)) && (group.ItemList.Contains(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33)))
                {
                    defaultVariable = Context.Device.Settings.ProcessVariableSettings.ProcessVariable33;
                }
                    SetTotalVariable(ProcessVariable33, itemName, defaultVariable, group);
            
        }
        /// <summary>
        /// With any TMR or TBR feature, the saved settings for rows 2 and 3, columns 1 and 2, are
        /// overwritten with the _TMR items. The rows are then refreshed from saved settings, except
        /// on device types 30, 7 and 61 when IsFormatChanged is false. Each cell's own saved
        /// setting is passed as itemName, so a saved name found in the group is shown directly.
        /// </summary>
        private void InitializeTotalAndInventory(bool IsFormatChanged)
        {
            if (Context.Device.IsFeatureEnabled("IsTMREnabled") || Context.Device.IsFeatureEnabled("Is22706TMRAndSMV") || Context.Device.IsFeatureEnabled("IsTBRETOEnabled") ||
                Context.Device.IsFeatureEnabled("Is0TBR") || Context.Device.IsFeatureEnabled("Is16483TBRAndSMV") || Context.Device.IsFeatureEnabled("Is13386TBR") ||
                Context.Device.IsFeatureEnabled("Is25699TBRAndSMV") || Context.Device.IsFeatureEnabled("IsTMRETO18922"))
            {
                Context.Device.Settings.ProcessVariableSettings.ProcessVariable21 = "MassTotal_TMR";
                Context.Device.Settings.ProcessVariableSettings.ProcessVariable22 = "VolumeTotal_TMR";
                Context.Device.Settings.ProcessVariableSettings.ProcessVariable31 = "MassInventory_TMR";
                Context.Device.Settings.ProcessVariableSettings.ProcessVariable32 = "VolumeInventory_TMR";
            }
            if ((Context.Device.Identity.DeviceTypeCode != 30 && Context.Device.Identity.DeviceTypeCode != 7 && Context.Device.Identity.DeviceTypeCode != 61) || IsFormatChanged)
            {
                SetRow2Column1(Context.Device.Settings.ProcessVariableSettings.ProcessVariable21);
                SetRow2Column2(Context.Device.Settings.ProcessVariableSettings.ProcessVariable22);
                SetRow2Column3(Context.Device.Settings.ProcessVariableSettings.ProcessVariable23);
                SetRow3Column1(Context.Device.Settings.ProcessVariableSettings.ProcessVariable31);
                SetRow3Column2(Context.Device.Settings.ProcessVariableSettings.ProcessVariable32);
                SetRow3Column3(Context.Device.Settings.ProcessVariableSettings.ProcessVariable33);
            }

        }

        /// <summary>
        /// Subscription events may arrive off the UI thread. In that case the handler re-invokes
        /// itself through the Dispatcher, and Invoke blocks the calling thread until the UI thread
        /// has handled the event; the UI-thread call does the work.
        /// </summary>
        private void ProcessVariableSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new DeviceSubscribeDelegateDelegate(ProcessVariableSubscription_DeviceSubscriptionEvent), sender, eventArgs);
            }

            else
            {
                ResultValueItemsEventArgs resultArgs = (ResultValueItemsEventArgs)eventArgs;
                // The batch replaces _ResultCollection before the loop, so lookups inside the loop
                // read values from this batch.
                _ResultCollection = resultArgs.ItemValueResultCollection;
                foreach (ItemValueResult result in resultArgs.ItemValueResultCollection)
                {
                    try
                    {
                        // Values are stored only for names registered in Initialize, so Readvalue
                        // sees just those items.
                        if ((Context != null) && (Context.Device != null) && (_ResultCollection.Contains(result.Name)))
                        {
                            if ((_ItemResultCollection != null) && (_ItemResultCollection.Contains(result.Name)))
                            {
                                _ItemResultCollection[result.Name].Value = _ResultCollection[result.Name].Value;
                            }
                            // The gas item rebuilds only when the Gas feature differs from the
                            // remembered state. Example: Gas was off, so _IsLiquid is true; an
                            // update arrives after Gas turns on, the layout is rebuilt and
                            // _IsLiquid becomes false; a further update with Gas still on does
                            // nothing.
                            if (result.Name == "EnableGasStdVolCalcs")
                            {
                                if (_IsLiquid && Context.Device.IsFeatureEnabled("Gas"))
                                {
                                    SetupUI(false);
                                    _IsLiquid = false;
                                }
                                if ((!_IsLiquid) && (!Context.Device.IsFeatureEnabled("Gas")))
                                {
                                    SetupUI(false);
                                    _IsLiquid = true;
                                }
                            }
                            else
                            {
                                // Any other item can change an output assignment, so the
                                // assignment labels of all three gauges are re-evaluated.
                                ProcessVariableAssignment(Guage1Header);
                                ProcessVariableAssignment(Guage2Header);
                                ProcessVariableAssignment(Guage3Header);
                            }
                        }

                        // Dynamic titles are re-read on every result, which keeps labels that
                        // depend on device values current.
                        if (!string.IsNullOrEmpty(header1Data))
                        {
                            string name = Context.Device.GetDynamicLabel(header1Data);
                            Guage1Header.Title = Context.ResourceProvider.GetString(name);
                        }

                        if (!string.IsNullOrEmpty(header2Data))
                        {
                            string name = Context.Device.GetDynamicLabel(header2Data);
                            Guage2Header.Title = Context.ResourceProvider.GetString(name);
                        }

                        if (!string.IsNullOrEmpty(header3Data))
                        {
                            string name = Context.Device.GetDynamicLabel(header3Data);
                            Guage3Header.Title = Context.ResourceProvider.GetString(name);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged per result, so one bad item does not stop the rest
                        // of the batch.
                        log.Error("Exception Captured", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the name was never registered or has no value yet; otherwise the
        /// value's string form, which ProcessVariableAssignment matches against enumeration values.
        /// </summary>
        public string Readvalue(string name)
        {
            if (_ItemResultCollection.Contains(name))
            {
                ItemValueResult result = _ItemResultCollection[name];
                if ((result != null) && (result.Value != null))
                {
                    return (result.Value.ToString());
                }
            }
            return null;
        }
        /// <summary>
        /// Labels a gauge header with the outputs that carry its variable. Raw codes for the
        /// primary mA output, the secondary HART variable and the frequency output are mapped
        /// through PVEnumeration to item names and compared with the header Tag.
        /// </summary>
        private void ProcessVariableAssignment(GaugeHeader Header)
        {
            NDDADataItemDefinition tag = Context.Device.NDDADeviceConfiguration.GetDataItemTag("PrimaryMAOVariableCode");
            NDDADataItemDefinition tag0 = Context.Device.NDDADeviceConfiguration.GetDataItemTag("SecondaryVariableCodeHART");
            NDDADataItemDefinition tag1 = Context.Device.NDDADeviceConfiguration.GetDataItemTag("FreqPulseOutputVariableCode");
            EnumItemDefinition definition = null;
            EnumItemDefinition definition0 = null;
            EnumItemDefinition definition1 = null;
            EnumerationDefinition enumerationDefinition = Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
            if (Context.Device.Identity.DeviceTypeCode == 61 && Context.Device.IsFeatureEnabled("IsOrionViscomasterDynamic"))
            {
                // Device type 61 with IsOrionViscomasterDynamic maps codes through
                // PVEnumeration_Dynamic instead.
                enumerationDefinition = Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration_Dynamic");
            }
            if ((enumerationDefinition != null) && (tag != null))
            {
                definition = enumerationDefinition.GetItemMatchingValue(Readvalue("PrimaryMAOVariableCode"));
            }

            // The secondary output is resolved only on device types other than 42, 52, 58, 37 and
            // 7, and the frequency output only on types other than 58.
            if ((enumerationDefinition != null) && (tag0 != null) && (Context.Device.Identity.DeviceTypeCode != 42 && Context.Device.Identity.DeviceTypeCode != 52 &&
                Context.Device.Identity.DeviceTypeCode != 58 && Context.Device.Identity.DeviceTypeCode != 37 && Context.Device.Identity.DeviceTypeCode != 7))
            {
                definition0 = enumerationDefinition.GetItemMatchingValue(Readvalue("SecondaryVariableCodeHART"));
            }

            if ((enumerationDefinition != null) && (tag1 != null) && (Context.Device.Identity.DeviceTypeCode != 58))
            {
                definition1 = enumerationDefinition.GetItemMatchingValue(Readvalue("FreqPulseOutputVariableCode"));
            }
            string secondaryAssignmentName = string.Empty;
            string mAO1AssignmentName = string.Empty;
            string tertiaryAssignmentName = string.Empty;
            string outputChannelAssignment1 = string.Empty;
            string outputChannelAssignment2 = string.Empty;
            // Channel type values compared below: "1" lets the frequency output count, "3" lets
            // the secondary output count.
            string outputChannelValue1 = "1";
            string outputChannelValue2 = "3";
            if (definition != null)
            {
                mAO1AssignmentName = definition.Name;
            }
            // Device type 30 always treats MassFlowRate as the primary output's variable, whatever
            // the code read.
            if (Context.Device.Identity.DeviceTypeCode == 30)
            {
                mAO1AssignmentName = "MassFlowRate";
            }
            // Channel B and C types decide whether the secondary and frequency outputs count; a
            // channel whose tag is missing is treated as blank.
            if ((definition0 != null) || (definition1 != null))
            {
                NDDADataItemDefinition tag2 = Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                NDDADataItemDefinition tag3 = Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment");
                if (tag2 != null)
                {
                    outputChannelAssignment1 = Readvalue("OutputChannelBTypeAssignment");
                }
                if (tag3 != null)
                {
                    outputChannelAssignment2 = Readvalue("OutputChannelCTypeAssignment");
                }
                if (tag2 == null)
                {
                    outputChannelAssignment1 = "";
                }
                if (tag3 == null)
                {
                    outputChannelAssignment2 = "";
                }

                if (Context.Device.Identity.DeviceTypeCode != 42 && Context.Device.Identity.DeviceTypeCode != 52 &&
                    Context.Device.Identity.DeviceTypeCode != 58 && Context.Device.Identity.DeviceTypeCode != 37 && Context.Device.Identity.DeviceTypeCode != 7)
                {
                    if (definition0 != null)
                    {
                        // The secondary name counts when either channel type reads "3", both are
                        // blank, or the device type is 38, 57 or 59.
                        if ((outputChannelAssignment1 == outputChannelValue2) || (outputChannelAssignment2 == outputChannelValue2) || ((string.IsNullOrWhiteSpace(outputChannelAssignment1) && (string.IsNullOrWhiteSpace(outputChannelAssignment2))) || (Context.Device.Identity.DeviceTypeCode == 38 || Context.Device.Identity.DeviceTypeCode == 57 || Context.Device.Identity.DeviceTypeCode == 59)))
                        {
                            secondaryAssignmentName = definition0.Name;
                        }
                    }
                    else
                    {
                        secondaryAssignmentName = string.Empty;
                    }
                }
                if (definition1 != null)
                {
                    // On device types 57 and 59, and 37 at revision 43 or 44, the frequency output
                    // counts unless Batcher is enabled; elsewhere it counts when either channel
                    // type reads "1" or both are blank.
                    if (Context.Device.Identity.DeviceTypeCode == 57 || Context.Device.Identity.DeviceTypeCode == 59 || (Context.Device.Identity.DeviceTypeCode == 37 && (Context.Device.Identity.SoftwareRevision >= 43 && Context.Device.Identity.SoftwareRevision <= 44)))
                    {
                        if (Context.Device.IsFeatureEnabled("Batcher"))
                        {
                            tertiaryAssignmentName = string.Empty;
                        }
                        else
                        {
                            tertiaryAssignmentName = definition1.Name;
                        }

                    }
                    else
                    {
                        if ((outputChannelAssignment1 == outputChannelValue1) || (outputChannelAssignment2 == outputChannelValue1) || (string.IsNullOrWhiteSpace(outputChannelAssignment1) && string.IsNullOrWhiteSpace(outputChannelAssignment2)))
                        {
                            tertiaryAssignmentName = definition1.Name;
                        }
                    }
                }
                else
                {
                    tertiaryAssignmentName = string.Empty;
                }
            }
            // A header with no Tag keeps whatever label it had.
            if (Header.Tag == null) return;
            // Checks the most specific combination first. Example: Tag MassFlowRate, primary
            // MassFlowRate, secondary Density and frequency MassFlowRate fail the first two checks
            // and match the third, giving mAO1_FO.
            if (mAO1AssignmentName == Header.Tag.ToString() && secondaryAssignmentName == Header.Tag.ToString() && tertiaryAssignmentName == Header.Tag.ToString())
            {
                SetLabel(Context.ResourceProvider.GetString("mAO1_mAO2_FO"), Header);
            }
            else if (mAO1AssignmentName == Header.Tag.ToString() && secondaryAssignmentName == Header.Tag.ToString())
            {
                SetLabel(Context.ResourceProvider.GetString("mAO1_mAO2"), Header);
            }
            else if (mAO1AssignmentName == Header.Tag.ToString() && tertiaryAssignmentName == Header.Tag.ToString())
            {
                SetLabel(Context.ResourceProvider.GetString("mAO1_FO"), Header);
            }
            else if (secondaryAssignmentName == Header.Tag.ToString() && tertiaryAssignmentName == Header.Tag.ToString())
            {
                SetLabel(Context.ResourceProvider.GetString("mAO2_FO"), Header);
            }
            else if (mAO1AssignmentName == Header.Tag.ToString())
            {
                SetLabel(Context.ResourceProvider.GetString("Milliamp1"), Header);
            }
            else if (secondaryAssignmentName == Header.Tag.ToString())
            {
                SetLabel(Context.ResourceProvider.GetString("Milliamp2"), Header);
            }
            else if (tertiaryAssignmentName == Header.Tag.ToString())
            {
                SetLabel(Context.ResourceProvider.GetString("FO"), Header);
            }
            else
            {
                // No output carries this variable, so the label is cleared.
                SetLabel("", Header);
            }
        }

        /// <summary>
        /// When a label is already shown, Assignment passes through empty before taking the new
        /// name, so it changes even when the new name equals the old one.
        /// </summary>
        public void SetLabel(string name, GaugeHeader Header)
        {
            if (string.IsNullOrWhiteSpace(Header.Assignment))
            {
                Header.Assignment = name;
            }
            else
            {
                Header.Assignment = string.Empty;
                Header.Assignment = name;
            }
        }

        /// <summary>
        /// Initializes the navigation control with this widget's context and shows it only when the
        /// definition asks for a header. A header with no context menu shows the localized label in
        /// bold; without a header the group box takes the headerless style and a margin of -2 on
        /// each side.
        /// </summary>
        private void ShowHeader()
        {
            NavigationControl.Device = Context.Device;
            NavigationControl.WidgetDefinition = Definition as WidgetDefinition;
            NavigationControl.Context = Context;
            NavigationControl.DeviceWidget = DeviceWidget;
            NavigationControl.Initialize();
            NavigationControl.Visibility = WidgetDefinition.ShowHeader ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            if ((WidgetDefinition.ShowHeader) && String.IsNullOrWhiteSpace(WidgetDefinition.ContextMenu))
            {
                WidgetGroup.Header = Context.ResourceProvider.GetString(WidgetDefinition.Label);
                WidgetGroup.Style = FindResource("GroupBoxBoldStyle") as Style;
            }
            // FindResource throws when the key is missing; here that is caught and logged.
            if (!WidgetDefinition.ShowHeader)
            {
                try
                {
                   WidgetGroup.Margin = new Thickness(-2, -2, -2, -2);
                   WidgetGroup.Effect = null;
                   WidgetGroup.Style = FindResource("gpStylewithoutHeader") as Style;  
                }
                catch (Exception ex) { log.Error("Exception Captured", ex); }
            }

        }

        /// <summary>
        /// Searches priorities from startcount up to the child count of the group's configuration
        /// element and returns the first item found, with endCount set to its priority. With no
        /// section or no match it returns empty and leaves endCount at startcount.
        /// </summary>
        public string GetDefaultPV(Group group,int startcount, out int endCount)
        {
            string defaultPV = string.Empty;
            endCount = startcount;
            Section section = Context.Device.DeviceConfiguration.GetSection("groupSection") as Section;
            if (section != null)
            {
                IConfigurationElement element = section.GetElement(group.Name);
                // Priorities above the child count are never searched. Example: 12 children and a
                // start of 11 try only priorities 11 and 12.
                for (int count = startcount; count <= element.GetElementCount(); count++)
                {
                    GroupItemDefinition priorityElement = GetElementDefinitionforPV(group, count);
                    if (priorityElement != null)
                    {
                        defaultPV = priorityElement.Name;
                        // endCount records the priority number, not a child index.
                        endCount = count;
                        break;
                    }
                }
            }
            return defaultPV;

        }

        /// <summary>
        /// Finds the child of the group's configuration element at the requested priority. A match
        /// is returned if the group contains it; if not, the search stops with null unless
        /// IsSamePriorityExist is "true", which lets a later child with the same priority be tried.
        /// </summary>
        private ProLink.Core.GroupItemDefinition GetElementDefinitionforPV(Group group,int priority)
        {
               Section section = Context.Device.DeviceConfiguration.GetSection("groupSection") as Section;
               try 
	           {	        
                    if (section != null)
                    {
                        IConfigurationElement element = section.GetElement(group.Name);
                        int priorityIndex = 0;
                        // Each Priority value is a comma-separated list with one column per
                        // interface: index 0 by default, 1 with IsSTPInterface, 2 for a remote
                        // interface or connected type 43. Example: "2,5,1" is priority 2, 5 or 1
                        // respectively.
                        if (Context.Device.IsFeatureEnabled("IsSTPInterface"))
                        {
                            priorityIndex = 1;
                        }
                        else if (Context.Device.IsFeatureEnabled("IsRemoteInterface") || (Context.Device.Identity.DeviceTypeCode == 43 && Context.Device.IsFeatureEnabled("IsOrionConnected")))
                        {
                            priorityIndex = 2;
                        }
                        foreach (IConfigurationElement childelement in element.Children)
                        {
                            GroupItemDefinition priorityElement = childelement as GroupItemDefinition;
                            if (!string.IsNullOrWhiteSpace(priorityElement.Priority))
                            {
                                string[] priorities = priorityElement.Priority.Split(',');
                                // A blank column is skipped; a list too short for the index or a
                                // non-numeric entry throws, which the catch below logs before
                                // returning null.
                                if(!string.IsNullOrWhiteSpace(priorities[priorityIndex]) && Convert.ToInt16(priorities[priorityIndex]) == priority)
                                {
                                    if (group.ItemList.Contains(priorityElement.Name))
                                    {
                                        return priorityElement;
                                    }
                                    else
                                    {
                                        // ToLower makes "True" and "TRUE" count as well.
                                        if (string.IsNullOrWhiteSpace(priorityElement.IsSamePriorityExist) || priorityElement.IsSamePriorityExist.ToLower() != "true")
                                        {
                                            return null;
                                        }
                                    }
                                }
                            }
                        }
                    }
		        }

	            catch (Exception ex)
	            {

                    log.Error("failed to get GroupItemDefinition in GetElementDefinition(string GroupName,int priority) method",ex); 
	            }
	            return null;
        }



       
        /// <summary>
        /// Left empty; titles are refreshed on language change through
        /// ResourceProvider_LanguageChanged.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
        }


        /// <summary>
        /// Clicking a header opens the variable menu for that gauge.
        /// </summary>
        private void Guage1Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowGuageMenu(Guage1Header);
        }

        private void Guage2Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowGuageMenu(Guage2Header);
        }

        private void Guage3Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowGuageMenu(Guage3Header);
        }

       
       
       

        /// <summary>
        /// Sort key for the menu: the localized label of the item's definition, else the localized
        /// name, else the raw name when that lookup is blank.
        /// </summary>
        private string GetLocalizedstring(string Name)
        {
            DataItemDefinition def = Context.Device.GetDataItemDefinition(Name);
            if (def != null)
            {
                return Context.ResourceProvider.GetString(def.Label);
            }
            string temp = Context.ResourceProvider.GetString(Name);
            if (!string.IsNullOrWhiteSpace(temp))
            {
                return temp;
            }
            return Name;
        }
       
        /// <summary>
        /// Lists the group's variables sorted by localized label, skipping any without a
        /// definition. Each menu item's Tag pairs the header's element name with the item name,
        /// which context_Click uses to pick the gauge; nothing opens when the ProcessVariables
        /// group is missing.
        /// </summary>
        public void ShowGuageMenu(GaugeHeader Header)
        {
            try
            {


                ContextMenu context = new ContextMenu();
                Group group = Context.Device.GetGroup("ProcessVariables");
                if (group != null)
                {
                    // Device type 43 with an attached core of type 61 swaps the group by the same
                    // rules as SetupUI, where the last enabled feature wins.
                    if (Context.Device.Identity.DeviceTypeCode == 43)
                    {
                        object remoteDeviceType;
                        Context.Device.Read("DeviceTypeCodeForAttachedCore", out remoteDeviceType);
                        if (Convert.ToInt16(remoteDeviceType) == 61)
                        {
                            if (Context.Device.IsFeatureEnabled("IsOrionCDMRemote"))
                            {
                                group = Context.Device.GetGroup("CDMProcessVariables");
                            }
                            if (Context.Device.IsFeatureEnabled("IsOrionVisconicRemote"))
                            {
                                group = Context.Device.GetGroup("FVMProcessVariables");
                            }
                            if (Context.Device.IsFeatureEnabled("IsOrionForkDensityRemote"))
                            {
                                group = Context.Device.GetGroup("FDMProcessVariables");
                            }
                        }
                    }
                    // The let clause computes each variable's localized label once, and the list
                    // is ordered by it.
                    foreach (var variable in from variable in @group.ItemList let localizedLabel = GetLocalizedstring(variable.Name)orderby localizedLabel select variable)
                    {
                        DataItemDefinition def = Context.Device.GetDataItemDefinition(variable.Name);
                        if (def != null)
                        {
                            MenuItem menuItem = new MenuItem();
                            if (def.Label == "MassFlowRate")
                            {
                                // MassFlowRate reads FlowRate on device types 30 and 7, matching
                                // SetupGauge1's title for those devices.
                                if (Context.Device.Identity.DeviceTypeCode == 30 || Context.Device.Identity.DeviceTypeCode == 7)
                                {
                                    menuItem.Header = Context.ResourceProvider.GetString("FlowRate");
                                }
                                else
                                {
                                    menuItem.Header = Context.ResourceProvider.GetString(def.Label);
                                }
                            }
                            else
                            {
                                menuItem.Header = Context.ResourceProvider.GetString(def.Label);
                            }
                            // A dynamic label replaces the resource label; unlike the gauge
                            // titles, it is not passed through GetString here.
                            if (!string.IsNullOrWhiteSpace(def.DynamicLabel) || (!string.IsNullOrWhiteSpace(def.Curve)))
                            {
                                menuItem.Header = Context.Device.GetDynamicLabel(def.Name);
                            }
                            // Header.Name is the clicked header's element name, such as
                            // Guage2Header.
                            var kp = new KeyValuePair<string, string>(Header.Name, def.Name);
                            menuItem.Tag = kp;
                            context.Items.Add(menuItem);
                            menuItem.Click += context_Click;
                        }
                    }

                    // Lists over 20 items are given a fixed height of 200.
                    if (context.Items.Count > 20)
                    {
                        context.Height = 200;
                    }

                    // Opens just below the header's path icon.
                    context.PlacementTarget = Header.PathIcon;
                    context.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    context.IsOpen = true;
                }
            }
            catch (Exception ex) { log.Error("Exception Captured", ex); }
           
        }

        /// <summary>
        /// Routes by the header's element name, so the cases must match the names Guage1Header,
        /// Guage2Header and Guage3Header; any other name does nothing.
        /// </summary>
        private void context_Click(object sender, RoutedEventArgs e)
        {
            var kp = (KeyValuePair<string, string>)(e.OriginalSource as MenuItem).Tag;
            switch (kp.Key)
            {

                case "Guage1Header": SetupGauge1(kp.Value);
                    break;
                case "Guage2Header": SetupGauge2(kp.Value);
                    break;
                case "Guage3Header": SetupGauge3(kp.Value);
                    break;
            }
        }
        # region Dispose
        /// <summary>
        /// Releases the result collections, the definition and the last data item definition, and
        /// detaches the subscription, language, settings and size handlers before calling the base
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (_ItemResultCollection != null)
                {
                    // Each disposed object is also set to null, so a second Dispose call skips it.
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
                    // After this, WidgetDefinition reads null.
                    Definition.Dispose();
                    Definition = null;
                }
                if (_DataItemDef != null)
                {
                    _DataItemDef.Dispose();
                    _DataItemDef = null;
                }
                // The handler is detached from DeviceWidget's subscription only when the widget
                // and its definition exist.
                if (DeviceWidget != null && DeviceWidget.Definition != null)
                {
                    DeviceWidget.WidgetSubscription.DeviceSubscriptionEvent -= ProcessVariableSubscription_DeviceSubscriptionEvent;
                }
                if (_Subscription != null)
                {
                    _Subscription.DeviceSubscriptionEvent -= ProcessVariableSubscription_DeviceSubscriptionEvent;
                }
                if(Context != null && Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }
                if (Context != null && Context.Device != null && Context.Device.Settings != null)
                {
                    Context.Device.Settings.PropertyChanged -= Settings_PropertyChanged;
                }
                // Detaches the size handler wired in the constructor; the shared static height
                // maximum keeps its value.
                Guage1Header.SizeChanged -= IsGuage1_SizeChanged;
                Guage2Header.SizeChanged -= IsGuage1_SizeChanged;
                Guage3Header.SizeChanged -= IsGuage1_SizeChanged;
            }
            //Calling Base Class Dispose


            base.Dispose(isDisposable);
        }
        #endregion
        
    }
}
#endregion Public Methods
