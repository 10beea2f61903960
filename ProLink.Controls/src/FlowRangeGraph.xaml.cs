/*
 * Shows flow-range data as a SciChart chart inside a WPF widget: Initialize sets the localized
 * annotation texts, builds the view model and draws, then fills the legend panel texts. Each draw
 * reads fresh data from the view model and rebuilds the hidden Y axis and every series, with
 * stacked background bands, a grey flow line and three marker-only series. Loading the control
 * starts a 10-second DispatcherTimer that redraws from new data on each tick. Unloading stops the
 * timer and sets IsTabSwitched, so the first tick after the next load replaces the whole view
 * model instead of only redrawing. The definition's FullData flag picks between a zoomable chart
 * with a legend and a fixed full-extent chart with side labels.
 */
namespace ProLink.Controls
{
    using System;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.UI;
    using SciChart.Charting.Model.ChartData;
    using SciChart.Charting.Visuals;
    using SciChart.Charting.Visuals.Annotations;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Charting.Visuals.PointMarkers;
    using SciChart.Charting.Visuals.RenderableSeries;
    using SciChart.Data.Model;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using ProLink.Core.Util;
    using System.IO;

    public partial class FlowRangeGraph : ProLinkWidgetControl
    {
        /// <summary>
        /// Owned by this control: replaced and disposed on every full redraw, and disposed again in
        /// Dispose.
        /// </summary>
        private FlowRangeGraphViewModel _ViewModel;

        /// <summary>
        /// Non-null only between Loaded and Unloaded or Dispose; each Loaded creates a new
        /// instance.
        /// </summary>
        private DispatcherTimer RefreshTimer;

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Series fields are reassigned on every refresh, so they always point at the series in the
        /// chart right now.
        /// </summary>
        private FastLineRenderableSeries AllSeriesLine;
        private StackedMountainRenderableSeries Back1;
        private StackedMountainRenderableSeries Back2;
        private StackedMountainRenderableSeries Back3;
        /// <summary>
        /// Set on Unloaded and cleared by the next timer tick after that tick has rebuilt the view
        /// model.
        /// </summary>
        public bool IsTabSwitched = false;

        private FlowRangeViewDefinition _FlowRangeDefn;

        public FlowRangeGraph()
            : base()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(FlowRangeGraph_Loaded);
            this.Unloaded += new RoutedEventHandler(FlowRangeGraph_Unloaded);
        }

        #region IWidgetControl
        public override void Initialize()
        {
            base.Initialize();

            // The file check runs once per Initialize, so a file added later enables the button
            // only after the widget is initialized again.
            ProcessVizButton.IsEnabled = File.Exists(ProLinkPath.ProcessVizPath);

            this.MaxFlowAnnotation.LabelValue = Context.Device.ResourceProvider.GetString("OptimumFlow");
            this.FlatSpecAnnotation.LabelValue = Context.Device.ResourceProvider.GetString("ZeroCheckVerification");
            this.MinFlowAnnotation.LabelValue = Context.Device.ResourceProvider.GetString("FlowRateTooLow");
            this.DrawFlowRangeGraph();
            this.AssignLabels();
        }
        #endregion

        #region FlowRangeGraph
        private void DrawFlowRangeGraph()
        {
            try
            {
                // The view model is recreated on every full redraw, so state held in the previous
                // instance does not carry over; the old one is disposed before it is replaced.
                if (this._ViewModel != null)
                {
                    this._ViewModel.Dispose();
                    this._ViewModel = null;
                }
                this._ViewModel = new FlowRangeGraphViewModel(this.Context, this.Container, this.Context.Device);

                // Without a definition, or with one of another type, FullData keeps whatever value
                // the new view model gives it by default.
                if (Definition != null)
                {
                    _FlowRangeDefn = Definition as FlowRangeViewDefinition;
                    if (_FlowRangeDefn != null)
                        this._ViewModel.FullData = _FlowRangeDefn.FullData;
                }

                // Full-data mode hides the side label panel and lets its column shrink to fit.
                if (this._ViewModel.FullData)
                {
                    FlowRangelabels.Visibility = Visibility.Collapsed;
                    col2.Width = GridLength.Auto;
                }

                this.DrawXYAxis();

                if (this._ViewModel.FullData)
                    FlowRangeText.Text = Context.Device.ResourceProvider.GetString("hoursFlowGraphDesc");
                else
                    FlowRangeText.Text = Context.Device.ResourceProvider.GetString("minFlowGraphDesc");
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the chart keeps whatever was drawn before the
                // exception was thrown.
                log.Error("Exception captured in FlowRangeGraph::  DrawFlowRangeGraph(): " + ex.Message);
            }
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            // After the control has been unloaded and reloaded, a full rebuild runs, including a
            // new view model and refreshed texts. Otherwise only the data and series are
            // refreshed.
            if (IsTabSwitched)
            {
                DrawFlowRangeGraph();
                IsTabSwitched = false;
            }
            else
            {
                DrawXYAxis();
            }
        }

