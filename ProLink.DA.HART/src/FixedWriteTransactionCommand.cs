/*
 * Builds and sends a HART write command whose request layout comes from the command definition's
 * Request tags. Each parameter is filled from one of four places: a fixed tag value, the write
 * request, the device cache, or a read of the device done first. Write walks the tags in order, so
 * the request keeps the definition's parameter order. Parameters that need a read are added empty
 * and are filled by name once a single base.Read of all of them succeeds. The reply layout comes
 * from the Reply tags, and cacheable values that were written are pushed into the cache only after
 * the command returns a zero status code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core.Util;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.HART
{
    #region FixedWriteTransactionCommand

    public class FixedWriteTransactionCommand : HartCommand
    {
        #region Fields

        /// <summary>
        /// Name of the request parameter whose value is always taken from the tag definition, even
        /// when the tag's Value is null and the caller supplies a value.
        /// </summary>
        private readonly string TRANSACTION_COMMAND_NUMBER_PARAM = "TransactionCommandNumber";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedWriteTransactionCommand"/> class.
        /// </summary>
        public FixedWriteTransactionCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedWriteTransactionCommand"/> class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public FixedWriteTransactionCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the read status when the read fails, otherwise the ExecuteCommand status; a
        /// result is produced for each item in itemsToWrite, including names that the definition
        /// does not use.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            // Created lazily, so it stays null when nothing cacheable is written, and the cache
            // update after execution is then skipped.
            Dictionary<string, object> cacheServiceTransactionElements = null;

            StatusCode status = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            // Fresh collections on every call, so parameters from an earlier Write on this
            // instance are not carried over.
            Request.Parameters = new HartParameterCollection();
            Response.Parameters = new HartParameterCollection();

            // Collects parameters with no fixed, written or cached value; they are read from the
            // device in one call before the command is sent.
            ItemCollection readCollection = new ItemCollection();

            // Cacheable parameters (such as Write Transaction command id) are excluded sometimes.
            // Assume for now that the tag parameters collection has exactly the parameters to be sent down.
            foreach (HartParameterTag param in this._tag.Request)
            {
                // If this is the TransactionCommandNumber parameter or its value is fixed, then directly use the value.
                if (param.Name == TRANSACTION_COMMAND_NUMBER_PARAM || param.Value != null)
                {
                    HartParameter hp = new HartParameter(param.Name, param.Length, param.DataType, param.Value);
                    this.Request.Parameters.Add(hp);

                    continue;
                }

                object paramValue = null;

                // If the parameter is specified in the write request, then use its values.
                if (itemsToWrite.Contains(param.Name))
                {
                    // The written value may be null; the parameter is then still added to the
                    // request, but it carries no value and is not cached.
                    paramValue = itemsToWrite[param.Name].Value;

                    #region Cache Service Handling

                    // If the parameter is cacheable, then store its value in the device's internal cache.
                    if (param.IsCacheable && paramValue != null)
                    {
                        if (cacheServiceTransactionElements == null)
                        {
                            cacheServiceTransactionElements = new Dictionary<string, object>();
                        }

                        // The key is the parameter name, so two cacheable request tags sharing a
                        // name would make Dictionary.Add throw ArgumentException.
                        cacheServiceTransactionElements.Add(param.Name, paramValue);
                    }

                    #endregion

                    #region Modbus Override EXPERIMENTAL

                    // For tags flagged for Modbus over HART, the value is also sent as a separate
                    // base.Write with three items: a type code from GetDataTypeValue, the starting
                    // address held in the data item definition's Value, and the value itself. That
                    // write runs at high priority with its own context. Its item results are
                    // discarded, and its diagnostics replace the diagnosticInfo output of this
                    // call.
                    if (param != null && param.UseModbusOverHart)
                    {
                        DataItemDefinition did = Configuration.GetDataItemDefinition(param.Name);

                        if (did != null)
                        {
                            ItemResultCollection notused;
                            ItemValueCollection wvalues = new ItemValueCollection();
                            diagnosticInfo = new DiagnosticInfoCollection();

                            ItemValue item = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(did.DataType));
                            wvalues.Add(item);

                            item = new ItemValue("ModbusOverHartStartingAddress", did.Value);
                            wvalues.Add(item);

                            item = new ItemValue("ModbusDataValue", paramValue);
                            wvalues.Add(item);

                            base.Write(new OperationContext(IOPriority.High), wvalues, out notused, out diagnosticInfo);
                        }
                    }

                    #endregion
                }
                else if (param.IsCacheable)
                {
                    // Cacheable parameters that are not being written take their value from the
                    // device cache instead of a read; if that returns null, the parameter is sent
                    // without a value.
                    paramValue = this.GetIndexItemValue(param.Name);
                }
                else
                {
                    Item item = new Item(new ItemIdentifier(param.Name));
                    readCollection.Add(item);
                }

                // Added even when paramValue is null so that its position in the request is kept;
                // a queued read fills it in later by name.
                HartParameter p = new HartParameter(param.Name, param.Length, param.DataType);

                if (paramValue != null)
                {
                    p.Value = paramValue;
                }
                
                this.Request.Parameters.Add(p);
            }

            if (readCollection.Count > 0)
            {
                ItemValueResultCollection itemResultCollection = null;
                DiagnosticInfoCollection idic = null;
                status = base.Read(context, readCollection, out itemResultCollection, out idic);

                // If the read fails, the command is not executed and the read status is returned
                // for every item.
                if (StatusCode.IsGood(status))
                {
                    // Matching is by name only, so any request parameter whose name appears in the
                    // read results takes the value that was read.
                    foreach (HartParameter param in Request.Parameters.Where(x => itemResultCollection.Contains(x.Name)))
                    {
                        param.Value = itemResultCollection[param.Name].Value;
                    }
                }
                else
                {
                    foreach (ItemValue item in itemsToWrite)
                    {
                        ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                        result.StatusCode = status;

                        results.Add(result);
                    }

                    return status;
                }
            }

            // Reply parameters are created empty, in the order of the definition's Reply tags.
            foreach (HartParameterTag tag in this._tag.Reply)
            {
                HartParameter ip = new HartParameter(tag.Name, tag.Length, tag.DataType);
                Response.Parameters.Add(ip);
            }


            // Execute the command on the HART master.
            status = ExecuteCommand();

            // If the HART command was executed correctly then update the device cache.
            if (cacheServiceTransactionElements != null && status.Code == 0)
            {
                // Each key is a parameter name, and each value is exactly the one placed in the
                // request, so the cache mirrors what was sent.
                foreach (string key in cacheServiceTransactionElements.Keys)
                {
                    SetIndexItemValue(key, cacheServiceTransactionElements[key]);
                }
            }

            // There is no per-item status; every written item reports the status of the single
            // command.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                result.StatusCode = status;

                results.Add(result);
            }

            return status;
        }

        /// <summary>
        /// Maps a data item type name, ignoring case, to the code sent as ModbusOverHartDataType:
        /// int16 and uint16 give 2, int32 and uint32 give 3, float gives 4, and bool gives 1. Any
        /// other name falls back to 2. For example, "UInt32" lowers to "uint32" and returns 3.
        /// </summary>
        private int GetDataTypeValue(string DataType)
        {
            int dataType = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    {
                        dataType = 2;
                        break;
                    }
                case "int32":
                case "uint32":
                    {
                        dataType = 3;
                        break;
                    }
                case "float":
                    {
                        dataType = 4;
                        break;
                    }
                case "bool":
                    {
                        dataType = 1;
                        break;
                    }
            }

            return dataType;
        }

        #endregion
    }

    #endregion
}
