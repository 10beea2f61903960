/*
 * Decodes two bytes, most significant first, into a signed 16-bit value.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostInt16Converter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostInt16Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            Int16 data = 0;
            for (int i = 0; i < 2; i++)
            {
                // Shifting earlier bytes up keeps big-endian order: 0xFF then 0xFE give 0xFFFE,
                // which is -2 as Int16.
                data <<= 8;
                data |= (Int16)messageStream.ReadByte();
            }
            dataItem.Value = data;
        }
    }
}
