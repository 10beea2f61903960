/*
 * Turns meter verification history into chart series. For at most 20 runs, newest first, it reads
 * items for each run, either stored report items (RefreshGraph) or current device items
 * (RefreshSimulationGraph). From these it builds an LPO point and an RPO point, each with a
 * high/low band, and puts each point in a pass or fail series according to a state bitmask. A run
 * with an abort code gets a yellow exclamation marker instead of points. Both refreshes replace
 * every series and the annotation collection, so bindings must read the public fields after the
 * call.
 */
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using SciChart.Charting.Model.DataSeries;
using Microsoft.Reporting.WinForms;
using System.Data;
using ProLink.Core;
using SciChart.Examples.ExternalDependencies.Common;
using DispatcherHelper = ProLink.Controls.DispatcherHelper;

namespace ProLink.DeviceUI
{
    public class SmvStatisticalGraphModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the bindable chart styling properties; the constructor sets them to
        /// 0.4, 1 and 10.
        /// </summary>
        private double _dataPointWidth;

        private int _strokeThickness;

        private double _symbolSize;

        private IAxis _YAxis;

        /// <summary>
        /// Number of runs handled by the last refresh, aborted ones included; the loops stop once
        /// it reaches 20.
        /// </summary>
        public int MaxRuns;

        /// <summary>
        /// Markers for aborted runs, placed at the run's x index and y -0.3; each refresh starts a
        /// fresh collection.
        /// </summary>
        public AnnotationCollection ExclamatoryAnnotations;

        //--- MV Chart ---
        public HlcDataSeries<double, double> LpoSeries;
        /// <summary>
        /// Pass series: each Append gives the x index, the value, value plus spread as high, and
        /// value minus spread as low.
        /// </summary>
        public HlcDataSeries<double, double> RpoSeries;

        /// <summary>
        /// Fail counterparts, filled instead of the pass series when the state bits flag that side.
        /// </summary>
        public HlcDataSeries<double, double> LpoSeriesFail;
        public HlcDataSeries<double, double> RpoSeriesFail;

        /// <summary>
        /// Test numbers mapped to dates, filled only by RefreshSimulationGraph from the meter
        /// history start page.
        /// </summary>
        public Dictionary<int, DateTime> PreviousResults {get; set;}

        /// <summary>
        /// Value-only copies of the same points for line drawing; the refresh methods replace these
        /// instances, so the initializers matter only before the first refresh.
        /// </summary>
        public XyDataSeries<int, double> LPOProLinkStiffnessSeries = new XyDataSeries<int, double>();
        public XyDataSeries<int, double> RPOProLinkStiffnessSeries = new XyDataSeries<int, double>();

        public XyDataSeries<int, double> LPOProLinkStiffnessSeriesFail = new XyDataSeries<int, double>();
        public XyDataSeries<int, double> RPOProLinkStiffnessSeriesFail = new XyDataSeries<int, double>();
        /// <summary>
        /// Source of each stored report's items for GetDataItemValue; must be set before
        /// RefreshGraph.
        /// </summary>
        public MeterVerificationContext DBContext;
        /// <summary>
        /// Run or test numbers in plot order; each refresh appends to it and nothing here clears
        /// it, so a second refresh adds after the first.
        /// </summary>
        public List<double> MVReportNumbers = new List<double>();

        /// <summary>
        /// Device used for item definitions, for the Gen5/FRP abort rule and, in simulation, for
        /// the item values themselves; must be set before either refresh.
        /// </summary>
        public ClientNDDADevice _Device;
        public IAxis YAxis
        {
            get
            {
                return this._YAxis;
            }
            set
            {
                this._YAxis = value;
                this.OnPropertyChanged("YAxis");
            }
        }

        /// <summary>
        /// Sets the styling defaults through the properties, so each one raises its change notice.
        /// </summary>
        public SmvStatisticalGraphModel()
        {
            this.DataPointWidth = 0.4;
            this.StrokeThickness = 1;
            this.SymbolSize = 10.0;
        }

