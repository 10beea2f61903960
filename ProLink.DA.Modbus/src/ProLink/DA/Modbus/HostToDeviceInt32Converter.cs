/*
 * Encodes a signed 32-bit value as four bytes, most significant first.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceInt32Converter : HostToDeviceConverter, IHostToDeviceConverter
    {

        public HostToDeviceInt32Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            Int32 x = System.Convert.ToInt32(modbusItem.Value);
            // The cast to byte keeps the low eight bits of each shift, so -2 is written FF FF FF
            // FE. The masks do not change that.
            memStream.WriteByte((byte)(x >> 24));
            memStream.WriteByte((byte)(x >> 16 & 0x00FF));
            memStream.WriteByte((byte)(x >> 8 & 0x0000FF));
            memStream.WriteByte((byte)(x & 0x000000FF));
        }
    }
}
