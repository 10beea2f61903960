/*
 * Decodes two bytes, most significant first, into an unsigned 16-bit value.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostUInt16Converter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostUInt16Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {

        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            UInt16 data = 0;
            for (int i = 0; i < 2; i++)
            {
                // Example: 0x12 then 0x34 give 0x1234 = 4660. At end of stream, ReadByte's -1
                // casts to 0xFF.
                data <<= 8;
                data |= (byte)messageStream.ReadByte();
            }
            dataItem.Value = data;
        }
    }
}
