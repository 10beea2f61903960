using ProLink.Core;
using ProLink.Core.Util;
using System;
using System.Linq;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Reads process variables whose extended reply definitions come in groups of three consecutive
    /// entries. One request parameter is sent per group, and all three group members are expected
    /// back.
    /// </summary>
    public class ProcessVariableHartCommand : HartCommand
    {
        public ProcessVariableHartCommand() 
            : base()
        {
        }

        public ProcessVariableHartCommand(IDataSource dataSource
            , HartCommandDefinition tag
            , HartConfiguration config
            , IChannel channel)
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
                    // Finds the position of the requested name within its group of three. If the
                    // name is missing, FindIndex returns -1 and the arithmetic below gives a
                    // negative start index.
                    paramIndex = _tag.ExtendedReply.FindIndex(paramTag => itemName == paramTag.Name);
                    // Moves back to the start of the group. The first member is assumed to sit
                    // where index % 3 == 0. Example: index 4 (4 % 3 == 1) gives 3, and index 5
                    // gives 3, so both resolve to the group at 3..5.
                    paramIndex = paramIndex % 3 == 1 ? paramIndex - 1 : paramIndex % 3 == 2 ? paramIndex - 2 : paramIndex;
                    // Adds every member of the group. Later requests for another member of the
                    // same group are skipped by the Find check above.
                    for (int i = paramIndex; i < paramIndex + 3; i++)
                    {
                        var paramTag = _tag.ExtendedReply[i];

                        HartParameter parameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                        parameter.Value = paramTag.Value;

                        requestedParameters.Add(parameter);
                    }
                }
            }

            int ndx = 0;
            while(ndx < requestedParameters.Count)
            {
                Request.Parameters = new HartParameterCollection();
                Response.Parameters = new HartParameterCollection();
                
                int paramCount = 0;
                // Each group takes three slots in requestedParameters, so the index steps by 3. At
                // most four groups go into one query. Example: 18 parameters make six groups, sent
                // as one query of 4 and one of 2.
                for (; ndx < requestedParameters.Count  && paramCount < 4; ndx += 3, paramCount++)
                {
                    // Only the first member of each group is sent. The full group of three is
                    // expected back in the reply, in the same order.
                    Request.Parameters.Add(requestedParameters[ndx]);
                    
                    Response.Parameters.Add(requestedParameters[ndx]);
                    Response.Parameters.Add(requestedParameters[ndx + 1]);
                    Response.Parameters.Add(requestedParameters[ndx + 2]);
                }

                // Pack the request parameters and send the
                // channel query and wait for the result to complete
                byte[] payload = Pack();
                ChannelQuery query = new ChannelQuery();
                query.Data = payload;
                AsyncQueryResult queryResult = Channel.ExecuteQuery(query, 3, HartChannel.DefaultPriority) as AsyncQueryResult;
                // Blocks this thread in 50 ms polls until the channel marks the query complete. No
                // separate timeout is applied here.
                while (!queryResult.IsCompleted)
                {
                    System.Threading.Thread.Sleep(50);
                }

                // If we timed out mark the result bad
                if (queryResult.Response.Data == null)
                {
                    // A missing reply marks the whole read Bad. A later batch does not
                    // overwrite a failed result.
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
                    // Response parameters that were not requested by name are dropped. Only items
                    // present in values receive a value.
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
