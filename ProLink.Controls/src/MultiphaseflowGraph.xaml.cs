/*
 * A WPF widget that charts multiphase flow classifications over time with SciChart, fed by a
 * MultiphaseFlowViewModel it creates and owns. Initialize enables the ProcessViz button, builds
 * the view model and first chart through DrawMultiphaseGraph, then fills the localized labels.
 * While the control is loaded, a 10 second DispatcherTimer calls DrawXYAxis to re-read data and
 * rebuild the Y axis and every series. Unloaded stops the timer and sets IsTabSwitched, so the
 * first tick after the next Loaded builds a fresh view model. In full-data (history) mode the
 * chart gets a legend, scrollbar and X-only zoom; otherwise zoom is disabled and the X axis is
 * always refitted.
 */
using System;
using System.Windows;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using Color = System.Windows.Media.Colors;
using System.Windows.Media;
using System.Windows.Controls;
using SciChart.Data.Model;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using System.Windows.Threading;
using ProLink.Core.Util;
using ProLink.Core;
using SciChart.Charting;
using SciChart.Charting.Visuals;

namespace ProLink.Controls
{
   
    /// <summary>
    /// Interaction logic for MultiphaseflowGraph.xaml
    /// </summary>
    public partial class MultiphaseflowGraph : ProLinkWidgetControl
    {
        /// <summary>
        /// Owned by this control: replaced and disposed in DrawMultiphaseGraph, and disposed last
        /// in Dispose.
        /// </summary>
        private MultiphaseFlowViewModel _ViewModel;
        /// <summary>
        /// Created anew on every Loaded and set to null on Unloaded and Dispose, so at most one
        /// timer is attached at a time.
        /// </summary>
        private DispatcherTimer RefreshTimer;
        /// <summary>
        /// Reassigned on each DrawXYAxis run to the newest series instances; the previous ones are
        /// cleared from the chart first.
        /// </summary>
        private FastLineRenderableSeries AllSeriesLine;
        private StackedMountainRenderableSeries Back1, Back2, Back3;
        /// <summary>
        /// Set true by Unloaded; the next tick rebuilds the whole graph and resets it to false.
        /// </summary>
        public Boolean IsTabSwitched;
        /// <summary>
        /// Assigned only when Definition is non-null, so a later call with a null Definition keeps
        /// the earlier value, which the label choice in DrawMultiphaseGraph still reads.
        /// </summary>
        private FlowRangeViewDefinition _FlowRangeDefn;

        public MultiphaseflowGraph()
        {
            InitializeComponent();

            this.Loaded += MultiphaseflowGraph_Loaded;
            this.Unloaded += MultiphaseflowGraph_Unloaded;
        }

        /// <summary>
        /// The base call runs first because DrawMultiphaseGraph reads Context, Container and
        /// Definition.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Checked once per Initialize, so a ProcessViz install added later enables the button
            // only after the next Initialize.
            ProcessVizButton.IsEnabled = System.IO.File.Exists(ProLinkPath.ProcessVizPath);
            DrawMultiphaseGraph();
            AssignLabels();
        }
        /// <summary>
        /// Method to Plot the MultiphaseFlow Graph
        /// </summary>
      
        #region MultiphaseFlow

        void DrawMultiphaseGraph()
        {                        
            // Disposing before replacing ensures every view model this method creates is disposed,
            // either here or in Dispose.
            if (_ViewModel != null)
                _ViewModel.Dispose();
            _ViewModel = new MultiphaseFlowViewModel(Context, Container, Context.Device);
            
            if (Definition != null)
            {
                _FlowRangeDefn = Definition as FlowRangeViewDefinition;
                // FullData is copied only from a FlowRangeViewDefinition; with any other
                // definition type the view model keeps its own default.
                if(_FlowRangeDefn != null)
                    _ViewModel.FullData = _FlowRangeDefn.FullData;
                if (_ViewModel.FullData)
                {
                    // History mode hides the side description labels and lets col2 shrink to its
                    // content.
                    Multiphaselabels.Visibility = Visibility.Collapsed;                       
                    col2.Width = GridLength.Auto;                   

                }
            }
            if (_FlowRangeDefn != null && _FlowRangeDefn.FullData)
                FlowRangeText.Text = Context.Device.ResourceProvider.GetString("MultiphaseFlowHistory_label");
            else
                FlowRangeText.Text = Context.Device.ResourceProvider.GetString("MultiPhaseCurrent_label");
            // Builds the chart immediately instead of waiting 10 seconds for the first timer tick.
            DrawXYAxis();

        }

