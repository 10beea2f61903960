using System;
using System.IO;
using NLog;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Conversion errors are logged and rethrown, so the caller does not send a short stream.
    /// </summary>
    public class HostToDeviceUInt16Converter : HostToDeviceConverter, IHostToDeviceConverter
    {
        //Log
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public HostToDeviceUInt16Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            try
            {
                UInt16 x = System.Convert.ToUInt16(modbusItem.Value);
                memStream.WriteByte((byte)(x >> 8));
                memStream.WriteByte((byte)(x & 0x00FF));
            }
            catch (Exception e)
            {
                log.Error(e);
                throw;
            }
        }
    }
}
