/*
 * Stores a manual value in the configured data item definition instead of sending it to the
 * device. The overload without an address looks up the definition by the item's name and sets its
 * Value to the written value's string form. The address overload throws NotSupportedException.
 */
using ProLink.Core;
using System;

namespace ProLink.DA.Modbus
{
        /// <summary>
        /// write handler for writing application manual values to the data item definition
        /// </summary>
        public class ApplicationManualValueWriteHandler : WriteHandlerBase, IWriteHandler
	{
                 public ApplicationManualValueWriteHandler(IModbusDataSource dataSource) : base(dataSource)
		{

		}

                /// <summary>
                /// Not supported
                /// </summary>
                /// <param name="context"></param>
                /// <param name="itemToWrite"></param>
                /// <param name="result"></param>
                /// <param name="diagnosticInfo"></param>
                /// <param name="address"></param>
                /// <returns>written value status code</returns>
                public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
                {
                        throw new NotSupportedException();
                }

                /// <summary>
                /// Nothing is written to the device; only the configuration object held by the data
                /// source changes.
                /// </summary>
                public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
                {
                        StatusCode status = StatusCode.Good;
                        result = null;
                        diagnosticInfo = null;
                        // The direct cast throws InvalidCastException when the named definition is
                        // some other type.
                        ModbusDataItemDefinition modbusDataItemDefinition = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name);
                        // When no definition is found, result and diagnosticInfo stay null while
                        // Good is still returned, so callers must check result before using it.
                        if (modbusDataItemDefinition != null)
                        {
                                // The value is stored as text; for example, an integer 42 becomes
                                // "42".
                                modbusDataItemDefinition.Value = Convert.ToString(itemToWrite.Value);
                                result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
                                result.StatusCode = StatusCode.Good;
                        }
                        return status;
                }
        }
}
