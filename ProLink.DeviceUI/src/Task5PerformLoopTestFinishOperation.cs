/*
 * Finishes the loop test task by setting the task 5 status item in the task selection widget to
 * Completed. It also records Task5Status as Completed in the commissioning settings.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class Task5PerformLoopTestFinishOperation : OperationBase, IOperation
    {
       public Task5PerformLoopTestFinishOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // The settings write below happens even if setStatus finds no status item.
            setStatus("Completed");
            var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
            op.Task5Status = "Completed";

            return true;

        }

        private void setStatus(string status)
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            var task5Status = widget.GetItem("Task5PerformLoopTestWizardStatus");
            if (task5Status != null)
            {
                task5Status.SetUserValue(status);
                // Both the user value and the item's Value are set, so the item reads Completed
                // right away.
                task5Status.Value = status;
            }
        }
    }
}
