/*
 * Acknowledges an indexed alarm with two dependent Modbus writes, both resolved from
 * configuration. Both overloads follow the same path. The indexed alarm definition is looked up by
 * item name, and its "DataItem" element leads to a data item definition. That definition's
 * "WriteItem" and "ReadItem" elements name two more definitions. The alarm's Index is written to
 * the write definition, and only if that succeeds is 0 written to the read definition. The
 * overload with an address passes it to both data source writes; the other leaves the target to
 * the data source overload without an address.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
	/// <summary>
	/// Writes the indexed alarm data item
	/// </summary>
	public class AlarmAcknowledgeIndexedWriteHandler : IWriteHandler
	{

		private static readonly Logger log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Set once in the constructor; it supplies both the configuration lookups and the device
		/// writes.
		/// </summary>
		private readonly IModbusDataSource m_DataSource;
        public string Name { get; set; }

		public AlarmAcknowledgeIndexedWriteHandler(IModbusDataSource dataSource)
		{
		    m_DataSource = dataSource;
		}

		/// <summary>
		/// Write of indexed alarms for specific address.
		/// </summary>
		/// <param name = "context"></param>
		/// <param name = "itemToWrite"></param>
		/// <param name = "result"></param>
		/// <param name = "diagnosticInfo"></param>
        /// <param name="address"></param>
        /// <returns>written value status code</returns>
		public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
		{
			StatusCode status = StatusCode.Good;
			// Both out values are assigned before the try, so they exist on every return path; a
			// successful write replaces them with the data source's results.
			result = new ItemResult(new ItemIdentifier(itemToWrite.Name), StatusCode.BadCode);
			diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);
			try
			{
				// get the item identity
				ModbusAlarmIndexedDataItemDefinition identityItem = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name) as ModbusAlarmIndexedDataItemDefinition;
				
                // Precondition: the named item must be configured as an indexed alarm definition,
                // with a DataItem element whose value names another data item definition.
                ElementDefinition defItem = identityItem.GetElement("DataItem") as ElementDefinition;
				ModbusDataItemDefinition dataItem = m_DataSource.ModbusConfiguration.GetDataItemDefinition(defItem.Value);
				// The ReadItem and WriteItem element values are names of further definitions,
				// which are resolved in the next two lines.
				ElementDefinition readItem = dataItem.GetElement("ReadItem") as ElementDefinition;
				ElementDefinition writeItem = dataItem.GetElement("WriteItem") as ElementDefinition;
				ModbusDataItemDefinition readIdentity = m_DataSource.ModbusConfiguration.GetDataItemDefinition(readItem.Value);
				ModbusDataItemDefinition writeIdentity = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeItem.Value);
				ModbusItemResult opResult = null;
				// The first write sends the alarm's own Index. For example, an indexed alarm with
				// Index 5 writes 5 to the write definition. The data source's status becomes the
				// return value.
				status = m_DataSource.Write(context, new ModbusItemValue(writeIdentity, identityItem.Index), out opResult, out diagnosticInfo, address);
				// setting out property 
				result.StatusCode = opResult.StatusCode;
				// The second write happens only after a good first write; otherwise result keeps
				// the first write's failure code.
				if (StatusCode.IsGood(opResult.StatusCode))
				{
					// Writes 0 to the read definition; its status and diagnostic replace those of
					// the first write.
					status = m_DataSource.Write(context, new ModbusItemValue(readIdentity, 0), out opResult, out diagnosticInfo, address);
					result.StatusCode = opResult.StatusCode;
				}
			}
			catch (ConfigurationException ce)
			{
				// Only ConfigurationException is handled; its status becomes both the result
				// status and the returned status.
				log.Error<ConfigurationException>(ce);
				result.StatusCode = ce.StatusCode;
				status = ce.StatusCode;
				diagnosticInfo = ce.DiagnosticInfo;
			}

			return status;
		}

        /// <summary>
        /// Write of indexed alarms.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToWrite"></param>
        /// <param name="result"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns>STATUS CODE</returns>
		public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
		{
			StatusCode status = StatusCode.Good;
			result = new ItemResult(new ItemIdentifier(itemToWrite.Name), StatusCode.BadCode);
			diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);
			try
			{
				// get the item identity
				ModbusAlarmIndexedDataItemDefinition identityItem = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name) as ModbusAlarmIndexedDataItemDefinition;
				ElementDefinition defItem = identityItem.GetElement("DataItem") as ElementDefinition;
				ModbusDataItemDefinition dataItem = m_DataSource.ModbusConfiguration.GetDataItemDefinition(defItem.Value);
				ElementDefinition readItem = dataItem.GetElement("ReadItem") as ElementDefinition;
				ElementDefinition writeItem = dataItem.GetElement("WriteItem") as ElementDefinition;
				ModbusDataItemDefinition readIdentity = m_DataSource.ModbusConfiguration.GetDataItemDefinition(readItem.Value);
				ModbusDataItemDefinition writeIdentity = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeItem.Value);

				ModbusItemResult opResult = null;
				// Same sequence as the address overload, but with no explicit address.
				status = m_DataSource.Write(context, new ModbusItemValue(writeIdentity, identityItem.Index), out opResult, out diagnosticInfo);

				// setting out property 
                result.StatusCode = opResult.StatusCode;
				// The read definition is reset to 0 only after a good write of the index.
				if (StatusCode.IsGood(opResult.StatusCode))
				{
					status = m_DataSource.Write(context, new ModbusItemValue(readIdentity, 0), out opResult, out diagnosticInfo);
					result.StatusCode = opResult.StatusCode;
				}
			}
			catch (ConfigurationException ce)
			{
				log.Error<ConfigurationException>(ce);
				result.StatusCode = ce.StatusCode;
				status = ce.StatusCode;
				diagnosticInfo = ce.DiagnosticInfo;
			}

			return status;
		}
	}
}
