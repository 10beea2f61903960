/*
 * Writes HART parameters by building one request from the command definition, running it once
 * through ExecuteCommand, and giving that status to every written item. The single-item Write
 * wraps its item in a collection and delegates to the collection overload. Each request parameter
 * takes its value from the caller, from an extended request item grouped under it, from a static
 * definition value, from the data source's index cache, or from a batched read done before
 * execution. Only after a zero status code are identity fields copied from the reply, when "Tag"
 * was written, and cacheable caller values stored in the index cache.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Util;
using NLog;

namespace ProLink.DA.HART
{
    public class SimpleWriteHartCommand : HartCommand
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public SimpleWriteHartCommand()
        {
        }
        
        public SimpleWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        { 
        }

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");


            StatusCode statusCode = StatusCode.Good;
            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfoResult = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);
            // Every path of the collection overload adds one result per written item, so
            // results[0] is the result for itemToWrite.
            statusCode = Write(context, itemsToWrite, out results, out diagnosticInfoResult);

            if (results != null && results.Count > 0)
            {
                result = results[0];
            }

            if (diagnosticInfoResult != null && diagnosticInfoResult.Count > 0)
            {
                diagnosticInfo = diagnosticInfoResult[0];
            }

            return statusCode;
        }
            
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;

            results = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            // Created only once a cacheable parameter gets a non-null caller value; the values are
            // written to the index cache only after the command succeeds.
            Dictionary<string, object> cachedValues = null;

            // 1. Load the value for each cacheable parameter from the 
            //    cache and refresh the non-cacheable values 
            ItemCollection itemsToRead = new ItemCollection();

            foreach (var paramTag in _tag.Request)
            {
                // Find the value to be used for this parameter, the 
                // value can come from 3 different sources in the 
                // order listed below:
                //     1. User input
                //     2. Static value in the definition file
                //     3. Value cached in the index from a prior operation
                object value = null;
                HartParameter param = null;

                if (itemsToWrite.Contains(paramTag.Name))
                {
                    // #1 User input is provided
                    value = itemsToWrite[paramTag.Name].Value;
                    // The caller's value is used even when the definition also has a static Value,
                    // so user input overrides it.
                    param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                    if (paramTag.IsCacheable && value != null)
                    {
                        if (cachedValues == null)
                        {
                            cachedValues = new Dictionary<string, object>();
                        }
                        // Dictionary.Add throws ArgumentException if two request definitions share
                        // this name and both receive a value.
                        cachedValues.Add(paramTag.Name, value);
                    }
                }
                else
                {
                    // Reset extended request status byte
                    HartParameterTag extendedParamTag = _tag.ExtendedRequest.Find(
                                                            delegate(HartParameterTag compareItem)
                                                            {
                                                                // An extended request parameter is tied to this
                                                                // request parameter when its Group equals the
                                                                // request parameter's Name.
                                                                return compareItem.Group == paramTag.Name;
                                                            }
                                                        );
                    if ((extendedParamTag != null) && (itemsToWrite.Contains(extendedParamTag.Name)))
                    {
                        // The extended item's value is sent as the whole group parameter under the
                        // group's name, and it is not cached even for a cacheable parameter.
                        value = itemsToWrite[extendedParamTag.Name].Value;
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                    }
                    else
                    {
                        // A static definition value is used before the cache, even for a cacheable
                        // parameter.
                        if (paramTag.Value != null)
                        {
                            // #2 Use statically defined value
                            param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType, paramTag.Value);
                        }
                        else
                        {
                            if (paramTag.IsCacheable)
                            {
                                // #3 Read value from cache
                                value = DataSource.GetIndexItemValue(paramTag.Name);
                                param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                            }
                            else
                            {
                                // Non-cacheable parameter; need to read the value
                                // via a separate transaction before executing the
                                // write flow
                                param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                                // The parameter is added now without a value and filled in after
                                // the batched read below, keeping its place in the request order.
                                Item item = new Item(new ItemIdentifier(paramTag.Name));
                                itemsToRead.Add(item);
                            }
                        }
                    }
                }
                
                if (value != null)
                {
                    // Special case: the DataSource does not like it when we send
                    // nulls to the setter
                    param.Value = value;
                }

                // Parameters are added in the order of _tag.Request, so the request layout follows
                // the definition and not the order of itemsToWrite.
                this.Request.Parameters.Add(param);
            }

            // Reading non-cacheable values happens in one batch before execution; on a bad status
            // the command is not executed and the read status is reported for each item.
            if (itemsToRead.Count > 0)
            {
                ItemValueResultCollection readResults;
                DiagnosticInfoCollection readDiagnostics;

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
                        // Only parameters returned by the read get a value; parameters whose
                        // values came from other sources keep theirs.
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
                // Reply parameters start without values; the identity update below reads them from
                // Response.Parameters after execution.
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                this.Response.Parameters.Add(param);
            }

            // 3. Execute the command
            status = ExecuteCommand();

            // Identity is refreshed only when the caller wrote "Tag" and the command returned code
            // 0.
            if (itemsToWrite.Contains("Tag") && status.Code == 0)
            {
                // Special update for CMD 11 read fields
                log.Info("Command 11 to connect via tag called.");

                ItemCollection readCmd11Items = new ItemCollection();
                readCmd11Items.AddItems(new string[] {"ManufacturerIDCode", "TransmitterSoftwareRevision", "DeviceTypeCode", "DeviceID" });

                foreach (Item item in readCmd11Items)
                {
                    HartParameter param = this.Response.Parameters.Find(item.Name);
                    if (param != null)
                    {
                        switch (item.Name)
                        {
                            case "ManufacturerIDCode":
                                // Convert.ToInt32 returns 0 for a null value and throws on a value
                                // it cannot convert.
                                DataSource.Identity.VendorCode = Convert.ToInt32(param.Value);
                                break;
                            case "TransmitterSoftwareRevision":
                                DataSource.Identity.SoftwareRevision = Convert.ToInt32(param.Value);
                                break;
                            case "DeviceTypeCode":
                                DataSource.Identity.DeviceTypeCode = Convert.ToInt32(param.Value);
                                break;
                            case "DeviceID":
                                DataSource.Identity.HARTID = Convert.ToInt32(param.Value);
                                break;
                        }
                    }
                }
            }

            // Committing cached values only after success means a failed command leaves the index
            // cache with its previous values.
            if (cachedValues != null && status.Code == 0)
            {
                foreach (var key in cachedValues.Keys)
                {
                    DataSource.SetIndexItemValue(key, cachedValues[key]);
                }
            }


            // Add write result
            foreach (ItemValue item in itemsToWrite)
            {
                // Items that matched no request parameter still get a result carrying the
                // command's status.
                var writeResult = new ItemResult(new ItemIdentifier(item.Name));

                // Add the result of hart command as the result of this write 
                writeResult.StatusCode = status;
                results.Add(writeResult);
            }

            return status;
        }
    }
}
