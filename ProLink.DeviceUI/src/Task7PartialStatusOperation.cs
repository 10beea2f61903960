/*
 * Sets commissioning task 7 (zero calibration) to Partial, both in the task selection widget's
 * status item and in the "TaskStatus" settings.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class Task7PartialStatusOperation : OperationBase, IOperation
    {
        public Task7PartialStatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            // A missing widget or status item leaves both places unchanged, and Execute still
            // returns true.
            if (widget != null)
            {
                var task5Status = widget.GetItem("Task7ZeroCalibrationWizardStatus");
                if (task5Status != null)
                {
                    task5Status.SetUserValue("Partial");
                    var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                    op.Task7Status = "Partial";
                }
            }
            return true;
        }
    }
}
