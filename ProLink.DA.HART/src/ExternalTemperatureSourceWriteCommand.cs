using System;

using Ninject;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.DA.Modbus;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Handles writing of External temperature source command to the device.
    /// </summary>
    public class ExternalTemperatureSourceWriteCommand : HartCommand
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
        /// Initializes a new instance of the ExternalTemperatureSourceWriteCommand class.
        /// </summary>
        public ExternalTemperatureSourceWriteCommand()
        {
            //empty constructor for Ninject
        }

        /// <summary>
        /// Initializes a new instance of the ExternalTemperatureSourceWriteCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public ExternalTemperatureSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // Depends on _HartCommand; the Ninject constructor leaves the helper null.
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

            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            // Starts Bad so a failure is reported unless a branch succeeds; values other than 0
            // and 2 leave the result Good.
            StatusCode _CleanWriteStatus = StatusCode.Bad;

            // Value 2 clears the slots, then turns off each compensation flag one at a time, and
            // each write runs only if the previous step succeeded.
            if (Convert.ToInt32(itemToWrite.Value) == 2)
            {
                _CleanWriteStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableExternalTemperatureforGasCalc", (bool)false), out countSetResult, out diagnosticInfo);
                }
                // Records the status after the gas flag write; it is updated again after the
                // modulus write.
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableExternalTempModulusComp", (bool)false), out countSetResult, out diagnosticInfo);
                }
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableUseExternalTempForCalcs", (bool)false), out countSetResult, out diagnosticInfo);
                }

                // The statuses of the last two writes are copied to result.StatusCode once the
                // chain ends.
                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableExternalTempVisc", (bool)false), out countSetResult, out diagnosticInfo);
                }
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;
            }
            // Value 0 only clears the slots and does not change any compensation flag.
            if (Convert.ToInt32(itemToWrite.Value) == 0)
            {
                _CleanWriteStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;
            }
            // Always Good; only the item result can show a failure.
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
                // Each item's own result is kept unless this return value reports a failure.
                _ReturnStatus = Write(context, item, out result, out diagInfo);
                result.StatusCode = StatusCode.IsGood(_ReturnStatus) ? result.StatusCode : _ReturnStatus;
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
