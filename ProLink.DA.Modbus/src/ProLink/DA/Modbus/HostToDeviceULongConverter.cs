/*
 * Encodes doubles into eight bytes in the byte order the device reports. Initialize loads the
 * eight-entry order table, reads ModbusDoublePrecisionFloatingPointByteOrder and stores it in the
 * data source's shared DoubleFloatingPointByteorderSettings, which the matching decoder also
 * reads. Convert gathers the double's bytes with the chosen entry, the inverse of the decoder's
 * scatter, so both directions agree for the same index.
 */
using System;
using System.IO;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class HostToDeviceULongConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        //Log
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Same packing as the decoder: byte k of an entry is the index into the double's bytes
        /// that is written k-th.
        /// </summary>
        protected ulong[] m_FloatByteOrders;

        public HostToDeviceULongConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override void Initialize()
        {
            m_FloatByteOrders = new ulong[] { 0x0001020304050607, 0x0203000106070405, 0x0100030205040706, 0x0302010007060504, 0x0405060700010203, 0x0607040502030001, 0x0504070601000302, 0x0706050403020100 };

            // A missing definition, a null diag or a failed conversion is caught and only logged,
            // and the shared order stays as it was.
            try
            {
                ModbusItem modbusItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusDoublePrecisionFloatingPointByteOrder"));
                DiagnosticInfo diag = null;
                ModbusItemValueResult result = null;

                m_DataSource.Read(new OperationContext(), modbusItem, out result, out diag);
                // The diagnostic's status decides success here, not the result's.
                if (StatusCode.IsGood(diag.StatusCode.Code))
                {
                    m_DataSource.DoubleFloatingPointByteorderSettings.DoubleFloatingPointByteorder = System.Convert.ToInt32(result.Value);
                }
                else
                {
                    log.Error("Unable to read DoubleFloatingPointByteOrderCode");
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // Errors, including an order index outside 0 to 7, are logged and rethrown, possibly
            // after some bytes were already written.
            try
            {
                byte[] d = BitConverter.GetBytes((double)System.Convert.ToDouble(modbusItem.Value));

                // With entry 0x0706050403020100 the bytes go out d[0] through d[7], the host's own
                // order. With 0x0001020304050607 they go out d[7] down to d[0].
                ulong byteOrder = m_FloatByteOrders[m_DataSource.DoubleFloatingPointByteorderSettings.DoubleFloatingPointByteorder];
                memStream.WriteByte(d[byteOrder & 0xFF]);
                memStream.WriteByte(d[byteOrder >> 8 & 0xFF]);
                memStream.WriteByte(d[byteOrder >> 16 & 0xFF]);
                memStream.WriteByte(d[byteOrder >> 24 & 0xFF]);
                memStream.WriteByte(d[byteOrder >> 32 & 0xFF]);
                memStream.WriteByte(d[byteOrder >> 40 & 0xFF]);
                memStream.WriteByte(d[byteOrder >> 48 & 0xFF]);
                memStream.WriteByte(d[byteOrder >> 56]);
            }
            catch (Exception e)
            {
                log.Error(e);
                throw;
            }
        }
    }
}
