/*
 * Shows a WPF window with a SciChart plot of per-run LPO and RPO stiffness values, drawn as error
 * bars and point markers, with a separate red series for each failing set. The constructor creates
 * a SmvStatisticalGraphModel, gives it the device and database context, and makes it the window's
 * data context. Each refresh method asks that model to rebuild its series and annotations, then
 * adds chart series for them, sizes the x axis from the model's run count and the y axis from the
 * series extremes, and fills the header texts. The isSimulation flag decides where
 * UpdateChartTitles reads its header values; the simulation refresh sets it before the headers are
 * built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.RenderableSeries;
using ProLink.Core;
using ProLink.Core.Client;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Data;
using NLog;
using System.Linq;

namespace ProLink.DeviceUI
{
    public partial class ConfidenceIntervalGraph : Window
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds every data series, annotation, run count and report number the chart uses; both
        /// refresh methods read from it only after its own refresh call has rebuilt them.
        /// </summary>
        SmvStatisticalGraphModel DataModel;
        private ClientNDDADevice _Device;
        IResourceProvider _ResourceProvider;
        /// <summary>
        /// Chooses the header source in UpdateChartTitles: device reads and the database report
        /// when false, simulation reads when true. RefreshSimulationGraph sets it to true and
        /// RefreshGraph leaves it as it is, so it can also be set from outside before a refresh.
        /// </summary>
        public bool isSimulation = false;

        /// <summary>
        /// The model gets both the device and the database context here, because its refresh and
        /// data-item lookups use them later; the resource provider is cached from the same device
        /// for the label and title lookups.
        /// </summary>
        public ConfidenceIntervalGraph(MeterVerificationContext _dbContext, ClientNDDADevice device)
        {
            InitializeComponent();
            _Device = device;
            _ResourceProvider = device.ResourceProvider;
            DataModel = new SmvStatisticalGraphModel();
            DataContext = DataModel;
            DataModel._Device = device;
            DataModel.DBContext = _dbContext;

            //applying UI labels
            ApplyLables();
        }

        /// <summary>
        /// Replaces the text of the four series captions and the abort control with localized
        /// strings from the device's resource provider; it runs once, from the constructor.
        /// </summary>
        public void ApplyLables()
        {
            RPODevice.Text = _ResourceProvider.GetString("ConfidenceIntervalOutletStiffnessFail");
            RPOProLink.Text = _ResourceProvider.GetString("ConfidenceIntervalOutletStiffness");
            LPODevice.Text = _ResourceProvider.GetString("ConfidenceIntervalInletStiffnessFail");
            LPOProLink.Text = _ResourceProvider.GetString("ConfidenceIntervalInletStiffness");
            DPAbort.Text = _ResourceProvider.GetString("Abort");
        }

        /// <summary>
        /// Refreshes the graph with the stiffness data of the given reports.
        /// </summary>
        /// <param name="reportCollection"></param>
        public void RefreshGraph(List<ProLink.DataEntityLibrary.MVReport> reportCollection)       
        {
            // Any exception in the chart build or in the header reads is caught below and only its
            // message is logged. Whatever series and annotations were already added before the
            // failure stay on the chart.
            try
            {
                // When the model is null, the chart is left untouched, but UpdateChartTitles after
                // this block still runs.
                if (DataModel != null)
                {
                    // Must run first: every series, annotation, MaxRuns and MVReportNumbers value
                    // read below comes from this rebuild of the model.
                    DataModel.RefreshGraph(reportCollection);

                    #region RPO and LPO limit of error

                    // Four error-bar series, one for each model series: LPO in green, RPO in blue,
                    // and the failing LPO and RPO sets in red. In the simulation refresh, green
                    // and blue are swapped between LPO and RPO.
                    var fes1 = new CustomFastErrorBarsRenderableSeries { 
                        DataSeries = DataModel.LpoSeries, 
                        Stroke = Colors.Green
                    };
                    sciChartSurface.RenderableSeries.Add(fes1);
                    var fes2 = new CustomFastErrorBarsRenderableSeries { 
                        DataSeries = DataModel.LpoSeriesFail, 
                        Stroke = Colors.Red
                    };
                    sciChartSurface.RenderableSeries.Add(fes2);
                    var fes3 = new CustomFastErrorBarsRenderableSeries { 
                        DataSeries = DataModel.RpoSeries, 
                        Stroke = Colors.Blue
                    };
                    sciChartSurface.RenderableSeries.Add(fes3);
                    var fes4 = new CustomFastErrorBarsRenderableSeries { 
                        DataSeries = DataModel.RpoSeriesFail,
                        Stroke = Colors.Red
                    };
                    sciChartSurface.RenderableSeries.Add(fes4);

                    #endregion

                    #region Square and tringular error bars ProLink RPO and LPO

                    //RPO prolink value point- square
                    var Rprolink_p = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = new SciChart.Charting.Visuals.PointMarkers.SquarePointMarker()
                        {
                            Fill = Colors.Blue,
                            Stroke = Colors.Black,
                            StrokeThickness = 1,
                            Width = 10,
                            Height = 10
                        },

                        DataSeries = DataModel.RPOProLinkStiffnessSeries
                    };
                    // With a transparent line stroke, only the point markers show, so each value
                    // appears as a separate 10-pixel blue square and nothing joins the runs.
                    sciChartSurface.RenderableSeries.Add(Rprolink_p);

                    //LPO prolink value point- triangle
                    var Lprolink_p = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = new SciChart.Charting.Visuals.PointMarkers.TrianglePointMarker()
                        {
                            Fill = Colors.Green,
                            Stroke = Colors.Black,
                            StrokeThickness = 1,
                            Width = 7,
                            Height = 7
                        },
                        DataSeries = DataModel.LPOProLinkStiffnessSeries
                    };
                    sciChartSurface.RenderableSeries.Add(Lprolink_p);

                    // The failing values use the same marker shapes and sizes as the passing ones,
                    // a square for RPO and a 7-pixel triangle for LPO, and differ only in their
                    // red fill.
                    var Rprolink_pf = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = new SciChart.Charting.Visuals.PointMarkers.SquarePointMarker()
                        {
                            Fill = Colors.Red,
                            Stroke = Colors.Black,
                            StrokeThickness = 1,
                            Width = 10,
                            Height = 10
                        },

                        DataSeries = DataModel.RPOProLinkStiffnessSeriesFail
                    };
                    sciChartSurface.RenderableSeries.Add(Rprolink_pf);

                    var Lprolink_pf = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = new SciChart.Charting.Visuals.PointMarkers.TrianglePointMarker()
                        {
                            Fill = Colors.Red,
                            Stroke = Colors.Black,
                            StrokeThickness = 1,
                            Width = 7,
                            Height = 7
                        },

                        DataSeries = DataModel.LPOProLinkStiffnessSeriesFail
                    };
                    sciChartSurface.RenderableSeries.Add(Lprolink_pf);

                    #endregion

                    #region Exclamatory symnbol which shows that the curve is going beyond the limit of line annotation

                    // A dashed black horizontal line at Y = 0, starting at X = 0, marks zero
                    // stiffness change on the plot.
                    var horizontalLineAnnotation = new HorizontalLineAnnotation
                    {
                        X1 = 0,
                    };
                    var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                    // The model builds these annotations in its refresh; they are added here as
                    // they are, before the zero line.
                    foreach (var Annotation in DataModel.ExclamatoryAnnotations)
                    {
                        sciChartSurface.Annotations.Add(Annotation);
                    }

                    horizontalLineAnnotation.Y1 = 0;
                    // A single dash-array value of 5 makes dashes and gaps of equal length, in
                    // units of the stroke thickness.
                    var dashPatern = new DoubleCollection();
                    dashPatern.Add(5);
                    horizontalLineAnnotation.StrokeDashArray = dashPatern;
                    horizontalLineAnnotation.Stroke = brush;
                    horizontalLineAnnotation.StrokeThickness = 1;
                    sciChartSurface.Annotations.Add(horizontalLineAnnotation);

                    #endregion

                    #region filling UI axis

                    // A delta of 1 on the x axis puts one tick at each integer run index.
                    sciChartSurface.XAxis.MajorDelta = 1;
                    sciChartSurface.XAxis.MinorDelta = 1;
                    RangeXAxis.AxisTitle = _Device.ResourceProvider.GetString("RunCounter");
                    rangeAxis.AxisTitle = _Device.ResourceProvider.GetString("ChangeInTubeStiffness") + " (%)";

                    #region Base xAxi setting
                    ((SciChart.Charting.Visuals.Axes.AxisCore)sciChartSurface.XAxis).GrowBy = new SciChart.Data.Model.DoubleRange(1, 1);
                    // AutoRange is turned off on the x axis below, so the VisibleRange computed
                    // later in this block stays fixed instead of following the data.
                    sciChartSurface.BorderThickness = new Thickness(2);
                    ((SciChart.Charting.Visuals.Axes.IAxisCore)sciChartSurface.XAxis).MaxAutoTicks = DataModel.MaxRuns;
                    ((SciChart.Charting.Visuals.Axes.IAxisCore)sciChartSurface.XAxis).AutoRange = SciChart.Charting.Visuals.Axes.AutoRange.Never;
                    ((SciChart.Charting.Visuals.Axes.IAxisCore)sciChartSurface.YAxis).GrowBy = new SciChart.Data.Model.DoubleRange(1, 1);

                    // MaxMajorTicks equal to the run count lets the tick provider place one major
                    // tick per run.
                    var xTickProvider = new DoubleTickProvider();
                    xTickProvider.MaxMajorTicks = DataModel.MaxRuns;
                    sciChartSurface.XAxis.TickProvider = xTickProvider;

                    // Maps each tick index, written as a string ("0", "1", ...), to the report
                    // number at that position, so the axis shows report numbers in place of
                    // indexes. The key grows by one for each report, so no key repeats.
                    var numLabels = new CustomNumericLabelProvider();
                    var key = 0.0f;
                    foreach (var label in DataModel.MVReportNumbers.ToArray())
                    {
                        numLabels.labelValues.Add((key++).ToString(), label.ToString());
                    }
                    sciChartSurface.XAxis.LabelProvider = numLabels;

                    // With five or more runs, the axis spans -0.5 to MaxRuns - 0.5, which centers
                    // each index; 8 runs give -0.5 to 7.5. With fewer runs, the span is always 4
                    // wide: 2 runs give -1.5 to 2.5, and 3 runs give -1 to 3.
                    var xAxisMaxRange = DataModel.MaxRuns >= 5 ? DataModel.MaxRuns - 0.5 : DataModel.MaxRuns + ((3.0 - DataModel.MaxRuns)/2);
                    var xAxisMinRange = DataModel.MaxRuns >= 5 ? -0.5 : 0 - ((5.0 - DataModel.MaxRuns)/2);
                    sciChartSurface.XAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(xAxisMinRange, xAxisMaxRange);
                    #endregion

                    #region Base yAxis setting
                    // The y bounds start at plus and minus 5 and are widened only when the series
                    // extremes go past them. The extremes are taken from the RPO and LPO error-bar
                    // series and from the failing marker series.
                    var yAxisMaxStiff = 5.0;
                    var maxStiff = GetMaxStiffness(System.Convert.ToDouble(DataModel.RpoSeries.YMax), System.Convert.ToDouble(DataModel.RPOProLinkStiffnessSeriesFail.YMax),
                        System.Convert.ToDouble(DataModel.LpoSeries.YMax), System.Convert.ToDouble(DataModel.LPOProLinkStiffnessSeriesFail.YMax));
                    if (maxStiff > yAxisMaxStiff)
                    {
                        yAxisMaxStiff = maxStiff;
                    }

                    var yAxisMinStiff = -5.0;
                    var minStiff = GetMinimumStiffness(System.Convert.ToDouble(DataModel.RpoSeries.YMin), System.Convert.ToDouble(DataModel.RPOProLinkStiffnessSeriesFail.YMin),
                        System.Convert.ToDouble(DataModel.LpoSeries.YMin), System.Convert.ToDouble(DataModel.LPOProLinkStiffnessSeriesFail.YMin));
                    if (minStiff < yAxisMinStiff)
                    {
                        yAxisMinStiff = minStiff;
                    }

                    // This device type uses a range of plus/minus 20% around the LPO and RPO stiffness
                    if (((Device)_Device).Identity.DeviceTypeCode == 75)
				    {
					    // Device type code 75 bypasses the bounds above and uses the raw extremes
					    // padded by 20%: a maximum of 0.01 becomes 0.012, and a minimum of -0.02
					    // becomes -0.024. A maximum below 0.001 becomes 0.0025, and a minimum
					    // above -0.001 becomes -0.0025.
					    maxStiff = (maxStiff == 0 || maxStiff < 0.001) ? 0.0025 : maxStiff + (maxStiff * 0.2);
						minStiff = (minStiff == 0 || minStiff > -0.001) ? -0.0025 : minStiff + (minStiff * 0.2);

						// Setting VisibleRangeLimit to the same range keeps zooming and panning
						// inside it.
						rangeAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(minStiff, maxStiff);
						rangeAxis.VisibleRangeLimit = new SciChart.Data.Model.DoubleRange(minStiff, maxStiff);
						}
                    else if (yAxisMinStiff < -5 || yAxisMaxStiff > 5)
                    {
                        // Makes the range symmetric around zero by using the larger magnitude on
                        // both sides; a minimum of -23 and a maximum of 4 become plus and minus
                        // 23.
                        if (Math.Abs(yAxisMinStiff) > yAxisMaxStiff)
                        {
                            yAxisMaxStiff = Math.Abs(yAxisMinStiff);
                        }
                        else
                        {
                            yAxisMinStiff = yAxisMaxStiff * -1.0;
                        }

                        // Rounds the magnitude up to a step that depends on its size: a multiple
                        // of 5 above 10 up to 100, a multiple of 10 above 100, and otherwise a
                        // multiple of 2. So 23 becomes 25, 130 stays 130, and 7.3 becomes 8.
                        if (yAxisMaxStiff > 10 && yAxisMaxStiff <= 100)
                        {
                            yAxisMaxStiff = (Math.Ceiling(yAxisMaxStiff / 5) * 5);
                            yAxisMinStiff = yAxisMaxStiff * -1.0;
                        }
                        else if (yAxisMaxStiff > 100)
                        {
                            yAxisMaxStiff = (Math.Ceiling(yAxisMaxStiff / 10) * 10);
                            yAxisMinStiff = yAxisMaxStiff * -1.0;
                        }
                        else
                        {
                            yAxisMaxStiff = Math.Ceiling(yAxisMaxStiff / 2) * 2;
                            yAxisMinStiff = yAxisMaxStiff * -1.0;
                        }

                        // Adds 10% margin on each side: 25 gives -27.5 to 27.5, and 8 gives -8.8
                        // to 8.8.
                        rangeAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(yAxisMinStiff - (-yAxisMinStiff / 10), (yAxisMaxStiff + yAxisMaxStiff / 10));
                        rangeAxis.VisibleRangeLimit = new SciChart.Data.Model.DoubleRange(yAxisMinStiff - (-yAxisMinStiff / 10), (yAxisMaxStiff + yAxisMaxStiff / 10));
                    }
                    else
                    {
                        // When all data lies within plus and minus 5, the axis gets a fixed range
                        // of plus and minus 5.2, the 5 bounds with a small margin.
                        rangeAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(-5.2, 5.2);
                        rangeAxis.VisibleRangeLimit = new SciChart.Data.Model.DoubleRange(-5.2, 5.2);
                    }
                    #endregion
                    // Keeps every y-axis label visible, even where labels would crowd.
                    rangeAxis.IsLabelCullingEnabled = false;

                    ((SciChart.Charting.Visuals.Axes.IAxisCore)sciChartSurface.XAxis).FlipCoordinates = true;

                    #endregion
                }

                // Update charts title and labels
                UpdateChartTitles();

            }catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Both helpers are only called with exactly four doubles, so LINQ's Max and Min here never
        /// see an empty set.
        /// </summary>
        private T GetMaxStiffness<T>(params T[] yMaxValueSet)
        {
            return yMaxValueSet.Max();
        }

        private T GetMinimumStiffness<T>(params T[] yMinValueSet)
        {
            return yMinValueSet.Min();
        }

        /// <summary>
        /// Builds two header lines. The first holds the transmitter model and serial number; the
        /// second holds the sensor model, the sensor serial number and, when available, the core
        /// processor number. Reads come from the device and the database report, or from the
        /// device's simulation values when isSimulation is true.
        /// </summary>
        private void UpdateChartTitles()
        {
            string deviceModel = string.Empty;
            // FirstLine is reused for both header lines: it first builds the model-and-serial
            // text, which is saved in deviceModel, and is then cleared to build the sensor text.
            String FirstLine = _ResourceProvider.GetString("TransModel") + ": ";

            // Known type codes get a localized model name; any other code falls back to the
            // device's own name, trimmed.
            switch (_Device.Identity.DeviceTypeCode)
            {
                case 70:
                    FirstLine += _ResourceProvider.GetString("Gen5Meter");
                    break;
                case 72:
                    FirstLine += _ResourceProvider.GetString("5700Ethernet");
                    break;
                case 73:
                    FirstLine += _ResourceProvider.GetString("5700Fieldbus");
                    break;
                case 71:
                    FirstLine += _ResourceProvider.GetString("5700IS");
                    break;
                case 74:
                    FirstLine += _ResourceProvider.GetString("5700Profibus");
                    break;
                case 78:
                    FirstLine += _ResourceProvider.GetString("1600Ethernet");
                    break;
                case 76:
                    FirstLine += _ResourceProvider.GetString("4700Device");
                    break;
                case 79:
                    FirstLine += _ResourceProvider.GetString("1600CDevice");
                    break;
                default:
                    FirstLine += _Device.DeviceName.Trim();
                    break;
            }

            // Saved now so that, if no serial number is found, the first header shows only the
            // model part, without the trailing serial-number label.
            deviceModel = FirstLine;

            FirstLine += ", " + _ResourceProvider.GetString("TranSerialNum") + ": ";
            // Outside simulation, the serial comes from a Read call that returns its value through
            // an out parameter, and it is appended only when that value is not null.
            if (isSimulation == false)
            {
                object returnedValue = null;
                _Device.Read("FinalAssemblyNumber", out returnedValue);
                if (returnedValue != null)
                {
                    FirstLine += returnedValue.ToString().Trim();
                    deviceModel = FirstLine;
                }
            }
            else
            {
                // In simulation, device type code 50 reads the serial from a differently named
                // item; the cast to Device throws for a device of another class, and the
                // surrounding refresh catches that.
                string assemblyNumber = ((Device)_Device).Identity.DeviceTypeCode == 50
                    ? _Device.ReadValue<string>("FinalAssemblyNumber_Int32")
                    : _Device.ReadValue<string>("FinalAssemblyNumber");
                if (assemblyNumber != null)
                {
                    FirstLine += assemblyNumber.Trim();
                    deviceModel = FirstLine;
                }
            }

            #region  Subheader 2

            FirstLine = "";

            // Read in both modes, but only the non-simulation branch uses it.
            var senseModel = _Device.ReadValue<string>("SensorType_Str16");

            if (isSimulation == false)
            {
                FirstLine += _ResourceProvider.GetString("SensorModel") + ": ";
                if (!(String.IsNullOrEmpty(senseModel)))
                {
                    FirstLine += senseModel.Trim();
                }
            }
            // The sensor serial number and core processor fields need a database report, so
            // without one the second line holds only the sensor model.
            if (isSimulation == false && DataModel.DBContext.Report != null)
            {
                FirstLine += ", " + _ResourceProvider.GetString("SensorSerialNum") + ": ";
                if (!string.IsNullOrEmpty(DataModel.DBContext.Report.SensorSerialNumber))
                {
                    FirstLine += DataModel.DBContext.Report.SensorSerialNumber.Trim();
                }

                // The core processor number is added only when the Is8XX feature is off, the
                // report holds that data item, and its status code is good; a value with a bad
                // status is left out entirely.
                if (_Device.IsFeatureEnabled("Is8XX") == false &&
                    DataModel.DBContext.GetMVData(DataModel.DBContext.Report, "CoreProcessorFinalAssemblyNumber") != null)
                {
                    StatusCode BvCPFinalAssemblyNumber;
                    uint CoreProcessorFinalAssemblyNumber = DataModel.GetDataItemValue<uint>(DataModel.DBContext.Report, "CoreProcessorFinalAssemblyNumber", out BvCPFinalAssemblyNumber);
                    if (StatusCode.IsGood(BvCPFinalAssemblyNumber.Code))
                    {

                        FirstLine += ", " + _ResourceProvider.GetString("CPSerialNumber") + ": ";
                        FirstLine += CoreProcessorFinalAssemblyNumber.ToString(); ;
                    }
                }
            }
            else if (isSimulation)
            {
                // In simulation, the sensor model slot shows the localized simulation text, and
                // the sensor serial number comes from the device rather than from a report.
                FirstLine += _ResourceProvider.GetString("SensorModel") + ": ";
                FirstLine += _ResourceProvider.GetString("Simulation_Connection").Trim();
                FirstLine += ", " + _ResourceProvider.GetString("SensorSerialNum") + ": ";
                // Device type code 50 again uses a differently named item for the sensor serial
                // number; an empty or null result leaves only the label.
                var sensorSerialNumber1 = (((Device)_Device).Identity.DeviceTypeCode == 50) ?
                     _Device.ReadValue<string>("SensorSerialNumber_UINT32")
                     : _Device.ReadValue<string>("SensorSerialNumber");
                if (!string.IsNullOrEmpty(sensorSerialNumber1))
                {
                    FirstLine += sensorSerialNumber1.Trim();
                }
                // Same rule as the report path above, but the presence check and the value both
                // come from the device's simulation data through the model.
                if (_Device.IsFeatureEnabled("Is8XX") == false &&
                   _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber") != null)
                {
                    StatusCode BvCPFinalAssemblyNumber;
                    uint CoreProcessorFinalAssemblyNumber = DataModel.GetDataItemValueforSimulation<uint>("CoreProcessorFinalAssemblyNumber", out BvCPFinalAssemblyNumber);
                    if (StatusCode.IsGood(BvCPFinalAssemblyNumber.Code))
                    {

                        FirstLine += ", " + _ResourceProvider.GetString("CPSerialNumber") + ": ";
                        FirstLine += CoreProcessorFinalAssemblyNumber.ToString(); ;
                    }
                }
            }
            #endregion

            Header1.Text = _Device.ResourceProvider.GetString("MVGraphTitle");
            // The first subheader ends with a comma, so it reads as the start of the sentence that
            // continues in the second subheader.
            SubHeader1.Text = deviceModel  + ", ";
            SubHeader2.Text = FirstLine;
        }
        /// <summary>
        /// Builds the same chart as RefreshGraph from a simulation meter history. The differences
        /// are the swapped green and blue error-bar colors, starting y bounds of plus and minus 10,
        /// and no type-75 branch.
        /// </summary>
        public void RefreshSimulationGraph(MCMeterHistory meterHistory)
        {
            try
            {
                if (DataModel != null)
                {
                    // Set before the model refresh and kept through UpdateChartTitles at the end,
                    // which uses it to take the simulation header path.
                    isSimulation = true;
					DataModel.RefreshSimulationGraph(meterHistory);

                    #region RPO and LPO limit of error

                    var fes1 = new CustomFastErrorBarsRenderableSeries
                    {
                        DataSeries = DataModel.LpoSeries,
                        Stroke = Colors.Blue
                    };
                    sciChartSurface.RenderableSeries.Add(fes1);
                    var fes2 = new CustomFastErrorBarsRenderableSeries
                    {
                        DataSeries = DataModel.LpoSeriesFail,
                        Stroke = Colors.Red
                    };
                    sciChartSurface.RenderableSeries.Add(fes2);
                    var fes3 = new CustomFastErrorBarsRenderableSeries
                    {
                        DataSeries = DataModel.RpoSeries,
                        Stroke = Colors.Green
                    };
                    sciChartSurface.RenderableSeries.Add(fes3);
                    var fes4 = new CustomFastErrorBarsRenderableSeries
                    {
                        DataSeries = DataModel.RpoSeriesFail,
                        Stroke = Colors.Red
                    };
                    sciChartSurface.RenderableSeries.Add(fes4);

                    #endregion

                    #region Square and tringular error bars ProLink RPO and LPO

                    //RPO prolink value point- square
                    var Rprolink_p = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = new SciChart.Charting.Visuals.PointMarkers.SquarePointMarker()
                        {
                            Fill = Colors.Blue,
                            Stroke = Colors.Black,
                            StrokeThickness = 1,
                            Width = 10,
                            Height = 10
                        },

                        DataSeries = DataModel.RPOProLinkStiffnessSeries
                    };
                    sciChartSurface.RenderableSeries.Add(Rprolink_p);

                    //LPO prolink value point- triangle
                    var Lprolink_p = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = new SciChart.Charting.Visuals.PointMarkers.TrianglePointMarker()
                        {
                            Fill = Colors.Green,
                            Stroke = Colors.Black,
                            StrokeThickness = 1,
                            Width = 7,
                            Height = 7
                        },
                        DataSeries = DataModel.LPOProLinkStiffnessSeries
                    };
                    sciChartSurface.RenderableSeries.Add(Lprolink_p);

                    var Rprolink_pf = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = new SciChart.Charting.Visuals.PointMarkers.SquarePointMarker()
                        {
                            Fill = Colors.Red,
                            Stroke = Colors.Black,
                            StrokeThickness = 1,
                            Width = 10,
                            Height = 10
                        },

                        DataSeries = DataModel.RPOProLinkStiffnessSeriesFail
                    };
                    sciChartSurface.RenderableSeries.Add(Rprolink_pf);

                    var Lprolink_pf = new FastLineRenderableSeries()
                    {
                        Stroke = Colors.Transparent,
                        PointMarker = new SciChart.Charting.Visuals.PointMarkers.TrianglePointMarker()
                        {
                            Fill = Colors.Red,
                            Stroke = Colors.Black,
                            StrokeThickness = 1,
                            Width = 7,
                            Height = 7
                        },

                        DataSeries = DataModel.LPOProLinkStiffnessSeriesFail
                    };
                    sciChartSurface.RenderableSeries.Add(Lprolink_pf);

                    #endregion

                    #region Exclamatory symnbol which shows that the curve is going beyond the limit of line annotation

                    var horizontalLineAnnotation = new HorizontalLineAnnotation
                    {
                        X1 = 0,
                    };
                    var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                    foreach (var Annotation in DataModel.ExclamatoryAnnotations)
                    {
                        sciChartSurface.Annotations.Add(Annotation);
                    }

                    horizontalLineAnnotation.Y1 = 0;
                    var dashPatern = new DoubleCollection();
                    dashPatern.Add(5);
                    horizontalLineAnnotation.StrokeDashArray = dashPatern;
                    horizontalLineAnnotation.Stroke = brush;
                    horizontalLineAnnotation.StrokeThickness = 1;
                    sciChartSurface.Annotations.Add(horizontalLineAnnotation);

                    #endregion

                    #region filling UI axis

                    sciChartSurface.XAxis.MajorDelta = 1;
                    sciChartSurface.XAxis.MinorDelta = 1;
                    RangeXAxis.AxisTitle = _Device.ResourceProvider.GetString("RunCounter");
                    rangeAxis.AxisTitle = _Device.ResourceProvider.GetString("ChangeInTubeStiffness") + " (%)";

                    #region Base xAxi setting
                    ((SciChart.Charting.Visuals.Axes.AxisCore)sciChartSurface.XAxis).GrowBy = new SciChart.Data.Model.DoubleRange(1, 1);
                    sciChartSurface.BorderThickness = new Thickness(2);
                    ((SciChart.Charting.Visuals.Axes.IAxisCore)sciChartSurface.XAxis).MaxAutoTicks = DataModel.MaxRuns;
                    ((SciChart.Charting.Visuals.Axes.IAxisCore)sciChartSurface.YAxis).GrowBy = new SciChart.Data.Model.DoubleRange(1, 1);
                    ((SciChart.Charting.Visuals.Axes.IAxisCore)sciChartSurface.XAxis).AutoRange = SciChart.Charting.Visuals.Axes.AutoRange.Never;

                    var xTickProvider = new DoubleTickProvider();
                    xTickProvider.MaxMajorTicks = DataModel.MaxRuns;
                    sciChartSurface.XAxis.TickProvider = xTickProvider;

                    // Same index-to-report-number label mapping as in RefreshGraph; the labels
                    // come from MVReportNumbers after the simulation refresh.
                    var numLabels = new CustomNumericLabelProvider();
                    var key = 0.0f;
                    foreach (var label in DataModel.MVReportNumbers.ToArray())
                    {
                        numLabels.labelValues.Add((key++).ToString(), label.ToString());
                    }
                    sciChartSurface.XAxis.LabelProvider = numLabels;

                    // Same x-range rule as in RefreshGraph: -0.5 to MaxRuns - 0.5 from five runs
                    // up, and a 4-wide span centered on the runs below that.
                    var xAxisMaxRange = DataModel.MaxRuns >= 5 ? DataModel.MaxRuns - 0.5 : DataModel.MaxRuns + ((3.0 - DataModel.MaxRuns) / 2);
                    var xAxisMinRange = DataModel.MaxRuns >= 5 ? -0.5 : 0 - ((5.0 - DataModel.MaxRuns) / 2);
                    sciChartSurface.XAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(xAxisMinRange,xAxisMaxRange);
                    #endregion

                    #region Base yAxis setting
                    // Because the bounds start at plus and minus 10, the outer test below always
                    // passes. Data inside that band gives a magnitude of 10, which rounds to 10
                    // and, with the 10% margin, produces an axis of plus and minus 11.
                    var yAxisMaxStiff = 10.0;
                    var maxStiff = GetMaxStiffness(System.Convert.ToDouble(DataModel.RpoSeries.YMax), System.Convert.ToDouble(DataModel.RPOProLinkStiffnessSeriesFail.YMax),
                        System.Convert.ToDouble(DataModel.LpoSeries.YMax), System.Convert.ToDouble(DataModel.LPOProLinkStiffnessSeriesFail.YMax));
                    if (maxStiff > yAxisMaxStiff)
                    {
                        yAxisMaxStiff = maxStiff;
                    }

                    var yAxisMinStiff = -10.0;
                    var minStiff = GetMinimumStiffness(System.Convert.ToDouble(DataModel.RpoSeries.YMin), System.Convert.ToDouble(DataModel.RPOProLinkStiffnessSeriesFail.YMin),
                        System.Convert.ToDouble(DataModel.LpoSeries.YMin), System.Convert.ToDouble(DataModel.LPOProLinkStiffnessSeriesFail.YMin));
                    if (minStiff < yAxisMinStiff)
                    {
                        yAxisMinStiff = minStiff;
                    }

                    // Same symmetric rounding as in RefreshGraph: 37 becomes 40 and is padded to
                    // plus and minus 44.
                    if (yAxisMinStiff < -5 || yAxisMaxStiff > 5)
                    {
                        if (Math.Abs(yAxisMinStiff) > yAxisMaxStiff)
                        {
                            yAxisMaxStiff = Math.Abs(yAxisMinStiff);
                        }
                        else
                        {
                            yAxisMinStiff = yAxisMaxStiff * -1.0;
                        }

                        if (yAxisMaxStiff > 10 && yAxisMaxStiff <= 100)
                        {
                            yAxisMaxStiff = (Math.Ceiling(yAxisMaxStiff / 5) * 5);
                            yAxisMinStiff = yAxisMaxStiff * -1.0;
                        }
                        else if (yAxisMaxStiff > 100)
                        {
                            yAxisMaxStiff = (Math.Ceiling(yAxisMaxStiff / 10) * 10);
                            yAxisMinStiff = yAxisMaxStiff * -1.0;
                        }
                        else
                        {
                            yAxisMaxStiff = Math.Ceiling(yAxisMaxStiff / 2) * 2;
                            yAxisMinStiff = yAxisMaxStiff * -1.0;
                        }

                        rangeAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(yAxisMinStiff - (-yAxisMinStiff / 10), (yAxisMaxStiff + yAxisMaxStiff / 10));
                        rangeAxis.VisibleRangeLimit = new SciChart.Data.Model.DoubleRange(yAxisMinStiff - (-yAxisMinStiff / 10), (yAxisMaxStiff + yAxisMaxStiff / 10));
                    }
                    else
                    {
                        rangeAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(-5.2, 5.2);
                        rangeAxis.VisibleRangeLimit = new SciChart.Data.Model.DoubleRange(-5.2, 5.2);
                    }
                    #endregion

                    // As in RefreshGraph: every y-axis label stays visible, and the x axis is
                    // flipped on the next line.
                    rangeAxis.IsLabelCullingEnabled = false;

                    ((SciChart.Charting.Visuals.Axes.IAxisCore)sciChartSurface.XAxis).FlipCoordinates = true;

                    #endregion
                }

                // Update charts title and labels
                UpdateChartTitles();
            }
            catch(Exception ex)
            {
                // Only the message is logged; the chart keeps whatever series were added before
                // the exception.
                log.Error(ex.Message);
            }
        }        
    }
}
