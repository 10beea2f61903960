/*
 * Decodes four big-endian bytes into a signed 32-bit value.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostInt32Converter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostInt32Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            UInt32 data = 0;
            for (int i = 0; i < 4; i++)
            {
                data <<= 8;
                data |= (byte)messageStream.ReadByte();
            }
            // Bytes are assembled unsigned and then reinterpreted: FF FF FF FE becomes 0xFFFFFFFE
            // and casts to -2.
            dataItem.Value = (Int32)data;
        }
    }
}
