/*
 * Lets the user choose how a smart gauge's scale range is set (from the device's 4 mA/20 mA output
 * values, from sensor limits, or from custom low/high values) and how many tick marks it has,
 * previewing each change on NewSmartGaugeControl.Guage. Initialize must run first: it sets the
 * string provider and labels, builds the section key and loads the GaugeSettings object that the
 * other methods read and change. SetGaugeOptions restores the saved mode into the radio buttons
 * and redraws. The radio-button handlers recompute min/max from device data. SaveSettings
 * validates and writes the choice back into the settings object. Ok, Apply and Cancel raise
 * WindowClose, and so does Unloaded, which also sets _IsOpen to false so that live value updates
 * stop.
 */
namespace ProLink.Controls
{
    using NLog;
    using ProLink.Core;
    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using ProLink.StringProvider;
    using ProLink.MessageBox;
    using ProLink.Core.Client;
    using System.Windows.Threading;
    using System.ComponentModel;

    /// <summary>
    /// Interaction logic for Gen5GuageCustomization.xaml
    /// This class will handle GUI actions and call methods to work with Device
    /// Use SmartGaugeControl for defined and undefined element Customization of Guage
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    public partial class Gen5GaugeCustomization : ProLinkDataControl
    {
        /// <summary>
        /// Value dependency property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(String), typeof(Gen5GaugeCustomization), new UIPropertyMetadata(""));

        /// <summary>
        /// The LOG
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The string provider
        /// </summary>
        private ResourceProvider _stringProvider;

        /// <summary>
        /// The _ control names
        /// </summary>
        private String[] _ControlNames = { "rbtnOutputRange", "rbtnSensorLimits", "rbtnCustomRange" };

        /// <summary>
        /// The _ item
        /// </summary>
        private Object _Item;

        /// <summary>
        /// The _ is open
        /// </summary>
        private Boolean _IsOpen = true;

        /// <summary>
        /// Guage Display settings for the gauge element
        /// </summary>
        private GaugeSettings Gaugecontrolsettings;

        /// <summary>
        /// The section
        /// </summary>
        public string section = string.Empty;

        /// <summary>
        /// Gets or sets the item result collection.
        /// </summary>
        /// <value>
        /// The item result collection.
        /// </value>
        public ItemValueResultCollection ItemResultCollection { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value
        {
            get
            {
                // Reads through ValueProperty, so bindings and styles can supply the value; if
                // nothing has set it, the registered default is returned.
                return (String)GetValue(ValueProperty);
            }
            set
            {
                // Writes go through SetValue so that bound targets are notified.
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Occurs when window closes
        /// </summary>
        public event Gen5GaugeCustomizeWindowClose WindowClose;

        /// <summary>
        /// Initializes a new instance of the <see cref="Gen5GuageCustomization"/> class.
        /// </summary>
        public Gen5GaugeCustomization()
        {
            // Creates the named XAML elements (radio buttons, text boxes, tick spinners, group
            // boxes) that every later method reaches directly, so it has to run before any of
            // them.
            InitializeComponent();
            // When the control leaves the tree, Unloaded raises WindowClose and clears _IsOpen,
            // which stops the PropertyChanged handlers from pushing new readings into the gauge.
            this.Unloaded += new RoutedEventHandler(Gen5GaugeCustomization_Unloaded);
        }

        /// <summary>
        /// Raises the <see cref="E:WindowClose" /> event.
        /// </summary>
        protected virtual void OnWindowClose()
        {
            // Skips the call when nothing has subscribed; the delegate is invoked with no
            // arguments.
            if (WindowClose != null)
            {
                WindowClose();
            }
        }

        /// <summary>
        /// Applies the label.
        /// </summary>
        private void ApplyLabel()
        {
            // Depends on _stringProvider, which is assigned only in Initialize, so this must not
            // run before Initialize.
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
            GrpSmartGuagePreviewtxt.Header = _stringProvider.GetString("Preview");
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            // The "as" cast gives null if the context's provider is not a ResourceProvider, and
            // ApplyLabel would then fail on its first GetString call; the context's provider must
            // therefore be a ResourceProvider.
            _stringProvider = NewSmartGaugeControl.Context.ResourceProvider as ResourceProvider;
            ApplyLabel();
            // The settings key pairs the gauge definition with its data item. For example, Name
            // "G1" and DataItem "Temp" give "GaugeG1-Temp", so each gauge and data-item pair keeps
            // its own stored range and tick marks.
            this.section = "Gauge" + this.NewSmartGaugeControl.Definition.Name + "-" + this.NewSmartGaugeControl.Definition.DataItem;
            // This one settings object is read by SetGaugeOptions, SetTickMarks and
            // SettingCustomerRangeText, and changed in place by SaveGaugeOptions and
            // SaveTextValues.
            this.Gaugecontrolsettings = NewSmartGaugeControl.Context.Device.Settings.GetGuageSettings(section);
            // Bindings first resolve against this control; SetGaugeOptions later replaces the
            // DataContext with the gauge's own.
            this.DataContext = this;
        }

        /// <summary>
        /// Gen5s the gauge customization_ unloaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void Gen5GaugeCustomization_Unloaded(object sender, RoutedEventArgs e)
        {
            // WindowClose is raised before _IsOpen is cleared, so handlers still see the control
            // as open while they run.
            OnWindowClose();
            _IsOpen = false;
        }

        /// <summary>
        /// Items the model data item_ property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ItemModelDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the Value property move the gauge; other property notifications are
            // ignored.
            if (e.PropertyName == "Value")
            {
                // Once Unloaded has set _IsOpen to false, readings are no longer forwarded to the
                // gauge.
                if (_IsOpen)
                {
                    SetNewGaugeValue();
                }
            }
        }

        /// <summary>
        /// delegate to set Guage value
        /// </summary>
        private delegate void SetNewGaugeValueDelegate();

        /// <summary>
        /// Sets the value to Guage control
        /// </summary>
        public void SetNewGaugeValue()
        {
            // The gauge is a UI element and must be changed on its dispatcher thread. Calls from
            // other threads are marshalled below with a synchronous Invoke, which blocks the
            // caller until the update has run.
            if (this.Dispatcher.CheckAccess())
            {
                // A null reading leaves the gauge's current value and ValueChanged untouched.
                if (NewSmartGaugeControl.DataItem.Value != null)
                {
                    // When this branch is taken, CurrentValue is not replaced: it is nudged by
                    // 0.00001, so the property still changes and the gauge redraws.
                    if (NewSmartGaugeControl.DataItem.Value == (object)0d)
                    {
                        NewSmartGaugeControl.Guage.CurrentValue = NewSmartGaugeControl.Guage.CurrentValue + 0.00001;
                    }
                    else
                    {
                        NewSmartGaugeControl.Guage.CurrentValue = Convert.ToDouble(NewSmartGaugeControl.DataItem.Value);
                    }

                    // Whatever CurrentValue ends up as after either branch is passed on to
                    // ValueChanged.
                    NewSmartGaugeControl.ValueChanged(NewSmartGaugeControl.Guage.CurrentValue);
                }
            }
            else
            {
                // Invoke re-enters this same method on the UI thread, where CheckAccess passes and
                // the branch above runs.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate)(new SetNewGaugeValueDelegate(SetNewGaugeValue)));
            }
        }

        /// <summary>
        /// Applies the guage and close customization tools
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open when validation fails. Ok clears CanApplySettings, while Apply
            // sets it to true; that flag is the only difference between the two buttons.
            if (SaveSettings())
            {
                NewSmartGaugeControl.CanApplySettings = false;
                OnWindowClose();
            }
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        /// <returns></returns>
        public bool SaveSettings()
        {
            double range;
            // Only the custom range is validated; the output-range and sensor-limit modes are
            // saved without checks.
            if (rbtnCustomRange.IsChecked == true)
            {
                // Both fields are parsed just to test them, with range as a scratch variable.
                // Blank or non-numeric text in either field shows the CustomRangeLimit message and
                // aborts the save.
                bool isLowEmpty = !Double.TryParse(CustomRangeLowValue.Text, out range);
                bool isHighEmpty = !Double.TryParse(CustomRangeHighValue.Text, out range);
                if (isLowEmpty || isHighEmpty)
                {
                    ProlinkMessageBox.Show(
                        NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeLimit"),
                        NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"),
                        MessageBoxButtons.OK,
                        MessageBoxImage.Hand);
                    return false;
                }
                // The low limit may not be above the current reading. For example, low 10 with a
                // current value of 7 is rejected; a low equal to the current value passes.
                if (Convert.ToDouble(CustomRangeLowValue.Text) > NewSmartGaugeControl.Guage.CurrentValue)
                {
                    ProlinkMessageBox.Show(
                        NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeLowLimit"),
                        NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"),
                        MessageBoxButtons.OK,
                        MessageBoxImage.Asterisk);
                    return false;
                }
                // The high limit may not be below the current reading. For example, high 50 with a
                // current value of 60 is rejected. The Convert calls here succeed because TryParse
                // already accepted both texts.
                if (Convert.ToDouble(CustomRangeHighValue.Text) < NewSmartGaugeControl.Guage.CurrentValue)
                {
                    ProlinkMessageBox.Show(
                        NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeHighLimit"),
                        NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"),
                        MessageBoxButtons.OK,
                        MessageBoxImage.Asterisk);
                    return false;
                }
            }
            // Settings are written only after every check has passed; CanGuageDisplay is then set
            // to true.
            SaveGaugeOptions();
            NewSmartGaugeControl.CanGuageDisplay = true;
            return true;
        }

        /// <summary>
        /// Saves the gauge options.
        /// </summary>
        public void SaveGaugeOptions()
        {
            // This local shadows the Value property and holds "1" or "0" for the button being
            // examined.
            String Value = String.Empty;
            //find the controls that are changable (Range/Colors)
            foreach (var item in _ControlNames)
            {
                // FindName looks the names up in GaugeLayout's namescope; the _Item field is
                // reused as scratch storage on each iteration.
                _Item = GaugeLayout.FindName(item);

                // The "is" test is false for null, so a name that cannot be found is skipped.
                if (_Item is RadioButton)
                {
                    var radioButton = _Item as RadioButton;
                    // IsChecked is a bool?; Convert.ToInt32 turns true into 1 and false or null
                    // into 0, so Value becomes "1" or "0".
                    Value = Convert.ToInt32(radioButton.IsChecked).ToString();

                    // Only a checked button writes anything. Its mode flag receives "1" and the
                    // other two flags are set to "0", so the stored settings name one mode. If no
                    // button is checked, nothing is written, including the tick marks.
                    if (radioButton.IsChecked == true)
                    {
                        // The custom mode is stored in DefaultRange; SetGaugeOptions and BtnReset
                        // read that same flag back as the custom-range choice.
                        if (radioButton.Name == "rbtnCustomRange")
                        {
                            Gaugecontrolsettings.CustomRangeLowValue = Convert.ToDouble(CustomRangeLowValue.Text);
                            Gaugecontrolsettings.CustomRangeHighValue = Convert.ToDouble(CustomRangeHighValue.Text);
                            Gaugecontrolsettings.DefaultRange = Value;
                            Gaugecontrolsettings.OutputRange = "0";
                            Gaugecontrolsettings.SensorLimitRange = "0";
                            // Tick marks are saved inside each mode branch, so they are stored
                            // together with whichever mode is active.
                            SaveTextValues();
                        }
                        if (radioButton.Name == "rbtnSensorLimits")
                        {
                            Gaugecontrolsettings.SensorLimitRange = Value;
                            Gaugecontrolsettings.OutputRange = "0";
                            Gaugecontrolsettings.DefaultRange = "0";
                            SaveTextValues();
                        }
                        if (radioButton.Name == "rbtnOutputRange")
                        {
                            Gaugecontrolsettings.OutputRange = Value;
                            Gaugecontrolsettings.SensorLimitRange = "0";
                            Gaugecontrolsettings.DefaultRange = "0";
                            SaveTextValues();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the text values.
        /// </summary>
        public void SaveTextValues()
        {
            // The spinner values are converted with Convert.ToInt32, so the stored counts are
            // whole numbers.
            Gaugecontrolsettings.MajorTickMarks = Convert.ToInt32(MajorTickMarks.Value);
            Gaugecontrolsettings.MinorTickMarks = Convert.ToInt32(MinorTickMarks.Value);
        }

        /// <summary>
        /// Sets the gauge options.
        /// </summary>
        public void SetGaugeOptions()
        {
            // Records whether any saved mode flag matched; if none did, the output range is used
            // as the default below.
            bool IsRangeSet = false;
            // Binds the data item by name before the value-change subscription and range logic
            // that follow use it.
            SetDataItem(NewSmartGaugeControl.DataItem.Name);

            // Live readings then flow from DataItem_PropertyChanged into SetNewGaugeValue.
            if (this.NewSmartGaugeControl.DataItem != null)
            {
                //new item to add when meter properties update
                this.NewSmartGaugeControl.DataItem.PropertyChanged += new PropertyChangedEventHandler(DataItem_PropertyChanged);
            }
            // Any exception while restoring is logged and swallowed, so the radio buttons and
            // gauge can be left partly updated.
            try
            {
                //find the controls that are changable (Range/Colors)
                foreach (var item in _ControlNames)
                {
                    // The names are visited in _ControlNames order (output, sensor, custom); if
                    // more than one saved flag is "1", each matching branch runs in that order.
                    _Item = GaugeLayout.FindName(item);

                    if (_Item != null && _Item is RadioButton)
                    {
                        var radioButton = _Item as RadioButton;

                        if (radioButton.Name == "rbtnCustomRange")
                        {
                            // "1" in DefaultRange marks the custom range, as SaveGaugeOptions
                            // writes it.
                            if (Gaugecontrolsettings.DefaultRange == "1")
                            {
                                radioButton.IsChecked = true;
                                // Loads the saved custom low/high into the text boxes and the
                                // gauge limits.
                                SettingCustomerRangeText();

                                // Modes that the device cannot supply are disabled. This method
                                // only disables buttons and never re-enables them.
                                if (!IsOutputRangeAvailable())
                                {
                                    rbtnOutputRange.IsEnabled = false;
                                }
                                if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                                {
                                    rbtnSensorLimits.IsEnabled = false;
                                }
                                // Redraws the scale with the newly set limits.
                                NewSmartGaugeControl.Guage.DrawScale();
                                IsRangeSet = true;
                            }
                        }
                        if (radioButton.Name == "rbtnSensorLimits")
                        {
                            // "1" in SensorLimitRange restores sensor-limit mode, which recomputes
                            // the range from the device for the data item's definition name.
                            if (Gaugecontrolsettings.SensorLimitRange == "1")
                            {
                                radioButton.IsChecked = true;
                                settingSensorRangeText(NewSmartGaugeControl.DataItem.Definition.Name);
                                NewSmartGaugeControl.Guage.DrawScale();
                                IsRangeSet = true;
                                if (!IsOutputRangeAvailable())
                                {
                                    rbtnOutputRange.IsEnabled = false;
                                }
                            }
                        }

                        if (radioButton.Name == "rbtnOutputRange")
                        {
                            // "1" in OutputRange restores output-range mode. ReadRangeTextValues
                            // may itself switch to sensor or custom mode when the output values
                            // are unusable.
                            if (Gaugecontrolsettings.OutputRange == "1")
                            {
                                radioButton.IsChecked = true;
                                ReadRangeTextValues();
                                NewSmartGaugeControl.Guage.DrawScale();
                                IsRangeSet = true;
                                if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                                {
                                    rbtnSensorLimits.IsEnabled = false;
                                }
                            }
                        }
                    }
                }
                // If no stored flag matched (for example, settings saved before any choice was
                // made), output range is the default.
                if (!IsRangeSet)
                {
                    rbtnOutputRange.IsChecked = true;
                    ReadRangeTextValues();
                    NewSmartGaugeControl.Guage.DrawScale();
                    IsRangeSet = true;

                    // ReadRangeTextValues may have checked the sensor-limit button; availability
                    // is checked only when it did not.
                    if (rbtnSensorLimits.IsChecked == false)
                    {
                        if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                        {
                            rbtnSensorLimits.IsEnabled = false;
                        }
                    }
                }

                // Tick marks are applied last so that the redraw uses the final min/max. After
                // this, bindings target the gauge's DataContext rather than this control.
                SetTickMarks();
                this.DataContext = NewSmartGaugeControl.Guage.DataContext;
            }
            catch (Exception ex)
            {
                // The error is logged and execution continues, leaving whatever state was reached
                // before the exception.
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Determines whether [is output range available].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is output range available]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsOutputRangeAvailable()
        {
            // The output range can be offered only when the gauge's data item is the variable
            // mapped to the primary output, or to the secondary or tertiary variable assigned to
            // channel B or C, and that output has two distinct end values.
            EnumItemDefinition PrimaryVariable = null;
            EnumItemDefinition SecondaryVariable = null;
            EnumItemDefinition TertiaryVariable = null;

            // Without a context nothing can be read, and the method returns false at the end.
            if (NewSmartGaugeControl.Context != null)
            {
                // The PVEnumeration maps the variable codes read from the device to item
                // definitions whose Name is compared with the gauge's data item.
                EnumerationDefinition pvCodes = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                // Each code is read only if the configuration has a tag for it; Readvalue returns
                // null when no value is held, and the blank check skips that code.
                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("PrimaryMAOVariableCode") != null)
                {
                    string primary = Readvalue("PrimaryMAOVariableCode");
                    if (!String.IsNullOrWhiteSpace(primary))
                    {
                        PrimaryVariable = pvCodes.GetItemMatchingValue(primary);
                    }
                }
                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("SecondaryVariableCodeHART") != null)
                {
                    string secondary = Readvalue("SecondaryVariableCodeHART");
                    if (!String.IsNullOrWhiteSpace(secondary))
                    {
                        SecondaryVariable = pvCodes.GetItemMatchingValue(secondary);
                    }
                }
                // Same lookup as the two above, for the tertiary source.
                if (Context.Device.NDDADeviceConfiguration.GetDataItemTag("TertiaryMAOSource") != null)
                {
                    string tertiary = Readvalue("TertiaryMAOSource");
                    if (!String.IsNullOrWhiteSpace(tertiary))
                    {
                        TertiaryVariable = pvCodes.GetItemMatchingValue(tertiary);
                    }
                }

                // The names start empty, so an output that was not resolved cannot match a named
                // data item.
                string primaryDataItem = String.Empty, secondaryDataItem = String.Empty, TertiaryDataItem = String.Empty;

                if (PrimaryVariable != null)
                {
                    primaryDataItem = PrimaryVariable.Name;
                }

                // Channel assignments are read only when a secondary or tertiary variable was
                // resolved.
                if (SecondaryVariable != null || TertiaryVariable != null)
                {
                    string OutputTypeAssignment_B = String.Empty, OutputTypeAssignment_C = String.Empty;

                    var NDDADataItemB =
                      NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                    // When the channel tag is missing, its assignment stays empty and matches
                    // neither code.
                    if (NDDADataItemB != null)
                    {
                        OutputTypeAssignment_B = Readvalue("OutputChannelBTypeAssignment");
                    }
                    if (NDDADataItemB == null)
                    {
                        OutputTypeAssignment_B = "";
                    }

                    var NDDADataItemC =
                    NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment");
                    if (NDDADataItemC != null)
                    {
                        OutputTypeAssignment_C = Readvalue("OutputChannelCTypeAssignment");
                    }
                    if (NDDADataItemC == null)
                    {
                        OutputTypeAssignment_C = "";
                    }

                    string secondaryOutputCode = "3"; //Secondary Variable
                    string tertiaryOutputCode = "9"; //Tertiary Variable

                    // The secondary variable counts only if channel B or C is assigned the
                    // secondary code. For example, B = "3" and C = "" make secondaryDataItem the
                    // secondary variable's name.
                    if (OutputTypeAssignment_B == secondaryOutputCode || OutputTypeAssignment_C == secondaryOutputCode)
                    {
                        secondaryDataItem = SecondaryVariable.Name;
                    }
                    else
                    {
                        secondaryDataItem = string.Empty;
                    }

                    // The same rule applies to the tertiary code on either channel.
                    if (OutputTypeAssignment_B == tertiaryOutputCode || OutputTypeAssignment_C == tertiaryOutputCode)
                    {
                        TertiaryDataItem = TertiaryVariable.Name;
                    }
                    else
                    {
                        TertiaryDataItem = string.Empty;
                    }
                }

                // The checks run in order primary, then secondary, then tertiary; the first name
                // equal to the gauge's definition name decides the result.
                if (primaryDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string GetOutAt4mA = Readvalue("PrimaryVariableAt4mA");
                    string GetOutAt20mA = Readvalue("PrimaryVariableAt20mA");

                    // Both ends must be present and differ as numbers. For example, "0" and "100"
                    // pass, while "50" and "50.0" are equal as doubles and fail. The order of the
                    // two ends is not checked here, unlike in ReadRangeTextValues.
                    if (!String.IsNullOrWhiteSpace(GetOutAt4mA) && !String.IsNullOrWhiteSpace(GetOutAt20mA)
                        && Convert.ToDouble(GetOutAt4mA) != Convert.ToDouble(GetOutAt20mA))
                    {
                        return true;
                    }
                }
                else if (secondaryDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    // Same test on the secondary variable's 4 mA and 20 mA values.
                    string SV4mA = Readvalue("SecondaryVariableAt4mA");
                    string SV2mA = Readvalue("SecondaryVariableAt20mA");

                    if (!String.IsNullOrWhiteSpace(SV4mA) && !String.IsNullOrWhiteSpace(SV2mA)
                       && Convert.ToDouble(SV4mA) != Convert.ToDouble(SV2mA))
                    {
                        return true;
                    }
                }
                else if (TertiaryDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    // For the tertiary output, the LRV and URV items supply the two ends.
                    string TV4mA = Readvalue("TertiaryMAOLRV");
                    string TV2mA = Readvalue("TertiaryMAOURV");

                    if (!String.IsNullOrWhiteSpace(TV4mA) && !String.IsNullOrWhiteSpace(TV2mA)
                       && Convert.ToDouble(TV4mA) != Convert.ToDouble(TV2mA))
                    {
                        return true;
                    }
                }
                else
                {
                    // No output matched the data item. A matched output whose values fail the test
                    // also falls through, to the final return false.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether [is sensor limit availabe] [the specified name].
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <returns>
        ///   <c>true</c> if [is sensor limit availabe] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsSensorLimitAvailabe(String Name)
        {
            // Any exception during the lookups or device reads is logged, and the method returns
            // false.
            try
            {
                Object SensorHighValue = string.Empty;
                Object SensorLowValue = string.Empty;
                // The feature-set test chooses between two paths: limits named on the data-item
                // definition, or limits read after selecting a process variable code.
                if (NewSmartGaugeControl.Context.Device.IsFeatureSetMatch("Not IsHart"))
                {
                    double SensorMaxValue = -1.0;
                    double SensorMinValue = -1.0;

                    // The definition must name both limit items. If it is missing or lacks either
                    // name, control reaches the final return false.
                    var DataDefinition = NewSmartGaugeControl.Context.Device.GetDataItemDefinition(Name);
                    if (DataDefinition != null && DataDefinition.SensorLowerLimit != null && DataDefinition.SensorUpperLimit != null)
                    {
                        // Both limit items must also exist in the device configuration.
                        if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(DataDefinition.SensorLowerLimit) == null
                            || NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(DataDefinition.SensorUpperLimit) == null)
                        {
                            return false;
                        }

                        // This specific pair of volume-flow limits is not offered on a device with
                        // the IsModbus feature.
                        if (DataDefinition.SensorLowerLimit == "LowGSVVolumeFlowLimitOfSensor" && DataDefinition.SensorUpperLimit == "HighGSVVolumeFlowLimitOfSensor"
                            && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus"))
                        {
                            return false;
                        }
                        else if (GetFixedSensorLimitValue(DataDefinition.SensorLowerLimit, out SensorMinValue) && GetFixedSensorLimitValue(DataDefinition.SensorUpperLimit, out SensorMaxValue))
                        {
                            return true;
                        }
                        else
                        {
                            // Otherwise both limits are read from the device and must pass
                            // ValidateSensorLimit.
                            NewSmartGaugeControl.Context.Device.Read(DataDefinition.SensorLowerLimit, out SensorLowValue);
                            NewSmartGaugeControl.Context.Device.Read(DataDefinition.SensorUpperLimit, out SensorHighValue);
                            return ValidateSensorLimit(SensorLowValue, SensorHighValue);
                        }
                    }
                }

                else
                {
                    // On this path, the sensor limits are tied to a selected process variable.
                    EnumerationDefinition PVCodes = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                    if (PVCodes != null)
                    {
                        EnumItemDefinition DefinitionValue = PVCodes.GetItemMatchingName(Name);
                        if (DefinitionValue != null)
                        {
                            if (DefinitionValue.Value != null)
                            {
                                // ProcessVariableCode is written first and the two limit items are
                                // read after it. This write happens while merely checking
                                // availability.
                                NewSmartGaugeControl.Context.Device.Write("ProcessVariableCode", DefinitionValue.Value);
                                NewSmartGaugeControl.Context.Device.Read("ProcessVariableLowerSensorLimit", out SensorLowValue);
                                NewSmartGaugeControl.Context.Device.Read("ProcessVariableUpperSensorLimit", out SensorHighValue);
                            }
                        }
                    }

                    // If the enumeration or item is missing, no read happens and the initial
                    // values are validated as they stand.
                    return ValidateSensorLimit(SensorLowValue, SensorHighValue);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return false;
        }

        /// <summary>
        /// Validates the sensor limit.
        /// </summary>
        /// <param name="SensorLowerLimit">The sensor lower limit.</param>
        /// <param name="SensorUpperLimit">The sensor upper limit.</param>
        /// <returns></returns>
        private bool ValidateSensorLimit(object SensorLowerLimit, object SensorUpperLimit)
        {
            // A null limit on either side makes the mode unavailable.
            if ((SensorLowerLimit != null && SensorUpperLimit != null))
            {

                // Identical text short-circuits before any conversion; otherwise the lower limit
                // must be numerically below the upper. For example, 0 and 250 pass, 250 and 0
                // fail, and "5" and "5.0" fail because they are equal as numbers.
                if (SensorLowerLimit.ToString() != SensorUpperLimit.ToString()
                   && Convert.ToDouble(SensorLowerLimit) < Convert.ToDouble(SensorUpperLimit))
                {
                    return true;
                }
                else
                    return false;
            }
            return false;
        }
       

        /// <summary>
        /// Gets the fixed sensor limit value.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <returns></returns>
        private bool GetFixedSensorLimitValue(String dataItem, out double value)
        {
            // The value is -1 when there is no name or no fixed value; a failed TryParse sets it
            // to 0 instead.
            value = -1;
            bool status = false;
            // A blank item name cannot have a configuration tag.
            if (String.IsNullOrWhiteSpace(dataItem))
            {
                return status;
            }

            // A fixed limit is one whose configuration tag carries a FixedValue string.
            var fixedValue = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(dataItem);
            if (fixedValue != null && !String.IsNullOrWhiteSpace(fixedValue.FixedValue))
            {
                // Returns the TryParse result. For example, "-40" gives true with value -40, and
                // "abc" gives false with value 0.
                return double.TryParse(fixedValue.FixedValue, out value);
            }

            return status;
        }

        /// <summary>
        /// Event handler to set value in Guage control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Subscribed in SetGaugeOptions; it forwards only Value changes, and only while the
            // control is open.
            if (e.PropertyName == "Value")
            {
                if (_IsOpen)
                {
                    SetNewGaugeValue();
                }
            }
        }

        /// <summary>
        /// Event handler to close customization window
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the saved settings into the controls and gauge, discarding unsaved edits;
            // nothing is written to the settings object.
            SetGaugeOptions();
            NewSmartGaugeControl.CanApplySettings = false;
            OnWindowClose();
        }

        /// <summary>
        /// rbtns the output range_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void rbtnOutputRange_Click(object sender, RoutedEventArgs e)
        {
            // The custom fields are disabled because the range will come from the device's output
            // values.
            if (CustomRangeLowValue != null && CustomRangeHighValue != null)
            {
                CustomRangeLowValue.IsEnabled = false;
                CustomRangeHighValue.IsEnabled = false;
            }
            // Recomputes min/max from the 4 mA/20 mA values, which may instead fall back to sensor
            // or custom mode.
            ReadRangeTextValues();
        }

        /// <summary>
        /// Reads the range text values.
        /// </summary>
        public void ReadRangeTextValues()
        {
            // Resolves which output, if any, the gauge's data item belongs to, in the same way
            // IsOutputRangeAvailable does, and then applies that output's range to the gauge.
            EnumItemDefinition PrimaryVariable = null;
            EnumItemDefinition SecondaryVariable = null;
            EnumItemDefinition TertiaryVariable = null;

            // Without a context, the buttons and the gauge are left unchanged.
            if (NewSmartGaugeControl.Context != null)
            {
                EnumerationDefinition pvCodes = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("PrimaryMAOVariableCode") != null)
                {
                    string primary = Readvalue("PrimaryMAOVariableCode");
                    if (!String.IsNullOrWhiteSpace(primary))
                    {
                        PrimaryVariable = pvCodes.GetItemMatchingValue(primary);
                    }
                }
                // A secondary code is looked up only when its tag exists and holds a non-blank
                // value.
                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("SecondaryVariableCodeHART") != null)
                {
                    string secondary = Readvalue("SecondaryVariableCodeHART");
                    if (!String.IsNullOrWhiteSpace(secondary))
                    {
                        SecondaryVariable = pvCodes.GetItemMatchingValue(secondary);
                    }
                }
                // The tertiary source is resolved in the same way.
                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("TertiaryMAOSource") != null)
                {
                    string tertiary = Readvalue("TertiaryMAOSource");
                    if (!String.IsNullOrWhiteSpace(tertiary))
                    {
                        TertiaryVariable = pvCodes.GetItemMatchingValue(tertiary);
                    }
                }

                string primaryDataItem = String.Empty, secondaryDataItem = String.Empty, TertiaryDataItem = String.Empty;

                if (PrimaryVariable != null)
                {
                    primaryDataItem = PrimaryVariable.Name;
                }

                // Channel B and C assignments decide whether the secondary or tertiary variable is
                // actually driving an output.
                if (SecondaryVariable != null || TertiaryVariable != null)
                {
                    string OutputTypeAssignment_B = String.Empty, OutputTypeAssignment_C = String.Empty;

                    var NDDADataItemB =
                      NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                    if (NDDADataItemB != null)
                    {
                        OutputTypeAssignment_B = Readvalue("OutputChannelBTypeAssignment");
                    }
                    if (NDDADataItemB == null)
                    {
                        OutputTypeAssignment_B = "";
                    }

                    var NDDADataItemC =
                    NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment");
                    if (NDDADataItemC != null)
                    {
                        OutputTypeAssignment_C = Readvalue("OutputChannelCTypeAssignment");
                    }
                    if (NDDADataItemC == null)
                    {
                        OutputTypeAssignment_C = "";
                    }

                    string secondaryOutputCode = "3"; //Secondary Variable
                    string tertiaryOutputCode = "9"; //Tertiary Variable

                    // Either channel carrying the secondary code is enough.
                    if (OutputTypeAssignment_B == secondaryOutputCode || OutputTypeAssignment_C == secondaryOutputCode)
                    {
                        secondaryDataItem = SecondaryVariable.Name;
                    }
                    else
                    {
                        secondaryDataItem = string.Empty;
                    }

                    // Either channel carrying the tertiary code is enough.
                    if (OutputTypeAssignment_B == tertiaryOutputCode || OutputTypeAssignment_C == tertiaryOutputCode)
                    {
                        TertiaryDataItem = TertiaryVariable.Name;
                    }
                    else
                    {
                        TertiaryDataItem = string.Empty;
                    }
                }

                // The primary output is tried first, then the secondary, then the tertiary; the
                // first whose name matches the gauge's data item is used.
                if (primaryDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string ReadOutAt4mA = Readvalue("PrimaryVariableAt4mA");
                    string ReadOutAt20mA = Readvalue("PrimaryVariableAt20mA");
                    // If either value is blank, nothing changes for this output.
                    if (!String.IsNullOrWhiteSpace(ReadOutAt4mA) && !String.IsNullOrWhiteSpace(ReadOutAt20mA))
                    {
                            // The range must be distinct and ascending. For example, "0" and "100"
                            // set the gauge to 0..100 and uncheck sensor limits, while "100" and
                            // "0" disable output range and check sensor limits instead.
                            if (ReadOutAt4mA != ReadOutAt20mA && Convert.ToDouble(ReadOutAt4mA) < Convert.ToDouble(ReadOutAt20mA))
                            {
                                SetRangeTextValue(ReadOutAt4mA, ReadOutAt20mA);
                                rbtnSensorLimits.IsChecked = false;
                            }
                            else
                            {
                                rbtnOutputRange.IsEnabled = false;
                                // Setting IsChecked in code does not raise Click, so
                                // rbtnSensorLimits_Click does not run and no sensor range is read
                                // here.
                                rbtnSensorLimits.IsChecked = true;
                            }
                            
                    }
                }

                else if (secondaryDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string SV4mA = Readvalue("SecondaryVariableAt4mA");
                    string SV2mA = Readvalue("SecondaryVariableAt20mA");

                    if (!String.IsNullOrWhiteSpace(SV4mA) && !String.IsNullOrWhiteSpace(SV2mA))
                    {
                        // Same ascending test for the secondary output.
                        if (SV4mA != SV2mA && Convert.ToDouble(SV4mA) < Convert.ToDouble(SV2mA))
                        {
                            SetRangeTextValue(SV4mA, SV2mA);
                            rbtnSensorLimits.IsChecked = false;
                        }
                        else
                        {
                            rbtnOutputRange.IsEnabled = false;
                            rbtnSensorLimits.IsChecked = true;
                        }
                    }
                }
                else if (TertiaryDataItem == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string TV4mA = Readvalue("TertiaryMAOLRV");
                    string TV2mA = Readvalue("TertiaryMAOURV");
                    if (!String.IsNullOrWhiteSpace(TV4mA) && !String.IsNullOrWhiteSpace(TV2mA))
                    {
                        // Same ascending test for the tertiary LRV/URV pair.
                        if (TV4mA != TV2mA && Convert.ToDouble(TV4mA) < Convert.ToDouble(TV2mA))
                        {
                            SetRangeTextValue(TV4mA, TV2mA);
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
                    // The data item drives no output, so output range is unchecked and disabled;
                    // sensor limits are checked if enabled, and custom range otherwise.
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
        /// Set Guage Range based on range retrieved
        /// </summary>
        /// <param name="lowlimit">The lowlimit.</param>
        /// <param name="highlimit">The highlimit.</param>
        public void SetRangeTextValue(String lowlimit, String highlimit)
        {
            // Text that is identical on both ends goes straight to custom mode.
            if (lowlimit != highlimit)
            {
                // The range comes from the device, so the custom fields are locked.
                CustomRangeLowValue.IsEnabled = false;
                CustomRangeHighValue.IsEnabled = false;

                // SetPrecission rewrites large or exponent values in "e2" form. For example,
                // "250000" becomes "2.50e+005", which float.Parse below still accepts.
                String MaxValue = SetPrecission(highlimit);
                String MinValue = SetPrecission(lowlimit);

                // Formatting can merge close values. For example, 1234567 and 1234999 both become
                // "1.23e+006", so this pair drops to custom mode.
                if (!string.IsNullOrWhiteSpace(MaxValue) && !string.IsNullOrWhiteSpace(MinValue) && MaxValue != MinValue)
                {
                    // The control keeps float limits while the gauge gets doubles parsed from the
                    // same text.
                    NewSmartGaugeControl.MinumumValue = float.Parse(MinValue);
                    NewSmartGaugeControl.MaximumValue = float.Parse(MaxValue);
                    NewSmartGaugeControl.Guage.MinValue = Convert.ToDouble(MinValue);
                    NewSmartGaugeControl.Guage.MaxValue = Convert.ToDouble(MaxValue);
                    // CurrentValue is nudged by 0.00001 after the limits change, as the other
                    // range setters also do.
                    NewSmartGaugeControl.Guage.CurrentValue = NewSmartGaugeControl.Guage.CurrentValue + 0.00001;

                    // Tick marks are reapplied from settings, which redraws the scale with the new
                    // limits.
                    SetTickMarks();
                }
                else
                {
                    // On fallback, custom entry is enabled and sensor limits are disabled. The
                    // text boxes keep whatever they already hold; the saved custom values are not
                    // loaded here.
                    CustomRangeLowValue.IsEnabled = true;
                    CustomRangeHighValue.IsEnabled = true;
                    rbtnCustomRange.IsChecked = true;
                    rbtnSensorLimits.IsEnabled = false;
                }
            }
            else
            {
                CustomRangeLowValue.IsEnabled = true;
                CustomRangeHighValue.IsEnabled = true;
                rbtnCustomRange.IsChecked = true;
                rbtnSensorLimits.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sets the tick marks.
        /// </summary>
        public void SetTickMarks()
        {
            // Counts flow from the saved settings to the spinners and then into the gauge.
            MajorTickMarks.Value = Gaugecontrolsettings.MajorTickMarks;
            MinorTickMarks.Value = Gaugecontrolsettings.MinorTickMarks;
            // Marks become division counts. For example, 5 major marks give 4 major divisions, and
            // 3 minor marks give 4 minor divisions.
            NewSmartGaugeControl.Guage.MajorDivisionsCount = Convert.ToDouble(MajorTickMarks.Value) - 1;
            NewSmartGaugeControl.Guage.MinorDivisionsCount = Convert.ToDouble(MinorTickMarks.Value) + 1;
            NewSmartGaugeControl.Guage.DrawScale();
        }

        /// <summary>
        /// RBTNs the sensor limits_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void rbtnSensorLimits_Click(object sender, RoutedEventArgs e)
        {
            // Output range is unchecked explicitly before the sensor limits are applied.
            rbtnOutputRange.IsChecked = false;
            if (CustomRangeLowValue != null && CustomRangeHighValue != null)
            {
                CustomRangeLowValue.IsEnabled = false;
                CustomRangeHighValue.IsEnabled = false;
            }
            
            // The sensor range is looked up by the gauge definition's DataItem string.
            settingSensorRangeText(NewSmartGaugeControl.Definition.DataItem);
        }

        /// <summary>
        /// RBTNs the sensor custom range click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void rbtnCustomRange_Click(object sender, RoutedEventArgs e)
        {
            // Choosing custom range reloads the saved custom values, replacing anything typed in
            // the fields before switching.
            if (CustomRangeLowValue != null && CustomRangeHighValue != null)
            {
                CustomRangeLowValue.IsEnabled = true;
                CustomRangeHighValue.IsEnabled = true;
                SettingCustomerRangeText();
            }
        }

        /// <summary>
        /// Setting customer range
        /// </summary>
        public void SettingCustomerRangeText()
        {
            try
            {
                // The saved doubles are shown as text and then parsed back to float for the gauge.
                CustomRangeLowValue.Text = Gaugecontrolsettings.CustomRangeLowValue.ToString();
                CustomRangeHighValue.Text = Gaugecontrolsettings.CustomRangeHighValue.ToString();
                CustomRangeLowValue.IsEnabled = true;
                CustomRangeHighValue.IsEnabled = true;
                NewSmartGaugeControl.MinumumValue = float.Parse(CustomRangeLowValue.Text);
                NewSmartGaugeControl.MaximumValue = float.Parse(CustomRangeHighValue.Text);
                // The gauge receives the float limits widened to double. For example, 0.1 is
                // stored as 0.10000000149011612.
                NewSmartGaugeControl.Guage.MinValue = NewSmartGaugeControl.MinumumValue;
                NewSmartGaugeControl.Guage.MaxValue = NewSmartGaugeControl.MaximumValue;
                NewSmartGaugeControl.Guage.CurrentValue = NewSmartGaugeControl.Guage.CurrentValue + 0.00001;
                NewSmartGaugeControl.Guage.DrawScale();

            }
            catch (Exception ex)
            {
                // A parse or drawing failure is logged; the finally block still reapplies tick
                // marks.
                log.Error("Exception Captured", ex);
            }

            finally
            {
                // Runs on every exit, so the tick counts and the redraw always follow this method.
                SetTickMarks();
            }
        }

        /// <summary>
        /// setting sensor range
        /// </summary>
        /// <param name="Name">The name.</param>
        public void settingSensorRangeText(String Name)
        {
            // Applies sensor limits to the gauge along the same two paths that
            // IsSensorLimitAvailabe uses to test them, falling back to the saved custom range when
            // the limits are unusable.
            try
            {
                Object SensorHighValue = string.Empty;
                Object SensorLowValue = string.Empty;
                // Chooses the definition-limit path or the process-variable path, as in
                // IsSensorLimitAvailabe.
                if (NewSmartGaugeControl.Context.Device.IsFeatureSetMatch("Not IsHart"))
                {
                    double SensorMaxValue = -1.0;
                    double SensorMinValue = -1.0;

                    // If the definition or either limit name is missing, no range is applied,
                    // though the finally block still redraws the tick marks.
                    var DataDefinition = NewSmartGaugeControl.Context.Device.GetDataItemDefinition(Name);
                    if (DataDefinition != null && DataDefinition.SensorLowerLimit != null && DataDefinition.SensorUpperLimit != null)
                    {
                        // Missing limit tags set both values to 0. The branch below still runs and
                        // can replace those zeros.
                        if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(DataDefinition.SensorLowerLimit) == null
                            || NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(DataDefinition.SensorUpperLimit) == null)
                        {
                            SensorHighValue = 0;
                            SensorLowValue = 0;
                        }

                        // For this flow pair on a device with the IsModbus feature, both limits
                        // become 0, and the equal-text test below sends the gauge to custom mode.
                        if (DataDefinition.SensorLowerLimit == "LowGSVVolumeFlowLimitOfSensor" && DataDefinition.SensorUpperLimit == "HighGSVVolumeFlowLimitOfSensor"
                            && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus"))
                        {
                            SensorHighValue = 0;
                            SensorLowValue = 0;
                        }
                        else
                        {
                            // Fixed configuration values are applied directly. The early return
                            // still passes through the finally block, so SetTickMarks runs.
                            if (GetFixedSensorLimitValue(DataDefinition.SensorLowerLimit, out SensorMinValue) && GetFixedSensorLimitValue(DataDefinition.SensorUpperLimit, out SensorMaxValue))
                            {
                                SetRangeTextValue(SensorMinValue.ToString(), SensorMaxValue.ToString());
                                return;
                            }
                            else
                            {
                                // Otherwise both limits are read live from the device.
                                NewSmartGaugeControl.Context.Device.Read(DataDefinition.SensorLowerLimit, out SensorLowValue);
                                NewSmartGaugeControl.Context.Device.Read(DataDefinition.SensorUpperLimit, out SensorHighValue);
                            }
                        }


                        // A null from either read selects the custom fallback.
                        if ((SensorLowValue != null && SensorHighValue != null))
                        {

                            // For example, low -40 and high 200 give a -40..200 scale; equal or
                            // reversed limits check custom range, disable sensor limits and load
                            // the saved custom values.
                            if (SensorLowValue.ToString() != SensorHighValue.ToString()
                               && Convert.ToDouble(SensorLowValue) < Convert.ToDouble(SensorHighValue))
                            {
                                SetRangeTextValue(SensorLowValue.ToString(), SensorHighValue.ToString());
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

                else
                {
                    // On this path, the enumeration item with this name supplies the code to write
                    // before reading the limits.
                    EnumerationDefinition PVCodes = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                    if (PVCodes != null)
                    {
                        EnumItemDefinition DefinitionValue = PVCodes.GetItemMatchingName(Name);
                        if (DefinitionValue != null)
                        {
                            if (DefinitionValue.Value != null)
                            {
                                // The code is written before the two limit reads, as in
                                // IsSensorLimitAvailabe.
                                NewSmartGaugeControl.Context.Device.Write("ProcessVariableCode", DefinitionValue.Value);
                                NewSmartGaugeControl.Context.Device.Read("ProcessVariableLowerSensorLimit", out SensorLowValue);
                                NewSmartGaugeControl.Context.Device.Read("ProcessVariableUpperSensorLimit", out SensorHighValue);
                            }
                        }
                    }

                    // The same null, equality and order tests as above decide between the sensor
                    // range and the custom fallback.
                    if ((SensorLowValue != null && SensorHighValue != null))
                    {

                        if (SensorLowValue.ToString() != SensorHighValue.ToString()
                           && Convert.ToDouble(SensorLowValue) < Convert.ToDouble(SensorHighValue))
                        {
                            SetRangeTextValue(SensorLowValue.ToString(), SensorHighValue.ToString());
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
                // The error is logged; the finally block still redraws the tick marks.
                log.Error("Exception Captured", ex);
            }

            finally
            {
                // Ensures the tick marks and the scale are redrawn on every exit path.
                SetTickMarks();
            }
           
        }

        /// <summary>
        /// Readvalues the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public String Readvalue(String name)
        {
            // Items with no configuration tag are not looked up at all.
            if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(name) != null)
            {
                // The value comes from the device's container for this item, not from a read
                // issued here.
                IValueContainer val = NewSmartGaugeControl.Context.Device.GetOrCreateValueContainer(name);
                if (val != null && val.Value != null)
                {
                    return val.Value.ToString();
                }
            }
            // Null covers a missing tag, a missing container and a missing value; callers treat it
            // like blank text through IsNullOrWhiteSpace.
            return null;
        }

        /// <summary>
        /// Customs the range value_ text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs" /> instance containing the event data.</param>
        private void CustomRangeValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Guards against either text box not yet being assigned.
            if (CustomRangeHighValue != null && CustomRangeLowValue != null)
            {
                // The preview updates only after both fields hold text.
                if (!string.IsNullOrWhiteSpace(CustomRangeHighValue.Text) && !string.IsNullOrWhiteSpace(CustomRangeLowValue.Text))
                {
                    // Reformatting assigns Text, which raises this handler again. The second pass
                    // formats "1.23e+005" to the same text, so the handler runs at most once more.
                    // The rewrite can lose digits: 123456 becomes "1.23e+005".
                    CustomRangeHighValue.Text = SetPrecission(CustomRangeHighValue.Text);
                    CustomRangeLowValue.Text = SetPrecission(CustomRangeLowValue.Text);
                    double high;
                    bool HighVal = Double.TryParse(CustomRangeHighValue.Text, out high);

                    double low;
                    bool LowVal = Double.TryParse(CustomRangeLowValue.Text, out low);

                    if (HighVal && LowVal)
                    {
                        // The preview requires low < current < high, all strict. For example,
                        // 0..100 with a current value of 50 is applied, but a current value of 100
                        // is not, even though SaveSettings accepts a limit equal to the current
                        // value.
                        if (high > low && low < NewSmartGaugeControl.Guage.CurrentValue && high > NewSmartGaugeControl.Guage.CurrentValue)
                        {
                            // Limits are parsed as float for the control and then copied to the
                            // gauge as doubles.
                            float guagelimit = 0;
                            float.TryParse(CustomRangeLowValue.Text, out guagelimit);
                            NewSmartGaugeControl.MinumumValue = guagelimit;
                            float.TryParse(CustomRangeHighValue.Text, out guagelimit);
                            NewSmartGaugeControl.MaximumValue = guagelimit;
                            NewSmartGaugeControl.Guage.MinValue = NewSmartGaugeControl.MinumumValue;
                            NewSmartGaugeControl.Guage.MaxValue = NewSmartGaugeControl.MaximumValue;
                            // Nudges CurrentValue after the limits change, here by 0.000001, and
                            // then redraws.
                            NewSmartGaugeControl.Guage.CurrentValue = NewSmartGaugeControl.Guage.CurrentValue + 0.000001;
                            NewSmartGaugeControl.Guage.DrawScale();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Ticks the marks_ value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TickMarks_ValueChanged(object sender, EventArgs e)
        {
            // Gives a live preview only; the counts reach the settings when SaveTextValues runs on
            // save.
            if (MajorTickMarks != null && MinorTickMarks != null)
            {
                // Uses the same mapping as SetTickMarks: major marks minus one and minor marks
                // plus one give the division counts.
                NewSmartGaugeControl.Guage.MajorDivisionsCount = Convert.ToInt32(MajorTickMarks.Value) - 1;
                NewSmartGaugeControl.Guage.MinorDivisionsCount = Convert.ToInt32(MinorTickMarks.Value) + 1;
                NewSmartGaugeControl.Guage.DrawScale();
            }
        }

        /// <summary>
        /// Sets the precission.
        /// </summary>
        /// <param name="Value">The value.</param>
        /// <returns></returns>
        public String SetPrecission(Object Value)
        {
            // Null input gives null, which callers treat as blank.
            if (Value != null)
            {
                double number;
                // Text that does not parse is returned unchanged; for example, "abc" stays "abc".
                if (Double.TryParse(Value.ToString(), out number))
                {
                    // Exponent input, or a magnitude above 100000, is shown with two decimals in
                    // exponent form. For example, 150000 becomes "1.50e+005" and "1e3" becomes
                    // "1.00e+003", while 100000 itself stays "100000".
                    if (Value.ToString().Contains("e") || Value.ToString().Contains("E")
                        || Convert.ToDouble(Value) > 100000 || Convert.ToDouble(Value) < -100000)
                    {
                        return number.ToString("e2");
                    }
                    else
                        return Value.ToString();
                }
                else
                    return Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// BTN apply click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // Same validation and close as Ok, but with CanApplySettings left true.
            if (SaveSettings())
            {
                NewSmartGaugeControl.CanApplySettings = true;
                OnWindowClose();
            }
        }

        /// <summary>
        /// BTN reset click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the saved settings into the controls and gauge first; the loop then
            // re-checks the saved mode's button, overriding any fallback chosen while reloading.
            SetGaugeOptions();
            String[] temp_ControlNames = { "rbtnCustomRange", "rbtnOutputRange", "rbtnSensorLimits" };
            //find the controls that are changable (Range/Colors)
            foreach (var item in temp_ControlNames)
            {
                // Buttons are re-checked in the order custom, output, sensor; no redraw happens in
                // this loop.
                if (item == "rbtnCustomRange")
                {
                    if (Gaugecontrolsettings.DefaultRange == "1")
                    {
                        rbtnCustomRange.IsChecked = true;
                    }
                }
                if (item == "rbtnOutputRange")
                {
                    if (Gaugecontrolsettings.OutputRange == "1")
                    {
                        rbtnOutputRange.IsChecked = true;
                    }
                }
                if (item == "rbtnSensorLimits")
                {
                    if (Gaugecontrolsettings.SensorLimitRange == "1")
                    {
                        rbtnSensorLimits.IsChecked = true;
                    }
                }
            }
        }
    }
}