        /// <summary>
        /// Reads up to 20 reports, highest ROWID first, and fills the series; x index 0 is the
        /// highest ROWID and each handled record adds 1.
        /// </summary>
        public void RefreshGraph(List<MVReport> chartControlReportes)
        {
            MaxRuns = 0;
            this.ExclamatoryAnnotations = new AnnotationCollection();

            LpoSeries = new HlcDataSeries<double, double>();
            RpoSeries = new HlcDataSeries<double, double>();

            LpoSeriesFail = new HlcDataSeries<double, double>();
            RpoSeriesFail = new HlcDataSeries<double, double>();

            LPOProLinkStiffnessSeries = new XyDataSeries<int, double>();
            RPOProLinkStiffnessSeries = new XyDataSeries<int, double>();

            LPOProLinkStiffnessSeriesFail = new XyDataSeries<int, double>();
            RPOProLinkStiffnessSeriesFail = new XyDataSeries<int, double>();

            LpoSeries.AcceptsUnsortedData = true;
            RpoSeries.AcceptsUnsortedData = true;

            LpoSeriesFail.AcceptsUnsortedData = true;
            RpoSeriesFail.AcceptsUnsortedData = true;

            LPOProLinkStiffnessSeries.AcceptsUnsortedData = true;
            RPOProLinkStiffnessSeries.AcceptsUnsortedData = true;

            LPOProLinkStiffnessSeriesFail.AcceptsUnsortedData = true;
            RPOProLinkStiffnessSeriesFail.AcceptsUnsortedData = true;

            //start Pego/CoGe graph backgound
            string ltext = string.Empty;
            string rtext = string.Empty;

            // Item names of the normalized values plotted for LPO and RPO.
            ltext = "FCFVDatalog_LPONormalizedData";
            rtext = "FCFVDatalog_RPONormalizedData";

            // X index of the current run; it still advances past an aborted run, which leaves only
            // a marker at that index.
            int EventCorelationNo = 0;
            double LPOProLinkValue = 0.0f;
            float RPOProLinkValue = 0.0f;
            double LPOProLinkStdev = 0.0;
            double LPOProLinkdUncertainty = 0.0;
            double LPOProLinkAverageStiff = 0.0;
            double LPOProLinkLow = 0.0;
            double RPOProLinkAverageStiff = 0.0;
            double RPOProLinkLow = 0.0;
            int MVState = 0;
            float MaxUncertaities = 0.0f;
            float Deadbandvalue = 0.0f;
            //-------------------------

            foreach (MVReport Record in chartControlReportes.OrderByDescending(x => x.ROWID).ToList())
            {
                DispatcherHelper.DoEvents();
                // The run number is recorded even for runs that end up with no points.
                MVReportNumbers.Add(Convert.ToInt32(Record.RunNumber));
                StatusCode status;
                GetDataItemValue<int>(Record, "TransmitterSoftwareRevision", out status);

                //logic for pego-LPO bar chart
                LPOProLinkValue = GetDataItemValue<double>(Record, ltext, out status);
                // A missing item comes back as -1 with Bad status; for a passed run it is drawn at
                // 0, otherwise it stays at -1.
                if (LPOProLinkValue == -1.0 && !StatusCode.IsGood(status) && Record.Result == true)
                {
                    LPOProLinkValue = 0.0;
                }
                else if (LPOProLinkValue == -1.0 && !StatusCode.IsGood(status))
                {
                    LPOProLinkValue = -1.0;
                }
                //logic to pego-RPO line chart
                RPOProLinkValue = GetDataItemValue<float>(Record, rtext, out status);
                // Same rule for the RPO value, read as a float.
                if (RPOProLinkValue == -1 && !StatusCode.IsGood(status) && Record.Result == true)
                {
                    RPOProLinkValue = 0;
                }
                else if (RPOProLinkValue == -1 && !StatusCode.IsGood(status))
                {
                    RPOProLinkValue = -1;
                }
                // Spread for the LPO band: the pooled value; if that is missing, FRF_Std_LPO_Dev
                // times 2.12 (0.05 gives 0.106); if that is missing too, 0 for a passed run and -1
                // otherwise, including a null result. A stored value of exactly -1 with Good
                // status is kept.
                LPOProLinkStdev = GetDataItemValue<float>(Record, "FRF_Std_Pooled_Stiff", out status);
                if (LPOProLinkStdev == -1.0 && !StatusCode.IsGood(status))
                {
                    float temp = GetDataItemValue<float>(Record, "FRF_Std_LPO_Dev", out status);
                    if (StatusCode.IsGood(status))
                    {
                        LPOProLinkStdev = temp * 2.12;
                    }
                    else
                    {
                        LPOProLinkStdev = (Record.Result == true) ? 0 : -1;
                    }
                }
                // Spread for the RPO band, by the same fallback: FRF_Uncertainty, else
                // FRF_Max_Uncertainty times 2.12, else 0 or -1 by the run's result.
                LPOProLinkdUncertainty = GetDataItemValue<float>(Record, "FRF_Uncertainty", out status);
                if (LPOProLinkdUncertainty == -1.0 && !StatusCode.IsGood(status))
                {
                    MaxUncertaities = GetDataItemValue<float>(Record, "FRF_Max_Uncertainty", out status);
                    if (StatusCode.IsGood(status))
                    {
                        LPOProLinkdUncertainty = MaxUncertaities * 2.12;
                    }
                    else
                    {
                        LPOProLinkdUncertainty = (Record.Result == true) ? 0 : -1;
                    }
                }
                GetDataItemValue<float>(Record, "FRF_Max_Uncertainty", out status);
                int TransmitterSoftwareRevisionNumber = GetDataItemValue<int>(Record, "TransmitterSoftwareRevision", out status);
                Deadbandvalue = GetDataItemValue<float>(Record, "FRF_DeadBand", out status);
                // State bits used below; the value is -1 when the item is missing.
                MVState = GetDataItemValue<int>(Record, "FRF_MV_Output_State", out status);
                int statebitmask = 0;
                //for pego chart
                LPOProLinkAverageStiff = LPOProLinkValue + LPOProLinkStdev;
                LPOProLinkLow = LPOProLinkValue - LPOProLinkStdev;
                LPOProLinkAverageStiff = Math.Round(LPOProLinkAverageStiff, 3);
                LPOProLinkLow = Math.Round(LPOProLinkLow, 3);
                // The RPO band uses the uncertainty as its spread, not the standard deviation.
                RPOProLinkAverageStiff = RPOProLinkValue + LPOProLinkdUncertainty;
                RPOProLinkLow = RPOProLinkValue - LPOProLinkdUncertainty;
                RPOProLinkAverageStiff = Math.Round(RPOProLinkAverageStiff, 3);
                RPOProLinkLow = Math.Round(RPOProLinkLow, 3);
                int DeviceType = GetDataItemValue<int>(Record, "DeviceTypeCode", out status);
                // A missing AbortCode also reads as -1, which is nonzero and so counts as an
                // abort.
                int AbortCode = GetDataItemValue<int>(Record, "AbortCode", out status);
                int StateAtAbort = GetDataItemValue<int>(Record, "StateAtAbort", out status);
                bool IsValidDevice = false;
                // For devices that are neither Gen5 nor FRP, an abort with StateAtAbort 16 is
                // still plotted; for Gen5 or FRP devices any nonzero abort code skips the points.
                // IsValidDevice is set true for an aborted run, and that skips plotting.
                if (!this._Device.IsGen5Device && !this._Device.IsFRPDevice)
                {
                    if (AbortCode != 0 && StateAtAbort != 16)
                    {
                        IsValidDevice = true;
                        CreateAnnotations(EventCorelationNo, -0.3);
                    }
                }
                else
                {
                    if (AbortCode != 0)
                    {
                        IsValidDevice = true;
                        CreateAnnotations(EventCorelationNo, -0.3);
                    }
                }
                if (!IsValidDevice)
                {
                    // With no state item the mask comes from the result. A pass gives 0, so both
                    // points go to the pass series. A fail gives 30, whose bit 16 sends both
                    // points to the fail series. A null result leaves the mask at 0.
                    if (MVState == -1)
                    {
                        if (Record.Result != null)
                        {
                            statebitmask = Convert.ToBoolean(Record.Result) ? 0 : 30;
                        }
                    }
                    else
                    {
                        statebitmask = MVState;
                    }
                    // Bits 16 or 32 fail both sides; otherwise bits 1 or 2 fail LPO and bits 4 or
                    // 8 fail RPO independently. For example, mask 6 fails LPO (bit 2) and RPO (bit
                    // 4), while mask 8 fails only RPO.
                    if ((statebitmask & 16) == 16 || (statebitmask & 32) == 32)
                    {
                        LpoSeriesFail.Append(EventCorelationNo, LPOProLinkValue, LPOProLinkAverageStiff, LPOProLinkLow);
                        LPOProLinkStiffnessSeriesFail.Append(EventCorelationNo, LPOProLinkValue);

                        RpoSeriesFail.Append(EventCorelationNo, RPOProLinkValue, RPOProLinkAverageStiff, RPOProLinkLow);
                        RPOProLinkStiffnessSeriesFail.Append(EventCorelationNo, RPOProLinkValue);
                    }
                    else
                    {
                        if ((statebitmask & 1) == 1 || (statebitmask & 2) == 2)
                        {
                            LpoSeriesFail.Append(EventCorelationNo, LPOProLinkValue, LPOProLinkAverageStiff, LPOProLinkLow);
                            LPOProLinkStiffnessSeriesFail.Append(EventCorelationNo, LPOProLinkValue);
                        }
                        else
                        {
                            LpoSeries.Append(EventCorelationNo, LPOProLinkValue, LPOProLinkAverageStiff, LPOProLinkLow);
                            LPOProLinkStiffnessSeries.Append(EventCorelationNo, LPOProLinkValue);
                        }

                        if ((statebitmask & 4) == 4 || (statebitmask & 8) == 8)
                        {
                            RpoSeriesFail.Append(EventCorelationNo, RPOProLinkValue, RPOProLinkAverageStiff, RPOProLinkLow);
                            RPOProLinkStiffnessSeriesFail.Append(EventCorelationNo, RPOProLinkValue);
                        }
                        else
                        {
                            RpoSeries.Append(EventCorelationNo, RPOProLinkValue, RPOProLinkAverageStiff, RPOProLinkLow);
                            RPOProLinkStiffnessSeries.Append(EventCorelationNo, RPOProLinkValue);
                        }
                    }
                }

                // The cap is checked before the x index advances, so at most 20 runs, x 0 to 19,
                // are handled.
                MaxRuns++;
                if (MaxRuns == 20)
                {
                    break;
                }
                EventCorelationNo++;
            }

            //stop Pego/CoGe graph backgound
        }
        /// <summary>
        /// Adds a marker to the current ExclamatoryAnnotations, so it relies on the refresh having
        /// created that collection first.
        /// </summary>
        private void CreateAnnotations(double x1, double y1)
        {
            YellowExclamationMarkerAnnotation yellowExclamationMarkerAnnotation = new YellowExclamationMarkerAnnotation();
            yellowExclamationMarkerAnnotation.X1 = x1;
            yellowExclamationMarkerAnnotation.Y1 = y1;
            this.ExclamatoryAnnotations.Add(yellowExclamationMarkerAnnotation);
        }

