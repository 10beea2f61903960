using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation Write the status for Task4 and Close the Task4 wizard
    /// </summary>
    internal class Task4PerformLoopTestFinishOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the  Task4PerformLoopTestFinishOperation
        /// </summary>
        public Task4PerformLoopTestFinishOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // Marks Task4 as Completed unconditionally, whatever the individual outputs reached.
            setStatus("Completed");
            CWSettings cWSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
            cWSettings.Task4Status = "Completed";
            IDeviceWidget deviceWidget = Device.Context.GetWidget("Task4PerformloopTest");
            if (deviceWidget != null)
            {
                if (deviceWidget.Widget is WizardWidget)
                {
                   (deviceWidget.Widget as WizardWidget).OnRequestCloseDeviceWidget();
                }
                // Returns false after closing the wizard, and true only when the wizard widget was
                // not found.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Set perform loop test status in CommissionWizardTaskselection window
        /// </summary>
        private void setStatus(string status)
        {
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
