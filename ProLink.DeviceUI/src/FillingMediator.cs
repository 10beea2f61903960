/*
 * Sets which filling and batching fields of a device widget are enabled or visible, and what unit
 * the preset fields show, as values arrive from the transmitter and as the user edits them. Each
 * override calls the base mediator hook first and then adjusts the widget, choosing rules by the
 * device type code and, for printer options, by transmitter revision. A full pass runs after every
 * read, while user and device changes mostly rerun only the rules tied to the changed item. The
 * helpers keep no state of their own and read current item values from _DeviceWidget on each call,
 * so their results follow whatever the widget holds at that moment.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DA.Modbus;
using System;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator that allows user to control the behavior of each field as it receives
    /// display values from the transmitter and prompts user to change the value
    /// </summary>
    public class FillingMediator : WidgetMediatorBase
    {
        #region Constants
        /// <summary>
        /// Compared with EnableDiscreteBatchLockoutTarget in DeviceValueChanged to decide the state
        /// of DiscreteBatchCurrentTarget.
        /// </summary>
        private const int DISABLEDISCRETEBATCHER = 0;
        private const int ENABLEDISCRETEBATCHER = 1;
        /// <summary>
        /// Stage count that DiscreteBatchNumberOfStages is matched against to toggle the preset
        /// open and close fields.
        /// </summary>
        private const int TwoStageDiscrete = 2;
        /// <summary>
        /// AOCMethodCode value matched for FixedAOCValve on device types other than 70, 71, 72, 78
        /// and 79. It equals TwoStageDiscrete, but the two are compared against different items.
        /// </summary>
        private const int Fixed = 2;
        /// <summary>
        /// AOCMethodCode value matched for FixedAOCValve on device types 70, 71, 72, 78 and 79.
        /// </summary>
        private const int Fixed5700 = 1;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FillingMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public FillingMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion     

        #region Overridden Method

        /// <summary>
        /// This method updates the preset units after subscribing
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="SubscriptionEvent"/> instance containing the event data.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Sets the preset unit labels once at subscription. Later refreshes come from
            // DeviceValueChanged and from user changes to the flow source or the preset basis.
            DynamicUnitUpdation();
        }

        /// <summary>
        /// Function to implement the operation to perform just after values are read from the transmitter
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event args.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // For device types 70, 71, 72, 78 and 79, the preset-enable, alarm-timeout and overrun
            // rules are reapplied on every read, and the hot mark on DiscreteBatchPresetXEnable is
            // cleared afterwards.
            if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 78 || this.Device.Identity.DeviceTypeCode == 79)
            {  
                EnableDisableControls();
                _DeviceWidget.ClearHotItem("DiscreteBatchPresetXEnable");
            }

            // Three paths follow. Types 57 and 59 take the outer else. Types 70, 71, 72, 78 and 79
            // take the short inner list. All other types take the full inner list. For example,
            // type 37 gets the full list, the AOC rule with Fixed, and the three-position valve
            // group rule.
            if (this.Device.Identity.DeviceTypeCode != 57 && this.Device.Identity.DeviceTypeCode != 59)
            {                
                if (this.Device.Identity.DeviceTypeCode != 70 && this.Device.Identity.DeviceTypeCode != 72 && this.Device.Identity.DeviceTypeCode != 78 && this.Device.Identity.DeviceTypeCode != 71 && this.Device.Identity.DeviceTypeCode != 79)
                {
                    // Five items follow the two-stage value here, including
                    // DiscreteBatchCloseSecondary and DiscreteBatchConfigurePresetsBy.
                    _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("DiscreteBatchNumberOfStages", TwoStageDiscrete, new string[] {
                                                                    "DiscreteBatchPresetXOpenPrimary",
                                                                    "DiscreteBatchPresetXOpenSecondary",
                                                                    "DiscreteBatchPresetXClosePrimary",
                                                                    "DiscreteBatchCloseSecondary","DiscreteBatchConfigurePresetsBy"});
                }
                else
                {
                    // Only the three preset open and close fields follow the stage count for these
                    // types. DiscreteBatchCloseSecondary and DiscreteBatchConfigurePresetsBy are
                    // left untouched.
                    _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("DiscreteBatchNumberOfStages", TwoStageDiscrete, new string[] {
                                                                    "DiscreteBatchPresetXOpenPrimary",
                                                                    "DiscreteBatchPresetXOpenSecondary",
                                                                     "DiscreteBatchPresetXClosePrimary"});
                }
                
                if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 78 || this.Device.Identity.DeviceTypeCode == 79)
                {
                    // These types compare AOCMethodCode with 1, while the else branch compares it
                    // with 2.
                    _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("AOCMethodCode", Fixed5700, new string[] { "FixedAOCValve" });
                }
                else
                {
                    _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("AOCMethodCode", Fixed, new string[] { "FixedAOCValve" });
                }
                if (this.Device.Identity.DeviceTypeCode == 37)
                {
                    // Only type 37 toggles the whole Filling_3_PositionAnalogValve group. The rule
                    // is driven by the boolean device value Enable3PositionAnalogValve rather than
                    // an int.
                    _DeviceWidget.EnableOrDisableGroupsIfDeviceValueEqualsTo<bool>("Enable3PositionAnalogValve", true, new string[] { "Filling_3_PositionAnalogValve" });
                }
            }
            else
            {
                // Types 57 and 59 use the full five-item list but skip the AOC and three-position
                // valve rules.
                _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("DiscreteBatchNumberOfStages", TwoStageDiscrete, new string[] {
                                                                    "DiscreteBatchPresetXOpenPrimary",
                                                                    "DiscreteBatchPresetXOpenSecondary",
                                                                    "DiscreteBatchPresetXClosePrimary",
                                                                    "DiscreteBatchCloseSecondary","DiscreteBatchConfigurePresetsBy"});
                // The cast yields null if the item is missing or is not an enum item, and then
                // nothing is removed. The Contains check makes later reads harmless once
                // ThreePositionAnalog has been taken out of the stage options.
                EnumDataItem enumItem = _DeviceWidget.GetItem("DiscreteBatchNumberOfStages") as EnumDataItem;
                if (enumItem != null)
                {
                    EnumItem itemToBeRemoved = enumItem.GetEnumItem("ThreePositionAnalog");
                    if (enumItem.Enumeration.Contains(itemToBeRemoved))
                    {
                        enumItem.RemoveEnumItem(itemToBeRemoved);
                    }
                }
            }

            // Runs for every device type. A boolean prints as "True", so a true timed-fill flag
            // enables DiscreteBatcherTargetTime and disables ExpectedValveClosureTime. Any other
            // text, such as "False", does the reverse. A missing item or a null value changes
            // neither field.
            DataItem item = _DeviceWidget.GetItem("DiscreteBatchEnableTimedFill");
            if (item != null && item.Value != null)
            {
                if (item.Value.ToString() == "True")
                {
                    _DeviceWidget.EnableItem("DiscreteBatcherTargetTime");
                    _DeviceWidget.DisableItem("ExpectedValveClosureTime");
                }
                else
                {
                    _DeviceWidget.EnableItem("ExpectedValveClosureTime");
                    _DeviceWidget.DisableItem("DiscreteBatcherTargetTime");
                }
            }
            // Purge field rules are reapplied on every read, whatever the device type.
            EnableOrDisablePurgeItems();            
            
        }
        /// <summary>
        /// Puts one unit label on up to six preset text controls. The label is the PERCENTAGE
        /// string when DiscreteBatchConfigurePresetsBy holds 0. Otherwise it is the text of
        /// fillTargetUnit's current enum entry, then fillTargetUnit's raw value, and empty if
        /// neither is available. If DiscreteBatchConfigurePresetsBy is missing or null, every
        /// control gets an empty unit.
        /// </summary>
        private void DynamicUnitUpdation()
        {
            string[] presets = { "DiscreteBatchPresetXOpenPrimary", 
                                                        "DiscreteBatchPresetXOpenSecondary",
                                                        "DiscreteBatchPresetXClosePrimary",
                                                        "DiscreteBatchCloseSecondary",
                                                        "DiscreteBatchPresetXEndWarning",
                                                        "DiscreteBatchPresetXOverrun" };
            // Both source items are fetched once, outside the loop, so every preset ends up with
            // the same unit.
            DataItem unitTypeItem = _DeviceWidget.GetItem("DiscreteBatchConfigurePresetsBy");
            EnumDataItem discreteBatcherUnit = _DeviceWidget.GetItem("fillTargetUnit") as EnumDataItem;
            Array.ForEach<string>(presets, preset =>
            {
                // A preset without a TextControl still has its unit worked out, but the label is
                // only applied when the control exists.
                TextControl text = _DeviceWidget.GetControl(preset) as TextControl;
                string disUnit = string.Empty;
                if (unitTypeItem != null && unitTypeItem.Value != null)
                {
                    // The value is compared as text, so a 0 of any numeric type selects percent.
                    if (unitTypeItem.Value.ToString() == "0")
                    {
                        disUnit = StringProvider.GetString("PERCENTAGE");
                    }
                    else
                    {
                        if (discreteBatcherUnit != null)
                        {
                            if (discreteBatcherUnit.CurrentEnumDataValue != null)
                            {
                                // When a current enum entry exists, its text is used, and blank
                                // text leaves the unit empty rather than falling back to the raw
                                // value.
                                string prUnit = discreteBatcherUnit.CurrentEnumDataValue.Text.ToString();
                                if (!string.IsNullOrWhiteSpace(prUnit))
                                {
                                    disUnit = prUnit;
                                }
                            }
                            else if (discreteBatcherUnit.Value != null)
                            {
                                string prUnit = discreteBatcherUnit.Value.ToString();
                                if (!string.IsNullOrWhiteSpace(prUnit))
                                {
                                    disUnit = prUnit;
                                }
                            }
                            else
                            {
                                disUnit = string.Empty;
                            }
                        }
                    }
                }

                if (text != null)
                {
                    text.SetUnitText(disUnit);
                }
            });
        }

        /// <summary>
        /// Implementation specific to the widget of the User Initiated Value change
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            #region SVN_S700-420

            // For these types the preset-enable rules run on every user change. The hot mark is
            // cleared only when the preset index itself is the item that changed.
            if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 78 || this.Device.Identity.DeviceTypeCode == 79)
            {    
                EnableDisableControls();
                if (eventArgs.Item.Name == "DiscreteBatchPresetConfigIndex")
                {
                    _DeviceWidget.ClearHotItem("DiscreteBatchPresetXEnable");
                }
            }
            #endregion

            // The remaining rules need both an item and a value. A change that leaves the value
            // null triggers none of them.
            if (eventArgs.Item != null && eventArgs.Item.Value != null)
            {
                string name = eventArgs.Item.Name;
                switch (name)
                {
                    case "DiscreteBatchNumberOfStages":
                        // This user-change path treats 70, 71, 72, 78 and 79 as the short list,
                        // as in AfterReadItems, so
                        // keeping the two lists in step needs care.
                        if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 78 || this.Device.Identity.DeviceTypeCode == 79)
                        {
                            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("DiscreteBatchNumberOfStages", TwoStageDiscrete, new string[] {
                                                                                                                                "DiscreteBatchPresetXOpenPrimary",
                                                                                                                                "DiscreteBatchPresetXOpenSecondary",
                                                                                                                                "DiscreteBatchPresetXClosePrimary"});

                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("DiscreteBatchNumberOfStages", TwoStageDiscrete, new string[] {
                                                                                                                                    "DiscreteBatchPresetXOpenPrimary",
                                                                                                                                    "DiscreteBatchPresetXOpenSecondary",
                                                                                                                                    "DiscreteBatchPresetXClosePrimary",
                                                                                                                                    "DiscreteBatchCloseSecondary","DiscreteBatchConfigurePresetsBy"});
                        }
                        break;
                    case "AOCMethodCode":
                        // The same type split and AOC values are used as after a read, so only
                        // FixedAOCValve is updated.
                        if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 78 || this.Device.Identity.DeviceTypeCode == 79)
                        {
                            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("AOCMethodCode", Fixed5700, new string[] { "FixedAOCValve" });
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("AOCMethodCode", Fixed, new string[] { "FixedAOCValve" });
                        }
                        break;
                    // The blowout flag and the purge mode both go to the same helper, because each
                    // one affects which purge fields can be edited.
                    case "EnableBlowout":
                        EnableOrDisablePurgeItems();
                        break;
                    case "ClearCycleMode":
                        EnableOrDisablePurgeItems();
                        break;
                    // A change to either the flow source or the preset basis relabels the preset
                    // units.
                    case "DiscreteBatchFlowSource":
                    case "DiscreteBatchConfigurePresetsBy":
                    DynamicUnitUpdation();
                        break;

                }                
                                                       
            }

        }

        /// <summary>
        /// Applies the purge field rules from EnableBlowout and ClearCycleMode. With blowout off,
        /// all three purge fields are disabled. With blowout on, ClearCycleMode is enabled, and the
        /// delay and length fields are enabled only when ClearCycleMode reads as false. Nothing
        /// changes if either item is missing or if ClearCycleMode is not an enum item.
        /// </summary>
        private void EnableOrDisablePurgeItems()
        {
            EnumDataItem pErgeMode = _DeviceWidget.GetItem("ClearCycleMode") as EnumDataItem;
            DataItem blowOut = _DeviceWidget.GetItem("EnableBlowout");
            if (pErgeMode != null && blowOut != null)
            {
                // Convert.ToBoolean turns a null value into false, so a blowout flag that has not
                // been read disables all three purge fields.
                bool isBlowout = Convert.ToBoolean(blowOut.Value);
                // The purge mode is read as a boolean. A nonzero numeric value reads as true and
                // disables the delay and length fields, while zero enables them.
                bool isPurgeModeManual = Convert.ToBoolean(pErgeMode.Value);
                if (isBlowout)
                {
                    if (isPurgeModeManual)
                        _DeviceWidget.DisableItems(new string[] { "ClearCycleAutoStartDelay", "ClearCycleLength" });
                    else
                        _DeviceWidget.EnableItems(new string[] { "ClearCycleAutoStartDelay", "ClearCycleLength" });
                    _DeviceWidget.EnableItems(new string[] { "ClearCycleMode" });
                }
                else
                {
                    _DeviceWidget.DisableItems(new string[] { "ClearCycleMode", "ClearCycleAutoStartDelay", "ClearCycleLength" });
                }
            }
        }

        /// <summary>
        /// Used only for types 70, 71, 72, 78 and 79. DiscreteBatchPresetXEnable follows whether
        /// the preset index is one of 1 to 5. The alarm timeout follows the ignore-source-alarms
        /// flag equal to 1, and the overrun preset follows the overrun flag equal to 1.
        /// </summary>
        private void EnableDisableControls()
        {
            _DeviceWidget.EnableOrDisableIfValueMatchOne<int>("DiscreteBatchPresetConfigIndex", new int[] { 1, 2, 3, 4, 5 }, new string[] { "DiscreteBatchPresetXEnable" });
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("EnableDiscreteBatchIgnoreSourceAlarms", 1, new string[] { "DiscreteBatchAlarmTimeout" });
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("EnableDiscreteBatchOverrun", 1, new string[] { "DiscreteBatchPresetXOverrun" });

        }
        #endregion

        #region Device Methods

        /// <summary>
        /// Method to handle device value changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Unit labels are refreshed on every device change, whichever item changed.
            DynamicUnitUpdation();
            #region PrinterTypeCode Logic
            if (eventArgs != null)
            {
                if (eventArgs.Item != null)
                {
                    if (eventArgs.Item.Name == "PrinterTypeCode")
                    {
                        // Printer type 6 hides the auto-print option and any other type shows it.
                        // Type 70 at revision 30 or above toggles the item. Type 72 at revision 20
                        // or above, and type 78 at any revision, also toggle the item. Type 70 at
                        // revision 20 or below toggles the whole Batcher_ControlOptions group.
                        // Type 70 at revisions 21 to 29 matches none of these blocks.
                        if (Device.TransmitterRevision >= 30 && this.Device.Identity.DeviceTypeCode == 70)
                        {
                            // The printer type is read again from the device rather than from the
                            // event item, then compared as text with "6".
                            if (Device.ReadValue<ushort>("PrinterTypeCode").ToString() == "6")
                            {
                                _DeviceWidget.HideItem("EnableAutoPrintAtBatchEnd");
                            }
                            else
                            {
                                _DeviceWidget.ShowItem("EnableAutoPrintAtBatchEnd");
                            }

                        }
                        // Because of the parentheses, type 78 matches at any revision and the
                        // revision limit applies to type 72 only.
                        if ((Device.TransmitterRevision >= 20 && this.Device.Identity.DeviceTypeCode == 72) || this.Device.Identity.DeviceTypeCode == 78)
                        {
                            if (Device.ReadValue<ushort>("PrinterTypeCode").ToString() == "6")
                            {
                                _DeviceWidget.HideItem("EnableAutoPrintAtBatchEnd");
                            }
                            else
                            {
                                _DeviceWidget.ShowItem("EnableAutoPrintAtBatchEnd");
                            }

                        }
                        // At revision 20 exactly, type 70 falls here and not into the revision 30
                        // block, so the whole group is toggled rather than the single item.
                        if (Device.TransmitterRevision <= 20 && this.Device.Identity.DeviceTypeCode == 70)
                        {
                            if (Device.ReadValue<ushort>("PrinterTypeCode").ToString() == "6")
                            {
                                _DeviceWidget.HideGroup("Batcher_ControlOptions");
                            }
                            else
                            {
                                _DeviceWidget.ShowGroup("Batcher_ControlOptions");
                            }
                        }
                    }
                }
            }
            // This check is independent of the printer block, so any named item reaches the
            // switch.
            if ((eventArgs != null) && (eventArgs.Item != null) && (!String.IsNullOrEmpty(eventArgs.Item.Name)))
            {
                switch (eventArgs.Item.Name)
                {
                    case "EnableDiscreteBatchLockoutTarget":
                        if (this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 78 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 79)
                        {
                            // Only these device types update DiscreteBatchCurrentTarget, which
                            // follows whether the lockout flag equals DISABLEDISCRETEBATCHER.
                            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("EnableDiscreteBatchLockoutTarget", DISABLEDISCRETEBATCHER, new string[] { "DiscreteBatchCurrentTarget" });
                        }
                        break;
                }

            }
            #endregion
        }
        #endregion
    }
}
