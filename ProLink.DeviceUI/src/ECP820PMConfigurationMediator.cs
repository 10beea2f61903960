using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Keeps the reference-temperature screen's default selector in step with the device's
    /// reference temperature and temperature unit, and locks the manual fields while a default is
    /// chosen.
    /// </summary>
    public class ECP820PMConfigurationMediator : WidgetMediatorBase
    {
        public ECP820PMConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
          
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SetAPIEnumItems();
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableReferenceTemperature();
           
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if(eventArgs == null || eventArgs.Item == null)
            {
                return;
            }
            // Only these two items can change which default applies, so other changes skip the
            // extra device reads.
            if(eventArgs.Item.Name == "TemperatureUnitCode" || eventArgs.Item.Name == "APIReferenceTemp")
            {
                var temperatureUnit = _DeviceWidget.Device.ReadValue<ushort>("TemperatureUnitCode");
                var defaultRef = _DeviceWidget.GetItem("DefaultRefTemp") as EnumDataItem;
                if (defaultRef != null)
                {
                    var refTemp = _DeviceWidget.Device.ReadValue<float>("APIReferenceTemp");
                    // A default is recognised only when value and unit agree: 15 with unit code
                    // 32, or 60 with unit code 33. Any other pair, such as 15 with code 33, falls
                    // back to 1.
                    if((refTemp == 15 && temperatureUnit == 32) || (refTemp == 60 && temperatureUnit == 33))
                    {
                        defaultRef.SetValue(refTemp);
                    }
                    else
                    {
                        defaultRef.SetValue(1);
                    }
                    // Runs after the selector is set so the enabled state follows the new value.
                    EnableDisableReferenceTemperature();
                }
            }
        }
        /// <summary>
        /// When the selector holds 15 or 60, the reference temperature and its unit are fixed by
        /// that default and are disabled. Any other value, including the fallback 1, enables them
        /// for manual entry.
        /// </summary>
        private void EnableDisableReferenceTemperature(){
            var reftemp = _DeviceWidget.GetControl("APIReferenceTemp");
            var temperatureUnit = _DeviceWidget.GetControl("APITEC_TemperatureUnit");
            var default15 = _DeviceWidget.GetItem("DefaultRefTemp") as EnumDataItem;
            if (default15 != null)
            {
                if (default15.Value.ToString() == "15" || default15.Value.ToString() == "60")
                {
                    _DeviceWidget.DisableControl(reftemp);
                    _DeviceWidget.DisableControl(temperatureUnit);
                }
                else
                {
                    _DeviceWidget.EnableControl(reftemp);
                    _DeviceWidget.EnableControl(temperatureUnit);
                }
            }
        }

        /// <summary>
        /// Sets fixed choices for the table and units items, then derives the default selector from
        /// the values read from the device.
        /// </summary>
        private void SetAPIEnumItems()
        {
            var pressureUnit = _DeviceWidget.GetItem("APIChapterATables") as EnumDataItem;
            if (pressureUnit != null)
            {
                pressureUnit.SetValue(2);
            }
            var speed = _DeviceWidget.GetItem("APIUnits") as EnumDataItem;
            if(speed != null)
            { 
                speed.SetValue(92);
            }
            var default15 = _DeviceWidget.GetItem("DefaultRefTemp") as EnumDataItem;
            var refTemp = _DeviceWidget.Device.ReadValue<float>("APIReferenceTemp");
            var temperatureUnit = _DeviceWidget.Device.ReadValue<ushort>("TemperatureUnitCode");
            // The fixed choices above are still set when the selector item is absent; only the
            // default derivation is skipped.
            if(default15 == null)
            {
                return;
            }
            if((refTemp == 15 && temperatureUnit == 32) || (refTemp == 60 && temperatureUnit ==33))
            {
                default15.SetValue(refTemp);
            }
            else
            {
                default15.SetValue(1);
            }
        }
    }
}
