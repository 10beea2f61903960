using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System;
using System.Reflection;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Builds a request from the command definition, filling each field from a data source
    /// property, a cached value or a Modbus-over-HART read, then maps reply fields back to the
    /// requested names.
    /// </summary>
    public class SimpleTransactionReadCommand : HartCommand
    {
        public SimpleTransactionReadCommand()
        {

        }

        public SimpleTransactionReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null;            

            //In order to read the correct value out of the response we need to map our request item against the responses tag
            //this is achieved via the ItemValueResultCollection passed to this method.  itemsToRead needs to mirror that collection.
            foreach(Item item in itemsToRead)
            {
                // Results are created first with only names so that the reply values can later be
                // written into them by name; their order mirrors itemsToRead.
                ItemValueResult ivRead = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(ivRead);
            }
            



            //generate the request collection based on the command we have been defined with.
            Request.Parameters = new HartParameterCollection();
            Response.Parameters = new HartParameterCollection();
            foreach (HartParameterTag tag in _tag.Request)
            {
                HartParameter param = new HartParameter(tag.Name, tag.Length, tag.DataType, tag.Value);

                //If this item is on our data source then lets just set the value
                PropertyInfo prop = typeof(HartDataSource).GetProperty(tag.Name);
                // A property of HartDataSource with the same name takes precedence over caching
                // and Modbus, and its value is also stored back on the shared tag.
                if (prop != null)
                {
                    tag.Value = prop.GetValue(ax, null);
                    param.Value = tag.Value;
                }
                else if (tag.IsCacheable)
                {
                    //If this item is cacheable then we have a value for it already we should use that value.
                    param.Value = ax.GetIndexItemValue(tag.Name);
                }
                else  if (tag != null && tag.UseModbusOverHart)
                {
                    // The parameter is rebuilt with value 0, so if no data item definition exists
                    // the request field is sent as 0 rather than the tag's default.
                    param = new HartParameter(tag.Name, tag.Length, tag.DataType, 0);
                  
                    DataItemDefinition item = Configuration.GetDataItemDefinition(tag.Name);
                    
                    if (item != null)
                    {
                        ItemResult itemRes = null;
                        DiagnosticInfo diagnostics = new DiagnosticInfo(StatusCode.Good);
                        // The data type and starting address must be written before
                        // ModbusDataValue is read, because that read returns the register selected
                        // by these two writes.
                        ax.Write(context, new ItemValue("ModbusOverHartDataType", GetDataTypeValue(item.DataType)), out itemRes, out diagnostics);
                        ax.Write(context, new ItemValue("ModbusOverHartStartingAddress", item.Value), out itemRes, out diagnostics);

                        ItemValueResult ivReadRes = null;
                        DiagnosticInfo diagReadInf = null;
                        StatusCode modbusReadStatus = ax.Read(context, new Item("ModbusDataValue"), out ivReadRes, out diagReadInf);
                        if (modbusReadStatus != StatusCode.Good)
                        {
                            return modbusReadStatus;
                        }
                        // The register value is converted according to the configured data type.
                        param.Value = ConvertModbusValue(item.DataType, ivReadRes.Value);
                    }
                   
                }
           

                Request.Parameters.Add(param);
  
            }

            // Reply parameters are created empty here and filled by ExecuteCommand, which must run
            // after both collections are built.
            foreach (HartParameterTag tag in _tag.Reply)
            {
                HartParameter param = new HartParameter(tag.Name, tag.Length, tag.DataType);
                Response.Parameters.Add(param);
            }

            status = ExecuteCommand();



            //now we need to move our value from our response into our return values.
            foreach (ItemValueResult ivResult in values)
            {
                // Requested names that match neither a reply parameter nor an extended-reply group
                // keep a null value.
                HartParameter param = Response.Parameters.Find(ivResult.Name);
                //If the parameter is null, then its possible that we are returning a two value tag
                if (param != null)
                {
                    ivResult.Value = param.Value;
                }
                else
                {
                    //we need to look up the 2 valued tags
                    HartParameterTag extendedReply = _tag.ExtendedReply.Find(ivResult.Name);
                    if (extendedReply != null)
                    {
                        //find the group parameter
                        param = Response.Parameters.Find(extendedReply.Group);
                        if (param != null)
                        {
                            ivResult.Value = param.Value;
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Maps a configured type name to the Modbus-over-HART data type code, case-insensitively:
        /// int16/uint16 give 2, int32/uint32 give 3, float gives 4, bool gives 1. Unknown names
        /// fall back to 2, as for 16-bit integers.
        /// </summary>
        private int GetDataTypeValue(string DataType)
        {
            int retval = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    retval = 2;
                    break;
                case "int32":
                case "uint32":
                    retval = 3;
                    break;
                case "float":
                    retval = 4;
                    break;
                case "bool":
                    retval = 1;
                    break;
                default: break;
            }
            return retval;
        }

        /// <summary>
        /// Converts a Modbus register value to the type named by the configured data type; signed
        /// types take the register's bits, so 0xFFFF is -1. Other names keep the 16-bit conversion.
        /// </summary>
        private object ConvertModbusValue(string DataType, object value)
        {
            switch (DataType.ToLower())
            {
                case "uint16":
                    return Convert.ToUInt16(value);
                case "int32":
                    return (int)Convert.ToInt64(value);
                case "uint32":
                    return Convert.ToUInt32(value);
                case "float":
                    return Convert.ToSingle(value);
                default:
                    return (short)Convert.ToInt32(value);
            }
        }
    }
}
