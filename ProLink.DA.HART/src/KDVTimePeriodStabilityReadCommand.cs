/*
 * Derives one out-of-range flag from two device items by reading both through the wrapped
 * implementation and reporting true when either is set. The only output item is
 * CorrectedTimePeriodSignalOutofRange, whatever names the caller asked for.
 */
using System;
using ProLink.Core;
using Util = ProLink.Core.Util;

namespace ProLink.DA.HART
{
	public class KDVTimePeriodStabilityReadCommand : HartCommand
	{
		public KDVTimePeriodStabilityReadCommand() { }
		public KDVTimePeriodStabilityReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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
			itemsToRead2.Add(new Item("0_CorrectedTimePeriodAverageOutofRange"));
			itemsToRead2.Add(new Item("1_CorrectedTimeStabilityAverageOutofRange"));

			// The caller's context is only checked; a fresh context is passed instead, and
			// diagnosticInfo is replaced by the inner read's entries.
			result = _impl.Read(new OperationContext(), itemsToRead2, out allValues, out diagnosticInfo);
			if (StatusCode.IsGood(result))
			{
				var val = new ItemValueResult(new ItemIdentifier("CorrectedTimePeriodSignalOutofRange"));
				// Both values must be present and non-null. Otherwise values stays empty while the
				// good status is still returned.
				if (allValues.Contains("0_CorrectedTimePeriodAverageOutofRange") && allValues["0_CorrectedTimePeriodAverageOutofRange"].Value != null
					&& allValues.Contains("1_CorrectedTimeStabilityAverageOutofRange") && allValues["1_CorrectedTimeStabilityAverageOutofRange"].Value != null)
				{
					bool TimePeriod = Convert.ToBoolean(allValues["0_CorrectedTimePeriodAverageOutofRange"].Value);
					bool KDVStability = Convert.ToBoolean(allValues["1_CorrectedTimeStabilityAverageOutofRange"].Value);
					// This is a logical OR: false and true gives true, and only two false values
					// give false.
					if ((TimePeriod || KDVStability))
					{
						val.Value = true;
					}
					else
					{
						val.Value = false;
					}
					val.StatusCode = (uint)result;
					values.Add(val);
				}
			}
			return result;
		}
	}
}
