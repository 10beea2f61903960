/*
 * Computes two curves, an expected flow signal and a trigger level, as point series over X, and
 * exposes chart axes, series and annotations for data binding. A caller sets the public input
 * values, the axis ranges and the two range flags, then calls either the linear or the logarithmic
 * calculation. Each calculation clears both DoubleSeries and walks X upward from a start value. At
 * each X it evaluates both curves, adds points while they fall within limits derived from
 * XAxisRange and YAxisRange, and writes every evaluated row to a CSV file in the user profile
 * folder, overwriting the previous file. The trigger level is scaled by a factor from a table that
 * the constructor fills once, and only the axis, series-collection and annotation setters raise
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using IxleRia.Controls;
using NLog;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

namespace ProLink.Controls
{
    internal class VortexVisualFilterChartWidgetModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///  Property changed for Chartwidget model code
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(String propertyName)
        {
            // Copies the delegate before the null check, so a subscriber removed between the check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///  Input parameters for widget
        /// </summary>
        public double FixedProcessDensity { get; set; }
        /// <summary>
        /// Numerator of the density ratio MinimumRequiredDensity / FixedProcessDensity, which
        /// scales every flow and trigger value in both calculations.
        /// </summary>
        public double MinimumRequiredDensity { get; set; }
        public double RecommendedMinimumLFC { get; set; }
        public double LFCSetting { get; set; }
        public double LowPassCornerFilterSetting { get; set; }
        /// <summary>
        /// Its square divides X squared in both curves. The flow curve falls back to 0.1 for a zero
        /// or non-finite square, but the trigger curve at or above RecommendedLFCCompare divides by
        /// the raw square; a zero here then yields a non-finite trigger value, which is replaced by
        /// 0.1.
        /// </summary>
        public double LowPassFilterSettingUOM { get; set; }
        /// <summary>
        /// Truncated to an int and clamped to 0..15 to pick the trigger sensitivity factor; for
        /// example, 3.9 selects index 3.
        /// </summary>
        public double TriggerLevel { get; set; }
        public double SheddingFrequencyAtURV { get; set; }
        /// <summary>
        /// Written only by the logarithmic calculation, with the factor that calculation looked up.
        /// </summary>
        public double TriggerSensitiveFactor { get; set; }
        /// <summary>
        /// Once the stepped X passes this value, one iteration evaluates the curves at exactly this
        /// X instead; this happens at most once per run.
        /// </summary>
        public double LFC { get; set; }
        /// <summary>
        /// Threshold on X: below it the trigger level is flat, and at or above it the trigger level
        /// follows X squared like the flow signal.
        /// </summary>
        public double RecommendedLFCCompare { get; set; }

        /// <summary>
        ///  X-axis and Y-axis for widget chart
        /// </summary>
        public bool YaxisRangeChangePopUp = false;
        /// <summary>
        /// These two flags choose how the calculations bound their series. The linear calculation
        /// checks the Y flag first and the logarithmic one checks the X flag first. At least one
        /// flag must be true when a calculation runs, because the loop flags are cleared only
        /// inside these branches.
        /// </summary>
        public bool XaxisRangeChangePopUp = true;
        public double LFCYAxisIntersectionPoint = -1;
        private IAxis _XAxis;

        /// <summary>
        /// Setting XAxis or YAxis raises PropertyChanged, so bound views pick up the new axis
        /// object.
        /// </summary>
        public IAxis XAxis
        {
            get { return _XAxis; }
            set
            {
                _XAxis = value;
                OnPropertyChanged("XAxis");
            }
        }

        private IAxis _YAxis;

        public IAxis YAxis
        {
            get { return _YAxis; }
            set
            {
                _YAxis = value;
                OnPropertyChanged("YAxis");
            }
        }

        public String FlowRateUnitLabel { get; set; }
        public bool IsFlowrateChecked = true;
        /// <summary>
        /// Read by the calculations to bound the X walk and the trigger values; neither calculation
        /// assigns these fields.
        /// </summary>
        public DoubleRange XAxisRange = new DoubleRange();
        public DoubleRange YAxisRange = new DoubleRange();

        //
        //  Line series fro widget chart
        //
        private ObservableCollection<IRenderableSeries> _DataSeriesCollection = new ObservableCollection<IRenderableSeries>();

        /// <summary>
        /// Replacing the collection raises PropertyChanged; adding to it or removing from it raises
        /// only the collection's own change events.
        /// </summary>
        public ObservableCollection<IRenderableSeries> DataSeriesCollection
        {
            get
            {
                return _DataSeriesCollection;
            }
            set
            {
                _DataSeriesCollection = value;
                OnPropertyChanged("DataSeriesCollection");
            }
        }

        /// <summary>
        /// Public field behind AnnotationsCollection; assigning the field directly skips the
        /// notification that the property setter raises.
        /// </summary>
        public AnnotationCollection AnnotationCollections = new AnnotationCollection();

        public AnnotationCollection AnnotationsCollection
        {
            get
            {
                return AnnotationCollections;
            }
            set
            {
                AnnotationCollections = value;
                OnPropertyChanged("AnnotationsCollection");
            }
        }

        public Point SignalTigger { get; set; }
        /// <summary>
        /// Maps trigger level index 0..15 to a sensitivity factor; InitializeControlls fills it and
        /// both calculations index into it.
        /// </summary>
        private readonly Dictionary<int, double> TLSenstivityFactor = new Dictionary<int, double>();
        public Dictionary<string, string> ErrorMessages = new Dictionary<string, string>();
        /// <summary>
        /// Output points of the trigger level curve; each calculation clears the series and refills
        /// it.
        /// </summary>
        public DoubleSeries TriggerLevelSeries = new DoubleSeries();
        /// <summary>
        /// Output points of the expected flow curve; each calculation clears the series and refills
        /// it.
        /// </summary>
        public DoubleSeries ExpectedFlowSignalSeries = new DoubleSeries();

        // class Logger object
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// <see cref="IViewportManager" />
        /// </summary>

        private readonly IViewportManager _viewportManager = new DefaultViewportManager();

        public VortexVisualFilterChartWidgetModel()
        {
            InitializeControlls();
        }

        /// <summary>
        /// Initialze trigger Level Sensitive factores and Start values of the controlls
        /// </summary>
        public void InitializeControlls()
        {
            // Each even index doubles the factor of the previous even index, from 0.25 at index 0
            // to 32 at index 14. Dictionary.Add throws for a key that is already present, so this
            // must run only once per instance, as the constructor does.
            TLSenstivityFactor.Add(0, 0.25);
            TLSenstivityFactor.Add(1, 0.35);
            TLSenstivityFactor.Add(2, 0.5);
            TLSenstivityFactor.Add(3, 0.707);
            TLSenstivityFactor.Add(4, 1);
            TLSenstivityFactor.Add(5, 1.414);
            TLSenstivityFactor.Add(6, 2);
            TLSenstivityFactor.Add(7, 2.828);
            TLSenstivityFactor.Add(8, 4);
            TLSenstivityFactor.Add(9, 5.66);
            TLSenstivityFactor.Add(10, 8);
            TLSenstivityFactor.Add(11, 11.31);
            TLSenstivityFactor.Add(12, 16);
            TLSenstivityFactor.Add(13, 22.63);
            TLSenstivityFactor.Add(14, 32);
            TLSenstivityFactor.Add(15, 45.26);
        }

        /// <summary>
        /// <see cref="IViewportManager" />
        /// </summary>
        public IViewportManager ViewportManager
        {
            get { return _viewportManager; }
        }

        /// <summary>
        /// Calculate Expected Flow Signal for Linear
        /// </summary>
        public void CalculateExpectedFlowSignalLinear()
        {
            // Walks X from 0 in steps that depend on the iteration count, evaluating at each X the
            // flow signal ratio·X²/UOM² and the trigger level, until both series have met their
            // stop condition. Any exception inside is logged and swallowed, so the series may be
            // left partly filled.
            try
            {
                // Refers to the same DoubleRange instance as XAxisRange; the Y limits are read
                // directly from the YAxisRange field.
                var _localXAxisRange = this.XAxisRange;
                this.TriggerLevelSeries.Clear();
                this.ExpectedFlowSignalSeries.Clear();

                // A zero or non-finite density would make the ratio infinite or NaN, so it is
                // replaced by 0.1, and the replacement is written back to the property.
                if (double.IsInfinity(this.FixedProcessDensity) || double.IsNaN(this.FixedProcessDensity) || this.FixedProcessDensity.Equals(0))
                {
                    this.FixedProcessDensity = 0.1;
                }

                // The corner setting gets the same 0.1 replacement, which is also written back to
                // the property.
                if (double.IsInfinity(this.LowPassCornerFilterSetting) || double.IsNaN(this.LowPassCornerFilterSetting) || this.LowPassCornerFilterSetting.Equals(0))
                {
                    this.LowPassCornerFilterSetting = 0.1;
                }

                // The cast truncates toward zero, so 15.7 gives 15 and -0.5 gives 0; the clamps
                // keep the index inside the table's keys 0..15.
                int TLSensitiveIndex = (int)this.TriggerLevel;
                if (TLSensitiveIndex > 15)
                {
                    TLSensitiveIndex = 15;
                }
                if (TLSensitiveIndex < 0)
                {
                    TLSensitiveIndex = 0;
                }
                double TL_SF = TLSenstivityFactor[TLSensitiveIndex];
                String userprofilepath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                StreamWriter sw = null;
                try
                {
                    // The file is overwritten on each run. If it cannot be opened, the error is
                    // logged and sw stays null; the run still fills both series but writes no
                    // rows.
                    sw = new StreamWriter(userprofilepath + "\\Vortex Visual Filter.csv", false);
                    sw.WriteLine("X Axis,Expected Flow Signal,Trigger Level");
                }
                catch (System.Exception ex)
                {
                    log.Error("exception captured in VortexVisualFilterChartWidgetModel:: CalculateExpectedFlowSignalLinear(): " + ex.Message);
                }

                bool isFlowSignalCalculation = true;
                bool isTrigetLevelCalculation = true;

                /* user define */
                double LPFs_squared = Math.Pow(this.LowPassFilterSettingUOM, 2);
                // A zero or non-finite square falls back to 0.1, which keeps the flow curve's
                // division finite.
                if (double.IsInfinity(LPFs_squared) || double.IsNaN(LPFs_squared) || LPFs_squared.Equals(0))
                {
                    LPFs_squared = 0.1;
                }
                // Fixed multiplier of 0.25, applied together with the sensitivity factor to every
                // trigger value.
                double Ms = (1.0 / 4);

                /* temp variables */
                bool lfcUpdated = false;
                // Counts iterations, including the one spent on the LFC point, and drives the step
                // size changes below.
                ulong i = 0;
                double X_axis = 0;
                // The step size starts at 0.02 and grows at fixed iteration counts. Without the
                // LFC point, X is about 2.02 after iteration 102, 22.02 after iteration 202 (steps
                // of 0.2) and 70.52 after iteration 299 (steps of 0.5), and then grows by 1 per
                // iteration.
                double X_IncrementBy = 0.02;

                var minYaxis = Convert.ToDouble(YAxisRange.Max);


                // Decade of the Y maximum; for example, a maximum of 350 gives 10^2 = 100. It
                // widens the upper limit for trigger values.
                double limitMinYaxisRangeDivideBy = Math.Pow(10, Math.Floor(Math.Log10(Convert.ToDouble(minYaxis))));

                // Decade of the X maximum; 250 gives 100. A zero maximum gives 0 and a negative
                // one gives NaN, and with NaN every comparison against the derived limits is
                // false.
                var maxYAxisIterationValue = Math.Pow(10, Math.Floor(Math.Log10(Convert.ToDouble(_localXAxisRange.Max))));

                // Each limit is widened by one decade. With an X range of 0..250 and a Y range of
                // 0..350, the walk stops above X 350, a trigger value above 450 stops the trigger
                // series, and both lower limits become -100. The lower Y limit is widened by the X
                // decade, not the Y decade.
                var maxXaxisValue = (_localXAxisRange.Max + (maxYAxisIterationValue));
                var maxYaxisValue = ((YAxisRange.Max) + (limitMinYaxisRangeDivideBy * 1));

                var minYaxisValue = YAxisRange.Min - (maxYAxisIterationValue);
                var minXaxisValue = _localXAxisRange.Min - (maxYAxisIterationValue);

                // The flow series may stop before the trigger series or after it, and the loop
                // continues until both have stopped. The CSV still gets a row for every iteration
                // in between.
                while (isFlowSignalCalculation || isTrigetLevelCalculation)
                {
                    i++;


                    double _XAxis = X_axis;
                    // The first iteration evaluates X = 0 without stepping.
                    if (i != 1)
                    {
                        // Compares the X already reached, before stepping, with LFC. The first
                        // time it exceeds LFC, this iteration evaluates LFC itself and leaves
                        // X_axis unchanged, so the LFC point is added right after the first grid
                        // point above it. Stepping resumes on the next iteration.
                        if (((_XAxis - this.LFC) > 0) && !(lfcUpdated))
                        {
                            _XAxis = this.LFC;
                            lfcUpdated = true;
                        }
                        else
                        {
                            // The change points are tested against the iteration counter, so an
                            // LFC iteration before them moves each change one step lower in X.
                            if (i == 103)
                            {
                                X_IncrementBy = 0.2;
                            }
                            else
                            {
                                if (i == 203)
                                {
                                    X_IncrementBy = 0.5;
                                }
                                else
                                {
                                    if (i == 300)
                                    {
                                        X_IncrementBy = 1;
                                    }
                                }
                            }

                            X_axis += X_IncrementBy;
                            _XAxis = X_axis;
                        }
                    }

                    //
                    // Expected Flow signal calculation
                    //
                    double DpDf = this.MinimumRequiredDensity / this.FixedProcessDensity;
                    // Expected flow = ratio · X² / UOM²; with a ratio of 0.5 and a setting of 10,
                    // X = 20 gives 0.5 · 400 / 100 = 2.
                    double _xAxisSquared = Math.Pow(_XAxis, 2);
                    double fsFormula = _xAxisSquared / LPFs_squared;
                    double ExpectedFlowSignalValuecalculation = DpDf * (fsFormula);

                    // A non-finite result is replaced by 0.1 so the chart never receives infinity
                    // or NaN; the next check does the same for the plotted X.
                    if (double.IsInfinity(ExpectedFlowSignalValuecalculation) || double.IsNaN(ExpectedFlowSignalValuecalculation))
                    {
                        ExpectedFlowSignalValuecalculation = 0.1;
                    }
                    if (double.IsInfinity(_XAxis) || double.IsNaN(_XAxis))
                    {
                        _XAxis = 0.1;
                    }
                    // Under either flag this keeps points up to the widened X maximum and stops at
                    // the first X beyond it. If neither flag is true, nothing is added and the
                    // flag stays set.
                    if (isFlowSignalCalculation)
                    {
                        if (this.YaxisRangeChangePopUp == true)
                        {
                            if (_XAxis <= (maxXaxisValue))
                            {
                                this.ExpectedFlowSignalSeries.Add(new XYPoint { X = _XAxis, Y = ExpectedFlowSignalValuecalculation });

                            }
                            else
                            {
                                isFlowSignalCalculation = false;
                            }

                        }
                        else
                        {
                            if (this.XaxisRangeChangePopUp == true)
                            {
                                if ((_XAxis) <= maxXaxisValue)
                                {
                                    this.ExpectedFlowSignalSeries.Add(new XYPoint { X = _XAxis, Y = ExpectedFlowSignalValuecalculation });

                                }
                                else
                                {
                                    isFlowSignalCalculation = false;
                                }
                            }
                        }
                    }

                    //
                    // Trigger Level calculation
                    //
                    double TLvalResult = 0;
                    // Below the threshold the trigger level is the flat value factor · 0.25 ·
                    // ratio; at or above it, it is factor · 0.25 times the flow formula. With a
                    // factor of 1 and a ratio of 0.5, that is 0.125 below the threshold and 0.5 at
                    // X = 20 with a setting of 10.
                    if (_XAxis < this.RecommendedLFCCompare)
                    {
                        double TL_SF_Ms = TL_SF * Ms;
                        double DpDfVal = this.MinimumRequiredDensity / this.FixedProcessDensity;
                        double fsForL = 1;
                        double fsFormulaL = DpDfVal * fsForL;
                        TLvalResult = TL_SF_Ms * (fsFormulaL);
                    }
                    else
                    {

                        double TL_SF_MsMsVa = TL_SF * Ms;
                        double DpDfValMsMsVa = this.MinimumRequiredDensity / this.FixedProcessDensity;
                        double _XAxisSquaredMsMsVa = Math.Pow(_XAxis, 2);
                        // Squares the raw setting rather than using the 0.1 fallback, so a zero
                        // setting produces infinity or NaN here, which the check below turns into
                        // 0.1.
                        double fsFormulaMsMsVa = (Math.Pow(this.LowPassFilterSettingUOM, 2));
                        double fsFormulaFinalMsMsVa = _XAxisSquaredMsMsVa / fsFormulaMsMsVa;
                        double TLvalResultCalcuationMsMsVa = DpDfValMsMsVa * (fsFormulaFinalMsMsVa);
                        TLvalResult = TL_SF_MsMsVa * (TLvalResultCalcuationMsMsVa);

                    }

                    if (double.IsInfinity(TLvalResult) || double.IsNaN(TLvalResult))
                    {
                        TLvalResult = 0.1;
                    }

                    // Every evaluated X gets a row, including points not added to a series,
                    // formatted in invariant culture with at least three integer digits and two
                    // decimals; for example, 2.5 is written as 002.50.
                    if (sw != null)
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:000.00},{1:000.00},{2:000.00}", _XAxis, ExpectedFlowSignalValuecalculation, TLvalResult));

                    if (isTrigetLevelCalculation)
                    {
                        // With the Y flag the trigger level stops at the first value outside the
                        // widened Y range or the first X beyond the widened X maximum. Otherwise it
                        // stops at the first X outside the widened X range.
                        if (this.YaxisRangeChangePopUp == true)
                        {
                            if ((TLvalResult <= maxYaxisValue) && (TLvalResult >= minYaxisValue) && (_XAxis <= maxXaxisValue))
                            {
                                this.TriggerLevelSeries.Add(new XYPoint { X = _XAxis, Y = TLvalResult });
                            }
                            else
                            {
                                isTrigetLevelCalculation = false;
                            }
                        }
                        else
                        {
                            if (this.XaxisRangeChangePopUp == true)
                            {
                                // X starts at 0, so if the X range's lower limit lies more than
                                // one decade above zero, the trigger series stops at once. For
                                // example, an X range of 200..250 gives a minimum of 100, and X =
                                // 0 fails it.
                                if ((_XAxis) <= maxXaxisValue && (_XAxis) >= minXaxisValue)
                                {
                                    this.TriggerLevelSeries.Add(new XYPoint { X = _XAxis, Y = TLvalResult });
                                }
                                else
                                {
                                    isTrigetLevelCalculation = false;
                                }

                            }
                        }
                    }
                }

                if (sw != null)
                {
                    // Closing flushes the buffered rows to the file.
                    sw.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Logs only the exception message; the series keep whatever points were added
                // before the failure.
                log.Error("exception captured in VortexVisualFilterChartWidgetModel:: CalculateExpectedFlowSignalLinear(): " + ex.Message);
            }
        }

        /// <summary>
        /// Calculate Expected Flow Signal for Logarithmic
        /// </summary>
        public void CalculateExpectedFlowSignalLogarithm()
        {
            // Walks X through powers of ten from 0.1 (0.1, 1, 10, 100, ...), inserting the LFC
            // point once. It evaluates the same two formulas as the linear calculation, but bounds
            // the series by axis limits rounded outward to whole decades instead of widened
            // limits.
            try
            {
                var _localXAxisRange = this.XAxisRange;
                // Copies the Y limits into a new range; the X limits are read through the same
                // instance as XAxisRange.
                var _localYAxisRange = new DoubleRange(this.YAxisRange.Min, this.YAxisRange.Max);

                this.TriggerLevelSeries.Clear();
                this.ExpectedFlowSignalSeries.Clear();


                // As in the linear calculation, a zero or non-finite density or corner setting is
                // replaced by 0.1 and written back to its property.
                if (double.IsInfinity(this.FixedProcessDensity) || double.IsNaN(this.FixedProcessDensity) || this.FixedProcessDensity.Equals(0))
                {
                    this.FixedProcessDensity = 0.1;
                }

                if (double.IsInfinity(this.LowPassCornerFilterSetting) || double.IsNaN(this.LowPassCornerFilterSetting) || this.LowPassCornerFilterSetting.Equals(0))
                {
                    this.LowPassCornerFilterSetting = 0.1;
                }

                // Same truncation and clamp to 0..15 as in the linear calculation.
                int TLSensitiveIndex = (int)this.TriggerLevel;
                if (TLSensitiveIndex > 15)
                {
                    TLSensitiveIndex = 15;
                }
                if (TLSensitiveIndex < 0)
                {
                    TLSensitiveIndex = 0;
                }
                double TL_SF = TLSenstivityFactor[TLSensitiveIndex];
                // Unlike the linear calculation, this stores the chosen factor in
                // TriggerSensitiveFactor.
                TriggerSensitiveFactor = TL_SF;
                String userprofilepath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                StreamWriter sw = null;
                try
                {
                    // Same file as the linear calculation, so the file holds the rows of whichever
                    // calculation ran last.
                    sw = new StreamWriter(userprofilepath + "\\Vortex Visual Filter.csv", false);
                    sw.WriteLine("X Axis,Expected Flow Signal,Trigger Level");
                }
                catch (System.Exception ex)
                {

                    log.Error("exception captured in VortexVisualFilterChartWidgetModel:: CalculateExpectedFlowSignalLogarithm(): " + ex.Message);
                }

                bool isFlowSignalCalculation = true;
                bool isTrigetLevelCalculation = true;

                /* user define */
                double LPFs_squared = Math.Pow(this.LowPassFilterSettingUOM, 2);
                // Same 0.1 fallback for the squared setting that the flow curve divides by.
                if (double.IsInfinity(LPFs_squared) || double.IsNaN(LPFs_squared) || LPFs_squared.Equals(0))
                {
                    LPFs_squared = 0.1;
                }
                double Ms = (1.0 / 4);

                /* temp variables */
                bool lfcUpdated = false;
                ulong i = 0;
                // Starts at 0.1 and is multiplied by 10 on each iteration after the first.
                double X_axis = 0.1;
                double X_IncrementByValue = 10;

                double maxXaxisValue = _localXAxisRange.Max;
                double minXaxisValue = _localXAxisRange.Min;

                double maxYaxisValue = _localYAxisRange.Max;
                double minYaxisValue = _localYAxisRange.Min;

                // X limits are rounded outward to whole decades: an X range of 0.5..250 gives
                // 0.1..1000. A zero minimum gives 0, so no X is dropped at the bottom.
                double maxYAxisIterationValue = Math.Pow(10, Math.Ceiling(Math.Log10(maxXaxisValue)));
                double minYAxisIterationValue = Math.Pow(10, Math.Floor(Math.Log10(minXaxisValue)));

                // Y limits are rounded the same way: 0.02..300 gives 0.01..1000.
                double maxYAxisRangemultipleValue = Math.Pow(10, Math.Ceiling(Math.Log10(maxYaxisValue)));
                double minYAxisRangemultipleValue = Math.Pow(10, Math.Floor(Math.Log10(minYaxisValue)));

                while (isFlowSignalCalculation || isTrigetLevelCalculation)
                {
                    i++;


                    double _XAxis = X_axis;
                    if (i != 1)
                    {
                        // Computes the next decade first. If that value would pass LFC for the
                        // first time, this iteration evaluates LFC and keeps X_axis. With LFC 35,
                        // the X values run 0.1, 1, 10, 35, 100, 1000, so the points stay in X
                        // order.
                        _XAxis = X_axis * X_IncrementByValue;
                        if (((_XAxis - this.LFC) > 0) && !(lfcUpdated))
                        {
                            _XAxis = this.LFC;
                            lfcUpdated = true;
                        }
                        else
                        {
                            X_axis = _XAxis;


                        }

                    }

                    //
                    // Expected Flow signal calculation
                    //
                    double DofDf = this.MinimumRequiredDensity / this.FixedProcessDensity;
                    // Same flow formula as the linear calculation, with X squared divided by the
                    // guarded square of the setting.
                    double _xAxisSquared = Math.Pow(_XAxis, 2);
                    double fsForKfSquared = _xAxisSquared / LPFs_squared;
                    double ExpectedFlowSignalValuecalculation = DofDf * fsForKfSquared;

                    if (double.IsInfinity(ExpectedFlowSignalValuecalculation) || double.IsNaN(ExpectedFlowSignalValuecalculation))
                    {
                        ExpectedFlowSignalValuecalculation = 0.1;
                    }

                    if (double.IsInfinity(_XAxis) || double.IsNaN(_XAxis))
                    {
                        _XAxis = 0.1;
                    }

                    if (isFlowSignalCalculation)
                    {
                        // An X below the rounded minimum is skipped rather than ending the series,
                        // and the first X above the rounded maximum ends it. With limits of
                        // 0.1..1000, the points 0.1 through 1000 are kept and 10000 stops the
                        // series.
                        if (this.XaxisRangeChangePopUp == true)
                        {

                            if ((_XAxis) <= maxYAxisIterationValue)
                            {
                                if (_XAxis >= minYAxisIterationValue)
                                {
                                    this.ExpectedFlowSignalSeries.Add(new XYPoint { X = _XAxis, Y = ExpectedFlowSignalValuecalculation });
                                }
                            }
                            else
                            {
                                isFlowSignalCalculation = false;
                            }

                        }
                        else
                        {
                            if (this.YaxisRangeChangePopUp == true)
                            {
                                // With the Y flag, a flow value outside either decade-rounded
                                // limit, or an X above the rounded X maximum, stops the series.
                                // This includes a value below the minimum at the very first X of 0.1.
                                if (ExpectedFlowSignalValuecalculation <= maxYAxisRangemultipleValue && minYAxisRangemultipleValue <= ExpectedFlowSignalValuecalculation && _XAxis <= maxYAxisIterationValue)
                                {
                                    this.ExpectedFlowSignalSeries.Add(new XYPoint { X = _XAxis, Y = ExpectedFlowSignalValuecalculation });
                                }
                                else
                                {
                                    isFlowSignalCalculation = false;
                                }
                            }
                        }
                    }

                    //
                    // Trigger Level calculation
                    //

                    double TLvalResult = 0;
                    // Same two-part trigger level as the linear calculation: the flat value factor
                    // · 0.25 · ratio below the threshold, and factor · 0.25 times the flow formula
                    // at or above it.
                    if (_XAxis < this.RecommendedLFCCompare)
                    {
                        double TL_SF_Ms = TL_SF * Ms;
                        double TLDofDf = this.MinimumRequiredDensity / this.FixedProcessDensity;
                        double fsForKfSquaredLinearL = 1;
                        double fsFormulaL = TLDofDf * fsForKfSquaredLinearL;
                        TLvalResult = TL_SF_Ms * fsFormulaL;

                    }
                    else
                    {

                        double TL_SF_Ms = TL_SF * Ms;
                        double TLDofDf = this.MinimumRequiredDensity / this.FixedProcessDensity;
                        double fsForKfSquaredLinear1 = Math.Pow(_XAxis, 2);
                        // Squares the raw setting without the 0.1 fallback; a zero setting yields
                        // a non-finite value, which the check below replaces with 0.1.
                        double fsFLPFs_squaredLinear = Math.Pow(this.LowPassFilterSettingUOM, 2);
                        double fsForKfSquaredLinear = fsForKfSquaredLinear1 / fsFLPFs_squaredLinear;
                        double fsFormulaLinear = TLDofDf * fsForKfSquaredLinear;
                        TLvalResult = TL_SF_Ms * fsFormulaLinear;

                    }

                    if (double.IsInfinity(TLvalResult) || double.IsNaN(TLvalResult))
                    {
                        TLvalResult = 0.1;
                    }

                    // One row per evaluated X, in the same format as the linear calculation.
                    if (sw != null)
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:000.00},{1:000.00},{2:000.00}", _XAxis, ExpectedFlowSignalValuecalculation, TLvalResult));

                    if (isTrigetLevelCalculation)
                    {
                        if (this.YaxisRangeChangePopUp == true)
                        {

                            // A trigger level above the rounded maximum, or an X above the rounded
                            // X maximum, stops the series; a level below the rounded minimum is
                            // skipped and the run continues.
                            if (TLvalResult <= maxYAxisRangemultipleValue && _XAxis <= maxYAxisIterationValue)
                            {
                                if (minYAxisRangemultipleValue <= TLvalResult)
                                {
                                    this.TriggerLevelSeries.Add(new XYPoint { X = _XAxis, Y = TLvalResult });
                                }
                            }
                            else
                            {
                                isTrigetLevelCalculation = false;
                            }

                        }
                        else
                        {
                            if (this.XaxisRangeChangePopUp == true)
                            {


                                // Same decade filter as the flow series: an X below the rounded
                                // minimum is skipped, and the first X above the rounded maximum
                                // ends the trigger series.
                                if ((_XAxis) <= maxYAxisIterationValue)
                                {
                                    if (_XAxis >= minYAxisIterationValue)
                                    {
                                        this.TriggerLevelSeries.Add(new XYPoint { X = _XAxis, Y = TLvalResult });
                                    }
                                }
                                else
                                {
                                    isTrigetLevelCalculation = false;
                                }

                            }
                        }
                    }
                }

                if (sw != null)
                {
                    // Closing flushes the rows written during the walk to the file.
                    sw.Close();
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Exception captured in VortexVisualFilterChartWidgetModel::  CalculateExpectedFlowSignalLogarithm(): " + ex.Message);
            }
        }
    }
}
