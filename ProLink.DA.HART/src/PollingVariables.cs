/*
 * Reads six polling-related items from a HartDataSource once, at construction, and answers which
 * of four slots holds the code in PollingValue. The constructor fills newResultCollection through
 * ReadPolledVariables. Every query method then reads that cached collection by fixed position, so
 * a query never sees values that changed after construction. PollingValue starts at zero and must
 * be set by the caller before a query gives a meaningful answer.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.HART
{
    public class PollingVariables
    {
        /// <summary>
        /// This is the code searched for across the slots. The value 157 switches
        /// PollingAssignedtoAnySlot to a stricter test that also requires a nonzero control code.
        /// </summary>
        public Int32 PollingValue;
        public PollingVariables(HartDataSource HartDataSource)
        {
            _HartDataSource = HartDataSource;
            ReadPolledVariables();
        }
        /// <summary>
        /// This is replaced by the out result of the read in ReadPolledVariables. Its entries are
        /// then addressed by positions 0 to 5, in the order the items were requested there.
        /// </summary>
        ItemValueResultCollection newResultCollection = new ItemValueResultCollection();
        private readonly HartDataSource _HartDataSource;
        /// <summary>
        /// Returns true when any slot's code equals PollingValue. Presence is checked by name but
        /// values are taken by position, so positions must follow the request order. Example: with
        /// PollingValue 157, slot 1 counts only if position 0 holds 157 and position 4 is nonzero;
        /// with PollingValue 5, position 0 equal to 5 is enough. Slots 3 and 4 never consult a
        /// control code.
        /// </summary>
        public bool PollingAssignedtoAnySlot()
        {

            bool Slot1 = false;
            bool Slot2 = false;
            bool Slot3 = false;
            bool Slot4 = false;
            // Slot 1 is examined only if the name PollingControlCode2 is present and position 4 is
            // non-null, even when PollingValue is not 157.
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && newResultCollection.Contains("PollingControlCode2") && newResultCollection[4].Value != null)
            {
                if (PollingValue == 157)
                {
                    // Convert.ToInt32 throws if a stored value cannot be converted, and that
                    // exception leaves the method.
                    if ((Convert.ToInt32(newResultCollection[0].Value) == 157) && (Convert.ToInt32(newResultCollection[4].Value) != 0))
                    {
                        Slot1 = true;
                    }
                }
                else
                {
                    if (Convert.ToInt32(newResultCollection[0].Value) == PollingValue)
                    {
                        Slot1 = true;
                    }
                }
            }
            // Slot 2 is paired with PollingControlCode1 by name and with position 5 by value.
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && newResultCollection.Contains("PollingControlCode1") && newResultCollection[5].Value != null)
            {
                if (PollingValue == 157)
                {
                    if ((Convert.ToInt32(newResultCollection[1].Value) == 157) && (Convert.ToInt32(newResultCollection[5].Value) != 0))
                    {
                        Slot2 = true;
                    }
                }
                else
                {
                    if (Convert.ToInt32(newResultCollection[1].Value) == PollingValue)
                    {
                        Slot2 = true;
                    }
                }
            }
            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == PollingValue)
                {
                    Slot3 = true;
                }
            }
            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[3].Value) == PollingValue)
                {
                    Slot4 = true;
                }
            }
            if (Slot1 || Slot2 || Slot3 || Slot4)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Runs the same four-slot search without the control-code conditions, so 157 is compared
        /// like any other code.
        /// </summary>
        public bool PollingAssignedtoAnySlotForTemp()
        {

            bool Slot1 = false;
            bool Slot2 = false;
            bool Slot3 = false;
            bool Slot4 = false;
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[0].Value) == PollingValue)
                {
                    Slot1 = true;
                }
            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == PollingValue)
                {
                    Slot2 = true;
                }
            }
            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == PollingValue)
                {
                    Slot3 = true;
                }
            }
            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[3].Value) == PollingValue)
                {
                    Slot4 = true;
                }
            }
            if (Slot1 || Slot2 || Slot3 || Slot4)
            {
                return true;
            }
            else
            {
                return false;
            }
 
        }
        /// <summary>
        /// Returns the zero-based index of the first matching slot, checked from slot 1 to slot 4.
        /// It returns -1 when none matches or when the entries are missing or null. Example: stored
        /// codes 7, 3, 3, null with PollingValue 3 give 1.
        /// </summary>
        public int GetPollingSlot()
        {
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[0].Value) == PollingValue)
                {
                    return 0;
                }
            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == PollingValue)
                {
                    return 1;
                }
            }
            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == PollingValue)
                {
                    return 2;
                }
            }
            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[3].Value) == PollingValue)
                {
                    return 3;
                }
            }
            return -1;
        }
        /// <summary>
        /// Requests the six items in a fixed order that every query relies on. The diagnostics and
        /// the returned status are discarded, so a failed read shows only as missing or null
        /// values.
        /// </summary>
        void ReadPolledVariables()
        {
            DiagnosticInfoCollection diagnosticInfo;
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("PolledVariableCode1"));
            itemsToRead.Add(new Item("PolledVariableCode2"));
            itemsToRead.Add(new Item("DEN_PolledVariable_Code3"));
            itemsToRead.Add(new Item("DEN_PolledVariable_Code4"));
            itemsToRead.Add(new Item("PollingControlCode1"));
            itemsToRead.Add(new Item("PollingControlCode2"));
            _HartDataSource.Read(new OperationContext(), itemsToRead, out newResultCollection, out diagnosticInfo);
        }
    }
}
