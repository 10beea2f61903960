/*
 * Encodes an unsigned 64-bit value as eight bytes, most significant first.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceUInt64Converter : HostToDeviceConverter, IHostToDeviceConverter
    {

        public HostToDeviceUInt64Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // Convert.ToUInt64 throws on negative input. Each shift moves the wanted byte down and
            // the byte cast keeps it, so the masks change nothing: 0x0102030405060708 is written
            // 01 through 08.
            UInt64 x = System.Convert.ToUInt64(modbusItem.Value);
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
