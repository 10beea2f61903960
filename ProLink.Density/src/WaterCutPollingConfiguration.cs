/*
 * Controls the external water cut source UI in a density device widget, using two polling-slot
 * layouts. After reads and device value changes it updates the WaterCutDataGroup (except in the
 * wet gas property grid), then the source items, then the slot layouts. User edits to the source
 * or slot re-run only the matching step. Source "0" is a fixed, enterable value. Source "1"
 * disables direct entry and picks a polling slot, 0 or 1, either as a free default or from a slot
 * the device already polls for water cut.
 */
using System;
using System.Linq;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
  public class WaterCutPollingConfiguration : WidgetMediatorBase
  {
    /// <summary>
    /// Layouts for polling slots 0 and 1, in order.
    /// </summary>
    private const string ExternalPolling1Group = "WaterCutPressureExternalPolling1";
    private const string ExternalPolling2Group = "WaterCutPressureExternalPolling2";

    public WaterCutPollingConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
      : base(name, dataConfiguration, widgetDefinition)
    {

    }

    public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
    {
      // The wet gas property grid widget never toggles WaterCutDataGroup from here. It still gets
      // the source and slot updates.
      if (_DeviceWidget.Name != "WetGasConfigurationPropertyGridWidget")
        HideShowWaterCutDataGroup();

      EnableDisable_WaterCutSource();
      EnableDisable_PollingSlotGroup();
    }

    public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      base.DeviceValueChanged(sender, eventArgs);
      if (_DeviceWidget.Name != "WetGasConfigurationPropertyGridWidget")
        HideShowWaterCutDataGroup();

      // Source handling comes first so that any slot it sets is in place before the layouts are
      // picked.
      EnableDisable_WaterCutSource();
      EnableDisable_PollingSlotGroup();
    }

    public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      base.UserValueChanged(sender, eventArgs);

      switch (eventArgs.Item.Name)
      {
        case "WaterCutSource":
          EnableDisable_WaterCutSource();
          break;

        case "ExternalWaterCutPollingSlot":
          EnableDisable_PollingSlotGroup();
          break;
      }
    }

    /// <summary>
    /// Same OutputType test as WaterCutDataConfiguration: any of the four water cut or wet gas
    /// types shows the group, and anything else, including a missing or null item, hides it.
    /// </summary>
    private void HideShowWaterCutDataGroup()
    {
      var outputType = _DeviceWidget.GetItem("OutputType");
      if (outputType != null && outputType.Value != null)
      {
        if (Convert.ToInt16(outputType.Value) == (int)Density.OutputType.WaterCut_TS3 ||
          Convert.ToInt16(outputType.Value) == (int)Density.OutputType.WaterCut_TS3_TS3 ||
          Convert.ToInt16(outputType.Value) == (int)Density.OutputType.WaterCutWithPressure ||
          Convert.ToInt16(outputType.Value) == (int)Density.OutputType.WetGasWithPressure)
        {
          _DeviceWidget.ShowGroup("WaterCutDataGroup");
          return;
        }
      }
      _DeviceWidget.HideGroup("WaterCutDataGroup");
    }

    /// <summary>
    /// AS840 Water Cut configuration
    /// </summary>
    private void EnableDisable_WaterCutSource()
    {
      var watercutsourceitem = _DeviceWidget.GetItem("WaterCutSource");

      if (watercutsourceitem != null && watercutsourceitem.Value != null)
      {
        var value = watercutsourceitem.Value.ToString();
        // Only "0" and "1" are handled. Other source values leave the items unchanged.
        switch (value)
        {
          // HART device
          case "0":
            // Fixed Value source
            _DeviceWidget.ShowItem("WaterCutSource");
            _DeviceWidget.HideItem("ExternalWaterCutPollingSlot");
            _DeviceWidget.HideLayout(ExternalPolling1Group);
            _DeviceWidget.HideLayout(ExternalPolling2Group);
            // Fixed source: the slot is cleared to -1 and the fixed water cut value can be edited.
            _DeviceWidget.SetValue("ExternalWaterCutPollingSlot", -1);
            _DeviceWidget.EnableItem("ExternalWaterCutData");
            break;
          // External Input
          case "1":
            _DeviceWidget.ShowItem("WaterCutSource");
            _DeviceWidget.ShowItem("ExternalWaterCutPollingSlot");
            _DeviceWidget.DisableItem("ExternalWaterCutData");
            // On a fresh user change of source with no slot set, picks a free default slot or
            // falls back to 0. Either way the slot becomes hot and holds 0 or 1.
            if (watercutsourceitem.IsHot)
            {
              var pollingslotItem = _DeviceWidget.GetItem("ExternalWaterCutPollingSlot");
              if (null == pollingslotItem.Value || Convert.ToInt16(pollingslotItem.Value) == -1)
              {
                int firstAvailableSlot = GetAvailableDefaultSlot();
                _DeviceWidget.SetValue("ExternalWaterCutPollingSlot", firstAvailableSlot);
                if (firstAvailableSlot != -1)
                  _DeviceWidget.SetHotItem("ExternalWaterCutPollingSlot");
                else
                {
                  //If no available, set the default combox value to "0" and make it hot.
                  _DeviceWidget.SetValue("ExternalWaterCutPollingSlot", 0); //Set it to be 0 as the default value
                  _DeviceWidget.SetHotItem("ExternalWaterCutPollingSlot");
                }
              }
            }

            // Modifed for HART device with DEN FW 2.9 and higher: Water Cut configuration
            // If WaterCutSource = External and a polled variable has previously been configured as 
            // percent water cut and saved to the device, then the pollingslot should be determined by corresponding slot. 
            // Note: When doing "Load From Device", the WaterCut source is the latest one read from device,
            // not from the deffer, so I didn't modify this part.
            if (!watercutsourceitem.IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
            {
              var firstAvailableSlot = GetPressureAvaialableSlot();
              if (firstAvailableSlot != -1)
                _DeviceWidget.SetValue("ExternalWaterCutPollingSlot", firstAvailableSlot);
            }

            EnableDisable_PollingSlotGroup();
            break;
        }
      }
    }

    private void EnableDisable_PollingSlotGroup()
    {
      var watercutsourceitem = _DeviceWidget.GetItem("WaterCutSource");
      if (watercutsourceitem != null && watercutsourceitem.Value != null)
      {
        //External input
        if (watercutsourceitem.Value.ToString() == "1")
        {
          var pollingslotItem = _DeviceWidget.GetItem("ExternalWaterCutPollingSlot");
          if (pollingslotItem != null && pollingslotItem.Value != null)
          {
            // Slot values other than "0" or "1" leave both layouts unchanged.
            switch (pollingslotItem.Value.ToString())
            {
              case "0":
                _DeviceWidget.ShowLayout(ExternalPolling1Group);
                _DeviceWidget.HideLayout(ExternalPolling2Group);
                break;
              case "1":
                _DeviceWidget.HideLayout(ExternalPolling1Group);
                _DeviceWidget.ShowLayout(ExternalPolling2Group);
                break;
            }
          }
        }
        else
        {
          // Any non-external source also hides the slot selector itself, not just the layouts.
          _DeviceWidget.HideLayout(ExternalPolling1Group);
          _DeviceWidget.HideLayout(ExternalPolling2Group);
          _DeviceWidget.HideItem("ExternalWaterCutPollingSlot");
        }
      }
    }

    //Find the first slot whose polled variable is not configured yet.
    private int GetAvailableDefaultSlot()
    {
      // Only slots 0 and 1 are checked. A slot counts as free when it has a non-null Value and its
      // device value is None or Standard_DensityPV. Returns -1 if neither is free.
      var item = _DeviceWidget.GetItem("PolledVariableCode1");
      if (item != null && item.Value != null)
      {
        if (Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.None ||
            Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.Standard_DensityPV)
          return 0;
      }
      item = _DeviceWidget.GetItem("PolledVariableCode2");
      if (item != null && item.Value != null)
      {
        if (Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.None ||
            Convert.ToInt32(item.DeviceValue) == (int)DensityDataItemPolledVariableCode.Standard_DensityPV)
          return 1;
      }
      return -1;
    }

    /// <summary>
    /// If WaterCutSource = External and a polled variable has previously been configured as 
    /// percent water cut, then the pollingslot should be determined by corresponding slot.
    /// </summary>
    private int GetPressureAvaialableSlot()
    {
      // Compares the item's Value, not its DeviceValue, against PERC_WATER_CUT, slot 0 first and
      // then slot 1. Returns -1 if neither matches.
      var item = _DeviceWidget.GetItem("PolledVariableCode1");
      if (item != null && item.Value != null && Convert.ToInt32(item.Value) == (int)AS880_TS_WC_DensityDataItemPolledVariableCode.PERC_WATER_CUT)
        return 0;
      item = _DeviceWidget.GetItem("PolledVariableCode2");
      if (item != null && item.Value != null && Convert.ToInt32(item.Value) == (int)AS880_TS_WC_DensityDataItemPolledVariableCode.PERC_WATER_CUT)
        return 1;
      return -1;
    }
  }
}
