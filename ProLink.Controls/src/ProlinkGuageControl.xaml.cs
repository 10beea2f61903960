/*
 * Drives a circular gauge that shows one device data item and keeps the gauge's scale limits in
 * step with the device's settings and live values. Initialize (or SetActiveVariable alone) binds
 * the data item, loads the gauge settings for its section and starts from the custom range. It
 * then subscribes to four channel-related items and picks limits from the 4 mA and 20 mA output
 * values, from sensor limit items, or from the custom range, depending on device type and feature
 * set. Subscription events, unit changes and changes of the tracked minimum and maximum containers
 * all lead to UpdateMinMaxValues, which chooses the limits again on the UI thread. Readings arrive
 * through the Value dependency property and widen the scale when they fall outside it; a
 * customization dialog edits a second instance of this control and copies its scale back.
 */
#region Namespaces
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System.Windows.Threading;
#endregion

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkGuageControl.xaml
    /// </summary>
    public partial class ProLinkGuageControl : ProLinkDataControl
    {
        #region Public Variables

        /// <summary>
        /// Settings key. SetActiveVariable builds it as "Gauge" + Definition.Name + "-" +
        /// Definition.DataItem and loads Gaugecontrolsettings with it; SetCustomizationSettings
        /// overwrites it with DeviceName + Definition.Name.
        /// </summary>
        public string section = String.Empty;

        #endregion Public Variables

        #region Private Variables
        /// <summary>
        /// Defines the log
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Defines the Gaugecontrolsettings
        /// </summary>
        private Core.GaugeSettings Gaugecontrolsettings;

        /// <summary>
        /// Defines the RetOutputRangeval
        /// </summary>
        private string RetOutputRangeval;

        /// <summary>
        /// Defines the RetSensorRangeVal
        /// </summary>
        private string RetSensorRangeVal;

        /// <summary>
        /// Defines the _CanGuageDisplay
        /// </summary>
        private bool _CanGuageDisplay;

        /// <summary>
        /// Defines the PrimaryVaribleLowerLimit
        /// </summary>
        public string PrimaryVaribleLowerLimit = string.Empty;

        /// <summary>
        /// Defines the PrimaryVaribleUpperLimit
        /// </summary>
        public string PrimaryVaribleUpperLimit = string.Empty;

        /// <summary>
        /// Defines the SecondaryVaribleLowerLimit
        /// </summary>
        public string SecondaryVaribleLowerLimit = string.Empty;

        /// <summary>
        /// Defines the SecondaryVaribleUpperLimit
        /// </summary>
        public string SecondaryVaribleUpperLimit = string.Empty;

        /// <summary>
        /// Defines the FrequencyVaribleLowerLimit
        /// </summary>
        public string FrequencyVaribleLowerLimit = string.Empty;

        /// <summary>
        /// Defines the FrequencyVaribleUpperLimit
        /// </summary>
        public string FrequencyVaribleUpperLimit = string.Empty;



        /// <summary>
        /// Defines the _Subscription
        /// </summary>
        private IDeviceDataSubscription _Subscription;
        /// <summary>
        /// Holds every subscription whose event this control handles, so that Dispose can detach
        /// each one; _Subscription only keeps the last one taken in SubscribeGroup's loop.
        /// </summary>
        private readonly System.Collections.Generic.List<IDeviceDataSubscription> _Subscriptions = new System.Collections.Generic.List<IDeviceDataSubscription>();

        /// <summary>
        /// Defines the _UnitValueContainer
        /// </summary>
        private IValueContainer _UnitValueContainer;

        /// <summary>
        /// Defines the _CanApplySettings
        /// </summary>
        public bool _CanApplySettings;

        /// <summary>
        /// Defines the ValueProperty
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ProLinkGuageControl), new UIPropertyMetadata((float)0, valueChangedCallback));

        /// <summary>
        /// Defines the MinumumValueProperty
        /// </summary>
        public static readonly DependencyProperty MinumumValueProperty = DependencyProperty.Register("MinumumValue", typeof(float), typeof(ProLinkGuageControl), new UIPropertyMetadata((float)0));

        /// <summary>
        /// Defines the MaximumValueProperty
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(float), typeof(ProLinkGuageControl), new UIPropertyMetadata((float)100));

        /// <summary>
        /// Defines the MinimumValueContainer
        /// </summary>
        private IValueContainer _MinimumValueContainer;

        /// <summary>
        /// Defines the MaximumValueContainer
        /// </summary>
        private IValueContainer _MaximumValueContainer;

        /// <summary>
        /// Defines the _CustomizationWindow
        /// </summary>
        private System.Windows.Window _CustomizationWindow;

        /// <summary>
        /// Defines the _ItemResultCollection
        /// </summary>
        public ItemValueResultCollection _ItemResultCollection = new ItemValueResultCollection();

        /// <summary>
        /// Defines the custom
        /// </summary>
        private GaugeCustomization custom;

        #endregion Private Variables

        #region Gauge Properties
        /// <summary>
        /// Gets or sets a value indicating whether CanGuageDisplay
        /// </summary>
        public bool CanGuageDisplay
        {
            // SetCustomizationSettings reads this on the customization window's control to decide
            // whether that control's scale and tick settings are copied back.
            get { return _CanGuageDisplay; }
            set { _CanGuageDisplay = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether CanApplySettings
        /// </summary>
        public bool CanApplySettings
        {
            // custom_WindowClose reads this on the customization window's control: false closes
            // the dialog without applying anything from that handler.
            get { return _CanApplySettings; }
            set { _CanApplySettings = value; }
        }
        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        public object Value
        {
            // Typed as object with a float 0 default; every set runs valueChangedCallback, which
            // hands the new value to ValueChanged for conversion and drawing.
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the MinumumValue
        /// </summary>
        public float MinumumValue
        {
            // Mirrors Guage.MinValue as a float, defaulting to 0; ValueChanged lowers it when a
            // reading falls below it.
            get { return (float)GetValue(MinumumValueProperty); }
            set { SetValue(MinumumValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the MaximumValue
        /// </summary>
        public float MaximumValue
        {
            // Mirrors Guage.MaxValue as a float, defaulting to 100; ValueChanged raises it when a
            // reading passes Guage.MaxValue, not this property.
            get { return (float)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The SubscribeGroup
        /// </summary>
        /// <param name="IsItemAddedtoSubscription">The IsItemAddedtoSubscription<see cref="bool"/></param>
        public void SubscribeGroup(out bool IsItemAddedtoSubscription)
        {
            // Stays false unless at least one subscription yields at least one item; Initialize
            // then applies sensor limits once directly instead of waiting for events.
            IsItemAddedtoSubscription = false;
            // Each name gets its own subscription; UpdateSubscriptionValues later looks up the
            // cached results by these item names.
            string[] itemsToSubscribe = new[] { "ChannelAssignment", "ChannelVariableAssignment", "ChannelOutputRange", "EnableGasStdVolCalcs" };

            foreach (string item in itemsToSubscribe)
            {
                // Overwritten on each pass, so after the loop it refers only to the subscription
                // for the last name.
                _Subscription = Context.Device.GetOrCreateSubscription(item);
                if (_Subscription != null)
                {
                    foreach (Core.Item dataItem in _Subscription.GetItems())
                    {
                        IsItemAddedtoSubscription = true;
                        // Seeds a result with a name and no value, so UpdateSubscriptionValues can
                        // index the cache by name and fill in the first value it receives.
                        ItemValueResult itemValue = new ItemValueResult
                        {
                            Name = dataItem.Name,
                        };

                        _ItemResultCollection.Add(itemValue);
                    }
                    // The handler is attached even when the subscription returned no items, so
                    // events from it still reach UpdateSubscriptionValues.
                    _Subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
                    // Recorded so Dispose can remove the handler from every subscription, not only
                    // the last.
                    _Subscriptions.Add(_Subscription);
                }
            }
        }

        /// <summary>
        /// The SetMinimumVariable
        /// </summary>
        /// <param name="itemName">The itemName<see cref="string"/></param>
        /// <param name="limitsType">The limitsType<see cref="string"/></param>
        private void SetMinimumVariable(string itemName, string limitsType)
        {
            // An empty name leaves the currently tracked minimum container and the gauge
            // untouched.
            if (string.IsNullOrWhiteSpace(itemName))
            {
                return;

            }

            // For this one lower limit item on a Modbus device, nothing is tracked or applied.
            if (itemName == "LowGSVVolumeFlowLimitOfSensor" && Context.Device.IsFeatureEnabled("IsModbus"))
            {
                return;
            }
            // An item not defined in the device configuration is skipped, so no value container is
            // created for an unknown tag.
            if (((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(itemName)== null)
            {
                return;
            }


            // The same item is already tracked: rather than subscribing again, its current value
            // is applied as the gauge minimum. This branch is reached when UpdateMinMaxValues runs
            // again after the container's value arrived.
            if (_MinimumValueContainer != null && _MinimumValueContainer.Name == itemName)
            {
                if (_MinimumValueContainer.Value != null)

                {
                    // SetMinimumRangeValue returns false only for a non-empty value that is not
                    // below Guage.MaxValue, or that equals it at five decimals; with a maximum of
                    // 100, "100" fails and "20" succeeds. A non-numeric value throws and is caught
                    // by the caller's handler.
                    if (!SetMinimumRangeValue(_MinimumValueContainer.Value.ToString()))
                    {
                        // For a rejected 4 mA value, the fallback tries the device's sensor
                        // limits; the branch taken depends on device type and feature set.
                        if (limitsType == "OutputLimit")
                        {
                            // For device type code 7, the fallback applies only when
                            // PrimaryMAOVariableCode and the data item's name form one of the
                            // three listed pairs; otherwise the rejected value simply leaves the
                            // scale as it was.
                            if (((Core.Device)Context.Device).Identity.DeviceTypeCode == 7)
                            {


                                int pvVar = Context.Device.ReadValue<int>("PrimaryMAOVariableCode");
                                if ((pvVar == 0 && DataItem.Definition.Name == "MassFlowRate") || (pvVar == 3 && DataItem.Definition.Name == "Density") || (pvVar == 1 && DataItem.Definition.Name == "Temperature"))
                                {

                                    // ProcessVariableCode is set to the PVEnumeration value whose
                                    // name matches itemName, the limit item being tracked, not the
                                    // data item's name.
                                    EnumerationDefinition enumeration = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                                    if (enumeration != null)
                                    {
                                        EnumItemDefinition match = enumeration.GetItemMatchingName(itemName);
                                        if (match != null && match.Value != null)
                                        {
                                            Context.Device.Write("ProcessVariableCode", match.Value);
                                        }
                                    }
                                    // The write comes before the two reads, so both sensor limit
                                    // items are read with the new code in place. The minimum is
                                    // applied first and the maximum is then checked against that
                                    // new minimum; by short-circuit, a rejected minimum skips the
                                    // maximum, and either rejection falls back to the custom
                                    // range.
                                    if (!SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit")) || !SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit")))
                                    {
                                        SetDefaultGaugeLimit();
                                        return;
                                    }
                                }

                            }

                            else if (Context.Device.IsFeatureSetMatch("Not IsHart"))
                            {
                                // Devices outside the "IsHart" feature set use the data item's own
                                // lower and upper limit item names; without both names the custom
                                // range is used.
                                if (!string.IsNullOrWhiteSpace(DataItem.Definition.SensorLowerLimit) && !string.IsNullOrWhiteSpace(DataItem.Definition.SensorUpperLimit))
                                {
                                    if (!SetMinimumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorLowerLimit)) || !SetMaximumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorUpperLimit)))
                                    {
                                        SetDefaultGaugeLimit();
                                        return;
                                    }
                                }
                                else
                                {
                                    SetDefaultGaugeLimit();
                                    return;
                                }

                            }

                            else if (Context.Device.IsFeatureSetMatch("IsHart"))
                            {
                                // The "IsHart" path repeats the type 7 steps without the
                                // PrimaryMAOVariableCode check.
                                EnumerationDefinition enumeration = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                                if (enumeration != null)
                                {
                                    EnumItemDefinition match = enumeration.GetItemMatchingName(itemName);
                                    if (match != null && match.Value != null)
                                    {
                                        Context.Device.Write("ProcessVariableCode", match.Value);
                                    }
                                }
                                if (!SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit")) || !SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit")))
                                {
                                    SetDefaultGaugeLimit();
                                    return;
                                }
                            }
                        }
                        else if (limitsType == "SensorLimit")
                        {
                            // A rejected sensor limit value goes straight to the custom range.
                            SetDefaultGaugeLimit();
                        }
                    }
                }
                // Handling an already-tracked item ends here; the container is neither
                // re-subscribed nor refreshed.
                return;
            }
            // Switching to a different item detaches the old container first, so its later changes
            // no longer drive this gauge. Removal through a new delegate works because delegates
            // compare equal by target and method.
            if (_MinimumValueContainer != null)
            {
                _MinimumValueContainer.ValueChanged -= new ValueChangedDelegate(_MinimumValueContainer_ValueChanged);
            }
            _MinimumValueContainer = Context.Device.GetOrCreateValueContainer(itemName);
            if (_MinimumValueContainer != null)
            {
                // After attaching, the item is refreshed. When a non-null value arrives, the
                // handler sets UpdateMinSernsorVal and calls UpdateMinMaxValues, which comes back
                // here through the already-tracked branch.
                _MinimumValueContainer.ValueChanged += new ValueChangedDelegate(_MinimumValueContainer_ValueChanged);
                Context.Device.RefreshItems(itemName);
            }
        }

        /// <summary>
        /// The SetMaximumVariable
        /// </summary>
        /// <param name="itemName">The itemName<see cref="string"/></param>
        /// <param name="limitsType">The limitsType<see cref="string"/></param>
        private void SetMaximumVariable(string itemName, string limitsType)
        {
            // The upper-limit counterpart of SetMinimumVariable, with the same skips, fallbacks
            // and switching of containers; only the differences are noted below.
            if (string.IsNullOrWhiteSpace(itemName))
            {
                return;

            }
            // Modbus skip for the upper GSV limit item, matching the lower one in
            // SetMinimumVariable.
            if (itemName == "HighGSVVolumeFlowLimitOfSensor" && Context.Device.IsFeatureEnabled("IsModbus"))
            {
                return;
            }

            if (((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(itemName) == null)
            {
                return;
            }

            // The already-tracked case applies the stored value as the maximum instead of
            // subscribing again.
            if (_MaximumValueContainer != null && _MaximumValueContainer.Name == itemName)
            {
                if (_MaximumValueContainer.Value != null)
                {
                    // SetMaximumRangeValue rejects a non-empty value that is not above
                    // Guage.MinValue or that equals it at five decimals; with a minimum of 0, "0"
                    // fails and "50" succeeds.
                    if (!SetMaximumRangeValue(_MaximumValueContainer.Value.ToString()))
                    {
                        // Same fallback order as in SetMinimumVariable: device type 7 with a
                        // matching variable code, then devices outside "IsHart" using the item's
                        // own limits, then "IsHart" devices using the process variable limits.
                        if (limitsType == "OutputLimit")
                        {
                            if (((Core.Device)Context.Device).Identity.DeviceTypeCode == 7)
                            {
                                int pvVar = Context.Device.ReadValue<int>("PrimaryMAOVariableCode");
                                if ((pvVar == 0 && DataItem.Definition.Name == "MassFlowRate") || (pvVar == 3 && DataItem.Definition.Name == "Density") || (pvVar == 1 && DataItem.Definition.Name == "Temperature"))
                                {
                                    EnumerationDefinition enumeration = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                                    if (enumeration != null)
                                    {
                                        EnumItemDefinition match = enumeration.GetItemMatchingName(itemName);
                                        if (match != null && match.Value != null)
                                        {
                                            Context.Device.Write("ProcessVariableCode", match.Value);
                                        }
                                    }
                                    // Even on the upper-limit path both limits are read again,
                                    // minimum first, so the pair stays consistent.
                                    if (!SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit")) || !SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit")))
                                    {
                                        SetDefaultGaugeLimit();
                                        return;
                                    }
                                }
                            }

                            else if (Context.Device.IsFeatureSetMatch("Not IsHart"))
                            {
                                if (!string.IsNullOrWhiteSpace(DataItem.Definition.SensorLowerLimit) && !string.IsNullOrWhiteSpace(DataItem.Definition.SensorUpperLimit))
                                {
                                    if (!SetMinimumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorLowerLimit)) || !SetMaximumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorUpperLimit)))
                                    {
                                        SetDefaultGaugeLimit();
                                        return;
                                    }
                                }
                                else
                                {
                                    SetDefaultGaugeLimit();
                                    return;
                                }

                            }
                            else if (Context.Device.IsFeatureSetMatch("IsHart"))
                            {
                                EnumerationDefinition enumeration = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                                if (enumeration != null)
                                {
                                    EnumItemDefinition match = enumeration.GetItemMatchingName(itemName);
                                    if (match != null && match.Value != null)
                                    {
                                        Context.Device.Write("ProcessVariableCode", match.Value);
                                    }
                                }
                                if (!SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit")) || !SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit")))
                                {
                                    SetDefaultGaugeLimit();
                                    return;
                                }
                            }
                        }
                        else if (limitsType == "SensorLimit")
                        {
                            // A rejected upper sensor limit falls back to the custom range.
                            SetDefaultGaugeLimit();
                        }
                    }
                }
                // An already-tracked item is not refreshed again here.
                return;
            }
            // The old upper-limit container is detached before another is taken, so only one
            // container drives the maximum at a time.
            if (_MaximumValueContainer != null)
            {
                _MaximumValueContainer.ValueChanged -= new ValueChangedDelegate(_MaximumValueContainer_ValueChanged);
            }
            _MaximumValueContainer = Context.Device.GetOrCreateValueContainer(itemName);
            if (_MaximumValueContainer != null)
            {
                // The refresh leads back through _MaximumValueContainer_ValueChanged, which flags
                // the maximum for rereading and reruns UpdateMinMaxValues.
                _MaximumValueContainer.ValueChanged += new ValueChangedDelegate(_MaximumValueContainer_ValueChanged);
                Context.Device.RefreshItems(itemName);
            }
        }

        /// <summary>
        /// The _MaximumValueContainer_ValueChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="ValueChangedEventArgs"/></param>
        private void _MaximumValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Null values are ignored. The flag is stored on the shared item definition and
            // cleared by SetSensorLimits' HART branch once it has reread the upper limit.
            if (args.Value != null)
            {
                DataItem.Definition.UpdateMaxSensorVal = true;
                UpdateMinMaxValues();
            }
        }

        /// <summary>
        /// The _MinimumValueContainer_ValueChanged 
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="ValueChangedEventArgs"/></param>
        private void _MinimumValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // The lower-limit counterpart; the flag has to be spelled UpdateMinSernsorVal as it
            // stands on the definition.
            if (args.Value != null)
            {
                DataItem.Definition.UpdateMinSernsorVal = true;
                UpdateMinMaxValues();
            }
        }

        /// <summary>
        /// The PrimaryOutputRangeAvailable
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        private bool PrimaryOutputRangeAvailable()
        {
            // Finds the PVEnumeration entry whose name is the data item's name; its value is what
            // PrimaryMAOVariableCode must hold for the primary output range to apply.
            EnumItemDefinition PvEnumItem = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration").GetItemMatchingName(DataItem.Definition.Name);
            IValueContainer _ChannelAssignmentCode = Context.Device.GetOrCreateValueContainer("PrimaryMAOVariableCode");
            // Device type code 30 reports the primary output range as available for any data item,
            // whatever the variable code.
            if (((Core.Device)(Context.Device)).Identity.DeviceTypeCode == 30)
            {
                return true;
            }
            else if (_ChannelAssignmentCode != null && PvEnumItem != null && _ChannelAssignmentCode.Value != null && _ChannelAssignmentCode.Value.ToString() == PvEnumItem.Value)
            {
                // The two values are compared as text, so a container value of 3 matches an
                // enumeration value "3" but not "03".
                return true;
            }
            // Also false while the code container has no value yet or the data item has no
            // enumeration entry.
            return false;
        }

        /// <summary>
        /// The SecondaryOutputRangeAvailable
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        private bool SecondaryOutputRangeAvailable()
        {
            EnumItemDefinition secondaryEnumItem = null;
            string varName = string.Empty;
            // The same enumeration is searched by value below to name the variable assigned as
            // secondary.
            EnumerationDefinition _ProcessVariable = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");

            // The secondary code is read only when its tag is defined; Readvalue returns null when
            // the container has no value, leaving secondaryEnumItem null.
            if (((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("SecondaryVariableCodeHART") != null)
            {
                string _SecondaryVariableTag = Readvalue("SecondaryVariableCodeHART");
                if (!string.IsNullOrWhiteSpace(_SecondaryVariableTag))
                {
                    // Matched by value, not name: the code read from the device picks the
                    // enumeration entry, whose name is later compared with the data item's name.
                    secondaryEnumItem = _ProcessVariable.GetItemMatchingValue(_SecondaryVariableTag);
                }
            }

            if (secondaryEnumItem != null)
            {
                string IoChannelBTypeAssignment = string.Empty;
                string IoChannelCTypeAssignment = string.Empty;
                // Compared as text with the type assignment values of output channels B and C.
                string loopcurrent = "3";

                // A channel whose tag is not in the configuration counts as an empty assignment.
                NDDADataItemDefinition dataItemchannel1 =
                    ((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                if (dataItemchannel1 != null)
                {
                    IoChannelBTypeAssignment = Readvalue("OutputChannelBTypeAssignment");
                }
                if (dataItemchannel1 == null)
                {
                    IoChannelBTypeAssignment = "";
                }
                NDDADataItemDefinition dataItemchannel2 = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment");
                if (dataItemchannel2 != null)
                {
                    IoChannelCTypeAssignment = Readvalue("OutputChannelCTypeAssignment");
                }
                if (dataItemchannel2 == null)
                {
                    IoChannelCTypeAssignment = "";
                }
                // For device type codes 42 and 52, varName stays empty, so the name check below
                // fails for any named data item.
                if ((((Core.Device)Context.Device).Identity.DeviceTypeCode != 42 && ((Core.Device)Context.Device).Identity.DeviceTypeCode != 52))
                {
                    // The secondary variable is used when either channel is assigned "3", when
                    // both assignments are empty, or for device type code 38. With B "3" and C "1"
                    // it is used; with B "1" and C "2" it is not.
                    if ((IoChannelBTypeAssignment == loopcurrent || IoChannelCTypeAssignment == loopcurrent) || (string.IsNullOrWhiteSpace(IoChannelBTypeAssignment) && string.IsNullOrWhiteSpace(IoChannelCTypeAssignment) || ((Core.Device)Context.Device).Identity.DeviceTypeCode == 38))
                    {
                        varName = secondaryEnumItem.Name;
                    }
                    else
                    {
                        varName = String.Empty;
                    }
                }
            }
            // The secondary range applies only when the gauge shows the very variable assigned as
            // secondary.
            if (varName == this.DataItem.Definition.Name)
            {
                string SecondaryAt4mAValue = Readvalue("SecondaryVariableAt4mA");
                string SecondaryAt20mAValue = Readvalue("SecondaryVariableAt20mA");
                if (!string.IsNullOrWhiteSpace(SecondaryAt4mAValue) && !string.IsNullOrWhiteSpace(SecondaryAt20mAValue))
                {
                    if (Convert.ToDouble(SecondaryAt4mAValue) != Convert.ToDouble(SecondaryAt20mAValue))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The Readvalue
        /// </summary>
        /// <param name="name">The name<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string Readvalue(string name)
        {
            // Tags missing from the configuration return null without creating a container.
            if (((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(name) != null)
            {

                IValueContainer container = Context.Device.GetOrCreateValueContainer(name);
                if (container != null)
                {
                    if (container.Value != null)
                    {
                        // Returns the container's value as text; callers parse it again where they
                        // need a number.
                        return container.Value.ToString();
                    }
                }
            }
            // Null covers both an undefined tag and a container with no value yet.
            return null;
        }

        /// <summary>
        /// The UpdateMinMaxValues
        /// </summary>
        private void UpdateMinMaxValues()
        {
            try
            {
                // Device and container events may arrive off the UI thread; the gauge is only
                // touched on its own thread, and the else branch re-runs this method there.
                if (this.Dispatcher.CheckAccess())
                {
                    // Order of choice: the primary output range, then the secondary one, then
                    // sensor limits. Gaugecontrolsettings must have been loaded by
                    // SetActiveVariable before this runs.
                    if (PrimaryOutputRangeAvailable())
                    {
                        RetOutputRangeval = Gaugecontrolsettings.OutputRange;
                        string outputrange = "1";
                        // An OutputRange setting of "1" or "" selects the 4 mA and 20 mA items;
                        // any other value, such as "0", or null uses sensor limits instead.
                        if (RetOutputRangeval != null && (RetOutputRangeval == outputrange || RetOutputRangeval == ""))
                        {
                            // The minimum comes first. Each call either starts tracking the item,
                            // which triggers a refresh and a later rerun, or applies the value it
                            // already tracks.
                            SetMinimumVariable("PrimaryVariableAt4mA", "OutputLimit");
                            SetMaximumVariable("PrimaryVariableAt20mA", "OutputLimit");
                        }
                        else
                        {
                            SetSensorLimits();
                        }

                    }
                    else if (SecondaryOutputRangeAvailable())
                    {
                        RetOutputRangeval = Gaugecontrolsettings.OutputRange;
                        string outputrange = "1";
                        if (RetOutputRangeval != null && (RetOutputRangeval == outputrange || RetOutputRangeval == ""))
                        {
                            // The secondary variable's 4 mA and 20 mA items are tracked in the
                            // same way as the primary ones.
                            SetMinimumVariable("SecondaryVariableAt4mA", "OutputLimit");
                            SetMaximumVariable("SecondaryVariableAt20mA", "OutputLimit");
                        }
                        else
                        {
                            SetSensorLimits();
                        }
                    }
                    else
                    {
                        SetSensorLimits();
                    }
                }
                else
                {
                    // Invoke blocks the calling thread until the UI thread has run the update.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new UpdateMinMaxValuesDelegate(UpdateMinMaxValues));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from parsing a device value, is logged and the
                // gauge keeps its previous scale.
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// The UpdateSubscriptionValues
        /// </summary>
        /// <param name="eventArgs">The eventArgs<see cref="SubscriptionEvent"/></param>
        private void UpdateSubscriptionValues(SubscriptionEvent eventArgs)
        {
            try
            {
                // Set only when an incoming value differs from the cached one; the limits are
                // recalculated once per event at most.
                bool itemHasChanged = false;
                //To Update Item Value List while getting changed
                foreach (ItemValueResult valueItem in eventArgs.ItemValueResultCollection)
                {
                    // After Dispose the cache is null, so late events are ignored.
                    if (_ItemResultCollection == null)
                        return;

                    // The first value seen for an item fills its seeded entry. That first event
                    // then compares equal to the cache, so it does not trigger a recalculation.
                    if (((ItemValue)_ItemResultCollection[valueItem.Name]).Value == null)
                    {
                        ((ItemValue)_ItemResultCollection[valueItem.Name]).Value = ((ItemValue)eventArgs.ItemValueResultCollection[valueItem.Name]).Value;
                    }

                    // Values are compared as text. With ChannelAssignment cached as "1" and the
                    // event carrying "2", the cache takes 2 and the loop stops; later items in the
                    // same event are not copied.
                    if (((ItemValue)eventArgs.ItemValueResultCollection[valueItem.Name]).Value != null &&
                        ((ItemValue)_ItemResultCollection[valueItem.Name]).Value.ToString() !=
                        ((ItemValue)eventArgs.ItemValueResultCollection[valueItem.Name]).Value.ToString())
                    {
                        itemHasChanged = true;
                        ((ItemValue)_ItemResultCollection[valueItem.Name]).Value = ((ItemValue)eventArgs.ItemValueResultCollection[valueItem.Name]).Value;
                        break;
                    }
                }

                if (itemHasChanged)
                {
                    // A change to any of the four subscribed items reruns the whole choice of
                    // limits.
                    UpdateMinMaxValues();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// The SetSensorLimits
        /// </summary>
        private void SetSensorLimits()
        {
            // For device type code 7 the limits come only from the process variable limit items,
            // and only for the three listed variable code and data item pairs; the method always
            // returns after this block.
            if (((Core.Device)Context.Device).Identity.DeviceTypeCode == 7)
            {
                int pvVar = Context.Device.ReadValue<int>("PrimaryMAOVariableCode");
                if ((pvVar == 0 && DataItem.Definition.Name == "MassFlowRate") || (pvVar == 3 && DataItem.Definition.Name == "Density") || (pvVar == 1 && DataItem.Definition.Name == "Temperature"))
                {
                    EnumerationDefinition enumeration = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                    if (enumeration != null)
                    {
                        EnumItemDefinition match = enumeration.GetItemMatchingName(DataItem.Definition.Name);
                        if (match != null && match.Value != null)
                        {
                            // Selects the process variable before reading its limits, as in
                            // SetMinimumVariable.
                            Context.Device.Write("ProcessVariableCode", match.Value);
                        }
                    }
                    // The current limit values are applied at once, and the two calls after them
                    // track the items so later changes are applied again.
                    SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit"));
                    SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit"));
                    SetMinimumVariable("ProcessVariableLowerSensorLimit", "SensorLimit");
                    SetMaximumVariable("ProcessVariableUpperSensorLimit", "SensorLimit");
                }
                return;
            }

            // Devices outside "IsHart" first try fixed limit values from the configuration.
            if (Context.Device.IsFeatureSetMatch("Not IsHart"))
            {
                RetSensorRangeVal = Gaugecontrolsettings.SensorLimitRange;
                string sensorRange = "1";
                // A DefaultRange of "1" means the custom range is selected, and it wins over
                // sensor limits here.
                if (Gaugecontrolsettings.DefaultRange != "1")
                {
                    // && binds tighter than ||, so the test holds when SensorLimitRange is "1" or
                    // "", or when either output range check fails.
                    if (RetSensorRangeVal != null && (RetSensorRangeVal == sensorRange || RetSensorRangeVal == "") || !PrimaryOutputRangeAvailable() || !SecondaryOutputRangeAvailable())
                    {
                        // GetFixedSensorLimitValue returns -1 when the item has no fixed value, so
                        // a fixed limit of exactly -1 is treated as absent too.
                        double lowerSensorLoLimit = GetFixedSensorLimitValue(DataItem.Definition.SensorLowerLimit);
                        double upperSensorHiLimit = GetFixedSensorLimitValue(DataItem.Definition.SensorUpperLimit);
                        if (lowerSensorLoLimit != -1 && upperSensorHiLimit != -1)
                        {
                            SetMinimumRangeValue(lowerSensorLoLimit.ToString());
                            SetMaximumRangeValue(upperSensorHiLimit.ToString());
                            // Fixed limits end the method. Without them, and after the custom
                            // range calls below, control falls through to the block that reads the
                            // item limits, which can still replace the scale.
                            return;
                        }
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
            // Both limit item names are required; without them, whatever the non-HART branch above
            // set stays in place.
            if (!string.IsNullOrWhiteSpace(DataItem.Definition.SensorLowerLimit) && !string.IsNullOrWhiteSpace(DataItem.Definition.SensorUpperLimit))
            {
                RetSensorRangeVal = Gaugecontrolsettings.SensorLimitRange;
                string sensorRange = "1";
                if (Gaugecontrolsettings.DefaultRange != "1")
                {
                    if (RetSensorRangeVal != null && (RetSensorRangeVal == sensorRange || RetSensorRangeVal == "") || !PrimaryOutputRangeAvailable() || !SecondaryOutputRangeAvailable())
                    {
                        // Devices outside "IsHart" read their own limit items directly, apply
                        // them, and then track them for later changes.
                        if (Context.Device.IsFeatureSetMatch("Not IsHart"))
                        {
                            SetMinimumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorLowerLimit));
                            SetMaximumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorUpperLimit));
                            SetMinimumVariable(DataItem.Definition.SensorLowerLimit, "SensorLimit");
                            SetMaximumVariable(DataItem.Definition.SensorUpperLimit, "SensorLimit");
                        }
                        else
                        {
                            EnumerationDefinition enumeration = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                            if (enumeration != null)
                            {
                                EnumItemDefinition match = enumeration.GetItemMatchingName(DataItem.Definition.Name);
                                if (match != null && match.Value != null)
                                {
                                    // On HART devices ProcessVariableCode is written only after a
                                    // limit container has reported a change, not on every
                                    // recalculation.
                                    if (DataItem.Definition.UpdateMinSernsorVal || DataItem.Definition.UpdateMaxSensorVal)
                                    {
                                        Context.Device.Write("ProcessVariableCode", match.Value);
                                    }
                                }
                            }
                            // Skipped for device type code 61 and while the customization dialog
                            // is open, since _CustomizationWindow is non-null only during that
                            // dialog.
                            if (((Core.Device)Context.Device).Identity.DeviceTypeCode != 61 && _CustomizationWindow == null)
                            {
                                // Each flag is consumed once: when only the upper container
                                // changes, only the upper limit is read again and
                                // UpdateMaxSensorVal goes back to false.
                                if (DataItem.Definition.UpdateMinSernsorVal)
                                {
                                    SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit"));
                                    DataItem.Definition.UpdateMinSernsorVal = false;
                                }
                                if (DataItem.Definition.UpdateMaxSensorVal)
                                {
                                    SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit"));
                                    DataItem.Definition.UpdateMaxSensorVal = false;
                                }
                                // Tracking the process variable limit items keeps future changes
                                // flowing back through the container handlers.
                                SetMinimumVariable("ProcessVariableLowerSensorLimit", "SensorLimit");
                                SetMaximumVariable("ProcessVariableUpperSensorLimit", "SensorLimit");
                            }
                        }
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
        /// The GetFixedSensorLimitValue
        /// </summary>
        /// <param name="dataItem">The dataItem<see cref="string"/></param>
        /// <returns>The <see cref="double"/></returns>
        private double GetFixedSensorLimitValue(string dataItem)
        {
            // -1 signals "no fixed value" to SetSensorLimits.
            double returnValue = -1;
            if (string.IsNullOrWhiteSpace(dataItem))
            {
                return returnValue;
            }

            NDDADataItemDefinition definition = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(dataItem);
            if (definition != null && !string.IsNullOrWhiteSpace(definition.FixedValue))
            {
                double tempValue;
                // The TryParse result is ignored, so a fixed value that does not parse gives 0
                // rather than -1 and is used as a real limit.
                double.TryParse(definition.FixedValue, out tempValue);

                returnValue = tempValue;
            }

            return returnValue;
        }

        /// <summary>
        /// The subscription_DeviceSubscriptionEvent
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="eventArgs">The eventArgs<see cref="SubscriptionEvent"/></param>
        private void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Moves the event onto the UI thread synchronously; the thread raising the event waits
            // until UpdateSubscriptionValues has finished.
            this.Dispatcher.Invoke(new UpdateValueDelegate(UpdateSubscriptionValues), eventArgs);
        }

        /// <summary>
        /// Update Maximum and Minmiumvalue to Default values
        /// </summary>
        public void SetDefaultGaugeLimit()
        {
            try
            {
                // The custom range comes from the loaded settings; calls from other threads re-run
                // this method on the UI thread.
                if (this.Dispatcher.CheckAccess())
                {
                    // The setting is turned into text and parsed back as a float. The minimum is
                    // set before the maximum, and nothing checks that low is below high.
                    MinumumValue = float.Parse(Gaugecontrolsettings.CustomRangeLowValue.ToString());
                    Guage.MinValue = MinumumValue;
                    MaximumValue = float.Parse(Gaugecontrolsettings.CustomRangeHighValue.ToString());
                    Guage.MaxValue = MaximumValue;
                    // CurrentValue is shifted by 0.0001 before DrawScale, as every range setter in
                    // this file does.
                    Guage.CurrentValue += 0.0001;
                    Guage.DrawScale();
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new SetDefaultGaugeLimitDelegate(SetDefaultGaugeLimit));
                }
            }
            catch (Exception ex)
            {
                // Failures, such as settings not loaded yet, are logged and leave the scale
                // unchanged.
                log.Error("Exception Captured", ex);
            }

        }


        /// <summary>
        /// The ValueChanged
        /// </summary>
        /// <param name="newValue">The newValue<see cref="object"/></param>
        public void ValueChanged(object newValue)
        {
            // Starts at 0 so the comparison after the try still has a value when conversion
            // throws.
            float newValueFloat = 0;
            try
            {
                // Convert.ToSingle gives 0 for null and throws for text that is not a number.
                newValueFloat = System.Convert.ToSingle(newValue);

                if (this.Dispatcher.CheckAccess())
                {
                    Guage.CurrentValue = newValueFloat;

                    // The stored minimum keeps the exact reading while the gauge minimum is
                    // floored: a reading of -3.2 gives MinumumValue -3.2 and Guage.MinValue -4.
                    if (newValueFloat < MinumumValue)
                    {
                        MinumumValue = newValueFloat;
                        Guage.MinValue = Math.Floor(MinumumValue);
                    }

                    // This compares with Guage.MaxValue, not MaximumValue. A reading of 123.4 over
                    // a maximum of 100 gives MaximumValue 123.4 and Guage.MaxValue 124.
                    if (newValueFloat > Guage.MaxValue)
                    {
                        MaximumValue = newValueFloat;
                        Guage.MaxValue = Math.Ceiling(MaximumValue);
                        Guage.UpdateLayout();
                    }

                    // A zero reading is shifted by 0.00001, so the needle value is never exactly
                    // 0.
                    if (newValueFloat == 0)
                    {
                        Guage.CurrentValue = Guage.CurrentValue + 0.00001;
                    }
                }
                else
                {
                    // The call is repeated on the UI thread with the original value.
                    Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new GuageValueChangedDelegate(ValueChanged), newValue);

                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            // These steps run on the UI thread, including after a failed conversion. A call from
            // another thread stops here: its repeat on the dispatcher has already run them, and a
            // value that does not convert is not shown.
            if (!this.Dispatcher.CheckAccess())
            {
                return;
            }
            // A float reading that still equals the double CurrentValue, for example 5.5, gets the
            // same 0.00001 shift before the scale is redrawn.
            if (newValueFloat == Guage.CurrentValue)
            {
                Guage.CurrentValue = Guage.CurrentValue + 0.00001;
            }
            Guage.DrawScale();
            Guage.UpdateLayout();
        }

        /// <summary>
        /// The valueChangedCallback
        /// </summary>
        /// <param name="sender">The sender<see cref="DependencyObject"/></param>
        /// <param name="e">The e<see cref="DependencyPropertyChangedEventArgs"/></param>
        private static void valueChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static; the instance comes from the sender, and other types are
            // ignored.
            ProLinkGuageControl guage = sender as ProLinkGuageControl;
            if (guage != null)
            {
                guage.ValueChanged(e.NewValue);
            }
        }

        /// <summary>
        /// Creates the constructor for Gauge Class
        /// </summary>
        public ProLinkGuageControl()
        {
            InitializeComponent();
            // Unloading closes the control, which removes its widget from the device.
            this.Unloaded += new RoutedEventHandler(ProLinkGuageControl_Unloaded);

        }

        /// <summary>
        /// The ProLinkGuageControl_Unloaded
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/></param>
        private void ProLinkGuageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Called on every Unloaded, so reloading the same instance would find its widget
            // already removed.
            Close();
        }

        /// <summary>
        /// The Guage_DataContextChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="DependencyPropertyChangedEventArgs"/></param>
        private void Guage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs when the inner gauge's data context becomes a control of this type;
            // SetActiveVariable and Initialize set this control's DataContext to itself.
            CircularGauge guage = sender as CircularGauge;
            if (guage != null)
            {
                ProLinkGuageControl control = guage.DataContext as ProLinkGuageControl;
                if (control != null)
                {
                    // The data item is taken from the control in the data context, and its unit
                    // item is then watched.
                    DataItem = control.DataItem;
                    if (DataItem != null && !string.IsNullOrWhiteSpace(DataItem.Definition.Unit))
                    {
                        _UnitValueContainer = Context.Device.GetOrCreateValueContainer(DataItem.Definition.Unit);
                        if (_UnitValueContainer != null)
                        {
                            // Removing before adding keeps repeated data context changes from
                            // stacking handlers on the same container.
                            _UnitValueContainer.ValueChanged -= new ValueChangedDelegate(_UnitValueContainer_ValueChanged);
                            _UnitValueContainer.ValueChanged += new ValueChangedDelegate(_UnitValueContainer_ValueChanged);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// The _UnitValueContainer_ValueChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="ValueChangedEventArgs"/></param>
        private void _UnitValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A unit change reruns the choice of limits, whatever the new value is, null included.
            UpdateMinMaxValues();
        }

        /// <summary>
        /// The SetActiveVariable
        /// </summary>
        /// <param name="processVariable">The processVariable<see cref="string"/></param>
        public void SetActiveVariable(string processVariable)
        {
            // The base class resolves the data item by name; a name that does not resolve leaves
            // DataItem null and stops here, before settings are loaded.
            SetDataItem(processVariable);

            if (DataItem == null)
            {
                return;
            }

            try
            {
                // Shows the current reading at once; a non-numeric value is logged and the needle
                // keeps its value.
                Guage.CurrentValue = Convert.ToDouble(DataItem.Value);
            }
            catch(Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            #region Unit and label value
            if (Definition != null)
            {
                // Unit and label items are bound only when their names are set on the definitions.
                if (!string.IsNullOrWhiteSpace(DataItem.Definition.Unit))
                {
                    SetUnitDataItem(DataItem.Definition.Unit);
                }
                if (!string.IsNullOrWhiteSpace(Definition.LabelItem))
                {
                    SetLabelDataItem(Definition.LabelItem);
                }

            }

            #endregion

            // For a definition named "G1" showing "MassFlowRate", the section is
            // "GaugeG1-MassFlowRate".
            section = "Gauge" + Definition.Name + "-" + Definition.DataItem;
            Gaugecontrolsettings = Context.Device.Settings.GetGuageSettings(section);

            // The settings count tick marks, while the gauge counts divisions: MinorTickMarks 4
            // gives 5 minor divisions and MajorTickMarks 6 gives 5 major divisions.
            Guage.MinorDivisionsCount = Gaugecontrolsettings.MinorTickMarks + 1;
            Guage.MajorDivisionsCount = Gaugecontrolsettings.MajorTickMarks - 1;
            // The custom range is the starting scale; Initialize and later updates replace it when
            // device limits apply.
            SetDefaultGaugeLimit();
            this.DataContext = this;
        }

        /// <summary>
        /// The Close
        /// </summary>
        public override void Close()
        {
            // Removes this control's widget from the device before the base close.
            Context.Device.RemoveControl(DeviceWidget);
            base.Close();
        }

        /// <summary>
        /// The SetMinimumRangeValue
        /// </summary>
        /// <param name="minvalue">The minvalue<see cref="string"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool SetMinimumRangeValue(string minvalue)
        {
            // An empty or null value is treated as "no limit": the custom range is applied and
            // true is returned, so callers count it as success.
            if (!string.IsNullOrWhiteSpace(minvalue))
            {
                // Compared at five decimals and as doubles: with a maximum of 100, "100.000001" is
                // rejected as equal and "150" as too large, while "50" is accepted.
                if (Guage.MaxValue.ToString("0.00000") != Convert.ToDouble( minvalue).ToString("0.00000") && Guage.MaxValue > Convert.ToDouble( minvalue))
                {
                    // float.Parse narrows the value, so the stored minimum can differ slightly
                    // from the double that was checked.
                    MinumumValue = float.Parse(minvalue);
                    Guage.MinValue = MinumumValue;
                    Guage.CurrentValue = Guage.CurrentValue + 0.0001;
                    Guage.DrawScale();
                    Guage.UpdateLayout();
                    return true;
                }

            }
            else
            {
                SetDefaultGaugeLimit();
                Guage.DrawScale();
                Guage.UpdateLayout();
                return true;
            }

            // False leaves the scale unchanged and makes callers try their fallbacks.
            return false;
        }

        /// <summary>
        /// The SetMaximumRangeValue
        /// </summary>
        /// <param name="maxvalue">The maxvalue<see cref="string"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool SetMaximumRangeValue(string maxvalue)
        {
            if (!string.IsNullOrWhiteSpace(maxvalue))
            {
                // Each bound is checked against the other's current value, so order matters.
                // Moving 0..100 to 200..300 by setting the minimum first rejects 200 (not below
                // 100), then accepts 300, giving 0..300.
                if (Guage.MinValue.ToString("0.00000") != Convert.ToDouble(maxvalue).ToString("0.00000") && Guage.MinValue < Convert.ToDouble(maxvalue))
                {
                    // Parsing and redrawing mirror SetMinimumRangeValue.
                    MaximumValue = float.Parse(maxvalue);
                    Guage.MaxValue = MaximumValue;
                    Guage.CurrentValue = Guage.CurrentValue + 0.0001;
                    Guage.DrawScale();
                    Guage.UpdateLayout();
                    return true;
                }

            }
            else
            {
                SetDefaultGaugeLimit();
                Guage.DrawScale();
                Guage.UpdateLayout();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The GaugeCustom_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/></param>
        private void GaugeCustom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The field stays non-null while the dialog is open; SetSensorLimits and
                // custom_WindowClose test it.
                _CustomizationWindow = new System.Windows.Window();
                custom = new GaugeCustomization();
                // The customization view reports closing through this event; custom_WindowClose
                // decides whether its settings are applied.
                custom.WindowClose += new GaugeCustomizeWindowClose(custom_WindowClose);
                // The second control shares this control's context, widget and definition, so it
                // reads the same device values and settings section.
                custom.NewSmartGaugeControl.Context = this.Context;
                custom.NewSmartGaugeControl.DeviceWidget = DeviceWidget;
                custom.NewSmartGaugeControl.Definition = this.Definition;
                custom.Initialize();
                custom.NewSmartGaugeControl.DataItem = this.DataItem;
                _CustomizationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _CustomizationWindow.Title = Context.ResourceProvider.GetString("GaugeCustomization");
                // Loads the same data item and settings into the copy, giving it its own scale for
                // the dialog to show.
                custom.NewSmartGaugeControl.SetActiveVariable(this.Definition.DataItem);
                // The copy's own customize menu entry is hidden, so the dialog cannot open a
                // nested one.
                custom.NewSmartGaugeControl.GaugeCustomization.Visibility = Visibility.Collapsed;
                custom.SetGaugeOptions();
                _CustomizationWindow.Content = custom;
                // The dialog is 800 wide for "ru-RU" and 600 otherwise; the height is fixed and
                // resizing is off.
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
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            // The icon is set in its own try, so a missing resource does not stop the dialog from
            // opening.
            try
            {
                _CustomizationWindow.Icon = System.Windows.Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            try
            {
                _CustomizationWindow.ShowInTaskbar = false;
                _CustomizationWindow.Owner = ProlinkWindowOwner.WindowOwner;
                // ShowDialog blocks until the window closes; the field is then cleared and the
                // copy's settings are applied through SetCustomizationSettings.
                _CustomizationWindow.ShowDialog();
                _CustomizationWindow = null;
                SetCustomizationSettings(custom);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// The SetCustomizationSettings
        /// </summary>
        /// <param name="custom">The custom<see cref="GaugeCustomization"/></param>
        public void SetCustomizationSettings(GaugeCustomization custom)
        {
            // Replaces the section key with a device and definition based form.
            section = Context.Device.DeviceName + Definition.Name;

            // Without CanGuageDisplay on the copy, nothing is copied; the copy is still closed and
            // this gauge redrawn.
            if (custom.NewSmartGaugeControl.CanGuageDisplay)
            {

                // The three names are handled in order, each guarded by its own setting flag, so
                // several can apply and a later accepted range replaces an earlier one.
                string[] itemsToUpdate = new[] {
                    "RbtnCustomRange" ,
                    "RbtnOutputRange" ,
                    "RbtnSensorLimits" };
                foreach (string item in itemsToUpdate)
                {
                    if (item == "RbtnCustomRange")
                    {
                        // A DefaultRange of "1" selects the custom range from the settings.
                        if (Gaugecontrolsettings.DefaultRange == "1")
                        {

                            double HighValue = Gaugecontrolsettings.CustomRangeHighValue;
                            double LoValue = Gaugecontrolsettings.CustomRangeLowValue;
                            // A low value within 0.09 of zero, but not zero, forces the range to
                            // -0.1..0.1 whatever the high value is: low 0.05 and high 50 give
                            // -0.1..0.1.
                            if ((Gaugecontrolsettings.CustomRangeLowValue <= 0.09 && Gaugecontrolsettings.CustomRangeLowValue > 0.0) ||
                                (Gaugecontrolsettings.CustomRangeLowValue >= - 0.09 && Gaugecontrolsettings.CustomRangeLowValue < 0.0))
                            {
                                HighValue = 0.1;
                            }
                            if ((Gaugecontrolsettings.CustomRangeLowValue <= 0.09 && Gaugecontrolsettings.CustomRangeLowValue > 0.0) ||
                                (Gaugecontrolsettings.CustomRangeLowValue >= -0.09 && Gaugecontrolsettings.CustomRangeLowValue < 0.0))
                            {
                                LoValue = -0.1;
                            }

                            // The minimum is set before the maximum, so a new range above the
                            // current maximum only partly takes hold, as shown in
                            // SetMaximumRangeValue.
                            SetMinimumRangeValue(LoValue.ToString());
                            SetMaximumRangeValue(HighValue.ToString());
                        }
                    }
                    else if (item == "RbtnOutputRange")
                    {
                        // The output range setting copies the scale the copy's gauge currently
                        // shows, which its own limit logic chose.
                        if (Gaugecontrolsettings.OutputRange == "1")
                        {
                            SetMinimumRangeValue(custom.NewSmartGaugeControl.Guage.MinValue.ToString());
                            SetMaximumRangeValue(custom.NewSmartGaugeControl.Guage.MaxValue.ToString());
                        }
                    }
                    else if (item == "RbtnSensorLimits" && Gaugecontrolsettings.SensorLimitRange == "1")
                    {
                        SetMinimumRangeValue(custom.NewSmartGaugeControl.Guage.MinValue.ToString());
                        SetMaximumRangeValue(custom.NewSmartGaugeControl.Guage.MaxValue.ToString());
                    }
                }

                // Same tick-to-division adjustment as in SetActiveVariable, here parsed with
                // Convert.ToInt32.
                Guage.MajorDivisionsCount = Convert.ToInt32(Gaugecontrolsettings.MajorTickMarks) - 1;
                Guage.MinorDivisionsCount = Convert.ToInt32(Gaugecontrolsettings.MinorTickMarks) + 1;
            }
            // Closing the copy removes its widget from the device.
            custom.NewSmartGaugeControl.Close();
            Guage.DrawScale();
            Guage.UpdateLayout();
        }

        /// <summary>
        /// The custom_WindowClose
        /// </summary>
        private void custom_WindowClose()
        {
            // Acts only while the dialog is open; after ShowDialog has returned the field is null
            // and this does nothing.
            if (_CustomizationWindow != null)
            {
                // Not applying closes the dialog; ShowDialog then returns and GaugeCustom_Click
                // still calls SetCustomizationSettings, which copies only when CanGuageDisplay is
                // set.
                if (!custom.NewSmartGaugeControl.CanApplySettings)
                {
                    _CustomizationWindow.Close();
                    _CustomizationWindow = null;
                    return;
                }
                else
                {
                    // Applies settings while the dialog stays open; GaugeCustom_Click applies them
                    // again once it closes.
                    SetCustomizationSettings(custom);
                }
            }
        }

        /// <summary>
        /// The Initialize
        /// </summary>
        public override void Initialize()
        {
            bool IsItemAddedtoSubscription = false;
            // SetActiveVariable must run first: it loads Gaugecontrolsettings and DataItem, which
            // SubscribeGroup's events and the code below use.
            SetActiveVariable(this.Definition.DataItem);
            SubscribeGroup(out IsItemAddedtoSubscription);
            // The one-off limit setup runs only when no subscription returned items; otherwise
            // limits are left to subscription events through UpdateMinMaxValues.
            if (!IsItemAddedtoSubscription && DataItem != null)
            {
                if (DataItem.Definition != null)
                {
                    // Same device type 7 handling as in SetSensorLimits.
                    if (((Core.Device)Context.Device).Identity.DeviceTypeCode == 7)
                    {
                        int pvVar = Context.Device.ReadValue<int>("PrimaryMAOVariableCode");
                        if ((pvVar == 0 && DataItem.Definition.Name == "MassFlowRate") || (pvVar == 3 && DataItem.Definition.Name == "Density") || (pvVar == 1 && DataItem.Definition.Name == "Temperature"))
                        {
                            EnumerationDefinition enumeration = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                            if (enumeration != null)
                            {
                                EnumItemDefinition match = enumeration.GetItemMatchingName(DataItem.Definition.Name);
                                if (match != null && match.Value != null)
                                {
                                    Context.Device.Write("ProcessVariableCode", match.Value);
                                }
                            }
                            SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit"));
                            SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit"));
                            SetMinimumVariable("ProcessVariableLowerSensorLimit", "SensorLimit");
                            SetMaximumVariable("ProcessVariableUpperSensorLimit", "SensorLimit");
                        }
                    }


                    // Both limit item names must be defined in the configuration.
                    if (((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(DataItem.Definition.SensorLowerLimit) != null && ((Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(DataItem.Definition.SensorUpperLimit) != null)
                    {
                        if (Context.Device.IsFeatureSetMatch("Not IsHart"))
                        {
                            SetMinimumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorLowerLimit));
                            SetMaximumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorUpperLimit));
                            SetMinimumVariable(DataItem.Definition.SensorLowerLimit, "SensorLimit");
                            SetMaximumVariable(DataItem.Definition.SensorUpperLimit, "SensorLimit");
                        }
                        else
                        {
                            // Unlike SetSensorLimits, this HART path writes ProcessVariableCode
                            // without waiting for the update flags.
                            EnumerationDefinition enumeration = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                            if (enumeration != null)
                            {
                                EnumItemDefinition match = enumeration.GetItemMatchingName(DataItem.Definition.Name);
                                if (match != null && match.Value != null)
                                {
                                    Context.Device.Write("ProcessVariableCode", match.Value);
                                }
                            }
                            SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit"));
                            SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit"));
                            SetMinimumVariable("ProcessVariableLowerSensorLimit", "SensorLimit");
                            SetMaximumVariable("ProcessVariableUpperSensorLimit", "SensorLimit");
                        }
                    }
                }
            }

            #region Custmozation Visible
            // "NoneOption" hides both the customize menu entry and the border's context menu.
            if (Definition.DataItem == "NoneOption")
            {
                this.GaugeCustomization.Visibility = Visibility.Collapsed;
                Border.ContextMenu.Visibility = Visibility.Collapsed;
            }
            else
            {

                this.GaugeCustomization.Visibility = Visibility.Visible;
                Border.ContextMenu.Visibility = Visibility.Visible;
            }
            #endregion 

            this.GaugeCustomization.Header = Context.ResourceProvider.GetString("GaugeCustomization");
            // PrimaryOutputRangeAvailable is always true for device type code 30, so its output
            // range is applied here directly, whatever the subscription outcome.
            if (((Core.Device)Context.Device).Identity.DeviceTypeCode == 30)
            {
                RetOutputRangeval = Gaugecontrolsettings.OutputRange;
                string outputrange = "1";
                if (RetOutputRangeval != null && (RetOutputRangeval == outputrange || RetOutputRangeval == ""))
                {
                    // Both results are kept because sensor limits are used only when both 4 mA and
                    // 20 mA values are rejected; an empty value counts as accepted, since it
                    // applies the custom range.
                    bool lowvalstatus = SetMinimumRangeValue(Context.Device.ReadValue<string>("PrimaryVariableAt4mA"));
                    bool highvalstatus = SetMaximumRangeValue(Context.Device.ReadValue<string>("PrimaryVariableAt20mA"));
                    if (!lowvalstatus && !highvalstatus)
                    {
                        SetSensorLimits();
                    }
                }
                else
                {
                    SetSensorLimits();
                }
            }
            // UpdateText runs after the gauge has its limits.
            this.DataContext = this;
            UpdateText();
        }

        /// <summary>
        ///  The Border_PreviewMouseLeftButtonDown
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="MouseButtonEventArgs"/></param>
        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left click opens the border's context menu, which holds the customize entry unless
            // "NoneOption" hid it.
            Border.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The Dispose
        /// </summary>
        /// <param name="disposable">The disposable<see cref="bool"/></param>
        protected override void Dispose(bool disposable)
        {
            // Managed resources are released only when called with true; the base cleanup always
            // runs.
            if (disposable)
            {
                if (_MinimumValueContainer != null)
                {
                    // Each container is detached before being disposed and cleared, so no late
                    // change event calls back into this control.
                    _MinimumValueContainer.ValueChanged -= new ValueChangedDelegate(_MinimumValueContainer_ValueChanged);
                    _MinimumValueContainer.Dispose();
                    _MinimumValueContainer = null;
                }
                if (_MaximumValueContainer != null)
                {
                    _MaximumValueContainer.ValueChanged -= new ValueChangedDelegate(_MaximumValueContainer_ValueChanged);
                    _MaximumValueContainer.Dispose();
                    _MaximumValueContainer = null;
                }
                if (_ItemResultCollection != null)
                {
                    // Clearing the cache also makes any later subscription event return early in
                    // UpdateSubscriptionValues.
                    _ItemResultCollection.Dispose();
                    _ItemResultCollection = null;
                }
                if (_UnitValueContainer != null)
                {
                    _UnitValueContainer.ValueChanged -= new ValueChangedDelegate(_UnitValueContainer_ValueChanged);
                    _UnitValueContainer.Dispose();
                    _UnitValueContainer = null;
                }
                // Subscriptions are detached but not disposed, and the list is then emptied.
                foreach (IDeviceDataSubscription subscription in _Subscriptions)
                {
                    subscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
                }
                _Subscriptions.Clear();
            }
            base.Dispose(disposable);
        }
        #endregion
        #region Delegates
        /// <summary>
        /// Defines the GuageValueChangedDelegate
        /// </summary>
        /// <param name="value">The value<see cref="object"/></param>
        private delegate void GuageValueChangedDelegate(object value);

        /// <summary>
        /// Defines the UpdateMinMaxValuesDelegate
        /// </summary>
        private delegate void UpdateMinMaxValuesDelegate();

        /// <summary>
        /// Defines the UpdateValueDelegate
        /// </summary>
        /// <param name="eventArgs">The eventArgs<see cref="SubscriptionEvent"/></param>
        private delegate void UpdateValueDelegate(SubscriptionEvent eventArgs);

        /// <summary>
        /// Defines the SetDefaultGaugeLimitDelegate
        /// </summary>
        private delegate void SetDefaultGaugeLimitDelegate();
        #endregion
    }
}
