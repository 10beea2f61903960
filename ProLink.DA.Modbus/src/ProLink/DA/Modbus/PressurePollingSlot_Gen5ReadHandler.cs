/*
 * Reports which of two polled slots carries the pressure output by reading four device values
 * through the base read handler and reducing them to one integer. Read requests the two polled
 * variable codes and the two polling control codes in a fixed order, then
 * PressureAssignedtoAnySlot reads the results by position. The answer is 0, 1 or -1, returned
 * under the name of the first requested item.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class PressurePollingSlot_Gen5ReadHandler : ReadHandler
    {
        public PressurePollingSlot_Gen5ReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        /// <summary>
        /// Only itemsToRead[0] is used, and only for its name; the status comes straight from the
        /// base read, its diagnostics are dropped, and diagnosticInfoCollection is returned empty.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode isOk = StatusCode.Bad;
            ItemCollection items = new ItemCollection();
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection diagnostics = null;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            ItemValueResult newItemValueResult = new ItemValueResult(itemsToRead[0].Name, 0);

            // The order of these four requests fixes the indexes 0 to 3 that
            // PressureAssignedtoAnySlot reads.
            items.Add(new Item("PolledVariableCode1"));
            items.Add(new Item("PolledVariableCode2"));

            items.Add(new Item("PollingControlCode1"));
            items.Add(new Item("PollingControlCode2"));

            isOk = base.Read(context, items, out newResultCollection, out diagnostics);
            int pressSlot = PressureAssignedtoAnySlot(newResultCollection);
            newItemValueResult.Value = pressSlot;

            values.Add(newItemValueResult);
            return isOk;
        }

        /// <summary>
        /// When both codes are PressOut, the control codes pick the slot: a nonzero control 1 gives
        /// 0, otherwise a nonzero control 2 gives 1. If both controls are zero, it falls through
        /// and the first single check returns 0. Example: codes PressOut and PressOut with controls
        /// 0 and 3 give 1; another code followed by PressOut gives 1.
        /// </summary>
        private int PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null &&
                newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
            {
                //which variables are assigned to PV, SV
                if (Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.PressOut &&
                    Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.PressOut)
                {
                    //which slot is enabled see C5151
                    if (Convert.ToInt16(newResultCollection[2].Value) != 0)
                    {
                        return 0;
                    }
                    else if (Convert.ToInt16(newResultCollection[3].Value) != 0)
                    {
                        return 1;
                    }
                }
            }

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.PressOut)
            {
                return 0;
            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.PressOut)
            {
                return 1;
            }

            //-1 if the pressure is not assigned to any slot
            return -1;
        }
    }
}
