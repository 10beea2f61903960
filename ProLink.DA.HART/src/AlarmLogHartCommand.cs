/*
 * Reads alarm-log fields over HART, grouping the requested items so that each distinct key
 * triggers one command execution. Read maps each item name to its extended-reply definition, whose
 * Value is the key. The key is sent as the value of the first request parameter. Each item is then
 * decoded from the response parameter named by its Group, either as a whole integer or as a single
 * bit.
 */
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class AlarmLogHartCommand : HartCommand
    {
        private readonly HartParameterCollection _extendedReplyParameter;
        private readonly HartParameterCollection _extendedRequestParameter;
        /// <summary>
        /// The bit position whose flag is reported inverted: a cleared bit reads as true.
        /// </summary>
        private readonly int ACKNOWLEDGE_INDEX = 1;
        public AlarmLogHartCommand() { }

        public AlarmLogHartCommand(IDataSource dataSource,
            HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // The response parameters are set once here and reused by every Read.
            Response.Parameters = GetReadParameterCollection();
            _extendedReplyParameter = new HartParameterCollection();
            _extendedRequestParameter = new HartParameterCollection();
            foreach (var item in _tag.ExtendedReply)
            {
                var param = new HartParameter(item.Name, item.Length, item.DataType);
                _extendedReplyParameter.Add(param);
            }
            foreach (var item in _tag.ExtendedRequest)
            {
                var param = new HartParameter(item.Name, item.Length, item.DataType);
                param.Value = item.Value;
                _extendedRequestParameter.Add(param);
            }
        }

        public override StatusCode Read(OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "OperationContext");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "ItemCollection");
            StatusCode statusCode = StatusCode.Bad;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            var result = new Dictionary<int, HartParameterTagCollection>();
            var itemNames = itemsToRead.Select(x => x.Name);
            foreach (var item in itemNames)
            {
                values.Add(new ItemValueResult(new ItemIdentifier(item)));
                diagnosticInfo.Add(new DiagnosticInfo());
                var tag = _tag.ExtendedReply.Find(item);
                if (null != tag)
                {
                    // Items that share a key end up in one group, so three flags with key 4 cost
                    // one command, not three.
                    int key = System.Convert.ToInt32(tag.Value);
                    if (!result.ContainsKey(key))
                    {
                        result[key] = new HartParameterTagCollection();
                    }
                    result[key].Add(tag);
                }
            }
            foreach (var item in result)
            {
	            var tag = _tag.Request[0];
                Request.Parameters = new HartParameterCollection();
                Request.Parameters.Add(new HartParameter(tag.Name, tag.Length, tag.DataType, item.Key));
                // statusCode is overwritten for each group, so the returned status is that of the
                // last group; with no matching items it stays Bad. Items in a failed group keep no
                // value.
                statusCode = ExecuteCommand();
                if (StatusCode.IsGood(statusCode))
                {
                    foreach (var param in item.Value)
                    {
                        int data = System.Convert.ToInt32(Response.Parameters.Find(param.Group).Value);
                        if (param.DataType == "Bool")
                        {
                            // Only the low 16 bits are kept before bit Index is tested. Example:
                            // data 0x0006 with Index 1 finds the bit set and gives false
                            // (inverted); Index 2 gives true; Index 0 gives false.
                            data = 0xFFFF & data;
                            data = data & (1 << param.Index);
							if (param.Index == ACKNOWLEDGE_INDEX)
							{
								values[param.Name].Value = (data == 0);
							}
							else
							{
								values[param.Name].Value = (data != 0);
							}
                        }
                        else 
                        {
							values[param.Name].Value = data;
                        }                        
                    }                    
                }
            }
            return statusCode;
        }
    }
}
