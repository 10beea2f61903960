/*
 * Simulates a 4-bit field inside an integer item, paired with a separate ignore-flag item. Both
 * items are named by the "ReadItem" and "IgnoreItem" elements of the item definition. Read returns
 * 0 while the ignore flag equals 1, and otherwise the four bits starting at BitPosition. Write
 * stores a 0 only by setting the ignore flag and leaves the stored word unchanged. Any other value
 * clears the flag and merges the value into its field with a read-modify-write. So after writing 0
 * and then reading, the old bits are still held behind the flag.
 */
using System;

using ProLink.Core;
using ProLink.Core.Configuration;
using NLog;

namespace ProLink.DA.Simulation
{
    public class SeverityBitIndexSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public SeverityBitIndexSimulator()
            : base()
        {

        }
        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                if (_DataItemDefinition == null)
                {
                    return;
                }
                Write(this.Definition.SimulationData);
            }
            catch (Exception ex)
            {
                log.Error("exception captured in SeverityBitIndexSimulator: Initialize():: " + ex.Message);
            }
        }        

        public object Read()
        {
            try
            {
                object originalValue = null;

                // These lookups are not guarded; a missing definition or element throws, which is
                // logged, and Read returns 0.
                PropertyDefinition proDef = _DataItemDefinition.GetElement("ReadItem") as PropertyDefinition;                
                PropertyDefinition ignorDef = _DataItemDefinition.GetElement("IgnoreItem") as PropertyDefinition;

                OperationContext context = new OperationContext();
                ItemValueResultCollection itemValues;

                ItemCollection items = new ItemCollection();                

                // The order of adding sets the result indexes: index 0 is the ignore flag and
                // index 1 is the word.
                items.Add(new Item(ignorDef.Value));                
                items.Add(new Item(proDef.Value));                
                
                DiagnosticInfoCollection diags;
                
                _SimulationDataSource.Read(context, items, out itemValues, out diags);                

                // A flag of 1 reports 0 whatever the stored bits hold.
                if (Convert.ToInt16(itemValues[0].Value) == 1)
                {                    
                    originalValue = 0;                   
                }
                else
                {
                    // Example: word 0x1234 with BitPosition 8 gives 0x1234 >> 8 = 0x12, and 0x12 &
                    // 0xF = 2.
                    int collectionShifts = Convert.ToInt32(itemValues[1].Value) >> Convert.ToInt16(_DataItemDefinition.BitPosition);

                    originalValue = Convert.ToInt32(collectionShifts) & 0xF;
                }

                return originalValue;
            }
            catch (Exception ex)
            {
                log.Error("exception captured in SeverityBitIndexSimulator: Read():: " + ex.Message);
            }
            return 0;
        }

        public bool Write(object value)
        {
            try
            {
                // Zero is never written into the word. Setting the flag to 1 makes Read report 0
                // while the previous field value stays stored.
                if (Convert.ToInt16(value) == 0)
                {
                    PropertyDefinition ignorDef = _DataItemDefinition.GetElement("IgnoreItem") as PropertyDefinition;

                    DiagnosticInfo diag;
                    ItemResult node;
                    _SimulationDataSource.Write(new OperationContext(),
                                                new ItemValue(ignorDef.Value, 1), 
                                out node,
                                out diag);
                }
                else
                {
                    PropertyDefinition ignorDef = _DataItemDefinition.GetElement("IgnoreItem") as PropertyDefinition;

                    ItemResult ignoreValue;
                    DiagnosticInfo diag;
                    // The flag is cleared before the field is updated, so a following Read sees
                    // the stored bits again.
                    _SimulationDataSource.Write(new OperationContext(),
                                                new ItemValue(ignorDef.Value, 0),
                                out ignoreValue,
                                out diag);

                    PropertyDefinition proDef = _DataItemDefinition.GetElement("ReadItem") as PropertyDefinition;

                    ItemValueResult itemValue = null;                    
                    
                    // The current word is read so that the three other 4-bit fields keep their
                    // values.
                    _SimulationDataSource.Read(new OperationContext(), new Item(proDef.Value), out itemValue, out diag);

                    if (itemValue.Value != null)
                    {
                        // Only the exact lowercase strings "true" and "false" are mapped to 1 and
                        // 0.
                        if (itemValue.Value.ToString() == "true" || itemValue.Value.ToString() == "false")
                        {
                            itemValue.Value = itemValue.Value.ToString() == "true" ? 1 : 0;
                        }

                        int originalValue = 0;
                        int clearbit = 0;
                        int setbit = 0;
                        // The masks clear the target field: 65520 is 0xFFF0 (bits 0–3), 65295 is
                        // 0xFF0F (bits 4–7), 61695 is 0xF0FF (bits 8–11) and 4095 is 0x0FFF (bits
                        // 12–15). Any BitPosition other than 0, 4 or 8 is treated as 12. Every
                        // mask also drops bits above 15.
                        if (Convert.ToInt16(_DataItemDefinition.BitPosition) == 0)
                        {                            
                            clearbit = Convert.ToInt32(itemValue.Value) & 65520;
                            // The value is not limited to four bits, so a wider value reaches the
                            // next field. For example, 18 at position 0 also sets bit 4.
                            setbit = Convert.ToInt16(value);
                        }
                        else if (Convert.ToInt16(_DataItemDefinition.BitPosition) == 4)
                        {
                            clearbit = Convert.ToInt32(itemValue.Value) & 65295; 
                            setbit = Convert.ToInt16(value) << 4;
                        }
                        else if (Convert.ToInt16(_DataItemDefinition.BitPosition) == 8)
                        {
                            clearbit = Convert.ToInt32(itemValue.Value) & 61695; 
                            setbit = Convert.ToInt16(value) << 8;
                        }
                        else
                        {
                            clearbit = Convert.ToInt32(itemValue.Value) & 4095;
                            setbit = Convert.ToInt16(value) << 12;
                        }                        

                        // Example: word 0x1234, BitPosition 4 and value 7 give 0x1234 & 0xFF0F =
                        // 0x1204, then 0x1204 | 0x70 = 0x1274.
                        originalValue = clearbit | setbit;                        

                        _SimulationDataSource.Write(new OperationContext(),
                                                    new ItemValue(proDef.Value, originalValue),
                                                out ignoreValue,
                                                out diag);
                    }
                }

                // True is returned even when the read produced no value and nothing was written;
                // write statuses are not inspected.
                return true;
            }
            catch (Exception ex)
            {
                log.Error("exception captured in SeverityBitIndexSimulator: Write():: " + ex.Message);
            }
            return false;
        }

        public object GetValue()
        {
            return Read();
        }

        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                base.Dispose(disposing);
            }
        }
    }
}
