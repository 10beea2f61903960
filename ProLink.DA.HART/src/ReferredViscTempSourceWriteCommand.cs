using System;

using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Handles writing of Referred ViscTemp Source command to the device.
    /// </summary>
    public class ReferredViscTempSourceWriteCommand : HartCommand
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
        /// Initializes a new instance of the ReferredViscTempSourceWriteCommand class.
        /// </summary>
        public ReferredViscTempSourceWriteCommand()
        {
            //empty constructor for Ninject
        }

        /// <summary>
        /// Initializes a new instance of the ReferredViscTempSourceWriteCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public ReferredViscTempSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // Depends on _HartCommand from the base constructor; the Ninject constructor leaves
            // the helper null.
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

            // The result starts Good, so values outside 0, 1 and 2 are reported as successful
            // without any device write.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            StatusCode _CleanWriteStatus;

            // Value 1 writes EnableExternalTempVisc as the integer 1 and skips slot clearing.
            if (Convert.ToInt32(itemToWrite.Value) == 1)
            {
                ItemResult countSetResult = null;

                _HartCommand.Write(context, new ItemValue("EnableExternalTempVisc", (int)1), out countSetResult, out diagnosticInfo);

                // The device status goes only into the item result; the return value stays Good.
                result.StatusCode = countSetResult.StatusCode;
            }

            // Preset to Bad so the status is defined before a branch assigns it.
            _CleanWriteStatus = StatusCode.Bad;
            if (Convert.ToInt32(itemToWrite.Value) == 2)
            {
                // Clearing must succeed before the viscosity flag is changed; otherwise the
                // clearing status is reported and the flag is left untouched.
                _CleanWriteStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableExternalTempVisc", (bool)false), out countSetResult, out diagnosticInfo);
                }
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;
            }

            // Value 0 clears the slots the same way, then sets the viscosity flag to true.
            if (Convert.ToInt32(itemToWrite.Value) == 0)
            {
                _CleanWriteStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                if (StatusCode.IsGood(_CleanWriteStatus))
                {
                    ItemResult countSetResult = null;

                    _CleanWriteStatus = _HartCommand.Write(context, new ItemValue("EnableExternalTempVisc", (bool)true), out countSetResult, out diagnosticInfo);
                }
                result.StatusCode = (StatusCode)_CleanWriteStatus.Code;
            }

            // Always Good; the item result carries the real outcome.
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
