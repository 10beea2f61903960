/*
 * Decodes four big-endian bytes into an unsigned 32-bit value.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostUInt32Converter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostUInt32Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            UInt32 data = 0;
            for (int i = 0; i < 4; i++)
            {
                // Each step moves the earlier bytes up eight bits, so 01 02 03 04 gives 0x01020304
                // = 16909060.
                data <<= 8;
                data |= (byte)messageStream.ReadByte();
            }
            dataItem.Value = data;
        }
    }
}
