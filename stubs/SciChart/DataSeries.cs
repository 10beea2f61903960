// Stand-in for SciChart's data series (SciChart.Charting.Model.DataSeries), written for this program: the points are kept in lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries
    {
        string SeriesName { get; set; }
        IList XValues { get; }
        IList YValues { get; }
        int Count { get; }
        bool AcceptsUnsortedData { get; set; }
        IComparable XMin { get; }
        IComparable XMax { get; }
        IComparable YMin { get; }
        IComparable YMax { get; }
        void Clear();
    }

    public interface IDataSeries<TX, TY> : IDataSeries where TX : IComparable where TY : IComparable
    {
        new IList<TX> XValues { get; }
        new IList<TY> YValues { get; }
    }

    /// <summary>X and Y values in parallel lists.</summary>
    public abstract class DataSeries<TX, TY> : IDataSeries<TX, TY> where TX : IComparable where TY : IComparable
    {
        protected readonly List<TX> _XValues = new List<TX>();
        protected readonly List<TY> _YValues = new List<TY>();

        public string SeriesName { get; set; }
        /// <summary>
        /// The stub only stores this flag, so Append adds points in any X order. SciChart instead
        /// throws when unsorted X values are appended to a series whose flag is false.
        /// </summary>
        public bool AcceptsUnsortedData { get; set; }
        public IList<TX> XValues => _XValues;
        public IList<TY> YValues => _YValues;
        IList IDataSeries.XValues => _XValues;
        IList IDataSeries.YValues => _YValues;
        public int Count => _XValues.Count;

        public IComparable XMin => _XValues.Count == 0 ? null : (IComparable)_XValues.Min();
        public IComparable XMax => _XValues.Count == 0 ? null : (IComparable)_XValues.Max();
        public virtual IComparable YMin => _YValues.Count == 0 ? null : (IComparable)_YValues.Min();
        public virtual IComparable YMax => _YValues.Count == 0 ? null : (IComparable)_YValues.Max();

        public virtual void Clear()
        {
            _XValues.Clear();
            _YValues.Clear();
        }
    }

    public class XyDataSeries<TX, TY> : DataSeries<TX, TY> where TX : IComparable where TY : IComparable
    {
        public void Append(TX x, TY y)
        {
            _XValues.Add(x);
            _YValues.Add(y);
        }

        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            _XValues.AddRange(x);
            _YValues.AddRange(y);
        }
    }

    /// <summary>High, low and close values per X (error bars).</summary>
    public class HlcDataSeries<TX, TY> : DataSeries<TX, TY> where TX : IComparable where TY : IComparable
    {
        private readonly List<TY> _HighValues = new List<TY>();
        private readonly List<TY> _LowValues = new List<TY>();

        public IList<TY> HighValues => _HighValues;
        public IList<TY> LowValues => _LowValues;

        public void Append(TX x, TY y, TY high, TY low)
        {
            _XValues.Add(x);
            _YValues.Add(y);
            _HighValues.Add(high);
            _LowValues.Add(low);
        }

        public override IComparable YMin => Count == 0 ? null : (IComparable)_YValues.Concat(_HighValues).Concat(_LowValues).Min();
        public override IComparable YMax => Count == 0 ? null : (IComparable)_YValues.Concat(_HighValues).Concat(_LowValues).Max();

        public override void Clear()
        {
            base.Clear();
            _HighValues.Clear();
            _LowValues.Clear();
        }
    }
}
