/*
 * Answers a read for one item with the polling slot, 0 or 1, whose polled-variable code equals
 * 178, or -1 if neither slot holds it. The handler reads the two polled-variable codes through the
 * base handler and hands them to PressureAssignedtoAnySlot, which scans them in order.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class GasDensityPollingSlotReadHandler : ReadHandler
	{
		public GasDensityPollingSlotReadHandler(IModbusDataSource dataSource)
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
			// Only the first requested item is answered, under its own name, so itemsToRead must
			// hold at least one entry.
			ItemValueResult itemValueResult = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name);
			sourceItems.Add(new Item("PolledVariableCode1"));
			sourceItems.Add(new Item("PolledVariableCode2"));
			// This inner read's status is returned unchanged, even when the slot search finds
			// nothing.
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			int slot = PressureAssignedtoAnySlot(sourceValues);
			itemValueResult.Value = slot;
			values.Add(itemValueResult);
			return result;
		}

		private int PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			// Contains matches by name but the value is taken by position, so results must come
			// back in the order they were added in Read. If both slots hold 178, slot 0 wins.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == 178)
			{
				return 0;
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == 178)
			{
				return 1;
			}
			// A null value or any other code in both slots ends here.
			return -1;
		}
	}
}
