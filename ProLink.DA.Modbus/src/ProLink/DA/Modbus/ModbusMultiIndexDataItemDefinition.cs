/*
 * Configures an item addressed by row and column, presetting the multi-indexed read and write
 * handler names.
 */
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class ModbusMultiIndexDataItemDefinition : ModbusDataItemDefinition
    {
        public ModbusMultiIndexDataItemDefinition()
        {
            ReadHandler = "MultiIndexedReadHandler";
            WriteHandler = "MultiIndexedWriteHandler";
        }

        [ConfigXMLField("row")]
        public int Row { get; set; }

        [ConfigXMLField("column")]
        public int Column { get; set; }
    }
}
