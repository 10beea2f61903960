/*
 * Sets or clears a single bit in a device value by reading, changing and writing it back. The
 * item's bit-index definition names a "ReadItem", whose current value is read, and a "WriteItem",
 * which receives the changed value. The bit is chosen by BitPosition. For string-typed write items
 * it is changed in the byte at Index of the ASCII encoding of the value that was read. For any
 * other type the whole value is treated as an integer. A ConfigurationException from a lookup is
 * logged and its status and diagnostics are copied into the outputs.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class BitwiseIndexWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        public BitwiseIndexWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        /// <summary>
        /// The address overload always throws NotSupportedException, so callers must use the
        /// four-parameter overload.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the status of the most recent data-source call, while result carries the write's
        /// status. If the read fails, result stays Bad but the returned value is the read's status.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode retVal = StatusCode.Good;
            // result starts as Bad, so a path that skips the write, such as a failed read, still
            // reports failure.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Bad);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);
            ModbusItemValueResult readResult = null;
            ModbusItemResult writeResult = null;

            try
            {
                ModbusBitIndexDataItemDefinition modbusItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name as string) as ModbusBitIndexDataItemDefinition;

                ElementDefinition dataItemDefinition = modbusItemDefinition.GetElement("ReadItem") as ElementDefinition;
                ModbusItem readItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition(dataItemDefinition.Value));

                retVal = m_DataSource.Read(context, readItem, out readResult, out diagnosticInfo);

                // The check is on the status inside readResult, not on the value Read returned.
                if (StatusCode.IsGood(readResult.StatusCode))
                {
                    ElementDefinition writeItemElement = modbusItemDefinition.GetElement("WriteItem") as ElementDefinition;
                    ModbusDataItemDefinition modbusWriteItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeItemElement.Value);

                    ModbusItemValue valueToWrite = new ModbusItemValue(modbusWriteItemDefinition);
                    // For example, BitPosition 3 gives a mask of 8 (binary 1000).
                    int MaskValue = 1 << modbusItemDefinition.BitPosition;
                    bool value = false;
                 
                    // Only "1" or "true" in any letter case sets the bit; every other value, such
                    // as "0", "yes" or "2", clears it.
                    if ((itemToWrite.Value).ToString() == "1" || (itemToWrite.Value).ToString().ToLower() == "true")
                        value = true;

                    if (value)
                    {
                        if ((modbusWriteItemDefinition.DataType == "String") || (modbusWriteItemDefinition.DataType == "ASCIIString"))
                        {
                            byte[] bte = System.Text.Encoding.ASCII.GetBytes(readResult.Value.ToString());

                            // For example, byte 0x41 OR mask 8 gives 0x49. With BitPosition 8 or
                            // higher the result can exceed 255, and Convert.ToByte then throws
                            // OverflowException, which the catch below does not handle.
                            bte[modbusItemDefinition.Index] = Convert.ToByte(Convert.ToInt32(bte[modbusItemDefinition.Index]) | MaskValue);

                            valueToWrite.Value = bte;
                        }
                        else
                        { 
                            // For example, a read value of 0x12 OR mask 8 gives 0x1A.
                            valueToWrite.Value = (Convert.ToInt32(readResult.Value) | MaskValue);
                        }
                    }
                    else
                    {
                        if ((modbusWriteItemDefinition.DataType == "String") || (modbusWriteItemDefinition.DataType == "ASCIIString"))
                        {
                            byte[] bte = System.Text.Encoding.ASCII.GetBytes(readResult.Value.ToString());

                            // ANDing with ~MaskValue clears only the chosen bit; for example, 0x49
                            // AND ~8 gives 0x41.
                            bte[modbusItemDefinition.Index] = Convert.ToByte(Convert.ToInt32(bte[modbusItemDefinition.Index]) & ~MaskValue);

                            valueToWrite.Value = bte;
                        }
                        else
                        { 
                            valueToWrite.Value = (Convert.ToInt32(readResult.Value) & ~MaskValue);
                        }
                    }
                    // This overwrites retVal with the write's status.
                    retVal = m_DataSource.Write(context, valueToWrite, out writeResult, out diagnosticInfo);
                    result.StatusCode = writeResult.StatusCode;
                }
            }
            catch (ConfigurationException e)
            {
                // Only ConfigurationException is caught; any other exception reaches the caller.
                log.Error(e);
                result.StatusCode = e.StatusCode;
                diagnosticInfo = e.DiagnosticInfo;
            }

            return retVal;
        }

    }
}
