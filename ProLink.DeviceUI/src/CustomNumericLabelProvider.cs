namespace ProLink.DeviceUI
{
    using System;
    using System.Collections.Generic;
    using SciChart.Charting.Visuals.Axes.LabelProviders;

    /// <summary>
    /// Labels of the confidence interval graph's run axis (ConfidenceIntervalGraph): labelValues maps a tick
    /// value, written as text ("0", "1", ...), to the report number shown there; a tick with no run has no
    /// label.
    /// </summary>
    public class CustomNumericLabelProvider : NumericLabelProvider
    {
        public Dictionary<string, string> labelValues = new Dictionary<string, string>();

        public override string FormatLabel(IComparable dataValue)
        {
            string label;
            return labelValues.TryGetValue(Convert.ToString(dataValue), out label) ? label : string.Empty;
        }
    }
}
