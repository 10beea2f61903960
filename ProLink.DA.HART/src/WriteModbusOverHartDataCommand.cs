using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// This is a stub command.  NO COMMUNICATION
    /// Stores the written value in the data item definition's Value property.
    /// </summary>
    public class WriteModbusOverHartDataCommand : HartCommand
    {
        /// <summary>
        /// Initializes a new instance of the WriteModbusOverHartDataCommand class.
        /// </summary>
        public WriteModbusOverHartDataCommand()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the WriteModbusOverHartDataCommand class.
        /// </summary>
        /// <param name="dataSource">The specific device of interest</param>
        /// <param name="tag">Item tag to read/write</param>
        /// <param name="config">Device configuration object</param>
        /// <param name="channel">Device communications interface</param>
        public WriteModbusOverHartDataCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            Request.Parameters = GetWriteParameterCollection();
        }

        /// <summary>
        /// Writes the specified OPC context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                // This is a stub. The value is only stored in the configuration definition, and
                // nothing is sent to the device.
                DataItemDefinition item = Configuration.GetDataItemDefinition(itemToWrite.Name);
                // Unknown names produce no result entry.
                if (item != null)
                {
                    ItemResult result = new ItemResult(new ProLink.Core.Item(item.Name), 0);
                    object data;
                    // The value is converted to the definition's native type and then stored as a
                    // string. If the conversion fails, the stored value is left unchanged and the
                    // item is marked Bad.
                    if (SystemLanguageConvertor.ConvertValueToNativeType(item, itemToWrite.Value, out data))
                    { item.Value = System.Convert.ToString(data); }
                    else
                    {
                        // Once an item fails, the overall status stays Bad, because later
                        // successes never reset it.
                        status = StatusCode.Bad;
                        result.StatusCode = status;
                    }
                    results.Add(result);
                } //end item != null
            } //end foreach ItemValue
            return status;
        } //End of Write method

        /// <summary>
        /// Writes the specified itemToWrite by using the ModbusOverHart DataItems ic CommandRegistry.
        /// </summary>
        /// <param name="context">First Parameter in DataSource.Write Method</param>
        /// <param name="itemToWrite">Second Parameter in DataSource.Write Method</param>
        /// <param name="result">Third Parameter in DataSource.Write Method</param>
        /// <param name="diagnosticInfo">Fourth Parameter in DataSource.Write Method</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(itemToWrite);
            StatusCode statusCode = StatusCode.Good;
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfo1 = new DiagnosticInfoCollection();
            // This delegates to the collection overload and passes back its status and result.
            statusCode = Write(context, itemsToWrite, out results, out diagnosticInfo1);
            foreach (ItemResult itemResult in results)
                result = itemResult;
            return statusCode;
        }
    }//End of class
}//End of namespace
