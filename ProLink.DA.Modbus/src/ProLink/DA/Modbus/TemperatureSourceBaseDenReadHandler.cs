/*
 * Answers one read request with a derived code for the gas-calculation external-temperature
 * setting: 2 when its enable flag reads false, 1 when it reads true and a polled-variable slot
 * holds the temperature code, and 0 otherwise. Read requests the flag and four slot codes through
 * the base Modbus read and checks the flag by position. TemperatureAssignedtoAnySlot then scans
 * the slots. The base read's status is returned as is.
 */
using System;
using System.Linq;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class TemperatureSourceBaseDenReadHandler : ReadHandler
    {
        public TemperatureSourceBaseDenReadHandler(IModbusDataSource dataSource)
            : base(dataSource) { }
            
            public override Core.StatusCode Read(Core.OperationContext context, Core.ItemCollection itemsToRead, out Core.ItemValueResultCollection values, out Core.DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection newDiagnosticInfoCollection = null;
            
            ItemCollection itemCollection = new ItemCollection();
            
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new Core.DiagnosticInfoCollection();
            // The answer is named after the first requested item only, so itemsToRead needs at
            // least one entry. The 0 placed here is kept when the enable flag is absent or null,
            // the same value as an enabled flag with no matching slot.
            values.Add(new ItemValueResult(itemsToRead[0].Name, 0));
            
            // Index 0 holds the flag and indexes 1 to 4 hold slots A to D; the lookups below
            // depend on this order.
            itemCollection.Add(new Item("EnableExternalTemperatureforGasCalc")); //0
            itemCollection.Add(new Item("PolledVariableCode1"));
            itemCollection.Add(new Item("PolledVariableCode2"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code4"));


            // Diagnostics from the base read are dropped, so the caller's collection stays empty.
            StatusCode statusCode = base.Read(context, itemCollection, out newResultCollection, out newDiagnosticInfoCollection);

            //If Enable is false (0) then return 2, otherwise return whether temperature is assigned to a slot
            if (newResultCollection.Contains("EnableExternalTemperatureforGasCalc") && newResultCollection[0].Value!=null)
            {
                // A nonzero raw flag converts to true. For example, flag 1 with slot B matching
                // gives 1, while flag 0 gives 2 without the slots being examined.
                if (!Convert.ToBoolean(newResultCollection[0].Value))
                {
                    values[0].Value = 2;
                }
                else
                {
                    bool TempAssigned = TemperatureAssignedtoAnySlot(newResultCollection);
                    values[0].Value = TempAssigned ? 1 : 0;

                }
            }
            
            return statusCode;
        }
        /// <summary>
        /// Compares value to 55 for all slots. 55 is code for Meter Temperature
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // A slot that is missing from the results or null leaves its flag false instead of
            // raising an error.
            bool Tempisvalue0 = false;
            bool Tempisvalue1 = false;
            bool Tempisvalue2 = false;
            bool Tempisvalue3 = false;
            
           //0 = 55 Slot A TemperatureIsAssigned 
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null)
            {
                // These comparisons use DenPolledVariablesType.TempOut, not the
                // PollingVariableTypes.TempOut used by the other handlers, so a match depends on
                // that enum's value.
                Tempisvalue0 = Convert.ToInt32(newResultCollection[1].Value) == (int)DenPolledVariablesType.TempOut;
            }
            //1 = 55 Slot B TemperatureIsAssigned 
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null)
            {
                Tempisvalue1 = Convert.ToInt32(newResultCollection[2].Value) == (int)DenPolledVariablesType.TempOut;
            }
            //2 = 55 Slot C TemperatureIsAssigned 
            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[3].Value != null)
            {
                Tempisvalue2 = Convert.ToInt32(newResultCollection[3].Value) == (int)DenPolledVariablesType.TempOut;
            }
            //3 = 55 Slot D TemperatureIsAssigned 
            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[4].Value != null)
            {
                Tempisvalue3 = Convert.ToInt32(newResultCollection[4].Value) == (int)DenPolledVariablesType.TempOut;
            }
            // Every slot has been checked by this point; any single match makes the result true.
            if (Tempisvalue0 || Tempisvalue1 || Tempisvalue2 || Tempisvalue3)
            {
                return true;
            }
            
            return false;
        }   
    }
}
