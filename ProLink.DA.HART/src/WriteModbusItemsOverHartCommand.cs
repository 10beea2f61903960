using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// This is the command to write modbus items over hart on writable items.
    /// </summary>
    public class WriteModbusItemsOverHartCommand : HartCommand
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public WriteModbusItemsOverHartCommand()
            : base()
        {

        }

        /// <summary>
        /// Parameterized ctor
        /// </summary>
        /// <param name="dataSource">The specific device of interest</param>
        /// <param name="tag">Item tag to read/write</param>
        /// <param name="config">Device configuration object</param>
        /// <param name="channel">Device communications interface</param>
        public WriteModbusItemsOverHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // The request parameters come from the write parameter collection; Write looks each
            // incoming item name up there, and items with no matching parameter are skipped
            // without adding a result.
            Request.Parameters = GetWriteParameterCollection();
        }

        /// <summary>
        /// Request that the data source (device) perform a write to the specified group of items.
        /// </summary>
        /// <param name="context">Context used to describe the write operation.</param>
        /// <param name="itemsToWrite">The collection of items to be written.</param>
        /// <param name="results">Service results for each write.</param>
        /// <param name="diagnosticInfo">Detailed diagnostic information if any errors occur.</param>
        /// <returns>Status code describing the overall success of the operation.</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            // Each item is written by first pointing the shared configuration at its Modbus data
            // type and address, then writing ModbusDataValue through the data source. The three
            // steps must stay in this order.
            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                //Fetch the request parameter
                HartParameter reqParameter = Request.Parameters.Find(itemToWrite.Name);
                // Items that have no request parameter add no entry to results, so results can
                // hold fewer entries than itemsToWrite.
                if(reqParameter != null)
                {
                    //Split the HART Tag to Parameter collections
                    NamedProperties namedProperties = NamedProperties.Split((string)reqParameter.Value);

                    //Generate the modbus Data Type & Address.
                    Configuration.GetDataItemDefinition("ModbusHartDataType").Value = namedProperties.GetValueAsString("DataType");
                    // These two definitions are shared configuration state. Each loop pass
                    // overwrites them, so they describe only the item being written at that
                    // moment.
                    Configuration.GetDataItemDefinition("ModbusStartingAddress").Value = namedProperties.GetValueAsString("ModbusAddress");

                    //Create the write request...
                    ItemResult resultItem = null;
                    DiagnosticInfo diagnosticInfo2 = null;

                    //Perform the actual write over Hart
                    status = _dataSource.Write(context, new ItemValue("ModbusDataValue", itemToWrite.Value), out resultItem, out diagnosticInfo2);
                    // status is overwritten on every pass, so the returned code reflects only the
                    // last write that was attempted.
                    results.Add(resultItem);
                }
            }
                return status;
        }

        /// <summary>
        /// Read the specified item collection
        /// </summary>
        /// <param name="context">the context</param>
        /// <param name="itemsToRead">the items to read</param>
        /// <param name="values">the values to return</param>
        /// <param name="diagnosticInfo">diagnostic information</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = new StatusCode(0);
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            //Store the Hart Tag information into the Parameter collection
            foreach (HartParameterTag paramTag in _tag.ExtendedReply)
            {
                // Every extended reply tag is appended to the request parameters on each call, so
                // the Find below matches a tag by its name and reads its DataType and
                // ModbusAddress properties.
                HartParameter parameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType, paramTag.Value);
                Request.Parameters.Add(parameter);
            }

            //Fetch the Root parameters
            //Get list of item to read
            IEnumerable<string> paramNames = itemsToRead.Select(x => x.Name);
            //loop through the parameters needed to be fetached.
            foreach (string paramName in paramNames)
            {
                HartParameter rootParameter = Request.Parameters.Find(paramName);
                if (rootParameter != null)
                {
                    //Split the HART Tag value to Parameter collections
                    NamedProperties namedProperties = NamedProperties.Split((string)rootParameter.Value);

                    ItemValueCollection itemsToRead2 = new ItemValueCollection();

                    DataItemDefinition Modbus_DataType = Configuration.GetDataItemDefinition("ModbusHartDataType");
                    Modbus_DataType.Value = namedProperties.GetValueAsString("DataType");

                    DataItemDefinition Modbus_Address = Configuration.GetDataItemDefinition("ModbusStartingAddress");
                    Modbus_Address.Value = namedProperties.GetValueAsString("ModbusAddress");
                    
                    itemsToRead2.Add(new ItemValue(new ItemIdentifier("ModbusHartDataType")) { Value = Modbus_DataType.Value });
                    itemsToRead2.Add(new ItemValue(new ItemIdentifier("ModbusStartingAddress")) { Value = Modbus_Address.Value });

                    //Set the modbus parameters.
                    ItemResultCollection results1 = null;
                    // This calls this class's own Write with the data type and address items
                    // before ModbusDataValue is read, so the read below uses the address
                    // configured here.
                    status = Write(context, itemsToRead2, out results1, out diagnosticInfo);

                    //Read the modbus over hart value.
                    ItemValueResult resultItem1 = null;
                    DiagnosticInfo diagnosticInfo1 = null;
                    // The status of this read replaces the status from the preceding Write.
                    status = _dataSource.Read(context, new Item("ModbusDataValue"), out resultItem1, out diagnosticInfo1);

                    //Capture the value.
                    if (resultItem1 != null)
                    {
                        ItemValueResult result = new ItemValueResult(new ItemIdentifier(paramName)) { Value = resultItem1.Value };
                        values.Add(result);
                    }
                }//end of if loop for parameter not null
            }//end of foreach for paramNames
            return status;
        }//End of read method

    }//End of Class
}//End of Namespace
