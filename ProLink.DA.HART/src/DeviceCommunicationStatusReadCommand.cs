/*
 * Answers a read with the data source's communication status and sends nothing to the device:
 * whatever items are asked for, it returns one result named DeviceCommunicationStatus with Good
 * status.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class DeviceCommunicationStatusReadCommand : HartCommand
    {
        public DeviceCommunicationStatusReadCommand()
        {
        }

        public DeviceCommunicationStatusReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #region IReadOperation Members

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();

            diagnosticInfo = new DiagnosticInfoCollection();

            // The contents of itemsToRead are used only for the non-empty check. The single result
            // always carries this fixed name, and diagnosticInfo comes back as an empty
            // collection.
            ItemValueResult writeCommStatus = new ItemValueResult();
            writeCommStatus.Name = "DeviceCommunicationStatus";
            writeCommStatus.Value = DataSource.GetCommunicationStatus();
            writeCommStatus.StatusCode = StatusCode.Good;
            values.Add(writeCommStatus);

            return StatusCode.Good;
        }

        #endregion
    }
}
