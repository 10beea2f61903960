using System;

using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Handles writing of line temperature sorce command to the device.
    /// </summary>
    public class LineTemperatureSourceWriteCommand : HartCommand
    {
        #region Private Fields

        /// <summary>
        /// Shared helper that clears the slots tied to the old source; built with the value 55,
        /// which all three temperature-source commands here pass.
        /// </summary>
        private readonly ClearSlots _ClearSlots;
        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the LineTemperatureSourceWriteCommand class.
        /// </summary>
        public LineTemperatureSourceWriteCommand()
        {
            //empty constructor for Ninject
        }

        /// <summary>
        /// Initializes a new instance of the LineTemperatureSourceWriteCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public LineTemperatureSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // The helper is created here and bound to _HartCommand, so when the parameterless
            // constructor is used it stays null and any Write that reaches it fails.
            _ClearSlots = new ClearSlots((int)PolledVariableCodes.PVC_TEMPERATURE, _HartCommand);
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
            // Both guards run before anything is sent to the device, so a null argument never
            // produces a partial write.
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode _ReturnStatus = StatusCode.Good;

            // The result starts Good and only the branch matching the written value overwrites it,
            // so values other than 0, 1 or 2 come back Good with nothing written.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            StatusCode _CleanWriteStatus;

            // Value 1 writes the enable flag as the integer 1 without clearing any slots first.
            if (Convert.ToInt32(itemToWrite.Value) == 1)
            {
                ItemResult countSetResult = null;

                _HartCommand.Write(context, new ItemValue("EnableExternalTempModulusComp", (int)1), out countSetResult, out diagnosticInfo);

                // The device's status lands only in the item result, because the method's return
                // value is never changed from Good.
                result.StatusCode = countSetResult.StatusCode;
            }

            // Preset to Bad so the status copied into the result is never left unassigned.
            _CleanWriteStatus = StatusCode.Bad;
            if (Convert.ToInt32(itemToWrite.Value) == 2)
            {
                // Slots are cleared before the flag is written, and the flag write runs only if
                // clearing succeeded; on failure the clearing status is what gets reported.
                _CleanWriteStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableExternalTempModulusComp", (bool)false), out countSetResult, out diagnosticInfo);
                }
                // This is either the clearing failure or the status of the flag write.
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;
            }

            // Value 0 follows the same clear-then-write order as value 2 but sets the flag to
            // true.
            if (Convert.ToInt32(itemToWrite.Value) == 0)
            {
                _CleanWriteStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableExternalTempModulusComp", (bool)true), out countSetResult, out diagnosticInfo);
                }
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;
            }

            // Always Good; callers must check result.StatusCode to learn whether the device
            // accepted the change.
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

            // One result is added for each input item, in input order.
            results = new ItemResultCollection();

            ItemResult result = new ItemResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();

            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (ItemValue item in itemsToWrite)
            {
                // Each item's result is overwritten by this status only when it is not good, and
                // the method returns only the last item's status.
                _ReturnStatus = Write(context, item, out result, out diagInfo);
                if (!StatusCode.IsGood(_ReturnStatus))
                    result.StatusCode = _ReturnStatus;
                results.Add(result);
            }
            return _ReturnStatus;
        }

        /// <summary>
        /// Reading is not supported by this command.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToRead">The first item to read.</param>
        /// <param name="resultValue">The result value</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        public override StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            // This command only writes; any read throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reading is not supported by this command.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        #endregion Public Methods
    }
}
