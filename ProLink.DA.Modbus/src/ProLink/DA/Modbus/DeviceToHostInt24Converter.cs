/*
 * Decodes a 24-bit value sent in a four-byte field.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostInt24Converter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostInt24Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            Int32 data = 0;
            for (int i = 0; i < 4; i++)
            {
                data <<= 8;
                data |= (byte)messageStream.ReadByte();
            }
            // The mask drops the top stream byte and does not sign-extend, so results run 0 to
            // 16777215. For example, 00 FF FF FF gives 16777215, not -1.
            dataItem.Value = (Int32)(data & 0x00FFFFFF);
        }
    }
}
