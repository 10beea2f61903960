/*
 * Answers any read with one item named DeviceCommunicationStatus, whose value is the data source's
 * communication status, and always returns Good.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class DeviceCommunicationStatusHandler : ReadHandler
    {

        public DeviceCommunicationStatusHandler(IModbusDataSource dataSource)
            : base(dataSource)
        { }

        public override StatusCode Read(OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The name is fixed and itemsToRead is never looked at, so the caller gets exactly one
            // result however many items it asks for, and the diagnostics stay empty.
            var itemValueResult = new ItemValueResult
                                      {
                                          Name = "DeviceCommunicationStatus",
                                          Value = this.m_DataSource.GetCommunicationStatus(),
                                          StatusCode = (uint) StatusCode.GoodValue
                                      };

            values.Add(itemValueResult);

            return StatusCode.Good;
        }
    }
}
