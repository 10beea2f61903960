namespace ProLink.DA.HART
{
    using ProLink.Core;
    using ProLink.Core.Util;

    /// <summary>
    /// Implements the HART commands which do not have a
    /// need to read data from device and needs to return a
    /// true or false value in the result tag.
    /// </summary>
    public class NoParamHartCommand : HartCommand
    {
        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="dataSource">Device which the command is part of.</param>
        /// <param name="tag">Configuration profile for this command.</param>
        /// <param name="config">Configuration profile for HART connectivity.</param>
        /// <param name="channel">Channel used for communication with a device.</param>
        public NoParamHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel) { }

        /// <summary>
        /// Reads a group of item objects from a command in a device.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemsToRead">Collection of 'Item' objects to read from a device.</param>
        /// <param name="values">Output parameter that contains read result.</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode _status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // The command runs once for the whole batch, whatever names are requested.
            _status = ExecuteCommand();

            // Every requested item gets the same value: the response status on success, otherwise
            // false.
            foreach (Item itemToRead in itemsToRead)
            {
                ItemValueResult resultValue = new ItemValueResult();

                resultValue.Name = itemToRead.Name;
                if (StatusCode.IsGood(_status))
                {
                    resultValue.Value = CommandResponseStatusCode;
                }
                else
                {
                    resultValue.Value = false;
                }
                values.Add(resultValue);
            }

            return _status;
        }
    }
}
