using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation change the Task6TrimmAOutputsWizardStatus to completed
    /// </summary>
    internal class RFTask6StatusOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the  RFTask6StatusOperation
        /// </summary>
        public RFTask6StatusOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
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
            // The base widget is swapped to the task selection screen before the item is read.
            _DeviceWidget = widget;
            DataItem item = _DeviceWidget.GetItem("Task6TrimmAOutputsWizardStatus");
            if (item != null)
            {
                item.SetUserValue("Completed");
                CWSettings cWSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                // The Task6 setting is updated only when the status item exists on the screen.
                cWSettings.Task6Status = "Completed";
            }
            return true;
        }
    }
}
