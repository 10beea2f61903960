/*
 * Drives an mA input configuration widget from the selected MilliampInputSource code. It shows or
 * hides the RangeValues group, sets the status text of the MAOutputFlashMessage control, and loads
 * the unit list and current unit for MilliampInputSourceUnit from the data item the source maps
 * to. Reads and device value changes go through ShowFlashMessage, which maps the source code to a
 * data item definition and passes it to ApplyUnit. User edits of the source go through
 * UserValueChanged, which also shows the relevant unit item. After a read on one named widget, it
 * can also set the button state of the Task2ConfigureIOWizard widget.
 */
namespace ProLink.DeviceUI
{
    using System;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;

    internal class mAInputMediator : WidgetMediatorBase, IWidgetMediator
    {
        public mAInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }


        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The status control may be absent, and every use of it below checks for null.
            IProLinkStatusControl cmd_Base = _DeviceWidget.GetControl("MAOutputFlashMessage") as IProLinkStatusControl;

            // Source 251 hides the range group and sets the None message. ShowFlashMessage then
            // makes the control visible, but none of its branches match 251, so that message stays
            // in place.
            if (_DeviceWidget.GetValue<int>("MilliampInputSource") == 251)
            {
                _DeviceWidget.HideGroup("RangeValues");
                if (cmd_Base != null)
                    cmd_Base.SetStatus("MAOutputNoneFlashMessage");
            }
            else
            {
                _DeviceWidget.ShowGroup("RangeValues");
            }

            ShowFlashMessage();

