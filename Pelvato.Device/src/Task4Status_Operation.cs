/*
 * Finishes one loop test step of the commissioning wizard. It refuses to run while the widget has
 * unapplied edits. It records which loop test was performed, decided by the calling widget's name,
 * on the loop test selection widget and in settings. It then counts the "Performed" labels in that
 * widget's Task5StatusLayout. When every control in the layout counts, Task 4 is marked Completed
 * in the task selection widget and in settings. When none counts it is marked NotStarted, and a
 * partial count leaves the status unchanged.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation verify the Task4 was performed or not and set the status for finish
    /// </summary>
    internal class Task4Status_Operation : OperationBase
    {
        /// <summary>
        /// First holds the Task4LoopTestStatus settings, which
        /// SetStatusInTask5PerformLoopTestWizard writes into. It is later reassigned to the
        /// TaskStatus settings to record the overall task state.
        /// </summary>
        private CWSettings _CWSettings;
        /// <summary>
        /// Constructor of the  Task4Status_Operation
        /// </summary>
        public Task4Status_Operation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // Hot items are edits not yet applied. The user is warned, false is returned, and
            // nothing is recorded.
            if (_DeviceWidget.GetHotItems().Count > 0)
            {
                 ProlinkMessageBox.Show(Device.ResourceProvider.GetString("Prolink_looptest"), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                return false;
            }
            _CWSettings = Device.Settings.GetCommissioningWizardSettings("Task4LoopTestStatus");
            // Runs before the count so the current test's label already reads "Performed" when it
            // is tallied.
            SetStatusInTask5PerformLoopTestWizard();
            int num = 0;
            bool flag = false;
            IDeviceWidget widget = Device.Context.GetWidget("Task4PerformloopTestSelection");
            // The layout controls and the status items are read from the loop test selection
            // widget, not from the calling widget.
            List<IProLinkControl> list = widget.GetControlList("Task5StatusLayout");
            // If the first control is not a ProLinkStackLayout, counting is skipped and flag stays
            // false, so the task becomes NotStarted.
            if (list.Count > 0 && list[0] is ProLinkStackLayout)
            {
                ProLinkStackLayout proLinkStackLayout = list[0] as ProLinkStackLayout;
                // Only label controls are counted, but the total compared below is the layout's
                // full ControlList.Count. For example, two labels both Performed in a two-control
                // layout gives num 2 = Count 2, which means Completed.
                foreach (IProLinkControl item in proLinkStackLayout.ControlList.Where((IProLinkControl x) => x is LabelControl))
                {
                    LabelControl labelControl = (LabelControl)item;
                    DataItem item2 = widget.GetItem(labelControl.Definition.Name);
                    if (item2 != null && item2.Value != null && item2.Value.ToString() == "Performed")
                    {
                        // The wizard buttons are updated as soon as any test has been performed.
                        ApplyButtonState();
                        flag = true;
                        num++;
                    }
                }
                if (proLinkStackLayout.ControlList.Count == num)
                {
                    ApplyButtonState();
                    setStatusLoopTest("Completed");
                    _CWSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                    _CWSettings.Task4Status = "Completed";
                    // This early return skips ClearAllHotItems; at this point the entry check has
                    // already found no hot items.
                    return true;
                }
            }
            // NotStarted is written only when no label reads Performed. A partial count, such as 1
            // of 2, keeps the earlier status.
            if (!flag)
            {
                setStatusLoopTest("NotStarted");
                _CWSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                _CWSettings.Task4Status = "NotStarted";
            }
            _DeviceWidget.ClearAllHotItems();
            return true;
        }
        /// <summary>
        /// Set Task4 status in perform loop test selection
        /// </summary>
        private void SetStatusInTask5PerformLoopTestWizard()
        {

            // The two name checks are independent, and a widget with any other name records
            // nothing.
            if (_DeviceWidget.Name == "AnalogLoopTestWidget_CW")
            {
                SetStatus("Task4mAOutputStatus", "AnalogLoopTest");
                _CWSettings.AnalogOutputStatus = "Performed";
            }
            if (_DeviceWidget.Name == "PulseLoopTestWidget_CW")
            {
                SetStatus("Task4PulseOutputStatus", "PulseOutputLoopTest");
                _CWSettings.PulseOutputStatus = "Performed";
            }
        }
        /// <summary>
        /// Set the status perform
        /// </summary>
        private void SetStatus(string DataItemName, string RadiobuttonName)
        {

            // Writes the item's user value and its label text as localized "Performed", then
            // clears the named radio button's background.
            IDeviceWidget deviceWidget = Device.Context.GetWidget("Task4PerformloopTestSelection");
            DataItem item = deviceWidget.GetItem(DataItemName);
            if (item != null)
            {
                item.SetUserValue("Performed");
                ((deviceWidget.GetControl(DataItemName) as LabelControl) as ProLinkDataControl).SetLabel(_DeviceWidget.ResourceProvider.GetString("Performed"));
            }
            (deviceWidget.GetControl(RadiobuttonName) as ProLinkRadioButton).SetBackgroundempty();

        }
        /// <summary>
        /// Apply the buttonstatus to true in perform Looptest
        /// </summary>
        private void ApplyButtonState()
        {
            // Does nothing if the Task4PerformloopTest widget is not open or is not a
            // WizardWidget.
            IDeviceWidget deviceWidget = Device.Context.GetWidget("Task4PerformloopTest");
            if (deviceWidget != null)
            {
                WizardWidget wizardWidget = (deviceWidget.Widget as WizardWidget);
                if (wizardWidget != null)
                {
                    wizardWidget.SetButtonState(false, true, true);
                }
            }
        }
        /// <summary>
        /// Set perform loop test status in CommissionWizardTaskselection window
        /// </summary>
        private void setStatusLoopTest(string status)
        {

            // Sets both the user value and Value, so the item and its display agree.
            IDeviceWidget deviceWidget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            DataItem item = deviceWidget.GetItem("Task4PerformloopTestStatus");

            if (item != null)
            {
                item.SetUserValue(status);
                item.Value = status;
            }
        }
    }
}
