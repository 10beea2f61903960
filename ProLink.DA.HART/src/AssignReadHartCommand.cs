/*
 * Answers reads from the values already held in the command definition's extended-reply tags,
 * without running the command or touching Response.Parameters.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class AssignReadHartCommand : HartCommand
    {
        public AssignReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            //This is so we can cache multiple copies of the 0 command information.
            Response.Parameters = GetReadParameterCollection();
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null; 

            foreach (Item i in itemsToRead)
            {
                // Lookup is by item name. A name with no extended-reply tag adds nothing, so
                // values can hold fewer entries than itemsToRead and callers must match results by
                // Name.
                HartParameterTag extendedReply = _tag.ExtendedReply.Find(i.Name);
                if(extendedReply != null)
                {
                    ItemValueResult ivResult = new ItemValueResult();
                    ivResult.Name = extendedReply.Name;
                    ivResult.Value = extendedReply.Value;
                    values.Add(ivResult);
                }
            }           

            // Good is returned on every path because no device exchange happens here.
            return status;
        }
    }
}
