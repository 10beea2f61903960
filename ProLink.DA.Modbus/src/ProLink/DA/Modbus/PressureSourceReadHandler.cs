/*
 * Reports 1 when the PressOut code appears in any polled-variable slot and 0 otherwise, as the
 * value of the first requested item. Read builds the list of slot items, adding the two DEN_ slot
 * codes only for MPFM devices, and the base handler fetches them. PressureAssignedtoAnySlot then
 * reads the results by position and ORs one flag per slot. Unlike the slot-index handlers, it
 * reports only whether the code is present, not which slot holds it.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	/// <summary>
	/// Reads whether pressure is assigned to any polling slot.
	/// </summary>
	public class PressureSourceReadHandler : ReadHandler
	{
		/// <summary>
		/// Sets the Datasource
		/// </summary>
		/// <param name="dataSource"></param>
		public PressureSourceReadHandler(IModbusDataSource dataSource) : base(dataSource)
		{

		}

		/// <summary>
		/// Reads from the device
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemsToRead"></param>
		/// <param name="values"></param>
		/// <param name="diagnosticInfoCollection"></param>
		/// <returns></returns>
		public override ProLink.Core.StatusCode Read(ProLink.Core.OperationContext context, ProLink.Core.ItemCollection itemsToRead, out ProLink.Core.ItemValueResultCollection values, out ProLink.Core.DiagnosticInfoCollection diagnosticInfoCollection)
		{
			ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
			ProLink.Core.ItemValueResultCollection resultCollection = null;
			ProLink.Core.DiagnosticInfoCollection diagnostic = null;

			values = new ProLink.Core.ItemValueResultCollection();
			diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();
			// The result starts as 0u and is replaced below, so the caller sees 1 or 0 as an int.
			ProLink.Core.ItemValueResult result = new ProLink.Core.ItemValueResult(itemsToRead[0].Name, 0u);
		

			items.Add(new Item("PolledVariableCode1"));
			items.Add(new Item("PolledVariableCode2"));
			if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
			{
				items.Add(new Item("DEN_PolledVariable_Code3"));
				items.Add(new Item("DEN_PolledVariable_Code4"));
			}
			// The base status is returned as is, while this read's diagnostics are discarded and
			// the caller's diagnostic collection stays empty.
			ProLink.Core.StatusCode statusCode = base.Read(context, items, out resultCollection, out diagnostic);
			bool isPressureEnabled = PressureAssignedtoAnySlot(resultCollection);
			
			result.Value = ((isPressureEnabled == true) ? 1 : 0);
			values.Add(result);
			return statusCode;
		}
		
		/// <summary>
		/// Checks if pressure is assigned to any slots
		/// </summary>
		/// <param name="newResultCollection"></param>
		/// <returns></returns>
		private bool PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			// Each flag stays false unless its slot's value is present and equals PressOut, so a
			// null or absent value never counts as a match.
			bool isSlotPV = false;
			bool isSlotSV = false;
			bool isSlotTV = false;
			bool isSlotQV = false;
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				isSlotPV = Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.PressOut;
			}
			
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				isSlotSV = Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.PressOut;
			}
			// Non-MPFM devices only have two results, so this guard must match the one in Read;
			// for MPFM devices, positions 2 and 3 hold the DEN_ codes.
			if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
			{
				if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null)
				{
					isSlotTV = Convert.ToInt32(newResultCollection[2].Value) == (int)PollingVariableTypes.PressOut;
				}
				if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null)
				{
					isSlotQV = Convert.ToInt32(newResultCollection[3].Value) == (int)PollingVariableTypes.PressOut;
				}
			}
			// Every slot is evaluated before this test. For example, if only slot 3 holds
			// PressOut, only isSlotQV is set and the method still returns true.
			if (isSlotPV | isSlotSV | isSlotTV | isSlotQV)
			{
				//Pressure segment is present in the polling slots
				return true;
			}
			return false;
		}
	}
}
