/*
 * Reads a HART command whose first request parameter is an index, filling that index from one of
 * several sources and then answering the requested items from the reply. The request value comes
 * from a HartDataSource property of the same name, a Modbus-over-HART lookup, the index cache,
 * configuration data item values or a data-source read, depending on the tag. Two paths return
 * early with the status of a failed data-source read and an empty values collection.
 * C172_ReadFinalAssemblyNumber gets a second request parameter, and every other command sends
 * exactly one.
 */
using System;
using System.Linq;
using System.Reflection;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class SetIndexReadHartCommand : HartCommand
    {
        public SetIndexReadHartCommand()
        {
                       
        }

        public SetIndexReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            
        }

        #region IDataAccess Implementations

        /// <summary>
        /// Unless an early return happens, the status returned is ExecuteCommand's. diagnosticInfo
        /// always comes back empty.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) {
            Guard.ArgumentNotNull( context, "context" );
            Guard.CollectionNotNullOrEmpty( itemsToRead, "itemsToRead" );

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
                if (tag != null && tag.UseModbusOverHart)
                {
                    DataItemDefinition definition = Configuration.GetDataItemDefinition(tag.Name);
                    if (definition != null)
                    {
                        ItemResult itemSetFormat = null;
                        var diSetFormat = new DiagnosticInfo(StatusCode.Good);
                        _hartDataSource.Write(context, new ItemValue("ModbusOverHartDataType", GetDataTypeValue(definition.DataType)), out itemSetFormat, out diSetFormat);

                        ItemResult itemSetAddress = null;
                        DiagnosticInfo diSetAddress = null;
                        _hartDataSource.Write(context, new ItemValue("ModbusOverHartStartingAddress", definition.Value), out itemSetAddress, out diSetAddress);

                        ItemValueResult itemvalue = null;
                        DiagnosticInfo di = null;
                        var modbusReadStatus = _hartDataSource.Read(context, new Item("ModbusDataValue"), out itemvalue, out di);
                        // A read that is not Good, or one that returns no item, ends Read at once
                        // with that status. No HART command is sent and no values are returned.
                        if (modbusReadStatus != StatusCode.Good || itemvalue == null)
                        {
                            return modbusReadStatus;
                        }
                        // Convert.ToInt16 throws OverflowException for values outside -32768 to
                        // 32767, such as 40000, and FormatException for non-numeric strings.
                        requestParam.Value = Convert.ToInt16(itemvalue.Value);
                    }
                }

                // This check runs after the Modbus block. For a tag that is both Modbus-over-HART
                // and cacheable, the cached index value replaces the Modbus result.
                if (tag != null && tag.IsCacheable)
                {
                    requestParam.Value = _hartDataSource.GetIndexItemValue(tag.Name);
                }
                else
                {
                    // Special Cases
                    if (requestParam.Name == "PVTransmitterCode" || requestParam.Name == "ProcessVariableCode" || 
                        requestParam.Name == "SecAnalogOutValue" || requestParam.Name == "TeritaryAnalogOutValue")
                    {
                        // These four names take their request value from the Value of their
                        // configuration data item definition.
                        var itemElement = Configuration.GetDataItemDefinition(requestParam.Name);
                        requestParam.Value = itemElement.Value;
                    }

                    // For C172_ReadFinalAssemblyNumber, the current FinalAssemblyNumber is read
                    // and sent back as the first request value. paramTag then moves to the second
                    // request tag, so the extra parameter added below uses that tag's name, length
                    // and type.
                    if ( ( requestParam.Name == "FinalAssemblyNumber" ) &&
                         ( _tag.Name == "C172_ReadFinalAssemblyNumber" ) )
                    {
                        ItemValueResult requestValueResult;
                        DiagnosticInfo diagnosticInfoForReadingRequestValue;

                        var requestReadStatus = _hartDataSource.Read( context,
                                              new Item( requestParam.Name ),
                                              out requestValueResult,
                                              out diagnosticInfoForReadingRequestValue );

                        if ( requestReadStatus != StatusCode.Good || requestValueResult == null )
                        {
                            return requestReadStatus;
                        }

                        requestParam.Value = requestValueResult.Value;
                        paramTag = _tag.Request[ 1 ];
                    }
                }
            }

            Request.Parameters = new HartParameterCollection();
            Request.Parameters.Add( requestParam );

            // Add the extra request parameter for the given command
            if ( _tag.Name == "C172_ReadFinalAssemblyNumber" )
            {
                var extendedRequestParam =
                    new HartParameter( paramTag.Name, paramTag.Length, paramTag.DataType );
                extendedRequestParam.Value = 101;
                Request.Parameters.Add( extendedRequestParam );
            }

            Response.Parameters = GetReadParameterCollection();

            resultStatus = ExecuteCommand();

            // Set our output value
            foreach ( var itemName in itemsToRead.Select( x => x.Name ) )
            {
                var itemValueResult = new ItemValueResult();
                itemValueResult.Name = itemName;

                // Get the value of the item read
                var param = Response.Parameters.Find( itemName );
                if ( param != null )
                {
                    itemValueResult.Value = param.Value;
                    values.Add( itemValueResult );
                }
                else
                {
                    // Try to see if its in the extended reply
                    var extendedReply = _tag.ExtendedReply.Find( itemName );
                    if ( extendedReply != null )
                    {
                        var extendedparam = Response.Parameters.Find( extendedReply.Group );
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

        /// <summary>
        /// Maps a configuration data type name, case-insensitively, to the code written to
        /// ModbusOverHartDataType. For example, "Float" gives 4, "UInt32" gives 3, and any unlisted
        /// name such as "double" falls back to 2. A null name throws NullReferenceException at
        /// ToLower.
        /// </summary>
        int GetDataTypeValue(string DataType)
        {
            int intValue = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    intValue = 2;
                    break;

                case "int32":
                case "uint32":
                    intValue = 3;
                    break;

                case "float":
                    intValue = 4;
                    break;

                case "bool":
                    intValue = 1;
                    break;
            }

            return intValue;
        }

        #endregion    
    }
}
