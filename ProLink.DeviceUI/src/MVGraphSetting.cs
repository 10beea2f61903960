/*
 * Builds a meter-verification stiffness chart on a ProEssentials Pego control from stored MV
 * reports and saves a picture of it. OnlineSupport and OfflineDevice are the entry points. Each
 * first calls GraphSettings, which sets up six subsets, the axis and subset labels, the localized
 * header strings, the band range and the spec-limit markers for the report count. Each then fills
 * one chart point per report from that report's MVData items and ends with SaveAsBMP. Stored item
 * text is read through GetDataValueAsLocaleFormat, GetDataItemValue and GetDataSetValue, using the
 * device's data-item definitions. The chart, the range field, the header strings and the
 * graphmaxpt counter are instance state shared across these calls; Close disposes the chart.
 */
using Gigasoft.ProEssentials.Enums;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DispatcherHelper = ProLink.Controls.DispatcherHelper;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Class includes all the MV Graph logic.
    /// </summary>
    public class MVGraphSetting
    {
        #region Private Members
        /// <summary>
        /// Logger for MVGraphSetting.cs
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The SMV report format.
        /// </summary>
        private readonly string formatReport = ProLinkSettings.ProlinkSmvReportFormat;

        /// <summary>
        /// Transmodel, tranSeria, SensorModel, Sensor Serial info
        /// </summary>
        private string subtleTransmodel = string.Empty;
        /// <summary>
        /// Each of these fields stays empty until GraphSettings finds its value, and GraphSettings
        /// joins them into SubHeader1 to SubHeader3. Because they are instance fields, a value
        /// found on an earlier call is kept when a later call finds nothing.
        /// </summary>
        private string subtleTranserialno = string.Empty;
        private string subtleSensmodel = string.Empty;
        private string subtleSenserialno = string.Empty;
        private string subtleCpserialno = string.Empty;

        /// <summary>
        /// Header
        /// </summary>
        public string Header = string.Empty;

        /// <summary>
        /// The sub header1.
        /// </summary>
        public string SubHeader1 = string.Empty;

        /// <summary>
        /// The sub header2.
        /// </summary>
        public string SubHeader2 = string.Empty;

        /// <summary>
        /// The sub header3.
        /// </summary>
        public string SubHeader3 = string.Empty;

        /// <summary>
        /// The mv Data
        /// </summary>
        private readonly MVDeviceData _DeviceInfo;

        /// <summary>
        /// The mv graph for chart
        /// </summary>
        private readonly Gigasoft.ProEssentials.Pego mvGraph;

        /// <summary>
        /// The device list
        /// </summary>
        private readonly MeterVerificationContext _dbContext;

        /// <summary>
        /// Supplies every localized string used for titles, axis labels, subset labels and
        /// annotation text, looked up by key.
        /// </summary>
        private readonly IResourceProvider ResourceProvider;

        /// <summary>
        /// Device used for data-item definitions (which decide whether stored text is converted),
        /// the device type code, live reads of the final assembly number and sensor type, and the
        /// Gen5/FRP flags that choose how a missing test state is recovered.
        /// </summary>
        private readonly ClientNDDADevice _Device;

        /// <summary>
        /// When true, the report format is forced to "OldSmvReport", the band range is fixed at 5,
        /// the spec-limit markers are skipped, OnlineSupport ignores the stored stiffness setpoint,
        /// and different axis and subset labels are used.
        /// </summary>
        private readonly bool IsMcSupported;

        #endregion Private Members

        /// <summary>
        /// The point grap max
        /// </summary>
        public int graphmaxpt;

        /// <summary>
        /// The range.
        /// </summary>
        private double range;

        /// <summary>
        /// Initializes a new instance of the <see cref="MVGraphSetting" /> class.
        /// </summary>
        /// <param name="deviceInfo">The device.</param>
        /// <param name="pegoGraphCtrl">The mv graph.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="resourceProvider">The resource provider.</param>
        /// <param name="device">The device.</param>
        /// <param name="isMcSupported">flag is drivegain is mass flow?</param>
        public MVGraphSetting(MVDeviceData deviceInfo, Gigasoft.ProEssentials.Pego pegoGraphCtrl, MeterVerificationContext dbContext, IResourceProvider resourceProvider, ClientNDDADevice device, bool isMcSupported = false)
        {
            // Arguments are stored as given, with no null checks. The chart control is disposed
            // later by Close.
            this._DeviceInfo = deviceInfo;
            this._dbContext = dbContext;
            this.mvGraph = pegoGraphCtrl;
            ResourceProvider = resourceProvider;
            _Device = device;
            IsMcSupported = isMcSupported;
            // Overriding the configured format here means that no "NewSmvReport" branch runs on an
            // instance created with isMcSupported set.
            if (IsMcSupported)
            {
                formatReport = "OldSmvReport";
            }
        }

        #region Chart Drawing Methods

        /// <summary>
        /// Drawing chart for online support devices and load the chart control ui with all the required
        /// setting
        /// </summary>
        /// <param name="resultCollection">The result list for MV Report</param>

        public void OnlineSupport(List<MVReport> resultCollection)
        {
            ////Settings for online supported data

            // call the graph settings for online supported device
            GraphSettings(resultCollection);

            // Index of the chart point for the current report. GraphSettings sets PeData.Points to
            // the collection count, so indexes run from 0 to Count - 1.
            int iSub = 0;

            // Local variable used to find the maximum stiffness
            float maxLPOStiffness = 0; float maxLPOPredefinedStiffness = 0; float maxRPOPredefinedStiffness = 0; float maxPredefinedStiffness = 0; float lpoOrRpoStiffness = 0;

            // Unlike OfflineDevice, this method does not sort the reports, so points appear in the
            // order the caller passes them.
            foreach (MVReport reportItem in resultCollection)
            {
                DispatcherHelper.DoEvents();

                // Get the MV data for selected report
                List<MVData> mvData = _dbContext.GetMVDataList(reportItem);

                // The status codes from these reads are not checked. A missing item comes back as
                // -1 instead.
                StatusCode statusCode = StatusCode.Bad;
                int abortCode = GetDataValueAsLocaleFormat<int>(mvData, "AbortCode", out statusCode);
                int mvTestStatus = GetDataValueAsLocaleFormat<int>(mvData, "StateAtAbort", out statusCode);
                int deviceTypeCode = GetDataValueAsLocaleFormat<int>(mvData, "DeviceTypeCode", out statusCode);

                // -1 is the value GetDataValueAsLocaleFormat returns when StateAtAbort is absent.
                // The state is then recovered from other items, depending on the device family.
                if (mvTestStatus == -1)
                {
                    if (!_Device.IsGen5Device && !_Device.IsFRPDevice)
                    {
                        // Takes bits 4 to 6 of the status word. For example, a status of 0x35
                        // gives (0x35 >> 4) & 7 = 3. A status of 0x85 gives 8 & 7 = 0, which the
                        // next line maps to 16.
                        mvTestStatus = (GetDataValueAsLocaleFormat<int>(mvData, "FCFVDatalog_Status", out statusCode) >> 4) & 7;
                        mvTestStatus = mvTestStatus == 0 ? 16 : mvTestStatus;
                    }
                    else
                    {
                        mvTestStatus = GetDataValueAsLocaleFormat<int>(mvData, "AbortStatus", out statusCode);
                    }
                }

                // A state of 15 on device type code 75 is treated the same as state 16, so such
                // runs are plotted as completed runs.
                mvTestStatus = mvTestStatus == 15 && deviceTypeCode == 75 ? 16 : mvTestStatus;

                // Only runs with abort code 0 and state 16 get stiffness values. A missing abort
                // code reads as -1 and sends the run to the else branch.
                if (abortCode == 0 && mvTestStatus == 16)
                {
                    try
                    {
                        float RPONormalizedData = -1;
                        float LPONormalizedData = -1;
                        // When the datalog value is absent, both LPO and RPO are computed from the
                        // raw coil stiffness items instead of being read.
                        if (_dbContext.GetMVData(mvData, "FCFVDatalog_RPONormalizedData") == null)
                        {
                            GetofflineLPO_RPO_Values(mvData, out LPONormalizedData, out RPONormalizedData);
                        }
                        else
                        {
                            RPONormalizedData = GetDataValueAsLocaleFormat<float>(mvData, "FCFVDatalog_RPONormalizedData", out statusCode);
                            LPONormalizedData = GetDataValueAsLocaleFormat<float>(mvData, "FCFVDatalog_LPONormalizedData", out statusCode);
                        }
                        // graph plotting for predefined 2
                        if (reportItem.SourceType == 2)
                        {
                            // Reports with source type 2 go into subsets 0 and 1, with RPO in
                            // subset 0. Every other subset gets 10000, which equals the
                            // NullDataValue set in GraphSettings.
                            mvGraph.PeData.Y[0, iSub] = RPONormalizedData;
                            mvGraph.PeData.Y[1, iSub] = LPONormalizedData;
                            mvGraph.PeData.Y[2, iSub] = 10000;
                            mvGraph.PeData.Y[3, iSub] = 10000;
                            mvGraph.PeData.Y[4, iSub] = 10000;
                            mvGraph.PeData.Y[5, iSub] = 10000;
                        }
                        else
                        {
                            // Reports of any other source type go into subsets 2 and 3, with RPO
                            // in subset 2. The unused subsets get the null value 10000.
                            mvGraph.PeData.Y[2, iSub] = RPONormalizedData;
                            mvGraph.PeData.Y[3, iSub] = LPONormalizedData;
                            mvGraph.PeData.Y[4, iSub] = 10000;
                            mvGraph.PeData.Y[0, iSub] = 10000;
                            mvGraph.PeData.Y[1, iSub] = 10000;
                            mvGraph.PeData.Y[5, iSub] = 10000;
                        }

                        // These four running values start at 0 and feed the band calculation.
                        // maxPredefinedStiffness and maxRPOPredefinedStiffness keep the lowest LPO
                        // and RPO seen so far, while maxLPOPredefinedStiffness and maxLPOStiffness
                        // keep the highest LPO and RPO.
                        maxPredefinedStiffness = Math.Min(maxPredefinedStiffness, LPONormalizedData);
                        maxLPOPredefinedStiffness = Math.Max(maxLPOPredefinedStiffness, LPONormalizedData);
                        maxRPOPredefinedStiffness = Math.Min(maxRPOPredefinedStiffness, RPONormalizedData);
                        maxLPOStiffness = Math.Max(maxLPOStiffness, RPONormalizedData);
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged and the loop goes on. The point keeps whatever Y
                        // values the chart already held, and its label and counter are still set
                        // below.
                        log.Error<Exception>("Exception", ex);
                    }
                }
                else
                {
                    try
                    {
                        // For a run that is not plotted, subsets 0 to 3 get the null value.
                        // Subsets 4 and 5 get 0 instead.
                        mvGraph.PeData.Y[0, iSub] = 10000;
                        mvGraph.PeData.Y[1, iSub] = 10000;
                        mvGraph.PeData.Y[2, iSub] = 10000;
                        mvGraph.PeData.Y[3, iSub] = 10000;
                        mvGraph.PeData.Y[4, iSub] = 0;
                        mvGraph.PeData.Y[5, iSub] = 0;
                    }
                    catch (Exception ex)
                    {
                        log.Error<Exception>("Exception", ex);
                    }
                }

                // The setpoint is stored as a fraction and is scaled by 100, so 0.04 becomes 4.
                // With MC support the read is skipped, the value stays 0, and the next check turns
                // it into 4.
                if (!IsMcSupported)
                {
                    lpoOrRpoStiffness = GetDataValueAsLocaleFormat<float>(mvData, "StiffnessLimitSetpoint", out statusCode);
                    lpoOrRpoStiffness = lpoOrRpoStiffness * 100;
                }
                // A missing setpoint reads as -1, which scales to -100. This check, like a zero
                // setpoint, replaces it with 4.
                if (lpoOrRpoStiffness <= 0)
                {
                    lpoOrRpoStiffness = 4;
                }

                // Each side's band is the largest of the absolute lowest value, the highest value
                // and the setpoint, and the final band is the larger of the two sides. For
                // example, with a lowest LPO of -6.2, a highest LPO of 3 and a setpoint of 4, the
                // LPO side is 6.2. The band is recomputed on every pass, so the last report's
                // values decide the axis.
                double bandlimitsysnchk = Math.Max(Math.Max(Math.Abs(maxPredefinedStiffness), maxLPOPredefinedStiffness), lpoOrRpoStiffness);
                double bandlimitoflpo = Math.Max(Math.Max(Math.Abs(maxRPOPredefinedStiffness), maxLPOStiffness), lpoOrRpoStiffness);
                double bandlimitsysnchkfinal = Math.Max(bandlimitsysnchk, bandlimitoflpo);

                // Padding added beyond the band. It is 10 once the band reaches 50 and 1 below
                // that. For example, a band of 60 gives an axis of -70 to 70.
                double UncertainityValue = 1;
                if (bandlimitsysnchkfinal >= 50)
                    UncertainityValue = 10;
                else
                    UncertainityValue = 1;

                // For MC-supported devices, any band of 5 or less is clamped to 5 with 0.2
                // padding, giving an axis of -5.2 to 5.2. Because the band is then 5, the 4.3 case
                // below never applies to these devices.
                if (IsMcSupported && bandlimitsysnchkfinal <= 5)
                {
                    UncertainityValue = 0.2;
                    bandlimitsysnchkfinal = 5;
                }

                // Remove breakpoint
                this.mvGraph.PeGrid.Configure.ManualMinY = bandlimitsysnchkfinal == 4 ? (-4.3) : ((-bandlimitsysnchkfinal) - UncertainityValue);
                // A band of exactly 4 (the default setpoint) gives a fixed axis of -4.3 to 4.3.
                // Any other band gives ±(band + padding); for example, a band of 6.2 with padding
                // 1 gives -7.2 to 7.2.
                this.mvGraph.PeGrid.Configure.ManualMaxY = bandlimitsysnchkfinal == 4 ? 4.3 : (bandlimitsysnchkfinal + UncertainityValue);
                // The "NewSmvReport" format widens the axis by 2 on each side and draws
                // annotations 1 to 3, which overwrite the marker annotations GraphSettings placed
                // at those indexes. This runs on every pass, so the values from the last report
                // remain.
                if (formatReport == "NewSmvReport")
                {
                this.mvGraph.PeGrid.Configure.ManualMinY = this.mvGraph.PeGrid.Configure.ManualMinY - 2;
                this.mvGraph.PeGrid.Configure.ManualMaxY = this.mvGraph.PeGrid.Configure.ManualMaxY + 2;

                // Annotation 1 sits at x 0 at the positive band value "range" that GraphSettings
                // computed.
                this.mvGraph.PeAnnotation.Graph.X[1] = 0;
                this.mvGraph.PeAnnotation.Graph.Y[1] = range;
                this.mvGraph.PeAnnotation.Graph.Type[1] = 46; // Arrow Open to Right
                this.mvGraph.PeAnnotation.Graph.Color[1] = Color.FromArgb(140, 198, 84);
                this.mvGraph.PeAnnotation.Graph.Text[1] = "";
                this.mvGraph.PeAnnotation.Graph.InFront[1] = AnnotationInFront.InFront;
                this.mvGraph.PeAnnotation.Graph.Shadow[1] = true;

                // done for green region as per the customer request
                this.mvGraph.PeAnnotation.Graph.X[2] = Convert.ToInt32(reportItem.RunNumber) + 1000;
                // Annotation 2 sits at the negative band value. Its x position is the current
                // report's run number plus 1000, so the last report processed decides it.
                this.mvGraph.PeAnnotation.Graph.Y[2] = -range;
                this.mvGraph.PeAnnotation.Graph.Type[2] = 47;
                this.mvGraph.PeAnnotation.Graph.Color[2] = Color.FromArgb(140, 198, 84);
                this.mvGraph.PeAnnotation.Graph.Text[2] = "";
                this.mvGraph.PeAnnotation.Graph.InFront[2] = AnnotationInFront.InFront;
                this.mvGraph.PeAnnotation.Graph.Shadow[2] = true;

                // Annotation 3 is placed at x 10, y -4.3, whatever the band is.
                this.mvGraph.PeAnnotation.Graph.X[3] = 10;
                this.mvGraph.PeAnnotation.Graph.Y[3] = -(4.3);
                this.mvGraph.PeAnnotation.Graph.Type[3] = 55; // Gradient Box
                this.mvGraph.PeAnnotation.Graph.Color[3] = Color.FromArgb(140, 198, 84);
                this.mvGraph.PeAnnotation.Graph.Text[3] = "";
                this.mvGraph.PeAnnotation.Graph.InFront[3] = AnnotationInFront.InFront;
                this.mvGraph.PeAnnotation.Graph.Shadow[3] = true;
                this.mvGraph.PeAnnotation.Graph.GradientStyle[3] = 16;
                }

                // Labels the x position with the run number. graphmaxpt counts points for
                // SaveAsBMP; nothing shown here resets it between calls.
                this.mvGraph.PeString.PointLabels[iSub] = reportItem.RunNumber.ToString();
                iSub++;
                graphmaxpt++;
            }
            // Initial scrolling is set to the last points. GraphSettings limits the view to 20
            // points at a time.
            this.mvGraph.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.Last;

            // The image is taken only after every point and the axis range have been set.
            SaveAsBMP(mvGraph);

        }

        /// <summary>
        /// Computes normalized stiffness for each pickoff as the percentage difference between coil
        /// 0 and the average of coils 2 and 3. For example, StiffnessLPO_0 = 1.02, StiffnessLPO_2 =
        /// 1.0 and StiffnessLPO_3 = 1.0 give an average of 1.0 and (1.02 / 1.0 - 1) * 100 = 2.
        /// Missing items read as 0 through GetDataSetValue.
        /// </summary>
        public void GetofflineLPO_RPO_Values(List<MVData> mvDataList, out float valueLPO, out float valueRPO)
        {
            float LPO_Coil_2 = GetDataSetValue(mvDataList, "StiffnessLPO_2") + GetDataSetValue(mvDataList, "StiffnessLPO_3");
            // A zero sum keeps the average at 0, and the guard below then yields 0 instead of
            // dividing by zero.
            float averageLPOCoil = LPO_Coil_2 == 0 ? 0 : LPO_Coil_2 / 2;
            valueLPO = 0.0f;
            float LPO_Coil_1 = GetDataSetValue(mvDataList, "StiffnessLPO_0");
            // When coil 0 is 0 or missing, the output stays 0.0.
            if (LPO_Coil_1 != 0)
            {
                valueLPO = (float)(averageLPOCoil == 0 ? 0 : (LPO_Coil_1 / averageLPOCoil - 1) * 100);
            }

            float RPO_Coil_2 = GetDataSetValue(mvDataList, "StiffnessRPO_2") + GetDataSetValue(mvDataList, "StiffnessRPO_3");
            float averageRPOCoil = RPO_Coil_2 == 0 ? 0 : RPO_Coil_2 / 2;
            valueRPO = 0.0f;
            float RPO_Coil_1 = GetDataSetValue(mvDataList, "StiffnessRPO_0");
            if (RPO_Coil_1 != 0)
            {
                valueRPO = (float)(averageRPOCoil == 0 ? 0 : (RPO_Coil_1 / averageRPOCoil - 1) * 100);
            }
        }
        /// <summary>
        /// Drawing chart for offline supported devices and load the chart control ui with all the
        /// required setting
        /// </summary>
        /// <param name="reportCollection">The result list</param>
        public void OfflineDevice(List<MVReport> reportCollection)
        {
            // The second OrderBy re-sorts the whole list by run number. LINQ ordering is stable,
            // so reports with the same run number stay in date order. A run number that is not an
            // integer makes Convert.ToInt32 throw.
            List<MVReport> resultCollection = new List<MVReport>();
            ////sorted the result based on run number
            resultCollection = reportCollection
                    .OrderBy(Date => Date.DateTime)
                    .OrderBy(Run => Convert.ToInt32(Run.RunNumber)).ToList();

            ////Settings for offline support
            GraphSettings(resultCollection);

            // Point index into the chart, matching PeData.Points set from the sorted count in
            // GraphSettings.
            int iSub = 0;

            // Local variable used to find the maximum stiffness
            float maxLPOStiffness = 0;
            // As in OnlineSupport, these extremes start at 0, so the band is never narrower than
            // the absolute values recorded here.
            float maxRPOStiffness = 0;
            float maxLPOPredefinedStiffness = 0;
            float maxRPOPredefinedStiffness = 0;
            // Keeps the last report's run number after the loop, for annotation 2.
            string runNumber = string.Empty;
            float lpoOrRpoStiffness = 0;

            foreach (MVReport reportItem in resultCollection)
            {
                DispatcherHelper.DoEvents();

                // Get the MV data for selected report
                List<MVData> mvData = _dbContext.GetMVDataList(reportItem);

                StatusCode statusCode;
                float RpoValue = 0.0f;
                float LpoValue = 0.0f;

                // These checks look only at whether an item named StiffnessLPO_2 or StiffnessRPO_2
                // exists, not at its value.
                bool LPOCoilValue = this.IsDataSetValuefound(mvData, "StiffnessLPO_2");
                bool RPOCoilValue = this.IsDataSetValuefound(mvData, "StiffnessRPO_2");

                // With neither coil item present, the stored datalog values are used. A missing
                // datalog item reads as -1 through GetDataValueAsLocaleFormat.
                if (!LPOCoilValue && !RPOCoilValue)
                {
                    RpoValue = GetDataValueAsLocaleFormat<float>(mvData, "FCFVDatalog_RPONormalizedData", out statusCode);
                    LpoValue = GetDataValueAsLocaleFormat<float>(mvData, "FCFVDatalog_LPONormalizedData", out statusCode);
                }
                else
                {
                    // Same percentage formula as GetofflineLPO_RPO_Values. For example,
                    // StiffnessRPO_0 = 0.97 against an average of 1.0 gives -3.
                    float LPO_Coil_2 = GetDataSetValue(mvData, "StiffnessLPO_2") + GetDataSetValue(mvData, "StiffnessLPO_3");
                    float averageLPOCoil = LPO_Coil_2 == 0 ? 0 : LPO_Coil_2 / 2;
                    LpoValue = 0.0f;
                    float LPO_Coil_1 = GetDataSetValue(mvData, "StiffnessLPO_0");
                    if (LPO_Coil_1 != 0)
                    {
                        LpoValue = (float)(averageLPOCoil == 0 ? 0 : (LPO_Coil_1 / averageLPOCoil - 1) * 100);
                    }

                    float RPO_Coil_2 = GetDataSetValue(mvData, "StiffnessRPO_2") + GetDataSetValue(mvData, "StiffnessRPO_3");
                    float averageRPOCoil = RPO_Coil_2 == 0 ? 0 : RPO_Coil_2 / 2;
                    RpoValue = 0.0f;
                    float RPO_Coil_1 = GetDataSetValue(mvData, "StiffnessRPO_0");
                    if (RPO_Coil_1 != 0)
                    {
                        RpoValue = (float)(averageRPOCoil == 0 ? 0 : (RPO_Coil_1 / averageRPOCoil - 1) * 100);
                    }
                }

                // Here LPO goes to subset 0 and RPO to subset 1, the reverse of OnlineSupport. The
                // branch below writes both again and fills the other subsets.
                this.mvGraph.PeData.Y[0, iSub] = LpoValue;
                this.mvGraph.PeData.Y[1, iSub] = RpoValue;

                // Source type 2 uses subsets 0 and 1, and other sources use 2 and 3. Unused
                // subsets get 10000, the chart's null value.
                if (reportItem.SourceType == 2)
                {
                    this.mvGraph.PeData.Y[0, iSub] = LpoValue;
                    this.mvGraph.PeData.Y[1, iSub] = RpoValue;
                    this.mvGraph.PeData.Y[2, iSub] = 10000;
                    this.mvGraph.PeData.Y[3, iSub] = 10000;
                    this.mvGraph.PeData.Y[4, iSub] = 10000;
                    this.mvGraph.PeData.Y[5, iSub] = 10000;
                }
                else
                {
                    this.mvGraph.PeData.Y[2, iSub] = LpoValue;
                    this.mvGraph.PeData.Y[3, iSub] = RpoValue;
                    this.mvGraph.PeData.Y[4, iSub] = 10000;
                    this.mvGraph.PeData.Y[0, iSub] = 10000;
                    this.mvGraph.PeData.Y[1, iSub] = 10000;
                    this.mvGraph.PeData.Y[5, iSub] = 10000;
                }

                // maxLPOStiffness and maxRPOPredefinedStiffness hold the lowest LPO and RPO
                // values, while the other two hold the highest. All four start at 0.
                maxLPOStiffness = Math.Min(maxLPOStiffness, LpoValue);
                maxLPOPredefinedStiffness = Math.Max(maxLPOPredefinedStiffness, LpoValue);
                maxRPOPredefinedStiffness = Math.Min(maxRPOPredefinedStiffness, RpoValue);
                maxRPOStiffness = Math.Max(maxRPOStiffness, RpoValue);
                // The x label is the run number, and graphmaxpt counts points for the 20-point
                // check in SaveAsBMP.
                this.mvGraph.PeString.PointLabels[iSub] = reportItem.RunNumber.ToString();
                runNumber = reportItem.RunNumber.ToString();

                iSub++;
                graphmaxpt++;

                // Predefined value
                lpoOrRpoStiffness = GetDataValueAsLocaleFormat<float>(mvData, "StiffnessLimitSetpoint", out statusCode);
                // Scaled by 100, so 0.04 becomes 4. It is read for every report, but only the last
                // report's value reaches the band calculation after the loop.
                lpoOrRpoStiffness = lpoOrRpoStiffness * 100;
                // A missing setpoint (-1, scaled to -100) or a zero setpoint falls back to 4.
                if (lpoOrRpoStiffness <= 0)
                {
                    lpoOrRpoStiffness = 4;
                }
            }

            // Find the band limit
            double maximum_Band = Math.Max(Math.Max(Math.Abs(maxLPOStiffness), maxLPOPredefinedStiffness), lpoOrRpoStiffness);
            // The band is the largest of the absolute lowest value, the highest value and the
            // setpoint for each pickoff, taking the larger side. For example, an LPO range of -2
            // to 5 with setpoint 4 gives 5.
            double minimumBand = Math.Max(Math.Max(Math.Abs(maxRPOPredefinedStiffness), maxRPOStiffness), lpoOrRpoStiffness);
            double bandLimit = Math.Max(maximum_Band, minimumBand);

            // Remove breakpoint
            this.mvGraph.PeGrid.Configure.ManualMinY = bandLimit == 4 ? (-4.3) : (-bandLimit) - 1;
            // Unlike OnlineSupport, padding here is a fixed 1, so a band of 5 gives an axis of -6
            // to 6. A band of exactly 4 gives -4.3 to 4.3.
            this.mvGraph.PeGrid.Configure.ManualMaxY = bandLimit == 4 ? 4.3 : bandLimit + 1;


            // The "NewSmvReport" format widens the axis by 2 on each side and adds annotations 1
            // to 3, which take the place of the markers GraphSettings put at those indexes.
            if (formatReport == "NewSmvReport")
            {
            this.mvGraph.PeGrid.Configure.ManualMinY = this.mvGraph.PeGrid.Configure.ManualMinY - 2;
            this.mvGraph.PeGrid.Configure.ManualMaxY = this.mvGraph.PeGrid.Configure.ManualMaxY + 2;

            this.mvGraph.PeAnnotation.Graph.X[1] = 0;
            this.mvGraph.PeAnnotation.Graph.Y[1] = range;
            this.mvGraph.PeAnnotation.Graph.Type[1] = 46; // Arrow Open to Right
            this.mvGraph.PeAnnotation.Graph.Color[1] = Color.FromArgb(140, 198, 84);
            this.mvGraph.PeAnnotation.Graph.Text[1] = "";
            this.mvGraph.PeAnnotation.Graph.InFront[1] = AnnotationInFront.InFront;
            this.mvGraph.PeAnnotation.Graph.Shadow[1] = true;

            // done for green region as per the customer request
            this.mvGraph.PeAnnotation.Graph.X[2] = Convert.ToInt32(runNumber) + 1000;
            // Annotation 2 sits at the negative band value. Its x position on the previous line is
            // the last sorted report's run number plus 1000.
            this.mvGraph.PeAnnotation.Graph.Y[2] = -range;
            this.mvGraph.PeAnnotation.Graph.Type[2] = 47;
            this.mvGraph.PeAnnotation.Graph.Color[2] = Color.FromArgb(140, 198, 84);
            this.mvGraph.PeAnnotation.Graph.Text[2] = "";
            this.mvGraph.PeAnnotation.Graph.InFront[2] = AnnotationInFront.InFront;
            this.mvGraph.PeAnnotation.Graph.Shadow[2] = true;

            // Annotation 3 is placed at a fixed position of x 10, y -4.3.
            this.mvGraph.PeAnnotation.Graph.X[3] = 10;
            this.mvGraph.PeAnnotation.Graph.Y[3] = -(4.3);
            this.mvGraph.PeAnnotation.Graph.Type[3] = 55; // Gradient Box
            this.mvGraph.PeAnnotation.Graph.Color[3] = Color.FromArgb(140, 198, 84);
            this.mvGraph.PeAnnotation.Graph.Text[3] = "";
            this.mvGraph.PeAnnotation.Graph.InFront[3] = AnnotationInFront.InFront;
            this.mvGraph.PeAnnotation.Graph.Shadow[3] = true;
            this.mvGraph.PeAnnotation.Graph.GradientStyle[3] = 16;
            }
            // Initial scrolling is set to the last points.
            this.mvGraph.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.Last;
            // The image is written after the axis and annotations are final.
            SaveAsBMP(mvGraph);
        }
        /// <summary>
        /// Graph settings for both online and offline support devices
        /// </summary>
        /// <param name="reportCollection"></param>
        private void GraphSettings(List<MVReport> reportCollection)
        {
            // Must run before any Y values are written: it fixes six subsets and, further down,
            // sets PeData.Points to the report count that the callers' loops index into.
            this.mvGraph.PeData.Subsets = 6;
            this.mvGraph.PeConfigure.PrepareImages = false;
            this.mvGraph.PeConfigure.CacheBmp = true;
            this.mvGraph.PeColor.TableForeground = Color.Red;
            this.mvGraph.PeColor.QuickStyle = QuickStyle.LightInset;
            this.mvGraph.PePlot.Methods[0] = GraphPlottingMethods.Point;
            this.mvGraph.PePlot.Methods[1] = GraphPlottingMethods.Point;
            // Plot methods and legend entries for subsets 2 and 3 are set here only for
            // online-supported devices.
            if (this._DeviceInfo.IsOnlineSupported)
            {
                this.mvGraph.PePlot.Methods[2] = GraphPlottingMethods.Point;
                this.mvGraph.PePlot.Methods[3] = GraphPlottingMethods.Point;
            }
            this.mvGraph.PeColor.BitmapGradientMode = true;
            this.mvGraph.PeColor.QuickStyle = QuickStyle.LightInset;
            this.mvGraph.PePlot.DataShadows = DataShadows.None;
            this.mvGraph.PeColor.Text = Color.Black;
            this.mvGraph.PeFont.Label.Bold = true;
            this.mvGraph.PeColor.YAxis = Color.Black;
            this.mvGraph.PeColor.XAxis = Color.Black;
            // Sets one point per report. The callers' loops write exactly this many points.
            this.mvGraph.PeData.Points = reportCollection.Count;
            this.mvGraph.PeData.Precision = DataPrecision.FourDecimals;

            this.mvGraph.PeGrid.Configure.AltFreqThreshold = 25;
            this.mvGraph.PeUserInterface.Scrollbar.HorzScrollPos = 1;
            // Set to true, as required before the callers fill PeData.Y by subset and point.
            this.mvGraph.PeData.SubsetByPoint = true;
            this.mvGraph.PeGrid.Style = GridStyle.Dash;
            this.mvGraph.PeGrid.LineControl = GridLineControl.Both;
            this.mvGraph.PeGrid.ForceVerticalPoints = ForceVerticalPoints.Horz;

            // Advanced Legend reporting
            this.mvGraph.PeLegend.SubsetsToLegend[0] = 0;
            // The legend entries are configured, but the legend itself is hidden further down.
            this.mvGraph.PeLegend.SubsetsToLegend[1] = 1;
            if (this._DeviceInfo.IsOnlineSupported)
            {
                this.mvGraph.PeLegend.SubsetsToLegend[2] = 2;
                this.mvGraph.PeLegend.SubsetsToLegend[3] = 3;
            }

            this.mvGraph.PeLegend.SimpleLine = true;
            this.mvGraph.PeLegend.SimplePoint = true;
            this.mvGraph.PeLegend.Style = LegendStyle.OneLineTopOfAxis;
            // The legend is not shown on the chart, so the subset labels set below only show
            // through the chart's own interface.
            this.mvGraph.PeLegend.Show = false;

            // Point visible in graph
            this.mvGraph.PeUserInterface.Scrollbar.PointsToGraph = 20;
            // PointsToGraph, set just above, limits the visible window to 20 points. SaveAsBMP
            // uses the same count of 20 to decide how much of the control to draw.
            this.mvGraph.PeUserInterface.Allow.Maximization = false;

            // Whether show the complete graph or focused graph, Here we choose a portion of graph as focused which will display full size to user
            this.mvGraph.PeUserInterface.Allow.FocalRect = false;
            this.mvGraph.PePlot.PointSize = PointSize.Small;

            // predefined drive gain stiffness subset settings
            this.mvGraph.PePlot.SubsetPointTypes[1] = PointType.UpTriangle;
            // Subsets 0 and 1 are outlined squares and triangles, and subsets 2 and 3 below are
            // the solid versions in the same colors, so points from the two source groups can be
            // told apart.
            this.mvGraph.PePlot.Methods[1] = GraphPlottingMethods.Point;
            this.mvGraph.PePlot.SubsetColors[1] = Color.Red;

            this.mvGraph.PePlot.SubsetPointTypes[0] = PointType.Square;
            this.mvGraph.PePlot.Methods[0] = GraphPlottingMethods.Point;
            this.mvGraph.PePlot.SubsetColors[0] = Color.Blue;

            // predefined drive gain stiffness subset settings
            this.mvGraph.PePlot.SubsetPointTypes[3] = PointType.UpTriangleSolid;
            this.mvGraph.PePlot.Methods[3] = GraphPlottingMethods.Point;
            this.mvGraph.PePlot.SubsetColors[3] = Color.Red;

            this.mvGraph.PePlot.SubsetPointTypes[2] = PointType.SquareSolid;
            this.mvGraph.PePlot.Methods[2] = GraphPlottingMethods.Point;
            this.mvGraph.PePlot.SubsetColors[2] = Color.Blue;

            // Band limit subset settings
            this.mvGraph.PePlot.Methods[5] = GraphPlottingMethods.Point;
            // Subsets 4 and 5 keep their own styles. OnlineSupport writes 0 to both for runs it
            // does not plot.
            this.mvGraph.PePlot.SubsetPointTypes[5] = PointType.PlusLeftBar;
            this.mvGraph.PePlot.SubsetColors[5] = Color.Black;

            // RPO & LPO subset settings
            this.mvGraph.PePlot.SubsetPointTypes[4] = PointType.UpTriangle;
            this.mvGraph.PePlot.Methods[4] = GraphPlottingMethods.Point;
            this.mvGraph.PePlot.SubsetColors[4] = Color.DarkOrange;

            // Grid, it accepts empty grid here
            this.mvGraph.PeGrid.LineControl = GridLineControl.None;
            // Grid lines are turned off here, which overrides the dashed grid setting made earlier
            // in this method.
            this.mvGraph.PeGrid.Style = GridStyle.OnePixel;
            this.mvGraph.PePlot.Allow.Ribbon = true;
            this.mvGraph.PeUserInterface.Allow.Zooming = AllowZooming.HorzAndVert;
            this.mvGraph.PeUserInterface.Allow.ZoomStyle = ZoomStyle.Ro2Not;
            this.mvGraph.PeString.MainTitle = string.Empty;

            // Header is a public field. The caller reads it together with SubHeader1 to
            // SubHeader3; the chart's own main title is left empty.
            this.Header = this.ResourceProvider.GetString("MVGraphTitle");


            this.mvGraph.PeUserInterface.Menu.ShowLegend = MenuControl.Hide;
            string TransModel = this.ResourceProvider.GetString("TransModel") + ": ";
            // Known device type codes select a localized transmitter model name by resource key.
            // Any other code falls back to the trimmed device name.
            switch (_Device.Identity.DeviceTypeCode)
            {
                case 70:
                    TransModel +=  this.ResourceProvider.GetString("Gen5Meter");
                    break;
                case 72:
                    TransModel +=  this.ResourceProvider.GetString("5700Ethernet");
                    break;
                case 73:
                    TransModel +=  this.ResourceProvider.GetString("5700Fieldbus");
                    break;
                case 71:
                    TransModel +=  this.ResourceProvider.GetString("5700IS");
                    break;
                case 74:
                    TransModel +=  this.ResourceProvider.GetString("5700Profibus");
                    break;
                case 78:
                    TransModel +=  this.ResourceProvider.GetString("1600Ethernet");
                    break;
                case 76:
                    TransModel +=  this.ResourceProvider.GetString("4700Device");
                    break;
                case 79:
                    TransModel +=  this.ResourceProvider.GetString("1600CDevice");
                    break;
                default:
                    TransModel +=_Device.DeviceName.Trim();
                    break;
            }
            // Only the model part is kept for the subheaders. The TransModel string keeps growing
            // below.
            this.subtleTransmodel = TransModel;

            TransModel = TransModel +", " + this.ResourceProvider.GetString("TranSerialNum") + ": ";
            object finalassemblyData = null;
            // When the read returns null, subtleTranserialno keeps its previous value, which is
            // empty on a first call.
            this._Device.Read("FinalAssemblyNumber", out finalassemblyData);
            if (finalassemblyData != null)
            {
                TransModel += finalassemblyData.ToString().Trim();
                this.subtleTranserialno = " " + this.ResourceProvider.GetString("TranSerialNum") + ": " + finalassemblyData.ToString().Trim();
            }
            // Sensor type is read live from the device, unlike the sensor serial number below,
            // which comes from the database report.
            string sensortype = this._Device.ReadValue<string>("SensorType_Str16");
            TransModel = TransModel + ", " + this.ResourceProvider.GetString("SensorModel") + ": ";
            if (!string.IsNullOrEmpty(sensortype))
            {
                TransModel += sensortype.ToString().Trim();
                this.subtleSensmodel = " " + this.ResourceProvider.GetString("SensorModel") + ": " + sensortype.ToString().Trim();
            }


            // Without a current database report, no subheaders are assigned and the subtitle font
            // size is left unchanged.
            if (this._dbContext.Report != null)
            {
                TransModel = TransModel + ", " + this.ResourceProvider.GetString("SensorSerialNum") + ": ";
                if (!string.IsNullOrEmpty(this._dbContext.Report.SensorSerialNumber))
                {
                    TransModel += this._dbContext.Report.SensorSerialNumber.Trim();
                    this.subtleSenserialno = " " + this.ResourceProvider.GetString("SensorSerialNum") + ": " + this._dbContext.Report.SensorSerialNumber.Trim();
                }

                // The core processor number is added only for online-supported devices without the
                // "Is8XX" feature, and only when the report holds that item.
                if (this._DeviceInfo.IsOnlineSupported && !_Device.IsFeatureEnabled("Is8XX") && _dbContext.GetMVData(_dbContext.Report, "CoreProcessorFinalAssemblyNumber") != null)
                {
                    StatusCode finalAssemblyNumberCode;
                    // The value is read as uint, and the Good status from the read decides whether
                    // it is shown.
                    uint CoreProcessorFinalAssemblyNumber = GetDataValueAsLocaleFormat<uint>(_dbContext.GetMVDataList(_dbContext.Report), "CoreProcessorFinalAssemblyNumber", out finalAssemblyNumberCode);

                    if (StatusCode.IsGood(finalAssemblyNumberCode.Code))
                    {
                        TransModel = TransModel + ", " + this.ResourceProvider.GetString("CPSerialNumber") +": ";
                        TransModel += CoreProcessorFinalAssemblyNumber.ToString();
                        this.subtleCpserialno = this.ResourceProvider.GetString("CPSerialNumber") + ": " + CoreProcessorFinalAssemblyNumber.ToString();
                    }
                }

                // The chart subtitle is cleared because the subheaders are exposed through public
                // fields instead.
                this.mvGraph.PeString.SubTitle = string.Empty;
                if (string.IsNullOrWhiteSpace(this.subtleCpserialno))
                {
                    string t1 = this.subtleTransmodel + ", " + this.subtleTranserialno;
                    string t2 = this.subtleSensmodel + ", " + this.subtleSenserialno;
                    this.SubHeader1 = t1;
                    this.SubHeader2 = t2;
                }
                else if (ProLinkSettings.Language == "en-US")
                {
                    string t1 = this.subtleTransmodel + ", " + this.subtleTranserialno + ", ";
                    string t2 = this.subtleSensmodel + ", " + this.subtleSenserialno + ", " + this.subtleCpserialno;
                    this.SubHeader1 = t1;
                    this.SubHeader2 = t2;
                }
                else
                {
                    string t1 = this.subtleTransmodel + ", " + this.subtleTranserialno;
                    string t2 = this.subtleSensmodel + ", " + this.subtleSenserialno;
                    string t3 = this.subtleCpserialno;
                    this.SubHeader1 = t1;
                    this.SubHeader2 = t2;
                    this.SubHeader3 = t3;
                }

                // Math.Round(1 * 1.1, 1) is 1.1, so the multi-line subtitle font is enlarged by a
                // factor of 1.1.
                this.mvGraph.PeFont.SizeMultiSubTitleCntl = (float)(Math.Round(1 * 1.1, 1));
            }

            this.mvGraph.PeFont.MainTitle.Bold = true;
            this.mvGraph.PeFont.SubTitle.Bold = true;
            // The "NewSmvReport" format takes priority for the y label. Since MC support forces
            // "OldSmvReport", the MC label applies only on the else path.
            if (formatReport == "NewSmvReport")
            {
               this.mvGraph.PeString.YAxisLabel = this.ResourceProvider.GetString("AcceptanceBand");
               this.mvGraph.PeFont.SizeAxisLabelCntl = (float)(Math.Round(1 * 1.1, 1));
            }
            else if (IsMcSupported)
            {
                this.mvGraph.PeString.YAxisLabel = this.ResourceProvider.GetString("ChangeInTubeStiffness") + " (" + this.ResourceProvider.GetString("DriveGainUnit") + ")";
            }
            else
            {
                this.mvGraph.PeString.YAxisLabel = this.ResourceProvider.GetString("Uncertainity") + " (" + this.ResourceProvider.GetString("DriveGainUnit") + ")";
            }

            // The x label depends on online support and MC support. The null check here does not
            // protect the earlier uses of _DeviceInfo in this method.
            if (this._DeviceInfo != null && this._DeviceInfo.IsOnlineSupported)
            {
                if (IsMcSupported)
                    this.mvGraph.PeString.XAxisLabel = this.ResourceProvider.GetString("RunCounter");
                else
                    this.mvGraph.PeString.XAxisLabel = this.ResourceProvider.GetString("MVRunCounter");
            }
            else
            {
                this.mvGraph.PeString.XAxisLabel = this.ResourceProvider.GetString("MeterVeriCounter");
            }

            // The MC and non-MC mappings swap the Inlet and Outlet keys between subsets 0 and 1
            // and between 2 and 3. The trailing spaces pad the label text as part of the string
            // itself.
            if (IsMcSupported)
            {
                this.mvGraph.PeString.SubsetLabels[0] = this.ResourceProvider.GetString("DeviceInitiatedInletStiffness") + "                                    ";
                this.mvGraph.PeString.SubsetLabels[1] = this.ResourceProvider.GetString("DeviceInitiatedOutletStiffness");
                this.mvGraph.PeString.SubsetLabels[2] = this.ResourceProvider.GetString("ProLinkInitiatedInletStiffness") + "                             ";
                this.mvGraph.PeString.SubsetLabels[3] = this.ResourceProvider.GetString("ProLinkInitiatedOutletStiffness");
            }
            else
            {
                this.mvGraph.PeString.SubsetLabels[0] = this.ResourceProvider.GetString("DeviceInitiatedOutletStiffness") + "                                    ";
                this.mvGraph.PeString.SubsetLabels[1] = this.ResourceProvider.GetString("DeviceInitiatedInletStiffness");
                if (this._DeviceInfo.IsOnlineSupported)
                {
                    this.mvGraph.PeString.SubsetLabels[2] = this.ResourceProvider.GetString("ProLinkInitiatedOutletStiffness") + "                             ";
                    this.mvGraph.PeString.SubsetLabels[3] = this.ResourceProvider.GetString("ProLinkInitiatedInletStiffness");
                }
            }

            ////Finding the Uncertanity value for y axix.
            ////Uncertanity value is the maximum stiffness plus some append value
            ////Local variable used to find the maximum stiffness
            float maxLPOStiffness = 0;
            // These four values stay at 0 in this method, so the band below comes out equal to the
            // scaled setpoint. For example, a setpoint of 0.04 gives a range of 4.
            float maxRPOStiffness = 0;
            float maxLPOPredefinedStiffness = 0;
            float maxRPOPredefinedStiffness = 0;
            double bandLimitMax = 0;
            // With no reports, range keeps its previous value, which is 0 on a new instance, and
            // the markers are placed at 0.
            int graphPoints = reportCollection.Count;
            if (graphPoints > 0)
            {
                // Only the last report in the list supplies the setpoint, read directly from the
                // database through GetDataItemValue.
                MVReport reportItem = reportCollection[graphPoints - 1];
                StatusCode statusCode = StatusCode.Bad;
                // A missing or empty item returns -1, which scales to -100 and falls back to 4
                // below.
                float lpoOrRpoStiffness = GetDataItemValue<float>(reportItem, "StiffnessLimitSetpoint", out statusCode);
                lpoOrRpoStiffness = lpoOrRpoStiffness * 100;
                if (lpoOrRpoStiffness <= 0)
                {
                    lpoOrRpoStiffness = 4;
                }

                // Find the band limit
                double maximum_Band = Math.Max(Math.Max(Math.Abs(maxLPOStiffness), maxRPOStiffness), lpoOrRpoStiffness);
                double minimumBand = Math.Max(Math.Max(Math.Abs(maxLPOPredefinedStiffness), maxRPOPredefinedStiffness), lpoOrRpoStiffness);
                bandLimitMax = Math.Max(maximum_Band, minimumBand);
                range = bandLimitMax;
            }

            // MC-supported devices always get a band and range of 5, whatever the setpoint.
            if (IsMcSupported)
            {
                bandLimitMax = 5;
                range = 5;
            }

            // Fixes the y axis to manual limits. The ±4.3 set here is a starting value that
            // OnlineSupport and OfflineDevice replace after filling the points.
            this.mvGraph.PeGrid.Configure.ManualScaleControlY = ManualScaleControl.MinMax;
            this.mvGraph.PeGrid.Configure.ManualMinY = -(4.3);
            this.mvGraph.PeGrid.Configure.ManualMaxY = 4.3;

            this.mvGraph.PeAnnotation.InFront = false; // We didn't set this graph as "InFront", that makes Annotations appears at background of graph
            this.mvGraph.PeAnnotation.Show = true; // Show Annotation

            this.mvGraph.PeFont.GraphAnnotationTextSize = 92;
            this.mvGraph.PeUserInterface.Menu.AnnotationControl = true;
            // Y values equal to 10000 are treated as null, which is why the callers write 10000
            // into subsets that have no value for a run.
            this.mvGraph.PeData.NullDataValue = 10000;

            new CultureInfo("en-US");

            // The spec-limit labels and dashed band markers are drawn only for non-MC devices.
            if (!IsMcSupported)
            {
                // Annotation 0 is the upper label, placed 0.4 above the band near x 0.55.
                this.mvGraph.PeAnnotation.Graph.X[0] = 0.55;
                this.mvGraph.PeAnnotation.Graph.Y[0] = bandLimitMax + 0.4;
                this.mvGraph.PeAnnotation.Graph.Type[0] = 90; // arrow label to left
                this.mvGraph.PeAnnotation.Graph.Color[0] = Color.FromArgb(198, 0, 0);
                this.mvGraph.PeAnnotation.Graph.Text[0] = this.ResourceProvider.GetString("UpperSpecLimit");

                // iAno is incremented before each use, so the upper markers occupy annotation
                // indexes 1 and up.
                int iAno = 0;

                // Draw band limit markers (-VE)
                int iAno1 = 10000;

                // Index 10000 holds the lower label, 0.4 below the negative band. iAno1 is
                // incremented before each use, so the lower markers start at 10001.
                this.mvGraph.PeAnnotation.Graph.X[iAno1] = 0.55;
                this.mvGraph.PeAnnotation.Graph.Y[iAno1] = -bandLimitMax - 0.4;
                this.mvGraph.PeAnnotation.Graph.Type[iAno1] = 90; // arrow label to left
                this.mvGraph.PeAnnotation.Graph.Color[iAno1] = Color.FromArgb(198, 0, 0);
                this.mvGraph.PeAnnotation.Graph.Text[iAno1] = this.ResourceProvider.GetString("LowerSpecLimit");

                // Markers are placed from x 0 up to one past the last point. With 3 points the
                // step is 0.1, giving 40 markers per side at 0.0 to 3.9. With 12 points the step
                // is 0.2, giving 13 × 5 = 65 markers at 0.0 to 12.8.
                for (int graphPoint = 0; graphPoint < this.mvGraph.PeData.Points + 1; graphPoint++)
                {
                    for (int firstIteration = 0; firstIteration < 10;)
                    {
                        iAno++;
                        // The value is built as text with a '.' and converted to the system locale
                        // before parsing, so cultures that use a decimal comma still get, for
                        // example, 2.4.
                        string catVal = graphPoint.ToString() + "." + firstIteration.ToString();
                        float pointVal = 0;
                        try
                        {
                            // If parsing fails, pointVal stays 0 and the marker is drawn at x 0.
                            float.TryParse(LanguageNeutralConvertor.ConvertValueToSystemLocale(catVal).ToString(), out pointVal);
                        }
                        catch (Exception ex)
                        {
                            log.Error<Exception>("Error: GraphSettings()", ex);
                        }

                        // Each step draws a matching pair: one marker at the positive band value
                        // and one at the negative.
                        this.mvGraph.PeAnnotation.Graph.X[iAno] = pointVal;
                        this.mvGraph.PeAnnotation.Graph.Y[iAno] = bandLimitMax;
                        this.mvGraph.PeAnnotation.Graph.Type[iAno] = 72;
                        this.mvGraph.PeAnnotation.Graph.Color[iAno] = Color.FromArgb(198, 0, 0);
                        this.mvGraph.PeAnnotation.Graph.Text[iAno] = string.Empty;

                        iAno1++;
                        this.mvGraph.PeAnnotation.Graph.X[iAno1] = pointVal;
                        this.mvGraph.PeAnnotation.Graph.Y[iAno1] = -bandLimitMax;
                        this.mvGraph.PeAnnotation.Graph.Type[iAno1] = 72;
                        this.mvGraph.PeAnnotation.Graph.Color[iAno1] = Color.FromArgb(198, 0, 0);
                        this.mvGraph.PeAnnotation.Graph.Text[iAno1] = string.Empty;

                        // With 10 or more points, the markers are spaced every 0.2 instead of 0.1,
                        // which halves their count.
                        if (this.mvGraph.PeData.Points >= 10)
                        {
                            firstIteration += 2;
                        }
                        else
                        {
                            firstIteration += 1;
                        }
                    }
                }
            }

            // Cursor tracking shows the y value at the upper-left outer edge of the chart.
            this.mvGraph.PeUserInterface.Cursor.PromptTracking = true;
            this.mvGraph.PeUserInterface.Cursor.PromptLocation = CursorPromptLocation.UpleftOuterEdge;
            this.mvGraph.PeUserInterface.Cursor.PromptStyle = CursorPromptStyle.YValue;
            this.mvGraph.PeUserInterface.HotSpot.Data = true;
            this.mvGraph.PeUserInterface.Cursor.MouseCursorControl = true;

            // With null gaps off, null (10000) points do not break the plotted lines into gaps.
            this.mvGraph.PePlot.Option.NullDataGaps = false;
            // The "NewSmvReport" format changes which y axis is shown and sets the axis color
            // again.
            if (formatReport == "NewSmvReport")
            {
            this.mvGraph.PeGrid.Option.ShowYAxis = ShowAxis.FirstLeft2;
            this.mvGraph.PeColor.YAxis = Color.Black;
            }
        }


        #endregion Chart Drawing Methods

        #region Helper methods

        /// <summary>
        /// Helper method that connects the DataItemDefinition with the DataValue and returns the
        /// item format value as per locale. If value is empty or null, default value is returned.
        /// </summary>
        /// <typeparam name="T">DataItem type.</typeparam>
        /// <param name="mvData">Data value from database.</param>
        /// <param name="itemName">item name.</param>
        /// <param name="statusCode">Status code whether it is good or bad.</param>
        /// <returns>The data item value</returns>
        public T GetDataValueAsLocaleFormat<T>(List<MVData> mvData, string itemName, out StatusCode statusCode) where T : IConvertible
        {
            // Looks up the first item with the given name. If it is missing, the status is Bad and
            // the result is -1 converted to T. A non-empty value whose name has a device data-item
            // definition is converted to its native type and formatted again as text before the
            // final conversion; an empty value, or a name without a definition, is converted as
            // stored.
            statusCode = StatusCode.Good;
            MVData item = mvData.Where(r => r.Name == itemName).FirstOrDefault();
            // For a missing item, the -1 default is what callers such as OnlineSupport test
            // against.
            if ((item == null) || (mvData == null))
            {
                statusCode = StatusCode.Bad;
                return ConvertTo<T>(-1);
            }

            if (mvData != null && !string.IsNullOrEmpty(item.Value))
            {
                // The device definition decides the native type. Without one, the stored text goes
                // straight to ConvertTo.
                DataItemDefinition deviceDI = _Device.GetDataItemDefinition(itemName);
                if (deviceDI != null)
                {
                    // Connect the DataItemDefinition with the DataValue and get the item format value as per locale
                    object convertedValue;
                    LanguageNeutralConvertor.ConvertValueToNativeType(deviceDI.DataType, item.Value, out convertedValue);
                    // Writes the converted text back into the MVData object in the caller's list,
                    // so later lookups of the same item see the reformatted value.
                    item.Value = convertedValue.ToString();
                }
                else
                {
                    return ConvertTo<T>(item.Value);
                }
            }

            return ConvertTo<T>(item.Value);
        }

        /// <summary>
        /// Helper method that connects the DataItemDefinition with the DataValue and returns the
        /// item format value as per locale. If value is empty or null, default value is returned.
        /// </summary>
        /// <typeparam name="T">The type of DataItem</typeparam>
        /// <param name="report">The mv report.</param>
        /// <param name="itemName">Item name.</param>
        /// <param name="statusCode">Status code whether it is good or bad.</param>
        /// <returns>The data item value</returns>
        public T GetDataItemValue<T>(MVReport report, string itemName, out StatusCode statusCode) where T : IConvertible
        {
            statusCode = StatusCode.Good;
            // Same conversion as GetDataValueAsLocaleFormat, but the item is fetched from the
            // database context by report. Both a missing item and an empty value give Bad status
            // and -1.
            MVData data = this._dbContext.GetMVData(report, itemName);
            if ((data == null) || string.IsNullOrEmpty(data.Value))
            {
                statusCode = StatusCode.Bad;
                return ConvertTo<T>(-1);
            }

            DataItemDefinition deviceDI = _Device.GetDataItemDefinition(itemName);
            if (deviceDI != null)
            {
                // Connect the DataItemDefinition with the DataValue and get the item format value as per locale
                object convertedValue;
                LanguageNeutralConvertor.ConvertValueToNativeType(deviceDI.DataType, data.Value, out convertedValue);
                // As above, the reformatted text is stored back on the fetched MVData object
                // before conversion.
                data.Value = convertedValue.ToString();
            }
            else
            {
                return ConvertTo<T>(data.Value);
            }

            return ConvertTo<T>(data.Value);
        }

        /// <summary>
        /// Convert.ChangeType parses strings with the current culture, which is also the culture
        /// used when the helpers format the native value back into text.
        /// </summary>
        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            return (T)Convert.ChangeType(sourceValue, typeof(T));
        }

        /// <summary>
        /// Returns 0 when the item is missing or the device has no definition for its name.
        /// Otherwise the stored text is converted to the system locale and parsed, and a parse
        /// failure also gives 0.
        /// </summary>
        private float GetDataSetValue(List<MVData> mvDataList, string itemName)
        {
            float value = 0;
            // find the matching item
            MVData dItem = mvDataList.Where(r => r.Name == itemName).FirstOrDefault();
            if (dItem != null)
            {
                if (_Device.GetDataItemDefinition(itemName) != null)
                {
                    float value2;
                    float.TryParse(LanguageNeutralConvertor.ConvertValueToSystemLocale(dItem.Value).ToString(), out value2);
                    return value2;
                }
            }
            return value;
        }

        /// <summary>
        /// Reports only whether an item with that name exists. An empty value still counts as
        /// found.
        /// </summary>
        private bool IsDataSetValuefound(List<MVData> mvDatas, string itemName)
        {
            MVData dItem = mvDatas.Where(r => r.Name == itemName).FirstOrDefault();
            if (dItem != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Save the graph items into BMP format
        /// </summary>
        /// <param name="control"></param>
        private void SaveAsBMP(System.Windows.Forms.Control control)
        {
            // A control with no size yet is given 550 × 330 so that a bitmap can still be drawn.
            control.Width = control.Width == 0 ? 550 : control.Width;
            control.Height = control.Height == 0 ? 330 : control.Height;

            if (control.Width != 0 && control.Height != 0)
            {
                Bitmap bitmap = new Bitmap(control.Width, control.Height);
                // Once 20 or more points have been counted (the visible window set in
                // GraphSettings), a control whose height is not 330 is drawn 16 pixels shorter.
                // For example, at height 400 it fills 384 rows and leaves the bottom 16 rows of
                // the bitmap empty.
                if (graphmaxpt >= 20)
                {
                    // For finding the point height and breakpoint, added 16.If it is 330 the option unable to show the graph and users option unable to get this graph
                    control.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, control.Height == 330 ? bitmap.Height : bitmap.Height - 16));
                }
                else
                {
                    // With fewer than 20 points, the control is drawn at full size.
                    control.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                }

                ////For resizing the image when it upgrade to high resolution dpi. Set the value 550,330
                Bitmap canvas = new Bitmap(bitmap, bitmap.Width, bitmap.Height);
                // Written to the application folder, where the stiffness graph reads it, overwriting
                // the previous chart image each time.
                canvas.Save(ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\" + "MVReportChartSub.png");
            }
        }

        #endregion Helper methods

        #region Dispose

        /// <summary>
        /// Release unmanaged resources.
        /// </summary>
        public void Close()
        {
            // Disposes the chart control that the caller passed in, so this instance cannot draw
            // or save a chart after Close.
            if (this.mvGraph != null)
            {
                this.mvGraph.Dispose();
            }
        }
        #endregion
    }
}