            // The wizard buttons are changed only for this widget name, on device type code 70,
            // when none of the three channel feature sets match.
            if (_DeviceWidget.Name == "CWmAInputConfigurationPropertyGridWidget")
            {
                if (Device.Identity.DeviceTypeCode == 70 && !(Device.IsFeatureSetMatch("IsChannelDFrequencyInput") || Device.IsFeatureSetMatch("IsChannelCDiscreteInput") || Device.IsFeatureSetMatch("IsChannelDSecondaryDiscreteInput")))
                {
                    ApplyWizardButtonState();
                }
            }
        }


        /// <summary>
        /// Looks up the wizard through the device context and sets its three button flags to true,
        /// false, true. Nothing happens if the widget is missing or is not a WizardWidget.
        /// </summary>
        private void ApplyWizardButtonState()
        {
            IDeviceWidget wizard = Device.Context.GetWidget("Task2ConfigureIOWizard");

            if (wizard != null)
            {
                WizardWidget wiz = wizard.Widget as WizardWidget;

                if (wiz != null)
                {
                    wiz.SetButtonState(true, false, true);
                }
            }
        }

        /// <summary>
        /// Each call first makes the status control visible, then sets its message from the source
        /// code. Codes map to definitions as follows: 53 External_PressureInput, 55
        /// ExternalTemperatureInput, 245 LoopCurrent, 74 WaterCutAtLine, 157
        /// DEN_SuperiorCalrificVal, 193 ExternalDensity. Any other code leaves both the message and
        /// the unit list as they were.
        /// </summary>
        public void ShowFlashMessage()
        {
            DataItemDefinition ptmpDataItemDefinition = null;
            IProLinkStatusControl cmd_Base = _DeviceWidget.GetControl("MAOutputFlashMessage") as IProLinkStatusControl;

            if (cmd_Base != null)
                cmd_Base.Visible = true;

            if (this._DeviceWidget.GetValue<int>("MilliampInputSource") == 53)
            {
                ptmpDataItemDefinition = this.Device.GetDataItemDefinition("External_PressureInput");
                // For source 53 the pressure message appears only while EnableCoriolisPressureComp
                // is false; once that item is true, the None message replaces it.
                if (Convert.ToBoolean(_DeviceWidget.GetItem("EnableCoriolisPressureComp").Value) == true)
                {
                    if (cmd_Base != null)
                        cmd_Base.SetStatus("MAOutputNoneFlashMessage");
                }
                else
                {
                    if (cmd_Base != null)
                        cmd_Base.SetStatus("MAOutputPressureFlashMessage");
                }
            }
            else if (this._DeviceWidget.GetValue<int>("MilliampInputSource") == 55)
            {
                ptmpDataItemDefinition = this.Device.GetDataItemDefinition("ExternalTemperatureInput");
                // Same rule for source 55: the temperature message shows only while
                // EnableUseExternalTempForCalcs is false.
                if (Convert.ToBoolean(_DeviceWidget.GetItem("EnableUseExternalTempForCalcs").Value) == true)
                {
                    if (cmd_Base != null)
                        cmd_Base.SetStatus("MAOutputNoneFlashMessage");
                }
                else
                {
                    if (cmd_Base != null)
                        cmd_Base.SetStatus("MAOutputTemperatureFlashMessage");
                }
            }

            // These checks are separate ifs rather than else-ifs, but each one re-reads the source
            // and compares it with a different code, so a single source value matches at most one
            // of them.
            if (this._DeviceWidget.GetValue<int>("MilliampInputSource") == 245)
            {
                ptmpDataItemDefinition = this.Device.GetDataItemDefinition("LoopCurrent");

                if (cmd_Base != null)
                    cmd_Base.SetStatus("MAOutputNoneFlashMessage");
            }

            if (this._DeviceWidget.GetValue<int>("MilliampInputSource") == 74)
            {
                ptmpDataItemDefinition = this.Device.GetDataItemDefinition("WaterCutAtLine");

                if (cmd_Base != null)
                    cmd_Base.SetStatus("MAOutputNoneFlashMessage");
            }

            if (this._DeviceWidget.GetValue<int>("MilliampInputSource") == 157)
            {
                ptmpDataItemDefinition = this.Device.GetDataItemDefinition("DEN_SuperiorCalrificVal");
                if (cmd_Base != null)
                    cmd_Base.SetStatus("MAOutputNoneFlashMessage");
            }

            if (this._DeviceWidget.GetValue<int>("MilliampInputSource") == 193)
            {
                ptmpDataItemDefinition = this.Device.GetDataItemDefinition("ExternalDensity");

                if (cmd_Base != null)
                    cmd_Base.SetStatus("MAOutputNoneFlashMessage");
            }

            // Only a source code from the table above reaches ApplyUnit.
            if (ptmpDataItemDefinition != null)
            {
                ApplyUnit(ptmpDataItemDefinition);
            }
            // The unit item's hot flag is cleared whether or not a unit was applied.
            _DeviceWidget.GetItem("MilliampInputSourceUnit").IsHot = false;
        }

        /// <summary>
        /// The given definition's UnitElement names a second definition, and that one decides the
        /// list. If it has an enumeration, that list is attached and the unit currently on the
        /// device is read and selected. If it is named Percentage, the percentage list is attached
        /// with entry 0. Otherwise the loop-current list is attached with entry 0. A definition
        /// without a UnitElement changes nothing.
        /// </summary>
        public void ApplyUnit(DataItemDefinition dataItemDefinition)
        {
            if ((dataItemDefinition != null) && (dataItemDefinition.UnitElement != null))
            {
                DataItemDefinition Ptmplistdata = this.Device.GetDataItemDefinition(dataItemDefinition.UnitElement.Value);
                if (Ptmplistdata.EnumElement != null)
                {
                    EnumDataItem combo = this._DeviceWidget.GetItem("MilliampInputSourceUnit") as EnumDataItem;
                    if (combo != null)
                    {
                        combo.AttachEnumeration(this.Device.NDDADeviceConfiguration.GetEnumeration(Ptmplistdata.EnumElement.Value));
                        object unitData = null;
                        StatusCode stTmpStatusCode = this.Device.Read(dataItemDefinition.UnitElement.Value, out unitData);

                        // The device's current unit is selected only when the read succeeds and
                        // returns a non-null value. Otherwise the list is attached, but the
                        // selection and hot state stay as they were.
                        if (ProLink.Core.StatusCode.IsGood(stTmpStatusCode))
                        {
                            if (unitData != null)
                            {
                                combo.SetUserValue(unitData);
                                this._DeviceWidget.ClearHotItem("MilliampInputSourceUnit");
                            }
                        }
                    }
                }
                else if (Ptmplistdata.Name == "Percentage")
                {
                    EnumDataItem combo = this._DeviceWidget.GetItem("MilliampInputSourceUnit") as EnumDataItem;
                    if (combo != null)
                    {
                        combo.AttachEnumeration(this.Device.NDDADeviceConfiguration.GetEnumeration("PercentageUnitEnumeration"));
                        combo.SetUserValue(0);
                        this._DeviceWidget.ClearHotItem("MilliampInputSourceUnit");
                    }
                }
                else
                {
                    EnumDataItem combo = this._DeviceWidget.GetItem("MilliampInputSourceUnit") as EnumDataItem;
                    if (combo != null)
                    {
                        combo.AttachEnumeration(this.Device.NDDADeviceConfiguration.GetEnumeration("LoopCurrentEnumeration"));
                        combo.SetUserValue(0);
                        this._DeviceWidget.ClearHotItem("MilliampInputSourceUnit");
                    }
                }
            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Device-side changes rerun ShowFlashMessage, so the message and units follow the
            // device value.
            ShowFlashMessage();
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            IProLinkStatusControl cmd_Base = _DeviceWidget.GetControl("MAOutputFlashMessage") as IProLinkStatusControl;

            // Changes to other items are ignored. The source value is compared as a string against
            // the codes below, and unmatched codes do nothing.
            if (eventArgs.Item.Name == "MilliampInputSource")
            {
                switch (eventArgs.Item.Value.ToString())
                {
                    // Shows this source's unit item and refreshes the flash message before loading
                    // units from the matching definition; case 55 follows the same steps for
                    // temperature.
                    case "53":
                        _DeviceWidget.ShowGroup("RangeValues");
                        _DeviceWidget.ShowItem("PressureUnitCode");
                        this.ShowFlashMessage();
                        DataItemDefinition ptmpDataItemDefinition = this.Device.GetDataItemDefinition("External_PressureInput");
                        if (ptmpDataItemDefinition != null)
                        {
                            ApplyUnit(ptmpDataItemDefinition);
                        }

                        break;

                    case "55":
                        _DeviceWidget.ShowGroup("RangeValues");
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        this.ShowFlashMessage();
                        DataItemDefinition ptmpDataItemDefinition1 = this.Device.GetDataItemDefinition("ExternalTemperatureInput");
                        if (ptmpDataItemDefinition1 != null)
                        {
                            ApplyUnit(ptmpDataItemDefinition1);
                        }
                        break;

                    case "251": // none
                        _DeviceWidget.HideGroup("RangeValues");
                        // Hides both unit items as well as the status control. The hidden control
                        // stays hidden until ShowFlashMessage next runs after a read or a device
                        // change.
                        _DeviceWidget.ShowOrHideItems(false, new string[] { "PressureUnitCode", "TemperatureUnitCode" });

                        if (cmd_Base != null)
                            cmd_Base.Visible = false;

                        break;

                    case "245": // Loop current
                        _DeviceWidget.ShowGroup("RangeValues");
                        this.ShowFlashMessage();
                        break;

                    // Cases 74, 157 and 193 load units without calling ShowFlashMessage, so the
                    // status message is not refreshed here.
                    case "74": // Water Cut
                        _DeviceWidget.ShowGroup("RangeValues");
                        _DeviceWidget.ShowItem("Percentage");
                        DataItemDefinition ptmpDataItemDefinition2 = this.Device.GetDataItemDefinition("WaterCutAtLine");
                        if (ptmpDataItemDefinition2 != null)
                        {
                            ApplyUnit(ptmpDataItemDefinition2);
                        }
                        break;

                    case "157": // Relative density
                        _DeviceWidget.ShowGroup("RangeValues");
                        _DeviceWidget.ShowItem("DEN_CalorificValueUnits");
                        DataItemDefinition ptmpDataItemDefinition3 = this.Device.GetDataItemDefinition("DEN_SuperiorCalrificVal");
                        {
                            if (ptmpDataItemDefinition3 != null)
                            {
                                ApplyUnit(ptmpDataItemDefinition3);
                            }
                        }
                        break;

                    case "193": // External density
                        _DeviceWidget.ShowGroup("RangeValues");
                        _DeviceWidget.ShowItem("DensityUnitCode");
                        {
                            DataItemDefinition ptmpDataItemDefinition4 = this.Device.GetDataItemDefinition("ExternalDensity");
                            if (ptmpDataItemDefinition4 != null)
                            {
                                ApplyUnit(ptmpDataItemDefinition4);
                            }
                        }
                        break;
                }
            }
        }
    }
}
