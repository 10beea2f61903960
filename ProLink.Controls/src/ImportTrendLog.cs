using System;

namespace ProLink.Controls
{
    /// <summary>
    /// One sampled trend value kept for the CSV export of a trend.
    /// </summary>
    public class ImportTrendLog
    {
        public string Name { get; set; }
        public float Value { get; set; }
        public string Unit { get; set; }
        public string Label { get; set; }
        public string Time { get; set; }
        public DateTime Date { get; set; }
    }
}
