/*
 * Encodes floats into four bytes in the byte order the device reports. Initialize loads the same
 * order table as the decoder, reads FloatingPointByteOrderCode and stores it in the data source's
 * shared FloatingPointByteorderSettings. Convert then picks a table entry by that value. Encoding
 * gathers bytes with an entry where decoding scatters them, so the two directions invert each
 * other.
 */
using System;
using System.IO;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceFloatConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        //Log
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        protected uint[] m_FloatByteOrders;

        public HostToDeviceFloatConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override void Initialize()
        {
            m_FloatByteOrders = new uint[] { 0x00010203, 0x02030001, 0x01000302, 0x03020100 };
            // Any failure, such as a missing definition or a null diag, is caught and only logged,
            // leaving the shared order as it was.
            try
            {
                ModbusItem floatingItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition("FloatingPointByteOrderCode"));
                DiagnosticInfo diag = null;
                ModbusItemValueResult result = null;

                m_DataSource.Read(new OperationContext(), floatingItem, out result, out diag);
                // Success is judged here by the diagnostic's status, not by the result.
                if (StatusCode.IsGood(diag.StatusCode.Code))
                {
                    m_DataSource.FloatingPointByteorderSettings.FloatingPointByteorder = System.Convert.ToInt32(result.Value);
                }
                else
                {
                    log.Error("Unable to read FloatingPointByteOrderCode");
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            byte[] outValue = BitConverter.GetBytes(System.Convert.ToSingle(modbusItem.Value));
            // The order must be 0 to 3. With 0x00010203 the bytes written are outValue[3], [2],
            // [1], [0], so a little-endian host sends the float most significant byte first.
            uint byteOrder = m_FloatByteOrders[m_DataSource.FloatingPointByteorderSettings.FloatingPointByteorder];
            memStream.WriteByte(outValue[byteOrder & 0xFF]);
            memStream.WriteByte(outValue[byteOrder >> 8 & 0xFF]);
            memStream.WriteByte(outValue[byteOrder >> 16 & 0xFF]);
            memStream.WriteByte(outValue[byteOrder >> 24]);
        }
    }
}
