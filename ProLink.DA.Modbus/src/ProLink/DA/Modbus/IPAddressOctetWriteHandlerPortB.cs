/*
 * Writes the Port B IP address as four separate Modbus items by splitting an address string into
 * bytes. The octet definitions come from the data source's configuration by name. All four writes
 * run even when one fails, and the first non-Good status is returned. Exceptions are logged and
 * reported through the status and result instead of being rethrown. The overload with an address
 * argument always throws.
 */
#region

using System;
using System.Net;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class IPAddressOctetWriteHandlerPortB : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public IPAddressOctetWriteHandlerPortB(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Writes the four octets in order. The returned status comes from the first write that is
        /// not Good, and result.StatusCode from the last.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            // Replaced through the out parameter of every write below, ending with the fourth
            // write's diagnostics.
            diagnosticInfo = new DiagnosticInfo(0);
            try
            {
                ModbusItemResult resultOut;
                var ipOctet1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("IPAddressPortBOctet1");
                var ipOctet2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("IPAddressPortBOctet2");
                var ipOctet3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("IPAddressPortBOctet3");
                var ipOctet4 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("IPAddressPortBOctet4");
                // Malformed text throws here. The general catch logs it, so Bad is returned
                // with nothing written.
                var address = IPAddress.Parse(itemToWrite.Value.ToString());
                var octets = address.GetAddressBytes();
                statusCode = m_DataSource.Write(context, new ModbusItemValue(ipOctet1, octets[0]), out resultOut,
                    out diagnosticInfo);
                // This write happens whether or not octet 1 succeeded. Its status replaces
                // statusCode only while that is still Good, so a later failure cannot hide an
                // earlier one.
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
                // statusCode is not changed here, so if this is raised before the first write the
                // method returns Good. The exception's code and diagnostics go to result and
                // diagnosticInfo.
                log.Error(e?.ToString() + itemToWrite.Name);
                result.StatusCode = e.StatusCode.Code;
                diagnosticInfo = e.DiagnosticInfo;
            }
            catch (Exception ex)
            {
                // Logs just the message and reports Bad both as the return value and in result.
                log.Error(ex.Message);
                statusCode = StatusCode.Bad;
                result.StatusCode = statusCode;
            }

            return statusCode;
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Throws for every call; use the overload without an address.
            throw new NotSupportedException();
        }
    }
}
