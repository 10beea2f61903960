/*
 * Shows one selected device process variable in a gauge footer and lets the user change it,
 * persist it and, where allowed, reset it. Initialize subscribes to device value containers, an
 * optional flow-type item, a dynamic-label subscription and the settings object, and nearly every
 * one of those handlers ends in SetProcessVariable so the display is rebuilt from the current
 * Definition.DataItem. SetProcessVariable switches the bound item, stores the choice in a settings
 * slot, decides whether the Reset link is shown and which operation it runs, then sets the label
 * and unit. The context menu opened from the icon is the user's path into the same method. Dispose
 * detaches the handlers that Initialize attached.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DA.Modbus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq.Expressions;
using ProLink.Core.Configuration;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for GaugeBottomControl.xaml
    /// </summary>
    public partial class GaugeBottomControl : ProLinkDataControl
    {
        public GaugeBottomControl()
        {
            InitializeComponent();
            // Unloaded triggers Close, so this control's teardown is tied to leaving the visual
            // tree.
            this.Unloaded += new RoutedEventHandler(GaugeBottomControl_Unloaded);
        }

		private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Obtained only when the displayed item's configuration tag has a non-blank DynamicLabel;
        /// its events make the gauge re-read that label.
        /// </summary>
        private IDeviceDataSubscription _DataSubscription;
        /// <summary>
        /// Bindable flag item "EnableGasStdVolCalcs", present only when the device configuration
        /// defines that tag; when it changes, volume items are swapped with their GSV counterparts.
        /// </summary>
        private DataItem FlowType;
        /// <summary>
        /// Every value container that Initialize subscribed to, kept so Dispose can detach each one
        /// and then empty the list.
        /// </summary>
        private readonly List<IValueContainer> _valueContainers = new List<IValueContainer>();
        
        /// <summary>
        /// namesize_Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="evergs"></param>
        private void _NameSize_Changed(object sender, SizeChangedEventArgs evergs)
        {
        }

        void ProLinkSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change on the settings object reapplies the current item, for example to honour
            // a changed inventory-reset option; failures are logged and swallowed so they do not
            // reach the code that raised the event.
            try
            {
                SetProcessVariable(Definition.DataItem);
            }
            catch (Exception ex) 
            {
                log.Error("Exception Captured", ex);
            }
        }

        void GaugeBottomControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Close is inherited from the base control; running it here ends the subscriptions
            // once the control is unloaded.
            Close();
        }
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            // Labels are refreshed after the base class has handled the culture, and the Reset
            // link text is fetched separately because it is not one of the data labels.
            ApplyLabels();          
            ResetOperation.Text = Context.ResourceProvider.GetString("Reset");
        }
        private void ResetOperation_Click(object sender, RoutedEventArgs e)
        {
            // Reset is refused while a file transfer or a long-running device operation is in
            // progress.
            if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus == false
                && Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus == false)
            {
                // The link's Name holds the operation identifier, which SetProcessVariable copies
                // from the definition's ResetOperation element, so the click runs whichever reset
                // belongs to the item now shown.
                DeviceWidget.ExecuteOperation(ResetOperation.Name);
            }
        }
        /// <summary>
        /// Order matters: labels and language first, then the optional flow-type item, then an
        /// initial SetProcessVariable so the gauge shows something before any change event arrives,
        /// then the device- and feature-specific subscriptions.
        /// </summary>
        public override void Initialize()
        {
            //initilaize HyperLink
            ResetOperation.Text = Context.ResourceProvider.GetString("Reset");
            Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

            // The tag is checked in the device configuration first so a bindable item is created
            // only on devices that define "EnableGasStdVolCalcs".
            if (((ProLink.Core.Device)DeviceWidget.Device).NDDADeviceConfiguration.GetDataItemTag("EnableGasStdVolCalcs") != null)
            {
                FlowType = DeviceWidget.GetOrCreateBindableDataItem("EnableGasStdVolCalcs");

                if (FlowType != null)
                    FlowType.PropertyChanged += new PropertyChangedEventHandler(FlowType_PropertyChanged);
            }

            // Initial render uses whatever item name the definition already carries, for example
            // the one restored from a settings slot.
            SetProcessVariable(Definition.DataItem);          
            
            // With VendorCode 38 and DeviceTypeCode 60 or 111, the three totalizer reset-option
            // containers and the reset write-protect container are watched; each change can hide
            // the Reset link and reapplies the item.
            if (Context.Device.Identity.VendorCode == 38)
            {
                if (Context.Device.Identity.DeviceTypeCode == 60 || Context.Device.Identity.DeviceTypeCode == 111) //Coriolis15End2_v10 || Micra
                {
                    IValueContainer valueContainerTotalizer1 = Context.Device.GetOrCreateValueContainer("Totalizer1ResetOptions");
                    if (valueContainerTotalizer1 != null)
                    {
                        valueContainerTotalizer1.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                        _valueContainers.Add(valueContainerTotalizer1);
                    }
                    IValueContainer valueContainerTotalizer2 = Context.Device.GetOrCreateValueContainer("Totalizer2ResetOptions");
                    if (valueContainerTotalizer2 != null)
                    {
                        valueContainerTotalizer2.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                        _valueContainers.Add(valueContainerTotalizer2);
                    }
                    IValueContainer valueContainerTotalizer3 = Context.Device.GetOrCreateValueContainer("Totalizer3ResetOptions");
                    if (valueContainerTotalizer3 != null)
                    {
                        valueContainerTotalizer3.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                        _valueContainers.Add(valueContainerTotalizer3);
                    }
                    IValueContainer valueContainerTotalization_WriteProtect = Context.Device.GetOrCreateValueContainer("Totalizer_Reset_WriteProtect");
                    if (valueContainerTotalization_WriteProtect != null)
                    {
                        valueContainerTotalization_WriteProtect.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                        _valueContainers.Add(valueContainerTotalization_WriteProtect);
                    }
                }
            }

            // Taken for VendorCode 31 with DeviceTypeCode 37, or DeviceTypeCode 70 with
            // SoftwareRevision at least 380, or DeviceTypeCode 70 in the "IsSimulation" feature
            // set with revision at least 38. Example: type 70 at revision 375 is skipped on a real
            // device but subscribed when simulated. All containers here share
            // TotalizerReset_ValueChanged, so a batch flow source or unit-code change refreshes
            // the label and unit.
            if ((Context.Device.Identity.VendorCode == 31 && Context.Device.Identity.DeviceTypeCode == 37) ||
                (Context.Device.Identity.DeviceTypeCode == 70 && (Context.Device.Identity.SoftwareRevision >= 380 ||
                (Context.Device.IsFeatureSetMatch("IsSimulation") && Context.Device.Identity.SoftwareRevision >= 38))))  //IOP && Discrete batch 5.7
            {
                IValueContainer valueContainer = Context.Device.GetOrCreateValueContainer("DiscreteBatchFlowSource");
                if (valueContainer != null)
                {
                    valueContainer.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                    _valueContainers.Add(valueContainer);
                }
                IValueContainer valueContainerStdOrSpclMassFlowRateUnitCode = Context.Device.GetOrCreateValueContainer("StdOrSpclMassFlowRateUnitCode");
                if (valueContainerStdOrSpclMassFlowRateUnitCode != null)
                {
                    valueContainerStdOrSpclMassFlowRateUnitCode.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                    _valueContainers.Add(valueContainerStdOrSpclMassFlowRateUnitCode);
                }
                IValueContainer valueContainerStdOrSpclVolumeFlowRateUnitCode = Context.Device.GetOrCreateValueContainer("StdOrSpclVolumeFlowRateUnitCode");
                if (valueContainerStdOrSpclVolumeFlowRateUnitCode != null)
                {
                    valueContainerStdOrSpclVolumeFlowRateUnitCode.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                    _valueContainers.Add(valueContainerStdOrSpclVolumeFlowRateUnitCode);
                }
                IValueContainer valueContainerGSVFlowRateUnitCode = Context.Device.GetOrCreateValueContainer("GSVFlowRateUnitCode");
                if (valueContainerGSVFlowRateUnitCode != null)
                {
                    valueContainerGSVFlowRateUnitCode.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                    _valueContainers.Add(valueContainerGSVFlowRateUnitCode);
                }
                IValueContainer valueContainerFrequencyInputUnitCode = Context.Device.GetOrCreateValueContainer("FrequencyInputUnitCode");
                if (valueContainerFrequencyInputUnitCode != null)
                {
                    valueContainerFrequencyInputUnitCode.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                    _valueContainers.Add(valueContainerFrequencyInputUnitCode);
                }
                IValueContainer valueContainerfillTargetUnit = Context.Device.GetOrCreateValueContainer("fillTargetUnit");
                if (valueContainerfillTargetUnit != null)
                {
                    valueContainerfillTargetUnit.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                    _valueContainers.Add(valueContainerfillTargetUnit);
                }
                IValueContainer valueContainerSpecialMassTotalOrInventUnit_Str8 = Context.Device.GetOrCreateValueContainer("SpecialMassTotalOrInventUnit_Str8");
                if (valueContainerSpecialMassTotalOrInventUnit_Str8 != null)
                {
                    valueContainerSpecialMassTotalOrInventUnit_Str8.ValueChanged += new ValueChangedDelegate(TotalizerReset_ValueChanged);
                    _valueContainers.Add(valueContainerSpecialMassTotalOrInventUnit_Str8);
                }
            }
            // Subscribed late so settings changes cannot reapply the item before the device
            // containers are set up.
            ProLinkSettings.PropertyChanged += new PropertyChangedEventHandler(ProLinkSettings_PropertyChanged);
            // Bindings in the XAML resolve against this control's own properties.
            this.DataContext = this;
            // The current item's configuration tag is cast to DataItemDefinition; only a non-blank
            // DynamicLabel justifies the "DynamicLabelAssignment" subscription.
            if (!string.IsNullOrWhiteSpace(((DataItemDefinition)((Device)DeviceWidget.Device).NDDADeviceConfiguration.GetDataItemTag(Definition.DataItem)).DynamicLabel))
            {
                _DataSubscription = Context.Device.GetOrCreateSubscription("DynamicLabelAssignment");
                if (_DataSubscription != null)
                {
                    _DataSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(DataSubscription_DeviceSubscriptionEvent);
                }
            }
            // On DeviceTypeCode 70 or 72 with the "IsContractTotalETOsPresent" feature, each of
            // ContractTotal1 to ContractTotal4 that the configuration defines is watched, because
            // those values choose the units of TodayTotal and YesterdayTotal items.
            if (Context.Device.Identity.DeviceTypeCode == 70 || Context.Device.Identity.DeviceTypeCode == 72)
            {
                if (Context.Device.IsFeatureEnabled("IsContractTotalETOsPresent"))
                {
                    List<string> ContractTotalsToSubscription = new List<string>();
                    ContractTotalsToSubscription.Add("ContractTotal1");
                    ContractTotalsToSubscription.Add("ContractTotal2");
                    ContractTotalsToSubscription.Add("ContractTotal3");
                    ContractTotalsToSubscription.Add("ContractTotal4");
                    foreach (var item in ContractTotalsToSubscription)
                    {
                        if (((Device)DeviceWidget.Device).NDDADeviceConfiguration.GetDataItemTag(item) != null)
                        {
                            IValueContainer valueContainerContractTotal = Context.Device.GetOrCreateValueContainer(item);
                            if (valueContainerContractTotal != null)
                            {
                                valueContainerContractTotal.ValueChanged += new ValueChangedDelegate(ContractTotal_ValueChanged);
                                _valueContainers.Add(valueContainerContractTotal);
                            }
                        }
                    }
                }
            } 
        }

        void TotalizerReset_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // With VendorCode 38, types 60 or 111 and EnableTotalsReset equal to the exact string
            // "True", the link is collapsed before reapplying; the settings hold strings, so
            // "true" in another case would not match.
            if (Context.Device.Identity.VendorCode == 38)
            {
                if (Context.Device.Identity.DeviceTypeCode == 60 || Context.Device.Identity.DeviceTypeCode == 111) //Coriolis15End2_v10 || Micra
                {
                    if (Context.Device.Settings.ProcessVariableSettings.EnableTotalsReset == "True")
                    {
                        ResetOperation.Visibility = Visibility.Collapsed;
                    }
                }
            }
            // Every subscribed container change reapplies the current item so visibility, label
            // and unit follow the new device value.
            SetProcessVariable(Definition.DataItem);
        }
        /// <summary>
        /// Signature used to marshal FlowType_PropertyChanged onto the UI thread through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void FlowType_PropertyChangedDelegate(object sender, PropertyChangedEventArgs evgs);

         void DataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // A dynamic label assignment changed on the device, so the gauge label is rebuilt.
            SetGaugeLabel(); 
        }
         private void SetGaugeLabel()
         {
             // A device-assigned dynamic label wins; when it is null or whitespace, the localized
             // resource for the definition's Label is used.
             string label = Context.Device.GetDynamicLabel(Definition.DataItem);
             if (string.IsNullOrWhiteSpace(label))
             {
                 label = Context.ResourceProvider.GetString(DataItem.Definition.Label);
             }
             SetLabelText(label); 
         }
        void ResourceProvider_LanguageChanged(string culture)
        {
            // Same refresh as OnCultureChanged, for language changes raised by the resource
            // provider.
            ApplyLabels();
            ResetOperation.Text = Context.ResourceProvider.GetString("Reset");
        }

        /// <summary>
        /// Flow type property changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="evgs"></param>
        public void FlowType_PropertyChanged(object sender, PropertyChangedEventArgs evgs)
        {
            // Property changes may arrive off the UI thread; in that case Invoke re-enters this
            // method synchronously on the dispatcher thread with the same arguments, which then
            // takes this branch.
            if (this.Dispatcher.CheckAccess())
            {
                DataItem dataItem = sender as DataItem;

                // DataItem is the item currently shown and sender is the changed flag item; its
                // name decides whether a swap applies.
                if ((DataItem != null) && (dataItem != null))
                {
                    CheckFlowType(DataItem.Definition.Name, dataItem);
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new FlowType_PropertyChangedDelegate(FlowType_PropertyChanged), sender, evgs);
            }
        }
        void ContractTotal_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A contract total changed, so reapplying lets SetUnitDataItemDefinition read the new
            // code and remap the unit.
            SetProcessVariable(Definition.DataItem);
        }
       
        /// <summary>
        /// Method for checking the flow type
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataItem"></param>
        public void CheckFlowType(string name, DataItem dataItem)
        {
            // A null flag value leaves the display alone; otherwise its Boolean form picks a swap.
            // Example: while "VolumeTotal" is shown, true switches to "GSVRefVolumeTotal", and a
            // later false switches back.
            if (dataItem != null && dataItem.Value != null)
            {
                if (Convert.ToBoolean(dataItem.Value) == true)
                {
                    ValueTrue(name);
                }
                else
                {
                    ValueFalse(name);
                }
            }
        }

        /// <summary>
        /// Method for Valutrue
        /// </summary>
        /// <param name="name"></param>
        private void ValueTrue(string name)
        {
            // Only the three plain volume names have GSV counterparts; any other shown item
            // ignores the flag.
            switch (name)
            {
                case "VolumeInventory": SetProcessVariable("GSVRefVolumeInventory"); break;
                case "VolumeTotal": SetProcessVariable("GSVRefVolumeTotal"); break;
                case "SecondVolumeTotal": SetProcessVariable("SecondGSVTotal"); break;
            }
        }

        /// <summary>
        /// method for valuefalse
        /// </summary>
        /// <param name="name"></param>
        private void ValueFalse(string name)
        {
            // When it is disabled, items swap back.
            switch (name)
            {
                // Exact inverse of ValueTrue, so repeated toggling moves between the same two
                // names.
                case "GSVRefVolumeInventory": SetProcessVariable("VolumeInventory"); break;
                case "GSVRefVolumeTotal": SetProcessVariable("VolumeTotal"); break;
                case "SecondGSVTotal": SetProcessVariable("SecondVolumeTotal"); break;
            }
        }

        /// <summary>
        /// GetLocalizedstring method
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        private string GetLocalizedstring(string Name)
        {
            // Used as the menu sort key. A known definition gives its dynamic label, else its
            // localized Label, trimmed; an unknown name gives its resource string, else the raw
            // name, untrimmed.
            DataItemDefinition definition = Context.Device.GetDataItemDefinition(Name);

            if (definition != null)
            {
                string label = Context.Device.GetDynamicLabel(definition.Name);
                if (string.IsNullOrWhiteSpace(label))
                {
                    label = Context.ResourceProvider.GetString(definition.Label);
                }
                return label.Trim();
            }
            else
            {
                string resourceString = Context.ResourceProvider.GetString(Name);

                if (!string.IsNullOrWhiteSpace(resourceString))
                {
                    return resourceString;
                }
                else
                {
                    return Name;
                }
            }
        }
       
        /// <summary>
        /// PathIcon_PreviewMouseLeftButtonDown method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PathIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The item picker is blocked during a file transfer or long-running operation,
            // matching the Reset link rule.
            if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus == true
               || Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus == true)
            {
                return;
            }
            ContextMenu menu = new ContextMenu();
            // Remote cores (DeviceTypeCode 43) read the attached core's type code; for 61 the
            // feature checks run in order, so if several are enabled the last one set wins, with
            // FDM over FVM over CDM.
            Group group = Context.Device.GetGroup("AllProcessVariables");
            if (Context.Device.Identity.DeviceTypeCode == 43) //for remote cores
            {
                object value;
                Context.Device.Read("DeviceTypeCodeForAttachedCore", out value);
                if (Convert.ToInt16(value) == 61)
                {
                    if (Context.Device.IsFeatureEnabled("IsOrionCDMRemote"))
                    {
                        group = Context.Device.GetGroup("CDMAllProcessVariables");
                    }
                    if (Context.Device.IsFeatureEnabled("IsOrionVisconicRemote"))
                    {
                        group = Context.Device.GetGroup("FVMAllProcessVariables");
                    }
                    if (Context.Device.IsFeatureEnabled("IsOrionForkDensityRemote"))
                    {
                        group = Context.Device.GetGroup("FDMAllProcessVariables");
                    }
                }
            }
            if (group != null)
            {
                // Entries are sorted by the same text the user sees, computed through
                // GetLocalizedstring.
                foreach (GroupItemName variable in group.ItemList.OrderBy(variable => GetLocalizedstring(variable.Name)))
                {
                    MenuItem SelectedItem = new MenuItem();
                    if (!menu.Items.Contains(Context.ResourceProvider.GetString(variable.Name)))
                    {
                        DataItemDefinition dataDefinition=Context.Device.GetDataItemDefinition(variable.Name);                        
                        if (dataDefinition != null)
                        {
                            // On DeviceTypeCode 30 or 7, the MassFlowRate and MassTotal labels
                            // appear as "FlowRate" and "FlowTotal", matching what
                            // SetProcessVariable shows on the gauge.
                            if (dataDefinition.Label == "MassFlowRate" && (Context.Device.Identity.DeviceTypeCode == 30 || Context.Device.Identity.DeviceTypeCode == 7))
                                SelectedItem.Header = Context.ResourceProvider.GetString("FlowRate");
                            else if (dataDefinition.Label == "MassTotal" && (Context.Device.Identity.DeviceTypeCode == 30 || Context.Device.Identity.DeviceTypeCode == 7))
                                SelectedItem.Header = Context.ResourceProvider.GetString("FlowTotal");
                            else 
                                SelectedItem.Header = variable.Label;
                            // The Tag carries the data item name that context_Click passes to
                            // SetProcessVariable.
                            SelectedItem.Tag = dataDefinition.Name;                                                                 
                        }
                        else
                        {
                            // Without a definition, the group item name itself is localized for
                            // the header and used as the Tag.
                            SelectedItem.Header = Context.ResourceProvider.GetString(variable.Name);
                            SelectedItem.Tag = variable.Name;                            
                        }
                        if (dataDefinition != null)
                        {
                            // A dynamic label overrides any header chosen above, and the Tag
                            // becomes the group item name.
                            if (!string.IsNullOrWhiteSpace(dataDefinition.DynamicLabel))
                            {
                                SelectedItem.Header = Context.Device.GetDynamicLabel(dataDefinition.Name);
                                SelectedItem.Tag = variable.Name;
                            }
                        }
                        menu.Items.Add(SelectedItem);   
                    }                      
                    SelectedItem.Click += new RoutedEventHandler(context_Click);
                    // More than 20 entries fixes the menu height at 200.
                    if (menu.Items.Count > 20)
                    {
                        menu.Height = 200;
                    }
                    // The menu opens below BdrTotal.
                    menu.PlacementTarget = BdrTotal;
                    menu.Placement = PlacementMode.Bottom;
                    menu.IsOpen = true;
                }
            }                  
        }
        private void context_Click(object sender, RoutedEventArgs e)             
        {                
            MenuItem item = e.OriginalSource as MenuItem;
            // The clicked entry's Tag is the data item name to show.
            SetProcessVariable(item.Tag.ToString());
        }

        /// <summary>
        /// Method for setting the process variable
        /// </summary>
        /// <param name="name"></param>
        public void SetProcessVariable(string name)
        {
            // SetDataItem comes from the base class and switches the bound DataItem; the
            // definition is updated next so later refreshes and the settings slot agree.
            SetDataItem(name);
            Definition.DataItem = name;
            // Only the six ProcessVariable slots named here persist the choice; a definition with
            // any other name shows the item without saving it.
            switch (Definition.Name)
            {
                case "ProcessVariable21":
                    Context.Device.Settings.ProcessVariableSettings.ProcessVariable21 = name;
                    break;
                case "ProcessVariable22":
                    Context.Device.Settings.ProcessVariableSettings.ProcessVariable22 = name;
                    break;
                case "ProcessVariable23":
                    Context.Device.Settings.ProcessVariableSettings.ProcessVariable23 = name;
                    break;
                case "ProcessVariable31":
                    Context.Device.Settings.ProcessVariableSettings.ProcessVariable31 = name;
                    break;
                case "ProcessVariable32":
                    Context.Device.Settings.ProcessVariableSettings.ProcessVariable32 = name;
                    break;
                case "ProcessVariable33":
                    Context.Device.Settings.ProcessVariableSettings.ProcessVariable33 = name;
                    break;
            }
            // Nothing below runs when SetDataItem produced no DataItem.
            if (DataItem != null)
            {
                DataItemDefinition definition = DeviceWidget.Device.GetDataItemDefinition(name);
                // Once set, this keeps the later branches from making the Reset link visible
                // again.
                bool isResetHidden = false;
                if (Context.Device.Identity.VendorCode == 38)
                {
                    if (Context.Device.Identity.DeviceTypeCode == 60 || Context.Device.Identity.DeviceTypeCode == 111) //Coriolis15End2_v10 || Micra end
                    {
                        // On VendorCode 38 with type 60 or 111, TotalizerA, B or C whose matching
                        // "IsTotalXResettable" feature is off gets no Reset link.
                        if ((definition.Name == "TotalizerA" && Context.Device.IsFeatureEnabled("IsTotalAResettable") == false) || (definition.Name == "TotalizerB" && Context.Device.IsFeatureEnabled("IsTotalBResettable") == false) || (definition.Name == "TotalizerC" && Context.Device.IsFeatureEnabled("IsTotalCResettable") == false))
                        {
                            var test = definition.GetElement("Totalization") as PropertyDefinition;
                            test.GetElement("ResetOperation");
                            ResetOperation.Visibility = Visibility.Collapsed;
                            isResetHidden = true;
                        }
                    }
                }
                if (!isResetHidden && definition != null && definition.ContainsElement("Totalization"))
                {
                    // The Totalization element's ResetOperation value becomes the link's Name,
                    // which ResetOperation_Click runs as the operation.
                    var totalization = (PropertyDefinition)definition.GetElement("Totalization");
                    var ectest = totalization.GetElement("ResetOperation");
                    PropertyDefinition ResetTest = ectest as PropertyDefinition;
                    ResetOperation.Visibility = Visibility.Visible;
                    ResetOperation.Name = ResetTest.Value;

                    //coriolis ptm
                    if ((Context.Device.Identity.VendorCode == 38) && (definition.AcknowledgeItem != null))
                    {
                        if (Context.Device.Identity.DeviceTypeCode == 60 || Context.Device.Identity.DeviceTypeCode == 111)
                        {
                            DataItemDefinition data = DeviceWidget.Device.GetDataItemDefinition(definition.AcknowledgeItem);
                            object isWriteProtected = false;
                            Context.Device.Read("Totalizer_Reset_WriteProtect", out isWriteProtected);
                            bool isTotalWriteProtected = Convert.ToBoolean(isWriteProtected);
                            if (isTotalWriteProtected)
                            {
                                ResetOperation.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                ResetOperation.Visibility = Visibility.Visible;
                            }
                            //coriolis PTM

                            if (Context.Device.Settings.ProcessVariableSettings.EnableTotalsReset == "True")
                            {
                                ResetOperation.Visibility = Visibility.Collapsed;
                            }
                            // On the first load only, a write-protected device records
                            // EnableTotalsReset "True" so later refreshes and
                            // TotalizerReset_ValueChanged keep the link hidden; the flag is then
                            // set to "False" so this block does not repeat.
                            if (Context.Device.Settings.ProcessVariableSettings.IsLoadingFirstTime == "True")
                            {
                                Context.Device.Read("Totalizer_Reset_WriteProtect", out isWriteProtected);
                                bool isTotalizerResetWriteProtected = Convert.ToBoolean(isWriteProtected);
                                if (isTotalizerResetWriteProtected)
                                {
                                    ResetOperation.Visibility = Visibility.Collapsed;
                                    Context.Device.Settings.ProcessVariableSettings.EnableTotalsReset = "True";
                                }
                                else
                                {
                                    ResetOperation.Visibility = Visibility.Visible;
                                }
                                Context.Device.Settings.ProcessVariableSettings.IsLoadingFirstTime = "False";
                            }
                        }
                    }
                }
                else if (!isResetHidden && definition != null && definition.ContainsElement("Inventory") && ProLinkSettings.EnableInventoryTotalsReset)
                {
                    /// For Mass and Volume Inventory 
                    if (((definition.Name == "MassInventory") || (definition.Name == "VolumeInventory") || (definition.Name == "GSVRefVolumeInventory"))
                        && Context.Device.Identity.DeviceTypeCode == 52 && Context.Device.IsFeatureEnabled("IsHart"))
                    {

                        ResetOperation.Visibility = Visibility.Collapsed;
                    }
                    else if (Context.Device.Identity.DeviceTypeCode == 72 || Context.Device.Identity.DeviceTypeCode == 70)
                    {
                        // On types 70 and 72, a licensed custody-transfer feature removes the
                        // inventory reset; otherwise the Inventory element's ResetOperation value
                        // is bound like the totalization case.
                        if (Context.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
                        {
                            ResetOperation.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            var inventory = definition.GetElement("Inventory") as PropertyDefinition;
                            var ectest = inventory.GetElement("ResetOperation");
                            PropertyDefinition ResetTest = ectest as PropertyDefinition;
                            ResetOperation.Visibility = Visibility.Visible;
                            ResetOperation.Name = ResetTest.Value;
                        }

                    }
                    else
                    {
                        var inventory = definition.GetElement("Inventory") as PropertyDefinition;
                        var ectest = inventory.GetElement("ResetOperation");
                        PropertyDefinition ResetTest = ectest as PropertyDefinition;
                        ResetOperation.Visibility = Visibility.Visible;
                        ResetOperation.Name = ResetTest.Value;
                    }
                }
                else if (!isResetHidden)
                {
                    if (definition != null)
                    {
                        // Items without a totalization or inventory reset never show the link.
                        // TodayTotal or YesterdayTotal names also get their unit remapped from
                        // contract totals, unless the connection type contains "hart"; Contains is
                        // case-sensitive, so only lowercase matches.
                        if (definition.Name.Contains("TodayTotal") || definition.Name.Contains("YesterdayTotal"))
                        {
                            if (!Context.Device.Identity.ConnectionType.Contains("hart"))
                            {
                                ResetOperation.Visibility = Visibility.Collapsed;
                                definition = SetUnitDataItemDefinition(definition);
                            }
                            else
                            {
                                ResetOperation.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            ResetOperation.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        ResetOperation.Visibility = Visibility.Collapsed;
                    }
                }

                // DeviceTypeCode 30 and 7 use the same FlowRate and FlowTotal wording as the menu;
                // the flow rate case also sets the name tooltip.
                if (Context.Device.Identity.DeviceTypeCode == 30 || Context.Device.Identity.DeviceTypeCode == 7)
                {
                    switch (DataItem.Definition.Label)
                    {
                        case "MassFlowRate":
                            SetLabelText(Context.ResourceProvider.GetString("FlowRate"));
                            TotalName.ToolTip = Context.ResourceProvider.GetString("FlowRate");
                            break;
                        case "MassTotal":
                            SetLabelText(Context.ResourceProvider.GetString("FlowTotal"));
                            break;
                        default:
                            SetGaugeLabel();                           
                            break;
                    }
                }
                else
                {
                    SetGaugeLabel();   
                }
                // The unit is taken from the bound item's definition, after any contract-total
                // remap above.
                SetUnitDataItem(DataItem.Definition.Unit);
                if (name == "NoneOption")
                {
                    // "NoneOption" is given an empty string value.
                    DataItem.Value = "";
                }
            }
            this.DataContext = this;

        }

        /// <summary>
        /// Method to set the Unit data item definition.
        /// </summary>
        /// <param name="dataItemDef">Data item definition</param>
        private DataItemDefinition SetUnitDataItemDefinition(DataItemDefinition dataItemDef)
        {
            // All four contract totals are read on every call, though only the one matching the
            // item's number is used.
            UInt16 contractTotal = Context.Device.ReadValue<UInt16>("ContractTotal1");
            UInt16 contractTotal2 = Context.Device.ReadValue<UInt16>("ContractTotal2");
            UInt16 contractTotal3 = Context.Device.ReadValue<UInt16>("ContractTotal3");
            UInt16 contractTotal4 = Context.Device.ReadValue<UInt16>("ContractTotal4");

            // The digit at the end of the name picks the contract total, for example
            // "YesterdayTotal3" uses ContractTotal3; any other name is returned unchanged.
            switch (dataItemDef.Name)
            {
                case "TodayTotal1":
                case "YesterdayTotal1":
                    dataItemDef = SetUnitforContractTotals(dataItemDef, contractTotal);
                    break;

                case "TodayTotal2":
                case "YesterdayTotal2":
                    dataItemDef = SetUnitforContractTotals(dataItemDef, contractTotal2);
                    break;

                case "TodayTotal3":
                case "YesterdayTotal3":
                    dataItemDef = SetUnitforContractTotals(dataItemDef, contractTotal3);
                    break;

                case "TodayTotal4":
                case "YesterdayTotal4":
                    dataItemDef = SetUnitforContractTotals(dataItemDef, contractTotal4);
                    break;

            }
            return dataItemDef;
        }

        /// <summary>
        /// Method to set Unit code for contract totals.
        /// </summary>
        /// <param name="dataItemDef"></param>
        /// <param name="_contractTotal"></param>
        /// <returns></returns>
        private DataItemDefinition SetUnitforContractTotals(DataItemDefinition dataItemDef, UInt32 _contractTotal)
        {
            // Maps a contract total code to a unit element name by writing into the passed
            // definition and returning that same object. Example: ContractTotal2 reads 18, so
            // TodayTotal2 gets "InventoryUnit3Code". Codes other than 4, 7, 18, 64, 25, 28 and 31
            // leave the unit as it was.
            switch (_contractTotal)
            {
                case 4:
                    dataItemDef.UnitElement.Value = "InventoryUnit1Code";
                    break;
                case 7:
                    dataItemDef.UnitElement.Value = "InventoryUnit2Code";
                    break;
                case 18:
                    dataItemDef.UnitElement.Value = "InventoryUnit3Code";
                    break;
                case 64:
                    dataItemDef.UnitElement.Value = "InventoryUnit4Code";
                    break;
                case 25:
                    dataItemDef.UnitElement.Value = "InventoryUnit5Code";
                    break;
                case 28:
                    dataItemDef.UnitElement.Value = "InventoryUnit6Code";
                    break;
                case 31:
                    dataItemDef.UnitElement.Value = "InventoryUnit7Code";
                    break;
            }
            return dataItemDef;
        }

        protected override void Dispose(bool disposable)
        {
            // Detaching only runs for an explicit dispose; base.Dispose runs in both cases.
            if (disposable)
            {
                // The handlers removed here mirror those added in Initialize, including the value
                // container and FlowType handlers.
                this.Unloaded -= new RoutedEventHandler(GaugeBottomControl_Unloaded);
                if (FlowType != null)
                {
                    FlowType.PropertyChanged -= new PropertyChangedEventHandler(FlowType_PropertyChanged);
                }
                foreach (IValueContainer container in _valueContainers)
                {
                    // Both handler types are removed from every container; removing a delegate
                    // that was never attached has no effect, so containers from either
                    // subscription group are covered.
                    container.ValueChanged -= new ValueChangedDelegate(TotalizerReset_ValueChanged);
                    container.ValueChanged -= new ValueChangedDelegate(ContractTotal_ValueChanged);
                }
                // Clearing the list stops a second Dispose from detaching the containers again.
                _valueContainers.Clear();
                if (_DataSubscription != null)
                {
                    _DataSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(DataSubscription_DeviceSubscriptionEvent);
                }
                ProLinkSettings.PropertyChanged -= new PropertyChangedEventHandler(ProLinkSettings_PropertyChanged);
                // The language handler is removed only when a context with a device and resource
                // provider exists.
                if ((Context != null) && (Context.Device != null) && (Context.Device.ResourceProvider != null))
                {
                    Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged); 
                }
            }
            base.Dispose(disposable); 
        }
    }
}
