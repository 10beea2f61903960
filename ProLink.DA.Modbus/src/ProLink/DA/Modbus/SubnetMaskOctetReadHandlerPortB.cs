/*
 * Reads the four Port B subnet mask octet items through the base ReadHandler and returns them as
 * one dot-joined string. The string is named after the first item in itemsToRead, and the base
 * read's status is the return value.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with Subnet Mask for communicating to a 5XXX transmitter
    /// </summary>
    public class SubnetMaskOctetReadHandlerPortB : ReadHandler
    {
        public SubnetMaskOctetReadHandlerPortB(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection workingItems = new ItemCollection();
            values = new ItemValueResultCollection();
            ItemValueResultCollection internalValues = null;
            DiagnosticInfoCollection localMessage = null;
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Only the first requested item's name is taken; the 0 placeholder is replaced below.
            ItemValueResult subnetMask = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("SubnetMaskPortBOctet1"));
            workingItems.Add(new Item("SubnetMaskPortBOctet2"));
            workingItems.Add(new Item("SubnetMaskPortBOctet3"));
            workingItems.Add(new Item("SubnetMaskPortBOctet4"));

            var Status = base.Read(context, workingItems, out internalValues, out localMessage);

            subnetMask.Value = internalValues[0].Value?.ToString() + "." + internalValues[1].Value?.ToString() + "." + internalValues[2].Value?.ToString() + "." + internalValues[3].Value?.ToString();
            values.Add(subnetMask);

            return Status;
        }
    }
}
