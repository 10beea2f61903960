/*
 * Computes mass flow, volume flow and density compensation factors from two pressures the user
 * enters and values read from the device. The control fills its text from the resource provider
 * and binds a view model as its data context. It also tells that model to reset whenever the
 * device's PressureUnitCode value changes. The view model loads its defaults once, shortly after
 * creation, through a one-shot dispatcher timer, using tables keyed by the unit code it reads.
 * Pressing the calculate button checks both pressures, reads the device again, and publishes three
 * results with five decimals through property change notifications.
 */
#region

using System;
using NLog;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using MessageBoxImage = System.Windows.MessageBoxImage;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace ProLink.Controls {
  /// <summary>
  /// Interaction logic for MCPressureCompensationCalculator.xaml
  /// </summary>
  public partial class MCPressureCompensationCalculator : ProLinkWidgetControl
    {
        #region Private Members

        /// <summary>
        /// Created in Initialize; until then the click and unit-change handlers have no model to
        /// call into.
        /// </summary>
        private MCPressureCompensationCalcViewModel _MCPressureCompensationCalcViewModel;
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        public MCPressureCompensationCalculator() {
            InitializeComponent();
        }

        #region Public Members

        /// <summary>
        /// Labels are applied first, then the model is created and bound, and only after that is
        /// the unit-change handler attached, because that handler calls into the model. If the
        /// device returns no PressureUnitCode container, no handler is attached and defaults load
        /// only once, from the timer.
        /// </summary>
        public override void Initialize()
        {
            ApplyLabels();
            _MCPressureCompensationCalcViewModel = new MCPressureCompensationCalcViewModel(Context.Device);
            //: Set the MC Pressure Compensation calculator view model as data context.
            DataContext = _MCPressureCompensationCalcViewModel;

            IValueContainer container = Context.Device.GetOrCreateValueContainer("PressureUnitCode");
            if (container != null) {
                container.ValueChanged += OutputTypeContainer_ValueChanged;
            }
        }

        #endregion

        #region "Private Methods"  

        /// <summary>
        /// Each change of the device's pressure unit resets every user entry and result to defaults
        /// and reads the device again. This discards whatever pressures the user had typed.
        /// </summary>
        void OutputTypeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            log.Info("MCPressureCompensationCaluculator:: Window_PreviewGotkeyboardFocus: Refreshed MC Pressure Calculator window items...");
            _MCPressureCompensationCalcViewModel.AssignDefaultValues();
        }

        /// <summary>
        /// Resolves every visible label through the resource provider. The volume and density
        /// headers get a trailing asterisk added to their resource text.
        /// </summary>
        private void ApplyLabels() {
            ExpactedOperatingPressurelabel.Text = Context.ResourceProvider.GetString("ExpectedOperationPressure");
            CalibrationPressureLabel.Text = Context.ResourceProvider.GetString("MCCalibrationPressure");
            FactoryCalibrationNote.Text = Context.ResourceProvider.GetString("MCFactoryCalibrationPreesureNote");
            Empty.Text = Context.ResourceProvider.GetString("EmptySpace");
            MassHeader.Text = Context.ResourceProvider.GetString("MCMassFlow");
            VolumnHeader.Text = string.Format("{0}*", Context.ResourceProvider.GetString("MCVolumeFlow"));
            DensityHeader.Text = string.Format("{0}*", Context.ResourceProvider.GetString("Density"));
            CalculatedCompentation.Text = Context.ResourceProvider.GetString("MCCalculatedCompensation");
            OnlyLiquidNote.Text = Context.ResourceProvider.GetString("MCOnlyLiquidNote");
            btnCalculate.Content = Context.ResourceProvider.GetString("Calculate");
        }

        /// <summary>
        /// All validation, device reading and result formatting happen in the view model; this
        /// handler only forwards the click.
        /// </summary>
        private void btnCalculate_Click(object sender, RoutedEventArgs e) {
            _MCPressureCompensationCalcViewModel.CalculateMVDValuesForPressure();
        }

        #endregion
    }

    #region MCPressureCompensationCalcViewModel Class

    /// <summary>
    /// Holds the two pressure entries, their unit labels and the three computed results as strings
    /// for binding. Each setter raises PropertyChanged with the property's name, so renaming a
    /// property also means changing that string and the XAML binding.
    /// </summary>
    internal class MCPressureCompensationCalcViewModel : INotifyPropertyChanged {
        #region Constructor
        /// <summary>
        /// The timer is enabled here, so its first tick on the creating thread's dispatcher comes
        /// about 300 ms later and runs AssignDefaultValues a single time.
        /// </summary>
        public MCPressureCompensationCalcViewModel(ClientNDDADevice device) {
            _Device = device;
            _PopupTimer = new System.Windows.Threading.DispatcherTimer();
            // Subtracting two DateTime values gives a TimeSpan of roughly 300 ms. It can differ
            // slightly, because Now is read twice.
            _PopupTimer.Interval = DateTime.Now.AddMilliseconds(300) - DateTime.Now;
            _PopupTimer.IsEnabled = true;
            _PopupTimer.Tick += StartReadAfterLoad;
        }
        #endregion

        #region Private Members

        private readonly DispatcherTimer _PopupTimer;
        private readonly ClientNDDADevice _Device;
        private readonly NLog.Logger _Log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Maps the device's pressure unit code, as a string, to the default calibration pressure
        /// text for that unit. A code missing from this table leaves TryGetValue with a null
        /// string. Code "6" matches the 20.00000 that is set before any device read.
        /// </summary>
        private readonly Dictionary<string, string> _CalibrationPressureValues = new Dictionary<string, string> {
                                                                                                                { "1", "553.61401" },
                                                                                                                { "2", "40.72040" },
                                                                                                                { "3", "48.13450" },
                                                                                                                { "4", "14061.78125" },
                                                                                                                { "5", "1034.29797" },
                                                                                                                { "6", "20.00000" },
                                                                                                                { "7", "1.37895" },
                                                                                                                { "8", "1378.95154" },
                                                                                                                { "9", "1406.13928" },
                                                                                                                { "10", "1.40614" },
                                                                                                                { "11", "137895.60938" },
                                                                                                                { "12", "137.89561" },
                                                                                                                { "13", "1034.29797" },
                                                                                                                { "14", "1.36092" },
                                                                                                                { "145", "554.15186" },
                                                                                                                { "237", "0.13790" },
                                                                                                                { "238", "553.60645" },
                                                                                                                { "239", "14061.60352" }
                                                                                                            };
        /// <summary>
        /// Uses the same unit-code keys as the calibration table, but holds the default expected
        /// operating pressure for each unit. Code "6" matches the 1.00000 preset. Both tables must
        /// gain any new unit code together.
        /// </summary>
        private readonly Dictionary<string, string> _ExpectedOperatingPressure = new Dictionary<string, string> {
                                                                                                                    { "1", "27.68070" },
                                                                                                                    { "2", "2.03602" },
                                                                                                                    { "3", "2.30673" },
                                                                                                                    { "4", "703.08905" },
                                                                                                                    { "5", "51.71490" },
                                                                                                                    { "6", "1.00000" },
                                                                                                                    { "7", "0.06894" },
                                                                                                                    { "8", "68.94757" },
                                                                                                                    { "9", "70.30696" },
                                                                                                                    { "10", "0.070307" },
                                                                                                                    { "11", "6894.78027" },
                                                                                                                    { "12", "6.89478" },
                                                                                                                    { "13", "51.714878" },
                                                                                                                    { "14", "0.068046" },
                                                                                                                    { "145", "27.70759" },
                                                                                                                    { "237", "0.00689" },
                                                                                                                    { "238", "27.68032" },
                                                                                                                    { "239", "703.08014" }
                                                                                                                };
        #endregion

        #region Public Members

        /// <summary>
        /// Typed expected operating pressure text. It must parse with float.TryParse before a
        /// calculation runs, and it is the pressure both factor methods subtract the calibration
        /// pressure from.
        /// </summary>
        private string _ExterOperaPressUserValue;
        public string ExterOperaPressUserValue {
            get { return _ExterOperaPressUserValue; }
            set {
                _ExterOperaPressUserValue = value;
                OnPropertyChanged("ExterOperaPressUserValue");
            }
        }
        /// <summary>
        /// Formatting a string value with a numeric pattern leaves its text unchanged, so the unit
        /// label is stored as given.
        /// </summary>
        private string _EOPPressureUnitValue;
        public string EOPPressureUnitValue {
            get { return _EOPPressureUnitValue; }
            set {
                _EOPPressureUnitValue = string.Format("{0:0.0000}", value);
                OnPropertyChanged("EOPPressureUnitValue");
            }
        }
        /// <summary>
        /// Incoming values are already formatted to five decimals by AssignDefaultValues. The
        /// numeric pattern has no effect on string input.
        /// </summary>
        private string _CalibrationPressureUserValue;
        public string CalibrationPressureUserValue {
            get { return _CalibrationPressureUserValue; }
            set {
                _CalibrationPressureUserValue = string.Format("{0:0.0000}", value);
                OnPropertyChanged("CalibrationPressureUserValue");
            }
        }

        private string _CPPressureUnitValue;
        public string CPPressureUnitValue {
            get { return _CPPressureUnitValue; }
            set {
                _CPPressureUnitValue = value;
                OnPropertyChanged("CPPressureUnitValue");
            }
        }

        /// <summary>
        /// Result texts for the three factors are written only by AssignDefaultValues and
        /// CalculateMVDValuesForPressure.
        /// </summary>
        private string _CalculatedMassValue;
        public string CalculatedMassValue {
            get { return _CalculatedMassValue; }
            set {
                _CalculatedMassValue = value;
                OnPropertyChanged("CalculatedMassValue");
            }
        }

        private string _CalculatedVolumnValue;
        public string CalculatedVolumnValue {
            get { return _CalculatedVolumnValue; }
            set {
                _CalculatedVolumnValue = value;
                OnPropertyChanged("CalculatedVolumnValue");
            }
        }

        private string _CalculatedDensityValue;
        public string CalculatedDensityValue {
            get { return _CalculatedDensityValue; }
            set {
                _CalculatedDensityValue = value;
                OnPropertyChanged("CalculatedDensityValue");
            }
        }


        #endregion


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies nothing and checks for subscribers, so setting a property before any binding
        /// attaches is harmless.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Stopping first makes this a one-shot load; without it, defaults would be reapplied every
        /// 300 ms and overwrite user input.
        /// </summary>
        private void StartReadAfterLoad(object sender, EventArgs e) {
            _PopupTimer.Stop();
            AssignDefaultValues();
        }

        /// <summary>
        /// Sets fixed defaults first: 1.00000 for the operating pressure and for all three results,
        /// and 20.00000 for calibration, with PSI as the unit text. Those defaults stay if the read
        /// fails or returns anything other than four results. With four results, both pressures are
        /// replaced by the table entries for the unit code at index 2, and both unit labels take
        /// that code's enumeration label from the resource provider.
        /// </summary>
        public void AssignDefaultValues() {
            // Receives the converted value boxed as an object; the format strings below read it
            // through string.Format.
            object paramConvertedValue = 0f;
            LanguageNeutralConvertor.ConvertValueToNativeType("float", "1.00000", out paramConvertedValue);
            ExterOperaPressUserValue = string.Format("{0:0.00000}", paramConvertedValue); //1.00000
            EOPPressureUnitValue = "PSI";
            CalculatedMassValue = string.Format("{0:0.00000}", paramConvertedValue);
            CalculatedVolumnValue = string.Format("{0:0.00000}", paramConvertedValue);
            CalculatedDensityValue = string.Format("{0:0.00000}", paramConvertedValue);

            LanguageNeutralConvertor.ConvertValueToNativeType("float", "20.00000", out paramConvertedValue);
            CalibrationPressureUserValue = string.Format("{0:0.00000}", paramConvertedValue); //20.00000
            CPPressureUnitValue = "PSI";

            // Result positions follow the item order in ReadDeviceData: 0 mass effect, 1 density
            // effect, 2 pressure unit code, 3 density.
            ItemValueResultCollection assignDefaultValueResults = ReadDeviceData();
            if (assignDefaultValueResults != null && assignDefaultValueResults.Count == 4) {
                EnumItemDefinition selectedPressureUnit = _Device.NDDADeviceConfiguration.GetEnumeration("PressureUnitCodeEnumeration").GetItemMatchingValue(assignDefaultValueResults[2].Value);
                string tempValue = string.Empty;
                // The unit code value is turned into text to match the string keys of both tables,
                // for example a value of 6 looks up "6".
                _CalibrationPressureValues.TryGetValue(assignDefaultValueResults[2].Value.ToString(), out tempValue);
                LanguageNeutralConvertor.ConvertValueToNativeType("float", tempValue, out paramConvertedValue);
                CalibrationPressureUserValue = string.Format("{0:0.00000}", paramConvertedValue);

                _ExpectedOperatingPressure.TryGetValue(assignDefaultValueResults[2].Value.ToString(), out tempValue);
                LanguageNeutralConvertor.ConvertValueToNativeType("float", tempValue, out paramConvertedValue);
                ExterOperaPressUserValue = string.Format("{0:0.00000}", paramConvertedValue);
                // One chained assignment gives both unit labels the same text, so the two
                // pressures always show the same unit.
                EOPPressureUnitValue = CPPressureUnitValue = _Device.Context.ResourceProvider.GetString(selectedPressureUnit.Label);
            }
        }

        /// <summary>
        /// Reads four named items in one low-priority request. When the read throws, the error is
        /// logged and the empty collection created before the call is returned, so callers see a
        /// count of zero instead of an exception.
        /// </summary>
        private ItemValueResultCollection ReadDeviceData()
        {
            // Create a collection of items to read
            ItemCollection deviceData = new ItemCollection();
            // The order of these names fixes the result indices used by AssignDefaultValues and
            // CalculateMVDValuesForPressure; reordering them changes which value each calculation
            // uses.
            foreach (string item in new[] { "MassFlowPressureEffectfromPDS", "DensityPressureEffectfromPDS", "PressureUnitCode", "Density" }) 
            {
                deviceData.Add(new Item(item));
            }

            ItemValueResultCollection deviceDataResults = new ItemValueResultCollection();
            DiagnosticInfoCollection diagnosticInfo = new DiagnosticInfoCollection();
            try {
                // Device results replace the empty collection only when the read returns normally.
                _Device.Read(new OperationContext(IOPriority.Low), deviceData, out deviceDataResults, out diagnosticInfo);
                return deviceDataResults;
            } catch (Exception ex) {
                _Log.Error(string.Format("MCPressureCompensationCalcViewModel.ReadDeviceData(): {0}", ex));
            }
            return deviceDataResults;
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// Both pressure texts must parse as floats, otherwise a warning is shown and nothing is
        /// read or changed. The parsed value is discarded, because the factor methods parse the
        /// texts again. The mass factor divided by the density factor gives the volume factor.
        /// </summary>
        internal void CalculateMVDValuesForPressure()
        {
            float testPressure;
            if (!float.TryParse(ExterOperaPressUserValue.ToString(), out testPressure) || !float.TryParse(CalibrationPressureUserValue.ToString(), out testPressure))
            {
                ProlinkMessageBox.Show(_Device.Context.ResourceProvider.GetString("EnterValidNumericValueWarnningMsg"),
                                         _Device.Context.ResourceProvider.GetString("PLIII"), MessageBoxButtons.OK,
                                         MessageBoxImage.Warning);
                return;
            }

            ItemValueResultCollection calculateResult = ReadDeviceData();
            // A failed read returns an empty collection, so the previous results stay on screen.
            if (calculateResult.Count <= 0)
                return;

            // Uses indices 0, 1 and 3: the two pressure effects and the density read from the
            // device.
            float massFlowMF = CalculateMassFlowMF(calculateResult[0].Value);
            float densityMF = CalculateDensityMF(calculateResult[1].Value, calculateResult[3].Value);
          
            //: Set the calculated value in display string..
            CalculatedMassValue = string.Format("{0:0.00000}", massFlowMF);
            CalculatedDensityValue = string.Format("{0:0.00000}", densityMF);
            // For example, a mass factor of 0.99810 and a density factor of 1.00500 give 0.99810 /
            // 1.00500 ≈ 0.99313.
            CalculatedVolumnValue = string.Format("{0:0.00000}", massFlowMF / densityMF);
        }

        /// <summary>
        /// Computes 1 + effect × (operating − calibration) / 100. Any text that fails to parse
        /// counts as zero, so an unreadable effect gives exactly 1. For example, an effect of 0.01
        /// with pressures 1 and 20 gives 1 + 0.01 × (−19) / 100 = 0.9981.
        /// </summary>
        float CalculateMassFlowMF(object massPeffect)
        {
            float massFlowMF = 0f, massFlowRate = 0f, calibratedPressure = 0f;
            float.TryParse(massPeffect.ToString(), out massFlowRate);
            // Despite its name, massFlowMF holds the operating pressure here, not the factor.
            float.TryParse(ExterOperaPressUserValue.ToString(), out massFlowMF);
            float.TryParse(CalibrationPressureUserValue.ToString(), out calibratedPressure);

            return 1 + (massFlowRate * (massFlowMF - calibratedPressure)) / 100;
        }

        /// <summary>
        /// Computes 1 + effect × (operating − calibration) / density, dividing by the device
        /// density instead of 100. For example, an effect of 0.5, pressures 30 and 20, and a
        /// density of 1000 give 1 + 0.5 × 10 / 1000 = 1.005.
        /// </summary>
        float CalculateDensityMF(object densityPeffect, object densityValue)
        {
            float densityMF = 0f, densityRate = 0f, calibrationPressure = 0f, densityCount = 0f;
            float.TryParse(densityPeffect.ToString(), out densityRate);
            float.TryParse(ExterOperaPressUserValue.ToString(), out densityMF);
            float.TryParse(CalibrationPressureUserValue.ToString(), out calibrationPressure);
            float.TryParse(densityValue.ToString(), out densityCount);
            // This is float division, so a density read or parsed as zero gives an infinite or NaN
            // result instead of throwing.
            return 1 + (densityRate * (densityMF - calibrationPressure)) / densityCount;
        }
        #endregion

    }

    #endregion
}
