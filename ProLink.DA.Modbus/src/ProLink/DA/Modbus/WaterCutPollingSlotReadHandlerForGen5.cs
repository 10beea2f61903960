/*
 * Answers a read for one item with the polling slot, 0 or 1, whose polled-variable code equals 74,
 * or -1 if neither holds it. The handler reads both polled-variable codes through the base
 * handler, and PressureAssignedtoAnySlot checks slot 0 before slot 1.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class WaterCutPollingSlotReadHandlerForGen5 : ReadHandler
	{
		public WaterCutPollingSlotReadHandlerForGen5(IModbusDataSource dataSource)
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
			// The answer is named after itemsToRead[0], so the request must not be empty.
			ItemValueResult itemValueResult = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name);
			sourceItems.Add(new Item("PolledVariableCode1"));
			sourceItems.Add(new Item("PolledVariableCode2"));
			// Its status is passed back as is, whatever slot is found.
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			int slot = PressureAssignedtoAnySlot(sourceValues);
			itemValueResult.Value = slot;
			values.Add(itemValueResult);
			return result;
		}

		private int PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			// Contains checks the name, and the value is taken by position, so the add order in
			// Read must match. For example, {0, 74} gives 1 and {74, 74} gives 0.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == 74)
			{
				return 0;
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == 74)
			{
				return 1;
			}
			return -1;
		}
	}
}
