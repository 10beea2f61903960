/*
 * Handles writes to items that select a source or a polling slot, with one handler class per item,
 * each built around a ClearSlots helper bound to the data source and a fixed number. The six
 * source handlers act only when the written value converts to 0: they call ClearSourceSlots and
 * report its status, and accept any other value as Good without a further call. The six
 * polling-slot handlers call ClearSourceSlots first and then, for values 0 to 3 (0 and 1 in the
 * water-cut handler), write their number into the matching polled-variable item through the data
 * source. Every handler reports the item outcome through result and diagnosticInfo, returns Good
 * from Write, catches only ConfigurationException, and rejects the Write overload that takes an
 * address.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.DA.Modbus;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Source handler whose ClearSlots helper is bound to 177; writing 0 clears through that
    /// helper, and any other value makes no call at all.
    /// </summary>
    public class VolumeFlowSourceWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        /// <summary>
        /// One NLog logger per class, named after the class; Write uses it only to record a caught
        /// ConfigurationException.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created once in the constructor and reused by every Write call, so all writes through
        /// this handler clear with the same data source and number.
        /// </summary>
        private readonly ClearSlots _ClearMassFlowSlots;

        public VolumeFlowSourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // The number 177 is passed unchanged; VolumeFlowPollingSlotWriteHandler builds its
            // helper with the same two arguments.
            _ClearMassFlowSlots = new ClearSlots(dataSource, 177);
        }

        /// <summary>
        /// The overload that takes an address is not supported: it throws NotSupportedException
        /// before assigning its out parameters, so callers must use the four-argument Write.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Clears the source slots when the written value converts to 0; result and diagnosticInfo
        /// carry the outcome, and the returned StatusCode does not.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // Never reassigned, so this Write returns Good on every path that does not throw; a
            // failure is visible only in result.StatusCode and diagnosticInfo.
            StatusCode returnStatus = StatusCode.Good;

            // Both out parameters are assigned before the try block, so they hold values on every
            // return path, including the catch. The new identifier is built only from the name of
            // the written item.
            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Convert.ToInt32 turns null into 0 and rounds fractions to the nearest even
                // integer. So null, 0.4 and 0.5 all clear, while 1.5 becomes 2 and does not. A
                // non-numeric string throws FormatException, and this catch does not handle it.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    // Only the Code of the status returned by ClearSourceSlots is stored. The
                    // DiagnosticInfo created above is handed to it.
                    result.StatusCode = _ClearMassFlowSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                }
                else
                {
                    // A nonzero value is accepted without contacting the data source and reported
                    // with the Code of Good.
                    result.StatusCode = returnStatus.Code;
                }
            }
            catch (ConfigurationException ex)
            {
                // A ConfigurationException raised inside the try is logged and turned into the
                // item status and its diagnostics instead of being rethrown; exceptions of any
                // other type propagate to the caller.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Same flow as VolumeFlowSourceWriteHandler, with its ClearSlots helper bound to 176.
    /// </summary>
    public class CO2SourceWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClearSlots _ClearCO2Slots;

        public CO2SourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // 176 is shared with CO2PollingSlotWriteHandler, which constructs its helper with the
            // same arguments.
            _ClearCO2Slots = new ClearSlots(dataSource, 176);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // Stays Good, so the caller learns of a failed clear only from result.StatusCode.
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // As in the other source handlers, null, 0.4 and 0.5 convert to 0 and trigger the
                // clear, while 1 or 1.5 do not.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    // The helper's returned status decides the item status for a write of 0.
                    result.StatusCode = _ClearCO2Slots.ClearSourceSlots(context, diagnosticInfo).Code;
                }
                else
                {
                    result.StatusCode = returnStatus.Code;
                }
            }
            catch (ConfigurationException ex)
            {
                // The exception's StatusCode and DiagnosticInfo replace the values set before the
                // try block.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Source handler with its ClearSlots helper bound to 182; it follows the same 0-clears,
    /// otherwise-Good rule as the other source handlers.
    /// </summary>
    public class PercentH2SourceWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClearSlots _ClearH2Slots;

        public PercentH2SourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // 182 is also the number PercentH2PollingSlotWriteHandler clears with and writes.
            _ClearH2Slots = new ClearSlots(dataSource, 182);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Only a value converting to exactly 0 clears; for example, 2 or -1 goes to the
                // else branch and is reported as Good.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    result.StatusCode = _ClearH2Slots.ClearSourceSlots(context, diagnosticInfo).Code;
                }
                else
                {
                    result.StatusCode = returnStatus.Code;
                }
            }
            catch (ConfigurationException ex)
            {
                // Logged here; the method still returns Good after the catch.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Source handler with its ClearSlots helper bound to 183; unlike most source handlers here, no
    /// polling-slot handler in this file uses the same number.
    /// </summary>
    public class PercentCOSourceWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClearSlots _ClearCOSlots;

        public PercentCOSourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // 183 is passed unchanged to the helper for every clear this handler performs.
            _ClearCOSlots = new ClearSlots(dataSource, 183);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // A value that cannot be converted, such as a non-numeric string, throws outside
                // the handled ConfigurationException and reaches the caller.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    result.StatusCode = _ClearCOSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                }
                else
                {
                    result.StatusCode = returnStatus.Code;
                }
            }
            catch (ConfigurationException ex)
            {
                // Converts the configuration failure into the item status instead of failing the
                // whole call.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Source handler with its ClearSlots helper bound to 181, the same number
    /// PercentN2PollingSlotWriteHandler uses.
    /// </summary>
    public class PercentN2SourceWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClearSlots _ClearN2Slots;

        public PercentN2SourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // The helper is built once here and reused for every Write.
            _ClearN2Slots = new ClearSlots(dataSource, 181);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Writing 0 or null clears; any other integer is accepted without a call.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    result.StatusCode = _ClearN2Slots.ClearSourceSlots(context, diagnosticInfo).Code;
                }
                else
                {
                    result.StatusCode = returnStatus.Code;
                }
            }
            catch (ConfigurationException ex)
            {
                // Logged, then copied into result and diagnosticInfo; the return value is still
                // Good.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Source handler with its ClearSlots helper bound to 188; no polling-slot handler in this file
    /// shares that number.
    /// </summary>
    public class DiagnosticInputDensitySourceWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClearSlots _ClearDiagnosticInputDensitySlots;

        public DiagnosticInputDensitySourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // 188 is passed unchanged to the helper.
            _ClearDiagnosticInputDensitySlots = new ClearSlots(dataSource, 188);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // As in every source handler, the clear runs only when the value converts to 0.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    // The Code of the helper's returned status becomes the item status.
                    result.StatusCode = _ClearDiagnosticInputDensitySlots.ClearSourceSlots(context, diagnosticInfo).Code;
                }
                else
                {
                    result.StatusCode = returnStatus.Code;
                }
            }
            catch (ConfigurationException ex)
            {
                // A ConfigurationException from the clear is logged and reported through the item.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Polling-slot handler for 185: every write clears through ClearSlots, and then, for values 0
    /// to 3, writes 185 into the chosen polled-variable item.
    /// </summary>
    public class MassFlowPollingSlotWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The field name is used as it stands; here the helper is bound to 185.
        /// </summary>
        private readonly ClearSlots _ClearMassFlowSlots;

        public MassFlowPollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // The same 185 is used both to clear and as the value written in each slot branch
            // below, so the two must stay equal if one is changed.
            _ClearMassFlowSlots = new ClearSlots(dataSource, 185);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // Stays Good; the slot write's outcome is reported only through result.
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Runs for every value, even one that matches no branch, and before the slot
                // write. Its returned status is not stored, so only a ConfigurationException from
                // it reaches result.
                _ClearMassFlowSlots.ClearSourceSlots(context, diagnosticInfo);

                // Value 0 maps to PolledVariableCode1, 1 to PolledVariableCode2, 2 to
                // DEN_PolledVariable_Code3 and 3 to DEN_PolledVariable_Code4. Each test converts
                // the same value, so at most one branch runs; a value such as 4 only clears and
                // leaves result with its constructed status.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    // Set by the out parameter of m_DataSource.Write, whose StatusCode becomes the
                    // item status.
                    ModbusItemResult info = null;
                    // The item definition is looked up by name in the data source's Modbus
                    // configuration on each write and is not cached.
                    ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    // Replaces diagnosticInfo through its out parameter, so diagnostics from the
                    // slot write overwrite the object passed to the clear.
                    m_DataSource.Write(context, new ModbusItemValue(definition, 185), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 185), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                // Slots 3 and 4 use names with a DEN_ prefix and underscores, unlike slots 1 and
                // 2; these strings are looked up exactly as written.
                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 185), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                // The last slot handled; values above 3 fall through every branch.
                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 185), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                // A ConfigurationException from the clear, the lookup or the write lands here, and
                // any later branch is skipped.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Polling-slot handler for 71 with only two slots: 0 writes PolledVariableCode1, 1 writes
    /// PolledVariableCode2, and any other value only clears.
    /// </summary>
    public class WaterCutPollingSlotWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The field name is used as it stands; the helper is bound to 71.
        /// </summary>
        private readonly ClearSlots _ClearNOCSlots;

        public WaterCutPollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // 71 is used both for the clear and as the value written into the chosen slot.
            _ClearNOCSlots = new ClearSlots(dataSource, 71);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Runs before either slot write and for every value, including 2 or 3, which in
                // this handler write nothing further.
                _ClearNOCSlots.ClearSourceSlots(context, diagnosticInfo);

                // Converts again for each test; for example, 1.5 rounds to 2, matches neither
                // branch and leaves only the clear done.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    // Writes 71 into slot 1; info's status becomes the item status.
                    m_DataSource.Write(context, new ModbusItemValue(definition, 71), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                // The second and last slot this handler supports.
                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 71), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                // A configuration failure anywhere in the try is logged and reported through the
                // item; the return value is still Good.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Polling-slot handler for 177, with the same four-slot mapping as
    /// MassFlowPollingSlotWriteHandler.
    /// </summary>
    public class VolumeFlowPollingSlotWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The field name is used as it stands; here the helper is bound to 177, not 185.
        /// </summary>
        private readonly ClearSlots _ClearMassFlowSlots;

        public VolumeFlowPollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // The same arguments as VolumeFlowSourceWriteHandler's helper, so both clear with 177.
            _ClearMassFlowSlots = new ClearSlots(dataSource, 177);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Always clears before choosing a slot; its returned status is discarded.
                _ClearMassFlowSlots.ClearSourceSlots(context, diagnosticInfo);

                // 0 to 3 select slots 1 to 4; any other value ends after the clear.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    // Writes 177 into slot 1 and takes the item status from info.
                    m_DataSource.Write(context, new ModbusItemValue(definition, 177), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 177), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                // Slot 3 uses the DEN_-prefixed item name.
                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 177), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                // Slot 4 also uses a DEN_-prefixed item name.
                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 177), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                // Reports a ConfigurationException from any step through result and
                // diagnosticInfo.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Polling-slot handler for 176, with the same clear-then-write sequence and four-slot mapping
    /// as the other polling-slot handlers.
    /// </summary>
    public class CO2PollingSlotWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClearSlots _ClearCO2Slots;

        public CO2PollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // 176 is shared with CO2SourceWriteHandler and is also the value written below.
            _ClearCO2Slots = new ClearSlots(dataSource, 176);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Clears before the slot write on every call.
                _ClearCO2Slots.ClearSourceSlots(context, diagnosticInfo);

                // 0 to 3 select slots 1 to 4, with one branch at most.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    // Writes 176 into slot 1; diagnosticInfo is replaced by the data source's
                    // output.
                    m_DataSource.Write(context, new ModbusItemValue(definition, 176), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 176), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 176), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    // Last supported slot; larger values only clear.
                    m_DataSource.Write(context, new ModbusItemValue(definition, 176), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                // Logged and reported per item rather than rethrown.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Polling-slot handler for 181, with the same clear-then-write sequence and four-slot mapping.
    /// </summary>
    public class PercentN2PollingSlotWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClearSlots _ClearN2Slots;

        public PercentN2PollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // 181 is shared with PercentN2SourceWriteHandler and is written into the chosen slot
            // below.
            _ClearN2Slots = new ClearSlots(dataSource, 181);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Clears first; if this throws ConfigurationException, no slot is written.
                _ClearN2Slots.ClearSourceSlots(context, diagnosticInfo);

                // 0 to 3 select slots 1 to 4; each branch writes 181.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 181), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 181), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 181), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    // Slot 4 write; info supplies the item status.
                    m_DataSource.Write(context, new ModbusItemValue(definition, 181), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                // Reports configuration failures through the item; the method still returns Good.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return returnStatus;
        }
    }

    /// <summary>
    /// Polling-slot handler for 182, with the same clear-then-write sequence and four-slot mapping.
    /// </summary>
    public class PercentH2PollingSlotWriteHandler : WriteHandlerBase,
        IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClearSlots _ClearH2Slots;

        public PercentH2PollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // 182 is shared with PercentH2SourceWriteHandler and is written into the chosen slot
            // below.
            _ClearH2Slots = new ClearSlots(dataSource, 182);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            // Unsupported addressed overload; callers must use the four-argument Write.
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(((ItemIdentifier) itemToWrite).Name), 0u);
            diagnosticInfo = new DiagnosticInfo(0);

            try
            {
                // Clears before any slot write, whatever the value.
                _ClearH2Slots.ClearSourceSlots(context, diagnosticInfo);

                // 0 to 3 select slots 1 to 4; for example, 2 writes 182 into
                // DEN_PolledVariable_Code3.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 182), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 182), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(definition, 182), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    ModbusItemResult info = null;
                    ModbusDataItemDefinition definition =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    // Slot 4 write; values above 3 reach no branch.
                    m_DataSource.Write(context, new ModbusItemValue(definition, 182), out info, out diagnosticInfo);
                    result.StatusCode = info.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                // Logged, then copied into result and diagnosticInfo.
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            // Good regardless of the item outcome, as in every handler in this file.
            return returnStatus;
        }
    }
}
