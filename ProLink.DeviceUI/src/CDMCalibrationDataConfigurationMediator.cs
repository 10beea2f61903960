/*
 * Drives a CDM calibration data widget. It relabels the gas calibration set controls from device
 * items, builds viscosity range captions from pairs of range switch values, and shows or hides
 * groups and layouts by fork type, option board, interface type and calibration mask. After
 * subscribe and after reads, the full set of updates is applied, gated by device feature flags.
 * DeviceValueChanged repeats only the update tied to the item that changed. The read and change
 * handlers catch any exception, log it through the static logger, and skip the rest of that
 * handler. All state lives in the widget and device, reached by item and control name.
 */
using System;
using System.Text;

namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;

    using PLog = global::PLog;

    /// <summary>
    /// Represents a class for handling the CDM calibration data configuration widget.
    /// </summary>
    public class CDMCalibrationDataConfigurationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Ths PLog logger to use for unhandled error logging.
        /// </summary>
        private static readonly PLog.ILog log = PLog.LogManager.GetLogger(typeof(CDMCalibrationDataConfigurationMediator));

        /// <summary>
        /// Initializes a new instance of the <see cref="CDMCalibrationDataConfigurationMediator"/> class.
        /// </summary>
        /// <param name="name">The name to use for identifying this instance.</param>
        /// <param name="dataConfiguration">The <see cref="IDeviceWidget"/> to use for accessing configuration data.</param>
        public CDMCalibrationDataConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :
            base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region Overrides

        /// <summary>
        /// Initializes subscription
        /// </summary>
        public override void InitializeSubscription()
        {
            // Setup complete
            base.InitializeSubscription();

            // Refresh Calibration Labels
            if ((this.Device.Identity.SoftwareRevision >= 17 && this.Device.IsFeatureEnabled("IsOrionSpecificGravity")) || (this.Device.IsFeatureEnabled("IsOrionRelativeDensity")) || (this.Device.IsFeatureEnabled("IsOrionMolecularWeight")))
            {
                // Gating rule: the revision check (>= 17) applies only to IsOrionSpecificGravity,
                // while the relative density and molecular weight flags pass on any revision. For
                // example, revision 16 with only IsOrionSpecificGravity skips this call, but
                // revision 16 with IsOrionRelativeDensity runs it.
                this.UpdateCalibrationLabels();
            }
        }

        /// <summary>
        /// After Subscribe
        /// </summary>
        /// <param name="sender">Object that is calling this method</param>
        /// <param name="eventArgs">Subscription event arguments</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (this.Device.IsFeatureEnabled("OrionForks") && !this.Device.IsFeatureEnabled("IsOrionForkDensity"))
            {
                // Each call combines switch N and switch N+1 into the caption for scale N, so four
                // captions cover the five switches DEN_ViscRangeSwitch_0 to _4. Range captions
                // apply only to fork devices without the IsOrionForkDensity flag.
                this.SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
                this.SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
                this.SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
                this.SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
            }
            if ((this.Device.Identity.SoftwareRevision >= 17 && this.Device.IsFeatureEnabled("IsOrionSpecificGravity")) || (this.Device.IsFeatureEnabled("IsOrionRelativeDensity")) || (this.Device.IsFeatureEnabled("IsOrionMolecularWeight")))
            {
                // Each call takes the data item that supplies the text, then the two static
                // controls that both receive the same resolved caption.
                this.SetCalibrationLabel("SGCalibration1Label", "Set1", "GasData_Set1");
                this.SetCalibrationLabel("SGCalibration2Label", "Set2", "GasData_Set2");
                this.SetCalibrationLabel("SGCalibration3Label", "Set3", "GasData_Set3");
                this.SetCalibrationLabel("SGCalibration4Label", "Set4", "GasData_Set4");
            }
        }

        /// <summary>
        /// Handles the after read items.
        /// </summary>
        /// <param name="eventArgs">The <see cref="ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Each block below is independent, but an exception in one skips every later block in
            // this pass.
            try
            {
                if ((this.Device.Identity.SoftwareRevision >= 17 && this.Device.IsFeatureEnabled("IsOrionSpecificGravity")) || (this.Device.IsFeatureEnabled("IsOrionRelativeDensity")) || (this.Device.IsFeatureEnabled("IsOrionMolecularWeight")))
                {
                    this.SetCalibrationLabel("SGCalibration1Label", "Set1", "GasData_Set1");
                    this.SetCalibrationLabel("SGCalibration2Label", "Set2", "GasData_Set2");
                    this.SetCalibrationLabel("SGCalibration3Label", "Set3", "GasData_Set3");
                    this.SetCalibrationLabel("SGCalibration4Label", "Set4", "GasData_Set4");
                }

                if (this.Device.IsFeatureEnabled("OrionForks") && !this.Device.IsFeatureEnabled("IsOrionForkDensity"))
                {
                    this.SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
                    this.SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
                    this.SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
                    this.SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
                }

                // Unlike the block above, this check has no revision test, so calibration point
                // enabling and the gas data caption are applied for IsOrionSpecificGravity on any
                // revision.
                if (this.Device.IsFeatureEnabled("IsOrionSpecificGravity") || this.Device.IsFeatureEnabled("IsOrionRelativeDensity") || this.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    this.CheckCalibrationPoints();
                    this.SetLabel();
                }

                if (this.Device.IsFeatureEnabled("OrionForks"))
                {
                    var forkConfiguration = this._DeviceWidget.GetItem("ForkType");
                    // The group layout depends on the fork type. SplitGasDensityVisc shows the
                    // uncorrected density, temperature factor and viscosity compensation groups
                    // and hides DensityCalculated. The other two listed types invert those four
                    // groups. Any other value leaves the groups as they are.
                    int fk = Convert.ToInt16(forkConfiguration.Value);
                    if (fk == (int)ForkType.SplitGasDensityVisc)
                    {
                        this._DeviceWidget.ShowGroup("Viscosity");
                        this._DeviceWidget.ShowGroup("UncorrectedDensity");
                        this._DeviceWidget.ShowGroup("TempcorrectedDensityFactors");
                        this._DeviceWidget.ShowGroup("ViscosityCompensationforDensity");
                        this._DeviceWidget.HideGroup("DensityCalculated");
                        this._DeviceWidget.ShowGroup("VerificationData");
                    }

                    if (fk == (int)ForkType.CoriolisDensityOnly || fk == (int)ForkType.GasDensityViscOnly)
                    {
                        this._DeviceWidget.ShowGroup("Viscosity");
                        this._DeviceWidget.HideGroup("UncorrectedDensity");
                        this._DeviceWidget.HideGroup("TempcorrectedDensityFactors");
                        this._DeviceWidget.HideGroup("ViscosityCompensationforDensity");
                        this._DeviceWidget.ShowGroup("DensityCalculated");
                        this._DeviceWidget.ShowGroup("VerificationData");
                    }
                }

                var optionBoard = this._DeviceWidget.GetItem("OptionBoardCode");
                // The format groups are switched only for the CDM sensor option board. The 7845
                // Modbus interface shows the 7835/7845 format and the compensation groups, and any
                // other interface shows the CDM100 format instead. The four groups always change
                // together.
                if (optionBoard != null && Convert.ToInt16(optionBoard.Value) == (int)OptionBoard.CDMSensor)
                {
                    var interfacaType = this._DeviceWidget.GetItem("InterfaceType");
                    if (interfacaType != null && Convert.ToInt16(interfacaType.Value) == (int)OrionTransmitterCommType.Modbus7845Protocol)
                    {
                        this._DeviceWidget.HideGroup("CDM100_Format");
                        this._DeviceWidget.ShowGroup("7835_7845Format_CDM");
                        this._DeviceWidget.ShowGroup("CDMTemperatureCompensation");
                        this._DeviceWidget.ShowGroup("CDMPressureCompensation");
                    }
                    else
                    {
                        this._DeviceWidget.ShowGroup("CDM100_Format");
                        this._DeviceWidget.HideGroup("7835_7845Format_CDM");
                        this._DeviceWidget.HideGroup("CDMTemperatureCompensation");
                        this._DeviceWidget.HideGroup("CDMPressureCompensation");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }
        #endregion

        /// <summary>
        /// Event handling method for Subscription responses
        /// </summary>
        /// <param name="sender">Object that is calling this method</param>
        /// <param name="eventArgs">DataItem event argument</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Unlike AfterReadItems, the interface, fork type and range switch handling here is
            // not gated on OrionForks feature flags. Only the gas label and calibration point
            // updates check features.
            base.DeviceValueChanged(sender, eventArgs);

            try
            {
                if (this.Device.IsFeatureEnabled("IsOrionSpecificGravity") || this.Device.IsFeatureEnabled("IsOrionRelativeDensity") || this.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    if (eventArgs.Item.Name == "GasMeasurementType")
                    {
                        this.SetLabel();
                    }
                    if (eventArgs.Item.Name == "CalibrationType")
                    {
                        this.CheckCalibrationPoints();
                    }
                }

                if (eventArgs.Item.Name == "InterfaceType")
                {
                    // The option board is read from the device directly instead of from a widget
                    // item, so this step does not depend on the widget having that item.
                    var option = this.Device.ReadValue<int>("OptionBoardCode");

                    if (option == (int)OptionBoard.CDMSensor)
                    {
                        // A null interface value takes the else branch and shows the CDM100 format
                        // groups.
                        if (eventArgs.Item.Value != null && Convert.ToInt16(eventArgs.Item.Value) == (int)OrionTransmitterCommType.Modbus7845Protocol)
                        {
                            this._DeviceWidget.HideGroup("CDM100_Format");
                            this._DeviceWidget.ShowGroup("7835_7845Format_CDM");
                            this._DeviceWidget.ShowGroup("CDMTemperatureCompensation");
                            this._DeviceWidget.ShowGroup("CDMPressureCompensation");
                        }
                        else
                        {
                            this._DeviceWidget.ShowGroup("CDM100_Format");
                            this._DeviceWidget.HideGroup("7835_7845Format_CDM");
                            this._DeviceWidget.HideGroup("CDMTemperatureCompensation");
                            this._DeviceWidget.HideGroup("CDMPressureCompensation");
                        }
                    }
                }

                if (eventArgs.Item.Name == "ForkType" && eventArgs.Item.Value != null)
                {
                    int fk = Convert.ToInt16(eventArgs.Item.Value);
                    if (fk == (int)ForkType.SplitGasDensityVisc)
                    {
                        this._DeviceWidget.ShowGroup("Viscosity");
                        this._DeviceWidget.ShowGroup("UncorrectedDensity");
                        this._DeviceWidget.ShowGroup("TempcorrectedDensityFactors");
                        this._DeviceWidget.ShowGroup("ViscosityCompensationforDensity");
                        this._DeviceWidget.HideGroup("DensityCalculated");
                        this._DeviceWidget.ShowGroup("VerificationData");
                    }

                    if (fk == (int)ForkType.CoriolisDensityOnly || fk == (int)ForkType.GasDensityViscOnly)
                    {
                        this._DeviceWidget.ShowGroup("Viscosity");
                        this._DeviceWidget.HideGroup("UncorrectedDensity");
                        this._DeviceWidget.HideGroup("TempcorrectedDensityFactors");
                        this._DeviceWidget.HideGroup("ViscosityCompensationforDensity");
                        this._DeviceWidget.ShowGroup("DensityCalculated");
                        this._DeviceWidget.ShowGroup("VerificationData");
                    }
                }
                // A switch shared by two captions, such as DEN_ViscRangeSwitch_1, matches two of
                // these conditions, so both adjacent captions are rebuilt.
                if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_0" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_1")
                {
                    this.SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
                }
                if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_1" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_2")
                {
                    this.SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
                }
                if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_2" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_3")
                {
                    this.SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
                }
                if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_3" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_4")
                {
                    this.SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
                }

                if (eventArgs.Item.Name == "ViscosityCalibratedRange1")
                {
                    // The mask is read back from the device, not taken from eventArgs. Its four
                    // low bits select range layouts 0 to 3.
                    var value = this.Device.ReadValue<int>("ViscosityCalibratedRange1");
                    int first = value & 1;
                    int second = value & 2;
                    int third = value & 4;
                    int fourth = value & 8;
                    // The listed values override the bit rule and show exactly layouts 0 and 1.
                    // For example, 5 (bits 1 and 4) shows 0s and 1s and hides 2s, while 6 (bits 2
                    // and 4) falls to the default and shows 1s and 2s.
                    switch (value)
                    {
                        case 5:
                        case 9:
                        case 10:
                        case 11:
                        case 13:
                            this._DeviceWidget.ShowLayout("VicosityRangescale0s");
                            this._DeviceWidget.ShowLayout("VicosityRangescale1s");
                            this._DeviceWidget.HideLayout("VicosityRangescale2s");
                            this._DeviceWidget.HideLayout("VicosityRangescale3s");
                            break;
                        default:
                            // All four layouts are hidden first, so each one ends up visible only
                            // when its own bit is set.
                            this._DeviceWidget.HideLayout("VicosityRangescale0s");
                            this._DeviceWidget.HideLayout("VicosityRangescale1s");
                            this._DeviceWidget.HideLayout("VicosityRangescale2s");
                            this._DeviceWidget.HideLayout("VicosityRangescale3s");
                            if (first >= 1)
                            {
                                this._DeviceWidget.ShowLayout("VicosityRangescale0s");
                            }

                            if (second >= 1)
                            {
                                this._DeviceWidget.ShowLayout("VicosityRangescale1s");
                            }

                            if (third >= 1)
                            {
                                this._DeviceWidget.ShowLayout("VicosityRangescale2s");
                            }

                            if (fourth >= 1)
                            {
                                this._DeviceWidget.ShowLayout("VicosityRangescale3s");
                            }

                            break;
                    }
                    
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }

        #region HelperMethods

        /// <summary>
        /// Method to Set Calibration Label for Set 1,2,3,4
        /// </summary>
        /// <param name="dataItemName">dataitem name</param>
        /// <param name="setControlName">set1,set2,set3,set4 name</param>
        /// <param name="gasDataControl">set1,set2,set3,set4 name</param>
        private void SetCalibrationLabel(string dataItemName, string setControlName, string gasDataControl)
        {
            // The caption comes from the item's DeviceValue. A missing item, a missing control, or
            // a control that is not a static text block each end the method with nothing changed.
            var item = this._DeviceWidget.GetItem(dataItemName);

            if (item == null || item.DeviceValue == null)
            {
                return;
            }

            var set1 = this._DeviceWidget.GetControl(setControlName);
            var control1 = this._DeviceWidget.GetControl(gasDataControl);

            if (set1 == null || control1 == null)
            {
                return;
            }

            var staticSet1 = set1 as ProLink.Controls.ProLinkStaticTextBlock;
            var staticControl1 = control1 as ProLink.Controls.ProLinkStaticTextBlock;

            if (staticSet1 == null || staticControl1 == null)
            {
                return;
            }

            // The device value's string form is used as the resource key, and both controls
            // receive the same resolved text.
            staticSet1.SetLabelText(this._DeviceWidget.ResourceProvider.GetString(item.DeviceValue.ToString()));
            staticControl1.SetLabelText(this._DeviceWidget.ResourceProvider.GetString(item.DeviceValue.ToString()));
        }

        /// <summary>
        /// Method to Set label
        /// </summary>
        private void SetLabel()
        {
             
            // For molecular weight devices the gas data caption gets the gPermol resource
            // appended, in the form "GasData ( gPermol text )". Other devices get the plain
            // GasData text.
            var control = this._DeviceWidget.GetControl("GasData");
            var staticTextBlock = control as ProLink.Controls.ProLinkStaticTextBlock;
            if (this.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
            {
                if (control != null && staticTextBlock != null)
                {
                    staticTextBlock.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("GasData") + " ( " + this._DeviceWidget.ResourceProvider.GetString("gPermol") + " )");
                }
            }
            else
            {
                staticTextBlock.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("GasData"));
            }   
        }
   
        /// <summary>
        /// Check UserDefined or FlowCal/Qt calibration is enabled or not
        /// </summary>
        private void CheckCalibrationPoints()
        {
            // When calibration type is FlowCalQt, the four set limits and UserDefinedCalGas2 are
            // disabled. A missing type item, a null value or any other type re-enables all five
            // items.
            var calType = this._DeviceWidget.GetItem("CalibrationType");
            if (calType != null && calType.Value != null && Convert.ToInt16(calType.Value) == (int)ActiveGasCalibration.FlowCalQt)
            {
                this._DeviceWidget.DisableItem("GasMediumLimitSet1");
                this._DeviceWidget.DisableItem("GasMediumLimitSet2");
                this._DeviceWidget.DisableItem("GasMediumLimitSet3");
                this._DeviceWidget.DisableItem("GasMediumLimitSet4");
                this._DeviceWidget.DisableItem("UserDefinedCalGas2");
            }
            else
            {
                this._DeviceWidget.EnableItem("GasMediumLimitSet1");
                this._DeviceWidget.EnableItem("GasMediumLimitSet2");
                this._DeviceWidget.EnableItem("GasMediumLimitSet3");
                this._DeviceWidget.EnableItem("GasMediumLimitSet4");
                this._DeviceWidget.EnableItem("UserDefinedCalGas2");
            }
        }

        /// <summary>
        /// Method to Set Range Values
        /// </summary>
        /// <param name="Range1">first dataitem</param>
        /// <param name="Range2">Second dataitem</param>
        /// <param name="label">Lable to be displayed</param>
        /// <param name="ControlName">Control name</param>
        /// <param name="unit">Viscosity unit</param>
        private void SetRangeValues(string Range1, string Range2, string label, string ControlName, string unit)
        {
            // The caption stays empty unless a unit branch below fills it, and an empty caption is
            // still written to the control.
            string vicosityRangeLable = string.Empty;
            double vicosityValue1 = this.Device.ReadValue<float>(Range1);
            // Each float is widened to double, rounded to 3 decimals, then printed with "R". For
            // example, 0.12345f becomes 0.123 and prints as "0.123", so float widening noise does
            // not reach the caption.
            vicosityValue1 = Math.Round(vicosityValue1, 3);
            double vicosityValue2 = this.Device.ReadValue<float>(Range2);
            vicosityValue2 = Math.Round(vicosityValue2, 3);
            var viscUnit = this._DeviceWidget.GetItem(unit) as EnumDataItem;
            if (viscUnit != null && viscUnit.CurrentEnumDataValue != null && viscUnit.Value != null)
            {
                // Unit value 253 takes the unit text from DEN_DynViscSpecialUnitLabel, trimmed.
                // Other values use the current enum entry. The label resource serves as a
                // composite format, with low value, high value and unit as arguments 0, 1 and 2.
                if (viscUnit.Value.ToString() == "253")
                {
                    var specialUnitLabel = this._DeviceWidget.GetItem("DEN_DynViscSpecialUnitLabel");
                    if (specialUnitLabel != null && specialUnitLabel.Value != null)
                    {
                        vicosityRangeLable = string.Format(this._DeviceWidget.Context.ResourceProvider.GetString(label), vicosityValue1.ToString("R"), vicosityValue2.ToString("R"), specialUnitLabel.Value.ToString().Trim());
                    }
                }
                else
                {
                    vicosityRangeLable = string.Format(this._DeviceWidget.Context.ResourceProvider.GetString(label), vicosityValue1.ToString("R"), vicosityValue2.ToString("R"), viscUnit.CurrentEnumDataValue.ToString());
                }

                var control = this._DeviceWidget.GetControl(ControlName) as ProLink.Controls.ProLinkStaticTextBlock;
                if (control != null)
                {
                    control.SetLabelText(vicosityRangeLable);
                }
            }
        }

        /// <summary>
        /// Method to update calibration labels
        /// </summary>
        private void UpdateCalibrationLabels()
        {
            try
            {
                ////ActiveCalibration
                var enumItem = this._DeviceWidget.GetItem("ActiveCalibration") as EnumDataItem;
                if (enumItem != null)
                {
                    // The enum entries are cleared and rebuilt before the value read from the
                    // device is applied, so the value is set against the refreshed entries. The
                    // hot marker on the item is then cleared.
                    enumItem.RemoveAllEnumItems();
                    enumItem.RefreshEnumItems();
                    enumItem.SetValue(this.Device.ReadValue<ushort>("ActiveCalibration"));
                    this._DeviceWidget.ClearHotItem("ActiveCalibration");
                }

                // The widget refresh runs even when the ActiveCalibration item is missing. Errors
                // are logged here rather than passed back to InitializeSubscription.
                this._DeviceWidget.RefreshAsync();
            }
            catch (Exception e)
            {
                log.Error("Exception Captured while updating label in Calibration Data screen", e);
            }
        }
        #endregion
    }
}
