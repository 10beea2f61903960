/*
 * Answers reads from the command definition's reply values without any device traffic. Each
 * requested item gets a result named after it, filled with the reply definition's configured value
 * converted to a float. The status is always Good, and no diagnostics are produced.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using System;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class FixedConstantHartCommand : HartCommand
    {
        public FixedConstantHartCommand() { }
        public FixedConstantHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        { }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            var statusCode = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null; // we don't get FRs for fixed value reads.

            foreach (Item item in itemsToRead)
            {
                ItemValueResult itemValueResult = new ItemValueResult(new ItemIdentifier(item.Name));
                        values.Add(itemValueResult);
                var parameter = _tag.Reply.Find(itemValueResult.Name);
                // Convert.ToSingle accepts numeric values or numeric strings from the
                // configuration, and a null configured value gives 0.
                itemValueResult.Value = Convert.ToSingle(parameter.Value);
            }


            return statusCode;
        }
    }
}
