using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	/// <summary>
	/// Reads whether the gas density source is assigned to any polling slot.
	/// </summary>
	public class GasDensitySourceReadHandler : ReadHandler
	{
		/// <summary>
		/// Intializes datasource
		/// </summary>
		/// <param name="dataSource"></param>
		public GasDensitySourceReadHandler(IModbusDataSource dataSource) : base(dataSource)
		{

		}

		/// <summary>
		/// Reads the value from the device
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemsToRead"></param>
		/// <param name="values"></param>
		/// <param name="diagnosticInfoCollection"></param>
		/// <returns></returns>
		public override ProLink.Core.StatusCode Read(ProLink.Core.OperationContext context, ProLink.Core.ItemCollection itemsToRead, out ProLink.Core.ItemValueResultCollection values, out ProLink.Core.DiagnosticInfoCollection diagnosticInfoCollection)
		{
			// Result is 1 when code 178 is in either slot, else 0, under the first requested
			// item's name.
			ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
			ProLink.Core.ItemValueResultCollection resultCollection = null;
			ProLink.Core.DiagnosticInfoCollection diagnostic = null;

			values = new ProLink.Core.ItemValueResultCollection();
			diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();
			ProLink.Core.ItemValueResult result = new ProLink.Core.ItemValueResult(itemsToRead[0].Name, 0u);
		

			// Only two slots are checked here, whatever the device type; position 0 is slot 1 and
			// position 1 is slot 2.
			items.Add(new Item("PolledVariableCode1"));
			items.Add(new Item("PolledVariableCode2"));
			
			// The returned status comes from the device read; on failure the value is normally 0
			// because null values count as unassigned.
			ProLink.Core.StatusCode statusCode = base.Read(context, items, out resultCollection, out diagnostic);
			bool isPressureEnabled = PressureAssignedtoAnySlot(resultCollection);
			
			result.Value = ((isPressureEnabled == true) ? 1 : 0);
			values.Add(result);
			return statusCode;
		}

		/// <summary>
		/// Checks if the source is assigned to any polling slot
		/// </summary>
		/// <param name="newResultCollection"></param>
		/// <returns></returns>
		private bool PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			bool isSlotPV = false;
			bool isSlotSV = false;
			
			// A missing or null value leaves the flag false rather than throwing.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				isSlotPV = Convert.ToInt32(newResultCollection[0].Value) == 178;
			}
			
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				isSlotSV = Convert.ToInt32(newResultCollection[1].Value) == 178;
			}
			if (isSlotPV | isSlotSV)
			{
				return true;
			}
			return false;
		}
	}
}
