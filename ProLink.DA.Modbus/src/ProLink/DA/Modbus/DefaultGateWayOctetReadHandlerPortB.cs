/*
 * Builds the Port B default gateway as one dotted string. The four Port B octet items are read in
 * one base ReadHandler call and joined in octet order 1 to 4. The caller gets a single result
 * under the first requested item's name, plus the base read's status.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with Default Gateway for communicating to a 5XXX transmitter
    /// </summary>
    public class DefaultGateWayOctetReadHandlerPortB : ReadHandler
    {
        public DefaultGateWayOctetReadHandlerPortB(IModbusDataSource dataSource)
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

            // The 0 given here is replaced by the joined string further down; only the first
            // requested item's name is kept.
            ItemValueResult defaultGateWay = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("DefaultGateWayPortBOctet1"));
            workingItems.Add(new Item("DefaultGateWayPortBOctet2"));
            workingItems.Add(new Item("DefaultGateWayPortBOctet3"));
            workingItems.Add(new Item("DefaultGateWayPortBOctet4"));

            var Status = base.Read(context, workingItems, out internalValues, out iMessage);

            defaultGateWay.Value = internalValues[0].Value?.ToString() + "." + internalValues[1].Value?.ToString() + "." + internalValues[2].Value?.ToString() + "." + internalValues[3].Value?.ToString();
            values.Add(defaultGateWay);

            return Status;
        }
    }
}
