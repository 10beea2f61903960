/*
 * Decodes eight big-endian bytes into a double.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostDoubleConverter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostDoubleConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            byte[] data = new byte[8];
            var byteOrder = 7;

            // The first stream byte lands in data[7] and the last in data[0]. This reverses the
            // order for BitConverter, which reads the array in the host's byte order
            // (little-endian on most machines).
            for (int i = 0; i < 8; i++)
            {
                data[byteOrder--] = (byte)messageStream.ReadByte();
            }

            dataItem.Value = BitConverter.ToDouble(data, 0);
        }
    }
}
