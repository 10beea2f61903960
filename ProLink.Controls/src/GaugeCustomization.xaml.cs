/*
 * Code-behind for a WPF panel that lets the user pick how a smart gauge's scale range is built
 * (from the device's 4–20 mA output range, from sensor limits, or from a typed custom range) and
 * how many tick marks it draws, previewing each choice on NewSmartGaugeControl's gauge. Initialize
 * must run first: it sets the string provider, applies captions and fetches the GaugeSettings
 * object for this gauge, which every save, restore and tick-mark method then reads or writes.
 * SetGaugeOptions restores the saved mode into the radio buttons, resolving device ranges through
 * Readvalue and device reads and falling back to sensor limits or the custom range when a source
 * is missing, equal or inverted. Ok and Apply validate through SaveSettings, copy the radio state
 * into the settings object and raise WindowClose, while Cancel and Reset reload from the saved
 * settings. Live value changes from the data item are marshalled onto the UI thread and ignored
 * once the control has unloaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Timers;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using NLog;
using ProLink.StringProvider;

namespace ProLink.Controls
{    
    public partial class GaugeCustomization : ProLinkDataControl
    {
       
        #region Fields
              
        /// <summary>
        /// Class logger; SetGaugeOptions, IsSensorLimitAvailabe, SettingCustomerRangeText and
        /// settingSensorRangeText write caught exceptions here instead of rethrowing them.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Parameterless signature that lets SetNewGaugeValue queue itself onto the control's
        /// Dispatcher when a value change arrives on a non-UI thread.
        /// </summary>
        private delegate void SetNewGaugeValueDelegate();
        /// <summary>
        /// Backing store for Value, registered as a string with an empty-string default; Value
        /// below is its CLR wrapper.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(GaugeCustomization), new UIPropertyMetadata(""));
        /// <summary>
        /// Names of the three range radio buttons, resolved with FindName inside GaugeLayout.
        /// SaveGaugeOptions walks them in this order and each checked branch rewrites all three
        /// mode flags, so if several were checked the later one in this list would win;
        /// SetGaugeOptions restores them in the same order.
        /// </summary>
        private string[] _ControlNames = new string[] { "rbtnOutputRange", "rbtnSensorLimits", "rbtnCustomRange" };
        private ResourceProvider _stringProvider;
        /// <summary>
        /// Scratch slot reused by the FindName loops in SaveGaugeOptions and SetGaugeOptions; its
        /// value matters only within a single loop iteration.
        /// </summary>
        private object _Item;
        /// <summary>
        /// True from construction until the Unloaded event; both data item change handlers check it
        /// so that value updates arriving after unload do not touch the gauge.
        /// </summary>
        private bool _IsOpen = true;
        /// <summary>
        /// Settings key built in Initialize from the gauge definition; for example a definition
        /// named Flow with data item MassFlowRate gives GaugeFlow-MassFlowRate.
        /// </summary>
        public string section = string.Empty;
        /// <summary>
        /// Range and tick-mark choices for this gauge, fetched from the device settings in
        /// Initialize and null until then. The range mode is held as three "1"/"0" string flags:
        /// DefaultRange marks the custom range, OutputRange and SensorLimitRange the other two.
        /// </summary>
        private GaugeSettings Gaugecontrolsettings;
        #endregion

        #region Properties

        /// <summary>
        /// CLR accessor over ValueProperty, so bindings and code read and write one stored string.
        /// </summary>
        public string Value
        {
            get { return (string)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        public ItemValueResultCollection ItemResultCollection { get; set; }

        #endregion

        #region Ctor and overrides

        /// <summary>
        /// Constructor for the Smart Gauge Custom Control
        /// </summary>
        public GaugeCustomization()
        {
            // Builds the XAML elements; every named control used below (radio buttons, range text
            // boxes, tick-mark inputs, GaugeLayout) exists only after this call.
            InitializeComponent();
            // Unloading is treated as closing the window: the handler raises WindowClose and then
            // stops live value updates.
            this.Unloaded += GaugeCustomization_Unloaded;
        }

        #endregion

        #region Events

        /// <summary>
        /// Method to trigger before closing the window.
        /// </summary>
        public event GaugeCustomizeWindowClose WindowClose;

        #endregion        

        #region Methods

        /// <summary>
        /// Raises WindowClose when anything has subscribed. Ok, Apply and Cancel call it after
        /// their own work, and the Unloaded handler calls it as well.
        /// </summary>
        protected virtual void OnWindowClose()
        {
            if (this.WindowClose != null)
            {
                this.WindowClose();
            }
        }

        /// <summary>
        /// Sets every caption from _stringProvider by resource key, so _stringProvider must already
        /// be assigned; Initialize does that just before calling this.
        /// </summary>
        private void ApplyLabel()
        {
            GrpBoxRange.Header = _stringProvider.GetString("Range");
            rbtnCustomRange.Content = _stringProvider.GetString("UseCustomRange");
            rbtnOutputRange.Content = _stringProvider.GetString("UseOutputRange");
            rbtnSensorLimits.Content = _stringProvider.GetString("UseSensorLimits");
            GrpBoxCustomRange.Header = _stringProvider.GetString("CustomRange");
            txtblkLowValue.Text = _stringProvider.GetString("LowValue");
            txtblkHighValue.Text = _stringProvider.GetString("HighValue");
            GrpBoxTickMarks.Header = _stringProvider.GetString("TickMarks");
            txtblkMinorTickMarks.Text = _stringProvider.GetString("MinorTickMarks");
            txtblkMajorTickMarks.Text = _stringProvider.GetString("MajorTickMarks");                           
            btnOk.Content = _stringProvider.GetString("ok");
            btnApply.Content = _stringProvider.GetString("Apply");
            btnReset.Content = _stringProvider.GetString("Reset");
            btnCancel.Content = _stringProvider.GetString("Cancel");
            GrpSmartGuagePreviewTxt.Header = _stringProvider.GetString("Preview");         
        }
        /// <summary>
        /// Must run before any option, save or tick-mark method. The order matters: the provider is
        /// needed by ApplyLabel, and the section key must exist before the settings are fetched.
        /// SetGaugeOptions later replaces the self DataContext set here with the gauge's own.
        /// </summary>
        public override void Initialize()
        {
            _stringProvider = NewSmartGaugeControl.Context.ResourceProvider as ResourceProvider;

            // Used for Translation
            ApplyLabel();

            section = "Gauge" + NewSmartGaugeControl.Definition.Name + "-" + NewSmartGaugeControl.Definition.DataItem;
            // All later reads and writes of range flags, custom limits and tick counts go through
            // this one object, so a different section string binds the dialog to different saved
            // settings.
            Gaugecontrolsettings = NewSmartGaugeControl.Context.Device.Settings.GetGuageSettings(section);

            // Binding to itself lets the XAML reach members such as Value until SetGaugeOptions
            // swaps the DataContext.
            this.DataContext = this;
        }
        /// <summary>
        /// Fires when Gauge Window Closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GaugeCustomization_Unloaded(object sender, RoutedEventArgs e)
        {            
            // Listeners hear of the close before _IsOpen turns false; after that, value
            // notifications no longer reach SetNewGaugeValue.
            this.OnWindowClose();
            _IsOpen = false;
        }

        /// <summary>
        /// Data Item Changed Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemModelDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to changes of the Value property and only while the control is loaded;
            // every other property notification is ignored.
            if (e.PropertyName == "Value" && _IsOpen)
            {                
                this.SetNewGaugeValue();                
            }
        }

        /// <summary>
        /// Pushes the data item's latest value into the preview gauge. The gauge must be touched on
        /// the UI thread, so a call from another thread re-enters this method through
        /// Dispatcher.Invoke, which blocks the caller until the UI thread has run it. A null value
        /// leaves the gauge unchanged.
        /// </summary>
        public void SetNewGaugeValue()
        {
            if (this.Dispatcher.CheckAccess())
            {                
                if (NewSmartGaugeControl.DataItem.Value != null)
                {
                    if (NewSmartGaugeControl.DataItem.Value == (object)0.0)
                    {
                            NewSmartGaugeControl.Guage.CurrentValue += 0.000010;
                    }
                    else
                    {
                        NewSmartGaugeControl.Guage.CurrentValue = Convert.ToDouble(NewSmartGaugeControl.DataItem.Value);
                    }
                    // Passes the gauge's resulting current value, not the raw data item value, on
                    // to ValueChanged.
                    NewSmartGaugeControl.ValueChanged(NewSmartGaugeControl.Guage.CurrentValue);
                }
            }
            else
            {
                // Synchronous marshal: the calling thread waits while the UI thread runs this same
                // method and takes the CheckAccess branch.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetNewGaugeValueDelegate(this.SetNewGaugeValue));
            }
        }

        /// <summary>
        /// For Ok button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
             // On failed validation nothing else happens and the dialog stays open behind the
             // message box SaveSettings showed. On success Ok clears CanApplySettings, whereas
             // Apply sets it to true, and both then raise WindowClose.
             if(this.SaveSettings())
             {
                 NewSmartGaugeControl.CanApplySettings = false;
                 this.OnWindowClose();
             }
        }

        /// <summary>
        /// To save Settings
        /// </summary>
        public bool SaveSettings()
        {
            double result;

            // Validation applies only to the custom range; output range and sensor limits come
            // from the device and are saved without checks.
            if (rbtnCustomRange.IsChecked == true)
            {
                // Both boxes must parse as doubles in the current culture; if either fails, an
                // error message is shown and nothing is written.
                if(!double.TryParse(CustomRangeLowValue.Text,out result) || !double.TryParse(CustomRangeHighValue.Text, out result))
                {
                    ProlinkMessageBox.Show(NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeLimit"), NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    return false;
                }
                // The custom range must contain the gauge's current reading, with equality
                // allowed: at a current value of 50, a low value of 50 passes and 60 is rejected.
                if (Convert.ToDouble(CustomRangeLowValue.Text) > NewSmartGaugeControl.Guage.CurrentValue)
                {
                    ProlinkMessageBox.Show(NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeLowLimit"), NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                // Mirror of the low check: at a current value of 50, a high value of 40 is
                // rejected and 50 or more passes. Together the checks imply low ≤ high, since low
                // ≤ current ≤ high.
                if(Convert.ToDouble(CustomRangeHighValue.Text) < NewSmartGaugeControl.Guage.CurrentValue)
                {
                    ProlinkMessageBox.Show(NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeHighLimit"), NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }

            // Writes the chosen mode into Gaugecontrolsettings and marks the gauge displayable;
            // reached only when validation passed or was not needed.
            SaveGaugeOptions();
            NewSmartGaugeControl.CanGuageDisplay = true;
            return true;
        }

        /// <summary>
        /// Copies the radio state into Gaugecontrolsettings. For the checked button it sets that
        /// mode's flag to "1" and the other two to "0" and stores the tick-mark counts; the custom
        /// range also stores its two limits. If no button is checked nothing is written, not even
        /// tick marks. The custom text is converted without checks, so a caller other than
        /// SaveSettings must ensure both boxes hold numbers.
        /// </summary>
        public void SaveGaugeOptions()
        {
            string CustomRange = string.Empty;
            
            foreach (string _ControlName in _ControlNames)
            {
                _Item = this.GaugeLayout.FindName(_ControlName);

                if (_Item is RadioButton)
                {
                    RadioButton tempButton = _Item as RadioButton;

                    // Convert.ToInt32 of the nullable check state gives 1 for true and 0 for false
                    // or null, so inside the checked branch below this string is always "1".
                    CustomRange = Convert.ToInt32(tempButton.IsChecked).ToString();

                    if (tempButton.IsChecked == true)
                    {
                        // The custom range is recorded through the DefaultRange flag; the limits
                        // stored here are what SettingCustomerRangeText later reloads into the
                        // text boxes.
                        if (tempButton.Name == "rbtnCustomRange")
                        {                                                                      
                                Gaugecontrolsettings.CustomRangeLowValue = Convert.ToDouble(CustomRangeLowValue.Text);
                                Gaugecontrolsettings.CustomRangeHighValue = Convert.ToDouble(CustomRangeHighValue.Text);                            
                                Gaugecontrolsettings.DefaultRange = CustomRange;
                                Gaugecontrolsettings.OutputRange = "0";
                                Gaugecontrolsettings.SensorLimitRange = "0";
                                SaveTextValues();                           
                        }
                        // Sensor mode stores only its flag; the limits are read again through
                        // settingSensorRangeText whenever the mode is restored.
                        if (tempButton.Name == "rbtnSensorLimits")
                        {                            
                            Gaugecontrolsettings.SensorLimitRange = CustomRange;                            
                            Gaugecontrolsettings.OutputRange = "0";                            
                            Gaugecontrolsettings.DefaultRange = "0";
                            SaveTextValues();
                        }
                        // Output mode likewise stores only its flag; ReadRangeTextValues
                        // recomputes the range from the 4 mA and 20 mA values on restore.
                        if (tempButton.Name == "rbtnOutputRange")
                        {
                            Gaugecontrolsettings.OutputRange = CustomRange;                                                
                            Gaugecontrolsettings.SensorLimitRange = "0";                                                
                            Gaugecontrolsettings.DefaultRange = "0";            
                            SaveTextValues();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the two tick-mark inputs as whole numbers; SetTickMarks later loads them back
        /// into the same controls.
        /// </summary>
        public void SaveTextValues()
        {            
            Gaugecontrolsettings.MajorTickMarks = Convert.ToInt32(this.MajorTickMarks.Value);
            Gaugecontrolsettings.MinorTickMarks = Convert.ToInt32(this.MinorTickMarks.Value);        
        }

        /// <summary>
        /// Method for Setting saved options
        /// </summary>       
        public void SetGaugeOptions()
        {
            // Records whether any saved flag selected a mode; if none did, the output range
            // becomes the default below.
            bool AnyGaugeDisplaySettled = false;

            // Rebinds the data item by name and adds the value-change handler; this runs on every
            // call, including the calls from Cancel and Reset.
            this.SetDataItem(NewSmartGaugeControl.DataItem.Name);
            if (NewSmartGaugeControl.DataItem != null)
                NewSmartGaugeControl.DataItem.PropertyChanged += new PropertyChangedEventHandler(this.DataItem_PropertyChanged);

            // Any exception here is logged and swallowed, leaving radio buttons, tick marks and
            // DataContext in whatever state they had reached.
            try
            {
                foreach (string _ControlName in _ControlNames)
                {
                    _Item = this.GaugeLayout.FindName(_ControlName);

                    if (_Item != null && _Item is RadioButton)
                    {
                        RadioButton tempButton = _Item as RadioButton;

                        // After restoring the saved custom limits, the output and sensor buttons
                        // are disabled when their source is unavailable, so the user cannot switch
                        // to a range that cannot be built.
                        if (tempButton.Name == "rbtnCustomRange" && Gaugecontrolsettings.DefaultRange == "1")
                        {
                            tempButton.IsChecked = true;   
                            SettingCustomerRangeText();

                            if(!IsOutputRangeAvailable())
                            {
                                rbtnOutputRange.IsEnabled = false;
                            }
                            if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                            {
                                rbtnSensorLimits.IsEnabled = false;
                            }
                            NewSmartGaugeControl.Guage.DrawScale();                           
                            AnyGaugeDisplaySettled = true;
                        }

                        // Sensor mode reloads live limits for the gauge's data item;
                        // settingSensorRangeText may itself fall back to the custom range when
                        // those limits are unusable.
                        if (tempButton.Name == "rbtnSensorLimits" && Gaugecontrolsettings.SensorLimitRange == "1")
                        {
                            tempButton.IsChecked = true;
                            settingSensorRangeText(NewSmartGaugeControl.DataItem.Definition.Name);
                            NewSmartGaugeControl.Guage.DrawScale();                       
                            AnyGaugeDisplaySettled = true;

                            if (!IsOutputRangeAvailable())
                            {
                                rbtnOutputRange.IsEnabled = false;
                            }
                        }
                        
                        // Output mode recomputes the range from the 4–20 mA configuration;
                        // ReadRangeTextValues may move the selection to sensor limits or custom
                        // range when that range is missing, equal or inverted.
                        if (tempButton.Name == "rbtnOutputRange" && Gaugecontrolsettings.OutputRange == "1")
                        {
                            tempButton.IsChecked = true;                           
                            ReadRangeTextValues();
                            NewSmartGaugeControl.Guage.DrawScale();
                            AnyGaugeDisplaySettled = true;

                            if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                            {
                                rbtnSensorLimits.IsEnabled = false;
                            }
                        }
                       
                    }
                }
                
                // Fallback when no flag is "1", for example a section with no saved choice: output
                // range is tried first and ReadRangeTextValues redirects it when unusable.
                if (!AnyGaugeDisplaySettled)
                {
                    rbtnOutputRange.IsChecked = true;                                                                                                 
                    ReadRangeTextValues();
                    NewSmartGaugeControl.Guage.DrawScale();
                    AnyGaugeDisplaySettled = true;

                    // ReadRangeTextValues may already have selected sensor limits; availability is
                    // checked, and the button disabled, only when it did not.
                    if(rbtnSensorLimits.IsChecked == false)
                    {
                        if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                        {
                            rbtnSensorLimits.IsEnabled = false;
                        }
                    }
                }
                // Tick marks are applied after the range, so the DrawScale inside SetTickMarks
                // draws with the final limits.
                SetTickMarks();
                // From here on the dialog binds to the gauge's DataContext instead of to itself as
                // set in Initialize.
                this.DataContext = NewSmartGaugeControl.Guage.DataContext;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured - " + ex.ToString());
            }
        }

        /// <summary>
        /// Reports whether the output range, the values configured at 4 mA and 20 mA, can serve as
        /// the scale for this gauge's data item. It works out which data items the primary and
        /// secondary outputs carry, then needs the matching pair of limits to be present and
        /// numerically different. Reads go through Readvalue, so missing tags lead to false.
        /// ReadRangeTextValues resolves the outputs the same way with a few extra device cases.
        /// </summary>
        private bool IsOutputRangeAvailable()
        {
            EnumItemDefinition Primarytemp = null;
            EnumItemDefinition Secondarytemp = null;
            EnumerationDefinition PVTemp = null;

            if (NewSmartGaugeControl.Context != null)
            {
                // && binds tighter than ||, so this reads (Liquid and IsTMREnabled) or
                // IsTBRETOEnabled; the enumeration chosen maps output variable codes to data item
                // names.
                if (NewSmartGaugeControl.Context.Device.IsFeatureEnabled("Liquid") && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsTMREnabled") || NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsTBRETOEnabled"))
                {
                    PVTemp = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("ETOEnabledPVEnumeration");
                }
                else
                {
                    PVTemp = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                }

                // The primary output's variable code, read as text, is matched to an enumeration
                // item by value; a missing tag or blank reading leaves Primarytemp null.
                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("PrimaryMAOVariableCode") != null)
                {
                    string Primary = Readvalue("PrimaryMAOVariableCode");

                    if (!string.IsNullOrWhiteSpace(Primary))
                    {
                        Primarytemp = PVTemp.GetItemMatchingValue(Primary);
                    }
                }

                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("SecondaryVariableCodeHART") != null)
                {
                    string Secondary = Readvalue("SecondaryVariableCodeHART");

                    if (!string.IsNullOrWhiteSpace(Secondary))
                    {
                        Secondarytemp = PVTemp.GetItemMatchingValue(Secondary);
                    }
                }

                string PVLimitDataItem = string.Empty;
                string SVLimitDataItem = string.Empty;

                if (Primarytemp != null)
                {
                    PVLimitDataItem = Primarytemp.Name;
                }

                // Device type 30 always treats the primary output as MassFlowRate, whatever the
                // code mapping gave.
                if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 30)
                {
                    PVLimitDataItem = "MassFlowRate";
                }

                // The secondary output counts only when channel B or C is assigned type "3", when
                // neither assignment is present or readable, or on device type 38; device types 42
                // and 52 never use it.
                if (Secondarytemp != null)
                {
                    
                    // hartOutputA holds the channel B assignment and hartOutputC channel C; each
                    // stays or becomes an empty string when its tag is missing.
                    string hartOutputA = string.Empty;
                    string hartOutputC = string.Empty;

                    string hartValue = "3";

                    NDDADataItemDefinition hartOutputStatusA = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                    if (hartOutputStatusA != null)
                    {
                        hartOutputA = Readvalue("OutputChannelBTypeAssignment");                        
                    }

                    if (hartOutputStatusA == null)
                    {
                        hartOutputA = "";
                    }

                    NDDADataItemDefinition hartOutputStatusC = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment");
                    if (hartOutputStatusC != null)
                    {
                        hartOutputC = Readvalue("OutputChannelCTypeAssignment");                       
                    }

                    if (hartOutputStatusC == null)
                    {
                        hartOutputC = "";
                    }

                    if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode != 42 && NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode != 52)
                    {
                        if (hartOutputA == hartValue || hartOutputC == hartValue || (string.IsNullOrWhiteSpace(hartOutputA)
                             && string.IsNullOrWhiteSpace(hartOutputC) || NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 38))
                        {
                            SVLimitDataItem = Secondarytemp.Name;
                        }
                        else
                        {
                            SVLimitDataItem = string.Empty;
                        }
                    }
                }               
                // The primary match is tested first, so if both outputs carry this data item the
                // primary limits decide. Example: 4 mA value "0" and 20 mA value "100" give true,
                // "50" and "50" give false. Unlike ReadRangeTextValues, an inverted pair such as
                // 100 and 0 still counts as available here.
                if (PVLimitDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string LowerLimit = Readvalue("PrimaryVariableAt4mA");
                    string UpperLimit = Readvalue("PrimaryVariableAt20mA");

                    if (!string.IsNullOrWhiteSpace(LowerLimit) && !string.IsNullOrWhiteSpace(UpperLimit))
                    {
                        if (Convert.ToDouble(LowerLimit) != Convert.ToDouble(UpperLimit))
                        {
                            return true;
                        }                        
                    }
                }
                else if (SVLimitDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string LowerLimit = Readvalue("SecondaryVariableAt4mA");
                    string UpperLimit = Readvalue("SecondaryVariableAt20mA");

                    if (!string.IsNullOrWhiteSpace(LowerLimit) && !string.IsNullOrWhiteSpace(UpperLimit))
                    {
                        if (Convert.ToDouble(LowerLimit) != Convert.ToDouble(UpperLimit))
                        {
                            return true;
                        }                        
                    }
                }
                else
                {
                    // Neither output carries this data item, so no output range can be offered.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports whether usable sensor limits exist for the named data item, along routes that
        /// parallel settingSensorRangeText. Some routes write ProcessVariableCode to the device
        /// before reading the limits, so this check changes that device value. Exceptions are
        /// logged and reported as false.
        /// </summary>
        private bool IsSensorLimitAvailabe(string Name)
        {
            // Empty-string defaults: when no read replaces them, ValidateSensorLimit sees two
            // equal strings and returns false without trying to convert them.
            object sensorUpperLimit = string.Empty;
            object sensorLowerLimit = string.Empty;

            try
            {
                // Non-HART devices, and device type 7, take limit tag names from the data item
                // definition; other devices go through the process-variable code in the else
                // branch.
                if (NewSmartGaugeControl.Context.Device.IsFeatureSetMatch("Not IsHart") || NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 7)
                {
                    double SensorMaxLimit = -1;
                    double SensorMinLimit = -1;

                    // The definition names the tags that hold the item's lower and upper sensor
                    // limits; a null definition or a null limit name ends in false.
                    DataItemDefinition item = NewSmartGaugeControl.Context.Device.GetDataItemDefinition(Name);

                    if (item != null)
                    {
                        if (item.SensorLowerLimit != null && item.SensorUpperLimit != null)
                        {
                            if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 7)
                            {
                                // Device type 7 only offers sensor limits for the item its primary
                                // output carries: code 0 with MassFlowRate, 3 with Density, 1 with
                                // Temperature. Any other pairing returns false at once.
                                int PrimaryVariable = NewSmartGaugeControl.Context.Device.ReadValue<int>("PrimaryMAOVariableCode");
                              
                                if ((PrimaryVariable == 0 && Name == "MassFlowRate") || (PrimaryVariable == 3 && Name == "Density") || (PrimaryVariable == 1 && Name == "Temperature"))
                                {                                   
                                  
                                    EnumerationDefinition temp = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                                    if (temp != null)
                                    {
                                        EnumItemDefinition tempItem = temp.GetItemMatchingName(Name);
                                        if (tempItem != null && tempItem.Value != null)
                                        {                                           
                                            // ProcessVariableCode is written before the two reads,
                                            // pairing the limits read with the variable just
                                            // selected; keep that order.
                                            NewSmartGaugeControl.Context.Device.Write("ProcessVariableCode", tempItem.Value);
                                            NewSmartGaugeControl.Context.Device.Read("ProcessVariableLowerSensorLimit", out sensorLowerLimit);
                                            NewSmartGaugeControl.Context.Device.Read("ProcessVariableUpperSensorLimit", out sensorUpperLimit);
                                        }
                                    }                                  
                                }
                                else
                                {
                                    return false;
                                }

                            }
                            else
                            {
                                // Both limit tags must exist in the device configuration;
                                // otherwise there is nothing to read.
                                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(item.SensorLowerLimit) == null || NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(item.SensorUpperLimit) == null)
                                {
                                    return false;
                                }

                                // The GSV volume-flow limit pair is treated as unavailable on
                                // devices with the Modbus feature.
                                if (item.SensorLowerLimit == "LowGSVVolumeFlowLimitOfSensor" && item.SensorUpperLimit == "HighGSVVolumeFlowLimitOfSensor")
                                {
                                    if(NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus"))
                                    {
                                        return false;
                                    }
                                }
                                // Limits fixed in the configuration count as available without a
                                // device read, and their values are not compared, unlike read
                                // limits, which go through ValidateSensorLimit.
                                if (GetFixedSensorLimitValue(item.SensorLowerLimit, out SensorMinLimit) && GetFixedSensorLimitValue(item.SensorUpperLimit, out SensorMaxLimit))
                                {
                                    return true;
                                }
                                else
                                {
                                    // Otherwise both limits are read from the device by their tag
                                    // names and checked below.
                                    NewSmartGaugeControl.Context.Device.Read(item.SensorLowerLimit, out sensorLowerLimit);
                                    NewSmartGaugeControl.Context.Device.Read(item.SensorUpperLimit, out sensorUpperLimit);                               
                                }

                            }
                            return (ValidateSensorLimit(sensorLowerLimit, sensorUpperLimit));

                        }                       
                    }
                }
                 else
                {
                    // HART devices other than type 7 select the item by its PVEnumeration value,
                    // write it to the device and read the process-variable limits; a missing
                    // enumeration or item leaves both limits empty, so the result is false.
                    EnumerationDefinition temp = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                    if (temp != null)
                    {
                        EnumItemDefinition tempItem = temp.GetItemMatchingName(Name);
                        if (tempItem != null && tempItem.Value != null)
                        {                           
                            NewSmartGaugeControl.Context.Device.Write("ProcessVariableCode", tempItem.Value);
                            NewSmartGaugeControl.Context.Device.Read("ProcessVariableLowerSensorLimit", out sensorLowerLimit);
                            NewSmartGaugeControl.Context.Device.Read("ProcessVariableUpperSensorLimit", out sensorUpperLimit);
                        }
                    }
                    return (ValidateSensorLimit(sensorLowerLimit, sensorUpperLimit));
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured - " + ex.ToString());
            }
            return false;
            
        }
        
        private bool ValidateSensorLimit(object SensorLowerLimit,object SensorUpperLimit)
        {
            if (SensorLowerLimit != null && SensorUpperLimit != null)
            {
                if (SensorLowerLimit.ToString() != SensorUpperLimit.ToString() && Convert.ToDouble(SensorLowerLimit) < Convert.ToDouble(SensorUpperLimit))
                {
                   return true;
                }
                else
                {
                   return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up a limit's configuration tag and parses its FixedValue. Returns false with value
        /// -1 for a blank name, a missing tag or a blank FixedValue; otherwise returns the parse
        /// result, and a failed parse leaves value at 0, as double.TryParse does.
        /// </summary>
        private bool GetFixedSensorLimitValue(string dataItem,out double value)
        {            
            value = -1;
            var retVal = false;

            if (string.IsNullOrWhiteSpace(dataItem))
            {
                return retVal;
            }
            NDDADataItemDefinition item = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(dataItem);
            if (item != null)
            {
                if (!string.IsNullOrWhiteSpace(item.FixedValue))
                {
                    return Double.TryParse(item.FixedValue, out value);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Data Item Changed Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Attached by SetGaugeOptions; like ItemModelDataItem_PropertyChanged it updates the
            // gauge only on Value changes while the control is loaded.
            if (e.PropertyName == "Value" && _IsOpen)
            {               
                this.SetNewGaugeValue();                
            }
        }

        /// <summary>
        /// For Cancel Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reloads every range and tick-mark choice from the saved settings, discarding unsaved
            // edits in the preview, before closing.
            this.SetGaugeOptions();
            // Cleared as in Ok; Apply is the handler in this class that sets it to true.
            NewSmartGaugeControl.CanApplySettings = false;
            this.OnWindowClose();
        }

        /// <summary>
        /// Event for output Range button Check/Click event.
        /// </summary>       
        private void rbtnOutputRange_Click(object sender, RoutedEventArgs e)
        {
            // The custom-range boxes are disabled while the range comes from the 4–20 mA values,
            // but only when both boxes exist.
            if (this.CustomRangeLowValue != null && this.CustomRangeHighValue != null)
            {
                this.CustomRangeLowValue.IsEnabled = false;
                this.CustomRangeHighValue.IsEnabled = false;
            }
            ReadRangeTextValues();
        }

        /// <summary>
        /// Recomputes the output range for this gauge's data item and applies it to the preview, or
        /// moves the selection when it cannot. Output resolution matches IsOutputRangeAvailable
        /// with extra cases: type 7 with MassFlowRate, the two feature sets that map LineDensity to
        /// CalculatedLineDensity, and device type 58 excluded from the secondary output. Blank 4 mA
        /// or 20 mA values, or a null Context, leave everything unchanged.
        /// </summary>
        public void ReadRangeTextValues()
        {           
            EnumItemDefinition Primarytemp = null;
            EnumItemDefinition Secondarytemp = null;
            EnumerationDefinition PVTemp = null;

            if (NewSmartGaugeControl.Context != null)
            {
                if (NewSmartGaugeControl.Context.Device.IsFeatureEnabled("Liquid") && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsTMREnabled") || NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsTBRETOEnabled"))
                {
                    PVTemp = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("ETOEnabledPVEnumeration");                            
                }
                else
                {
                    PVTemp = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");                  
                }

                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("PrimaryMAOVariableCode") != null)
                {                   
                       string Primary = Readvalue("PrimaryMAOVariableCode");

                       if (!string.IsNullOrWhiteSpace(Primary))
                       {                        
                           Primarytemp = PVTemp.GetItemMatchingValue(Primary);
                       }                    
                }

                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("SecondaryVariableCodeHART") != null)
                {                
                    string Secondary = Readvalue("SecondaryVariableCodeHART");

                    if (!string.IsNullOrWhiteSpace(Secondary))
                    {                     
                        Secondarytemp = PVTemp.GetItemMatchingValue(Secondary);
                    }                   
                }

                string PVLimitDataItem = string.Empty;
                string SVLimitDataItem = string.Empty;

                if (Primarytemp != null)
                {
                    PVLimitDataItem = Primarytemp.Name;
                }

                if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 30)
                {
                    PVLimitDataItem = "MassFlowRate";
                }

                if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 7 && Primarytemp != null && Primarytemp.Name == "MassFlowRate")
                {
                    PVLimitDataItem = "MassFlowRate";
                }

                // For these feature sets a primary output on LineDensity is matched against the
                // CalculatedLineDensity data item instead.
                if (NewSmartGaugeControl.Context.Device.IsFeatureSetMatch("IsOrionViscomasterDynamic") || NewSmartGaugeControl.Context.Device.IsFeatureSetMatch("IsOrionViscDradatia"))
                {
                    if (Primarytemp != null && Primarytemp.Name == "LineDensity")
                    {
                        PVLimitDataItem = "CalculatedLineDensity";   
                    }
                }
                if (Secondarytemp != null)
                {
                    string hartOutputA = string.Empty;
                    string hartOutputC = string.Empty;

                    string hartValue = "3";

                    NDDADataItemDefinition hartOutputStatusA = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                    if (hartOutputStatusA != null)
                    {
                        hartOutputA = Readvalue("OutputChannelBTypeAssignment");                        
                    }
                    
                    if (hartOutputStatusA == null)
                    {
                        hartOutputA = "";
                    }

                    NDDADataItemDefinition hartOutputStatusC = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment");
                    if (hartOutputStatusC != null)
                    {
                        hartOutputC = Readvalue("OutputChannelCTypeAssignment");                        
                    }
                    
                    if (hartOutputStatusC == null)
                    {
                        hartOutputC = "";
                    }
                    // Same secondary rule as IsOutputRangeAvailable, except that device type 58 is
                    // also excluded here.
                    if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode != 42 && NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode != 52 && NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode != 58)
                    {
                        if (hartOutputA == hartValue || hartOutputC == hartValue || (string.IsNullOrWhiteSpace(hartOutputA)
                                && string.IsNullOrWhiteSpace(hartOutputC) || NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 38))
                        {
                            SVLimitDataItem = Secondarytemp.Name;
                        }
                        else
                        {
                            SVLimitDataItem = string.Empty;
                        }
                    }
                }
                // Valid pair example: "0" and "200" set the gauge to 0–200 and deselect sensor
                // limits. An equal or inverted pair such as "200" and "0" disables the output
                // button and selects sensor limits instead.
                if (PVLimitDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string LowerLimit = Readvalue("PrimaryVariableAt4mA");
                    string UpperLimit = Readvalue("PrimaryVariableAt20mA");

                    if (!string.IsNullOrWhiteSpace(LowerLimit) && !string.IsNullOrWhiteSpace(UpperLimit))
                    {
                        if (LowerLimit != UpperLimit && Convert.ToDouble(LowerLimit) < Convert.ToDouble(UpperLimit))
                        {
                            SetRangeTextValue(LowerLimit, UpperLimit);
                            rbtnSensorLimits.IsChecked = false;
                        }
                        else
                        {
                            rbtnOutputRange.IsEnabled = false;
                            rbtnSensorLimits.IsChecked = true;
                        }
                    }
                }
                else if (SVLimitDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string LowerLimit = Readvalue("SecondaryVariableAt4mA");
                    string UpperLimit = Readvalue("SecondaryVariableAt20mA");

                    if (!string.IsNullOrWhiteSpace(LowerLimit) && !string.IsNullOrWhiteSpace(UpperLimit))
                    {
                        if (LowerLimit != UpperLimit && Convert.ToDouble(LowerLimit) < Convert.ToDouble(UpperLimit))
                        {
                            SetRangeTextValue(LowerLimit, UpperLimit);
                            rbtnSensorLimits.IsChecked = false;
                        }
                        else
                        {
                            rbtnOutputRange.IsEnabled = false;
                            rbtnSensorLimits.IsChecked = true;
                        }
                    }
                }
                else
                {
                    // The data item is on neither output: output range is deselected and disabled,
                    // and sensor limits are chosen if their button is still enabled, otherwise the
                    // custom range.
                    rbtnOutputRange.IsChecked = false;
                    if (rbtnSensorLimits.IsEnabled)
                    {
                        rbtnSensorLimits.IsChecked = true;
                    }
                    else
                    {
                        rbtnCustomRange.IsChecked = true;
                    }
                    rbtnOutputRange.IsEnabled = false;
                }
            }          
        }

        /// <summary>
        /// Applies a range given as text to the preview gauge. Each limit first goes through
        /// SetPrecission, so values beyond ±100000 or in exponent form become two-decimal exponent
        /// strings; if the strings are equal before or after that formatting, the dialog switches
        /// to custom range with sensor limits disabled. Example: "150000" and "150001" both format
        /// as "1.50e+005", so they take the custom fallback.
        /// </summary>
        public void SetRangeTextValue(string lowlimit, string highlimit)
        {
            if (lowlimit != highlimit)
            {
                this.CustomRangeLowValue.IsEnabled = false;
                this.CustomRangeHighValue.IsEnabled = false;

                string UpperLimit = this.SetPrecission(highlimit);                
                string LowerLimit = this.SetPrecission(lowlimit);

                if (!string.IsNullOrWhiteSpace(UpperLimit) && !string.IsNullOrWhiteSpace(LowerLimit) && UpperLimit != LowerLimit)
                {
                    // The control keeps float limits and the gauge double limits, both parsed from
                    // the formatted strings, so exponent rounding reaches the scale: 123456
                    // becomes 1.23e+005, a limit of 123000.
                    NewSmartGaugeControl.MinumumValue = float.Parse(LowerLimit);                  
                    NewSmartGaugeControl.MaximumValue = float.Parse(UpperLimit);
                    NewSmartGaugeControl.Guage.MinValue = Convert.ToDouble(LowerLimit);
                    NewSmartGaugeControl.Guage.MaxValue = Convert.ToDouble(UpperLimit);
                    // Small nudge to the current value after the range changes; the same 0.00001
                    // step follows every range applied in this class apart from the live text
                    // preview.
                    NewSmartGaugeControl.Guage.CurrentValue += 0.000010; 
                    // Reloads the saved tick counts and redraws the scale with the new limits.
                    SetTickMarks();
                }
                else
                {
                    this.CustomRangeLowValue.IsEnabled = true;
                    this.CustomRangeHighValue.IsEnabled = true;

                    rbtnCustomRange.IsChecked = true;
                    rbtnSensorLimits.IsEnabled = false;
                }
                    
            }
            else
            {
                // Identical limit strings cannot form a scale, so the same custom-range fallback
                // as above is taken.
                this.CustomRangeLowValue.IsEnabled = true;
                this.CustomRangeHighValue.IsEnabled = true;

                rbtnCustomRange.IsChecked = true;
               rbtnSensorLimits.IsEnabled = false;
            }
        }


        /// <summary>
        /// Method For Tickmarks Setting
        /// </summary>
        public void SetTickMarks()
        {            
            // Overwrites the tick-mark inputs with the saved counts, so unsaved tick edits are
            // lost whenever a range is reapplied.
            MajorTickMarks.Value = Gaugecontrolsettings.MajorTickMarks;
            MinorTickMarks.Value = Gaugecontrolsettings.MinorTickMarks;

            // Mark counts become division counts: 5 major marks give 4 major divisions, and 4
            // minor marks between them give 5 minor divisions.
            NewSmartGaugeControl.Guage.MajorDivisionsCount = Convert.ToDouble(MajorTickMarks.Value) - 1;
            NewSmartGaugeControl.Guage.MinorDivisionsCount = Convert.ToDouble(MinorTickMarks.Value) + 1;
            NewSmartGaugeControl.Guage.DrawScale();
        }

        /// <summary>
        /// Event for Sensor Limit Button Check/Click Event
        /// </summary>      
        private void rbtnSensorLimits_Click(object sender, RoutedEventArgs e)
        {
            rbtnOutputRange.IsChecked = false;
            if (this.CustomRangeLowValue != null && this.CustomRangeHighValue != null)
            {
                this.CustomRangeLowValue.IsEnabled = false;
                this.CustomRangeHighValue.IsEnabled = false;
            }
            // Uses the gauge definition's DataItem string as the data item name, whereas
            // SetGaugeOptions passes DataItem.Definition.Name; both must name the same item for
            // the two paths to agree.
            settingSensorRangeText(NewSmartGaugeControl.Definition.DataItem);                  
        }

        /// <summary>
        /// Event for Custom Range Button Check/Click Event
        /// </summary>        
        private void rbtnCustomRange_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other two range handlers, this one does nothing at all when either box is
            // missing.
            if (this.CustomRangeLowValue != null && this.CustomRangeHighValue != null)
            {
                CustomRangeLowValue.IsEnabled = true;
                CustomRangeHighValue.IsEnabled = true;

                // Refills the boxes from the saved limits, so values typed earlier but not saved
                // are replaced.
                SettingCustomerRangeText();                
            }
        }
        /// <summary>
        /// Method For Setting Range Text Value
        /// </summary>          
        public void SettingCustomerRangeText()
        {
            try
            {                                        
                // Saved doubles become text and are parsed back as floats, so a value beyond float
                // precision is rounded for the control, and the gauge limits then follow those
                // floats.
                this.CustomRangeLowValue.Text = Gaugecontrolsettings.CustomRangeLowValue.ToString();
                this.CustomRangeHighValue.Text = Gaugecontrolsettings.CustomRangeHighValue.ToString();

                this.CustomRangeLowValue.IsEnabled = true;
                this.CustomRangeHighValue.IsEnabled = true;

                NewSmartGaugeControl.MinumumValue = float.Parse(CustomRangeLowValue.Text);
                NewSmartGaugeControl.MaximumValue = float.Parse(CustomRangeHighValue.Text);

                NewSmartGaugeControl.Guage.MinValue = NewSmartGaugeControl.MinumumValue;
                NewSmartGaugeControl.Guage.MaxValue = NewSmartGaugeControl.MaximumValue;                      

                NewSmartGaugeControl.Guage.CurrentValue += 0.000010;            
                NewSmartGaugeControl.Guage.DrawScale();                
            }
            catch (Exception ex)
            {
                // A parse failure is logged; the finally block still reapplies tick marks and
                // redraws.
                this.log.Error("Exception Captured", ex);
            }
            finally
            {
                SetTickMarks();
            }
        }

        /// <summary>
        /// Applies the named item's sensor limits to the preview, or switches to custom range with
        /// sensor limits disabled when the limits are missing, equal or inverted. The limits come
        /// from the device, from fixed configuration values, or from the process-variable reads on
        /// HART devices. SetTickMarks runs at the end in every case, including the early return.
        /// </summary>
        public void settingSensorRangeText(string Name)
        {
            try
            {
                object sensorUpperLimit = string.Empty;
                object sensorLowerLimit = string.Empty;


                if (NewSmartGaugeControl.Context.Device.IsFeatureSetMatch("Not IsHart") || NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 7)
                {
                    double SensorMaxLimit = -1;
                    double SensorMinLimit = -1;
                  
                    DataItemDefinition item = NewSmartGaugeControl.Context.Device.GetDataItemDefinition(Name);

                    // With no definition, or without both limit names, nothing changes apart from
                    // the tick marks set in finally.
                    if (item != null)
                    {
                        if (item.SensorLowerLimit != null && item.SensorUpperLimit != null)
                        {
                            if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 7)
                            {
                                int PrimaryVariable = NewSmartGaugeControl.Context.Device.ReadValue<int>("PrimaryMAOVariableCode");
                               
                                if ((PrimaryVariable == 0 && Name == "MassFlowRate") || (PrimaryVariable == 3 && Name == "Density") || (PrimaryVariable == 1 && Name == "Temperature"))
                                {                                   
                                    EnumerationDefinition temp = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                                    if (temp != null)
                                    {
                                        EnumItemDefinition tempItem = temp.GetItemMatchingName(Name);
                                        if (tempItem != null && tempItem.Value != null)
                                        {                                            
                                            NewSmartGaugeControl.Context.Device.Write("ProcessVariableCode", tempItem.Value);
                                            NewSmartGaugeControl.Context.Device.Read("ProcessVariableLowerSensorLimit", out sensorLowerLimit);
                                            NewSmartGaugeControl.Context.Device.Read("ProcessVariableUpperSensorLimit", out sensorUpperLimit);
                                        }
                                    }                                    
                                }
                                else
                                {
                                    // Other pairings on device type 7 have no sensor range; the
                                    // zero pair fails the upper-above-lower test and leads to the
                                    // custom fallback.
                                    sensorUpperLimit = 0;
                                    sensorLowerLimit = 0;
                                }
                            }
                            else
                            {
                                // Missing tags give the zero pair, but the branches below still
                                // run and may replace it with fixed or read values.
                                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(item.SensorLowerLimit) == null || NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(item.SensorUpperLimit) == null)
                                {
                                    sensorUpperLimit = 0;
                                    sensorLowerLimit = 0;
                                }
                                // GSV volume-flow limits on Modbus devices are forced to the zero
                                // pair, matching the false result in IsSensorLimitAvailabe.
                                if (item.SensorLowerLimit == "LowGSVVolumeFlowLimitOfSensor" && item.SensorUpperLimit == "HighGSVVolumeFlowLimitOfSensor" && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus"))
                                {
                                    sensorUpperLimit = 0;
                                    sensorLowerLimit = 0;
                                }
                                else if (GetFixedSensorLimitValue(item.SensorLowerLimit, out SensorMinLimit) && GetFixedSensorLimitValue(item.SensorUpperLimit, out SensorMaxLimit))
                                {
                                    // Fixed configuration limits are applied directly, skipping
                                    // the comparison below, although SetRangeTextValue still
                                    // rejects equal strings; the return still runs the finally
                                    // block.
                                    SetRangeTextValue(SensorMinLimit.ToString(), SensorMaxLimit.ToString());
                                    return;

                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(item.SensorLowerLimit) && !string.IsNullOrWhiteSpace(item.SensorUpperLimit))
                                    {
                                        // Device reads happen only when both limit names are
                                        // non-blank; otherwise the earlier defaults or zero pair
                                        // stand.
                                        NewSmartGaugeControl.Context.Device.Read(item.SensorLowerLimit, out sensorLowerLimit);
                                        NewSmartGaugeControl.Context.Device.Read(item.SensorUpperLimit, out sensorUpperLimit);
                                    }
                                }
                            }

                            if (sensorUpperLimit != null && sensorLowerLimit != null)
                            {
                                // Example: lower "0" and upper "500" set a 0–500 scale; "500" and
                                // "0", or "0" and "0", select the custom range loaded from saved
                                // settings.
                                if (sensorUpperLimit.ToString() != sensorLowerLimit.ToString() && Convert.ToDouble(sensorUpperLimit) > Convert.ToDouble(sensorLowerLimit))
                                {
                                    SetRangeTextValue(sensorLowerLimit.ToString(), sensorUpperLimit.ToString());
                                }
                                else
                                {
                                    rbtnCustomRange.IsChecked = true;
                                    rbtnSensorLimits.IsEnabled = false;
                                    SettingCustomerRangeText();
                                }
                            }
                            else
                            {
                                rbtnCustomRange.IsChecked = true;
                                rbtnSensorLimits.IsEnabled = false;
                                SettingCustomerRangeText();
                            }


                        }
                    }
                }
                else
                {
                    // HART path: the same write-then-read of the process-variable limits as the
                    // else branch of IsSensorLimitAvailabe.
                    EnumerationDefinition temp = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                    if (temp != null)
                    {
                        EnumItemDefinition tempItem = temp.GetItemMatchingName(Name);
                        if (tempItem != null && tempItem.Value != null)
                        {                            
                            NewSmartGaugeControl.Context.Device.Write("ProcessVariableCode", tempItem.Value);
                            NewSmartGaugeControl.Context.Device.Read("ProcessVariableLowerSensorLimit", out sensorLowerLimit);
                            NewSmartGaugeControl.Context.Device.Read("ProcessVariableUpperSensorLimit", out sensorUpperLimit);
                        }
                    }                  

                    if (sensorUpperLimit != null && sensorLowerLimit != null)
                    {
                        if (sensorUpperLimit.ToString() != sensorLowerLimit.ToString() && Convert.ToDouble(sensorUpperLimit) > Convert.ToDouble(sensorLowerLimit))
                        {
                            SetRangeTextValue(sensorLowerLimit.ToString(), sensorUpperLimit.ToString());
                        }
                        else
                        {
                            rbtnCustomRange.IsChecked = true;
                            rbtnSensorLimits.IsEnabled = false;
                            SettingCustomerRangeText();
                        }
                    }
                    else
                    {
                        rbtnCustomRange.IsChecked = true;
                        rbtnSensorLimits.IsEnabled = false;
                        SettingCustomerRangeText();
                    }
                }  
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured - " + ex.ToString());
            }
            finally
            {
                SetTickMarks();
            }
        }

        /// <summary>
        /// Returns a data item's current value as text, or null when the configuration has no tag
        /// of that name, no container comes back or its value is null; callers test the result with
        /// IsNullOrWhiteSpace.
        /// </summary>
        public string Readvalue(string name)
        {
            if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(name) != null)
            {
                var temp = NewSmartGaugeControl.Context.Device.GetOrCreateValueContainer(name);
                if (temp != null && temp.Value != null)
                {
                    return temp.Value.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Live preview while the user edits either custom box. Both boxes are first rewritten
        /// through SetPrecission, so a large or exponent-form entry turns into two-decimal exponent
        /// text once it parses. The preview changes only when high &gt; low and the current reading
        /// lies strictly between them: at a reading of 50, 0 to 100 previews but 50 to 100 does
        /// not, although SaveSettings would accept it.
        /// </summary>
        private void CustomRangeValue_TextChanged(object sender, TextChangedEventArgs e)
        {            
            if (this.CustomRangeHighValue != null && this.CustomRangeLowValue != null && !string.IsNullOrWhiteSpace(CustomRangeHighValue.Text) && !string.IsNullOrWhiteSpace(CustomRangeLowValue.Text))
            {               
                this.CustomRangeHighValue.Text = SetPrecission(this.CustomRangeHighValue.Text);
                this.CustomRangeLowValue.Text = SetPrecission(this.CustomRangeLowValue.Text);              

                double result;
                bool HighLimitconvert = double.TryParse(this.CustomRangeHighValue.Text, out result);

                double LowlimitResult;
                bool lowlimitConvert = double.TryParse(this.CustomRangeLowValue.Text, out LowlimitResult);

                if (HighLimitconvert && lowlimitConvert)
                {
                    if (result > LowlimitResult && LowlimitResult < NewSmartGaugeControl.Guage.CurrentValue && result > NewSmartGaugeControl.Guage.CurrentValue)
                    {                       
                        float Output = 0.0F;
                        // Parsed again as floats for the control; the gauge limits then take those
                        // float values.
                        float.TryParse(this.CustomRangeLowValue.Text, out Output);
                        NewSmartGaugeControl.MinumumValue = Output;

                        float.TryParse(this.CustomRangeHighValue.Text, out Output);
                        NewSmartGaugeControl.MaximumValue = Output;
                        NewSmartGaugeControl.Guage.MinValue = NewSmartGaugeControl.MinumumValue;
                        NewSmartGaugeControl.Guage.MaxValue = NewSmartGaugeControl.MaximumValue;                        
                        // A smaller nudge (0.000001) than the 0.00001 used on the other range
                        // paths.
                        NewSmartGaugeControl.Guage.CurrentValue += 0.0000010;
                        NewSmartGaugeControl.Guage.DrawScale();
                    }                    
                }
            }
        }

        /// <summary>
        /// Previews tick-mark edits with the same mark-to-division conversion as SetTickMarks,
        /// rounding each input through Convert.ToInt32; nothing is stored until SaveTextValues runs
        /// during a save.
        /// </summary>
        private void TickMarks_ValueChanged(object sender, EventArgs e)
        {
            if (this.MajorTickMarks != null && this.MinorTickMarks != null)
            {              
                this.NewSmartGaugeControl.Guage.MajorDivisionsCount = Convert.ToInt32(MajorTickMarks.Value) - 1;
                this.NewSmartGaugeControl.Guage.MinorDivisionsCount = Convert.ToInt32(MinorTickMarks.Value) + 1;
                this.NewSmartGaugeControl.Guage.DrawScale();
            }
        }

        /// <summary>
        /// Normalises a value's text: anything already in exponent form or beyond ±100000 becomes
        /// two-decimal exponent notation, other numbers and non-numeric text come back unchanged,
        /// and null gives null. Examples: "250000" gives "2.50e+005", "1e3" gives "1.00e+003",
        /// "-100000" and "42.5" stay as they are.
        /// </summary>
        public string SetPrecission(object Value)
        {
            if (Value != null)
            {
                double result;
                if (double.TryParse(Value.ToString(), out result))
                {
                    if ((Value.ToString().Contains("e") || Value.ToString().Contains("E") || Convert.ToDouble(Value) > 100000 || Convert.ToDouble(Value) < -100000))
                    {
                        // The standard "e2" format gives two decimals and a signed exponent of at
                        // least three digits, using the current culture.
                        return result.ToString("e2");
                    }
                    else
                    {
                        return Value.ToString();
                    }
                }
                else
                {
                    return Value.ToString();
                }
            }
            return null;
        }
        /// <summary>
        /// For Apply Button
        /// </summary>       
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // Same validation and save as Ok, but sets CanApplySettings to true before raising
            // WindowClose.
            if (this.SaveSettings())
            {
                NewSmartGaugeControl.CanApplySettings = true;
                this.OnWindowClose();
            }
        }

        /// <summary>
        /// For Reset Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // Restores everything from saved settings first; the range methods called there can
            // move the check to a different button.
            this.SetGaugeOptions();

            // Local array that hides the field, in a different order; it only drives the loop
            // below.
            string[] _ControlNames = new string[] { "rbtnCustomRange", "rbtnOutputRange", "rbtnSensorLimits" };

            // Puts the check back on each button whose saved flag is "1", overriding any selection
            // change made during the restore.
            foreach (string _ControlName in _ControlNames)
            {
                if (_ControlName == "rbtnCustomRange" && Gaugecontrolsettings.DefaultRange == "1")
                {
                    this.rbtnCustomRange.IsChecked = true;
                }

                if (_ControlName == "rbtnOutputRange" && Gaugecontrolsettings.OutputRange == "1")
                {
                    this.rbtnOutputRange.IsChecked = true;
                }

                if (_ControlName == "rbtnSensorLimits" && Gaugecontrolsettings.SensorLimitRange == "1")
                {
                    this.rbtnSensorLimits.IsChecked = true;
                }
            }
        }
        #endregion
    }
}
