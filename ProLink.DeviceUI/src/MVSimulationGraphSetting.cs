/*
 * Fills a ProEssentials Pego chart with stiffness results read from a connected device and saves
 * it as an image. A caller builds the class with the start page, chart control, resource provider
 * and device, then calls OnlineSupport. OnlineSupport first runs GraphSettings, which styles the
 * chart, builds the Header and SubHeader strings and draws spec-limit markers. It then writes one
 * point per previous result, rescales the Y axis and exports the chart through SaveAsBMP. Device
 * reads go through GetDataItemValue, which turns the device's string values into typed values via
 * ConvertTo, while formatReport and IsMcSupported choose between two sets of layouts, labels and
 * scale rules.
 */
using System;
using System.Drawing;
using System.Linq;

using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;

using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    using Core;

    using NLog;

    /// <summary>
    /// Holds per-graph state between GraphSettings and OnlineSupport: range is set by the first and
    /// read by the second, and graphmaxpt is read by SaveAsBMP.
    /// </summary>
    public class MVSimulationGraphSetting
    {
        /// <summary>
        /// Supplies the run counter that sizes the chart and the previous results that become its
        /// points.
        /// </summary>
        readonly MVSimulationStartPage startPage;
        readonly Pego mvGraph;
        readonly IResourceProvider ResourceProvider;
        readonly ProLink.Core.Client.ClientNDDADevice _Device;

        readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// "NewSmvReport" turns on the widened scale, band annotations and Y-axis label; the
        /// constructor replaces the setting with "OldSmvReport" when IsMcSupported is true.
        /// </summary>
        private readonly string formatReport = ProLinkSettings.ProlinkSmvReportFormat;
        private readonly bool IsMcSupported;
 

        /// <summary>
        /// Counts plotted points across every OnlineSupport call on this instance and is never
        /// reset; SaveAsBMP crops the image once it reaches 20.
        /// </summary>
        public int graphmaxpt;
        /// <summary>
        /// Half-height of the band drawn in the new report format, from the stiffness setpoint, or
        /// 5 when IsMcSupported.
        /// </summary>
        private double range;

     
        /// <summary>
        /// Subtitle pieces: each keeps its empty or earlier value unless GraphSettings finds the
        /// matching device value.
        /// </summary>
        String subtleTransmodel = string.Empty;
        String subtleTranserialno = string.Empty;
        String subtleSensmodel = string.Empty;
        String subtleSenserialno = string.Empty;
        String subtleCpserialno = string.Empty;
 

        /// <summary>
        /// Filled by GraphSettings for the caller to read; SubHeader3 is set only for a non-en-US
        /// language when a core processor serial number exists.
        /// </summary>
        public string Header = string.Empty;
        public string SubHeader1 = string.Empty;
        public string SubHeader2 = string.Empty;
        public string SubHeader3 = string.Empty;

        /// <summary>
        /// Only stores references; nothing is read from the device until OnlineSupport runs.
        /// </summary>
        public MVSimulationGraphSetting(MVSimulationStartPage startPage , Pego pegoGraphCtrl , IResourceProvider resourceProvider , ClientNDDADevice device , bool isMcSupported=false)
        {
            this.startPage = startPage;
            this.mvGraph = pegoGraphCtrl;
            this.ResourceProvider = resourceProvider;
            this._Device = device;
            this.IsMcSupported = isMcSupported;
            // The IsMcSupported layout always uses the old report format, whatever the application
            // setting says.
            if (this.IsMcSupported)
            {
               this.formatReport = "OldSmvReport";
            }
        }


        /// <summary>
        /// Builds and exports the chart. Point i takes the i-th key of the previous results, and
        /// PeData.Points was set from the run counter in GraphSettings, so the two counts are
        /// expected to agree.
        /// </summary>
        public void OnlineSupport()
        {
            // Must run first: it sets the subset count, point count, NullDataValue and the range
            // used below.
            GraphSettings();

            int i = 0;
            float maxRPO = 0; float maxLPO = 0;
            float minRPO = 0; float minLPO = 0;
            // The item names read in this loop are fixed, so each pass reads the values the device
            // holds now; the key itself is used only for the point label and, in the new format,
            // for an annotation's X position.
            foreach (var key in startPage.GetPreviousResult().Select(x=>x.Key))
            {
                    StatusCode statusCode = StatusCode.Bad;
                    // AbortCode 0 means the run completed; an unreadable AbortCode comes back as
                    // -1 and takes the else branch.
                    if(GetDataItemValue<int>("AbortCode" , out statusCode) == 0)//Success
                    {
                        try
                        {
                            float RPODegStiffPer=-1;
                            float LPODegStiffPer=-1;

                            // Both percentages stay -1 unless the RPO item can be read; the LPO
                            // read depends on the same check.
                            if (_Device.ReadValue<string>("FCFVDatalog_RPONormalizedData") != null)
                            {
                                RPODegStiffPer = GetDataItemValue<float>("FCFVDatalog_RPONormalizedData" , out statusCode);

                                LPODegStiffPer = GetDataItemValue<float>("FCFVDatalog_LPONormalizedData" , out statusCode); 
                            }


                            ////Normalized Data
                            mvGraph.PeData.Y[2, i] = LPODegStiffPer;
                            mvGraph.PeData.Y[3, i] = RPODegStiffPer;
		                    // 10000 equals PeData.NullDataValue, so subsets 0, 1, 4 and 5 are not
		                    // drawn for this point and only LPO (subset 2) and RPO (subset 3)
		                    // show.
		                    mvGraph.PeData.Y[4, i] = 10000;
                            mvGraph.PeData.Y[0, i] = 10000;
                            mvGraph.PeData.Y[1, i] = 10000;
		                    mvGraph.PeData.Y[5, i] = 10000;

                            // The extremes start at 0 and carry over between passes, so min is
                            // never above 0, max never below 0, and each pass widens the scale to
                            // cover every point so far.
                            minLPO = Math.Min(minLPO, LPODegStiffPer);
                            maxLPO = Math.Max(maxLPO, LPODegStiffPer);
                            minRPO = Math.Min(minRPO, RPODegStiffPer);
                            maxRPO = Math.Max(maxRPO, RPODegStiffPer);
                
                        } catch (Exception ex)
                        {
                            log.Error("Exception", ex);
                        }
                    }else
                    {
                        try
                        {
                             // For a run that did not complete, subsets 0 to 3 are hidden and
                             // subsets 4 and 5 are drawn at 0, which GraphSettings styles as an
                             // orange triangle and a black line.
                             mvGraph.PeData.Y[0, i] = 10000;
                             mvGraph.PeData.Y[1, i] = 10000;
                            mvGraph.PeData.Y[2, i] = 10000;
                            mvGraph.PeData.Y[3, i] = 10000;
                             mvGraph.PeData.Y[4, i] = 0;
                            mvGraph.PeData.Y[5, i] = 0;
                        }
                         catch (Exception ex)
                        {
                            log.Error("Exception", ex);
                        }
                    }

                    // The setpoint is a fraction turned into a percentage, e.g. 0.04 gives 4.
                    float setPnt = GetDataItemValue<float>("StiffnessLimitSetpoint", out statusCode);
                    setPnt = setPnt * 100;
                    // A missing setpoint reads as -1, giving -100, so it also falls back to 4.
                    if (setPnt <= 0)
                    {
                        setPnt = 4f;
                    }

                    // The bound is the largest magnitude among the extremes and the setpoint; e.g.
                    // LPO from -3.2 to 2 with setpoint 4 gives 4, and RPO up to 6.5 lifts maxval
                    // to 6.5.
                    double maxvallpo = Math.Max(Math.Max(Math.Abs(minLPO), maxLPO), setPnt);
                    double maxvalrpo = Math.Max(Math.Max(Math.Abs(minRPO), maxRPO), setPnt);
                    double maxval = Math.Max(maxvallpo, maxvalrpo);

                    double befordacimal = 1f;

                    // Padding above and below the largest value: 1 normally, 10 once values reach
                    // 50.
                    if (maxval >= 50f)
                    {
                        befordacimal = 10;
                    }

                    // With IsMcSupported, small ranges are fixed at 5 with 0.2 padding, giving
                    // -5.2 to 5.2.
                    if (IsMcSupported)
                    {
                        if (maxval <= 5d)
                        {
                            befordacimal = 0.20;
                            maxval = 5;
                        }
                    }

                   // Recomputed on every pass, so only the last pass counts. Exactly 4 gives -4.3
                   // to 4.3; otherwise e.g. maxval 6.5 gives -7.5 to 7.5, and maxval 60 gives -70
                   // to 70.
                   mvGraph.PeGrid.Configure.ManualMinY = maxval == 4 ? -4.3
					    : -maxval - befordacimal;
                   mvGraph.PeGrid.Configure.ManualMaxY = maxval == 4 ? 4.3
					    : maxval + befordacimal;


            if (formatReport == "NewSmvReport")
            {
                // Adds 2 to each side of the limits just set, e.g. -4.3 to 4.3 becomes -6.3 to
                // 6.3; since the limits are reset each pass, the 2 is not compounded.
                mvGraph.PeGrid.Configure.ManualMinY = mvGraph.PeGrid.Configure.ManualMinY - 2.0d;
                mvGraph.PeGrid.Configure.ManualMaxY = mvGraph.PeGrid.Configure.ManualMaxY + 2.0d;

                // Annotations 1 and 2 mark opposite corners of the band at plus and minus range;
                // they reuse indices that GraphSettings gave to spec-limit markers, replacing
                // them.
                mvGraph.PeAnnotation.Graph.X[1] = 0;
                mvGraph.PeAnnotation.Graph.Y[1] = range;
                mvGraph.PeAnnotation.Graph.Type[1] = 46;
                mvGraph.PeAnnotation.Graph.Color[1] = Color.FromArgb(140, 198, 84);
                mvGraph.PeAnnotation.Graph.Text[1] = "";
                mvGraph.PeAnnotation.Graph.InFront[1] = AnnotationInFront.DrawInFront;
                mvGraph.PeAnnotation.Graph.Shadow[1] = true;

                // The key must convert to an integer, and the value from the last pass is kept.
                mvGraph.PeAnnotation.Graph.X[2] = (Convert.ToInt32(key) + 1000);
                mvGraph.PeAnnotation.Graph.Y[2] = -range;
                mvGraph.PeAnnotation.Graph.Type[2] = 47;
                mvGraph.PeAnnotation.Graph.Color[2] = Color.FromArgb(140, 198, 84);
                mvGraph.PeAnnotation.Graph.Text[2] = "";
                mvGraph.PeAnnotation.Graph.InFront[2] = AnnotationInFront.DrawInFront;
                mvGraph.PeAnnotation.Graph.Shadow[2] = true;

                // Another annotation, placed at X 10 and at the default lower scale limit of -4.3,
                // and drawn in front like the other two.
                mvGraph.PeAnnotation.Graph.X[3] = 10;
                mvGraph.PeAnnotation.Graph.Y[3] = -4.3;
                mvGraph.PeAnnotation.Graph.Type[3] = 55;
                mvGraph.PeAnnotation.Graph.Color[3] = Color.FromArgb(140, 198, 84);
                mvGraph.PeAnnotation.Graph.Text[3] = "";
                mvGraph.PeAnnotation.Graph.InFront[3] = AnnotationInFront.DrawInFront;
                mvGraph.PeAnnotation.Graph.Shadow[3] = true;
                mvGraph.PeAnnotation.Graph.GradientStyle[3] = 16;
            }

                    // Labels the point with its result key; i is the data column and graphmaxpt
                    // the running total for SaveAsBMP.
                    mvGraph.PeString.PointLabels[i] = key.ToString();
                    i++;
                    graphmaxpt++;
            }
            // Initial view starts at the newest points, since the scrollbar shows 20 at a time.
            mvGraph.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.Last;

            // Exported only after all points and scale changes are applied, so the image matches
            // the final chart.
            SaveAsBMP(mvGraph);
        }

        /// <summary>
        /// Sets chart style, builds the title strings, sets a default Y scale and, unless
        /// IsMcSupported, draws the upper and lower spec-limit markers. Fields set here (Header,
        /// SubHeaders, range) are read after it returns.
        /// </summary>
        void GraphSettings()
        {
            // Six subsets: 0 to 3 are the four stiffness series shown in the legend, and 4 and 5
            // mark runs that did not complete.
            mvGraph.PeData.Subsets = 6;
            mvGraph.PeConfigure.PrepareImages = false;
            mvGraph.PeConfigure.CacheBmp = true;
            mvGraph.PeColor.TableForeground = Color.Red;
            mvGraph.PeColor.QuickStyle = QuickStyle.None;
            mvGraph.PePlot.Methods[0] = GraphPlottingMethods.Point;
            mvGraph.PePlot.Methods[1] = GraphPlottingMethods.Point;
            mvGraph.PePlot.Methods[2] = GraphPlottingMethods.Point;
            mvGraph.PePlot.Methods[3] = GraphPlottingMethods.Point;
            mvGraph.PeColor.BitmapGradientMode = true;
            mvGraph.PeColor.QuickStyle = QuickStyle.None;
            mvGraph.PePlot.DataShadows = DataShadows.None;
            mvGraph.PeColor.Text = Color.Black;
            mvGraph.PeFont.Label.Bold = true;
            mvGraph.PeColor.YAxis = Color.Black;
            mvGraph.PeColor.XAxis = Color.Black;
            // OnlineSupport writes point indices from 0 up to this count minus one.
            mvGraph.PeData.Points = startPage.GetRunCounter();
            mvGraph.PeData.Precision = DataPrecision.FourDecimals;
            mvGraph.PeGrid.Configure.AltFreqThreshold = 25;
            mvGraph.PeUserInterface.Scrollbar.HorzScrollPos = 1;
            mvGraph.PeData.SubsetByPoint = true;
            
            // Grid line control and style are set again further down, and those later values win.
            mvGraph.PeGrid.Style = GridStyle.Dash;
            mvGraph.PeGrid.LineControl = GridLineControl.Both;
            mvGraph.PeGrid.ForceVerticalPoints = ForceVerticalPoints.Horizontal;
			
			// Only the four stiffness subsets are listed for the legend, which is hidden anyway.
			mvGraph.PeLegend.SubsetsToLegend[0] = 0;
            mvGraph.PeLegend.SubsetsToLegend[1] = 1;
            mvGraph.PeLegend.SubsetsToLegend[2] = 2;
            mvGraph.PeLegend.SubsetsToLegend[3] = 3;
            mvGraph.PeLegend.SimpleLine=true;
            mvGraph.PeLegend.SimplePoint=true;
            mvGraph.PeLegend.Style = LegendStyle.OneLine;
            mvGraph.PeLegend.Show=false;
            mvGraph.PeUserInterface.Scrollbar.PointsToGraph = 20;
			
            mvGraph.PeUserInterface.Allow.Maximization = false;
            mvGraph.PeUserInterface.Allow.FocalRect = false;
            mvGraph.PePlot.PointSize = PointSize.Small;
            // The two branches swap subsets 0/1 and 2/3 so that outlet is always a blue square and
            // inlet a red triangle, matching the swapped subset labels below; subsets 4 and 5 look
            // the same in both.
            if (!IsMcSupported)
            {
                mvGraph.PePlot.SubsetPointTypes[1] = PointType.UpTriangle;
                mvGraph.PePlot.Methods[1] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[1] = Color.Red;

                mvGraph.PePlot.SubsetPointTypes[0] = PointType.Square;
                mvGraph.PePlot.Methods[0] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[0] = Color.Blue;

                mvGraph.PePlot.SubsetPointTypes[3] = PointType.UpTriangleSolid;
                mvGraph.PePlot.Methods[3] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[3] = Color.Red;

                mvGraph.PePlot.SubsetPointTypes[2] = PointType.SquareSolid;
                mvGraph.PePlot.Methods[2] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[2] = Color.Blue;

                mvGraph.PePlot.Methods[5] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetPointTypes[5] = PointType.HorizontalLine;
                mvGraph.PePlot.SubsetColors[5] = Color.Black;


                mvGraph.PePlot.SubsetPointTypes[4] = PointType.UpTriangle;
                mvGraph.PePlot.Methods[4] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[4] = Color.DarkOrange;
            }
            else
            {
                mvGraph.PePlot.SubsetPointTypes[0] = PointType.UpTriangle;
                mvGraph.PePlot.Methods[0] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[0] = Color.Red;

                mvGraph.PePlot.SubsetPointTypes[1] = PointType.Square;
                mvGraph.PePlot.Methods[1] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[1] = Color.Blue;

                mvGraph.PePlot.SubsetPointTypes[2] = PointType.UpTriangleSolid;
                mvGraph.PePlot.Methods[2] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[2] = Color.Red;

                mvGraph.PePlot.SubsetPointTypes[3] = PointType.SquareSolid;
                mvGraph.PePlot.Methods[3] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[3] = Color.Blue;

                mvGraph.PePlot.Methods[5] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetPointTypes[5] = PointType.HorizontalLine;
                mvGraph.PePlot.SubsetColors[5] = Color.Black;


                mvGraph.PePlot.SubsetPointTypes[4] = PointType.UpTriangle;
                mvGraph.PePlot.Methods[4] = GraphPlottingMethods.Point;
                mvGraph.PePlot.SubsetColors[4] = Color.DarkOrange;
            }

            mvGraph.PeGrid.LineControl = GridLineControl.None;
            mvGraph.PeGrid.Style = GridStyle.OnePixel;

            mvGraph.PePlot.Allow.Ribbon = true;
            mvGraph.PeUserInterface.Allow.Zooming = AllowZooming.HorzAndVert;
            mvGraph.PeUserInterface.Allow.ZoomStyle = ZoomStyle.FilledRect;

            mvGraph.PeString.MainTitle = string.Empty;
            // The main title stays empty on the chart; the caller gets the title through Header
            // instead.
            Header = ResourceProvider.GetString("MVGraphTitle");
            mvGraph.PeUserInterface.Menu.ShowLegend = MenuControl.Hide;
            
            string Message = ResourceProvider.GetString("TransModel") + ": ";
            // Known device type codes map to fixed model names; any other code falls back to the
            // device's own name.
            switch (_Device.Identity.DeviceTypeCode)
            {
                case 70:
                    Message = Message + ResourceProvider.GetString("Gen5Meter");
                    break;
                case 72:
                    Message = Message + ResourceProvider.GetString("5700Ethernet");
                    break;
                case 73:
                    Message = Message + ResourceProvider.GetString("5700Fieldbus");
                    break;
                case 71:
                    Message = Message + ResourceProvider.GetString("5700IS");
                    break;
                case 74:
                    Message = Message + ResourceProvider.GetString("5700Profibus");
                    break;
                case 78:
                    Message = Message + ResourceProvider.GetString("1600Ethernet");
                    break;
                case 76:
                    Message = Message + ResourceProvider.GetString("4700Device");
                    break;
                case 79:
                    Message = Message + ResourceProvider.GetString("1600CDevice");
                    break;
                default:
                    Message = Message + _Device.DeviceName.Trim();
                    break;
            }
            // Keeps the "TransModel: name" text for the subtitle; Message goes on to collect all
            // fields in one line.
            subtleTransmodel = Message;

            Message = Message + ", " + ResourceProvider.GetString("TranSerialNum") + ": ";
            // Devices of type code 50 keep their serial number under an _Int32 item name.
            var temptransserialno = (_Device.Identity.DeviceTypeCode == 50 ? _Device.ReadValue<string>("FinalAssemblyNumber_Int32") : _Device.ReadValue<string>("FinalAssemblyNumber")) ;
            if (temptransserialno != null)
            {
                Message = Message + temptransserialno.ToString().Trim();
                subtleTranserialno = " " + ResourceProvider.GetString("TranSerialNum") + ": " + temptransserialno.ToString().Trim();
            }

            string SensorType = _Device.ReadValue<string>("SensorType_Str16");
            Message = Message + ", " + ResourceProvider.GetString("SensorModel") + ": ";
            // When any sensor type is reported, the sensor model shown is the
            // Simulation_Connection text, not the type value.
            if (!string.IsNullOrEmpty(SensorType))
            {
                Message = Message + ResourceProvider.GetString("Simulation_Connection").Trim();
                subtleSensmodel = " " + ResourceProvider.GetString("SensorModel") + ": " + ResourceProvider.GetString("Simulation_Connection").Trim();
            }

            Message = Message + ", " + ResourceProvider.GetString("SensorSerialNum") + ": ";

            // Type code 50 again uses a differently named item, here _UINT32.
            string tempsensorserialno = _Device.Identity.DeviceTypeCode == 50 ? _Device.ReadValue<string>("SensorSerialNumber_UINT32") : _Device.ReadValue<string>("SensorSerialNumber") ; 
            if (!string.IsNullOrEmpty(tempsensorserialno))
            {
                Message = Message + tempsensorserialno.Trim();
                subtleSenserialno = " " + ResourceProvider.GetString("SensorSerialNum") + ": " + tempsensorserialno.Trim();
            }
            StatusCode statusCode;
            // Core processor serial is shown only for devices without the Is8XX feature, and only
            // when the read status is good.
            if (!_Device.IsFeatureEnabled("Is8XX") && _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber") != null)
            {
                UInt32 tempcorprocfinalass = GetDataItemValue<UInt32>("CoreProcessorFinalAssemblyNumber", out statusCode);
                if (StatusCode.IsGood(statusCode.Code))
                {
                    Message = Message + ", " + ResourceProvider.GetString("CPSerialNumber") + ": ";
                    Message = Message + tempcorprocfinalass.ToString();
                    subtleCpserialno = ResourceProvider.GetString("CPSerialNumber") + ": " + tempcorprocfinalass.ToString();
                }
            }

            mvGraph.PeString.SubTitle = string.Empty;
            // Without a core processor serial, only two subtitle lines are filled; an empty piece
            // still leaves its ", " separator.
            if(string.IsNullOrWhiteSpace(subtleCpserialno))
            {
                string temp1 = subtleTransmodel + ", " + subtleTranserialno;
                string temp2 = subtleSensmodel + ", " + subtleSenserialno;
                   
                SubHeader1 = temp1;
                SubHeader2 = temp2;
          
            }
            else
            {
               // In English the core processor serial joins the second line; in other languages it
               // gets its own third line.
               if (ProLinkSettings.Language == "en-US")
               {
                     string temp1 = subtleTransmodel + ", " + subtleTranserialno + ", " ;
                     string temp2 = subtleSensmodel + ", " + subtleSenserialno + ", " + subtleCpserialno;
                     
                      SubHeader1 = temp1;
                      SubHeader2 = temp2;
                }
                else
                {
                    string temp1 = subtleTransmodel + ", " + subtleTranserialno ;
                    string temp2 = subtleSensmodel + ", " + subtleSenserialno ;
                    string temp3 = subtleCpserialno;

                    SubHeader1 = temp1 ;
                    SubHeader2 = temp2 ;
                    SubHeader3 = temp3 ;             
                }
            }
            mvGraph.PeFont.SizeMultiSubTitleCntl = Convert.ToSingle(1.1f); 
            mvGraph.PeFont.MainTitle.Bold = true;
            mvGraph.PeFont.SubTitle.Bold = true;
            // The new report format takes precedence over IsMcSupported for the Y-axis label.
            if (formatReport == "NewSmvReport")
            {
				mvGraph.PeString.YAxisLabel = ResourceProvider.GetString("AcceptanceBand");
				mvGraph.PeFont.SizeAxisLabelCntl =  Convert.ToSingle(1.1f);
                 
            }
            else if (IsMcSupported)
            {
                mvGraph.PeString.YAxisLabel = ResourceProvider.GetString("ChangeInTubeStiffness") + " (" + ResourceProvider.GetString("DriveGainUnit") + ")";
            }
            else
            {
                mvGraph.PeString.YAxisLabel = ResourceProvider.GetString("Uncertainity") + " (" + ResourceProvider.GetString("DriveGainUnit") + ")";
            }

            if (IsMcSupported)
            {
                mvGraph.PeString.XAxisLabel = ResourceProvider.GetString("RunCounter");
            }
            else
            {
                mvGraph.PeString.XAxisLabel = ResourceProvider.GetString("MVRunCounter");
            }
            

            // Labels follow the same subset swap as the point styles above, so LPO in subset 2 is
            // labelled outlet without IsMcSupported and inlet with it.
            if (IsMcSupported)
            {
                 mvGraph.PeString.SubsetLabels[0] = ResourceProvider.GetString("DeviceInitiatedInletStiffness") + "                                    ";
                 mvGraph.PeString.SubsetLabels[1] = ResourceProvider.GetString("DeviceInitiatedOutletStiffness");
                  mvGraph.PeString.SubsetLabels[2] = ResourceProvider.GetString("ProLinkInitiatedInletStiffness") + "                             ";
                 mvGraph.PeString.SubsetLabels[3] = ResourceProvider.GetString("ProLinkInitiatedOutletStiffness");
            }
            else
            {
                 mvGraph.PeString.SubsetLabels[0] = ResourceProvider.GetString("DeviceInitiatedOutletStiffness") + "                                    ";
                 mvGraph.PeString.SubsetLabels[1] = ResourceProvider.GetString("DeviceInitiatedInletStiffness");
                  mvGraph.PeString.SubsetLabels[2] = ResourceProvider.GetString("ProLinkInitiatedOutletStiffness") + "                             ";
                 mvGraph.PeString.SubsetLabels[3] = ResourceProvider.GetString("ProLinkInitiatedInletStiffness");
            }
            
            // These extremes are still zero here, so maxval and range come out equal to the
            // setpoint percentage, e.g. setpoint 0.05 gives 5.
            float minLPO = 0; float maxLPO = 0;
            float minRPO = 0; float maxRPO = 0;
            double maxval = 0d;
            // With no runs, maxval stays 0 and range keeps its earlier value.
            if (startPage.GetRunCounter() > 0)
            {
                    StatusCode statusCode1 = StatusCode.Bad;
                    float setPnt = GetDataItemValue<float>("StiffnessLimitSetpoint", out statusCode1);
                    setPnt = setPnt * 100;
                    if (setPnt <= 0)
                    {
                        setPnt = 4f;
                    }

                    double maxvallpo = Math.Max(Math.Max(Math.Abs(maxRPO), minLPO), setPnt);
                    double maxvalrpo = Math.Max(Math.Max(Math.Abs(minRPO), maxLPO), setPnt);
                    maxval = Math.Max(maxvallpo, maxvalrpo);
                    range = maxval;
            }
            // With IsMcSupported, the band and scale are fixed at 5 whatever the setpoint is.
            if (IsMcSupported)
            {
                 maxval = 5;
                 range = 5;
            }            
            
            
            // Default scale of -4.3 to 4.3, which OnlineSupport replaces once it has data.
            mvGraph.PeGrid.Configure.ManualScaleControlY = ManualScaleControl.MinMax;
           mvGraph.PeGrid.Configure.ManualMinY = -4.3;
            mvGraph.PeGrid.Configure.ManualMaxY = 4.3;


           mvGraph.PeAnnotation.InFront = false;
            mvGraph.PeAnnotation.Show = true;
           mvGraph.PeFont.GraphAnnotationTextSize = 92;
            mvGraph.PeUserInterface.Menu.AnnotationControl = true;

            // Any value of 10000 written by OnlineSupport is treated as missing and not plotted.
            mvGraph.PeData.NullDataValue = 10000;

            // Spec-limit markers: upper markers use indices from 1 upward and lower ones from
            // 10001 upward, so they stay apart while the upper count is below 10000.
            if(!IsMcSupported)
            {
                // Text labels for the limits sit 0.40 outside the limit lines, near the left edge.
                mvGraph.PeAnnotation.Graph.X[0] = 0.55;
                mvGraph.PeAnnotation.Graph.Y[0] = maxval + 0.40;
                mvGraph.PeAnnotation.Graph.Type[0] = 90;
                mvGraph.PeAnnotation.Graph.Color[0] = Color.FromArgb(198, 0, 0);
                mvGraph.PeAnnotation.Graph.Text[0] = ResourceProvider.GetString("UpperSpecLimit");
                int j = 0;
                int k = 10000;

                mvGraph.PeAnnotation.Graph.X[k] = 0.55;
                mvGraph.PeAnnotation.Graph.Y[k] = -maxval - 0.40;
                mvGraph.PeAnnotation.Graph.Type[k] = 90;
                mvGraph.PeAnnotation.Graph.Color[k] = Color.FromArgb(198, 0, 0);
                mvGraph.PeAnnotation.Graph.Text[k] = ResourceProvider.GetString("LowerSpecLimit");

                // Runs Points + 1 times, one more than the number of points, so markers reach just
                // past the last point.
                for (int i = 0; i < mvGraph.PeData.Points + 1; i++)
                {
                    // Ten steps per point when there are fewer than 10 points, five (step 2)
                    // otherwise; e.g. 5 points give 6 × 10 = 60 markers per limit, and 12 points
                    // give 13 × 5 = 65.
                    for (int m = 0; m < 10; m += (mvGraph.PeData.Points >= 10) ? 2 : 1)
                    {
                        j = j + 1;
                        // Builds the X position as text, e.g. i 3 and m 4 give "3.4".
                        string temp = i.ToString() + "." + m.ToString();
                        float mySingle = 0;
                        try
                        {
                            var x = LanguageNeutralConvertor.ConvertValueToSystemLocale(temp);
                            // The text is turned into the system locale's number form before
                            // TryParse, which uses the current culture; a failed parse leaves
                            // mySingle at 0.
                            float.TryParse(x.ToString(), out mySingle);
                        }
                        catch (Exception ex)
                        {
                            log.Error("Error: GraphSettings()" , ex);
                        }

                        // Upper marker at plus maxval; the lower twin at the same X uses the next
                        // index from k.
                        mvGraph.PeAnnotation.Graph.X[j] = mySingle;
                        mvGraph.PeAnnotation.Graph.Y[j] = maxval ;
                        mvGraph.PeAnnotation.Graph.Type[j] = 72;
                        mvGraph.PeAnnotation.Graph.Color[j] = Color.FromArgb(198, 0, 0);
                        mvGraph.PeAnnotation.Graph.Text[j] = string.Empty;

                        k = k + 1;
                        mvGraph.PeAnnotation.Graph.X[k] = mySingle;
                        mvGraph.PeAnnotation.Graph.Y[k] = -maxval;
                        mvGraph.PeAnnotation.Graph.Type[k] = 72;
                        mvGraph.PeAnnotation.Graph.Color[k] = Color.FromArgb(198, 0, 0);
                        mvGraph.PeAnnotation.Graph.Text[k] = string.Empty;
                    }
                }
            }
            
            
            mvGraph.PeUserInterface.Cursor.PromptTracking = true;
            mvGraph.PeUserInterface.Cursor.PromptLocation = CursorPromptLocation.ToolTip;
            mvGraph.PeUserInterface.Cursor.PromptStyle = CursorPromptStyle.YValue;
            mvGraph.PeUserInterface.HotSpot.Data = true;
            mvGraph.PeUserInterface.Cursor.MouseCursorControl = true;
            
            // Hidden (null) values do not break the plot into gaps.
            mvGraph.PePlot.Option.NullDataGaps = false;
            // The new format shows one Y axis for all subsets.
            if (formatReport == "NewSmvReport")
            {
                mvGraph.PeGrid.Option.ShowYAxis = ShowAxis.AllSubset;
                mvGraph.PeColor.YAxis = Color.Black;
            }
        }

        /// <summary>
        /// Reads an item as a string and converts it to T. Null or empty gives status Bad and -1 as
        /// T; for an unsigned T such as UInt32 that conversion throws OverflowException. Otherwise
        /// the status stays Good.
        /// </summary>
        public T GetDataItemValue<T>(
            string itemName,
            out StatusCode statusCode)
            where T : IConvertible
        {
            statusCode = StatusCode.Good;
            string tempValue = _Device.ReadValue<string>(itemName);

            if (tempValue == null || string.IsNullOrEmpty(tempValue))
            {
                statusCode = StatusCode.Bad;
                return ConvertTo<T>(-1);
            }

            // When the item has a definition, the value is first parsed as its native data type
            // and then turned back into text for the final conversion.
            ProLink.Core.DataItemDefinition dataItemDefenition = this._Device.GetDataItemDefinition(itemName);
            if (dataItemDefenition != null)
            {
                object boxOutput;
                LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDefenition.DataType, tempValue, out boxOutput);
                tempValue = boxOutput.ToString();
            }
            else
            {
                return ConvertTo<T>(tempValue);
            }

            return ConvertTo<T>(tempValue);
        }

        /// <summary>
        /// Uses Convert.ChangeType with the current culture, so text that does not fit T throws
        /// FormatException, InvalidCastException or OverflowException.
        /// </summary>
        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            return (T)Convert.ChangeType(sourceValue, typeof(T));
        }
 
        /// <summary>
        /// Renders the control into a bitmap of its own size and saves it.
        /// </summary>
        private void SaveAsBMP(System.Windows.Forms.Control control)
        {
             
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            // At 20 or more points, the same count that PointsToGraph shows at once, the drawing
            // area is 16 pixels shorter than the bitmap.
            if (graphmaxpt >= 20)
            {              
                control.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height-16));
            }
            else
            {
                control.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }
            // The rendered image is copied into a second bitmap of the same size, and that copy is
            // saved.
            Bitmap newbitmap = new Bitmap(bitmap, bitmap.Width, bitmap.Height);
            // Written to the application folder, where the stiffness graph reads it, overwriting any
            // earlier chart image.
            newbitmap.Save(ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\" + "MVReportChartSub.png");
        }
        /// <summary>
        /// Disposes the chart control, so the graph cannot be used again after this call.
        /// </summary>
        public void Close()
        {
            if (mvGraph != null)
                mvGraph.Dispose();
        }
    }
}
