/*
 * Marks the sensor-information task (Task2) completed for the selected sensor. It updates the
 * task-selection screen item and the saved commissioning-wizard settings. Before that, it reads
 * the sensor model from the device and warns when the model is reported invalid.
 */
using System.Linq;

using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;
namespace ProLink.DeviceUI
{
    internal class ECPTask2StatusOperation : OperationBase
    {
        public ECPTask2StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            var WizardScreenWidget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            DataItem sensoritem = null;
            object SensorModelMF;
            // Reads the sensor model directly from the device. Model text containing "Invalid"
            // brings up an OK-only warning, but execution goes on and the task is still marked
            // completed.
            Device.Read("SensorType_Model", out SensorModelMF);
            if (SensorModelMF.ToString().Contains("Invalid"))
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SensorModelInvalid"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                                   MessageBoxImage.Warning);
            }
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
            if (sensoritem != null)
                taskstatus = "Task2ConfigSensorInfoWizardStatus" + sensoritem.Value.ToString();
            DataItem item = WizardScreenWidget.GetItem(taskstatus);
            if (item != null)
            {
                item.SetUserValue("Completed");
                if (sensoritem != null)
                {
                    // Index "0" writes ECPSensor1Task2Status; any other value writes
                    // ECPSensor2Task2Status.
                    if (sensoritem.Value.ToString() == "0")
                    {
                        Device.Settings.GetCommissioningWizardSettings("ECPSensor1Status").ECPSensor1Task2Status = "Completed";
                    }
                    else
                    {
                        Device.Settings.GetCommissioningWizardSettings("ECPSensor2Status").ECPSensor2Task2Status = "Completed";
                    }
                }
            }
            // Returns true in every path, whether or not the warning appeared.
            return true;
        }
    }
}