        private void MultiphaseflowGraph_Loaded(object sender, RoutedEventArgs e)
        {

            RefreshTimer = new DispatcherTimer()
            {
               
                Interval = TimeSpan.FromSeconds(10)
            };

            RefreshTimer.Tick += RefreshTimer_Tick;

            RefreshTimer.Start();
            // Only history mode is fitted here; in current mode DrawXYAxis already calls
            // ZoomExtentsX on every refresh.
            if(_ViewModel != null)
            if (_ViewModel.FullData == true)
                SciChartMultiPhase.ZoomExtentsX();
        }

        // Redraws the whole graph after a tab switch, otherwise refreshes the chart
        void RefreshTimer_Tick(object sender, EventArgs e)
        {

            // After an unload/reload, Context or the device may have changed, so the view model is
            // rebuilt rather than only re-read.
            if (IsTabSwitched)
            {
                DrawMultiphaseGraph();
                IsTabSwitched = false;
            }
            else
                DrawXYAxis(); 
       
        }

        // Unloads the refreshtimer
        void MultiphaseflowGraph_Unloaded(object sender, RoutedEventArgs e)
        {
            if (RefreshTimer != null)
            {
                // Stopping and detaching keeps a hidden control from redrawing and lets the timer
                // release its handler.
                RefreshTimer.Stop();
                RefreshTimer.Tick -= RefreshTimer_Tick;
                RefreshTimer = null;

            }
            IsTabSwitched = true;
        }

     


        /// <summary>
        /// Reads the phase flow data and redraws the axes and series
        /// </summary>

