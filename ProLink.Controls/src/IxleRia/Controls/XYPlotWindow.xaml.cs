/*
 * Gives the chart axis a fixed grid: major ticks divide the visible range into ten equal steps,
 * and no minor ticks are produced.
 */
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;
using System.Collections.Generic;

namespace IxleRia.Controls
{
	public class CustomTickProvider : NumericTickProvider
	{
		const int MajorTickCount = 10;

		public override IList<double> GetMajorTicks(IAxisParams axis)
		{
			var visibleRange = (SciChart.Data.Model.DoubleRange)axis.VisibleRange;
			// Eleven ticks bound ten steps; a range of 0 to 5 gives a step of 0.5 and ticks 0,
			// 0.5, ..., 5.
			int majorTickCount = MajorTickCount + 1;
			IList<double> ret = new double[majorTickCount];
			double diff = visibleRange.Diff / MajorTickCount;
			double min = visibleRange.Min;
			for (int i = 0; i < majorTickCount; i++)
			{
				ret[i] = min + (diff * i);
			}
			return ret;
		}

		public override IList<double> GetMinorTicks(IAxisParams axis)
		{
			return new double[0];
		}
	}
}
