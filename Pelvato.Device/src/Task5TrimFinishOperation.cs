/*
 * Completes one trim step of the commissioning wizard's Task 5. It records which trim was
 * performed, decided by the calling widget's name, on TrimSelectionWidget and in settings. It then
 * returns the Task5AnalogTrim wizard to its trim selection page. Next it counts how many of the
 * two trim labels read "Performed". When both do, Task 5 is marked Completed in the task selection
 * widget and in settings. Every path returns true.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation Write the trim status for Task5 and set the wizard buttons after completion of the Task5
    /// </summary>
    internal class Task5TrimFinishOperation : OperationBase
    {
        /// <summary>
        /// First holds the Task5AnalogTrimStatus settings used by
        /// SetStatusInTask5PerformLoopTestWizard, then is reassigned to the TaskStatus settings
        /// once both trims are done.
        /// </summary>
        private CWSettings _CWSettings;
        /// <summary>
        /// Constructor of the  Task5TrimFinishOperation
        /// </summary>
        public Task5TrimFinishOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // Loaded before the status update below, which writes into these settings.
            _CWSettings = Device.Settings.GetCommissioningWizardSettings("Task5AnalogTrimStatus");
            IDeviceWidget deviceWidget = Device.Context.GetWidget("TrimSelectionWidget");
            // Without the trim selection widget open, nothing is recorded and the operation still
            // succeeds.
            if (deviceWidget == null)
            {
                return true;
            }
            SetStatusInTask5PerformLoopTestWizard();
            IDeviceWidget deviceWidget2 = Device.Context.GetWidget("Task5AnalogTrim");
            if (deviceWidget2 != null)
            {
                WizardWidget wizardWidget = (deviceWidget2.Widget as WizardWidget);
                if (wizardWidget != null)
                {
                    // Moves the wizard back to the selection page so the user can pick the other
                    // trim.
                    wizardWidget.LaunchSelectedWidget("TrimSelectionWidget");
                }
            }
            int num = 0;
            // These are two fixed labels; num reaches 2 only when both read "Performed".
            string[] array = new string[2] { "Task5AnalogTrimStatus", "Task5PulseTrimStatus" };
            foreach (string text in array)
            {
                IProLinkControl control = deviceWidget.GetControl(text);
                // A control that is missing or is not a LabelControl is skipped and does not
                // count.
                if (control is LabelControl)
                {
                    LabelControl labelControl = control as LabelControl;
                    DataItem item = deviceWidget.GetItem((labelControl.Definition as ElementDefinition).Name);
                    if (item != null && item.Value != null && item.Value.ToString() == "Performed")
                    {
                        SetButtonState(false);
                        num++;
                    }
                }
            }
            // With only one trim done, the task status is left unchanged.
            if (num == 2)
            {
                SetButtonState(false);
                setStatusTrim("Completed");
                _CWSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                _CWSettings.Task5Status = "Completed";
                return true;
            }
            return true;
        }
        /// <summary>
        /// Set Task5 trim status in trim selection
        /// </summary>

        private void SetStatusInTask5PerformLoopTestWizard()
        {
            // "20mAPrimarymAOutputActualWidget" marks the analog trim.
            // "20mAScaledPrimarymAOutputActualWidget" marks the Task5PulseTrimStatus label and
            // clears the ScaledAnalogTrimWizard radio button. Any other widget name records
            // nothing.
            if (_DeviceWidget.Name == "20mAPrimarymAOutputActualWidget")
            {
                SetStatus("Task5AnalogTrimStatus", "AnalogOutputTrimWizard");
                _CWSettings.Task5AnalogTrimStatus = "Performed";
            }
            if (_DeviceWidget.Name == "20mAScaledPrimarymAOutputActualWidget")
            {
                SetStatus("Task5PulseTrimStatus", "ScaledAnalogTrimWizard");
                _CWSettings.Task5PulseTrimStatus = "Performed";
            }
        }
        /// <summary>
        /// Set the status perform
        /// </summary>
        private void SetStatus(string DataItemName, string RadiobuttonName)
        {
            // Does nothing when TrimSelectionWidget is not open. Otherwise it sets the item to
            // "Performed", shows the localized label, and clears the radio button's background.
            IDeviceWidget deviceWidget = Device.Context.GetWidget("TrimSelectionWidget");
            if (deviceWidget != null)
            {
                DataItem item = deviceWidget.GetItem(DataItemName);
                if (item != null)
                {
                    item.SetUserValue("Performed");
                    (deviceWidget.GetControl(DataItemName) as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString("Performed"));
                }
                (deviceWidget.GetControl(RadiobuttonName) as ProLinkRadioButton).SetBackgroundempty();
            }
        }
        /// <summary>
        /// Set analog trim status in CommissionWizardTaskselection window
        /// </summary>
        private void setStatusTrim(string status)
        {
            // Writes both the user value and Value of the Task5AnalogTrimStatus item on the task
            // selection widget.
            IDeviceWidget deviceWidget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            DataItem item = deviceWidget.GetItem("Task5AnalogTrimStatus");
            if (item != null)
            {
                item.SetUserValue(status);
                item.Value = status;
            }
        }
        /// <summary>
        /// Set the buttonstatus
        /// </summary>
        public void SetButtonState(bool value)
        {
            // true passes (false, true, false) and false passes (false, true, true); Execute only
            // ever passes false. Nothing happens if the Task5AnalogTrim widget is not open.
            IDeviceWidget deviceWidget = Device.Context.GetWidget("Task5AnalogTrim");
            if (deviceWidget != null)
            {
                WizardWidget wizardWidget = deviceWidget.Widget as WizardWidget;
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
