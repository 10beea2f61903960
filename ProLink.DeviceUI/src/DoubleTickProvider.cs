namespace ProLink.DeviceUI
{
    using System;
    using System.Collections.Generic;
    using SciChart.Charting.Numerics.TickProviders;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Data.Model;

    /// <summary>
    /// Major ticks of the confidence interval graph's run axis (ConfidenceIntervalGraph): one at each whole
    /// number in the visible range, at most MaxMajorTicks, so no tick falls between two runs.
    /// </summary>
    public class DoubleTickProvider : NumericTickProvider
    {
        public int MaxMajorTicks { get; set; }

        public override IList<double> GetMajorTicks(IAxisParams axis)
        {
            var range = (DoubleRange)axis.VisibleRange;
            var ticks = new List<double>();
            for (double tick = Math.Ceiling(range.Min); tick <= range.Max && ticks.Count < MaxMajorTicks; tick++)
            {
                ticks.Add(tick);
            }

            return ticks;
        }
    }
}
