/*
 * Answers whether any of the four polled-variable slots holds the code 176, as a value of 0 or 1.
 * Read uses the name of the first requested item for its answer and reads the four slot codes
 * through the base ReadHandler in one transaction. It then passes the results to
 * CO2AssignedtoAnySlot. Unlike the polling-slot handlers, which report where the code sits, this
 * one reports only whether it appears. The base read's status is returned as is.
 */
using System;

using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class CO2SourceReadHandler : ReadHandler
    {
         public CO2SourceReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection transaction = new ItemCollection();
            ItemValueResultCollection newResults = null;
            DiagnosticInfoCollection newDiagnosticInfo = null;

            values = new ItemValueResultCollection();
            // Diagnostics from base.Read are dropped, so this collection always goes back to the
            // caller empty.
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Only the first requested item is used, so itemsToRead must hold at least one entry.
            ItemValueResult valueResult = new ItemValueResult(itemsToRead[0].Name);

            // The order of these names sets the result indexes 0 to 3 that CO2AssignedtoAnySlot
            // reads by position.
            transaction.Add(new Item("PolledVariableCode1"));
            transaction.Add(new Item("PolledVariableCode2"));
            transaction.Add(new Item("DEN_PolledVariable_Code3"));
            transaction.Add(new Item("DEN_PolledVariable_Code4"));

            // The value is computed whatever this status is; the status is only handed back to the
            // caller.
            StatusCode resultStatus = base.Read(context, transaction, out newResults, out newDiagnosticInfo);

            // True maps to 1 and false maps to 0; for example, slot codes 0, 0, 176, 0 give 1.
            if (!CO2AssignedtoAnySlot(newResults))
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

        private bool CO2AssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // Each flag stays false when its slot is absent or null, so an unreadable slot counts
            // as not holding the code.
            bool c1 = false;
            bool c2 = false;
            bool c3 = false;
            bool c4 = false;
            // The name is tested with Contains but the value is taken by index, which relies on
            // the results keeping transaction order. A non-numeric value would make
            // Convert.ToInt32 throw.
            if(newResultCollection.Contains("PolledVariableCode1")
                && (newResultCollection[0].Value!=null))
            {
                c1 = Convert.ToInt32(newResultCollection[0].Value) ==176;
            }
            if(newResultCollection.Contains("PolledVariableCode2")
                    && (newResultCollection[1].Value!=null))
            {
                c2 = Convert.ToInt32(newResultCollection[1].Value) == 176;
            }
            if(newResultCollection.Contains("DEN_PolledVariable_Code3")
                    && (newResultCollection[2].Value!=null))
            {
                c3 = Convert.ToInt32(newResultCollection[2].Value) == 176;
            }
            if(newResultCollection.Contains("DEN_PolledVariable_Code4")
                    && (newResultCollection[3].Value!=null))
            {
                c4 = Convert.ToInt32(newResultCollection[3].Value) == 176;
            }
            // All four slots are evaluated before the flags are combined, and a single match is
            // enough to return true.
            if (c1 || c2 || c3 || c4)
            {
                return true;
            }
            return false;
        }
    }
}
