/*
 * Sets its single result to 1 when any of the four polled-variable slots holds the code 181, and
 * to 0 otherwise. Read fetches the four slot codes through the base ReadHandler in one transaction
 * and passes them to N2AssignedtoAnySlot. The result value is named after the first requested
 * item. The base read's status comes back unchanged, while its diagnostics are not forwarded.
 */
using System;

using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class PercentN2SourceReadHandler : ReadHandler
    {
         public PercentN2SourceReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection transaction = new ItemCollection();
            ItemValueResultCollection newResults = null;
            DiagnosticInfoCollection newDiagnosticInfo = null;

            values = new ItemValueResultCollection();
            // Diagnostics from base.Read are not forwarded, so the caller always gets this empty
            // collection.
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Only the first requested item supplies a name, so callers must pass a non-empty
            // collection.
            ItemValueResult valueResult = new ItemValueResult(itemsToRead[0].Name);

            // The order of these four names fixes the result positions that N2AssignedtoAnySlot
            // reads as 0 to 3.
            transaction.Add(new Item("PolledVariableCode1"));
            transaction.Add(new Item("PolledVariableCode2"));
            transaction.Add(new Item("DEN_PolledVariable_Code3"));
            transaction.Add(new Item("DEN_PolledVariable_Code4"));

            // The comparison runs regardless of this status, so a failed read shows up only as
            // null, non-matching values.
            StatusCode resultStatus = base.Read(context, transaction, out newResults, out newDiagnosticInfo);

            // For example, codes 181, 181, 0, 0 give 1; how many slots match makes no difference.
            if (!N2AssignedtoAnySlot(newResults))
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

        private bool N2AssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // Every flag starts false and stays false for a slot that is absent or null.
            bool c1 = false;
            bool c2 = false;
            bool c3 = false;
            bool c4 = false;
            // The name is checked with Contains and the value is fetched by index, so the results
            // must follow transaction order. A non-numeric value makes Convert.ToInt32 throw.
            if(newResultCollection.Contains("PolledVariableCode1")
                && (newResultCollection[0].Value!=null))
            {
                c1 = Convert.ToInt32(newResultCollection[0].Value) == 181;
            }
            if(newResultCollection.Contains("PolledVariableCode2")
                    && (newResultCollection[1].Value!=null))
            {
                c2 = Convert.ToInt32(newResultCollection[1].Value) == 181;
            }
            if(newResultCollection.Contains("DEN_PolledVariable_Code3")
                    && (newResultCollection[2].Value!=null))
            {
                c3 = Convert.ToInt32(newResultCollection[2].Value) == 181;
            }
            if(newResultCollection.Contains("DEN_PolledVariable_Code4")
                    && (newResultCollection[3].Value!=null))
            {
                c4 = Convert.ToInt32(newResultCollection[3].Value) == 181;
            }
            // Any single match among the four flags gives true.
            if (c1 || c2 || c3 || c4)
            {
                return true;
            }
            return false;
        }
    }
}
