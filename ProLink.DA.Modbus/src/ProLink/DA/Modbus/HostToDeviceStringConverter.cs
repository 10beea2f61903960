/*
 * Encodes a value's text as ASCII into a fixed-length field, padding the rest with zero bytes.
 */
using System.IO;
using System.Text;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceStringConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceStringConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // ASCIIEncoding replaces characters outside ASCII with '?'. Text longer than
            // Tag.Length is written in full, not cut.
            var bString = new ASCIIEncoding().GetBytes(System.Convert.ToString(modbusItem.Value));
            memStream.Write(bString, 0, bString.Length);

            if (bString.Length < modbusItem.Tag.Length)
            {
                for (var i = bString.Length; i < modbusItem.Tag.Length; i++)
                {
                    memStream.WriteByte(0x00);
                }
            }
        }
    }
}
