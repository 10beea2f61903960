/*
 * Writes an alert severity as a 4-bit field inside a packed register and sets a matching ignore
 * flag. The alert-severity definition must have an "IgnoreItem" element with a value, or nothing
 * is written. When it does, the ignore flag is written first: true when the requested severity is
 * 0, false otherwise. Next, the item named by "ReadItem" is read, and the nibble chosen by the
 * definition's Value is cleared. Unless the flag was set, the requested severity is ORed into that
 * nibble. The result is written back to the same item. A failed ignore-flag write takes priority
 * in the returned status.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Implements IWriteHandler directly and keeps its own reference to the data source instead of
    /// deriving from WriteHandlerBase.
    /// </summary>
    public class Gen5AlarmSeverityWriteHandler : IWriteHandler
    {
        private readonly IModbusDataSource m_DataSource;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        public string Name { get; set; }

        public Gen5AlarmSeverityWriteHandler(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }

        /// <summary>
        /// This overload always throws NotSupportedException.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // status tracks the most recent data-source call and is overwritten by each read and
            // write.
            StatusCode status = StatusCode.Good;
            // A failed write of the ignore flag is returned even when the severity write succeeds.
            StatusCode ignoreStatus = StatusCode.Good;
            // elementDefn is reused, first for IgnoreItem and then for ReadItem.
            ElementDefinition elementDefn = null;
            // result stays Bad unless the packed-register write runs; that write's own status then
            // replaces it.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Bad);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);

            try
            {
                ModbusAlertSeverityDataItemDefinition itemAlertSeverity = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name as string) as ModbusAlertSeverityDataItemDefinition;
                elementDefn = itemAlertSeverity.GetElement("IgnoreItem") as ElementDefinition;
                // Without a valued IgnoreItem no call is made: result stays Bad and the method
                // returns Good.
                if (elementDefn != null && elementDefn.Value != null)
                {
                    // Zero means ignore: the flag is set true and the severity nibble is cleared
                    // to zero without writing a new severity.
                    if (Convert.ToInt16(itemToWrite.Value) == 0)
                    {
                        ItemValue ItemAlertIgnore = new ItemValue(elementDefn.Value, true);
                        ItemResult writeResult = null;
                        // ignoreStatus keeps this write's status for the final return. The later
                        // Read and Write overwrite status and diagnosticInfo.
                        status = ignoreStatus = m_DataSource.Write(context, ItemAlertIgnore, out writeResult, out diagnosticInfo);

                        elementDefn = itemAlertSeverity.GetElement("ReadItem") as ElementDefinition;
                        ModbusDataItemDefinition itemDefn = m_DataSource.ModbusConfiguration.GetDataItemDefinition(elementDefn.Value);

                        DiagnosticInfoCollection tDiagnosticInfo = null;
                        ModbusItemValueResultCollection currResult; ;
                        ModbusItemCollection items = new ModbusItemCollection();
                        ModbusItem item = new ModbusItem(itemDefn);
                        items.Add(item);
                        // Read takes a one-item collection, so the value is at index 0.
                        status = m_DataSource.Read(context, items, out currResult, out tDiagnosticInfo);

                        ModbusItemResult writeResult2 = null;
                        // A null read value skips the write; result then stays Bad, and the read's
                        // status is returned unless the ignore write failed.
                        if (currResult[0].Value != null)
                        {
                            ModbusItemValue val = new ModbusItemValue(itemDefn);
                            int valueToWrite = 0;
                            // The definition's Value selects the nibble: 0 gives bits 0–3, 4 gives
                            // bits 4–7, 8 gives bits 8–11, and any other value gives bits 12–15.
                            if (Convert.ToInt16(itemAlertSeverity.Value) == 0)
                            {
                                // For example, a current value of 0x1234 AND 0xFFF0 gives 0x1230.
                                valueToWrite = Convert.ToInt16(currResult[0].Value) & ((int)0xFFF0);
                            }
                            else if(Convert.ToInt16(itemAlertSeverity.Value) == 4)
                            {
                                valueToWrite = Convert.ToInt16(currResult[0].Value) & ((int)0xFF0F);
                            }
                            else if (Convert.ToInt16(itemAlertSeverity.Value) == 8)
                            {
                                valueToWrite = Convert.ToInt16(currResult[0].Value) & ((int)0xF0FF);
                            }
                            else
                            {
                                valueToWrite = Convert.ToInt16(currResult[0].Value) & ((int)0x0FFF);
                            }
                            val.Value = valueToWrite;
                            // The packed value goes back to the same item it was read from.
                            status = m_DataSource.Write(context, val, out writeResult2, out diagnosticInfo);
                            result.StatusCode = writeResult2.StatusCode;
                        }
                    }
                    else
                    {
                        // A nonzero severity clears the ignore flag, then places the severity in
                        // its nibble.
                        ItemValue ItemAlertIgnore = new ItemValue(elementDefn.Value, false);
                        ItemResult writeResult = null;
                        status = ignoreStatus = m_DataSource.Write(context, ItemAlertIgnore, out writeResult, out diagnosticInfo);

                        elementDefn = itemAlertSeverity.GetElement("ReadItem") as ElementDefinition;
                        ModbusDataItemDefinition itemDefn = m_DataSource.ModbusConfiguration.GetDataItemDefinition(elementDefn.Value);

                        DiagnosticInfoCollection tDiagnosticInfo = null;
                        ModbusItemValueResultCollection currResult; ;
                        ModbusItemCollection items = new ModbusItemCollection();
                        ModbusItem item = new ModbusItem(itemDefn);
                        items.Add(item);
                        status = m_DataSource.Read(context, items, out currResult, out tDiagnosticInfo);

                        ModbusItemResult writeResult2 = null;
                        if (currResult[0].Value != null)
                        {
                            ModbusItemValue val = new ModbusItemValue(itemDefn);
                            int valueToWrite = 0;
                            int wVal = 0;

                            // For example, with Value 4, current 0x1234 and severity 5: 0x1234 AND
                            // 0xFF0F gives 0x1204, then OR (5 << 4 = 0x50) gives 0x1254.
                            if (Convert.ToInt16(itemAlertSeverity.Value) == 0)
                            {
                                valueToWrite = Convert.ToInt16(currResult[0].Value) & ((int)0xFFF0);
                                // The severity is shifted without masking, so only 0–15 stays
                                // inside its nibble; for example, 17 at shift 0 also sets bit 4.
                                wVal = Convert.ToInt16(itemToWrite.Value);
                            }
                            else if (Convert.ToInt16(itemAlertSeverity.Value) == 4)
                            {
                                valueToWrite = Convert.ToInt16(currResult[0].Value) & ((int)0xFF0F);
                                wVal = Convert.ToInt16(itemToWrite.Value) << 4;
                            }
                            else if (Convert.ToInt16(itemAlertSeverity.Value) == 8)
                            {
                                valueToWrite = Convert.ToInt16(currResult[0].Value) & ((int)0xF0FF);
                                wVal = Convert.ToInt16(itemToWrite.Value) << 8;
                            }
                            else
                            {
                                valueToWrite = Convert.ToInt16(currResult[0].Value) & ((int)0x0FFF);
                                wVal = Convert.ToInt16(itemToWrite.Value) << 12;
                            }
                            val.Value = valueToWrite | wVal;
                            status = m_DataSource.Write(context, val, out writeResult2, out diagnosticInfo);
                            result.StatusCode = writeResult2.StatusCode;
                        }
                    }
                }
            }
            catch (ConfigurationException e)
            {                
                // Only ConfigurationException is caught and logged; other exceptions propagate.
                log.Error(e);                
                result.StatusCode = e.StatusCode;
                diagnosticInfo = e.DiagnosticInfo;
            }

            // A failed ignore-flag write is returned even if later calls succeed; otherwise the
            // last call's status is returned.
            return StatusCode.IsGood(ignoreStatus) ? status : ignoreStatus;
        }
    }
}