        void DrawXYAxis()
        {
            // During a device download the whole refresh is skipped, so the chart keeps its
            // previous contents until a later tick.
            if (!Context.Device.IsDownloadInProgress)
            {
                if (_ViewModel != null)
                {                   
                    _ViewModel.ReadPhaseFlowData();
                    // Y axes and series are rebuilt from scratch each tick so they don't
                    // accumulate; the X axis xAxis is reused and only reconfigured.
                    SciChartMultiPhase.YAxes.Clear();
                    SciChartMultiPhase.RenderableSeries.Clear();                  

                    // Hidden axis: its range is auto-fitted but limited to 0–3.98 with no padding,
                    // so the bands and markers share a fixed vertical scale.
                    var numericAxis = new NumericAxis
                    {
                        GrowBy = new DoubleRange(0, 0),
                        AxisAlignment = AxisAlignment.Right,
                        VisibleRange = new DoubleRange(0, 3.98),
                        VisibleRangeLimit = new DoubleRange(0, 3.98),
                        AutoRange = AutoRange.Always,
                        DrawMajorGridLines = false,
                        DrawMajorBands = false,
                        Visibility = Visibility.Hidden,
                        AxisTitle = "Multi Phase Flow"
                    };


                    // The X range limit follows the view model's time window, so it must be set
                    // after ReadPhaseFlowData has refreshed Initial and Current; the 60 second
                    // minimum stops a rubber-band zoom from collapsing to a sliver. The axis fits the
                    // data once; later fits are the ZoomExtentsX calls below, so a zoom is kept.
                    xAxis.VisibleRangeLimit = new DateRange(_ViewModel.Initial, _ViewModel.Current);
                    xAxis.MinimalZoomConstrain = TimeSpan.FromSeconds(60);
                    xAxis.AutoRange = AutoRange.Once;
                    SciChartMultiPhase.YAxes.Add(numericAxis);
                    
                    var SolidColorBrushConvertor = new BrushConverter();
                    System.Windows.Media.Brush brush;

                    // The three stacked mountain series share SciChart's default stack group, so
                    // each band stacks on the previous one in the order added; fills are ARGB hex
                    // strings parsed by BrushConverter.
                    brush = (System.Windows.Media.Brush)SolidColorBrushConvertor.ConvertFromString("#FFFFF0F5");

                    SciChartMultiPhase.RenderableSeries.Add(Back1 = new StackedMountainRenderableSeries { Fill = brush, DataSeries = _ViewModel.BackSeries1 });
                    // Every series in this method is excluded from RolloverModifier, so the
                    // rollover shows no series values.
                    RolloverModifier.SetIncludeSeries(Back1, false);
                    
                    brush = (System.Windows.Media.Brush)SolidColorBrushConvertor.ConvertFromString("#FFFFFACD");

                    SciChartMultiPhase.RenderableSeries.Add(Back2 = new StackedMountainRenderableSeries { Fill = brush, DataSeries = _ViewModel.BackSeries2 });
                    RolloverModifier.SetIncludeSeries(Back2, false);
                    
                    brush = (System.Windows.Media.Brush)SolidColorBrushConvertor.ConvertFromString("#FFF0FFF0");

                    SciChartMultiPhase.RenderableSeries.Add(Back3 = new StackedMountainRenderableSeries { Fill = brush, DataSeries = _ViewModel.BackSeries3 });
                    RolloverModifier.SetIncludeSeries(Back3, false);

                    // The light gray line joins all flow points and, added after the bands, draws
                    // above them.
                    SciChartMultiPhase.RenderableSeries.Add(AllSeriesLine = new FastLineRenderableSeries
                    {
                        StrokeThickness = 1,
                        DataSeries = _ViewModel.FLowSeries,
                        Stroke = Colors.LightGray
                    });
                    RolloverModifier.SetIncludeSeries(AllSeriesLine, false);


                    // Transparent stroke leaves only the 6 px dots, so each series marks its
                    // points by class: green single phase, orange moderate, red severe.
                    EllipsePointMarker TR1Marker = new EllipsePointMarker { Width = 6, Height = 6, Stroke = Colors.Green, Fill = Colors.Green };
                    FastLineRenderableSeries TR1 = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = TR1Marker,
                        DataSeries = _ViewModel.SinglePhaseSeries
                    };

                    RolloverModifier.SetIncludeSeries(TR1, false);
                    SciChartMultiPhase.RenderableSeries.Add(TR1);

                    EllipsePointMarker TR3Marker = new EllipsePointMarker { Width = 6, Height = 6, Stroke = Colors.Orange, Fill = Colors.Orange };
                    FastLineRenderableSeries TR3 = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = TR3Marker,
                        DataSeries = _ViewModel.ModerateAirSeries
                    };
                    RolloverModifier.SetIncludeSeries(TR3, false);
                    SciChartMultiPhase.RenderableSeries.Add(TR3);

                    EllipsePointMarker TR5Marker = new EllipsePointMarker { Width = 6, Height = 6, Stroke = Colors.Red, Fill = Colors.Red };
                    FastLineRenderableSeries TR5 = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = TR5Marker,
                        DataSeries = _ViewModel.SevereAirSeries
                    };
                    RolloverModifier.SetIncludeSeries(TR5, false);
                    SciChartMultiPhase.RenderableSeries.Add(TR5);

                    //Graph Contents in Legend Modifier

