using System;
using System.Linq;

using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Returns a four-bit alarm severity for each requested item; items with an "IgnoreItem"
    /// register report 0 when that register reads 1.
    /// </summary>
    public class Gen5AlarmSeverityReadHandler : IReadHandler
    {
        #region Private Members
        private readonly IModbusDataSource m_DataSource;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region Public Properties

        public string Name { get; set; }
        #endregion

        #region Constructor
        public Gen5AlarmSeverityReadHandler(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }
        #endregion

        #region Public Members

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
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

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            //We're going to iterate through the items that were passed, and make a list of 
            //the actual modbus items we want to read
            ItemCollection itemsToActuallyRead = new ItemCollection();
            // itemElement is reused for several elements within each pass and is overwritten for
            // every item.
            ElementDefinition itemElement = new ElementDefinition();
            ModbusItemCollection modbusItemsToRead = new ModbusItemCollection();
            string lastRegisterName = "";

            #region Build a collection of modbus items, from the requested Items.
            foreach (Item itemToRead in itemsToRead)
            {
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(itemToRead.Name), StatusCode.BadCode);
                DiagnosticInfo diagInfo = new DiagnosticInfo(StatusCode.Bad);

                result.ClientHandle = itemToRead.ClientHandle;
                result.ServerHandle = itemToRead.ServerHandle;

                //There are essentually two ways to read alarm severities.
                //With Gen4, si an "alertSeverityMapping" tag with datatype="optionDictionary", and
                //a value, which is the register in the metastate configuration file (i.e. "01170StatusAlarms"),
                //which contains the alarm in question.  Obviously, all alarms that have the same parent register
                //contain that register.
                //With Gen5, there is also an "alertSeverityMapping" tag with datatype="optionDictionary" is 
                //there, but it also contains two extra tags, called "IgnoreItem" and "ReadItem", both of which
                //have different registers as their values.  These registers are read, and from there, they
                //have to pull out 1-15th of the register read from "ReadItem".  from there, they can calculate
                //the appropriate severity.  So, we have to do two reads to get this information.
                try
                {
                    ModbusAlertSeverityDataItemDefinition def = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name) as ModbusAlertSeverityDataItemDefinition;

                    // The Gen5 path is chosen only when "IgnoreItem" exists and has a value;
                    // otherwise the item is handled as Gen4.
                    itemElement = def.GetElement("IgnoreItem") as ElementDefinition;

                    //If this is a Gen5, then we've got to do this the right way...
                    if (itemElement != null && itemElement.Value != null)
                    {
                        ModbusDataItemDefinition IgnoreItemDef = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemElement.Value);
                        Item iItem = new Item(IgnoreItemDef.Name);
                        ModbusItem iModbusItem = new ModbusItem(IgnoreItemDef);

                        //Add this item to the collection because we have to read it (or we should, it might be getting a value
                        //out of the cache already).
                        itemsToActuallyRead.Add(iItem);
                        // The ignore register is added for every Gen5 item without the duplicate
                        // check used for "ReadItem", so the same register can be requested more
                        // than once.
                        modbusItemsToRead.Add(iModbusItem);
                    }

                    //Get the register to read
                    ElementDefinition readElement = def.GetElement("ReadItem") as ElementDefinition;
                    
                    //Only add the new items if we haven't already requested them
                    if (lastRegisterName != readElement.Value)
                    {
                        ModbusDataItemDefinition readItemDef = m_DataSource.ModbusConfiguration.GetDataItemDefinition(readElement.Value);
                        Item readingItem = new Item(readItemDef.Name);
                        
                        //Only add this item if we aren't already requesting it from ignore
                        if(!itemsToActuallyRead.Contains(readingItem.Name))
                            itemsToActuallyRead.Add(readingItem);
                        
                        ModbusItem readModbusItem = new ModbusItem(readItemDef);
                        modbusItemsToRead.Add(readModbusItem);

                        
                        lastRegisterName = readElement.Value;
                    }

                    

                }
                catch (ConfigurationException ex)
                {
                    log.Error(ex);
                    result.StatusCode = (StatusCode)ex.StatusCode;
                    diagInfo = ex.DiagnosticInfo;
                }

                values.Add(result);
                diagnosticInfoCollection.Add(diagInfo);
            }
            #endregion

            // These arrays are filled by the data source at the positions of itemsToActuallyRead,
            // and GetIndex looks names up in them.
            DiagnosticInfo[] modbusDiagnostics = new DiagnosticInfo[itemsToActuallyRead.Count];
            ItemValueResult[] modbusValues = new ItemValueResult[itemsToActuallyRead.Count];

            //Call the base class read
            StatusCode status = m_DataSource.Read(context, itemsToActuallyRead, modbusValues, modbusDiagnostics);


            #region Build the return result
            //Iterate through the values to create our return results
            for (int i = 0; i < itemsToRead.Count; i++)
            {
                try
                {
                    //Start off with a value that is impossible
                    int severity = -1;
                    Item item = itemsToRead[i];

                    ModbusAlertSeverityDataItemDefinition def = m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as ModbusAlertSeverityDataItemDefinition;
                    itemElement = def.GetElement("IgnoreItem") as ElementDefinition;

                    //If this is a Gen5, we've got some funky logic to implement...
                    if (itemElement != null && itemElement.Value != null)
                    {
                        string ignoreRegisterName = itemElement.Value;
                        // GetIndex returns the array length when no name matches, and using that
                        // index throws IndexOutOfRangeException, which is caught below for this
                        // item only.
                        int index = GetIndex(ignoreRegisterName, modbusValues);

                        //Get the ignore value result
                        ItemValueResult result = modbusValues[index];

                        //If the result is one, remove the alarm
                        if (Convert.ToInt16(result.Value) == 1)
                        {
                            severity = 0;
                        }
                        //Otherwise, calculate the severity
                        else
                        {

                            itemElement = def.GetElement("ReadItem") as ElementDefinition;
                            string readRegisterName = itemElement.Value;

                            index = GetIndex(readRegisterName, modbusValues);

                            //Get the register value result
                            result = modbusValues[index];

                            // def.Value is the shift count. Example: register 0x0350 with shift 4
                            // gives 0x35, and the & 0x0f leaves severity 5.
                            severity = Convert.ToInt16(result.Value) >> Convert.ToInt16(def.Value);
                            severity = Convert.ToInt16(severity) & 0x0f;
                        }

                        // This index comes from the modbusValues array but is used on
                        // modbusItemsToRead and modbusDiagnostics, so it gives the matching entry
                        // only while both lists keep the same order.
                        ModbusItem actualItem = modbusItemsToRead[index];

                        DiagnosticInfo diag = modbusDiagnostics[index];
                        //Set the result values
                        values[i].Timestamp = DateTime.Now;
                        values[i].TimestampSpecified = true;
                        values[i].QualitySpecified = false;
                        // The status comes from whichever register was read last: the ignore
                        // register when it reads 1, otherwise the read register.
                        values[i].StatusCode = result.StatusCode;
                        values[i].Value = severity;

                        diagnosticInfoCollection[i] = diag;
                    }
                    //this is a Gen4.
                    else
                    {
                        itemElement = def.GetElement("ReadItem") as ElementDefinition;
                        string readRegisterName = itemElement.Value;
                        int readIndex = GetIndex(readRegisterName, modbusValues);

                        //Get the register value result
                        ItemValueResult result = modbusValues[readIndex];

                        //Shift it right by however many positions the definition calls for
                        severity = Convert.ToInt16(result.Value) >> Convert.ToInt16(def.Value);
                        severity = Convert.ToInt16(severity) & 0x0f;


                        ModbusItem actualItem = modbusItemsToRead[readIndex];
                        DiagnosticInfo diag = modbusDiagnostics[readIndex];

                        //Set the result values
                        values[i].Timestamp = DateTime.Now;
                        values[i].TimestampSpecified = true;
                        values[i].QualitySpecified = false;
                        values[i].StatusCode = result.StatusCode;
                        values[i].Value = severity;

                        diagnosticInfoCollection[i] = diag;
                    }
                }
                catch (ConfigurationException ex)
                {
                    // Only the error is logged; this item keeps its initial status and its
                    // severity is not set.
                    log.Error(ex);
                }
                catch (IndexOutOfRangeException ex)
                {
                    // The register was not read; this item keeps its initial status.
                    log.Error(ex);
                }
            }
            #endregion

            //Retrun the result
            return status;
        }

        /// <summary>
        /// Gets the index of a matching ItemValueResult in a ItemValueResult[].
        /// </summary>
        /// <param name="name">The name to check against.</param>
        /// <param name="collection">The ItemValueResult[] array used as the collection.</param>
        /// <returns>Returns the index of a ItemValueResult in the collection with a matching name.  Returns the length of the collection if no matches are found.</returns>
        private int GetIndex(string name, ItemValueResult[] collection)
        {
            int i = 0;
            foreach (ItemValueResult valueResult in collection)
            {
                //Compare the values in each and return this index if matched.
                if (name == valueResult.Name)
                {
                    return i;
                }
                i++;
            }

            //No matches found, return the length of the collection
            return i;
        }

        #endregion
    }
}
