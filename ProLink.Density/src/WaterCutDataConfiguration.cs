/*
 * Shows the WaterCutDataGroup only when the OutputType item holds one of four output types
 * (WaterCut_TS3, WaterCut_TS3_TS3, WaterCutWithPressure or WetGasWithPressure), and hides it
 * otherwise. The check runs after each read and each device value change.
 */
using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
  internal class WaterCutDataConfiguration : WidgetMediatorBase
  {
    public WaterCutDataConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
      : base(name, dataConfiguration, widgetDefinition)
    {

    }

    public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
    {
      HideShowWaterCutDataGroup();
    }

    public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      base.DeviceValueChanged(sender, eventArgs);
      HideShowWaterCutDataGroup();
    }

    private void HideShowWaterCutDataGroup()
    {
      var outputType = _DeviceWidget.GetItem("OutputType");
      if (outputType != null && outputType.Value != null)
      {
        // A missing OutputType item, a null value, or any other type falls through to the hide
        // below.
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

  }
}
