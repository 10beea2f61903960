/*
 * Drives the loop-test page of a commissioning wizard, sharing the TaskStatus commissioning
 * settings with the other wizard screens. After each read it resets the wizard buttons and copies
 * the mA and pulse output statuses from those settings into their labels. When the subscription
 * starts, the first radio button is preselected. After subscribing it counts the status labels
 * that read Performed, enables the third wizard button if any do, and records Completed or
 * NotStarted both on the task-selection widget and in the settings.
 */
using System.Linq;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Commissioning-wizard task 4 (loop test): shows the mA and pulse output status and derives
    /// the overall task 4 status.
    /// </summary>
    internal class Task4PerformLoopTestMediator : WidgetMediatorBase
    {
        public Task4PerformLoopTestMediator(string name, IDeviceWidget dataConfiguration,WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }


        /// <summary>
        /// Unlike ApplyButtonState, this reset runs whatever page is active, so every read starts
        /// with the third button disabled until AfterSubscribe re-enables it.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            IDeviceWidget iDeviceWidget;
            iDeviceWidget = base.Device.Context.GetWidget("Task4PerformloopTest");
            if (iDeviceWidget != null)
            {
                var wizardWidget = iDeviceWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    // The third wizard button starts disabled and is enabled by ApplyButtonState
                    // once any output reads Performed.
                    wizardWidget.SetButtonState(false, true, false);
                }
            }

            string[] controls = { "Task4mAOutputStatus", "Task4PulseOutputStatus" };

            // The switch maps each label to its own settings property: the mA label takes
            // AnalogOutputStatus and the pulse label PulseOutputStatus.
            var taskStatus = base.Device.Settings.GetCommissioningWizardSettings("TaskStatus");
            foreach (string control in controls)
            {
                switch (control)
                {
                    case "Task4mAOutputStatus":
                        {
                            SetStatusLabel(control, taskStatus.AnalogOutputStatus); break;
                        }
                    case "Task4PulseOutputStatus":
                        {
                            SetStatusLabel(control, taskStatus.PulseOutputStatus); break;
                        }
                }
            }
        }

        /// <summary>
        /// The default selection is made once here, after the base subscription setup, not on each
        /// read.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            DefaultRadioButtonSelection();
        }

        private void DefaultRadioButtonSelection()
        {

            var controlList = base._DeviceWidget.GetControlList("Task4RadioButtonLayout");

            // Selects the first radio button by default and flags its item as the default, so the
            // loop test has a selection before the user picks one.
            if (controlList.Count > 0)
            {
                // Only the first child of the layout and that child's first control are examined;
                // any other shape leaves no button preselected.
                if (controlList[0] is ProLinkStackLayout)
                {
                    var stackLayout = controlList[0] as ProLinkStackLayout;
                    if (stackLayout.ControlList.Count > 0)
                    {
                        if (stackLayout.ControlList[0] is ProLinkRadioButton)
                        {
                            var firstRadioButton = stackLayout.ControlList[0] as ProLinkRadioButton;
                            var deviceItem = this._DeviceWidget.GetItem(firstRadioButton.Definition.Name);
                            (deviceItem.Definition as DataItemDefinition).IsDefault = true;
                            firstRadioButton.RadioButtonChecked(true);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes the status as both user value and value, then shows the resource string keyed by
        /// the status text, so "Performed" displays whatever the resources hold for that key. A
        /// missing item changes nothing.
        /// </summary>
        private void SetStatusLabel(string ControlName, string status)
        {
            DataItem item = this._DeviceWidget.GetItem(ControlName);
            if (item != null)
            {
                item.SetUserValue(status);
                item.Value = status;
                (this._DeviceWidget.GetControl(ControlName) as LabelControl).SetLabel(this._DeviceWidget.ResourceProvider.GetString(status));
            }
        }
        
        /// <summary>
        /// total counts the labels that read Performed and update records whether any did. Example
        /// with two labels: one Performed gives total 1, which enables the button but neither
        /// completes nor resets the task, so Task4Status keeps its earlier value.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            var total = 0;
            bool update = false;
            // The status labels are read from the Task5StatusLayout control list.
            var controlList = base._DeviceWidget.GetControlList("Task5StatusLayout");

            if (controlList.Count > 0)
            {
                if (controlList[0] is ProLinkStackLayout)
                {
                    var stackLayout = controlList[0] as ProLinkStackLayout;
                    // Only LabelControl children are counted, yet the completion test below
                    // compares against every control in the layout, so any non-label child keeps
                    // total below that count.
                    var stackControl = stackLayout.ControlList.Where(x => x is LabelControl).OfType<LabelControl>();
                    foreach (var control in stackControl)
                    {
                        DataItem item = this._DeviceWidget.GetItem(control.Definition.Name);
                        if (item != null)
                        {
                            if (item.Value != null)
                            {
                                if (item.Value.ToString() == "Performed")
                                {
                                    // This call repeats for each Performed label and again when
                                    // total is 1; each call sets the same button state.
                                    ApplyButtonState();
                                    update = true;
                                    total = total + 1;
                                }
                            }
                        }
                    }
                    if (total == 1)
                    {
                        ApplyButtonState();
                    }
                    // Every control in the layout must read Performed for task 4 to be Completed.
                    // The early return skips the NotStarted reset below.
                    if (stackLayout.ControlList.Count == total)
                    {
                        // The summary item and the settings are both updated, so the
                        // task-selection screen and the stored task status agree.
                        setStatus("Completed");
                        var taskStatus = base.Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                        taskStatus.Task4Status = "Completed";
                        this._DeviceWidget.ClearAllHotItems();
                        return;
                    }
                }
            }
            // If no output reads Performed, the task is reset to NotStarted.
            if (!update)
            {
                // This branch also runs when the layout is empty or its first entry is not a stack
                // layout, since update stays false.
                setStatus("NotStarted");
                var taskStatus = base.Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                taskStatus.Task4Status = "NotStarted";
            }

            // Each path through this method, including the Completed return, ends by clearing the
            // widget's hot items.
            this._DeviceWidget.ClearAllHotItems();
        }

        /// <summary>
        /// Only ever enables the third button; disabling is left to AfterReadItems.
        /// </summary>
        private void ApplyButtonState()
        {
            IDeviceWidget iDeviceWidget;
            iDeviceWidget = base.Device.Context.GetWidget("Task4PerformloopTest");
            if (iDeviceWidget != null)
            {
                var wizardWidget = iDeviceWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    // Buttons change only while the selection page is active in the wizard.
                    if (wizardWidget.GetActiveWidegt() == "Task4PerformloopTestSelection")
                    {
                        wizardWidget.SetButtonState(false, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the status into the task-selection widget's Task4PerformloopTestStatus item as
        /// both user value and value.
        /// </summary>
        private void setStatus(string status)
        {
            DataItem item = base.Device.Context.GetWidget("CommissioningWizardTaskSelection").GetItem("Task4PerformloopTestStatus");
            if (item != null)
            {
                item.SetUserValue(status);
                item.Value = status;

            }
        }



    }
}
