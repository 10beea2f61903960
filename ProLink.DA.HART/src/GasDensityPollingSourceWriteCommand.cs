/*
 * Writes a gas density polling source item to a HART device. A value of 0 looks up the tag of the
 * same name in the command's reply and passes that tag's value to a ClearSlots helper, which
 * clears source slots; any other value is accepted without a device write. The single-item Write
 * reports the outcome in the item result and returns Bad when that result is not Good. The
 * collection Write calls it once per item.
 */
using System;

using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class GasDensityPollingSourceWriteCommand : SimpleWriteHartCommand
    {
        #region Private Fields

        /// <summary>
        /// Helper built once per command around the inherited _HartCommand. Its SourceValue is set
        /// on each clearing write and keeps that value between calls.
        /// </summary>
        private readonly ClearSlots _ClearSlots;
        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the GasDensityPollingSourceWriteCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public GasDensityPollingSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            _ClearSlots = new ClearSlots(178, _HartCommand);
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

            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Good);
            // A null value skips everything, so both the result and the returned status stay Good.
            if (itemToWrite.Value != null)
            {
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    // The slot value comes from the reply tag with the item's name, not from the
                    // written value. If no such tag exists, nothing is cleared and the result
                    // stays Good.
                    HartParameterTag tag = _tag.Reply.Find(itemToWrite.Name);
                    if (tag != null)
                    {
                        // Convert.ToInt16 throws OverflowException when the tag value lies outside
                        // the Int16 range.
                        _ClearSlots.SourceValue = Convert.ToInt16(tag.Value);
                        result.StatusCode = (StatusCode)_ClearSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                    }
                }
                else
                {
                    result.StatusCode = (StatusCode)_ReturnStatus.Code;
                }
                // Any clearing status that is not Good becomes a plain Bad return, so the specific
                // code survives only in result.StatusCode.
                if (result.StatusCode != (StatusCode)StatusCode.Good)
                {
                    _ReturnStatus = StatusCode.Bad;
                }
            }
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
                // The per-item result is replaced by the returned status, so a failed clear shows
                // here as plain Bad. The method returns only the last item's status, and the
                // returned diagnostic collection stays empty.
                result.StatusCode = _ReturnStatus;
                results.Add(result);
            }
            return _ReturnStatus;
        }

        #endregion Public Methods
    }
}
