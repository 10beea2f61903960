using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Fills the request parameters from the data item definitions and executes the HART command.
    /// </summary>
    public class SetReadCommand : HartCommand
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public SetReadCommand()
            : base()
        {
            // Only the default constructor builds the request and response parameter collections
            // here; the parameterized constructor leaves them to the base class.
            Request.Parameters = GetWriteParameterCollection();
            Response.Parameters = GetReadParameterCollection();

        }

        /// <summary>
        /// Parameterized ctor
        /// </summary>
        /// <param name="dataSource">The specific device of interest</param>
        /// <param name="tag">Item tag to read/write</param>
        /// <param name="config">Device configuration object</param>
        /// <param name="channel">Device communications interface</param>
        public SetReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Request that the data source (device) perform a read of the specified collection of items.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">Service results for each read.</param>
        /// <param name="diagnosticInfo">Detailed diagnostic information if any errors occur.</param>
        /// <returns>
        /// Status code describing the overall success of the operation.
        /// </returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Each request parameter whose name matches a configuration definition takes that
            // definition's current value before the command runs. Parameters with no matching
            // definition keep the value they already had.
            foreach (HartParameter reqParameter in Request.Parameters)
            {
                DataItemDefinition Definition = Configuration.GetDataItemDefinition(reqParameter.Name);
                if (Definition != null)
                {
                    reqParameter.Value = Definition.Value;
                }
            }
           //Manage the command execution here...
            return ExecuteCommand();
        } // End of read method.
    }//End of class
}//End of Namespace
