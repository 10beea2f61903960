/*
 * Marks the zero-verification task (Task6) completed for the selected sensor, on the
 * task-selection screen item and in the saved settings. It writes over a "Partial" status that
 * ECPTask6PartialStatusOperation may have stored.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    internal class ECPTask6StatusOperation : OperationBase
    {
        public ECPTask6StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            var WizardScreenWidget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            DataItem sensoritem = null;
            string taskstatus = string.Empty;
            // Service port, simulation and offline read SensorIndexSP; Modbus RTU reads
            // SensorIndexRTU. Any other connection leaves the sensor item null.
            if (Device.IsFeatureEnabled("IsServicePort") || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                sensoritem = WizardScreenWidget.GetItem("SensorIndexSP");
            }
            else if (Device.IsFeatureEnabled("IsModbusRTU"))
            {
                sensoritem = WizardScreenWidget.GetItem("SensorIndexRTU");
            }
            if (sensoritem != null)
                taskstatus = "Task6VerifyZeroWizardStatus" + sensoritem.Value.ToString();
            DataItem item = WizardScreenWidget.GetItem(taskstatus);
            if (item != null)
            {
                item.SetUserValue("Completed");
                if (sensoritem != null)
                {
                    // Index "0" marks the Sensor1 field; any other value marks the Sensor2 field.
                    if (sensoritem.Value.ToString() == "0")
                    {
                        Device.Settings.GetCommissioningWizardSettings("ECPSensor1Status").ECPSensor1Task6Status = "Completed";
                    }
                    else
                    {
                        Device.Settings.GetCommissioningWizardSettings("ECPSensor2Status").ECPSensor2Task6Status = "Completed";
                    }
                }
                // Both exits return true.
                return true;
            }
            return true;
        }      
    }
}
