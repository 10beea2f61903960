/*
 * Returns which of the two polled-variable slots holds the PressOut code: 0 for the first, 1 for
 * the second, -1 for neither. Read requests both slot codes and then both control codes, so the
 * results land at positions 0 to 3, and PressureAssignedtoAnySlot relies on that order. When both
 * slots hold PressOut, the control codes decide the slot.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class PressurePollingSlotGen5ReadHandler : ReadHandler
	{
		public PressurePollingSlotGen5ReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
		{

		}

		public override ProLink.Core.StatusCode Read(ProLink.Core.OperationContext context, ProLink.Core.ItemCollection itemsToRead, out ProLink.Core.ItemValueResultCollection values, out ProLink.Core.DiagnosticInfoCollection diagnosticInfoCollection)
		{
			ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
			ProLink.Core.ItemValueResultCollection resultCollection = null;
			ProLink.Core.DiagnosticInfoCollection diagnostic = null;

			values = new ProLink.Core.ItemValueResultCollection();
			diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();
			// itemsToRead must hold at least one item, and only the first item's name labels the
			// slot index that is returned.
			ProLink.Core.ItemValueResult result = new ProLink.Core.ItemValueResult(itemsToRead[0].Name, 0u);
		

			items.Add(new Item("PolledVariableCode1"));
			items.Add(new Item("PolledVariableCode2"));
			items.Add(new Item("PollingControlCode1"));
			items.Add(new Item("PollingControlCode2"));
		
			ProLink.Core.StatusCode statusCode = base.Read(context, items, out resultCollection, out diagnostic);
			int isPressureinsideSlot = PressureAssignedtoAnySlot(resultCollection);
			
			result.Value = isPressureinsideSlot;
			values.Add(result);
			return statusCode;
		}


		private int PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				if (Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.PressOut && Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.PressOut)
				{
					// This settles the case where both slots hold PressOut: a nonzero first
					// control code selects slot 0 before the second control code is checked.
					if (Convert.ToInt16(newResultCollection[2].Value) != 0)
					{
						return 0;
					}

					if (Convert.ToInt16(newResultCollection[3].Value) != 0)
					{
						return 1;
					}
				}
            }
			// Reached when only one slot holds PressOut, or when both do and both control codes
			// are zero. For example, slot codes PressOut and PressOut with controls 0 and 0 fall
			// through to here and return 0.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				if (Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.PressOut)
				{
					return 0;
				}
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				if (Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.PressOut)
				{
					return 1;
				}
			}
           
			return -1;
		
		}

				
	}
}
