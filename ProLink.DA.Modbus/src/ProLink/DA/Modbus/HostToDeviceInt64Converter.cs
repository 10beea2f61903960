/*
 * Encodes a signed 64-bit value as eight bytes, most significant first.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceInt64Converter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceInt64Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            Int64 x = System.Convert.ToInt64(modbusItem.Value);
            // Each shift brings the next byte down, and the byte cast keeps its low eight bits.
            // The masks of different widths all keep the low byte, so they change nothing:
            // 0x0102030405060708 is written 01 02 03 04 05 06 07 08.
            memStream.WriteByte((byte)(x >> 56));
            memStream.WriteByte((byte)(x >> 48 & 0x00FF));
            memStream.WriteByte((byte)(x >> 40 & 0x0000FF));
            memStream.WriteByte((byte)(x >> 32 & 0x000000FF));

            memStream.WriteByte((byte)(x >> 24 & 0x00FF));
            memStream.WriteByte((byte)(x >> 16 & 0x0000FF));
            memStream.WriteByte((byte)(x >> 8 & 0x00000FF));
            memStream.WriteByte((byte)(x & 0x000000FF));
        }
    }
}
