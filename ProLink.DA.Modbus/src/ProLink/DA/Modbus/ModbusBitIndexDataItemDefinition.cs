/*
 * Configures an item that selects bits by position, length and index, with bitwise handler names
 * preset.
 */
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class ModbusBitIndexDataItemDefinition : ModbusDataItemDefinition
    {
        public ModbusBitIndexDataItemDefinition()
        {
            ReadHandler = "BitwiseIndexReadHandler";
            WriteHandler = "BitwiseIndexWriteHandler";
            // Defaults to one bit unless BitLength is assigned later.
            BitLength = 1;
        }

        [ConfigXMLField("bitPosition")]
        public int BitPosition { get; set; }

        [ConfigXMLField("bitLength")]
        public int BitLength { get; set; }

        [ConfigXMLField("index")]
        public int Index { get; set; }
    }
}
