/*
 * When the widget's pressure-compensation flag or external-temperature flag is hot and false,
 * Execute clears whichever of the two polled-variable slots still holds the matching code by
 * writing 251 and marking that slot hot. Pressure is handled first, then temperature. The two
 * passes are independent, and Execute returns true on every path.
 */
using System;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    /// <summary>
    /// If pressure compensation is changed and disabled, any polled
    /// variable slot that polls pressure is set to N/A.
    /// If external temperature is changed and disabled, any polled
    /// variable slot that polls temperature is set to N/A.
    /// </summary>
    public class ExternalInputConfigurationOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalInputConfigurationOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public ExternalInputConfigurationOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute operation block.
        /// </summary>
        public override bool Execute()
        {
            // Reads the item named EnableCoriolisPressureComp. The pass below is skipped when that
            // item is missing or not hot, so an unchanged flag never touches the slots.
            var externalTemperature = _DeviceWidget.GetItem("EnableCoriolisPressureComp");
            if (externalTemperature != null && externalTemperature.IsHot )
            {
                var externalSource = _DeviceWidget.GetItem("PressureSource");
                var polledVariableCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
                var polledVariableCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
                // Convert.ToBoolean treats a null value as false, so a flag with no value clears
                // the slots as well.
                if (!Convert.ToBoolean(externalTemperature.Value))
                {
                    // Code 53 is the value the widget mediator names pressureVariableCode.
                    // Convert.ToInt32 maps a null value to 0, so an empty slot never matches.
                    // Example: slots 53 and 55 with this flag false become 251 and 55.
                    if (polledVariableCode1 != null && Convert.ToInt32(polledVariableCode1.Value) == 53)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode1", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode1");
                    }
                    if (polledVariableCode2 != null && Convert.ToInt32(polledVariableCode2.Value) == 53)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode2", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode2");
                    }
                }
                
            }
            // Same pass for the external-temperature flag, using code 55, the mediator's
            // temparatureVariableCode. It runs whether or not the pressure pass changed a slot.
            var externalTemperatureEnable = _DeviceWidget.GetItem("EnableUseExternalTempForCalcs");
            if (externalTemperatureEnable != null && externalTemperatureEnable.IsHot)
            {
                var externalSource = _DeviceWidget.GetItem("TemparatureSource");
                var polledVariableCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
                var polledVariableCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
                if (!Convert.ToBoolean(externalTemperatureEnable.Value))
                {
                    if (polledVariableCode1 != null && Convert.ToInt32(polledVariableCode1.Value) == 55)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode1", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode1");
                    }
                    if (polledVariableCode2 != null && Convert.ToInt32(polledVariableCode2.Value) == 55)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode2", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode2");
                    }
                    return true;
                }

            }
            return true;
        }
        #endregion

    }
}
