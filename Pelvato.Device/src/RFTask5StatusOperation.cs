using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation change the Task5AnalogTrimStatus to completed
    /// </summary>
    internal class RFTask5StatusOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the  RFTask5StatusOperation
        /// </summary>
        public RFTask5StatusOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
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
            // The base widget is replaced, so later uses of _DeviceWidget in this call refer to
            // the task selection screen.
            _DeviceWidget = widget;
            DataItem item = _DeviceWidget.GetItem("Task5AnalogTrimStatus");
            if (item != null)
            {
                // Only the user value is set, so a refresh is requested to redraw the status.
                item.SetUserValue("Completed");
                CWSettings cWSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                cWSettings.Task5Status = "Completed";
                // The refresh is not awaited, so the method returns before the screen updates.
                _DeviceWidget.RefreshAsync();
            }
            return true;
        }
    }
}
