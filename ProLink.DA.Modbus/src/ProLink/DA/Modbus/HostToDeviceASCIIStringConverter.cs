/*
 * Writes a byte array into a fixed-length field, padding the rest with zero bytes.
 */
using System.IO;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceASCIIStringConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceASCIIStringConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // Value must be a byte[]. Any other type gives null here, and the Length access below
            // then throws.
            var byteString = modbusItem.Value as byte[];

            memStream.Write(byteString, 0, byteString.Length);

            // Arrays longer than Tag.Length are written whole, not cut. For example, 3 bytes for a
            // Length of 8 add 5 zeros.
            if (byteString.Length < modbusItem.Tag.Length)
            {
                for (var i = byteString.Length; i < modbusItem.Tag.Length; i++)
                {
                    memStream.WriteByte(0x00);
                }
            }
        }
    }
}
