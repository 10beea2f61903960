/*
 * Acknowledges alarms by sending a HART command for each named item. The single-item Write wraps
 * its item in a collection and delegates to the collection Write. That overload looks up each name
 * among the command's extended-request definitions and executes the command once per match,
 * returning a good status if any execution succeeded.
 */
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class AlarmAcknowledgeHartCommand : HartCommand
    {
        public AlarmAcknowledgeHartCommand() { }

        public AlarmAcknowledgeHartCommand(IDataSource dataSource,
            HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel) { }

        public override StatusCode Write(OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            result = null;
            diagnosticInfo = null;
            var val = new ItemValueCollection();
            val.Add(itemToWrite);
            ItemResultCollection results;
            DiagnosticInfoCollection diag;
            // The collection overload always leaves its diagnostics null, so diagnosticInfo stays
            // null here, and only the first result is passed back.
            var status = Write(context, val, out results, out diag);
            if (null != results && results.Count > 0)
            {
                result = results[0];
            }
            if (null != diag && diag.Count > 0)
            {
                diagnosticInfo = diag[0];
            }
            return status;
        }

        public override StatusCode Write(OperationContext context,
            ItemValueCollection itemsToWrite,
            out ItemResultCollection results,
            out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemToWrite");

            StatusCode statusCode = StatusCode.Bad;
            results = new ItemResultCollection();

            diagnosticInfo = null;

            // Only the item names are used; the value sent comes from the matching
            // extended-request definition, not from the write request.
            var itemNames = itemsToWrite.Select(x => x.Name);
            foreach (var item in itemNames)
            {
                var result = new ItemResult(new ItemIdentifier(item));
                results.Add(result);

                var tag = _tag.ExtendedRequest.Find(item);
                // Unknown names, or a command without a first request definition, are skipped, and
                // their result still carries only the identifier.
                if (null != tag && _tag.Request != null && _tag.Request.Count >= 1
                    && _tag.Request[0] != null)
                {
                    var requestTag = _tag.Request[0];
                    // The name comes from the extended-request entry, while the length and data
                    // type come from the first request definition.
                    var hartParameter = new HartParameter(tag.Name, requestTag.Length, requestTag.DataType);
                    hartParameter.Value = tag.Value;
                    Request.Parameters = new HartParameterCollection();
                    Request.Parameters.Add(hartParameter);
                    var status = ExecuteCommand();
                    // The overall status is Bad unless some execution succeeded, and a later
                    // failure does not reset it.
                    if (StatusCode.IsGood(status))
                    {
                        statusCode = status;
                    }
                }
            }
            return statusCode;
        }
    }
}
