/*
 * Decodes four-byte floats whose byte order the device reports. Initialize loads a table of four
 * orders and reads the device's FloatingPointByteOrderCode item. On a good status it stores that
 * value in the data source's shared FloatingPointByteorderSettings, and Convert then uses the
 * stored value as the table index. Initialize must run before Convert, since the table is null
 * until then.
 */
using System;
using System.IO;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class DeviceToHostFloatConverter : DeviceToHostConverter, IDeviceToHostConverter
    {
        //Log
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each entry packs four destination indexes, lowest byte first: stream byte k goes to
        /// data[(entry &gt;&gt; 8k) &amp; 0xFF].
        /// </summary>
        protected uint[] m_FloatByteOrders;

        public DeviceToHostFloatConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override void Initialize()
        {
            m_FloatByteOrders = new uint[] { 0x00010203, 0x02030001, 0x01000302, 0x03020100 };
            //set the float byte order
            ModbusDataItemDefinition floatOrderDataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("FloatingPointByteOrderCode");
            if (floatOrderDataItemDefinition != null)
            {
                ModbusItem floatOrderItem = new ModbusItem(floatOrderDataItemDefinition);
                DiagnosticInfo diagnosticInfo = null;
                ModbusItemValueResult floatOrderValueResult = null;
                // The read result is checked here, not the diagnostic. A null or non-good result
                // leaves the previously stored order unchanged.
                m_DataSource.Read(new OperationContext(), floatOrderItem, out floatOrderValueResult, out diagnosticInfo);
                if (floatOrderValueResult != null && StatusCode.IsGood(floatOrderValueResult.StatusCode))
                    m_DataSource.FloatingPointByteorderSettings.FloatingPointByteorder = System.Convert.ToInt32(floatOrderValueResult.Value);
            }
            else
            {
                // Logged when the configuration has no such item, and the shared order index then
                // stays as it was.
                log.Error("DeviceToHostConverters.cs :: DeviceToHostFloatConverter : Initialize() - Item tag is NULL");
            }
        }

        public void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            byte[] data = new byte[4];
            // The stored order must be 0 to 3 for this table. Example with 0x02030001: stream
            // bytes b0 b1 b2 b3 go to data[1], data[0], data[3], data[2], giving the array b1 b0
            // b3 b2 that BitConverter reads.
            uint byteOrder = m_FloatByteOrders[m_DataSource.FloatingPointByteorderSettings.FloatingPointByteorder];
            data[byteOrder & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 8 & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 16 & 0xFF] = (byte)messageStream.ReadByte();
            data[byteOrder >> 24] = (byte)messageStream.ReadByte();

            dataItem.Value = BitConverter.ToSingle(data, 0);
        }
    }
}