        /// <summary>
        /// Reads a stored report item and converts it to T. A null or empty item yields -1 and Bad
        /// status. If the device has a definition for the item, the text is turned into the item's
        /// native type, written back to item.Value with ToString under the current culture, and
        /// then converted by ConvertTo. Without a definition the raw text is converted. Text that
        /// ChangeType cannot parse as T throws out of this method.
        /// </summary>
        public T GetDataItemValue<T>(MVReport report, string itemName, out StatusCode statusCode) where T : IConvertible
        {
            statusCode = StatusCode.Good;
            var item = DBContext.GetMVData(report, itemName);
            if (item == null || String.IsNullOrEmpty(item.Value))
            {
                statusCode = StatusCode.Bad;
                return ConvertTo<T>(-1);
            }

            // Get the item ...
            var itemDef = _Device.GetDataItemDefinition(itemName);

            if (itemDef != null)
            {
                object value;
                //don't convert to string. Since this is going to graph then convert to native type
                LanguageNeutralConvertor.ConvertValueToNativeType(itemDef.DataType, item.Value, out value);

                item.Value = value.ToString();
            }
            else
            {
                return ConvertTo<T>(item.Value);
            }

            return ConvertTo<T>(item.Value);
        }

        /// <summary>
        /// Convert.ChangeType under the current culture: ConvertTo&lt;float&gt;(-1) gives -1f and
        /// ConvertTo&lt;int&gt;("3") gives 3, while ConvertTo&lt;int&gt;("1.5") throws
        /// FormatException.
        /// </summary>
        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            return (T)Convert.ChangeType(sourceValue, typeof(T));
        }

        /// <summary>
        /// Same conversion path as GetDataItemValue, but it reads the device's current value by
        /// item name, so the result does not depend on which run is being drawn.
        /// </summary>
        public T GetDataItemValueforSimulation<T>(string itemName, out StatusCode statusCode) where T : IConvertible
        {
            statusCode = StatusCode.Good;
            string item = _Device.ReadValue<string>(itemName);

            if (item == null || String.IsNullOrEmpty(item))
            {
                statusCode = StatusCode.Bad;
                return ConvertTo<T>(-1);
            }

            // Get the item ...
            var itemDef = _Device.GetDataItemDefinition(itemName);

            if (itemDef != null)
            {
                object value;
                //don't convert to string. Since this is going to graph then convert to native type
                LanguageNeutralConvertor.ConvertValueToNativeType(itemDef.DataType, item, out value);

                item = value.ToString();
            }
            else
            {
                return ConvertTo<T>(item);
            }

            return ConvertTo<T>(item);
        }

        /// <summary>
        /// Draws one run per test number from the meter history, highest first, with value, spread
        /// and uncertainty fixed at 0.1. Only the state and abort items come from the device, read
        /// the same way for every test number.
        /// </summary>
        public void RefreshSimulationGraph(MCMeterHistory meterHistory)
        {
            MaxRuns = 0;
            this.ExclamatoryAnnotations = new AnnotationCollection();

            LpoSeries = new HlcDataSeries<double, double>();
            RpoSeries = new HlcDataSeries<double, double>();

            LpoSeriesFail = new HlcDataSeries<double, double>();
            RpoSeriesFail = new HlcDataSeries<double, double>();

            LPOProLinkStiffnessSeries = new XyDataSeries<int, double>();
            RPOProLinkStiffnessSeries = new XyDataSeries<int, double>();

            LPOProLinkStiffnessSeriesFail = new XyDataSeries<int, double>();
            RPOProLinkStiffnessSeriesFail = new XyDataSeries<int, double>();

            LpoSeries.AcceptsUnsortedData = true;
            RpoSeries.AcceptsUnsortedData = true;

            LpoSeriesFail.AcceptsUnsortedData = true;
            RpoSeriesFail.AcceptsUnsortedData = true;

            LPOProLinkStiffnessSeries.AcceptsUnsortedData = true;
            RPOProLinkStiffnessSeries.AcceptsUnsortedData = true;

            LPOProLinkStiffnessSeriesFail.AcceptsUnsortedData = true;
            RPOProLinkStiffnessSeriesFail.AcceptsUnsortedData = true;

            //start Pego/CoGe graph backgound
            int EventCorelationNo = 0;
            double LPOProLinkValue = 0.0f;
            float RPOProLinkValue = 0.0f;
            double LPOProLinkStdev = 0.0;
            double LPOProLinkdUncertainty = 0.0;
            double LPOProLinkAverageStiff = 0.0;
            double LPOProLinkLow = 0.0;
            double RPOProLinkAverageStiff = 0.0;
            double RPOProLinkLow = 0.0;
            int MVState = 0;
            float MaxUncertaities = 0.0f;
            float Deadbandvalue = 0.0f;

            // Replaces PreviousResults; its keys, sorted descending, drive the loop.
            PreviousResults = meterHistory.StartPage.GetPreviousTestResult();

            var previousTestObjs =  PreviousResults.Keys.OrderByDescending(d => d);
            foreach(int previousTestNo in previousTestObjs)
            {
                int convertedPreviousTestNo = Convert.ToInt32(previousTestNo);
                MVReportNumbers.Add(convertedPreviousTestNo);
                StatusCode status;
                GetDataItemValueforSimulation<int>("TransmitterSoftwareRevision", out status);

                // With the fixed 0.1 values each LPO band is high 0.2 and low 0; the float RPO
                // value 0.1F rounds to the same limits.
                LPOProLinkValue = 0.1;
                if (LPOProLinkValue == -1.0 && !StatusCode.IsGood(status) )
                {
                    LPOProLinkValue = 0.0;
                }
        
                RPOProLinkValue = 0.1F;
                if (RPOProLinkValue == -1 && !StatusCode.IsGood(status) )
                {
                    RPOProLinkValue = 0;
                }
              
                LPOProLinkStdev = 0.1;
                if (LPOProLinkStdev == -1.0 && !StatusCode.IsGood(status))
                {
                    float temp = GetDataItemValueforSimulation<float>("FRF_Std_LPO_Dev", out status);
                    if (temp == -1.0 && StatusCode.IsGood(status))
                    {
                        LPOProLinkStdev = temp * 2.12;
                    }
                    else
                    {
                        LPOProLinkStdev = 0;
                    }
                }
                LPOProLinkdUncertainty = 0.1;
                if (LPOProLinkdUncertainty == -1.0 && !StatusCode.IsGood(status))
                {
                    if (MaxUncertaities == -1.0 && StatusCode.IsGood(status))
                    {
                        LPOProLinkdUncertainty = MaxUncertaities * 2.12;
                    }
                    else
                    {
                        LPOProLinkdUncertainty = 0;
                    }
                }
                GetDataItemValueforSimulation<float>("FRF_Max_Uncertainty", out status);
                int TransmitterSoftwareRevisionNumber = GetDataItemValueforSimulation<int>("TransmitterSoftwareRevision", out status);
                Deadbandvalue = GetDataItemValueforSimulation<float>("FRF_DeadBand", out status);
                MVState = GetDataItemValueforSimulation<int>("FRF_MV_Output_State", out status);
                int statebitmask = 0;
                //for pego chart
                LPOProLinkAverageStiff = LPOProLinkValue + LPOProLinkStdev;
                LPOProLinkLow = LPOProLinkValue - LPOProLinkStdev;
                LPOProLinkAverageStiff = Math.Round(LPOProLinkAverageStiff, 3);
                LPOProLinkLow = Math.Round(LPOProLinkLow, 3);
                RPOProLinkAverageStiff = RPOProLinkValue + LPOProLinkdUncertainty;
                RPOProLinkLow = RPOProLinkValue - LPOProLinkdUncertainty;
                RPOProLinkAverageStiff = Math.Round(RPOProLinkAverageStiff, 3);
                RPOProLinkLow = Math.Round(RPOProLinkLow, 3);
                int DeviceType = GetDataItemValueforSimulation<int>("DeviceTypeCode", out status);
                int AbortCode = GetDataItemValueforSimulation<int>("AbortCode", out status);
                int StateAtAbort = GetDataItemValueforSimulation<int>("StateAtAbort", out status);
                bool IsValidDevice = false;
                if (!this._Device.IsGen5Device && !this._Device.IsFRPDevice)
                {
                    if (AbortCode != 0 && StateAtAbort != 16)
                    {
                        IsValidDevice = true;
                        CreateAnnotations(EventCorelationNo, -0.3);
                    }
                }
                else
                {
                    if (AbortCode != 0)
                    {
                        IsValidDevice = true;
                        CreateAnnotations(EventCorelationNo, -0.3);
                    }
                }
                if (!IsValidDevice)
                {
                    // A missing state gives mask 0, so the run's points go to the pass series
                    // unless an abort was found.
                    if (MVState == -1)
                    {
                        statebitmask = 0;
                    }
                    else
                    {
                        statebitmask = MVState;
                    }
                    if ((statebitmask & 16) == 16 || (statebitmask & 32) == 32)
                    {
                        LpoSeriesFail.Append(EventCorelationNo, LPOProLinkValue, LPOProLinkAverageStiff, LPOProLinkLow);
                        LPOProLinkStiffnessSeriesFail.Append(EventCorelationNo, LPOProLinkValue);

                        RpoSeriesFail.Append(EventCorelationNo, RPOProLinkValue, RPOProLinkAverageStiff, RPOProLinkLow);
                        RPOProLinkStiffnessSeriesFail.Append(EventCorelationNo, RPOProLinkValue);
                    }
                    else
                    {
                        if ((statebitmask & 1) == 1 || (statebitmask & 2) == 2)
                        {
                            LpoSeriesFail.Append(EventCorelationNo, LPOProLinkValue, LPOProLinkAverageStiff, LPOProLinkLow);
                            LPOProLinkStiffnessSeriesFail.Append(EventCorelationNo, LPOProLinkValue);
                        }
                        else
                        {
                            LpoSeries.Append(EventCorelationNo, LPOProLinkValue, LPOProLinkAverageStiff, LPOProLinkLow);
                            LPOProLinkStiffnessSeries.Append(EventCorelationNo, LPOProLinkValue);
                        }

                        if ((statebitmask & 4) == 4 || (statebitmask & 8) == 8)
                        {
                            RpoSeriesFail.Append(EventCorelationNo, RPOProLinkValue, RPOProLinkAverageStiff, RPOProLinkLow);
                            RPOProLinkStiffnessSeriesFail.Append(EventCorelationNo, RPOProLinkValue);
                        }
                        else
                        {
                            RpoSeries.Append(EventCorelationNo, RPOProLinkValue, RPOProLinkAverageStiff, RPOProLinkLow);
                            RPOProLinkStiffnessSeries.Append(EventCorelationNo, RPOProLinkValue);
                        }
                    }
                }

                MaxRuns++;
                if (MaxRuns == 20)
                {
                    break;
                }
                EventCorelationNo++;
            }
            //stop Pego/CoGe graph backgound
        }

        /// <summary>
        /// Bindable chart styling; each setter raises its change notice even when the value is
        /// unchanged.
        /// </summary>
        public double DataPointWidth
        {
            get
            {
                return this._dataPointWidth;
            }
            set
            {
                this._dataPointWidth = value;
                this.OnPropertyChanged("DataPointWidth");
            }
        }

        public int StrokeThickness
        {
            get
            {
                return this._strokeThickness;
            }
            set
            {
                this._strokeThickness = value;
                this.OnPropertyChanged("StrokeThickness");
            }
        }

        public double SymbolSize
        {
            get
            {
                return this._symbolSize;
            }
            set
            {
                this._symbolSize = value;
                this.OnPropertyChanged("SymbolSize");
            }
        }
    }
}
