/*
 * Builds the message for a pulse-scaling-by-unit wizard page after each device read. It first sets
 * the wizard's buttons, then stops if PulseScaling has no value. Otherwise it reads the unit code.
 * For certain device identities a code of 253 or 249 takes a special-unit path that reads a unit
 * name string from the device; every other case formats the message from the unit item's text. The
 * two paths publish the widget states Special and NotSpecial, the latter only for those same
 * identities. _pulseScaling is set before either label method runs, and both read its value.
 */
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    class PulseScalingBasedOnCorrectedScaledFlowUnitMediator : WidgetMediatorBase,IWidgetMediator
    {
        /// <summary>
        /// Scaling item refreshed on every read; both label methods read its Value.
        /// </summary>
        private DataItem _pulseScaling;
        public PulseScalingBasedOnCorrectedScaledFlowUnitMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Button states are set before the null check, so this runs even when no scaling value
            // has been read.
            SetButtonState();
            _pulseScaling = _DeviceWidget.GetItem("PulseScaling");
            if ((_pulseScaling == null) || (_pulseScaling.Value == null))
            {
                return;
            }
            var scalingVariable = Device.ReadValue<short>("PulseScalingUnits");
            // Grouping as written: revision above 2 with type code 58, or type code 115 at any
            // revision.
            if ((((ProLink.Core.Device)Device).Identity.FieldDeviceRevision > 2) && (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 58) ||
                (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 115))
            {
                if (scalingVariable == 253 || scalingVariable == 249)
                {
                    SpecialUnitAsSetLabel(scalingVariable);
                    return;
                }
            }
                SetLabel();
            
        }

        /// <summary>
        /// Picks the unit string: specialFlowRateUnit_CVF for 253, specialVolumeUnit_CVF for 249,
        /// otherwise empty.
        /// </summary>
        private void SpecialUnitAsSetLabel(int pulseScalingUnits)
        {
            string unit = string.Empty;
            if (pulseScalingUnits == 253)
            {
                unit = Device.ReadValue<string>("specialFlowRateUnit_CVF");
            }
            else if (pulseScalingUnits == 249)
            {
                unit = Device.ReadValue<string>("specialVolumeUnit_CVF");
            }
            var control = _DeviceWidget.GetControl("PulseScalingBasedOnFlowUnitmessage");
            var control1 = _DeviceWidget.GetControl("PulseScalingUnitText");
            // Both controls must exist; the unit name is then also written alone into
            // PulseScalingUnitText.
            if ((control != null) && (control1 !=null))
            {
                var staticLabel = control as ProLinkStaticTextBlock;
                if (staticLabel != null)
                {
                    var temp = string.Format(
                        Device.ResourceProvider.GetString("PulseScalingBasedOnFlowUnitmessage"),
                        _pulseScaling.Value, unit);
                    staticLabel.SetLabelText(temp);
                }
                (control1 as ProLinkStaticTextBlock).SetLabelText(unit);
            }
            // Special is published even when the controls are missing.
            _DeviceWidget.PublishState("Special");
        }

        private void SetLabel()
        {
            var pulseScalingUnits = _DeviceWidget.GetItem("PulseScalingUnits");
            var control = _DeviceWidget.GetControl("PulseScalingBasedOnFlowUnitmessage");
            if (control != null)
            {
                var staticLabel = control as ProLinkStaticTextBlock;
                if ((staticLabel != null) && (pulseScalingUnits != null))
                {
                    var temp = string.Format(
                        Device.ResourceProvider.GetString(
                            "PulseScalingBasedOnFlowUnitmessage"), _pulseScaling.Value,
                        pulseScalingUnits.Text);
                    staticLabel.SetLabelText(temp);
                }
            }
            // Same identity test as in AfterReadItems; for other devices no state is published
            // here.
            if ((((ProLink.Core.Device)Device).Identity.FieldDeviceRevision > 2) && (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 58) ||
                (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 115))
            {
                _DeviceWidget.PublishState("NotSpecial");
            }
        }

        /// <summary>
        /// Sets fixed button states on PulseOutputModeWizard if that widget exists and is a
        /// WizardWidget.
        /// </summary>
        public void SetButtonState()
        {
            var wizardScreen =Device.Context.GetWidget("PulseOutputModeWizard");
            if (wizardScreen != null)
            {
                var widget = wizardScreen.Widget  as WizardWidget;
                if (widget != null)
                {
                    widget.SetButtonState(false, true, true);
                }
            }
        }
    }
}
