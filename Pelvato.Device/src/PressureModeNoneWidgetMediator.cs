/*
 * Keeps the Task8ConfigureIOWizard buttons in step with the PressureMode choice, both after a read
 * and when the user changes the item. PressureMode 0 selects the false button state and any other
 * value the true one. SetButtonState changes nothing unless this widget is the wizard's active
 * page.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;


namespace Pelvato.Device
{
    public class PressureModeNoneWidgetMediator : WidgetMediatorBase
    {
        public PressureModeNoneWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition) { }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (_DeviceWidget.Name == "PressureModeNoneWidget")
            {

                // The value is read from the device rather than from the widget item.
                bool value = Device.ReadValue<int>("PressureMode") != 0;
                SetButtonState(value);

            }

        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "PressureMode")
            {
                // A null value converts to 0. Value 1 and all other values take the same true
                // branch.
                if (Convert.ToInt32(eventArgs.Item.Value) == 0)
                {
                    SetButtonState(false);
                }
                else if (Convert.ToInt32(eventArgs.Item.Value) == 1)
                {
                    SetButtonState(true);
                }
                else
                {
                    SetButtonState(true);
                }
            }
        }
        public void SetButtonState(bool value)
        {
            IDeviceWidget wizardWidget = Device.Context.GetWidget("Task8ConfigureIOWizard");
            if (wizardWidget != null)
            {
                WizardWidget widgetWizard = wizardWidget.Widget as WizardWidget;
                if (widgetWizard != null && widgetWizard.GetActiveWidegt() == this._DeviceWidget.Definition.Name)
                {
                    // true passes (false, true, false) and false passes (false, false, true).
                    if (value)
                    {
                        widgetWizard.SetButtonState(false, true, false);
                    }
                    else
                    {
                        widgetWizard.SetButtonState(false, false, true);
                    }
                }
            }


        }

    }
}
