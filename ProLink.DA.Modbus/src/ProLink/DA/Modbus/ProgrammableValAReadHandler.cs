/*
 * Passes the device value DEN_ProgrammableValA through under the name of the first requested item.
 * It reads that single item via the base handler and copies its value if one came back.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class ProgrammableValAReadHandler : ReadHandler
	{
		public ProgrammableValAReadHandler(IModbusDataSource dataSource)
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
			// The result takes its name from itemsToRead[0], so an empty request cannot be
			// answered.
			ItemValueResult itemValueResult = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name);
			sourceItems.Add(new Item("DEN_ProgrammableValA"));
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			// If the item is missing or its value is null, no value is set, but the result is
			// still added and the base status returned.
			if (sourceValues.Contains("DEN_ProgrammableValA") && sourceValues[0].Value != null)
			{
				itemValueResult.Value = sourceValues[0].Value;
			}
			values.Add(itemValueResult);
			return result;
		}
	}
}
