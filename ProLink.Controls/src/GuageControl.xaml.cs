/*
 * Shows one device variable on a circular gauge and keeps the gauge's scale in step with the
 * device. Initialize loads the variable and its saved gauge settings through SetActiveVariable,
 * then subscribes to two item groups. Subscription events, unit changes and range-item changes are
 * marshalled to the UI thread and lead to UpdateMinMaxValues, which picks the scale source: the 4
 * mA and 20 mA items, the sensor limits, or the custom range from the settings. The Value property
 * moves the needle and widens the scale when a reading falls outside it. A modal customization
 * window edits the settings, and its result is applied back to this gauge.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Windows;
using System.Windows.Controls;
namespace ProLink.Controls
{
    public partial class GuageControl : ProLinkDataControl
    {
        #region Global variable declaration
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        delegate void UpdateMinMaxValuesDelegate();
        public string section = string.Empty;
        delegate void UpdateValueDelegate(SubscriptionEvent eventArgs);
        public string PrimaryVaribleLowerLimit = string.Empty;
        public string PrimaryVaribleUpperLimit = string.Empty;
        /// <summary>
        /// Saved settings for this gauge, loaded in SetActiveVariable. The range-selection methods,
        /// SetDefaultGaugeLimit and SetCustomizationSettings all read it, so SetActiveVariable has
        /// to run before any of them.
        /// </summary>
        ProLink.Core.GaugeSettings Gaugecontrolsettings;
        /// <summary>
        /// Last seen value of each item in the subscribed groups, keyed by item name.
        /// SubscribeGroup adds every name with no value, and UpdateSubscriptionValues compares
        /// incoming values against these entries.
        /// </summary>
        public ItemValueResultCollection _ItemResultCollection = new ItemValueResultCollection();
        /// <summary>
        /// Copies of the output-range and sensor-limit choices from the settings, refreshed each
        /// time the scale bounds are recomputed.
        /// </summary>
        string RetOutputRangeval;
        string RetSensorRangeVal;
        /// <summary>
        /// Holds only the most recently created group subscription. _Subscriptions keeps all of
        /// them so Dispose can detach the handler from each one.
        /// </summary>
        IDeviceDataSubscription _Subscription;
        private readonly System.Collections.Generic.List<IDeviceDataSubscription> _Subscriptions = new System.Collections.Generic.List<IDeviceDataSubscription>();
        /// <summary>
        /// Container of the unit item, hooked in Guage_DataContextChanged; its changes recompute
        /// the scale bounds.
        /// </summary>
        private IValueContainer _UnitValueContainer;
        /// <summary>
        /// Flags read on the control hosted in the customization window. CanGuageDisplay gates
        /// SetCustomizationSettings, and CanApplySettings decides in custom_WindowClose whether the
        /// settings are applied.
        /// </summary>
        private bool _CanGuageDisplay;
        public bool _CanApplySettings;
        /// <summary>
        /// Containers for the items currently supplying the lower and upper scale bounds;
        /// SetMinimumVariable and SetMaximumVariable swap them together with their ValueChanged
        /// handlers.
        /// </summary>
        IValueContainer _MinimumValueContainer;
        IValueContainer _MaximumValueContainer;
        /// <summary>
        /// The window and its customization content are created in GaugeCustom_Click, and
        /// custom_WindowClose reads them while that dialog is open.
        /// </summary>
        private Window _CustomizationWindow;
        ProLinkGaugeCustomization custom;
        #endregion

        #region Property Declarization
        public bool CanGuageDisplay
        {
            get { return _CanGuageDisplay; }
            set { _CanGuageDisplay = value; }
        }
        public bool CanApplySettings
        {
            get
            {
                return _CanApplySettings;
            }
            set { _CanApplySettings = value; }
        }

        #endregion

        #region Value Dependency Property

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Setting Value, from code or a binding, runs valueChangedCallback, which passes the new
        /// value to ValueChanged. The default is a boxed float 0 although the property type is
        /// object.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(GuageControl), new UIPropertyMetadata(0.0f, new PropertyChangedCallback(valueChangedCallback)));

        #endregion

        #region MinimumValue & MaximumValue DependancyProperty
        public float MinumumValue
        {
            get { return (float)GetValue(MinumumValueProperty); }
            set { SetValue(MinumumValueProperty, value); }
        }
        public float MaximumValue
        {
            get { return (float)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }


        /// <summary>
        /// Scale bounds as floats, defaulting to 0 and 100. The methods below set them together
        /// with Guage.MinValue and Guage.MaxValue.
        /// </summary>
        public static readonly DependencyProperty MinumumValueProperty = DependencyProperty.Register("MinumumValue", typeof(float), typeof(GuageControl), new UIPropertyMetadata(0.0f));
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(float), typeof(GuageControl), new UIPropertyMetadata(100.0f));

        #endregion
        #region Subscription Data Read based on subscription group        
        /// <summary>
        /// For each of the two groups, every item name is registered with an empty value so
        /// UpdateSubscriptionValues can index _ItemResultCollection by name, and then the shared
        /// event handler is attached. A group for which GetOrCreateSubscription returns null is
        /// skipped.
        /// </summary>
        public void SubscribeGroup()
        {
            string[] groupNames = new string[] { "ChannelVariableAssignment", "ChannelOutputRange" };
            foreach (string groupName in groupNames)
            {
                _Subscription = Context.Device.GetOrCreateSubscription(groupName);
                if (null != _Subscription)
                {
                    foreach (Item item in _Subscription.GetItems())
                    {
                        ItemValueResult result = new ItemValueResult();
                        result.Name = item.Name;
                        _ItemResultCollection.Add(result);
                    }
               
                _Subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
                _Subscriptions.Add(_Subscription);
                }
            }
        }
        #endregion
        #region Minimum Variable Setter
        /// <summary>
        /// Getting the Assigned Variable for primary output
        /// </summary>
        /// <param name="ItemName"></param>
        private void SetMinimumVariable(string itemName)
        {
            // Blank names and names with no data item tag in the device configuration are ignored.
            // When the container already tracks this item, its current value, if any, is applied
            // as the minimum. Otherwise the container is replaced and the item refreshed; once it
            // raises ValueChanged with a value, the handler reruns UpdateMinMaxValues, which
            // reaches this method again with the same name and takes the first branch.
            if (string.IsNullOrWhiteSpace(itemName)) { return; }
            if (null == Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemName)) { return; }
            if (null != _MinimumValueContainer && _MinimumValueContainer.Name == itemName)
            {
                if (null != _MinimumValueContainer.Value)
                {
                    SetMinimumRangeValue(_MinimumValueContainer.Value.ToString());
                }
                return;
            }
            // The old container is unhooked before it is replaced, so the previous item's changes
            // stop moving the scale.
            if (null != _MinimumValueContainer)
            {
                _MinimumValueContainer.ValueChanged -= new ValueChangedDelegate(_MinimumValueContainer_ValueChanged);
            }
            _MinimumValueContainer = Context.Device.GetOrCreateValueContainer(itemName);
            if (null != _MinimumValueContainer)
            {
                _MinimumValueContainer.ValueChanged += new ValueChangedDelegate(_MinimumValueContainer_ValueChanged);
                Context.Device.RefreshItems(itemName);
            }
        }
        #endregion

        #region Maximum Variable Setter

        private void SetMaximumVariable(string itemName)
        {
            // Same steps as SetMinimumVariable, for the upper bound and _MaximumValueContainer.
            if (string.IsNullOrWhiteSpace(itemName)) { return; }
            if (null == Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemName)) { return; }
            if (null != _MaximumValueContainer && _MaximumValueContainer.Name == itemName)
            {
                if (null != _MaximumValueContainer.Value)
                {
                    SetMaximumRangeValue(_MaximumValueContainer.Value.ToString());
                }
                return;
            }
            if (null != _MaximumValueContainer)
            {
                _MaximumValueContainer.ValueChanged -= new ValueChangedDelegate(_MaximumValueContainer_ValueChanged);
            }
            _MaximumValueContainer = Context.Device.GetOrCreateValueContainer(itemName);
            if (null != _MaximumValueContainer)
            {
                _MaximumValueContainer.ValueChanged += new ValueChangedDelegate(_MaximumValueContainer_ValueChanged);
                Context.Device.RefreshItems(itemName);
            }
        }
        #endregion

        #region Value Change Event

        /// <summary>
        /// Runs on the thread that raises the event. Dispatcher.Invoke blocks that thread until
        /// UpdateMinMaxValues has finished on the UI thread, and changes to a null value are
        /// ignored.
        /// </summary>
        private void _MaximumValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (null != args.Value)
            {
                Dispatcher.Invoke(new UpdateMinMaxValuesDelegate(UpdateMinMaxValues));
            }
        }

        /// <summary>
        /// Same marshalling as the maximum handler, for changes to the minimum item.
        /// </summary>
        private void _MinimumValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (null != args.Value)
            {
                Dispatcher.Invoke(new UpdateMinMaxValuesDelegate(UpdateMinMaxValues));
            }
        }
        #endregion
        #region UPdate Min Max Values

        /// <summary>
        /// True when the variable shown here is the one assigned to the primary output. The
        /// PVEnumeration entry whose name matches this data item's definition name must equal, as a
        /// string, the value of the PrimaryMAOVariableCode item. A missing context, entry or value
        /// gives false.
        /// </summary>
        private bool PrimaryOutputRangeAvailable()
        {
            if (Context == null || Context.Device == null || Context.Device.NDDADeviceConfiguration == null)
            {
                log.Error("GuageControl:: PrimaryOutputRangeAvailable():Context or Context.Device or Context.Device.NDDADeviceConfiguration is null");
                return false;
            }
            EnumItemDefinition defn = Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration").GetItemMatchingName(this.DataItem.Definition.Name);
            IValueContainer PMAO = Context.Device.GetOrCreateValueContainer("PrimaryMAOVariableCode");
            if (null != PMAO && defn != null && null != PMAO.Value && PMAO.Value.ToString() == defn.Value)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the named item's current value as a string, or null when the item has no data
        /// item tag or no value yet. A null passed on to SetMaximumRangeValue falls back to the
        /// custom range.
        /// </summary>
        public string Readvalue(string name)
        {
            if (null != Context.Device.NDDADeviceConfiguration.GetDataItemTag(name))
            {
                IValueContainer container = Context.Device.GetOrCreateValueContainer(name);
                if (null != container && null != container.Value)
                {
                    return container.Value.ToString();
                }
            }
            return null;
        }
        /// <summary>
        /// For the primary output variable, an OutputRange of "1" or empty takes the bounds from
        /// PrimaryVariableAt4mA and PrimaryVariableAt20mA, and any other value defers to
        /// SetSensorLimits. For other variables, SheddingFrequency with an UpperRange name sets
        /// only the maximum, from that item; all others go to SetSensorLimits. Calls from other
        /// threads re-enter through the dispatcher. Every exception, including format errors from
        /// the range setters, is logged and swallowed.
        /// </summary>
        private void UpdateMinMaxValues()
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    if (PrimaryOutputRangeAvailable())
                    {
                        RetOutputRangeval = Gaugecontrolsettings.OutputRange;
                        string outputval = "1";
                        if (RetOutputRangeval == outputval || RetOutputRangeval == "")
                        {
                            // Minimum before maximum, because each range setter checks its new
                            // value against the other end's current value.
                            SetMinimumVariable("PrimaryVariableAt4mA");
                            SetMaximumVariable("PrimaryVariableAt20mA");
                        }
                        else
                        {
                            SetSensorLimits();
                        }
                    }
                    else
                    {
                        if (null != DataItem.Definition.UpperRange && !string.IsNullOrWhiteSpace(DataItem.Definition.UpperRange) && DataItem.Definition.Name == "SheddingFrequency")
                        {
                            SetMaximumRangeValue(Readvalue(DataItem.Definition.UpperRange));
                        }
                        else
                        {
                            SetSensorLimits();
                        }
                    }
                }
                else
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateMinMaxValuesDelegate(UpdateMinMaxValues));
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }
        /// <summary>
        /// A change is marked when an item had no stored value yet, or when the text of its
        /// incoming value differs from the stored one; the new value is stored in both cases. The
        /// loop stops at the first item whose text differs, so later items in the same event are
        /// not compared on that pass. Any mark leads to exactly one UpdateMinMaxValues call.
        /// </summary>
        private void UpdateSubscriptionValues(SubscriptionEvent eventArgs)
        {
            try
            {
                bool _Asignment = false;
                foreach (ItemValueResult _Items in eventArgs.ItemValueResultCollection)
                {
                    if (_ItemResultCollection[_Items.Name].Value == null)
                    {
                        _Asignment = true;
                        _ItemResultCollection[_Items.Name].Value = eventArgs.ItemValueResultCollection[_Items.Name].Value;

                    }
                    if (eventArgs.ItemValueResultCollection[_Items.Name].Value != null && _ItemResultCollection[_Items.Name].Value.ToString() != eventArgs.ItemValueResultCollection[_Items.Name].Value.ToString())
                    {
                        _Asignment = true;
                        _ItemResultCollection[_Items.Name].Value = eventArgs.ItemValueResultCollection[_Items.Name].Value;
                        break;
                    }
                }
                if (true == _Asignment)
                {
                    UpdateMinMaxValues();
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }
        #endregion

        /// <summary>
        /// Read the Sensor Limits of each Process Variable for respective Device type.
        /// </summary>
        private void SetSensorLimits()
        {
            // The sensor-limit range applies when the sensor-limit setting is "1" or empty. For
            // the device identity checked by vendor and type code, with the IsModbus feature and
            // the flow_value variable, the test has two alternatives: primary output variable
            // together with that setting, or a DefaultRange other than "1" together with that
            // setting or with this not being the primary output variable. Elsewhere it needs the
            // primary output variable and that setting. Otherwise the custom range from
            // SetDefaultGaugeLimit is used.
            RetSensorRangeVal = Gaugecontrolsettings.SensorLimitRange;
            string sensorrange = "1";
            if (Context.Device.Identity.VendorCode == 38 && Context.Device.Identity.DeviceTypeCode == 60 && Context.Device.IsFeatureEnabled("IsModbus") && DataItem.Definition.Name == "flow_value")
            {
                if (PrimaryOutputRangeAvailable() && (RetSensorRangeVal == sensorrange || RetSensorRangeVal == "") || Gaugecontrolsettings.DefaultRange != "1" && (RetSensorRangeVal == sensorrange || RetSensorRangeVal == "" || !PrimaryOutputRangeAvailable()))
                {
                    // The limits are read once now and then tracked through the value containers,
                    // so later changes to either limit item redraw the scale.
                    SetMinimumRangeValue(Context.Device.ReadValue<string>("LowerSensorLimit"));
                    SetMaximumRangeValue(Context.Device.ReadValue<string>("UpperSensorLimit"));
                    SetMinimumVariable("LowerSensorLimit");
                    SetMaximumVariable("UpperSensorLimit");
                }
                else
                {
                    SetDefaultGaugeLimit();
                }
            }
            else
            {
                if (PrimaryOutputRangeAvailable())
                {
                    if (RetSensorRangeVal == sensorrange || RetSensorRangeVal == "")
                    {
                        SetMinimumRangeValue(Context.Device.ReadValue<string>("LowerSensorLimit"));
                        SetMaximumRangeValue(Context.Device.ReadValue<string>("UpperSensorLimit"));
                        SetMinimumVariable("LowerSensorLimit");
                        SetMaximumVariable("UpperSensorLimit");
                    }
                    else
                    {
                        SetDefaultGaugeLimit();
                    }
                }
                else
                {
                    SetDefaultGaugeLimit();
                }
            }
        }
        /// <summary>
        /// Assign the Subscription Values to its Respective Value Container here.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// 
        private void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Subscription events arrive on the thread that raises them. Invoke runs
            // UpdateSubscriptionValues on the UI thread and waits for it, so every comparison
            // against _ItemResultCollection happens there.
            this.Dispatcher.Invoke(new UpdateValueDelegate(UpdateSubscriptionValues), eventArgs);
        }

        #region SetDefaultGaugeLimit
        delegate void SetDefaultGaugeLimitDelegate();
        /// <summary>
        /// Applies the saved CustomRangeLowValue and CustomRangeHighValue to both the dependency
        /// properties and the gauge, converting each through its string form with the current
        /// culture. The 0.0001 nudge changes CurrentValue before DrawScale redraws. Calls from
        /// other threads are repeated through the dispatcher.
        /// </summary>
        public void SetDefaultGaugeLimit()
        {
            try
            {
                if (Dispatcher.CheckAccess())
                {
                    MinumumValue = float.Parse(Gaugecontrolsettings.CustomRangeLowValue.ToString());
                    Guage.MinValue = MinumumValue;
                    MaximumValue = float.Parse(Gaugecontrolsettings.CustomRangeHighValue.ToString());
                    Guage.MaxValue = MaximumValue;
                    Guage.CurrentValue = Guage.CurrentValue + 0.0001;
                    Guage.DrawScale();
                }
                else
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetDefaultGaugeLimitDelegate(SetDefaultGaugeLimit));
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }
        #endregion

        delegate void GuageValueChangedDelegate(object value);
        /// <summary>
        /// Converts the new value to float. A value that can't be converted is logged, and the
        /// needle keeps its position. A reading below MinumumValue lowers the scale: for example,
        /// -3.2 against a minimum of 0 sets MinumumValue to -3.2 and Guage.MinValue to
        /// Math.Floor(-3.2), which is -4.
        /// </summary>
        public void ValueChanged(object newValue)
        {
            float _Value = 0;
            try
            {
                _Value = Convert.ToSingle(newValue);
                if (Dispatcher.CheckAccess())
                {
                    Guage.CurrentValue = _Value;
                    if (_Value < MinumumValue)
                    {
                        MinumumValue = _Value;
                        Guage.MinValue = Math.Floor(MinumumValue);
                    }
                    // Example: with a maximum of 100, a reading of 123.7 sets MaximumValue to
                    // 123.7 and Guage.MaxValue to Math.Ceiling of it, 124.
                    if (_Value > Guage.MaxValue)
                    {
                        MaximumValue = _Value;
                        Guage.MaxValue = Math.Ceiling(MaximumValue);
                        Guage.UpdateLayout();
                    }
                    // A zero reading is stored as 0.00001, so CurrentValue is not exactly zero.
                    if (_Value == 0)
                    {
                        Guage.CurrentValue = Guage.CurrentValue + 0.00001;
                    }
                }
                else
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new GuageValueChangedDelegate(ValueChanged), newValue);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
            // This runs on the UI thread after the try block, including after a failed conversion,
            // where _Value is still 0. A call from another thread stops here: its repeat on the
            // dispatcher has already run these steps.
            if (!Dispatcher.CheckAccess())
            {
                return;
            }
            // When CurrentValue still equals the reading, it is moved 0.00001 above it. Then the
            // scale and layout are redrawn for every call that reached the UI thread.
            if (_Value == Guage.CurrentValue)
            {
                Guage.CurrentValue = Guage.CurrentValue + 0.00001;
            }
            Guage.DrawScale();
            Guage.UpdateLayout();
        }
        /// <summary>
        /// Static callback for ValueProperty; it does nothing except pass the new value to the
        /// instance whose Value changed.
        /// </summary>
        private static void valueChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GuageControl _GaugeControl = sender as GuageControl;
            if (null != _GaugeControl)
            {
                _GaugeControl.ValueChanged(e.NewValue);
            }
        }
        /// <summary>
        /// Unloaded runs Close, which removes this control's widget from the device.
        /// </summary>
        public GuageControl()
        {
            InitializeComponent();
            this.Unloaded += new RoutedEventHandler(ProLinkGuageControl_Unloaded);
        }

        void ProLinkGuageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs when the gauge's DataContext changes, including when SetActiveVariable sets this
        /// control's DataContext to itself. It copies the data item and moves the unit-change
        /// handler to the unit item's container. The -= before += keeps a repeat call on the same
        /// container from adding a second handler, and a different previous container is unhooked.
        /// </summary>
        private void Guage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CircularGauge guage = sender as CircularGauge;
            if (null != guage)
            {
                GuageControl Gaugecontrol = guage.DataContext as GuageControl;
                if (null != Gaugecontrol)
                {
                    DataItem = Gaugecontrol.DataItem;
                    if (!string.IsNullOrWhiteSpace(DataItem.Definition.Unit))
                    {
                        IValueContainer _UnitValueContainer1 = Context.Device.GetOrCreateValueContainer(DataItem.Definition.Unit);
                        if (null != _UnitValueContainer1)
                        {
                            _UnitValueContainer1.ValueChanged -= new ValueChangedDelegate(_UnitValueContainer_ValueChanged);
                            _UnitValueContainer1.ValueChanged += new ValueChangedDelegate(_UnitValueContainer_ValueChanged);
                            if (null != _UnitValueContainer && !ReferenceEquals(_UnitValueContainer, _UnitValueContainer1))
                            {
                                _UnitValueContainer.ValueChanged -= new ValueChangedDelegate(_UnitValueContainer_ValueChanged);
                            }
                            _UnitValueContainer = _UnitValueContainer1;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// A unit change recomputes the scale bounds; UpdateMinMaxValues moves itself onto the UI
        /// thread when this runs on another thread.
        /// </summary>
        private void _UnitValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            UpdateMinMaxValues();
        }

        /// <summary>
        /// Binds the control to the named variable and loads its settings. If SetDataItem can't
        /// resolve the name, DataItem stays null and the method returns before any settings are
        /// loaded. A current value that is not numeric is logged, and the needle is left where it
        /// was.
        /// </summary>
        public void SetActiveVariable(string processVariable)
        {
            SetDataItem(processVariable);
            if (null == DataItem)
            {
                return;
            }
            try
            {
                Guage.CurrentValue = Convert.ToDouble(DataItem.Value);
            }
            catch (Exception exp)
            {
                log.Error("Exception Captured", exp);
            }
            if (null != Definition)
            {
                if (!string.IsNullOrWhiteSpace(DataItem.Definition.Unit))
                {
                    SetUnitDataItem(DataItem.Definition.Unit);
                }
                if (!string.IsNullOrWhiteSpace(Definition.LabelItem))
                {
                    SetLabelDataItem(Definition.LabelItem);
                }
            }
            // Settings are stored per gauge under "Gauge" + definition name + "-" + data item
            // name.
            section = "Gauge" + Definition.Name + "-" + Definition.DataItem;
            Gaugecontrolsettings = Context.Device.Settings.GetGuageSettings(section);
            // Tick-mark counts become division counts: for example, 3 minor tick marks give 4
            // minor divisions, and 5 major tick marks give 4 major divisions.
            Guage.MinorDivisionsCount = Gaugecontrolsettings.MinorTickMarks + 1;
            Guage.MajorDivisionsCount = Gaugecontrolsettings.MajorTickMarks-1;
            // SheddingFrequency takes its maximum directly from the SheddingFrequencyatURV item,
            // without the checks in SetMaximumRangeValue. Every other variable starts from the
            // custom range.
            if (processVariable == "SheddingFrequency")
            {
                Guage.MaxValue = Context.Device.ReadValue<double>("SheddingFrequencyatURV");
            }
            else
            {
                SetDefaultGaugeLimit();
            }
            // When this changes the DataContext, Guage_DataContextChanged runs and hooks the unit
            // item.
            this.DataContext = this;
        }

        /// <summary>
        /// Removes this control's widget from the device before the base close. It runs on Unloaded
        /// and on the inner gauge of the customization window.
        /// </summary>
        public override void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
            base.Close();
        }

        /// <summary>
        /// Sets the lower bound only when it is below the current maximum and differs from it at
        /// five decimals. For example, with a maximum of 100, "20" is applied, while "100.000001"
        /// formats as 100.00000 and is refused with false. A blank string resets both bounds to the
        /// custom range and returns true. Because the check uses the current maximum, moving 0–100
        /// to 150–200 with the minimum set first refuses 150 and ends at 0–200.
        /// </summary>
        public bool SetMinimumRangeValue(string minvalue)
        {
            if (!string.IsNullOrWhiteSpace(minvalue))
            {
                if (Guage.MaxValue.ToString("0.00000") != Convert.ToDouble(minvalue).ToString("0.00000") && Guage.MaxValue > Convert.ToDouble(minvalue))
                {
                    MinumumValue = float.Parse(minvalue);
                    Guage.MinValue = MinumumValue;
                    Guage.CurrentValue = Guage.CurrentValue + 0.0001;
                    Guage.DrawScale();
                    Guage.UpdateLayout();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                SetDefaultGaugeLimit();
                Guage.DrawScale();
                Guage.UpdateLayout();
                return true;
            }
        }

        public bool SetMaximumRangeValue(string maxvalue)
        {
            if (!string.IsNullOrWhiteSpace(maxvalue))
            {
                if (Guage.MinValue.ToString("0.00000") != Convert.ToDouble(maxvalue).ToString("0.00000") && Guage.MinValue < Convert.ToDouble(maxvalue))
                {
                    MaximumValue = float.Parse(maxvalue);
                    Guage.MaxValue = MaximumValue;
                    Guage.CurrentValue = Guage.CurrentValue + 0.0001;
                    Guage.DrawScale();
                    Guage.UpdateLayout();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                SetDefaultGaugeLimit();
                Guage.DrawScale();
                Guage.UpdateLayout();
                return true;
            }
        }
        /// <summary>
        /// Builds a second GuageControl inside a ProLinkGaugeCustomization that shares this
        /// control's context, widget, definition and data item. SetActiveVariable on it loads the
        /// same settings section, and its own customization menu item is hidden. The three try
        /// blocks are separate, so a failure while building the content or loading the icon still
        /// reaches ShowDialog. After the dialog returns, the edited settings are applied to this
        /// gauge.
        /// </summary>
        private void GaugeCustom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _CustomizationWindow = new Window();
                custom = new ProLinkGaugeCustomization();
                custom.WindowClose += new ProLinkGaugeCustomizeWindowClose(custom_WindowClose);
                custom.NewSmartGaugeControl.Context = this.Context;
                custom.NewSmartGaugeControl.DeviceWidget = DeviceWidget;
                custom.NewSmartGaugeControl.Definition = this.Definition;
                custom.Initialize();
                custom.NewSmartGaugeControl.DataItem = this.DataItem;
                _CustomizationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _CustomizationWindow.Title = Context.ResourceProvider.GetString("GaugeCustomization");
                custom.NewSmartGaugeControl.SetActiveVariable(Definition.DataItem);
                custom.NewSmartGaugeControl.GaugeCustomization.Visibility = Visibility.Collapsed;
                custom.SetGaugeOptions();
                _CustomizationWindow.Content = custom;

                // For the ru-RU language the window is 800 wide; for every other language it is
                // 600.
                if (ProLinkSettings.Language != "ru-RU")
                {
                    _CustomizationWindow.Width = 600;
                }
                else
                {
                    _CustomizationWindow.Width = 800;
                }
                _CustomizationWindow.Height = 295;
                _CustomizationWindow.ResizeMode = ResizeMode.NoResize;
            }
            catch (Exception exp)
            {
                log.Error("Exception Captured", exp);
            }
            try
            {
                _CustomizationWindow.Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch (Exception exep1)
            {
                log.Error("Exception Captured", exep1);
            }
            try
            {
                _CustomizationWindow.ShowInTaskbar = false;
                _CustomizationWindow.Owner = ProlinkWindowOwner.WindowOwner;
                _CustomizationWindow.ShowDialog();
                SetCustomizationSettings(custom);
            }
            catch (Exception exp)
            {
                log.Error("Exception Captured", exp);
            }
        }

        /// <summary>
        /// The range and tick updates run only when the customization control's CanGuageDisplay is
        /// set; in either case the inner control is closed and this gauge redrawn. The loop visits
        /// the three modes in a fixed order and applies each one whose setting is "1". The
        /// output-range and sensor-limit modes copy the bounds the customization gauge ended with.
        /// The custom-range mode uses the saved low and high values, except that a low value within
        /// 0.09 of zero, but not zero, replaces the range with -0.1 to 0.1.
        /// </summary>
        public void SetCustomizationSettings(ProLinkGaugeCustomization custom)
        {
            section = this.Context.Device.DeviceName + Definition.Name;
            if (custom.NewSmartGaugeControl.CanGuageDisplay)
            {
                string[] radiobtnnames = { "RbtnCustomRange", "RbtnOutputRange", "RbtnSensorLimits" };
                foreach (string radiobtnname in radiobtnnames)
                {
                    if (radiobtnname == "RbtnCustomRange")
                    {
                        if (Gaugecontrolsettings.DefaultRange == "1")
                        {
                            double _HighValue = Gaugecontrolsettings.CustomRangeHighValue;
                            double _LowValue = Gaugecontrolsettings.CustomRangeLowValue;
                            if (Gaugecontrolsettings.CustomRangeLowValue <= 0.09 && Gaugecontrolsettings.CustomRangeLowValue > 0 || Gaugecontrolsettings.CustomRangeLowValue >= -0.09 && Gaugecontrolsettings.CustomRangeLowValue < 0)
                            {
                                _HighValue = 0.1;
                            }
                            if (Gaugecontrolsettings.CustomRangeLowValue <= 0.09 && Gaugecontrolsettings.CustomRangeLowValue > 0 || Gaugecontrolsettings.CustomRangeLowValue >= -0.09 && Gaugecontrolsettings.CustomRangeLowValue < 0)
                            {
                                _LowValue = -0.1;
                            }
                            SetMinimumRangeValue(_LowValue.ToString());
                            SetMaximumRangeValue(_HighValue.ToString());
                        }
                    }
                    else if (radiobtnname == "RbtnOutputRange")
                    {
                        if (Gaugecontrolsettings.OutputRange == "1")
                        {
                            // Minimum before maximum, so the new minimum is checked against this
                            // gauge's old maximum.
                            SetMinimumRangeValue(custom.NewSmartGaugeControl.Guage.MinValue.ToString());
                            SetMaximumRangeValue(custom.NewSmartGaugeControl.Guage.MaxValue.ToString());
                        }
                    }
                    else if (radiobtnname == "RbtnSensorLimits")
                    {
                        if (Gaugecontrolsettings.SensorLimitRange == "1")
                        {
                            SetMinimumRangeValue(custom.NewSmartGaugeControl.Guage.MinValue.ToString());
                            SetMaximumRangeValue(custom.NewSmartGaugeControl.Guage.MaxValue.ToString());
                        }
                    }
                }
                // Same tick-to-division conversion as in SetActiveVariable.
                Guage.MajorDivisionsCount = Convert.ToInt32(Gaugecontrolsettings.MajorTickMarks) - 1;
                Guage.MinorDivisionsCount = Convert.ToInt32(Gaugecontrolsettings.MinorTickMarks) + 1;
            }
            custom.NewSmartGaugeControl.Close();
            Guage.DrawScale();
            Guage.UpdateLayout();
        }

        /// <summary>
        /// Handles the customization control's close request. When settings are not to be applied,
        /// the window closes and ShowDialog returns; otherwise the settings are applied, and this
        /// handler does not close the window itself.
        /// </summary>
        private void custom_WindowClose()
        {
            if (null != _CustomizationWindow)
            {
                if (!custom.NewSmartGaugeControl.CanApplySettings)
                {
                    _CustomizationWindow.Close();
                    return;
                }
                SetCustomizationSettings(custom);
            }

        }
        /// <summary>
        /// SetActiveVariable loads the settings before SubscribeGroup starts the events whose
        /// handlers read them. The "NoneOption" variable hides the customization menu. For the
        /// device identity and variable checked below, the loaded settings object is switched to
        /// sensor-limit mode, which SetSensorLimits reads on every later recompute.
        /// </summary>
        public override void Initialize()
        {
            this.SetActiveVariable(this.Definition.DataItem);
            SubscribeGroup();
            if (this.Definition.DataItem == "NoneOption")
            {
                GaugeCustomization.Visibility = Visibility.Collapsed;
                Border.ContextMenu.Visibility = Visibility.Collapsed;
            }
            else
            {
                GaugeCustomization.Visibility = Visibility.Visible;
                Border.ContextMenu.Visibility = Visibility.Visible;
            }
            GaugeCustomization.Header = Context.ResourceProvider.GetString("GaugeCustomization");
            if (Context.Device.Identity.VendorCode == 38 && Context.Device.Identity.DeviceTypeCode == 60 && Context.Device.IsFeatureEnabled("IsModbus") && DataItem.Definition.Name == "flow_value")
            {
                Gaugecontrolsettings.DefaultRange = "0";
                Gaugecontrolsettings.SensorLimitRange = "1";
            }
            this.DataContext = this;
            this.UpdateText();
        }

        /// <summary>
        /// A left click opens the border's context menu, unless the device reports a long-running
        /// operation in progress.
        /// </summary>
        private void Border_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus)
            {
                return;
            }
            Border.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Detaches every handler this control attached. The latest subscription goes first, then
        /// the others in _Subscriptions, skipping that one so it is not detached twice. Then come
        /// the unit, minimum and maximum containers; the minimum and maximum containers and the
        /// item result collection are also disposed.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (null != _Subscription)
                {
                    _Subscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
                }
                foreach (IDeviceDataSubscription subscription in _Subscriptions)
                {
                    if (!ReferenceEquals(subscription, _Subscription))
                    {
                        subscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
                    }
                }
                _Subscriptions.Clear();

                if (null != _UnitValueContainer)
                {
                    _UnitValueContainer.ValueChanged -= new ValueChangedDelegate(_UnitValueContainer_ValueChanged);
                    _UnitValueContainer = null;
                }

                if (null != _MinimumValueContainer)
                {
                    _MinimumValueContainer.ValueChanged -= new ValueChangedDelegate(_MinimumValueContainer_ValueChanged);
                    _MinimumValueContainer.Dispose();
                    _MinimumValueContainer = null;
                }

                if (null != _MaximumValueContainer)
                {
                    _MaximumValueContainer.ValueChanged -= new ValueChangedDelegate(_MaximumValueContainer_ValueChanged);
                    _MaximumValueContainer.Dispose();
                    _MaximumValueContainer = null;
                }
                if (_ItemResultCollection != null)
                {
                    _ItemResultCollection.Dispose();
                    _ItemResultCollection = null;
                }
            }
            base.Dispose(disposable);
        }

    }
}
