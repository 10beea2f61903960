using ProLink.Core;
using Util = ProLink.Core.Util;

namespace ProLink.DA.HART
{
	/// <summary>
	/// Reads the minimum low flow cutoff unit from the reply parameter of the same name.
	/// </summary>
	public class MinimumLowFlowCutoffUnitReadCommand : HartCommand 
	{
		public MinimumLowFlowCutoffUnitReadCommand() { }
		public MinimumLowFlowCutoffUnitReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
			: base(dataSource, tag, config, channel) { Response.Parameters = GetReadParameterCollection(); }

		/// <summary>
		/// The command is sent once. Every item gets its reply parameter's value with the command's
		/// status, plus one matching diagnostic entry.
		/// </summary>
		public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
		{
			Util.Guard.ArgumentNotNull(context, "context");
			Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

			var result = ExecuteCommand();
			values = new ItemValueResultCollection();
			var allValues = new ItemValueResultCollection();
			diagnosticInfo = new DiagnosticInfoCollection();


			foreach (var item in itemsToRead)
			{
				var val = new ItemValueResult(item.Name,(uint)result);
				val.Value = Response.Parameters.Find(item.Name)?.Value;
				values.Add(val);
				diagnosticInfo.Add(new DiagnosticInfo((uint)result));
			}

			return result;
		}
		
	}
}
