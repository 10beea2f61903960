/*
 * Reads a HART command that takes a single index or code as its request, choosing that value from
 * one of three sources before the command runs. Only the first request tag is used. A
 * HartDataSource property of the same name wins, then the index cache for a cacheable tag, and
 * otherwise a variable code read back through the data source. After ExecuteCommand, each
 * requested item is answered from Response.Parameters, either by its own name or through its
 * extended-reply group.
 */
using System.Linq;
using System.Reflection;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class SetIndexReadHARTOrionCommand : HartCommand
    {
        public SetIndexReadHARTOrionCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
             
        }

        #region IDataSource Methods

        /// <summary>
        /// The returned status is ExecuteCommand's, and the status of the variable-code read only
        /// decides which value goes into the request. diagnosticInfo is always returned empty.
        /// Requested items found in neither the reply nor the extended reply are left out of values
        /// rather than reported.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            var resultStatus = StatusCode.Good;

            var paramTag = _tag.Request[0];
            var requestParam = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

            PropertyInfo property = typeof( HartDataSource ).GetProperty( paramTag.Name );
            if ( property != null )
            {
                requestParam.Value = property.GetValue(_hartDataSource, null);
            }
            else
            {
                var tag = _tag.Request.Find(requestParam.Name);
                if (tag != null && tag.IsCacheable)
                {
                    requestParam.Value = _hartDataSource.GetIndexItemValue(tag.Name);
                }
                else
                {
                    // A request named PVCode reads PrimaryMAOVariableCode, and every other name
                    // reads SecondaryVariableCodeHART. If that read is not Good, the request
                    // carries 1 instead of the read value.
                    var variableCode = string.Empty;

                    // Tricky - it should always be valid - PVCode and SecondaryVariableCodeHART are cached and owned by their device
                    // where as PrimaryMAOVariableCode is owned by a Multivariable device
                    if (requestParam.Name == "PVCode")
                        variableCode = "PrimaryMAOVariableCode";
                    else
                        variableCode = "SecondaryVariableCodeHART";

                    ItemValueResult itemvalue = null;
                    DiagnosticInfo di = null;
                    resultStatus = _hartDataSource.Read (context, new Item (variableCode), out itemvalue, out di);
                    if (StatusCode.IsGood (resultStatus))
                        requestParam.Value = itemvalue.Value;
                    else
                        requestParam.Value = 1; // PV
                }
            }

            // New collections on each call keep parameters from an earlier Read out of this
            // request. Response.Parameters is replaced with GetReadParameterCollection's result
            // before the command runs.
            Request.Parameters = new HartParameterCollection();
            Request.Parameters.Add(requestParam);
            Response.Parameters = GetReadParameterCollection();

            resultStatus = ExecuteCommand();

            // Set our output value
            foreach (var itemName in itemsToRead.Select(x => x.Name))
            {
                var itemValueResult = new ItemValueResult();
                itemValueResult.Name = itemName;

                // Get the value of the item read
                var param = Response.Parameters.Find(itemName);
                if (param != null)
                {
                    itemValueResult.Value = param.Value;
                    values.Add(itemValueResult);
                }
                else
                {
                    // Try to see if its in the extended reply
                    var extendedReply = _tag.ExtendedReply.Find(itemName);
                    // An extended-reply entry maps the item to a group parameter. The whole group
                    // value is copied, so several items sharing one group all receive the same
                    // value.
                    if (extendedReply != null)
                    {
                        var extendedparam = Response.Parameters.Find(extendedReply.Group);
                        if ( extendedparam != null )
                        {
                            var itemValue = new ItemValueResult();
                            itemValue.Name = itemName;
                            itemValue.Value = extendedparam.Value;
                            values.Add( itemValue );
                        }
                    }
                }
            }

            return resultStatus;
        }

        #endregion    
    }
}
