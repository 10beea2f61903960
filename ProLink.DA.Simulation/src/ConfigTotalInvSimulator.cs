/*
 * Reads one code item, named by the definition's ReadItem property, from the simulation data
 * source and turns it into one of four fixed results; writes only check their input. Initialize
 * must resolve the data item definition before anything else, then passes the configured
 * SimulationData through Write. Read and GetValue share one lookup path. If the definition is
 * missing, the GetElement call in Read throws, which is caught, and 0 is returned.
 */
using System;

using ProLink.Core;
using ProLink.Core.Configuration;
using NLog;

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Maps a stored device code to one of four inventory values, 224 to 227. Codes not listed in
    /// any group fall through to 227.
    /// </summary>
    public class ConfigTotalInvSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public ConfigTotalInvSimulator()
            : base()
        {

        }
        public void Initialize()
        {
            try
            {
                // This sets _DataItemDefinition, which every later member dereferences. The null
                // check that follows returns early so that Write is not run without a definition.
                InitializeDataItem();
                if (_DataItemDefinition == null)
                {
                    return;
                }
                Write(this.Definition.SimulationData);
            }
            catch (Exception ex)
            {
                log.Error("exception captured in ConfigTotalInvSimulator: Initialize():: " + ex.Message);
            }
        }

        public object Read()
        {
            try
            {
                object originalValue = null;

                PropertyDefinition proDef = _DataItemDefinition.GetElement("ReadItem") as PropertyDefinition;                
               
                OperationContext context = new OperationContext();
                ItemValueResultCollection itemValues;

                ItemCollection items = new ItemCollection();              

                items.Add(new Item(proDef.Value));

                DiagnosticInfoCollection diags;

                // The collection overload is called with a single item, so its result is always at
                // index 0 of itemValues.
                _SimulationDataSource.Read(context, items, out itemValues, out diags);

                // Every comparison converts the code with Convert.ToInt16. A stored value that is
                // not numeric, or lies outside -32768 to 32767, throws here, and Read returns 0.
                if (itemValues[0].Value != null)
                {
                    // Codes 0, 26 and 210 map to 224.
                    if (Convert.ToInt16(itemValues[0].Value) == 0 || Convert.ToInt16(itemValues[0].Value) == 26 || Convert.ToInt16(itemValues[0].Value) == 210)
                    {
                        originalValue = 224;
                    }
                    else if (Convert.ToInt16(itemValues[0].Value) == 5 || Convert.ToInt16(itemValues[0].Value) == 16 || Convert.ToInt16(itemValues[0].Value) == 23 || Convert.ToInt16(itemValues[0].Value) == 29 ||
                             Convert.ToInt16(itemValues[0].Value) == 73 || Convert.ToInt16(itemValues[0].Value) == 75 || Convert.ToInt16(itemValues[0].Value) == 78 || Convert.ToInt16(itemValues[0].Value) == 81 ||
                             Convert.ToInt16(itemValues[0].Value) == 212)
                    {
                        // Codes 5, 16, 23, 29, 73, 75, 78, 81 and 212 map to 225.
                        originalValue = 225;
                    }
                    else if (Convert.ToInt16(itemValues[0].Value) == 62)
                    {
                        // Code 62 alone maps to 226.
                        originalValue = 226;
                    }
                    else
                    {
                        // For example, a stored code of 1 matches no group and so reads as 227.
                        originalValue = 227;
                    }
                }                                

                // Returns null when the stored code itself is null. Only exceptions produce 0.
                return originalValue;
            }
            catch (Exception ex)
            {
                log.Error("exception captured in ConfigTotalInvSimulator: Read():: " + ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// The value is converted so that a non-numeric input returns false, but nothing is stored.
        /// The inventory value is derived only from the code item.
        /// </summary>
        public bool Write(object value)
        {
            try
            {
                // Numbers outside the 16-bit range also fail here with an overflow, so Write
                // returns false for them as well as for non-numeric input.
                int data = Convert.ToInt16(value);
                             

                return true;
            }
            catch (Exception ex)
            {
                log.Error("exception captured in ConfigTotalInvSimulator: Write():: " + ex.Message);
            }
            return false;
        }

        public object GetValue()
        {
            // The same as Read, including null for a null code and 0 after an exception.
            return Read();
        }

        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        protected override void Dispose(bool disposing)
        {
            // Base cleanup runs only when disposing is true; the finalizer path does nothing in
            // this class.
            if (disposing)
            {

                base.Dispose(disposing);
            }
        }
    }
}
