/*
 * Writes the Port B default gateway by splitting an address string into bytes and writing octets 1
 * to 4 to the Port B Modbus items. The item definitions are looked up by name in the data source's
 * configuration. The writes run in order and halt at the first non-Good status, so no later octet
 * is written after a failure. The overload taking an address is unsupported and always throws.
 */
#region

using System;
using System.Net;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class DefaultGateWayOctetWriteHandlerPortB : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public DefaultGateWayOctetWriteHandlerPortB(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// This overload throws for every call; only the overload without an address performs a
        /// write.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the four octets in order. The returned status reflects the first failing write, after
        /// which the remaining octets are skipped, and every exception is logged,
        /// fails the item's result and is rethrown.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            // Replaced by the out value of each data-source write, so after any write it carries
            // that write's diagnostics.
            diagnosticInfo = new DiagnosticInfo(0);
            try
            {
                ModbusItemResult resultOut;
                var ipOctet1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DefaultGateWayPortBOctet1");
                var ipOctet2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DefaultGateWayPortBOctet2");
                var ipOctet3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DefaultGateWayPortBOctet3");
                var ipOctet4 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DefaultGateWayPortBOctet4");
                // An unparseable string throws here. It is logged and rethrown without
                // writing.
                var address = IPAddress.Parse(itemToWrite.Value.ToString());
                var octets = address.GetAddressBytes();
                statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet1, octets[0]), out resultOut,
                    out diagnosticInfo);
                // Each check reads the status just returned. After the first non-Good status the
                // remaining writes do not run and statusCode keeps that status.
                if (statusCode.Equals(StatusCode.Good))
                    statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet2, octets[1]), out resultOut,
                        out diagnosticInfo);
                if (statusCode.Equals(StatusCode.Good))
                    statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet3, octets[2]), out resultOut,
                        out diagnosticInfo);
                if (statusCode.Equals(StatusCode.Good))
                    statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet4, octets[3]), out resultOut,
                        out diagnosticInfo);
                // Skipped writes leave resultOut untouched, so it holds the result of the last
                // write attempted.
                result.StatusCode = resultOut.StatusCode;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                result.StatusCode = StatusCode.Bad;
                // A bare rethrow preserves the stack trace, so callers receive the exception
                // instead of a Bad status.
                throw;
            }

            return statusCode;
        }
    }
}
