/*
 * Shows a device's gas linearization table as a chart of correction and error against flow rate.
 * Initialize calls InitializeChart, which builds a fresh GasLinearizationGraphModel from the
 * widget context, makes it the DataContext, then builds the legend and both axes from the model's
 * ranges. The Loaded handler reads _DataModel, so Initialize must run before the control loads. It
 * subscribes to ValueChanged on every item the model lists, and any change rebuilds the whole
 * model and chart. Unloaded detaches those handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ProLink.Controls;
using ProLink.Core;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.ChartData;
using System.Windows.Data;
using Binding = System.Windows.Data.Binding;
using System.Drawing;
using Color = System.Windows.Media.Color;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for GasLinearization.xaml
    /// </summary>
    public partial class GasLinearization : ProLinkWidgetControl
    {
        //================== Datamodel =========================
        private GasLinearizationGraphModel _DataModel;
        public IResourceProvider _ResourceProvider { get; set; }
        /// <summary>
        /// Holds only the container fetched last in the Loaded loop; _SubscribedItems keeps every
        /// subscribed container so Unloaded can detach them all.
        /// </summary>
        IValueContainer _LinearizationItems;
        private readonly List<IValueContainer> _SubscribedItems = new List<IValueContainer>();

        #region Delegates and Event Handlers
        public GasLinearization()
        {
            //set the SciChart runtime license key
            SciChartSurface.SetRuntimeLicenseKey("YOUR-SCICHART-LICENSE-KEY");
            InitializeComponent();
            this.Loaded += LinearizationGraph_Loaded;
            this.Unloaded += LinearizationGraph_Unloaded;
        }

        /// <summary>
        /// Initializes the widget.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeChart();
           
        }

        /// <summary>
        /// Rebuilds rather than patching, so one changed correction or flow value causes a full
        /// re-read of the table from the device.
        /// </summary>
        private void Linearization_ValueChanged(object sender, EventArgs args)
        {
            if (_DataModel != null)
            {
                InitializeChart();
            }
        }

        private void LinearizationGraph_Loaded(object sender, RoutedEventArgs e)
        {
            
            foreach (string item in _DataModel._LinearizationItems)
            { 
                // GetOrCreateValueContainer may still return null, and such items are skipped, so
                // they never trigger a redraw.
                _LinearizationItems = Context.Device.GetOrCreateValueContainer(item);

                if (_LinearizationItems != null)
                {
                    _LinearizationItems.ValueChanged += Linearization_ValueChanged;
                    _SubscribedItems.Add(_LinearizationItems);
                }
            }
           
        }

        private void LinearizationGraph_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (IValueContainer item in _SubscribedItems)
            {
                item.ValueChanged -= Linearization_ValueChanged;
            }
            // Clearing lets a later Loaded subscribe again without piling up duplicate handlers.
            _SubscribedItems.Clear();
        }

        #endregion

        /// <summary>
        /// Replaces the legend data with exactly two entries, correction first and as-found error
        /// second, named from resource strings.
        /// </summary>
        public void RenderChartLegend()
        {
            //Chart Legend
            SciChart.Charting.Model.ChartData.ChartDataObject legend = new SciChart.Charting.Model.ChartData.ChartDataObject();
            
            legend.SeriesInfo = new System.Collections.ObjectModel.ObservableCollection<SciChart.Charting.Model.ChartData.SeriesInfo>();
            SciChart.Charting.Model.ChartData.SeriesInfo info = new SciChart.Charting.Model.ChartData.SeriesInfo(CorrectionSeries);
            info.SeriesName = _ResourceProvider.GetString("CorrectionLegend");
            legend.SeriesInfo.Add(info);
            info = new SciChart.Charting.Model.ChartData.SeriesInfo(ErrorSeries);
            info.SeriesName = _ResourceProvider.GetString("AsFoundError");
            legend.SeriesInfo.Add(info);

            legendModifier.LegendData = legend;

        }

        /// <summary>
        /// Discards and recreates both axes on every call, so the view falls back to the ranges the
        /// current model computed. Each upper bound gets 1.5 of headroom: a MaxErrorRange of 0.2
        /// gives a Y range from MinErrorRange to 1.7, and VisibleRangeLimit is set to the same
        /// bounds.
        /// </summary>
        private void DrawAxis()
        {
             //Y-Axis (Percent Error)
            var numericAxis = new NumericAxis()
                {
                    TextFormatting = "0.000",
                    AxisAlignment = AxisAlignment.Left,
                    VisibleRange = new SciChart.Data.Model.DoubleRange(_DataModel.MinErrorRange, _DataModel.MaxErrorRange + 1.5),
                    VisibleRangeLimit = new SciChart.Data.Model.DoubleRange(_DataModel.MinErrorRange, _DataModel.MaxErrorRange + 1.5),
                    GrowBy = new SciChart.Data.Model.DoubleRange(0.1, 0.1),
                    AutoRange = SciChart.Charting.Visuals.Axes.AutoRange.Always,
                    DrawMajorBands = false,
                    DrawMajorGridLines = false,
                    AxisTitle = Context.Device.ResourceProvider.GetString("ErrorPercentage"),
                    
                    
                };

            //X-Axis (Mass Flow)
            var massFlowAxis = new NumericAxis()
            {
                TextFormatting = "0.00",
                AxisAlignment = AxisAlignment.Bottom,
                VisibleRange = new SciChart.Data.Model.DoubleRange(_DataModel.MinFlowRange , _DataModel.MaxFlowRange + 1.5),
                VisibleRangeLimit = new SciChart.Data.Model.DoubleRange(_DataModel.MinFlowRange , _DataModel.MaxFlowRange + 1.5),
                GrowBy = new SciChart.Data.Model.DoubleRange(0.1, 0.1),
                AutoRange = SciChart.Charting.Visuals.Axes.AutoRange.Always,
                DrawMajorBands = false,
                DrawMajorGridLines = false,
                AxisTitle = Context.Device.ResourceProvider.GetString("FlowRate") + " ("+ Context.Device.ResourceProvider.GetString(_DataModel.MassFlowRateUnit)+")",
                
            };

            //Clear all the y-axis elements
            sciChartSurface.YAxes.Clear();
            // Clearing before adding keeps a single Y axis however many times this runs.
            sciChartSurface.YAxes.Add(numericAxis);

            //Clear all the x-axis elements
            sciChartSurface.XAxes.Clear();
            sciChartSurface.XAxes.Add(massFlowAxis);


        }
        
        /// <summary>
        /// Called both at start-up and on every value change, so each call constructs a new model
        /// that reads the device again.
        /// </summary>
        public void InitializeChart()
        {
            // Must be set before RenderChartLegend, which reads legend names from it.
            _ResourceProvider = Context.ResourceProvider;

            _DataModel = new GasLinearizationGraphModel(Context, Container, Context.Device);

            if (_DataModel != null)
            {
                // Gives the model a reference back to this widget.
                _DataModel.GasLinearizationGraph = this;
                this.DataContext = _DataModel;

                RenderChartLegend();
                // Axes are drawn after the model is built because their ranges and unit label come
                // from the values the model just computed.
                DrawAxis();
            }

        }

        /// <summary>
        /// Rebuilding the axes on a mouse click restores the ranges computed from the data.
        /// </summary>
        private void MouseClickEvent(object sender, MouseButtonEventArgs e)
        {
            DrawAxis();
        }
        

    }


}
