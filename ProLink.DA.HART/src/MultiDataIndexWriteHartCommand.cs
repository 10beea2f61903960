/*
 * Writes indexed values through the index channel, using the reply definition found by the item's
 * name. That definition supplies the curve index (Index), the data index (Value) and the target
 * item (Group), which are written in that order, and the first status that is not good ends the
 * sequence. The collection overload writes the items one by one through the single-item overload.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class MultiDataIndexWriteHartCommand : HartCommand
    {
        public MultiDataIndexWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            var sc = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), 0);
            diagnosticInfo = new DiagnosticInfo(0);

                // With no matching reply definition nothing is written, and Good is returned with
                // the result created above.
                var tag = _tag.Reply.Find(itemToWrite.Name);

                if (tag != null)
                {
                    sc = GetIndexChannel().Write(context, new ItemValue("CMCurveIndex", tag.Index), out result,out diagnosticInfo);
                    if (!StatusCode.IsGood(sc))
                        return sc;
                    sc = GetIndexChannel().Write(context, new ItemValue("CMDataIndex", tag.Value), out result, out diagnosticInfo);
                    if (!StatusCode.IsGood(sc))
                        return sc;
                    sc = GetIndexChannel().Write(context, new ItemValue(tag.Group,itemToWrite.Value), out result, out diagnosticInfo);
                }

            return sc;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            var sc = StatusCode.Good;

            results = new ItemResultCollection();
            var result = new ItemResult();
            var diag = new DiagnosticInfo();
            
            diagnosticInfo = new DiagnosticInfoCollection();

                foreach (var itemToWrite in itemsToWrite)
                {
                    // Each call overwrites sc, result and diag, so the returned status is that of
                    // the last item written, and the returned results and diagnostics collections
                    // stay empty.
                    sc = Write(context, itemToWrite, out result, out diag);
                }
            return sc;
        }
    }
}
