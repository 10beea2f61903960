/*
 * Finds the first of the four polled-variable slots that holds the code 177 and reports its index.
 * Read reads the four slot codes through the base ReadHandler as one transaction and lets
 * MassFlowAssignedtoAnySlot scan them in slot order. It stores the answer, from 0 to 3 or -1 when
 * no slot matches, under the first requested item's name. Read returns the base status but not the
 * base diagnostics.
 */
using System;

using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class VolumePollingSlotReadHandler : ReadHandler
    {
         public VolumePollingSlotReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection transaction = new ItemCollection();
            ItemValueResultCollection newResults = null;
            DiagnosticInfoCollection newDiagnosticInfo = null;

            values = new ItemValueResultCollection();
            // This collection is returned empty in every case, because base.Read's diagnostics are
            // kept local.
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The answer is named after itemsToRead[0] only, so the caller must supply at least
            // one item.
            ItemValueResult valueResult = new ItemValueResult(itemsToRead[0].Name);

            // Adding the names in slot order is what maps slots 1 to 4 onto the returned indexes 0
            // to 3.
            transaction.Add(new Item("PolledVariableCode1"));
            transaction.Add(new Item("PolledVariableCode2"));
            transaction.Add(new Item("DEN_PolledVariable_Code3"));
            transaction.Add(new Item("DEN_PolledVariable_Code4"));

            // The slot index is computed even when this status reports a failure; null values
            // simply never match.
            StatusCode resultStatus = base.Read(context, transaction, out newResults, out newDiagnosticInfo);

            int result = MassFlowAssignedtoAnySlot(newResults);
            valueResult.Value = result;

            values.Add(valueResult);

            return resultStatus;
        }

        private int MassFlowAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // Slots are tested in order and the first hit returns, so codes 0, 0, 177, 177 give 2.
            // The value is read by position after a name check, and Convert.ToInt32 rounds a
            // fractional value first.
            if(newResultCollection.Contains("PolledVariableCode1")
                && (newResultCollection[0].Value!=null)
                && (Convert.ToInt32(newResultCollection[0].Value)==177))
            {
                return 0;
            }
            
            if(newResultCollection.Contains("PolledVariableCode2")
                    && (newResultCollection[1].Value!=null)
                    && (Convert.ToInt32(newResultCollection[1].Value)==177))
            {
                return 1;
            }
            if(newResultCollection.Contains("DEN_PolledVariable_Code3")
                    && (newResultCollection[2].Value!=null)
                    && (Convert.ToInt32(newResultCollection[2].Value)==177))
            {
                return 2;
            }
            
            if(newResultCollection.Contains("DEN_PolledVariable_Code4")
                    && (newResultCollection[3].Value!=null)
                    && (Convert.ToInt32(newResultCollection[3].Value)==177))
            {
                return 3;
            }

            // A result of -1 means no slot holds 177, which includes the case where every value is
            // missing or null.
            return -1;
        }
    }
}
