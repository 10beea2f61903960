/*
 * Reports 1 when any of the four polled-variable slots carries the code 183 and 0 otherwise. Read
 * builds a four-item transaction of slot codes and sends it through the base ReadHandler. It then
 * gives the results to COAssignedtoAnySlot and wraps the answer in one value named after the first
 * requested item. The base read's status is returned as is, but its diagnostic details are not.
 */
using System;

using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class PercentCOSourceReadHandler : ReadHandler
    {
         public PercentCOSourceReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection transaction = new ItemCollection();
            ItemValueResultCollection newResults = null;
            DiagnosticInfoCollection newDiagnosticInfo = null;

            values = new ItemValueResultCollection();
            // The diagnostics from base.Read stay local, so the caller's collection is always
            // empty.
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Only itemsToRead[0] is consulted, so at least one item must be supplied.
            ItemValueResult valueResult = new ItemValueResult(itemsToRead[0].Name);

            // These names are added in slot order because COAssignedtoAnySlot reads the values
            // back at indexes 0 to 3.
            transaction.Add(new Item("PolledVariableCode1"));
            transaction.Add(new Item("PolledVariableCode2"));
            transaction.Add(new Item("DEN_PolledVariable_Code3"));
            transaction.Add(new Item("DEN_PolledVariable_Code4"));

            // The value is derived even when this status reports a failure; null slot values are
            // then treated as non-matching.
            StatusCode resultStatus = base.Read(context, transaction, out newResults, out newDiagnosticInfo);

            // For example, slot codes 12, 183, 0, 0 give 1, and codes that are all different from
            // 183 give 0.
            if (!COAssignedtoAnySlot(newResults))
            {
                valueResult.Value = 0; 
            }
            else
            {
                valueResult.Value = 1; 
            } 

            values.Add(valueResult);

            return resultStatus;
        }

        private bool COAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // The flags start false, which is the answer for any slot that is absent or null.
            bool c1 = false;
            bool c2 = false;
            bool c3 = false;
            bool c4 = false;
            // Presence is checked by name but the value is read by position, which assumes the
            // results keep transaction order. Convert.ToInt32 throws on a value it cannot convert.
            if(newResultCollection.Contains("PolledVariableCode1")
                && (newResultCollection[0].Value!=null))
            {
                c1 = Convert.ToInt32(newResultCollection[0].Value) ==183;
            }
            if(newResultCollection.Contains("PolledVariableCode2")
                    && (newResultCollection[1].Value!=null))
            {
                c2 = Convert.ToInt32(newResultCollection[1].Value) == 183;
            }
            if(newResultCollection.Contains("DEN_PolledVariable_Code3")
                    && (newResultCollection[2].Value!=null))
            {
                c3 = Convert.ToInt32(newResultCollection[2].Value) == 183;
            }
            if(newResultCollection.Contains("DEN_PolledVariable_Code4")
                    && (newResultCollection[3].Value!=null))
            {
                c4 = Convert.ToInt32(newResultCollection[3].Value) == 183;
            }
            // One true flag among the four is enough for the check to pass.
            if (c1 || c2 || c3 || c4)
            {
                return true;
            }
            return false;
        }
    }
}
