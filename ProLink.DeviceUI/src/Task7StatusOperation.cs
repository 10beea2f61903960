/*
 * Sets commissioning task 7 (zero calibration) to Completed, both in the task selection widget's
 * status item and in the "TaskStatus" settings.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class Task7StatusOperation : OperationBase, IOperation
    {
        public Task7StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            // Both lookups must succeed before anything is written; either way Execute returns
            // true.
            if (widget != null)
            {
                var task7Status = widget.GetItem("Task7ZeroCalibrationWizardStatus");

                if (task7Status != null)
                {
                    task7Status.SetUserValue("Completed");
                    var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                    op.Task7Status = "Completed";
                }
            }
            return true;
        }
    }
}
