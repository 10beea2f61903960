/*
 * Decodes eight big-endian bytes into an unsigned 64-bit value.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostUInt64Converter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostUInt64Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            UInt64 data = 0;
            for (int i = 0; i < 8; i++)
            {
                // After eight steps the first byte sits in bits 56 to 63. Missing bytes at end of
                // stream read as 0xFF.
                data <<= 8;
                data |= (byte)messageStream.ReadByte();
            }
            dataItem.Value = data;
        }
    }
}
