/*
 * Runs when the task-selection screen is confirmed. It lifts device write protection if the user
 * allowed it, then launches the use case for every selected task in array order, Task1 through
 * Task6. Task6 is handled inline: after an optional zero-verification screen, it marks the zero
 * task completed on the screen item and in the commissioning-wizard settings. Which sensor's
 * setting changes depends on the sensor index item. The mediator restores the original write
 * protection when the screen closes.
 */
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.MessageBox;
using ProLink.DataEntityLibrary;
using Controls = ProLink.Controls;
namespace ProLink.DeviceUI
{
    internal class ECP820CommissioningWizardTaskSelectionOperation : OperationBase
    {  
        public ECP820CommissioningWizardTaskSelectionOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            var WritePermission = _DeviceWidget.GetItem("WriteProtectionPermission");
            var WritePermissionControl = _DeviceWidget.GetControl("WriteProtectionPermission");
            DataItem sensoritem = null;
            // The sensor index item depends on the connection: service port, simulation and
            // offline use SensorIndexSP, and Modbus RTU uses SensorIndexRTU. Any other connection
            // leaves sensoritem null.
            if (Device.IsFeatureEnabled("IsServicePort") || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                sensoritem = _DeviceWidget.GetItem("SensorIndexSP");
            }
            else if (Device.IsFeatureEnabled("IsModbusRTU"))
            {
                sensoritem = _DeviceWidget.GetItem("SensorIndexRTU");
            }
            // Protection is disabled only when the permission item holds a value that converts to
            // true; otherwise the device keeps its current setting.
            if (WritePermission != null && WritePermission.Value != null && Convert.ToBoolean(WritePermission.Value))
            {  
                Device.Write("EnableWriteProtection", false);
            } 
            // Clears the background of the permission checkbox when that control is present on the
            // screen.
            if (WritePermissionControl != null)
            {
                (WritePermissionControl as Controls.ProLinkCheckBox).SetBackgroundempty();
            }
            string[] taskstatus = { "Task1ConfigDieviceInfoWizard", "Task2ConfigSensorInfoWizard", "Task3CharactarizeTransmitterWizard", "Task4ConfigProcMeasurementWizard", "Task5ConfigFaultActionsWizard", "Task6VerifyZeroWizard" };   
            foreach (string item in taskstatus)
            {
                var IndivualItemChecked = _DeviceWidget.GetItem(item);
                // A task counts as selected only when its value text is exactly "True". Missing,
                // empty or unchecked task items are skipped, and each selected task is launched
                // under its own item name.
                if (IndivualItemChecked != null && IndivualItemChecked.Value != null && (IndivualItemChecked.Value).ToString() == "True")
                {
                    switch (item)
                    {
                        case "Task1ConfigDieviceInfoWizard":
                            LaunchWizard("Task1ConfigDieviceInfoWizard");
                            break;
                        case "Task2ConfigSensorInfoWizard":
                            LaunchWizard("Task2ConfigSensorInfoWizard");
                            break;
                        case "Task3CharactarizeTransmitterWizard":
                            LaunchWizard("Task3CharactarizeTransmitterWizard");
                            break;
                        case "Task4ConfigProcMeasurementWizard":
                            LaunchWizard("Task4ConfigProcMeasurementWizard");
                            break;
                        case "Task5ConfigFaultActionsWizard":
                            LaunchWizard("Task5ConfigFaultActionsWizard");
                            break;
                        case "Task6VerifyZeroWizard":
                            // Answering Yes skips the zero-verification use case. Either answer
                            // still marks Task6 completed below.
                            var result = ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ZeroCalibrationMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
                            if (result == MessageBoxResults.No)
                            {
                                LaunchWizard("ZeroCheckVerificationPropertyGridWidget");
                            }

                            _DeviceWidget.SetUserValue("Task6VerifyZeroWizardStatus", "Completed");
                            var wizardSettings = Device.Settings.GetCommissioningWizardSettings("Task6VerifyZeroWizardStatus");
                            // Index "0" updates ECPSensor1Task6Status. Any other index, or no
                            // sensor item at all, updates ECPSensor2Task6Status.
                            if (sensoritem != null && sensoritem.Value.ToString() == "0")
                            {
                                wizardSettings.ECPSensor1Task6Status = "Completed";
                            }
                            else
                            {
                                wizardSettings.ECPSensor2Task6Status = "Completed";
                            }
                            break;
                    }   
                }
            }
            // Returns true whatever was selected, launched or answered.
            return true;
        }
        private void LaunchWizard(string WizardName)
        {
            Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }
}
}
