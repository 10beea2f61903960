/*
 * Enables, disables, shows and hides display security settings as device values change, using
 * rules chosen by the device type code. Every device value change first runs EnableDisableGroup,
 * then runs ShowHideGroups for type code 76 only. EnableDisableGroup gates the AlarmPassword group
 * and EnableLDOAlarmScreenPassword on the CustodyTransfer feature and WorldAreaCode for type 65.
 * It then shows or hides EnableLDOAlarmScreenPassword from OfflineMenuSecurtiy for a listed set of
 * types. ShowHideGroups switches between the OfflineMenuSecurtiy/EnableDisableDisplayMenu pair and
 * EnableDisplayOfflinePassword, depending on transmitter software version. After a read, only the
 * base behaviour runs.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{

    internal class DisplaySecurityWidgetMediator : WidgetMediatorBase
    {
        public DisplaySecurityWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }


        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            
            base.AfterReadItems(source, eventArgs);
            
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Both rules are re-evaluated on every change, not only when a related item changes,
            // so each change also reads TransmitterSoftwareVersionNumber from the device.
            EnableDisableGroup();
            if (((Device)Device).Identity.DeviceTypeCode == 76)
            {
                ShowHideGroups();
            }
        }
        private void EnableDisableGroup()
        {
            if (((Device)Device).Identity.DeviceTypeCode == 65)
            {
                // Without the CustodyTransfer feature, the alarm password controls are disabled
                // whatever WorldAreaCode holds.
                if (this.Device.IsFeatureEnabled("CustodyTransfer"))
                {
                    DataItem item = this._DeviceWidget.GetItem("WorldAreaCode");
                    if (null != item)
                    {
                        // Convert.ToInt16 of a null object returns 0, so an unread WorldAreaCode
                        // disables the controls just as a code of 0 does.
                        if (Convert.ToInt16(item.Value) == 0)
                        {
                            this._DeviceWidget.DisableGroup("AlarmPassword");
                            this._DeviceWidget.DisableItem("EnableLDOAlarmScreenPassword");
                        }
                        else
                        {
                            this._DeviceWidget.EnableGroup("AlarmPassword");
                            this._DeviceWidget.EnableItem("EnableLDOAlarmScreenPassword");
                        }
                    }
                }
                else
                {
                    this._DeviceWidget.DisableGroup("AlarmPassword");
                    this._DeviceWidget.DisableItem("EnableLDOAlarmScreenPassword");
                }                
            }

            // This value is read before the type check, so the read happens for every device type,
            // though only the type 76 condition uses it.
            int transmitterSWVersion = Device.ReadValue<int>("TransmitterSoftwareVersionNumber");
            // Types 70, 71, 72, 73, 74, 78, 79 and 82 always qualify. Type 76 qualifies only at
            // software version 14 or higher, or when the device is simulated or offline; for
            // example, a live type 76 device at version 13 skips this block.
            if (((Device)Device).Identity.DeviceTypeCode == 72 || ((Device)Device).Identity.DeviceTypeCode == 71 || ((Device)Device).Identity.DeviceTypeCode == 70 || ((Device)Device).Identity.DeviceTypeCode == 74 || ((Device)Device).Identity.DeviceTypeCode == 78 || ((Device)Device).Identity.DeviceTypeCode == 73 || ((Device)Device).Identity.DeviceTypeCode == 79 || (((Device)Device).Identity.DeviceTypeCode == 76 && (transmitterSWVersion >= 14 || Device.IsFeatureSetMatch("IsSimulation Or IsOffline")) || ((Device)Device).Identity.DeviceTypeCode == 82))
            {
                DataItem offlineMenuSecurityItem = this._DeviceWidget.GetItem("OfflineMenuSecurtiy");
                if (null != offlineMenuSecurityItem && offlineMenuSecurityItem.Value != null)
                {
                    int offlinesecurity;
                    // If the value does not parse as an integer, TryParse leaves offlinesecurity
                    // at 0, so the item is hidden.
                    int.TryParse(offlineMenuSecurityItem.Value.ToString(), out offlinesecurity);
                    if (offlinesecurity == 0)
                    {
                        this._DeviceWidget.HideItem("EnableLDOAlarmScreenPassword");
                    }
                    else
                    {
                        this._DeviceWidget.ShowItem("EnableLDOAlarmScreenPassword");
                    }
                }

            }

        }
        private void ShowHideGroups()
        {
            DataItem endispItem = this._DeviceWidget.GetItem("EnableDisableDisplayMenu");
            DataItem offlineMenuSecurityItem = this._DeviceWidget.GetItem("OfflineMenuSecurtiy");
            DataItem endispofflineItem = this._DeviceWidget.GetItem("EnableDisplayOfflinePassword");
            int transmitterSWVersion = Device.ReadValue<int>("TransmitterSoftwareVersionNumber");
            // All three items must exist; if any one is missing, no visibility change is made.
            if (null != endispItem && null != offlineMenuSecurityItem && null != endispofflineItem)
            {
                // With version 14, the two items are shown and EnableDisplayOfflinePassword is
                // hidden. With version 13 on a live device, the opposite happens.
                if (transmitterSWVersion >= 14 || Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                    this._DeviceWidget.ShowItem(offlineMenuSecurityItem);
                    this._DeviceWidget.ShowItem(endispItem);
                    // This item's Visible flag is set directly, not through the widget's
                    // ShowItem/HideItem as the other two are.
                    endispofflineItem.Visible = false;
                }
                else
                {
                    this._DeviceWidget.HideItem(offlineMenuSecurityItem);
                    this._DeviceWidget.HideItem(endispItem);
                    endispofflineItem.Visible = true;
                }
                
            }
        }

    }

}
