/*
 * Answers a read for one item with the first of four polling slots, 0 to 3, whose polled-variable
 * code equals 185, or -1 if none does. The handler reads two PolledVariableCode items and two
 * DEN_PolledVariable_Code items in one base read, and MassFlowAssignedtoAnySlot scans them in that
 * order.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class MassFlowPollingSlotReadHandler : ReadHandler
	{
		public MassFlowPollingSlotReadHandler(IModbusDataSource dataSource)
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
			// The result takes the first requested item's name, so itemsToRead must not be empty.
			ItemValueResult itemValueResult = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name);
			sourceItems.Add(new Item("PolledVariableCode1"));
			sourceItems.Add(new Item("PolledVariableCode2"));
			// The order of these four adds fixes indexes 0 to 3, which MassFlowAssignedtoAnySlot
			// reads by position.
			sourceItems.Add(new Item("DEN_PolledVariable_Code3"));
			sourceItems.Add(new Item("DEN_PolledVariable_Code4"));
			// This status is returned as is; the slot search runs on whatever values came back.
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			int slot = MassFlowAssignedtoAnySlot(sourceValues);
			itemValueResult.Value = slot;
			values.Add(itemValueResult);
			return result;
		}

		private int MassFlowAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			// The checks run from slot 0 upward and stop at the first match. For example, codes
			// {0, 185, 185, 0} give 1, and a null value simply skips that slot.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == 185)
			{
				return 0;
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == 185)
			{
				return 1;
			}
			if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null && Convert.ToInt32(newResultCollection[2].Value) == 185)
			{
				return 2;
			}
			if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null && Convert.ToInt32(newResultCollection[3].Value) == 185)
			{
				return 3;
			}
			return -1;
		}
	}
}
