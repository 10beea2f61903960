using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	/// <summary>
	/// This class will be used for reading Polled Temp Modes
	/// </summary>
	public class TemperaturePollingSlotGen5ReadHandler : ReadHandler
	{
		/// <summary>
		/// Set the datasource
		/// </summary>
		/// <param name="dataSource"></param>
		public TemperaturePollingSlotGen5ReadHandler(IModbusDataSource dataSource) : base(dataSource)
		{

		}

		/// <summary>
		/// Reads the polling slot assignment from the device
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemsToRead"></param>
		/// <param name="values"></param>
		/// <param name="diagnosticInfoCollection"></param>
		/// <returns></returns>
		public override ProLink.Core.StatusCode Read(ProLink.Core.OperationContext context, ProLink.Core.ItemCollection itemsToRead, out ProLink.Core.ItemValueResultCollection values, out ProLink.Core.DiagnosticInfoCollection diagnosticInfoCollection)
		{
			// Only the first requested item gets a result, and it is named after itemsToRead[0];
			// any further requested items get nothing back.
			ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
			ProLink.Core.ItemValueResultCollection resultCollection = null;
			ProLink.Core.DiagnosticInfoCollection diagnostic = null;

			values = new ProLink.Core.ItemValueResultCollection();
			diagnosticInfoCollection = new ProLink.Core.DiagnosticInfoCollection();
			ProLink.Core.ItemValueResult result = new ProLink.Core.ItemValueResult(itemsToRead[0].Name, 0u);
			
			// The order of these four items matters, because the slot check reads them back by
			// position: 0 and 1 are the two variable codes, 2 and 3 the two control codes.
			items.Add(new Item("PolledVariableCode1"));
			items.Add(new Item("PolledVariableCode2"));
			items.Add(new Item("PollingControlCode1"));
			items.Add(new Item("PollingControlCode2"));
			if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
			{
				items.Add(new Item("DEN_PolledVariable_Code3"));
				items.Add(new Item("DEN_PolledVariable_Code4"));
			}
		
			ProLink.Core.StatusCode statusCode = base.Read(context, items, out resultCollection, out diagnostic);
			// The slot number is returned even when the read status reports a failure; the caller
			// must check the status code before trusting the value.
			int isTemperatureinsideSlot = TemperatureAssignedtoAnySlot(resultCollection);
			
			result.Value = isTemperatureinsideSlot;
			values.Add(result);
			return statusCode;
		}

		


		/// <summary>
		/// Finds if Temperature is assigned to any of the polling variable slots.
		/// </summary>
		/// <param name="newResultCollection"></param>
		/// <returns></returns>
		private int TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			// When both slots hold code 55, the control codes decide which slot wins; if both
			// control codes are zero, this falls through and slot 0 is reported.
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				if (Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.TempOut && Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.TempOut)
				{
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
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				if (Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.TempOut)
				{
					return 0;
				}
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				if (Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.TempOut)
				{
					return 1;
				}
			}
			// Positions 2 and 3 hold the control codes; for device type 61 Read also requests the
			// DEN_ items, which follow at positions 4 and 5.
			if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
			{
				if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[4].Value != null)
				{
					if (Convert.ToInt32(newResultCollection[4].Value) == (int)PollingVariableTypes.TempOut)
					{
						return 2;
					}
				}
				if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[5].Value != null)
				{
					if (Convert.ToInt32(newResultCollection[5].Value) == (int)PollingVariableTypes.TempOut)
					{
						return 3;
					}
				}
			}
			// -1 means code 55 was found in no slot; 0 to 3 are slot positions.
			return -1;
		}

				
	}
}
