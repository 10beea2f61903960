/*
 * Runs when the user confirms the commissioning task selection. It turns off device write
 * protection if the user allowed that, then clears the permission check box background. It then
 * launches a use case for every task item whose value reads "True". Tasks are handled in the order
 * of the TaskWidgetsToLaunch array, so one Execute call can launch several wizards in a row.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class CommissioningWizardTaskSelectionOperation : OperationBase, IOperation
    {
        public CommissioningWizardTaskSelectionOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // Write protection is switched off only when the WriteProtectionPermission item
            // exists, has a value, and that value converts to true; otherwise the device setting
            // is not touched.
            var WriteProtectionPermission = _DeviceWidget.GetItem("WriteProtectionPermission");
            if (WriteProtectionPermission != null && WriteProtectionPermission.Value != null
            && WriteProtectionPermission.Value != null && Convert.ToBoolean(WriteProtectionPermission.Value) == true)
            {
                //Disable Write protection.
                Device.Write("EnableWriteProtection", false);
            }
            var control = _DeviceWidget.GetControl("WriteProtectionPermission");
            if(control != null)
            {
                (control as ProLink.Controls.ProLinkCheckBox).SetBackgroundempty();
            }


            // The array order fixes the order in which wizards are launched. An entry with no
            // matching case in the switch below is skipped without notice.
            string[] TaskWidgetsToLaunch = new string[]{ "Task1CharacterizationWizard","Task2ConfigureIOWizard","Task3ConfigureDigitalCommunicationWizard",
            "Task4ConfigureFaultActionWizard","Task5PerformLoopTestWizard","Task6TrimmAOutputsWizard","Task7ZeroCalibrationWizard", "Task7ZeroVelocityCalibrationWizard",
            "Task8ConfigureTransmitterClock", "Task9ConfigureNetworkSettingsWizard", "Task8ConfigureTransmitterAndSensorWizard", "Task9ConfigureTransmitterAndSensorWizard",
            "Task10ConfigureTransmitterAndSensorWizard"
            };

            foreach (string label in TaskWidgetsToLaunch)
            {
                var val = _DeviceWidget.GetItem(label);
                // Only a value whose string form is exactly "True" counts as selected, so a
                // missing item, a null value or "False" skips that task.
                if (val != null && val.Value != null && val.Value.ToString() == "True")
                {
                    // Most cases launch a use case with the same name as the item. The exceptions
                    // are the two zero calibration entries, which open property grid widgets, and
                    // the transmitter clock task, whose use case name gains a "Wizard" suffix.
                    switch (label)
                    {
                        case "Task1CharacterizationWizard":
                            LaunchWizard("Task1CharacterizationWizard");
                            break;
                        case "Task2ConfigureIOWizard":
                            LaunchWizard("Task2ConfigureIOWizard");
                            break;
                        case "Task3ConfigureDigitalCommunicationWizard":
                            LaunchWizard("Task3ConfigureDigitalCommunicationWizard");
                            break;
                        case "Task4ConfigureFaultActionWizard":
                            LaunchWizard("Task4ConfigureFaultActionWizard");
                            break;
                        case "Task5PerformLoopTestWizard":
                            LaunchWizard("Task5PerformLoopTestWizard");
                            break;
                        case "Task6TrimmAOutputsWizard":
                            LaunchWizard("Task6TrimmAOutputsWizard");
                            break;
                        case "Task7ZeroCalibrationWizard":
                            // The zero check grid opens only if the user answers Yes to the
                            // warning. The task is marked Completed in both the widget and the
                            // commissioning settings whatever the answer.
                            if (ProLink.MessageBox.ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ZeroCalibrationMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBox.MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Warning)
                            == MessageBox.MessageBoxResults.Yes)
                            {
                                LaunchWizard("ZeroCheckVerificationPropertyGridWidget");
                            }
                            _DeviceWidget.SetUserValue("Task7ZeroCalibrationWizardStatus", "Completed");
                            //Set Device Status as Completed for Task7.
                            var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                            op.Task7Status = "Completed";
                            break;
                        case "Task7ZeroVelocityCalibrationWizard":
                            LaunchWizard("ZeroCalibrationPropertyGridWidget");
                            break;
                        case "Task8ConfigureTransmitterClock":
                            LaunchWizard("Task8ConfigureTransmitterClockWizard");
                            break;
                        case "Task8ConfigureTransmitterAndSensorWizard":
                            LaunchWizard("Task8ConfigureTransmitterAndSensorWizard");
                            break;
                        case "Task9ConfigureNetworkSettingsWizard":
                            LaunchWizard("Task9ConfigureNetworkSettingsWizard");
                            break;
                        case "Task9ConfigureTransmitterAndSensorWizard":
                            LaunchWizard("Task9ConfigureTransmitterAndSensorWizard");
                            break;
                        case "Task10ConfigureTransmitterAndSensorWizard":
                            LaunchWizard("Task10ConfigureTransmitterAndSensorWizard");
                            break;
                    }
                }
            }
            // Always reports success; a launch does not change the return value.
            return true;
        }

        /// <summary>
        /// Every launch goes through the device context's use case controller, by name.
        /// </summary>
        private void LaunchWizard(string WizardName)
        {
            Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }
    }
}
