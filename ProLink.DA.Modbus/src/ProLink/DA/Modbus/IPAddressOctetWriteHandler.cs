/*
 * Splits an IP address string into bytes and writes octets 1 to 4 to separate Modbus items, whose
 * definitions are looked up by name in the data source's configuration. The writes continue after
 * one fails, and the first non-Good status becomes the return value. ConfigurationException and
 * every other exception are caught and logged instead of propagating. The overload taking an
 * address always throws NotSupportedException.
 */
#region

using System;
using System.Net;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class IPAddressOctetWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public IPAddressOctetWriteHandler(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Writes octets 1 to 4 in order. The returned status comes from the first write that is not
        /// Good, while result.StatusCode comes from the last.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            // Each data-source write overwrites this through its out parameter, leaving the
            // diagnostics of the fourth write.
            diagnosticInfo = new DiagnosticInfo(0);
            try
            {
                ModbusItemResult resultOut;
                var ipOctet1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("IPAddressOctet1");
                var ipOctet2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("IPAddressOctet2");
                var ipOctet3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("IPAddressOctet3");
                var ipOctet4 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("IPAddressOctet4");
                // Parse throws on malformed text. That exception lands in the general catch, which
                // logs it and returns Bad with nothing written.
                var address = IPAddress.Parse(itemToWrite.Value.ToString());
                var octets = address.GetAddressBytes();
                statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet1, octets[0]), out resultOut,
                    out diagnosticInfo);
                // This write runs regardless of the first status. Statuses are folded in only
                // while statusCode is still Good, so if octets 2 and 4 both fail, octet 2's status
                // is returned.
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
                // The returned status is left as it was, so an exception raised before the first
                // write returns Good. Meanwhile result carries the exception's code and
                // diagnosticInfo its diagnostics.
                log.Error(e?.ToString() + itemToWrite.Name);
                result.StatusCode = e.StatusCode.Code;
                diagnosticInfo = e.DiagnosticInfo;
            }
            catch (Exception ex)
            {
                // Only the message is logged; both the returned status and result become Bad.
                log.Error(ex.Message);
                statusCode = StatusCode.Bad;
                result.StatusCode = statusCode;
            }

            return statusCode;
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Every call throws; only the overload without an address writes the octets.
            throw new NotSupportedException();
        }
    }
}
