/*
 * Switches the calorific value source. It reads PolledVariableCode1, PolledVariableCode2 and,
 * except on HTG and CMFF devices, MilliampInputSource in one Read call. Depending on the requested
 * source, it then stops polling in the slots that currently poll the calorific value, and it sets
 * or resets the milliamp input source. Each write result is folded through KeepFirstFailure.
 * result receives that status only when the requested value is 1. The address overload throws
 * NotSupportedException.
 */
using NLog;
using ProLink.Core;
using System;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
        /// <summary>
        /// write handler for writing eureka softwareset calorific value item
        /// </summary>
        public class CalorificValueSourceWriteHandler : WriteHandlerBase, IWriteHandler
        {
                private static readonly Logger log = LogManager.GetCurrentClassLogger();

                public CalorificValueSourceWriteHandler(IModbusDataSource dataSource) : base(dataSource)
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
                /// Reads the polled variable codes from the device and, depending on the requested source,
                /// resets the polling slots holding code 157 to zero and updates the milliamp input source.
                /// </summary>
                /// <param name="context"></param>
                /// <param name="itemToWrite"></param>
                /// <param name="result"></param>
                /// <param name="diagnosticInfo"></param>
                /// <returns>written value status code</returns>
                public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
                {
                        // Status is returned as is; the first failed write below is kept
                        // even if a later one succeeds.
                        StatusCode status = StatusCode.Good;
                        result = new ItemResult(new ItemIdentifier(itemToWrite.Name), 0u);
                        diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
                        try
                        {
                                ModbusItemResult modbusResult = null;

                                ItemCollection readCollection=new ItemCollection();
                                readCollection.Add(new Item("PolledVariableCode1"));
                                readCollection.Add(new Item("PolledVariableCode2"));
                                // The third item exists only for devices other than HTG and CMFF;
                                // results[2] is read below only under the same condition, so the
                                // indexes line up with the order of the Add calls.
                                if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                                        readCollection.Add(new Item("MilliampInputSource"));

                                ItemValueResultCollection results;
                                DiagnosticInfoCollection diagnosticInfos;
                                // If the read fails, Bad is returned and result and diagnosticInfo
                                // keep their initial values.
                                status = m_DataSource.Read(context, readCollection, out results, out diagnosticInfos);
                                if (!StatusCode.IsGood(status))
                                        return StatusCode.Bad;

                                // All three definitions are looked up on every call; on HTG and
                                // CMFF devices the MilliampInputSource definition is fetched but
                                // never written.
                                ModbusDataItemDefinition pollingControlCode1ItemDef = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("PollingControlCode1");
                                ModbusDataItemDefinition pollingControlCode2ItemDef = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("PollingControlCode2");
                                ModbusDataItemDefinition slot1MilliampInputSourceItemDef = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("MilliampInputSource");

                                // MilliAmp source: the milliamp input source is set to the
                                // CalorificValueSourceInputMA constant, and polling control is
                                // turned off for each slot polling the calorific value. For
                                // example, if only PolledVariableCode1 holds that code, only
                                // PollingControlCode1 is written.
                                if (Convert.ToInt32(itemToWrite.Value) == (int)CalorificValueSource.Mapping.MilliAmp) // Reset Both The Slots
                                {
                                        if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                                                status = KeepFirstFailure(status, m_DataSource.Write(context, new ModbusItemValue(slot1MilliampInputSourceItemDef, (int)MassFlowRateUnit.Constants.CalorificValueSourceInputMA), out modbusResult, out diagnosticInfo));
                                        // results[0] is PolledVariableCode1 and results[1] is
                                        // PolledVariableCode2, following the read order.
                                        if (Convert.ToInt16(results[0].Value) == (int)CalorificValuePollVariable.Mapping.Calorific_Value)
                                                status = KeepFirstFailure(status, m_DataSource.Write(context, new ModbusItemValue(pollingControlCode1ItemDef, (int)CalorificValuePollingMode.Constants.PollControlDoesNotPoll), out modbusResult, out diagnosticInfo));
                                        if (Convert.ToInt16(results[1].Value) == (int)CalorificValuePollVariable.Mapping.Calorific_Value)
                                                status = KeepFirstFailure(status, m_DataSource.Write(context, new ModbusItemValue(pollingControlCode2ItemDef, (int)CalorificValuePollingMode.Constants.PollControlDoesNotPoll), out modbusResult, out diagnosticInfo));
                                }
                                // Manual source: polling is cleared as in the MilliAmp case. The
                                // milliamp input source is reset to NOT_USED only if it currently
                                // reads as the mA constant.
                                if (Convert.ToInt32(itemToWrite.Value) == (int)CalorificValueSource.Mapping.Manually) // Reset Both The Slots & mA Source
                                {
                                        if (Convert.ToInt16(results[0].Value) == (int)CalorificValuePollVariable.Mapping.Calorific_Value)
                                                status = KeepFirstFailure(status, m_DataSource.Write(context, new ModbusItemValue(pollingControlCode1ItemDef, (int)CalorificValuePollingMode.Constants.PollControlDoesNotPoll), out modbusResult, out diagnosticInfo));
                                        if (Convert.ToInt16(results[1].Value) == (int)CalorificValuePollVariable.Mapping.Calorific_Value)
                                                status = KeepFirstFailure(status, m_DataSource.Write(context, new ModbusItemValue(pollingControlCode2ItemDef, (int)CalorificValuePollingMode.Constants.PollControlDoesNotPoll), out modbusResult, out diagnosticInfo));
                                        if (m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && m_DataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF && Convert.ToInt16(results[2].Value) == (int)MassFlowRateUnit.Constants.CalorificValueSourceInputMA)
                                                status = KeepFirstFailure(status, m_DataSource.Write(context, new ModbusItemValue(slot1MilliampInputSourceItemDef, (int)PolledVariableCodes.NOT_USED), out modbusResult, out diagnosticInfo));
                                }
                                // Only for value 1 does result get the combined status; for any
                                // other value result keeps its initial 0u even if a write failed.
                                if (Convert.ToInt32(itemToWrite.Value) == 1)// Calorific Value Source
                                {
                                        result.StatusCode = status;
                                }
                        }
                        catch (ConfigurationException e)
                        {

                                // The returned status keeps the value folded so far, while result
                                // and diagnosticInfo take the exception's values.
                                log.Error<ConfigurationException>("Error Occured In CalorificValueSourceWriteHandler Class", e);
                                result.StatusCode = e.StatusCode;
                                diagnosticInfo = e.DiagnosticInfo;
                        }
                        return status;

                }

                /// <summary>
                /// Returns next while current is still good, else current. For example: Good then
                /// Bad gives Bad, and Bad then Good stays Bad.
                /// </summary>
                private static StatusCode KeepFirstFailure(StatusCode current, StatusCode next)
                {
                        return StatusCode.IsGood(current) ? next : current;
                }
        }
}
