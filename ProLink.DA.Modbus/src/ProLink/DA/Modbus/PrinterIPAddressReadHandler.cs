/*
 * Reads the four printer IP address octet items together through the base ReadHandler and joins
 * them into one dotted string. The string is returned under the first requested item's name, with
 * the base read's status.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with IP Address for communicating to a 5XXX transmitter
    /// </summary>
    public class PrinterIPAddressReadHandler : ReadHandler
    {
        public PrinterIPAddressReadHandler(IModbusDataSource dataSource)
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

            // Requested items after the first are ignored; the 0 is only a starting value.
            ItemValueResult ipAddress = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("PrinterIPAddrOctet1"));
            workingItems.Add(new Item("PrinterIPAddrOctet2"));
            workingItems.Add(new Item("PrinterIPAddrOctet3"));
            workingItems.Add(new Item("PrinterIPAddrOctet4"));

            var Status = base.Read(context, workingItems, out internalValues, out iMessage);

            ipAddress.Value = internalValues[0].Value?.ToString() + "." + internalValues[1].Value?.ToString() + "." + internalValues[2].Value?.ToString() + "." + internalValues[3].Value?.ToString();
            values.Add(ipAddress);

            return Status;
        }
    }
}
