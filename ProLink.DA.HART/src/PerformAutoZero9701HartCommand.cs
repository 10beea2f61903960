namespace ProLink.DA.HART
{
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.Core.Util;

    /// <summary>
    /// This class performs the auto zero on the device.
    /// This command is a write-only command.
    /// </summary>
    public class PerformAutoZero9701HartCommand : HartCommand
    {
        /// <summary>
        /// Create an instance.
        /// </summary>
        public PerformAutoZero9701HartCommand() { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="dataSource">Device which the command is part of.</param>
        /// <param name="tag">Configuration profile for this command.</param>
        /// <param name="config">Configuration profile for HART connectivity.</param>
        /// <param name="channel">Channel used for communication with a device.</param>
        public PerformAutoZero9701HartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel) { }

        /// <summary>
        /// Writes an item to a command object in the device.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemsToWrite">Collection of items to write.</param>
        /// <param name="results">Output parameter to contains the write results</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode _status = StatusCode.Good;

            results = new ItemResultCollection();
            diagnosticInfo = null;

            if (itemsToWrite.Count > 0)
            {
                // Only the presence of an item matters; its value is not used, so writing true or
                // false both start the zero.
                ItemValue itemToWrite = itemsToWrite[0];
                // The command is looked up by name in configuration and executed; a missing entry
                // there fails at this call.
                _status = this.Configuration.GetCommandByName("PerformAutoZero9701HartCommand").ExecuteCommand();
            }
            return _status;
        }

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

            StatusCode status = StatusCode.Good;

            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection localDiagnosticInfo = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);

            // The single-item form delegates to the batch overload and unpacks the first result
            // and diagnostic.
            status = Write(context, itemsToWrite, out results, out localDiagnosticInfo);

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
    }
}
