/*
 * Reads each requested item over Modbus without selecting an index. It writes a data type code and
 * starting address from the configuration's data item definition, then reads ModbusDataValue and
 * returns it under the parameter's name. If either call fails, the item is still added without a
 * value, and the method result takes that status, preferring the write's. A later good item does
 * not reset the result. Int24 and UInt24 values are fetched as 32-bit registers and cut back to 24
 * bits before they are returned.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class SimpleReadValueOverModbus : HartCommand
    {
        public SimpleReadValueOverModbus()
        {
            
        }

        public SimpleReadValueOverModbus(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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
                var paramTag = _tag.Request.Find(item.Name);

                var dataItem = this.Configuration.GetDataItemDefinition(paramTag.Name);

                var writeCollection = new ItemValueCollection();
                ItemValue itemValue = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(dataItem.DataType));
                writeCollection.Add(itemValue);
                itemValue = new ItemValue("ModbusOverHartStartingAddress", dataItem.Value);
                writeCollection.Add(itemValue);

                var itemsResult = new ItemResultCollection();

                // The write status is only checked after the read, so the read is issued even when
                // this setup write failed; diagnosticInfo keeps the last item's write diagnostics.
                var writeStatus = DataSource.Write(context, writeCollection, out itemsResult, out diagnosticInfo);

                ItemValueResult ModbusResult = new ItemValueResult();

                DiagnosticInfo diag = new DiagnosticInfo();

                var readStatus = DataSource.Read(context, new Item("ModbusDataValue"), out ModbusResult, out diag);

                ItemValueResult readValue = new ItemValueResult(paramTag.Name);

                if (writeStatus != StatusCode.Good || readStatus != StatusCode.Good)
                {
                    // When both calls fail, the write status is the one reported.
                    result = writeStatus != StatusCode.Good ? writeStatus : readStatus;
                    values.Add(readValue);
                    continue;
                }

                if (dataItem.DataType.ToLower() == "int24" || dataItem.DataType.ToLower()  == "uint24")
                {
                    // 24-bit types are requested as 32-bit registers, so only the low three bytes
                    // are kept; for example 0x12ABCDEF becomes 0x00ABCDEF. Int24 is then sign-extended.
                    long raw24 = Convert.ToInt64(ModbusResult.Value) & 0x00FFFFFF; //S8 and U24 performs as U32 at master read.
                    // Worked example: a raw value of 0x00FFFFFE becomes 0xFFFFFE00 after the shift
                    // left by 8, which as an int is negative; the arithmetic shift right by 8 then
                    // gives -2 for Int24. UInt24 returns 16777214 as a uint.
                    readValue.Value = dataItem.DataType.ToLower() == "int24" ? (object)(((int)(raw24 << 8)) >> 8) : (uint)raw24;
                }
                else
                {
                    readValue.Value = ModbusResult.Value;
                }

                values.Add(readValue);
            }
            return result;
        }

        /// <summary>
        /// Same mapping as the index read, plus int24 and uint24 as 3 (32-bit) and byte as 1.
        /// Unknown names give 2.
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
                case "int24":
                case "uint24":
                    ret = 3;
                    break;
                case "float":
                    ret = 4;
                    break;
                case "bool":
                case "byte":
                    ret = 1;
                    break;
            }
            return ret;
        }

    }
}
