/*
 * Reads the four IP address octet items in one base ReadHandler call and returns them as a single
 * dotted-quad string. The result is named after the first requested item and is returned with the
 * status that base read produced.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with IP Address for communicating to a 5XXX transmitter
    /// </summary>
    public class IPAddressOctetReadHandler : ReadHandler
    {
        public IPAddressOctetReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection workingItems = new ItemCollection();
            values = new ItemValueResultCollection();
            ItemValueResultCollection internalValues = null;
            DiagnosticInfoCollection iMessage = null;
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            ItemValueResult ipAddress = new ItemValueResult(itemsToRead[0].Name, 0);

            // The order of these four items sets the order of the octets in the result:
            // internalValues[0] becomes the leftmost part.
            workingItems.Add(new Item("IPAddressOctet1"));
            workingItems.Add(new Item("IPAddressOctet2"));
            workingItems.Add(new Item("IPAddressOctet3"));
            workingItems.Add(new Item("IPAddressOctet4"));

            var Status = base.Read(context, workingItems, out internalValues, out iMessage);

            ipAddress.Value = internalValues[0].Value?.ToString() + "." + internalValues[1].Value?.ToString() + "." + internalValues[2].Value?.ToString() + "." + internalValues[3].Value?.ToString();
            values.Add(ipAddress);

            return Status;
        }
    }
}
