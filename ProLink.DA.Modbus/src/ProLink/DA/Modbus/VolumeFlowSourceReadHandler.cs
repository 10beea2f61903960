using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	/// <summary>
	/// Answers a read for one item with 1 if any of four polled-variable codes equals 177 and 0
	/// otherwise. The handler fetches the four codes in one base read, and
	/// PressureAssignedtoAnySlot reduces them to a bool that Read maps to 1 or 0.
	/// </summary>
	public class VolumeFlowSourceReadHandler : ReadHandler
	{
		public VolumeFlowSourceReadHandler(IModbusDataSource dataSource)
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
			// The answer carries the first requested item's name, so itemsToRead must hold at
			// least one entry.
			ItemValueResult itemValueResult = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name);
			sourceItems.Add(new Item("PolledVariableCode1"));
			sourceItems.Add(new Item("PolledVariableCode2"));
			sourceItems.Add(new Item("DEN_PolledVariable_Code3"));
			sourceItems.Add(new Item("DEN_PolledVariable_Code4"));
			// Its status is passed back unchanged, whatever the match result.
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			bool assigned = PressureAssignedtoAnySlot(sourceValues);
			itemValueResult.Value = (assigned ? 1 : 0);
			values.Add(itemValueResult);
			return result;
		}

		/// <summary>
		/// Each flag stays false unless its value is non-null and equals 177, so any one slot is
		/// enough. For example, {177, 0, null, 0} gives true.
		/// </summary>
		private bool PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			bool inSlot1 = false;
			bool inSlot2 = false;
			bool inSlot3 = false;
			bool inSlot4 = false;
			// Contains checks the name, but the value is read from the index set by the add order
			// in Read.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				inSlot1 = (Convert.ToInt32(newResultCollection[0].Value) == 177);
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				inSlot2 = (Convert.ToInt32(newResultCollection[1].Value) == 177);
			}
			if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null)
			{
				inSlot3 = (Convert.ToInt32(newResultCollection[2].Value) == 177);
			}
			if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null)
			{
				inSlot4 = (Convert.ToInt32(newResultCollection[3].Value) == 177);
			}
			if (inSlot1 || inSlot2 || inSlot3 || inSlot4)
			{
				return true;
			}
			return false;
		}
	}
}
