using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Util;
using System;

namespace ProLink.DA.HART
{
    /// <summary>
    /// HART write carried inside a transaction command: the command number parameter is fixed from
    /// the definition, and the rest is filled from input, the index cache or a pre-read.
    /// </summary>
    public class SimpleWriteTransactionCommand : HartCommand
    {
        private readonly string TRANSACTION_COMMAND_NUMBER_PARAM = "TransactionCommandNumber";
        
        public SimpleWriteTransactionCommand()
        {
        }

        public SimpleWriteTransactionCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        { 
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;

            results = new ItemResultCollection();
            diagnosticInfo = null;
            Dictionary<string, object> cachedValues = null;

            // The parameter collections are rebuilt on each call so that a reused instance does
            // not append to the previous request.
            this.Request.Parameters = new HartParameterCollection();
			this.Response.Parameters = new HartParameterCollection();

            // Load the value for each cacheable parameter from the 
            // cache and refresh the non-cacheable values 
            ItemCollection itemsToRead = new ItemCollection();

            foreach (var paramTag in _tag.Request)
            {
                // The transaction command number always takes the definition value, even when the
                // caller supplies an item with the same name.
                if (paramTag.Name == TRANSACTION_COMMAND_NUMBER_PARAM)
                {
                    // Special case for transaction command request 
                    // parameter that has it's value defined at runtime
                    HartParameter commandParam = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType, paramTag.Value);
                    this.Request.Parameters.Add(commandParam);
                    continue;
                }

                // Find the value to be used for this parameter, the 
                // value can come from 2 different sources in the 
                // order listed below:
                //     1. Request parameter
                //     2. Cache
                object value = null;

                // CACHED TAG VS FORM TAGS
                // -----------------------
                // There are two ways that a HART parameter's value can be 
                // exposed to the UI:
                //    - It can be defined as a form tag
                //    - It can be cached via SetIndexItemValue
                //
                // If a tag has both a form tag and is cached version, the value
                // defined by the form tag takes precedence
                //

                if (itemsToWrite.Contains(paramTag.Name))
                {
                    // Values defined by form tags
                    value = itemsToWrite[paramTag.Name].Value;

                    if (paramTag.IsCacheable && value != null)
                    {
                        if (cachedValues == null)
                        {
                            cachedValues = new Dictionary<string, object>();
                        }
                        // This throws on a duplicate definition name, as in the plain write
                        // command.
                        cachedValues.Add(paramTag.Name, value);
                    }
                }
                else 
                {
                    if (paramTag.IsCacheable)
                    {
                        // A cacheable parameter with nothing cached is sent without a value.
                        value = DataSource.GetIndexItemValue(paramTag.Name);
                    }
                    else
                    {
                        // Non-cacheable parameter; need to read the value
                        // via a separate transaction before executing the
                        // write flow
                        Item item = new Item(new ItemIdentifier(paramTag.Name));
                        itemsToRead.Add(item);
                    }
                }

                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                if (value != null)
                {
                    // Special case: the DataSource does not like it when we send
                    // nulls to the setter
                    param.Value = value;
                }

                // embedded parameter X should be overwritten if it is supplied by itemsToWrite
                this.Request.Parameters.Add(param);
            }

            if (itemsToRead.Count > 0)
            {
                ItemValueResultCollection readResults;
                DiagnosticInfoCollection readDiagnostics;
                // On a bad read status the command is not executed and the read status is
                // reported for each item.
                status = DataSource.Read(context, itemsToRead, out readResults, out readDiagnostics);
                if (!StatusCode.IsGood(status))
                {
                    foreach (ItemValue item in itemsToWrite)
                    {
                        var readFailResult = new ItemResult(new ItemIdentifier(item.Name));
                        readFailResult.StatusCode = status;
                        results.Add(readFailResult);
                    }
                    return status;
                }
                if (StatusCode.IsGood(status))
                {
                    foreach (var param in this.Request.Parameters)
                    {
                        if (readResults.Contains(param.Name))
                        {
                            param.Value = readResults[param.Name].Value;
                        }
                    }
                }
            }

            // 2. Create the reply content
            foreach (var paramTag in _tag.Reply)
            {
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                this.Response.Parameters.Add(param);
            }

            // 3. Execute the command
            status = ExecuteCommand();

            // The cache is updated only after a successful command, keeping it consistent with
            // what the device accepted.
            if (cachedValues != null && status.Code == 0)
            {
                foreach (var key in cachedValues.Keys)
                {
                    DataSource.SetIndexItemValue(key, cachedValues[key]);
                }
            }

            foreach (ItemValue item in itemsToWrite)
            {
                var writeResult = new ItemResult(new ItemIdentifier(item.Name));

                // Add the result of hart command as the result of this write
                writeResult.StatusCode = status;
                results.Add(writeResult);
            }

            return status;
        }

    }
}
