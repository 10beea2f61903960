/*
 * Handles a write that clears a polling source from the device's slots. A written value of 0 takes
 * the source code from the command's reply definition for the same item name. A ClearSlotsGen5
 * helper then removes that code from every slot holding it. Any other value writes nothing to the
 * device. The collection overload runs the single-item write once per item.
 */
using ProLink.Core;
using ProLink.Core.Util;
using System;
using GalravioDAHartDLLLib;

namespace ProLink.DA.HART
{
    public class GasDensityPollingSourceWriteCommandGen5 : SimpleWriteHartCommand
    {
        private readonly ClearSlotsGen5 _ClearSlots;

        public GasDensityPollingSourceWriteCommandGen5(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // 193 is only the starting source code. Each clearing Write replaces it from the reply
            // definition first.
            _ClearSlots = new ClearSlotsGen5(193, _hartDataSource); 
        }


        #region Execute Command

        public override  StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            StatusCode statusCode = StatusCode.Good;

            diagnosticInfo = new DiagnosticInfo();
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));

            // A null value returns Good without touching the device or setting the result status.
            if (itemToWrite.Value != null)
            {
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    // If the item name is not in the reply definition, nothing is cleared and the
                    // result keeps its initial status.
                    var v = _tag.Reply.Find(itemToWrite.Name);
                    if (v != null)
                    {
                        // Example: writing 0 to an item whose reply entry holds code X sets
                        // SourceValue to X, so every slot currently reading X is cleared.
                        _ClearSlots.SourceValue = Convert.ToInt16(v.Value);
                        result.StatusCode = _ClearSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                    }
                }
                else
                {
                    // Any nonzero value leaves the device untouched and reports Good.
                    result.StatusCode = statusCode.Code;
                }

                // Maps any non-Good result, such as a failed clear, to Bad for the caller.
                if (result.StatusCode != StatusCode.Good)
                {
                    return StatusCode.Bad;
                }
            }

            return statusCode;
        }


        /// <summary>
        /// Every item goes through the single-item Write, and its returned status overwrites that
        /// item's result status. Only the last item's status is returned, so earlier failures show
        /// only in results.
        /// </summary>
        public override  StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode statusCode = StatusCode.Good;
            results = new ItemResultCollection();
            ItemResult result = new ItemResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (var itemToWrite in itemsToWrite)
            {
                statusCode = this.Write(context, itemToWrite, out result, out diagInfo);

                result.StatusCode = statusCode;
                results.Add(result);
            }

            return statusCode;
        }
        #endregion
    }
}
