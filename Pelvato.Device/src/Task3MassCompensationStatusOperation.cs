using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation change the Task3MassCompensationStatus to completed
    /// </summary>
    internal class Task3MassCompensationStatusOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the  Task3MassCompensationStatusOperation
        /// </summary>
        public Task3MassCompensationStatusOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            IDeviceWidget widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            _DeviceWidget = widget;
            // The status item belongs to the task selection screen, not the calling widget.
            DataItem item = _DeviceWidget.GetItem("Task3MassCompensationStatus");
            if (item != null)
            {
                item.SetUserValue("Completed");
                CWSettings cWSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                // This records Task7Status even though the screen item names Task3.
                cWSettings.Task7Status = "Completed";
            }
            return true;
        }
    }
}
