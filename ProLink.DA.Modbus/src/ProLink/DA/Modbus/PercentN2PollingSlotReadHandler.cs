/*
 * Returns, as one integer, the zero-based index of the polled variable slot whose code is 181, or
 * -1 when no slot uses it. Read loads all four slot codes through the base ReadHandler in one
 * call, and MassFlowAssignedtoAnySlot checks them from slot 0 to slot 3, stopping at the first
 * match.
 */
using System.Linq;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Class that reads N2 polling slot.
    /// </summary>
    public class PercentN2PollingSlotReadHandler : ReadHandler
    {
        /// <summary>
        /// Construcor for class. 
        /// </summary>
        /// <param name="dataSource">IModbusDataSource</param>
        public PercentN2PollingSlotReadHandler(IModbusDataSource dataSource) : base(dataSource)
        {
            
        }
        /// <summary>
        /// Function to read N2 Polling Slot.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection tempItems = new ItemCollection();
            ItemValueResultCollection tempResultCollection = null;
            DiagnosticInfoCollection tempDiagnosticInfoCollection = null;
            StatusCode tempStatusCode;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The single answer is named after the first requested item.
            ItemValueResult result = new ItemValueResult(itemsToRead[0].Name);

            // The scan below reads values by index, so these four names must keep exactly this
            // order.
            tempItems.Add(new Item("PolledVariableCode1"));
            tempItems.Add(new Item("PolledVariableCode2"));
            tempItems.Add(new Item("DEN_PolledVariable_Code3"));
            tempItems.Add(new Item("DEN_PolledVariable_Code4"));


            tempStatusCode = base.Read(context, tempItems, out tempResultCollection, out tempDiagnosticInfoCollection);

            // The index is reported even when some slot reads failed, alongside the status of the
            // batch read.
            int defaultN2Variable = MassFlowAssignedtoAnySlot(tempResultCollection);

            result.Value = defaultN2Variable;
            values.Add(result);

            return tempStatusCode;
        }
        /// <summary>
        /// Function to determine the polling slot.
        /// </summary>
        private int MassFlowAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // First match wins: codes 181, 181, 0 and 0 give 0, not 1. A slot with a null value,
            // or with its name missing from the results, is skipped.
            if (newResultCollection.Contains("PolledVariableCode1") && ((newResultCollection[0].Value != null) && System.Convert.ToInt32(newResultCollection[0].Value) == 181))
            {
                return 0;
            }
            if ((newResultCollection.Contains("PolledVariableCode2")) && (newResultCollection[1].Value != null && 
                System.Convert.ToInt32(newResultCollection[1].Value) == 181))
            {
                return 1;
            }
            if ((newResultCollection.Contains("DEN_PolledVariable_Code3")) && (newResultCollection[2].Value != null &&
                System.Convert.ToInt32(newResultCollection[2].Value) == 181))
            {
                return 2;
            }
            if ((newResultCollection.Contains("DEN_PolledVariable_Code4")) && (newResultCollection[3].Value != null &&
                System.Convert.ToInt32(newResultCollection[3].Value) == 181))
            {
                return 3;
            }
            // Reached when no readable slot equals 181.
            return -1;
        }
    }
}
