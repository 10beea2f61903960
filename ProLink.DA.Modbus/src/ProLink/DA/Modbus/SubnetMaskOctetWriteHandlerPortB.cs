/*
 * Writes the Port B subnet mask by splitting a mask string into bytes and writing octets 1 to 4 to
 * their Port B Modbus items. The items are looked up by name in the data source's configuration.
 * The four writes all run in order even after one fails, and the first non-Good status is
 * returned. Exceptions are logged and turned into status results instead of being rethrown. The
 * overload taking an address always throws.
 */
#region

using System;
using System.Net;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class SubnetMaskOctetWriteHandlerPortB : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public SubnetMaskOctetWriteHandlerPortB(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Throws for every call; the overload without an address does the writing.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the four octets in order. The returned status reflects the first write that is not
        /// Good, and result.StatusCode reflects the last.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            // Overwritten by each write's out parameter, so after the writes it holds the fourth
            // write's diagnostics.
            diagnosticInfo = new DiagnosticInfo(0);
            try
            {
                ModbusItemResult resultOut;
                var ipOctet1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("SubnetMaskPortBOctet1");
                var ipOctet2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("SubnetMaskPortBOctet2");
                var ipOctet3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("SubnetMaskPortBOctet3");
                var ipOctet4 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("SubnetMaskPortBOctet4");
                // Any string that parses as an address is accepted as a mask. Parse errors fall to
                // the general catch, which logs them and returns Bad.
                var address = IPAddress.Parse(itemToWrite.Value.ToString());
                var octets = address.GetAddressBytes();
                statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet1, octets[0]), out resultOut,
                    out diagnosticInfo);
                // Written regardless of octet 1's outcome. Its status counts only while statusCode
                // is still Good, so the earliest failure is kept.
                var octetStatus = m_DataSource.Write(context, new ModbusItemValue(ipOctet2, octets[1]), out resultOut,
                    out diagnosticInfo);
                if (statusCode == StatusCode.Good) statusCode = octetStatus;
                octetStatus = m_DataSource.Write(context, new ModbusItemValue(ipOctet3, octets[2]), out resultOut,
                    out diagnosticInfo);
                if (statusCode == StatusCode.Good) statusCode = octetStatus;
                octetStatus = m_DataSource.Write(context, new ModbusItemValue(ipOctet4, octets[3]), out resultOut,
                    out diagnosticInfo);
                if (statusCode == StatusCode.Good) statusCode = octetStatus;
                result.StatusCode = resultOut.StatusCode;
            }
            catch (ConfigurationException e)
            {
                // statusCode is not touched, so an exception before the first write returns Good.
                // The exception's code and diagnostics are still placed in result and
                // diagnosticInfo.
                log.Error(e?.ToString() + itemToWrite.Name);
                result.StatusCode = e.StatusCode.Code;
                diagnosticInfo = e.DiagnosticInfo;
            }
            catch (Exception ex)
            {
                // Logs the message only and reports Bad in both the return value and result.
                log.Error(ex.Message);
                statusCode = StatusCode.Bad;
                result.StatusCode = statusCode;
            }

            return statusCode;
        }
    }
}
