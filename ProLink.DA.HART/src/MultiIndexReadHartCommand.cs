/*
 * Reads a HART command whose reply is indexed: a request parameter selects an index, and certain
 * reply parameters then hold the value at that index. The constructor records, for each grouped
 * reply parameter, the request parameter that indexes it, and maps every extended-reply item name
 * to its definition. Read groups the requested extended items by index parameter and index value.
 * It then sends the command repeatedly, each pass consuming one pending index per index parameter,
 * and renames the grouped reply values to the extended item names. Plain reply parameters are
 * reported only from the first command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class MultiIndexReadHartCommand : HartCommand
    {
        /// <summary>
        /// Maps a reply parameter name to the request parameter (its Group) that selects its index;
        /// reply parameters with a blank group are left out.
        /// </summary>
        private readonly Dictionary<string,string> _RequestParamToIndexMap = new Dictionary<string, string>();
        /// <summary>
        /// Maps an extended-reply item name to its definition, whose Group names a reply parameter
        /// and whose Value is the index to request.
        /// </summary>
        private readonly Dictionary<string,HartParameterTag> _ExtentedReplyMap = new Dictionary<string, HartParameterTag>();


        public MultiIndexReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            Response.Parameters = GetReadParameterCollection();

            foreach (HartParameterTag parameterTag in tag.Reply)
            {
                if (!String.IsNullOrWhiteSpace(parameterTag.Group))
                {
                    _RequestParamToIndexMap[parameterTag.Name] = parameterTag.Group;
                }
            }

            foreach (HartParameterTag parameterTag in tag.ExtendedReply)
            {
                _ExtentedReplyMap[parameterTag.Name] = parameterTag;
            }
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
                // Nested by index request parameter name, then index value, then reply parameter
                // name, holding the extended item name to report. Example: item "T2" with Group
                // "Val" and Value "2", where reply parameter "Val" has Group "Idx", gives
                // ["Idx"][2]["Val"] = "T2".
                Dictionary<string, Dictionary<int, Dictionary<string, string>>> indexValuesDictionary =
                    new Dictionary<string, Dictionary<int, Dictionary<string, string>>>();


                var itemsToRequest = itemsToRead.Where(y => _ExtentedReplyMap.ContainsKey(y.Name)).Select(x => x.Name);
                foreach (var itemToRequest in itemsToRequest)
                {
                    var paramName = _ExtentedReplyMap[itemToRequest];
                    var paramIndex = Convert.ToInt32(paramName.Value);
                    // An extended item whose Group has no entry in the map throws here, and the
                    // catch below logs it and ends the read.
                    var group = _RequestParamToIndexMap[paramName.Group];

                    if (!indexValuesDictionary.ContainsKey(group))
                    {
                        indexValuesDictionary[group] = new Dictionary<int, Dictionary<string, string>>();
                    }

                    if (!indexValuesDictionary[group].ContainsKey(paramIndex))
                    {
                        indexValuesDictionary[group][paramIndex] = new Dictionary<string, string>();    
                    }

                    indexValuesDictionary[group][paramIndex][paramName.Group] = paramName.Name;
                }


                // The loop always runs at least once, so a read with no extended items still sends
                // one command.
                var firstCmd = true;

                do
                {
                    Dictionary<string, string> itemDict = new Dictionary<string, string>();
                    // A fresh request is built on each pass, so values chosen for one index do not
                    // carry into the next.
                    Request = new HartCommandRequest();

                    foreach (HartParameterTag parameterTag in _tag.Request)
                    {
                        HartParameter p = null;

                        if (parameterTag.Value != null)
                        {
                            p = new HartParameter(parameterTag.Name, parameterTag.Length, parameterTag.DataType, parameterTag.Value);
                        }
                        else if (indexValuesDictionary.ContainsKey(parameterTag.Name))
                        {
                            // Takes the first key the dictionary yields and removes it afterwards.
                            // Dropping the group once it empties is what lets the loop end, so a
                            // group with two pending indices takes two commands.
                            var index = indexValuesDictionary[parameterTag.Name].Keys.First();
                            p = new HartParameter(parameterTag.Name, parameterTag.Length, parameterTag.DataType,index);
                            foreach (var kvp in indexValuesDictionary[parameterTag.Name][index])
                            {
                                // itemDict records, for this command, which extended item name
                                // each indexed reply parameter answers.
                                itemDict[kvp.Key] = kvp.Value;
                            }

                            indexValuesDictionary[parameterTag.Name].Remove(index);
                            if (indexValuesDictionary[parameterTag.Name].Count == 0) indexValuesDictionary.Remove(parameterTag.Name);
                        }
                        else if (parameterTag.IsCacheable)
                        {
                            p = new HartParameter(parameterTag.Name, parameterTag.Length, parameterTag.DataType);
                            p.Value = GetIndexChannel().GetIndexItemValue(parameterTag.Name);
                        }
                        else if (parameterTag != null && parameterTag.UseModbusOverHart)
                        {
                            p = new HartParameter(parameterTag.Name, parameterTag.Length, parameterTag.DataType, 0);
                            var method = Configuration.GetDataItemDefinition(parameterTag.Name);
                            // Without a data item definition the parameter is sent as 0.
                            if (method != null)
                            {
                                ItemResult result = null;
                                DiagnosticInfo diag = new DiagnosticInfo(0);
                                // The definition's data type is sent as a code from
                                // GetDataTypeValue and its Value as the Modbus starting address,
                                // then the register value is read from ModbusDataValue.
                                GetIndexChannel().Write(context, new ItemValue("ModbusOverHartDataType", GetDataTypeValue(method.DataType)), out result, out diag);
                                GetIndexChannel().Write(context, new ItemValue("ModbusOverHartStartingAddress", method.Value), out result, out diag);
                                ItemValueResult itemValueResult = null;
                                DiagnosticInfo diag1 = null;
                                statusCode = GetIndexChannel().Read(context, new Item("ModbusDataValue"), out itemValueResult, out diag1);
                                if (statusCode != StatusCode.Good)
                                {
                                    // A failed Modbus read ends the whole read, returning the
                                    // values gathered by earlier commands.
                                    return statusCode;
                                }
                                p.Value = Convert.ToInt16(itemValueResult.Value);
                            }
                        }
                        else
                        {
                            p = new HartParameter(parameterTag.Name, parameterTag.Length, parameterTag.DataType, 0);
                        }

                        Request.Parameters.Add(p);
                    }

                    // The indices for this command are already removed, so if it fails their items
                    // get no value and the loop moves on. The returned status is that of the last
                    // command.
                    statusCode = ExecuteCommand();


                    if (StatusCode.IsGood(statusCode))
                    {
                        foreach (HartParameter parameter in Response.Parameters)
                        {
                            var tag = _tag.Reply.Find(parameter.Name);
                            ItemValueResult valueResult = null;
                            // A grouped reply parameter filled by this command's index is renamed
                            // to its extended item. With no index pending, it is reported under
                            // its own name on the first command, and ignored after that.
                            if (!String.IsNullOrWhiteSpace(tag.Group) && itemDict.ContainsKey(parameter.Name))
                            {
                                valueResult = new ItemValueResult();
                                valueResult.Name = itemDict[parameter.Name];
                                valueResult.Value = parameter.Value;
                            }
                            else if (firstCmd)
                            {
                                valueResult = new ItemValueResult();
                                valueResult.Name = parameter.Name;
                                valueResult.Value = parameter.Value;
                            }
                            // Only names the caller asked for are kept, and the first value for a
                            // name wins.
                            if (valueResult != null && itemsToRead.Contains(valueResult.Name) && !values.Contains(valueResult.Name))
                            {
                                values.Add(valueResult);
                            }
                        }
                    }

                    firstCmd = false;
                } while (indexValuesDictionary.Count != 0);
            }
            catch (Exception ex)
            {
                log.Error("Exception while reading data", ex);
            }


            return statusCode;
        }


        /// <summary>
        /// Maps a data type name, ignoring case, to the ModbusOverHartDataType codes listed in
        /// HartDataType: bool 1, 16-bit 2, 32-bit 3, float 4. Unrecognized names fall back to 2.
        /// </summary>
        private int GetDataTypeValue(string DataType)
        {
            int ret = 2;//int16
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    ret = 2;
                    break;
                case "int32":
                case "uint32":
                    ret = 3;
                    break;
                case "float":
                    ret = 4;
                    break;
                case "bool":
                    ret = 1;
                    break;
            }
            return ret;
        }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
