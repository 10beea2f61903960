/*
 * Item definition whose constructor presets the Gen5 alarm severity read and write handler names.
 */
namespace ProLink.DA.Modbus
{
    public class ModbusAlertSeverityDataItemDefinition : ModbusDataItemDefinition
    {
        public ModbusAlertSeverityDataItemDefinition()
        {
            ReadHandler = "Gen5AlarmSeverityReadHandler";
            WriteHandler = "Gen5AlarmSeverityWriteHandler";
        }
    }
}
