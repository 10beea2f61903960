/*
 * Plots live values from two devices and their difference as three time-based lines on one chart,
 * with a legend and an x axis that scrolls to keep the newest points in view. AddSubsets pairs
 * each device with the next series in a fixed order (primary, secondary, difference), fills the
 * legend and sets the first visible window. UpdateGraph then appends one timestamped value per
 * series, and each call may move the x axis. A mouse press on the chart stops the axis from
 * following new data and a double click resumes it; two flags carry that state between the mouse
 * handlers, UpdateGraph and UpdatePublishRate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

namespace ProLink.Controls
{
    public partial class NewCompareGraphControl : IDisposable
    {
        #region Instance Variables
            private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();            
            private IResourceProvider _StringProvider;
            /// <summary>
            /// Set by a double click so that the next PreviewMouseDown does not switch following
            /// off again; every mouse press resets it.
            /// </summary>
            internal bool ThatWasADoubleClick = false;
            private int PublishingIntervel = 1;
            /// <summary>
            /// When true, UpdatexAxisVisibleRange moves the x axis to the latest points; when false
            /// the user's view is left alone.
            /// </summary>
            internal bool Chart1ShowLatestWindow = true;
            /// <summary>
            /// Number of recent primary-series points kept in the scrolled window, counted in
            /// GetValidXAxisMinValue.
            /// </summary>
            public int PointsToDisplay;
            public delegate void CompareGraphUpdateDelegate(List<ItemValue> dataCollection);
            
            /// <summary>
            /// Index order matters: AddSubsets and UpdateGraph both map position i in their input
            /// to entry i here.
            /// </summary>
            private List<FastLineRenderableSeries> _ChartSeriesList=new List<FastLineRenderableSeries>();
        #endregion
        
        #region Constructor
        public NewCompareGraphControl(IResourceProvider stringProvider)
        {
            InitializeComponent();            
            PointsToDisplay = 10;
            this._StringProvider = stringProvider;
            this._ChartSeriesList.Add(PrimaryDeviceSeries);
            this._ChartSeriesList.Add(SecondaryDeviceSeries);
            this._ChartSeriesList.Add(DiffrenceValueSeries);

            // Update Chart1ShowLatestWindow 
            sciChart1.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(sciChart1_PreviewMouseDown);
            sciChart1.PreviewMouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(sciChart1_PreviewMouseDoubleClick);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Resumes following only when it was off, and sets the double-click flag before scrolling
        /// to the latest window.
        /// </summary>
        private void sciChart1_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!(Chart1ShowLatestWindow))
            {
                Chart1ShowLatestWindow = true;
                ThatWasADoubleClick = true;
                UpdatexAxisVisibleRange(false);
            }
        }

        /// <summary>
        /// Any press that is not marked as part of a double click is taken as the user taking over
        /// the view, so auto-scrolling stops.
        /// </summary>
        void sciChart1_PreviewMouseDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!ThatWasADoubleClick)
            {
                Chart1ShowLatestWindow = false;
            }
            ThatWasADoubleClick = false;           
        }       

        public void AddSubsets(DeviceCollection deviceList)
        {
            int i = 0;
            foreach (ClientNDDADevice device in deviceList)
            {
                // Subscribes a handler with an empty body, so a language change does not relabel
                // the series.
                device.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);                
               
               // Devices take series in list order, so the first device is drawn on the primary
               // series and the second on the secondary one.
               FastLineRenderableSeries fastlinerenderableseries = _ChartSeriesList[i++];
               fastlinerenderableseries.DataSeries = new XyDataSeries<DateTime, double> { SeriesName = device.DisplayName };
                // The legend object is created on first use and reused afterwards, so each device
                // adds one entry to the same collection.
                ChartDataObject panelObj = legendControl.LegendData as ChartDataObject;
                if (panelObj == null)
                {
                    panelObj = new ChartDataObject();
                    panelObj.SeriesInfo = new ObservableCollection<SeriesInfo>();
                }
                SeriesInfo seriesInfoObj = new SeriesInfo(fastlinerenderableseries);
                seriesInfoObj.SeriesName = device.DisplayName;
                seriesInfoObj.Stroke = fastlinerenderableseries.Stroke;
                panelObj.SeriesInfo.Add(seriesInfoObj);
                legendControl.LegendData = panelObj;
            }
            // After the device loop, i points at the next series, which becomes the difference
            // line.
            FastLineRenderableSeries differenceSeries = _ChartSeriesList[i++];
            differenceSeries.DataSeries = new XyDataSeries<DateTime, double> { SeriesName = _StringProvider.GetString("Difference") };
            ChartDataObject panelObject = legendControl.LegendData as ChartDataObject;
            if (panelObject == null)
            {
                panelObject = new ChartDataObject();
                panelObject.SeriesInfo = new ObservableCollection<SeriesInfo>();
            }
            SeriesInfo seriesInfoObject = new SeriesInfo(differenceSeries);
            seriesInfoObject.SeriesName = _StringProvider.GetString("Difference");
            seriesInfoObject.Stroke = differenceSeries.Stroke;
            panelObject.SeriesInfo.Add(seriesInfoObject);
            
            DateTime currentTime = DateTime.Now;
            // Drops sub-second ticks so the time falls on a whole second; for example 12:00:05.7
            // becomes 12:00:05.
            currentTime = new DateTime(currentTime.Ticks - (currentTime.Ticks % TimeSpan.TicksPerSecond), currentTime.Kind);
            // With PublishingIntervel 1 and the time 12:00:05, the first window runs from 12:00:04
            // to 12:00:15.
            xAxis.VisibleRange = new DateRange(currentTime.Subtract(new TimeSpan(1 * TimeSpan.TicksPerSecond)), currentTime.Add(new TimeSpan(PublishingIntervel * 10 * TimeSpan.TicksPerSecond)));
        }
        
        private void ResourceProvider_LanguageChanged(string culture)
        {
        }

        public void UpdateGraph(List<ItemValue> dataCollection)
        {
            // An empty batch returns before any thread check, so the axis is not moved.
            if (dataCollection.Count == 0)
                return;
            
            // Calls from other threads are passed to the UI thread with a blocking Invoke, which
            // runs this method again there.
            if (this.Dispatcher.CheckAccess())
            {
                DateTime currentTime = DateTime.Now;
                currentTime = new DateTime(currentTime.Ticks - (currentTime.Ticks % TimeSpan.TicksPerSecond), currentTime.Kind);
                // The axis is moved before the new point is added, so its point count checks see
                // the count before this batch.
                UpdatexAxisVisibleRange(false);
                // Item i goes to series i, so the caller must order values as primary, secondary,
                // difference.
                int itemIndex = 0;
                foreach (ItemValue itemData in dataCollection)
                {
                    FastLineRenderableSeries series = _ChartSeriesList[itemIndex];
                     
                    float setValueforControl;
                    // A missing value or NaN is plotted as -9999; a value that does not parse as a
                    // float leaves TryParse's output at 0, so it is plotted as 0.
                    if (itemData == null || itemData.Value == null)
                        setValueforControl = -9999F;
                    else if (float.TryParse(itemData.Value.ToString(), out setValueforControl) && float.IsNaN(setValueforControl))
                        setValueforControl = -9999F;
                    
                    // Suspending updates makes the chart redraw once after the append instead of
                    // during it.
                    using (sciChart1.SuspendUpdates())
                    {
                        (series.DataSeries as XyDataSeries<DateTime, double>).Append(currentTime, setValueforControl);
                    }
                    itemIndex++;
                }
            }
            else
            {               
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new CompareGraphUpdateDelegate(UpdateGraph), dataCollection);
            }
        }

        private void UpdatexAxisVisibleRange(bool forClearGraph=false)
        {
            DateTime currentTime = DateTime.Now;
            currentTime = new DateTime(currentTime.Ticks - (currentTime.Ticks % TimeSpan.TicksPerSecond), currentTime.Kind);
            
            if (!forClearGraph)
            {
                // A result of -1 means the visible maximum is earlier than one second past now, so
                // new points would fall off the right edge.
                int com = xAxis.VisibleRange.Max.CompareTo(currentTime.AddSeconds(1));
                int pointCount = PrimaryDeviceSeries.DataSeries.XValues.Count;
                // Also scrolls once the primary series holds more than PointsToDisplay points, so
                // the left edge moves forward.
                if ((com == -1) || ((pointCount > PointsToDisplay)))
                {
                    // The window ends one second after the current whole second and starts at the
                    // point chosen by GetValidXAxisMinValue.
                    DateRange visibleRange = new DateRange(GetValidXAxisMinValue(), currentTime.Add(new TimeSpan(1 * TimeSpan.TicksPerSecond)));
                    Console.WriteLine("UpdatexAxisVisibleRange_Before_updating  {0}", Chart1ShowLatestWindow);
                    // The new range is worked out in every case but only applied while following
                    // is on.
                    if (Chart1ShowLatestWindow)
                        xAxis.AnimateVisibleRangeTo(visibleRange, TimeSpan.FromMilliseconds(10), null);
                    
                }
            }
            else
            {
                // The clear path sets the same starting window as AddSubsets without animation and
                // ignores the following flag.
                xAxis.VisibleRange = new DateRange(currentTime.Subtract(new TimeSpan(1 * TimeSpan.TicksPerSecond)), currentTime.Add(new TimeSpan(PublishingIntervel * 10 * TimeSpan.TicksPerSecond)));
            }
        }

        private DateTime GetValidXAxisMinValue()
        {
            DateTime currentTime = DateTime.Now;
            DateTime? maxTime=null;
            // This value is returned only when the primary series holds no points.
            currentTime = Convert.ToDateTime(xAxis.VisibleRange.Min);
            int count = PrimaryDeviceSeries.DataSeries.XValues.Count;
            // With PointsToDisplay 10 and 15 points, the index is 15 - 9 = 6, so points 6 to 14
            // (nine points) stay in view; with exactly 10 points the index is 1.
            if (count > (PointsToDisplay - 1))
            {
                maxTime = PrimaryDeviceSeries.DataSeries.XValues[count - (PointsToDisplay - 1)] as DateTime?;
            }
            else
            {
                // Uses element 0 when the primary series holds a point; otherwise the current
                // visible minimum is kept.
                maxTime = count > 0 ? PrimaryDeviceSeries.DataSeries.XValues[0] as DateTime? : currentTime;
            }
            // Whichever value was chosen, this turns the nullable into a plain DateTime.
            return Convert.ToDateTime(maxTime);
        }
        #endregion  
      
        #region Internal Methods
        internal void ClearGraph()
        {
            try
            {                
                // All series and axes are cleared under one suspension so the chart redraws once.
                using (sciChart1.SuspendUpdates())
                {
                    foreach (FastLineRenderableSeries series in _ChartSeriesList)
                    {
                        series.YAxis.Clear();
                        series.DataSeries.Clear();
                    }
                    xAxis.Clear();
                }
                // Passing true skips the point count checks and restores the starting window.
                UpdatexAxisVisibleRange(true);
            }
            catch (Exception exp)
            {
                log.Error(string.Format("NewTrendGraphControl::ClearGraph Exception Captured: {0}", exp.Message));
            }
        }

        /// <summary>
        /// The surface argument is not used; this only resumes following, the same as a double
        /// click.
        /// </summary>
        internal void UpdatePublishRate(SciChartSurface s)
        {

            if (!(Chart1ShowLatestWindow))
            {
                Chart1ShowLatestWindow = true;
                ThatWasADoubleClick = true;
                UpdatexAxisVisibleRange(false);
            }
        }
        #endregion

        #region Dispose Methods
        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if(_ChartSeriesList!=null)
                {
                    _ChartSeriesList.Clear();
                    _ChartSeriesList = null;
                }
                // Removing a newly built delegate works because delegates compare equal when their
                // target and method match.
                this.sciChart1.PreviewMouseDoubleClick -= new System.Windows.Input.MouseButtonEventHandler(this.sciChart1_PreviewMouseDoubleClick);
                this.sciChart1.PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(this.sciChart1_PreviewMouseDown);
            }
        }
        #endregion
    }
}
