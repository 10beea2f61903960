/*
 * Provides the general write path for a named data item. The item's definition is looked up by
 * name and wrapped with the requested value, then passed to the data source, with or without an
 * explicit address. result starts with status 0x80730000u and takes the data source's status only
 * when a ModbusItemResult comes back. A ConfigurationException is logged and copied into result
 * and diagnosticInfo.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
	/// <summary>
	/// Write Handler For Modbus Details 
	/// </summary>
	public class WriteHandler : IWriteHandler
	{
		private static readonly Logger log = LogManager.GetCurrentClassLogger();

		private readonly IModbusDataSource m_DataSource;
        public string Name { get; set; }

		/// <summary>
		/// Write Handler For Modbus Data Item
        /// Constructor
		/// Setting The Received Values 
		/// </summary>
		/// <param name = "dataSource">Configuration</param>
		public WriteHandler(IModbusDataSource dataSource)
		{
		    m_DataSource = dataSource;
		}

		public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
		{
			StatusCode status = StatusCode.Good;
			result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
			// This initial status stays in place whenever the data source leaves modbusResult
			// null.
			result.StatusCode = (StatusCode)0x80730000u;
			diagnosticInfo = null;
			try
			{
				// The definition is used as returned by the lookup; a ConfigurationException
				// raised here or in the write is handled below.
				ModbusItemValue modbusItemValue = new ModbusItemValue(m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name), itemToWrite.Value);
				ModbusItemResult modbusResult = null;
				status = m_DataSource.Write(context, modbusItemValue, out modbusResult, out diagnosticInfo);
				if (modbusResult != null) 
				{
				    result.StatusCode = modbusResult.StatusCode;
				}
			}
			catch (ConfigurationException ce)
			{
				log.Error<ConfigurationException>(ce);
				result.StatusCode = ce.StatusCode;
				// The returned status is not set here, so it stays Good on this path while result
				// carries the exception's code.
				diagnosticInfo = ce.DiagnosticInfo;
			}

			return status;
		}

		/// <summary>
		/// Writes the data item value to the given address.
		/// </summary>
		/// <param name = "context"></param>
		/// <param name = "itemToWrite"></param>
		/// <param name = "result"></param>
		/// <param name = "diagnosticInfo"></param>
        /// <param name="address"></param>
        /// <returns>STATUS CODE</returns>
		public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
		{
			StatusCode status = StatusCode.Good;
			result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
			result.StatusCode = (StatusCode)0x80730000u;
			diagnosticInfo = null;
			try
			{
				ModbusItemValue modbusItemValue = new ModbusItemValue(m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name), itemToWrite.Value);

				ModbusItemResult modbusResult = null;
                // The address is passed through unchanged; otherwise this overload behaves the
                // same as the one above.
                status = m_DataSource.Write(context, modbusItemValue, out modbusResult, out diagnosticInfo, address);
				if (modbusResult != null)
				{
				    result.StatusCode = modbusResult.StatusCode;
				}
			}
			catch (ConfigurationException ce)
			{
				log.Error<ConfigurationException>(ce);
				result.StatusCode = ce.StatusCode;
				diagnosticInfo = ce.DiagnosticInfo;
			}
			return status;
		}
	}
}
