using System;
using GalravioDAHartDLLLib;
using System.IO.Ports;
using NLog;
using Ninject;
using System.Reflection;
using ProLink.Core.Configuration;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// A generic write that takes the register address and data type for each item from its
    /// configured data-item definition, instead of from constants in code.
    /// </summary>
    public class SimpleWriteValueOverModbus : HartCommand
    {
        public SimpleWriteValueOverModbus()
            :base()
        { }

        public SimpleWriteValueOverModbus(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Each item is handled on its own, and there is one result per input item, in input order.
        /// The method returns the status left by the last Modbus write or by the last item that
        /// nothing takes, or Good if there was neither.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            diagnosticInfo = null;
            results = new ItemResultCollection();
            StatusCode status = StatusCode.Good;
            foreach (ItemValue item in itemsToWrite)
            {
                // Any item whose name matches a public property of HartDataSource also sets that
                // property on the data source, before any Modbus transfer.
                PropertyInfo pi = typeof(HartDataSource).GetProperty(item.Name);
                if (pi != null)
                {
                    // SetValue throws if item.Value cannot be assigned to the property's type.
                    pi.SetValue(_datasource, item.Value, null); 
                }
                // Find looks up the request tag by item name. tag is used without a null check, so
                // an item with no matching tag throws on the next line.
                HartParameterTag tag = _tag.Request.Find(item.Name);
                DataItemDefinition definition = Configuration.GetDataItemDefinition(tag.Name);
                // Items with no definition are not sent over Modbus. One that set a data source
                // property above carries the status from the previous item's write, or Good for the
                // first item; one that nothing takes fails.
                if (definition != null)
                {
                    ItemResultCollection responses = new ItemResultCollection();
                    ItemValueCollection valuesToWrite = new ItemValueCollection();
                    // diagnosticInfo is replaced on every write, so only the last item's
                    // diagnostics are returned.
                    diagnosticInfo = new DiagnosticInfoCollection();

                    ItemValue output = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(definition.DataType));
                    valuesToWrite.Add(output);

                    // definition.Value is the Modbus starting address, for example 4183 for a
                    // float setting.
                    output = new ItemValue("ModbusOverHartStartingAddress", definition.Value);
                    valuesToWrite.Add(output);

                    output = new ItemValue("ModbusDataValue", item.Value);
                    valuesToWrite.Add(output);
                    // A new InUserCommand context is used here, so the priority in the caller's
                    // context does not apply to these writes.
                    status = _datasource.Write(new OperationContext(IOPriority.InUserCommand), valuesToWrite, out responses, out diagnosticInfo);
                }
                else if (pi == null)
                {
                    status = StatusCode.Bad;
                }
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                // The data source's status code is copied into the result as a
                // ProLink.Core.StatusCode.
                result.StatusCode = (ProLink.Core.StatusCode)status.Code;
                results.Add(result);
            }
            return status;
        }
        /// <summary>
        /// Maps a configured type name, in any letter case, to a HART data-type constant. Signed
        /// and unsigned sizes map to the same code, so "int32" and "uint32" both give K_UINT32.
        /// Unknown names fall back to K_UINT16. A null DataType throws at ToLower.
        /// </summary>
        private int GetDataTypeValue(string DataType)
        {
            int value = HartDataType.K_UINT16;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    value = HartDataType.K_UINT16;
                    break;

                case "int32":
                case "uint32":
                    value = HartDataType.K_UINT32;
                    break;

                case "float":
                    value = HartDataType.K_FLOAT;
                    break;

                case "bool":
                    value = HartDataType.K_BOOL;
                    break;
            }
            return value;
        }
    }
}
