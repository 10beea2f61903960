using System;
using System.Linq;
using System.Reflection;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// When receives the response from the gateway, the HART compliant property will update
    /// accordingly.
    /// </summary>
    public class SetIndexHartCommand : HartCommand
    {
        /// <summary>
        /// Initializes a new instance of the SetIndexHartCommand class.
        /// </summary>
        public SetIndexHartCommand():base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the SetIndexHartCommand class.
        /// </summary>
        /// <param name="dataSource">The specific device of interest</param>
        /// <param name="tag">Item tag to read/write</param>
        /// <param name="config">Device configuration object</param>
        /// <param name="channel">Device communications interface</param>
        public SetIndexHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel):
            base(dataSource, tag, config, channel)
        {

        }

        /// <summary>
        /// Writes the specified OPC context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            results = new ItemResultCollection();
            diagnosticInfo = null;
            StatusCode status = StatusCode.Good;
            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                //Uses reflection to write to the property
                PropertyInfo property = typeof(HartDataSource).GetProperty(itemToWrite.Name);
                if (property != null)
                {
                    property.SetValue(_dataSource, itemToWrite.Value, null);
                }
                
                //Write if cacheable
                HartParameterTag paramter = _tag.Request.Find(itemToWrite.Name);
                // The request definition is searched first, then the reply definition.
                if (paramter == null)
                {
                    paramter = _tag.Reply.Find(itemToWrite.Name);
                }
                if (paramter != null)
                {
                    //Check if modbus embedded call over hart call registry...
                    if (paramter.UseModbusOverHart)
                    {
                        // For Modbus-over-HART tags, the definition's Value is used as the
                        // starting address, and its DataType is mapped to a numeric code.
                        DataItemDefinition Definition = Configuration.GetDataItemDefinition(paramter.Name);
                        if(Definition!=null)
                        {
                        ItemResultCollection dataResults = new ItemResultCollection();
                        ItemValueCollection dItemsToWrite = new ItemValueCollection();
                        diagnosticInfo = new DiagnosticInfoCollection();

                        //Add modbus over hart items...
                        dItemsToWrite.Add(new ItemValue("ModbusOverHartDataType", GetDataTypeValue(Definition.DataType)));
                        dItemsToWrite.Add(new ItemValue("ModbusOverHartStartingAddress", Definition.Value));
                        dItemsToWrite.Add(new ItemValue("ModbusDataValue", itemToWrite.Value));

                        //Embed hart command...
                        status = _dataSource.Write(new OperationContext(IOPriority.AboveNormal), dItemsToWrite, out dataResults, out diagnosticInfo);
                        }//End of Datadefinition check        
                    }
                    // Cacheable tags store the written value as their index, which the SetRead
                    // commands later use as their key.
                    if (paramter.IsCacheable)
                    {
                        _dataSource.SetIndexItemValue(itemToWrite.Name, itemToWrite.Value);
                    }
                }
                ItemResult result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
                // Each result takes the current status, which may carry over from an earlier
                // item's embedded write.
                result.StatusCode = (StatusCode)status.Code;
                results.Add(result);
            }//End of foreach
            return status;
        }//End of write

         /// <summary>
         /// Gets the type of the data.
         /// </summary>
         /// <param name="DataType">Type of the data.</param>
         /// <returns></returns>
        private Int32 GetDataTypeValue(string DataType)
        {
            // Unknown types fall back to 2, the same code as the 16-bit types. For example,
            // "Float" maps to 4 and "Bool" to 1; matching ignores case.
            Int32 result = 2;
            switch (DataType.ToLower())
            {
               case "int16":
               case "uint16":
                    result = 2;
                    break;
                case "int32":
                case "uint32":
                    result = 3;
                    break;
                case "float": 
                    result = 4;
                    break;
                case "bool":
                    result = 1;
                    break;
                default:
                    break;
            }//End of switch
            return result;
        }
    }//End of class
}//End of namespace
