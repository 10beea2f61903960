/*
 * Resolves requested item names to Modbus register values by sending them as HART commands. Read
 * looks up each name among the ExtendedReply parameters. It splits that parameter's stored value
 * into a data type and a Modbus address. It then hands both to Write, which sends the request
 * built from the Request and Reply tags through ExecuteCommand. After each Write, the item
 * "ModbusDataValue" is read back through ax and returned under the requested name. The two methods
 * share the inherited Request and Response parameter collections, so Write relies on Read having
 * staged the target items first.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System;
using System.Linq;

namespace ProLink.DA.HART
{
    public class ReadModbusItemsOverHartCommand : HartCommand
    {
        static readonly Logger log = LogManager.GetCurrentClassLogger();

        public ReadModbusItemsOverHartCommand()
        {
        }

        public ReadModbusItemsOverHartCommand(IDataSource dataSource
            , HartCommandDefinition tag
            , HartConfiguration config
            , IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Builds a request from the Request tags and expected reply slots from the Reply tags,
        /// then runs one HART transaction. Its status is the status of ExecuteCommand.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode result = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            // One result per written item, in input order; no per-item status is set here.
            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                ItemResult itemResult = new ItemResult(new ItemIdentifier(itemToWrite.Name));
                results.Add(itemResult);
            }

            ItemCollection requestedItems = new ItemCollection();

            // Setup our request parameters
            foreach (HartParameterTag paramTag in _tag.Request)
            {
                ItemValue itemToWrite = null;
                HartParameter parameter = null;

                // Only tags whose name appears in itemsToWrite get a parameter and its written
                // value; for any other tag, parameter stays null and that null entry is still
                // added in tag order.
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    itemToWrite = itemsToWrite[paramTag.Name];
                    parameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                }

                if (itemToWrite != null)
                {
                    parameter.Value = itemToWrite.Value;
                }

                Request.Parameters.Add(parameter);
            }

            // Setup the response parameter expectations
            foreach (HartParameterTag rspTag in _tag.Reply)
            {
                // Reply slots start with no value and are filled by the transaction.
                HartParameter parameter = new HartParameter(rspTag.Name, rspTag.Length, rspTag.DataType);
                Response.Parameters.Add(parameter);
            }

            try
            {
                result = ExecuteCommand();
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown, so the caller still sees the failure.
                log.Error<Exception>("Exception Captured", e);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Items with no matching ExtendedReply parameter are left out of values. Each matched item
        /// does its own Write, and result is overwritten each time. The returned status is
        /// therefore the last item's Write status, or StatusCode(0) when nothing matched.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = new StatusCode(0);
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Setup our request parameters
            foreach (HartParameterTag paramTag in _tag.ExtendedReply)
            {
                // These parameters carry the stored tag Value, which the loop below treats as a
                // string of named properties.
                HartParameter parameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType, paramTag.Value);
                Request.Parameters.Add(parameter);
            }

            foreach(string itemName in itemsToRead.Select(x => x.Name))
            {
                HartParameter param = Request.Parameters.Find(itemName);

                if (param != null)
                {
                    // Expects the keys "DataType" and "ModbusAddress"; their values go both into
                    // the configuration definitions and into the items written.
                    NamedProperties modbusParam = NamedProperties.Split((string)param.Value);

                    ItemValueCollection target = new ItemValueCollection();

                    // Set the DataType value
                    DataItemDefinition dataType = Configuration.GetDataItemDefinition("ModbusHartDataType");
                    dataType.Value = modbusParam.GetValueAsString("DataType");
                    DataItemDefinition startAddress = Configuration.GetDataItemDefinition("ModbusStartingAddress");
                    startAddress.Value = modbusParam.GetValueAsString("ModbusAddress");

                    ItemValue modbusDefinition = new ItemValue(new ItemIdentifier("ModbusHartDataType"));
                    modbusDefinition.Value = dataType.Value;

                    target.Add(modbusDefinition);

                    modbusDefinition = new ItemValue(new ItemIdentifier("ModbusStartingAddress"));
                    modbusDefinition.Value = startAddress.Value;

                    target.Add(modbusDefinition);

                    ItemResultCollection writeResults;

                    // Write replaces diagnosticInfo with its own output, so after any matched item
                    // the collection created above is no longer returned.
                    result = Write(context, target, out writeResults, out diagnosticInfo);
                    
                    ItemValueResult modbusValue;
                    DiagnosticInfo diag;

                    // The value is read only after the Write above has sent the type and address
                    // for this item.
                    ax.Read(context, new Item("ModbusDataValue"), out modbusValue, out diag);

                    ItemValueResult final = new ItemValueResult(new ItemIdentifier(itemName));
                    // The result takes the requested item's name, not "ModbusDataValue".
                    final.Value = modbusValue.Value;

                    values.Add(final);
                }                
            }

            return result;
        }
    }
}
