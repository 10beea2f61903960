/*
 * Answers a read for one item with the polling slot, 0 or 1, whose polled-variable code equals
 * 193, or -1 if neither slot holds it. The handler reads the two polled-variable codes through the
 * base handler, and PressureAssignedtoAnySlot scans them in order.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class GasDensityPollingSlotReadHandlerForGen5 : ReadHandler
	{
		public GasDensityPollingSlotReadHandlerForGen5(IModbusDataSource dataSource)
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
			// This status is passed back unchanged whatever the slot search finds.
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			int slot = PressureAssignedtoAnySlot(sourceValues);
			itemValueResult.Value = slot;
			values.Add(itemValueResult);
			return result;
		}

		private int PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			// Contains matches by name, but the value is read by position, which relies on results
			// arriving in request order. For example, codes {193, 193} give 0 and {0, 193} give 1.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == 193)
			{
				return 0;
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == 193)
			{
				return 1;
			}
			return -1;
		}
	}
}
