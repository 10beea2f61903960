/*
 * Reports 1 when either polled-variable slot holds code 71, otherwise 0, as the value of the first
 * requested item. Read fetches PolledVariableCode1 and PolledVariableCode2 through the base
 * handler and hands the results to PressureAssignedtoAnySlot, which checks them by position.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class NOCSourceReadHandler : ReadHandler
	{
		
		public NOCSourceReadHandler(IModbusDataSource dataSource) : base(dataSource)
		{

		}

		public override ProLink.Core.StatusCode Read(ProLink.Core.OperationContext context, ProLink.Core.ItemCollection itemsToRead, out ProLink.Core.ItemValueResultCollection values, out ProLink.Core.DiagnosticInfoCollection diagnosticInfoCollection)
		{
			ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
			ProLink.Core.ItemValueResultCollection resultCollection = null;
			ProLink.Core.DiagnosticInfoCollection diagnostic = null;

			values = new ProLink.Core.ItemValueResultCollection();
			diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();
			ProLink.Core.ItemValueResult result = new ProLink.Core.ItemValueResult(itemsToRead[0].Name, 0u);
		

			items.Add(new Item("PolledVariableCode1"));
			items.Add(new Item("PolledVariableCode2"));
			
			// The returned status is that of this base read, and the result is still built
			// afterwards, so a slot whose value came back null simply counts as not holding the
			// code.
			ProLink.Core.StatusCode statusCode = base.Read(context, items, out resultCollection, out diagnostic);
			bool isPressureEnabled = PressureAssignedtoAnySlot(resultCollection);
			
			result.Value = ((isPressureEnabled == true) ? 1 : 0);
			values.Add(result);
			return statusCode;
		}

		private bool PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			bool isSlotPV = false;
			bool isSlotSV = false;
			
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				isSlotPV = Convert.ToInt32(newResultCollection[0].Value) == 71;
			}
			
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				isSlotSV = Convert.ToInt32(newResultCollection[1].Value) == 71;
			}
			// Example: slot codes 5 and 71 give false and then true, so the OR yields true and
			// Read stores 1.
			if (isSlotPV | isSlotSV)
			{
				return true;
			}
			return false;
		}

	}
}
