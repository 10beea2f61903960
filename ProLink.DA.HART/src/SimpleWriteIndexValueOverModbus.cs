/*
 * Writes each item in two possible ways. First, when HartDataSource has a public property with the
 * item's name, the item's value is set on DataSource by reflection. Then, when the configuration
 * has a data item definition for the parameter, the method selects the parameter's index and
 * writes the data type code, starting address and value over Modbus. The status variable carries
 * from one item to the next, so each item's result reflects the latest status, and the method
 * returns the status left after the last item.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;
using System.Reflection;


namespace ProLink.DA.HART
{
    public class SimpleWriteIndexValueOverModbus : HartCommand
    {
        public SimpleWriteIndexValueOverModbus()
        {
            
        }

        public SimpleWriteIndexValueOverModbus(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        { }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            diagnosticInfo = null;
            results = new ItemResultCollection();

            var result = StatusCode.Good;

            foreach (var item in itemsToWrite)
            {
                // GetProperty matches the exact public property name; SetValue throws if
                // DataSource is not a HartDataSource or the value's type does not fit the
                // property.
                PropertyInfo propertyInfo = typeof(HartDataSource).GetProperty(item.Name);
                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(this.DataSource, item.Value, null);
                }

                ItemResult changeIndexResult = null;
                DiagnosticInfo diag = new DiagnosticInfo();

                var paramTag = _tag.Request.Find(item.Name);

                var dataItem = this.Configuration.GetDataItemDefinition(paramTag.Name);

                // Items without a data item definition send nothing to the device. One that set a
                // data source property above reports the status left over from the previous item,
                // or Good for the first one; one that nothing takes fails.
                if (dataItem != null)
                {
                    var dataItemResults = new ItemResultCollection();

                    var writeCollection = new ItemValueCollection();

                    // Replaced for each defined item, so the caller receives the diagnostics of
                    // the last item that reached the Modbus write.
                    diagnosticInfo = new DiagnosticInfoCollection();

                    string _CommandIndexName = _tag.writeIndex;
                    if (!string.IsNullOrWhiteSpace(_CommandIndexName))
                    {
                        // A failed index selection skips the register write below and is
                        // reported as this item's status.
                        result = DataSource.Write(context, new ItemValue(_CommandIndexName, paramTag.Index), out changeIndexResult, out diag);
                    }
                    else
                    {
                        result = DataSource.Write(context, new ItemValue("TimePeriodCoeffIndex", paramTag.Index), out changeIndexResult, out diag);
                    }

                    ItemValue itemValue = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(dataItem.DataType));
                    writeCollection.Add(itemValue);
                    itemValue = new ItemValue("ModbusOverHartStartingAddress", dataItem.Value);
                    writeCollection.Add(itemValue);
                    // The type code, starting address and value go to DataSource together in one
                    // collection write.
                    itemValue = new ItemValue("ModbusDataValue", item.Value);
                    writeCollection.Add(itemValue);

                    if (result == StatusCode.Good)
                    {
                        // The register write uses a new high-priority OperationContext instead of
                        // the caller's context.
                        result = DataSource.Write(new OperationContext(IOPriority.High), writeCollection, out dataItemResults, out diagnosticInfo);
                    }
                }
                else if (propertyInfo == null)
                {
                    result = StatusCode.Bad;
                }

                var dataItemResult = new ItemResult(new ItemIdentifier(item.Name));
                dataItemResult.StatusCode = result;

                results.Add(dataItemResult);
            }

            return result;
        }

        /// <summary>
        /// Unlike the plain read's mapping, int24, uint24 and byte are not listed here, so those
        /// names fall back to 2. For example, "Int24" sends 2, not 3.
        /// </summary>
        private int GetDataTypeValue(string DataType)
        {
            int ret = 2;

            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    ret = 2;
                    break;
                case "int32":
                case "uint32":
                    ret = 3;
                    break;
                case "float":
                    ret = 4;
                    break;
                case "bool":
                    ret = 1;
                    break;
            }
            return ret;
        }

    }
}
