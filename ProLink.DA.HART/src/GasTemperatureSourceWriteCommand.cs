using System;

using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Handles writing of gas temperature source command to the device.
    /// </summary>
    public class GasTemperatureSourceWriteCommand : HartCommand
    {
        #region Private Fields

        /// <summary>
        /// Shared helper that clears the slots tied to the old source; built with the value 55, the
        /// same as the other temperature-source commands.
        /// </summary>
        private readonly ClearSlots _ClearSlots;
        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the GasTemperatureSourceWriteCommand class.
        /// </summary>
        public GasTemperatureSourceWriteCommand()
        {
            //empty constructor for Ninject
        }

        /// <summary>
        /// Initializes a new instance of the GasTemperatureSourceWriteCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public GasTemperatureSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // Needs _HartCommand from the base constructor; the Ninject constructor leaves this
            // field null.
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
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode _ReturnStatus = StatusCode.Good;

            // The result starts Good, so values other than 0, 1 and 2 are reported as successful
            // with no device write.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            StatusCode _CleanWriteStatus;

            // Value 1 writes the gas-calculation flag as the integer 1 and does not clear slots.
            if (Convert.ToInt32(itemToWrite.Value) == 1)
            {
                ItemResult countSetResult = null;

                _HartCommand.Write(context, new ItemValue("EnableExternalTemperatureforGasCalc", (int)1), out countSetResult, out diagnosticInfo);

                result.StatusCode = countSetResult.StatusCode;
            }

            // Preset to Bad so the status is always assigned before it is copied into the result.
            _CleanWriteStatus = StatusCode.Bad;
            if (Convert.ToInt32(itemToWrite.Value) == 2)
            {
                // Clearing comes first, and the gas flag is written only if it succeeded.
                _CleanWriteStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableExternalTemperatureforGasCalc", (bool)false), out countSetResult, out diagnosticInfo);
                }
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;
            }

            // Value 0 uses the same clear-then-write order and sets the gas flag to true.
            if (Convert.ToInt32(itemToWrite.Value) == 0)
            {
                _CleanWriteStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus =_HartCommand.Write(context, new ItemValue("EnableExternalTemperatureforGasCalc", (bool)true), out countSetResult, out diagnosticInfo);
                }
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;
            }

            // Always Good; the per-item status holds the real outcome.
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
