/*
 * Encodes a value into a four-byte field that carries 24 bits.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceInt24Converter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceInt24Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            int x = System.Convert.ToInt32(modbusItem.Value);
            // Masking with 0 makes the first byte always zero, so 0x123456 is written 00 12 34 56
            // and -1 as 00 FF FF FF.
            memStream.WriteByte((byte)(x >> 24 & 0X0));
            memStream.WriteByte((byte)(x >> 16 & 0x00FF));
            memStream.WriteByte((byte)(x >> 8 & 0x0000FF));
            memStream.WriteByte((byte)(x & 0x000000FF));
        }
    }
}
