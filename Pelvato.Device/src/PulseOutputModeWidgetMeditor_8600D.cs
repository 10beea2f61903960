/*
 * Keeps the pulse output mode wizard's navigation buttons in step with the mode flags. A user edit
 * passes only the changed item to UpdateWizardstate, while a read or a device-side change rescans
 * every flag through Updatecontrolstate. Each true flag ends in SetButtonState, which finds the
 * PulseOutputModeWizard widget by name and turns Back off and either Next or Finish on. No state
 * is kept between calls, so the buttons follow the last true flag handled.
 */
using System;
using System.Collections.Generic;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.Controls;
using ProLink.Core.UI;


namespace Pelvato.Device
{
    /// <summary>
    /// Variant of PulseOutputModeWidgetMeditor without the corrected scaled volume mode; the button
    /// rules are the same.
    /// </summary>
    class PulseOutputModeWidgetMeditor_8600D : WidgetMediatorBase
    {
        public PulseOutputModeWidgetMeditor_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
               // An item outside the five mode flags falls through the switch with no effect, and
               // a null value on a flag converts to false, so nothing changes.
               UpdateWizardstate(eventArgs.Item.Name,eventArgs.Item.Value);
            
        }

        /// <summary>
        /// Only a true flag acts. Off and Direct enable the last navigation button; the three
        /// scaled modes enable the first.
        /// </summary>
        private void UpdateWizardstate(string name,object value)
        {
            switch (name)
            {
                case "PulseOutputModeOFF":
                    // Convert.ToBoolean throws on values it cannot convert, such as text other
                    // than true or false.
                    if (Convert.ToBoolean(value))
                        SetButtonState(false);
                    break;
                case "PulseOutputModeDirect":
                    if (Convert.ToBoolean(value))
                        SetButtonState(false);
                    break;
                case "PulseOutputModeScaledVolumetric":
                    if (Convert.ToBoolean(value))
                        SetButtonState(true);
                    break;
                case "PulseOutputModeScaledVelocity":
                    if (Convert.ToBoolean(value))
                        SetButtonState(true);
                    break;
                case "PulseOutputModeScaledMass":
                    if (Convert.ToBoolean(value))
                        SetButtonState(true);
                    break;
                    
            }
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
             // The flags are rescanned after each read, so freshly loaded values set the buttons
             // even though no user edit has happened.
             Updatecontrolstate();
        }

        private void Updatecontrolstate()
        {
            // When several flags are true, the last true one in this order decides the button
            // state.
            foreach (string item in new List<string> { "PulseOutputModeOFF","PulseOutputModeDirect",
                                                        "PulseOutputModeScaledVolumetric","PulseOutputModeScaledVelocity","PulseOutputModeScaledMass"})
            {
                DataItem item1 = this._DeviceWidget.GetItem(item);
                // Missing items and items with null values are skipped, so they never change the
                // buttons.
                if (item1 != null && item1.Value != null)
                {
                    UpdateWizardstate(item1.Name,item1.Value);
                }
            }

        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
              // Any device-side change rescans all flags, not just the changed item.
              Updatecontrolstate();
        }

        /// <summary>
        /// Disabled buttons are hidden. Does nothing when the wizard widget is missing or has a
        /// different type.
        /// </summary>
        public void SetButtonState(bool value)
        {
            // The wizard is looked up by name in the device context, not in this mediator's own
            // widget.
            IDeviceWidget pulseOutputMode_deviceWidget = this.Device.Context.GetWidget("PulseOutputModeWizard");

            if (pulseOutputMode_deviceWidget != null)
            {
                var wizardWidget = pulseOutputMode_deviceWidget.Widget as WizardWidget;
              

                if (wizardWidget != null)
                {
                    // true comes from a scaled mode and turns Next on and Finish off; false, from
                    // Off or Direct, does the reverse.
                    if (value)
                    {
                        wizardWidget.SetButtonState(BackButtonState: false, NextButtonState: true, FinishButtonState: false);
                    }
                    else
                    {
                        wizardWidget.SetButtonState(BackButtonState: false, NextButtonState: false, FinishButtonState: true);
                    }
                }
            }
        }
    }
}
