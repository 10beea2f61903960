/*
 * Passes the device value DEN_PointeraForSpcEquation through under the name of the first requested
 * item. It reads that one item via the base handler and copies its value across if present.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	public class PointerForSpcEquationReadHandler : ReadHandler
	{
		public PointerForSpcEquationReadHandler(IModbusDataSource dataSource)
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
			// The answer is named after itemsToRead[0], so at least one item must be requested.
			ItemValueResult itemValueResult = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name);
			sourceItems.Add(new Item("DEN_PointeraForSpcEquation"));
			StatusCode result = base.Read(context, sourceItems, out sourceValues, out sourceDiagnostics);
			// If the item is absent or its value is null, the result is added without a value
			// being assigned, and the base status is still returned.
			if (sourceValues.Contains("DEN_PointeraForSpcEquation") && sourceValues[0].Value != null)
			{
				itemValueResult.Value = sourceValues[0].Value;
			}
			values.Add(itemValueResult);
			return result;
		}
	}
}
