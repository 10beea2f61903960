/*
 * Provides a HART command type whose Read checks its arguments and then returns Bad with empty
 * value and diagnostic collections. It builds no request and does not run the command.
 */
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class SetReadTransHartCommand : HartCommand
    {
        public SetReadTransHartCommand()
        {
                       
        }

        public SetReadTransHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            
        }

        #region IDataAccess Implementations

        /// <summary>
        /// Only the Guard calls run before the Bad status is returned. Nothing is ever added to
        /// values or diagnosticInfo.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode resultStatus = StatusCode.Bad;
            
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            return resultStatus;
        }

        #endregion        
    }
}
