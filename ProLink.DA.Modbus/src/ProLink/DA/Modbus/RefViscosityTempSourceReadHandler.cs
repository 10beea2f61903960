/*
 * Answers one read request with a derived code for the viscosity external-temperature setting: 2
 * when its enable flag reads false, 1 when it reads true and a polled-variable slot holds the
 * temperature code, and 0 otherwise. Read sends a fixed five-item request through the base Modbus
 * read and checks the flag by position. When the flag is true, TemperatureAssignedtoAnySlot scans
 * the four slot results. The status from the base read is passed back unchanged.
 */
using System;
using System.Linq;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class RefViscosityTempSourceReadHandler : ReadHandler
    {
        public RefViscosityTempSourceReadHandler(IModbusDataSource dataSource)
            : base(dataSource) { }
            
            public override Core.StatusCode Read(Core.OperationContext context, Core.ItemCollection itemsToRead, out Core.ItemValueResultCollection values, out Core.DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection newDiagnosticInfoCollection = null;
            
            ItemCollection itemCollection = new ItemCollection();
            
            // One result is produced, named after the first requested item, so an empty
            // itemsToRead cannot be served and extra items get no result. The initial 0 remains
            // when the enable flag is missing or null.
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new Core.DiagnosticInfoCollection();
            values.Add(new ItemValueResult(itemsToRead[0].Name, 0));
            
            // Position matters: 0 is the viscosity enable flag and 1 to 4 are slots A to D,
            // matching the fixed indexes used below and in TemperatureAssignedtoAnySlot.
            itemCollection.Add(new Item("EnableExternalTempVisc"));
            itemCollection.Add(new Item("PolledVariableCode1"));
            itemCollection.Add(new Item("PolledVariableCode2"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code4"));


            // The diagnostics from this call are not merged into the collection handed back to the
            // caller.
            StatusCode statusCode = base.Read(context, itemCollection, out newResultCollection, out newDiagnosticInfoCollection);

            //If Enable is false (0) then return 2, otherwise return whether temperature is assigned to a slot
            if (newResultCollection.Contains("EnableExternalTempVisc") && newResultCollection[0].Value != null)
            {
                // Any nonzero raw value counts as true. For example, a raw 0 yields 2, and a raw 1
                // with slot A holding the temperature code yields 1.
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
            // Slots that were not read or came back null leave their flag false, so they never
            // count as a match.
            bool Tempisvalue0 = false;
            bool Tempisvalue1 = false;
            bool Tempisvalue2 = false;
            bool Tempisvalue3 = false;
            
             //0 = 55 Slot A TemperatureIsAssigned 
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null)
            {
                // Slot codes are compared as ints against PollingVariableTypes.TempOut; a value
                // that cannot be converted makes Convert.ToInt32 throw.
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

            // The result is true if at least one of the four slots matched.
            if (Tempisvalue0 || Tempisvalue1 || Tempisvalue2 || Tempisvalue3)
            {
                return true;
            }

            return false;
        }
    }
}
