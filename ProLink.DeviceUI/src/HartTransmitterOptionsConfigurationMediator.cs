/*
 * Hides the Apply and Cancel controls of this widget when the connected device reports two
 * particular features, and shows them otherwise. The check runs both before each read and after it
 * completes, so the controls follow the device's feature state every time the widget reads its
 * items.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
  public class HartTransmitterOptionsConfigurationMediator : WidgetMediatorBase, IWidgetMediator
  {
    #region Constructors
    public HartTransmitterOptionsConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
       : base(name, dataConfiguration, widgetDefinition)
    {
    }
    #endregion

    #region Methods
    public override void BeforeReadItems(ItemCollection itemsToReadCollection)
    {
      base.BeforeReadItems(itemsToReadCollection);
      this.EnableDisableControl();
    }

    public override void AfterReadItems(object source, Core.Client.ResultValueItemsEventArgs eventArgs)
    {
      base.AfterReadItems(source, eventArgs);
      this.EnableDisableControl();
    }

    /// <summary>
    /// Hides or shows the Apply and Cancel controls depending on the device features
    /// </summary>
    private void EnableDisableControl()
    {
      IProLinkControl control = _DeviceWidget.GetControl("Apply");
      IProLinkControl cancelControl = _DeviceWidget.GetControl("Cancel");
      // Both features must be enabled to hide the controls; if either is off, both are shown, so
      // Apply and Cancel always share the same visibility.
      if (this.Device.IsFeatureEnabled("OrionCDM") && this.Device.IsFeatureEnabled("IsSTPInterface"))
      {
        _DeviceWidget.HideControl(control);
        _DeviceWidget.HideControl(cancelControl);
      }
      else
      {
        _DeviceWidget.ShowControl(control);
        _DeviceWidget.ShowControl(cancelControl);
      }
    }

    #endregion
  }
}
