/*
 * Configures an item addressed by a single index, presetting indexed read and write handler names.
 */
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class ModbusIndexDataItemDefinition : ModbusDataItemDefinition
    {
        public ModbusIndexDataItemDefinition()
        {
            ReadHandler = "IndexedReadHandler";
            WriteHandler = "IndexedWriteHandler";
        }

        [ConfigXMLField("index")]
        public int Index { get; set; }
    }
}
