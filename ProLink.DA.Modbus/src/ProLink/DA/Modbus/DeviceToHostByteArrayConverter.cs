/*
 * Returns the whole stream content as the item value.
 */
using System;
using System.IO;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostByteArrayConverter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostByteArrayConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            // ToArray returns every byte in the stream regardless of Position, so bytes before the
            // current read point are included too.
            var data = messageStream.ToArray();
            dataItem.Value = data;
        }
    }
}
