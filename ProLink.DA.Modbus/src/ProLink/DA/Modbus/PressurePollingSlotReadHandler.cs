/*
 * Returns the index of the first polled-variable slot that holds the PressOut code, or -1 if none
 * does. Read requests two slot codes, plus two DEN_ slot codes when the device type is MPFM, and
 * PressureAssignedtoAnySlot scans them at positions 0 to 3 in that order. The device-type test
 * appears in both methods, and both must agree for positions 2 and 3 to exist.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	/// <summary>
	/// This class will be used for reading the polling slot that holds pressure
	/// </summary>
	public class PressurePollingSlotReadHandler : ReadHandler
	{
		public PressurePollingSlotReadHandler(IModbusDataSource dataSource) : base(dataSource)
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
			// Only MPFM devices get the third and fourth slots, so other device types can only
			// report index 0, 1 or -1.
			if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
			{
				items.Add(new Item("DEN_PolledVariable_Code3"));
				items.Add(new Item("DEN_PolledVariable_Code4"));
			}
			ProLink.Core.StatusCode statusCode = base.Read(context, items, out resultCollection, out diagnostic);
			int isPressureinsideSlot = PressureAssignedtoAnySlot(resultCollection);
			
			result.Value = isPressureinsideSlot;
			values.Add(result);
			return statusCode;
		}


		



		private int PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
		{
			
			// Slots are checked in order and the first match wins. For example, if slots 1 and 3
			// both hold PressOut, the result is 1.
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

			// The DEN_ results sit at positions 2 and 3, directly after the two standard slots,
			// because Read adds nothing between them.
			if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
			{
				if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null)
				{
					if (Convert.ToInt32(newResultCollection[2].Value) == (int)PollingVariableTypes.PressOut)
					{
						return 2;
					}
				}
				if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null)
				{
					if (Convert.ToInt32(newResultCollection[3].Value) == (int)PollingVariableTypes.PressOut)
					{
						return 3;
					}
				}
			}
			// -1 also covers a read in which every slot value came back null.
			return -1;
		}

				
	}
}
