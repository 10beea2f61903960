/*
 * Acknowledges one alarm bit by clearing it in the device's current acknowledge status word and
 * writing the result back over HART. The single-item Write wraps its item in a collection and
 * delegates to the collection Write. For each matching extended-request name, that overload reads
 * AlertAcknowledgeStatus through the data source and treats the definition's value as a bit
 * number. It then executes the command with the updated word. If the status cannot be read, the
 * definition's value itself is written instead.
 */
using System.Linq;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class AlarmAcknowledgeHartCommandForGen5 : HartCommand
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public AlarmAcknowledgeHartCommandForGen5() { }

        public AlarmAcknowledgeHartCommandForGen5(IDataSource dataSource,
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
            // diag is always null from the collection overload, so diagnosticInfo stays null.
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

            var itemNames = itemsToWrite.Select(x => x.Name);
            foreach (var item in itemNames)
            {
                var result = new ItemResult(new ItemIdentifier(item));
                results.Add(result);

                var tag = _tag.ExtendedRequest.Find(item);
                if (null != tag && _tag.Request != null && _tag.Request.Count >= 1
                    && _tag.Request[0] != null)
                {
                    var requestTag = _tag.Request[0];
                    var hartParameter = new HartParameter(tag.Name, requestTag.Length, requestTag.DataType);

                    var statusReadValue = _dataSource.Read(new OperationContext(), new Item("AlertAcknowledgeStatus"), out ItemValueResult statusValue, out DiagnosticInfo diagInfo);

                    // A non-numeric definition value ends the whole write at once, returning Bad
                    // unless an earlier item had already succeeded.
                    if (int.TryParse(tag.Value.ToString(), out int valueToAck) == false)
                    {
                        log.Error($"AlarmAcknowledgeHartCommand :: Write : Failed to convert the value");
                        return statusCode;
                    }
                    // A failed read or a null value selects the fallback branch below; a value
                    // that is present but not an integer aborts like the check above.
                    var statusReadGood = StatusCode.IsGood(statusReadValue) && statusValue?.Value != null;
                    int currentValue = 0;
                    if (statusReadGood && int.TryParse(statusValue.Value.ToString(), out currentValue) == false)
                    {
                        log.Error($"AlarmAcknowledgeHartCommand :: Write : Failed to convert the value");
                        return statusCode;
                    }
                    if (statusReadGood)
                    {
                        // Example: a current word of 11 (binary 1011) and bit number 1 give mask 2
                        // and a new value of 11 & ~2 = 9 (binary 1001); the other bits keep their
                        // state.
                        var acknowledgeMask = 1 << valueToAck;
                        var newValue = currentValue & (~acknowledgeMask);
                        hartParameter.Value = newValue;
                    }
                    else
                    {
                        // The fallback writes the raw definition value, not a masked word.
                        hartParameter.Value = tag.Value;
                    }
                    Request.Parameters = new HartParameterCollection();
                    Request.Parameters.Add(hartParameter);
                    var status = ExecuteCommand();
                    // As in the single-item path, the status is Bad unless at least one command
                    // succeeded.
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
