/*
 * Answers a read for one item with the polling slot, 0 or 1, whose polled-variable code equals 71,
 * or -1 if neither holds it. The handler reads both polled-variable codes through the base
 * handler, and PressureAssignedtoAnySlot scans them in order.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class WaterCutPollingSlotReadHandler : ReadHandler
	{
		public WaterCutPollingSlotReadHandler(IModbusDataSource dataSource)
			: base(dataSource)
		{
		}

		public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
		{
			ItemCollection sourceItems = new ItemCollection();
			ItemValueResultCollection sourceValues = null;
			DiagnosticInfoCollection sourceDiagnostics = null;
			values = new ItemValueResultCollection();
			diagnosticInfoCollection = new DiagnosticInfoCollection();
			// Only the first requested item is answered, so itemsToRead needs at least one entry.
			ItemValueResult itemValueResult = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name);
			sourceItems.Add(new Item("PolledVariableCode1"));
			sourceItems.Add(new Item("PolledVariableCode2"));
			// This status is returned unchanged, even when the result is -1.
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			int slot = PressureAssignedtoAnySlot(sourceValues);
			itemValueResult.Value = slot;
			values.Add(itemValueResult);
			return result;
		}

		private int PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			// Contains matches by name, but the value is read by position, relying on results
			// arriving in request order. For example, {71, 71} gives 0 and {null, 71} gives 1.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == 71)
			{
				return 0;
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == 71)
			{
				return 1;
			}
			return -1;
		}
	}
}
