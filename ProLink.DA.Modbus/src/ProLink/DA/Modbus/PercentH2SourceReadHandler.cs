/*
 * Returns 1 or 0 to show whether the code 182 sits in any of the four polled-variable slots. Read
 * requests the four slot codes from the base ReadHandler in one transaction, and
 * H2AssignedtoAnySlot compares each code with 182. The result is stored under the first requested
 * item's name. Read returns the status from the base read but not the diagnostics from it.
 */
using System;

using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class PercentH2SourceReadHandler : ReadHandler
    {
         public PercentH2SourceReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection transaction = new ItemCollection();
            ItemValueResultCollection newResults = null;
            DiagnosticInfoCollection newDiagnosticInfo = null;

            values = new ItemValueResultCollection();
            // The diagnostics gathered by base.Read are discarded, so this collection is always
            // returned empty.
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The result takes the first requested item's name; further items are ignored, and at
            // least one is required.
            ItemValueResult valueResult = new ItemValueResult(itemsToRead[0].Name);

            // The transaction order places slot 1 at result index 0 through slot 4 at index 3, as
            // H2AssignedtoAnySlot expects.
            transaction.Add(new Item("PolledVariableCode1"));
            transaction.Add(new Item("PolledVariableCode2"));
            transaction.Add(new Item("DEN_PolledVariable_Code3"));
            transaction.Add(new Item("DEN_PolledVariable_Code4"));

            // The status is returned without being checked; if a slot fails to read, its null
            // value just fails the comparison.
            StatusCode resultStatus = base.Read(context, transaction, out newResults, out newDiagnosticInfo);

             // For example, slot codes 0, 0, 0, 182 give 1, and four nulls give 0.
             if (!H2AssignedtoAnySlot(newResults))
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

        private bool H2AssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // A slot that is missing or null leaves its flag false.
            bool c1 = false;
            bool c2 = false;
            bool c3 = false;
            bool c4 = false;
            // Contains checks the name while the index picks the value, so results must stay in
            // transaction order. Convert.ToInt32 rounds fractions, so 181.6 becomes 182 and
            // matches.
            if(newResultCollection.Contains("PolledVariableCode1")
                && (newResultCollection[0].Value!=null))
            {
                c1 = Convert.ToInt32(newResultCollection[0].Value) ==182;
            }

            if(newResultCollection.Contains("PolledVariableCode2")
                    && (newResultCollection[1].Value!=null))
            {
                c2 = Convert.ToInt32(newResultCollection[1].Value) == 182;
            }
            if(newResultCollection.Contains("DEN_PolledVariable_Code3")
                    && (newResultCollection[2].Value!=null))
            {
                c3 = Convert.ToInt32(newResultCollection[2].Value) == 182;
            }
            
            if(newResultCollection.Contains("DEN_PolledVariable_Code4")
                    && (newResultCollection[3].Value!=null))
            {
                c4 = Convert.ToInt32(newResultCollection[3].Value) == 182;
            }
            // True as soon as any one of the four slots matched.
            if (c1 || c2 || c3 || c4)
            {
                return true;
            }
            return false;
        }
    }
}
