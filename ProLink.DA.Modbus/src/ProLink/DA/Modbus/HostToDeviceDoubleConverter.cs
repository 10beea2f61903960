/*
 * Encodes a double as eight bytes.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceDoubleConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceDoubleConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // GetBytes uses the host's byte order, little-endian on most machines, and those bytes
            // go to the stream without reordering.
            byte[] d = BitConverter.GetBytes((double)System.Convert.ToDouble(modbusItem.Value));
            foreach(byte b in d)
            {
                memStream.WriteByte(b);
            }
        }
    }
}
