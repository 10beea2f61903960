/*
 * Drives the visibility and enabled state of a density device's pressure compensation settings in
 * a device widget. Framework callbacks for subscribe, read, device-value and user-value changes
 * decide which items, groups and layouts are shown. Whether the pressure source block appears
 * depends on the device type code, the EnableCoriolisPressureComp item and, for one AS880 type,
 * the CEQNumber. The pressure source value (fixed, external, or "2"/"3") then picks which items
 * appear and which of four polling-slot layouts is shown. The pressure unit and pressure offset
 * items lock each other: whichever is hot disables the other.
 */
using System;
using System.Linq;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
  internal class ExternalCompensationConfiguration : WidgetMediatorBase
  {

    /// <summary>
    /// Used two ways: as a data item definition whose absence switches off all pressure source
    /// handling in EnableDisableGroup, and as a widget item whose device value turns the pressure
    /// source block on.
    /// </summary>
    private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
    /// <summary>
    /// Layout names for polling slots 0 to 3, in order. Slot n shows layout n+1, and every path
    /// that hides the polling UI hides all four.
    /// </summary>
    private const string ExternalPolling1Group = "PressureExternalPolling1";
    private const string ExternalPolling2Group = "PressureExternalPolling2";
    private const string ExternalPolling3Group = "PressureExternalPolling3";
    private const string ExternalPolling4Group = "PressureExternalPolling4";
    public ExternalCompensationConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
      : base(name, dataConfiguration, widgetDefinition)
    {

    }

    public override void InitializeSubscription()
    {
      base.InitializeSubscription();
    }

    public override void BeforeReadItems(ItemCollection itemsToReadCollection)
    {
      base.BeforeReadItems(itemsToReadCollection);

      // Runs only for the listed AS840, AS860 and AS880 device type codes. For any other device,
      // reading items leaves the RecommendedValues group as it was.
      if (Device.Identity.DeviceTypeCode == (byte)AS840_DeviceTypes.PIC_DEVICE ||
        Device.Identity.DeviceTypeCode == (byte)AS860_DeviceTypes.PIC_DEVICE ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.PIC_DEVICE ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.Trim_DE_Density_PIC_DeviceCode ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.Trim_SIGNALPROCESSORM_PIC_DeviceCode ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.VTrim_MultiphaseMeter_PIC_DeviceCode ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.VTrim_WetGasMeter_PIC_DeviceCode ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.VTrim_WaterInOilMeter_PIC_DeviceCode)
      {
        // By default, do not show all "Recommended Values" fields, so hide Recommended Values block(except External Pressure Source)
        var item = _DeviceWidget.GetItem("SensorFailed");  //using sensor failed just to verify that sensor has been configured.
        if (item != null && item.Value != null)
        {
          // A SensorFailed value of 0 shows the group. Any other number hides it. A missing item
          // or null value leaves it unchanged.
          if (Convert.ToInt16(item.Value) == 0)
            _DeviceWidget.ShowGroup("RecommendedValues");
          else
            _DeviceWidget.HideGroup("RecommendedValues");
        }
      }
    }

    public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
    {
      base.AfterSubscribe(sender, eventArgs);

      // Repeats the BeforeReadItems check, so the RecommendedValues group is correct right after
      // subscribing, before any read has finished.
      if (Device.Identity.DeviceTypeCode == (byte)AS840_DeviceTypes.PIC_DEVICE ||
        Device.Identity.DeviceTypeCode == (byte)AS860_DeviceTypes.PIC_DEVICE ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.PIC_DEVICE ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.Trim_DE_Density_PIC_DeviceCode ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.Trim_SIGNALPROCESSORM_PIC_DeviceCode ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.VTrim_MultiphaseMeter_PIC_DeviceCode ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.VTrim_WetGasMeter_PIC_DeviceCode ||
        Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.VTrim_WaterInOilMeter_PIC_DeviceCode)
      {
        // By default, do not show all "Recommended Values" fields, so hide Recommended Values block (except External Pressure Source)
        var item = _DeviceWidget.GetItem("SensorFailed");  //using sensor failed just to verify that sensor has been configured.
        if (item != null && item.Value != null)
        {
          if (Convert.ToInt16(item.Value) == 0)
            _DeviceWidget.ShowGroup("RecommendedValues");
          else
            _DeviceWidget.HideGroup("RecommendedValues");
        }
      }
    }

    public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
    {
      base.AfterReadItems(source, eventArgs);

      // HFP PIC devices skip the EnableCoriolisPressureComp gate and always get the source and
      // slot logic. Every other device goes through EnableDisableGroup, which may hide the whole
      // block. Offset/unit locking runs for all devices.
      if (Device.Identity.DeviceTypeCode == (byte)HFP_DeviceTypes.PIC_DEVICE)
      {
        EnableDisable_PressureSource();
        EnableDisable_PollingSlotGroup();
      }
      else
      {
        EnableDisableGroup();
      }

      EnableDisableOffset();
    }

    private void EnableDisableOffset()
    {
      // Each of the two items disables the other while it is hot. If neither is hot, both are
      // enabled. If both are hot, both end up disabled.
      var offsetItem = _DeviceWidget.GetItem("DEN_PressureOffset");

      if (offsetItem != null && offsetItem.IsHot)
        _DeviceWidget.DisableItem("PressureUnitCode");
      else
        _DeviceWidget.EnableItem("PressureUnitCode");

      var pressureUnitItem = _DeviceWidget.GetItem("PressureUnitCode");
      if (pressureUnitItem != null && pressureUnitItem.IsHot)
        _DeviceWidget.DisableItem("DEN_PressureOffset");
      else
        _DeviceWidget.EnableItem("DEN_PressureOffset");
    }
    /// <summary>
    /// Ability to set "Fixed Value" Pressure Source
    /// Implementation of EnableCoriolisPressureComp: 
    /// If this is present, the "Pressure Source" group is shown only when the feature is enabled;
    /// on an AS 880 with TRIM DENSITY it is shown only when the feature is enabled
    /// and the CEQ number is 0xA073.
    /// </summary>
    private void EnableDisableGroup()
    {
      // If the device has no EnableCoriolisPressureComp definition, nothing here changes, and
      // earlier visibility stays in place.
      if (Device.GetDataItemDefinition(EnableCoriolisPressureComp) == null)
        return;

      int fwRevision = Device.ReadValue<int>("CEQNumber");
      // A missing item gives a null device value, and Convert.ToBoolean(null) returns false, so
      // the feature counts as disabled.
      bool coriolisPressureCompEnabled = Convert.ToBoolean((_DeviceWidget.GetItem(EnableCoriolisPressureComp))?.DeviceValue);

      // Because && binds tighter than ||, this reads as (not enabled and not Trim_DE_Density) or
      // (Trim_DE_Density and not (revision equals 0xA073 and enabled)). Example: a Trim_DE_Density
      // device with the feature enabled but a different revision hides the block. A different
      // device with the feature enabled shows it. The ToUInt16 conversion runs only for
      // Trim_DE_Density, and it throws OverflowException for a value outside 0 to 65535.
      if (!coriolisPressureCompEnabled &&
          !(Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.Trim_DE_Density_DeviceCode) ||
         (Device.Identity.DeviceTypeCode == (byte)AS880_DeviceTypes.Trim_DE_Density_DeviceCode && !(Convert.ToUInt16(fwRevision) == 0xA073 && coriolisPressureCompEnabled)))
      {
        _DeviceWidget.HideItem("PressureSource");
        _DeviceWidget.HideItem("External_PressureInput");
        _DeviceWidget.HideItem("PressurePollingSlot");        
        _DeviceWidget.HideGroup("PressureSource");
        _DeviceWidget.HideGroup("PressureSourcegroup");
        _DeviceWidget.HideLayout(ExternalPolling1Group);
        _DeviceWidget.HideLayout(ExternalPolling2Group);
        _DeviceWidget.HideLayout(ExternalPolling3Group);
        _DeviceWidget.HideLayout(ExternalPolling4Group);

        // Only the property-grid widget keeps the unit and offset visible when the pressure source
        // block is hidden. Every other widget hides them too.
        if (_DeviceWidget.Name == "ExternalCompensationConfigurationPropertyGridWidget")
        {
          _DeviceWidget.ShowItem("PressureUnitCode");
          _DeviceWidget.ShowItem("DEN_PressureOffset");
        }
        else
        {
          _DeviceWidget.HideItem("PressureUnitCode");
          _DeviceWidget.HideItem("DEN_PressureOffset");
        }

      }
      else
      {
        _DeviceWidget.ShowGroup("PressureSource");
        _DeviceWidget.ShowGroup("PressureSourcegroup");
        // Source handling runs first so that a newly chosen default slot is in place before the
        // slot layouts are picked.
        EnableDisable_PressureSource();
        EnableDisable_PollingSlotGroup();
      }

    }

    public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      base.UserValueChanged(sender, eventArgs);

      // Changing the source re-runs the full source logic, which refreshes the slot layouts
      // itself. Changing only the slot just swaps the layouts.
      switch (eventArgs.Item.Name)
      {
        case "PressureSource":
          EnableDisable_PressureSource();
          break;

        case "PressurePollingSlot":
          EnableDisable_PollingSlotGroup();
          break;
      }

      // Same mutual lock as EnableDisableOffset, applied right away on the edited item so the
      // other one reacts without waiting for a read.
      if (eventArgs.Item.Name == "PressureUnitCode")
      {
        if (eventArgs.Item.IsHot)
          _DeviceWidget.DisableItem("DEN_PressureOffset");
        else
          _DeviceWidget.EnableItem("DEN_PressureOffset");
      }

      if (eventArgs.Item.Name == "DEN_PressureOffset")
      {
        if (eventArgs.Item.IsHot)
          _DeviceWidget.DisableItem("PressureUnitCode");
        else
          _DeviceWidget.EnableItem("PressureUnitCode");
      }

    }
    public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      base.DeviceValueChanged(sender, eventArgs);
      // The slot layouts are set first from the current slot. For source "1",
      // EnableDisable_PressureSource may change the slot and then refresh the layouts again.
      if (eventArgs.Item.Name == "PressureSource")
      {
        EnableDisable_PollingSlotGroup();
        EnableDisable_PressureSource();
      }
    }

    private void EnableDisable_PressureSource()
    {
      var pressuresourceitem = _DeviceWidget.GetItem("PressureSource");
      if (pressuresourceitem.Value != null)
      {
        var value = pressuresourceitem.Value.ToString();
        // Only "0", "1", "2" and "3" are handled. Any other source value leaves every item and
        // layout as it is.
        switch (value)
        {
          // Fixed value hart device
          case "0":
            // Fixed Value source
            _DeviceWidget.ShowItem("PressureSource");
            _DeviceWidget.ShowItem("External_PressureInput");
            _DeviceWidget.ShowItem("DEN_PressureOffset");            
            _DeviceWidget.HideItem("PressurePollingSlot");
            _DeviceWidget.ShowItem("PressureUnitCode");
            _DeviceWidget.ShowLayout("PressureSource");
            _DeviceWidget.HideLayout(ExternalPolling1Group);
            _DeviceWidget.HideLayout(ExternalPolling2Group);
            _DeviceWidget.HideLayout(ExternalPolling3Group);
            _DeviceWidget.HideLayout(ExternalPolling4Group);
            // A slot of -1 means no slot. Case "1" treats -1 the same as null when choosing a
            // default.
            _DeviceWidget.SetValue("PressurePollingSlot", -1);
            break;
          // External Input
          case "1":
            _DeviceWidget.ShowItem("PressureSource");
            _DeviceWidget.ShowItem("PressureUnitCode");
            _DeviceWidget.ShowLayout("PressureSource");
            //External_PressureInput and PressureOffset should be exclusive according to FS
            _DeviceWidget.ShowItem("DEN_PressureOffset");
            _DeviceWidget.HideItem("External_PressureInput");
            _DeviceWidget.ShowItem("PressurePollingSlot");

            // Set the default value for PressurePollingSlot
            if (pressuresourceitem.IsHot)
            {
              var pollingslotItem = _DeviceWidget.GetItem("PressurePollingSlot");
              if (null == pollingslotItem.Value || Convert.ToInt16(pollingslotItem.Value) == -1)
              {
                int firstAvailableSlot = GetAvailableDefaultSlot();
                _DeviceWidget.SetValue("PressurePollingSlot", firstAvailableSlot);
                if (firstAvailableSlot != -1)
                  _DeviceWidget.SetHotItem("PressurePollingSlot");
                else
                {
                  // If no available, set the default combox  value to "0" and make it hot.
                  _DeviceWidget.SetValue("PressurePollingSlot", 0); //Set it to be 0 as the default value
                  _DeviceWidget.SetHotItem("PressurePollingSlot");
                }
              }
            }
            
            // Modifed for HART device with DEN FW 2.8 and higher: Compensation Configuration
            // If PressureSource = External, ExternalPressureInput has previously been configured as 
            // External_PressurePV, External_PressureSV, External_PressureTV, External_PressureQV and 
            // saved to the device, then the pollingslot should be determined by corresponding slot. 
            // Note: When doing "Load From Device", the Pressure source is the latest one read from device,
            // not from the deffer, so I didn't modify this part.
            if (!pressuresourceitem.IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
            {
              var firstAvailableSlot = GetPressureAvaialableSlot();
              if (firstAvailableSlot != -1)
                _DeviceWidget.SetValue("PressurePollingSlot", firstAvailableSlot);
            }

            // Refreshes the layouts after any change to the slot value above.
            EnableDisable_PollingSlotGroup();
            break;
          case "2":
          case "3":
            _DeviceWidget.ShowItem("PressureSource");
            _DeviceWidget.HideItem("External_PressureInput");
            _DeviceWidget.HideItem("PressurePollingSlot");
            _DeviceWidget.HideLayout(ExternalPolling1Group);
            _DeviceWidget.HideLayout(ExternalPolling2Group);
            _DeviceWidget.HideLayout(ExternalPolling3Group);
            _DeviceWidget.HideLayout(ExternalPolling4Group);
            _DeviceWidget.SetValue("PressurePollingSlot", -1);
            break;
        }
      }
    }

    /// <summary>
    /// If PressureSource = External, ExternalPressureInput has previously been configured as 
    /// External_PressurePV, External_PressureSV, External_PressureTV, External_PressureQV and 
    /// saved to the device, then the pollingslot should be determined by corresponding slot.
    /// </summary>
    private int GetPressureAvaialableSlot()
    {
      // Checks slots 0 to 3 in order and returns the first whose device value equals
      // External_PressurePV. A null device value converts to 0. Slots 3 and 4 use
      // DEN_PolledVariable_Code names. Returns -1 when nothing matches.
      var item = _DeviceWidget.GetItem("PolledVariableCode1");
      if (item != null && Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.External_PressurePV)
        return 0;
      item = _DeviceWidget.GetItem("PolledVariableCode2");
      if (item != null && Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.External_PressurePV)
        return 1;
      item = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
      if (item != null && Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.External_PressurePV)
        return 2;
      item = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
      if (item != null && Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.External_PressurePV)
        return 3;
      return -1;
    }

    private void EnableDisable_PollingSlotGroup()
    {
      var pressuresourceitem = _DeviceWidget.GetItem("PressureSource");
      if (pressuresourceitem.Value != null)
      {
        //External input 
        if (pressuresourceitem.Value.ToString() == "1")
        {
          // The slot item must be non-null here. A null value, or a value outside 0 to 3, leaves
          // the layouts unchanged.
          switch (_DeviceWidget.GetItem("PressurePollingSlot").Value?.ToString())
          {
            case "0":
              _DeviceWidget.ShowLayout(ExternalPolling1Group);
              _DeviceWidget.HideLayout(ExternalPolling2Group);
              _DeviceWidget.HideLayout(ExternalPolling3Group);
              _DeviceWidget.HideLayout(ExternalPolling4Group);
              break;
            case "1":
              _DeviceWidget.HideLayout(ExternalPolling1Group);
              _DeviceWidget.ShowLayout(ExternalPolling2Group);
              _DeviceWidget.HideLayout(ExternalPolling3Group);
              _DeviceWidget.HideLayout(ExternalPolling4Group);
              break;
            case "2":
              _DeviceWidget.HideLayout(ExternalPolling1Group);
              _DeviceWidget.HideLayout(ExternalPolling2Group);
              _DeviceWidget.ShowLayout(ExternalPolling3Group);
              _DeviceWidget.HideLayout(ExternalPolling4Group);
              break;
            case "3":
              _DeviceWidget.HideLayout(ExternalPolling1Group);
              _DeviceWidget.HideLayout(ExternalPolling2Group);
              _DeviceWidget.HideLayout(ExternalPolling3Group);
              _DeviceWidget.ShowLayout(ExternalPolling4Group);
              break;
          }
        }
        else
        {
          _DeviceWidget.HideLayout(ExternalPolling1Group);
          _DeviceWidget.HideLayout(ExternalPolling2Group);
          _DeviceWidget.HideLayout(ExternalPolling3Group);
          _DeviceWidget.HideLayout(ExternalPolling4Group);
        }
      }
    }

    /// <summary>
    /// Find the first slot whose PV/SV/TV/QV is not configured as external pressure.
    /// </summary>
    private int GetAvailableDefaultSlot()
    {
      // Slots 0 and 1 count as free when their device value is None or Standard_DensityPV. Slots 2
      // and 3 count as free only when None. The first free slot wins, and -1 means none. Example:
      // slot 0 holds another code and slot 1 holds Standard_DensityPV, so the result is 1. A
      // missing item is skipped.
      var item = _DeviceWidget.GetItem("PolledVariableCode1");
      if (item != null)
      {
        if (Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.None ||
            Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.Standard_DensityPV)
          return 0;
      }

      item = _DeviceWidget.GetItem("PolledVariableCode2");
      if (item != null)
      {
        if (Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.None ||
            Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.Standard_DensityPV)
          return 1;
      }

      item = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
      if (item != null && Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.None)
        return 2;

      item = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
      if (item != null && Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.None)
        return 3;

      return -1;
    }

  }
}
