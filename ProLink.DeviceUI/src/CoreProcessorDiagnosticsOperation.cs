/*
 * Picks which core processor diagnostics screen to open from the name of the running operation,
 * then launches it through the widget's use case controller. Lifetime statistics and drive
 * settings each choose between an 800 and a 700 variant, based on device features and type code.
 * The restore command opens no screen of its own: it sets a fixed list of widget items back to
 * their device values and clears their hot flags. Any exception is logged and turns into false.
 */
using System;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class CoreProcessorDiagnosticsOperation : OperationBase
    {
        /// <summary>
        /// Holds the widget passed to the constructor; Execute itself works through _DeviceWidget.
        /// </summary>
        public  IDeviceWidget _deviceConfiguration;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public CoreProcessorDiagnosticsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            _deviceConfiguration = deviceDataConfiguration;
        }

        public override bool Execute()
        {
            try
            {
                var SelecteduseCase = string.Empty;
                // The operation definition's name selects the branch. A name that matches no
                // branch leaves SelecteduseCase empty.
                var selectedCommand = OperationDefinition.Name;

                if (selectedCommand == "ViewSensorStatusOperation")
                {
                    SelecteduseCase = "CoreProcessorStatusWidget";
                }
                else if ("ViewLifetimeStatisticsOperation" == selectedCommand)
                {
                    // The Core800 lifetime statistics widget is chosen when the enhanced core
                    // feature is on, or when the type code equals one of the seven listed RFT97xx
                    // types even without that feature.
                    if (Device.IsFeatureEnabled(DeviceFeatures.IsEnhancedCoreConnected) ||
                        this.Device.Identity.DeviceTypeCode == (int) DeviceType.RFT9709 ||
                        this.Device.Identity.DeviceTypeCode == (int) DeviceType.RFT9711 ||
                        this.Device.Identity.DeviceTypeCode == (int) DeviceType.RFT9712 ||
                        this.Device.Identity.DeviceTypeCode == (int) DeviceType.RFT9710 ||
                        this.Device.Identity.DeviceTypeCode == (int) DeviceType.RFT9713 ||
                        this.Device.Identity.DeviceTypeCode == (int) DeviceType.RFT9715 ||
                        this.Device.Identity.DeviceTypeCode == (int) DeviceType.RFT9718)
                    {
                        SelecteduseCase = "LifetimeStatisticsCore800PropertyWidget";
                    }
                    else
                    {
                        SelecteduseCase = "LifetimeStatisticsCore700PropertyWidget";
                    }
                }

                else if ("ChangeDriveSettingsOperation" == selectedCommand)
                {
                    // Unlike lifetime statistics, drive settings choose by the enhanced core
                    // feature alone, with no type code check.
                    if (Device.IsFeatureEnabled(DeviceFeatures.IsEnhancedCoreConnected))
                    {
                        SelecteduseCase = "ChangeDriveSettings800WidgetProperty";
                    }
                    else
                    {
                        SelecteduseCase = "ChangeDriveSettings700WidgetProperty";
                    }
                }
                else if ("RestoreEditableFieldsOperation" == selectedCommand)
                {
                    //here there is no usecase, resotre to the device Value and clear the HOT Flag.
                    var dataitem1 = new[]
                                        {
                                            "ElecFlowOffsetCompForMassFlow", "SensorFailureTimeoutTime",
                                            "ActualDrivePCoefficient"
                                            , "ActualDriveICoefficient", "ForkFrequencyF1",
                                            "ForkPhaseF1", "ForkFrequencyF2", "ForkPhaseF2"
                                            
                                        };
                    foreach (var d in dataitem1)
                    {
                        var item = _DeviceWidget.GetItem(d);
                        // Names the widget does not define give null and are skipped, so the
                        // remaining items are still restored.
                        if (item != null)
                        {
                            item.SetValue(item.DeviceValue);
                            _DeviceWidget.ClearHotItem(d);
                        }
                    }
                }
                // Also reached after the restore branch and for unmatched names, with
                // SelecteduseCase still string.Empty.
                _DeviceWidget.Context.UseCaseController.LaunchUseCase(SelecteduseCase);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
            return true;
        }
    }
}
