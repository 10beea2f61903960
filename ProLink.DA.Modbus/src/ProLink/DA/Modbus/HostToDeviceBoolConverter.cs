/*
 * Encodes a bool as a two-byte coil value, FF 00 for true and 00 00 for false, which is the Modbus
 * single-coil form.
 */
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceBoolConverter : HostToDeviceConverter, IHostToDeviceConverter
    {

        public HostToDeviceBoolConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // The text "1" or "0" is handled directly. Other values go through Convert.ToBoolean,
            // which accepts "True"/"False" and any number (nonzero meaning true) and throws on
            // other text.
            if (modbusItem.Value.ToString() == "1" || modbusItem.Value.ToString() == "0")
            {
                var x = modbusItem.Value.ToString() == "1";
                memStream.WriteByte(x == false ? (byte)0x00 : (byte)0xFF);
            }
            else
            {
                memStream.WriteByte(System.Convert.ToBoolean(modbusItem.Value) == false ? (byte)0x00 : (byte)0xFF);
            }
            memStream.WriteByte(0x00);
        }
    }
}
