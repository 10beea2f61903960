/*
 * Encodes a signed 16-bit value as two bytes, most significant first.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceInt16Converter : HostToDeviceConverter, IHostToDeviceConverter
    {

        public HostToDeviceInt16Converter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // Convert.ToInt16 throws for values outside -32768 to 32767. For example, -2 is
            // written as FF FE.
            Int16 x = System.Convert.ToInt16(modbusItem.Value);
            memStream.WriteByte((byte)(x >> 8));
            memStream.WriteByte((byte)(x & 0x00ff));
        }
    }
}
