/*
 * Encodes an unsigned 32-bit value as four bytes, most significant first.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceUInt32Converter : HostToDeviceConverter, IHostToDeviceConverter
    {

        public HostToDeviceUInt32Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // Convert.ToUInt32 throws for negative or too-large input. For example, 16909060 is
            // written 01 02 03 04.
            UInt32 x = System.Convert.ToUInt32(modbusItem.Value);
            memStream.WriteByte((byte)(x >> 24));
            memStream.WriteByte((byte)(x >> 16 & 0x00FF));
            memStream.WriteByte((byte)(x >> 8 & 0x0000FF));
            memStream.WriteByte((byte)(x & 0x000000FF));
        }
    }
}
