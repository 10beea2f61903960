using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation change the Task3SimulateFlowWizardStatus to completed
    /// </summary>
    internal class Task3SimulateFlowWizardStatusOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the  Task3SimulateFlowWizardStatusOperation
        /// </summary>
        public Task3SimulateFlowWizardStatusOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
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
            // The base widget is redirected to the task selection screen for the rest of this
            // call.
            _DeviceWidget = widget;
            DataItem item = _DeviceWidget.GetItem("Task3SimulateFlowWizardStatus");
            if (item != null)
            {
                // Only the user value changes. The screen is not refreshed here.
                item.SetUserValue("Completed");
                CWSettings cWSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                cWSettings.Task3Status = "Completed";
            }
            return true;
        }
    }
}
