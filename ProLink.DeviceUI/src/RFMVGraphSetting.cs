/*
 * Fills a ProEssentials Pego chart with meter verification results and writes it out as an image
 * file. The constructor stores the device info, the chart control, the verification database
 * context, the string resources and the connected device, and every later call works through these
 * references. OnlineSupport is the entry point. It first calls GraphSettings, which sizes the
 * chart to one point per report, styles four subsets, builds the titles and scales the Y axis to
 * the largest limit. It then writes each report's deviations and its limit band into those points
 * and saves the image. GetDataItemValue reads one named item of a report from the context and
 * converts it, returning -1 with a Bad status when the item is missing or empty.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using Unity;
using DataItemDefinition = ProLink.Core.DataItemDefinition;
using System.Xml.Linq;
using Application = System.Windows.Application;
using ProLink.Infrastructure;
using System.Globalization;
using NLog;
#endregion

namespace ProLink.DeviceUI
{
    /// <summary>
    /// The class keeps no chart data of its own: every value is written straight into the given
    /// control, which the caller displays and which Close disposes.
    /// </summary>
    public class RFMVGraphSetting
    {
        private readonly MVDeviceData _DeviceInfo;
        private readonly Pego mvGraph;
        /// <summary>
        /// Source of each report's stored item values through GetMVData, and of the current Report
        /// whose sensor serial number and assembly number go into the subtitle.
        /// </summary>
        private readonly RFMeterVerificationContext _dbContext;
        private readonly IResourceProvider ResourceProvider;
        /// <summary>
        /// The device is read live for the device ID and meter_verif_criteria, and is asked for
        /// data item definitions whenever a stored value is converted.
        /// </summary>
        private readonly ClientNDDADevice _Device;


        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The references are stored without checks, and GraphSettings dereferences the device
        /// info, device, context and resource provider, so each must be non-null before
        /// OnlineSupport runs.
        /// </summary>
        public RFMVGraphSetting(MVDeviceData deviceInfo, Pego pegoGraphCtrl, RFMeterVerificationContext dbContext, IResourceProvider resourceProvider, ClientNDDADevice device)
        {
            _DeviceInfo = deviceInfo;
            _dbContext = dbContext;
            mvGraph = pegoGraphCtrl;
            ResourceProvider = resourceProvider;
            _Device = device;
        }

        /// <summary>
        /// Report i becomes chart point i. The counter advances after every report, even one whose
        /// values failed, so labels and data stay aligned. Subset 0 holds the flow simulation
        /// deviation, 1 the sensor deviation, 2 the upper limit and 3 the negated lower limit.
        /// </summary>
        public void OnlineSupport(List<RFMVReport> resultCollection)
        {
            GraphSettings(resultCollection);

            int counter = 0;
            foreach (RFMVReport report in resultCollection)
            {
                StatusCode statusCode = StatusCode.Bad;
                float maxTestLimit = 0f;

                statusCode = StatusCode.Good;
                int abortCode = GetDataItemValue<int>(report, ("AbortCode"), out statusCode);

                // A failure while reading or converting any item is logged, and the rest of that
                // report's chart assignments are skipped. The point label below is still written.
                try
                {
                    float flowSimulationDeviation = GetDataItemValue<float>(report, "int_flow_sim_dev_value", out statusCode);
                    float sensDeviation = GetDataItemValue<float>(report, "coil_induct_deviation", out statusCode);
                    int testCondition = GetDataItemValue<int>(report, "meter_verif_test_cond_in", out statusCode);
                    float noFlowLimit = GetDataItemValue<float>(report, "meter_verif_no_flow_lim", out statusCode);
                    float flowingLimit = GetDataItemValue<float>(report, "meter_verif_flowing_lim", out statusCode);
                    float epLimit = GetDataItemValue<float>(report, "meter_verif_ep_lim", out statusCode);

                    //Set Y values
                    mvGraph.PeData.Y[0, counter] = flowSimulationDeviation;

                    // A NaN sensor deviation is plotted as 0. The check compares the text form of
                    // the value, which depends on the current culture's NaN symbol.
                    if (Convert.ToString(sensDeviation) == "NaN")
                    {
                        sensDeviation = 0;
                    }

                    mvGraph.PeData.Y[1, counter] = sensDeviation;

                    // maxTestLimit is reset to 0 for each report, so these steps find that one
                    // report's largest limit. Example: no-flow 4, flowing 5, EP 3 gives 5.
                    if (maxTestLimit == 0f)
                    {
                        maxTestLimit = noFlowLimit;
                    }
                    
                    if (flowingLimit > maxTestLimit)
                    {
                        maxTestLimit = flowingLimit;
                    }

                    if(flowingLimit > maxTestLimit)
                    {
                        maxTestLimit = flowingLimit;
                    }

                    if (epLimit > maxTestLimit)
                    {
                        maxTestLimit = epLimit;
                    }

                    // With a limit of 5 the axis runs from -6 to 6. This runs once per report, so
                    // the range left after the loop comes from the last report that got this far,
                    // replacing the all-report range that GraphSettings set.
                    mvGraph.PeGrid.Configure.ManualMinY = (double)((maxTestLimit * -1) - 1);
                    mvGraph.PeGrid.Configure.ManualMaxY = (double)(maxTestLimit + 1);

                    // Annotation 0 is moved to the no-flow limit for each report, so the last
                    // report's value is the one that remains, at X 0.55 (set below).
                    mvGraph.PeAnnotation.Graph.Y[0] = noFlowLimit;

                    // The test condition picks which limit forms the band: 1 is no-flow, 2 is
                    // flowing, 3 is EP. Example: condition 2 with a flowing limit of 5 writes 5
                    // and -5. Any other condition leaves subsets 2 and 3 unwritten for this point.
                    switch (testCondition)
                    { 
                        case 1:
                            mvGraph.PeData.Y[2, counter] = noFlowLimit;
                            mvGraph.PeData.Y[3, counter] = -noFlowLimit;
                            break;
                        case 2:
                            mvGraph.PeData.Y[2, counter] = flowingLimit;
                            mvGraph.PeData.Y[3, counter] = -flowingLimit;
                            break;
                        case 3:
                            mvGraph.PeData.Y[2, counter] = epLimit;
                            mvGraph.PeData.Y[3, counter] = -epLimit;
                            break;

                        default:
                            break;
                    }

                    mvGraph.PeAnnotation.Graph.X[0] = 0.55;
                }
                catch(Exception e)
                {
                    log.Error("Exception", e);
                }

                // This conversion runs outside the try block, so a report date that cannot be
                // parsed ends the whole method before the image is saved.
                DateTime reportDateTime = DateTime.SpecifyKind(Convert.ToDateTime(report.DateTime), DateTimeKind.Unspecified);
                mvGraph.PeString.PointLabels[counter] = reportDateTime.ToString();

                counter++;
            }

            // Shows the newest points first, at most 20 at a time (the PointsToGraph value from
            // GraphSettings). The image is saved only after every point is written.
            mvGraph.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.Last;
            SaveAsBMP(mvGraph);
        }

        /// <summary>
        /// This must run before any data is written, because it sets the subset and point counts
        /// that the writes in OnlineSupport index into. An empty report list gives zero points and
        /// leaves maxTestLimit at 0.
        /// </summary>
        private void GraphSettings(List<RFMVReport> reportCollection)
        {
            StatusCode statusCode = StatusCode.Good;
            //Graph data setting
            mvGraph.PeData.Subsets = 4;
            mvGraph.PeData.Points = reportCollection.Count;
            mvGraph.PeData.Precision = DataPrecision.FourDecimals;

            //Graph UI Setting
            mvGraph.PeGrid.Configure.AltFreqThreshold = 25;
            mvGraph.PeUserInterface.Scrollbar.HorzScrollPos = 1;
            mvGraph.PeData.SubsetByPoint = true;
            mvGraph.PeGrid.LineControl = GridLineControl.None;
            mvGraph.PeGrid.ForceVerticalPoints = ForceVerticalPoints.Vertical;
            mvGraph.PeConfigure.PrepareImages = false;
            mvGraph.PeConfigure.CacheBmp = true;

            //Color Setting
            mvGraph.PeColor.TableForeground = Color.Red;
            mvGraph.PeColor.QuickStyle = QuickStyle.LightInset;
            mvGraph.PeColor.BitmapGradientMode = true;
            mvGraph.PePlot.DataShadows = DataShadows.None;
            mvGraph.PeColor.Text = Color.Black;

            //legend
            mvGraph.PeFont.Label.Bold = true;
            // The legend lists subsets 0 to 2 only. The negative limit in subset 3 has no legend
            // entry and no subset label.
            mvGraph.PeLegend.SubsetsToLegend[0] = 0;
            mvGraph.PeLegend.SubsetsToLegend[1] = 1;
            mvGraph.PeLegend.SubsetsToLegend[2] = 2;
            mvGraph.PeLegend.SimpleLine = true;
            mvGraph.PeLegend.SimplePoint = true;
            mvGraph.PeUserInterface.Scrollbar.PointsToGraph = 20;

            //Enable Option
            mvGraph.PeUserInterface.Allow.Maximization = false;
            mvGraph.PeUserInterface.Allow.FocalRect = false;

            mvGraph.PePlot.PointSize = PointSize.Small;

            // Online-supported devices get hollow, unconnected markers; other devices get solid
            // markers joined by lines. In both cases subset 0 is blue squares, 1 is red triangles,
            // and 2 and 3 are matching dots forming the limit band.
            if (_DeviceInfo.IsOnlineSupported)
            {
                mvGraph.PePlot.SubsetPointTypes[1] = PointType.UpTriangle;
                mvGraph.PePlot.Methods[1] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[1] = Color.Red;

                mvGraph.PePlot.SubsetPointTypes[0] = PointType.Square;
                mvGraph.PePlot.Methods[0] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[0] = Color.Blue;

                mvGraph.PePlot.SubsetPointTypes[3] = PointType.DotSolid;
                mvGraph.PePlot.Methods[3] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[3] = Color.Orange;

                mvGraph.PePlot.SubsetPointTypes[2] = PointType.DotSolid;
                mvGraph.PePlot.Methods[2] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[2] = Color.Orange;
            }
            else
            {
                mvGraph.PePlot.SubsetPointTypes[1] = PointType.UpTriangleSolid;
                mvGraph.PePlot.Methods[1] = GraphPlottingMethods.PointsPlusLine;
                mvGraph.PePlot.SubsetColors[1] = Color.Red;

                mvGraph.PePlot.SubsetPointTypes[0] = PointType.SquareSolid;
                mvGraph.PePlot.Methods[0] = GraphPlottingMethods.PointsPlusLine;
                mvGraph.PePlot.SubsetColors[0] = Color.Blue;

                mvGraph.PePlot.SubsetPointTypes[3] = PointType.DotSolid;
                mvGraph.PePlot.Methods[3] = GraphPlottingMethods.PointsPlusLine;
                mvGraph.PePlot.SubsetColors[3] = Color.OrangeRed;

                mvGraph.PePlot.SubsetPointTypes[2] = PointType.DotSolid;
                mvGraph.PePlot.Methods[2] = GraphPlottingMethods.PointsPlusLine;
                mvGraph.PePlot.SubsetColors[2] = Color.OrangeRed;
            }
            
            mvGraph.PePlot.Allow.Ribbon = true;
            mvGraph.PeUserInterface.Allow.Zooming = AllowZooming.HorzAndVert;
            mvGraph.PeUserInterface.Allow.ZoomStyle = ZoomStyle.FramedRect;

            //Graph text setting
            mvGraph.PeString.MainTitle = ResourceProvider.GetString("RFMVGraphTitle");

            string graphSubTitle = ResourceProvider.GetString("TransModel") + ": ";
            // Device type code 70 gets a fixed model text in place of the device name.
            if (_Device.Identity.DeviceTypeCode == 70)
            {
                graphSubTitle += "5700 Configurable I/O";
            }
            else
            {
                graphSubTitle += _Device.DeviceName.Trim();
            }

            graphSubTitle += ", " + ResourceProvider.GetString("DeviceID") + ": ";
            object responseData = null;
            // The device ID is read from the device at this moment. If the read returns null, the
            // label is shown with no value after it.
            _Device.Read("700HartDevID_700", out responseData);
            if (responseData != null)
            {
                graphSubTitle += responseData.ToString().Trim();
            }

            //Base on Sensor Serial Number
            if (_dbContext.Report != null)
            {
                // The sensor part appears only when a current Report exists. Its label is added
                // even if the serial number is empty.
                graphSubTitle += ", " + ResourceProvider.GetString("SensorSerialNum") + ": ";
                if (!string.IsNullOrEmpty(_dbContext.Report.SensorSerialNumber))
                {
                    graphSubTitle += _dbContext.Report.SensorSerialNumber.Trim();
                }

                if (_DeviceInfo.IsOnlineSupported)
                {
                    //Co-Processor Assembly Number
                    long cpAssemblyNumber = GetDataItemValue<long>(_dbContext.Report, "CoreProcessorFinalAssemblyNumber", out statusCode);
                    if (StatusCode.IsGood(statusCode.Code))
                    {
                        graphSubTitle += ", " + ResourceProvider.GetString("CPSerialNumber") + ": " + cpAssemblyNumber.ToString();
                    }
                }

                mvGraph.PeString.SubTitle = graphSubTitle;
            }

            // Assigned again here so the subtitle is also set when there is no current Report.
            mvGraph.PeString.SubTitle = graphSubTitle;
            mvGraph.PeFont.MainTitle.Bold = true;
            mvGraph.PeFont.SubTitle.Bold = true;

            mvGraph.PeString.YAxisLabel = ResourceProvider.GetString("TestLimit") + " (" + ResourceProvider.GetString("DriveGainUnit") + ")";
            // The X axis is labelled as a run counter for online-supported devices and as time for
            // all others.
            if (_DeviceInfo != null && _DeviceInfo.IsOnlineSupported)
            {
                mvGraph.PeString.XAxisLabel = ResourceProvider.GetString("MVRunCounter");
            }
            else
            {
                mvGraph.PeString.XAxisLabel = ResourceProvider.GetString("Time");
            }

            mvGraph.PeString.SubsetLabels[0] = ResourceProvider.GetString("int_flow_sim_dev_value_label");
            mvGraph.PeString.SubsetLabels[1] = ResourceProvider.GetString("SensorDeviation_label");
            mvGraph.PeString.SubsetLabels[2] = ResourceProvider.GetString("TestLimit");

            statusCode = null;
            float maxTestLimit = 0f;

            float meterCritera = _Device.ReadValue<float>("meter_verif_criteria");
            int meterCriteraEnum = _Device.ReadValue<int>("meter_verif_criteria");

            //get the highest test limit of all reports
            foreach (RFMVReport report in reportCollection)
            {
                float noFlowLimit = GetDataItemValue<float>(report, "meter_verif_no_flow_lim", out statusCode);
                float flowingLimit = GetDataItemValue<float>(report, "meter_verif_flowing_lim", out statusCode);
                float epLimit = GetDataItemValue<float>(report, "meter_verif_ep_lim", out statusCode);
                
                // The first report's no-flow limit seeds the maximum, which then grows to the
                // largest of all three limits across all reports. Example: limits (4,5,3) and
                // (4,6,3) give 6, so the axis runs from -6 to 6 with no margin.
                if (maxTestLimit == 0f)
                {
                    maxTestLimit = noFlowLimit;
                }

                if (noFlowLimit > maxTestLimit)
                {
                    maxTestLimit = noFlowLimit;
                }

                if (flowingLimit > maxTestLimit)
                {
                    maxTestLimit = flowingLimit;
                }

                if (epLimit > maxTestLimit)
                {
                    maxTestLimit = epLimit;
                }
            }

            //Set Y Axis
            mvGraph.PeGrid.Configure.ManualScaleControlY = ManualScaleControl.MinMax;
            mvGraph.PeGrid.Configure.ManualMinY = maxTestLimit * -1;
            mvGraph.PeGrid.Configure.ManualMaxY = maxTestLimit;

            //---- Setup Annotations ------
            mvGraph.PeAnnotation.InFront = false;
            mvGraph.PeAnnotation.Show = true;
            mvGraph.PeFont.GraphAnnotationTextSize = 92;
            mvGraph.PeUserInterface.Menu.AnnotationControl = true;

            // A Y value of 10000 is treated by the chart as missing data.
            mvGraph.PeData.NullDataValue = 10000d;

            var nfi = new CultureInfo("en-US");

            mvGraph.PeUserInterface.Scrollbar.HorzScrollPos = 1;
            mvGraph.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.Last;

            mvGraph.PeUserInterface.Cursor.PromptTracking = false;
            mvGraph.PeUserInterface.Cursor.PromptStyle = CursorPromptStyle.None;

            mvGraph.PeUserInterface.HotSpot.Data = true;

            mvGraph.PeUserInterface.Cursor.MouseCursorControl = true;

            mvGraph.PePlot.Option.NullDataGaps = false;
        }

        /// <summary>
        /// Returns the limit chosen by the test condition of the report at the given index.
        /// Example: condition 3 with an EP limit of 2 returns 2. It returns 0 when the index is not
        /// below MVreportCount or the condition is not 1, 2 or 3. A negative index throws from the
        /// list indexer.
        /// </summary>
        public float GetTestlimit(int index, int MVreportCount, List<RFMVReport> reportCollection)
        {
            StatusCode statusCode = null;
            float testLimit = 0f;

            if (index < MVreportCount)
            {
                RFMVReport report = reportCollection[index];
                int testCondition = GetDataItemValue<int>(report, "meter_verif_test_cond_in", out statusCode);
                float noFlowLimit = GetDataItemValue<int>(report, "meter_verif_no_flow_lim", out statusCode);
                float flowingLimit = GetDataItemValue<int>(report, "meter_verif_flowing_lim", out statusCode);
                float epLimit = GetDataItemValue<int>(report, "meter_verif_ep_lim", out statusCode);

                switch (testCondition)
                {
                    case 1:
                        testLimit = noFlowLimit;
                        break;
                    case 2:
                        testLimit = flowingLimit;
                        break;
                    case 3:
                        testLimit = epLimit;
                        break;

                    default:
                        break;
                }
            }

            return testLimit;
        }

        /// <summary>
        /// Example: an item with no stored row, or an empty value, returns -1 converted to T (-1f
        /// for float) with Bad status. When the device has a definition for the item, the stored
        /// text is first run through the language-neutral native-type conversion, and the result's
        /// text is written back onto the MVData object before the final conversion.
        /// </summary>
        public T GetDataItemValue<T>(RFMVReport report, string itemName, out StatusCode statusCode) where T : IConvertible
        {
            statusCode = StatusCode.Good;

            MVData data = _dbContext.GetMVData(report, itemName);
            if (data == null || string.IsNullOrEmpty(data.Value))
            {
                statusCode = StatusCode.Bad;
                return ConvertTo<T>(-1);
            }

            DataItemDefinition definition = _Device.GetDataItemDefinition(itemName);

            if (definition != null)
            {
                object convertedValue;
                LanguageNeutralConvertor.ConvertValueToNativeType(definition.DataType, data.Value, out convertedValue);
                data.Value = convertedValue.ToString();
            }
            else
            {
                return ConvertTo<T>(data.Value);
            }

            return ConvertTo<T>(data.Value);
        }

        /// <summary>
        /// Convert.ChangeType uses the current culture. Text such as "12.5" becomes 12.5f only
        /// where '.' is the decimal separator. Values that cannot be converted throw, and callers
        /// in OnlineSupport catch that.
        /// </summary>
        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            return (T)Convert.ChangeType(sourceValue, typeof(T));
        }

        /// <summary>
        /// Draws the control at its current size and saves it as PNG despite the method name, in the
        /// application folder, where the report links it from, replacing any earlier chart.
        /// </summary>
        private void SaveAsBMP(System.Windows.Forms.Control control)
        {
            // A control with zero width or height makes the Bitmap constructor throw, so the chart
            // must already have a size when it is saved.
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            Bitmap bitmapCopy = new Bitmap(bitmap, bitmap.Width, bitmap.Height);
            bitmapCopy.Save(ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\RFMVReportChart.png");
        }

        /// <summary>
        /// Disposes the chart control that was passed in, so neither this class nor the caller may
        /// use that control afterwards.
        /// </summary>
        public void Close()
        {
            if (mvGraph != null)
                mvGraph.Dispose();
        }
    }
}
