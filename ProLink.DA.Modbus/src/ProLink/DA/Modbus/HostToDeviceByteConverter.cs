/*
 * Encodes a value as one byte.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceByteConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceByteConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // Convert.ToByte throws OverflowException for values outside 0 to 255.
            memStream.WriteByte(System.Convert.ToByte(modbusItem.Value));
        }
    }
}
