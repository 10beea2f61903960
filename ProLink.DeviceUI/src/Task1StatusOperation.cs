/*
 * Marks commissioning task 1 as Completed, both in the status item of the task selection widget
 * and in the "TaskStatus" commissioning settings.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class Task1StatusOperation : OperationBase, IOperation
    {
        public Task1StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            // Replaces this operation's own widget with the task selection widget before reading
            // from it. Settings are written only when the status item exists.
            _DeviceWidget = widget;
            var task1Status = _DeviceWidget.GetItem("Task1CharacterizationWizardStatus");

            if (task1Status != null)
            {
                task1Status.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task1Status = "Completed";
            }
            return true;
        }
    }
}
