/*
 * Configures an alarm item addressed by index and categories, presetting read and write handler
 * names that later assignment of those properties can replace.
 */
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class ModbusAlarmIndexedDataItemDefinition : ModbusDataItemDefinition
    {
        public ModbusAlarmIndexedDataItemDefinition()
        {
            ReadHandler = "AlarmIndexedReadHandler";
            WriteHandler = "AlarmAcknowledgeIndexedWriteHandler";
        }

        [ConfigXMLField("index")]
        public int Index { get; set; }

        [ConfigXMLField("categories")]
        public string Categories { get; set; }
    }
}
