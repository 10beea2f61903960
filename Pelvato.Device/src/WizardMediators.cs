/*
 * Wizard-page mediators that keep pulse-scaling and temperature settings pages in sync with device
 * values by reacting to base-class lifecycle hooks (InitializeSubscription, AfterSubscribe,
 * AfterReadItems, UserValueChanged). Each pulse-scaling mediator reads the scaling and unit values
 * from the device or its widget, formats a localized message into a static text control and sets
 * the buttons of an enclosing wizard widget. The rate mediators also derive a frequency from a
 * user-entered flow value divided by the pulse scaling and a unit-dependent factor. The unit
 * mediators may use a device-supplied special unit name instead of the unit item text and publish
 * a "Special" or "NotSpecial" widget state. The temperature mediator shows or hides a group by
 * feature flag and lets only one of two fixed-temperature items stay editable while the other is
 * hot.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.DeviceUI;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Resources;

namespace Pelvato.Device
{
    /// <summary>
    /// Builds the pulse-scaling message for a flow unit, switching to a special unit name read from
    /// the device when the unit code is 253 or 249 on qualifying device identities.
    /// </summary>
    internal class PulseScalingBasedOnFlowUnitMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Refreshed on every AfterReadItems before any label method runs, so those methods can
        /// read its value.
        /// </summary>
        private DataItem _pulseScaling;
        public PulseScalingBasedOnFlowUnitMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }        

        /// <summary>
        /// The button state is set first, then the scaling item is cached, then the label path is
        /// chosen from the unit code read from the device.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            
            SetButtonState();
            _pulseScaling = _DeviceWidget.GetItem("PulseScaling");
            int UnitIndex = Device.ReadValue<short>("PulseScalingUnits");
            // && binds tighter than ||, so type code 0x3A needs a field revision above 2, while
            // type code 0x73 takes this branch at any revision.
            if (Device.Identity.FieldDeviceRevision > 2 && Device.Identity.DeviceTypeCode == 0x3A || Device.Identity.DeviceTypeCode == 0x73)
            {
                if (UnitIndex == 253 || UnitIndex == 249)
                {
                    this.SpecialUnitAsSetLabel(UnitIndex, _pulseScaling);
                }
                else
                {
                    this.SetLabel();
                }
            }
            else
            {
                this.SetLabel();
            }
           
        }

        /// <summary>
        /// The parameter hides the field of the same name; AfterReadItems passes the field, so both
        /// refer to the same item. The term stays empty for any code other than 253 or 249.
        /// </summary>
        public void SpecialUnitAsSetLabel(int pulseScalingUnits, DataItem _pulseScaling)
        {
            string SpecialUnitTerm = string.Empty;
            if (pulseScalingUnits == 253)
            {
                // Code 253 takes the rate-unit string and code 249 the volume-unit string, each
                // with the _VF suffix.
                SpecialUnitTerm = Device.ReadValue<string>("specialFlowRateUnit_VF");
            }
            else if (pulseScalingUnits == 249)
            {
                SpecialUnitTerm = Device.ReadValue<string>("specialVolumeUnit_VF");
            }

            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnFlowUnitmessage");
            IProLinkControl pulseSpecialUnitMessage = _DeviceWidget.GetControl("PulseScalingUnitText");
            // Both controls must exist for any text to be set; if either is missing the labels
            // stay unchanged, but the state is still published below.
            if (pulseScalingMessage != null && pulseSpecialUnitMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                if (sb != null)
                {
                    // The resource string gets the raw scaling value as argument 0 and the special
                    // term as argument 1.
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowUnitmessage"),
                        _pulseScaling.Value, SpecialUnitTerm);
                    sb.SetLabelText(text);
                }
                (pulseSpecialUnitMessage as ProLinkStaticTextBlock).SetLabelText(SpecialUnitTerm);
            }
            // Published on every call, even when no label was written.
            _DeviceWidget.PublishState("Special");
        }


        /// <summary>
        /// Uses the unit item's display text rather than a special name; it runs for unit codes
        /// other than 253 and 249, or for any device outside the identity test.
        /// </summary>
        private void SetLabel()
        {
            DataItem _units = _DeviceWidget.GetItem("PulseScalingUnits");
            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnFlowUnitmessage");
            if (pulseScalingMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                // Skips formatting when the unit item is missing, so the message keeps its prior
                // text.
                if (sb != null && _units!=null)
                {
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowUnitmessage"),
                        _pulseScaling.Value, _units.Text);
                    sb.SetLabelText(text);
                }
            }

            // Repeats the identity test from AfterReadItems, so "NotSpecial" is published only for
            // devices that could also publish "Special"; other devices publish no state here.
            if (Device.Identity.FieldDeviceRevision > 2 && Device.Identity.DeviceTypeCode == 0x3A || Device.Identity.DeviceTypeCode == 0x73)
            {
                _DeviceWidget.PublishState("NotSpecial");
            }
          
        }
        /// <summary>
        /// Looks up the wizard widget by name and passes it the flags (true, false, true); nothing
        /// happens if the widget is absent or is not a WizardWidget.
        /// </summary>
        public void SetButtonState()
        {
            IDeviceWidget scalingPulse = Device.Context.GetWidget("PulseOutputModeWizard");
            if (scalingPulse != null)
            {
                WizardWidget pulseScalingWizard = scalingPulse.Widget as WizardWidget;
                if (pulseScalingWizard != null)
                {
                    pulseScalingWizard.SetButtonState(true, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Same message as the first class but with no special-unit branch and no published state; the
    /// unit item text is always used.
    /// </summary>
    internal class PulseScalingBasedOnFlowUnitMediator_8600D : WidgetMediatorBase
    {
        private DataItem _pulseScaling;
        public PulseScalingBasedOnFlowUnitMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// The unit code read here does not affect the label path, because SetLabel is called
        /// unconditionally.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {

            SetButtonState();
            _pulseScaling = _DeviceWidget.GetItem("PulseScaling");
            int UnitIndex = Device.ReadValue<short>("PulseScalingUnits");
            SetLabel();
        }


        /// <summary>
        /// Uses the raw scaling value in argument 0 and the unit item text in argument 1, and does
        /// nothing if the control or unit item is missing.
        /// </summary>
        private void SetLabel()
        {
            DataItem _units = _DeviceWidget.GetItem("PulseScalingUnits");
            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnFlowUnitmessage");
            if (pulseScalingMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                if (sb != null && _units != null)
                {
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowUnitmessage"),
                        _pulseScaling.Value, _units.Text);
                    sb.SetLabelText(text);
                }
            }
        }
        /// <summary>
        /// Uses the same wizard name and flags as the first class.
        /// </summary>
        public void SetButtonState()
        {
            IDeviceWidget scalingPulse = Device.Context.GetWidget("PulseOutputModeWizard");
            if (scalingPulse != null)
            {
                WizardWidget pulseScalingWizard = scalingPulse.Widget as WizardWidget;
                if (pulseScalingWizard != null)
                {
                    pulseScalingWizard.SetButtonState(true, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Shows how many pulses result from a user-set velocity flow value, computing a frequency as
    /// flow divided by pulse scaling.
    /// </summary>
    internal class PulseScalingBasedOnVelocityFlowRateMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Read as a float from the device on each calculation; zero short-circuits the division.
        /// </summary>
        private float _pulseScaling;                      
        /// <summary>
        /// Input item for the flow value shown in the message; initialized to 1 when subscriptions
        /// start.
        /// </summary>
        DataItem flow_side;
        /// <summary>
        /// Output item holding the computed frequency, written from Freq_side_value during
        /// InitializeSubscription.
        /// </summary>
        DataItem Freq_side;
        /// <summary>
        /// Result of the last calculation; stays at its default until
        /// CalculateVelocityFlowFrequencyRates runs.
        /// </summary>
        float Freq_side_value;
        /// <summary>
        /// Divisor factor, set to 1 in every calculation of this class, so frequency equals flow
        /// divided by scaling.
        /// </summary>
        float ftemp;

        /// <summary>
        /// Unit item whose text is shown in the message; fetched during each calculation, so it is
        /// null until the first one.
        /// </summary>
        DataItem _units;
        public PulseScalingBasedOnVelocityFlowRateMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Order matters: the items must be fetched before the flow is set, and the flow must be
        /// set to 1 before the calculation reads it.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            flow_side = _DeviceWidget.GetItem("SetVelocityFlowRatePulse");
            Freq_side = _DeviceWidget.GetItem("SetVelocityFrequencyPulse");

             flow_side.Value = 1;

             CalculateVelocityFlowFrequencyRates();

             // Copies the freshly computed frequency into the widget item so the message shows it.
             Freq_side.Value = Freq_side_value;
             SetButtonState();
        }
     
        /// <summary>
        /// Recomputes the frequency and unit item from new device values before updating the label.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            SetButtonState();
            CalculateVelocityFlowFrequencyRates();
            this.SetLabel();
        }

        /// <summary>
        /// Only refreshes the label text; the frequency is not recomputed here.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);            
            this.SetLabel();
        }
        public void SetButtonState()
        {
            IDeviceWidget scalingPulse = Device.Context.GetWidget("PulseOutputModeScaledVelocityWizard");
            if (scalingPulse != null)
            {
                WizardWidget pulseScalingWizard = scalingPulse.Widget as WizardWidget;
                if (pulseScalingWizard != null)
                {
                    pulseScalingWizard.SetButtonState(true, false, true);
                }
            }
        }

        /// <summary>
        /// Example: flow 1 and scaling 0.5 give 1 / (1 * 0.5) = 2. A scaling of 0 sets the
        /// frequency to 0 and skips the division.
        /// </summary>
        private void CalculateVelocityFlowFrequencyRates()
        {
            _pulseScaling = Device.ReadValue<float>("PulseScaling");
            _units = _DeviceWidget.GetItem("VelocityFlowUnits");
                ftemp = 1;

            if (_pulseScaling == 0)
            {
                Freq_side_value = 0; return;
            }
            float userSetflow;
            // If the value cannot be parsed as a float, TryParse leaves userSetflow at 0, so the
            // frequency becomes 0.
            float.TryParse(Convert.ToString(flow_side.Value), out userSetflow);
            Freq_side_value = userSetflow / (ftemp * _pulseScaling);
        }
        /// <summary>
        /// Formats flow value, unit text and the frequency item's value into the shared rate
        /// message; skipped when the control or unit item is missing.
        /// </summary>
        private void SetLabel()
        {
            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnVelocityFlowRatemessage");
            if (pulseScalingMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                if (sb != null && _units != null)
                {
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowRatemessage"),
                        flow_side.Value, _units.Text, Freq_side.Value);
                    sb.SetLabelText(text);
                }
            }
        }
    }

    /// <summary>
    /// Builds the velocity pulse-scaling message from the scaling item and unit item text, with no
    /// special-unit handling.
    /// </summary>
    internal class PulseScalingBasedOnVelocityFlowUnitMediator : WidgetMediatorBase
    {
        private DataItem _pulseScaling;        

        public PulseScalingBasedOnVelocityFlowUnitMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// The scaling item is cached before SetLabel, which reads its value.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            SetButtonState();
            _pulseScaling = _DeviceWidget.GetItem("PulseScaling");
            SetLabel();
        }
             
        private void SetLabel()
        {
            // The unit item is fetched on every call, not cached.
            DataItem _units = _DeviceWidget.GetItem("PulseScalingUnits");
            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnVelocityFlowUnitmessage");
            if (pulseScalingMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                if (sb != null && _units!=null)
                {
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowUnitmessage"),
                        _pulseScaling.Value, _units.Text);
                    sb.SetLabelText(text);
                }
            }
        }
        /// <summary>
        /// Targets the same wizard name and flags as the flow unit mediators.
        /// </summary>
        public void SetButtonState()
        {
            IDeviceWidget scalingPulse = Device.Context.GetWidget("PulseOutputModeWizard");
            if (scalingPulse != null)
            {
                WizardWidget pulseScalingWizard = scalingPulse.Widget as WizardWidget;
                if (pulseScalingWizard != null)
                {
                    pulseScalingWizard.SetButtonState(true, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Mass-rate counterpart of the velocity rate mediator; the divisor factor depends on the mass
    /// flow unit code read from the device.
    /// </summary>
    internal class PulseScalingBasedOnMassFlowRateMediator : WidgetMediatorBase
    {
        private float _pulseScaling;
        /// <summary>
        /// Unit code read as an int on each calculation and used only to choose the divisor factor.
        /// </summary>
        private int _MassFlowUnits;      
        DataItem flow_side;
        DataItem Freq_side;
        float Freq_side_value;
        float ftemp;

        DataItem _units;
        public PulseScalingBasedOnMassFlowRateMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // The items must exist before the flow is set to 1 and the frequency is computed from
            // it.
            flow_side = _DeviceWidget.GetItem("SetMassFlowRatePulse");
            Freq_side = _DeviceWidget.GetItem("SetMassFrequencyPulse");

            flow_side.Value = 1;

            CalculateVelocityFlowFrequencyRates();

            Freq_side.Value = Freq_side_value;
            SetButtonState();
        }

        /// <summary>
        /// Unlike the velocity mediator, the base AfterReadItems is not called here.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            SetButtonState();
            CalculateVelocityFlowFrequencyRates();
            this.SetLabel();
        }

        /// <summary>
        /// Only refreshes the label; the frequency is not recomputed after a user edit.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            this.SetLabel();
        }

        /// <summary>
        /// Targets a separate scaled-mass wizard with the flags (true, false, true).
        /// </summary>
        public void SetButtonState()
        {
            IDeviceWidget scalingPulse = Device.Context.GetWidget("PulseOutputModeScaledMassWizard");
            if (scalingPulse != null)
            {
                WizardWidget pulseScalingWizard = scalingPulse.Widget as WizardWidget;
                if (pulseScalingWizard != null)
                {
                    pulseScalingWizard.SetButtonState(true, false, true);
                }
            }
        }

        /// <summary>
        /// Example: code 71 gives factor 60, so flow 1 with scaling 0.5 gives 1 / (60 * 0.5) ≈
        /// 0.0333. A zero scaling forces frequency 0.
        /// </summary>
        private void CalculateVelocityFlowFrequencyRates()
        {
            _pulseScaling = Device.ReadValue<float>("PulseScaling");
            _MassFlowUnits = Device.ReadValue<int>("MassFlowUnits");
            _units = _DeviceWidget.GetItem("MassFlowUnits");
            int unit = _MassFlowUnits;
            // Groups unit codes into the factors 1, 60, 3600 and 86400.
            switch (unit)
            {
                case 70:
                case 73:
                case 80:
                    ftemp = 1;
                    break;
                case 71:
                case 74:
                case 77:
                case 81:
                case 84:
                case 123:
                case 245:
                    ftemp = 60;
                    break;
                case 72:
                case 75:
                case 78:
                case 82:
                case 85:
                case 121:
                case 242:
                    ftemp = 3600;
                    break;
                case 76:
                case 79:
                case 83:
                case 86:
                case 246:
                    ftemp = 24 * 3600;
                    break;
                // Any code not listed falls back to factor 1, the same as the first group.
                default:
                    ftemp = 1;
                    break;
            }

            if (_pulseScaling == 0)
            {
                Freq_side_value = 0; return;
            }
            float userSetflow;
            // An unparsable flow value leaves userSetflow at 0, giving frequency 0.
            float.TryParse(Convert.ToString(flow_side.Value), out userSetflow);
            Freq_side_value = userSetflow / (ftemp * _pulseScaling);
        }
        /// <summary>
        /// Uses its own control name but the same rate message resource as the velocity mediator.
        /// </summary>
        private void SetLabel()
        {
            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnMassFlowRatemessage");
            if (pulseScalingMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                if (sb != null && _units != null)
                {
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowRatemessage"),
                        flow_side.Value, _units.Text, Freq_side.Value);
                    sb.SetLabelText(text);
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides damping and unit fields by the temperature-sensor feature and keeps the fixed
    /// temperature and its unit from both being edited while one is hot.
    /// </summary>
    internal class TemperatureConfigurationMediator_8600D : WidgetMediatorBase
    {
        public TemperatureConfigurationMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// Applies visibility as soon as subscriptions start, before any values are read.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            HideShowGroup();
        }

        /// <summary>
        /// After each read both fixed-temperature items are re-enabled, clearing any lock left by
        /// UserValueChanged.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            HideShowGroup();
            _DeviceWidget.EnableItems("FixedProcessTemperature", "fixedProcTempUnits");

        }

        /// <summary>
        /// Re-applies visibility after subscribing in case the feature state is known only then.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            this.HideShowGroup();
        }
        /// <summary>
        /// The "Damping" group and the process temperature units item are shown or hidden together.
        /// </summary>
        private void HideShowGroup()
        {
            if (Device.IsFeatureEnabled("IsWithTemperatureSensor"))
            {
                _DeviceWidget.ShowGroup("Damping");
                _DeviceWidget.ShowItem("ProcessTemperatureUnits");
            }
            else
            {
                _DeviceWidget.HideGroup("Damping");
                _DeviceWidget.HideItem("ProcessTemperatureUnits");
            }
        }

        /// <summary>
        /// While one item of the pair is hot its partner is disabled; once it is no longer hot the
        /// partner is enabled again. Items with other names are ignored.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "fixedProcTempUnits":
                        _DeviceWidget.DisableItem("FixedProcessTemperature");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.DisableItem("fixedProcTempUnits");
                        break;
                }
            }
            else
            {
                switch (eventArgs.Item.Name)
                {
                    case "fixedProcTempUnits":
                        _DeviceWidget.EnableItem("FixedProcessTemperature");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.EnableItem("fixedProcTempUnits");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Mass-flow counterpart of the first unit mediator, with _MF special-unit strings and the
    /// scaling value formatted to five decimals.
    /// </summary>
    internal class PulseScalingBasedOnMassFlowUnitMediator : WidgetMediatorBase
    {
        private DataItem _pulseScaling;

       

        public PulseScalingBasedOnMassFlowUnitMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            SetButtonState();
            _pulseScaling = _DeviceWidget.GetItem("PulseScaling");

            int UnitIndex = Device.ReadValue<short>("PulseScalingUnits");

            // Same precedence as the flow unit mediator: type code 0x73 qualifies at any revision,
            // 0x3A only above revision 2.
            if (Device.Identity.FieldDeviceRevision > 2 && Device.Identity.DeviceTypeCode == 0x3A || Device.Identity.DeviceTypeCode == 0x73)
            {
                if (UnitIndex == 253 || UnitIndex == 249)
                {
                    this.SpecialUnitAsSetLabel(UnitIndex);
                }
                else
                {
                    this.SetLabel();
                }
            }
            else
            {
                this.SetLabel();
            }
         
        }

        /// <summary>
        /// Code 253 reads the rate-unit string and 249 the volume-unit string; any other code
        /// leaves the term empty.
        /// </summary>
        private void SpecialUnitAsSetLabel(int pulseScalingUnits)
        {
            string SpecialUnitTerm = string.Empty;
            if (pulseScalingUnits == 253)
            {
                SpecialUnitTerm = Device.ReadValue<string>("specialFlowRateUnit_MF");
            }
            else if (pulseScalingUnits == 249)
            {
                SpecialUnitTerm = Device.ReadValue<string>("specialVolumeUnit_MF");
            }

            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnMassFlowUnitmessage");
            IProLinkControl pulseSpecialUnitMessage = _DeviceWidget.GetControl("PulseScalingUnitText");

            // Both controls must be found before either label is set; the state below is published
            // regardless.
            if (pulseScalingMessage != null && pulseSpecialUnitMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                if (sb != null)
                {
                    // The scaling is converted to double and fixed to five decimals, so 0.5 shows
                    // as "0.50000".
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowUnitmessage"),
                        Convert.ToDouble(_pulseScaling.Value).ToString("0.00000"), SpecialUnitTerm);
                    sb.SetLabelText(text);
                }
                
                (pulseSpecialUnitMessage as ProLinkStaticTextBlock).SetLabelText(SpecialUnitTerm);
            }
            // Marks the widget as showing a special unit.
            _DeviceWidget.PublishState("Special");
        }

        /// <summary>
        /// Falls back to the unit item text and publishes "NotSpecial" only under the same device
        /// identity test as AfterReadItems.
        /// </summary>
        private void SetLabel()
        {
            DataItem _units = _DeviceWidget.GetItem("PulseScalingUnits");
            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnMassFlowUnitmessage");
            if (pulseScalingMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                if (sb != null && _units != null)
                {
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowUnitmessage"),
                        Convert.ToDouble(_pulseScaling.Value).ToString("0.00000"), _units.Text);
                    sb.SetLabelText(text);
                }
            }
            if (Device.Identity.FieldDeviceRevision > 2 && Device.Identity.DeviceTypeCode == 0x3A || Device.Identity.DeviceTypeCode == 0x73)
            {
                _DeviceWidget.PublishState("NotSpecial");
            }

        }
        /// <summary>
        /// Passes (false, false, true), differing in the first flag from the flow and velocity unit
        /// mediators.
        /// </summary>
        public void SetButtonState()
        {
            IDeviceWidget scalingPulse = Device.Context.GetWidget("PulseOutputModeWizard");
            if (scalingPulse != null)
            {
                WizardWidget pulseScalingWizard = scalingPulse.Widget as WizardWidget;
                if (pulseScalingWizard != null)
                {
                    pulseScalingWizard.SetButtonState(false, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Mass-flow unit message without special units or state publishing; the scaling is still
    /// formatted to five decimals.
    /// </summary>
    internal class PulseScalingBasedOnMassFlowUnitMediator_8600D : WidgetMediatorBase
    {
        private DataItem _pulseScaling;



        public PulseScalingBasedOnMassFlowUnitMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// The unit code read here does not change the outcome, as SetLabel is always called.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            SetButtonState();
            _pulseScaling = _DeviceWidget.GetItem("PulseScaling");
            int UnitIndex = Device.ReadValue<short>("PulseScalingUnits");
            SetLabel();
        }

        /// <summary>
        /// Formats scaling to five decimals with the unit item text; does nothing if the control or
        /// unit item is missing.
        /// </summary>
        private void SetLabel()
        {
            DataItem _units = _DeviceWidget.GetItem("PulseScalingUnits");
            IProLinkControl pulseScalingMessage = _DeviceWidget.GetControl("PulseScalingBasedOnMassFlowUnitmessage");
            if (pulseScalingMessage != null)
            {
                ProLinkStaticTextBlock sb = pulseScalingMessage as ProLinkStaticTextBlock;
                if (sb != null && _units != null)
                {
                    string text = String.Format(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowUnitmessage"),
                        Convert.ToDouble(_pulseScaling.Value).ToString("0.00000"), _units.Text);
                    sb.SetLabelText(text);
                }
            }
        }
        /// <summary>
        /// Uses the same flags (false, false, true) as the other mass-flow unit mediator.
        /// </summary>
        public void SetButtonState()
        {
            IDeviceWidget scalingPulse = Device.Context.GetWidget("PulseOutputModeWizard");
            if (scalingPulse != null)
            {
                WizardWidget pulseScalingWizard = scalingPulse.Widget as WizardWidget;
                if (pulseScalingWizard != null)
                {
                    pulseScalingWizard.SetButtonState(false, false, true);
                }
            }
        }
    }  
   
            
}
