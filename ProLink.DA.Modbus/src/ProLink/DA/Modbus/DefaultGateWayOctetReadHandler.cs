/*
 * Turns one read request into a single read of four gateway octet items through the base
 * ReadHandler, then joins the four values into one dotted string. The status from that base read
 * is passed back unchanged, and the one result is named after the first requested item.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with Default Gateway for communicating to a 5XXX transmitter
    /// </summary>
    public class DefaultGateWayOctetReadHandler : ReadHandler
    {
        public DefaultGateWayOctetReadHandler(IModbusDataSource dataSource)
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

            // Only itemsToRead[0] is used: its name labels the result, and any further requested
            // items get no value.
            ItemValueResult defaultGateWay = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("DefaultGateWayOctet1"));
            workingItems.Add(new Item("DefaultGateWayOctet2"));
            workingItems.Add(new Item("DefaultGateWayOctet3"));
            workingItems.Add(new Item("DefaultGateWayOctet4"));

            var Status = base.Read(context, workingItems, out internalValues, out iMessage);

            // A null octet value becomes an empty segment, so values 10, null, 0, 1 join as
            // "10..0.1".
            defaultGateWay.Value = internalValues[0].Value?.ToString() + "." + internalValues[1].Value?.ToString() + "." + internalValues[2].Value?.ToString() + "." + internalValues[3].Value?.ToString();
            values.Add(defaultGateWay);

            return Status;
        }
    }
}
