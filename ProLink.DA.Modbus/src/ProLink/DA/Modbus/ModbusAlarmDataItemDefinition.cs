/*
 * Alarm item definition that presets its read and acknowledge-write handler names and adds a bit
 * position loaded from the bitPosition XML field.
 */
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class ModbusAlarmDataItemDefinition : ModbusAlarmIndexedDataItemDefinition
    {
        public ModbusAlarmDataItemDefinition()
        {
            ReadHandler = "AlarmReadHandler";
            WriteHandler = "AlarmAcknowledgeIndexedWriteHandler";
        }

        [ConfigXMLField("bitPosition")]
        public int BitPosition { get; set; }
    }
}
