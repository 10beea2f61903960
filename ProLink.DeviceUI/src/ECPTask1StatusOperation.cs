/*
 * Marks the device-information task (Task1) completed for the selected sensor. It sets the
 * matching status item on the task-selection screen and the matching field in the saved
 * commissioning-wizard settings.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.MessageBox;


namespace ProLink.DeviceUI
{
    internal class ECPTask1StatusOperation : OperationBase
    {  
        public ECPTask1StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            string taskstatus = string.Empty;
            var WizardScreenWidget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            DataItem sensoritem = null;
            // Same connection-based choice of sensor index item as the task-selection operation.
            // Other connections leave it null, and taskstatus stays empty.
            if (Device.IsFeatureEnabled("IsServicePort") || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
               sensoritem = WizardScreenWidget.GetItem("SensorIndexSP");
            }
            else if (Device.IsFeatureEnabled("IsModbusRTU"))
            {
                sensoritem = WizardScreenWidget.GetItem("SensorIndexRTU");
            }
          if(sensoritem != null)
             taskstatus = "Task1ConfigDieviceInfoWizardStatus" + sensoritem.Value.ToString();
            DataItem item = WizardScreenWidget.GetItem(taskstatus);
            if (item != null)
            {
                // The mediator's AfterSubscribe shows this value on the label and counts it toward
                // the all-completed check.
                item.SetUserValue("Completed");
                if (sensoritem != null)
                {
                    // Index "0" writes the Sensor1 field; any other value writes the Sensor2
                    // field.
                    if (sensoritem.Value.ToString() == "0")
                    {
                        Device.Settings.GetCommissioningWizardSettings("ECPSensor1Status").ECPSensor1Task1Status = "Completed";
                    }
                    else
                    {
                        Device.Settings.GetCommissioningWizardSettings("ECPSensor2Status").ECPSensor2Task1Status = "Completed";
                    }
                }
            }
            return true;
        } 
    }
}
