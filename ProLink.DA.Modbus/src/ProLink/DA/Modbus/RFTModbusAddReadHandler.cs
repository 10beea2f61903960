/*
 * Answers a read for one item with an address, taking the Modbus slave address if it is nonzero,
 * else the HART slave address nickname if nonzero, else 1. Both values are fetched in one base
 * read and converted to ushort.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class RFTModbusAddReadHandler : ReadHandler
	{
		public RFTModbusAddReadHandler(IModbusDataSource dataSource)
			: base(dataSource)
		{
		}

		public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
		{
			// This is the value used when both source addresses are zero.
			ushort defaultAddress = 1;
			ItemCollection sourceItems = new ItemCollection();
			values = new ItemValueResultCollection();
			ItemValueResultCollection sourceValues = null;
			DiagnosticInfoCollection sourceDiagnostics = null;
			diagnosticInfoCollection = new DiagnosticInfoCollection();
			// The answer is named after the first requested item, so itemsToRead must not be
			// empty.
			ItemValueResult itemValueResult = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name);
			sourceItems.Add(new Item("ModbusSlaveAddress"));
			sourceItems.Add(new Item("HARTSlaveAddressNickname"));
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			// Convert.ToUInt16 turns a null value into 0, so a missing address falls through to
			// the next choice. A value outside 0 to 65535 throws OverflowException. For example, 0
			// and 5 give 5, and 0 and 0 give 1.
			if (Convert.ToUInt16(sourceValues[0].Value) == 0)
			{
				if (Convert.ToUInt16(sourceValues[1].Value) == 0)
				{
					itemValueResult.Value = defaultAddress;
				}
				else
				{
					itemValueResult.Value = Convert.ToUInt16(sourceValues[1].Value);
				}
			}
			else
			{
				itemValueResult.Value = Convert.ToUInt16(sourceValues[0].Value);
			}
			values.Add(itemValueResult);
			return result;
		}
	}
}
