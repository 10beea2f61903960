/*
 * Splits a subnet mask string into bytes and writes octets 1 to 4 to separate Modbus items. The
 * item definitions are fetched by name from the data source's configuration. Every octet is
 * written even after a failure, and the first non-Good status is what the method returns.
 * Exceptions are caught and logged rather than rethrown. The overload taking an address always
 * throws.
 */
#region

using System;
using System.Net;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class SubnetMaskOctetWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public SubnetMaskOctetWriteHandler(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Always throws; masks are written only through the overload without an address.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes octets 1 to 4 in order. The returned status comes from the first write that is not
        /// Good, and result.StatusCode from the last.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            // Every write below overwrites this through its out parameter, so it ends with the
            // fourth write's diagnostics.
            diagnosticInfo = new DiagnosticInfo(0);
            try
            {
                ModbusItemResult resultOut;
                var ipOctet1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("SubnetMaskOctet1");
                var ipOctet2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("SubnetMaskOctet2");
                var ipOctet3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("SubnetMaskOctet3");
                var ipOctet4 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("SubnetMaskOctet4");
                // The mask is parsed like an address, so there is no check that it is a contiguous
                // mask. Malformed text throws; the general catch logs it and returns Bad.
                var address = IPAddress.Parse(itemToWrite.Value.ToString());
                var octets = address.GetAddressBytes();
                statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet1, octets[0]), out resultOut,
                    out diagnosticInfo);
                // This runs whatever octet 1 returned. A status is adopted only while statusCode
                // is still Good, so an earlier failure is never replaced by a later one.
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
                // The returned status is untouched, so an exception before any write returns Good.
                // result and diagnosticInfo carry the exception's code and diagnostics.
                log.Error(e?.ToString() + itemToWrite.Name);
                result.StatusCode = e.StatusCode.Code;
                diagnosticInfo = e.DiagnosticInfo;
            }
            catch (Exception ex)
            {
                // Only the message is logged; the caller sees Bad in both the return value and
                // result.
                log.Error(ex.Message);
                statusCode = StatusCode.Bad;
                result.StatusCode = statusCode;
            }

            return statusCode;
        }
    }
}
