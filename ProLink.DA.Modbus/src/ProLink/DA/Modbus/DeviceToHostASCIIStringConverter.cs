/*
 * Decodes a fixed-length byte field into a string, one char per byte with the same code value,
 * keeping any NUL bytes.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostASCIIStringConverter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostASCIIStringConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            byte[] byteData = new byte[dataItem.Tag.Length];
            // Reads Tag.Length bytes. If the stream holds fewer, the rest of byteData stays zero
            // and shows up as NUL chars in the string.
            messageStream.Read(byteData, 0, dataItem.Tag.Length);
            char[] charData = new char[byteData.Length];
            for (int i = 0; i < byteData.Length; i++)
            {
                charData[i] = (char)byteData[i];
            }
            string s = new string(charData);
            dataItem.Value = s;
        }
    }
}
