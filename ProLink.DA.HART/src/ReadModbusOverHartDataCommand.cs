using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// This is a stub command.  NO COMMUNICATION
    /// Returns the data item definition's Value property.
    /// </summary>
    public class ReadModbusOverHartDataCommand : HartCommand
    {
        /// <summary>
        /// Initializes a new instance of the ReadModbusOverHartDataCommand class.
        /// </summary>
        public ReadModbusOverHartDataCommand()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ReadModbusOverHartDataCommand class.
        /// </summary>
        /// <param name="dataSource">The specific device of interest</param>
        /// <param name="tag">Item tag to read/write</param>
        /// <param name="config">Device configuration object</param>
        /// <param name="channel">Device communications interface</param>
        public ReadModbusOverHartDataCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Reads the specified OPC context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            //Get list of item to read
            IEnumerable<string> itemNames = itemsToRead.Select(x => x.Name);

            //loop through the items needed to be fetached.
            foreach (string itemName in itemNames)
            {
                // This is a stub. It never talks to the device and returns whatever Value the
                // configuration definition currently holds, such as a value stored by
                // WriteModbusOverHartDataCommand.
                DataItemDefinition item = Configuration.GetDataItemDefinition(itemName);
                // Names with no configuration definition are left out of values, so values can be
                // shorter than itemsToRead.
                if (item != null)
                {
                    ItemValueResult result = new ItemValueResult(new ItemIdentifier(itemName)) { Value = item.Value };
                    values.Add(result);
                }//end of if loop for item not null
            }//end of foreach for itemNames
            // The status is always Good, even when no item matched.
            return status;
        }//End of read method
    }//End of class
}//End of Namespace
