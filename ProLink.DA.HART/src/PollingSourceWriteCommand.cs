/*
 * Writes a pressure polling source setting to a HART device and resets the device settings that
 * were read as PVC_PRESSURE. Devices with type code 0x4B take a short path that only clears source
 * slots through a ClearSlotsGen5 helper. All other devices first read the two polled variable
 * codes, plus the milliamp input source on most device types. Then, depending on the written
 * value, the code clears slots, writes 0 to the polling control codes whose polled code is
 * PVC_PRESSURE, and sets or resets the milliamp input source. The single-item Write folds every
 * step's status into one outcome, and the collection Write applies it per item.
 */
using System;

using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Handles writing of PollingSourceWriteCommand  command to the device.
    /// </summary>
    public class PollingSourceWriteCommand : SimpleWriteHartCommand
    {
        #region Private Fields

        /// <summary>
        /// Clearing helper created once with PVC_PRESSURE and the inherited _HartCommand. Each
        /// clearing write first stores the reply tag's value in its SourceValue, which stays on the
        /// instance between calls.
        /// </summary>
        private readonly ClearSlotsGen5 _ClearSlots;
        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the PollingSourceWriteCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public PollingSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            _ClearSlots = new ClearSlotsGen5((int)PolledVariableCodes.PVC_PRESSURE, _HartCommand);
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Writes the specified itemToWrite.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToWrite">The itemToWrite.</param>
        /// <param name="result">The result.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>
        /// The status code
        /// </returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode _ReturnStatus = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            ItemResult readResult = null;
            ItemCollection items = new ItemCollection();

            // The order of this read list fixes the indexes used later: values[0] and values[1]
            // are the two polled codes, and values[2] is MilliampInputSource, present only when
            // the device type check below adds it.
            items.Add(new Item("PolledVariableCode1"));
            items.Add(new Item("PolledVariableCode2"));
            // Device types 0x4C, 0x004F and 0x0017 do not get MilliampInputSource read, and every
            // later use of values[2] repeats this same three-code check so the index stays in
            // range.
            if (DataSource.Identity.DeviceTypeCode != (ushort)0x4C &&
                DataSource.Identity.DeviceTypeCode != (ushort)0x004F &&
                DataSource.Identity.DeviceTypeCode != (ushort)0x0017)
            {
                items.Add(new Item("MilliampInputSource"));
            }
            if (DataSource != null && DataSource.Identity.DeviceTypeCode == (ushort)0x4B) // For Gen5 Device
            {
                // No device read happens on this path. A value of 0 clears slots using the reply
                // tag's value, and any other value is reported as Good without a write. A null
                // Value converts to 0 and so also clears.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    HartParameterTag tag = _tag.Reply.Find(itemToWrite.Name);

                    if (tag != null)
                    {
                        _ClearSlots.SourceValue = Convert.ToInt16(tag.Value);
                        result.StatusCode = (StatusCode)_ClearSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                    }
                }
                else
                {
                    result.StatusCode = (StatusCode)_ReturnStatus.Code;
                }
                // A clearing status that is not Good becomes a plain Bad return, keeping the
                // specific code only in result.StatusCode.
                if (result.StatusCode != (StatusCode)StatusCode.Good)
                {
                    _ReturnStatus = StatusCode.Bad;
                }
            }
            else
            {
                ItemValueResultCollection values = null;
                DiagnosticInfoCollection diagnosticInfo1 = null;

                // The current polled codes and milliamp source are read first, so that only the
                // settings that still point to 53 are reset afterwards. A failed read ends the
                // write as Bad.
                _ReturnStatus = _HartCommand.Read(context, items, out values, out diagnosticInfo1);
                if (!StatusCode.IsGood(_ReturnStatus))
                {
                    result.StatusCode = (StatusCode)StatusCode.Bad.Code;
                    return StatusCode.Bad;
                }

                // Value 3 clears slots, sets MilliampInputSource to PVC_PRESSURE, and writes 0 to
                // each PollingControlCode whose read polled code is PVC_PRESSURE.
                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    HartParameterTag tag = _tag.Reply.Find(itemToWrite.Name);

                    if (tag != null)
                    {
                        _ClearSlots.SourceValue = Convert.ToInt16(tag.Value);
                        result.StatusCode = (StatusCode)_ClearSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                    }

                    // Unlike the read list, this check leaves out 0x0017, so 0x0017 devices do get
                    // this write even though values[2] was not read for them. This write's status
                    // becomes the starting _ReturnStatus for the polling-code writes.
                    if (DataSource.Identity.DeviceTypeCode != (ushort)0x4C &&
                        DataSource.Identity.DeviceTypeCode != (ushort)0x004F)
                    {
                        // Each _HartCommand.Write replaces diagnosticInfo, so the caller receives
                        // the diagnostics of the last write made.
                        _ReturnStatus = _HartCommand.Write(context, new ItemValue("MilliampInputSource", (int)PolledVariableCodes.PVC_PRESSURE), out readResult, out diagnosticInfo);
                    }

                    if (Convert.ToInt16(values[0].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
                    {
                        StatusCode writeStatus = _HartCommand.Write(context, new ItemValue("PollingControlCode1", 0x00), out readResult, out diagnosticInfo);
                        // Only a still-Good _ReturnStatus is replaced, so the first failing write
                        // is the one kept. For example, a failed MilliampInputSource write
                        // followed by a successful PollingControlCode1 write leaves _ReturnStatus
                        // Bad.
                        if (StatusCode.IsGood(_ReturnStatus))
                        {
                            _ReturnStatus = writeStatus;
                        }
                    }

                    if (Convert.ToInt16(values[1].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
                    {
                        StatusCode writeStatus = _HartCommand.Write(context, new ItemValue("PollingControlCode2", 0x00), out readResult, out diagnosticInfo);
                        if (StatusCode.IsGood(_ReturnStatus))
                        {
                            _ReturnStatus = writeStatus;
                        }
                    }
                }
                // Value 0 clears slots, writes 0 to the control codes whose polled code is
                // PVC_PRESSURE, and resets MilliampInputSource to NOT_USED where it was read as
                // PVC_PRESSURE. Example: read codes [PVC_PRESSURE, other, PVC_PRESSURE] lead to
                // writes of PollingControlCode1 and MilliampInputSource, and PollingControlCode2
                // is skipped.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    HartParameterTag tag = _tag.Reply.Find(itemToWrite.Name);
                    if (tag != null)
                    {
                        _ClearSlots.SourceValue = Convert.ToInt16(tag.Value);
                        result.StatusCode = (StatusCode)_ClearSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                    }

                    if (Convert.ToInt16(values[0].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
                    {
                        // This is the first write in this branch after a Good read, so assigning
                        // _ReturnStatus directly loses no earlier failure.
                        _ReturnStatus = _HartCommand.Write(context, new ItemValue("PollingControlCode1", 0x00), out readResult, out diagnosticInfo);
                    }

                    if (Convert.ToInt16(values[1].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
                    {
                        StatusCode writeStatus = _HartCommand.Write(context, new ItemValue("PollingControlCode2", 0x00), out readResult, out diagnosticInfo);
                        if (StatusCode.IsGood(_ReturnStatus))
                        {
                            _ReturnStatus = writeStatus;
                        }
                    }

                    if (DataSource.Identity.DeviceTypeCode != (ushort)0x4C &&
                        DataSource.Identity.DeviceTypeCode != (ushort)0x004F &&
                        DataSource.Identity.DeviceTypeCode != (ushort)0x0017)
                    {
                        if (Convert.ToInt16(values[2].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
                        {
                            StatusCode writeStatus = _HartCommand.Write(context, new ItemValue("MilliampInputSource", (int)PolledVariableCodes.NOT_USED), out readResult, out diagnosticInfo);
                            if (StatusCode.IsGood(_ReturnStatus))
                            {
                                _ReturnStatus = writeStatus;
                            }
                        }
                    }
                }
                // Value 1 only resets MilliampInputSource to NOT_USED when it was read as
                // PVC_PRESSURE. On 0x4C, 0x004F and 0x0017 devices it writes nothing, and the
                // result takes the read's Good status.
                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    if (DataSource.Identity.DeviceTypeCode != (ushort)0x4C &&
                        DataSource.Identity.DeviceTypeCode != (ushort)0x004F &&
                        DataSource.Identity.DeviceTypeCode != (ushort)0x0017)
                    {
                        if (Convert.ToInt16(values[2].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
                        {
                            _ReturnStatus = _HartCommand.Write(context, new ItemValue("MilliampInputSource", (int)PolledVariableCodes.NOT_USED), out readResult, out diagnosticInfo);
                        }
                    }
                    // A failed write above is not overwritten by a later one, so _ReturnStatus
                    // keeps the first failure.
                    result.StatusCode = (StatusCode)_ReturnStatus.Code;
                }
                // Any status that is not Good, or a failed slot clearing in the result, becomes
                // a plain Bad.
                if (!StatusCode.IsGood(_ReturnStatus) || !StatusCode.IsGood(result.StatusCode))
                {
                    _ReturnStatus = StatusCode.Bad;
                }
            }
            // A written value other than 0, 1 or 3 makes no write on the read path and returns the
            // read's Good status.
            return _ReturnStatus;
        }

        /// <summary>
        /// Writes the specified items to write.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode _ReturnStatus = StatusCode.Good;

            results = new ItemResultCollection();

            ItemResult result = new ItemResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();

            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (ItemValue item in itemsToWrite)
            {
                _ReturnStatus = Write(context, item, out result, out diagInfo);
                // The item result takes the returned status, which on any failure is a plain Bad.
                // Only the last item's status is returned, and the returned diagnostic collection
                // stays empty.
                result.StatusCode = _ReturnStatus;
                results.Add(result);
            }
            return _ReturnStatus;
        }

        #endregion Public Methods
    }
}
