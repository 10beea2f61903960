/*
 * Builds a tube stiffness chart from meter verification reports and can export one of the view's
 * charts as a base64 image. OnlineSupport walks at most 20 reports, from the highest run number
 * down. It marks aborted runs on the abort series. For every other run it plots LPO and RPO
 * offsets on either the device or the application series, chosen by the report's source type.
 * Values come from the verification context through GetDataItemValue; when no normalized RPO item
 * is stored, GetofflineLPORPOValues computes them from raw stiffness items. The axes of the second
 * chart, exposed as SfchartConfInterval, are set separately through MaxRun, MinRun, MaxY and MinY.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using PLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;

using Syncfusion.SfChart.XForms;
namespace ProLink.DeviceUI
{
    public partial class MVGraphPage : ContentView
    {
        #region Private Variables

        /// <summary>
        /// OnlineSupport and every data lookup dereference _DBContext and _Device, which only the
        /// three-argument constructor assigns.
        /// </summary>
        private MeterVerificationContext _DBContext;
        private readonly ILog _Log = LogManager.GetLogger(typeof(MVGraphPage));
        private ClientNDDADevice _Device;
        private bool _IsMcSupported;
        /// <summary>
        /// Each series starts as an empty collection so OnlineSupport can append points without a
        /// prior assignment. The setters replace the whole collection and raise a property change
        /// so bindings see the new instance.
        /// </summary>
        private ObservableCollection<ChartDataPoint> _LPOApplicationSeries = new ObservableCollection<ChartDataPoint>();
        private ObservableCollection<ChartDataPoint> _LPODeviceSeries = new ObservableCollection<ChartDataPoint>();
        private ObservableCollection<ChartDataPoint> _RPODApplicationSeries = new ObservableCollection<ChartDataPoint>();
        private ObservableCollection<ChartDataPoint> _RPODeviceSeries = new ObservableCollection<ChartDataPoint>();
        private ObservableCollection<ChartDataPoint> _AbortSeries = new ObservableCollection<ChartDataPoint>();
        /// <summary>
        /// SaveImage renders this chart instead of SfchartStiffness when
        /// ProLinkSettings.TubeStiffnessConfidenceIntervals is set.
        /// </summary>
        public SfChart SfchartConfInterval
        {
            get { return sfchartCI; }

        }
        /// <summary>
        /// MaxRun
        /// </summary>
        public double? MaxRun
        {
            get { return runNumberAxisCI.Maximum; }
            // The stored maximum is one run above the given value, leaving space after the last
            // point. The getter returns the padded value, so setting 10 then reading gives 11.
            set { runNumberAxisCI.Maximum = value + 1; }
        }

        /// <summary>
        /// MinRun
        /// </summary>
        public double? MinRun
        {
            get { return runNumberAxisCI.Minimum; }
            // Mirrors MaxRun: setting 3 stores 2 as the axis minimum, and the getter returns 2.
            set { runNumberAxisCI.Minimum = value - 1; }
        }

        /// <summary>
        /// MaxY
        /// </summary>
        public int? MaxY
        {
            get { return (int?)StiffnessAxisCI.Maximum; }
            set
            {
                StiffnessAxisCI.Maximum = value;
                if (value > 0)
                {
                    // Tick spacing is a quarter of the maximum using integer division, e.g. 20
                    // gives 5 and 10 gives 2. A null, zero or negative maximum leaves the previous
                    // interval unchanged.
                    StiffnessAxisCI.Interval = (double?)(value / 4);
                }
            }
        }

        /// <summary>
        /// MinY
        /// </summary>
        public int? MinY
        {
            get { return (int?)StiffnessAxisCI.Minimum; }
            set { StiffnessAxisCI.Minimum = value; }
        }

        /// <summary>
        /// LPO series for graph
        /// </summary>
        public ObservableCollection<ChartDataPoint> LPOApplicationSeries
        {
            set
            {
                _LPOApplicationSeries = value;
                OnPropertyChanged("LPOApplicationSeries");
            }
            get
            {
                return _LPOApplicationSeries;
            }
        }

        /// <summary>
        /// LPO series for graph
        /// </summary>
        public ObservableCollection<ChartDataPoint>LPODeviceSeries
        {
            set
            {
                _LPODeviceSeries = value;
                OnPropertyChanged("LPODeviceSeries");
            }
            get
            {
                return _LPODeviceSeries;
            }
        }

        /// <summary>
        /// RPO series for graph
        /// </summary>
        public ObservableCollection<ChartDataPoint> RPODApplicationSeries
        {
            set
            {
                _RPODApplicationSeries = value;
                OnPropertyChanged("RPODApplicationSeries");
            }
            get
            {
                return _RPODApplicationSeries;
            }
        }

        /// <summary>
        /// RPO series for graph
        /// </summary>
        public ObservableCollection<ChartDataPoint>RPODeviceSeries
        {
            set
            {
                _RPODeviceSeries = value;
                OnPropertyChanged("RPODeviceSeries");
            }
            get
            {
                return _RPODeviceSeries;
            }
        }

        /// <summary>
        /// Abort series for graph
        /// </summary>
        public ObservableCollection<ChartDataPoint>AbortSeries
        {
            set
            {
                _AbortSeries = value;
                OnPropertyChanged("AbortSeries");
            }
            get
            {
                return _AbortSeries;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public MVGraphPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dbcontext"></param>
        /// <param name="device"></param>
        /// <param name="isMcSupported"></param>
        public MVGraphPage(MeterVerificationContext dbcontext, ClientNDDADevice device, bool isMcSupported = true)
        {
            InitializeComponent();
            _Device = device;
            _DBContext = dbcontext;
            _IsMcSupported = isMcSupported;

            // On phones both charts request a fixed width of 600 units.
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                sfchartCI.WidthRequest = 600;
                SfchartStiffness.WidthRequest = 600;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// OnlineSupport
        /// </summary>
        /// <param name="resultCollection"></param>
        public void OnlineSupport(List<MVReport> resultCollection)
        {
            //get sorted results
            resultCollection = resultCollection.OrderByDescending(x => x.RunNumber).ToList();

            // The running extremes start at 0, so the readings compared below are never smaller
            // than zero's magnitude. limitSetPoint starts at 0 and is replaced by the 4.0 default
            // whenever nothing positive is read.
            var maxLPO = 0.0f;
            var minLPO = 0.0f;
            var maxRPO = 0.0f;
            var minRPO = 0.0f;
            var limitSetPoint = 0.0f;
            var yAxisLabelInterval = 5;
            var count = 0;
            // Padding added beyond yAxisLabelInterval at both ends of the stiffness axis. It moves
            // from 2 to 10 once any reading reaches 50 and never returns to 2.
            double interval = 2;
            // After the loop this holds the run number of the last result examined. Given the
            // descending sort, that is the lowest run among those processed.
            int? maxRunNumber = 0;

            //get LPO RPO from MV data using MV Report's run number
            foreach (MVReport currentResult in resultCollection)
            {
                //check for number of runs
                if (count > 19)
                {
                    // Stops after 20 results; because the list is sorted by descending run number,
                    // these are the 20 highest runs.
                    break;
                }

                //check for abort condition
                var statusCode = StatusCode.Bad;
                // A missing or empty abort item yields -1 through GetDataItemValue, which is
                // nonzero and so counts as an abort below. These reads sit outside the try block,
                // so a conversion exception here leaves OnlineSupport.
                var abortCode = GetDataItemValue<int>(currentResult, "AbortCode", out statusCode);
                var stateAtAbort = GetDataItemValue<int>(currentResult, "StateAtAbort", out statusCode);

                var isProcessAbort = false;

                // For device type codes other than 70 to 73 and 75, a nonzero abort code is an
                // abort only when the state at abort is not 16; for those five codes any nonzero
                // abort code counts. Aborted runs are plotted at y = 0 on the abort series and get
                // no stiffness points.
                if (_Device.Identity.DeviceTypeCode != 70 && _Device.Identity.DeviceTypeCode != 72
                    && _Device.Identity.DeviceTypeCode != 73 && _Device.Identity.DeviceTypeCode != 71
                    && _Device.Identity.DeviceTypeCode != 75)
                {
                    if (abortCode != 0 && stateAtAbort != 16)
                    {
                        isProcessAbort = true;
                        var abortData = new Syncfusion.SfChart.XForms.ChartDataPoint(currentResult.RunNumber, 0);
                       AbortSeries.Add(abortData);
                    }
                }
                else
                {
                    if (abortCode != 0)
                    {
                        isProcessAbort = true;
                        var abortData = new Syncfusion.SfChart.XForms.ChartDataPoint(currentResult.RunNumber, 0);
                        AbortSeries.Add(abortData);
                    }
                }
                if (!isProcessAbort)
                {
                    try
                    {

                        //Stiffness LPO and RPO values
                        float rposOffset = -1f;
                        float lposOffset = -1f;
                        // Whether the normalized RPO item exists decides the source of both
                        // offsets. Without it, LPO and RPO are derived from raw stiffness values;
                        // otherwise both normalized items are read directly, each falling back to
                        // -1 if missing.
                        var rpoValue = _DBContext.GetMVData(currentResult, "FCFVDatalog_RPONormalizedData");
                        if (rpoValue == null)
                        {
                            GetofflineLPORPOValues(currentResult, out lposOffset, out rposOffset);
                        }
                        else
                        {
                            rposOffset = GetDataItemValue<float>(currentResult, "FCFVDatalog_RPONormalizedData", out statusCode);
                            lposOffset = GetDataItemValue<float>(currentResult, "FCFVDatalog_LPONormalizedData", out statusCode);
                        }
                        var lpo = new Syncfusion.SfChart.XForms.ChartDataPoint(currentResult.RunNumber, lposOffset);
                        var rpo = new Syncfusion.SfChart.XForms.ChartDataPoint(currentResult.RunNumber, rposOffset);

                        //Store RPO and LPO for application and device response in stroage
                        if (currentResult.SourceType == 2)
                        {
                            LPODeviceSeries.Add(lpo);
                            RPODeviceSeries.Add(rpo);
                        }
                        else
                        {
                            LPOApplicationSeries.Add(lpo);                                                  //application LPO
                            RPODApplicationSeries.Add(rpo);                                                 //application RPO
                        }

                        // These running extremes only feed the maxReading and minReading check
                        // that can widen the axis padding.
                        minLPO = Math.Min(minLPO, lposOffset);  //minimum of LPO
                        maxLPO = Math.Max(maxLPO, lposOffset);  //maximum of LPO
                        minRPO = Math.Min(minRPO, rposOffset);  //minimum of RPO
                        maxRPO = Math.Max(maxRPO, rposOffset);  //maximum of RPO

                    }
                    catch (Exception ex)
                    {
                        // An error while reading one report is logged and the loop continues, so
                        // that run simply has no LPO or RPO points.
                        _Log.Error("Exception", ex);
                    }
                }
                if (!_IsMcSupported)
                {
                    // Get the limit Setpoint.
                    limitSetPoint = GetDataItemValue<float>(currentResult, "StiffnessLimitSetpoint", out statusCode);
                    limitSetPoint = limitSetPoint * 100;
                }
                // Any non-positive set point, including the -1 returned for a missing item, falls
                // back to 4.0, which also acts as a floor for the readings below.
                if (limitSetPoint <= 0)
                {
                    limitSetPoint = 4.0f;
                }
                // Each value is the largest magnitude seen so far or the set point, truncated to
                // int. For example, an LPO minimum of -12.7, a maximum of 8 and a set point of 4
                // give 12. When either value reaches 50, the padding becomes 10.
                var maxReading = (int)Math.Max(Math.Max(Math.Abs(minLPO), maxLPO), limitSetPoint);
                var minReading = (int)Math.Max(Math.Max(Math.Abs(minRPO), maxRPO), limitSetPoint);
                if(Math.Max(maxReading, minReading) >= 50)
                {
                    interval = 10;
                }
                if (_IsMcSupported)
                {
                    if (yAxisLabelInterval <= 5.5)
                    {
                        yAxisLabelInterval = 5;
                    }
                }
                //stores highest run number
                maxRunNumber = currentResult.RunNumber;

                //next
                count++;
            }

            //Set Y-axis end point based on max/min of LPO and RPO
            runNumberAxis.Minimum = (double?)(maxRunNumber - 1);

            // yAxisLabelInterval stays 5 through the loop, so the stiffness axis spans -7 to 7
            // with padding 2 and -15 to 15 with padding 10.
            StiffnessAxis.Maximum = (double?)(yAxisLabelInterval == 4 ? 5 : yAxisLabelInterval + interval);
            StiffnessAxis.Minimum = (double?)(yAxisLabelInterval == 4 ? -5 : -yAxisLabelInterval - interval);

            //Set X-axis end point based highest run number from all result set
            runNumberAxis.Maximum = (double?)resultCollection.Max(m => m.RunNumber + 1);

            // The X axis runs from one below the last examined run to one above the highest run in
            // the whole collection. resultCollection must be non-empty, since Max throws on an
            // empty sequence.
            runNumberAxis.Interval = 1;         //set graph X-axis interval as 1
            // Integer division 5 / 4 gives a tick interval of 1.
            StiffnessAxis.Interval = (double?)(yAxisLabelInterval / 4);     //Set graph Y-axis interval as 1

            // A transparent dashed line at y = 0 with its axis label turned off. A new annotation
            // is added on every call.
            var horizontalline = new HorizontalLineAnnotation()
            {
                Y1 = 0,
                StrokeColor = Color.Transparent,
                StrokeWidth = 1,
                StrokeDashArray = new double[] { 1, 1 },
                ShowAxisLabel = false
            };
            var chartLabel = new ChartLabelStyle();
            // Phone and other idioms differ only in label font size, 5 versus 20.
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                chartLabel.BackgroundColor = Color.Transparent;
                chartLabel.TextColor = Color.Black;
                chartLabel.FontSize = 5;
                chartLabel.LabelFormat = "0.0";
                chartLabel.Margin = new Thickness(0, 0, 18, 0);
                horizontalline.AxisLabelStyle = chartLabel;
            }
            else
            {
                chartLabel.BackgroundColor = Color.Transparent;
                chartLabel.TextColor = Color.Black;
                chartLabel.FontSize = 20;
                chartLabel.LabelFormat = "0.0";
                chartLabel.Margin = new Thickness(0, 0, 18, 0);
                horizontalline.AxisLabelStyle = chartLabel;
            }
            SfchartStiffness.ChartAnnotations.Add(horizontalline);
            // Any bindings on the chart resolve against this view's properties, including the
            // series collections.
            SfchartStiffness.BindingContext = this;

        }

        /// <summary>
        /// Returns the data item value for given name
        /// </summary>
        /// <param name="report"></param>
        /// <param name="itemName"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        public T GetDataItemValue<T>(MVReport report, string itemName, out StatusCode statusCode) where T : IConvertible
        {
            // Status stays Good unless the item is missing or has an empty value. In that case it
            // becomes Bad and the result is -1 converted to T, so callers must allow for -1 as a
            // real-looking value.
            statusCode = StatusCode.Good;
            var dataItem = _DBContext.GetMVData(report, itemName);
            if (dataItem == null || string.IsNullOrEmpty(dataItem.Value))
            {
                statusCode = StatusCode.Bad;
                return ConvertTo<T>(-1);
            }
            // When the device defines the item, the stored text is converted to the definition's
            // native type and written back as a string onto the fetched item before conversion to
            // T. Without a definition the raw string is converted as is.
            var itemDefinition = _Device.GetDataItemDefinition(itemName);
            if (itemDefinition != null)
            {
                Object outValue;

                LanguageNeutralConvertor.ConvertValueToNativeType(itemDefinition.DataType, (object)dataItem.Value, out outValue);
                dataItem.Value = outValue.ToString();
            }


            return ConvertTo<T>(dataItem.Value);
        }

        /// <summary>
        /// The ConvertTo.
        /// </summary>
        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            // Convert.ChangeType parses strings with the current culture. It throws when the value
            // cannot become T, for example non-numeric text for int, and nothing here catches
            // that.
            return (T)Convert.ChangeType(sourceValue, typeof(T));
        }

        /// <summary>
        /// Get LPO and RPO values for meter with older firmware
        /// </summary>
        /// <param name="mvReport"></param>
        /// <param name="valueLPO"></param>
        /// <param name="valueRPO"></param>
        public void GetofflineLPORPOValues(MVReport mvReport, out float valueLPO, out float valueRPO)
        {
            //LPO values
            var valLPO1 = GetDataSetValue(mvReport, "StiffnessLPO_2") + GetDataSetValue(mvReport, "StiffnessLPO_3");
            // Each offset is the percentage by which item _0 exceeds the mean of items _2 and _3.
            // With _0 = 102, _2 = 100 and _3 = 100 the mean is 100, and the result is (102 / 100 -
            // 1) * 100 = 2. A zero _0 or a zero mean gives 0 instead of dividing by zero.
            var valueLPO1 = valLPO1 == 0 ? 0 : valLPO1 / 2;
            var valueLPO0 = GetDataSetValue(mvReport, "StiffnessLPO_0");
            valueLPO = 0;
            if (valueLPO0 != 0)
            {
                valueLPO = (float)(valueLPO1 == 0 ? 0 : (valueLPO0 / valueLPO1 - 1) * 100);
            }

            //RPO values
            var valRPO1 = GetDataSetValue(mvReport, "StiffnessRPO_2") + GetDataSetValue(mvReport, "StiffnessRPO_3");
            // Same calculation as the LPO offset, applied to the RPO items.
            var valueRPO1 = valRPO1 == 0 ? 0 : valRPO1 / 2;
            var valueRPO0 = GetDataSetValue(mvReport, "StiffnessRPO_0");
            valueRPO = 0;
            if (valueRPO0 != 0)
            {
                valueRPO = (float)(valueRPO1 == 0 ? 0 : (valueRPO0 / valueRPO1 - 1) * 100);
            }
        }

        /// <summary>
        /// SaveImage
        /// </summary>
        public string SaveImage(string filename)
        {
            string fileOutputPath = string.Empty;
            try
            {
                fileOutputPath = ProLinkPath.ApplicationStoragePath;

                // The Charts folder is deleted and recreated on every call, so only the latest
                // export remains on disk.
                if (Directory.Exists(fileOutputPath + "/Charts"))
                {
                    Directory.Delete(fileOutputPath + "/Charts", true);
                }
                Directory.CreateDirectory(fileOutputPath + "/Charts");

                fileOutputPath += "/Charts/" + filename;

                Stream stream;
                if (ProLinkSettings.TubeStiffnessConfidenceIntervals)
                {
                    stream = SfchartConfInterval.GetStream();
                }
                else
                {
                    stream = SfchartStiffness.GetStream();
                }

                var ms = new MemoryStream();
                // On iOS the chart stream is copied with CopyStream; on Android it is expected to
                // be a MemoryStream and its bytes are copied. On any other platform ms stays empty
                // and an empty file is written.
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    this.CopyStream(stream, ms);
                }
                else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    // The cast yields null for any other stream type, and the resulting exception
                    // is logged by the catch below.
                    var bytes = (stream as MemoryStream).ToArray();
                    ms = new MemoryStream(bytes);
                }

                using (FileStream fileStream = File.Open(fileOutputPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    // Position is reset because CopyStream leaves ms at its end.
                    ms.Position = 0;
                    ms.CopyTo(fileStream);
                    stream.Dispose();
                    ms.Dispose();
                }

                // The saved file is read back and returned as a base64 data URI, not as a path.
                using (FileStream fs = File.Open(fileOutputPath, FileMode.Open, FileAccess.ReadWrite))
                {
                    byte[] b = new byte[fs.Length];
                    int numBytesToRead = (int)fs.Length;
                    int numBytesRead = fs.Read(b, 0, numBytesToRead);
                    String s = Convert.ToBase64String(b);
                    fileOutputPath = string.Format("data:image/jpg;base64,{0}", s);
                }

            }
            catch (Exception ex)
            {
                // On failure the return value is whatever fileOutputPath held at that moment:
                // empty, the storage folder, or the file path.
                _Log.Error("Exception: ", ex);
            }
            return fileOutputPath;
        }
        /// <summary>
        /// Reads from the input's current position into a buffer the size of its total Length, so
        /// input must support Length. A null output still drains the input without writing
        /// anything.
        /// </summary>
        public void CopyStream(Stream input, Stream output)
        {
            Byte[] buffer = new Byte[input.Length];
            int len;
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (output != null)
                    output.Write(buffer, 0, len);
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// GetDataSetValue
        /// </summary>
        /// <param name="report"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        private float GetDataSetValue(MVReport report, string itemName)
        {

            // Returns 0 when the item is absent, when the device has no definition for it, or when
            // the localized text fails to parse, since TryParse leaves 0 on failure. The whole
            // data list is fetched on each call, and the first item with a matching name wins.
            var value = 0.0f;
            var datalist = _DBContext.GetMVDataList(report);
            var detaItem = datalist.Where(r => r.Name == itemName).FirstOrDefault();
            if (detaItem != null)
            {
                var definition = _Device.GetDataItemDefinition(itemName);

                if (definition != null)
                {
                    var parseValue = 0.0f;
                    object v = null;
                    v = LanguageNeutralConvertor.ConvertValueToSystemLocale(detaItem.Value);
                    float.TryParse(v.ToString(), out parseValue);
                    return parseValue;
                }
            }
            return value;
        }
        #endregion
    }
}
