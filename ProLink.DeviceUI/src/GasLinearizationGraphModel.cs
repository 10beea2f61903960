/*
 * Reads a ten-point linearization table from the device in one batch read and turns it into two
 * chart series sorted by flow rate, plus extremes for both axes. The constructor runs SyncData at
 * once. SyncData fills linearizationDataList and the flow-rate unit, then calls PlotPointsOnAxis,
 * which sorts and consumes that list. Setting the series properties raises PropertyChanged, so
 * bound chart elements pick up the new data. The view reads the range properties and
 * MassFlowRateUnit after construction to build its axes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Timers;
using System.Windows;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;

#region Data classes 
namespace ProLink.DeviceUI
{
    public class GasLinearizationGraphModel : DeviceWidget, INotifyPropertyChanged
    {
        //=============================== Produce the data for the chart to display ====================================
        //==============================================================================================================
        #region
        public MVDeviceData _DeviceInfo;
        public ClientNDDADevice _Device;
        private XyDataSeries<double, double> _FlowDataSeries;
        private XyDataSeries<double, double> _ErrorDataSeries;
        /// <summary>
        /// Maps table index 0–9 to the flow-rate item name, pairing correction N with flow rate N
        /// when results are looked up.
        /// </summary>
        public Dictionary<int, string> _LinearizationDictionary { get; set; }
        public string[] _FlowRateItems = new string[] { "PointLinearizationFlowRateOne", "PointLinearizationFlowRateTwo", "PointLinearizationFlowRateThree",
                                                     "PointLinearizationFlowRateFour", "PointLinearizationFlowRateFive", "PointLinearizationFlowRateSix",
                                                     "PointLinearizationFlowRateSeven", "PointLinearizationFlowRateEight", "PointLinearizationFlowRateNine",
                                                     "PointLinearizationFlowRateTen"};
        /// <summary>
        /// Order matters: SyncData reads results 0–9 by position as the ten corrections, and the
        /// flow rates are then looked up by name. The view also subscribes to every name here, so
        /// the two unit items trigger redraws too.
        /// </summary>
        public string[] _LinearizationItems = new string[] {  "PointLinearizationCorrectionOne", "PointLinearizationCorrectionTwo",
                                                                    "PointLinearizationCorrectionThree","PointLinearizationCorrectionFour","PointLinearizationCorrectionFive",
                                                                    "PointLinearizationCorrectionSix", "PointLinearizationCorrectionSeven","PointLinearizationCorrectionEight",
                                                                    "PointLinearizationCorrectionNine","PointLinearizationCorrectionTen",
                                                                    "PointLinearizationFlowRateOne", "PointLinearizationFlowRateTwo", "PointLinearizationFlowRateThree",
                                                                     "PointLinearizationFlowRateFour", "PointLinearizationFlowRateFive", "PointLinearizationFlowRateSix",
                                                                     "PointLinearizationFlowRateSeven", "PointLinearizationFlowRateEight", "PointLinearizationFlowRateNine",
                                                                     "PointLinearizationFlowRateTen", "StdOrSpclMassFlowRateUnitCode", "SpecialMassFlowUnit_Str8"};
        
        //--- struct containing all the necessary data for the linearization graph ----
        public struct LinearizationData
        {
            /// <summary>
            /// Holds the table index 0–9 the point came from, not a count.
            /// </summary>
            public int TotalData;
            public double Corrections;
            /// <summary>
            /// Equals the correction scaled to percent with its sign flipped.
            /// </summary>
            public double ErrorValue;
            public double FlowRate;
            public string MassFlowRateUnit;
        }
        /// <summary>
        /// Filled by SyncData and reordered by PlotPointsOnAxis.
        /// </summary>
        private List<LinearizationData> linearizationDataList { get; set; }
        //this is going to be the lowest and highest numbers along the Y axis
        public double MinErrorRange { get; set; }
        /// <summary>
        /// Starts at zero in PlotPointsOnAxis, so both extremes always include zero.
        /// </summary>
        public double MaxErrorRange { get; set; }


        //this is going to be the lowest and highest numbers along the X axis
        public double MinFlowRange { get; set; }
        public double MaxFlowRange { get; set; }

        GasLinearization LinearizationGraph;
        public GasLinearization GasLinearizationGraph
        {
            get { return LinearizationGraph; }
            set { LinearizationGraph = value; }
        }

        /// <summary>
        /// Data Series
        /// </summary>
        public XyDataSeries<double, double> FlowDataSeries
        {
            get
            {
                return _FlowDataSeries;
            }
            // Private setters mean only PlotPointsOnAxis replaces the series, and each replacement
            // notifies bindings.
            private set
            {
                _FlowDataSeries = value;
                OnPropertyChanged("FlowDataSeries");
            }
        }

        /// <summary>
        /// Data Series
        /// </summary>
        public XyDataSeries<double, double> ErrorDataSeries
        {
            get
            {
                return _ErrorDataSeries;
            }
            private set
            {
                _ErrorDataSeries = value;
                OnPropertyChanged("ErrorDataSeries");
            }
        }

        /// <summary>
        /// INotifyPropertyChanged implementation
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// To notify when a property changes for binding
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a subscriber removed between the check and the
            // call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        /// <summary>
        /// The view uses this string as a resource key to localize the X-axis title.
        /// </summary>
        public string MassFlowRateUnit = string.Empty;

        public GasLinearizationGraphModel(IDeviceContext context, IUnityContainer unityContainer, ClientNDDADevice device)
            : base(context)
        {
            // With a null device the model is left uninitialized: no read, null series and all
            // ranges zero.
            if (device == null)
            {
                return;
            }
            Initialize();
            // The device stored and read from is context.Device. The parameter only decides
            // whether the early return happens.
            Device = _Device = context.Device;
            _DeviceInfo = new MVDeviceData(_Device);
           

            // The device read happens inside the constructor, so each new model reflects the
            // device's values at construction time.
            SyncData();
          
        }

        public void SyncData() 
        {
            ItemValueResultCollection resultsBefore;
            DiagnosticInfoCollection diagBefore;
            ItemCollection itemsBefore = new ItemCollection();
            int index = 0;

            linearizationDataList = new List<LinearizationData>();
            // Rebuilt on every call, so repeated syncs do not hit duplicate-key errors on Add.
            _LinearizationDictionary = new Dictionary<int, string>();

            for (int x = 0; x < _FlowRateItems.Length; x++)
            {
                _LinearizationDictionary.Add(x, _FlowRateItems[x]);
            }

            foreach (string item in _LinearizationItems)
            {
                itemsBefore.Add(new Item(item));
            }

            

            //sync from the device
            if (StatusCode.IsGood(base.Device.Read(new OperationContext(), itemsBefore, out resultsBefore, out diagBefore)))
            {
                

                //Extract the linearization table
                for (; index < 10; index++)
                {
                    // A point is kept only if both its correction and its flow rate are nonzero.
                    // Zeroed slots count as unused table entries.
                    if (Convert.ToDouble(resultsBefore[index].Value) != 0)
                    {
                        if (Convert.ToDouble(resultsBefore[_LinearizationDictionary[index]].Value) != 0)
                        {
                            LinearizationData data = new LinearizationData();

                            data.TotalData = index;
                            data.Corrections = Convert.ToDouble(resultsBefore[index].Value);
                            // Example: a correction of 0.0015 at flow 120 gives ErrorValue -0.15
                            // and a correction-line value of 0.15, both plotted at X = 120.
                            data.ErrorValue = data.Corrections * -100; 
                            data.FlowRate = Convert.ToDouble(resultsBefore[_LinearizationDictionary[index]].Value);
                            linearizationDataList.Add(data);

                        }
                    }
                }
            }

            //Unit label for x-axis
            MassFlowRateUnit = base.Device.GetPrintItemUnit("MassFlowRate");

            // The list is empty when the read failed or every slot was zero. The series then keep
            // their prior values (null for a new model) and the ranges stay at zero.
            if (linearizationDataList.Count != 0)
            {
                PlotPointsOnAxis();
            }

        }


        /// <summary>
        /// Populate the according points on the axis
        /// </summary>
        public void PlotPointsOnAxis()
        {
           
            // New series objects are built each time rather than cleared, so bindings see a
            // property change instead of an in-place edit.
            XyDataSeries<double, double> flowData = new XyDataSeries<double, double>();
            XyDataSeries<double, double> errorData = new XyDataSeries<double, double>();

            // Resetting to zero makes each axis span from zero. MinFlowRange stays 0 unless a flow
            // rate is negative.
            MinErrorRange = 0;
            MaxErrorRange = 0;
            MinFlowRange = 0;
            MaxFlowRange = 0;

            // Sorting by flow appends points in ascending X order, so each line is drawn left to
            // right across the table.
            linearizationDataList = linearizationDataList.OrderBy(x => x.FlowRate).ToList();

            foreach (LinearizationData flowDataList in linearizationDataList)
            {
                
                //Set these maximum ranges for X & Y
                if(flowDataList.ErrorValue < MinErrorRange)
                {
                    MinErrorRange = flowDataList.ErrorValue;
                }
                if (flowDataList.ErrorValue > MaxErrorRange)
                {
                    MaxErrorRange = flowDataList.ErrorValue;
                }
                if (flowDataList.FlowRate < MinFlowRange)
                {
                    MinFlowRange = flowDataList.FlowRate;
                }
                if (flowDataList.FlowRate > MaxFlowRange)
                {
                    MaxFlowRange = flowDataList.FlowRate;
                }

                //Points for the correction line - the correction in percent, the error with its sign reversed
                double legendValue = flowDataList.Corrections * 100;
                
                // The correction line and the error line mirror each other across zero at every
                // flow rate.
                flowData.Append(flowDataList.FlowRate, legendValue);
                errorData.Append(flowDataList.FlowRate, flowDataList.ErrorValue);

            }

            //If one of these properties are 0, then sum of the two values need to be EQUAL to the opposite extreme
            //IF NEGATIVE

            if (MinErrorRange < 0 && MaxErrorRange == 0)
            {
                // Makes the Y range symmetric when all errors are negative: a minimum of -0.3 with
                // maximum 0 becomes -0.3 to 0.3.
                MaxErrorRange = Math.Abs(MinErrorRange);
            }
            
            //IF POSITIVE
            if (MaxErrorRange > 0 && MinErrorRange == 0)
            {
                // Same for all-positive errors: a maximum of 0.5 with minimum 0 gives -0.5 to 0.5.
                // Mixed-sign data is left asymmetric.
                MinErrorRange = Math.Abs(MaxErrorRange) * -1;
            }

            // Update the graph
            FlowDataSeries = flowData;
            // Assigned after the range updates, so by the time bindings are notified the ranges
            // already match the new data.
            ErrorDataSeries = errorData;

        }


    }
}
#endregion
