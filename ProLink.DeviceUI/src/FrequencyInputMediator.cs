/*
 * Drives the frequency input scaling screen from the scaling method value 0, 1 or 2. After each
 * read, and after each user change of the method, it enables or disables the pulses-per-unit,
 * units-per-pulse, frequency and flow rate items. After reads and device-side changes it rewrites
 * labels from the current frequency input unit. The frequency item name lives in a field that both
 * handlers switch to the factor item for device type code 70 before calling the enable and disable
 * helpers.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class FrequencyInputMediator : WidgetMediatorBase
    {
        private readonly string FREQIPSCALING = "FrequencyInputScalingMethod";
        private readonly string PULSEUNIT = "FrequencyInputPulsesPerUnit";
        private readonly string UNITPULSE = "FrequencyInputUnitsPerPulse";
        private readonly string FIFLOWRATE = "FrequencyInputFlowrate";
        /// <summary>
        /// Not readonly because AfterReadItems and UserValueChanged reassign it to the factor item
        /// name on device type code 70; nothing sets it back on this instance.
        /// </summary>
        private string FREQIPFREQ = "FrequencyInputFrequency";

        public FrequencyInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :
            base(name, dataConfiguration, widgetDefinition)
        { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The swap comes before the calls below so they act on the factor item instead of the
            // frequency item for this device type.
            if (Device.Identity.DeviceTypeCode == 70)
            {
                FREQIPFREQ = "FrequencyInputFactor";
            }

            // Each call pairs one scaling value with the item names passed for it. Value 0 names
            // the pulse items, value 1 all but pulses per unit, and value 2 all but units per
            // pulse. Only disables run here; the matching enables happen in UserValueChanged.
            _DeviceWidget.DisableIfValueEqualsTo(this.FREQIPSCALING, 0, this.PULSEUNIT, this.UNITPULSE);
            _DeviceWidget.DisableIfValueEqualsTo(this.FREQIPSCALING, 1, this.FREQIPFREQ, this.UNITPULSE, this.FIFLOWRATE);
            _DeviceWidget.DisableIfValueEqualsTo(this.FREQIPSCALING, 2, this.FREQIPFREQ, this.FIFLOWRATE, this.PULSEUNIT);

            // Labels depend on the unit just read, so they are rebuilt after every read.
            SetPulseUnitManually();

            // The wizard buttons are set only on this screen and for device type code 70, and only
            // when neither the channel C discrete input nor the channel D secondary discrete input
            // feature set matches.
            if (_DeviceWidget.Name == "ConfigFIScalingScreenWidget" && Device.Identity.DeviceTypeCode == 70 && !(Device.IsFeatureSetMatch("IsChannelCDiscreteInput") || Device.IsFeatureSetMatch("IsChannelDSecondaryDiscreteInput")))
            {
                ApplyWizardButtonState();
            }
        }

        /// <summary>
        /// A missing wizard widget, or one that is not a WizardWidget, is left alone.
        /// </summary>
        private void ApplyWizardButtonState()
        {
            IDeviceWidget Task2ConfigIOWizardWidget = Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (Task2ConfigIOWizardWidget != null)
            {
                var wizard = Task2ConfigIOWizardWidget.Widget as ProLink.Controls.WizardWidget;
                if (wizard != null)
                {
                    wizard.SetButtonState(true, false, true);
                }
            }
        }

        /// <summary>
        /// Splits the unit's enum name on "/" and translates the first part through the resources
        /// for the labels and radio buttons. A unit named "kg/s" gives the parts "kg" and "s", so
        /// only the text for "kg" is used. Nothing happens unless the unit item is an EnumDataItem
        /// with a current value.
        /// </summary>
        private void SetPulseUnitManually()
        {
            if (_DeviceWidget.GetItem("FrequencyInputUnitCode") is EnumDataItem fiUnit)
            {
                IProLinkControl control;
                var item = _DeviceWidget.GetItem("FrequencyInputPulsesUnit");
                var ppuItem = _DeviceWidget.GetItem("FrequencyInputPulsesPerUnit");
                var upItem = _DeviceWidget.GetItem("FrequencyInputUnitsPerPulse");
                if (fiUnit.CurrentEnumDataValue != null)
                {
                    string[] tempFiunit = fiUnit.CurrentEnumDataValue.Name.Split(new[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                    tempFiunit[0] = string.Format(_DeviceWidget.ResourceProvider.GetString(tempFiunit[0]));
                    if (ppuItem != null)
                    {
                        control = _DeviceWidget.GetControl("FrequencyInputPulsesPerUnit");
                        if (control is ProLink.Controls.TextControl)
                        {
                            // The translated unit is written into the pulses unit item only when
                            // it is non-empty and the item exists; the label is set either way.
                            if (!string.IsNullOrEmpty(tempFiunit[0]) && item != null)
                            {
                                item.SetValue(tempFiunit[0]);
                            }
                            ((control as ProLink.Controls.TextControl)).SetLabelText(StringProvider.GetString("PulsePer") + " " + tempFiunit[0]);
                        }
                        control = _DeviceWidget.GetControl("PulseUnit");
                        if (control is ProLink.Controls.ProLinkRadioButton)
                        {
                            (control as ProLink.Controls.ProLinkRadioButton).SetText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("FrequencyInputPulsesPerUnitLabel"), tempFiunit[0]));
                        }
                    }

                    if (upItem != null)
                    {
                        control = _DeviceWidget.GetControl("FrequencyInputUnitsPerPulse");
                        if (control is ProLink.Controls.TextControl)
                        {
                            ProLink.Controls.TextControl textControl = (control as ProLink.Controls.TextControl);
                            // Unlike the pulses-per-unit label, this label is left unchanged when
                            // the translated unit is empty.
                            if (!string.IsNullOrEmpty(tempFiunit[0]))
                            {
                                textControl.SetLabelText(tempFiunit[0] + " " + StringProvider.GetString("PerPulse"));
                            }
                        }
                        control = _DeviceWidget.GetControl("UnitPulses");
                        if (control is ProLink.Controls.ProLinkRadioButton)
                        {
                            (control as ProLink.Controls.ProLinkRadioButton).SetText(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("FrequencyInputUnitsPerPulseLabel"), tempFiunit[0]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Device-side changes can alter the unit, so labels are rebuilt; enable state is not
        /// re-evaluated here.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            SetPulseUnitManually();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (Device.Identity.DeviceTypeCode == 70)
            {
                FREQIPFREQ = "FrequencyInputFactor";
            }
            // Both enables and disables run because the method may be moving away from a value
            // whose items were disabled earlier.
            if (eventArgs.Item.Name == FREQIPSCALING)
            {
                _DeviceWidget.EnableIfValueEqualsTo(this.FREQIPSCALING, 0, this.FREQIPFREQ, this.FIFLOWRATE);
                _DeviceWidget.DisableIfValueEqualsTo(this.FREQIPSCALING, 0, this.PULSEUNIT, this.UNITPULSE);

                _DeviceWidget.EnableIfValueEqualsTo(this.FREQIPSCALING, 1, this.PULSEUNIT);
                _DeviceWidget.DisableIfValueEqualsTo(this.FREQIPSCALING, 1, this.FREQIPFREQ, this.UNITPULSE, this.FIFLOWRATE);

                _DeviceWidget.EnableIfValueEqualsTo(this.FREQIPSCALING, 2, this.UNITPULSE);
                _DeviceWidget.DisableIfValueEqualsTo(this.FREQIPSCALING, 2, this.FREQIPFREQ, this.FIFLOWRATE, this.PULSEUNIT);

                // Values are compared as strings, so a value other than "0", "1" or "2" clears no
                // hot item. Each branch clears the hot flag on the two items the chosen method
                // leaves unused.
                if (eventArgs.Item.Value.ToString() == "0")
                {
                    _DeviceWidget.ClearHotItem(this.PULSEUNIT);
                    _DeviceWidget.ClearHotItem(this.UNITPULSE);
                }

                if (eventArgs.Item.Value.ToString() == "1")
                {
                    _DeviceWidget.ClearHotItem(this.FIFLOWRATE);
                    _DeviceWidget.ClearHotItem(this.UNITPULSE);
                }

                if (eventArgs.Item.Value.ToString() == "2")
                {
                    _DeviceWidget.ClearHotItem(this.FIFLOWRATE);
                    _DeviceWidget.ClearHotItem(this.PULSEUNIT);
                }
            }
        }
    }
}
