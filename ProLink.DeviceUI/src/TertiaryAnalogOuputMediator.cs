/*
 * Drives the tertiary milliamp-output configuration widget, keeping its controls in step with the
 * TertiaryMAOSource selection. Device events arrive through the overridden hooks. AfterSubscribe
 * and AfterReadItems put a dynamic sensor-limit group, named "T" plus the source value, into the
 * nested Layout container. DeviceValueChanged refreshes units and labels, UserValueChanged
 * enables, disables, shows and hides range, cutoff and direction fields, and BeforeWriteItems adds
 * a default fault setting to HART writes. The field TertiarycurrentDynamicGroup records which
 * group is in the layout, so a later event can remove it before another is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Represents a how a specific widget and its properties should function and work with device.
    /// </summary>
    public class TertiaryAnalogOuputMediator : WidgetMediatorBase
    {

        #region Private Fields
        /// <summary>
        /// Source value that triggers setCMFixedUnit, compared as a string against the source
        /// value's ToString().
        /// </summary>
        private readonly string CMDensityFixedUnit = "22";
        /// <summary>
        /// Source value that triggers setCMFixedBaumeUnit; since it differs from the field above,
        /// at most one of the two setters runs for a given source value.
        /// </summary>
        private readonly string CMDensityFixedBaumeUnit = "56";
        /// <summary>
        /// Name of the dynamic group last added to the layout, such as "T5", or null before any was
        /// added; AfterSubscribe, AfterReadItems and UpdateSensorLimitGroups read it to remove the
        /// old group before adding a new one.
        /// </summary>
        private string TertiarycurrentDynamicGroup = null;
        /// <summary>
        /// Result of GetNOCVariableState for the last read source; it is set in AfterReadItems and
        /// read only there, as an extra reason to enable the cutoff and direction items.
        /// </summary>
        private bool isNOCTertiaryVariable = false;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public TertiaryAnalogOuputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        #region IWidgetMediator
        /// <summary>
        /// Runs after a subscription delivers values. If TertiaryMAOSource is among them, its
        /// sensor-limit group replaces the previous one. The Gas/Liquid check may then swap T5 and
        /// T62, and finally the fixed-unit density values and the curve unit items are updated for
        /// that source.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handler runs first, so the widget holds the new values before the layout is
            // changed.
            base.AfterSubscribe(sender, eventArgs);

            if (eventArgs.ItemValueResultCollection.Contains("TertiaryMAOSource"))
                if (eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value != null)
                {
                    // For example, a source value of 62 selects the group definition named "T62".
                    string dynamicGroup = "T" + eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString();

                    // The groups live in a container named "Layout" that sits inside the widget's
                    // own "Layout" control; if either lookup fails, no group is swapped.
                    var layoutcontrol = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                    if (layoutcontrol != null)
                    {
                        var container = layoutcontrol.ControlList["Layout"] as IProLinkContainerControl;
                        if (container != null)
                        {
                            // A different previous group is removed both from the visual container
                            // and from its ControlList, so the Contains check below no longer sees
                            // it.
                            if (TertiarycurrentDynamicGroup != null && dynamicGroup != TertiarycurrentDynamicGroup)
                            {
                                container.RemoveControl(TertiarycurrentDynamicGroup);
                                container.ControlList.Remove(TertiarycurrentDynamicGroup);
                            }

                            IProLinkControl con = container as IProLinkControl;
                                                
                            // Adding only when the list lacks the name stops a repeated event with
                            // the same source from adding the group twice.
                            if (!container.ControlList.Contains(dynamicGroup))
                            {
                                var Group = con.Definition.GetElement(dynamicGroup) as ControlDefinition;
                                // With the IsHart feature on, or when the definition has no
                                // element of that name, no group is added and
                                // TertiarycurrentDynamicGroup keeps its old value.
                                if (!Device.IsFeatureEnabled("IsHart") && Group != null)
                                {
                                    container.AddControl(Group);
                                    TertiarycurrentDynamicGroup = dynamicGroup;
                                    // Fills the new group's items with the fixed values from their
                                    // tag definitions.
                                    SetSensorLimits(Group);
                                }
                            }
                        }
                    }
                }

            // Runs even when this event did not carry the source, using whatever group was last
            // added.
            if (TertiarycurrentDynamicGroup != null)
            {
                // With Gas enabled a T5 group is replaced by T62, and with Liquid enabled a T62
                // group is replaced by T5. For example, source 5 on a Gas device ends with "T62"
                // in the layout and in TertiarycurrentDynamicGroup.
                if (TertiarycurrentDynamicGroup == "T5" && Device.IsFeatureEnabled("Gas"))
                {
                    string msg = "T62";
                    UpdateSensorLimitGroups(msg, TertiarycurrentDynamicGroup);
                    
                }
                else if (TertiarycurrentDynamicGroup == "T62" && Device.IsFeatureEnabled("Liquid"))
                {
                    string msg = "T5";
                    UpdateSensorLimitGroups(msg, TertiarycurrentDynamicGroup);
                } 
            }


            if (eventArgs.ItemValueResultCollection.Contains("TertiaryMAOSource"))
            {
                var value = eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value;
                if (value != null)
                {
                    // The two checks compare against different strings, so at most one setter runs
                    // for a value.
                    if (value.ToString() == CMDensityFixedBaumeUnit)
                        setCMFixedBaumeUnit();
                    if (value.ToString() == CMDensityFixedUnit)
                        setCMFixedUnit();
                }                
                // This is skipped when the source value is null, like the block above.
                if (value != null && value.ToString() == "32")
                {
                        // These are the same two items that DisableActiveCMUnit disables when the
                        // source later changes to 32.
                        _DeviceWidget.DisableItem("ActiveCurveUnitCode");
                        _DeviceWidget.DisableItem("CurveNConcUnitsCode");
                }
            }
        }

        /// <summary>
        /// Replaces the group named GroupName with the one named DynamicGroup in the nested Layout
        /// container. The first parameter is the group to add and the second the one to remove, so
        /// callers pass them in the order (new, old). Unlike AfterSubscribe, this path does not
        /// check IsHart before adding.
        /// </summary>
        public void UpdateSensorLimitGroups(string DynamicGroup, string GroupName)
        {
            var layoutcontrol = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
            if (layoutcontrol != null)
            {

                var container = layoutcontrol.ControlList["Layout"] as IProLinkContainerControl;
                if (container != null)
                {
                    // The old group leaves both the container and its ControlList, so the Contains
                    // test below does not find it.
                    container.RemoveControl(GroupName);
                    container.ControlList.Remove(GroupName);
                    IProLinkControl con = container as IProLinkControl;


                    if (!container.ControlList.Contains(DynamicGroup))
                    {
                        // The field is updated before the add, so from here on it names the new
                        // group.
                        TertiarycurrentDynamicGroup = DynamicGroup;
                        var Group = con.Definition.GetElement(DynamicGroup) as ControlDefinition;
                        container.AddControl(Group);
                        SetSensorLimits(Group);
                    }
                }
            }
        }

        /// <summary>
        /// Handles values coming from the device. After the base handler, a source of 32 disables
        /// the curve unit items, and then UpdateUnits gives the range and cutoff fields the unit of
        /// the new source.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DisableActiveCMUnit(eventArgs);
            /*Update Units */
            UpdateUnits(eventArgs);
        }

        /*Update units for range values and cutoff values*/
        
        public void UpdateUnits(DataItemEventArgs eventArgs)
        {
            // Acts only on a TertiaryMAOSource change whose item is an enum; changes to any other
            // item leave units untouched.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "TertiaryMAOSource" && eventArgs.Item is ProLink.Core.Client.EnumDataItem)
            {
                var dataItem = eventArgs.Item as ProLink.Core.Client.EnumDataItem;
                if (dataItem.CurrentEnumDataValue != null)
                {
                    // The selected enum entry's Name is itself a data item name; its definition's
                    // Unit names the unit item that the range and cutoff fields display.
                    var dataItemDefinition = Device.GetDataItemDefinition(dataItem.CurrentEnumDataValue.Name);
                    if (dataItemDefinition != null)
                    {
                        // The lower range value is handled first, then the upper range value, then
                        // the cutoff, each only if its control is a TextControl.
                        var lrv = _DeviceWidget.GetControl("TertiaryMAOLRV");
                      
                        if (lrv is TextControl)
                        {
                            var control = lrv as TextControl;

                            #region 6 Wire Support
                            // An empty unit clears the unit shown, so a previous source's unit
                            // does not linger on the field.
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                                control.SetUnitDataItem(dataItemDefinition.Unit);
                            else
                                control.SetUnitDataItem("");

                            // Only the ConfigIOMA3ScreenWidget screen rewrites labels; the
                            // mAoutput4Label resource string is formatted with the selected
                            // source's display text.
                            if (_DeviceWidget.Name == "ConfigIOMA3ScreenWidget")
                            {
                                string String = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("mAoutput4Label"), dataItem.CurrentEnumDataValue.Text);
                                control.SetLabelText(String);
                            }
                            #endregion
                        }

                        var urv = _DeviceWidget.GetControl("TertiaryMAOURV");
                        if (urv is TextControl)
                        {
                            var control = urv as TextControl;

                            #region 6 Wire Support
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                                control.SetUnitDataItem(dataItemDefinition.Unit);
                            else
                                control.SetUnitDataItem("");

                            // Same label rewrite for the upper range value, using the
                            // mAoutput20Label resource string.
                            if (_DeviceWidget.Name == "ConfigIOMA3ScreenWidget")
                            {
                                string String = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("mAoutput20Label"), dataItem.CurrentEnumDataValue.Text);
                                control.SetLabelText(String);
                            }
                            #endregion
                        }
                                                
                        // The cutoff field gets the unit but keeps its existing label.
                        var cutoff = _DeviceWidget.GetControl("TertiaryMAOCutoff");
                        if (cutoff is TextControl)
                        {
                            var control = cutoff as TextControl;

                            #region 6 Wire Support
                            if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                                control.SetUnitDataItem(dataItemDefinition.Unit);
                            else
                                control.SetUnitDataItem("");
                            #endregion
                        }
                        
                        // Same fixed-unit refresh as in AfterSubscribe, compared against the raw
                        // item value.
                        if (dataItem.Value.ToString() == CMDensityFixedUnit)
                            setCMFixedUnit();

                        if (dataItem.Value.ToString() == CMDensityFixedBaumeUnit)
                            setCMFixedBaumeUnit();
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to a value the user edits. The steps run in order for every changed item; most
        /// are keyed to the item's name, while OnUnitChanged and ShowFaultCodeFlashMesage run for
        /// any item.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A source value of 47 puts "%" as the DriveGain unit.
            if (eventArgs.Item.Name == "TertiaryMAOSource" && eventArgs.Item.Value != null && eventArgs.Item.Value.ToString() == "47")
            {
                _DeviceWidget.SetUserValue("DriveGain", "%");
            }
            
            if (eventArgs.Item.Name == "TertiaryMAOSource")
            {
                // A change of source to 32 disables the curve unit items here as well as on device
                // changes.
                DisableActiveCMUnit(eventArgs);
                /* 6 Wire Support */
                if (eventArgs.Item.IsHot)
                {
                    // While the source item reports IsHot, the cutoff, range values and direction
                    // are disabled; once it does not, all three are enabled again.
                    _DeviceWidget.EnableOrDisableItems(false, "TertiaryMAOCutoff");
                    EnableDisableRangaValues("TertiaryMAOSource", false);
                    _DeviceWidget.DisableItem("TertiaryMAODirection");
                }
                else
                {
                    _DeviceWidget.EnableOrDisableItems(true, "TertiaryMAOCutoff");
                    EnableDisableRangaValues("TertiaryMAOSource", true);
                    _DeviceWidget.EnableItem("TertiaryMAODirection");
                }
            }
            // Called for every changed item; it acts only when that item is the unit of the
            // current source.
            OnUnitChanged("TertiaryMAOSource", "TertiaryMAOSourceUnit", eventArgs);
            /* 6 Wire Support */
            if (eventArgs.Item.Name == "TertiaryMAOLRV" || eventArgs.Item.Name == "TertiaryMAOURV")
            {
                // Editing LRV or URV while hot disables the source's unit control, otherwise it is
                // enabled; a fixed unit stays disabled even when true is passed.
                if (eventArgs.Item.IsHot)
                {
                    OnRangeValuesChanged("TertiaryMAOSource", false);
                }
                else
                {
                    OnRangeValuesChanged("TertiaryMAOSource", true);
                }
            }
            if (eventArgs.Item.Name == "TertiaryMAOFaultIndication")
            {
                // Shows or hides the fault setting as soon as the user changes the fault
                // indication.
                HideShowDependent(eventArgs.Item.Name);
            }

            // Rechecked on every edit, so the flash message follows the current fault indication.
            ShowFaultCodeFlashMesage();


            // Maps the source to the cutoff field that fits it: 0, 5, 62 and 3 each show their own
            // cutoff, and any other value is passed as "100" to take the branch that hides all
            // four.
            if (eventArgs.Item.Name == "TertiaryMAOSource")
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
       #region Enable-Disable Cut-off fields

        /// <summary>
        /// Shows one of four cutoff items for the given source value and hides the other three,
        /// relabelling the shown one. Any value other than "0", "5", "62" or "3" hides all four and
        /// shows the main LRV, URV and cutoff items instead of their _temp variants; callers pass
        /// "100" to reach that branch.
        /// </summary>
        public void EnableDisableCWCutOffFields(string Value)
        {
            if (Value == "0")
            {
                _DeviceWidget.ShowItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("VolumeFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("LowDensityCutoff");
                var MassFlowCutOff = _DeviceWidget.GetControl("MassFlowCutoffForDigitalOutputs") as TextControl;
                if (MassFlowCutOff != null)
                {
                    // The label is built from two resource lookups: the generic
                    // ProcessVariableCutoff format, filled with the text stored under the item's
                    // own name.
                    MassFlowCutOff.SetLabelText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVariableCutoff"), _DeviceWidget.Context.ResourceProvider.GetString("MassFlowCutoffForDigitalOutputs")));
                }

            }
            else if (Value == "5")
            {
                _DeviceWidget.ShowItem("VolumeFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("LowDensityCutoff");
                var VolumeFlowCutoffForDigitalOutputs = _DeviceWidget.GetControl("VolumeFlowCutoffForDigitalOutputs") as TextControl;
                if (VolumeFlowCutoffForDigitalOutputs != null)
                {
                    VolumeFlowCutoffForDigitalOutputs.SetLabelText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVariableCutoff"), _DeviceWidget.Context.ResourceProvider.GetString("VolumeFlowCutoffForDigitalOutputs")));
                }
            }
            else if (Value == "62")
            {
                _DeviceWidget.ShowItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("VolumeFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("LowDensityCutoff");
                var GSVFlowCutOff = _DeviceWidget.GetControl("GSVFlowCutOff") as TextControl;
                if (GSVFlowCutOff != null)
                {
                    GSVFlowCutOff.SetLabelText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVariableCutoff"), _DeviceWidget.Context.ResourceProvider.GetString("GSVFlowCutOff")));
                }
            }
            else if (Value == "3")
            {
                _DeviceWidget.ShowItem("LowDensityCutoff");
                _DeviceWidget.HideItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("VolumeFlowCutoffForDigitalOutputs");
                var LowDensityCutOff = _DeviceWidget.GetControl("LowDensityCutoff") as TextControl;
                if (LowDensityCutOff != null)
                {
                    LowDensityCutOff.SetLabelText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVariableCutoff"), _DeviceWidget.Context.ResourceProvider.GetString("LowDensityCutoff")));
                }
            }
            else
            {
                _DeviceWidget.HideItem("MassFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("VolumeFlowCutoffForDigitalOutputs");
                _DeviceWidget.HideItem("GSVFlowCutOff");
                _DeviceWidget.HideItem("LowDensityCutoff");
                // Only this fallback branch touches the range fields, making the main items
                // visible and the _temp copies hidden.
                _DeviceWidget.ShowOrHideItems(true, "TertiaryMAOLRV", "TertiaryMAOURV", "TertiaryMAOCutoff");
                _DeviceWidget.ShowOrHideItems(false, "TertiaryMAOLRV_temp", "TertiaryMAOURV_temp", "TertiaryMAOCutoff_temp");
            }


        }
        #endregion
        #region Fixed Units
        /// <summary>
        /// Copies the sensor's low and high density limits and its minimum range into the CM fixed
        /// items, as strings.
        /// </summary>
        public void setCMFixedUnit()
        {

            var lowLimit = _DeviceWidget.GetItemValue("LowDensityLimitOfSensor");
            var highLimit = _DeviceWidget.GetItemValue("HighDensityLimitOfSensor");
            var minRange = _DeviceWidget.GetItemValue("DensityMinimumRange");

            // If any of the three items or their values is missing, nothing is written, so the
            // fixed items never get a partial set.
            if (lowLimit != null && highLimit != null && minRange != null)
            {
                if (lowLimit.Value != null && highLimit.Value != null && minRange.Value != null)
                {
                    _DeviceWidget.SetValue("CMLowDensityFixedLimitOfSensor", lowLimit.Value.ToString());
                    _DeviceWidget.SetValue("CMHighDensityFixedLimitOfSensor", highLimit.Value.ToString());
                    _DeviceWidget.SetValue("CMDensityFixedMinimumRange", minRange.Value.ToString());
                }
            }
          }

        /// <summary>
        /// Copies only the density minimum range into the Baume fixed item, preferring the widget's
        /// value over a device read.
        /// </summary>
        public void setCMFixedBaumeUnit()
        {
            string minRange = string.Empty;
            var minRange2 = _DeviceWidget.GetItemValue("DensityMinimumRange");
            // The device is read only when the widget has no such item; an item that exists with a
            // null value leaves minRange empty.
            if (minRange2 == null)
                minRange = Device.ReadValue<string>("DensityMinimumRange");

            if (minRange2 != null && minRange2.Value != null)
            {
                minRange = minRange2.Value.ToString();
            }

            // Blank or whitespace text is not written, so a missing range leaves the Baume item as
            // it was.
            if (!string.IsNullOrWhiteSpace(minRange))
                _DeviceWidget.SetValue("CMDensityFixedBaumeMinimumRange", minRange);
        }
        #endregion

        #region FlashMessage Code
        /// <summary>
        /// Shows the analog output flash message for fault indication 4 or 251 and hides it for
        /// anything else. A null value becomes an empty string and so hides it.
        /// </summary>
        public void ShowFaultCodeFlashMesage()
        {
            var faultCode = _DeviceWidget.GetValue("TertiaryMAOFaultIndication");
           

            string faultCodestr = string.Empty;

            if (faultCode != null)
                faultCodestr = faultCode.ToString();

            // The two conditions are exact opposites, so exactly one ShowFlashMessage call runs.
            if (faultCodestr == "4" || faultCodestr == "251")
            {
                ShowFlashMessage(true);
            }
            if (faultCodestr != "4" && faultCodestr != "251")
            {
                ShowFlashMessage(false);
            }
            
        }


        #endregion
        #endregion

        /// <summary>
        /// Eanbled/Disable range values controls when user selects different values
        /// </summary>
        /// <param name="dataItemName"></param>
        /// <param name="enable"></param>
        #region Helper Methods
        public void OnRangeValuesChanged(string dataItemName, bool enable)
        {
            // Follows the source's selected enum entry to its data item definition, then to that
            // definition's Unit, then to the unit's own definition, and enables or disables that
            // unit's item. Any lookup that returns null ends the method with no change.
            var source = _DeviceWidget.GetItem(dataItemName) as ProLink.Core.Client.EnumDataItem;
            if (source != null)
            {
                var value = source.CurrentEnumDataValue;
                if (value != null)
                {
                    var dataItemDefinition = Device.GetDataItemDefinition(value.Name);
                    if (dataItemDefinition != null)
                    {
                        if (dataItemDefinition.Unit != null)
                        {
                            var unit = Device.GetDataItemDefinition(dataItemDefinition.Unit);
                            if (unit != null)
                            {

                                // A unit of type FixedUnitDataItem is disabled regardless of the
                                // argument; for example, AfterReadItems passes true, yet a fixed
                                // unit stays off.
                                if (unit.TypeOf == "FixedUnitDataItem")
                                    enable = false;

                                EnableDisablecontrol(unit.Name, enable);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the same source-to-unit chain as OnRangeValuesChanged, but acts only when the
        /// changed item is the source's unit item. While that item is hot, the fields for
        /// dataItemUnitName are disabled, and otherwise enabled; for "TertiaryMAOSourceUnit" those
        /// are LRV and URV.
        /// </summary>
        public void OnUnitChanged(string dataItemName,string dataItemUnitName,DataItemEventArgs eventAgrs)
        {
            var source = _DeviceWidget.GetItem(dataItemName) as ProLink.Core.Client.EnumDataItem;
            if (source != null)
            {
                var value = source.CurrentEnumDataValue;
                if (value != null)
                {
                    var dataItemDefinition = Device.GetDataItemDefinition(value.Name);
                    if (dataItemDefinition != null)
                    {
                        if (dataItemDefinition.Unit != null)
                        {
                            var unit = Device.GetDataItemDefinition(dataItemDefinition.Unit);
                            if (unit != null)
                            {
                                if (eventAgrs.Item.Name == unit.Name)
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
                }
            }
        }


        #region 6 Wire Tertiary Support
        /// <summary>
        /// After the base read handler, updates the wizard buttons for certain device types and
        /// chooses main or _temp range fields and the matching cutoff field. It then refreshes the
        /// flash message and range locks, and in non-HART mode sets cutoff and direction enablement
        /// and swaps the dynamic group. It ends with the Gas/Liquid swap, fault-setting visibility,
        /// NaN cutoff handling and valve groups.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            string value = string.Empty;
            string require = string.Empty;

            // Both channel assignments are read from the device rather than from the event.
            value = Device.ReadValue<string>("OutputChannelCTypeAssignment");
            require = Device.ReadValue<string>("OutputChannelDTypeAssignment");


            // For device types 70 and 71 on ConfigIOMA3ScreenWidget, the wizard buttons are set
            // when neither channel D nor channel B is licensed.
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71)
            {
                if (_DeviceWidget.Name == "ConfigIOMA3ScreenWidget")
                {
                    if ((!Device.IsFeatureSetMatch("IsChannelDLicensed") && !(Device.IsFeatureSetMatch("IsChannelBLicensed"))))
                    {
                        ApplyWizardButtonState();
                    }
                }
            }
            
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71)
                if (_DeviceWidget.Name == "ConfigIOMA3ScreenWidget")
                {
                    // Same device types and screen, this time when channel D is unlicensed and
                    // channel B is a secondary output; both blocks may run, and each sets the same
                    // button state.
                    if(!Device.IsFeatureSetMatch("IsChannelDLicensed") && Device.IsFeatureSetMatch("IsChannelBSecondaryOutput"))
                    {
                        ApplyWizardButtonState();

                    }
                }

            if (value != null)
            {
                // && binds tighter than ||, so this reads as (type 72, ConfigIOMA3ScreenWidget and
                // IsChannelCTertiaryOutput) or (type 72 and channel C assignment "6"); the second
                // case applies on any screen.
                if (Device.Identity.DeviceTypeCode == 72 && _DeviceWidget.Name == "ConfigIOMA3ScreenWidget" && Device.IsFeatureEnabled("IsChannelCTertiaryOutput") || Device.Identity.DeviceTypeCode == 72 && value.ToString() == "6")
                {
                    ApplyWizardButtonState();
                }
            }

            if (require != null && value != null)
            {
                // Types 70 and 71 on ConfigIOMA3ScreenWidget set the buttons when the channel D
                // assignment is "6"; the value check above only guards entry.
                if ((Device.Identity.DeviceTypeCode == 70 && _DeviceWidget.Name == "ConfigIOMA3ScreenWidget" && require.ToString() == "6") || 
                     (Device.Identity.DeviceTypeCode == 71 && _DeviceWidget.Name == "ConfigIOMA3ScreenWidget" && require.ToString() == "6"))
                {
                    ApplyWizardButtonState();
                }
            }

            var source1 = _DeviceWidget.GetItem("TertiaryMAOSource") as ProLink.Core.Client.EnumDataItem;
            if (source1 != null)
            {
                if (source1.Value != null)
                {
                    // On type 70, sources 1, 48 and 55 show the _temp copies of LRV, URV and
                    // cutoff in place of the main ones.
                    if (Device.Identity.DeviceTypeCode == 70)
                    {
                        if (source1.Value.ToString() == "1" || source1.Value.ToString() ==  "48" || source1.Value.ToString() == "55")
                        {
                            _DeviceWidget.ShowOrHideItems(false, "TertiaryMAOLRV", "TertiaryMAOURV", "TertiaryMAOCutoff");
                            _DeviceWidget.ShowOrHideItems(true, "TertiaryMAOLRV_temp", "TertiaryMAOURV_temp", "TertiaryMAOCutoff_temp");
                        }
                        else
                        {
                            _DeviceWidget.ShowOrHideItems(true, "TertiaryMAOLRV", "TertiaryMAOURV", "TertiaryMAOCutoff");
                            _DeviceWidget.ShowOrHideItems(false, "TertiaryMAOLRV_temp", "TertiaryMAOURV_temp", "TertiaryMAOCutoff_temp");
                        }
                    }
                    // Shows the cutoff field that matches the source, as UserValueChanged does.
                    EnableDisableCWCutOffFields((source1.Value).ToString());
                    // On type 61, a source of 208 shows DEN_VelocityCutoff and any other value
                    // hides it.
                    if (Device.Identity.DeviceTypeCode == 61)
                    {
                        if (Convert.ToInt16(source1.Value) == 208)
                        {
                            _DeviceWidget.ShowItem("DEN_VelocityCutoff");
                        }
                        else
                        {
                            _DeviceWidget.HideItem("DEN_VelocityCutoff");
                        }
                    }
                }
            }
            if (source1 != null)
            {
                // A source item with no value takes the branch that hides every cutoff item.
                if (source1.Value == null)
                {
                    EnableDisableCWCutOffFields("100");
                }
            }



            ShowFaultCodeFlashMesage();
           
            // The range fields are unlocked after every read; OnRangeValuesChanged then sets the
            // unit item, which stays disabled for a fixed unit.
            EnableDisableRangaValues("TertiaryMAOSource", true);
            EnableDisableRangaValues("TertiaryMAOSourceUnit", true);
            OnRangeValuesChanged("TertiaryMAOSource", true);

            // The rest of the source handling runs only when the feature set matches "Not IsHart"
            // and the read included TertiaryMAOSource.
            if (Device.IsFeatureSetMatch("Not IsHart"))
            {
                if (eventArgs.ItemValueResultCollection.Contains("TertiaryMAOSource"))
                {

                    // The cutoff is enabled first and then set again below from the source value.
                    _DeviceWidget.EnableOrDisableItems(true, "TertiaryMAOCutoff");
                    if (eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value != null)
                    {

                        // On type 70, a source in GetNOCVariableState's list also enables cutoff
                        // and direction.
                        isNOCTertiaryVariable = GetNOCVariableState(Convert.ToInt16(eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value));

                        // Sources in this fixed list, or a NOC source, enable cutoff and
                        // direction, and any other source disables both; for example 23 enables
                        // them and 1 disables them.
                        if (eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "0" || eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "5" ||
                            eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "62" || eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "23" ||
                            eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "16" || eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "26" ||
                            eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "29" || eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "91" ||
                            eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "73" || eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "75" ||
                            eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "78" || eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "81" || 
                            eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "74" || eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "79" ||
                            eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == "205"||isNOCTertiaryVariable) 
                        {
                            _DeviceWidget.EnableItem("TertiaryMAOCutoff");
                            _DeviceWidget.EnableItem("TertiaryMAODirection");

                        }
                        else
                        {
                            _DeviceWidget.DisableItem("TertiaryMAOCutoff");
                            _DeviceWidget.DisableItem("TertiaryMAODirection");
                        }

                        // Same group naming as AfterSubscribe; for example, source 0 gives "T0".
                        string dynamicGroup = "T" + eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString();

                        var layoutcontrol = _DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
                        if (layoutcontrol != null)
                        {
                            var container = layoutcontrol.ControlList["Layout"] as IProLinkContainerControl;
                            if (container != null)
                            {
                                // A different previous group is removed from both the container
                                // and its ControlList before the new one is considered.
                                if (TertiarycurrentDynamicGroup != null && dynamicGroup != TertiarycurrentDynamicGroup)
                                {
                                    container.RemoveControl(TertiarycurrentDynamicGroup);
                                    container.ControlList.Remove(TertiarycurrentDynamicGroup);
                                }

                                IProLinkControl con = container as IProLinkControl;
                                   
                                // The outer Not IsHart test plays the role of AfterSubscribe's
                                // IsHart check.
                                if (!container.ControlList.Contains(dynamicGroup))
                                {                                                                        
                                    // The field is set before the add, so from this point it names
                                    // the new group.
                                    TertiarycurrentDynamicGroup = dynamicGroup;
                                    var Group = con.Definition.GetElement(dynamicGroup) as ControlDefinition;                                    
                                                                            container.AddControl(Group);
                                                                            SetSensorLimits(Group);                                   
                                }
                            }
                            // Fixed-unit values are refreshed even when the group was already in
                            // the layout.
                            if (eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == CMDensityFixedUnit)
                                setCMFixedUnit();
                            if (eventArgs.ItemValueResultCollection["TertiaryMAOSource"].Value.ToString() == CMDensityFixedBaumeUnit)
                                setCMFixedBaumeUnit();
                        }
                    }
                }



            }
            // Same Gas/Liquid swap as AfterSubscribe, run after every read on the last group
            // added.
            if (TertiarycurrentDynamicGroup != null)
            {
                if (TertiarycurrentDynamicGroup == "T5" && Device.IsFeatureEnabled("Gas"))
                {
                    string msg = "T62";
                    UpdateSensorLimitGroups(msg, TertiarycurrentDynamicGroup);

                }
                else if (TertiarycurrentDynamicGroup == "T62" && Device.IsFeatureEnabled("Liquid"))
                {
                    string msg = "T5";
                    UpdateSensorLimitGroups(msg, TertiarycurrentDynamicGroup);
                }
            }
            




            // Fault-setting visibility follows the fault indication only when the read returned
            // it.
            if (eventArgs.ItemValueResultCollection.Contains("TertiaryMAOFaultIndication"))
            {
                HideShowDependent("TertiaryMAOFaultIndication");
            }

            // A NaN cutoff value from the device disables the cutoff item.
            if (eventArgs.ItemValueResultCollection.Contains("TertiaryMAOCutoff"))
                EnableDisableFlowCutOff(eventArgs.ItemValueResultCollection["TertiaryMAOCutoff"]);

            // Valve groups follow the source and the Batcher feature; PCF groups are shown
            // afterwards.
            EnableAnalogValveControls();

            EnableDisablePCFControl();
        }

        /// <summary>
        /// Finds the Task2ConfigureIOWizard widget through the device context and, if it is a
        /// WizardWidget, sets its three button flags to true, false, true; a missing widget or one
        /// of another type is left alone.
        /// </summary>
        private void ApplyWizardButtonState()
        {
            var wizard = Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (wizard != null)
            {
                var wizardWidget = wizard.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    wizardWidget.SetButtonState(true, false, true);
                }
            }
        }

        /**
         * Assigns the fixed values from the tag definitions to the items of the sensor limit group
         **/
        public void SetSensorLimits(ControlDefinition controlDefinition)
        {
            // A null definition is ignored; otherwise each child element's name is looked up as a
            // widget item and given its tag's fixed value.
            if (controlDefinition != null)
            {
                foreach (ElementDefinition definition in controlDefinition.Children)
                {
                    ProLink.Core.Client.DataItem dataItem = _DeviceWidget.GetItem(definition.Name);
                    AssignValue(dataItem);
                }
            }
        }

        /// <summary>
        /// Enables the valve option groups only when the source is 110 or 111 and the Batcher
        /// feature is on; Convert.ToInt32 turns a null value into 0, which matches neither.
        /// AnalogValveSetPoint then follows the Enable3PositionAnalogValve flag read as a bool.
        /// </summary>
        private void EnableAnalogValveControls()
        {
            const int drivegain = 110;
            const int signal = 111;

            ProLink.Core.Client.DataItem source = _DeviceWidget.GetItem("TertiaryMAOSource");
            if (source != null)
            {
                var valve = (Convert.ToInt32(source.Value) == drivegain || Convert.ToInt32(source.Value) == signal);
                var feature = Device.IsFeatureEnabled("Batcher");
                // & on two bools gives the same result as &&; both sides are already evaluated
                // anyway.
                var enable = valve & feature;
                _DeviceWidget.EnableOrDisableGroups(enable, "VolveControlOptions", "AnalogValve");
                _DeviceWidget.EnableOrDisableItems(_DeviceWidget.GetValue<bool>("Enable3PositionAnalogValve"), "AnalogValveSetPoint");
            }
        }

        /// <summary>
        /// Shows the VolveControlOptions and AnalogValve groups; enable is fixed at true, so they
        /// are shown on every read.
        /// </summary>
        private void EnableDisablePCFControl()
        {
            var deviceType = Device.Identity.DeviceTypeCode;
            var enable = true;
            _DeviceWidget.ShowOrHideGroups(enable, "VolveControlOptions", "AnalogValve");
        }

        /// <summary>
        /// Makes the AnalogOutputFlashMessage status control visible with the
        /// AnalogOutputFlashMessageEnabled status, or hides it; the status is set only when
        /// showing, and a control of another type is ignored.
        /// </summary>
        private void ShowFlashMessage(bool show)
        {
           if(show)
            {
                var DAIfaultCodeControl = _DeviceWidget.GetControl("AnalogOutputFlashMessage") as IProLinkStatusControl;
                if (DAIfaultCodeControl != null)
                {
                    DAIfaultCodeControl.Visible = true;
                    DAIfaultCodeControl.SetStatus("AnalogOutputFlashMessageEnabled");   
                }
            }
            else
            {
                var DAIfaultCodeControl = _DeviceWidget.GetControl("AnalogOutputFlashMessage") as IProLinkStatusControl;
                if (DAIfaultCodeControl != null)
                {
                    DAIfaultCodeControl.Visible = false;
                }
            }
        }

        /// <summary>
        /// Maps a channel name to its fields: the source covers LRV, URV and cutoff, the source
        /// unit only LRV and URV, and any other name changes nothing.
        /// </summary>
        private void EnableDisableRangaValues(string channelType, bool enable)
        {
            string[] fields = null;
            if (channelType == "TertiaryMAOSource")
            {
                fields = new string[] {"TertiaryMAOLRV", "TertiaryMAOURV", "TertiaryMAOCutoff" };
            }
            else if (channelType == "TertiaryMAOSourceUnit")
            {
                fields = new string[] { "TertiaryMAOLRV", "TertiaryMAOURV" };
            }
            if (fields != null)
            {
                foreach (var field in fields)
                {
                    EnableDisablecontrol(field, enable);
                }
            }
        }

        /// <summary>
        /// Sets Enabled on the data item rather than on a control. ActiveCurveUnitCode is skipped,
        /// so range and unit updates here never change that item.
        /// </summary>
        private void EnableDisablecontrol(string itemName, bool enable)
        {
            var item = _DeviceWidget.GetItem(itemName);
            if (item != null && itemName != "ActiveCurveUnitCode")
                item.Enabled = enable;
        }

        /// <summary>
        /// Disables the item named by the result when its value converts to NaN; null results or
        /// values change nothing, and a number leaves the item's state as it was.
        /// </summary>
        private void EnableDisableFlowCutOff(ItemValueResult result)
        {
            if (result != null)
            {
                if (result.Value != null)
                {
                    var toggle = _DeviceWidget.GetItem(result.Name);
                    if (Double.IsNaN(Convert.ToDouble(result.Value)))
                    {
                        _DeviceWidget.DisableItem(result.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Only TertiaryMAOFaultIndication is handled: TertiaryMAOFaultSetting is shown for
        /// indication values 0 or 1 and hidden for others.
        /// </summary>
        private void HideShowDependent(string name)
        {
            var value = _DeviceWidget.GetValue<int>(name);
            if (name == "TertiaryMAOFaultIndication")
            {
                _DeviceWidget.ShowOrHideIfValueMatchAny<Int32>("TertiaryMAOFaultIndication", new Int32[] { 0, 1 }, "TertiaryMAOFaultSetting");
            }
        }
        #endregion
        #region Downloading PV scaling and Fault indication values
        /**
         * Assign a field's value with the hardcoded value from the tag definition
         **/
        private void AssignValue(DataItem dataItem)
        {
            // Looks up the item's tag in the NDDA device configuration and, if FixedValue parses
            // as a double in the current culture, writes it to the item; for example, a FixedValue
            // of "4" sets 4.0. A null item, missing tag, or blank or unparsable text leaves the
            // value unchanged.
            if (dataItem == null) return;

            ProLink.Core.NDDADataItemDefinition def = Device.NDDADeviceConfiguration.GetDataItemTag(dataItem.Name);

            Double value;
            if (def != null && !string.IsNullOrWhiteSpace(def.FixedValue) && double.TryParse(def.FixedValue, out value))
            {
                dataItem.Value = value;
            }
        }
        #endregion
        /// <summary>
        /// Before a write, on HART devices only, adds a TertiaryMAOFaultSetting value when the
        /// batch carries TertiaryMAOFaultIndication without it. Indication 0 gives 22, 1 gives 3.2
        /// (both as float), and any other indication gives 0. Writes from non-HART devices pass
        /// through after the base handler.
        /// </summary>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            // Hart related
            if (!Device.IsFeatureEnabled("IsHart"))
            {
                return;
            }

            // ********* Following code is to update FaultSetting values for current out put ******************** //
            var mA = 0;
            var NAMUR = 1;
            // Maps each fault indication item to its fault setting item; the loop handles any
            // number of pairs, though one is listed.
            var faultvalues = new Dictionary<String, String>();
            faultvalues.Add("TertiaryMAOFaultIndication", "TertiaryMAOFaultSetting");
            
            foreach (KeyValuePair<string, string> values in faultvalues)
            {
                // A default fault setting is added only when the write carries the fault indication
                // but not its fault setting, so a value the user entered is never overwritten.
                if (eventArgs.ItemValueCollection.Contains(values.Key) && !eventArgs.ItemValueCollection.Contains(values.Value))
                {
                    // The indication is read as an integer for the comparisons below.
                    var value = Convert.ToInt32(eventArgs.ItemValueCollection[values.Key].Value);
                    var isvaluechanged = new ProLink.Core.ItemValue(values.Value);
                    // The item is added with 0 and then overwritten for indication 0 or 1, so any
                    // other indication writes 0.
                    isvaluechanged.Value = 0;
                    eventArgs.ItemValueCollection.Add(isvaluechanged);
                    if (values.Key == "TertiaryMAOFaultIndication")
                    {
                        if (value == mA)
                        {
                            isvaluechanged.Value = (float)22;
                        }
                        else if (value == NAMUR)
                        {
                            isvaluechanged.Value = (float)3.2;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only on device type 70 and only for the listed source values; every other
        /// device type or value gives false.
        /// </summary>
        public bool GetNOCVariableState(int value)
        {
            var NOCSource = false;

            if (Device.Identity.DeviceTypeCode == 70)
            {
                switch (value)
                {
                    case 76:
                    case 77:
                    case 80:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                    case 86:
                    case 87:
                    case 88:
                    case 89:
                    case 90:
                    case 186:
                    case 192:
                    case 195:
                        NOCSource = true;
                        break;
                    default:
                        break;
                }
            }
            return NOCSource;
        }

        /// <summary>
        /// Disables ActiveCurveUnitCode and CurveNConcUnitsCode when TertiaryMAOSource changes to
        /// 32. Other items, and null names or values, are ignored, and nothing here re-enables the
        /// two items for other sources.
        /// </summary>
        private void DisableActiveCMUnit(DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item != null)
            {
                if (eventArgs.Item.Name != null)
                {
                    if (eventArgs.Item.Name == "TertiaryMAOSource" && eventArgs.Item.Value != null)
                    {
                        if (eventArgs.Item.Value.ToString() == "32")
                        {
                            _DeviceWidget.DisableItem("ActiveCurveUnitCode");
                            _DeviceWidget.DisableItem("CurveNConcUnitsCode");
                        }
                    }
                }
            }
        }
        #endregion
    }
}
