/*
 * Executes one UI operation chosen by the string Value of its definition. Acknowledgment values
 * write alert or configuration-changed items to the device, and most other values open a named use
 * case through the widget context's use-case controller. Execute switches on that Value: device
 * writes go through Device.Write and are judged with StatusCode.IsGood, and use cases go through
 * the private LaunchUseCase helper. A failed write is logged and makes Execute return false. Every
 * other path returns true, including values with no case and exceptions caught at the end. Several
 * cases pick the use case from the device type code or from enabled device features.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation Definition - 'DetailedView','ShortView','Acknowledge Alerts pop up' etc.
    /// Function - To set the AlertStatusOperation Value.
    /// </summary>

    public class AlertStatusOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Class-scoped NLog logger that receives the failure messages and the caught exception in
        /// Execute.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The widget is handed to OperationBase, and the Device, OperationDefinition and
        /// _DeviceWidget members used by Execute are inherited rather than declared here.
        /// </summary>
        public AlertStatusOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// This method provide opertaion for 'Short Alert' view,'Detailed Alert' view, 'Acknowledge Single Alert',
        /// 'Acknowledge All Alerts','Acknowledge Pop up' and also helps to launch particular use case
        /// </summary>
        public override bool Execute()
        {
        	// The whole dispatch sits in one try block, so a failing cast, write or launch
        	// anywhere below ends in the catch and then in the final return true.
        	try {

	            // OperationDefinition is read as an ElementDefinition for its Value here and as a
	            // ConfigurationElement for its Name in the acknowledgment cases, so on those paths
	            // the definition object must satisfy both casts.
	            string value = ((ElementDefinition)OperationDefinition).Value;

	            var viewType = string.Empty;
	            // Matching is exact and case-sensitive; a value with no case does nothing and
	            // Execute returns true.
	            switch (value)
	            {
	                case "AlertStatusDetailedView":
                        viewType = ResourceProvider.GetString("DetailedView");
	                    break;
	                case "AlertStatusShortView":
                        viewType = ResourceProvider.GetString("Short_View");
	                    break;
	                case "AcknowledgeOperation":
	                    // A null or empty Name skips the write entirely, leaving this case as a
	                    // no-op that still returns true.
	                    if (!string.IsNullOrEmpty(((ConfigurationElement) OperationDefinition).Name))
	                    {
	                        // The item cleared is the one named by the definition itself, and it
	                        // is written the boolean false.
	                        var status = Device.Write(((ConfigurationElement) OperationDefinition).Name, false);
	                        // Any status that StatusCode.IsGood does not accept stops the
	                        // operation: the name is logged and false goes back to the caller.
	                        if (!StatusCode.IsGood(status))
	                        {
                                log.Error("Fail to Perform - " + ((ConfigurationElement)OperationDefinition).Name);
	                            return false;
	                        }

	                    }
	                    break;
                    case "AcknowledgeConfigChangedOperation":
                        // Name only gates this case and labels the log; the item written is always
                        // TransmitterConfigurationChanged, set to the string "0".
                        if (!string.IsNullOrEmpty(((ConfigurationElement)OperationDefinition).Name))
                        {
                            var status = Device.Write("TransmitterConfigurationChanged", "0");
                            if (!StatusCode.IsGood(status))
                            {
                                log.Error("Fail to Perform - " + ((ConfigurationElement)OperationDefinition).Name);
                                return false;
                            }

                        }
                        break;
	                case "AcknowledgeAllOperation":
	                    if (!string.IsNullOrEmpty(((ConfigurationElement) OperationDefinition).Name))
	                    {
	                        // There are three write variants. A Modbus device whose type code is
	                        // in the list below writes AcknowledgeAlert = 0. Any other Modbus
	                        // device writes AcknowledgeAllAlarms = 1. A device without the
	                        // IsModbus feature set writes AcknowledgeAllAlarms = 2.
	                        if (Device.IsFeatureSetMatch("IsModbus"))
	                        {
	                            // Example: a Modbus device reporting type code 76 takes this
	                            // branch, while one reporting 75 is not in the list and falls to
	                            // the AcknowledgeAllAlarms = 1 branch.
	                            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 ||
	                                Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
	                                Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 78 ||
	                                Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
	                            {
	                                var status = Device.Write("AcknowledgeAlert", 0);
	                                if (!StatusCode.IsGood(status))
	                                {
	                                    log.Error("Fail to Perform - " +
	                                                ((ConfigurationElement)OperationDefinition).Name +
	                                                Device.Identity.ConnectionType);
	                                    return false;
	                                }
	                            }
	                            else
	                            {
	                                var status = Device.Write("AcknowledgeAllAlarms", 1);
	                                if (!StatusCode.IsGood(status))
	                                {
	                                    log.Error("Fail to Perform - " +
	                                                ((ConfigurationElement)OperationDefinition).Name +
	                                                Device.Identity.ConnectionType);
	                                    return false;
	                                }
	                            }

	                        }
	                        else
	                        {
	                            var status = Device.Write("AcknowledgeAllAlarms", 2);
	                            if (!StatusCode.IsGood(status))
	                            {
	                                log.Error("Fail to Perform - " + ((ConfigurationElement)OperationDefinition).Name +
	                                            Device.Identity.ConnectionType);
	                                return false;
	                            }
	                        }

	                        
                                // After whichever acknowledge-all write succeeded, the
                                // configuration-changed item is also cleared; if the earlier write
                                // failed, the method has already returned and this second write is
                                // never attempted.
                                var status1 = Device.Write("TransmitterConfigurationChanged", "0");
                                if (!StatusCode.IsGood(status1))
                                {
                                    log.Error("Fail to Perform - " + ((ConfigurationElement)OperationDefinition).Name);
                                    return false;
                                }

                       
	                    }
	                    break;
	                case "AlertSettingsConfigurationPropertyGridWidget":
	                    // This value opens the _Secure variant of the settings use case, not a use
	                    // case of the same name.
	                    LaunchUseCase("AlertSettingsConfigurationPropertyGridWidget_Secure");
	                    break;
	                case "ViewTestPoints":
	                    LaunchUseCase("TestPointsnewPropertyGridWidget");
	                    break;
	                case "ViewCharacterizationParametersOperation":
	                    // Device type code 61 gets the calibration-data grid; every other code
	                    // gets the characterization grid.
	                    if (Device.Identity.DeviceTypeCode == 61)
	                        LaunchUseCase("CalibrationDataConfigurationPropertyGridWidget");
	                    else
	                        LaunchUseCase("characterizationPropertyGridWidget");
	                    break;
	                case "ViewCharacterization2700_OrionOperation":
	                    // Checks run in order and the first match wins: type 43 without an Orion
	                    // connection, then IsOrionCDMRemote, then IsOrionVisconicRemote, and
	                    // otherwise the _FDM grid. For example, a type-43 device that is
	                    // Orion-connected and has IsOrionCDMRemote enabled opens
	                    // CalibrationDataConfigurationPropertyGridWidget.
	                    if (Device.Identity.DeviceTypeCode == 43 && !Device.IsFeatureEnabled("IsOrionConnected"))
	                        LaunchUseCase("characterizationPropertyGridWidget");
	                    else if (Device.IsFeatureEnabled("IsOrionCDMRemote"))
	                        LaunchUseCase("CalibrationDataConfigurationPropertyGridWidget");
	                    else if (Device.IsFeatureEnabled("IsOrionVisconicRemote"))
	                        LaunchUseCase("CalibrationDataConfigurationPropertyGridWidget_FVM");
	                    else
	                        LaunchUseCase("CalibrationDataConfigurationPropertyGridWidget_FDM");
	                    break;
	                case "ViewSlugLimitsOperation":
	                    LaunchUseCase("DensityConfigurationPropertyGridWidget");
	                    break;
	                case "ViewConcentrationMeasurementSettingsOperation":
	                    LaunchUseCase("CMSetupDerivedVariableWidget");
	                    break;
	                // Performing a zero and restoring the factory zero both open the same
	                // zero-calibration use case.
	                case "PerformZeroCalibrationOperation":
	                    LaunchUseCase("ZeroCalibrationPropertyGridWidget");
	                    break;
	                case "RestoreFactoryZeroOperation":
	                    LaunchUseCase("ZeroCalibrationPropertyGridWidget");
	                    break;
	                // Event settings and discrete event settings share one use case.
	                case "ViewEventSettingsOperation":
	                    LaunchUseCase("EventsConfigurationPropertyGridWidget");
	                    break;
	                case "ViewDiscreteEventsSettingsOperation":
	                    LaunchUseCase("EventsConfigurationPropertyGridWidget");
	                    break;
	                case "ViewDiscreteInputSettingsOperation":
	                    LaunchUseCase("DIConfigurationPropertyGridWidget");
	                    break;
	                case "ViewExternalCompensationSettingsOperation":
	                    LaunchUseCase("ExternalCompensationConfigurationPropertyGridWidget");
	                    break;
	                case "ViewBatchSettingsOperation":
	                    LaunchUseCase("BatcherConfigurationPropertyGridWidget");
	                    break;
	                case "EnableBatchAOCOperation":
	                    LaunchUseCase("");
	                    break;
	                case "ViewFrequencyOutputSettingsOperation":
	                    LaunchUseCase("FOConfigurationPropertyGridWidget");
	                    break;
	                case "DisableSimulationModeOperation":
	                    // Orion-connected devices get the _Orion simulation grid, and all others
	                    // get the standard one.
	                    if (Device.IsFeatureEnabled("IsOrionConnected"))
	                        LaunchUseCase("SensorSimulationPropertyGridWidget_Orion");
	                    else
	                        LaunchUseCase("SensorSimulationPropertyGridWidget");
	                    break;
	                case "ViewmAOutputSettingsOperation":
	                    // Type code 37 opens the single analog-output grid and every other type
	                    // opens the primary-output grid, while the _FMT value below always opens
	                    // the single grid.
	                    if (Device.Identity.DeviceTypeCode == 37)
	                        LaunchUseCase("AnalogOutputConfigurationPropertyGridWidget");
	                    else
	                        LaunchUseCase("AnalogOutputPrimaryConfigurationPropertyGridWidget");
	                    break;
	                case "ViewmAOutputSettingsOperation_FMT":
	                    LaunchUseCase("AnalogOutputConfigurationPropertyGridWidget");
	                    break;
	                case "ViewmAOutput2SettingsOperation":
	                    LaunchUseCase("AnalogOutputSecondaryConfigurationPropertyGridWidget");
	                    break;
	                case "ConcentrationMeasurementOperation":
	                    LaunchUseCase("CMSetupDerivedVariableWidget");
	                    break;
	                case "EnableDisableCustodyTransferOperation":
	                    // Type code 65 opens the System3000 grid; every other type opens the
	                    // general system grid.
	                    if (Device.Identity.DeviceTypeCode == 65)
	                        LaunchUseCase("System3000ConfigurationPropertyGridWidget");
	                    else
	                        LaunchUseCase("SystemConfigurationPropertyGridWidget");
	                    break;
	                case "ViewOrionSlugLimitsOperation":
	                    // With none of the three Orion features enabled, this case launches
	                    // nothing and still returns true.
	                    if (Device.IsFeatureEnabled("OrionForks") || Device.IsFeatureEnabled("OrionCDM") || Device.IsFeatureEnabled("OrionSGM"))
	                        LaunchUseCase("DensityConfigurationPropertyGridWidget");
	                    break;
	                case "ViewBurstVariable":
	                    LaunchUseCase("Density_CommunicationsConfigurationPropertyGridWidget");
	                    break;
	                case "ViewExternalInputProperty":
	                    LaunchUseCase("ExternalInputPropertyGridWidget");
	                    break;
	                case "ViewmAOutput1FixOperation":
	                    LaunchUseCase("FixMilliamp1Widget");
	                    break;
	                case "ViewmAOutput2FixOperation":
	                    LaunchUseCase("FixMilliamp2Widget");
	                    break;
	                case "ViewmAOutput3FixOperation":
	                    LaunchUseCase("FixMilliamp3Widget");
	                    break;
	                case "ViewFO1FixOperation":
	                    LaunchUseCase("FixFrequencyOutputWidget");
	                    break;
	                case "ViewFO2FixOperation":
	                    LaunchUseCase("SecondaryFixFrequencyOutputWidget");
	                    break;
	                // All three discrete-output fix values open the same FixDiscreteOutputWidget
	                // use case.
	                case "ViewDO1FixOperation":
	                    LaunchUseCase("FixDiscreteOutputWidget");
	                    break;
	                case "ViewDO2FixOperation":
	                    LaunchUseCase("FixDiscreteOutputWidget");
	                    break;
	                case "ViewDO3FixOperation":
	                    LaunchUseCase("FixDiscreteOutputWidget");
	                    break;
	                case "ViewEnhancedEventOperation":
	                    LaunchUseCase("DiscreteEventsConfigurationPropertyGridWidget");
	                    break;
	            }
	        }catch(Exception ex){
	        	// The exception object is passed with the message so its details reach the log,
	        	// and control then falls out to the return below.
	        	log.Error("Exception Captured", ex);
   	        }
            return true;
        }

        /// <summary>
        /// Passes the name unchanged to the use-case controller on the widget's context; it returns
        /// nothing, so Execute gets no report of whether the launch worked.
        /// </summary>
        private void LaunchUseCase(string useCaseName)
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase(useCaseName);
        }
    }
}
