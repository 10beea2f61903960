/*
 * Marks commissioning task 3 (digital communication) as Completed in the task selection widget's
 * status item and in the "TaskStatus" settings.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class Task3StatusOperation : OperationBase, IOperation
    {
        public Task3StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            // _DeviceWidget is reassigned to the task selection widget before the read. Nothing is
            // written unless the status item is found.
            _DeviceWidget = widget;
            var task3Status = _DeviceWidget.GetItem("Task3ConfigureDigitalCommunicationWizardStatus");

            if (task3Status != null)
            {
                task3Status.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task3Status = "Completed";
            }
            return true;
        }
    }
}
