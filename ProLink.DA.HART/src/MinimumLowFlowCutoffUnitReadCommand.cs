using ProLink.Core;
using Util = ProLink.Core.Util;

namespace ProLink.DA.HART
{
	/// <summary>
	/// Reports the device's polling address under each requested item name.
	/// </summary>
	public class MinimumLowFlowCutoffUnitReadCommand : HartCommand 
	{
		public MinimumLowFlowCutoffUnitReadCommand() { }
		public MinimumLowFlowCutoffUnitReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
			: base(dataSource, tag, config, channel) { }

		/// <summary>
		/// No bus request is made. Every item gets _impl.Address with Good status, plus one
		/// matching diagnostic entry.
		/// </summary>
		public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
		{
			Util.Guard.ArgumentNotNull(context, "context");
			Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

			var result = StatusCode.Good;
			values = new ItemValueResultCollection();
			var allValues = new ItemValueResultCollection();
			diagnosticInfo = new DiagnosticInfoCollection();


			foreach (var item in itemsToRead)
			{
				var val = new ItemValueResult(item.Name,(uint)StatusCode.Good);
				val.Value = _impl.Address;
				values.Add(val);
				diagnosticInfo.Add(new DiagnosticInfo((uint)StatusCode.Good));
			}

			return result;
		}
		
	}
}
