/*
 * Reads diagnostic variables from a HART device, sending them in batches that each carry the
 * device's final assembly number. Read first fetches FinalAssemblyNumber_Int32 through the data
 * source. For every requested name, it then takes the name's extended-reply entry plus the entry
 * just before it as a pair. It sends up to three pairs per frame through the channel and copies
 * the decoded response values back to the requested names.
 */
using System.Linq;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.DA.Modbus;

namespace ProLink.DA.HART
{
    public class DiagnosticVariableHartCommand : HartCommand
    {
        private const string FinalAssembly = "FinalAssemblyNumber_Int32";
        public DiagnosticVariableHartCommand() { }

        public DiagnosticVariableHartCommand(IDataSource dataSource,
            HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel) { }

        public override StatusCode Read(OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            HartParameter fianlAssemblyparam = null;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;
            ItemValueResultCollection finalAssemblies;
            ItemCollection itemCollection = new ItemCollection();
            Item finalAssemblyName = new Item(FinalAssembly);
            itemCollection.Add(finalAssemblyName);
            StatusCode statusCode = _dataSource.Read(new OperationContext(), itemCollection, out finalAssemblies, out diagnosticInfo);
            // Without a final assembly number, nothing is sent and values comes back empty.
            if (!StatusCode.IsGood(statusCode) || finalAssemblies[FinalAssembly].Value == null)
            {
                return StatusCode.Bad;
            }
            var paramCollection = new HartParameterCollection();            
            var itemNames = itemsToRead.Select(x => x.Name);
            foreach (var item in itemNames)
            {
                var result = new ItemValueResult(new ItemIdentifier(item));
                values.Add(result);
                int index = 0;
                index = _tag.ExtendedReply.FindIndex((paramTag) => { return item == paramTag.Name; });
                // The requested entry is taken together with the entry before it; the earlier
                // entry is the one placed in the request.
                index--;
                for (int i = index; i < index + 2; i++)
                {
                    var tag = _tag.ExtendedReply[i];
                    var hartParam = new HartParameter(tag.Name, tag.Length, tag.DataType);
                    // This parameter is rebuilt on each pass with the same value, so every request
                    // uses the last instance. It is defined as 3 bytes of type Int24 and given the
                    // number in string form.
                    fianlAssemblyparam = new HartParameter(FinalAssembly, 3, "Int24");
                    hartParam.Value = tag.Value;
                    fianlAssemblyparam.Value = finalAssemblies[FinalAssembly].Value.ToString();
                    paramCollection.Add(hartParam);
                }                            
            }
            int j = 0;
            while (j < paramCollection.Count)
            {
                Request.Parameters = new HartParameterCollection();
                Response.Parameters = new HartParameterCollection();
                int length_3 = 0;
                // Each pair adds the final assembly parameter and the pair's first entry to the
                // request, and both entries to the response. Example: 4 items give 8 entries; the
                // first frame covers j = 0, 2 and 4, and the second covers j = 6.
                while (j < paramCollection.Count && length_3 < 3)
                {
                    Request.Parameters.Add(fianlAssemblyparam);
                    Request.Parameters.Add(paramCollection[j]);
                    Response.Parameters.Add(paramCollection[j]);
                    Response.Parameters.Add(paramCollection[j + 1]);
                    j = j + 2;
                    length_3++;
                }
                byte[] bytes = Pack();
                var query = new ChannelQuery();
                query.Data = bytes;
                var queryResult = Channel.ExecuteQuery(query, 3, IOPriority.Medium) as AsyncQueryResult;
                // Polls every 50 ms until the channel marks the query complete.
                while (!queryResult.IsCompleted) { Thread.Sleep(50); }
                if (queryResult.Response.Data == null)
                {
                    statusCode = StatusCode.Bad;
                }
                else
                {
                    // A failed batch's status is kept for the caller.
                    StatusCode batchStatus = Unpack(queryResult.Response.Data);
                    // statusCode enters the loop as Good from the final assembly read, so the
                    // first Bad batch decides the result.
                    if (StatusCode.IsGood(statusCode))
                    {
                        statusCode = batchStatus;
                    }
                }

                // Values are copied after every batch, including batches that returned no data;
                // only names that were requested are filled.
                foreach (HartParameter hartparam in Response.Parameters)
                {
                    if (values.Contains(hartparam.Name))
                    {
                        values[hartparam.Name].Value = hartparam.Value;
                    }
                }
         }
            return statusCode;
        }
    }
}
