/*
 * Configures an indexed item with three preset handler names, adding a write-index handler that a
 * later assignment of WriteIndexHandler may replace.
 */
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class ModbusMultiDataItemDefinition : ModbusDataItemDefinition
    {
        public ModbusMultiDataItemDefinition()
        {
            ReadHandler = "MultiDataReadHandler";
            WriteHandler = "MultiDataWriteHandler";
            WriteIndexHandler = "MultiDataWriteIndexHandler";
        }

        [ConfigXMLField("writeIndexHandler")]
        public string WriteIndexHandler { get; set; }

        [ConfigXMLField("index")]
        public int Index { get; set; }
    }

}
