/*
 * Marks commissioning task 2 (configure IO) as Completed in the task selection widget's status
 * item and in the "TaskStatus" settings.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class Task2StatusOperation : OperationBase, IOperation
    {
        public Task2StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            // From here on, _DeviceWidget refers to the task selection widget rather than the
            // widget this operation was built with. A missing status item leaves the settings
            // untouched.
            _DeviceWidget = widget;
            var task2Status = _DeviceWidget.GetItem("Task2ConfigureIOWizardStatus");

            if (task2Status != null)
            {
                task2Status.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task2Status = "Completed";

            }
            return true;
        }
    }
}
