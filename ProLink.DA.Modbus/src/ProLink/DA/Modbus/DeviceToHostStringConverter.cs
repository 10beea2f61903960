/*
 * Decodes a fixed-length byte field into a string, one char per byte, then turns every NUL into a
 * space.
 */
using System;
using System.IO;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostStringConverter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostStringConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            var byteData = new byte[dataItem.Tag.Length];
            // Reads Tag.Length bytes. A short stream leaves trailing zeros, which the Replace
            // below also turns into spaces, so the string length always equals Tag.Length.
            messageStream.Read(byteData, 0, dataItem.Tag.Length);

            char[] charData = new char[byteData.Length];
            for (int i = 0; i < byteData.Length; i++)
            {
                charData[i] = (char)byteData[i];
            }
            string s = new string(charData);
            dataItem.Value = s.Replace('\0', ' ');
        }
    }
}
