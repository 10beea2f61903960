using System;
using System.Text;
using System.Linq;

using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Maps each requested item onto a single bit of the register named by its "ReadItem" element
    /// and returns that bit as a bool, reading each register once per call.
    /// </summary>
    public class BitwiseIndexReadHandler : IReadHandler
    {
        #region Private Members
        private readonly IModbusDataSource m_DataSource;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region Public Properties
        public string Name { get; set; }
        #endregion

        #region Constructor
        public BitwiseIndexReadHandler(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The overload that takes a device address is not handled here; callers must use the
        /// overload without an address.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Wraps the single item in a one-element collection, so the result and diagnostic are
        /// always at index zero of what the collection overload returns.
        /// </summary>
        public virtual StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection itemValueResults = null;
            DiagnosticInfoCollection diagosticInfoCollection = null;
            ItemCollection items = new ItemCollection();
            items.Add(itemToRead);

            StatusCode status = Read(context, items, out itemValueResults, out diagosticInfoCollection);
            result = itemValueResults[0];
            diagnosticInfo = diagosticInfoCollection[0];

            return status;

        }

        public virtual StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            //We're going to iterate through the items that were passed, and make a list of 
            //the actual modbus items we want to read
            ModbusItemCollection modbusItemsToRead = new ModbusItemCollection();
            // Only consecutive items that share a register are merged by this name; the Find on
            // Tag below catches a register already added earlier in the list.
            string lastRegisterName = "";

            #region Build a collection of modbus items from the requested items.
            foreach (Item itemToRead in itemsToRead)
            {
                // Every result starts with status 0x80000000 and keeps it unless the register read
                // fills it in, so an item that is never matched still reports that status.
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(itemToRead.Name), StatusCode.BadCode);
                DiagnosticInfo diagInfo = new DiagnosticInfo(StatusCode.Bad);

                result.ClientHandle = itemToRead.ClientHandle;
                result.ServerHandle = itemToRead.ServerHandle;

                try
                {
                    ModbusDataItemDefinition def = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name);

                    ElementDefinition ed = def == null ? null : def.GetElement("ReadItem") as ElementDefinition;
                    // When the register matches the previous item's, nothing is added and the
                    // earlier ModbusItem serves both items.
                    if (def != null && lastRegisterName != ed.Value)
                    {
                        ModbusDataItemDefinition readItemDef = m_DataSource.ModbusConfiguration.GetDataItemDefinition(ed.Value);
                        ModbusItem readItem = new ModbusItem(readItemDef);
                    
                        //Find the item within the collection

                        //This check is important - if the same register is indexed in different ways,
                        //if someone reads a string value and a bit-indexed value from the same register,
                        //AND the gets a bit-indexed value from the same register, the bit-index value will only return the value
                        //formatted as a string.  By paying attention to whether or not one item has already been added, it makes
                        //sure that the correct type of value is returned.
                        if(modbusItemsToRead.Find(p => p.Tag == readItem.Tag) == null)
                            modbusItemsToRead.Add(readItem);
                        lastRegisterName = ed.Value;
                    }
                }
                catch (ConfigurationException ex)
                {
                    log.Error(ex);
                    result.StatusCode = (StatusCode)ex.StatusCode;
                    diagInfo = ex.DiagnosticInfo;
                }

                // One result and one diagnostic are added per requested item, even on a
                // configuration error, so index N here always lines up with itemsToRead[N].
                values.Add(result);
                diagnosticInfoCollection.Add(diagInfo);

            }
            #endregion

            

            DiagnosticInfoCollection modbusDiagnostics = null;
            ModbusItemValueResultCollection modbusValues = null;

            ////Call the Modbus Read     
            StatusCode statusCode = m_DataSource.Read(context, modbusItemsToRead, out modbusValues, out modbusDiagnostics);



            #region Build the return result
            //Iterate through the values to create our return results
            for (int itemIndex = 0; itemIndex < itemsToRead.Count; itemIndex++)
            {
                try
                {
                    Item item = itemsToRead[itemIndex];
                    // This cast assumes the item is bit-indexed; a plain or missing definition
                    // gives null here and the item is skipped, keeping its initial status.
                    ModbusBitIndexDataItemDefinition def = m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as ModbusBitIndexDataItemDefinition;
                    if (def == null)
                        continue;
                    ElementDefinition ed = def.GetElement("ReadItem") as ElementDefinition;

                    string readRegisterName = ed.Value;

                    //Find the index of the requested item in the modbus collection
                    ModbusItem modItem = modbusItemsToRead.Find(p => p.Tag.Name == readRegisterName);

                    //Make sure we actually found the item
                    if (modItem != null)
                    {
                        // The data source results are expected to be in the same order as
                        // modbusItemsToRead, so the position in that list picks the matching value
                        // and diagnostic.
                        int index = modbusItemsToRead.IndexOf(modItem);
                        //Grab the diagnostics and value result that correspond with the item we read
                        DiagnosticInfo diag = modbusDiagnostics[index];
                        ModbusItemValueResult modVal = modbusValues[index];

                        //Since the value result has a reference to the item used to make the request
                        //and since the item and tag are for the same characteristic, we should make sure they're the same.
                        if (readRegisterName == modItem.Tag.Name)
                        {
                            //Set the result values
                            values[itemIndex].Timestamp = DateTime.Now;
                            values[itemIndex].TimestampSpecified = true;
                            values[itemIndex].QualitySpecified = false;
                            values[itemIndex].StatusCode = (StatusCode)modVal.StatusCode;

                            //From the data item, figure out which bit we are supposed to pull out
                            //Create a value that can be used as bit masks
                            //All possible values:
                            // 1  = 1 = 2^0
                            // 2  = 2 = 2^1
                            // 4  = 4 = 2^2
                            // 8  = 8 = 2^3
                            // 16 = 2^4
                            // 32 = 2^5
                            // etc (increasing powers of 2)
                            int mask = def.BitPosition;
                            //Take the binary values, and shift the bit left by however many indexes 
                            //are called for from the definition 
                            mask = 1 << mask;

                            //From here on out, we're working with a particular value
                            //The calling application just wants true if the bit is on
                            //and false if not.



                            //The only time we should have to break apart the string result is when we request
                            //an item as a String, or an ASCIIString.  In those cases, we'll have to pull apart the
                            //string result to get the value we're after.
                            if (modItem.Tag.DataType == "String" || modItem.Tag.DataType == "ASCIIString")
                            {
                                // For string registers, def.Index picks which byte of the ASCII
                                // text is tested, and an index beyond the string's length (a failed
                                // read gives no text) leaves the value unset.
                                byte[] splitVal = Encoding.ASCII.GetBytes(Convert.ToString(modVal.Value));
                                if (def.Index < splitVal.Length)
                                    values[itemIndex].Value = (Convert.ToInt32(splitVal[def.Index]) & mask) == mask;
                            }
                            else
                            {
                                //If the value we got was a basic return value (i.e. Int16),
                                //we can just bitwise AND the values together, and if the result
                                //is the same as the mask, then the bit was on
                                values[itemIndex].Value = (Convert.ToInt32(modVal.Value) & mask) == mask;
                            }

                            

                            diagnosticInfoCollection[itemIndex] = diag;
                        }
                    }
                    
                }
                catch (ConfigurationException ex)
                {
                    // Only the error is logged; the item keeps its initial status and diagnostic.
                    log.Error(ex);
                }
            }


            #endregion

            return statusCode;
        }
        #endregion
    }
}