        private void FlowRangeGraph_Loaded(object sender, RoutedEventArgs e)
        {
            // The first draw happens in Initialize, before this handler runs, so the chart opens
            // showing the full X range.
            this.SciChartFLowRange.ZoomExtentsX();

            this.RefreshTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(10) };
            this.RefreshTimer.Tick += this.RefreshTimer_Tick;
            this.RefreshTimer.Start();
        }

        private void FlowRangeGraph_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unhooking and clearing the field stop the timer from ticking while the control is
            // off screen. The flag then forces a rebuild on return.
            if (this.RefreshTimer != null)
            {
                this.RefreshTimer.Tick -= this.RefreshTimer_Tick;
                this.RefreshTimer.Stop();
                this.RefreshTimer = null;
            }
            IsTabSwitched = true;
        }

        private void DrawXYAxis()
        {
            // While a device download is running, the refresh is skipped and the previous chart
            // stays as it is.
            if (!Context.Device.IsDownloadInProgress)
            {
                if (this._ViewModel != null)
                {
                    // The data is read first so that the series built below are bound to the newly
                    // read data.
                    this._ViewModel.ReadFlowRangeData();
                    // The axes and series are cleared on each refresh. Without this, every
                    // 10-second tick would add another copy of every series.
                    this.SciChartFLowRange.YAxes.Clear();
                    this.SciChartFLowRange.RenderableSeries.Clear();

                    // This Y axis is hidden and pinned to a fixed range that auto-range cannot
                    // change, so the bands and markers keep the same vertical placement on each
                    // redraw.
                    var    p = new NumericAxis
                    {
                        GrowBy = new DoubleRange(0, 0),
                        AxisAlignment = AxisAlignment.Left,
                        VisibleRange = new DoubleRange(0, 3.98),
                        VisibleRangeLimit = new DoubleRange(0, 3.98),
                        AutoRange = SciChart.Charting.Visuals.Axes.AutoRange.Never,
                        DrawMajorGridLines = false,
                        DrawMajorBands = false,
                        Visibility = Visibility.Collapsed,
                        AxisTitle = "Flow Range"
                    }; NumericAxis rtAxis =p;

                    // The X axis cannot be scrolled past the view model's first and current times.
                    // It also cannot be zoomed in to less than one minute.
                    this.xAxis.VisibleRangeLimit = new DateRange(this._ViewModel.Initial, this._ViewModel.Current);
                    this.xAxis.MinimalZoomConstrain = TimeSpan.FromSeconds(60);
                    this.xAxis.AutoRange = SciChart.Charting.Visuals.Axes.AutoRange.Never;
                    this.SciChartFLowRange.YAxes.Add(rtAxis);

                    var converter = new BrushConverter();
                    var backBrush = (Brush)converter.ConvertFromString("#f6f6f6");
                    // None of the background bands takes part in the rollover tooltip. Each one is
                    // drawn with its own fill from its own view-model series.
                    this.Back1 = new StackedMountainRenderableSeries() { Fill = backBrush, DataSeries = this._ViewModel.BackSeries1 };
                    SciChart.Charting.ChartModifiers.RolloverModifier.SetIncludeSeries(this.Back1, false);

                    this.SciChartFLowRange.RenderableSeries.Add(this.Back1);

                    backBrush = (Brush)converter.ConvertFromString("#FFFFFACD");
                    this.Back2 = new StackedMountainRenderableSeries() { Fill = backBrush, DataSeries = this._ViewModel.BackSeries2 };

                    SciChart.Charting.ChartModifiers.RolloverModifier.SetIncludeSeries(this.Back2, false);
                    this.SciChartFLowRange.RenderableSeries.Add(this.Back2);

                    backBrush = (Brush)converter.ConvertFromString("#FFF0FFF0");
                    this.Back3 = new StackedMountainRenderableSeries() { Fill = backBrush, DataSeries = this._ViewModel.BackSeries3 };

                    SciChart.Charting.ChartModifiers.RolloverModifier.SetIncludeSeries(this.Back3, false);
                    this.SciChartFLowRange.RenderableSeries.Add(this.Back3);

                    this.AllSeriesLine = new FastLineRenderableSeries
                    {
                        StrokeThickness =1,
                        Stroke= Color.FromRgb(147, 147, 147)
                    };
                    this.AllSeriesLine.DataSeries = this._ViewModel.FLowSeries;
                    SciChart.Charting.ChartModifiers.RolloverModifier.SetIncludeSeries(this.AllSeriesLine, false);
                    this.SciChartFLowRange.RenderableSeries.Add(this.AllSeriesLine);
                    SciChart.Charting.ChartModifiers.RolloverModifier.SetIncludeSeries(this.AllSeriesLine, false);

                    // The stroke is transparent, so only the point markers show. The same pattern
                    // is used for the max-flow and flat-spec series below.
                    var minFlowRenderableSeries = new FastLineRenderableSeries
                    {
                        Stroke = Colors.Transparent, 
                        PointMarker =new EllipsePointMarker
                        {
                            Fill = Color.FromRgb(84, 84, 84), 
                            Stroke = Color.FromRgb(84, 84, 84), 
                            StrokeThickness =1, 
                            Width =6, 
                            Height =6
                        }
                        , 
                        DataSeries = this._ViewModel.MinFLowSeries
                    };

                    this.SciChartFLowRange.RenderableSeries.Add(minFlowRenderableSeries);
                    SciChart.Charting.ChartModifiers.RolloverModifier.SetIncludeSeries(minFlowRenderableSeries, false);
                    var maxFlowRenderableSeries = new FastLineRenderableSeries
                    {
                        Stroke = Colors.Transparent, 
                        PointMarker =new EllipsePointMarker
                        {
                            Fill = Colors.Green, 
                            Stroke = Colors.Green, 
                            StrokeThickness =1, 
                            Width =6, 
                            Height =6
                        }
                        , 
                        DataSeries = this._ViewModel.MaxFLowSeries
                    };

                    this.SciChartFLowRange.RenderableSeries.Add(maxFlowRenderableSeries);
                    SciChart.Charting.ChartModifiers.RolloverModifier.SetIncludeSeries(maxFlowRenderableSeries, false);
                    // No marker width or height is set here, so these markers use the library's
                    // default size, unlike the 6x6 markers above.
                    var flatSpecSeries = new FastLineRenderableSeries
                    {
                        Stroke = Colors.Transparent, 
                        PointMarker =new EllipsePointMarker
                        {
                            Fill = Colors.Orange, 
                            Stroke = Colors.Orange, 
                            StrokeThickness =1
                        }
                    };
                    flatSpecSeries.DataSeries = this._ViewModel.FlatSpecSeries;
                    this.SciChartFLowRange.RenderableSeries.Add(flatSpecSeries);
                    SciChart.Charting.ChartModifiers.RolloverModifier.SetIncludeSeries(flatSpecSeries, false);

                    // In full-data mode, the legend is built by hand from just the three marker
                    // series, each given a localized name. This keeps the bands and the flow line
                    // out of the legend.
                    if (this._ViewModel.FullData)
                    {
                        var t2Data = new ChartDataObject();
                        t2Data.SeriesInfo = new System.Collections.ObjectModel.ObservableCollection<SeriesInfo>();
                        var info = new SeriesInfo(maxFlowRenderableSeries);
                        info.SeriesName = Context.Device.ResourceProvider.GetString("OptimumFlow");
                        t2Data.SeriesInfo.Add(info);
                        info = new SeriesInfo(flatSpecSeries);
                        info.SeriesName = Context.Device.ResourceProvider.GetString("ZeroCheckVerification");
                        t2Data.SeriesInfo.Add(info);
                        info = new SeriesInfo(minFlowRenderableSeries);
                        info.SeriesName = Context.Device.ResourceProvider.GetString("FlowRateTooLow");
                        t2Data.SeriesInfo.Add(info);
                        this.legendModifier.LegendData = t2Data;

                        // The zoom is reset only when the chart is already at its extents or has
                        // fewer than 3 flow points. This keeps a user's zoom through the 10-second
                        // refreshes.
                        if ((this.SciChartFLowRange.ZoomState == ZoomStates.AtExtents) || (this._ViewModel.FLowSeries.Count < 3))
                            this.SciChartFLowRange.ZoomExtentsX();
                        this.scrollViewer.Visibility = Visibility.Visible;
                        this.zoomCntrl.IsXAxisOnly = true;
                        // The count check stops later refreshes from removing further columns by
                        // index once only one column is left.
                        if (this.gridMain.ColumnDefinitions.Count > 1)
                        {
                            this.gridMain.ColumnDefinitions.RemoveAt(1);
                        }
                    }
                    else
                    {
                        // Outside full-data mode, zooming is turned off and the chart is reset to
                        // the full X range on every refresh, with the legend hidden.
                        this.zoomCntrl.IsEnabled = false;
                        this.SciChartFLowRange.ZoomExtentsX();
                        this.legendModifier.ShowLegend=false;
                    }

                }
            }
        }

        private void AssignLabels()
        {
            // These texts use Context.ResourceProvider, while the annotations use the device's
            // resource provider.
            this.ProcessVizText.Text = Context.ResourceProvider.GetString("OpenThisInProcessViz");
            this.SevereText1.Text = Context.ResourceProvider.GetString("OptimumFlow_label");
            this.SevereText2.Text = Context.ResourceProvider.GetString("OptimumFlowDesc");
            this.Moderatetxt1.Text = Context.ResourceProvider.GetString("FlowRangeVerifyZero");
            this.Moderatetxt2.Text = Context.ResourceProvider.GetString("NeedsZeroDesc");
            this.Moderatetxt3.Text = Context.ResourceProvider.GetString("ContinueNeedsZerDesc");

            this.SingleText1.Text = Context.ResourceProvider.GetString("FlowRateTooLow_label");
            this.SingleText2.Text = Context.ResourceProvider.GetString("FlowLowDesc");
            this.TxtZeroVerification.Text = Context.ResourceProvider.GetString("ZeroVerificationText"); 
        }

        protected override void Dispose(bool isDisposable)
        {
            // Cleanup runs only on the disposing path. It removes both load handlers, stops the
            // timer and disposes the view model, so no tick can run against a disposed view model.
            if (isDisposable)
            {
                this.Loaded -= FlowRangeGraph_Loaded;
                this.Unloaded -= FlowRangeGraph_Unloaded;

                if (this.RefreshTimer != null)
                {
                    this.RefreshTimer.Stop();
                    this.RefreshTimer.Tick -= this.RefreshTimer_Tick;
                    this.RefreshTimer = null;
                }
                if (this._ViewModel != null)
                {
                    this._ViewModel.Dispose();
                    this._ViewModel = null;
                }
            }
        }

        private void ZeroVerification_Click(object sender, RoutedEventArgs e)
        {
            // The zero-check use case is launched by name, and only when a widget and its context
            // exist.
            if (DeviceWidget != null && DeviceWidget.Context != null)
            {
                DeviceWidget.Context.UseCaseController.LaunchUseCase("ZeroCheckVerificationPropertyGridWidget");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Asks the hosting widget to run the named operation that opens the data in
            // ProcessViz.
            DeviceWidget.ExecuteOperation("OpenProcessVizLoadData");
        }

        #endregion 

       
    }
}
