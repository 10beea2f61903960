using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System;
using System.Linq;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Same batching scheme as the process variable command, but definitions are grouped in pairs.
    /// One parameter per pair is sent and both members are read back.
    /// </summary>
    public class ReadPressureModeCommandSection : HartCommand
    {
        public ReadPressureModeCommandSection(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            HartParameterCollection requestedParameters = new HartParameterCollection();
            foreach (string itemName in itemsToRead.Select(x => x.Name))
            {
                ItemValueResult value = new ItemValueResult(new ItemIdentifier(itemName));
                values.Add(value);

                // Get all process variable and associated get set
                // commands for requested item and add transaction command data
                // values to requested parameters collection
                if (requestedParameters.Find(itemName) == null)
                {
                    int paramIndex = 0;
                    paramIndex = _tag.ExtendedReply.FindIndex(paramTag => itemName == paramTag.Name);
                    if (paramIndex < 0)
                    {
                        continue;
                    }
                    // Start-of-group arithmetic uses groups that are two entries wide.
                    paramIndex = paramIndex - (paramIndex % 2);
                    // Adds the two entries starting at the computed index as one pair.
                    for (int i = paramIndex; i < paramIndex + 2; i++)
                    {
                        var paramTag = _tag.ExtendedReply[i];

                        HartParameter parameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                        parameter.Value = paramTag.Value;

                        requestedParameters.Add(parameter);
                    }
                }
            }

            int ndx = 0;
            while (ndx < requestedParameters.Count)
            {
                Request.Parameters = new HartParameterCollection();
                Response.Parameters = new HartParameterCollection();

                int paramCount = 0;
                // Steps by 2 because each pair occupies two slots, and at most four pairs go into
                // one query. Example: 10 parameters make five pairs, sent as queries of 4 and 1.
                for (; ndx < requestedParameters.Count && paramCount < 4; ndx += 2, paramCount++)
                {
                    // Only the first member of each pair is sent. Both members are expected in the
                    // reply.
                    Request.Parameters.Add(requestedParameters[ndx]);

                    Response.Parameters.Add(requestedParameters[ndx]);
                    Response.Parameters.Add(requestedParameters[ndx + 1]);
                }

                // Pack the request parameters and send the
                // channel query and wait for the result to complete
                byte[] payload = Pack();
                ChannelQuery query = new ChannelQuery();
                query.Data = payload;

                AsyncQueryResult queryResult = Channel.ExecuteQuery(query, 3, HartChannel.DefaultPriority) as AsyncQueryResult;
                while (!queryResult.IsCompleted)
                {
                    System.Threading.Thread.Sleep(50);
                }

                // If we timed out mark the result bad
                if (queryResult.Response.Data == null)
                {
                    // A null reply marks the status Bad. A later batch does not overwrite a
                    // failed result.
                    result = StatusCode.Bad;
                }
                else
                {
                    // Unpack the value returned and set result
                    StatusCode unpacked = Unpack(queryResult.Response.Data);
                    if (StatusCode.IsGood(result))
                    {
                        result = unpacked;
                    }
                }

                // Assign the response parameter value to the 
                // associated item
                foreach (HartParameter rspParam in Response.Parameters)
                {
                    if (values.Contains(rspParam.Name))
                    {
                        values[rspParam.Name].Value = rspParam.Value;
                    }
                }
            }

            return result;
        }
    }
}
