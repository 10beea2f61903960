namespace ProLink.DA.HART
{
    using ProLink.Core;
    using ProLink.Core.Util;

    /// <summary>
    /// Encapsulates the command for HART reading of the number code
    /// for the analog output that is used to set the variables related
    /// to device control.
    /// </summary>
    public class AnalogOutNumCodeHartCommand : HartCommand
    {
        /// <summary>
        /// Create an instance.
        /// </summary>
        public AnalogOutNumCodeHartCommand() { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="dataSource">Device which the command is part of.</param>
        /// <param name="tag">Configuration profile for this command.</param>
        /// <param name="config">Configuration profile for HART connectivity.</param>
        /// <param name="channel">Channel used for communication with a device.</param>
        public AnalogOutNumCodeHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel) : base(dataSource, tag, config, channel) { }

        /// <summary>
        /// Method to read a device object belonging to a command.
        /// </summary>
        /// <param name="context">Transaction details.</param>
        /// <param name="itemsToRead">'Items' to read from a device object.</param>
        /// <param name="values">Response from the device.</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null;
            // The value is named AnalogOutNumCode whatever names are requested, and the device is
            // never queried.
            ItemValueResult value = new ItemValueResult();
            value.Name = "AnalogOutNumCode";
            // Always reports two, with Good status.
            value.Value = 2;
            values.Add(value);

            return StatusCode.Good;
        }
    }
}
