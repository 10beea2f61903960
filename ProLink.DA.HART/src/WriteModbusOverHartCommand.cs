/*
 * Sends a Modbus write carried inside a HART command. It fills the request fields from the
 * caller's items, taking the data type and starting address from configuration when the caller
 * doesn't supply them. It then executes the command and reports one result per item. The full
 * constructor builds the request and response field sets once, and Write refills the request set
 * on every call. The data type decides which value field gets the payload. After a good status,
 * the written values are copied into configuration, so later writes that omit them reuse the last
 * values sent.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
	/// <summary>
	/// Custom HART Command for WriteModbusOverHart
	/// </summary>
	public class WriteModbusOverHartCommand : HartCommand
	{
		#region Constructors
		public WriteModbusOverHartCommand() { }

		public WriteModbusOverHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
			: base(dataSource, tag, config, channel)
		{
			// Write relies on these sets being present, and the parameterless constructor doesn't
			// build them here.
			Request.Parameters = GetWriteParameterCollection();
			Response.Parameters = GetReadParameterCollection();
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Executes the command with the new configuration.
		/// </summary>
		/// <param name="context">The context for the current operation.</param>
		/// <param name="itemsToWrite">The items and values to write.</param>
		/// <param name="results">The results.</param>
		/// <param name="diagnosticInfo">The diagnostics information.</param>
		/// <returns></returns>
		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

			StatusCode statusCode = StatusCode.Good;
			results = new ItemResultCollection();
			diagnosticInfo = null;
			object value = null;

			// Get value if present
			if (itemsToWrite.Contains("ModbusDataValue"))
			{
				value = itemsToWrite["ModbusDataValue"].Value;
			}

			// Every request field is zeroed first, so value fields that don't match the chosen
			// data type go out as zero and no value from an earlier call carries over.
			foreach (var param in Request.Parameters)
			{
				param.Value = 0;
			}

			// Set Data type if present, otherwise get from configuration
			int dataType = 0;
			HartParameter parameter = Request.Parameters.Find("ModbusHartDataType");
			if (parameter != null)
			{
				if (itemsToWrite.Contains("ModbusHartDataType"))
				{
					parameter.Value = itemsToWrite["ModbusHartDataType"].Value;
				}
				else
				{
					var valueConfig = Configuration.GetDataItemDefinition("ModbusOverHartDataType");
					parameter.Value = valueConfig.Value;
				}

				// The data type stays 0 when the request has no data type field, so the switch
				// below then sets no value field.
				dataType = Convert.ToInt16(parameter.Value);
			}

			// Set address if present, otherwise get from configuration
			parameter = Request.Parameters.Find("ModbusStartingAddress");
			if (parameter != null)
			{
				if (itemsToWrite.Contains("ModbusStartingAddress"))
				{
					parameter.Value = itemsToWrite["ModbusStartingAddress"].Value;
				}
				else
				{
					var valueConfig = Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");
					parameter.Value = valueConfig.Value;
				}
			}

			// Set appropriate memory type and value
			if (value != null)
			{
				switch (dataType.ToString())
				{
					case "1":
						parameter = Request.Parameters.Find("ModbusCoilValue");
						if (parameter != null)
						{
							var valueText = value.ToString();
							valueText = valueText.ToLower(); // Deal with both True, False and 0,1 value formats...
							// Matching is case-insensitive, and any other text, such as "yes" or
							// "2", sends false.
							if (valueText == "true" || valueText == "1")
							{
								parameter.Value = true;
							}
							else
							{
								parameter.Value = false;
							}
						}
						break;

					case "2":
						parameter = Request.Parameters.Find("ModbusUInt16Value");
						if (parameter != null && value != null)
						{
							parameter.Value = value;
						}
						break;

					case "3":
						var type = value.GetType();
						var modbusInt32HighwordTag = Request.Parameters.Find("ModbusUInt32Value_HiWord");
						var modbusInt32LowwordTag = Request.Parameters.Find("ModbusUInt32Value_LoWord");
						// An int is split into two 16-bit words, for example 0x12345678 gives high
						// word 0x1234 and low word 0x5678, and -1 gives 0xFFFF for both words
						// because of the mask. Any other type goes through Convert.ToUInt32
						// instead.
						if (type.Equals(typeof(int)))
						{
							var intValue = Convert.ToInt32(value);
							modbusInt32HighwordTag.Value = (intValue >> 16) & 0xFFFF;
							modbusInt32LowwordTag.Value = intValue & 0x0000FFFF;
						}
						else
						{
							var uintValue = Convert.ToUInt32(value);
							modbusInt32HighwordTag.Value = (uintValue & 0xFFFF0000) >> 16;
							modbusInt32LowwordTag.Value = uintValue & 0x0000FFFF;
						}

						break;

					case "4":
						parameter = Request.Parameters.Find("ModbusFloatValue");
						if (parameter != null && value != null)
						{
							parameter.Value = value;
						}
						break;
				}
			}

			// Execute the HART command
			statusCode = ExecuteCommand();
			// Every item gets the same status, because the whole request is sent as one command.
			foreach (var item in itemsToWrite)
			{
				var result = new ItemResult(new ItemIdentifier(item.Name));
				result.StatusCode = statusCode.Code;
				results.Add(result);

				// Update Configuration with latest values sent to device
				if (StatusCode.IsGood(statusCode))
				{
					var config = Configuration.GetDataItemDefinition(item.Name);
					// Data type and starting address are stored under different configuration
					// names, so they are mapped here. Other items update a definition of the same
					// name if one exists.
					if (item.Name == "ModbusHartDataType")
					{
						config = Configuration.GetDataItemDefinition("ModbusOverHartDataType");
					}
					else if (item.Name == "ModbusStartingAddress")
					{
						config = Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");
					}

					if (config != null)
					{
						// Configuration keeps values as text, so the value is converted with
						// Convert.ToString before it is stored.
						config.Value = Convert.ToString(item.Value);
					}
				}
			}

			return statusCode;
		}

		#endregion

	}

}
