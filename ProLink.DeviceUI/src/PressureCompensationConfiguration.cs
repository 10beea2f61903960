/*
 * Keeps a device widget's pressure-compensation controls in step with the device's data. On
 * subscribe and after every read, it sets the recommended-values group, the pressure-source group
 * and items, the pressure label texts, and the enable state of the unit/offset pair. User edits
 * and device value changes re-run only the parts they affect. EnableDisablePressureSource is
 * shared by every path and, for source "1", fills PressurePollingSlot from the polled-variable
 * codes. Device type codes gate several steps: 70, 71, 72, 73 and 75 for the group rules, 70, 72
 * and 73 for the compensation status note, and 61 for bypassing the hiding in EnableDisableGroup.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// All state lives in the items and controls of _DeviceWidget; the class itself holds only
    /// string constants, so each handler re-reads current values rather than caching them.
    /// </summary>
    class PressureCompensationConfiguration : WidgetMediatorBase
    {
        /// <summary>
        /// Item key used both as a widget item (GetItem) and as a device definition
        /// (GetDataItemDefinition).
        /// </summary>
        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        //PressureExternalPolling1|2|3|4 layouts
        private const string ExternalPolling1Group = "PressureExternalPolling1";
        private const string ExternalPolling2Group = "PressureExternalPolling2";
        private const string ExternalPolling3Group = "PressureExternalPolling3";
        private const string ExternalPolling4Group = "PressureExternalPolling4";
        public PressureCompensationConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        } // PressureCompensationConfiguration

        /// <summary>
        /// Sets the recommended-values group and the source-dependent items before the first read,
        /// so the widget does not start in a stale layout.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
                            Device.Identity.DeviceTypeCode == 75)
            {
                DataItem sensorFailedItem = _DeviceWidget.GetItem("SensorFailed");
                // A missing item or a null value leaves the group as it is; only a read value
                // decides visibility.
                if (sensorFailedItem?.Value != null)
                {
                    // 0 shows the group and any other number, e.g. 1, hides it.
                    if (Convert.ToInt16(sensorFailedItem.Value) == 0)
                    {
                        _DeviceWidget.ShowGroup("RecommendedValues");
                    }
                    else
                    {
                        _DeviceWidget.HideGroup("RecommendedValues");
                    }//if

                }//if
            }
            EnableDisablePressureSource();
        }//AfterSubscribe
        /// <summary>
        /// Runs in this order: labels, recommended values, HART correction factors, source group,
        /// and then the source, offset and status refreshes. The later calls can re-show items that
        /// the group rules just hid.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Labels are rewritten only from software revision 17 up, and only when none of the
            // three Orion feature flags is enabled; otherwise the labels keep their default text.
            if (Device.Identity.SoftwareRevision >= 17 && !Device.IsFeatureEnabled("IsOrionViscomaster") && !Device.IsFeatureEnabled("IsOrionViscomasterDynamic") && !Device.IsFeatureEnabled("IsOrionViscDradatia"))
            {
                SetPressureLabel();
            }
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
                            Device.Identity.DeviceTypeCode == 75)
            {
                DataItem sensorFailedItem = _DeviceWidget.GetItem("SensorFailed");
                if (sensorFailedItem?.Value != null)
                {
                    if (Convert.ToInt16(sensorFailedItem.Value) == 0)
                    {
                        _DeviceWidget.ShowGroup("RecommendedValues");
                    }
                    else
                    {
                        _DeviceWidget.HideGroup("RecommendedValues");
                    }//if

                }//if
                // With the HART feature enabled, both correction factors are disabled; without it,
                // both are enabled.
                if (Device.IsFeatureEnabled("IsHart"))
                {
                    _DeviceWidget.DisableItem("PressureCorrectionFactorForDensity");
                    _DeviceWidget.DisableItem("PressureCorrectionFactorForFlow");
                }
                else
                {
                    _DeviceWidget.EnableItem("PressureCorrectionFactorForDensity");
                    _DeviceWidget.EnableItem("PressureCorrectionFactorForFlow");
                }
            }
            // The same decision tree appears in DeviceValueChanged; change both together or the
            // widget will show different states after a read and after a device change.
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
                            Device.Identity.DeviceTypeCode == 75)
            {
                var enableCoriolisPressureCompItem = _DeviceWidget.GetItem(EnableCoriolisPressureComp);
                if (enableCoriolisPressureCompItem != null && enableCoriolisPressureCompItem.Value != null)
                {
                    if (Convert.ToBoolean(enableCoriolisPressureCompItem.Value))
                    {

                        var fuelConsumptionItem = _DeviceWidget.GetItem("EnableFuelConsumption");
                        // With the fuel-efficiency licence and a readable EnableFuelConsumption,
                        // the group shows only while fuel consumption is off. Without the licence,
                        // or with that item missing or null, it always shows while compensation is
                        // on.
                        if (_DeviceWidget.Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && fuelConsumptionItem != null && fuelConsumptionItem.Value != null)
                        {
                            if (!Convert.ToBoolean(fuelConsumptionItem.Value))
                            {
                                _DeviceWidget.ShowGroup("PressureSourceGroup");
                                _DeviceWidget.ShowItem("PressureSource");
                            }
                            else
                            {
                                // The PM configuration grid never hides the group, whatever the
                                // fuel-consumption value.
                                if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                                    _DeviceWidget.HideGroup("PressureSourceGroup");
                            }
                        }
                        else
                        {
                            _DeviceWidget.ShowGroup("PressureSourceGroup");
                            _DeviceWidget.ShowItem("PressureSource");
                        }
                    }
                    else
                    {
                        if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                            _DeviceWidget.HideGroup("PressureSourceGroup");
                    }
                }
            }
            // Called after the group logic so that the source-specific show/hide and slot choice
            // apply last.
            EnableDisablePressureSource();
            EnableDisableOffset();
            // Device type codes 71 and 75 are left out here, although the blocks above include
            // them.
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73)
                EnableOrDisablePCompStatus();
        }//AfterReadItems
        /// <summary>
        /// Only the edited item's name is examined; each case touches only the items that depend on
        /// it.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "PressureSource":
                    EnableDisablePressureSource();
                    break;
                case "PressureUnitCode":
                    // Unit code and offset lock each other. While one is hot the other is
                    // disabled, and the lock lifts once it is no longer hot. EnableDisableOffset
                    // applies the same rule after reads.
                    if (eventArgs.Item.IsHot)
                    {
                        _DeviceWidget.DisableItem("DEN_PressureOffset");
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("DEN_PressureOffset");
                    }
                    break;
                // A slot edit needs no follow-up here, so this case falls through to nothing, like
                // default.
                case "PressurePollingSlot":
                    break;
                case "DEN_PressureOffset":
                    if (eventArgs.Item.IsHot)
                    {
                        _DeviceWidget.DisableItem("PressureUnitCode");
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("PressureUnitCode");
                    }
                    break;
                default:
                    break;
            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Turning compensation on or off re-runs the full group visibility, including the
            // polling layouts.
            if (eventArgs.Item.Name == "EnableCoriolisPressureComp")
            {
                EnableDisableGroup();
            }
            else if (eventArgs.Item.Name == "PressureType")
            {
                // Same revision and Orion gate as in AfterReadItems; only a PressureType change
                // can alter the labels.
                if (Device.Identity.SoftwareRevision >= 17 && !Device.IsFeatureEnabled("IsOrionViscomaster") && !Device.IsFeatureEnabled("IsOrionViscomasterDynamic") && !Device.IsFeatureEnabled("IsOrionViscDradatia"))
                {
                    SetPressureLabel();
                }
            }
            // This is a separate if rather than an else-if, so an EnableCoriolisPressureComp
            // change runs both EnableDisableGroup above and this source-group logic.
            if (eventArgs.Item.Name == "EnableCoriolisPressureComp" || eventArgs.Item.Name == "EnableFuelConsumption")
            {
                if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
                       Device.Identity.DeviceTypeCode == 75)
                {
                    var enableCoriolisPressureCompItem = _DeviceWidget.GetItem("EnableCoriolisPressureComp");
                    if (enableCoriolisPressureCompItem != null && enableCoriolisPressureCompItem.Value != null)
                    {
                        if (Convert.ToBoolean(enableCoriolisPressureCompItem.Value))
                        {

                            var fuelConsumptionItem = _DeviceWidget.GetItem("EnableFuelConsumption");
                            if (_DeviceWidget.Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && fuelConsumptionItem != null && fuelConsumptionItem.Value != null)
                            {
                                if (!Convert.ToBoolean(fuelConsumptionItem.Value))
                                {
                                    _DeviceWidget.ShowGroup("PressureSourceGroup");
                                    _DeviceWidget.ShowItem("PressureSource");
                                }
                                else
                                {
                                    if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                                        _DeviceWidget.HideGroup("PressureSourceGroup");
                                }
                            }
                            else
                            {
                                _DeviceWidget.ShowGroup("PressureSourceGroup");
                                _DeviceWidget.ShowItem("PressureSource");
                            }
                        }
                        else
                        {
                            if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                                _DeviceWidget.HideGroup("PressureSourceGroup");
                        }
                    }

                }
            }
            else if (eventArgs.Item.Name == "SNS_MF_Press_Effect" || eventArgs.Item.Name == "SensorType_Str16")
            {
                // Sensor value changes only re-evaluate the status note, and only for codes 70, 72
                // and 73.
                if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73)
                    EnableOrDisablePCompStatus();
            }

        }//DeviceValueChanged
        /// <summary>
        /// PressureType 0 selects the Orion unit label and the gauge base-pressure label; any other
        /// value, e.g. 1, selects the gas and absolute labels. A control that is missing or of
        /// another control type is skipped, and the other is still updated.
        /// </summary>
        private void SetPressureLabel()
        {
            var pressureTypeItem = _DeviceWidget.GetItem("PressureType") as EnumDataItem;
            if (pressureTypeItem != null && pressureTypeItem.Value != null)
            {
                var pUnitControl = _DeviceWidget.GetControl("PressureUnitCode") as SelectControl;
                if (pUnitControl != null)
                {
                    if (Convert.ToInt16(pressureTypeItem.Value) == 0)
                    {
                        pUnitControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("PressureUnit_Orion"));
                    }
                    else
                    {
                        pUnitControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("PressureUnit_Gas"));
                    }
                }
                var pBaseControl = _DeviceWidget.GetControl("DEN_BasePressure") as TextControl;
                if (pBaseControl != null)
                {
                    if (Convert.ToInt16(pressureTypeItem.Value) == 0)
                    {
                        pBaseControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("DEN_BasePressureGauge"));

                    }
                    else
                    {
                        pBaseControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("DEN_BasePressureAbsolute"));
                    }
                }
            }
        }

        /// <summary>
        /// The two checks run independently: if both items are hot, both are disabled; if neither
        /// is hot, both are enabled.
        /// </summary>
        private void EnableDisableOffset()
        {
            var Denpressureoffset = _DeviceWidget.GetItem("DEN_PressureOffset");
            if (Denpressureoffset != null && Denpressureoffset.IsHot)
            {
                _DeviceWidget.DisableItem("PressureUnitCode");
            }
            else
            {
                _DeviceWidget.EnableItem("PressureUnitCode");
            }
            var pressureUnitCode = _DeviceWidget.GetItem("PressureUnitCode");
            if (pressureUnitCode != null && pressureUnitCode.IsHot)
            {
                _DeviceWidget.DisableItem("DEN_PressureOffset");
            }
            else
            {
                _DeviceWidget.EnableItem("DEN_PressureOffset");
            }
        }

        /// <summary>
        /// For device type code 61, nothing is hidden and only the source rules are re-applied. For
        /// other codes, nothing happens unless the device defines the enable item. A null value
        /// converts to false, so it counts as compensation off.
        /// </summary>
        private void EnableDisableGroup()
        {
            if (Device.Identity.DeviceTypeCode != 61)
            {
                DataItemDefinition enableCoriolisPressureCompDef = Device.GetDataItemDefinition(EnableCoriolisPressureComp);
                if (enableCoriolisPressureCompDef != null)
                {
                    if (!Convert.ToBoolean(_DeviceWidget.GetItem(EnableCoriolisPressureComp).Value))
                    {
                        // The PM grid keeps the source controls visible, but the slot item and all
                        // four polling layouts are hidden for every widget.
                        if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                        {
                            _DeviceWidget.HideItem("PressureSource");
                            _DeviceWidget.HideItem("External_PressureInput");
                            _DeviceWidget.HideGroup("PressureSourcegroup");
                            _DeviceWidget.HideGroup("PressureSource");
                        }
                        _DeviceWidget.HideItem("PressurePollingSlot");
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        _DeviceWidget.HideLayout(ExternalPolling3Group);
                        _DeviceWidget.HideLayout(ExternalPolling4Group);
                        // The external compensation grid keeps the unit and offset visible even
                        // with compensation off; all other widgets hide them.
                        if (_DeviceWidget.Name == "ExternalCompensationConfigurationPropertyGridWidget")
                        {
                            _DeviceWidget.ShowItem("PressureUnitCode");
                            _DeviceWidget.ShowItem("DEN_PressureOffset");
                        }
                        else
                        {
                            _DeviceWidget.HideItem("PressureUnitCode");
                            _DeviceWidget.HideItem("DEN_PressureOffset");
                        }
                    }
                    else
                    {
                        // Turning compensation on shows the group, then lets the source rules
                        // decide which items inside it appear.
                        _DeviceWidget.ShowGroup("PressureSourcegroup");
                        EnableDisablePressureSource();
                    }
                }
            }
            else
            {
                EnableDisablePressureSource();
            }
        }

        /// <summary>
        /// Switches on the string form of the source value, so "0", "1" and "3" are handled and
        /// anything else, e.g. "2", changes nothing. A missing item or a null value also changes
        /// nothing.
        /// </summary>
        private void EnableDisablePressureSource()
        {
            var pressureSourceItem = _DeviceWidget.GetItem("PressureSource");
            if (pressureSourceItem?.Value != null)
            {
                switch (pressureSourceItem.Value.ToString())
                {
                    // The external input is shown only when the source is not hot. The slot is
                    // reset to -1 in any case.
                    case "0":
                        //External
                        if (!pressureSourceItem.IsHot)
                            _DeviceWidget.ShowItem("External_PressureInput");
                        _DeviceWidget.SetValue("PressurePollingSlot", -1);
                        // Clearing the hot flag keeps the -1 reset from being treated as a user
                        // edit of the slot.
                        _DeviceWidget.GetItem("PressurePollingSlot").IsHot = false;
                        break;
                    case "1":
                        _DeviceWidget.ShowItem("PressureSource");
                        _DeviceWidget.ShowItem("PressureUnitCode");
                        _DeviceWidget.ShowLayout("PressureSource");
                        _DeviceWidget.ShowItem("DEN_PressureOffset");
                        _DeviceWidget.ShowItem("PressurePollingSlot");
                        _DeviceWidget.HideItem("External_PressureInput");
                        // When the user has just chosen source 1 and no slot is set (null or -1),
                        // the default is the last slot whose polled variable reads 251. If no slot
                        // matches, -1 is written and then replaced by 0, and the slot is marked
                        // hot either way. Example: codes 251 at slots 0 and 2 give slot 2.
                        if (pressureSourceItem.IsHot && (_DeviceWidget.GetItem("PressurePollingSlot").Value == null ||
                            System.Convert.ToInt16(_DeviceWidget.GetItem("PressurePollingSlot").Value) == -1))
                        {
                            var slot = GetAvailableDefaultSlot();
                            _DeviceWidget.SetValue("PressurePollingSlot", slot);
                            if (slot != -1)
                                _DeviceWidget.SetHotItem("PressurePollingSlot");
                            else
                            {
                                _DeviceWidget.SetValue("PressurePollingSlot", 0);
                                _DeviceWidget.SetHotItem("PressurePollingSlot");
                            }

                        }
                        // When the source is not hot and the device is live (not simulated, not
                        // offline), the slot follows the device. The last polled variable reading
                        // 53 wins, and a result of -1 leaves the slot unchanged.
                        if (!pressureSourceItem.IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                        {
                            var slot = GetPressureAvaialableSlot();
                            if (slot != -1)
                            {
                                _DeviceWidget.SetValue("PressurePollingSlot", slot);
                            }
                        }
                        break;
                    case "3":
                        // Source 3 hides the external input only while the source is not hot.
                        if (!pressureSourceItem.IsHot)
                            _DeviceWidget.HideItem("External_PressureInput");
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Only with the measurement-confidence feature and a connection type containing neither
        /// "simulation" nor "offline" (a case-sensitive match) does the compensation flag follow
        /// IsPressureCompensationEnabled. In that case the note shows when compensation is not
        /// enabled. Otherwise the flag is enabled and the note is hidden.
        /// </summary>
        private void EnableOrDisablePCompStatus()
        {
            var pressureNoteControl = _DeviceWidget.GetControl("PressureNote");
            if (Device.IsFeatureEnabled("IsMeasurementConfidence") && !Device.Identity.ConnectionType.Contains("simulation") && !Device.Identity.ConnectionType.Contains("offline"))
            {
                _DeviceWidget.EnableOrDisableItems(Device.IsFeatureEnabled("IsPressureCompensationEnabled"), EnableCoriolisPressureComp);
                // The external compensation grid uses the PressureNote control; every other widget
                // uses the PressureMsg item.
                if (_DeviceWidget.Name != null && _DeviceWidget.Name == "ExternalCompensationConfigurationPropertyGridWidget")
                {
                    if (pressureNoteControl != null)
                    {
                        if (!Device.IsFeatureEnabled("IsPressureCompensationEnabled"))
                        {
                            _DeviceWidget.ShowControl(pressureNoteControl);
                        }
                        else
                        {
                            _DeviceWidget.HideControl(pressureNoteControl);
                        }
                    }
                }
                else
                {
                    _DeviceWidget.ShoworHideVisibilityItem("PressureMsg", !Device.IsFeatureEnabled("IsPressureCompensationEnabled"));
                }
            }
            else
            {
                _DeviceWidget.EnableItem(EnableCoriolisPressureComp);
                if (_DeviceWidget.Name != null && _DeviceWidget.Name == "ExternalCompensationConfigurationPropertyGridWidget")
                {
                    if (pressureNoteControl != null)
                        _DeviceWidget.HideControl(pressureNoteControl);
                }
                else
                {
                    _DeviceWidget.ShoworHideVisibilityItem("PressureMsg", false);
                }
            }
        }

        /// <summary>
        /// Checks the four polled-variable codes in slot order, with later matches overwriting
        /// earlier ones, so it returns the highest slot index (0–3) whose DeviceValue is 53, or -1
        /// if none. Example: codes 53, 0, 53, 0 give 2. A null DeviceValue converts to 0 and so
        /// never matches.
        /// </summary>
        private int GetPressureAvaialableSlot()
        {
            int retval = -1;

            var polledVariable1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVariable1 != null && Convert.ToInt32(polledVariable1.DeviceValue) == 53)
            {
                retval = 0;
            }
            var polledVariable2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVariable2 != null && Convert.ToInt32(polledVariable2.DeviceValue) == 53)
            {
                retval = 1;
            }
            var polledVariable3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVariable3 != null && Convert.ToInt32(polledVariable3.DeviceValue) == 53)
            {
                retval = 2;
            }
            var polledVariable4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVariable4 != null && Convert.ToInt32(polledVariable4.DeviceValue) == 53)
            {
                retval = 3;
            }
            return retval;
        }
        /// <summary>
        /// Same scan as GetPressureAvaialableSlot but for code 251, returning the last matching
        /// slot index from 0 to 3, or -1 if none matches.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            int retval = -1;

            var polledVariable1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVariable1 != null && Convert.ToInt32(polledVariable1.DeviceValue) == 251)
            {
                retval = 0;
            }
            var polledVariable2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVariable2 != null && Convert.ToInt32(polledVariable2.DeviceValue) == 251)
            {
                retval = 1;
            }
            var polledVariable3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVariable3 != null && Convert.ToInt32(polledVariable3.DeviceValue) == 251)
            {
                retval = 2;
            }
            var polledVariable4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVariable4 != null && Convert.ToInt32(polledVariable4.DeviceValue) == 251)
            {
                retval = 3;
            }
            return retval;
        }
    }
}
