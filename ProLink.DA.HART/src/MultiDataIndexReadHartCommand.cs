/*
 * Reads items whose values are reached through index selection on the index channel. For each
 * requested name with a reply definition, it writes the definition's Index to CMMatrixCurveIndex
 * and its Value to CMMatrixDataIndex, then reads the item named by its Group. Names without a
 * reply definition get no result. The returned status is that of the last item processed, and
 * exceptions are logged rather than thrown.
 */
using System;
using System.Linq;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class MultiDataIndexReadHartCommand : HartCommand
    {
        public MultiDataIndexReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            var statusCode = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null; // only complex reads will need to report diagnostic errors.

            try
            {

                var itemsToRequest = itemsToRead.Select(x => x.Name);
                foreach (var i in itemsToRequest)
                {
                    var parameterTag = _tag.Reply.Find(i);

                    if (parameterTag != null)
                    {
// ReSharper disable once RedundantAssignment
                        ItemResult result = null;
                        DiagnosticInfo diag = new DiagnosticInfo();
                        // A failed index write skips the value read, and its status is reported
                        // for the item.
                        statusCode = GetIndexChannel().Write(context, new ItemValue("CMMatrixCurveIndex", parameterTag.Index), out result, out diag);
// ReSharper disable once RedundantAssignment
                        if (statusCode.Code == StatusCode.Good.Code)
                            statusCode = GetIndexChannel().Write(context, new ItemValue("CMMatrixDataIndex", parameterTag.Value), out result, out diag);


                        ItemValueResult itemValueResult = null;
// ReSharper disable once RedundantAssignment
                        if (statusCode.Code == StatusCode.Good.Code)
                            statusCode = GetIndexChannel().Read(context, new Item(parameterTag.Group), out itemValueResult, out diag);
                        // Duplicate names in the request share one result, which ends up with the
                        // value and status of the last read for that name.
                        if (!values.Contains(i))
                        {
                            values.Add(new ItemValueResult(new ItemIdentifier(i)));
                        }
                        // itemValueResult stays null when an index write fails, so the result gets
                        // no value but still receives the failing status.
                        if (itemValueResult != null)
                            values[i].Value = itemValueResult.Value;
                        values[i].StatusCode = (StatusCode)statusCode.Code;

                    }
                }

                

            }
            catch (Exception ex)
            {
                // On an exception, the values already collected are returned along with whatever
                // status was last assigned.
                log.Error("Exception while reading data", ex);
            }


            return statusCode;
        }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
