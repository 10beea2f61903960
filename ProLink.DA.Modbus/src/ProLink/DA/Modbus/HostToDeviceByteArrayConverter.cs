/*
 * Writes the item's byte array to the stream as is.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceByteArrayConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceByteArrayConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            byte[] d = modbusItem.Value as byte[];
            // There is no padding or length check. A Value that is not a byte[] leaves d null, and
            // the loop throws.
            foreach (byte b in d)
            {
                memStream.WriteByte(b);
            }
        }
    }
}
