using System;
using System.Linq;

using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Returns one alarm bit per requested item, taken from the register named by the item's
    /// "DataItem" element.
    /// </summary>
    public class AlarmItemReadHandler : IReadHandler
    {
        #region Private Members
        private readonly IModbusDataSource m_DataSource;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region Public Properties
        public string Name { get; set; }
        #endregion

        #region Constructor
        public AlarmItemReadHandler(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }
        #endregion

        #region Public Members
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            //We're going to iterate through the items that were passed, and make a list of 
            //the actual modbus items we want to read
            ModbusItemCollection modbusItemsToRead = new ModbusItemCollection();
            // Registers are merged only when they appear one after another, so items from the same
            // register should be grouped in the request; a register that appears again after a
            // different one is added and read a second time.
            string lastRegisterName = "";

            #region Build a list of modbus item collection, from the requested items
            foreach (Item itemToRead in itemsToRead)
            {
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(itemToRead.Name), StatusCode.BadCode);
                DiagnosticInfo diagInfo = new DiagnosticInfo(StatusCode.Bad);

                result.ClientHandle = itemToRead.ClientHandle;
                result.ServerHandle = itemToRead.ServerHandle;

                try
                {
                    ModbusAlarmDataItemDefinition def = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name) as ModbusAlarmDataItemDefinition;

                    ElementDefinition ed = def.GetElement("DataItem") as ElementDefinition;
                    if (lastRegisterName != ed.Value && m_DataSource.ModbusConfiguration.GetDataItemDefinition(ed.Value) != null)
                    {
                        ModbusItem modItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition(ed.Value));
                        modbusItemsToRead.Add(modItem);
                        lastRegisterName = ed.Value;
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

            DiagnosticInfoCollection modbusDiagnostics = null;
            ModbusItemValueResultCollection modbusValues = null;
            
            //Call the Modbus Read
            StatusCode statusCode = m_DataSource.Read(context, modbusItemsToRead, out modbusValues, out modbusDiagnostics,address);


            #region Build the return result
            // itemIndex walks the requested items in step with the registers; it moves forward
            // only on a match or on a configuration error.
            int itemIndex = 0;
            for (int resultIndex = 0; resultIndex < modbusItemsToRead.Count; resultIndex++)
            {
                ModbusItem item = modbusItemsToRead[resultIndex];

                DiagnosticInfo diag = modbusDiagnostics[resultIndex];
                ModbusItemValueResult modVal = modbusValues[resultIndex];
                // Each register takes the run of consecutive requested items that name it; the
                // first item naming another register breaks out so the next register can take it.
                while (itemIndex < itemsToRead.Count)
                {
                    try
                    {
                        Item i = itemsToRead[itemIndex];

                        ModbusAlarmDataItemDefinition def = m_DataSource.ModbusConfiguration.GetDataItemDefinition(i.Name) as ModbusAlarmDataItemDefinition;
                        if ((def.GetElement("DataItem") as ElementDefinition).Value == item.Tag.Name)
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
                            values[itemIndex].Value = (Convert.ToInt32(modVal.Value) & mask) == mask;

                            diagnosticInfoCollection[itemIndex] = diag;

                            itemIndex++;
                        }
                        else if (m_DataSource.ModbusConfiguration.GetDataItemDefinition((def.GetElement("DataItem") as ElementDefinition).Value) == null)
                        {
                            // An item whose register definition is missing added no register in the
                            // first pass; it is stepped past and keeps its bad status.
                            itemIndex++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (ConfigurationException ex)
                    {
                        log.Error(ex);
                        itemIndex++;
                    }
                }
            }
            #endregion

            return statusCode;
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

        /// <summary>
        /// Same as the address overload, but calls the data source without an address.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            //We're going to iterate through the items that were passed, and make a list of 
            //the actual modbus items we want to read
            ModbusItemCollection modbusItemsToRead = new ModbusItemCollection();
            string lastRegisterName = "";

            #region Build a list of modbus item collection, from the requested items
            foreach (Item itemToRead in itemsToRead)
            {
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(itemToRead.Name), StatusCode.BadCode);
                DiagnosticInfo diagInfo = new DiagnosticInfo(StatusCode.Bad);

                result.ClientHandle = itemToRead.ClientHandle;
                result.ServerHandle = itemToRead.ServerHandle;

                try
                {
                    ModbusAlarmDataItemDefinition def = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name) as ModbusAlarmDataItemDefinition;

                    ElementDefinition ed = def.GetElement("DataItem") as ElementDefinition;
                    if (lastRegisterName != ed.Value && m_DataSource.ModbusConfiguration.GetDataItemDefinition(ed.Value) != null)
                    {
                        ModbusItem modItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition(ed.Value));
                        modbusItemsToRead.Add(modItem);
                        lastRegisterName = ed.Value;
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

            DiagnosticInfoCollection modbusDiagnostics = null;
            ModbusItemValueResultCollection modbusValues = null;

            //Call the Modbus Read
            StatusCode statusCode = m_DataSource.Read(context, modbusItemsToRead, out modbusValues, out modbusDiagnostics);


            #region Build the return result
            int itemIndex = 0;
            for (int resultIndex = 0; resultIndex < modbusItemsToRead.Count; resultIndex++)
            {
                ModbusItem item = modbusItemsToRead[resultIndex];

                DiagnosticInfo diag = modbusDiagnostics[resultIndex];
                ModbusItemValueResult modVal = modbusValues[resultIndex];
                while (itemIndex < itemsToRead.Count)
                {
                    try
                    {
                        Item i = itemsToRead[itemIndex];

                        ModbusAlarmDataItemDefinition def = m_DataSource.ModbusConfiguration.GetDataItemDefinition(i.Name) as ModbusAlarmDataItemDefinition;
                        if ((def.GetElement("DataItem") as ElementDefinition).Value == item.Tag.Name)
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
                            values[itemIndex].Value = (Convert.ToInt32(modVal.Value) & mask) == mask;

                            diagnosticInfoCollection[itemIndex] = diag;

                            itemIndex++;
                        }
                        else if (m_DataSource.ModbusConfiguration.GetDataItemDefinition((def.GetElement("DataItem") as ElementDefinition).Value) == null)
                        {
                            // An item whose register definition is missing added no register in the
                            // first pass; it is stepped past and keeps its bad status.
                            itemIndex++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (ConfigurationException ex)
                    {
                        log.Error(ex);
                        itemIndex++;
                    }
                }
            }
            #endregion

            return statusCode;
        }

        #endregion
    }
}
