/*
 * Simulates one data item that is either a whole integer item of the simulation data source or a
 * single bit inside it. Initialize loads the item definition through the base class, then writes
 * the configured simulation data through Write. Read fetches the integer named by the "ReadItem"
 * property and returns either that bit as a bool or the whole integer. Write first reads the same
 * integer, then sets or clears just the one bit so the other bits keep their values. A BitPosition
 * of -1 selects the whole integer. Exceptions are logged and turned into fallback return values,
 * never rethrown.
 */
using System;
using ProLink.Core;
using ProLink.Core.Configuration;

using NLog;

namespace ProLink.DA.Simulation
{
    public class BitIndexSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public BitIndexSimulator()
            : base()
        {

        }
        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                // InitializeDataItem can leave the definition null; no initial value is written
                // then, because Write reads its properties without a null check.
                if (_DataItemDefinition == null)
                {
                    return;
                }
                // The initial value goes through Write, so a configured "true"/"false" string is
                // converted the same way as a runtime write.
                Write(this.Definition.SimulationData);
            }
            catch (Exception ex)
            {
                log.Error("exception captured in BitIndexSimulator: Initialize():: " + ex.Message);
            }
        }

        public object Read()
        {
            try
            {
                if (_DataItemDefinition != null)
                {
                    PropertyDefinition proDef = _DataItemDefinition.GetElement("ReadItem") as PropertyDefinition;

                    OperationContext context = new OperationContext();
                    ItemValueResult itemValue;
                    DiagnosticInfo diag;

                    // proDef is null when the "ReadItem" element is missing or of another type;
                    // the null-conditional then passes a null item name instead of throwing here.
                    _SimulationDataSource.Read(context, new Item(proDef?.Value), out itemValue, out diag);

                    if (itemValue != null)
                    {
                        int originalItemValue = Convert.ToInt32(itemValue.Value);

                        object originalValue = null;
                        if (_DataItemDefinition.BitPosition != -1)
                        {
                            // Example: BitPosition 3 gives mask 8; a raw value of 13 (binary 1101)
                            // & 8 equals 8, so the result is true.
                            int item = _DataItemDefinition.BitPosition;
                            item = 1 << item;
                            originalValue = (originalItemValue & item) == item;
                        }
                        else
                        {
                            originalValue = originalItemValue;
                        }

                        if (originalValue != null)
                        {
                            // For a "Bool" item, a bit result converts to 1 or 0 and stays the
                            // same bool; a whole integer is true only when it is exactly 1, so 2
                            // gives false.
                            if (_DataItemDefinition.DataType == "Bool")
                            {
                                originalValue = Convert.ToUInt32(originalValue) == 1 ? true : false;
                            }
                            return originalValue;
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                log.Error("exception captured in BitIndexSimulator: Read():: " + ex.Message);
            }
            // A missing definition, a null read result or any exception all yield the int 0, not
            // null or false.
            return 0;
        }

        public bool Write(object value)
        {
            try
            {
                int originalValue = 0;

                PropertyDefinition proDef = _DataItemDefinition.GetElement("ReadItem") as PropertyDefinition;
             
                OperationContext context = new OperationContext();
                ItemValueResult itemValue;
                DiagnosticInfo diag;

                _SimulationDataSource.Read(context, new Item(proDef.Value), out itemValue, out diag);

                int collectionShifts = Convert.ToInt32(itemValue.Value);

                // A bool's ToString gives "True" or "False", so ToLower lets both bools and
                // "true"/"false" strings in any case become 1 or 0.
                if (value.ToString().ToLower() == "true" || value.ToString().ToLower() == "false")
                {
                    value = value.ToString().ToLower() == "true" ? 1 : 0;
                }

                ItemResult condition;
                if (_DataItemDefinition.BitPosition != -1)
                {
                    int item = 1 << _DataItemDefinition.BitPosition;

                    // Only a value equal to 1 sets the bit; any other value clears it. Example:
                    // current 13 with BitPosition 1 (mask 2) gives 13 | 2 = 15 when writing 1, and
                    // 13 & ~2 = 13 when writing 0.
                    if (Convert.ToInt16(value) == 1)
                    {                                                  
                        originalValue = collectionShifts | Convert.ToInt32(item);                       
                    }
                    else
                    {
                        originalValue = collectionShifts & ~Convert.ToInt32(item);
                    }
                }
                else
                {
                    originalValue = Convert.ToInt32(value);
                }

                // The status of this write is not inspected; true is returned once the call
                // completes without an exception.
                _SimulationDataSource.Write(new OperationContext(),
                                            new ItemValue(proDef.Value, originalValue),
                                            out condition,
                                            out diag);

                return true;
            }
            catch (Exception ex)
            {
                log.Error("exception captured in BitIndexSimulator: Write():: " + ex.Message);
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
