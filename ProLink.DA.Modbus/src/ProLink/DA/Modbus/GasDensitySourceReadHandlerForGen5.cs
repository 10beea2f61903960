/*
 * Reports 1 when either of the two polled-variable slots holds code 193, otherwise 0, as the value
 * of the single requested item. Read asks the base handler for both slot codes in a fixed order,
 * then PressureAssignedtoAnySlot checks the returned results by position to set the flag.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class GasDensitySourceReadHandlerForGen5 : ReadHandler
	{
		public GasDensitySourceReadHandlerForGen5(IModbusDataSource dataSource) : base(dataSource)
		{

		}

		public override ProLink.Core.StatusCode Read(ProLink.Core.OperationContext context, ProLink.Core.ItemCollection itemsToRead, out ProLink.Core.ItemValueResultCollection values, out ProLink.Core.DiagnosticInfoCollection diagnosticInfoCollection)
		{
			ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
			ProLink.Core.ItemValueResultCollection resultCollection = null;
			ProLink.Core.DiagnosticInfoCollection diagnostic = null;

			values = new ProLink.Core.ItemValueResultCollection();
			diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();
			// Only the first requested item is answered, so itemsToRead must hold at least one
			// entry; its name labels the result.
			ProLink.Core.ItemValueResult result = new ProLink.Core.ItemValueResult(itemsToRead[0].Name, 0u);
		

			items.Add(new Item("PolledVariableCode1"));
			items.Add(new Item("PolledVariableCode2"));
			
			// The status of this read is passed back unchanged, but its diagnostics are dropped
			// and the caller gets an empty diagnostic collection.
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
			
			// Position 0 is PolledVariableCode1 because Read added that item first; a missing or
			// null value leaves the slot flag false.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				isSlotPV = Convert.ToInt32(newResultCollection[0].Value) == 193;
			}
			
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				isSlotSV = Convert.ToInt32(newResultCollection[1].Value) == 193;
			}
			if (isSlotPV | isSlotSV)
			{
				return true;
			}
			return false;
		}
	}
}
