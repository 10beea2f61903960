using System;
using System.Collections.Generic;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Unity;
using NLog;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using ProLink.Core;

namespace ProLink.Controls
{
    /// <summary>
    /// A View model class responsible for flow range graph.
    /// </summary>
    public class FlowRangeGraphViewModel : DeviceWidget
    {
        #region Fields

        private readonly ClientNDDADevice _Device;

        private List<double> FirstItems = new List<double>();

        public DateTime Initial;

        public DateTime Current;
        
        public XyDataSeries<DateTime, double> FLowSeries = new XyDataSeries<DateTime, double>();

        public XyDataSeries<DateTime, double> MinFLowSeries = new XyDataSeries<DateTime, double>();

        public XyDataSeries<DateTime, double> FlatSpecSeries = new XyDataSeries<DateTime, double>();

        public XyDataSeries<DateTime, double> MaxFLowSeries = new XyDataSeries<DateTime, double>();

        public XyDataSeries<DateTime, double> BackSeries1 = new XyDataSeries<DateTime, double>();

        public XyDataSeries<DateTime, double> BackSeries2 = new XyDataSeries<DateTime, double>();

        public XyDataSeries<DateTime, double> BackSeries3 = new XyDataSeries<DateTime, double>();

        public bool FullData = true;

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        private int _LastVariableIndex=-1;

        private int _LastDataIndex=-1;

        private readonly DateTime dateTime = new DateTime(1970, 1, 1);
        #endregion Fields

