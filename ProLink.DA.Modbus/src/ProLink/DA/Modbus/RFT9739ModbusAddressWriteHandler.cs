/*
 * Writes a new slave address to the ModbusSlaveAddress item. When that write is Good, it also
 * replaces the Address property of the data source. A written value of 0 is replaced, for the data
 * source's Address only, by the nickname read from HARTSlaveAddressNickname, or by 1 when that
 * nickname is 0. Any exception is logged and reported as Bad. The overload with an address
 * argument always throws.
 */
#region

using System;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class RFT9739ModbusAddressWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public RFT9739ModbusAddressWriteHandler(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Every call throws NotSupportedException.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// If ModbusSlaveAddress is not defined, nothing is written and Good is returned.
        /// An exception is logged and fails the write and its result.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var statusCodeResult = StatusCode.Good;
            var statusCode = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo(0);
            try
            {
                ModbusItemResult resultOut = null;
                ModbusItemValueResult modbusItemValueResult = null;
                var modbusCollection = new ModbusItemCollection();
                var definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusSlaveAddress");
                var hartAddressNicknameDef =
                    m_DataSource.ModbusConfiguration.GetDataItemDefinition("HARTSlaveAddressNickname");

                if (definition != null)
                {
                    // Convert.ToUInt16 throws for non-numeric values or values outside 0 to 65535.
                    // The catch then reports Bad with nothing written.
                    statusCode = m_DataSource.Write(context,
                        new ModbusItemValue(definition, Convert.ToUInt16(itemToWrite.Value)), out resultOut,
                        out diagnosticInfo);

                    ushort modbusId = 0;
                    // TryParse sets modbusId to 0 when the text does not parse as a ushort, and in
                    // that case the nickname branch is skipped. For example, a written 0 with
                    // nickname 0 gives 1, and with nickname 7 gives 7.
                    if (ushort.TryParse(itemToWrite.Value.ToString(), out modbusId)) 
                        if (modbusId == 0)
                        {
                            // If HARTSlaveAddressNickname is not defined, modbusId stays 0.
                            if (hartAddressNicknameDef != null)
                            {
                                var modbusItem = new ModbusItem(hartAddressNicknameDef);
                                // This read runs after the device item has already been written
                                // with 0. The nickname affects only the data source's Address.
                                m_DataSource.Read(context, modbusItem, out modbusItemValueResult, out diagnosticInfo);

                                if (Convert.ToUInt16(modbusItemValueResult.Value) == 0)
                                    modbusId = 1;
                                else
                                    modbusId = Convert.ToUInt16(modbusItemValueResult.Value);
                            }
                        }

                    // Address changes only after a Good device write, so a failed write leaves it
                    // unchanged.
                    if (statusCode == StatusCode.Good)
                        m_DataSource.Address = modbusId;
                }

                // resultOut is null when ModbusSlaveAddress is undefined, and result then keeps
                // its default status.
                if (resultOut != null) result.StatusCode = resultOut.StatusCode;

            }
            catch (Exception ex)
            {
                // Only the message is logged; the returned status and result both become Bad.
                log.Error(ex.Message);
                statusCode = StatusCode.Bad;
                result.StatusCode = statusCode;
            }

            return statusCode;
        }
    }
}
