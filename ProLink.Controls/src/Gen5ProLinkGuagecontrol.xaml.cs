/*
 * Shows one device data item on a WPF circular gauge and keeps the scale's lower and upper limits
 * in step with range values read from the device. SetActiveVariable binds the item, loads the
 * gauge settings and applies their custom range. Initialize then subscribes to three channel
 * groups. Subscription events pass through UpdateSubscriptionValues into UpdateMinMaxValues, which
 * picks an output range, sensor limits or the custom range. Limit items are watched through value
 * containers whose ValueChanged events run UpdateMinMaxValues again on the dispatcher thread. The
 * Value dependency property feeds ValueChanged, which widens the scale when a reading falls
 * outside it, and a modal customization dialog copies its chosen range back through
 * SetCustomizationSettings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.Controls
{
  /// <summary>
  /// Interaction logic for Gen5ProLinkGuageControl.xaml 
  /// </summary>
  public partial class Gen5ProLinkGuageControl : ProLinkDataControl
  {
    private readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
    private bool _CanGuageDisplay;
    public bool _CanApplySettings;
    /// <summary>
    /// Read on the customization dialog's own gauge in SetCustomizationSettings; when it is false,
    /// no range or tick counts are copied back to this gauge and only the redraw happens.
    /// </summary>
    public bool CanGuageDisplay
    {
      get
      {
        return _CanGuageDisplay;
      }
      set
      {
        _CanGuageDisplay = value;
      }
    }
    /// <summary>
    /// Read on the dialog's gauge when its WindowClose fires: false closes the window, and true
    /// applies the settings to this gauge without closing the window.
    /// </summary>
    public bool CanApplySettings
    {
      get
      {
        return _CanApplySettings;
      }
      set
      {
        _CanApplySettings = value;
      }
    }
    /// <summary>
    /// Settings key built in SetActiveVariable as "Gauge" + definition name + "-" + data item; for
    /// example, name "Flow" and item "Mass" give "GaugeFlow-Mass". SetCustomizationSettings later
    /// overwrites it with device name plus definition name.
    /// </summary>
    public string section = string.Empty;
    /// <summary>
    /// Loaded only in SetActiveVariable and read by every range method, so SetActiveVariable must
    /// run before them; SetDefaultGaugeLimit and UpdateMinMaxValues log any exception this raises.
    /// </summary>
    private GaugeSettings Gaugecontrolsettings;
    /// <summary>
    /// Copies of the OutputRange and SensorLimitRange setting strings. "1" or an empty string
    /// selects that kind of range, and a sensor setting of "0" selects the custom range.
    /// </summary>
    private string RetOutputRangeval;
    private string RetSensorRangeVal;
    #region PrimaryVariables
    public string PrimaryVaribleLowerLimit = string.Empty;
    public string PrimaryVaribleUpperLimit = string.Empty;
    #endregion
    #region SecondaryVariables
    public string SecondaryVaribleLowerLimit = string.Empty;
    public string SecondaryVaribleUpperLimit = string.Empty;
    #endregion
    #region FrequencyVariables
    public string FrequencyVaribleLowerLimit = string.Empty;
    public string FrequencyVaribleUpperLimit = string.Empty;
    #endregion


    ProLink.Core.ItemCollection itemstoReadCollection = new ProLink.Core.ItemCollection();
    /// <summary>
    /// Last known value for each subscribed item name. SubscribeGroup seeds it with empty entries,
    /// and each subscription event is compared against it to decide whether the limits must be
    /// recomputed.
    /// </summary>
    public ItemValueResultCollection _ItemResultCollection = new ItemValueResultCollection();

    /// <summary>
    /// Typed as object with a float default, and every change is routed through
    /// valueChangedCallback to ValueChanged.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(Gen5ProLinkGuageControl), new UIPropertyMetadata(0.0f, new PropertyChangedCallback(valueChangedCallback)));
    /// <summary>
    /// The limit properties hold floats that mirror Guage.MinValue and Guage.MaxValue; they have no
    /// change callback, so setting them alone does not move the scale and callers copy them to the
    /// gauge.
    /// </summary>
    public static readonly DependencyProperty MinumumValueProperty = DependencyProperty.Register("MinumumValue", typeof(float), typeof(Gen5ProLinkGuageControl), new UIPropertyMetadata(0.0f));
    public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(float), typeof(Gen5ProLinkGuageControl), new UIPropertyMetadata(100.00f));
    public Gen5ProLinkGuageControl()
    {
      InitializeComponent();
      // Removing the control from the visual tree runs Close, which also removes the device widget
      // from the device.
      this.Unloaded += new RoutedEventHandler(Gen5ProLinkGuageControl_Unloaded);
    }

    void Gen5ProLinkGuageControl_Unloaded(object sender, RoutedEventArgs e)
    {
      Close();
    }
    /// <summary>
    /// Copies DataItem from a gauge control that becomes the inner gauge's DataContext; when that
    /// control is this one, because of DataContext = this, the item is unchanged.
    /// </summary>
    private void Guage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      CircularGauge guage = sender as CircularGauge;
      if(guage != null)
      {
        var guageControl = guage.DataContext as Gen5ProLinkGuageControl;
        if(guageControl != null)
        {
          DataItem = guageControl.DataItem;
        }
      }
    }
    /// <summary>
    /// Binds the named process variable and configures the scale from stored settings. If
    /// SetDataItem finds no item, it returns before settings load, so later range calls have no
    /// settings to read.
    /// </summary>
    public void SetActiveVariable(string processVariable)
    {
      SetDataItem(processVariable);

      if (DataItem == null)
      {
        return;
      }

      try
      {
        // A value that does not convert to double is logged, and the gauge keeps its previous
        // reading.
        Guage.CurrentValue = Convert.ToDouble(DataItem.Value);
      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
      if (Definition != null)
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

      // Builds the key for this definition and loads its settings; SetDefaultGaugeLimit and the
      // tick counts below depend on them.
      section = "Gauge" + Definition.Name + "-" + Definition.DataItem;
      Gaugecontrolsettings = Context.Device.Settings.GetGuageSettings(section);
      // Settings store tick marks, but the gauge counts divisions. For example, 4 minor marks
      // between majors give 5 minor divisions, and 11 major marks give 10 major divisions.
      Guage.MinorDivisionsCount = Gaugecontrolsettings.MinorTickMarks + 1;
      Guage.MajorDivisionsCount = Gaugecontrolsettings.MajorTickMarks - 1;
      // Starts from the custom range; device-driven limits replace it later through
      // UpdateMinMaxValues.
      SetDefaultGaugeLimit();
      DataContext = this;
    }

    /// <summary>
    /// Detaches this control's widget from the device before the base close; it runs on Unloaded
    /// and, for the dialog's gauge, from SetCustomizationSettings.
    /// </summary>
    public override void Close()
    {
      Context.Device.RemoveControl(DeviceWidget);
      base.Close();
    }

    private IValueContainer _MinimumValueContainer;
    private IValueContainer _MaximumValueContainer;

    public bool SetMinimumRangeValue(string minvalue)
    {
      if (!string.IsNullOrWhiteSpace(minvalue))
      {
        // Example: with a maximum of 100, "100.000001" formats as "100.00000" like the maximum and
        // is rejected, while "20" moves the minimum to 20.
        if (Guage.MaxValue.ToString("0.00000") != Convert.ToDouble(minvalue).ToString("0.00000") && Guage.MaxValue > Convert.ToDouble(minvalue))
        {

          MinumumValue = float.Parse(minvalue);
          Guage.MinValue = MinumumValue;

          // Shifts CurrentValue slightly so that the value itself changes after the scale moves,
          // before the scale is redrawn.
          Guage.CurrentValue += 0.0001;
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
        // An empty limit string is treated as a request for the stored custom range.
        SetDefaultGaugeLimit();
        Guage.DrawScale();
        Guage.UpdateLayout();
        return true;
      }

    }
    /// <summary>
    /// Mirror of SetMinimumRangeValue: the new maximum must lie strictly above the current minimum
    /// and differ from it at 5 decimals, an empty string restores the custom range, and non-numeric
    /// text throws.
    /// </summary>
    public bool SetMaximumRangeValue(string maxvalue)
    {
      if (!string.IsNullOrWhiteSpace(maxvalue))
      {
        if (Guage.MinValue.ToString("0.00000") != Convert.ToDouble(maxvalue).ToString("0.00000") && Guage.MinValue < Convert.ToDouble(maxvalue))
        {
          MaximumValue = float.Parse(maxvalue);
          Guage.MaxValue = MaximumValue;

          Guage.CurrentValue += 0.0001;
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
    /// Opens the three channel groups and listens to each one. The out flag is true only if at
    /// least one group returned items, and each item gets an empty result entry so the first event
    /// fills it. Calling it again attaches the handler again and adds entries with the same names.
    /// </summary>
    public void SubscribeGroup(out bool IsItemAddedtoSubscription)
    {
      IsItemAddedtoSubscription = false;
      string[] subscriptionGroup = new string[] { "ChannelAssignment", "ChannelVariableAssignment", "ChannelOutputRange" };
      foreach (string KItem in subscriptionGroup)
      {
        subscription = Context.Device.GetOrCreateSubscription(KItem);
        if (subscription != null)
        {
          foreach (Item item in subscription.GetItems())
          {
            IsItemAddedtoSubscription = true;
            ItemValueResult itemResult = new ItemValueResult();
            itemResult.Name = item.Name;
            _ItemResultCollection.Add(itemResult);
          }
          // The handler is attached per group, and every group is kept in _subscriptions so
          // Dispose can detach them all; the subscription field ends up holding only the last
          // group.
          subscription.DeviceSubscriptionEvent += subscription_DeviceSubscriptionEvent;
          _subscriptions.Add(subscription);
        }
      }
    }
    /// <summary>
    /// Applies the stored custom low and high values as the scale limits without the ordering check
    /// that the range setters make. Off the UI thread it reruns itself synchronously on the
    /// dispatcher, and any failure, such as settings not yet loaded, is only logged.
    /// </summary>
    public void SetDefaultGaugeLimit()
    {
      try
      {
        if (this.Dispatcher.CheckAccess())
        {
          MinumumValue = float.Parse(Gaugecontrolsettings.CustomRangeLowValue.ToString());
          Guage.MinValue = MinumumValue;
          MaximumValue = float.Parse(Gaugecontrolsettings.CustomRangeHighValue.ToString());
          Guage.MaxValue = MaximumValue;

          Guage.CurrentValue += 0.0001;
          Guage.DrawScale();
        }
        else
        {
          // Invoke blocks the calling thread until the dispatcher has run the method.
          this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetDefaultGaugeLimitDelegate(SetDefaultGaugeLimit));
        }
      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
    }
    private delegate void SetDefaultGaugeLimitDelegate();
    /// <summary>
    /// Watches a device item as the lower limit. The first call for a name only swaps the value
    /// container and asks the device to refresh it; the value is applied later, when the change
    /// event runs UpdateMinMaxValues and this method is called again with the same name.
    /// </summary>
    private void SetMinimumVariable(string itemName, string limitsType)
    {
      if (string.IsNullOrWhiteSpace(itemName))
      {
        return;
      }

      // Under Modbus the low GSV volume flow sensor limit is ignored, so the current scale stays.
      if (itemName == "LowGSVVolumeFlowLimitOfSensor" && Context.Device.IsFeatureEnabled("IsModbus"))
      {
        return;
      }

      if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(itemName) == null)
      {
        return;
      }

      // This name is already watched, so its current value is applied. If the setter rejects it,
      // OutputLimit falls back to sensor limits and then to the custom range, while SensorLimit
      // falls back straight to the custom range.
      if (_MinimumValueContainer != null && _MinimumValueContainer.Name == itemName)
      {
        // A container without a value yet applies nothing and returns.
        if (_MinimumValueContainer.Value != null && !SetMinimumRangeValue(_MinimumValueContainer.Value.ToString()))
        {
          if (limitsType == "OutputLimit")
          {
            if (Context.Device.IsFeatureSetMatch("Not IsHart"))
            {
              if (!string.IsNullOrWhiteSpace(DataItem.Definition.SensorLowerLimit) && !string.IsNullOrWhiteSpace(DataItem.Definition.SensorUpperLimit))
              {
                // The minimum is checked against the current maximum, so moving from 0..100 to
                // 150..300 fails at the first call; the || then skips the maximum and falls back
                // to the custom range.
                if (!SetMinimumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorLowerLimit)) || !SetMaximumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorUpperLimit)))
                {
                  SetDefaultGaugeLimit();
                }
              }
              else
              {
                SetDefaultGaugeLimit();
              }
            }
            else if (Context.Device.IsFeatureSetMatch("IsHart"))
            {
              // Looks up the enumeration entry named like itemName and, if it has a value, writes
              // it to ProcessVariableCode before the process-variable sensor limits are read.
              EnumerationDefinition definition = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");

              if (definition != null)
              {
                EnumItemDefinition enumItemDefinition = definition.GetItemMatchingName(itemName);
                if (enumItemDefinition != null && enumItemDefinition.Value != null)
                  Context.Device.Write("ProcessVariableCode", enumItemDefinition.Value);
              }

              if (!SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit")) || !SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit")))
              {
                SetDefaultGaugeLimit();
              }
            }
          }
          else if (limitsType == "SensorLimit")
          {
            SetDefaultGaugeLimit();
          }
        }
        return;
      }
      // Detaches the old container before replacing it, so a previous limit item no longer
      // triggers recomputation.
      if (_MinimumValueContainer != null)
      {
        _MinimumValueContainer.ValueChanged -= _MinimumValueContainer_ValueChanged;
      }
      _MinimumValueContainer = Context.Device.GetOrCreateValueContainer(itemName);
      if (_MinimumValueContainer != null)
      {
        _MinimumValueContainer.ValueChanged += _MinimumValueContainer_ValueChanged;
        // Refreshing the item makes the device report its value, which raises ValueChanged and
        // leads back here through UpdateMinMaxValues.
        Context.Device.RefreshItems(itemName);
      }
    }
    /// <summary>
    /// Upper-limit mirror of SetMinimumVariable. Under Modbus it skips the high GSV limit, and when
    /// the item is already watched it tries SetMaximumRangeValue first, then uses the same
    /// fallbacks.
    /// </summary>
    private void SetMaximumVariable(string itemName, string limitsType)
    {
      if (string.IsNullOrWhiteSpace(itemName))
      {
        return;
      }

      if (itemName == "HighGSVVolumeFlowLimitOfSensor" && Context.Device.IsFeatureEnabled("IsModbus"))
      {
        return;
      }

      if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(itemName) == null)
      {
        return;
      }

      if (_MaximumValueContainer != null && _MaximumValueContainer.Name == itemName)
      {
        if (_MaximumValueContainer.Value != null && !SetMaximumRangeValue(_MaximumValueContainer.Value.ToString()))
        {
          if (limitsType == "OutputLimit")
          {
            if (Context.Device.IsFeatureSetMatch("Not IsHart"))
            {
              if (!string.IsNullOrWhiteSpace(DataItem.Definition.SensorLowerLimit) && !string.IsNullOrWhiteSpace(DataItem.Definition.SensorUpperLimit))
              {
                if (!SetMinimumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorLowerLimit)) || !SetMaximumRangeValue(Context.Device.ReadValue<string>(DataItem.Definition.SensorUpperLimit)))
                {
                  SetDefaultGaugeLimit();
                }
              }
              else
              {
                SetDefaultGaugeLimit();
              }
            }
            else if (Context.Device.IsFeatureSetMatch("IsHart"))
            {
              EnumerationDefinition definition = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");

              if (definition != null)
              {
                EnumItemDefinition enumItemDefinition = definition.GetItemMatchingName(itemName);
                if (enumItemDefinition != null && enumItemDefinition.Value != null)
                  Context.Device.Write("ProcessVariableCode", enumItemDefinition.Value);
              }

              if (!SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit")) || !SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit")))
              {
                SetDefaultGaugeLimit();
              }
            }
          }
          else if (limitsType == "SensorLimit")
          {
            SetDefaultGaugeLimit();
          }
        }
        return;
      }
      if (_MaximumValueContainer != null)
      {
        _MaximumValueContainer.ValueChanged -= _MaximumValueContainer_ValueChanged;
      }
      _MaximumValueContainer = Context.Device.GetOrCreateValueContainer(itemName);
      if (_MaximumValueContainer != null)
      {
        _MaximumValueContainer.ValueChanged += _MaximumValueContainer_ValueChanged;
        Context.Device.RefreshItems(itemName);
      }
    }
    /// <summary>
    /// A null value is ignored. Otherwise both limits are recomputed, because either one changing
    /// may change which range applies.
    /// </summary>
    void _MaximumValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
    {
      if (args.Value != null)
      {
        {
          // Runs synchronously on the UI thread, blocking the thread that raised the event until
          // the scale is updated.
          this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateMinMaxValuesDelegate(UpdateMinMaxValues));
        }
      }
    }

    void _MinimumValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
    {
      if (args.Value != null)
      {
        {
          this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateMinMaxValuesDelegate(UpdateMinMaxValues));
        }
      }
    }
    private delegate void UpdateMinMaxValuesDelegate();

    /// <summary>
    /// True when the device's PrimaryMAOVariableCode value, as text, equals the value of the
    /// PVEnumeration entry named like this data item. A missing container, missing entry or empty
    /// code gives false.
    /// </summary>
    private bool PrimaryOutputRangeAvailable()
    {
      EnumerationDefinition definition = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
      EnumItemDefinition enumItemDefinition = definition.GetItemMatchingName(DataItem.Definition.Name);

      var pvvariablecode = Context.Device.GetOrCreateValueContainer("PrimaryMAOVariableCode");
        

      if (pvvariablecode != null && enumItemDefinition != null)
      {
        if (pvvariablecode.Value != null && pvvariablecode.Value.ToString() == enumItemDefinition.Value)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// True when the secondary variable code maps to an enumeration entry named like this data
    /// item, output channel B or C is assigned type "3", and the 4 mA and 20 mA values are both
    /// present and unequal. For example, 4 mA "0" and 20 mA "0" give false.
    /// </summary>
    private bool SecondaryOutputRangeAvailable()
    {
      EnumItemDefinition enumItemDefinition = null;
      string pvName = string.Empty;
      EnumerationDefinition definition = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
      if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("SecondaryVariableCodeHART") != null)
      {
        // Readvalue returns null for an unknown tag or an empty value, so no entry is looked up
        // and the name comparison below fails.
        string scvvariablecode = Readvalue("SecondaryVariableCodeHART");
        if (!string.IsNullOrWhiteSpace(scvvariablecode))
        {
          enumItemDefinition = definition.GetItemMatchingValue(scvvariablecode);
        }
      }
      if (enumItemDefinition != null)
      {
        string chnAssignmentA = string.Empty;
        string chnAssignmentB = string.Empty;
        string varCode = "3";
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment") != null)
        {
          chnAssignmentA = Readvalue("OutputChannelBTypeAssignment");
        }
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment") == null)
        {
          chnAssignmentA = "";
        }
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment") != null)
        {
          chnAssignmentB = Readvalue("OutputChannelCTypeAssignment");
        }
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment") == null)
        {
          chnAssignmentB = "";
        }
        // Unless a channel carries this assignment code, pvName stays empty, which can't equal a
        // named data item.
        if (chnAssignmentA == varCode || chnAssignmentB == varCode)
        {
          pvName = enumItemDefinition.Name;
        }
        else
        {
          pvName = string.Empty;
        }
      }

      if (pvName == DataItem.Definition.Name)
      {
        string minValue = Readvalue("SecondaryVariableAt4mA");
        string maxValue = Readvalue("SecondaryVariableAt20mA");

        // Equal end points would give a scale with no span, so they count as no output range.
        if (!string.IsNullOrWhiteSpace(minValue) && !string.IsNullOrWhiteSpace(maxValue) && Convert.ToDouble(minValue) != Convert.ToDouble(maxValue))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Same test as SecondaryOutputRangeAvailable, using TertiaryMAOSource, assignment code "9" and
    /// the TertiaryMAOLRV and TertiaryMAOURV end points.
    /// </summary>
    private bool TertiaryOutputRangeAvailable()
    {
      EnumItemDefinition enumItemDefinition = null;
      string pvName = string.Empty;
      EnumerationDefinition definition = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
      if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("TertiaryMAOSource") != null)
      {
        string scvvariablecode = Readvalue("TertiaryMAOSource");
        if (!string.IsNullOrWhiteSpace(scvvariablecode))
        {
          enumItemDefinition = definition.GetItemMatchingValue(scvvariablecode);
        }
      }
      if (enumItemDefinition != null)
      {
        string chnAssignmentA = string.Empty;
        string chnAssignmentB = string.Empty;
        string varCode = "9";
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment") != null)
        {
          chnAssignmentA = Readvalue("OutputChannelBTypeAssignment");
        }
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment") == null)
        {
          chnAssignmentA = "";
        }
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment") != null)
        {
          chnAssignmentB = Readvalue("OutputChannelCTypeAssignment");
        }
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment") == null)
        {
          chnAssignmentB = "";
        }
        if (chnAssignmentA == varCode || chnAssignmentB == varCode)
        {
          pvName = enumItemDefinition.Name;
        }
        else
        {
          pvName = string.Empty;
        }
      }

      if (pvName == DataItem.Definition.Name)
      {
        string minValue = Readvalue("TertiaryMAOLRV");
        string maxValue = Readvalue("TertiaryMAOURV");

        if (!string.IsNullOrWhiteSpace(minValue) && !string.IsNullOrWhiteSpace(maxValue) && Convert.ToDouble(minValue) != Convert.ToDouble(maxValue))
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Returns the current value of a known device item as text, or null when the tag is unknown,
    /// no container exists or it has no value yet.
    /// </summary>
    public string Readvalue(string name)
    {
      if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(name) != null)
      {
        var value = Context.Device.GetOrCreateValueContainer(name);
        if (value != null)
        {
          if (value.Value != null)
          {
            return value.Value.ToString();
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Chooses the scale source: the first available of primary, secondary and tertiary output
    /// range, or else sensor limits. For the chosen output, an OutputRange setting of "1" or ""
    /// watches its 4 mA and 20 mA items, and any other value uses sensor limits. Off the UI thread
    /// it reruns itself on the dispatcher, and exceptions are logged.
    /// </summary>
    private void UpdateMinMaxValues()
    {
      try
      {
        if (this.Dispatcher.CheckAccess())
        {
          // The order matters: primary wins even if the secondary or tertiary output is also
          // mapped to this variable.
          if (PrimaryOutputRangeAvailable())
          {
            RetOutputRangeval = Gaugecontrolsettings.OutputRange;
            string range = "1";
            // Example: OutputRange "1" with the primary output mapped gives watched items
            // PrimaryVariableAt4mA and PrimaryVariableAt20mA; their first values arrive through
            // ValueChanged and are applied on the next pass.
            if (RetOutputRangeval == range || RetOutputRangeval == "")
            {
              {
                SetMinimumVariable("PrimaryVariableAt4mA", "OutputLimit");
                SetMaximumVariable("PrimaryVariableAt20mA", "OutputLimit");
              }
            }
            else
            {
              SetSensorLimits();
            }
          }
          else if (SecondaryOutputRangeAvailable())
          {
            RetOutputRangeval = Gaugecontrolsettings.OutputRange;
            string range = "1";
            if (RetOutputRangeval == range || RetOutputRangeval == "")
            {
              {
                SetMinimumVariable("SecondaryVariableAt4mA", "OutputLimit");
                SetMaximumVariable("SecondaryVariableAt20mA", "OutputLimit");
              }
            }
            else
            {
              SetSensorLimits();
            }
          }
          else if (TertiaryOutputRangeAvailable())
          {
            RetOutputRangeval = Gaugecontrolsettings.OutputRange;
            string range = "1";
            if (RetOutputRangeval == range || RetOutputRangeval == "")
            {
              {
                SetMinimumVariable("TertiaryMAOLRV", "OutputLimit");
                SetMaximumVariable("TertiaryMAOURV", "OutputLimit");
              }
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
          this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateMinMaxValuesDelegate(UpdateMinMaxValues));
        }
      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
    }

    /// <summary>
    /// Recomputes the limits only when an event brings a first value or a changed value for a
    /// subscribed item.
    /// </summary>
    private void UpdateSubscriptionValues(SubscriptionEvent eventArgs)
    {
      try
      {
        bool refreshValueRequired = false;
        foreach (ItemValueResult result in eventArgs.ItemValueResultCollection)
        {
          // The first value seen for an item is stored and marks the limits for refresh.
          if (_ItemResultCollection != null && _ItemResultCollection[result.Name].Value == null && eventArgs.ItemValueResultCollection != null)
          {
            refreshValueRequired = true;
            _ItemResultCollection[result.Name].Value = eventArgs.ItemValueResultCollection[result.Name].Value;
          }
          if (_ItemResultCollection == null)
          {
            break;
          }
          // Values are compared as text; the first changed item is stored and the loop stops, so
          // the remaining results of this event are left for later events.
          if (eventArgs.ItemValueResultCollection != null
                  && eventArgs.ItemValueResultCollection[result.Name].Value != null
                  && _ItemResultCollection[result.Name].Value.ToString() != eventArgs.ItemValueResultCollection[result.Name].Value.ToString())
          {
            refreshValueRequired = true;
            _ItemResultCollection[result.Name].Value = eventArgs.ItemValueResultCollection[result.Name].Value;
            break;
          }
        }
        if (refreshValueRequired)
        {
          UpdateMinMaxValues();
        }
      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
    }
    /// <summary>
    /// Sets the scale from sensor limits. Without HART it first tries fixed limit values from the
    /// item definitions and returns once both are found. Otherwise it watches the sensor-limit
    /// items, or uses the custom range when the setting is "0" or no other case applies.
    /// </summary>
    private void SetSensorLimits()
    {
      if (Context.Device.IsFeatureSetMatch("Not IsHart"))
      {
        // -1 marks a missing fixed value, so a fixed limit of exactly -1 is treated as missing.
        double lsval = GetFixedSensorLimitValue(DataItem.Definition.SensorLowerLimit);
        double hsval = GetFixedSensorLimitValue(DataItem.Definition.SensorUpperLimit);

        RetSensorRangeVal = Gaugecontrolsettings.SensorLimitRange;
        string default_range = "0";
        string range = "1";
        // A SensorLimitRange of "0" means the custom range.
        if (RetSensorRangeVal == default_range)
        {
          {
            SetDefaultGaugeLimit();
          }
        }
        else if (RetSensorRangeVal == range || RetSensorRangeVal == "" || !PrimaryOutputRangeAvailable() || !SecondaryOutputRangeAvailable())
        {
          // The condition before this passes unless both primary and secondary output ranges are
          // available; both fixed values must be found for them to be applied.
          if (lsval != -1 && hsval != -1)
          {
            {
              SetMinimumRangeValue(lsval.ToString());
              SetMaximumRangeValue(hsval.ToString());
              return;
            }
          }
        }
      }

      // Both sensor-limit item names are required; without them nothing here changes the scale.
      if (!string.IsNullOrWhiteSpace(DataItem.Definition.SensorLowerLimit) && !string.IsNullOrWhiteSpace(DataItem.Definition.SensorUpperLimit))
      {
        RetSensorRangeVal = Gaugecontrolsettings.SensorLimitRange;
        string default_range = "0";
        string range = "1";
        if (RetSensorRangeVal == default_range)
        {
          {
            SetDefaultGaugeLimit();
          }
        }
        else if (RetSensorRangeVal == range || RetSensorRangeVal == "" || !PrimaryOutputRangeAvailable() || !SecondaryOutputRangeAvailable())
        {
          {
            // Without HART, the definition's own limit items are watched. With HART, the
            // process-variable code is written first and the generic process-variable sensor
            // limits are watched.
            if (Context.Device.IsFeatureSetMatch("Not IsHart"))
            {
              SetMinimumVariable(DataItem.Definition.SensorLowerLimit, "SensorLimit");
              SetMaximumVariable(DataItem.Definition.SensorUpperLimit, "SensorLimit");
            }
            else
            {
              EnumerationDefinition definition = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");

              if (definition != null)
              {
                EnumItemDefinition enumItemDefinition = definition.GetItemMatchingName(DataItem.Definition.Name);
                if (enumItemDefinition != null && enumItemDefinition.Value != null)
                  Context.Device.Write("ProcessVariableCode", enumItemDefinition.Value);
              }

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
    }

    /// <summary>
    /// Returns the definition's fixed value for an item as a double, or -1 when the name is empty,
    /// the tag is unknown or it has no fixed value.
    /// </summary>
    private double GetFixedSensorLimitValue(string dataItem)
    {
      double limit = -1;
      if (string.IsNullOrWhiteSpace(dataItem))
      {
        return limit;
      }

      NDDADataItemDefinition defintion = ((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(dataItem);
      if (defintion != null && !string.IsNullOrWhiteSpace(defintion.FixedValue))
      {
        // If parsing fails, TryParse sets limit to 0, so an unreadable fixed value yields 0, not
        // -1.
        double.TryParse(defintion.FixedValue, out limit);
      }
      return limit;
    }

    void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
    {
      // Subscription events can arrive off the UI thread, so they are handled synchronously on the
      // dispatcher.
      this.Dispatcher.Invoke(new UpdateValueDelegate(UpdateSubscriptionValues), eventArgs);
    }

    private delegate void UpdateValueDelegate(SubscriptionEvent eventArgs);
    private IDeviceDataSubscription subscription;
    private readonly List<IDeviceDataSubscription> _subscriptions = new List<IDeviceDataSubscription>();
    /// <summary>
    /// Shows a new reading and widens the scale when the reading falls outside it. The scale never
    /// narrows here. If conversion fails, newVal stays 0 and the exception is logged, but the scale
    /// is still redrawn.
    /// </summary>
    public void ValueChanged(object newValue)
    {
      float newVal = 0f;
      try
      {
        newVal = Convert.ToSingle(newValue);
        if(this.Dispatcher.CheckAccess())
        {
          Guage.CurrentValue = newVal;
          // Below the minimum, the scale floor is rounded down: a reading of -2.5 gives
          // MinumumValue -2.5 and Guage.MinValue -3.
          if (newVal < MinumumValue)
          {
            MinumumValue = newVal;
            Guage.MinValue = Math.Floor(MinumumValue);
          }
          // Above the maximum, the scale top is rounded up: with 0..100, a reading of 123.4 gives
          // MaximumValue 123.4 and Guage.MaxValue 124.
          if (newVal > Guage.MaxValue)
          {
            MaximumValue = newVal;
            Guage.MaxValue = Math.Ceiling(MaximumValue);
            Guage.UpdateLayout();
          }
          // A zero reading is shifted to 0.00001, so the check after the catch no longer matches
          // it.
          if (newVal == 0)
          {
            Guage.CurrentValue += 0.00001;
          }
        }
        else
        {
          // Reruns synchronously on the UI thread with the original object, so the conversion is
          // done again there.
          this.Dispatcher.Invoke(DispatcherPriority.Normal, new GuageValueChangedDelegate(ValueChanged), newValue);
        }
      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
      // A call from another thread stops here: its repeat on the dispatcher has already run these steps.
      if (!this.Dispatcher.CheckAccess())
      {
        return;
      }
      // After the assignment above, CurrentValue normally equals the reading, so it is shifted by
      // 0.00001 before the redraw.
      if (newVal == Guage.CurrentValue)
      {
        Guage.CurrentValue += 0.00001;
      }
      Guage.DrawScale();
      Guage.UpdateLayout();
    }

    private delegate void GuageValueChangedDelegate(object value);

    /// <summary>
    /// The dependency property system calls this on a Value change; any other DependencyObject type
    /// is ignored.
    /// </summary>
    private static void valueChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      Gen5ProLinkGuageControl me = sender as Gen5ProLinkGuageControl;
      if (me != null)
      {
        me.ValueChanged(e.NewValue);
      }
    }

    /// <summary>
    /// Accepts any object that Convert.ToSingle can turn into a float; other values are logged by
    /// ValueChanged.
    /// </summary>
    public object Value
    {
        get
        {
            return GetValue(ValueProperty);
        }
        set 
        {
            SetValue(ValueProperty, value);
        }
    }

    /// <summary>
    /// Float mirror of the scale minimum. Writing it does not move Guage.MinValue, so code that
    /// sets it copies it to the gauge.
    /// </summary>
    public float MinumumValue
    {
      get
      {
        return (float)GetValue(MinumumValueProperty);
      }
      set
      {
        SetValue(MinumumValueProperty, value);
      }
    }

    public float MaximumValue
    {
      get
      {
        return (float)GetValue(MaximumValueProperty);
      }
      set
      {
        SetValue(MaximumValueProperty, value);
      }
    }
    /// <summary>
    /// A new window and dialog are created on each click and kept so custom_WindowClose can reach
    /// them.
    /// </summary>
    private Window _CustomizationWindow;
    Gen5GaugeCustomization custom;
    /// <summary>
    /// Opens the customization dialog modally around its own gauge control, which shares this
    /// control's context, widget and definition. The three try blocks are separate, so a failure to
    /// load the icon still lets the dialog open. After the dialog closes, its settings are applied
    /// here.
    /// </summary>
    private void GaugeCustom_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        _CustomizationWindow = new Window();
        custom = new Gen5GaugeCustomization();
        custom.WindowClose += new Gen5GaugeCustomizeWindowClose(custom_WindowClose);
        // Context, widget and definition are set before Initialize, and DataItem after it, so the
        // dialog's gauge starts from this gauge's item.
        custom.NewSmartGaugeControl.Context = Context;
        custom.NewSmartGaugeControl.DeviceWidget = DeviceWidget;
        custom.NewSmartGaugeControl.Definition = Definition;
        custom.Initialize();
        custom.NewSmartGaugeControl.DataItem = DataItem;
        _CustomizationWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        _CustomizationWindow.Title = Context.ResourceProvider.GetString("GaugeCustomization");
        // Loads the same settings key on the dialog's gauge and hides its customization menu item,
        // so no nested dialog can open from it.
        custom.NewSmartGaugeControl.SetActiveVariable(Definition.DataItem);
        custom.NewSmartGaugeControl.Gen5GaugeCustomization.Visibility = Visibility.Hidden;
        custom.SetGaugeOptions();
        _CustomizationWindow.Content = custom;

        // The dialog is 800 wide for Russian and 600 wide for every other language, and 295 high
        // either way.
        if (ProLinkSettings.Language != "ru-RU")
        {
          _CustomizationWindow.Width = 600;
        }
        else
        {
          _CustomizationWindow.Width = 800;
        }

        _CustomizationWindow.Height = 295;
        _CustomizationWindow.ResizeMode = System.Windows.ResizeMode.NoResize;

      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
      try
      {

        _CustomizationWindow.Icon = System.Windows.Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;

      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
      try
      {

        _CustomizationWindow.ShowInTaskbar = false;
        _CustomizationWindow.Owner = ProlinkWindowOwner.WindowOwner;
        // ShowDialog blocks until the window closes; only then are the settings applied again.
        _CustomizationWindow.ShowDialog();
        SetCustomizationSettings(custom);
      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
    }
    /// <summary>
    /// Copies the dialog's result to this gauge when the dialog's gauge allows display. With the
    /// range flags set to "1", the custom range comes from the stored settings, and output or
    /// sensor limits come from the dialog gauge's scale; a later kind in the array overrides an
    /// earlier one. It can run twice for one dialog: once from custom_WindowClose and once after
    /// ShowDialog returns.
    /// </summary>
    public void SetCustomizationSettings(Gen5GaugeCustomization custom)
    {
      // The key built here is not used to reload settings in this method.
      section = Context.Device.DeviceName + Definition.Name;

      if (custom.NewSmartGaugeControl.CanGuageDisplay)
      {
        string[] gaugetypes = new string[] { "rbtnCustomRange", "rbtnOutputRange", "rbtnSensorLimits" };
        foreach (string KItem in gaugetypes)
        {
          if (KItem == "rbtnCustomRange")
          {
            if (Gaugecontrolsettings.DefaultRange == "1")
            {
              SetMinimumRangeValue(Gaugecontrolsettings.CustomRangeLowValue.ToString());
              SetMaximumRangeValue(Gaugecontrolsettings.CustomRangeHighValue.ToString());
            }
          }
          if (KItem == "rbtnOutputRange")
          {
            if (Gaugecontrolsettings.OutputRange == "1")
            {
              SetMinimumRangeValue(custom.NewSmartGaugeControl.Guage.MinValue.ToString());
              SetMaximumRangeValue(custom.NewSmartGaugeControl.Guage.MaxValue.ToString());
            }
          }
          if (KItem == "rbtnSensorLimits")
          {
            if (Gaugecontrolsettings.SensorLimitRange == "1")
            {
              SetMinimumRangeValue(custom.NewSmartGaugeControl.Guage.MinValue.ToString());
              SetMaximumRangeValue(custom.NewSmartGaugeControl.Guage.MaxValue.ToString());
            }
          }
        }
        // Same conversion as in SetActiveVariable: major marks minus one and minor marks plus one
        // give division counts.
        Guage.MajorDivisionsCount = Convert.ToInt32(Gaugecontrolsettings.MajorTickMarks) - 1;
        Guage.MinorDivisionsCount = Convert.ToInt32(Gaugecontrolsettings.MinorTickMarks) + 1;
      }

      // Closing the dialog's gauge detaches its widget from the device before this gauge is
      // redrawn.
      custom.NewSmartGaugeControl.Close();

      Guage.DrawScale();
      Guage.UpdateLayout();
    }

    /// <summary>
    /// Reacts to the dialog's close request: with CanApplySettings false the window closes, and
    /// otherwise the settings are applied while it stays open.
    /// </summary>
    private void custom_WindowClose()
    {
      if (_CustomizationWindow != null)
      {
        if (!custom.NewSmartGaugeControl.CanApplySettings)
        {
          _CustomizationWindow.Close();
        }
        else
        {
          SetCustomizationSettings(custom);
        }
      }
    }

    /// <summary>
    /// Must run after Context and Definition are set. SetActiveVariable loads settings before
    /// subscribing, because subscription events lead to range code that reads them.
    /// </summary>
    public override void Initialize()
    {
      bool isItemAddedtoSubscription = false;
      SetActiveVariable(Definition.DataItem);
      SubscribeGroup(out isItemAddedtoSubscription);
      // When no group returned items, no subscription event will set the limits, so the sensor
      // limits are applied now and their items are watched for later changes.
      if (!isItemAddedtoSubscription && DataItem != null && DataItem.Definition != null)
      {
        // Both sensor-limit tags must exist in the device configuration, or the scale keeps its
        // custom range.
        if (((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(DataItem.Definition.SensorLowerLimit) != null && ((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(DataItem.Definition.SensorUpperLimit) != null)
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
            EnumerationDefinition definition = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");

            if (definition != null)
            {
              EnumItemDefinition enumItemDefinition = definition.GetItemMatchingName(DataItem.Definition.Name);
              if (enumItemDefinition != null && enumItemDefinition.Value != null)
                Context.Device.Write("ProcessVariableCode", enumItemDefinition.Value);
            }

            SetMinimumRangeValue(Context.Device.ReadValue<string>("ProcessVariableLowerSensorLimit"));
            SetMaximumRangeValue(Context.Device.ReadValue<string>("ProcessVariableUpperSensorLimit"));
            SetMinimumVariable("ProcessVariableLowerSensorLimit", "SensorLimit");
            SetMaximumVariable("ProcessVariableUpperSensorLimit", "SensorLimit");
          }
        }
      }

      // "NoneOption" hides the customization entry and the context menu, so that gauge can't be
      // customized.
      if (Definition.DataItem == "NoneOption")
      {
        Gen5GaugeCustomization.Visibility = Visibility.Hidden;
        Border.ContextMenu.Visibility = Visibility.Hidden;
      }
      else
      {
        Gen5GaugeCustomization.Visibility = Visibility.Visible;
        Border.ContextMenu.Visibility = Visibility.Visible;
      }
      Gen5GaugeCustomization.Header = Context.ResourceProvider.GetString("GaugeCustomization");
      DataContext = this;
      UpdateText();
    }

    /// <summary>
    /// A left click opens the context menu. During a file transfer, the menu and the customization
    /// entry are hidden instead.
    /// </summary>
    private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
        {
            Gen5GaugeCustomization.Visibility = Visibility.Hidden;
            Border.ContextMenu.Visibility = Visibility.Hidden;
            return;
        }

        Border.ContextMenu.Visibility = Visibility.Visible;
        Border.ContextMenu.IsOpen = true;
    }

    /// <summary>
    /// Releases the result collections, containers and subscriptions only when disposing from code.
    /// </summary>
    protected override void Dispose(bool disposable)
    {
      if (disposable)
      {
        if (_ItemResultCollection != null)
        {
          _ItemResultCollection.Dispose();
          _ItemResultCollection = null;
        }
        if (itemstoReadCollection != null)
        {
          itemstoReadCollection.Clear();
          itemstoReadCollection = null;
        }

        // Handlers are detached before the containers are disposed, so no late change event
        // reaches this control.
        if (_MaximumValueContainer != null)
        {
          _MaximumValueContainer.ValueChanged -= _MaximumValueContainer_ValueChanged;
        }
        if (_MinimumValueContainer != null)
        {
          _MinimumValueContainer.ValueChanged -= _MinimumValueContainer_ValueChanged;
        }
        if (_MaximumValueContainer != null)
        {
          _MaximumValueContainer.Dispose();
          _MaximumValueContainer = null;
        }
        if (_MinimumValueContainer != null)
        {
          _MinimumValueContainer.Dispose();
          _MinimumValueContainer = null;
        }
        // The subscription field also appears in _subscriptions, so its handler is detached again
        // in the loop below.
        if (subscription != null)
        {
          subscription.DeviceSubscriptionEvent -= subscription_DeviceSubscriptionEvent;
        }
        foreach (IDeviceDataSubscription groupSubscription in _subscriptions)
        {
          groupSubscription.DeviceSubscriptionEvent -= subscription_DeviceSubscriptionEvent;
        }
        _subscriptions.Clear();
      }
      base.Dispose(disposable);
    }
  }
}
