/*
 * Mediates the display-variables widget. On each read it removes the "None" choice from
 * DisplayProcessVariable1 and swaps in the control group named "CM" plus the EnhancedDensityMode
 * value. For licensed custody-transfer devices of type 70 or 76, it also hides the
 * custody-transfer variable controls whose codes match PVScreenSlot1 or PVScreenSlot2.
 * BeforeReadItems fills the name-to-code dictionary used for that match, and changePvVar limits
 * the match to one pass until a slot changes. After subscribing, the display-variable-1 control is
 * relabelled and enabled or disabled, and mouse-enter handlers show help for three SF decimal
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core;
using ProLink.Controls;
using System.Windows.Input;
using System.Windows.Controls;
using ProLink.Core.Configuration;
using System.ComponentModel;
using System.Data;
using System.Windows;
using ItemCollection = ProLink.Core.ItemCollection;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Class for mediating the behavior for the Display Variables.
    /// </summary>
    public class DisplayVariablesMediator : WidgetMediatorBase
    {
        /// <summary>
        /// used to maintain the last visible dynamic control 
        /// </summary>
        private string currentDynamicGroup;
        /// <summary>
        /// Used to maintain the Custody Transfer Variables and their values
        /// </summary>
        private readonly Dictionary<string, ushort> Valuedictionary = new Dictionary<string, ushort>();
        /// <summary>
        /// Starts true so the first AfterReadItems runs the slot comparison. That pass clears it,
        /// and a type-70 change to either PV screen slot sets it again.
        /// </summary>
        private bool changePvVar = true;

        public DisplayVariablesMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Only controls that are TextControls get the handler. BeforeCloseWidget walks the
            // same three names to detach it, so the two lists must stay identical.
            string[] ControlCCT = new string[] { "SFNetFlowOilAtLineDecimals", "SFNetFlowOilAt60FDecimals", "SFNetFlowWaterAt60FDecimals" };
            foreach (string controlLabel in ControlCCT)
            {
                var control = _DeviceWidget.GetControl(controlLabel) as TextControl;
                if (control != null)
                {
                    control.MouseEnter += Dataitem_MouseEnter;
                }
            }
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();

            string[] ControlCCT = new string[] { "SFNetFlowOilAtLineDecimals", "SFNetFlowOilAt60FDecimals", "SFNetFlowWaterAt60FDecimals" };
            foreach (string controlLabel in ControlCCT)
            {
                var control = _DeviceWidget.GetControl(controlLabel) as TextControl;
                if (control != null)
                {
                    control.MouseEnter -= Dataitem_MouseEnter;
                }
            }
        }




        /// <summary>
        /// Shows the control's description as help and its label with every "SF" replaced by
        /// "Shrinkage Factor (SF)", e.g. "SF Net Flow" becomes "Shrinkage Factor (SF) Net Flow".
        /// The definition is cast directly, so a definition of another type throws.
        /// </summary>
        private void Dataitem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                var control = sender as IProLinkControl;
                if (control != null)
                {
                    var helptext = _DeviceWidget.ResourceProvider.GetString(((ElementDefinition)control.Definition).Description);
                    _DeviceWidget.ShowControlHelp(helptext);
                    var label = _DeviceWidget.ResourceProvider.GetString(((ConfigurationElement)control.Definition).Label);
                    label = label.Replace("SF", "Shrinkage Factor (SF)");
                    control.DeviceWidget.ShowControlLabel(label);
                }
            }
        }
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            // For type 52 the FieldVerificationZeroDecimals item is hidden before each read.
            if (Device.Identity.DeviceTypeCode == 52)
            {
                _DeviceWidget.HideItem("FieldVerificationZeroDecimals");
            }

            if (Device.Identity.DeviceTypeCode == 70)
            {
                // The custody-transfer group starts hidden. It is shown only when the feature is
                // licensed and the device reads WorldAreaCode 1, and DeviceValueChanged repeats
                // this check whenever WorldAreaCode changes.
                var cctView = _DeviceWidget.GetControl("CustodyTransferEnabled") as ProLinkGroupControl;
                if (cctView != null)
                {
                    _DeviceWidget.HideControl(cctView);
                    if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
                    {
                        int selectedLocation = Device.ReadValue<int>("WorldAreaCode");
                        if (selectedLocation == 1)
                        {
                            _DeviceWidget.ShowControl(cctView);
                        }
                    }
                }
                // The dictionary is filled only on this type-70 path, just before every read.
                AddValuesToDictionary();
            }
        }

        /// <summary>
        /// Maps each custody-transfer control name to the slot value it is compared with in
        /// AfterReadItems. Clear runs first because Add throws on a key already present, so a
        /// second read would fail without it.
        /// </summary>
        private void AddValuesToDictionary()
        {
            Valuedictionary.Clear();
            Valuedictionary.Add("CM_ConcentrationCustodyTras", 32);
            Valuedictionary.Add("DensityCustodyTras", 3);
            Valuedictionary.Add("EDDensityAtReferenceCustodyTras", 21);
            Valuedictionary.Add("EDDensity_FixedSGUnitsCustodyTras", 22);
            Valuedictionary.Add("MassFlowRateCustodyTras", 0);
            Valuedictionary.Add("EDNetMassFlowRateCustodyTras", 26);
            Valuedictionary.Add("EDNetVolumeFlowRateCustodyTras", 29);
            Valuedictionary.Add("TempAPICorrectedDensityCustodyTras", 15);
            Valuedictionary.Add("APICorrectedVolumeFlowCustodyTras", 16);
            Valuedictionary.Add("MassTotalCustodyTras", 2);
            Valuedictionary.Add("VolumeTotalCustodyTras", 6);
            Valuedictionary.Add("API_TempCorrectedVolumeTotalCustodyTras", 17);
            Valuedictionary.Add("GasStdVolTotalCustodyTras", 63);
            Valuedictionary.Add("CM_StdVolTotalCustodyTras", 24);
            Valuedictionary.Add("CM_NetMassTotalCustodyTras", 27);
            Valuedictionary.Add("CM_NetVolumeTotalCustodyTras", 30);
            Valuedictionary.Add("MassInventoryCustodyTras", 4);
            Valuedictionary.Add("VolumeInventoryCustodyTras", 7);
            Valuedictionary.Add("API_TempCorrectedVolumeInventoryCustodyTras", 18);
            Valuedictionary.Add("GasStdVolInventoryCustodyTras", 64);
            Valuedictionary.Add("CM_StdVolInventoryCustodyTras", 25);
            Valuedictionary.Add("CM_NetMassInventoryCustodyTras", 28);
            Valuedictionary.Add("CM_NetVolInventoryCustodyTras", 31);
            Valuedictionary.Add("VolumeFlowRateCustodyTras", 5);
            Valuedictionary.Add("EDStdVolumeFlowRateCustodyTras", 23);
            Valuedictionary.Add("GSVRefVolumeFlowRateCTVar", 62);
            Valuedictionary.Add("TemperatureCTVar", 1);
            Valuedictionary.Add("FlowVelocityCTVar", 208);
            Valuedictionary.Add("RawTubeFrequencyCTVar", 46);
            Valuedictionary.Add("DriveGainCTVar", 47);
            Valuedictionary.Add("TempCaseRTDCTVar", 48);
            Valuedictionary.Add("LeftPickoffVoltageCTVar", 49);
            Valuedictionary.Add("RightPickoffVoltageCTVar", 50);
            Valuedictionary.Add("BoardTempCTVar", 51);
            Valuedictionary.Add("InputVoltageCTVar", 52);
            Valuedictionary.Add("External_PressureInputCTVar", 53);
            Valuedictionary.Add("ExternalTemperatureInputCTVar", 55);
            Valuedictionary.Add("FlowVerificationZeroCTVar", 68);
            Valuedictionary.Add("LiveZeroCTVar", 69);
            Valuedictionary.Add("FlowRateSwitchStatusCTVar", 101);
            Valuedictionary.Add("PhaseGeniusFlowSeverityCTVar", 228);
            // This entry and EDStdVolumeFlowRateCustodyTras share code 23, so a slot value of 23
            // hides both controls.
            Valuedictionary.Add("APIAvgCorrectedTemperatureCTVar", 23);
            Valuedictionary.Add("CTLCTVar", 33);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Without DisplayProcessVariable1 the method returns here, which also skips the CM
            // group swap and the slot comparison.
            var dataItem = _DeviceWidget.GetItem("DisplayProcessVariable1") as EnumDataItem;
            if (dataItem == null) return;
            // The "None" entry is removed from the choices on every read.
            dataItem.RemoveEnumItem("None");
            
            // A read that includes EnhancedDensityMode swaps the CM group; e.g. a value of 2
            // selects the group CM2.
            if ((eventArgs.ItemValueResultCollection.Contains("EnhancedDensityMode")) && (eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Value != null))
            {
                DisableCMVariables(eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Name, eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Value.ToString());
            }

            if (changePvVar)
            {
                // Runs only for licensed devices of type 70 or 76. The flag is cleared after the
                // pass even when a slot item is missing or null, so the controls keep their last
                // state until a slot changes.
                if ((Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed")) && ((Device.Identity.DeviceTypeCode == 70) || ((Device.Identity.DeviceTypeCode == 76))))
                {
                    
                    string[] Controllist = new string[] { "CM_ConcentrationCustodyTras", "DensityCustodyTras", "EDDensityAtReferenceCustodyTras","EDDensity_FixedSGUnitsCustodyTras",
                                              "MassFlowRateCustodyTras", "EDNetMassFlowRateCustodyTras","EDNetVolumeFlowRateCustodyTras", "TempAPICorrectedDensityCustodyTras",
                                              "APICorrectedVolumeFlowCustodyTras", "MassTotalCustodyTras", "VolumeTotalCustodyTras","API_TempCorrectedVolumeTotalCustodyTras",
                                              "GasStdVolTotalCustodyTras", "CM_StdVolTotalCustodyTras", "CM_NetMassTotalCustodyTras", "CM_NetVolumeTotalCustodyTras",
                                              "MassInventoryCustodyTras", "VolumeInventoryCustodyTras", "API_TempCorrectedVolumeInventoryCustodyTras", "GasStdVolInventoryCustodyTras","CM_StdVolInventoryCustodyTras",
                                              "CM_NetMassInventoryCustodyTras","CM_NetVolInventoryCustodyTras", "VolumeFlowRateCustodyTras", "EDStdVolumeFlowRateCustodyTras","GSVRefVolumeFlowRateCTVar",
                                              "TemperatureCTVar","FlowVelocityCTVar","RawTubeFrequencyCTVar","DriveGainCTVar","TempCaseRTDCTVar","LeftPickoffVoltageCTVar","RightPickoffVoltageCTVar","BoardTempCTVar",
                                              "InputVoltageCTVar","External_PressureInputCTVar","ExternalTemperatureInputCTVar","FlowVerificationZeroCTVar","LiveZeroCTVar","FlowRateSwitchStatusCTVar",
                                              "PhaseGeniusFlowSeverityCTVar","APIAvgCorrectedTemperatureCTVar","CTLCTVar"};
                    var processVariable1 = _DeviceWidget.GetItem("PVScreenSlot1");
                    var processVariable2 = _DeviceWidget.GetItem("PVScreenSlot2");
                    // Both slot items must exist and hold values; otherwise no control is shown or
                    // hidden.
                    if (processVariable1 != null && processVariable1.Value != null)
                    {
                        if (processVariable2 != null && processVariable2.Value != null)
                        {
                            foreach (var controlName in Controllist)
                            {

                                var control = _DeviceWidget.GetControl(controlName);
                                if (control != null)
                                {
                                    // Only names in the dictionary take part, so when it is empty
                                    // no control changes. Example: if slot 1 holds 3 and slot 2
                                    // holds 0, DensityCustodyTras and MassFlowRateCustodyTras are
                                    // hidden and every other listed control is shown.
                                    if (Valuedictionary.Count > 0 && Valuedictionary.ContainsKey(controlName))
                                    {
                                        ushort value = Valuedictionary[controlName];
                                        if ((Convert.ToUInt16(processVariable1.Value) == value) || (Convert.ToUInt16(processVariable2.Value) == value))
                                        {
                                            _DeviceWidget.HideControl(control);
                                        }
                                        else
                                        {
                                            _DeviceWidget.ShowControl(control);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    changePvVar = false;
                }
            }
        }

        /// <summary>
        /// Relabels display variable 1 first. With the ED feature, the CM group is then swapped as
        /// on a read; without it, the matching CM group is removed and no group is added.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisableDisplayVariable1();

            if ((Device.IsFeatureEnabled("IsEDFeatureEnabled")) || (Device.IsFeatureEnabled("ED")))
            {
                if ((eventArgs.ItemValueResultCollection.Contains("EnhancedDensityMode")) && (eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Value != null))
                {
                    DisableCMVariables(eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Name, eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Value.ToString());
                }
            }
            else
            {
                if ((eventArgs.ItemValueResultCollection.Contains("EnhancedDensityMode")) && (eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Value != null))
                {
                    HideCMVariables(eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Name, eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Value.ToString());
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only type 70 reacts to WorldAreaCode and PV slot changes. The location is read back
            // from the device rather than taken from the event.
            if (Device.Identity.DeviceTypeCode == 70)
            {
                if (eventArgs.Item.Name == "WorldAreaCode")
                {
                    var cctView = _DeviceWidget.GetControl("CustodyTransferEnabled") as ProLinkGroupControl;
                    if (cctView != null)
                    {
                        _DeviceWidget.HideControl(cctView);
                        if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
                        {
                            int selectedLocation = Device.ReadValue<int>("WorldAreaCode");
                            if (selectedLocation == 1)
                            {
                                _DeviceWidget.ShowControl(cctView);
                            }
                        }
                    }
                }
                if (eventArgs.Item.Name == "PVScreenSlot1" || eventArgs.Item.Name == "PVScreenSlot2")
                {
                    // A slot change only re-arms the flag; controls are shown or hidden again on
                    // the next AfterReadItems.
                    changePvVar = true;
                }
            }
            // Unlike AfterSubscribe, this path swaps the CM group whether or not the ED feature is
            // enabled.
            if (eventArgs.Item.Name == "EnhancedDensityMode" && eventArgs.Item.Value != null)
            {
                // Value is checked for null, as in the read and subscribe paths.
                DisableCMVariables(eventArgs.Item.Name, eventArgs.Item.Value.ToString());
            }
        }

        /// <summary>
        /// Removes the control named "CM" plus the value from the container named Layout inside the
        /// widget's Layout control. If either lookup fails, nothing happens. currentDynamicGroup is
        /// left untouched.
        /// </summary>
        private void HideCMVariables(string Name, string Value)
        {
            if (Name == "EnhancedDensityMode" && Value != null)
            {
                string CMParameter = "CM" + Value;
                var view = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                if (view != null)
                {
                    var parentControl = view.ControlList["Layout"] as IProLinkContainerControl;
                    if (parentControl != null)
                    {
                        parentControl.RemoveControl(CMParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the CM group inside the inner Layout container. Example: with CM1 recorded and
        /// value 2, CM1 is removed, CM2 becomes the recorded group, and CM2's definition is added
        /// if it exists and its IncludeIf allows it. If the value names the recorded group, nothing
        /// is removed.
        /// </summary>
        private void DisableCMVariables(string Name, string Value)
        {
            if (Name == "EnhancedDensityMode" && Value != null)
            {
                string CMParameter = "CM" + Value;
                var view = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                if (view != null)
                {
                    var parentControl = view.ControlList["Layout"] as IProLinkContainerControl;
                    if (parentControl != null)
                    {
                        if (currentDynamicGroup != null)
                        {
                            if (CMParameter != currentDynamicGroup)
                            {
                                // The old group is removed both as a control and from ControlList,
                                // so the Contains check below no longer finds it.
                                parentControl.RemoveControl(currentDynamicGroup);
                                parentControl.ControlList.Remove(currentDynamicGroup);
                            }
                        }
                        var iControl = parentControl as IProLinkControl;
                        if (!parentControl.ControlList.Contains(CMParameter))
                        {
                            // The group is recorded before its definition is checked, so it
                            // becomes current even when no definition is found or the feature set
                            // does not match.
                            currentDynamicGroup = CMParameter;
                            var CMdefinition = ((ConfigurationElement)iControl.Definition).GetElement(CMParameter) as ControlDefinition;
                            if (CMdefinition != null)
                            {
                                // A definition is added when it has no IncludeIf or when the
                                // device's feature set matches it. The two conditions exclude each
                                // other, so it is added at most once.
                                if (CMdefinition.IncludeIf != null && Device.IsFeatureSetMatch(CMdefinition.IncludeIf))
                                {
                                    parentControl.AddControl(CMdefinition);
                                }
                                if (CMdefinition.IncludeIf == null)
                                {
                                    parentControl.AddControl(CMdefinition);
                                }
                            }

                        }
                    }
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Sets the label and state of display variable 1 from the device flag
        /// EnableUserSelectDisplayVariable_1. True shows the DisplayProcessVariable1 string and
        /// enables the item; false shows the mA1 string and disables it.
        /// </summary>
        private void EnableDisableDisplayVariable1()
        {
            bool enableUserSelectDV1 = false;

            if (_DeviceWidget.GetItem("DisplayProcessVariable1") != null)
            {

                // True only when the definition exists and the device type is not 72, 78 or 82.
                if (Device.GetDataItemDefinition("EnableUserSelectDisplayVariable_1") != null && Device.Identity.DeviceTypeCode != 72 && Device.Identity.DeviceTypeCode != 78 && Device.Identity.DeviceTypeCode != 82)
                {
                    object value;
                    // The read value is cast straight to bool, so a non-bool value throws. A null
                    // value leaves the control unchanged.
                    Device.Read("EnableUserSelectDisplayVariable_1", out value);
                    if (value != null)
                    {
                        enableUserSelectDV1 = (bool)value;

                        string labelText = enableUserSelectDV1 ? StringProvider.GetString("DisplayProcessVariable1") : StringProvider.GetString("mA1");

                        IProLinkControl control = _DeviceWidget.GetControl("DisplayProcessVariable1");
                        // Label and state change only when the control is a SelectControl.
                        if (control is SelectControl)
                        {
                            (control as SelectControl).SetLabelText(labelText);

                            if (enableUserSelectDV1)
                            {
                                _DeviceWidget.EnableItem("DisplayProcessVariable1");
                            }
                            else
                            {
                                _DeviceWidget.DisableItem("DisplayProcessVariable1");
                            }
                        }
                    }                    
                }

                // Runs after the flag check and overrides it: without the ECoreSupported feature,
                // the label becomes the literal text mA1 and the item is disabled regardless of
                // the flag.
                if (!Device.IsFeatureEnabled("ECoreSupported"))
                {
                    IProLinkControl control = _DeviceWidget.GetControl("DisplayProcessVariable1");
                    if (control is SelectControl)
                    {
                        (control as SelectControl).SetLabelText("mA1");
                        _DeviceWidget.DisableItem("DisplayProcessVariable1");
                    }
                }
            }
        }
    }
}
