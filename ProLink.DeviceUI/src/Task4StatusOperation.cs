/*
 * Marks commissioning task 4 (fault action) as Completed in the task selection widget's status
 * item and in the "TaskStatus" settings.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class Task4StatusOperation : OperationBase, IOperation
    {
        public Task4StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            // _DeviceWidget is reassigned to the task selection widget first. Without the status
            // item, neither the widget nor the settings change.
            _DeviceWidget = widget;
            var task4Status = _DeviceWidget.GetItem("Task4ConfigureFaultActionWizardStatus");

            if (task4Status != null)
            {
                task4Status.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task4Status = "Completed";
            }
            return true;
        }
    }
}
