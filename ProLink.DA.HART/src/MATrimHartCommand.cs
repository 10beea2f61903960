namespace ProLink.DA.HART
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ProLink.Core;
    using ProLink.Core.Util;

    /// <summary>
    /// Represents the analog output trim command on lines 4-20 ma.
    /// This command is a write-only command.
    /// </summary>
    public class MATrimHartCommand : HartCommand
    {
        /// <summary>
        /// Create an instance.
        /// </summary>
        public MATrimHartCommand() { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="dataSource">Device which the command is part of.</param>
        /// <param name="tag">Configuration profile for this command.</param>
        /// <param name="config">Configuration profile for HART connectivity.</param>
        /// <param name="channel">Channel used for communication with a device.</param>
        public MATrimHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel) : base(dataSource, tag, config, channel) { }

        /// <summary>
        /// Write an 'Item' to a device object belonging to a given command.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemToWrite">'Item' to write.</param>
        /// <param name="result">Output parameter that contains the write results.</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            // Overwritten by the collection Write call below, so the single-item path reports
            // whatever the batch path returns.
            StatusCode status = StatusCode.Good;

            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection localDiagnosticInfo = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);

            // The single-item form wraps the item in a one-element batch so both overloads share
            // one request-building path.
            status = Write(context, itemsToWrite, out results, out localDiagnosticInfo);

            // An empty or null result collection leaves result null rather than throwing.
            if (results != null && results.Count > 0)
            {
                result = results[0];
            }

            if (localDiagnosticInfo != null && localDiagnosticInfo.Count > 0)
            {
                diagnosticInfo = localDiagnosticInfo[0];
            }

            return status;
        }

        /// <summary>
        /// Multiple write method belonging to the command object.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemsToWrite">List of 'Items' to write.</param>
        /// <param name="results">Output parameter that contains the write results.</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            // An empty collection is rejected here, so the loops below always see at least one
            // item.
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode _status = StatusCode.Good;

            results = new ItemResultCollection();
            diagnosticInfo = null;

            // Every item to write gets a result entry up front, named after the item, whether or
            // not its tag appears in the request.
            foreach (var itemToWrite in itemsToWrite)
            {
                ItemResult resultItem = new ItemResult(new ItemIdentifier(itemToWrite.Name));
                results.Add(resultItem);
            }
            ItemCollection itemsToRead = new ItemCollection();

            // Request parameters follow the order of the request tags, not the order of the
            // caller's items, so the frame layout stays fixed.
            foreach (HartParameterTag tag in _tag.Request)
            {
                ItemValue writeItem = null;
                if (itemsToWrite.Contains(tag.Name))
                {
                    writeItem = itemsToWrite[tag.Name];
                }
                else
                {
                    // Any request field the caller did not supply is queued for a device read, so
                    // the frame can be filled with the device's current value.
                    Item readItem = new Item(new ItemIdentifier(tag.Name));
                    itemsToRead.Add(readItem);
                }

                HartParameter param = new HartParameter(tag.Name, tag.Length, tag.DataType);
                if (writeItem != null)
                {
                    param.Value = writeItem.Value;
                }

                this.Request.Parameters.Add(param);
            }

            foreach (HartParameterTag tag in _tag.ExtendedRequest)
            {

                HartParameter param = new HartParameter(tag.Name, tag.Length, tag.DataType);
                param.Value = tag.Value;
                this.Request.Parameters.Add(param);
            }

            // The read runs only when at least one request field was missing; a read failure
            // leaves those parameters without values and the command still executes.
            if (itemsToRead.Count > 0)
            {
                ItemValueResultCollection resultsCollectionRead;

                DiagnosticInfoCollection diagnosticInfoLocal;

                var readStatus = this._device.Read(context, itemsToRead, out resultsCollectionRead, out diagnosticInfoLocal);
                if (StatusCode.IsGood(readStatus))
                {
                    /* Update the read parameters with latest value */
                    foreach (var param in this.Request.Parameters.Where((x) => resultsCollectionRead.Contains(x.Name)))
                    {
                        // Only parameters whose names came back in the read results are updated;
                        // caller-written values are not in itemsToRead and stay as given.
                        param.Value = resultsCollectionRead[param.Name].Value;
                    }
                }
            }

            // Reply parameters are declared before execution so the response can be parsed into
            // them.
            foreach (HartParameterTag tag in _tag.Reply)
            {
                HartParameter param = new HartParameter(tag.Name, tag.Length, tag.DataType);

                this.Response.Parameters.Add(param);
            }

            return ExecuteCommand();
        }
    }
}
