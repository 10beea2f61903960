/*
 * Applies a Gen5 temperature source selection from 0 to 3 by coordinating the external-temperature
 * flag, two polling control codes and, except on HTG and CMFF devices, the milliamp input source.
 * It first reads the current polled variable codes, plus the milliamp source where it exists, and
 * returns Bad if that read fails. Those read values then decide which polling controls are set to
 * DoNotPoll. Value 1 only sets the flag, and value 3 also points the milliamp input at the
 * external RTD. Values 2 and 0 clear slots, with 2 disabling the flag and 0 enabling it and
 * releasing an RTD milliamp input.
 */
using System;
using ProLink.Core;
using NLog;

namespace ProLink.DA.Modbus
{
    public class TemperatureSourceGen5WriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Built with TempOut and used only by the 2 and 0 branches.
        /// </summary>
        private readonly ClearSlots _ClearTemperatureSlots;
        public TemperatureSourceGen5WriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearTemperatureSlots = new ClearSlots(dataSource, (int)PollingVariableTypes.TempOut);
        }

        public StatusCode Write(
          OperationContext context,
          ItemValue itemToWrite,
          out ItemResult result,
          out DiagnosticInfo diagnosticInfo,
          int address)
        {
            // Address-based writes are rejected.
            throw new NotSupportedException();
        }

        public StatusCode Write(
    OperationContext context,
    ItemValue itemToWrite,
    out ItemResult result,
    out DiagnosticInfo diagnosticInfo
)
        {
            // This stays Good unless the initial read changes it, and per-write outcomes go to
            // result.StatusCode.
            StatusCode statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            try
            {
                ModbusItemResult writeResult = null;
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("PolledVariableCode1"));
                itemCollection.Add(new Item("PolledVariableCode2"));
                // The results below are read by position in this add order, so MilliampInputSource
                // exists as results[2] only on devices other than HTG and CMFF. Every use of
                // results[2] sits behind the same device check.
                if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                    itemCollection.Add(new Item("MilliampInputSource"));
                ItemValueResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                statusCode = m_DataSource.Read(context, itemCollection, out results, out diagnosticInfos);
                // A failed read returns Bad before any write, so result is left as constructed.
                if (!StatusCode.IsGood(statusCode))
                    return StatusCode.Bad;
                ModbusDataItemDefinition defInput = m_DataSource.ModbusConfiguration.GetDataItemDefinition("EnableUseExternalTempForCalcs");
                ModbusDataItemDefinition defPolledVarCode1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PollingControlCode1");
                // The checks below compare PolledVariableCode values that were read, but the
                // DoNotPoll writes go to these PollingControlCode items.
                ModbusDataItemDefinition defPolledVarCode2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PollingControlCode2");
                ModbusDataItemDefinition defpolledVar3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("MilliampInputSource");
                // Value 1 only enables external temperature and leaves polling and the milliamp
                // input as they are.
                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    m_DataSource.Write(context, new ModbusItemValue(defInput, true), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    m_DataSource.Write(context, new ModbusItemValue(defInput, true), out writeResult, out diagnosticInfo);

                    if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                    {
                        m_DataSource.Write(context, new ModbusItemValue(defpolledVar3, (int)MilliAmpSourceTypes.TempExtRTD), out writeResult, out diagnosticInfo);
                    }
                    // Each slot whose polled variable was TempOut when read is set to DoNotPoll.
                    // For example, if only code 2 read TempOut, only PollingControlCode2 is
                    // written.
                    if (Convert.ToInt16(results[0].Value) == (int)PollingVariableTypes.TempOut)
                    {
                        m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode1, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                    }
                    if (Convert.ToInt16(results[1].Value) == (int)PollingVariableTypes.TempOut)
                    {
                        m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode2, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                    }
                    // result reflects only the last write made in this branch, which is the flag
                    // write when none of the later conditions held.
                    result.StatusCode = (StatusCode)writeResult.StatusCode;

                }
                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    // The DoNotPoll checks after this clear still use the values read at the
                    // start, not the device state after clearing.
                    _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);
                    if (Convert.ToInt16(results[0].Value) == (int)PollingVariableTypes.TempOut)
                    {
                        m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode1, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                    }
                    if (Convert.ToInt16(results[1].Value) == (int)PollingVariableTypes.TempOut)
                    {
                        m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode2, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                    }
                    // The flag is disabled last, so result carries the status of that write.
                    m_DataSource.Write(context, new ModbusItemValue(defInput, false), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);

                    if (Convert.ToInt16(results[0].Value) == (int)PollingVariableTypes.TempOut)
                    {
                        m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode1, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                    }
                    if (Convert.ToInt16(results[1].Value) == (int)PollingVariableTypes.TempOut)
                    {
                        m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode2, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                    }
                    // Value 0 turns off the TempOut slots and then re-enables the flag.
                    m_DataSource.Write(context, new ModbusItemValue(defInput, true), out writeResult, out diagnosticInfo);
                    if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                    {
                        // The milliamp input is reset to NOT_USED only if it was on the external
                        // RTD when read; any other source is left as it was.
                        if (Convert.ToInt16(results[2].Value) == (int)MilliAmpSourceTypes.TempExtRTD)
                        {
                            m_DataSource.Write(context, new ModbusItemValue(defpolledVar3, (int)PolledVariableCodes.NOT_USED), out writeResult, out diagnosticInfo);
                        }
                    }
                    // The status is that of the NOT_USED write when it ran, and otherwise that of
                    // the flag write.
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
            }

            catch (ConfigurationException ex)
            {
                // Only configuration errors are caught, and their status and diagnostics replace
                // those of any earlier write.
                log.Error<ConfigurationException>(ex);
                result.StatusCode = (StatusCode)ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            return statusCode;
        }
    }
}
