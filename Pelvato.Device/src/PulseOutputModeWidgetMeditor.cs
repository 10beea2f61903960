/*
 * Sets the Next and Finish buttons of the pulse output mode wizard according to which pulse output
 * mode item is set. A user edit passes the changed item straight to UpdateWizardstate, while reads
 * and device-side changes rescan every mode item through Updatecontrolstate. A true OFF or Direct
 * item leaves only Finish enabled, a true scaled mode leaves only Next enabled, and Back is
 * disabled in both cases.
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
    class PulseOutputModeWidgetMeditor : WidgetMediatorBase
    {
        public PulseOutputModeWidgetMeditor(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            

        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

                // Every user change comes through here. Names that are not mode items match no
                // case, and Convert.ToBoolean turns a null value into false, so neither changes
                // the buttons.
                UpdateWizardstate(eventArgs.Item.Name,eventArgs.Item.Value);
           
            
        }

        private void UpdateWizardstate(string name,object value)
        {
            // Only a true value acts; a false value leaves the buttons as they were, so switching
            // a mode off never resets them by itself. Convert.ToBoolean throws on text other than
            // true or false.
            switch (name)
            {
                case "PulseOutputModeOFF":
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
                case "PulseOutputModeCorrectedScaledVol":

                    if (Convert.ToBoolean(value))
                        SetButtonState(true);
                    break;
            }
        }


        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
             Updatecontrolstate();
        }

        private void Updatecontrolstate()
        {
            // Items are visited in this order and each true one sets the buttons, so when several
            // are true the last of them decides.
            foreach (string item in new List<string> { "PulseOutputModeOFF","PulseOutputModeDirect","PulseOutputModeScaledVolumetric","PulseOutputModeScaledVelocity", 
                                                        "PulseOutputModeScaledMass",
                                                        "PulseOutputModeCorrectedScaledVol"})
            {
                DataItem item1 = this._DeviceWidget.GetItem(item);
                if (item1 != null && item1.Value != null)
                {
                    UpdateWizardstate(item1.Name,item1.Value);
                }
            }

        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
              Updatecontrolstate();
        }

        public void SetButtonState(bool value)
        {
            // The wizard is looked up by name in the device context on every call. If it is absent
            // or is not a WizardWidget, the call does nothing.
            IDeviceWidget pulseOutputMode_deviceWidget = this.Device.Context.GetWidget("PulseOutputModeWizard");

            if (pulseOutputMode_deviceWidget != null)
            {
                var wizardWidget = pulseOutputMode_deviceWidget.Widget as WizardWidget;
              

                if (wizardWidget != null)
                {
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
