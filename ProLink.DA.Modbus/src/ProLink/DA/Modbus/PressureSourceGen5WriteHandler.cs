/*
 * Handles a write of the pressure source option. It first reads the current polling variable codes
 * and, on devices that have one, the milliamp input source, then rewrites polling control codes
 * and the milliamp input according to the chosen value. The read must succeed before any write is
 * attempted, and a failed read returns Bad. Option 3 assigns the milliamp input to the external
 * pressure source and stops polling of any slot read as PressOut. Option 0 undoes both and then
 * runs the shared ClearSlots helper, and other values write nothing. A ConfigurationException is
 * logged and reported through result and diagnosticInfo.
 */
using System;
using ProLink.Core;
using NLog;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Applies the pressure source choice; same pattern as the temperature handler but keyed on
    /// code 53 and with no external flag.
    /// </summary>
    public class PressureSourceGen5WriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Helper built with PressOut; only option 0 calls it, and only after its individual
        /// writes.
        /// </summary>
        private readonly ClearSlots _ClearPressureSlots;
        public PressureSourceGen5WriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // Slots holding code 53 are the ones ClearSourceSlots acts on for pressure.
            _ClearPressureSlots = new ClearSlots(dataSource, (int)PollingVariableTypes.PressOut);
        }

        /// <summary>
        /// Address-based writes are not supported by this handler; calling this overload always
        /// throws.
        /// </summary>
        public StatusCode Write(
          OperationContext context,
          ItemValue itemToWrite,
          out ItemResult result,
          out DiagnosticInfo diagnosticInfo,
          int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(
    OperationContext context,
    ItemValue itemToWrite,
    out ItemResult result,
    out DiagnosticInfo diagnosticInfo
)
        {
            // Starts Good, is replaced by the read status and, in option 3, by the first failing
            // write, so the returned value can differ from result.StatusCode.
            StatusCode statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            try
            {
                ModbusItemResult writeResult = null;
                ItemCollection itemCollection = new ItemCollection();
                // Reads use the PolledVariableCode names while the writes below use the
                // PollingControlCode definitions; results[0] and results[1] follow this add order.
                itemCollection.Add(new Item("PolledVariableCode1"));
                itemCollection.Add(new Item("PolledVariableCode2"));
                // Devices 76 and 79 have no milliamp input, so results holds only two entries for
                // them.
                if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                    itemCollection.Add(new Item("MilliampInputSource"));
                ItemValueResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                // Only the overall read status is checked; per-item values are converted directly
                // below without looking at their own results.
                statusCode = m_DataSource.Read(context, itemCollection, out results, out diagnosticInfos);
                ModbusDataItemDefinition defPolledVarCode1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PollingControlCode1");
                ModbusDataItemDefinition defPolledVarCode2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PollingControlCode2");
                ModbusDataItemDefinition defpolledVar3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("MilliampInputSource");
                // Definitions are looked up before the status check, so a ConfigurationException
                // from them is caught even if the read failed.
                if (!StatusCode.IsGood(statusCode))
                    return StatusCode.Bad;
                // Option 3 routes the milliamp input to 53 and empties any polling slot already
                // set to 53.
                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                    {
                        StatusCode writeStatus = m_DataSource.Write(context, new ModbusItemValue(defpolledVar3, (int)MilliAmpSourceTypes.PressEntExternal), out writeResult, out diagnosticInfo);
                        // Keeps the first failing write status: once statusCode is not Good, later
                        // failures do not replace it. For example, if this write returns Bad and
                        // the slot 1 write also fails, the returned status stays this first Bad.
                        if (!StatusCode.IsGood(writeStatus) && StatusCode.IsGood(statusCode))
                            statusCode = writeStatus;
                    }
                    // Convert.ToInt16 turns the read value into a number; a slot holding anything
                    // other than PressOut is left as it is.
                    if (Convert.ToInt16(results[0].Value) == (int)PollingVariableTypes.PressOut)
                    {
                        StatusCode writeStatus = m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode1, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                        if (!StatusCode.IsGood(writeStatus) && StatusCode.IsGood(statusCode))
                            statusCode = writeStatus;
                    }
                    if (Convert.ToInt16(results[1].Value) == (int)PollingVariableTypes.PressOut)
                    {
                        StatusCode writeStatus = m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode2, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                        if (!StatusCode.IsGood(writeStatus) && StatusCode.IsGood(statusCode))
                            statusCode = writeStatus;
                    }
                }
                // Option 0 frees slots and the milliamp input holding 53, then reports the status
                // returned by ClearSourceSlots rather than that of the individual writes.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    if (Convert.ToInt16(results[0].Value) == (int)PollingVariableTypes.PressOut)
                    {
                        // diagnosticInfo is overwritten by each write in this branch, and its
                        // latest value is what gets passed to ClearSourceSlots.
                        m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode1, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                    }
                    if (Convert.ToInt16(results[1].Value) == (int)PollingVariableTypes.PressOut)
                    {
                        m_DataSource.Write(context, new ModbusItemValue(defPolledVarCode2, (int)PollingControlCodes.DoNotPoll), out writeResult, out diagnosticInfo);
                    }
                    if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                    {
                        // Reading results[2] is valid only when the milliamp input was part of the
                        // read.
                        if (Convert.ToInt16(results[2].Value) == (int)MilliAmpSourceTypes.PressEntExternal)
                            m_DataSource.Write(context, new ModbusItemValue(defpolledVar3, (int)PolledVariableCodes.NOT_USED), out writeResult, out diagnosticInfo);
                    }
                    // Called last in option 0; its Code becomes result.StatusCode while the method
                    // still returns the read status.
                    result.StatusCode = (StatusCode)_ClearPressureSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                }
                else
                    result.StatusCode = (StatusCode)statusCode.Code;
            }
            catch (ConfigurationException ex)
            {
                // A ConfigurationException from a definition lookup or the helper ends the method
                // here; writes made before it are not undone.
                log.Error<ConfigurationException>(ex);
                result.StatusCode = (StatusCode)ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            // Returns the read status or, after option 3, the first failing write status;
            // result.StatusCode carries the outcome of the chosen option.
            return statusCode;
        }
    }
}
