/*
 * Draws a vortex meter's visual filter chart: an expected flow signal curve, a trigger level curve
 * split at the low flow cutoff (LFC), shaded cutoff regions and a dot for the live signal, on
 * linear or logarithmic axes over flow rate or shedding frequency. Device values arrive through
 * the widget subscription. The first event seeds the data items and calls ApplyCahnges, which
 * copies values into VortexVisualFilterChartWidgetModel, has the model compute the expected signal
 * and rebuilds axes and series; later events only move the signal dot. Radio buttons switch the
 * axis type and the X quantity and redraw. Two side panels share one grid column: one edits axis
 * ranges, which are applied locally, and one edits a filter density setting, which is written to
 * the device; Apply writes pending device items after a confirmation prompt.
 */
using IxleRia.Controls;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DA.Modbus;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using SciChart.Charting.Common;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LogarithmicAxis;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for VortexVisualFilterChartWidget.xaml
    /// </summary>
    public  partial class VortexVisualFilterChartWidget : ProLinkWidgetControl, ILocalizable
    {
        private static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Open state of the optimize-signal side panel. OptimizeSignalProcessing_Click opens it
        /// and SplitterWriteItemsOnClose clears it; together with IsOpenGraphAxisOpen it decides
        /// when the shared side column collapses.
        /// </summary>
        private bool IsOpenOptizeSig = false;
        /// <summary>
        /// Open state of the axis range side panel, toggled by XaxisRange_Click and cleared by
        /// SplitterWriteItemsOnClose when the range section closes.
        /// </summary>
        private bool IsOpenGraphAxisOpen = false;
        /// <summary>
        /// Chooses the X quantity: true plots against flow rate (PrimaryVariable items) and false
        /// against shedding frequency. It changes which device items UpdateModelData reads, which
        /// axis title is built and which live value positions the signal dot.
        /// </summary>
        bool IsFlowrateChecked = true;
        /// <summary>
        /// Single model instance, created in the constructor and used as the DataContext. It holds
        /// the ranges, curve data, series and annotations that the render methods rebuild on every
        /// redraw.
        /// </summary>
        VortexVisualFilterChartWidgetModel _DataModel;
        /// <summary>
        /// True for linear axes and false for logarithmic ones; ApplyCahnges picks the matching
        /// calculation and render pair from it.
        /// </summary>
        private bool IsLinearChecked = false;
        /// <summary>
        /// Win32 index of the window style value, passed to GetWindowLong and SetWindowLong.
        /// </summary>
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Gate for ApplyCahnges, so nothing is drawn from unloaded data items. It is set once the
        /// first subscription event has loaded device values. If that first update throws, it stays
        /// false and the next event tries again.
        /// </summary>
        private bool FirstTimeSubscribtionExecuted = false;
        /// <summary>
        /// Set once GridSplitterHotItemWrite applies popup ranges. From then on UpdateModelData
        /// keeps the model's axis ranges instead of reloading them from device items, and the radio
        /// handlers seed the popup fields from the model.
        /// </summary>
        private bool PopupAxisChange = false;

        /// <summary>
        /// Win32 imports used by the Loaded handler to read and rewrite the style bits of the
        /// hosting window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        internal static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        internal static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);


        public bool xAxisClosed { get; set; }
        /// <summary>
        /// One annotation reused for the live signal dot. Each render re-adds it after the
        /// annotation collection is cleared, and UpdateSignalTrigger only moves its X1 and Y1.
        /// </summary>
        private SignalAnnotation _SignalAnnotation = new SignalAnnotation();

        /// <summary>
        /// Only creates and binds the model. Device-related setup waits for Loaded, where
        /// DeviceWidget items are written and the subscription is started.
        /// </summary>
        public VortexVisualFilterChartWidget()
        {

            InitializeComponent();
            _DataModel = new VortexVisualFilterChartWidgetModel();
            this.DataContext = _DataModel;
            Loaded += VortexVisualFilterChartWidget_Loaded;

        }

        public override void Initialize()
        {
            base.Initialize();
            ThreadExecutionState.ThreadExecutionStart();

          
        }

        #region Draw
        /// <summary>
        /// Moves the signal dot to the current operating point. X is the live flow rate or shedding
        /// frequency. Y is SignalStrength scaled by GetSignalYaxisValue at that X.
        /// Dispatcher.Invoke runs this synchronously on the control's thread, whichever thread
        /// raised the update.
        /// </summary>
        void UpdateSignalTrigger()
        {
            Dispatcher.Invoke(() =>
            {
                using (sciChartSurface.SuspendUpdates())
                {
                    double xaxis = 0.1d;
                    double Yaxis = GetControlValue("SignalStrength");
                    if (IsFlowrateChecked)

                    {
                        xaxis = this.GetControlValue("PVDataValue");
                    }
                    else
                    {
                        xaxis = this.GetControlValue("SheddingFrequency");
                    }

                    // A zero reading becomes 0.1 so the dot has a position on a logarithmic axis,
                    // where zero cannot be plotted. GetControlValue also returns 0 for a missing
                    // or unparsable item.
                    if (xaxis.Equals(0d))
                    {
                        xaxis = 0.1d;
                    }
                    // Example: GetSignalYaxisValue returns 2 and SignalStrength reads 50, so Y
                    // becomes 100.
                    double newSignalposition = GetSignalYaxisValue(xaxis);
                    Yaxis = newSignalposition * Yaxis;
                    if (Yaxis.Equals(0d))
                    {
                        Yaxis = 0.1d;
                    }
                    // When the dot would sit above the edited maximum amplitude, AmplitudeMax is
                    // raised to Y plus 100. With Y = 100 and AmplitudeMax = 80 the new value is
                    // 200. Only the device item changes here; the axis itself is not rebuilt.
                    if (GetControlWritableValue("AmplitudeMax") < Yaxis)
                    {
                        this.DeviceWidget.SetValue("AmplitudeMax", Yaxis + 100);
                    }



                    this._SignalAnnotation.X1 = xaxis;
                    this._SignalAnnotation.Y1 = Yaxis;
                }

            });
        }

        /// <summary>
        /// Returns the trigger level multiplier at a given X. Both branches use triggerLevelFactor
        /// = TriggerSensitiveFactor × 0.25 and lowFlowCutoffFactor = MinimumRequiredDensity /
        /// FixedProcessDensity. Below RecommendedLFCCompare the result is flat; at or above it, it
        /// grows with (X / LowPassFilterSettingUOM)². Example: a factor of 4 gives 1, and densities
        /// 0.5 and 1 give 0.5. Below the threshold the result is 0.5; at X = 20 with a setting of
        /// 10 it is 1 × 0.5 × 4 = 2. A zero density or filter setting gives infinity or NaN instead
        /// of throwing.
        /// </summary>
        public double GetSignalYaxisValue(double xAxis)
        {
            double sigPosition = 0d;

            double triggerLevelConst = 0.25d;
            if (xAxis < _DataModel.RecommendedLFCCompare)
            {
                double triggerLevelFactor = _DataModel.TriggerSensitiveFactor * triggerLevelConst;
                double lowFlowCutoffFactor = _DataModel.MinimumRequiredDensity / _DataModel.FixedProcessDensity;
                double linearSignal = 1;
                double calculateTriggerLevel = lowFlowCutoffFactor * linearSignal;
                sigPosition = triggerLevelFactor * calculateTriggerLevel;

            }
            else
            {
                double triggerLevelFactor = _DataModel.TriggerSensitiveFactor * triggerLevelConst;
                double lowFlowCutoffFactor = _DataModel.MinimumRequiredDensity / _DataModel.FixedProcessDensity;
                double squareLowPassFilter = Math.Pow(xAxis, 2) / Math.Pow(_DataModel.LowPassFilterSettingUOM, 2);
                double calculateTriggerLevel = (lowFlowCutoffFactor) * (squareLowPassFilter);
                sigPosition = (triggerLevelFactor) * (calculateTriggerLevel);

            }
            return sigPosition;
        }


#endregion




        /// <summary>
        /// Tooltip text for a hovered series. The series name (argument 6) comes first. Then the
        /// XyCoordinate pair, labelled as mouse coordinates, is shown with no decimals. The
        /// hit-test point and the X/Y data values follow with one decimal each.
        /// </summary>
        public string SeriesInfo(SeriesInfo seriesInfo, Point hitTestPoint, string formatString)
        {
            return string.Format("{6}:\tMouse Coord: {0:0}, {1:0}\t\tNearest Datapoint Coord: {2:0.0}, {3:0.0}\tData Value: {4:0.0}, {5:0.0}",
                seriesInfo.XyCoordinate.X, seriesInfo.XyCoordinate.Y, hitTestPoint.X, hitTestPoint.Y, seriesInfo.XValue, seriesInfo.YValue, seriesInfo.SeriesName);
        }

        /// <summary>
        /// Handles the device subscription updates
        /// </summary>
        private void WidgetSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // The first event seeds the data items and draws the full chart. Each later event only
            // repositions the signal dot, leaving axes and curves as drawn.
            if (!FirstTimeSubscribtionExecuted)
            {
                Dispatcher.Invoke(() =>
                {

                    try
                    {
                        // UpdateItemsValueIfNotChanged loads the subscribed values. The flag is
                        // set only after it succeeds, so an exception here leaves the gate closed
                        // and the next event retries.
                        this.DeviceWidget.UpdateItemsValueIfNotChanged(eventArgs.ItemValueResultCollection, eventArgs.DiagnosticInfoColleciton);
                        // Must be set before ApplyCahnges, which returns false while this flag is
                        // false.
                        FirstTimeSubscribtionExecuted = true;
                        // The two side-panel buttons stay disabled until there are device values
                        // to seed them.
                        GraphAxisRange.IsEnabled = true;
                        OptimizeSignalProcessing.IsEnabled = true;
                        ApplyCahnges();


                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                    }

                });

                // Returning skips UpdateSignalTrigger for this event; the render started by
                // ApplyCahnges already places the dot whenever it draws curves.
                return;
            }
            UpdateSignalTrigger();
        }


        /// <summary>
        /// Sets the default modes and seeds the device items behind the popup fields, then starts
        /// the subscription. Setting rFlowRate and rLogarithmType runs their Checked handlers if
        /// they were unchecked; their ApplyCahnges calls return false here because no subscription
        /// event has arrived yet. Amplitude defaults are 0 and 10000 for both the device-side items
        /// and the popup (Xaml) items.
        /// </summary>
        private void VortexVisualFilterChartWidget_Loaded(object sender, RoutedEventArgs e)
        {
            rFlowRate.IsChecked = true;
            rLogarithmType.IsChecked = true;
            this.DeviceWidget.SetValue("AmplitudeMin", (double)0);
            this.DeviceWidget.SetValue("AmplitudeMax", 10000);
            this.DeviceWidget.SetValue("SheddingFrequencyatLRV", (double)0);
            this.DeviceWidget.SetValue("AmplitudeMinXaml", (double)0);
            this.DeviceWidget.SetValue("AmplitudeMaxXaml", 10000);
            // The popup flow-rate range starts as a copy of the device's 4 mA and 20 mA values; a
            // missing or unparsable item gives 0.
            this.DeviceWidget.SetValue("PrimaryVariableAt4mAXaml", GetControlValue("PrimaryVariableAt4mA"));
            this.DeviceWidget.SetValue("PrimaryVariableAt20mAXaml", GetControlValue("PrimaryVariableAt20mA"));
            AdjGrphRange.Text = this.DeviceWidget.ResourceProvider.GetString("AdjustGraphAxisCol");
            // The frequency popup's lower bound is copied from the displayed text of
            // SheddingFrequencyatLRV rather than from a parsed number.
            this.DeviceWidget.SetValue("ShreddingFreqLRVXaml", SheddingFrequencyatLRV.Text);
          
            // GetWindow returns null when the control is not hosted in a Window, and the style
            // change is then skipped.
            Window window = Window.GetWindow(this);
            //Remove minimize button on title bar
            if (window != null)
            {
                var hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
                // Reads the current style and clears one bit, keeping all other style flags
                // intact.
                var value = GetWindowLong(hwnd, GWL_STYLE);
                SetWindowLong(hwnd, GWL_STYLE, value & ~0x20000); // WS_MINIMIZEBOX
            }

            // The handler attached next drives all drawing: nothing is plotted until its first
            // event.
            this.DeviceWidget.Subscribe();
            this.DeviceWidget.WidgetSubscription.DeviceSubscriptionEvent += this.WidgetSubscription_DeviceSubscriptionEvent;

            // Localised labels are set inside try. An exception from any of these calls is logged,
            // and the labels after the failing call keep their XAML content.
            try
            {
                this.RequiredDensity.SetUnitDataItem("FixedProcessDensityUnits");
                this.PVDataValue.SetUnitDataItem("PrimaryMAOutputUnit");
                LPCornerSettings.SetLabelText(string.Format("{0} ({1})", this.DeviceWidget.ResourceProvider.GetString("LowPassFilterSetting"), this.DeviceWidget.ResourceProvider.GetString("Hertz")));
                LowFlowCutoffSetting.SetLabelText(string.Format("{0} ({1})", this.DeviceWidget.ResourceProvider.GetString("LowFlowCutoff"), this.DeviceWidget.ResourceProvider.GetString("Hertz")));
                this.btnWrite.Content = this.DeviceWidget.ResourceProvider.GetString("Apply");
                this.btnRefresh.Content = this.DeviceWidget.ResourceProvider.GetString("Refresh");
                this.rLinearType.Content = this.DeviceWidget.ResourceProvider.GetString("Linear");
                this.rLogarithmType.Content = this.DeviceWidget.ResourceProvider.GetString("Logarithmic");
                this.rFlowRate.Content = this.DeviceWidget.ResourceProvider.GetString("flow_rate_label");
                this.rFrequency.Content = this.DeviceWidget.ResourceProvider.GetString("Frequency");
                this.lblChartType.Text = this.DeviceWidget.ResourceProvider.GetString("ChartType") + ":";
                this.lblXAxisType.Text = this.DeviceWidget.ResourceProvider.GetString("XAxisType") + ":";
                this.OptimizeSignalProcessing.Content = this.DeviceWidget.ResourceProvider.GetString("OptimizeSignalProcessing");
                this.GraphAxisRange.Content = this.DeviceWidget.ResourceProvider.GetString("AdjustGraphAxis");
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }



        /// <summary>
        /// Switches the X axis to flow rate: it swaps the visible popup fields and device fields,
        /// then redraws. The popup fields are refreshed only when neither has a pending edit. Until
        /// a popup range has been applied they come from the device's 4 mA and 20 mA text; after
        /// that they come from the model's current X range.
        /// </summary>
        private void rFlowRate_Checked(object sender, RoutedEventArgs e)
        {
            IsFlowrateChecked = true;
            FlowRateAxis.Text = this.DeviceWidget.ResourceProvider.GetString("FlowRateAxis");

            PrimaryVariableAt4mAXaml.Visibility = Visibility.Visible;
            PrimaryVariableAt20mAXaml.Visibility = Visibility.Visible;

            ShreddingFreqLRVXaml.Visibility = Visibility.Collapsed;
            ShreddingFreqURVXaml.Visibility = Visibility.Collapsed;

            if ((PrimaryVariableAt4mAXaml.DataItem.IsHot == false) && (PrimaryVariableAt20mAXaml.DataItem.IsHot == false))
            {
                if (PopupAxisChange == false)
                {
                    this.DeviceWidget.SetValue("PrimaryVariableAt4mAXaml", PrimaryVariableAt4mA.Text);
                    this.DeviceWidget.SetValue("PrimaryVariableAt20mAXaml", PrimaryVariableAt20mA.Text);
                }
                else
                {
                    this.DeviceWidget.SetValue("PrimaryVariableAt4mAXaml", _DataModel.XAxisRange.Min);
                    this.DeviceWidget.SetValue("PrimaryVariableAt20mAXaml", _DataModel.XAxisRange.Max);
                }

            }
            // EnableControls swaps which device value fields are shown. ApplyCahnges then reloads
            // the model from the flow-rate items and redraws; before the first subscription event
            // it does nothing.
            EnableControls(IsFlowrateChecked);
            ApplyCahnges();
        }

        /// <summary>
        /// Mirror of rFlowRate_Checked for shedding frequency, using the LRV and URV items as the X
        /// range.
        /// </summary>
        private void rFrequency_Checked(object sender, RoutedEventArgs e)
        {
            IsFlowrateChecked = false;
            FlowRateAxis.Text = this.DeviceWidget.ResourceProvider.GetString("FrequencyAxis");

            PrimaryVariableAt4mAXaml.Visibility = Visibility.Collapsed;
            PrimaryVariableAt20mAXaml.Visibility = Visibility.Collapsed;
            ShreddingFreqLRVXaml.Visibility = Visibility.Visible;
            ShreddingFreqURVXaml.Visibility = Visibility.Visible;
            if ((ShreddingFreqLRVXaml.DataItem.IsHot == false) && (ShreddingFreqURVXaml.DataItem.IsHot == false))
            {
                if (PopupAxisChange == false)
                {
                    this.DeviceWidget.SetValue("ShreddingFreqLRVXaml", SheddingFrequencyatLRV.Text);
                    this.DeviceWidget.SetValue("ShreddingFreqURVXaml", SheddingFrequencyatURV.Text);
                }
                else
                {
                    this.DeviceWidget.SetValue("ShreddingFreqLRVXaml", _DataModel.XAxisRange.Min);
                    this.DeviceWidget.SetValue("ShreddingFreqURVXaml", _DataModel.XAxisRange.Max);

                }

            }

            EnableControls(IsFlowrateChecked);
            ApplyCahnges();
        }

        /// <summary>
        /// Checked may fire while InitializeComponent applies XAML state, before the constructor
        /// assigns _DataModel. The flag is still recorded, so the first real draw uses it.
        /// </summary>
        private void rLinearType_Checked(object sender, RoutedEventArgs e)
        {
            IsLinearChecked = true;
            if (_DataModel == null)
            {
                return;
            }
            ApplyCahnges();

        }
        /// <summary>
        /// Same as the linear handler, with the flag cleared.
        /// </summary>
        private void rLogarithmType_Checked(object sender, RoutedEventArgs e)
        {
            IsLinearChecked = false;
            if (_DataModel == null)
            {
                return;
            }
            ApplyCahnges();

        }

        /// <summary>
        /// When drawAxis is true, both axes are rebuilt from the current ranges before the series;
        /// when false, the existing axes are kept. ApplyCahnges passes true.
        /// </summary>
        public void DrawLogarithmGraph(bool drawAxis)
        {
            if (drawAxis)
                RenderLogarithmChartAxis();
            RenderLogarithmChart();
        }
        /// <summary>
        /// Linear counterpart of DrawLogarithmGraph, with the same meaning for drawAxis.
        /// </summary>
        private void DrawLinearGraph(bool drawAxis)
        {
            if (drawAxis)
                RenderLenearChartAxis();
            RenderLenearChart();
        }
        public void RenderLogarithmChartAxis()
        {
            try
            {
                if (_DataModel == null)
                {
                    return;
                }
                if (_DataModel.XAxis != null)
                {
                    _DataModel.XAxis.Clear();
                }
                if (_DataModel.YAxis != null)
                {
                    _DataModel.YAxis.Clear();
                }
                this.sciChartSurface.XAxes.Clear();
                this.DeviceWidget.SetValue("AmplitudeMax", _DataModel.YAxisRange.Max);
                // Example: an X range of 3 to 37 gives log10 values 0.48 and 1.57. These are
                // floored and ceiled to 0 and 2, so the axis spans 1 to 100. A minimum of 0 gives
                // log10 of negative infinity and a lower limit of 0.
                double maxRoundLimit = Math.Pow(10, Math.Ceiling(Math.Log10(_DataModel.XAxisRange.Max)));
                double minRoundLimit = Math.Pow(10, Math.Floor(Math.Log10(_DataModel.XAxisRange.Min)));

                if (IsFlowrateChecked)
                {

                    // Null becomes an empty string so the title format always has a unit slot;
                    // with no known unit, the parentheses are empty.
                    if (String.IsNullOrEmpty(_DataModel.FlowRateUnitLabel))
                        _DataModel.FlowRateUnitLabel = "";

                    string FRlabelText = string.Format("{0}({1})", DeviceWidget.ResourceProvider.GetString("flow_rate_label"), _DataModel.FlowRateUnitLabel);
                    _DataModel.XAxis = new LogarithmicNumericAxis
                    {
                        TextFormatting = "0.00",
                        TitleStyle = this.FindResource("BottomAxisTitleStyle") as Style,
                        AxisTitle = FRlabelText,
                        VisibleRange = new DoubleRange(minRoundLimit, maxRoundLimit),
                        GrowBy = new DoubleRange(0.5, 0.3),
                        DataContext = _DataModel,
                        VisibleRangeLimit = new DoubleRange(minRoundLimit, maxRoundLimit),
                        VisibleRangeLimitMode = RangeClipMode.MinMax
                    };

                }
                else
                {
                    // Frequency titles always take their unit from the Hertz resource.
                    string FrequencyLabel = string.Format("{0}({1})", DeviceWidget.ResourceProvider.GetString("Frequency"), DeviceWidget.ResourceProvider.GetString("Hertz"));

                    _DataModel.XAxis = new LogarithmicNumericAxis
                    {
                        TextFormatting = "0.00",
                        TitleStyle = this.FindResource("BottomAxisTitleStyle") as Style,
                        VisibleRange = new DoubleRange(minRoundLimit, maxRoundLimit),
                        GrowBy = new DoubleRange(0.5, 0.3),
                        AxisTitle = FrequencyLabel,
                        AxisAlignment = AxisAlignment.Bottom,
                        VisibleRangeLimit = new DoubleRange(minRoundLimit, maxRoundLimit),
                        VisibleRangeLimitMode = RangeClipMode.MinMax
                    };
                }

                // Uses the same decade rounding as the X axis. The default amplitude text of 0 and
                // 10000 gives 0 (log10 of 0 is negative infinity) up to 10000.
                double maxAmplitude = Math.Pow(10, Math.Ceiling(Math.Log10(Convert.ToDouble(AmplitudeMaxXaml.Text))));
                double minAmplitude = Math.Pow(10, Math.Floor(Math.Log10(Convert.ToDouble(AmplitudeMinXaml.Text))));
                _DataModel.YAxis = new LogarithmicNumericAxis
                {
                    TextFormatting = "0.00",
                    AxisAlignment = AxisAlignment.Left,
                    VisibleRange = new DoubleRange(minAmplitude,
                    maxAmplitude),
                    AxisTitle = "Amplitude (Normalized)",
                    VisibleRangeLimit = new DoubleRange(minAmplitude,
                       maxAmplitude),
                    VisibleRangeLimitMode = RangeClipMode.MinMax,
                    MajorDelta = 5d
                };
            }
            catch (Exception ex)
            {
                log.Error("Exception in RenderLogarithmChartAxis ",ex);
            }
        }

        /// <summary>
        /// Redraws the logarithmic series and annotations from the model. The series collection is
        /// always emptied. When the expected flow signal has no points, nothing is drawn and the
        /// old annotations stay. Otherwise it adds the green expected curve, splits the trigger
        /// level at LFC into dashed and solid red lines plus a grey filled area, marks LFC with two
        /// vertical lines, shades the region left of LFC, builds a four-entry legend and zooms to
        /// the data.
        /// </summary>
        public void RenderLogarithmChart()
        {
            try
            {
                if (_DataModel == null)
                {
                    return;
                }

                _DataModel.DataSeriesCollection.Clear();
                if (_DataModel.ExpectedFlowSignalSeries.GetXData().Count > 0)
                {
                    _DataModel.AnnotationCollections.Clear();
                    FastLineRenderableSeries rs1 = new FastLineRenderableSeries
                    {
                        Stroke = Colors.Green,
                        StrokeThickness = 3
                    };
                    XyDataSeries<double, double> dataSeries1 = new XyDataSeries<double, double>();
                    rs1.DataSeries = dataSeries1;
                    dataSeries1.Append(_DataModel.ExpectedFlowSignalSeries.GetXData(), _DataModel.ExpectedFlowSignalSeries.GetYData());
                    _DataModel.DataSeriesCollection.Add(rs1);
                    _SignalAnnotation.Name = "DotAnnotation";
                    // Positions the shared signal dot now. It is added back to the annotations
                    // further down, once the cleared collection is refilled.
                    UpdateSignalTrigger();

                    //LFC to Yaxis mountain renderable series
                    //Start -- LFC drawing

                    FastMountainRenderableSeries rs4 = new FastMountainRenderableSeries()
                    {
                        Stroke = Colors.Gray,
                        StrokeThickness = 1,
                    };
                    VerticalLineAnnotation verticalLine1 = new VerticalLineAnnotation { Style = this.FindResource("VerticalLineAnnotationStyle") as Style };
                    VerticalLineAnnotation verticalLineAnnotation = new VerticalLineAnnotation { Style = this.FindResource("VerticalDashLineAnnotationStyle") as Style };

                    FastLineRenderableSeries rs2 = new FastLineRenderableSeries
                    {
                        StrokeDashArray = new double[] { 3, 6 },
                        Stroke = Colors.Red,
                        StrokeThickness = 3
                    };
                    FastLineRenderableSeries rs3 = new FastLineRenderableSeries
                    {
                        Stroke = Colors.Red,
                        StrokeThickness = 3
                    };
                    XyDataSeries<double, double> dataSeries2 = new XyDataSeries<double, double>();
                    XyDataSeries<double, double> dataSeries3 = new XyDataSeries<double, double>();
                    XyDataSeries<double, double> dataSeries4 = new XyDataSeries<double, double>();
                    // Stays -1 when no trigger point has X exactly equal to LFC, because the split
                    // uses exact double comparison; the vertical lines then start at -1.
                    double LFCYPos = -1;

                    // Points left of LFC go to the dashed series, and points right of it go to the
                    // solid line and the filled area. A point exactly at LFC goes into all three
                    // so the parts join without a gap. Example with LFC 5 and X values 2, 5 and 8:
                    // dashed gets 2 and 5; solid and filled get 5 and 8.
                    foreach (XYPoint XYPoint in _DataModel.TriggerLevelSeries)
                    {
                        if (XYPoint.X < _DataModel.LFC)
                        {
                            dataSeries2.Append(XYPoint.X, XYPoint.Y);

                        }
                        else if (XYPoint.X == _DataModel.LFC)
                        {

                            dataSeries2.Append(XYPoint.X, XYPoint.Y);
                            dataSeries3.Append(XYPoint.X, XYPoint.Y);
                            dataSeries4.Append(XYPoint.X, XYPoint.Y);
                            LFCYPos = XYPoint.Y;
                        }
                        else
                        {
                            dataSeries3.Append(XYPoint.X, XYPoint.Y);
                            dataSeries4.Append(XYPoint.X, XYPoint.Y);
                        }

                    }

                    rs2.DataSeries = dataSeries2;
                    rs3.DataSeries = dataSeries3;
                    rs4.DataSeries = dataSeries4;
                    _DataModel.DataSeriesCollection.Add(rs2);
                    _DataModel.DataSeriesCollection.Add(rs3);
                    _DataModel.DataSeriesCollection.Add(rs4);

                    verticalLine1.X1 = _DataModel.LFC;
                    verticalLine1.Y1 = LFCYPos;

                    verticalLineAnnotation.X1 = _DataModel.LFC;
                    verticalLineAnnotation.Y1 = LFCYPos;
                    _DataModel.AnnotationCollections.Add(verticalLine1);
                    _DataModel.AnnotationCollections.Add(verticalLineAnnotation);
                    _DataModel.AnnotationCollections.Add(_SignalAnnotation);
                    //End --- LFC drawing
                    sciChartSurface.InvalidateElement();


                    // Sets the surface's current Y range in place from the model; ZoomExtents at
                    // the end can change it again.
                    this.sciChartSurface.YAxis.VisibleRange.Min = _DataModel.YAxisRange.Min;
                    this.sciChartSurface.YAxis.VisibleRange.Max = _DataModel.YAxisRange.Max;


                    //create a BoxAnnotation
                    if (double.IsInfinity(_DataModel.LFC) || double.IsNaN(_DataModel.LFC))
                    {
                        _DataModel.LFC = 0.1d;
                    }
                    // The shaded box spans X from 0.0001, a positive start a log axis can show, to
                    // LFC. With RelativeY, the Y values are fractions of the chart height rather
                    // than amplitudes.
                    var boxAnnotation = new BoxAnnotation
                    {
                        X1 = 0.0001d,
                        Y1 = 0.0001d,
                        X2 = _DataModel.LFC,
                        Y2 = 100,
                        Style = this.FindResource("BoxAnnotationStyle") as Style,
                        CoordinateMode = AnnotationCoordinateMode.RelativeY
                    };

                    _DataModel.AnnotationCollections.Add(boxAnnotation);


                    // The legend is built by hand rather than from the series. The trigger level
                    // entry and the low flow cutoff entry both reference rs3 but carry their own
                    // stroke colours. The signal entry wraps an empty series only to show a black
                    // swatch.
                    var legendDataObject = new ChartDataObject();
                    legendDataObject.SeriesInfo = new ObservableCollection<SeriesInfo>();
                    var legendData = new SeriesInfo(rs1) { SeriesName = DeviceWidget.ResourceProvider.GetString("ExpectedFlowSignal"), Stroke = Colors.Green };
                    legendDataObject.SeriesInfo.Add(legendData);
                    legendData = new SeriesInfo(rs3) { SeriesName = DeviceWidget.ResourceProvider.GetString("TriggerLevel"), Stroke = Colors.Red };
                    legendDataObject.SeriesInfo.Add(legendData);
                    legendData = new SeriesInfo(rs3) { SeriesName = DeviceWidget.ResourceProvider.GetString("LowFlowCutoff"), Stroke = Colors.Blue };
                    legendDataObject.SeriesInfo.Add(legendData);
                    legendData = new SeriesInfo(new FastLineRenderableSeries()) { SeriesName = DeviceWidget.ResourceProvider.GetString("Signal"), Stroke = Colors.Black };
                    legendDataObject.SeriesInfo.Add(legendData);
                    legendControl.LegendData = legendDataObject;

                    sciChartSurface.ZoomExtents();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception in RenderLogarithmChart ",ex);
            }
        }

        /// <summary>
        /// Builds linear X and Y axes straight from the model's ranges, without the decade rounding
        /// of the logarithmic version; each range is also the pan and zoom limit. The flow-rate X
        /// axis grows its visible span by 0.1 and 0.2 of its size at the two ends; the frequency
        /// axis does not grow. Y uses AutoRange.Never, so data updates do not rescale it.
        /// </summary>
        public void RenderLenearChartAxis()
        {
            try
            {
                if (_DataModel == null)
                {
                    return;
                }
                if (_DataModel.XAxis != null)
                {
                    _DataModel.XAxis.Clear();
                }
                if (_DataModel.YAxis != null)
                {
                    _DataModel.YAxis.Clear();
                }

                double xaxisMin = _DataModel.XAxisRange.Min;
                double xaxisMax = _DataModel.XAxisRange.Max;
                double yaxisMin = _DataModel.YAxisRange.Min;
                double yaxisMax = _DataModel.YAxisRange.Max;

                if (IsFlowrateChecked)
                {
                    if (String.IsNullOrEmpty(_DataModel.FlowRateUnitLabel))
                        _DataModel.FlowRateUnitLabel = "";
                    string FRlabelText = string.Format("{0}({1})", DeviceWidget.ResourceProvider.GetString("flow_rate_label"), _DataModel.FlowRateUnitLabel);
                    _DataModel.XAxis = new NumericAxis
                    {
                        TextFormatting = "0.00",
                        MinimalZoomConstrain=0,
                        GrowBy = new DoubleRange(0.1, 0.2),
                        TitleStyle = this.FindResource("BottomAxisTitleStyle") as Style,
                        AxisTitle = FRlabelText,
                        VisibleRange = new DoubleRange(xaxisMin, xaxisMax),
                        VisibleRangeLimit = new DoubleRange(xaxisMin, xaxisMax),
                        VisibleRangeLimitMode = RangeClipMode.MinMax

                    };
                    _DataModel.XAxis.TickProvider = new CustomTickProvider();

                }
                else
                {
                    _DataModel.XAxis = new NumericAxis
                    {
                        TextFormatting = "0.00",
                        VisibleRange = new DoubleRange(xaxisMin, xaxisMax),
                        GrowBy = new DoubleRange(0d, 0d), //no growth, so the chart does not shift to the right
                        AxisTitle = "Frequency(Hz)",
                        AxisAlignment = AxisAlignment.Bottom,
                        VisibleRangeLimit = new DoubleRange(xaxisMin, xaxisMax),
                        VisibleRangeLimitMode = RangeClipMode.MinMax
                    };
                    _DataModel.XAxis.TickProvider = new CustomTickProvider();
                }

                _DataModel.YAxis = new NumericAxis
                {
                    MaxAutoTicks = 10,
                    TextFormatting = "0.00",
                    AxisAlignment = AxisAlignment.Left,
                    AutoRange = SciChart.Charting.Visuals.Axes.AutoRange.Never,
                    GrowBy = new DoubleRange(0.1, 0.2),
                    AxisTitle = "Amplitude (Normalized)",
                    VisibleRange = new DoubleRange(yaxisMin,
                       yaxisMax),
                    VisibleRangeLimit = new DoubleRange(yaxisMin,
                       yaxisMax),
                    VisibleRangeLimitMode = RangeClipMode.MinMax
                };
                _DataModel.YAxis.TickProvider = new CustomTickProvider();

            }
            catch (Exception ex)
            {

                log.Error("Exception in RenderLenearChartAxis ", ex);
            } 
        }

        /// <summary>
        /// Redraws the linear chart. Like the logarithmic version, it splits the trigger level at
        /// LFC. It also extends the filled area to the right edge and draws the cutoff as a blue
        /// vertical line built from points, dashed below the trigger level and solid above. Both
        /// sides of LFC are shaded with two boxes. The signal dot is positioned before the
        /// annotation collection is cleared and refilled.
        /// </summary>
        public  void RenderLenearChart()
        {

            try
            {
                if (_DataModel == null)
                {
                    return;
                }
                // Emptied before the data check, so an empty expected signal leaves no series
                // while the previous annotations remain.
                _DataModel.DataSeriesCollection.Clear();
                if (_DataModel.ExpectedFlowSignalSeries.GetXData().Count > 0)
                {
                    FastLineRenderableSeries rs1 = new FastLineRenderableSeries
                    {
                        Stroke = Colors.Green,
                        StrokeThickness = 3
                    };
                    var dataSeries = new XyDataSeries<double, double>();
                    rs1.DataSeries = dataSeries;
                    rs1.DataSeries.SeriesName = "Expected Flow";
                    dataSeries.Append(_DataModel.ExpectedFlowSignalSeries.GetXData(), _DataModel.ExpectedFlowSignalSeries.GetYData());
                    _DataModel.DataSeriesCollection.Add(rs1);




                    //LFC to Yaxis mountain renderable series
                    //Start -- LFC drawing
                    FastLineRenderableSeries rs2 = new FastLineRenderableSeries
                    {
                        StrokeDashArray = new double[] { 3, 6 },
                        Stroke = Colors.Red,
                        StrokeThickness = 3
                    };
                    FastLineRenderableSeries rs3 = new FastLineRenderableSeries
                    {
                        Stroke = Colors.Red,
                        StrokeThickness = 3
                    };
                    XyDataSeries<double, double> dataSeries2 = new XyDataSeries<double, double>();
                    XyDataSeries<double, double> dataSeries3 = new XyDataSeries<double, double>();
                    XyDataSeries<double, double> dataSeries4 = new XyDataSeries<double, double>();
                    // Y of the trigger level at LFC; stays -1 when no point has X exactly equal to
                    // LFC.
                    double YPos = -1;




                    foreach (XYPoint XYPoint in _DataModel.TriggerLevelSeries)
                    {
                        if (XYPoint.X < _DataModel.LFC)
                        {
                            dataSeries2.Append(XYPoint.X, XYPoint.Y);

                        }
                        else if (XYPoint.X == _DataModel.LFC)
                        {

                            // Restarts the filled area at the LFC point. Points left of LFC never
                            // reach it, so this only drops earlier points at or beyond LFC, such
                            // as a repeated LFC value.
                            dataSeries4.Clear();
                            dataSeries2.Append(XYPoint.X, XYPoint.Y);
                            dataSeries3.Append(XYPoint.X, XYPoint.Y);
                            dataSeries4.Append(XYPoint.X, XYPoint.Y);
                            YPos = XYPoint.Y;
                        }
                        else
                        {
                            dataSeries3.Append(XYPoint.X, XYPoint.Y);
                            dataSeries4.Append(XYPoint.X, XYPoint.Y);
                        }

                    }
                    // Extends the filled area flat to the right edge, in steps of 1 X unit, at the
                    // last point's level. Example: a last point at X 7.5 with a range maximum of
                    // 10 adds points at 7.5, 8.5 and 9.5. A last X at or above the maximum adds
                    // none.
                    if (_DataModel.TriggerLevelSeries.Count > 0)
                    {
                        XYPoint lastPoint = _DataModel.TriggerLevelSeries.Last();
                        for (double positive = lastPoint.X; positive < _DataModel.XAxisRange.Max; positive++)
                        {
                            dataSeries4.Append(positive, lastPoint.Y);


                        }
                    }
                    FastLineRenderableSeries rs2n = new FastLineRenderableSeries
                    {
                        StrokeDashArray = new double[] { 3, 6 },
                        Stroke = Colors.Blue,
                        StrokeThickness = 3
                    };
                    FastLineRenderableSeries rs3n = new FastLineRenderableSeries
                    {
                        Stroke = Colors.Blue,
                        StrokeThickness = 3
                    };
                    FastMountainRenderableSeries rs20 = new FastMountainRenderableSeries()
                    {
                        Stroke = Colors.Gray,
                        StrokeThickness = 1,
                    };

                    XyDataSeries<double, double> dataSeries22 = new XyDataSeries<double, double>();
                    XyDataSeries<double, double> dataSeries3n22 = new XyDataSeries<double, double>();

                    bool firstTime = true;
                    // Builds the vertical cutoff line at X = LFC from the Y range minimum to
                    // maximum in steps of 1. Values below the trigger Y go to the dashed series
                    // and the rest to the solid one. The first time a value reaches the trigger Y,
                    // that exact Y is added to both so they meet. Example: range 0 to 5 with
                    // trigger Y 2.5 gives dashed 0, 1, 2, 2.5 and solid 2.5, 3, 4, 5. A range of 0
                    // to 10000 adds about 10001 points.
                    for (double position = _DataModel.YAxisRange.Min; position <= _DataModel.YAxisRange.Max; position++)
                    {


                        if (position < YPos)
                        {

                            dataSeries22.Append(_DataModel.LFC, position);
                        }
                        else
                        {
                            // With YPos still -1 and a non-negative minimum, this fires at the
                            // first step, so both series begin with a single point at -1 and all
                            // later values go to the solid series.
                            if (firstTime)
                            {
                                firstTime = false;
                                dataSeries22.Append(_DataModel.LFC, YPos);
                                dataSeries3n22.Append(_DataModel.LFC, YPos);

                            }
                            dataSeries3n22.Append(_DataModel.LFC, position);
                        }



                    }

                    rs2.DataSeries = dataSeries2;
                    rs3.DataSeries = dataSeries3;
                    rs3.DataSeries.SeriesName = "Trigger Level";
                    rs2n.DataSeries = dataSeries22;
                    rs3n.DataSeries = dataSeries3n22;
                    rs3n.DataSeries.SeriesName = "LFC";

                    rs20.DataSeries = dataSeries4;

                    _DataModel.DataSeriesCollection.Add(rs2);
                    _DataModel.DataSeriesCollection.Add(rs2n);
                    _DataModel.DataSeriesCollection.Add(rs20);
                    _DataModel.DataSeriesCollection.Add(rs3n);
                    _DataModel.DataSeriesCollection.Add(rs3);
                    //End --- LFC drawing


                    //start blue box anotation
                    if (double.IsInfinity(_DataModel.LFC) || double.IsNaN(_DataModel.LFC))
                    {
                        _DataModel.LFC = 0.1d;
                    }
                    // A non-finite X minimum is replaced with 0.1 in the model's range object, so
                    // the left box has a finite edge.
                    if (double.IsInfinity(_DataModel.XAxisRange.Min) || double.IsNaN(_DataModel.XAxisRange.Min))
                    {
                        _DataModel.XAxisRange.Min = 0.1d;
                    }
                    //create a BoxAnnotation
                    var boxAnnotation = new BoxAnnotation
                    {


                        Y1 = 0,
                        Y2 = 1,
                        X1 = _DataModel.XAxisRange.Min,
                        X2 = _DataModel.LFC,
                        //Left of LFC

                        Style = this.FindResource("BoxAnnotationStyle") as Style,
                        CoordinateMode = AnnotationCoordinateMode.RelativeY
                    };
                    _SignalAnnotation.Name = "DotAnnotation";
                    UpdateSignalTrigger();

                    // Cleared only after UpdateSignalTrigger and then refilled, so the same dot
                    // instance is re-added on each redraw.
                    _DataModel.AnnotationCollections.Clear();
                    _DataModel.AnnotationCollections.Add(boxAnnotation);

                    _DataModel.AnnotationCollections.Add(_SignalAnnotation);




                    if (double.IsInfinity(_DataModel.LFC) || double.IsNaN(_DataModel.LFC))
                    {
                        _DataModel.LFC = 0.1d;
                    }
                    if (double.IsInfinity(_DataModel.XAxisRange.Max) || double.IsNaN(_DataModel.XAxisRange.Max))
                    {
                        _DataModel.XAxisRange.Max = 0.1d;
                    }
                    // Right box, in data coordinates: X from LFC to the range maximum and Y from
                    // -10 to 0.
                    var boxAnnotation2 = new BoxAnnotation
                    {
                        Y1 = -10,
                        Y2 = 0,
                        //Right of LFC
                        X1 = _DataModel.LFC,
                        X2 = _DataModel.XAxisRange.Max,
                        Style = this.FindResource("BoxAnnotationStyle") as Style
                    };
                    _DataModel.AnnotationCollections.Add(boxAnnotation2);

                    //end blue box annotation

                    var legendDataObject = new ChartDataObject();
                    // Unlike the logarithmic legend, the low flow cutoff entry here references the
                    // blue solid cutoff series.
                    legendDataObject.SeriesInfo = new ObservableCollection<SeriesInfo>();
                    var legendData = new SeriesInfo(rs1) { SeriesName = DeviceWidget.ResourceProvider.GetString("ExpectedFlowSignal"), Stroke = Colors.Green };
                    legendDataObject.SeriesInfo.Add(legendData);
                    legendData = new SeriesInfo(rs3) { SeriesName = DeviceWidget.ResourceProvider.GetString("TriggerLevel"), Stroke = Colors.Red };
                    legendDataObject.SeriesInfo.Add(legendData);
                    legendData = new SeriesInfo(rs3n) { SeriesName = DeviceWidget.ResourceProvider.GetString("LowFlowCutoff"), Stroke = Colors.Blue };
                    legendDataObject.SeriesInfo.Add(legendData);
                    legendData = new SeriesInfo(new FastLineRenderableSeries()) { SeriesName = DeviceWidget.ResourceProvider.GetString("Signal"), Stroke = Colors.Black };
                    legendDataObject.SeriesInfo.Add(legendData);
                    legendControl.LegendData = legendDataObject;

                    sciChartSurface.ZoomExtents();


                }
            }
            catch (Exception ex)
            {
                log.Error("Exception in RenderLenearChart ", ex);
            } 
        }

        /// <summary>
        /// Shows the flow-rate value fields and hides the frequency ones, or the reverse when
        /// flowRateEnabled is false. The two unit code fields are hidden in both modes.
        /// </summary>
        private void EnableControls(bool flowRateEnabled)
        {
            Visibility enabledFlowRate = flowRateEnabled ? Visibility.Visible : Visibility.Collapsed;
            Visibility disabledFlowRate = flowRateEnabled ? Visibility.Collapsed : Visibility.Visible;
            PrimaryVariableAt4mA.Visibility = enabledFlowRate;
            PrimaryVariableAt20mA.Visibility = enabledFlowRate;
            LowFlowCutoff.Visibility = enabledFlowRate;
            PVDataValue.Visibility = enabledFlowRate;
            MinimumLowFlowCutoff.Visibility = enabledFlowRate;

            SheddingFrequencyatLRV.Visibility = disabledFlowRate;
            SheddingFrequencyatURV.Visibility = disabledFlowRate;
            SheddingFrequency.Visibility = disabledFlowRate;
            MinimumLowFlowCutoffInHZ.Visibility = disabledFlowRate;

            PVUnitsCode.Visibility = Visibility.Collapsed;
            PrimaryMAOVariableCode.Visibility = Visibility.Collapsed;

        }
        /// <summary>
        /// Reads the item's writable, possibly user-edited, value as a double. A missing item, a
        /// null value or text that does not parse under the current culture all give 0, which
        /// callers cannot tell apart from a real zero.
        /// </summary>
        private double GetControlWritableValue(string controlName)
        {
            double controlValue = 0d;
            DataItem dataItem = this.DeviceWidget.GetItem(controlName);
            if (dataItem != null)
            {
                var itemVALUE = dataItem.GetWritableValue();
                if (itemVALUE != null && itemVALUE.Value != null)
                {

                    double.TryParse(itemVALUE.Value.ToString(), out controlValue);

                }
            }
            return controlValue;
        }

        /// <summary>
        /// Same as GetControlWritableValue, but reads the value last reported by the device.
        /// </summary>
        public double GetControlValue(string controlName)
        {
            double controlValue = 0d;
            DataItem dataItem = this.DeviceWidget.GetItem(controlName);
            if (dataItem != null && dataItem.DeviceValue != null)
            {
                double.TryParse(dataItem.DeviceValue.ToString(), out controlValue);
            }
            return controlValue;
        }
        /// <summary>
        /// Returns the display text of an enumeration item. It returns an empty string when the
        /// item is missing, is not an EnumDataItem or has no text.
        /// </summary>
        private string GetControlValueAsString(string controlName)
        {
            string controlValue = string.Empty;
            EnumDataItem dataItem = this.DeviceWidget.GetItem(controlName) as EnumDataItem;
            if (dataItem != null && dataItem.Text != null)
            {
                controlValue = dataItem.Text.ToString();
            }
            return controlValue;
        }

        /// <summary>
        /// Parses the Name of the selected enumeration entry as a number, so entries named with
        /// numerals give that value and anything else gives 0.
        /// </summary>
        private double GetSelectControlValue(string controlName)
        {
            double controlValue = 0d;
            EnumDataItem dataItem = this.DeviceWidget.GetItem(controlName) as EnumDataItem;
            if (dataItem != null)
            {
                var itemVALUE = dataItem.CurrentEnumDataValue;
                if (itemVALUE != null && itemVALUE.Name != null)
                {

                    double.TryParse(itemVALUE.Name.ToString(), out controlValue);
                }
            }
            return controlValue;
        }

        /// <summary>
        /// Main redraw path. It refreshes the model from device items, has the model compute the
        /// expected flow signal for the current axis type, then rebuilds axes and series. The
        /// calculation must run first because the render methods read ExpectedFlowSignalSeries.
        /// Before the first subscription event it returns false without drawing. SuspendUpdates
        /// holds chart redraws until the whole batch is done.
        /// </summary>
        private bool ApplyCahnges()
        {
            if (_DataModel == null || !FirstTimeSubscribtionExecuted)
            {
                return false;
            }
                Dispatcher.Invoke(() =>
                {
                    using (sciChartSurface.SuspendUpdates())
                    {
                        this.UpdateModelData();
                        if (IsLinearChecked)
                        {
                            _DataModel.CalculateExpectedFlowSignalLinear();
                            this.DrawLinearGraph(true);

                        }
                        else
                        {

                            _DataModel.CalculateExpectedFlowSignalLogarithm();
                            this.DrawLogarithmGraph(true);
                        }
                    }
                });
            return true;

        }



        /// <summary>
        /// Copies device values into the model for the current X mode. Flow-rate mode takes the X
        /// range from the 4 mA and 20 mA values and LFC from LowFlowCutoff. Frequency mode uses the
        /// shedding frequency range and the LowFlowCutoffSetting selection. Ranges are reloaded
        /// only while PopupAxisChange is false, so ranges applied from the popup survive later
        /// redraws.
        /// </summary>
        private void UpdateModelData()
        {
            if (IsFlowrateChecked)
            {
                if (PopupAxisChange == false)
                {
                    _DataModel.XAxisRange = new DoubleRange(GetControlValue("PrimaryVariableAt4mA"), GetControlValue("PrimaryVariableAt20mA"));


                }
                _DataModel.LFC = GetControlValue("LowFlowCutoff");
                _DataModel.SignalTigger = new Point(GetControlValue("PVDataValue"), GetControlValue("SignalStrength"));
                _DataModel.LowPassCornerFilterSetting = this.GetControlValue("MinimumLowFlowCutoff");
                // In flow-rate mode the threshold is MinimumLowFlowCutoff in flow units and the
                // filter setting is converted into flow units, so GetSignalYaxisValue compares
                // values in the same unit.
                _DataModel.RecommendedLFCCompare = GetControlValue("MinimumLowFlowCutoff");
                _DataModel.LowPassFilterSettingUOM = this.GetLCFSConvertedToPVUnits();
            }
            else
            {
                if (PopupAxisChange == false)
                {
                    _DataModel.XAxisRange = new DoubleRange(GetControlWritableValue("SheddingFrequencyatLRV"), GetControlValue("SheddingFrequencyatURV"));

                }
                _DataModel.LFC = GetSelectControlValue("LowFlowCutoffSetting");
                _DataModel.SignalTigger = new Point(GetControlValue("SheddingFrequency"), GetControlValue("SignalStrength"));
                _DataModel.LowPassCornerFilterSetting = GetSelectControlValue("LPCornerSettings");
                // In frequency mode both values are in hertz: the cutoff minimum is converted to
                // hertz, and the corner setting is used as selected.
                _DataModel.RecommendedLFCCompare = this.GetLCFSConvertedToHz();
                _DataModel.LowPassFilterSettingUOM = GetSelectControlValue("LPCornerSettings");
            }
            if (PopupAxisChange == false)
            {
                _DataModel.YAxisRange = new DoubleRange(GetControlWritableValue("AmplitudeMin"), GetControlWritableValue("AmplitudeMax"));
            }
            

            _DataModel.FixedProcessDensity = GetControlValue("FixedProcessDensity");
            _DataModel.TriggerLevel = GetControlValue("FilterTriggerLevel");
            _DataModel.MinimumRequiredDensity = GetControlValue("RequiredDensity");
            // The recommended minimum cutoff stays in flow units in flow-rate mode and is
            // converted to hertz otherwise. Example: MinimumLowFlowCutoff 4, URV 500 Hz and a 20
            // mA value of 100 give 500 / 100 × 4 = 20 Hz, which is also written to the
            // MinimumLowFlowCutoffInHZ item. A zero 20 mA value makes the result infinite or NaN.
            double recommendedLowFlowCutoff = GetControlValue("MinimumLowFlowCutoff");
            if (!IsFlowrateChecked)
            {
                double sheddingFrequencyatURV = GetControlValue("SheddingFrequencyatURV");
                double primaryVariableAt20mA = GetControlValue("PrimaryVariableAt20mA");
                recommendedLowFlowCutoff = sheddingFrequencyatURV / primaryVariableAt20mA * recommendedLowFlowCutoff;
                this.DeviceWidget.SetValue("MinimumLowFlowCutoffInHZ", recommendedLowFlowCutoff);
            }
            _DataModel.RecommendedMinimumLFC = recommendedLowFlowCutoff;
            // Only a non-empty unit code text replaces the axis unit label; otherwise the previous
            // label is kept.
            string pvUnitsCode = GetControlValueAsString("PVUnitsCode");
            if (!String.IsNullOrEmpty(pvUnitsCode))
            { _DataModel.FlowRateUnitLabel = pvUnitsCode; }
        }




        /// <summary>
        /// Converts the selected low-pass corner setting from hertz to flow units by the ratio of
        /// the 20 mA value to URV. Example: 50 Hz with a 20 mA value of 100 and URV 500 Hz gives
        /// 10. A zero URV gives infinity or NaN.
        /// </summary>
        public double GetLCFSConvertedToPVUnits()
        {
            double lcfs = GetSelectControlValue("LPCornerSettings");
            double pV20mA = GetControlValue("PrimaryVariableAt20mA");
            double shedFreqURV = GetControlValue("SheddingFrequencyatURV");
            return (lcfs * pV20mA) / shedFreqURV;
        }
        /// <summary>
        /// Converts the minimum low flow cutoff the other way, into hertz. Example: 4 flow units
        /// with URV 500 Hz and a 20 mA value of 100 give 20 Hz. A zero 20 mA value gives infinity
        /// or NaN.
        /// </summary>
        public double GetLCFSConvertedToHz()
        {
            double MLFC = GetControlValue("MinimumLowFlowCutoff");
            double pV20mA = GetControlValue("PrimaryVariableAt20mA");
            double shedFreqURV = GetControlValue("SheddingFrequencyatURV");
            return (MLFC * shedFreqURV) / pV20mA;
        }

        /// <summary>
        /// Asks the user to confirm the write with a Yes/No warning; only Yes returns true.
        /// </summary>
        public bool DeathByStupidity()
        {   bool yes = false;
            if (ProlinkMessageBox.Show(DeviceWidget.ResourceProvider.GetString("PropertyGridMessageBox"), DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
            {
                yes = true;
            }

            return yes;
        }


        /// <summary>
        /// Apply handler. It first applies any popup axis edits locally, then gathers device items
        /// with pending edits. If the optimize setting was changed, it is added under the
        /// DigitalFilterStatus name. With nothing to write it stops. Otherwise it asks for
        /// confirmation and writes. A rejection is reported with the device's messages; on success
        /// the optimize edit is cleared and the chart redrawn.
        /// </summary>
        private void btnWrite_Click(object sender, RoutedEventArgs e)
        {


            DataItem dataItem = this.DeviceWidget.GetItem("FilterAdjustDensity_Screen");
            ItemValue iTem = null;
            if (dataItem.IsHot == true)
            {
                iTem = new ItemValue("DigitalFilterStatus", dataItem.Value);
            }
            // Runs before the confirmation prompt, so popup range edits take effect even if the
            // user declines the device write. Its result is replaced by the write outcome when a
            // write happens.
            bool hotItemXYAxisWritted = GridSplitterHotItemWrite();
            ItemValueCollection hotDeviceItems = this.DeviceWidget.GetHotItemsBySource("Device");
            if (iTem != null)
            {
                hotDeviceItems.Add(iTem);

            }
            // Returning here skips the prompt; any popup ranges were already applied and redrawn
            // by GridSplitterHotItemWrite.
            if (hotDeviceItems.Count() <= 0)
            {
                return;
            }
            bool yes = this.DeathByStupidity();
            if (!yes)
            {
                return;
            }
            StatusCode sc = this.DeviceWidget.WriteHotItems(hotDeviceItems);
            if (!StatusCode.IsGood(sc))
            {
                hotItemXYAxisWritted = false;
                // The error text is a localised header followed by one line per status message,
                // each looked up as a resource key. Only the first message line carries the
                // localised device prefix; later lines are indented by the same number of spaces
                // so they line up. For example, an 8-character prefix gives 8 spaces before the
                // second and later messages. The current time is appended last.
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(this.DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                stringBuilder.Append("\r\n");

                if (!string.IsNullOrEmpty(sc.Message))
                {
                    string prefix = this.DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool firstInnerLoop = true;
                    foreach (string message in sc.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
                    {
                        stringBuilder.Append(prefix);
                        stringBuilder.Append(this.DeviceWidget.ResourceProvider.GetString(message));
                        stringBuilder.Append("\r\n");
                        if (firstInnerLoop)
                        {
                            prefix = new string(' ', prefix.Length);
                            firstInnerLoop = false;
                        }
                    }
                }
                stringBuilder.Append(DateTime.Now.ToString());

                ProlinkMessageBox.Show(stringBuilder.ToString(), this.DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
            }
            else
            {
                hotItemXYAxisWritted = true;
            }
            // After a successful write, the screen copy of the optimize setting is no longer
            // pending, and the chart is rebuilt from the new device values.
            if (hotItemXYAxisWritted == true)
            {
                this.DeviceWidget.ClearHotItem("FilterAdjustDensity_Screen");
                ApplyCahnges();
            }

        }
        /// <summary>
        /// Discards pending amplitude edits by clearing their hot flag, then redraws. The axis
        /// returns to the device's amplitude values unless popup ranges are in force.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            UpdateScreenValue("AmplitudeMin");
            UpdateScreenValue("AmplitudeMax");
            ApplyCahnges();
        }
        private void UpdateScreenValue(string controlName)
        {
            DataItem dataItem = this.DeviceWidget.GetItem(controlName);
            if (dataItem != null && dataItem.IsHot)
            {
                dataItem.IsHot = false;
            }
        }


        /// <summary>
        /// Toggles the axis range panel. Opening copies the model's current X and Y ranges into the
        /// popup fields for the active X mode and widens the side column. Closing checks whether
        /// any of the six popup fields has a pending edit. It passes that to
        /// SplitterWriteItemsOnClose, limited to the range section, which may prompt and may keep
        /// the panel open.
        /// </summary>
        private void XaxisRange_Click(object sender, RoutedEventArgs e)
        {
            if (IsOpenGraphAxisOpen == false)
            {
                IsOpenGraphAxisOpen = true;
                this.DeviceWidget.SetValue("AmplitudeMinXaml", _DataModel.YAxisRange.Min);
                this.DeviceWidget.SetValue("AmplitudeMaxXaml", _DataModel.YAxisRange.Max);

                // Width 250 opens the shared side column; SplitterWriteItemsOnClose sets it back
                // to 0 when both panels are closed.
                VisualFilterPanel.ColumnDefinitions[2].Width = new GridLength(250);
                AmplitudeAxisPanel.Visibility = Visibility.Visible;
                ButtonPanel.Visibility = Visibility.Visible;
                if (IsFlowrateChecked)
                {
                    PrimaryVariableAt4mAXaml.Visibility = Visibility.Visible;
                    PrimaryVariableAt20mAXaml.Visibility = Visibility.Visible;

                    ShreddingFreqLRVXaml.Visibility = Visibility.Collapsed;
                    ShreddingFreqURVXaml.Visibility = Visibility.Collapsed;
                    this.DeviceWidget.SetValue("PrimaryVariableAt4mAXaml", _DataModel.XAxisRange.Min);
                    this.DeviceWidget.SetValue("PrimaryVariableAt20mAXaml", _DataModel.XAxisRange.Max);

                }
                else
                {
                    this.DeviceWidget.SetValue("ShreddingFreqLRVXaml", _DataModel.XAxisRange.Min);
                    this.DeviceWidget.SetValue("ShreddingFreqURVXaml", _DataModel.XAxisRange.Max);
                    PrimaryVariableAt4mAXaml.Visibility = Visibility.Collapsed;
                    PrimaryVariableAt20mAXaml.Visibility = Visibility.Collapsed;

                    ShreddingFreqLRVXaml.Visibility = Visibility.Visible;
                    ShreddingFreqURVXaml.Visibility = Visibility.Visible;

                }
                VisualFilterPanel.ColumnDefinitions[2].Width = new GridLength(250);
                Splitter.Margin = new Thickness(Convert.ToDouble(-10), Convert.ToDouble(0), Convert.ToDouble(0), Convert.ToDouble(0));
                FlowrateAxis.Visibility = Visibility.Visible;
                ButtonPanel.Visibility = Visibility.Visible;
            }
            else
            {
                bool controlHotItemsAdded = false;
                ItemValueCollection hotItemsControlValue = this.DeviceWidget.GetHotItemsBySource("Screen");
                foreach (string controlName in new string[] { "PrimaryVariableAt4mAXaml", "PrimaryVariableAt20mAXaml", "ShreddingFreqLRVXaml", "ShreddingFreqURVXaml", "AmplitudeMinXaml", "AmplitudeMaxXaml" })
                    if (hotItemsControlValue.Contains(controlName))
                    {
                        controlHotItemsAdded = true;
                        break;
                    }
                SplitterWriteItemsOnClose(controlHotItemsAdded, true, false);
            }

        }

        /// <summary>
        /// Toggles the optimize-signal panel. Opening picks the enumeration for the filter density
        /// setting from the fixed process density unit code and preselects a value. Closing hands
        /// the setting's pending state to SplitterWriteItemsOnClose, for the optimize section only.
        /// </summary>
        private void OptimizeSignalProcessing_Click(object sender, RoutedEventArgs e)
        {
            if (IsOpenOptizeSig == false)
            {
                VisualFilterPanel.ColumnDefinitions[2].Width = new GridLength(250);
                Splitter.Margin = new Thickness(Convert.ToDouble(-10), Convert.ToDouble(0), Convert.ToDouble(0), Convert.ToDouble(0));
                IsOpenOptizeSig = true;
                OptimizeSignalProStack.Visibility = Visibility.Visible;
                ButtonPanel.Visibility = Visibility.Visible;
                OptimizingSigLabel.Text = this.DeviceWidget.ResourceProvider.GetString("OptimizeSignalProcessingNote");
                // Convert.ToByte rounds the double to the nearest integer and throws
                // OverflowException for values outside 0 to 255.
                byte fixedDensityUnits = Convert.ToByte(GetControlValue("FixedProcessDensityUnits"));
                EnumDataItem FilterAdjustDensity = this.DeviceWidget.GetItem("FilterAdjustDensity_Screen") as EnumDataItem;
                Device device = (Device)DeviceWidget.Device;
                EnumerationDefinition filteradjustdensityvalue = device.NDDADeviceConfiguration.GetEnumeration("FilterAdjustDensityEnumeration");
                EnumerationDefinition filteradjustdensity = device.NDDADeviceConfiguration.GetEnumeration("FilterAdjustDensitySIEnumeration");
                // Codes 91, 92 and 97 attach the enumeration fetched as
                // FilterAdjustDensitySIEnumeration and select 40. Codes 94 and 98 attach
                // FilterAdjustDensityEnumeration and select 20. Any other code leaves the item's
                // enumeration and value unchanged.
                switch (fixedDensityUnits)
                {
                    case 91:
                    case 92:
                    case 97:
                        FilterAdjustDensity.AttachEnumeration(filteradjustdensity);
                        this.DeviceWidget.SetValue("FilterAdjustDensity_Screen", 40);
                        break;
                    case 94:
                    case 98:
                        FilterAdjustDensity.AttachEnumeration(filteradjustdensityvalue);
                        this.DeviceWidget.SetValue("FilterAdjustDensity_Screen", 20);

                        break;

                }
                OptimizingSigHeading.Text = this.DeviceWidget.ResourceProvider.GetString("OptimizeSignalProcessingCol");

                // The resource string is a format with two slots, filled with the displayed
                // density text and the selected unit.
                string fixedDensityValue = string.Format(DeviceWidget.Context.ResourceProvider.GetString("FixedProcessDensityValue"),
                                                                                                   FixedProcessDensity.Text, FixedProcessDensityUnits.SelectedItem);
                this.FixedProcessDensityValue.Text = fixedDensityValue;

            }
            else
            {
                // Only whether the optimize setting is pending decides whether closing prompts.
                DataItem dataltem = this.DeviceWidget.GetItem("FilterAdjustDensity_Screen");
                SplitterWriteItemsOnClose(dataltem.IsHot, false, true);
            }
        }

        /// <summary>
        /// Writes the optimize setting straight to the device, under DigitalFilterStatus, when it
        /// has a pending edit. Returns true when there was nothing to write or the status is not an
        /// error, and false only on an error status.
        /// </summary>
        private bool WriteOptimizeSignalValue()
        {
            bool hotItemOptimizeSignalWritted = true;
            DataItem dataItem = this.DeviceWidget.GetItem("FilterAdjustDensity_Screen");
            if (dataItem.IsHot)
            {
                StatusCode sc = this.DeviceWidget.Device.Write("DigitalFilterStatus", dataItem.Value);
                if (StatusCode.IsError(sc))
                {
                    hotItemOptimizeSignalWritted = false;
                }
            }
            return hotItemOptimizeSignalWritted;
        }
        //Splitter Method(write when switch from Xaix yaaxis to optimize and vice versa)
        private bool GridSplitterHotItemWrite()
        {
            //get hot items from screen
            if (this.DeviceWidget.GetHotItemsBySource("Screen").Count <= 0)
            {
                // With no pending screen item, it returns true and applies nothing, so callers
                // treat it as success.
                return true;
            }

            // Validates the popup's pending ranges and applies them to the model only; none is
            // written to the device. Amplitude is handled first, then the X range for the active
            // mode. Each pair must parse and have max greater than min. Otherwise the method
            // returns false at once and later pairs are not examined. Pending screen items that
            // are not range fields, such as the optimize setting, leave the result false.
            bool hotItemXYAxisWritted = false;
            DataItem amplitudeMinXaml = this.DeviceWidget.GetItem("AmplitudeMinXaml");
            DataItem amplitudeMaxXaml = this.DeviceWidget.GetItem("AmplitudeMaxXaml");
            if (amplitudeMinXaml.IsHot || amplitudeMaxXaml.IsHot)
            {
                double amplitudeMin = 0d;
                double amplitudeMax = 0d;
                if (!double.TryParse(amplitudeMinXaml.Text, out amplitudeMin))
                {
                    return false;
                }
                if (!double.TryParse(amplitudeMaxXaml.Text, out amplitudeMax))
                {
                    return false;
                }
                if (amplitudeMax <= amplitudeMin)
                {
                    return false;
                }
                // When both amplitude and X range are applied in one pass, the X block runs later
                // and leaves only XaxisRangeChangePopUp set.
                _DataModel.YaxisRangeChangePopUp = true;
                _DataModel.XaxisRangeChangePopUp = false;
                // Updates the existing range objects in place. The hot flags are then cleared and
                // the fields rewritten with the parsed values, so their text shows the parsed
                // number.
                _DataModel.YAxisRange.Min = amplitudeMin;
                _DataModel.YAxisRange.Max = amplitudeMax;
                this.DeviceWidget.ClearHotItem("AmplitudeMinXaml");
                this.DeviceWidget.ClearHotItem("AmplitudeMaxXaml");
                this.DeviceWidget.SetValue("AmplitudeMinXaml", amplitudeMin);
                this.DeviceWidget.SetValue("AmplitudeMaxXaml", amplitudeMax);
                hotItemXYAxisWritted = true;
            }
            if (IsFlowrateChecked) //flow rate
            {
                DataItem primaryVariableAt4mA = this.DeviceWidget.GetItem("PrimaryVariableAt4mAXaml");
                DataItem primaryVariableAt20mA = this.DeviceWidget.GetItem("PrimaryVariableAt20mAXaml");
                // Editing either bound re-reads both, so an unedited bound is taken from its
                // current text. Example: a 4 mA field of 10 and a 20 mA field of 5 fail the order
                // check and return false.
                if (primaryVariableAt4mA.IsHot || primaryVariableAt20mA.IsHot)
                {
                    double PrimaryVariableAt4mA = 0d;
                    double PrimaryVariableAt20mA = 0d;
                    if (!double.TryParse(primaryVariableAt4mA.Text, out PrimaryVariableAt4mA))
                    {
                        return false;
                    }
                    if (!double.TryParse(primaryVariableAt20mA.Text, out PrimaryVariableAt20mA))
                    {
                        return false;
                    }
                    if (PrimaryVariableAt20mA <= PrimaryVariableAt4mA)
                    {
                        return false;
                    }
                    hotItemXYAxisWritted = true;
                    _DataModel.YaxisRangeChangePopUp = false;
                    _DataModel.XaxisRangeChangePopUp = true;
                    _DataModel.XAxisRange.Min = PrimaryVariableAt4mA;
                    _DataModel.XAxisRange.Max = PrimaryVariableAt20mA;
                    this.DeviceWidget.ClearHotItem("PrimaryVariableAt4mAXaml");
                    this.DeviceWidget.ClearHotItem("PrimaryVariableAt20mAXaml");
                    this.DeviceWidget.SetValue("PrimaryVariableAt4mAXaml", PrimaryVariableAt4mA);
                    this.DeviceWidget.SetValue("PrimaryVariableAt20mAXaml", PrimaryVariableAt20mA);
                    
                }
            }
            else //frequency
            {

                DataItem ShreddingFreqLRVXaml = this.DeviceWidget.GetItem("ShreddingFreqLRVXaml");
                DataItem ShreddingFreqURVXaml = this.DeviceWidget.GetItem("ShreddingFreqURVXaml");

                // Same validation for the frequency range: both texts must parse and URV must
                // exceed LRV.
                if (ShreddingFreqLRVXaml.IsHot || ShreddingFreqURVXaml.IsHot)
                {
                    double shreddingFreqLRV = 0d;
                    double shreddingFreqURV = 0d;
                    if (!double.TryParse(ShreddingFreqLRVXaml.Text, out shreddingFreqLRV))
                    {
                        return false;
                    }
                    if (!double.TryParse(ShreddingFreqURVXaml.Text, out shreddingFreqURV))
                    {
                        return false;
                    }
                    if (shreddingFreqURV <= shreddingFreqLRV)
                    {
                        return false;
                    }
                    hotItemXYAxisWritted = true;
                    _DataModel.YaxisRangeChangePopUp = false;
                    _DataModel.XaxisRangeChangePopUp = true;
                    _DataModel.XAxisRange.Min = shreddingFreqLRV;
                    _DataModel.XAxisRange.Max = shreddingFreqURV;
                    this.DeviceWidget.ClearHotItem("ShreddingFreqLRVXaml");
                    this.DeviceWidget.ClearHotItem("ShreddingFreqURVXaml");
                    this.DeviceWidget.SetValue("ShreddingFreqLRVXaml", shreddingFreqLRV);
                    this.DeviceWidget.SetValue("ShreddingFreqURVXaml", shreddingFreqURV);
                    
                }
            }

            // Setting PopupAxisChange makes UpdateModelData keep these ranges on every later
            // redraw; ApplyCahnges then redraws with them.
            if (hotItemXYAxisWritted)
            {
                PopupAxisChange = true;
                ApplyCahnges();

            }
            return hotItemXYAxisWritted;
        }


        #region splitter cancel closes x/y axis and optimizing signal processing
        //Cancel button click()
        private void GridSplitter_Cancel(object sender, RoutedEventArgs e)
        {
            // Cancel prompts about both sections only when some screen item is pending; otherwise
            // it closes both panels without asking.
            if (this.DeviceWidget.GetHotItemsBySource("Screen").Count > 0)
            {
                SplitterWriteItemsOnClose();
            }
            else
            {
                SplitterWriteItemsOnClose(false);
            }
        }

        /// <summary>
        /// Closes one or both side panels. With pending edits it asks with Cancel, Yes and No. No
        /// keeps everything open and pending. Cancel attempts the writes for the chosen sections.
        /// Yes, or any other result, goes straight to discarding. After a failed write a Yes/Retry
        /// box appears, and Retry keeps the panel open. Otherwise the chosen sections' pending
        /// items are cleared, their panels hidden, and the shared column collapsed once neither
        /// panel is open.
        /// </summary>
        private void SplitterWriteItemsOnClose(bool isHotItems = true, bool isRangeValues = true, bool isOptimizeSignal = true)
        {


            if (isHotItems)
            {
                MessageBoxResults diaload = ShowSaveChangesWarningPopup();

                if (diaload == MessageBoxResults.No) { return; }
                if (diaload == MessageBoxResults.Cancel) 
                {
                    
                        bool isXYHotItemsWritted = true;
                        bool isOptimizeSignalWritted = true;
                        if (isRangeValues)
                        {
                            isXYHotItemsWritted = GridSplitterHotItemWrite();
                        }
                        if (isOptimizeSignal)
                        {
                            isOptimizeSignalWritted = WriteOptimizeSignalValue();
                        }
                        // An optimize write failure is reported first; in that case any range
                        // failure is not reported.
                        if (isOptimizeSignalWritted == false)
                        {


                            MessageBoxResults box = ShowOptimizeWriteFailurePopupOnClose();
                            if (box == MessageBoxResults.Retry)
                            {
                                return;
                            }
                        }
                        else
                        {
                            if (isXYHotItemsWritted == false)
                            {
                                MessageBoxResults box = ShowRangeFailurePopupOnClose();
                                if (box == MessageBoxResults.Retry)
                                {
                                    return;
                                }
                            }

                        }
                    
                } 
            }
            // All six range fields are cleared whatever the X mode, dropping edits that were not
            // applied.
            if (isRangeValues)
            {

                this.DeviceWidget.ClearHotItem("AmplitudeMinXaml");
                this.DeviceWidget.ClearHotItem("AmplitudeMaxXaml");
                this.DeviceWidget.ClearHotItem("PrimaryVariableAt4mAXaml");
                this.DeviceWidget.ClearHotItem("PrimaryVariableAt20mAXaml");
                this.DeviceWidget.ClearHotItem("ShreddingFreqLRVXaml");
                this.DeviceWidget.ClearHotItem("ShreddingFreqURVXaml");
                IsOpenGraphAxisOpen = false;
                AmplitudeAxisPanel.Visibility = Visibility.Collapsed;
                FlowrateAxis.Visibility = Visibility.Collapsed;

            }
            if (isOptimizeSignal)
            {

                this.DeviceWidget.ClearHotItem("FilterAdjustDensity_Screen");

                IsOpenOptizeSig = false;

                OptimizeSignalProStack.Visibility = Visibility.Collapsed;

            }
            // Collapses the side column only when no panel remains open. Closing the range panel
            // while the optimize panel is open keeps the column at 250.
            if ((isRangeValues) || (IsOpenGraphAxisOpen == false))
            {
                if ((isOptimizeSignal) || (IsOpenOptizeSig == false))
                {
                    VisualFilterPanel.ColumnDefinitions[2].Width = new GridLength(0);
                    ButtonPanel.Visibility = Visibility.Collapsed;
                    Splitter.Margin = new Thickness(Convert.ToDouble(0), Convert.ToDouble(0), Convert.ToDouble(0), Convert.ToDouble(0));
                    ButtonPanel.Visibility = Visibility.Collapsed;
                }
            }
        }



        #endregion
        #region resource strings
        /// <summary>
        /// Three-way prompt used by SplitterWriteItemsOnClose, which decides which button means
        /// write and which means discard.
        /// </summary>
        private MessageBoxResults ShowSaveChangesWarningPopup()
        {
            return ProlinkMessageBox.Show(Context.ResourceProvider.GetString("VortexSaveChangesWarning"),
                                                                                Context.ResourceProvider.GetString("ProLinkIII"),
                                                                                MessageBoxButtons.CancelYesNo,
                                                                                MessageBoxImage.Warning);
        }

        /// <summary>
        /// Shown after a failed optimize write; the message placeholder is filled with the
        /// ViewWidget resource text.
        /// </summary>
        private MessageBoxResults ShowOptimizeWriteFailurePopupOnClose()
        {
            return ProlinkMessageBox.Show(String.Format(Context.ResourceProvider.GetString("TransmitterWriteFailedOnClose"), Context.ResourceProvider.GetString("ViewWidget")),
                                                                                Context.ResourceProvider.GetString("ProLinkIII"),
                                                                                MessageBoxButtons.YesRetry,
                                                                                MessageBoxImage.Error);

        }
        /// <summary>
        /// Shown after popup range values fail validation on close; Retry keeps the panel open for
        /// correction.
        /// </summary>
        private MessageBoxResults ShowRangeFailurePopupOnClose()
        {
            return ProlinkMessageBox.Show(String.Format(Context.ResourceProvider.GetString("VortexApplying1OrMoreRangeValuesFailed"), Context.ResourceProvider.GetString("ViewWidget")),
                                                                                Context.ResourceProvider.GetString("ProLinkIII"),
                                                                                MessageBoxButtons.YesRetry,
                                                                                MessageBoxImage.Error);
        }


        #endregion


    }

}
