/*
 * Decodes eight big-endian bytes into a signed 64-bit value.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostInt64Converter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostInt64Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            UInt64 data = 0;
            for (int i = 0; i < 8; i++)
            {
                data <<= 8;
                data |= (byte)messageStream.ReadByte();
            }
            // The unsigned total is reinterpreted bit for bit, so a first byte of 0x80 or higher
            // gives a negative result.
            dataItem.Value = (Int64)data;
        }
    }
}
