/*
 * Reports which polled-variable slot carries the temperature code, as a zero-based index: 0 to 3
 * for slots A to D, or -1 when none match. Read requests two slot codes, plus two more only when
 * the device identity reports MPFM, and runs the base Modbus read. It then hands the results to
 * TemperatureAssignedtoAnySlot, which checks the slots in order and returns the first match. The
 * base read's status is returned unchanged.
 */
using System;
using System.Linq;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Determine what slot the temperature is assigned
    /// </summary>
    public class TemperaturePollingSlotReadHandler : ReadHandler
    {
        public TemperaturePollingSlotReadHandler(IModbusDataSource dataSource): base(dataSource) {}
        
        public override Core.StatusCode Read(Core.OperationContext context, Core.ItemCollection itemsToRead, out Core.ItemValueResultCollection values, out Core.DiagnosticInfoCollection diagnosticInfoCollection)
        {            
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection newDiagnosticInfoCollection = null;
            
            ItemCollection itemCollection = new ItemCollection();
            
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new Core.DiagnosticInfoCollection();
            // Only the first requested item is answered. Its seeded 0 is always overwritten below,
            // so with no matching slot the answer is -1, not 0.
            values.Add(new ItemValueResult(itemsToRead[0].Name, 0));
            
            itemCollection.Add(new Item("PolledVariableCode1"));
            itemCollection.Add(new Item("PolledVariableCode2"));
            // This device check must agree with the one in TemperatureAssignedtoAnySlot: slots C
            // and D sit at indexes 2 and 3 only when they were added here.
            if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
            {
                itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
                itemCollection.Add(new Item("DEN_PolledVariable_Code4"));
            }
            

            StatusCode statusCode = base.Read(context, itemCollection, out newResultCollection, out newDiagnosticInfoCollection);
            
            // Unlike the enable-flag handlers, no flag gates this lookup; the slot index is stored
            // directly as the value.
            int slotnumber = TemperatureAssignedtoAnySlot(newResultCollection);
            values[0].Value = slotnumber;
            return statusCode;
        }

        /// <summary>
        /// Compares value to 55 for all slots. 55 is code for Meter Temperature
        /// </summary>
        private int TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            //0 = 55 Slot A TemperatureIsAssigned 
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.TempOut)
            {
                // Checks stop at the first match, so if slots A and C both hold the temperature
                // code, the answer is 0.
                return 0;
            }
            //1 = 55 Slot B TemperatureIsAssigned 
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.TempOut)
            {
                return 1;
            }
            // Non-MPFM devices never have slots C and D examined, so their answer is limited to 0,
            // 1 or -1.
            if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
            {
                //2 = 55 Slot C TemperatureIsAssigned 
                if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null && Convert.ToInt32(newResultCollection[2].Value) == (int)PollingVariableTypes.TempOut)
                {
                    return 2;
                }

                //3 = 55 Slot D TemperatureIsAssigned 
                if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null && Convert.ToInt32(newResultCollection[3].Value) == (int)PollingVariableTypes.TempOut)
                {
                    return 3;
                }
            }
            // Reached when no slot matched, including when every slot result was absent or null.
            return -1;
        }    
    }
}
