/*
 * Turns a raw lock status read from the device into a small code on the item Lock_UnlockDevice.
 * The single inner read must succeed and return a non-null value, or no result is added.
 */
using System;
using ProLink.Core;
using Util = ProLink.Core.Util;

namespace ProLink.DA.HART
{
	public class SimpleReadLockDeviceStatusCommand : HartCommand
	{
		public SimpleReadLockDeviceStatusCommand() { }
		public SimpleReadLockDeviceStatusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
			: base(dataSource, tag, config, channel) { }

		public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
		{
			Util.Guard.ArgumentNotNull(context, "context");
			Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

			var result = StatusCode.Good;
			values = new ItemValueResultCollection();
			var allValues = new ItemValueResultCollection();
			diagnosticInfo = new DiagnosticInfoCollection();
			var itemsToRead2 = new ItemCollection();
			itemsToRead2.Add(new Item("Lock_UnlockDeviceStatus"));
			result = _impl.Read(new OperationContext(), itemsToRead2, out allValues, out diagnosticInfo);
			if (StatusCode.IsGood(result))
			{
				var val = new ItemValueResult(new ItemIdentifier("Lock_UnlockDevice"));
				if (allValues.Contains("Lock_UnlockDeviceStatus") && allValues["Lock_UnlockDeviceStatus"].Value != null)
				{
					// The value is compared as text: "0", "5", "7" and "11" map to 0, 1, 2 and 3
					// in that order. Any other text leaves Value unset, yet the result is still
					// added with the read's status.
					switch (allValues["Lock_UnlockDeviceStatus"].Value.ToString())
					{
						case "0":
							val.Value = 0; break;
						case "5":
							val.Value = 1; break;
						case "7":
							val.Value = 2; break;
						case "11":
							val.Value = 3; break;
						default:
							break;
					}
					val.StatusCode = (uint)result;
					values.Add(val);
				}
			}
			

			return result;
		}
	}
}
