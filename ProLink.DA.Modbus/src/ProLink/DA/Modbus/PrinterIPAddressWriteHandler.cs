/*
 * Sends a dotted address value to the printer's four IP octet registers, whose definitions are
 * looked up by name in the data source's Modbus configuration. Write parses the value, takes its
 * bytes in network order and issues one data source write per octet. Errors are caught and
 * reported through the returned status and the item's result instead of being thrown.
 */
#region

using System;
using System.Net;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Handler that writes the printer's IP address as four separate octet registers.
    /// </summary>
    public class PrinterIPAddressWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public PrinterIPAddressWriteHandler(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Writes the octets in order 1 to 4. The returned status reflects the first write that is
        /// not Good, and result.StatusCode reflects the last.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            // Both out values are set before the try so they are assigned on every path; each
            // octet write then replaces diagnosticInfo, leaving the last write's.
            diagnosticInfo = new DiagnosticInfo(0);
            try
            {
                ModbusItemResult resultOut;
                var ipOctet1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PrinterIPAddrOctet1");
                var ipOctet2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PrinterIPAddrOctet2");
                var ipOctet3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PrinterIPAddrOctet3");
                var ipOctet4 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PrinterIPAddrOctet4");
                // An unparseable string throws here. The general catch logs it and Bad is
                // returned without any write.
                var address = IPAddress.Parse(itemToWrite.Value.ToString());
                var octets = address.GetAddressBytes();
                // Earlier octets stay written if a later write throws.
                statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet1, octets[0]), out resultOut,
                    out diagnosticInfo);
                var octetStatus = m_DataSource.Write(context, new ModbusItemValue(ipOctet2, octets[1]), out resultOut,
                    out diagnosticInfo);
                // All four writes run even after a failure. For statuses Good, Bad, Good, Good,
                // statusCode becomes Bad here and the later Good results do not replace it.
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
                log.Error(e?.ToString() + itemToWrite.Name);
                // The returned status is left as it was, so it is still Good if no write had
                // completed before the exception.
                result.StatusCode = e.StatusCode.Code;
                diagnosticInfo = e.DiagnosticInfo;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                statusCode = StatusCode.Bad;
                result.StatusCode = statusCode;
            }

            return statusCode;
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Only the four-parameter overload is supported; calling this one throws.
            throw new NotSupportedException();
        }
    }
}
