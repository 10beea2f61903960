/*
 * Answers one read request with 1 when any of four polled-variable slots holds the temperature
 * code and 0 otherwise. This happens only if at least one of four external-temperature enable
 * flags was read with a non-null value. Read sends eight items through the base Modbus read: one
 * enable flag, four slot codes and three more flags. TemperatureAssignedtoAnySlot then scans slots
 * A to D by position. The base read's status is returned unchanged.
 */
using System;
using System.Linq;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class TemperatureSourceExternalInputReadHandler : ReadHandler
    {
        public TemperatureSourceExternalInputReadHandler(IModbusDataSource dataSource)
            : base(dataSource) { }
            
            public override Core.StatusCode Read(Core.OperationContext context, Core.ItemCollection itemsToRead, out Core.ItemValueResultCollection values, out Core.DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection newDiagnosticInfoCollection = null;
            
            ItemCollection itemCollection = new ItemCollection();
            
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new Core.DiagnosticInfoCollection();
            // Only the first requested item is answered, so itemsToRead must not be empty. The
            // seeded 0 is kept when none of the enable flags was read.
            values.Add(new ItemValueResult(itemsToRead[0].Name, 0));
            
            itemCollection.Add(new Item("EnableExternalTemperatureforGasCalc")); //0
            itemCollection.Add(new Item("PolledVariableCode1"));
            itemCollection.Add(new Item("PolledVariableCode2"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code4"));
            // Indexes 5 to 7 hold the remaining flags after the slots at 1 to 4. The slot lookups
            // therefore use the same indexes as the single-flag handlers, and new items must go
            // after index 7.
            itemCollection.Add(new Item("EnableExternalTempModulusComp")); //5
            itemCollection.Add(new Item("EnableUseExternalTempForCalcs"));
            itemCollection.Add(new Item("EnableExternalTempVisc"));


            // In the test that follows, && binds tighter than ||, so each name check pairs with
            // its own null check, and one readable flag out of the four is enough to proceed.
            StatusCode statusCode = base.Read(context, itemCollection, out newResultCollection, out newDiagnosticInfoCollection);

            //If any enable flag was read, return whether temperature is assigned to a slot
            if (newResultCollection.Contains("EnableExternalTemperatureforGasCalc") && newResultCollection[0].Value != null 
                ||  newResultCollection.Contains("EnableExternalTempModulusComp") && newResultCollection[5].Value != null 
                ||  newResultCollection.Contains("EnableUseExternalTempForCalcs") && newResultCollection[6].Value != null 
                ||  newResultCollection.Contains("EnableExternalTempVisc") && newResultCollection[7].Value != null )
            {
                    // Flag values are not inspected, only whether they were read, so a flag
                    // reading false still leads to the slot check and the 2 code used by the
                    // single-flag handlers never appears here.
                    bool TempAssigned = TemperatureAssignedtoAnySlot(newResultCollection);
                    values[0].Value = TempAssigned ? 1 : 0;
            }
            
            return statusCode;
        }
        /// <summary>
        /// Compares value to 55 for all slots. 55 is code for Meter Temperature
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // A slot result that is absent or null leaves its flag false, so it cannot produce a
            // match.
            bool Tempisvalue0 = false;
            bool Tempisvalue1 = false;
            bool Tempisvalue2 = false;
            bool Tempisvalue3 = false;
            
            //0 = 55 Slot A TemperatureIsAssigned 
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null)
            {
                // Each slot code is converted to int and compared with
                // PollingVariableTypes.TempOut; a value Convert.ToInt32 cannot convert throws out
                // of Read.
                Tempisvalue0 = Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.TempOut;
            }
            //1 = 55 Slot B TemperatureIsAssigned 
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null)
            {
                Tempisvalue1 = Convert.ToInt32(newResultCollection[2].Value) == (int)PollingVariableTypes.TempOut;
            }
            //2 = 55 Slot C TemperatureIsAssigned 
            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[3].Value != null)
            {
                Tempisvalue2 = Convert.ToInt32(newResultCollection[3].Value) == (int)PollingVariableTypes.TempOut;
            }
            //3 = 55 Slot D TemperatureIsAssigned 
            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[4].Value != null)
            {
                Tempisvalue3 = Convert.ToInt32(newResultCollection[4].Value) == (int)PollingVariableTypes.TempOut;
            }

            // Returns true when at least one of slots A to D matched, and false otherwise.
            if (Tempisvalue0 || Tempisvalue1 || Tempisvalue2 || Tempisvalue3)
            {
                return true;
            }

            return false;
        }     
    }
}
