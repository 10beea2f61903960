/*
 * Decodes a single coil byte into a bool, where only 0 gives false.
 */
using System;
using System.IO;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostBoolConverter : DeviceToHostConverter, IDeviceToHostConverter
    {
        //Log
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public DeviceToHostBoolConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            var data = messageStream.ReadByte();
            // ReadByte returns -1 at end of stream. This is logged but still yields true below,
            // since -1 is not 0.
            if (data < 0)
            {
                log.Error("Device return negative value for " + ((ConfigurationElement)dataItem.Tag).Name + " coil value = " + data.ToString());
            }
            dataItem.Value = (data != 0x0);
        }
    }
}
