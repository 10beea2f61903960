/*
 * After each read, finds the mATrim1Wizard widget and, depending on which widget this mediator
 * serves, fills the SetOutputTo fields, writes PVFixedCurrent and AnalogOutput in simulation or
 * offline mode, and sets the wizard's three button states. Closing or deactivating the widget
 * writes 0 to PVFixedCurrent, so leaving a step by either path ends with the same fixed-current
 * value.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace Pelvato.Device
{
    public class AnalogOutputTrimMediator8712H : WidgetMediatorBase
    {
        public AnalogOutputTrimMediator8712H(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The wizard is looked up by name on the device context. If it is absent, the method
            // returns before any value is set or written, even in simulation.
            IDeviceWidget DeviceWdgt = Device.Context.GetWidget("mATrim1Wizard");
            if(DeviceWdgt == null)
            {
                return;
            }
            // The cast yields null when the widget is not a WizardWidget; the writes below still
            // run and only the button updates are skipped.
            WizardWidget wizardWidget = DeviceWdgt.Widget as WizardWidget;

            // In simulation or offline mode both SetOutputTo fields are filled whatever the step,
            // and the two output steps also push values to the device.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                _DeviceWidget.SetValue("SetOutputTo", 3.999);
                _DeviceWidget.SetValue("SetOutputTo20", 20);

                // Widget names not listed here get no write and no button change.
                switch (_DeviceWidget.Name)
                {
                    case "4mATrim1OutputWidget":
                        Device.Write("PVFixedCurrent", 4.0);
                        Device.Write("AnalogOutput", 3.999);
                        if (wizardWidget != null)
                        {
                            wizardWidget.SetButtonState(false, true, true);
                        }
                        break;
                    case "4mAPrimarymAOutputActualWidget":
                        if (wizardWidget != null)
                        {
                            wizardWidget.SetButtonState(true, true, false);
                        }
                        break;
                    case "20mAPrimarymAOutputActualWidget":
                        if (wizardWidget != null)
                        {
                            wizardWidget.SetButtonState(true, false, true);
                        }
                        break;
                    case "20mATrim1OutputWidget":
                        Device.Write("PVFixedCurrent", 20.0);
                        Device.Write("AnalogOutput", 19.999);
                        if (wizardWidget != null)
                        {
                            wizardWidget.SetButtonState(false, true, false);
                        }
                        break;
                }
            }
            else
            {
                // Online, each output step fills only its own SetOutputTo field and both use the
                // same button state; the two actual-reading steps do nothing here.
                switch (_DeviceWidget.Name)
                {
                    case "4mATrim1OutputWidget":
                        _DeviceWidget.SetValue("SetOutputTo", 4);
                        if (wizardWidget != null)
                        {
                            wizardWidget.SetButtonState(false, true, false);
                        }
                        break;
                    case "4mAPrimarymAOutputActualWidget":
                        break;
                    case "20mAPrimarymAOutputActualWidget":
                        break;
                    case "20mATrim1OutputWidget":
                        _DeviceWidget.SetValue("SetOutputTo20", 20);
                        if (wizardWidget != null)
                        {
                            wizardWidget.SetButtonState(false, true, false);
                        }
                        break;
                }
            }
        }
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            Device.Write("PVFixedCurrent", 0);
        }
        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            Device.Write("PVFixedCurrent", 0);
        }
    }
}