        #region Constructor
        /// <summary>
        /// <see cref="FlowRangeGraphViewModel"/> constructor.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="unityContainer"></param>
        /// <param name="device"></param>
        public FlowRangeGraphViewModel(IDeviceContext context, IUnityContainer unityContainer, ClientNDDADevice device)
            : base(context)
        {
            // With a null context or device, _Device stays null and Initialize is skipped, so
            // ReadFlowRangeData would fail on its first device call.
            if (null == context || null == device)
                return;

            _Device = context.Device;

            Initialize();
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Initialize the DeviceWidget
        /// </summary>
        public override void Initialize()
        {

            // Points are appended newest first, going backwards in time, so the series must accept
            // unsorted X values.
            MinFLowSeries.AcceptsUnsortedData = true;
            FlatSpecSeries.AcceptsUnsortedData = true;
            MaxFLowSeries.AcceptsUnsortedData = true;
            FLowSeries.AcceptsUnsortedData = true;
            BackSeries1.AcceptsUnsortedData = true;
            BackSeries2.AcceptsUnsortedData = true;
            BackSeries3.AcceptsUnsortedData = true;

        }

        /// <summary>
        /// Fetch Flow Range Trend data
        /// </summary>
        public void ReadFlowRangeData()
        {
            // All seven series are emptied first so each read redraws the whole chart and never
            // appends to points from an earlier call.
            FLowSeries.Clear();
            BackSeries1.Clear();
            BackSeries2.Clear();
            BackSeries3.Clear();
            MaxFLowSeries.Clear();
            MinFLowSeries.Clear();
            FlatSpecSeries.Clear();

            bool isProcessStatusUpdated = false;

            ItemValueResultCollection results = new ItemValueResultCollection();
            DiagnosticInfoCollection diagnostics = new DiagnosticInfoCollection();
            ItemCollection itemCollection = new ItemCollection();

            // Add items to read the data
            itemCollection.Add(new Item("MC_Trend_CurrentHourIndex"));
            itemCollection.Add(new Item("MC_Trend_CurrentVariableIndex"));
            itemCollection.Add(new Item("RTCDate"));

            // Read data using device API
            StatusCode status = _Device.Read(new OperationContext(IOPriority.High), itemCollection, out results, out diagnostics);
            
            // Check status code against failure
            if (!StatusCode.IsGood(status))
            {
                log.Error(string.Format("FlowRangeViewModel :: ReadData() : Read is Failed. Status code : {0}", status));
                return;
            }

            // Capturing DataIndex value from result collection
            ushort dataIndex = 0;
            if (results.Contains("MC_Trend_CurrentHourIndex") && results["MC_Trend_CurrentHourIndex"].Value != null)
            {
                ushort.TryParse(results["MC_Trend_CurrentHourIndex"].Value.ToString(), out dataIndex);
                log.Debug(string.Format("FlowRangeViewModel :: ReadData() : MC_Trend_CurrentHourIndex value : {0}", dataIndex));
            }

            // Capturing RTCData from result collection
            uint rtcDate = 0;
            if (results.Contains("RTCDate") && results["RTCDate"].Value != null)
            {
                uint.TryParse(results["RTCDate"].Value.ToString(), out rtcDate);
            }

            // Capturing Current VariableIndex value from result collection
            ushort variableIndex = 0;
            if (results.Contains("MC_Trend_CurrentVariableIndex") && results["MC_Trend_CurrentVariableIndex"].Value != null)
            {
                ushort.TryParse(results["MC_Trend_CurrentVariableIndex"].Value.ToString(), out variableIndex);
                log.Debug(string.Format("FlowRangeViewModel :: ReadData() : MC_Trend_CurrentVariableIndex value : {0}", variableIndex));
            }

            uint temp = 0;
            bool isLastVariableCaptured = false;

            // Check whether the last data index is equal to current data index
            if (_LastDataIndex != dataIndex)
            {
                FirstItems.Clear();
                
                // Write Data Index for fetching the trend data
                for (int i = dataIndex; i != -1; i--)
                {
                    status = _Device.Write("MC_Trend_Data_Index", i);
                    // Check status code against failure
                    if (!StatusCode.IsGood(status))
                    {
                        log.Error(string.Format("FlowRangeViewModel :: ReadData() : Write is failed for Data Index variable. Status code : {0}", status));
                        return;
                    }

                    // Read Variable Data
                    object value;
                    status = _Device.Read("MC_Trend_VariableData", out value);
                    // Check status code against failure
                    if (!StatusCode.IsGood(status))
                    {
                        log.Error(string.Format("FlowRangeViewModel :: ReadData() : Read is failed for Trend Data Point. Status code : {0}", status));
                        return;
                    }
                    
                    int itrCount = 0;
                    /*To fetch 120 variable indexes(However real time indexes are 117, 3 bottom indexes are irrelevant) till now
                     else check MC_Trend_CurrentVariableIndex value and start from there */
                    itrCount = (i == dataIndex) ? variableIndex : 119;

                    // Capturing Indication values against the variable indexes for N number of hours
                    byte[] rawData = (byte[])value;
                    for (int j = 0; j < 120; j++)
                    {
                        // Each variable takes two bytes, so slot n starts at byte 2n. Slot 119
                        // needs a block of at least 240 bytes.
                        int startIndex = itrCount * 2;
                        byte[] data = new byte[2];
                        if (rawData != null)
                        {
                            data[0] = rawData[startIndex++];
                            data[1] = rawData[startIndex++];

                            // Created first int value
                            int firstInt = data[1] >> 4 & 0xF;

                            int secondInt = data[1] & 0xF;
                            // Process status is taken only from the first decoded slot, which is
                            // the newest one read in this call.
                            if (!isProcessStatusUpdated)
                            {
                                UpdateProcessStatus(firstInt, secondInt);
                                isProcessStatusUpdated = true;
                            }

                            log.Debug(string.Format("FlowRangeViewModel() :: ReadData() : Int value : {0}", firstInt));
                            FirstItems.Add(firstInt);

                            // If full data is not required, only fetch first 7 items
                            if (!FullData && FirstItems.Count == 7)
                                break;
                            if (i == dataIndex)
                            {
                                // Only the first slot of the current hour is remembered, so the
                                // next call can read just the slots added since then.
                                if (!isLastVariableCaptured)
                                {
                                    isLastVariableCaptured = true;
                                    _LastVariableIndex = itrCount;
                                    _LastDataIndex = i;
                                }
                            }

                            // Reading stops at slot 0 of the hour, so one hour gives at most
                            // itrCount + 1 points.
                            itrCount--;
                            if (itrCount == -1)
                                break;
                        }
                    }
                    /*"If no needed to show full data , break when first data block is read
                    to fetch trend data happened in very first time */
                    if (!FullData && FirstItems.Count == 7)
                        break;
                }
            }
            else
            {
                int itrCount = 0;
                int start = 0;

                status = _Device.Write("MC_Trend_Data_Index", dataIndex);
                // Check status code against failure
                if (!StatusCode.IsGood(status))
                {
                    log.Error(string.Format("FlowRangeViewModel :: ReadData() : Write is failed for Data Index variable. Status code : {0}", status));
                    return;
                }

                // Read Variable Data
                object value;
                status = _Device.Read("MC_Trend_VariableData", out value);
                // Check status code against failure
                if (!StatusCode.IsGood(status))
                {
                    log.Error(string.Format("FlowRangeViewModel :: ReadData() : Read is failed for Trend Data Point. Status code : {0}", status));
                    return;
                }
                byte[] rawData = (byte[])value;

                // Reads from the new current variable index back to the last remembered one. That
                // slot is excluded because it was already captured. If nothing changed, the loop
                // body never runs.
                itrCount = variableIndex;
                start = _LastVariableIndex;

                // Capturing Indication values against the variable indexes for current hour
                for (int i = itrCount; i != start; i--) 
                {
                    //Indication values are same as last used index number to last data index number
                    int startIndex = itrCount * 2;
                   
                    byte[] data = new byte[2];

                    if (rawData != null)
                    {
                        data[0] = rawData[startIndex++];
                        data[1] = rawData[startIndex++];

                        // Created first int value
                        int firstInt = data[1] >> 4 & 0xF;

                        int secondInt = data[1] & 0xF;
                        if (!isProcessStatusUpdated)
                        {
                            UpdateProcessStatus(firstInt, secondInt);
                            isProcessStatusUpdated = true;
                        }

                        log.Debug(string.Format("FlowRangeViewModel() :: ReadData() : Int value : {0}", firstInt));
                        // Inserting each new slot after the newer ones already read in this call
                        // keeps FirstItems ordered newest first.
                        FirstItems.Insert(Math.Min(variableIndex - itrCount, FirstItems.Count), firstInt);

                        // Dropping the eighth item keeps a rolling window of the seven newest
                        // points in the reduced view.
                        if (!FullData && FirstItems.Count > 7)
                            FirstItems.RemoveAt(7);

                        if (i == variableIndex)
                        {
                            // itrCount equals variableIndex only on the first pass, so this
                            // records the newest slot read as the resume point for the next call.
                            _LastVariableIndex = itrCount;
                            _LastDataIndex = dataIndex;
                        }

                        itrCount--;
                        if (itrCount == -1)
                            break;
                    }
                }
            }
            // rtcDate is seconds since 1970-01-01 and stamps the newest point. Each older point is
            // placed 10 seconds earlier on the next loop.
            temp = rtcDate;
            //Add Time stamp to Initial part of graph
            Current = dateTime.AddSeconds(temp + 6);
            //Call DrawSeriesCondition to add data to graph
            if (!FullData)
                DrawSeriesCondition(Current);
            foreach (double item in FirstItems)
            {
                //Add Time stamp element wise
                DrawSeriesCondition(dateTime.AddSeconds(temp), item);
                temp = temp - 10;
            }
            //Add Time stamp to final part of graph
            Initial = dateTime.AddSeconds(FullData ? temp + 4 : temp + 15);
            //Call DrawSeriesCondition to add data to graph
            if (!FullData)
                DrawSeriesCondition(Initial);
        }

        /// <summary>
        /// Graph Plotting for nominal condition
        /// </summary>
        /// <param name="datetime"></param>
        public void DrawSeriesCondition(DateTime datetime)
        {
            BackSeries1.Append(datetime, 1);
            BackSeries2.Append(datetime, 1);
            BackSeries3.Append(datetime, 2);
        }

        /// <summary>
        /// Graph Plotting for others
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="value"></param>
        public void DrawSeriesCondition(DateTime datetime, double value)
        {
            //if there is max flow limit exceeded data append to MaxFlow series 
            if (value == 0)
            {
                value = 3;
                MaxFLowSeries.Append(datetime, value);
            }

            //if there is Flat Spec data append to FlatSpec series
            else if (value == 1)
            {
                value = 1.5;
                FlatSpecSeries.Append(datetime, value);
            }

            //if there is Min Flow Rate limit exceeded data append to MinFlat series
            else if (value == 2)
            {
                value = 0.5;
                MinFLowSeries.Append(datetime, value);
            }

            //append nominal data to Flow series
            FLowSeries.Append(datetime, value);

            BackSeries1.Append(datetime, 1);
            BackSeries2.Append(datetime, 1);
            BackSeries3.Append(datetime, 2);
        }

        /// <summary>
        /// Disposing the object
        /// </summary>
        /// <param name="isDisposable"></param>
        protected override void Dispose(bool isDisposable)
        {
            // The series fields are set to null, so any read or draw after disposal will throw.
            if (null != FirstItems)
            {
                FirstItems.Clear();
                FirstItems = null;
            }
            if (null != FLowSeries)
            {
                FLowSeries.Clear();
                FLowSeries = null;
            }
            if (null != MinFLowSeries)
            {
                MinFLowSeries.Clear();
                MinFLowSeries = null;
            }
            if (null != FlatSpecSeries)
            {
                FlatSpecSeries.Clear();
                FlatSpecSeries = null;
            }
            if (null != MaxFLowSeries)
            {
                MaxFLowSeries.Clear();
                MaxFLowSeries = null;
            }
            if (null != BackSeries1)
            {
                BackSeries1.Clear();
                BackSeries1 = null;
            }
            if (null != BackSeries2)
            {
                BackSeries2.Clear();
                BackSeries2 = null;
            }
            if (null != BackSeries3)
            {
                BackSeries3.Clear();
                BackSeries3 = null;
            }
        }

        /// <summary>
        /// Identify Process Effects from indication bits
        /// </summary>
        /// <param name="flowValue"></param>
        /// <param name="multiValue"></param>
        private void UpdateProcessStatus(int flowValue, int multiValue)
        {
            // The raw values are always written to the device, even when process effects are left
            // unchanged.
            Device.FlowRangeValue = flowValue;
            Device.MultiPhaseValue = multiValue;
            // A multiphase value of 2 takes precedence over the flow value. The flow value is used
            // only when it is 2 and multiphase is not. Other combinations leave the previous
            // ProcessEffects unchanged.
            if (multiValue == 2)
            {
                SetOverallProcessStatus(multiValue, true);
            }
            else if(flowValue == 2 && multiValue != 2)
            {
                SetOverallProcessStatus(flowValue, false);

            }
        }

        /// <summary>
        /// Set Process Effects status
        /// </summary>
        /// <param name="value"></param>
        /// <param name="processType"></param>
        private void SetOverallProcessStatus(int value, bool processType)
        {
            Device.ProcessEffects = value;
            Device.TypeOfProcessEffects = processType;
        }
        #endregion Methods
    }
}
