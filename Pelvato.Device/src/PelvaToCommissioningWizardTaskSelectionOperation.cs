/*
 * Launches one commissioning wizard for each task whose selection item on the widget reads "True".
 * It walks a fixed list in order, so several selected tasks open in that order within a single
 * call. Task 2 switches to a Modbus variant depending on the device type code and a feature flag.
 * The Task 6 item opens a use case with a different name. The operation always reports success,
 * even when no task is selected.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation Apply the Task for PelvatoCommissioning
    /// </summary>
    internal class PelvaToCommissioningWizardTaskSelectionOperation : OperationBase
    {
        /// <summary>
        /// The array order sets the launch order. Each name is both the data item that is read and
        /// the switch label that is matched, so a new entry needs a matching case or it is silently
        /// skipped.
        /// </summary>
        private readonly string[] _taskWizardCollection = new string[10] { "Task1CharacterizationWizard", "Task1DeviceSetupWizard", "Task2ConfigureIOWizard", "Task3SimulateFlowWizard", "Task3MassCompensationWizard", "Task4PerformloopTest", "Task5AnalogTrim", "Task6OptimalSiganlProcessingWizard", "Task7FlowSimulationWizard", "Task8ConfigureIOWizard" };
        /// <summary>
        /// Constructor of the  PelvaToCommissioningWizardTaskSelectionOperation
        /// </summary>
        public PelvaToCommissioningWizardTaskSelectionOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            string[] taskWizardCollection = _taskWizardCollection;
            foreach (string text in taskWizardCollection)
            {
                DataItem item = _DeviceWidget.GetItem(text);
                // This is an exact string comparison: a bool true gives "True" and matches, but a
                // string value "true" or "1" does not.
                if (item != null && item.Value != null && item.Value.ToString() == "True")
                {
                    switch (text)
                    {
                        case "Task1CharacterizationWizard":
                            LaunchWizard("Task1CharacterizationWizard");
                            break;
                        case "Task1DeviceSetupWizard":
                            LaunchWizard("Task1DeviceSetupWizard");
                            break;
                        case "Task2ConfigureIOWizard":
                            // The Modbus wizard is chosen only when both the device type code is
                            // 60 and the IsModbus feature is enabled. Either condition on its own
                            // gets the standard Task2ConfigureIOWizard.
                            if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 60 && Device.IsFeatureEnabled("IsModbus"))
                            {
                                LaunchWizard("Task2ConfigureIOWizard_Modbus");
                            }
                            else
                            {
                                LaunchWizard("Task2ConfigureIOWizard");
                            }
                            break;
                        case "Task3SimulateFlowWizard":
                            LaunchWizard("Task3SimulateFlowWizard");
                            break;
                        case "Task3MassCompensationWizard":
                            LaunchWizard("Task3MassCompensationWizard");
                            break;
                        case "Task4PerformloopTest":
                            LaunchWizard("Task4PerformloopTest");
                            break;
                        case "Task5AnalogTrim":
                            LaunchWizard("Task5AnalogTrim");
                            break;
                        case "Task6OptimalSiganlProcessingWizard":
                            // The item name and the launched use case differ here; only this case
                            // maps to another name.
                            LaunchWizard("OptimizeSignalProcessingWizard");
                            break;
                        case "Task7FlowSimulationWizard":
                            LaunchWizard("Task7FlowSimulationWizard");
                            break;
                        case "Task8ConfigureIOWizard":
                            LaunchWizard("Task8ConfigureIOWizard");
                            break;
                    }
                }
            }
            // Returns true whether zero, one or several wizards were launched.
            return true;
        }
        /// <summary>
        /// this function is used to launch the wizard
        /// </summary>
        private void LaunchWizard(string WizardName)
        {
            // The name is passed unchanged to the use case controller.
            Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }
    }
}
