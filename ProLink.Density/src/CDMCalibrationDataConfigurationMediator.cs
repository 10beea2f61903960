/*
 * Drives the calibration-data screen of a density device widget, setting labels, group and layout
 * visibility and item enablement from device values and enabled features. The base hooks carry the
 * work. InitializeSubscription rebuilds the active-calibration list. AfterSubscribe and
 * AfterReadItems apply the full state read from the device, and DeviceValueChanged reapplies only
 * the part tied to the item that changed. Shared helpers build viscosity range captions, gas-set
 * labels and the gas data caption, and each hook calls its base implementation first.
 */
using System;
using System.Text;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Controls;
using System.Windows.Controls;

namespace ProLink.Density
{
    /// <summary>
    /// Holds no state except the logger, so every decision is recomputed from device values and
    /// widget items on each call; nothing is cached between hooks.
    /// </summary>
    public class CDMCalibrationDataConfigurationMediator : WidgetMediatorBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();

        public CDMCalibrationDataConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Because && binds tighter than ||, the revision 17 minimum applies only together with
            // the SpecificGravity feature; RelativeDensity or MolecularWeight alone pass whatever
            // the revision. The same test guards the gas-set labels in AfterSubscribe and
            // AfterReadItems.
            if(((ProLink.Core.Device)Device).Identity.SoftwareRevision >= 17 && 
                Device.IsFeatureEnabled("IsOrionSpecificGravity") ||
                (Device.IsFeatureEnabled("IsOrionRelativeDensity") || Device.IsFeatureEnabled("IsOrionMolecularWeight")))
            {
                UpdateCalibrationLabels();
            }
        }

        /// <summary>
        /// Rebuilds the ActiveCalibration choice list and reselects the value currently stored in
        /// the device; when the item is absent only the widget refresh runs. Any exception is
        /// logged rather than rethrown, so subscription setup still completes.
        /// </summary>
        private void UpdateCalibrationLabels()
        {
            try
            {
                EnumDataItem item = _DeviceWidget.GetItem("ActiveCalibration") as EnumDataItem;
                if (item != null)
                {
                    // The list is emptied before it is refilled, so only the entries produced by
                    // RefreshEnumItems remain.
                    item.RemoveAllEnumItems();
                    item.RefreshEnumItems();
                    // The device value is applied after the refill, so the selection is made
                    // against the rebuilt list rather than the old one.
                    item.SetValue(Device.ReadValue<ushort>("ActiveCalibration"));
                    _DeviceWidget.ClearHotItem("ActiveCalibration");
                }
                // Runs even when the ActiveCalibration item was not found.
                _DeviceWidget.RefreshAsync();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured while updating label in Calibration Data screen", ex);
            }
        }
        /// <summary>
        /// Applies the viscosity range captions and gas-set labels once subscription is done. There
        /// is no try block here, unlike AfterReadItems, so an exception propagates to the caller.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Range captions apply to fork devices that lack the fork-density feature. Each call
            // pairs neighbouring switch points, so switches 0 to 4 yield four captions, scales 0
            // to 3.
            if (Device.IsFeatureEnabled("OrionForks") && !Device.IsFeatureEnabled("IsOrionForkDensity"))
            {
                SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
                SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
                SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
                SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
            }
            if (((ProLink.Core.Device)Device).Identity.SoftwareRevision >= 17 && 
                Device.IsFeatureEnabled("IsOrionSpecificGravity") ||
                (Device.IsFeatureEnabled("IsOrionRelativeDensity") || Device.IsFeatureEnabled("IsOrionMolecularWeight")))
            {
                // Each SGCalibration item's device value is used as a resource key whose text goes
                // onto both the SetN and the GasData_SetN text blocks.
                SetCalibrationLabel("SGCalibration1Label", "Set1", "GasData_Set1");
                SetCalibrationLabel("SGCalibration2Label", "Set2", "GasData_Set2");
                SetCalibrationLabel("SGCalibration3Label", "Set3", "GasData_Set3");
                SetCalibrationLabel("SGCalibration4Label", "Set4", "GasData_Set4");
            }
        }
        /// <summary>
        /// Reapplies every piece of screen state after items are read: gas-set labels, range
        /// captions, calibration-point enablement, the gas data caption, fork-type groups and
        /// interface-format groups. All of it sits in one try block, so an exception in an early
        /// step skips the later ones, and only its message is logged.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            try
            {
                if (((ProLink.Core.Device)Device).Identity.SoftwareRevision >= 17 &&
                Device.IsFeatureEnabled("IsOrionSpecificGravity") ||
                (Device.IsFeatureEnabled("IsOrionRelativeDensity") || Device.IsFeatureEnabled("IsOrionMolecularWeight")))
                {
                    SetCalibrationLabel("SGCalibration1Label", "Set1", "GasData_Set1");
                    SetCalibrationLabel("SGCalibration2Label", "Set2", "GasData_Set2");
                    SetCalibrationLabel("SGCalibration3Label", "Set3", "GasData_Set3");
                    SetCalibrationLabel("SGCalibration4Label", "Set4", "GasData_Set4");
                }
                if (Device.IsFeatureEnabled("OrionForks") && !Device.IsFeatureEnabled("IsOrionForkDensity"))
                {
                    SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
                    SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
                    SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
                    SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
                }
                // Unlike the gas-set label test above, this check has no revision limit.
                if (Device.IsFeatureEnabled("IsOrionSpecificGravity") || Device.IsFeatureEnabled("IsOrionRelativeDensity") ||
                Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    CheckCalibrationPoints();
                    SetLabel();
                }
                if (Device.IsFeatureEnabled("OrionForks"))
                {
                    DataItem dataItem = _DeviceWidget.GetItem("ForkType");
                    // Convert.ToInt16 turns a null value into 0, which matches neither branch
                    // below and leaves the groups as they are.
                    int cCode = Convert.ToInt16(dataItem.Value);
                    // Fork code 2 shows the uncorrected, temperature-corrected and
                    // viscosity-compensation density groups and hides the calculated density
                    // group. Codes 4 and 8 do the reverse. Viscosity and verification data are
                    // shown for all three codes, and any other code changes nothing.
                    if (cCode == 2)
                    {
                        _DeviceWidget.ShowGroup("Viscosity");
                        _DeviceWidget.ShowGroup("UncorrectedDensity");
                        _DeviceWidget.ShowGroup("TempcorrectedDensityFactors");
                        _DeviceWidget.ShowGroup("ViscosityCompensationforDensity");
                        _DeviceWidget.HideGroup("DensityCalculated");
                        _DeviceWidget.ShowGroup("VerificationData");
                    }
                    if ((cCode == 4) ||
                        (cCode == 8))
                    {
                        _DeviceWidget.ShowGroup("Viscosity");
                        _DeviceWidget.HideGroup("UncorrectedDensity");
                        _DeviceWidget.HideGroup("TempcorrectedDensityFactors");
                        _DeviceWidget.HideGroup("ViscosityCompensationforDensity");
                        _DeviceWidget.ShowGroup("DensityCalculated");
                        _DeviceWidget.ShowGroup("VerificationData");
                    }
                }
                DataItem interfaceItem = _DeviceWidget.GetItem("OptionBoardCode");
                // Option board code 23 selects between two interface layouts. An InterfaceType of
                // 0 shows the 7835/7845 format with the temperature and pressure compensation
                // groups. Any other value, or a missing InterfaceType item, shows the CDM100
                // format and hides the compensation groups.
                if (interfaceItem != null && Convert.ToInt16(interfaceItem.Value) == 23)
                {
                    DataItem cdm6700dataItem = _DeviceWidget.GetItem("InterfaceType");
                    if (cdm6700dataItem != null && Convert.ToInt16(cdm6700dataItem.Value) == 0)
                    {
                        _DeviceWidget.HideGroup("CDM100_Format");
                        _DeviceWidget.ShowGroup("7835_7845Format_CDM");
                        _DeviceWidget.ShowGroup("CDMTemperatureCompensation");
                        _DeviceWidget.ShowGroup("CDMPressureCompensation");
                    }
                    else
                    {
                        _DeviceWidget.ShowGroup("CDM100_Format");
                        _DeviceWidget.HideGroup("7835_7845Format_CDM");
                        _DeviceWidget.HideGroup("CDMTemperatureCompensation");
                        _DeviceWidget.HideGroup("CDMPressureCompensation");
                    }

                }

            }
            catch (Exception ex){
                log.Error("BaseViscosityConfigurationMediator.cs :: CDMCalibrationDataConfigurationMediator : AfterReadItems() - " + ex.Message);
            }
        }
        /// <summary>
        /// Turns the item's device value into a string, uses it as a resource key and writes the
        /// resulting text to both named text blocks. It returns without changes if the item, its
        /// device value or either control is missing, or if either control is not a
        /// ProLinkStaticTextBlock, so one label is never set without the other.
        /// </summary>
        private void SetCalibrationLabel(string dataItemName, string setControlName, string gasDataControl)
        {
            DataItem item = _DeviceWidget.GetItem(dataItemName);
            if (item == null || item.DeviceValue == null)
            {
                return;
            }
            IProLinkControl control1 = _DeviceWidget.GetControl(setControlName);
            IProLinkControl control2 = _DeviceWidget.GetControl(gasDataControl);
            if (control1 == null || control2 == null)
            {
                return;
            }
            ProLinkStaticTextBlock textblock1 = control1 as ProLinkStaticTextBlock;
            ProLinkStaticTextBlock textblock2 = control2 as ProLinkStaticTextBlock;
            if (textblock1 == null || textblock2 == null)
            {
                return;
            }
            textblock1.SetLabelText(_DeviceWidget.ResourceProvider.GetString(item.DeviceValue.ToString()));
            textblock2.SetLabelText(_DeviceWidget.ResourceProvider.GetString(item.DeviceValue.ToString()));
        }
        /// <summary>
        /// Sets the GasData caption. With the MolecularWeight feature it appends the gPermol unit
        /// text inside " ( " and " )"; otherwise it uses the plain GasData text. Without a
        /// ProLinkStaticTextBlock named GasData, nothing happens.
        /// </summary>
        private void SetLabel()
        {
            IProLinkControl control = _DeviceWidget.GetControl("GasData");
            ProLinkStaticTextBlock textblock = control as ProLinkStaticTextBlock;
            if (Device.IsFeatureEnabled("IsOrionMolecularWeight"))
            {
                if (control != null && textblock != null)
                {
                    textblock.SetLabelText(_DeviceWidget.ResourceProvider.GetString("GasData")
                                                + " ( " + _DeviceWidget.ResourceProvider.GetString("gPermol") + " )");
                }
            }
            else if (textblock != null)
            {
                textblock.SetLabelText(_DeviceWidget.ResourceProvider.GetString("GasData"));
            }
        }
        /// <summary>
        /// Reacts to one changed item at a time: each block below tests the item name, so only the
        /// state tied to that item is recomputed. On gas-sensing features, a change of
        /// GasMeasurementType refreshes the gas data caption and a change of CalibrationType
        /// refreshes the limit items.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            try
            {
                if (Device.IsFeatureEnabled("IsOrionSpecificGravity") || Device.IsFeatureEnabled("IsOrionRelativeDensity") ||
                Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    if (eventArgs.Item.Name == "GasMeasurementType")
                    {
                        SetLabel();
                    }
                    if (eventArgs.Item.Name == "CalibrationType")
                    {
                        CheckCalibrationPoints();
                    }
                }
                // Unlike AfterReadItems, the board code is read from the device here. A null
                // InterfaceType value falls to the CDM100 branch.
                if (eventArgs.Item.Name == "InterfaceType" && Device.ReadValue<int>("OptionBoardCode") == 23)
                {
                    if(eventArgs.Item.Value!=null && Convert.ToInt16(eventArgs.Item.Value)==0)
                    {
                        _DeviceWidget.HideGroup("CDM100_Format");
                        _DeviceWidget.ShowGroup("7835_7845Format_CDM");
                        _DeviceWidget.ShowGroup("CDMTemperatureCompensation");
                        _DeviceWidget.ShowGroup("CDMPressureCompensation");
                    }
                    else
                    {
                        _DeviceWidget.ShowGroup("CDM100_Format");
                        _DeviceWidget.HideGroup("7835_7845Format_CDM");
                        _DeviceWidget.HideGroup("CDMTemperatureCompensation");
                        _DeviceWidget.HideGroup("CDMPressureCompensation");

                    }
                }
                // Applies the same fork-code mapping as AfterReadItems, and skips it entirely when
                // the new value is null.
                if (eventArgs.Item.Name == "ForkType" && eventArgs.Item.Value != null)
                {
                    int cCode = Convert.ToInt16(eventArgs.Item.Value);
                    if (cCode == 2)
                    {
                        _DeviceWidget.ShowGroup("Viscosity");
                        _DeviceWidget.ShowGroup("UncorrectedDensity");
                        _DeviceWidget.ShowGroup("TempcorrectedDensityFactors");
                        _DeviceWidget.ShowGroup("ViscosityCompensationforDensity");
                        _DeviceWidget.HideGroup("DensityCalculated");
                        _DeviceWidget.ShowGroup("VerificationData");
                    }
                    if ((cCode == 4) ||
                       (cCode == 8))
                    {
                        _DeviceWidget.ShowGroup("Viscosity");
                        _DeviceWidget.HideGroup("UncorrectedDensity");
                        _DeviceWidget.HideGroup("TempcorrectedDensityFactors");
                        _DeviceWidget.HideGroup("ViscosityCompensationforDensity");
                        _DeviceWidget.ShowGroup("DensityCalculated");
                        _DeviceWidget.ShowGroup("VerificationData");
                    }
                }
                // A switch point bounds up to two captions, so a change to switch 1, 2 or 3
                // rebuilds both neighbouring captions, while switch 0 or 4 rebuilds one.
                if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_0" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_1")
                {
                    SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
                }
                if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_1" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_2")
                {
                    SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
                }
                if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_2" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_3")
                {
                    SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
                }
                if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_3" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_4")
                {
                    SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
                }
              

                if (eventArgs.Item.Name == "ViscosityCalibratedRange1")
                {
                    int scaleindex = Device.ReadValue<int>("ViscosityCalibratedRange1");
                    // The calibrated-range value is read as a bit mask, with bits 0 to 3 each
                    // standing for one scale layout.
                    int Scale0 = scaleindex & 1;
                    int Scale1 = scaleindex & 2;
                    int Scale2 = scaleindex & 4;
                    int Scale3 = scaleindex & 8;
                    // Values 5, 9, 10, 11 and 13 show scales 0 and 1 only, whatever bits they
                    // hold; for example 5 has bits 0 and 2 set, yet scale 2 stays hidden.
                    switch (scaleindex)
                    {
                        case 5:
                        case 9:
                        case 10:
                        case 11:
                        case 13:
                            {
                                _DeviceWidget.ShowLayout("VicosityRangescale0s");
                                _DeviceWidget.ShowLayout("VicosityRangescale1s");
                                _DeviceWidget.HideLayout("VicosityRangescale2s");
                                _DeviceWidget.HideLayout("VicosityRangescale3s");
                            }
                            break;
                        // Any other value hides all four layouts and then shows one per set bit.
                        // For example 6 (bits 1 and 2) shows scales 1 and 2, and 0 leaves all four
                        // hidden.
                        default:
                            {
                                _DeviceWidget.HideLayout("VicosityRangescale0s");
                                _DeviceWidget.HideLayout("VicosityRangescale1s");
                                _DeviceWidget.HideLayout("VicosityRangescale2s");
                                _DeviceWidget.HideLayout("VicosityRangescale3s");
                                if (Scale0 >= 1)
                                {
                                    _DeviceWidget.ShowLayout("VicosityRangescale0s");
                                }
                                if (Scale1 >= 1)
                                {
                                    _DeviceWidget.ShowLayout("VicosityRangescale1s");
                                }
                                if (Scale2 >= 1)
                                {
                                    _DeviceWidget.ShowLayout("VicosityRangescale2s");
                                }
                                if (Scale3 >= 1)
                                {
                                    _DeviceWidget.ShowLayout("VicosityRangescale3s");
                                }

                            }
                            break;

                    }

                }
            }
            catch (Exception ex)
            {

                log.Error("BaseViscosityConfigurationMediator.cs :: CDMCalibrationDataConfigurationMediator : DeviceValueChanged() - " + ex.Message);
            }

        }

        /// <summary>
        /// CalibrationType 2 disables the four gas medium limits and UserDefinedCalGas2. Any other
        /// value, a null value or a missing item enables them.
        /// </summary>
        private void CheckCalibrationPoints()
        {
            DataItem item = _DeviceWidget.GetItem("CalibrationType");
            if (item !=null && item.Value!=null && Convert.ToInt16(item.Value) == 2)
            {
                _DeviceWidget.DisableItem("GasMediumLimitSet1");
                _DeviceWidget.DisableItem("GasMediumLimitSet2");
                _DeviceWidget.DisableItem("GasMediumLimitSet3");
                _DeviceWidget.DisableItem("GasMediumLimitSet4");
                _DeviceWidget.DisableItem("UserDefinedCalGas2");

            }
            else
            {
                _DeviceWidget.EnableItem("GasMediumLimitSet1");
                _DeviceWidget.EnableItem("GasMediumLimitSet2");
                _DeviceWidget.EnableItem("GasMediumLimitSet3");
                _DeviceWidget.EnableItem("GasMediumLimitSet4");
                _DeviceWidget.EnableItem("UserDefinedCalGas2");
            }

        }
        /// <summary>
        /// Builds one viscosity range caption from two switch points and the viscosity unit, then
        /// writes it to the text block named ControlName. Both points are read as floats, rounded
        /// to three decimals (0.12345 becomes 0.123) and printed with the round-trip R format. The
        /// label resource serves as the format string and receives the two points and the unit
        /// text, in that order.
        /// </summary>
        private void SetRangeValues(string Range1, string Range2, string label, string ControlName, string unit)
        {
            string gmlabel = string.Empty;
            double range1 = Device.ReadValue<float>(Range1);
            range1 = Math.Round(range1, 3);
            double range2 = Device.ReadValue<float>(Range2);
            range2 = Math.Round(range2, 3);

            EnumDataItem units = _DeviceWidget.GetItem(unit) as EnumDataItem;
            // Nothing is written when the unit item, its current enum value or its value is
            // missing.
            if (units != null && units.CurrentEnumDataValue != null && units.Value!=null)
            {
                // Unit code 253 takes its text from the special unit label item, trimmed. If that
                // item or its value is missing, the caption is set to an empty string.
                if (units.Value.ToString() == "253")
                {
                    DataItem specialUnitlabel = _DeviceWidget.GetItem("DEN_DynViscSpecialUnitLabel");
                    if (specialUnitlabel != null && specialUnitlabel.Value != null)
                    {
                        gmlabel = String.Format(_DeviceWidget.Context.ResourceProvider.GetString(label), range1.ToString("R"), range2.ToString("R"), specialUnitlabel.Value.ToString().Trim());
                    }
                }
                else
                {
                    // Any other unit uses the string form of the current enum value.
                    gmlabel = String.Format(_DeviceWidget.Context.ResourceProvider.GetString(label), range1.ToString("R"), range2.ToString("R"), units.CurrentEnumDataValue.ToString());
                }
                ProLinkStaticTextBlock textbox = _DeviceWidget.GetControl(ControlName) as ProLinkStaticTextBlock;
                if (textbox != null)
                {
                    textbox.SetLabelText(gmlabel);
                }
            }
        }
    }
}