                    if (_ViewModel.FullData)
                    {
                        // The legend is built by hand from just the three marker series, keeping
                        // the bands and the gray line out of it.
                        var chartData = new ChartDataObject();
                        chartData.SeriesInfo = new System.Collections.ObjectModel.ObservableCollection<SeriesInfo>();

                        var series = new SeriesInfo(TR1);
                        series.SeriesName = Context.Device.ResourceProvider.GetString("SinglePhaseFlow_string");
                        chartData.SeriesInfo.Add(series);

                        series = new SeriesInfo(TR3);
                        series.SeriesName = Context.Device.ResourceProvider.GetString("ModerateTwoPhaseFlow_string");
                        chartData.SeriesInfo.Add(series);

                        series = new SeriesInfo(TR5);
                        series.SeriesName = Context.Device.ResourceProvider.GetString("SevereTwoPhaseFlow_string");
                        chartData.SeriesInfo.Add(series);

                        LegendModifier.LegendData = chartData;

                        // A user's zoom is kept across refreshes, except with fewer than three
                        // flow points; for example, zoomed with 50 points the view stays, with 2
                        // points it refits.
                        if (SciChartMultiPhase.ZoomState != ZoomStates.UserZooming || _ViewModel.FLowSeries.Count < 3)
                            SciChartMultiPhase.ZoomExtentsX();

                        //Show the scrollbar for the full data range

                        scrollViewer.Visibility = Visibility.Visible;
                        // Zoom is restricted to the X axis, matching the fixed Y range.
                        zoomCntrl.IsXAxisOnly = true;

                        // The Count check prevents RemoveAt from throwing when fewer than two
                        // columns exist; each refresh removes the column at index 1 if it is
                        // present.
                        if (gridMain.ColumnDefinitions.Count > 1)
                            gridMain.ColumnDefinitions.RemoveAt(1);
                    }
                    else
                    {
                        // Current mode disables zoom, refits X on every refresh and hides the
                        // legend.
                        zoomCntrl.IsEnabled = false;
                        SciChartMultiPhase.ZoomExtentsX();
                        LegendModifier.ShowLegend = false;

                    }

                }
            }
        }

        /// <summary>
        /// The annotation labels use the same "_string" resource keys as the legend series names,
        /// so the chart lines and the legend show identical wording.
        /// </summary>
        private void AssignLabels()
        {
            ProcessVizText.Text = Context.ResourceProvider.GetString("OpenThisInProcessViz");
            SevereText1.Text = Context.ResourceProvider.GetString("SevereTwoPhaseFlow_label");
            SevereText2.Text = Context.ResourceProvider.GetString("SevereTwoPhaseFlowDescription_label");
            Moderatetxt1.Text = Context.ResourceProvider.GetString("ModerateTwoPhaseFlow_label");
            Moderatetxt2.Text = Context.ResourceProvider.GetString("ModerateTwoPhaseFlowDescription_label");
            SingleText1.Text = Context.ResourceProvider.GetString("SinglePhaseFlow_label");
            SingleText2.Text = Context.ResourceProvider.GetString("SingleFlowDescription_label");

            SevereAirAnnotation.LabelValue = Context.ResourceProvider.GetString("SevereTwoPhaseFlow_string");
            ModerateAirAnnotation.LabelValue = Context.ResourceProvider.GetString("ModerateTwoPhaseFlow_string");
            SinglePhaseFlowAnnotation.LabelValue = Context.ResourceProvider.GetString("SinglePhaseFlow_string");

        }


        #endregion


        /// <summary>
        /// Repeats the Unloaded timer cleanup because Dispose may run without an Unloaded event,
        /// and also detaches the Loaded/Unloaded handlers so a reload cannot restart the timer.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                this.Loaded -= MultiphaseflowGraph_Loaded;
                this.Unloaded -= MultiphaseflowGraph_Unloaded;

                if (RefreshTimer != null)
                {
                    RefreshTimer.Stop();
                    RefreshTimer.Tick -= RefreshTimer_Tick;
                    RefreshTimer = null;

                }
                // The view model is not disposed on Unloaded; DrawMultiphaseGraph disposes each
                // one it replaces after a tab switch, and the last one is disposed here.
                if(_ViewModel != null)
                {
                    _ViewModel.Dispose();
                    _ViewModel = null;
                }

            }
        }

        /// <summary>
        /// Passes the operation name to DeviceWidget; the button is enabled only when the
        /// ProcessViz file was found during Initialize.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DeviceWidget.ExecuteOperation("OpenProcessVizLoadData");
        }

       

    }
}
