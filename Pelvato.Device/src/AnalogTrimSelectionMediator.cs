/*
 * After each read of its widget, refreshes the analog-trim and pulse-trim status labels from the
 * commissioning wizard's TaskStatus settings. It then sets the "Task5AnalogTrim" wizard's buttons
 * from what those labels now hold. When both labels read "Performed", task 5 is marked "Completed"
 * in two places: the TaskStatus settings and the task-selection widget. SetButtonState has an
 * effect only while this widget is the wizard's active page.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class AnalogTrimSelectionMediator : WidgetMediatorBase
    {
        public AnalogTrimSelectionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { 
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Start from the state for no trims performed; the loop below switches to the other
            // state as soon as any label reads "Performed".
            SetButtonState(true);
            // Each name is used as both a control name and an item name, because SetStatusLabel
            // looks up the item and the control by the same string.
            string[] controls = { "Task5AnalogTrimStatus", "Task5PulseTrimStatus" };

            var taskStatus = base.Device.Settings.GetCommissioningWizardSettings("TaskStatus");
            foreach (string control in controls)
            {
                // Maps each name to its matching TaskStatus property. A name not listed in the
                // cases gets no label update.
                switch (control)
                {
                    case "Task5AnalogTrimStatus":
                        {
                            SetStatusLabel(control, taskStatus.Task5AnalogTrimStatus); break;
                        }
                    case "Task5PulseTrimStatus":
                        {
                            SetStatusLabel(control, taskStatus.Task5PulseTrimStatus); break;
                        }
                }
            }
            // Counts the labels whose item value is "Performed". With two names, 2 means both
            // trims are done. Example: analog "Performed" and pulse not gives count 1, so the
            // buttons change but Task5Status is left alone.
            var count = 0;
            foreach (string control in controls)
            {
                var control1 = this._DeviceWidget.GetControl(control);

                if (control1 is LabelControl)
                {
                    LabelControl labelControl = control1 as LabelControl;
                    // The item is found by the label's definition name, not by the control string
                    // from the array.
                    DataItem item = this._DeviceWidget.GetItem(labelControl.Definition.Name);
                    if(item!=null && item.Value!=null)
                    {
                        if (item.Value.ToString() == "Performed")
                        {
                            SetButtonState(false);
                            count++;
                        }
                    }
                }
            }
            if (count == 2)
            {
                
                SetButtonState(false);
                setStatus("Completed");
                // Fetches the settings object again and sets Task5Status on it.
                taskStatus = base.Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                taskStatus.Task5Status = "Completed";
            }

        }

        private void setStatus(string status)
        {
            // Writes into a different widget, "CommissioningWizardTaskSelection", using its
            // "Task5AnalogTrimStatus" item. If that item is missing, nothing is written.
            DataItem item = base.Device.Context.GetWidget("CommissioningWizardTaskSelection").GetItem("Task5AnalogTrimStatus");
            if (item != null)
            {
                item.SetUserValue(status);
                item.Value = status;

            }
        }

        private void SetStatusLabel(string ControlName, string status)
        {
            // If the item is missing, the label is also left unchanged. The label text is looked
            // up in the resource provider with the status string as its key.
            DataItem item = this._DeviceWidget.GetItem(ControlName);
            if (item != null)
            {
                item.SetUserValue(status);
                item.Value = status;
                (this._DeviceWidget.GetControl(ControlName) as LabelControl).SetLabel(this._DeviceWidget.ResourceProvider.GetString(status));
            }
        }

        public void SetButtonState(bool value)
        {
            IDeviceWidget iDeviceWidget = base.Device.Context.GetWidget("Task5AnalogTrim");
            if (iDeviceWidget != null)
            {

                var wizardWidget = iDeviceWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    // Button states are changed only while this widget is the wizard's active
                    // page. Otherwise the buttons are left as they are.
                    if (wizardWidget.GetActiveWidegt() == this._DeviceWidget.Definition.Name)
                    {
                        // Both patterns pass false and true as the first two arguments. Only the
                        // third argument follows the inverse of value.
                        if (value)
                        {
                            wizardWidget.SetButtonState(false, true, false);
                        }
                        else
                        {
                            wizardWidget.SetButtonState(false, true, true);
                        }
                    }
                }


            }
        }
    }
}
