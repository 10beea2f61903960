/*
 * Assigns calorific value polling to one of two polling slots. The constructor builds one
 * ClearSlots helper for the calorific value poll code and reuses it for every write. Each write
 * first calls ClearSourceSlots. It then writes the calorific value code into PolledVariableCode1
 * when the requested value is 0, or into PolledVariableCode2 when it is 1. Any other value only
 * runs the clearing step. The address overload throws NotSupportedException.
 */
using NLog;
using ProLink.Core;
using System;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
        /// <summary>
        /// write handler for writing eureka polling variable code item
        /// </summary>
        public class CalorificValuePollingSlotWriteHandler : WriteHandlerBase, IWriteHandler
        {
                private static readonly Logger log = LogManager.GetCurrentClassLogger();
            /// <summary>
            /// Created once in the constructor with the calorific value mapping code and shared by
            /// all writes.
            /// </summary>
            private readonly ClearSlots _ClearCalorificValueSlots;

                public CalorificValuePollingSlotWriteHandler(IModbusDataSource dataSource) : base(dataSource)
                {
                    _ClearCalorificValueSlots = new ClearSlots(dataSource, (int)CalorificValuePollVariable.Mapping.Calorific_Value);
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
                /// Writes the polling variable code 157 to the selected polling slot after clearing the source slots.
                /// </summary>
                /// <param name="context"></param>
                /// <param name="itemToWrite"></param>
                /// <param name="result"></param>
                /// <param name="diagnosticInfo"></param>
                /// <returns>written value status code</returns>
                public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
                {
                        StatusCode status = StatusCode.Good;
                        // Result starts at status 0u and diagnosticInfo at Good; a value other
                        // than 0 or 1 returns with these untouched.
                        result = new ItemResult(new ItemIdentifier(itemToWrite.Name), 0u);
                        diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
                        try
                        {
                                // Runs before the value is checked, so it runs for every requested
                                // value, and it is given the initial diagnosticInfo.
                                _ClearCalorificValueSlots.ClearSourceSlots(context,diagnosticInfo);
                                // Slot numbers are zero-based while register names are one-based:
                                // slot 0 goes to PolledVariableCode1. A non-numeric value makes
                                // Convert.ToInt32 throw, and that exception is not the
                                // ConfigurationException caught below.
                                if (Convert.ToInt32(itemToWrite.Value) == 0)
                                {
                                        //Write "CalorificValueSlot" for CalorificValueSlot0
                                        ModbusItemResult modbusResult = null;
                                        ModbusDataItemDefinition modbusDataItemDefinition = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                                        // Writes the integer code of the Calorific_Value mapping
                                        // into the slot register; the data source status becomes
                                        // the returned status.
                                        status = m_DataSource.Write(context, new ModbusItemValue(modbusDataItemDefinition, (int)CalorificValuePollVariable.Mapping.Calorific_Value), out modbusResult, out diagnosticInfo);
                                        result.StatusCode = modbusResult.StatusCode;
                                }
                                // A separate check rather than an else; at most one branch matches
                                // because the value cannot be both 0 and 1.
                                if (Convert.ToInt32(itemToWrite.Value) == 1)
                                {
                                        //Write "CalorificValueSlot" for CalorificValueSlot1
                                        ModbusItemResult modbusResult = null;
                                        ModbusDataItemDefinition modbusDataItemDefinition = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                                        status = m_DataSource.Write(context, new ModbusItemValue(modbusDataItemDefinition, (int)CalorificValuePollVariable.Mapping.Calorific_Value), out modbusResult, out diagnosticInfo);
                                        result.StatusCode = modbusResult.StatusCode;
                                }
                        }
                        catch (ConfigurationException e)
                        {

                                // The returned status keeps its last value, while result and
                                // diagnosticInfo take the exception's values.
                                log.Error<ConfigurationException>("Error Occured In CalorificValuePollingSlotWriteHandler Class", e);
                                result.StatusCode = e.StatusCode;
                                diagnosticInfo = e.DiagnosticInfo;
                        }
                        return status;

                }
        }
}
