namespace ProLink.DA.HART
{
    using System;
    using ProLink.Core;
    using ProLink.Core.Util;
    using ProLink.DA.Modbus;

    /// <summary>
    /// Represents the command that reports the name of the Modbus data item
    /// used for reads over HART.
    /// </summary>
    public class ModbusOverHartReadCommand : HartCommand
    {
        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="dataSource">Device which the command is part of.</param>
        /// <param name="tag">Configuration profile for this command.</param>
        /// <param name="config">Configuration profile for HART connectivity.</param>
        /// <param name="channel">Channel used for communication with a device.</param>
        public ModbusOverHartReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // The cast yields null when the data source is not a HART data source; the code shown
            // here never reads this field.
            _device = dataSource as HartDataSource;
        }

        /// <summary>
        /// Reads an item object or multiple item objects belonging to a 
        /// specific command in a device.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemsToRead">List of item objects to read.</param>
        /// <param name="values">List of 'ItemValueResult' objects that contains the response from the device.</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            // Status zero is returned whether or not the requested name was found.
            StatusCode _status = new StatusCode(0u);

            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Only the item ModbusDataItemName is answered; any other requested name produces no
            // value and no diagnostic entry.
            if (itemsToRead.Contains("ModbusDataItemName"))
            {
                // The value returned is the definition's name, taken from configuration, not a
                // value read from the device.
                DataItemDefinition tag = this.Configuration.GetDataItemDefinition("ModbusDataItemName");
                ItemValueResult resultValue = new ItemValueResult(new ItemIdentifier("ModbusDataItemName"));
                resultValue.Value = tag.Name;
                // An empty diagnostic entry is added alongside each value so the two collections
                // stay index-aligned.
                diagnosticInfo.Add(new ProLink.Core.DiagnosticInfo());
                values.Add(resultValue);
            }
            return _status;
        }

        /// <summary>
        /// Writes an item object to a specific command object in a device.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemToWrite">An item object to write.</param>
        /// <param name="result">Result of the write operation.</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode _status = StatusCode.Good;

            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection localDiagnosticInfo = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);

            // The single-item form delegates to the batch overload and unpacks the first result
            // and diagnostic.
            _status = Write(context, itemsToWrite, out results, out localDiagnosticInfo);

            if (results != null && results.Count > 0)
            {
                result = results[0];
            }

            if (localDiagnosticInfo != null && localDiagnosticInfo.Count > 0)
            {
                diagnosticInfo = localDiagnosticInfo[0];
            }

            return _status;
        }

        /// <summary>
        /// Writes multiple item objects to specific command in a device.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemsToWrite">Collections item objects to write to the device.</param>
        /// <param name="results">Output parameter that contains the result of the write operation.</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // The batch write sends nothing to the device; it only validates its arguments and
            // returns empty results with Good status.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode _status = StatusCode.Good;

            results = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
       
            return _status;
        }
    }
}
