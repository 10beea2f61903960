/*
 * Condenses many device status flags into one priority code per requested item. The three name
 * lists are merged into a single inner read. Each returned flag that converts to true is then
 * matched against the lists: critical gives 1, maintenance 2, advisory 3 and none 0. Every
 * requested item receives the same code, because the scan runs over the same read result each
 * time.
 */
using System;
using System.Linq;
using ProLink.Core;
using Util = ProLink.Core.Util;

namespace ProLink.DA.HART
{
	public class RF_8732EDeviceStatusReadCommand : HartCommand
	{
		/// <summary>
		/// Any true flag in this group yields code 2 unless a critical flag is also true.
		/// </summary>
		private readonly string[] _MaintenanceItems =
		{
			"SENSOR_OUT_OF_RANGE",
			"GND_WIRE_FAULT",
			"HIGH_PROCESS_NOISE",
			"DIGITAL_TRIM_FAILURE",
			"AUTO_ZERO_FAILURE",
			"UNIV_TRIM_BAD",
			"ELECTRODE_RESIST_ERR",
			"COIL_RESIST_ERR",
			"COIL_INDUCT_ERR",
			"AO_FB_ERR",
			"INT_FLOW_SIM_TEST_FAILED",
			"ELECTRODE_COAT_LIM_2",
			"COIL_POWER_LIMIT",
			"AO_COMM_ERROR",
			"COIL_OVER_CURRENT",
			"AO_SATURATED",
			"AO_OUT_OF_RANGE",
			"PULSE_OUTPUT_SAT_ERR",
			"ELECTRODE_SATURATED"
		};

		private readonly string[] _AdvisoryItems =
		{
			"PULSE_OUT_FIXED",
			"FLOW_LIM_1",
			"FLOW_LIM_2",
			"TOTAL_LIM_1",
			"ELECTRODE_COAT_LIM_1",
			"REVERSE_FLOW_DETECTED",
			"EMPTY_PIPE_DETECTED",
			"DIAG_ANALOG_ALERT_ACTIVE",
			"OUTPUT_AT_ALARM_LEVEL",
			"DIAG_STATUS_ALERT_ACTIVE",
			"DIG_IO_ACTIVE_1",
			"DIG_IO_ACTIVE_2",
			"PV_ANALOG_OUTPUT_FIXED",
			"CONFIG_CHANGED"
		};
		/// <summary>
		/// This is the highest-priority group; a single true flag here makes the code 1.
		/// </summary>
		private readonly string[] _CriticalItems =
		{
		 "ELECTRONICS_FAILURE",
		 "COIL_CURRENT_ZERO",
		 "ELEC_TEMP_OUT_OF_RANGE"
		};

		public RF_8732EDeviceStatusReadCommand() { }
		public RF_8732EDeviceStatusReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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
			// One read fetches every listed flag. The caller's context is only checked, and
			// diagnosticInfo is replaced by this read's entries.
			result = _impl.Read(new OperationContext(), itemsToRead2, out allValues, out diagnosticInfo);
			
			foreach (var item in itemsToRead)
			{
				var definition = Configuration.GetDataItemDefinition(item.Name);
				var val = new ItemValueResult(new ItemIdentifier(item.Name));
				foreach (var valueResult in allValues)
				{
					// Convert.ToBoolean gives false for a null value and throws on a string other
					// than true or false. Leaving the loop on a critical hit does not change the
					// code, since critical outranks the other groups.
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
				// Example: if AO_SATURATED and CONFIG_CHANGED are true and no critical flag is
				// set, the code is 2; if only CONFIG_CHANGED is true, it is 3.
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
						if (IsAdvisoryLeastImportance)
							val.Value = 3;
						else
							val.Value = 0;
					}
				}
				// Item status is Good even when the inner read failed; the read's status comes
				// back only as the return value.
				val.StatusCode = StatusCode.Good;
				values.Add(val);
			}
			
			return result;
		}
	}
}
