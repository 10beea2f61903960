/*
 * Rebuilds the enumerations offered by three HART variable-code items whenever a related device
 * value changes. DeviceValueChanged keeps the transmitter mode in a field. BurstModeOptimization
 * reads the totaliser configuration, attaches the base VariableEnumeration to each item, then adds
 * one extra enumeration picked by the totaliser setting and another when the transmitter mode is
 * 1. Because the field carries the mode between calls, the latest TransmitterMode or
 * TemperatureMode change decides whether that second extra is added.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using ProLink.Controls;



namespace Pelvato.Device
{
    public class CommunicationHARTVariableEnum : WidgetMediatorBase
    {
        /// <summary>
        /// transmitterMode starts at 0x0A, which is not 1, so the temperature-sensor extra stays
        /// off until a mode value arrives. tot is overwritten from the device on every rebuild
        /// before it is read.
        /// </summary>
        private byte transmitterMode = (byte)0x0A;
        private byte tot = (byte)0x0A;
        public CommunicationHARTVariableEnum(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender,eventArgs);
            if (eventArgs.Item.Name == "TransmitterMode")
            {
                // Convert.ToByte turns a null value into 0. No return follows, so a
                // TransmitterMode change still reaches the rebuild check below.
                transmitterMode = Convert.ToByte(eventArgs.Item.Value);
                
            }
            // TemperatureMode also feeds transmitterMode. A TemperatureMode change rebuilds the
            // lists here before the early return.
            if (eventArgs.Item.Name == "TemperatureMode" && eventArgs.Item.Value != null)
            {
                transmitterMode = Convert.ToByte(eventArgs.Item.Value);
                BurstModeOptimization();
                return;
            }

            // The lists are rebuilt for changes of the three code items themselves, the totaliser
            // setting, the transmitter mode or the process fluid; any other change leaves them as
            // they are.
            if (eventArgs.Item.Name == "SecondaryVariableCodeHART" || eventArgs.Item.Name == "FreqPulseOutputVariableCode" || eventArgs.Item.Name == "QuaternaryVariableCodeHART" || eventArgs.Item.Name == "TotalizerConfiguration" ||
                    eventArgs.Item.Name == "TransmitterMode" || eventArgs.Item.Name == "ProcessFluid" || eventArgs.Item.Name == "TemperatureMode" ||
                    eventArgs.Item.Name == "ProcessFluidmv")
                  BurstModeOptimization();
        }

        private void BurstModeOptimization()
        {
            EnumerationDefinition enumDef = Device.NDDADeviceConfiguration.GetEnumeration("VariableEnumeration");
            EnumerationDefinition enumDefMass = Device.NDDADeviceConfiguration.GetEnumeration("burst_variable_codeEnumeration_Masstotal");
            EnumerationDefinition enumDefVol = Device.NDDADeviceConfiguration.GetEnumeration("burst_variable_codeEnumeration_Voltotal");
            EnumerationDefinition enumDefVel = Device.NDDADeviceConfiguration.GetEnumeration("burst_variable_codeEnumeration_Veltotal");
            EnumerationDefinition enumDefCVol = Device.NDDADeviceConfiguration.GetEnumeration("burst_variable_codeEnumeration_CorVoltotal");
            EnumerationDefinition enumDefTemSensor = Device.NDDADeviceConfiguration.GetEnumeration("burst_variable_codeEnumeration_TempSensor");
            EnumerationDefinition enumDefCompSteam = Device.NDDADeviceConfiguration.GetEnumeration("burst_variable_codeEnumeration_FluidCompSteam");

            tot = Device.ReadValue<byte>("TotalizerConfiguration");
            DataItem itemProcessFluid = _DeviceWidget.GetItem("ProcessFluid");
            
            string[] burstVariables = new string[] { "SecondaryVariableCodeHART", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART" };

            foreach (string BurstVariable in burstVariables)
            {
                EnumDataItem enumdataitem = _DeviceWidget.GetItem(BurstVariable) as EnumDataItem;
                if (enumdataitem != null)
                {
                    enumdataitem.AttachEnumeration(enumDef);
                    // Totaliser settings 1 to 4 each add one extra enumeration after the base one;
                    // any other value adds none. Example: tot 3 with transmitterMode 1 gives
                    // VariableEnumeration plus the mass-total and temperature-sensor extras.
                    if (tot == (byte)0x01)
                        enumdataitem.AttachExtraEnumeration(enumDefVol);
                    else if (tot == (byte)0x02)
                        enumdataitem.AttachExtraEnumeration(enumDefVel);
                    else if (tot == (byte)0x03)
                        enumdataitem.AttachExtraEnumeration(enumDefMass);
                    else if (tot == (byte)0x04)
                        enumdataitem.AttachExtraEnumeration(enumDefCVol);
                    if (transmitterMode == (byte)0x01)
                    {
                        enumdataitem.AttachExtraEnumeration(enumDefTemSensor);
                    }
                }
            }
        }
        
    }
}
