/*
 * Maps an operation definition's value to a use case and asks the widget context's use case
 * controller to launch it. Execute reads the value once, matches it against a fixed set of names
 * and calls LaunchUseCase at most once. Most names launch a use case of the same name, while a few
 * map to a differently named wizard. Two entries depend on device state: the electronics note
 * depends on simulation mode and the device identity codes, and meter verification is skipped in
 * simulation. Values that match no case launch nothing, and Execute returns true even when nothing
 * is launched or an exception is logged.
 */
namespace Pelvato.Device
{
    using System;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using ProLink.DeviceUI;
    using System.Windows;
    using ProLink.MessageBox;
    using NLog;
    /// <summary>
    /// The widget passed to the base constructor is the one whose context launches use cases in
    /// LaunchUseCase.
    /// </summary>
    public class AlertStatusOperationRF : OperationBase, IOperation, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertStatusOperationRF" /> class. 
        /// </summary>
        public AlertStatusOperationRF(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {            
        }

        /// <summary>
        /// Executes this instance. 
        /// </summary>
        /// <returns> true if success full.</returns> 
        public override bool Execute()
        {
            try
            {
                // The definition value is the key for the switch below; a null value matches no
                // case, so nothing is launched.
                string buttonTypePath = base.OperationDefinition.Value;
                
                // Case labels match by exact, case-sensitive string comparison, so a key must be
                // spelled exactly as written here, including SignalProcessingConfiguraionScreen.
                switch (buttonTypePath)
                {
                    case "TransmitterTestsWidget":
                        LaunchUseCase("TransmitterTestsWidget");
                        break;
                    case "SimulateFlowWidget":
                        // SimulateFlowWidget and Task3SimulateFlowWizard both launch the same
                        // Task3SimulateFlowWizard use case.
                        LaunchUseCase("Task3SimulateFlowWizard");
                        break;
                    case "FlowPropertyGridWidget":
                        LaunchUseCase("FlowPropertyGridWidget");
                        break;
                    case "SignalProcessingConfiguraionScreen":
                        LaunchUseCase("SignalProcessingConfiguraionScreen");
                        break;
                    case "AnalogOutputWidget":
                        LaunchUseCase("AnalogOutputWidget");
                        break;
                    case "BasicSetupConfigurationWidget":
                        // BasicSetupConfigurationWidget and DeviceSetupConfigurationWidget launch
                        // differently named Task1 wizards rather than a use case of their own
                        // name.
                        LaunchUseCase("Task1CharacterizationWizard");
                        break;
                    case "DeviceSetupConfigurationWidget":
                        LaunchUseCase("Task1DeviceSetupWizard");
                        break;
                    case "Task3SimulateFlowWizard":
                        LaunchUseCase("Task3SimulateFlowWizard");
                        break;
                    case "AnalogLoopTest":
                        LaunchUseCase("AnalogLoopTest");
                        break;
                    case "InvalidConfigurationWidget":
                        LaunchUseCase("InvalidConfigurationWidget");
                        break;
                    case "ElectronicsNoteWidget":
                        // The note launches outside simulation only for a device with type code
                        // 0x3d and vendor code 0x26; any other device with type code 0x3d skips
                        // it, and every other type launches it. For example, type 0x3d in
                        // simulation is skipped, while any other type launches the note even in
                        // simulation.
                        if(this.Device.IsFeatureEnabled("IsSimulation") == false && this.Device.Identity.DeviceTypeCode == 0x3d && this.Device.Identity.VendorCode == 0x26)
                        { 
                            LaunchUseCase("ElectronicsNoteWidget");
                        }
                        else
                        {
                            if(this.Device.Identity.DeviceTypeCode == 0x3d)
                            {
                                // Skip Wizard
                            }
                            else
                            {
                                LaunchUseCase("ElectronicsNoteWidget");
                            }
                        }
                        break;
                    case "AutoZeroSelectionWidget":
                        LaunchUseCase("AutoZeroSelectionWidget");
                        break;
                    case "EnterAutoTrimValueWidget":
                        LaunchUseCase("EnterAutoTrimValueWidget");
                        break;
                    case "PulseOutputWidget":
                        LaunchUseCase("PulseOutputWidget");
                        break;
                    case "MeterVerificationWidget":
                        // In simulation mode the meter verification use case is not launched; the
                        // case still ends normally and Execute returns true.
                        if (this.Device.IsFeatureEnabled("IsSimulation"))
                        {
                            /* Skip the wizard*/
                        }
                        else
                        {
                            LaunchUseCase("MeterVerificationWidget");
                        }
                        break;
                    case "AnalogLoopTestWidget":
                        LaunchUseCase("AnalogLoopTestWidget");
                        break;
                    case "TotalizerLimitWidget":
                        LaunchUseCase("TotalizerLimitWidget");
                        break;
                    case "FlowLimit1Widget":
                        LaunchUseCase("FlowLimit1Widget");
                        break;
                    case "FlowLimit2Widget":
                        LaunchUseCase("FlowLimit2Widget");
                        break;
                    case "AnalogAlarmWidget":
                        LaunchUseCase("AnalogAlarmWidget");
                        break;
                    case "DiscreteOutputAlertWidget":
                        LaunchUseCase("DiscreteOutputAlertWidget");
                        break;
                    case "BasicDiagnosticsWidget":
                        LaunchUseCase("BasicDiagnosticsWidget");
                        break;
                    case "ProcessDiagnosticsWidget":
                        LaunchUseCase("ProcessDiagnosticsWidget");
                        break;
                    case "PulseLoopTestWidget":
                        LaunchUseCase("PulseLoopTestWidget");
                        break;
                }
            }
            catch (Exception e)
            {
                // Failures from reading the definition or launching are logged, not rethrown, so
                // the caller still receives true.
                log.Error("Exception Captured", e);
            }
            return true;
        }

        private void LaunchUseCase(string useCaseName)
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase(useCaseName);
        }
        /// <summary>
        /// One NLog logger per class, named after AlertStatusOperationRF and shared by all
        /// instances.
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

    }
}
