/*
 * Runs the analog (mA) output configuration screen for a primary output, keyed by
 * PrimaryMAOVariableCode, and a secondary output, keyed by SecondaryVariableCodeHART. It reacts to
 * subscription results, completed reads, device and user value changes, and pending writes, and
 * each override calls its base handler first. Using the device type code, feature flags and those
 * two codes, it enables, shows, hides and relabels items. It adds and removes layout groups named
 * "P" or "S" plus the code, and two fields remember which groups are on screen. Before a HART
 * write it adds fault settings and mirrored codes to the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Controls;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator for one analog output widget. Layout work always goes through a nested container:
    /// the widget's "Layout" control holds a child also named "Layout", and dynamic groups are
    /// added to and removed from that inner child. Almost every rule is keyed on
    /// Device.Identity.DeviceTypeCode, so a new device type must be added to each list that applies
    /// to it.
    /// </summary>
    public class AnalogOuputMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set in AfterReadItems from GetNOCVariableState for the primary code on device types 70,
        /// 71, 75, 76, 79 and 82. It is read only to decide whether FlowCutoffForPrimaryMaOutput is
        /// enabled.
        /// </summary>
        private bool isNOCPrimaryVariable = false;
        /// <summary>
        /// Secondary counterpart of isNOCPrimaryVariable, set in AfterReadItems on device types 70,
        /// 71, 73, 74, 75, 76, 78 and 82. It only widens the set of codes that enable
        /// FlowCutoffForSecondaryMaOutput.
        /// </summary>
        private bool isNOCSecondaryVariable = false;

        /// <summary>
        /// NLog logger for this class. Used only when the simulation or offline channel write in
        /// DeviceValueChanged returns StatusCode.Bad.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Variable code compared as text. When the primary or secondary code equals it,
        /// setCMFixedUnit copies the sensor density limits into the CM fixed items.
        /// </summary>
        private readonly string CMDensityFixedUnit = "22";
        /// <summary>
        /// Variable code compared as text. When either code equals it, setCMFixedBaumeUnit copies
        /// the density minimum range into the Baume fixed item.
        /// </summary>
        private readonly string CMDensityFixedBaumeUnit = "56";

        /// <summary>
        /// Name of the primary dynamic group currently in the inner layout, for example "P5" for
        /// code 5. It is null until AfterReadItems sets it. A new name different from this one
        /// causes the old group to be removed first, so at most one P group stays on screen through
        /// these paths.
        /// </summary>
        private string currentDynamicGroup = null;
        /// <summary>
        /// Name of the secondary dynamic group ("S" plus the code) in the inner layout.
        /// AfterSubscribe, AfterReadItems and UpdateSensorLimitGroups set it.
        /// UpdateSensorLimitGroups compares against it to decide which field to update.
        /// </summary>
        private string secondarycurrentDynamicGroup = null;

        /// <summary>
        /// Passes everything to WidgetMediatorBase. All state starts at the field initialisers: no
        /// dynamic groups and both NOC flags false.
        /// </summary>
        public AnalogOuputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Runs after a subscription delivers values. It first applies the device type 58
        /// measurement-point layout, then disables the curve unit items when either code is "32".
        /// The rest runs only when the device matches "Not IsHart". That part adds or drops the S
        /// group depending on channel B, swaps P5/P62 and S5/S62 groups by the Gas/Liquid features,
        /// and applies the CM fixed-unit and curve-unit rules for both codes.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            EnableDisableItemfor2200S();
            // Each check tests key presence before indexing and null before ToString. A missing
            // key or a null value leaves both curve unit items untouched.
            if (eventArgs.ItemValueResultCollection.Contains("PrimaryMAOVariableCode") && eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value != null && eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "32")
            {
                _DeviceWidget.DisableItem("ActiveCurveUnitCode");
                _DeviceWidget.DisableItem("CurveNConcUnitsCode");
            }
            if (eventArgs.ItemValueResultCollection.Contains("SecondaryVariableCodeHART") && eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value != null && eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "32")
            {
                _DeviceWidget.DisableItem("ActiveCurveUnitCode");
                _DeviceWidget.DisableItem("CurveNConcUnitsCode");
            }
            if (Device.IsFeatureSetMatch("Not IsHart"))
            {
                int flag = 0;
                string dataValue = string.Empty;
                // When the NDDA configuration has no OutputChannelBTypeAssignment tag, the device
                // read is skipped and dataValue stays empty. The null tag by itself then selects
                // the branch below that adds the S group.
                NDDADataItemDefinition dataItemTag = Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                if (dataItemTag != null)
                {
                    dataValue = Device.ReadValue<string>("OutputChannelBTypeAssignment");
                }
                // Takes the add-S-group path when channel B's type assignment is "3", when the tag
                // is absent, or for device types 38, 65, 57 and 59. Any other device with a
                // different channel B value goes to the else branch, which takes the group away.
                if (dataValue == "3" || dataItemTag == null || Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 65 || Device.Identity.DeviceTypeCode == 57 || Device.Identity.DeviceTypeCode == 59)
                {

                    if (eventArgs.ItemValueResultCollection.Contains("SecondaryVariableCodeHART"))
                    {
                        // Re-enables SVGroup whenever the subscription carries the secondary code,
                        // even when its value is null.
                        EnableDisableGroupByDependent("SecondaryVariableCodeHART", true);
                        if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value != null)
                        {
                            // A secondary code of 62 gives "S62". The element is looked up by that
                            // name in the inner layout's definition. A code with no matching
                            // element adds nothing and leaves secondarycurrentDynamicGroup
                            // unchanged.
                            var dynamicsGroup = "S" + eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value;
                            IProLinkContainerControl control = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                            if (control != null)
                            {
                                IProLinkContainerControl layout = control.ControlList["Layout"] as IProLinkContainerControl;
                                if (layout != null)
                                {
                                    // The previous S group is dropped only when its name differs
                                    // from the new one. If the same group is already present, the
                                    // Contains check below skips adding it twice.
                                    if (secondarycurrentDynamicGroup != null && dynamicsGroup !=  secondarycurrentDynamicGroup)
                                    {
                                        layout.RemoveControl(secondarycurrentDynamicGroup);
                                        layout.ControlList.Remove(secondarycurrentDynamicGroup);
                                    }

                                    IProLinkControl proLinkControl = layout as IProLinkControl;
                                    if (!layout.ControlList.Contains(dynamicsGroup))
                                    {
                                        var element = proLinkControl.Definition.GetElement(dynamicsGroup) as ProLink.Core.ControlDefinition;
                                        if (element != null)
                                        {
                                            layout.AddControl(element);
                                            secondarycurrentDynamicGroup = dynamicsGroup;
                                            // Writes fixed values from the NDDA configuration into
                                            // the new group's items through AssignValue, so the
                                            // group shows its limits as soon as it appears.
                                            SetSensorLimits(element);
                                        }
                                    }

                                }
                            }
                        }


                    }
                }
                else
                {
                    if (eventArgs.ItemValueResultCollection.Contains("SecondaryVariableCodeHART"))
                    {
                        EnableDisableGroupByDependent("SecondaryVariableCodeHART", true);
                        if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value != null)
                        {
                            var dynamicsGroup = "S" + eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value;
                            IProLinkContainerControl control = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                            if (control != null)
                            {
                                IProLinkContainerControl layout = control.ControlList["Layout"] as IProLinkContainerControl;
                                // Removes the group only when it is the one tracked for the
                                // current code, and secondarycurrentDynamicGroup keeps its name. A
                                // later AfterReadItems for the same code then finds it missing
                                // from ControlList and adds it again.
                                if(layout != null && secondarycurrentDynamicGroup != null && dynamicsGroup == secondarycurrentDynamicGroup)
                                {
                                    layout.RemoveControl(secondarycurrentDynamicGroup);
                                    layout.ControlList.Remove(secondarycurrentDynamicGroup);
                                }

                            }
                        }


                    }
                }

                // Swaps the primary group by feature. For example, currentDynamicGroup "P5" on a
                // device with Gas enabled is replaced by "P62", and "P62" with Liquid enabled goes
                // back to "P5". UpdateSensorLimitGroups updates currentDynamicGroup when it adds
                // the new group.
                if (currentDynamicGroup != null)
                {
                    if (currentDynamicGroup == "P5" && Device.IsFeatureEnabled("Gas"))
                    {
                        var dynamicsGroup = "P62";
                        UpdateSensorLimitGroups(dynamicsGroup, currentDynamicGroup);
                    }
                    else if (currentDynamicGroup == "P62" && Device.IsFeatureEnabled("Liquid"))
                    {
                        var dynamicsGroup = "P5";
                        UpdateSensorLimitGroups(dynamicsGroup, currentDynamicGroup);
                    }
                }
                // Applies the same feature swap to the secondary group, gated by flag or by device
                // types 65 and 38. A null secondarycurrentDynamicGroup skips it.
                if (flag != 0 || Device.Identity.DeviceTypeCode == 65 || Device.Identity.DeviceTypeCode == 38)
                {
                    if (secondarycurrentDynamicGroup != null)
                    {
                        if (secondarycurrentDynamicGroup == "S5" && Device.IsFeatureEnabled("Gas"))
                        {
                            var dynamicsGroup = "S62";
                            UpdateSensorLimitGroups(dynamicsGroup, secondarycurrentDynamicGroup);
                        }
                        else if (secondarycurrentDynamicGroup == "S62" && Device.IsFeatureEnabled("Liquid"))
                        {
                            var dynamicsGroup = "S5";
                            UpdateSensorLimitGroups(dynamicsGroup, secondarycurrentDynamicGroup);
                        }
                    }
                }
                // Both CM comparisons run in turn. One value cannot equal both fields, so at most
                // one setter is called per subscription.
                if (eventArgs.ItemValueResultCollection.Contains("PrimaryMAOVariableCode"))
                {
                    var data = eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value;
                    if (data != null)
                    {
                        if (data.ToString() == CMDensityFixedBaumeUnit)
                        {
                            setCMFixedBaumeUnit();
                        }
                        if (data.ToString() == CMDensityFixedUnit)
                        {
                            setCMFixedUnit();
                        }
                    }
                    if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value != null)
                    {
                        // Codes "32", "196", "197" and "198" disable the curve unit items. Other
                        // codes leave them as they were, because nothing in this method enables
                        // them again.
                        if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "32" || eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "196" || eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "197" || eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "198")
                        {
                            _DeviceWidget.DisableItem("ActiveCurveUnitCode");
                            _DeviceWidget.DisableItem("CurveNConcUnitsCode");
                        }
                    }

                }

                // Secondary mirror of the primary block above, with the same CM setters and the
                // same four codes disabling the curve unit items.
                if (eventArgs.ItemValueResultCollection.Contains("SecondaryVariableCodeHART"))
                {
                    var data = eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value;
                    if (data != null)
                    {
                        if (data.ToString() == CMDensityFixedBaumeUnit)
                        {
                            setCMFixedBaumeUnit();
                        }
                        if (data.ToString() == CMDensityFixedUnit)
                        {
                            setCMFixedUnit();
                        }
                    }
                    if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value != null)
                    {
                        if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "32" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "196" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "197" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "198")
                        {
                            _DeviceWidget.DisableItem("ActiveCurveUnitCode");
                            _DeviceWidget.DisableItem("CurveNConcUnitsCode");
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Replaces the group GroupName with DynamicGroup in the inner layout and fills the new
        /// group's fixed values. If GroupName equals secondarycurrentDynamicGroup, that field is
        /// updated; any other name updates currentDynamicGroup. Neither field nor the layout gains
        /// the new group when DynamicGroup is already in ControlList, although GroupName has been
        /// removed by then.
        /// </summary>
        public void UpdateSensorLimitGroups(string DynamicGroup,string GroupName)
        {
            IProLinkContainerControl control = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
            if (control != null)
            {
                IProLinkContainerControl layout = control.ControlList["Layout"] as IProLinkContainerControl;
                if (layout != null)
                {
                    // Both removal calls are made, so ControlList no longer lists GroupName and
                    // later Contains checks can add it back.
                    layout.RemoveControl(GroupName);
                    layout.ControlList.Remove(GroupName);

                    IProLinkControl proLinkControl = layout as IProLinkControl;
                    if (!layout.ControlList.Contains(DynamicGroup))
                    {
                        // For example, ("S62", "S5") with secondarycurrentDynamicGroup "S5" sets
                        // that field to "S62". ("P62", "P5") does not match the secondary name and
                        // sets currentDynamicGroup to "P62".
                        if (GroupName == secondarycurrentDynamicGroup)
                        {
                            secondarycurrentDynamicGroup = DynamicGroup;
                        }
                        else
                        {
                            currentDynamicGroup = DynamicGroup;
                        }
                        var element = proLinkControl.Definition.GetElement(DynamicGroup) as ProLink.Core.ControlDefinition;
                        layout.AddControl(element);
                        // Fills the newly added group's items from the NDDA fixed values, as when
                        // a group is first added.
                        SetSensorLimits(element);
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the secondary mA output is in use and enables or disables the SVGeneral
        /// and SVFaultSettings groups to match. It returns false without touching the groups for
        /// device types 57 and 59, while any widget item is hot, or when both channel values are
        /// blank. Otherwise it returns true when channel B or C is "3" or the device type is 65 or
        /// 38. For example, B "3" and C "6" gives true, and B "6" and C "6" on type 70 gives false
        /// with both groups disabled.
        /// </summary>
        public bool EnableDisableMAOutput2Group()
        {
            bool isHittingCount = false;
            if (Device.Identity.DeviceTypeCode != 57 && Device.Identity.DeviceTypeCode != 59)
            {
                // Any hot item makes the method return false at once, and the groups keep their
                // current state.
                if (_DeviceWidget.GetHotItems().Count > 0)
                {
                    return isHittingCount;
                }
                var dataValue = string.Empty;
                var dataValue1 = string.Empty;

                // Each channel value is read only when its tag exists in the NDDA configuration.
                // An absent tag keeps the empty string, which counts as blank below.
                if (Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment") != null)
                    dataValue = Device.ReadValue<string>("OutputChannelBTypeAssignment");
                if (Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment") != null)
                    dataValue1 = Device.ReadValue<string>("OutputChannelCTypeAssignment");

                if (!string.IsNullOrWhiteSpace(dataValue) || !string.IsNullOrWhiteSpace(dataValue1))
                {
                    if (dataValue == "3" || dataValue1 == "3" || Device.Identity.DeviceTypeCode == 65 || Device.Identity.DeviceTypeCode == 38)
                    {
                        isHittingCount = true;
                        _DeviceWidget.EnableGroup("SVGeneral");
                        _DeviceWidget.EnableGroup("SVFaultSettings");
                    }
                    else
                    {
                        isHittingCount = false;
                        _DeviceWidget.DisableGroup("SVGeneral");
                        _DeviceWidget.DisableGroup("SVFaultSettings");
                    }
                }
            }
            return isHittingCount;
        }

        /// <summary>
        /// Handles a value reported by the device. The order is: base handler, the curve-unit
        /// disable, the simulation/offline channel write, unit relabelling, then the shared
        /// enable/disable rules. Unit relabelling happens only on this path, not in
        /// UserValueChanged.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DisableActiveCMUnit(eventArgs);

            // Only in simulation or offline mode. When the primary code item holds "186", type
            // assignment 4 is written to channel C on device type 37, or to channel B on types 41
            // and 39.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                if (eventArgs.Item.Name != null)
                {
                    if (eventArgs.Item != null)
                    {
                        // Starts as Good, so device types other than 37, 39 and 41 never reach the
                        // error log.
                        StatusCode result = StatusCode.Good;
                        DataItem dataItem = _DeviceWidget.GetItem("PrimaryMAOVariableCode");
                        // Both the item and its value are checked for null.
                        if (dataItem != null && dataItem.Value != null && dataItem.Value.ToString() == "186")
                        {
                            if (Device.Identity.DeviceTypeCode == 37)
                            {
                                result = Device.Write("OutputChannelCTypeAssignment", (object)4);
                            }
                            else if (Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 39)
                            {
                                result = Device.Write("OutputChannelBTypeAssignment", (object)4);
                            }
                            if (result == StatusCode.Bad)
                            {
                                log.Error("Error while writing Frequency/Discrete output Channel");
                            }
                        }
                    }
                }
            }
            UpdateUnits(eventArgs);
            EnableorDisableValueChanged(eventArgs);
        }

        /// <summary>
        /// For a change of either code as an EnumDataItem, looks up the data item definition named
        /// by the selected enum entry. Its Unit goes to that output's 4 mA, 20 mA and cutoff
        /// controls, or "" when it has none. On three named screens the 4/20 mA labels are rebuilt
        /// from resource format strings using the entry's Text. The CM fixed-unit setters then run
        /// when the code matches.
        /// </summary>
        public void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "PrimaryMAOVariableCode" && eventArgs.Item is EnumDataItem)
            {
                var enumDataItem = eventArgs.Item as EnumDataItem;
                if (enumDataItem.CurrentEnumDataValue != null)
                {
                    // The selected enum entry's Name is itself a data item name. A null definition
                    // skips every unit, label and CM update for this change.
                    var dataItemDefinition = Device.GetDataItemDefinition(enumDataItem.CurrentEnumDataValue.Name);
                    if (dataItemDefinition != null)
                    {
                        var lrv = _DeviceWidget.GetControl("PrimaryVariableAt4mA");
                        // Only TextControl instances are updated. A missing control or one of
                        // another type is left as it is.
                        if (lrv is TextControl)
                        {
                            var ctrlLRV = lrv as TextControl;
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                            {
                                (ctrlLRV as ProLink.Controls.ProLinkDataControl).SetUnitDataItem(dataItemDefinition.Unit);
                            }
                            else
                            {
                                (ctrlLRV as ProLink.Controls.ProLinkDataControl).SetUnitDataItem("");
                            }
                            // Relabelling is limited to the ConfigIOMA1ScreenWidget,
                            // ConfigIOMA2ScreenWidget and ConfigIOFOScreenWidget screens. On other
                            // widgets only the unit changes.
                            if ((_DeviceWidget.Name == "ConfigIOMA1ScreenWidget") || (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget") || (_DeviceWidget.Name == "ConfigIOFOScreenWidget"))
                            {
                                // The resource string is used as a format with one argument, the
                                // display text of the selected code.
                                var lb = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("mAoutput4Label"), enumDataItem.CurrentEnumDataValue.Text);
                                ctrlLRV.SetLabelText(lb);
                            }
                        }

                        var uprv = _DeviceWidget.GetControl("PrimaryVariableAt20mA");
                        if (uprv is TextControl)
                        {
                            var ctrlUPRV = uprv as TextControl;
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                            {
                                (ctrlUPRV as ProLink.Controls.ProLinkDataControl).SetUnitDataItem(dataItemDefinition.Unit);
                            }
                            else
                            {
                                (ctrlUPRV as ProLink.Controls.ProLinkDataControl).SetUnitDataItem("");
                            }
                            if ((_DeviceWidget.Name == "ConfigIOMA1ScreenWidget") || (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget") || (_DeviceWidget.Name == "ConfigIOFOScreenWidget"))
                            {
                                var lb = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("mAoutput20Label"), enumDataItem.CurrentEnumDataValue.Text);
                                ctrlUPRV.SetLabelText(lb);
                            }
                        }

                        // The cutoff control gets the same unit but keeps its label.
                        var cutoff = _DeviceWidget.GetControl("FlowCutoffForPrimaryMaOutput");
                        if (cutoff is TextControl)
                        {
                            var ctrlCutoff = cutoff as TextControl;
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                            {
                                (ctrlCutoff as ProLink.Controls.ProLinkDataControl).SetUnitDataItem(dataItemDefinition.Unit);
                            }
                            else
                            {
                                (ctrlCutoff as ProLink.Controls.ProLinkDataControl).SetUnitDataItem("");
                            }
                        }

                        // Compares the enum item's own Value, the code, with the CM fields, not
                        // the selected entry's name.
                        if (enumDataItem.Value.ToString() == CMDensityFixedUnit)
                        {
                            setCMFixedUnit();
                        }

                        if (enumDataItem.Value.ToString() == CMDensityFixedBaumeUnit)
                        {
                            setCMFixedBaumeUnit();
                        }

                    }
                }

            }

            // Secondary mirror of the block above, using the Secondary… controls and
            // FlowCutoffForSecondaryMaOutput.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryVariableCodeHART" && eventArgs.Item is EnumDataItem)
            {
                var enumDataItem = eventArgs.Item as EnumDataItem;
                if (enumDataItem.CurrentEnumDataValue != null)
                {
                    var dataItemDefinition = Device.GetDataItemDefinition(enumDataItem.CurrentEnumDataValue.Name);
                    if (dataItemDefinition != null)
                    {
                        var lrv = _DeviceWidget.GetControl("SecondaryVariableAt4mA");
                        if (lrv is TextControl)
                        {
                            var ctrlLRV = lrv as TextControl;
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                            {
                                (ctrlLRV as ProLink.Controls.ProLinkDataControl).SetUnitDataItem(dataItemDefinition.Unit);
                            }
                            else
                            {
                                (ctrlLRV as ProLink.Controls.ProLinkDataControl).SetUnitDataItem("");
                            }
                            if ((_DeviceWidget.Name == "ConfigIOMA1ScreenWidget") || (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget") || (_DeviceWidget.Name == "ConfigIOFOScreenWidget"))
                            {
                                var lb = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("mAoutput4Label"), enumDataItem.CurrentEnumDataValue.Text);
                                ctrlLRV.SetLabelText(lb);
                            }
                        }

                        var uprv = _DeviceWidget.GetControl("SecondaryVariableAt20mA");
                        if (uprv is TextControl)
                        {
                            var ctrlUPRV = uprv as TextControl;
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                            {
                                (ctrlUPRV as ProLink.Controls.ProLinkDataControl).SetUnitDataItem(dataItemDefinition.Unit);
                            }
                            else
                            {
                                (ctrlUPRV as ProLink.Controls.ProLinkDataControl).SetUnitDataItem("");
                            }
                            if ((_DeviceWidget.Name == "ConfigIOMA1ScreenWidget") || (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget") || (_DeviceWidget.Name == "ConfigIOFOScreenWidget"))
                            {
                                var lb = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("mAoutput20Label"), enumDataItem.CurrentEnumDataValue.Text);
                                ctrlUPRV.SetLabelText(lb);
                            }
                        }

                        var cutoff = _DeviceWidget.GetControl("FlowCutoffForSecondaryMaOutput");
                        if (cutoff is TextControl)
                        {
                            var ctrlCutoff = cutoff as TextControl;
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                            {
                                (ctrlCutoff as ProLink.Controls.ProLinkDataControl).SetUnitDataItem(dataItemDefinition.Unit);
                            }
                            else
                            {
                                (ctrlCutoff as ProLink.Controls.ProLinkDataControl).SetUnitDataItem("");
                            }
                        }

                        if (enumDataItem.Value.ToString() == CMDensityFixedUnit)
                        {
                            setCMFixedUnit();
                        }

                        if (enumDataItem.Value.ToString() == CMDensityFixedBaumeUnit)
                        {
                            setCMFixedBaumeUnit();
                        }

                    }
                }



            }
        }

        /// <summary>
        /// Handles an edit made in the UI. Unlike DeviceValueChanged, it does no unit relabelling
        /// and no simulation write. It also runs the shared rules before DisableActiveCMUnit.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            EnableorDisableValueChanged(eventArgs);
            DisableActiveCMUnit(eventArgs);
        }

        /// <summary>
        /// Shared by device and user changes. It tests the changed item against each rule in
        /// sequence. Some steps run for every change whatever the item: the unit checks, the flash
        /// message, the device type 37 valve set point and, for type 58, the definition lookup.
        /// </summary>
        private void EnableorDisableValueChanged(DataItemEventArgs eventArgs)
        {
            // A variable code of "47" (drive gain) on either output sets the DriveGain unit to "%".
            if ((eventArgs.Item.Name == "PrimaryMAOVariableCode" || eventArgs.Item.Name == "SecondaryVariableCodeHART")
                && eventArgs.Item.Value != null && eventArgs.Item.Value.ToString() == "47")
            {
                _DeviceWidget.SetUserValue("DriveGain", "%");
            }
            // Device type 57 skips the primary hot-state rules, the primary unit rule and both
            // range-value rules.
            if (Device.Identity.DeviceTypeCode != 57)
            {
                if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
                {
                    // While the primary code is hot, its cutoff, range fields and direction item
                    // are disabled. Once the item is no longer hot, all three are enabled again.
                    if (eventArgs.Item.IsHot)
                    {
                        EnableDisableGroupByDependent("PrimaryMAOVariableCode", false);
                        EnableDisableRangaValues("PrimaryMAOVariableCode", false);
                        _DeviceWidget.DisableItem("PrimaryMAODirection");
                    }
                    else
                    {
                        EnableDisableGroupByDependent("PrimaryMAOVariableCode", true);
                        EnableDisableRangaValues("PrimaryMAOVariableCode", true);
                        _DeviceWidget.EnableItem("PrimaryMAODirection");
                    }

                }
                // Called for every change. OnUnitChanged ignores any item other than the unit item
                // of the current primary code's definition.
                OnUnitChanged("PrimaryMAOVariableCode", "PrimaryMAOVariableCodeUnit", eventArgs);
                // Editing a primary 4 mA or 20 mA value disables the code's unit item while the
                // value is hot and re-enables it otherwise. OnRangeValuesChanged keeps fixed units
                // disabled in either case.
                if (eventArgs.Item.Name == "PrimaryVariableAt4mA" || eventArgs.Item.Name == "PrimaryVariableAt20mA")
                {
                    if (eventArgs.Item.IsHot)
                    {
                        OnRangeValuesChanged("PrimaryMAOVariableCode", false);
                    }
                    else
                    {
                        OnRangeValuesChanged("PrimaryMAOVariableCode", true);
                    }
                }
                if (eventArgs.Item.Name == "SecondaryVariableAt4mA" || eventArgs.Item.Name == "SecondaryVariableAt20mA")
                {
                    if (eventArgs.Item.IsHot)
                    {
                        OnRangeValuesChanged("SecondaryVariableCodeHART", false);
                    }
                    else
                    {
                        OnRangeValuesChanged("SecondaryVariableCodeHART", true);
                    }
                }
            }
            // Code 32 on either output disables ActiveCalculationCurve. Nothing in this method
            // enables it again.
            if ((eventArgs.Item.Name == "SecondaryVariableCodeHART"
                || eventArgs.Item.Name == "PrimaryMAOVariableCode")
                && (eventArgs.Item != null
                    && Convert.ToInt16(eventArgs.Item.Value) == 32))
            {
                _DeviceWidget.DisableItem("ActiveCalculationCurve");
            }
            if (eventArgs.Item.Name == "SecondaryVariableCodeHART")
            {

                // The secondary code follows the same hot-state rule as the primary code, and it
                // applies on every device type, including 57.
                if (eventArgs.Item.IsHot)
                {
                    EnableDisableGroupByDependent("SecondaryVariableCodeHART", false);
                    EnableDisableRangaValues("SecondaryVariableCodeHART", false);
                    _DeviceWidget.DisableItem("SecondaryMAODirection");
                }
                else
                {
                    EnableDisableGroupByDependent("SecondaryVariableCodeHART", true);
                    EnableDisableRangaValues("SecondaryVariableCodeHART", true);
                    _DeviceWidget.EnableItem("SecondaryMAODirection");
                }
            }
            OnUnitChanged("SecondaryVariableCodeHART", "SecondaryVariableCodeHARTUnit", eventArgs);
            // && binds tighter than ||, so SecondaryOutputFaultCode is handled on every device and
            // PrimaryOutputFaultCode on every type but 57.
            if (eventArgs.Item.Name == "PrimaryOutputFaultCode" && Device.Identity.DeviceTypeCode != 57 ||
                eventArgs.Item.Name == "SecondaryOutputFaultCode")
            {
                HideShowDependent(eventArgs.Item.Name);
            }

            // Runs for every change, so the flash message follows the current fault codes
            // whichever item changed.
            ShowFaultCodeFlashMesage();

            // Device type 37 with software revision 43 or 44: AnalogValveSetPoint is enabled
            // exactly when Enable3PositionAnalogValve is true.
            if (Device.Identity.DeviceTypeCode == 37 && ((Device.Identity.SoftwareRevision >= 43) && (Device.Identity.SoftwareRevision < 45)))
            {
                _DeviceWidget.EnableOrDisableItems(_DeviceWidget.GetValue<bool>("Enable3PositionAnalogValve"), "AnalogValveSetPoint");
            }

            if (Device.Identity.DeviceTypeCode == 58)
            {
                WidgetDefinition definition = Device.DeviceConfiguration.GetWidgetDefinition("AnalogOutputConfigurationPropertyGridWidget");

                // Records the measurement point in the Value of the
                // AnalogOutputConfigurationPropertyGridWidget definition and adjusts the two fault
                // items. 0 shows both, 1 hides Level_Shifted_4_20mASetOutputTo, and 2 hides
                // PrimaryMaOutputFaultSetting. Other values change neither the definition nor the
                // items. The hot flag of MAMeasurementPoint is cleared in every case.
                if (eventArgs.Item.Name == "MAMeasurementPoint")
                {
                    if (Convert.ToInt32(eventArgs.Item.Value) == 0)
                    {

                        definition.Value = eventArgs.Item.Value.ToString();
                        _DeviceWidget.ShowItem("Level_Shifted_4_20mASetOutputTo");
                        _DeviceWidget.ShowItem("PrimaryMaOutputFaultSetting");
                    }
                    else if (Convert.ToInt32(eventArgs.Item.Value) == 1)
                    {
                        definition.Value = eventArgs.Item.Value.ToString();
                        _DeviceWidget.HideItem("Level_Shifted_4_20mASetOutputTo");
                        _DeviceWidget.ShowItem("PrimaryMaOutputFaultSetting");

                    }
                    else if (Convert.ToInt32(eventArgs.Item.Value) == 2)
                    {
                        definition.Value = eventArgs.Item.Value.ToString();
                        _DeviceWidget.HideItem("PrimaryMaOutputFaultSetting");
                        _DeviceWidget.ShowItem("Level_Shifted_4_20mASetOutputTo");

                    }
                    _DeviceWidget.ClearHotItem("MAMeasurementPoint");
                }
                if (eventArgs.Item.Name == "Level_Shifted_4_20mASetOutputTo")
                {
                    // A hot, non-null level-shifted value is converted with Convert_To_12_20 and
                    // formatted to six decimals; for instance, a result of 12.5 becomes
                    // "12.500000". That text is stored in PrimaryMaOutputFaultSetting, which is
                    // marked hot so it is written too. Otherwise the fault setting's hot flag is
                    // cleared.
                    if (eventArgs.Item.IsHot && eventArgs.Item.Value != null)
                    {
                        var convertValue = new ConvertValue4_12_20();
                        string s = string.Format("{0:0.000000}", convertValue.Convert_To_12_20(Convert.ToDouble(eventArgs.Item.Value)));
                        _DeviceWidget.SetValue("PrimaryMaOutputFaultSetting", s);
                        _DeviceWidget.SetHotItem("PrimaryMaOutputFaultSetting");
                    }
                    else
                    {
                        _DeviceWidget.ClearHotItem("PrimaryMaOutputFaultSetting");
                    }

                }
            }

            // Picks the cutoff field for the changed code. "0", "5", "62" and "3" are passed
            // through, and any other code becomes "100", which hides all four cutoffs and restores
            // the regular range fields.
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode" || eventArgs.Item.Name == "SecondaryVariableCodeHART")
            {
                if (eventArgs.Item.Value.ToString() == "0")
                {
                    EnableDisableCWCutOffFields("0");
                }
                else if (eventArgs.Item.Value.ToString() == "5")
                {
                    EnableDisableCWCutOffFields("5");
                }
                else if (eventArgs.Item.Value.ToString() == "62")
                {
                    EnableDisableCWCutOffFields("62");
                }
                else if (eventArgs.Item.Value.ToString() == "3")
                {
                    EnableDisableCWCutOffFields("3");
                }
                else
                {
                    EnableDisableCWCutOffFields("100");
                }

            }

        }

        /// <summary>
        /// Enables both direction items when the code is in the fixed list or GetNOCVariableState
        /// accepts it, which happens only on device type 70. Otherwise both are disabled. For
        /// example, 5 enables them on any device, 76 enables them only on type 70, and 20 disables
        /// them everywhere.
        /// </summary>
        private void EnableDisableDirectionControl(int value)
        {
            bool result = false;
            result = GetNOCVariableState(value);

            if (
                value == 0 ||
                value == 5 ||
                value == 62 ||
                value == 16 ||
                value == 23 ||
                value == 26 ||
                value == 29 ||
                value == 91 ||
                value == 73 ||
                value == 74 ||
                value == 75 ||
                value == 78 ||
                value == 79 ||
                value == 81 ||
                value == 205 || result)
            {
                _DeviceWidget.EnableItem("PrimaryMAODirection");
                _DeviceWidget.EnableItem("SecondaryMAODirection");
            }
            else
            {
                _DeviceWidget.DisableItem("PrimaryMAODirection");
                _DeviceWidget.DisableItem("SecondaryMAODirection");
            }
        }

        /// <summary>
        /// Shows exactly one of the four process-variable cutoffs for "0", "5", "62" or "3", and
        /// relabels it using the ProcessVariableCutoff format. Any other value hides all four, and
        /// the value "100" also switches both outputs back to their regular range fields.
        /// </summary>
        public void EnableDisableCWCutOffFields(string Value)
        {
            if (Value == "0")
            {
                _DeviceWidget.ShowItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("VolumeFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("LowDensityCutoff");
                // The label is the ProcessVariableCutoff format filled with the cutoff item's own
                // resource string. A missing control, or one that is not a TextControl, keeps its
                // label.
                var text = _DeviceWidget.GetControl("MassFlowCutoffForDigitalOutputs") as TextControl;
                if (text != null) text.SetLabelText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVariableCutoff"), _DeviceWidget.Context.ResourceProvider.GetString("MassFlowCutoffForDigitalOutputs")));
            }
            else if (Value == "5")
            {
                _DeviceWidget.ShowItem("VolumeFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("LowDensityCutoff");
                var text = _DeviceWidget.GetControl("VolumeFlowCutoffForDigitalOutputs") as TextControl;
                if (text != null) text.SetLabelText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVariableCutoff"), _DeviceWidget.Context.ResourceProvider.GetString("VolumeFlowCutoffForDigitalOutputs")));
            }
            else if (Value == "62")
            {
                _DeviceWidget.ShowItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("VolumeFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("LowDensityCutoff");
                var text = _DeviceWidget.GetControl("GSVFlowCutOff") as TextControl;
                if (text != null) text.SetLabelText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVariableCutoff"), _DeviceWidget.Context.ResourceProvider.GetString("GSVFlowCutOff")));
            }
            else if (Value == "3")
            {
                _DeviceWidget.ShowItem("LowDensityCutoff");
                _DeviceWidget.HideItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("VolumeFlowCutoffForDigitalOutputs");
                var text = _DeviceWidget.GetControl("LowDensityCutoff") as TextControl;
                if (text != null) text.SetLabelText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVariableCutoff"), _DeviceWidget.Context.ResourceProvider.GetString("LowDensityCutoff")));
            }
            else
            {
                // AfterReadItems passes raw codes, so a code such as "48" lands here and hides all
                // cutoffs without undoing the _temp field swap that the caller has just made.
                _DeviceWidget.HideItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("VolumeFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("LowDensityCutoff");

                if (Value == "100")
                {
                _DeviceWidget.ShowOrHideItems(true, "SecondaryVariableAt4mA", "SecondaryVariableAt20mA", "FlowCutoffForSecondaryMaOutput");
                _DeviceWidget.ShowOrHideItems(false, "SecondaryVariableAt4mA_temp", "SecondaryVariableAt20mA_temp", "FlowCutoffForSecondaryMaOutput_temp");


                _DeviceWidget.ShowOrHideItems(true, "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "FlowCutoffForPrimaryMaOutput");
                _DeviceWidget.ShowOrHideItems(false, "PrimaryVariableAt4mA_temp", "PrimaryVariableAt20mA_temp", "FlowCutoffForPrimaryMaOutput_temp");
                }

            }


        }


        /// <summary>
        /// Copies the low and high sensor density limits and the density minimum range into the CM
        /// fixed items as strings. Nothing is written unless all three items exist and hold values.
        /// For example, a null HighDensityLimitOfSensor value leaves all three CM items unchanged.
        /// </summary>
        public void setCMFixedUnit()
        {
            var lowLimit = _DeviceWidget.GetItemValue("LowDensityLimitOfSensor");
            var highLimit = _DeviceWidget.GetItemValue("HighDensityLimitOfSensor");
            var minVal = _DeviceWidget.GetItemValue("DensityMinimumRange");

            if (lowLimit != null && highLimit != null && minVal != null)
            {
                if( (lowLimit.Value != null) && (highLimit.Value != null) && (minVal.Value != null))
                {
                    _DeviceWidget.SetValue("CMLowDensityFixedLimitOfSensor", lowLimit.Value.ToString());
                    _DeviceWidget.SetValue("CMHighDensityFixedLimitOfSensor", highLimit.Value.ToString());
                    _DeviceWidget.SetValue("CMDensityFixedMinimumRange", minVal.Value.ToString());
                }
                
            } 
        }

        /// <summary>
        /// Takes DensityMinimumRange from the widget item and falls back to a device read only when
        /// the widget has no such item. An item with a null value leaves the empty string, and a
        /// blank or whitespace result writes nothing.
        /// </summary>
        public void setCMFixedBaumeUnit()
        {
            var dataValue = string.Empty;
            var minVal = _DeviceWidget.GetItemValue("DensityMinimumRange");

            if(minVal == null)
            {
                dataValue = Device.ReadValue<string>("DensityMinimumRange");
            }

            if (minVal != null && minVal.Value != null)
            {
                dataValue = minVal.Value.ToString();
            }
                
            if (!string.IsNullOrWhiteSpace(dataValue))
            {
                _DeviceWidget.SetValue("CMDensityFixedBaumeMinimumRange", dataValue);
            }
            
        }

        /// <summary>
        /// The two conditions are exact complements, so each call either shows or hides the
        /// message. Primary "0" with secondary "251" shows it, and both "0" hide it. A null code
        /// counts as empty and matches neither "4" nor "251".
        /// </summary>
        public void ShowFaultCodeFlashMesage()
        {
            var PrimaryOutputFaultCode = _DeviceWidget.GetValue("PrimaryOutputFaultCode");
            var SecondaryOutputFaultCode = _DeviceWidget.GetValue("SecondaryOutputFaultCode");
            string primaryFaultCode = string.Empty;
            string secondaryFaultCode = string.Empty;

            if (PrimaryOutputFaultCode != null)
            {
                primaryFaultCode = PrimaryOutputFaultCode.ToString();
            }
            if (SecondaryOutputFaultCode != null)
            {
                secondaryFaultCode = SecondaryOutputFaultCode.ToString();
            }
            if ((primaryFaultCode == "4" || primaryFaultCode == "251" || secondaryFaultCode == "4" || secondaryFaultCode == "251"))
            {
                ShowFlashMessage(true);
            }
            if ((primaryFaultCode != "4" && primaryFaultCode != "251" && secondaryFaultCode != "4" && secondaryFaultCode != "251"))
            {
                ShowFlashMessage(false);
            }
        }
        /// <summary>
        /// Resolves the current code to its definition, then the definition's Unit to the unit's
        /// own definition, and enables or disables that unit item. A unit of type FixedUnitDataItem
        /// is always disabled, whatever enable says. A missing item, selection, definition or unit
        /// ends the call without any change.
        /// </summary>
        public void OnRangeValuesChanged(string dataItemName, bool enable)
        {
            EnumDataItem dataItem = _DeviceWidget.GetItem(dataItemName) as EnumDataItem;
            if (dataItem != null && dataItem.CurrentEnumDataValue != null)
            {
                DataItemDefinition dataItemDefinition = Device.GetDataItemDefinition(dataItem.CurrentEnumDataValue.Name);
                if (dataItemDefinition != null && dataItemDefinition.Unit != null)
                {
                    DataItemDefinition unitDefinition = Device.GetDataItemDefinition(dataItemDefinition.Unit);
                    if (unitDefinition != null)
                    {
                        if (unitDefinition.TypeOf == "FixedUnitDataItem")
                        {
                            enable = false;
                        }
                        EnableDisablecontrol(unitDefinition.Name, enable);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only when the changed item is the unit item of the definition selected by
        /// dataItemName. A hot change of that unit disables the ranges named by dataItemUnitName,
        /// and a non-hot change enables them. The "…Unit" keys map to the 4 mA and 20 mA fields
        /// only, so the cutoff is not affected.
        /// </summary>
        public void OnUnitChanged(string dataItemName, string dataItemUnitName, DataItemEventArgs eventAgrs)
        {
            EnumDataItem dataItem = _DeviceWidget.GetItem(dataItemName) as EnumDataItem;
            if (dataItem != null && dataItem.CurrentEnumDataValue != null)
            {
                DataItemDefinition dataItemDefinition = Device.GetDataItemDefinition(dataItem.CurrentEnumDataValue.Name);
                if (dataItemDefinition != null && dataItemDefinition.Unit != null)
                {
                    DataItemDefinition unitDefinition = Device.GetDataItemDefinition(dataItemDefinition.Unit);
                    if (unitDefinition != null && eventAgrs.Item.Name == unitDefinition.Name)
                    {
                        if (eventAgrs.Item.IsHot)
                        {
                            EnableDisableRangaValues(dataItemUnitName, false);
                        }
                        else
                        {
                            EnableDisableRangaValues(dataItemUnitName, true);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Runs after a read completes. It sets the configuration wizard buttons for many device
        /// and screen combinations, swaps regular and _temp range fields, chooses cutoff fields and
        /// sets the secondary group state. For "Not IsHart" devices it also adds the P and S
        /// dynamic groups. It then handles fault-code dependents, NaN cutoffs, valve groups and
        /// several device-specific values.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            var primaryMatype = string.Empty;
            var secondaryMatype = string.Empty;
            var outputchannelD = string.Empty;

            // The three channel type assignments are read from the device each time, whatever
            // items this read contained.
            primaryMatype = Device.ReadValue<string>("OutputChannelBTypeAssignment");
            secondaryMatype = Device.ReadValue<string>("OutputChannelCTypeAssignment");
            outputchannelD = Device.ReadValue<string>("OutputChannelDTypeAssignment");

            // On the MA2 screen, types 70 and 71 need channels C and D both "6", type 78 needs
            // channel B "6", and types 57 and 59 need nothing more. All four cases still need all
            // three channel values non-blank.
            if (!string.IsNullOrWhiteSpace(secondaryMatype))
            {
                if (!string.IsNullOrWhiteSpace(outputchannelD) && !string.IsNullOrWhiteSpace(primaryMatype))
                {
                    if (((Device.Identity.DeviceTypeCode == 71) && (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget") && (secondaryMatype.ToString() == "6" && outputchannelD.ToString() == "6")) ||
                        ((Device.Identity.DeviceTypeCode == 70) && (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget") && (secondaryMatype.ToString() == "6" && outputchannelD.ToString() == "6")) ||
                        ((Device.Identity.DeviceTypeCode == 78) && (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget") && (primaryMatype.ToString() == "6")) ||
                        (((Device.Identity.DeviceTypeCode == 57) || (Device.Identity.DeviceTypeCode == 59)) && (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget")))
                    {
                        ApplyWizardButtonState();
                    }
                }
            }
            // MA1 screen on device types 70 and 71 with channels B, C and D all "6".
            if (!string.IsNullOrWhiteSpace(primaryMatype))
            {
                if (!string.IsNullOrWhiteSpace(secondaryMatype))
                {
                    if (!string.IsNullOrWhiteSpace(outputchannelD))
                    {
                        if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71)
                        {
                            if (_DeviceWidget.Name == "ConfigIOMA1ScreenWidget" && primaryMatype.ToString() == "6" && secondaryMatype.ToString() == "6" && outputchannelD.ToString() == "6")
                            {
                                ApplyWizardButtonState();
                            }
                        }
                    }
                }
            }

            // MA1 screen on device types 70, 71 or 76 when none of channels B, C and D is
            // licensed.
            if ((Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 76) && (_DeviceWidget.Name == "ConfigIOMA1ScreenWidget" && (!Device.IsFeatureSetMatch("IsChannelBLicensed") && !Device.IsFeatureSetMatch("IsChannelCLicensed") && !Device.IsFeatureSetMatch("IsChannelDLicensed"))))
            {
                ApplyWizardButtonState();
            }
            // MA2 screen on device types 70, 71 or 78 when channels C and D are unlicensed and
            // channel B is neither a secondary frequency output nor a discrete output.
            if ((Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 78) && (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget" && (!Device.IsFeatureSetMatch("IsChannelCLicensed") && !Device.IsFeatureSetMatch("IsChannelDLicensed")
               && !Device.IsFeatureSetMatch("IsChannelBSecondaryFrequencyOutput") && !Device.IsFeatureSetMatch("IsChannelBDiscreteOutput"))))
            {
                ApplyWizardButtonState();
            }

            // Device type 23 on the MA2 screen when channel B is neither a frequency nor a
            // discrete output.
            if (Device.Identity.DeviceTypeCode == 23 && (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget" && !Device.IsFeatureEnabled("ChannelBFrequency") && !Device.IsFeatureEnabled("ChannelBDiscreteOutput")))
            {
                ApplyWizardButtonState();
            }

            // Device type 75 with any non-blank channel B value. Device type 82 qualifies only
            // with a channel A primary mA output, no channel B secondary output, and channel B
            // "6".
            if (!string.IsNullOrWhiteSpace(primaryMatype))
            {
                if (Device.Identity.DeviceTypeCode == 75 || (Device.Identity.DeviceTypeCode == 82 && Device.IsFeatureEnabled("ChannelAPrimarymAOutput") && !Device.IsFeatureEnabled("ChannelBSecondaryOutput") && primaryMatype.ToString() == "6"))
                {
                    ApplyWizardButtonState();
                }
            }
            if (Device.Identity.DeviceTypeCode == 75 || (Device.Identity.DeviceTypeCode == 82 && Device.IsFeatureEnabled("ChannelBSecondaryOutput") && Device.IsFeatureEnabled("IsChannelBLicensed")))
            {
                // The inner test parses as type 75, or (type 82 and the MA2 screen), or channel B
                // not matching IsChannelBLicensed. Type 75 therefore always applies the button
                // state twice in this method: once above and once here.
                if(Device.Identity.DeviceTypeCode == 75 || ((Device.Identity.DeviceTypeCode == 82) && (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget") || !Device.IsFeatureSetMatch("IsChannelBLicensed")))
                ApplyWizardButtonState();
            }

            // Device type 76 on either mA screen with channel B "6".
            if (!string.IsNullOrWhiteSpace(primaryMatype) && Device.Identity.DeviceTypeCode == 76)
            {
                if (_DeviceWidget.Name == "ConfigIOMA2ScreenWidget" || _DeviceWidget.Name == "ConfigIOMA1ScreenWidget")
                {
                    if (primaryMatype.ToString() == "6")
                    {
                        ApplyWizardButtonState();
                    }
                }
            }

            if(Device.Identity.DeviceTypeCode == 76 && _DeviceWidget.Name == "ConfigIOMA2ScreenWidget" && Device.IsFeatureEnabled("ChannelAPrimarymAOutput"))
            {
                ApplyWizardButtonState();
            }

            // Primary codes "1", "48" and "55" show the _temp range and cutoff fields in place of
            // the regular ones, and any other code shows the regular fields. A missing item or
            // null value changes neither set.
            var primaryMAOVariableCode = _DeviceWidget.GetItem("PrimaryMAOVariableCode") as EnumDataItem;
            if (primaryMAOVariableCode != null && primaryMAOVariableCode.Value != null)
            {
                if ((primaryMAOVariableCode.Value.ToString() == "1" || primaryMAOVariableCode.Value.ToString() == "48" || primaryMAOVariableCode.Value.ToString() == "55"))
                {
                    _DeviceWidget.ShowOrHideItems(false, "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "FlowCutoffForPrimaryMaOutput");
                    _DeviceWidget.ShowOrHideItems(true, "PrimaryVariableAt4mA_temp", "PrimaryVariableAt20mA_temp", "FlowCutoffForPrimaryMaOutput_temp");
                }
                else
                {
                    _DeviceWidget.ShowOrHideItems(true, "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "FlowCutoffForPrimaryMaOutput");
                    _DeviceWidget.ShowOrHideItems(false, "PrimaryVariableAt4mA_temp", "PrimaryVariableAt20mA_temp", "FlowCutoffForPrimaryMaOutput_temp");
                }
            }
            if (primaryMAOVariableCode != null && primaryMAOVariableCode.Value != null)
            {
                // The primary code's cutoff choice comes first, and the secondary call below can
                // override it. For example, primary "0" shows the mass cutoff, then secondary "5"
                // hides it and shows the volume cutoff.
                EnableDisableCWCutOffFields(primaryMAOVariableCode.Value.ToString());
                if (Device.Identity.DeviceTypeCode == 61)
                {
                    // Only device type 61: code 208 shows DEN_VelocityCutoff, and any other code
                    // hides it.
                    if (Convert.ToInt16(primaryMAOVariableCode.Value) == 208)
                    {
                        _DeviceWidget.ShowItem("DEN_VelocityCutoff");
                    }
                    else
                    {
                        _DeviceWidget.HideItem("DEN_VelocityCutoff");
                    }
                }

            }
            // A primary code item with no value resets the cutoffs through "100". A missing item
            // does not.
            if (primaryMAOVariableCode != null && primaryMAOVariableCode.Value == null)
                EnableDisableCWCutOffFields("100");

            var secondaryMAOVariableCode = _DeviceWidget.GetItem("SecondaryVariableCodeHART") as EnumDataItem;
            if (secondaryMAOVariableCode != null && secondaryMAOVariableCode.Value != null)
            {
                if (secondaryMAOVariableCode.Value.ToString() == "1" || secondaryMAOVariableCode.Value.ToString() == "48" || secondaryMAOVariableCode.Value.ToString() == "55")
                {
                    _DeviceWidget.ShowOrHideItems(false, "SecondaryVariableAt4mA", "SecondaryVariableAt20mA", "FlowCutoffForSecondaryMaOutput");
                    _DeviceWidget.ShowOrHideItems(true, "SecondaryVariableAt4mA_temp", "SecondaryVariableAt20mA_temp", "FlowCutoffForSecondaryMaOutput_temp");
                }
                else
                {
                    _DeviceWidget.ShowOrHideItems(true, "SecondaryVariableAt4mA", "SecondaryVariableAt20mA", "FlowCutoffForSecondaryMaOutput");
                    _DeviceWidget.ShowOrHideItems(false, "SecondaryVariableAt4mA_temp", "SecondaryVariableAt20mA_temp", "FlowCutoffForSecondaryMaOutput_temp");
                }
            }
            // Runs after the primary call, so when both codes have values, the secondary code
            // decides which cutoff stays visible.
            if (secondaryMAOVariableCode != null && secondaryMAOVariableCode.Value != null)
            {
                EnableDisableCWCutOffFields(secondaryMAOVariableCode.Value.ToString());
                if (Device.Identity.DeviceTypeCode == 61)
                {
                    if (Convert.ToInt16(secondaryMAOVariableCode.Value) == 208)
                    {
                        _DeviceWidget.ShowItem("DEN_VelocityCutoff_Secondary");
                    }
                    else
                    {
                        _DeviceWidget.HideItem("DEN_VelocityCutoff_Secondary");
                    }
                }

            }
            if (secondaryMAOVariableCode != null && secondaryMAOVariableCode.Value == null)
                EnableDisableCWCutOffFields("100");

            // Computed before the HART check. Besides setting the SV groups, its true result, or
            // device type 65 or 38, gates the secondary range and group handling below.
            var isDynamicGroup = EnableDisableMAOutput2Group();

            ShowFaultCodeFlashMesage();
            // Primary range fields and the primary unit are re-enabled after every read.
            // OnRangeValuesChanged then disables the unit item again when it is a
            // FixedUnitDataItem.
            EnableDisableRangaValues("PrimaryMAOVariableCode", true);
            EnableDisableRangaValues("PrimaryMAOVariableCodeUnit", true);
            OnRangeValuesChanged("PrimaryMAOVariableCode", true);

            if (Device.IsFeatureSetMatch("Not IsHart"))
            {
                if (Device.Identity.DeviceTypeCode != 57 && Device.Identity.DeviceTypeCode != 59)
                {


                    // Device types 57 and 59 skip the primary P group and cutoff handling
                    // entirely.
                    if ((eventArgs.ItemValueResultCollection.Contains("PrimaryMAOVariableCode")))
                    {
                        EnableDisableGroupByDependent("PrimaryMAOVariableCode", true);
                        if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value != null)
                        {
                            // These primary codes enable FlowCutoffForPrimaryMaOutput, and any
                            // other code disables it. The device-type block below can enable it
                            // again.
                            if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "0" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "5" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "62" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "91" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "16" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "73" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "74" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "75" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "78" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "79" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "81" ||
                                eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "205"
                                )
                            {
                                _DeviceWidget.EnableItem("FlowCutoffForPrimaryMaOutput");
                            }
                            else
                            {
                                _DeviceWidget.DisableItem("FlowCutoffForPrimaryMaOutput");
                            }
                            // On these device types, codes 23, 26 and 29 or a NOC code (type 70
                            // only) also enable the cutoff, and the direction items are updated
                            // from the code.
                            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 75 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
                            {
                                isNOCPrimaryVariable = GetNOCVariableState(Convert.ToInt16(eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value));
                                if ((eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "26" || eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "23" || eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "29" || isNOCPrimaryVariable))
                                {
                                    _DeviceWidget.EnableItem("FlowCutoffForPrimaryMaOutput");
                                }

                                EnableDisableDirectionControl(Convert.ToInt16(eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value));
                            }
                           

                            // For example, code 62 gives "P62". currentDynamicGroup is assigned
                            // before the element lookup, so it names the new group even when the
                            // definition has no element by that name.
                            var dynamicsGroup = "P" + eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value;
                            IProLinkContainerControl control = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                            if (control != null)
                            {
                                IProLinkContainerControl layout = control.ControlList["Layout"] as IProLinkContainerControl;
                                if (layout != null)
                                {
                                    if (currentDynamicGroup != null && dynamicsGroup != currentDynamicGroup)
                                    {
                                        layout.RemoveControl(currentDynamicGroup);
                                        layout.ControlList.Remove(currentDynamicGroup);
                                    }

                                    IProLinkControl proLinkControl = layout as IProLinkControl;
                                    if (!layout.ControlList.Contains(dynamicsGroup))
                                    {
                                        currentDynamicGroup = dynamicsGroup;
                                        var element = proLinkControl.Definition.GetElement(dynamicsGroup) as ProLink.Core.ControlDefinition;
                                        if (element != null)
                                        {
                                            layout.AddControl(element);
                                            SetSensorLimits(element);
                                        }

                                    }
                                }
                                // The CM setters run only inside the outer Layout check, so a
                                // widget without that control skips them here.
                                if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == CMDensityFixedUnit)
                                {
                                    setCMFixedUnit();
                                }

                                if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == CMDensityFixedBaumeUnit)
                                {
                                    setCMFixedBaumeUnit();
                                }
                            }
                        }
                        
                        

                    }
                }

                // The same Gas/Liquid swap as in AfterSubscribe, applied to the primary group
                // after it has been added.
                if (currentDynamicGroup != null)
                {
                    if (currentDynamicGroup == "P5" && Device.IsFeatureEnabled("Gas"))
                    {
                        var dynamicsGroup = "P62";
                        UpdateSensorLimitGroups(dynamicsGroup, currentDynamicGroup);
                    }
                    else if (currentDynamicGroup == "P62" && Device.IsFeatureEnabled("Liquid"))
                    {
                        var dynamicsGroup = "P5";
                        UpdateSensorLimitGroups(dynamicsGroup, currentDynamicGroup);
                    }
                }
                if (isDynamicGroup || Device.Identity.DeviceTypeCode == 65 || Device.Identity.DeviceTypeCode == 38)
                {
                    // Secondary range fields are re-enabled first, then OnRangeValuesChanged
                    // disables a fixed secondary unit again.
                    EnableDisableRangaValues("SecondaryVariableCodeHART", true);
                    EnableDisableRangaValues("SecondaryVariableCodeHARTUnit", true);
                    OnRangeValuesChanged("SecondaryVariableCodeHART", true);


                    if (eventArgs.ItemValueResultCollection.Contains("SecondaryVariableCodeHART"))
                    {
                        EnableDisableGroupByDependent("SecondaryVariableCodeHART", true);
                        if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value != null)
                        {
                            var dynamicsGroup = "S" + eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value;

                            // These secondary codes enable FlowCutoffForSecondaryMaOutput, and any
                            // other code disables it. The device-type block below can change it
                            // again.
                            if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "0" ||
                                eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "5" ||
                                eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "62" ||
                                eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "20" ||
                                eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "23"
                                )
                            {
                                _DeviceWidget.EnableItem("FlowCutoffForSecondaryMaOutput");
                            }
                            else
                            {
                                _DeviceWidget.DisableItem("FlowCutoffForSecondaryMaOutput");
                            }

                            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 73 || Device.Identity.DeviceTypeCode == 75  || Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 82)
                            {
                                isNOCSecondaryVariable = GetNOCVariableState(Convert.ToInt16(eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value));
                                if ((eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "26" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "16" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "29" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "73" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "74" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "75" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "78" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "79" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "81" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "205" || isNOCSecondaryVariable))
                                {
                                    _DeviceWidget.EnableItem("FlowCutoffForSecondaryMaOutput");
                                }
                                // Runs after the enable list, so on these device types code 20
                                // ends disabled even though the first list enabled it. Code 228
                                // also ends disabled.
                                if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "20" || eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == "228")
                                {
                                    _DeviceWidget.DisableItem("FlowCutoffForSecondaryMaOutput");
                                }
                                EnableDisableDirectionControl(Convert.ToInt16(eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value));
                            }

                            IProLinkContainerControl control = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                            if (control != null)
                            {
                                IProLinkContainerControl layout = control.ControlList["Layout"] as IProLinkContainerControl;
                                if (layout != null)
                                {
                                    if (secondarycurrentDynamicGroup != null && dynamicsGroup != secondarycurrentDynamicGroup)
                                    {
                                        layout.RemoveControl(secondarycurrentDynamicGroup);
                                        layout.ControlList.Remove(secondarycurrentDynamicGroup);
                                    }

                                    IProLinkControl proLinkControl = layout as IProLinkControl;
                                    if (!layout.ControlList.Contains(dynamicsGroup))
                                    {
                                        // secondarycurrentDynamicGroup is set as soon as the name
                                        // is absent from ControlList, before the element is
                                        // fetched.
                                        secondarycurrentDynamicGroup = dynamicsGroup;
                                        var element = proLinkControl.Definition.GetElement(dynamicsGroup) as ProLink.Core.ControlDefinition;
                                        layout.AddControl(element);
                                        SetSensorLimits(element);
                                    }
                                    // Unlike the primary path, these CM setters sit inside the
                                    // inner layout check.
                                    if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == CMDensityFixedUnit)
                                    {
                                        setCMFixedUnit();
                                    }

                                    if (eventArgs.ItemValueResultCollection["SecondaryVariableCodeHART"].Value.ToString() == CMDensityFixedBaumeUnit)
                                    {
                                        setCMFixedBaumeUnit();
                                    }
                                }
                            }
                        }
                        

                    }
                }
            }

            // Swaps S5 and S62 by the Gas/Liquid features, under the same gate as the secondary
            // handling above.
            if (Device.IsFeatureSetMatch("Not IsHart") && secondarycurrentDynamicGroup != null)
            {
                if (isDynamicGroup || Device.Identity.DeviceTypeCode == 65 || Device.Identity.DeviceTypeCode == 38)
                {
                    if (secondarycurrentDynamicGroup == "S5" && Device.IsFeatureEnabled("Gas"))
                    {
                        var dynamicsGroup = "S62";
                        UpdateSensorLimitGroups(dynamicsGroup, secondarycurrentDynamicGroup);
                    }
                    else if (secondarycurrentDynamicGroup == "S62" && Device.IsFeatureEnabled("Liquid"))
                    {
                        var dynamicsGroup = "S5";
                        UpdateSensorLimitGroups(dynamicsGroup, secondarycurrentDynamicGroup);
                    }
                }
            }

            if (eventArgs.ItemValueResultCollection.Contains("PrimaryOutputFaultCode"))
            {
                // Shows or hides PrimaryMaOutputFaultSetting according to the fault code. On
                // device type 75, fault code 1 also disables that setting.
                HideShowDependent("PrimaryOutputFaultCode");

                if (Device.Identity.DeviceTypeCode == 75)
                {
                    var faultCode = 0;
                    // An unparsable or null value leaves faultCode at 0, so the setting stays
                    // enabled. Only 1 disables it.
                    int.TryParse(Convert.ToString(eventArgs.ItemValueResultCollection["PrimaryOutputFaultCode"].Value), out faultCode);
                    DataItem primaryMAOFaultCode = _DeviceWidget.GetItem("PrimaryMaOutputFaultSetting");
                    if (primaryMAOFaultCode != null)
                    {
                        primaryMAOFaultCode.Enabled = faultCode == 1 ? false : true;
                    } 
                }
            }

            if (eventArgs.ItemValueResultCollection.Contains("SecondaryOutputFaultCode"))
            {
                // Secondary mirror of the primary fault handling, with the same device type 75
                // rule applied to SecondaryMaOutputFaultSetting.
                HideShowDependent("SecondaryOutputFaultCode");

                if (Device.Identity.DeviceTypeCode == 75)
                {
                    var faultCode = 0;
                    int.TryParse(Convert.ToString(eventArgs.ItemValueResultCollection["SecondaryOutputFaultCode"].Value), out faultCode);
                    DataItem secondaryMAOFaultCode = _DeviceWidget.GetItem("SecondaryMaOutputFaultSetting");
                    if (secondaryMAOFaultCode != null)
                    {
                        secondaryMAOFaultCode.Enabled = faultCode == 1 ? false : true;
                    }
                }
            }

            // Each cutoff present in this read is passed on so a NaN value disables its field,
            // with special handling for device type 21.
            if (eventArgs.ItemValueResultCollection.Contains("FlowCutoffForPrimaryMaOutput"))
            {
                EnableDisableFlowCutOff(eventArgs.ItemValueResultCollection["FlowCutoffForPrimaryMaOutput"]);
            }
            if (eventArgs.ItemValueResultCollection.Contains("FlowCutoffForSecondaryMaOutput"))
            {
                EnableDisableFlowCutOff(eventArgs.ItemValueResultCollection["FlowCutoffForSecondaryMaOutput"]);
            }
            // These three run after every read, whatever the feature set or device type.
            EnableAnalogValveControls();
            EnableDisablePCFControl();
            EnableDisableItemfor2200S();

            // Device type 58 fills the level-shifted item from the fault setting through
            // Convert_To_4_20, formatted to six decimals. EnableorDisableValueChanged fills the
            // fault setting from the level-shifted item.
            if (Device.Identity.DeviceTypeCode == 58)
            {
                ConvertValue4_12_20 objConvert = new ConvertValue4_12_20();
                double num = _DeviceWidget.GetValue<double>("PrimaryMaOutputFaultSetting");
                string formatted = string.Format("{0:0.000000}", (objConvert.Convert_To_4_20(num)));
                _DeviceWidget.SetValue("Level_Shifted_4_20mASetOutputTo", formatted);
            }

            if (Device.Identity.DeviceTypeCode == 52 && Device.IsFeatureEnabled("IsHart"))
            {
                // Device type 52 in HART mode: added damping on the primary output is set to 0
                // after each read.
                _DeviceWidget.SetValue("AddedDampingOnPrimaryMaOutput", 0);
            }
            if (Device.Identity.DeviceTypeCode == 7)
            {
                // Device type 7 runs this last, so the primary cutoff ends disabled whatever the
                // earlier rules decided.
                _DeviceWidget.DisableItem("FlowCutoffForPrimaryMaOutput");
            }

        }

        /// <summary>
        /// Finds the "Task2ConfigureIOWizard" widget in the device context and, when its Widget is
        /// a WizardWidget, calls SetButtonState(true, false, true). A missing widget or a different
        /// widget type is ignored.
        /// </summary>
        private void ApplyWizardButtonState()
        {
            IDeviceWidget widget = Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (widget != null)
            {
                var WizardWidget = widget.Widget as WizardWidget;
                if (WizardWidget != null)
                {
                    WizardWidget.SetButtonState(true, false, true);
                }
            }
        }


        /// <summary>
        /// Walks the direct children of a group definition and passes the widget item of the same
        /// name to AssignValue. A null definition, or a child with no matching item, changes
        /// nothing.
        /// </summary>
        public void SetSensorLimits(ControlDefinition controlDefinition)
        {
            if (controlDefinition != null)
            {
                foreach (ElementDefinition element in controlDefinition.Children)
                {
                    DataItem item = _DeviceWidget.GetItem(element.Name);
                    AssignValue(item);
                }
            }
        }

        /// <summary>
        /// Device type 58 only. Copies the Value stored on the widget's definition into
        /// MAMeasurementPoint and applies the same show/hide layout as a measurement point change:
        /// "0" shows both items, "1" hides the level-shifted item, and "2" hides the fault setting.
        /// </summary>
        public void EnableDisableItemfor2200S()
        {
            if (Device.Identity.DeviceTypeCode == 58)
            {
                _DeviceWidget.SetValue("MAMeasurementPoint", _DeviceWidget.Definition.Value);
                if (_DeviceWidget.Definition.Value == "0")
                {
                    _DeviceWidget.ShowItem("Level_Shifted_4_20mASetOutputTo");
                    _DeviceWidget.ShowItem("PrimaryMaOutputFaultSetting");
                }
                else if (_DeviceWidget.Definition.Value == "1")
                {
                    _DeviceWidget.HideItem("Level_Shifted_4_20mASetOutputTo");
                    _DeviceWidget.ShowItem("PrimaryMaOutputFaultSetting");
                }
                else if (_DeviceWidget.Definition.Value == "2")
                {
                    _DeviceWidget.HideItem("PrimaryMaOutputFaultSetting");
                    _DeviceWidget.ShowItem("Level_Shifted_4_20mASetOutputTo");
                }
            }
        }

        /// <summary>
        /// Enables the VolveControlOptions and AnalogValve groups only when the primary code is 110
        /// or 111, the Batcher feature is on, and the device type is not 57 or 59. Otherwise both
        /// groups are disabled. A null code converts to 0 and so disables them.
        /// </summary>
        private void EnableAnalogValveControls()
        {
            int valveOneBatchControl = 110;
            int valveTwoBatchControl = 111;
            var primaryMAOVariableCode = _DeviceWidget.GetItem("PrimaryMAOVariableCode");
            if (primaryMAOVariableCode != null)
            {
                if (((Convert.ToInt32(primaryMAOVariableCode.Value) == valveOneBatchControl) || (Convert.ToInt32(primaryMAOVariableCode.Value) == valveTwoBatchControl)) && (Device.IsFeatureEnabled("Batcher")) && (Device.Identity.DeviceTypeCode != 57 && Device.Identity.DeviceTypeCode != 59))
                {
                    _DeviceWidget.EnableOrDisableGroups(true, "VolveControlOptions", "AnalogValve");
                }
                else
                {
                    _DeviceWidget.EnableOrDisableGroups(false, "VolveControlOptions", "AnalogValve");
                }
                // Device types 37 and 57 over Modbus: AnalogValveSetPoint follows
                // Enable3PositionAnalogValve.
                if ((Device.Identity.DeviceTypeCode == 37) || (Device.Identity.DeviceTypeCode == 57))
                {
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        _DeviceWidget.EnableOrDisableItems(_DeviceWidget.GetValue<bool>("Enable3PositionAnalogValve"), "AnalogValveSetPoint");
                    }
                }
            }
        }

        /// <summary>
        /// Shows the valve groups on every device type except 57 and 59, which hide them.
        /// EnableAnalogValveControls separately decides whether they are enabled.
        /// </summary>
        private void EnableDisablePCFControl()
        {
            if (Device.Identity.DeviceTypeCode != 57 && Device.Identity.DeviceTypeCode != 59)
            {
                _DeviceWidget.ShowOrHideGroups(true, "VolveControlOptions", "AnalogValve");
            }
            else
            {
                _DeviceWidget.ShowOrHideGroups(false, "VolveControlOptions", "AnalogValve");
            }
        }

        /// <summary>
        /// true makes the AnalogOutputFlashMessage status control visible and sets its
        /// AnalogOutputFlashMessageEnabled status, and false only hides it. A missing control, or
        /// one that is not an IProLinkStatusControl, is ignored.
        /// </summary>
        private void ShowFlashMessage(bool show)
        {

            if (show == true)
            {
                var flashControl = _DeviceWidget.GetControl("AnalogOutputFlashMessage") as IProLinkStatusControl;
                if (flashControl != null)
                {
                    flashControl.Visible = true;
                    flashControl.SetStatus("AnalogOutputFlashMessageEnabled");
                }
            }
            else
            {
                var flashControl = _DeviceWidget.GetControl("AnalogOutputFlashMessage") as IProLinkStatusControl;
                if (flashControl != null)
                {
                    flashControl.Visible = false;
                }
            }
        }
        /// <summary>
        /// Maps a channel key to its fields. The code keys cover the 4 mA, 20 mA and cutoff items,
        /// and the "…Unit" keys cover only the 4 mA and 20 mA items. An unknown key changes
        /// nothing.
        /// </summary>
        private void EnableDisableRangaValues(string channelType, bool enable)
        {
            string[] values = null;

            if (channelType == "PrimaryMAOVariableCode")
            {
                values = new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "FlowCutoffForPrimaryMaOutput" };
            }
            else if (channelType == "SecondaryVariableCodeHART")
            {
                values = new string[] { "SecondaryVariableAt4mA", "SecondaryVariableAt20mA", "FlowCutoffForSecondaryMaOutput" };
            }
            else if (channelType == "PrimaryMAOVariableCodeUnit")
            {
                values = new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA" };
            }
            else if (channelType == "SecondaryVariableCodeHARTUnit")
            {
                values = new string[] { "SecondaryVariableAt4mA", "SecondaryVariableAt20mA" };
            }

            if (values != null)
            {
                foreach (var val in values)
                {
                    EnableDisablecontrol(val, enable);
                }
            }
        }

        /// <summary>
        /// Sets Enabled on the named widget item, except for ActiveCurveUnitCode, which this path
        /// never changes. A missing item is skipped.
        /// </summary>
        private void EnableDisablecontrol(string itemName, bool enable)
        {
            DataItem dataItem = _DeviceWidget.GetItem(itemName);
            if (dataItem != null && itemName != "ActiveCurveUnitCode")
            {
                dataItem.Enabled = enable;
            }
        }

        /// <summary>
        /// For a non-null cutoff value: on device type 21, a secondary code of "3" sets the
        /// secondary cutoff to "NaN", and the secondary cutoff is disabled in every case. On other
        /// devices, the item is disabled only when its value converts to NaN.
        /// </summary>
        private void EnableDisableFlowCutOff(ItemValueResult result)
        {
            if ((result != null) && (result.Value != null))
            {
                _DeviceWidget.GetItem(result.Name);
                if (Device.Identity.DeviceTypeCode == 21)
                {
                    string flow = _DeviceWidget.GetValue<string>("SecondaryVariableCodeHART");
                    if (!string.IsNullOrWhiteSpace(flow) && flow == "3")
                    {
                        _DeviceWidget.SetValue("FlowCutoffForSecondaryMaOutput", "NaN");
                    }
                    _DeviceWidget.DisableItem("FlowCutoffForSecondaryMaOutput");
                }
                else
                {
                    if (double.IsNaN(Convert.ToDouble(result.Value)))
                        _DeviceWidget.DisableItem(result.Name);
                }
            }
        }
        /// <summary>
        /// Passes the fault code item, the values 0 and 1, and the matching fault setting item to
        /// ShowOrHideIfValueMatchAny. Names other than the two fault codes do nothing.
        /// </summary>
        private void HideShowDependent(string name)
        {
            int value = _DeviceWidget.GetValue<int>(name);
            if (name == "PrimaryOutputFaultCode")
            {
                _DeviceWidget.ShowOrHideIfValueMatchAny<int>("PrimaryOutputFaultCode", new int[] { 0, 1 }, "PrimaryMaOutputFaultSetting");
            }
            if (name == "SecondaryOutputFaultCode")
            {
                _DeviceWidget.ShowOrHideIfValueMatchAny<int>("SecondaryOutputFaultCode", new int[] { 0, 1 }, "SecondaryMaOutputFaultSetting");
            }
        }
        /// <summary>
        /// The primary code toggles only the FlowCutoffForPrimaryMaOutput item, while the secondary
        /// code toggles the whole SVGroup group. Other names do nothing.
        /// </summary>
        private void EnableDisableGroupByDependent(string name, bool enable)
        {
            switch (name)
            {
                case "PrimaryMAOVariableCode":
                    _DeviceWidget.EnableOrDisableItems(enable, "FlowCutoffForPrimaryMaOutput");
                    break;
                case "SecondaryVariableCodeHART":
                    _DeviceWidget.EnableOrDisableGroups(enable, "SVGroup");
                    break;
            }
        }

        /// <summary>
        /// Replaces the item's value with the NDDA FixedValue when that text parses as a double in
        /// the invariant culture. For example, "1,000.5" gives 1000.5, "1.5e3" gives 1500, and "5-"
        /// gives -5. A missing tag, blank text or unparsable text leaves the value unchanged.
        /// </summary>
        private void AssignValue(DataItem dataItem)
        {
            if (dataItem == null)
            {
                return;
            }

            IFormatProvider cInfo = System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.NumberStyles styles = System.Globalization.NumberStyles.AllowLeadingWhite |
                                                        System.Globalization.NumberStyles.AllowTrailingWhite |
                                                        System.Globalization.NumberStyles.AllowLeadingSign |
                                                        System.Globalization.NumberStyles.AllowTrailingSign |
                                                        System.Globalization.NumberStyles.AllowDecimalPoint |
                                                        System.Globalization.NumberStyles.AllowThousands |
                                                        System.Globalization.NumberStyles.AllowExponent;

            var nddaConfigItem = Device.NDDADeviceConfiguration.GetDataItemTag(dataItem.Name);

            double parsedValue;

            if ((nddaConfigItem != null) && !string.IsNullOrWhiteSpace(nddaConfigItem.FixedValue) && double.TryParse(nddaConfigItem.FixedValue, styles, cInfo, out parsedValue))
            {
                dataItem.Value = parsedValue;
            }
        }
        /// <summary>
        /// In HART mode, adds items to the outgoing write batch. For device types 41, 39 and 37 the
        /// primary code is mirrored into FreqPulseOutputVariableCode. For each fault code in the
        /// batch, the matching fault setting is added with a value chosen from the fault code and
        /// device type.
        /// </summary>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            if (Device.IsFeatureEnabled("IsHart"))
            {
                if (Device.Identity.DeviceTypeCode == 41 || (Device.Identity.DeviceTypeCode == 39) || (Device.Identity.DeviceTypeCode == 37))
                {
                    // The mirror is added only when the batch holds PrimaryMAOVariableCode and
                    // does not already hold FreqPulseOutputVariableCode, so an explicit value in
                    // the batch is kept.
                    if (eventArgs.ItemValueCollection.Contains("PrimaryMAOVariableCode") && (!eventArgs.ItemValueCollection.Contains("FreqPulseOutputVariableCode")))
                    {
                        var newItem = eventArgs.ItemValueCollection["PrimaryMAOVariableCode"];
                        ItemValue item = new ItemValue("FreqPulseOutputVariableCode");
                        item.Value = newItem.Value;
                        eventArgs.ItemValueCollection.Add(item);
                    }
                }

                int PRIMARY_DIR_FW_VALUE = 0;
                int SECONDORY_DIR_REV_VALUE = 1;

                // Maps each fault code item to the fault setting item written with it.
                Dictionary<string, string> faultCodeToFaultSettingLui = new Dictionary<string, string>
                {
                    { "PrimaryOutputFaultCode", "PrimaryMaOutputFaultSetting" },
                    {"SecondaryOutputFaultCode", "SecondaryMaOutputFaultSetting" },
                    { "FrequencyOutputFaultCode", "FrequencyOutputFault" }
                };

                foreach (KeyValuePair<string, string> pair in faultCodeToFaultSettingLui)
                {
                    // A setting is added only when the batch has the fault code but not the
                    // setting. It starts at 0 and is added before the switch sets its value, so a
                    // branch that changes nothing writes 0.
                    if (eventArgs.ItemValueCollection.Contains(pair.Key) && !eventArgs.ItemValueCollection.Contains(pair.Value))
                    {
                        int faultNumber = Convert.ToInt32(eventArgs.ItemValueCollection[pair.Key].Value);
                        var ItemValue = new ItemValue(pair.Value);
                        ItemValue.Value = 0;
                        eventArgs.ItemValueCollection.Add(ItemValue);

                        switch (pair.Key)
                        {
                            case "PrimaryOutputFaultCode":
                            case "SecondaryOutputFaultCode":
                                // Fault code 0 writes 21.0 on device types 58 and 61 and 22.0
                                // elsewhere. The break leaves the switch.
                                if (faultNumber == PRIMARY_DIR_FW_VALUE)
                                {
                                    if (Device.Identity.DeviceTypeCode == 58 || (Device.Identity.DeviceTypeCode == 61))
                                        ItemValue.Value = (float)21.0f;
                                    else
                                        ItemValue.Value = (float)22.0f;
                                    break;
                                }
                                else if (faultNumber == SECONDORY_DIR_REV_VALUE)
                                {
                                    if (Device.Identity.DeviceTypeCode == 38 || (Device.Identity.DeviceTypeCode == 71) || (Device.Identity.DeviceTypeCode == 39) || Device.Identity.DeviceTypeCode == 61)
                                        ItemValue.Value = (float)3.2f;
                                    else if (Device.Identity.DeviceTypeCode == 58)
                                        ItemValue.Value = 11.5f;
                                    else if (Device.Identity.DeviceTypeCode == 75)
                                        ItemValue.Value = (float)3.6f;
                                    else
                                        ItemValue.Value = (float)2.0f;
                                    break;
                                }
                                else
                                {
                                    // Other fault codes copy the widget's current setting value.
                                    // When that item or value is missing, the added setting stays
                                    // 0.
                                    if (faultCodeToFaultSettingLui.ContainsKey(pair.Key) == true)
                                    {

                                        DataItem dataItem = _DeviceWidget.GetItem(faultCodeToFaultSettingLui[pair.Key]);
                                        if ((dataItem != null) && (dataItem.Value != null))
                                        {
                                            ItemValue.Value = dataItem.Value;
                                        }
                                    }
                                }
                                break;
                            case "FrequencyOutputFaultCode":
                                // Only device types 52 and 22 with fault code 0 keep the frequency
                                // setting. The current value is sent unless it is below 10 or
                                // above 15000, in which case 15000 is sent. So 100 stays 100, and
                                // 5 or 20000 becomes 15000.
                                if (Device.Identity.DeviceTypeCode == 52 || (Device.Identity.DeviceTypeCode == 22))
                                {
                                    if (faultNumber == PRIMARY_DIR_FW_VALUE)
                                    {
                                        DataItem dataItem = _DeviceWidget.GetItem(pair.Value);
                                        if ((dataItem != null) && (dataItem.Value != null))
                                        {
                                            var currValue = Convert.ToSingle(dataItem.Value);
                                            ItemValue.Value = currValue;
                                            if (((currValue < 10.0f) || (currValue > 15000.0f)))
                                                ItemValue.Value = 15000.0f;
                                        }
                                        break;
                                    }
                                }
                                // Every other case removes the just-added frequency setting from
                                // the batch, so it is not written.
                                eventArgs.ItemValueCollection.Remove(ItemValue);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only on device type 70 and only for the listed codes. Every other device
        /// type returns false for any code. AfterReadItems stores the result in the NOC flags, and
        /// EnableDisableDirectionControl uses it as an extra condition for enabling the direction
        /// items.
        /// </summary>
        public bool GetNOCVariableState(int value)
        {
            bool result = false;

            if (Device.Identity.DeviceTypeCode == 70)
            {
                if (value == 76
                    || value == 77
                    || value == 80
                    || value == 82
                    || value == 83
                    || value == 84
                    || value == 85
                    || value == 86
                    || value == 87
                    || value == 88
                    || value == 89
                    || value == 90
                    || value == 186
                    || value == 192
                    || value == 195)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// When the changed item is either variable code and its value is "32", disables
        /// ActiveCurveUnitCode and CurveNConcUnitsCode. Other values leave them unchanged, so they
        /// are not enabled again here.
        /// </summary>
        private void DisableActiveCMUnit(DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item != null && eventArgs.Item.Name != null)
            {
                if (eventArgs.Item.Name == "PrimaryMAOVariableCode" || eventArgs.Item.Name == "SecondaryVariableCodeHART")
                {
                    if (eventArgs.Item.Value != null && eventArgs.Item.Value.ToString() == "32")
                    {
                        _DeviceWidget.DisableItem("ActiveCurveUnitCode");
                        _DeviceWidget.DisableItem("CurveNConcUnitsCode");
                    }
                }
            }
        }
    }

}
