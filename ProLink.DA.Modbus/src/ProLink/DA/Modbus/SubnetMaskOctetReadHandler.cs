/*
 * Produces the subnet mask as a dotted string by reading the four subnet mask octet items in one
 * base ReadHandler call and joining them with dots. The single result carries the first requested
 * item's name, and the call returns the base read's status.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with Subnet Mask for communicating to a 5XXX transmitter
    /// </summary>
    public class SubnetMaskOctetReadHandler : ReadHandler
    {
        public SubnetMaskOctetReadHandler(IModbusDataSource dataSource)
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

            // Only the first requested item's name is used; the 0 is a placeholder until the
            // joined string is assigned.
            ItemValueResult subnetMask = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("SubnetMaskOctet1"));
            workingItems.Add(new Item("SubnetMaskOctet2"));
            workingItems.Add(new Item("SubnetMaskOctet3"));
            workingItems.Add(new Item("SubnetMaskOctet4"));

            var Status = base.Read(context, workingItems, out internalValues, out iMessage);
            
            subnetMask.Value = internalValues[0].Value?.ToString() + "." + internalValues[1].Value?.ToString() + "." + internalValues[2].Value?.ToString() + "." + internalValues[3].Value?.ToString();
            values.Add(subnetMask);

            return Status;
        }
    }
}
