/*
 * Answers one read request with a derived code: 2 when the modulus-compensation enable flag reads
 * false, 1 when it reads true and any of four polled-variable slots holds the temperature code,
 * and 0 otherwise. Read builds a fixed five-item request and passes it to the base Modbus read. It
 * then checks the enable flag by position and hands the slot results to
 * TemperatureAssignedtoAnySlot. The base read's status is returned unchanged, whatever value is
 * produced.
 */
using System;
using System.Linq;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class LineTemperatureSourceReadHandler : ReadHandler
    {
        public LineTemperatureSourceReadHandler(IModbusDataSource dataSource)
            : base(dataSource){}
            
            public override Core.StatusCode Read(Core.OperationContext context, Core.ItemCollection itemsToRead, out Core.ItemValueResultCollection values, out Core.DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection newDiagnosticInfoCollection = null;
            
            ItemCollection itemCollection = new ItemCollection();
            
            // Only the first requested item gets a result, so itemsToRead must hold at least one
            // item and any further items are ignored. The seeded 0 stays when the enable flag is
            // absent or null.
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new Core.DiagnosticInfoCollection();
            values.Add(new ItemValueResult(itemsToRead[0].Name, 0));
            
            // The add order fixes the positions read later: index 0 is the enable flag and indexes
            // 1 to 4 are slots A to D, so reordering or inserting items shifts every lookup.
            itemCollection.Add(new Item("EnableExternalTempModulusComp")); //0
            itemCollection.Add(new Item("PolledVariableCode1"));
            itemCollection.Add(new Item("PolledVariableCode2"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code4"));

            // The base read's diagnostics stay local; the caller gets the freshly created, empty
            // collection.
            StatusCode statusCode = base.Read(context, itemCollection, out newResultCollection, out newDiagnosticInfoCollection);

            //If Enable is false (0) then return 2, otherwise return whether temperature is assigned to a slot
            if (newResultCollection.Contains("EnableExternalTempModulusComp") && newResultCollection[0].Value != null)
            {
                // Convert.ToBoolean treats any nonzero number as true. For example, enable 1 with
                // slot C matching gives 1, while enable 1 with no slot matching gives 0.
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
            // A flag stays false when its slot result is absent or null, so an unread slot counts
            // as not holding temperature instead of failing the whole check.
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

            // All four slots are read before this test, and one match is enough to return true.
            if (Tempisvalue0 || Tempisvalue1 || Tempisvalue2 || Tempisvalue3)
            {
                return true;
            }

            return false;
        }     
    }
}
