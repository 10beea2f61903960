// Stand-in for SciChart's data types (SciChart.Data.Model, SciChart.Core.Extensions), written for this program.
using System;
using System.ComponentModel;
using System.Globalization;

namespace SciChart.Data.Model
{
    public enum RangeClipMode { MinMax, Max, Min }

    public interface IRange
    {
        IComparable Min { get; set; }
        IComparable Max { get; set; }
    }

    public interface IRange<T> : IRange where T : IComparable
    {
        new T Min { get; set; }
        new T Max { get; set; }
    }

    /// <summary>A range from Min to Max.</summary>
    public abstract class Range<T> : IRange<T> where T : IComparable
    {
        protected Range() { }

        protected Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; set; }
        public T Max { get; set; }

        IComparable IRange.Min { get => Min; set => Min = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
        IComparable IRange.Max { get => Max; set => Max = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", Min, Max);
    }

    [TypeConverter(typeof(DoubleRangeConverter))]
    public class DoubleRange : Range<double>
    {
        public DoubleRange() { }
        public DoubleRange(double min, double max) : base(min, max) { }

        public double Diff => Max - Min;
    }

    public class DateRange : Range<DateTime>
    {
        public DateRange() { }
        public DateRange(DateTime min, DateTime max) : base(min, max) { }
    }

    /// <summary>Reads "min,max" (as XAML writes GrowBy="0.1,0.1") into a DoubleRange.</summary>
    public class DoubleRangeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var parts = ((string)value).Split(',');
            return new DoubleRange(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}

namespace SciChart.Core.Extensions
{
    public static class IComparableExtensions
    {
        public static DateTime ToDateTime(this IComparable comparable)
        {
            if (comparable is DateTime dateTime)
                return dateTime;
            return new DateTime(Convert.ToInt64(comparable, CultureInfo.InvariantCulture));
        }

        public static double ToDouble(this IComparable comparable)
        {
            if (comparable is DateTime dateTime)
                return dateTime.Ticks;
            return Convert.ToDouble(comparable, CultureInfo.InvariantCulture);
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>Runs the action on each item, in order.</summary>
        public static void ForEachDo<T>(this System.Collections.Generic.IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
                action(item);
        }
    }
}
