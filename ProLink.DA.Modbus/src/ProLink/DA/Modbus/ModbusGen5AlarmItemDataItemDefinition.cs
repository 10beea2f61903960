/*
 * Item definition that sets only a Gen5 alarm item read handler name; the write handler keeps
 * whatever the base gives it.
 */
namespace ProLink.DA.Modbus
{
    public class ModbusGen5AlarmItemDataItemDefinition : ModbusDataItemDefinition
    {
        public ModbusGen5AlarmItemDataItemDefinition()
        {
            ReadHandler = "Gen5AlarmItemReadHandler";
        }
    }
}
