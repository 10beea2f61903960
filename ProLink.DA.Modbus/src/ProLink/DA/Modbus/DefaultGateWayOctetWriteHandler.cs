/*
 * Splits a gateway address string into its bytes and writes octets 1 to 4 to separate Modbus items
 * through the shared data source. The four item definitions are looked up by name in the data
 * source's configuration. A later octet is never written once an earlier write returns a non-Good
 * status. The overload that takes an address always throws NotSupportedException.
 */
#region

using System;
using System.Net;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class DefaultGateWayOctetWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public DefaultGateWayOctetWriteHandler(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Every call throws, so callers must use the overload without an address argument.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes octets 1 to 4 in order, stopping at the first write that does not return Good.
        /// The returned status comes from the last write attempted. Every error is logged, fails the
        /// item's result and is rethrown.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            // Each data-source write below replaces this through its out parameter, so after any
            // write it holds the diagnostics of the last write that ran.
            diagnosticInfo = new DiagnosticInfo(0);
            try
            {
                ModbusItemResult resultOut;
                var ipOctet1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DefaultGateWayOctet1");
                var ipOctet2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DefaultGateWayOctet2");
                var ipOctet3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DefaultGateWayOctet3");
                var ipOctet4 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DefaultGateWayOctet4");
                // Malformed text throws here. The exception is logged and rethrown with
                // nothing written.
                var address = IPAddress.Parse(itemToWrite.Value.ToString());
                var octets = address.GetAddressBytes();
                statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet1, octets[0]), out resultOut,
                    out diagnosticInfo);
                // Each guard sees the status of the previous write. After a non-Good status the
                // remaining writes are skipped and statusCode keeps that status.
                if (statusCode.Equals(StatusCode.Good))
                    statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet2, octets[1]), out resultOut,
                        out diagnosticInfo);
                if (statusCode.Equals(StatusCode.Good))
                    statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet3, octets[2]), out resultOut,
                        out diagnosticInfo);
                if (statusCode.Equals(StatusCode.Good))
                    statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet4, octets[3]), out resultOut,
                        out diagnosticInfo);
                // resultOut is assigned only by writes that actually ran, so it describes the same
                // write whose status is returned.
                result.StatusCode = resultOut.StatusCode;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                result.StatusCode = StatusCode.Bad;
                // A bare throw keeps the original stack trace, so the caller gets the exception
                // rather than a Bad return value.
                throw;
            }

            return statusCode;
        }
    }
}
