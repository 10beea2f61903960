/*
 * Keeps three burst-mode items in line with the actual compensation mode. After every device value
 * change it reads ActualCompensationMode and, for each burst item, disables the item in modes 2
 * and 3, first writing 0 to the device if the item holds 1. In any other mode it enables the item.
 */
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.DeviceUI;


namespace Pelvato.Device
{
    public class BurstEnumeration : WidgetMediatorBase
    {
        public BurstEnumeration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Items that are missing or have no value are left untouched. Example: mode "3" with
        /// compat_burst_mode_1 at "1" writes 0 and disables it; mode "0" only enables it.
        /// </summary>
        private void WriteBurstValue(string burstMode, string actualCompensationValue)
        {
            DataItem burstModeItem = _DeviceWidget.GetItem(burstMode);

            if (burstModeItem != null && burstModeItem.Value != null)
            {
                if (actualCompensationValue == "2" || actualCompensationValue == "3")
                {
                    if (burstModeItem.Value.ToString() == "1")
                    {
                        Device.Write(burstMode, 0);
                    }
                    burstModeItem.Enabled = false;
                }
                else
                {
                    burstModeItem.Enabled = true;
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            DataItem actualCmpMode = _DeviceWidget.GetItem("ActualCompensationMode");
            if (actualCmpMode != null && actualCmpMode.Value != null)
            {
                WriteBurstValue("compat_burst_mode_0", actualCmpMode.Value.ToString());
                WriteBurstValue("compat_burst_mode_1", actualCmpMode.Value.ToString());
                WriteBurstValue("compat_burst_mode_2", actualCmpMode.Value.ToString());
            }
        }
    }
}
