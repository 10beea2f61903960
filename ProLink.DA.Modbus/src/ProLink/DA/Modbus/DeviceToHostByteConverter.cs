/*
 * Decodes one byte from the stream.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostByteConverter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostByteConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            // At end of stream ReadByte returns -1, which the cast turns into 255.
            byte data = (byte)messageStream.ReadByte();
            dataItem.Value = data;
        }
    }
}
