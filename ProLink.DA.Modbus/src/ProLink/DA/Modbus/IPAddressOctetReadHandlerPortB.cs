/*
 * Returns the Port B IP address as one string by reading the four Port B octet items through the
 * base ReadHandler and joining them with dots. One result comes back, named after itemsToRead[0],
 * together with the status of that read.
 */
using ProLink.Core;
using System.IO.Ports;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with IP Address for communicating to a 5XXX transmitter
    /// </summary>
    public class IPAddressOctetReadHandlerPortB : ReadHandler
    {
        public IPAddressOctetReadHandlerPortB(IModbusDataSource dataSource)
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

            // Any items in itemsToRead past the first are ignored; the placeholder 0 is
            // overwritten after the read.
            ItemValueResult ipAddress = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("IPAddressPortBOctet1"));
            workingItems.Add(new Item("IPAddressPortBOctet2"));
            workingItems.Add(new Item("IPAddressPortBOctet3"));
            workingItems.Add(new Item("IPAddressPortBOctet4"));

            var Status = base.Read(context, workingItems, out internalValues, out iMessage);

            ipAddress.Value = internalValues[0].Value?.ToString() + "." + internalValues[1].Value?.ToString() + "." + internalValues[2].Value?.ToString() + "." + internalValues[3].Value?.ToString();
            values.Add(ipAddress);

            return Status;
        }
    }
}
