/*
 * Marks the zero-verification task (Task6) as "Partial" rather than "Completed" for the selected
 * sensor. It updates the task-selection screen item and the saved settings. A "Partial" label does
 * not count toward the all-completed check in the mediator's AfterSubscribe.
 */
using ProLink.Core;
using ProLink.Core.Client;

using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    internal class ECPTask6PartialStatusOperation : OperationBase
    {
        public ECPTask6PartialStatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            var WizardScreenWidget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            DataItem sensoritem = null;
            string taskstatus = string.Empty;
            // The sensor index item follows the connection: SensorIndexSP for service port,
            // simulation or offline, and SensorIndexRTU for Modbus RTU. Otherwise it stays null.
            if (Device.IsFeatureEnabled("IsServicePort") || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                sensoritem = WizardScreenWidget.GetItem("SensorIndexSP");
            }
            else if (Device.IsFeatureEnabled("IsModbusRTU"))
            {
                sensoritem = WizardScreenWidget.GetItem("SensorIndexRTU");
            }
            // Unlike the other task operations, the name is built only when the index item also
            // has a value. For example, index 1 gives "Task6VerifyZeroWizardStatus1".
            if (sensoritem != null && sensoritem.Value!=null)
                taskstatus = "Task6VerifyZeroWizardStatus" + sensoritem.Value.ToString();
            DataItem item = WizardScreenWidget.GetItem(taskstatus);
            if (item != null)
            {
                item.SetUserValue("Partial");
                if (sensoritem != null)
                {
                    // Index "0" sets ECPSensor1Task6Status to "Partial"; any other value sets
                    // ECPSensor2Task6Status.
                    if (sensoritem.Value.ToString() == "0")
                    {
                        Device.Settings.GetCommissioningWizardSettings("ECPSensor1Status").ECPSensor1Task6Status = "Partial";
                    }
                    else
                    {
                        Device.Settings.GetCommissioningWizardSettings("ECPSensor2Status").ECPSensor2Task6Status = "Partial";
                    }
                }
                // Both exits return true.
                return true;
            }
            return true;
        }      
    }
}
