/*
 * Decodes eight-byte doubles whose byte order the device reports. Initialize loads a table of
 * eight orders and reads the ModbusDoublePrecisionFloatingPointByteOrder item. On a good status it
 * stores that value in the data source's shared DoubleFloatingPointByteorderSettings, and Convert
 * uses the stored value as the table index. Initialize must run before Convert because the table
 * is null until then.
 */
using System;
using System.IO;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostULongConverter : DeviceToHostConverter, IDeviceToHostConverter
    {

        //Log
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each entry packs eight destination indexes, lowest byte first: stream byte k is placed
        /// at data[(entry &gt;&gt; 8k) &amp; 0xFF].
        /// </summary>
        protected ulong[] m_FloatByteOrders;

        public DeviceToHostULongConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override void Initialize()
        {
            m_FloatByteOrders = new ulong[] { 0x0001020304050607, 0x0203000106070405, 0x0100030205040706, 0x0302010007060504, 0x0405060700010203, 0x0607040502030001, 0x0504070601000302, 0x0706050403020100 };

            //set the float byte order
            ModbusDataItemDefinition doubleFloatByteOrderDataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusDoublePrecisionFloatingPointByteOrder");
            if (doubleFloatByteOrderDataItemDefinition != null)
            {
                ModbusItem doubleFloatByteOrderItem = new ModbusItem(doubleFloatByteOrderDataItemDefinition);
                DiagnosticInfo diagnosticInfo = null;
                ModbusItemValueResult doubleFloatByteOrderValueResult = null;
                // Only a non-null result with a good status updates the shared setting. Otherwise
                // the earlier value stays.
                m_DataSource.Read(new OperationContext(), doubleFloatByteOrderItem, out doubleFloatByteOrderValueResult, out diagnosticInfo);
                if (doubleFloatByteOrderValueResult != null && StatusCode.IsGood(doubleFloatByteOrderValueResult.StatusCode))
                    m_DataSource.DoubleFloatingPointByteorderSettings.DoubleFloatingPointByteorder = System.Convert.ToInt32(doubleFloatByteOrderValueResult.Value);
            }
            else
            {
                // Logged when the configuration has no such item, and the shared order index is
                // then left as it was.
                log.Error("DeviceToHostConverters.cs :: DeviceToHostULongConverter : Initialize() - Item tag is NULL");
            }
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            byte[] data = new byte[8];
            // The order must be 0 to 7. Example with 0x0001020304050607: stream bytes b0 to b7
            // land at data[7] down to data[0], reversing a big-endian value for BitConverter.
            ulong byteOrder = m_FloatByteOrders[m_DataSource.DoubleFloatingPointByteorderSettings.DoubleFloatingPointByteorder];
            data[byteOrder & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 8 & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 16 & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 24 & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 32 & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 40 & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 48 & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 56] = (byte)messageStream.ReadByte();

            dataItem.Value = BitConverter.ToDouble(data, 0);
        }
    }
}
