/*
 * Lets the user pick how a gauge's scale range is chosen: the device's mapped primary mA output
 * range, the data item's sensor limits, or typed custom low/high values. It also sets major and
 * minor tick-mark counts and previews each change on the gauge before anything is saved.
 * Initialize must run first, since it loads the localized labels and the stored settings for a
 * section keyed by gauge name and data item. SetGaugeOptions then restores the saved choice into
 * the radio buttons, text boxes and gauge, falls back to a range the device can supply, and hooks
 * live value updates. Ok and Apply validate and write the choice back through SaveSettings, while
 * Cancel and Reset re-run SetGaugeOptions.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.MessageBox;
using ProLink.StringProvider;

namespace ProLink.Controls
{
    public partial class ProLinkGaugeCustomization : ProLinkDataControl
    {

        #region ~  Members  ~

        /// <summary>
        /// Assigned in Initialize from the gauge context; ApplyLabel reads every caption through
        /// it, so labels can only be applied after that assignment.
        /// </summary>
        ResourceProvider _stringProvider;
        /// <summary>
        /// Holds the element returned by FindName while the save and restore loops walk
        /// _ControlNames; no state carries over between calls.
        /// </summary>
        object _Item;
        public ItemValueResultCollection ItemResultCollection { get; set; }
        /// <summary>
        /// Names looked up in GaugeLayout by SaveGaugeOptions and SetGaugeOptions; this order
        /// (output, sensor, custom) is the order in which those loops test the saved range flags.
        /// </summary>
        private readonly string[] _ControlNames = { "rbtnOutputRange", "rbtnSensorLimits", "rbtnCustomRange" };

        /// <summary>
        /// Starts true and is cleared on Unload; both PropertyChanged handlers test it, so
        /// data-item value changes stop moving the gauge once the view is gone.
        /// </summary>
        bool _IsOpen = true;

        /// <summary>
        /// This is the name of the section that changes will be stored to in the device settings
        /// </summary>
        public string section = string.Empty;

        /// <summary>
        /// Receives exceptions caught while restoring options or reading sensor limits; those
        /// failures are logged, not shown to the user.
        /// </summary>
        static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Per-section settings object, null until Initialize runs. Range flags are kept as the
        /// strings "1" and "0": SaveGaugeOptions writes "1" to the checked button's flag and "0" to
        /// the other two, alongside the custom low/high values and tick counts.
        /// </summary>
        GaugeSettings Gaugecontrolsettings;
        #endregion ~  Members  ~

        /// <summary>
        /// Dependency property holding the value text
        /// </summary>
        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        /// <summary>
        /// Registered with an empty-string default, so reading Value before any assignment returns
        /// "" rather than null.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(ProLinkGaugeCustomization), new UIPropertyMetadata(""));

        public ProLinkGaugeCustomization()
        {
            InitializeComponent();
            // Unloading counts as closing: the handler raises WindowClose and stops live value
            // updates.
            Unloaded += GaugeCustomization_Unloaded;
        }

        #region ~  Methods  ~

        /// <summary> Invokes event handler </summary>
        protected virtual void OnWindowClose()
        {
            // The null check covers the case of no subscribers, where invoking the event would
            // throw a NullReferenceException.
            if (WindowClose != null)
            {
                WindowClose();
            }
        }

        /// <summary>
        /// To apply string for localization
        /// </summary>
        private void ApplyLabel()
        {
            // Each caption is looked up by resource key, so _stringProvider must already be set,
            // which Initialize does just before calling this.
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
        /// Initializes the object
        /// </summary>
        public override void Initialize()
        {
            // The as cast gives null when the context's provider is not a ResourceProvider;
            // ApplyLabel on the next line needs a non-null result.
            _stringProvider = NewSmartGaugeControl.Context.ResourceProvider as ResourceProvider;
            ApplyLabel();
            // The section name joins the gauge name and its data item, e.g. name "G1" and data
            // item "flow_value" give "GaugeG1-flow_value", so each gauge/data-item pair keeps its
            // own settings.
            section = "Gauge" + NewSmartGaugeControl.Definition.Name + "-" + NewSmartGaugeControl.Definition.DataItem;
            // Loaded once here; SetGaugeOptions, SaveGaugeOptions, SetTickMarks and the
            // custom-range code all read or write this same object.
            Gaugecontrolsettings = NewSmartGaugeControl.Context.Device.Settings.GetGuageSettings(section);
            // Points bindings at this control for now; SetGaugeOptions later replaces it with the
            // gauge's own DataContext.
            DataContext = this;
        }

        private void GaugeCustomization_Unloaded(object sender, RoutedEventArgs e)
        {
            // WindowClose is raised before _IsOpen is cleared, so subscribers still run while
            // value updates are allowed.
            OnWindowClose();
            _IsOpen = false;
        }

        /// <summary>
        /// Same filter as DataItem_PropertyChanged: only changes to Value count, and only while the
        /// view is open.
        /// </summary>
        private void ItemModelDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value" && _IsOpen)
            {
                SetNewGaugeValue();
            }
        }

        /// <summary>
        /// Delegate type used to re-enter SetNewGaugeValue on the UI thread.
        /// </summary>
        private delegate void SetNewGaugeValueDelegate();
        public void SetNewGaugeValue()
        {
            // WPF elements may only be changed on their dispatcher's thread, and data-item
            // notifications can arrive on another thread, so off-thread calls are marshalled
            // below.
            if (Dispatcher.CheckAccess())
            {
                // A null data-item value leaves the gauge untouched and skips the ValueChanged
                // notification.
                if (NewSmartGaugeControl.DataItem.Value != null)
                {

                    if (NewSmartGaugeControl.DataItem.Value == (object)0d)
                    {
                        // Moves the needle by 0.00001, too little to see, so the gauge is still
                        // handed a new CurrentValue.
                        NewSmartGaugeControl.Guage.CurrentValue = NewSmartGaugeControl.Guage.CurrentValue + .00001;

                    }
                    else
                    {
                        NewSmartGaugeControl.Guage.CurrentValue = Convert.ToDouble(NewSmartGaugeControl.DataItem.Value);
                    }

                    // The owning control is told about the reading only after the gauge itself has
                    // been updated.
                    NewSmartGaugeControl.ValueChanged(NewSmartGaugeControl.Guage.CurrentValue);
                }
            }
            else
            {
                // Invoke is synchronous: the calling thread waits until the UI thread has run
                // SetNewGaugeValue.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetNewGaugeValueDelegate(SetNewGaugeValue));
            }
        }
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only if validation passes; a rejected custom range leaves it open
            // with a message shown.
            if (SaveSettings())
            {
                // Ok clears CanApplySettings whereas Apply sets it; otherwise the two buttons
                // behave the same.
                NewSmartGaugeControl.CanApplySettings = false;
                OnWindowClose();
            }
        }

        /// <summary>
        /// Returns false, after a message box, when custom range is chosen and its texts do not
        /// parse or do not enclose the current reading; every other case saves and returns true.
        /// The bounds are inclusive: with a reading of 50, low 50 and high 100 pass, low 51 fails
        /// with CustomRangeLowLimit, and high 49 fails with CustomRangeHighLimit. Sensor-limit and
        /// output choices are saved without any range check.
        /// </summary>
        public bool SaveSettings()
        {
            double d;
            if (rbtnCustomRange.IsChecked == true)
            {
                bool lowresult = double.TryParse(CustomRangeLowValue.Text, out d);
                bool highresult = double.TryParse(CustomRangeHighValue.Text, out d);

                if (!lowresult || !highresult)
                {
                    ProlinkMessageBox.Show(NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeLimit"), NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }

                else if (Convert.ToDouble(CustomRangeLowValue.Text) > NewSmartGaugeControl.Guage.CurrentValue)
                {
                    ProlinkMessageBox.Show(NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeLowLimit"), NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return false;
                }
                else if (Convert.ToDouble(CustomRangeHighValue.Text) < NewSmartGaugeControl.Guage.CurrentValue)
                {
                    ProlinkMessageBox.Show(NewSmartGaugeControl.Context.ResourceProvider.GetString("CustomRangeHighLimit"), NewSmartGaugeControl.Context.ResourceProvider.GetString("GaugeLimits"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return false;
                }
                else
                {
                    SaveGaugeOptions();
                    // Every successful save marks the gauge as ready to display.
                    NewSmartGaugeControl.CanGuageDisplay = true;
                    return true;
                }
            }
            else
            {
                SaveGaugeOptions();
                NewSmartGaugeControl.CanGuageDisplay = true;
                return true;
            }

        }

        /// <summary>
        /// Walks the three radio buttons and acts only on the checked one, whose IsChecked converts
        /// to 1, giving the string "1". Its own flag gets "1", the other two flags "0", and the
        /// tick counts are stored. If no button is checked, nothing is written, tick counts
        /// included.
        /// </summary>
        public void SaveGaugeOptions()
        {
            string value = string.Empty;
            foreach (var ctrolname in _ControlNames)
            {
                // FindName searches GaugeLayout's name scope; an unknown name gives null, which
                // the is test skips.
                _Item = GaugeLayout.FindName(ctrolname);
                if (_Item is RadioButton)
                {
                    var item = _Item as RadioButton;
                    value = Convert.ToInt32(item.IsChecked).ToString();
                    if (item.IsChecked == true)
                    {
                        if (item.Name == "rbtnCustomRange")
                        {
                            // Custom low/high are stored only for the custom choice; the other
                            // choices keep whatever custom values were stored before.
                            Gaugecontrolsettings.CustomRangeLowValue = Convert.ToDouble(CustomRangeLowValue.Text);
                            Gaugecontrolsettings.CustomRangeHighValue = Convert.ToDouble(CustomRangeHighValue.Text);
                            Gaugecontrolsettings.DefaultRange = value;
                            Gaugecontrolsettings.OutputRange = "0";
                            Gaugecontrolsettings.SensorLimitRange = "0";
                            SaveTextValues();

                        }
                        if (item.Name == "rbtnSensorLimits")
                        {
                            Gaugecontrolsettings.SensorLimitRange = value;
                            Gaugecontrolsettings.OutputRange = "0";
                            Gaugecontrolsettings.DefaultRange = "0";
                            SaveTextValues();

                        }
                        if (item.Name == "rbtnOutputRange")
                        {
                            Gaugecontrolsettings.OutputRange = value;
                            Gaugecontrolsettings.SensorLimitRange = "0";
                            Gaugecontrolsettings.DefaultRange = "0";
                            SaveTextValues();
                        }
                    }
                }
            }
        }

        public void SaveTextValues()
        {
            // Spinner counts are stored as entered; SetTickMarks converts them into division
            // counts when they are read back.
            Gaugecontrolsettings.MajorTickMarks = Convert.ToInt32(MajorTickMarks.Value);
            Gaugecontrolsettings.MinorTickMarks = Convert.ToInt32(MinorTickMarks.Value);
        }

        /// <summary>
        /// Restores the saved range choice into the UI and gauge; isPVrange becomes true once a
        /// choice has actually been applied. A custom flag of "1" is always applied from the stored
        /// values. Sensor-limit and output choices are checked only if their limits can be read
        /// from the device and set. An exception is logged and ends the method early, skipping tick
        /// marks and the DataContext switch.
        /// </summary>
        public void SetGaugeOptions()
        {
            bool isPVrange = false;
            SetDataItem(NewSmartGaugeControl.DataItem.Name);
            if (NewSmartGaugeControl.DataItem != null)
            {
                // Routes device value changes to SetNewGaugeValue; Dispose removes this handler.
                NewSmartGaugeControl.DataItem.PropertyChanged += DataItem_PropertyChanged;
            }
            try
            {
                foreach (var ctrolname in _ControlNames)
                {
                    _Item = GaugeLayout.FindName(ctrolname);
                    if (_Item != null && _Item is RadioButton)
                    {
                        var item = _Item as RadioButton;

                        // Custom range is checked and applied whatever the device is; the device
                        // test below only decides which of the other buttons get disabled.
                        if (item.Name == "rbtnCustomRange" && Gaugecontrolsettings.DefaultRange == "1")
                        {
                            item.IsChecked = true;
                            NewSmartGaugeControl.Guage.DrawScale();
                            // This combination (device type 60, vendor 38, IsModbus enabled, data
                            // item flow_value) recurs across the file; when it holds, sensor
                            // limits are judged on their own instead of following the output-range
                            // mapping.
                            if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 60 && NewSmartGaugeControl.Context.Device.Identity.VendorCode == 38
                                && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus") && NewSmartGaugeControl.DataItem.Definition.Name == "flow_value")
                            {
                                SettingCustomerRangeText();
                                if (!IsOutputRangeAvailable())
                                {
                                    rbtnOutputRange.IsEnabled = false;
                                }
                                if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                                {
                                    rbtnSensorLimits.IsEnabled = false;
                                }
                            }
                            else
                            {
                                // On other devices, sensor limits are offered only together with
                                // the output range, so both buttons are disabled at once.
                                SettingCustomerRangeText();
                                if (!IsOutputRangeAvailable())
                                {
                                    rbtnOutputRange.IsEnabled = false;
                                    rbtnSensorLimits.IsEnabled = false;
                                }
                            }

                            isPVrange = true;

                        }
                        // Sensor limits are checked only if settingSensorRangeText manages to set
                        // the range from the device; otherwise isPVrange stays false and the
                        // fallback below decides.
                        if (item.Name == "rbtnSensorLimits" && Gaugecontrolsettings.SensorLimitRange == "1")
                        {
                            NewSmartGaugeControl.Guage.DrawScale();
                            bool flag = IsOutputRangeAvailable();
                            if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 60 && NewSmartGaugeControl.Context.Device.Identity.VendorCode == 38
                                && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus") && NewSmartGaugeControl.DataItem.Definition.Name == "flow_value")
                            {
                                if (!flag)
                                {
                                    rbtnOutputRange.IsEnabled = false;
                                }
                                if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                                {
                                    rbtnSensorLimits.IsEnabled = false;
                                }
                                else
                                {
                                    if (settingSensorRangeText(NewSmartGaugeControl.DataItem.Definition.Name))
                                    {
                                        // After the range is applied, the text boxes show the
                                        // stored custom values, not the sensor limits just put on
                                        // the gauge.
                                        CustomRangeLowValue.Text = Gaugecontrolsettings.CustomRangeLowValue.ToString();
                                        CustomRangeHighValue.Text = Gaugecontrolsettings.CustomRangeHighValue.ToString();
                                        item.IsChecked = true;
                                        isPVrange = true;
                                    }
                                }
                            }
                            else
                            {
                                if (!flag)
                                {
                                    rbtnOutputRange.IsEnabled = false;
                                    rbtnSensorLimits.IsEnabled = false;
                                }
                                else
                                {
                                    if (settingSensorRangeText(NewSmartGaugeControl.DataItem.Definition.Name))
                                    {
                                        CustomRangeLowValue.Text = Gaugecontrolsettings.CustomRangeLowValue.ToString();
                                        CustomRangeHighValue.Text = Gaugecontrolsettings.CustomRangeHighValue.ToString();
                                        item.IsChecked = true;
                                        isPVrange = true;
                                    }

                                }
                            }

                        }
                        // The output choice is checked only when ReadRangeTextValues returns true;
                        // when it returns false, the fallback below picks the range.
                        if (item.Name == "rbtnOutputRange" && Gaugecontrolsettings.OutputRange == "1")
                        {
                            NewSmartGaugeControl.Guage.DrawScale();
                            bool flag = IsOutputRangeAvailable();
                            if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 60 && NewSmartGaugeControl.Context.Device.Identity.VendorCode == 38
                                && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus") && NewSmartGaugeControl.DataItem.Definition.Name == "flow_value")
                            {
                                if (!flag)
                                {
                                    rbtnOutputRange.IsEnabled = false;
                                }
                                else
                                {
                                    if (ReadRangeTextValues())
                                    {
                                        CustomRangeLowValue.Text = Gaugecontrolsettings.CustomRangeLowValue.ToString();
                                        CustomRangeHighValue.Text = Gaugecontrolsettings.CustomRangeHighValue.ToString();
                                        item.IsChecked = true;
                                        isPVrange = true;
                                    }
                                }
                            }
                            else
                            {
                                if (!flag)
                                {
                                    rbtnOutputRange.IsEnabled = false;
                                    rbtnSensorLimits.IsEnabled = false;
                                }
                                else
                                {
                                    if (ReadRangeTextValues())
                                    {
                                        CustomRangeLowValue.Text = Gaugecontrolsettings.CustomRangeLowValue.ToString();
                                        CustomRangeHighValue.Text = Gaugecontrolsettings.CustomRangeHighValue.ToString();
                                        item.IsChecked = true;
                                        isPVrange = true;
                                    }
                                }
                            }




                            // Redraws once more, since ReadRangeTextValues may have changed the
                            // gauge limits after the earlier DrawScale.
                            NewSmartGaugeControl.Guage.DrawScale();
                        }
                    }
                }

                // Fallback order: mapped output range first; then, in the special Modbus flow
                // case, sensor limits if usable or else custom; on any other device, custom with
                // the other two disabled. Only IsChecked is set here, which raises no Click, so no
                // range is read from the device in this step.
                if (!isPVrange) // only when all range selections are unchecked
                {
                    var value = IsOutputRangeAvailable();
                    if (value)
                    {
                        rbtnOutputRange.IsChecked = true;
                    }
                    else if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 60 && NewSmartGaugeControl.Context.Device.Identity.VendorCode == 38
                        && NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus") && NewSmartGaugeControl.DataItem.Definition.Name == "flow_value")
                    {
                        if (!IsSensorLimitAvailabe(NewSmartGaugeControl.DataItem.Definition.Name))
                        {
                            rbtnSensorLimits.IsEnabled = false;
                            rbtnCustomRange.IsChecked = true;
                        }
                        else
                        {
                            rbtnSensorLimits.IsEnabled = true;
                            rbtnSensorLimits.IsChecked = true;
                        }
                    }
                    else
                    {
                        rbtnCustomRange.IsChecked = true;
                        rbtnOutputRange.IsEnabled = false;
                        rbtnSensorLimits.IsEnabled = false;
                    }
                    NewSmartGaugeControl.Guage.DrawScale();
                }
                // Tick marks are restored after the range choice, whichever choice was made.
                SetTickMarks();
                // From here bindings resolve against the gauge's DataContext instead of this
                // control.
                DataContext = NewSmartGaugeControl.Guage.DataContext;

            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Checks if the primary mA output is mapped to the gauge's data item
        /// </summary>
        /// <returns></returns>
        private bool IsOutputRangeAvailable()
        {
            // True only when the device's PrimaryMAOVariableCode, as text, equals the value of the
            // PVEnumeration item named after this gauge's data item, so the primary mA output
            // follows that same variable. For example, an enumeration value "2" and a container
            // holding 2 match. A missing context, enumeration item, container or container value
            // all give false.
            var devicesetting = this.NewSmartGaugeControl.Context;
            if (devicesetting != null)
            {
                // This explicit cast keeps a null match as null but throws if the matching item is
                // some other type.
                var enumSetting = (EnumItemDefinition)devicesetting.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration").GetItemMatchingName(NewSmartGaugeControl.DataItem.Definition.Name);
                var PrimaryMAOVariableCodeMap = (IValueContainer)this.NewSmartGaugeControl.Context.Device.GetOrCreateValueContainer("PrimaryMAOVariableCode");

                if (PrimaryMAOVariableCodeMap != null && enumSetting != null)
                {
                    if (PrimaryMAOVariableCodeMap.Value != null && PrimaryMAOVariableCodeMap.Value.ToString() == enumSetting.Value)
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
            return false;
        }

        /// <summary>
        /// Check if sensor limit values are valid, if valid can be used as custom range
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        private bool IsSensorLimitAvailabe(string Name)
        {
            // Decides whether the data item's own sensor-limit items can serve as a range. Both
            // limit names must be defined and both must resolve to tags. If both tags carry fixed
            // values that parse as numbers, the result is true without comparing them; otherwise
            // both are read from the device and must differ and be ascending. Any exception is
            // logged and gives false.
            try
            {
                object recvSensorUpperLimit = string.Empty;
                object recvSensorLowerLimit = string.Empty;
                double recvSensorUpperLimitfixedvalue = -1;
                double recvSensorLowerLimitfixedvalue = -1;

                DataItemDefinition dataitemdefination = this.NewSmartGaugeControl.Context.Device.GetDataItemDefinition(Name);

                if (dataitemdefination != null &&
                    dataitemdefination.SensorLowerLimit != null && dataitemdefination.SensorUpperLimit != null)
                {

                    if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(dataitemdefination.SensorLowerLimit) == null
                        || NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(dataitemdefination.SensorUpperLimit) == null)
                    {
                        return false;
                    }
                    // && short-circuits, so the upper limit's fixed value is looked up only when
                    // the lower one parsed.
                    if (GetFixedSensorLimitValue(dataitemdefination.SensorLowerLimit, out recvSensorLowerLimitfixedvalue)
                          && GetFixedSensorLimitValue(dataitemdefination.SensorUpperLimit, out recvSensorUpperLimitfixedvalue))
                    {
                        return true;
                    }
                    else
                    {
                        // The Read results are not checked here; the out values go straight to
                        // ValidateSensorLimit, which rejects nulls.
                        NewSmartGaugeControl.Context.Device.Read(dataitemdefination.SensorLowerLimit, out recvSensorLowerLimit);
                        NewSmartGaugeControl.Context.Device.Read(dataitemdefination.SensorUpperLimit, out recvSensorUpperLimit);
                        return ValidateSensorLimit(recvSensorLowerLimit, recvSensorUpperLimit);

                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return false;
        }

        private bool ValidateSensorLimit(object SensorLowerLimit, object SensorUpperLimit)
        {
            if (SensorLowerLimit != null && SensorUpperLimit != null)
            {
                return (SensorLowerLimit.ToString()!= SensorUpperLimit.ToString() && Convert.ToDouble(SensorLowerLimit) < Convert.ToDouble(SensorUpperLimit));
            }
            return false;
        }


        private bool GetFixedSensorLimitValue(string dataItem, out double value)
        {
            // Returns true only when dataItem names a tag whose FixedValue is non-blank and parses
            // as a double, with value set to that number. Blank names, missing tags and blank
            // fixed values leave value at -1. A fixed value like "abc" gives false with value 0,
            // because TryParse zeroes its out argument on failure.
            value = -1;
            bool isDouble = false;
            if (String.IsNullOrWhiteSpace(dataItem))
            {
                return isDouble;
            }
            NDDADataItemDefinition definition = this.NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(dataItem);
            if (definition != null && !(String.IsNullOrWhiteSpace(definition.FixedValue)))
            {
                return Double.TryParse(definition.FixedValue, out value);
            }
            return isDouble;
        }

        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Subscribed in SetGaugeOptions; pushes each new Value into the gauge while the view
            // is open.
            if (e.PropertyName == "Value" && _IsOpen)
            {
                SetNewGaugeValue();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Re-applies the stored settings, so preview changes made in this window are undone on
            // the gauge before it closes without saving.
            SetGaugeOptions();
            NewSmartGaugeControl.CanApplySettings = false;
            OnWindowClose();
        }

        private void rbtnOutputRange_Click(object sender, RoutedEventArgs e)
        {
            // Choosing output range locks the custom boxes and tries to load the 4 mA/20 mA range;
            // the boolean result is not used, so a failed load leaves the previous range on the
            // gauge.
            if (CustomRangeLowValue != null && CustomRangeHighValue != null)
            {
                CustomRangeLowValue.IsEnabled = false;
                CustomRangeHighValue.IsEnabled = false;
            }
            ReadRangeTextValues();
        }

        /// <summary>
        /// reads the output range values and sets them as the gauge range
        /// </summary>
        /// <returns>true if the output range was set as the gauge range</returns> 
        public bool ReadRangeTextValues()
        {

            // Maps the device's PrimaryMAOVariableCode back through PVEnumeration to a data-item
            // name. If that name is this gauge's data item and the PV at 4 mA and at 20 mA are
            // both present, different and ascending, they become the range via SetRangeTextValue
            // (e.g. 0 and 150 give a 0 to 150 scale). Otherwise, in the special Modbus flow case,
            // output range is disabled, sensor limits are checked if enabled, and true is returned
            // without setting a range. Other paths return false.
            EnumItemDefinition fromModbusMap = null;
            if (NewSmartGaugeControl.Context != null)
            {
                var enumeration = NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag("PrimaryMAOVariableCode") != null)
                {
                    string value = Readvalue("PrimaryMAOVariableCode");
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        fromModbusMap = (EnumItemDefinition)enumeration.GetItemMatchingValue(value);
                    }
                }
                string result = string.Empty;
                if (fromModbusMap != null)
                {
                    result = fromModbusMap.Name;
                }
                if (result == NewSmartGaugeControl.DataItem.Definition.Name)
                {
                    string tempLowLimit = Readvalue("PrimaryVariableAt4mA");
                    string tempHighLimit = Readvalue("PrimaryVariableAt20mA");

                    if (!string.IsNullOrWhiteSpace(tempLowLimit) && !string.IsNullOrWhiteSpace(tempHighLimit))
                    {
                        if (tempLowLimit != tempHighLimit && Convert.ToDouble(tempLowLimit) < Convert.ToDouble(tempHighLimit))
                        {
                            return SetRangeTextValue(tempLowLimit.ToString(), tempHighLimit.ToString());
                        }
                        return false;
                    }
                }
                // Also reached when the mapping matches but a 4 mA or 20 mA value is blank.
                if (NewSmartGaugeControl.Context.Device.Identity.DeviceTypeCode == 60 && NewSmartGaugeControl.Context.Device.Identity.VendorCode == 38)
                {

                    if (NewSmartGaugeControl.Context.Device.IsFeatureEnabled("IsModbus") && NewSmartGaugeControl.DataItem.Definition.Name == "flow_value")
                    {
                        rbtnOutputRange.IsEnabled = false;
                        if (rbtnSensorLimits.IsEnabled)
                        {
                            rbtnSensorLimits.IsChecked = true;
                        }
                        else
                        {
                            rbtnSensorLimits.IsChecked = false;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// sets PV values to the text boxes (used only when Factory reset)
        /// </summary>
        /// <returns>sets PV values to the custom range</returns>
        public bool SetRangeTextValue(string lowlimit, string highlimit)
        {
            // Locks the custom boxes, formats both limits with SetPrecission, and if the formatted
            // texts still differ, sets the limits and returns true. Equal inputs return false at
            // once and leave the boxes as they are. If formatting makes the texts equal or blank,
            // the boxes are unlocked and false returned: "1234567" and "1234568" both become
            // "1.23e+006". The order of the limits is not checked here; the callers check it.
            if (lowlimit != highlimit)
            {
                CustomRangeLowValue.IsEnabled = false;
                CustomRangeHighValue.IsEnabled = false;

                string sethighlimit = SetPrecission(highlimit);
                string setlowlimit = SetPrecission(lowlimit);

                if (!string.IsNullOrWhiteSpace(sethighlimit) && !string.IsNullOrWhiteSpace(setlowlimit))
                {
                    if (sethighlimit != setlowlimit)
                    {
                        // The control keeps float limits while the gauge keeps doubles, so the
                        // same text is parsed both ways.
                        NewSmartGaugeControl.MinumumValue = float.Parse(setlowlimit);
                        NewSmartGaugeControl.MaximumValue = float.Parse(sethighlimit);
                        NewSmartGaugeControl.Guage.MinValue = Convert.ToDouble(setlowlimit);
                        NewSmartGaugeControl.Guage.MaxValue = Convert.ToDouble(sethighlimit);
                        // Nudges the reading after the limits change, so the gauge receives a new
                        // value against its new scale.
                        NewSmartGaugeControl.Guage.CurrentValue = NewSmartGaugeControl.Guage.CurrentValue + .00001;

                        return true;
                    }

                }
                CustomRangeLowValue.IsEnabled = true;
                CustomRangeHighValue.IsEnabled = true;

                return false;
            }
            return false;
        }

        /// <summary>
        /// To set tick marks as per settings
        /// </summary>
        public void SetTickMarks()
        {
            MajorTickMarks.Value = Gaugecontrolsettings.MajorTickMarks;
            MinorTickMarks.Value = Gaugecontrolsettings.MinorTickMarks;
            // Counts become gauge divisions: 5 major marks give 4 major divisions, and 3 minor
            // marks between majors give 4 minor divisions.
            NewSmartGaugeControl.Guage.MajorDivisionsCount = Convert.ToDouble(MajorTickMarks.Value) - 1;
            NewSmartGaugeControl.Guage.MinorDivisionsCount = Convert.ToDouble(MinorTickMarks.Value) + 1;
            NewSmartGaugeControl.Guage.DrawScale();
        }

        private void rbtnSensorLimits_Click(object sender, RoutedEventArgs e)
        {
            // Locks the custom boxes and tries to set the range from the device's sensor limits;
            // the result is not used, so a failed read leaves the previous range on the gauge.
            if (CustomRangeLowValue != null && CustomRangeHighValue != null)
            {
                CustomRangeLowValue.IsEnabled = false;
                CustomRangeHighValue.IsEnabled = false;
            }
            settingSensorRangeText(NewSmartGaugeControl.Definition.DataItem);
        }

        private void rbtnCustomRange_Click(object sender, RoutedEventArgs e)
        {
            // Unlocks the boxes, then loads the stored custom values into them and, when valid,
            // into the gauge.
            if (CustomRangeLowValue != null && CustomRangeHighValue != null)
            {
                CustomRangeLowValue.IsEnabled = true;
                CustomRangeHighValue.IsEnabled = true;
                SettingCustomerRangeText();
            }
        }

        public void SettingCustomerRangeText()
        {
            try
            {
                // Fills the boxes from the stored custom range and applies it to the gauge only
                // when both values parse, high is above low, and the current reading lies strictly
                // between them. With a reading of 50, 0 to 100 is applied but 50 to 100 is not.
                // When rejected, the boxes still show the stored text and the gauge keeps its old
                // range. Exceptions, such as from float.Parse, are logged.
                CustomRangeLowValue.Text = Gaugecontrolsettings.CustomRangeLowValue.ToString();
                CustomRangeHighValue.Text = Gaugecontrolsettings.CustomRangeHighValue.ToString();
                CustomRangeLowValue.IsEnabled = true;
                CustomRangeHighValue.IsEnabled = true;
                double dResult;
                bool highresult = double.TryParse(CustomRangeHighValue.Text, out dResult);

                double lowresult;
                bool lowresultd = double.TryParse(CustomRangeLowValue.Text, out lowresult);

              
                if (highresult && lowresultd && (dResult > lowresult) && (lowresult < NewSmartGaugeControl.Guage.CurrentValue) && (dResult > NewSmartGaugeControl.Guage.CurrentValue))
                {
                    NewSmartGaugeControl.MinumumValue = float.Parse(CustomRangeLowValue.Text);
                    NewSmartGaugeControl.MaximumValue = float.Parse(CustomRangeHighValue.Text);
                    NewSmartGaugeControl.Guage.MinValue = NewSmartGaugeControl.MinumumValue;
                    NewSmartGaugeControl.Guage.MaxValue = NewSmartGaugeControl.MaximumValue;

                    NewSmartGaugeControl.Guage.CurrentValue = NewSmartGaugeControl.Guage.CurrentValue + .00001;
                    NewSmartGaugeControl.Guage.DrawScale();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        public bool settingSensorRangeText(string Name)
        {
            try
            {
                // Reads the device items LowerSensorLimit and UpperSensorLimit, whatever Name is
                // passed, and hands them to SetRangeTextValue when both are present, different and
                // ascending. Returns that method's result, or false for any other outcome or
                // exception.
                object recvSensorUpperLimit = string.Empty;
                object recvSensorLowerLimit = string.Empty;
                this.NewSmartGaugeControl.Context.Device.Read("LowerSensorLimit", out recvSensorLowerLimit);
                this.NewSmartGaugeControl.Context.Device.Read("UpperSensorLimit", out recvSensorUpperLimit);

                if ((recvSensorLowerLimit != null && recvSensorUpperLimit != null) && (recvSensorLowerLimit.ToString() != recvSensorUpperLimit.ToString()) && (Convert.ToDouble(recvSensorLowerLimit) < Convert.ToDouble(recvSensorUpperLimit)))
                {
                    return SetRangeTextValue(recvSensorLowerLimit.ToString(), recvSensorUpperLimit.ToString());
                }

            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return false;
        }

        public string Readvalue(string name)
        {
            // Returns the item's current container value as text, or null when the item has no
            // tag, no container or no value.
            if (NewSmartGaugeControl.Context.Device.NDDADeviceConfiguration.GetDataItemTag(name) != null)
            {
                var primaryMAOVariableCode = NewSmartGaugeControl.Context.Device.GetOrCreateValueContainer(name);
                if (primaryMAOVariableCode != null)
                {
                    if (primaryMAOVariableCode.Value != null)
                    {
                        return primaryMAOVariableCode.Value.ToString();
                    }
                }
            }
            return null;
        }

        private void CustomRangeValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Live preview of a typed custom range: both boxes are reformatted with SetPrecission,
            // and when the values parse, high is above low and the current reading lies strictly
            // between them, the gauge limits are updated and the scale redrawn. Assigning Text can
            // raise this handler again, but SetPrecission returns already formatted text unchanged
            // ("2.50e+005" stays "2.50e+005"), so later passes change nothing further.
            if (CustomRangeHighValue != null && CustomRangeLowValue != null)
            {
                if (!string.IsNullOrWhiteSpace(CustomRangeHighValue.Text) && !string.IsNullOrWhiteSpace(CustomRangeLowValue.Text))
                {
                    CustomRangeHighValue.Text = SetPrecission(CustomRangeHighValue.Text);
                    CustomRangeLowValue.Text = SetPrecission(CustomRangeLowValue.Text);

                    double dResult;
                    bool highresult = double.TryParse(CustomRangeHighValue.Text, out dResult);

                    double lowresult;
                    bool lowresultd = double.TryParse(CustomRangeLowValue.Text, out lowresult);

                    if (highresult && lowresultd && (dResult > lowresult) && (lowresult < NewSmartGaugeControl.Guage.CurrentValue) && (dResult > NewSmartGaugeControl.Guage.CurrentValue))
                    {
                        float sendLowValue = 0.0f;
                        float sendHighValue = 0.0f;
                        float.TryParse(CustomRangeLowValue.Text, out sendLowValue);
                        float.TryParse(CustomRangeHighValue.Text, out sendHighValue);

                        NewSmartGaugeControl.MinumumValue = sendLowValue;
                        NewSmartGaugeControl.MaximumValue = sendHighValue;
                        NewSmartGaugeControl.Guage.MinValue = NewSmartGaugeControl.MinumumValue;
                        NewSmartGaugeControl.Guage.MaxValue = NewSmartGaugeControl.MaximumValue;
                        // This nudge is 0.000001, ten times smaller than the one used elsewhere in
                        // this file.
                        NewSmartGaugeControl.Guage.CurrentValue = NewSmartGaugeControl.Guage.CurrentValue + .000001;
                        NewSmartGaugeControl.Guage.DrawScale();
                    }
                }
            }
        }


        private void TickMarks_ValueChanged(object sender, EventArgs e)
        {
            // Previews a tick change at once, using the same mapping as SetTickMarks but
            // converting with Convert.ToInt32.
            if (MajorTickMarks != null && MinorTickMarks != null)
            {
                NewSmartGaugeControl.Guage.MajorDivisionsCount = Convert.ToInt32(MajorTickMarks.Value) - 1;
                NewSmartGaugeControl.Guage.MinorDivisionsCount = Convert.ToInt32(MinorTickMarks.Value) + 1;
                NewSmartGaugeControl.Guage.DrawScale();
            }
        }

        /// <summary>
        /// sets precission value and checks if it needs to be modified to e2
        /// </summary>
        /// <param name="Value"></param>  
        public string SetPrecission(object Value)
        {
            // Numbers above 100000 or below -100000, or text already holding an exponent, are
            // rewritten in two-decimal exponent form: 250000 becomes "2.50e+005" and "1e3" becomes
            // "1.00e+003". In-range numbers such as "12.5" and non-numeric text come back as their
            // own ToString, and null gives null. Parsing uses the current culture.
            if (Value != null)
            {
                double tempval;
                if (double.TryParse(Value.ToString(), out tempval))
                {
                    if (Value.ToString().Contains("e") || Value.ToString().Contains("E") || Convert.ToDouble(Value) > 100000d || Convert.ToDouble(Value) < -100000d)
                    {
                        return tempval.ToString("e2");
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

        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // Same as Ok except that CanApplySettings ends up true; the window still closes after
            // a successful save.
            if (SaveSettings())
            {
                NewSmartGaugeControl.CanApplySettings = true;
                OnWindowClose();
            }
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // Restores the saved options, then checks every button whose saved flag is "1", even
            // one SetGaugeOptions could not apply from the device. Checking by code raises no
            // Click, so no range is re-read from the device here.
            SetGaugeOptions();

            foreach (var ctrolname in new string[] { "rbtnCustomRange", "rbtnOutputRange", "rbtnSensorLimits" })
            {
                if (ctrolname == "rbtnCustomRange" && Gaugecontrolsettings.DefaultRange == "1")
                    rbtnCustomRange.IsChecked = true;
                if (ctrolname == "rbtnOutputRange" && Gaugecontrolsettings.OutputRange == "1")
                    rbtnOutputRange.IsChecked = true;
                if (ctrolname == "rbtnSensorLimits" && Gaugecontrolsettings.SensorLimitRange == "1")
                    rbtnSensorLimits.IsChecked = true;
            }
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Undoes the subscription made in SetGaugeOptions before the base class disposes.
                NewSmartGaugeControl.DataItem.PropertyChanged -= DataItem_PropertyChanged;
            }
            base.Dispose(disposable);
        }

        #endregion ~  Methods  ~

        #region ~  Events  ~

        /// <summary> Represents event handler to invok window when user clicks Ok button </summary>
        public event ProLinkGaugeCustomizeWindowClose WindowClose;

        #endregion ~  Events  ~
    }
}
