/*
 * Drives an analog output configuration widget from device reads, device value changes and user
 * edits, centred on the primary variable code. When a variable code changes, the unit of the
 * selected code is copied onto the 4 mA and 20 mA range controls. Range, unit and group controls
 * are enabled or disabled depending on whether the edited item is hot. Two specific codes also
 * copy sensor density limits into CM fixed-limit items. After a read, a layout group named "P"
 * plus the code value is swapped into the inner layout and tracked in currentDynamicGroup; before
 * a write on certain HART device types, the code is mirrored into the frequency output code.
 */
using log4net;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace ProLink.DeviceUI
{
    public class AnalogOuputMediator1500 : WidgetMediatorBase
    {
        private string primaryGroupName = string.Empty;
        private string secondaryGroupName = string.Empty;
        /// <summary>
        /// Name of the dynamic group currently placed in the inner layout, such as "P5". It stays
        /// null until a read carries PrimaryMAOVariableCode. It is replaced by AfterReadItems and
        /// by UpdateSensorLimitGroups.
        /// </summary>
        private string currentDynamicGroup;
        /// <summary>
        /// Compared in UpdateSensorLimitGroups to decide whether the swapped group updates this
        /// tracker or currentDynamicGroup.
        /// </summary>
        private string secondarycurrentDynamicGroup;
        /// <summary>
        /// Variable code values, compared as strings, that trigger setCMFixedUnit; the field below
        /// triggers setCMFixedBaumeUnit.
        /// </summary>
        private string CMDensityFixedUnit = "22";
        private string CMDensityFixedBaumeUnit = "56";
        #region Public Methods

        public AnalogOuputMediator1500(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition) { }


        #endregion
        /// <summary>
        /// The base handling runs first. Then, for an enum change of PrimaryMAOVariableCode or
        /// SecondaryVariableCodeHART, the unit is pushed to the matching range controls. If the
        /// definition is missing or has no unit, nothing else runs, including the CM fixed-limit
        /// copies.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
           
            if (eventArgs != null && eventArgs.Item!=null && 
                eventArgs.Item.Name == "PrimaryMAOVariableCode" && eventArgs.Item is EnumDataItem)
            {
                EnumDataItem data = eventArgs.Item as EnumDataItem;
                if (data.CurrentEnumDataValue != null)
                {
                    // The selected enum value's Name is itself a data item name, and the unit is
                    // read from that item's definition.
                    DataItemDefinition definition = Device.GetDataItemDefinition(data.CurrentEnumDataValue.Name);
                    if (definition != null && !string.IsNullOrEmpty(definition.Unit))
                    {
                        IProLinkControl unitControl4mA = _DeviceWidget.GetControl("PrimaryVariableAt4mA");
                        // GetControl can return null or a control of another type; the type check
                        // skips both.
                        if (unitControl4mA is TextControl)
                        {
                            TextControl textControl = unitControl4mA as TextControl;
                            textControl.SetUnitDataItem(definition.Unit);
                        }
                        IProLinkControl unitControl20mA = _DeviceWidget.GetControl("PrimaryVariableAt20mA");
                        if (unitControl20mA is TextControl)
                        {
                            TextControl textControl = unitControl20mA as TextControl;
                            textControl.SetUnitDataItem(definition.Unit);
                        }
                        // The value is compared through ToString, so an int 22 and a string "22"
                        // both match CMDensityFixedUnit.
                        if(data.Value.ToString() == CMDensityFixedUnit)
                        {
                            setCMFixedUnit();
                        }
                        if(data.Value.ToString() == CMDensityFixedBaumeUnit)
                        {
                            setCMFixedBaumeUnit();
                        }

                    }

                }
            }
            // Same steps as the primary block, but targeting the secondary 4 mA and 20 mA
            // controls.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryVariableCodeHART"
                && eventArgs.Item is EnumDataItem)
            {
                EnumDataItem data = eventArgs.Item as EnumDataItem;
                if (data.CurrentEnumDataValue != null)
                {
                    DataItemDefinition definition = Device.GetDataItemDefinition(data.CurrentEnumDataValue.Name);
                    if (definition != null && !string.IsNullOrEmpty(definition.Unit))
                    {
                        IProLinkControl unitControl4mA = _DeviceWidget.GetControl("SecondaryVariableAt4mA");
                        if (unitControl4mA is TextControl)
                        {
                            TextControl textControl = unitControl4mA as TextControl;
                            textControl.SetUnitDataItem(definition.Unit);
                        }
                        IProLinkControl unitControl20mA = _DeviceWidget.GetControl("SecondaryVariableAt20mA");
                        if (unitControl20mA is TextControl)
                        {
                            TextControl textControl = unitControl20mA as TextControl;
                            textControl.SetUnitDataItem(definition.Unit);
                        }
                        if(data.Value.ToString() == CMDensityFixedUnit)
                        {
                            setCMFixedUnit();
                        }
                        if(data.Value.ToString() == CMDensityFixedBaumeUnit)
                        {
                            setCMFixedBaumeUnit();
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Local handling runs before the base call: the fixed "%" unit, group and range enabling,
        /// unit checks, range-end checks, and fault code handling.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Checked only for the variable code. A value of 47 sets DriveGain to "%".
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode" && eventArgs.Item.Value != null &&
                eventArgs.Item.Value.ToString() == "47") ////drive gain selection which is hart units as %
            {
                _DeviceWidget.SetUserValue("DriveGain", "%");
            }
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // A hot variable code disables the PVGeneral and General groups and the 4 mA, 20
                // mA and flow cutoff items. A code that is not hot re-enables them.
                if (eventArgs.Item.IsHot)
                {
                   EnableDisableGroupByDependent("PrimaryMAOVariableCode", false);
                   EnableDisableRangaValues("PrimaryMAOVariableCode", false);
                }
                else
                {
                    EnableDisableGroupByDependent("PrimaryMAOVariableCode", true);
                    EnableDisableRangaValues("PrimaryMAOVariableCode", true);
                }

                if(eventArgs.Item.Value.ToString() == CMDensityFixedUnit)
                {
                    setCMFixedUnit();
                }

                if(eventArgs.Item.Value.ToString() == CMDensityFixedBaumeUnit)
                {
                    setCMFixedBaumeUnit();
                }
            }


            // This runs for every edited item. OnUnitChanged acts only when the edited item is the
            // unit item of the current variable code.
            OnUnitChanged("PrimaryMAOVariableCode", "PrimaryMAOVariableCodeUnit", eventArgs);

            // Editing either range end disables the unit item of the current variable code while
            // it is hot, and re-enables it otherwise.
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

            // A hot fault code also writes a new fault setting value. Otherwise only the
            // visibility of the setting is refreshed.
            if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
                if (eventArgs.Item.IsHot)
                {
                    HideShowDependent(eventArgs.Item.Name, true);
                }
                else
                {
                    HideShowDependent(eventArgs.Item.Name, false);
                }
            }

            base.UserValueChanged(sender, eventArgs);
        }

        public void setCMFixedBaumeUnit()
        {
            // The copy is skipped when the item or its value is null. Otherwise the value is
            // written as a string.
            var minRange = _DeviceWidget.GetItemValue("DensityMinimumRange");

            if (minRange != null && minRange.Value != null)
            {
                _DeviceWidget.SetValue("CMDensityFixedBaumeMinimumRange", minRange.Value.ToString());
            }
        }

        public void setCMFixedUnit()
        {
            // Each CM limit receives the matching low or high sensor density limit.
            var lowDensityLimit = _DeviceWidget.GetItemValue("LowDensityLimitOfSensor");

            var highDensityLimit = _DeviceWidget.GetItemValue("HighDensityLimitOfSensor");

            var minRange = _DeviceWidget.GetItemValue("DensityMinimumRange");

            // All three items and values must be present. Otherwise none of the CM items is
            // written, so they are never updated partially.
            if (lowDensityLimit != null && highDensityLimit != null && minRange != null &&
                lowDensityLimit.Value != null && highDensityLimit.Value != null && minRange.Value != null)
            {
                _DeviceWidget.SetValue("CMLowDensityFixedLimitOfSensor", lowDensityLimit.Value.ToString());
                _DeviceWidget.SetValue("CMHighDensityFixedLimitOfSensor", highDensityLimit.Value.ToString());
                _DeviceWidget.SetValue("CMDensityFixedMinimumRange", minRange.Value.ToString());
            }
        }

        /// <summary>
        /// Resolves variable code -&gt; variable definition -&gt; unit item name. It then enables
        /// or disables that unit item. Nothing happens when CurrentEnumDataValue is null.
        /// </summary>
        public void OnRangeValuesChanged(string dataItemName, bool enable)
        {
            EnumDataItem item = _DeviceWidget.GetItem(dataItemName) as EnumDataItem;
            if (item != null && item.CurrentEnumDataValue != null)
            {
                var unit = Device.GetDataItemDefinition(item.CurrentEnumDataValue.Name);
                if (unit != null && unit.Unit != null)
                {
                    // The first definition's Unit holds a data item name, which is looked up a
                    // second time to reach the unit item's definition.
                    var definition = Device.GetDataItemDefinition(unit.Unit);
                    if (definition != null)
                    {
                        // EnableDisablecontrol ignores a name that the widget does not hold.
                        EnableDisablecontrol(definition.Name, enable);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same two-step lookup as OnRangeValuesChanged, but acts only when the edited
        /// item is that unit item. It then disables the controls listed for dataItemUnitName while
        /// the item is hot; for "PrimaryMAOVariableCodeUnit" these are the 4 mA and 20 mA items.
        /// </summary>
        public void OnUnitChanged(string dataItemName, string dataItemUnitName, DataItemEventArgs eventAgrs)
        {
            EnumDataItem item = _DeviceWidget.GetItem(dataItemName) as EnumDataItem;

            if (item != null && item.CurrentEnumDataValue != null)
            {
                var unit = Device.GetDataItemDefinition(item.CurrentEnumDataValue.Name);
                if (unit != null && unit.Unit != null)
                {
                    var definition = Device.GetDataItemDefinition(unit.Unit);
                    if (definition != null && eventAgrs.Item.Name == definition.Name)
                    {
                        if (eventAgrs.Item.IsHot)
                            EnableDisableRangaValues(dataItemUnitName, false);
                        else
                            EnableDisableRangaValues(dataItemUnitName, true);
                    }
                }
            }
        }

        /// <summary>
        /// Steps run in this order: base handling, unconditional re-enabling of the range and unit
        /// controls, the dynamic group rebuild, the gas or liquid group swap, fault code
        /// visibility, flow cutoff enabling, and finally the fixed constants.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            EnableDisableRangaValues("PrimaryMAOVariableCode", true);
            EnableDisableRangaValues("PrimaryMAOVariableCodeUnit", true);
            OnRangeValuesChanged("PrimaryMAOVariableCode", true);
            
            string DynamicGroup;

            if (eventArgs.ItemValueResultCollection.Contains("PrimaryMAOVariableCode"))
            {
                EnableDisableGroupByDependent("PrimaryMAOVariableCode", true);
                if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value != null)
                {
                    // For example, a code value of 5 gives "P5". That name must match a child
                    // element of the inner layout's definition.
                    DynamicGroup = "P" + eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString();

                    // The listed code values disable the flow cutoff item and any other value
                    // enables it. EnableDisableFlowCutOff may later change this based on the
                    // cutoff's own read value.
                    if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "0" ||
                        eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "5" ||
                        eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "62" ||
                        eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "91" ||
                        eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "16")
                    {
                        _DeviceWidget.DisableItem("FlowCutoffForPrimaryMaOutput");
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("FlowCutoffForPrimaryMaOutput");
                    }

                    IProLinkContainerControl layoutControl = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                    if (layoutControl != null)
                    {
                        IProLinkContainerControl innerlayoutControl = layoutControl.ControlList["Layout"] as IProLinkContainerControl;
                        if (innerlayoutControl != null)
                        {
                            // The old group is removed only when it differs from the new one. If
                            // the same group is still present, the Contains check skips re-adding
                            // it and the tracker keeps its value.
                            if (currentDynamicGroup != null)
                            {
                                if (DynamicGroup != currentDynamicGroup)
                                {
                                    innerlayoutControl.RemoveControl(currentDynamicGroup);
                                }

                            }

                            IProLinkControl innerControl = innerlayoutControl as IProLinkControl;
                            if (!innerlayoutControl.ControlList.Contains(DynamicGroup))
                            {
                                // The tracker changes only when a group is actually added.
                                currentDynamicGroup = DynamicGroup;
                                ControlDefinition innerControlDefinition = innerControl.Definition.GetElement(DynamicGroup) as ControlDefinition;
                                innerlayoutControl.AddControl(innerControlDefinition);

                            }
                            if(eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == CMDensityFixedUnit)
                            {
                                setCMFixedUnit();
                            }

                            if(eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == CMDensityFixedBaumeUnit)
                            {
                                setCMFixedBaumeUnit();
                            }
                        }
                    }

                    IProLinkControl querywidgetName = _DeviceWidget.GetControl(DynamicGroup);

                }
            }
            if (currentDynamicGroup != null)
            {
                // Example: code 5 read on a device with the Gas feature first adds "P5".
                // UpdateSensorLimitGroups then replaces it with "P62" and sets currentDynamicGroup
                // to "P62". The Liquid case swaps the other way.
                if (currentDynamicGroup == "P5" && Device.IsFeatureEnabled("Gas"))
                {
                    string SecondaryDynamicGroup = "P62";
                    UpdateSensorLimitGroups(SecondaryDynamicGroup, currentDynamicGroup);

                }
                else if (currentDynamicGroup == "P62" && Device.IsFeatureEnabled("Liquid"))
                {
                    string SecondaryDynamicGroup = "P5";
                    UpdateSensorLimitGroups(SecondaryDynamicGroup, currentDynamicGroup);
                }
            }

            if (eventArgs.ItemValueResultCollection.Contains("PrimaryOutputFaultCode"))
            {
                // With write set to false, only the visibility of the fault setting is updated and
                // no value is assigned.
                HideShowDependent("PrimaryOutputFaultCode", false);
            }
            if (eventArgs.ItemValueResultCollection.Contains("FlowCutoffForPrimaryMaOutput"))
            {
                EnableDisableFlowCutOff(eventArgs.ItemValueResultCollection["FlowCutoffForPrimaryMaOutput"]);
            }
            // Each of these items that the widget holds gets its fixed constant from AssignValue.
            // Names the widget lacks are skipped.
            var secondaryChannel = new[] { "DriveGainConstantLowLimit", "CMConcentrationConstantLowLimit", "CMConcentrationConstantMinspan", "DriveGainConstantMinspan",
                                            "CMConcentrationConstantHighLimit","DriveGainConstantHighLimit"};

            foreach (string channel in secondaryChannel)
            {
                var item = _DeviceWidget.GetItem(channel);
                AssignValue(item);
            }

        }
        /// <summary>
        /// DynamicGroup is the group to show and GroupName is the group to remove. The old group is
        /// removed from the layout and from its ControlList before the new one is added from the
        /// inner layout's definition. Whichever tracker held GroupName is then pointed at the new
        /// group.
        /// </summary>
        public void UpdateSensorLimitGroups(string DynamicGroup, string GroupName)
        {
            IProLinkContainerControl layout = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
            if (layout != null)
            {
                IProLinkContainerControl innerLayout = layout.ControlList["Layout"] as IProLinkContainerControl;
                if (innerLayout != null)
                {
                    innerLayout.RemoveControl(GroupName);
                    innerLayout.ControlList.Remove(GroupName);

                    IProLinkControl innerLayoutControl = innerLayout as IProLinkControl;
                    if (!innerLayout.ControlList.Contains(DynamicGroup))
                    {
                        if (GroupName == secondarycurrentDynamicGroup)
                        {
                            secondarycurrentDynamicGroup = DynamicGroup;
                        }
                        else
                        {
                            currentDynamicGroup = DynamicGroup;
                        }
                        ControlDefinition innerControlDefinition = innerLayoutControl.Definition.GetElement(DynamicGroup) as ControlDefinition;
                        innerLayout.AddControl(innerControlDefinition);
                    }
                }
            }
        }
        /// <summary>
        /// Values are assigned as strings with five decimals; for example, DriveGainConstantMinspan
        /// becomes "1.00000". Any other name is left untouched.
        /// </summary>
        private void AssignValue(DataItem dataItem)
        {
            if (dataItem == null)
                return;
            switch (dataItem.Name)
            {
                case "DriveGainConstantLowLimit":
                case "CMConcentrationConstantLowLimit":
                    dataItem.Value = "0.00000";
                    break;
                case "CMConcentrationConstantMinspan":
                case "DriveGainConstantMinspan":
                    dataItem.Value = "1.00000";
                    break;
                case "CMConcentrationConstantHighLimit":
                case "DriveGainConstantHighLimit":
                    dataItem.Value = "100.00000";
                    break;
                default:
                    return;
            }
        }

        private void EnableDisableFlowCutOff(ItemValueResult result)
        {
            if (result != null && result.Value != null)
            {
                DataItem item = _DeviceWidget.GetItem(result.Name);
                // A NaN cutoff value disables the cutoff item, and any other numeric value enables
                // it.
                if (double.IsNaN(Convert.ToDouble(result.Value)))
                {
                    item.Enabled = false;
                }
                else
                {
                    item.Enabled = true;
                }
            }
        }
        /// <summary>
        /// write is true only when the fault code changed. The setting is then shown
        /// only for fault codes 0 and 1.
        /// </summary>
        private void HideShowDependent(string name, bool write)
        {
            // The current fault code is read before any write, so WriteFaultCode sees the edited
            // value.
            int value = _DeviceWidget.GetValue<int>(name);
            if (write)
            {
                WriteFaultCode(name, value);
            }
            if (name == "PrimaryOutputFaultCode")
            {
                _DeviceWidget.ShowOrHideIfValueMatchAny<int>("PrimaryOutputFaultCode", new[] { 0, 1 }, "PrimaryMaOutputFaultSetting");
            }
        }


        /// <summary>
        /// Maps fault code 0 to a setting of 22, code 1 to 3.2, and any other code to 0. Only
        /// PrimaryOutputFaultCode has a setting item; other names leave controlReference empty.
        /// </summary>
        private void WriteFaultCode(string faultCodeType, int value)
        {
            // Pick up the item to write
            string controlReference = string.Empty;
            if (faultCodeType == "PrimaryOutputFaultCode")
            {
                controlReference = "PrimaryMaOutputFaultSetting";
            }
            DataItem faultCodeSetting = _DeviceWidget.GetItem(controlReference);

            // Get the value
            DataItem faultCode = _DeviceWidget.GetItem(faultCodeType);
            DataItemCollection faultCodeCollection = new DataItemCollection();
            faultCodeCollection.Add(faultCodeSetting);
            faultCodeCollection.Add(faultCode);

            // Set the value
            if (value == 0)
            {
                faultCodeSetting.Value = 22;
            }
            else if (value == 1)
            {
                faultCodeSetting.Value = 3.2;
            }
            else
            {
                faultCodeSetting.Value = 0;
            }

        }

        /// <summary>
        /// The primary code controls both range ends and the flow cutoff item, while the unit
        /// controls only the two range ends.
        /// </summary>
        private void EnableDisableRangaValues(string channelType, bool enable)
        {
            string[] dynamicControls = null;
            if (channelType == "PrimaryMAOVariableCode")
            {
                dynamicControls = new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "FlowCutoffForPrimaryMaOutput" };
            }
            else if (channelType == "PrimaryMAOVariableCodeUnit")
            {
                dynamicControls = new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA" };
            }
            foreach (string item in dynamicControls)
            {
                EnableDisablecontrol(item, enable);
            }
        }
        private void EnableDisablecontrol(string item, bool enable)
        {
            DataItem dataitem = _DeviceWidget.GetItem(item);

            if (dataitem != null)
            {
                dataitem.Enabled = enable;
            }
        }

        private void EnableDisableGroupByDependent(string name, bool enabled)
        {
            // Both groups are always switched together, whatever name is passed.
            _DeviceWidget.EnableOrDisableGroups(enabled, "PVGeneral", "General");

        }

        /// <summary>
        /// Acts only on HART devices and on the three listed device type codes. When a write
        /// includes PrimaryMAOVariableCode but not FreqPulseOutputVariableCode, the same value is
        /// added under FreqPulseOutputVariableCode so both are written in one batch.
        /// </summary>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            if (!Device.IsFeatureEnabled("IsHart"))
                return;

            if (Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 37)
            {
                if (eventArgs.ItemValueCollection.Contains("PrimaryMAOVariableCode"))
                    if (!eventArgs.ItemValueCollection.Contains("FreqPulseOutputVariableCode"))
                    {
                        ItemValue item = eventArgs.ItemValueCollection["PrimaryMAOVariableCode"];
                        ItemValue sameItem = new ItemValue("FreqPulseOutputVariableCode");
                        sameItem.Value = item.Value;
                        eventArgs.ItemValueCollection.Add(sameItem);
                    }
            }
        }
    }
}
