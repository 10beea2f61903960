/*
 * Reads each requested item through a three-step exchange on DataSource. First it selects an entry
 * by writing the parameter's Index to the command's index item, or to TimePeriodCoeffIndex when
 * writeIndex is blank. Next it writes a data type code and starting address from the
 * configuration's data item definition. Last it reads ModbusDataValue. The steps must stay in this
 * order, because the read returns whatever the earlier writes selected. A failed step does not
 * stop the loop or drop the item, and the method returns Good or the status of the last failed
 * step.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;


namespace ProLink.DA.HART
{ 
    public class SimpleReadIndexValueOverModbus : HartCommand
    {
        public SimpleReadIndexValueOverModbus()
        {
            
        }

        public SimpleReadIndexValueOverModbus(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        { }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            diagnosticInfo = null;
            values = new ItemValueResultCollection();

            var result = StatusCode.Good;

            foreach (var item in itemsToRead)
            {
                ItemResult changeIndexResult = null;
                DiagnosticInfo diag = new DiagnosticInfo();

                // The request definition matched by item name supplies both the Index written
                // first and the Name that keys the configuration lookup below.
                var paramTag = _tag.Request.Find(item.Name);
                string _CommandIndexName = _tag.writeIndex;
                StatusCode status;
                if (!string.IsNullOrWhiteSpace(_CommandIndexName))
                {
                    // Any status other than Good from the index selection, setup write or read
                    // is kept and reported by the method.
                    status = DataSource.Write(context, new ItemValue(_CommandIndexName, paramTag.Index), out changeIndexResult, out diag);
                }
                else
                {
                    status = DataSource.Write(context, new ItemValue("TimePeriodCoeffIndex", paramTag.Index), out changeIndexResult, out diag);
                }
                // Only the result is recorded here; the setup write and read below still run after
                // a failed index selection.
                if (status != StatusCode.Good) result = status;

                var dataItem = this.Configuration.GetDataItemDefinition(paramTag.Name);

                var writeCollection = new ItemValueCollection();
                // For example, a definition with DataType "Float" sends 4, and "UInt16" sends 2.
                ItemValue itemValue = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(dataItem.DataType));
                writeCollection.Add(itemValue);
                itemValue = new ItemValue("ModbusOverHartStartingAddress", dataItem.Value);
                writeCollection.Add(itemValue);

                var itemsResult = new ItemResultCollection();

                // The diagnosticInfo out parameter is replaced on every item, so the caller gets
                // the diagnostics of the last item's setup write.
                status = DataSource.Write(context, writeCollection, out itemsResult, out diagnosticInfo);
                if (status != StatusCode.Good) result = status;

                ItemValueResult ModbusResult = new ItemValueResult();

                diag = new DiagnosticInfo();

                status = DataSource.Read(context, new Item("ModbusDataValue"), out ModbusResult, out diag);
                if (status != StatusCode.Good) result = status;

                ItemValueResult readIndexValue = new ItemValueResult(paramTag.Name);
                // The read value is copied even when the read failed, so a failed item still
                // appears under the parameter's name.
                readIndexValue.Value = ModbusResult.Value;

                values.Add(readIndexValue);
            }
            return result;
        }

        /// <summary>
        /// Maps a data type name, case-insensitively, to a code: bool 1, 16-bit integers 2, 32-bit
        /// integers 3, float 4. Any other name falls back to 2, the same as a 16-bit integer.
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
