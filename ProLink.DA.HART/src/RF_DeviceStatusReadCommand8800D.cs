/*
 * Reduces the device's status flags to one priority code per requested item. The critical,
 * maintenance and advisory name lists are combined into one inner read. Each returned value that
 * converts to true is looked up in the lists, and the highest group found sets the code: 1 for
 * critical, 2 for maintenance, 3 for advisory and 0 otherwise. Every requested item gets that same
 * code.
 */
using System;
using System.Linq;
using ProLink.Core;
using Util = ProLink.Core.Util;

namespace ProLink.DA.HART
{
	public class RF_DeviceStatusReadCommand8800D : HartCommand
	{
		/// <summary>
		/// A true value for any of these names gives code 1 regardless of the other groups.
		/// </summary>
		private readonly string[] _CriticalItems =
		{
			"CJ_RTD_FAILURE",
			"COPR_COEFF_BAD",
			"COPROC_ERR",
			"DIGITAL_FILT_NOT_RPRT",
			"EE_FACTRY_AREA_BAD",
			"NVMEM_ERROR",
			"PROC_TEMP_ELECT_FAILURE",
			"RAM_TEST_ERROR",
			"ROM_CHKSUM_ERROR",
			"SD2_COMM_FAULT",
			"SD2_PULSE_FAULT",
			"SW_DETECTED_ERR",
			"TACONITE_FAILURE",
			"THERM_CPL_OPEN"
		};

		/// <summary>
		/// Any true value here gives code 2 when no critical name is true.
		/// </summary>
		private readonly string[] _MaintenanceItems =
		{
			"AMBIENT_TEMP_ALARM",
			"CJ_TEMP_GT_SENSOR_LIM",
			"CJ_TEMP_LT_SENSOR_LIM",
			"FIXED_PROC_TEMP_ACTIVE",
			"LFC_OVERRANGE",
			"LOW_LOOP_VOLTAGE",
			"LP_OVERRANGE",
			"PARAMS_NOT_CONFIG",
			"TRIGGER_OVERRANGE",
			"primary_variable_out_of_limits_string",
			"non_primary_variable_out_of_limits_string",
			"analog_output_saturated_string",
		};

		/// <summary>
		/// This is the lowest-priority group; it decides the code only when no critical or
		/// maintenance flag is true.
		/// </summary>
		private readonly string[] _AdvisoryItems =
		{
			"configuration_changed_string",
			"FLOW_SIMULATION",
			"FLOW_SIGNAL_INJECT",
			"PROC_TEMP_GT_SAT_STEAM_LIM",
			"PROC_TEMP_LT_SAT_STEAM_LIM",
			"PROC_TEMP_OUT_OF_RANGE",
			"PVFixed_byDeviceStatus_3",
			"POFIXED_FREQ",
			"SMART_FLUID"
		};

		public RF_DeviceStatusReadCommand8800D()
		{
			
		}
		public RF_DeviceStatusReadCommand8800D(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
			: base(dataSource, tag, config, channel) { }

		public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) 
		{
			Util.Guard.ArgumentNotNull(context, "context");
			Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

			var result = StatusCode.Good;
			values = new ItemValueResultCollection();
			var allValues = new ItemValueResultCollection();
			diagnosticInfo = new DiagnosticInfoCollection();
			var itemsToRead2 = new ItemCollection();
			foreach (var m in _MaintenanceItems)
			{
				var item = new Item(m);
				itemsToRead2.Add(item);
			}
			foreach (var a in _AdvisoryItems)
			{
				var item = new Item(a);
				itemsToRead2.Add(item);
			}
			foreach (var c in _CriticalItems)
			{
				var item = new Item(c);
				itemsToRead2.Add(item);
			}
			bool IsCriticalMostImportance = false;
			bool IsMaintenanceMiddleImportance = false;
			bool IsAdvisoryLeastImportance = false;
			// A new context is passed in place of the caller's, and diagnosticInfo ends up holding
			// the inner read's entries.
			result = _impl.Read(new OperationContext(), itemsToRead2, out allValues, out diagnosticInfo);
			
			foreach (var item in itemsToRead)
			{
				var definition = Configuration.GetDataItemDefinition(item.Name);
				var val = new ItemValueResult(new ItemIdentifier(item.Name));
				// The flags persist across requested items, but allValues is the same for each, so
				// every item gets the same code. A null value converts to false.
				foreach (var valueResult in allValues)
				{
					if (_CriticalItems.Contains(valueResult.Name) && Convert.ToBoolean(valueResult.Value))
					{
						IsCriticalMostImportance = true;
						break;
					}
					if (_MaintenanceItems.Contains(valueResult.Name) && Convert.ToBoolean(valueResult.Value))
					{
						IsMaintenanceMiddleImportance = true;
					}
					if (_AdvisoryItems.Contains(valueResult.Name) && Convert.ToBoolean(valueResult.Value))
					{
						IsAdvisoryLeastImportance = true;
					}

					
				}
				if (IsCriticalMostImportance)
				{
					val.Value = 1;
				}
				else
				{
					if (IsMaintenanceMiddleImportance)
						val.Value = 2;
					else
					{
						// Example: if FLOW_SIMULATION is true and all other flags are false, the
						// code is 3; if LOW_LOOP_VOLTAGE is also true, it becomes 2.
						if (IsAdvisoryLeastImportance)
							val.Value = 3;
						else
							val.Value = 0;
					}
				}
				// Status is set to Good regardless of the inner read's outcome; that outcome is
				// only returned.
				val.StatusCode = StatusCode.Good;
				values.Add(val);
			}
			
			return result;
		}
	}
}
