/*
 * Keeps the totalizer reset options on screen in step with the device's custody transfer reset
 * code, and shows or hides the totalizer context menu security controls. SetResetOptions runs on
 * subscription and on every device value change. SetDisplayOption repeats the same code mapping
 * for listed device types when neither custody transfer feature is enabled. Both methods write the
 * device item EnableDisplayTotalizerReset through WriteDisplayTotalizerReset, which uses
 * resetFromDisply to skip repeated writes, and both clear every hot item. The context menu check
 * runs after them in both entry points.
 */
namespace ProLink.DeviceUI
{
    using System.Linq;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;

    public class TotalizerControl_WM_BaseMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Last known device state of EnableDisplayTotalizerReset. WriteDisplayTotalizerReset
        /// compares against it to avoid redundant writes. For device type 65 it is never re-read,
        /// so it starts as true and then follows the last value written.
        /// </summary>
        private bool resetFromDisply = true;

        public TotalizerControl_WM_BaseMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Reset options are applied before the context menu check, and SetResetOptions ends by
            // clearing every hot item on the widget.
            this.SetResetOptions();
            this.ShoworHideContextMenuItems();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            this.SetResetOptions();
            // Only device type 76 gets the software revision check on the digital communication
            // reset item.
            if (this.Device.Identity.DeviceTypeCode == 76)
            {
                this.ShowHideGroups();
            }

            // For these device types, when neither custody transfer feature is enabled,
            // SetDisplayOption applies the code mapping that SetResetOptions skips in that case.
            if ((this.Device.Identity.DeviceTypeCode == 42) || (this.Device.Identity.DeviceTypeCode == 36) || (this.Device.Identity.DeviceTypeCode == 22) || (this.Device.Identity.DeviceTypeCode == 70) ||
                (this.Device.Identity.DeviceTypeCode == 72) || (this.Device.Identity.DeviceTypeCode == 71) || (this.Device.Identity.DeviceTypeCode == 74) || (this.Device.Identity.DeviceTypeCode == 78) ||
                (this.Device.Identity.DeviceTypeCode == 76) || (this.Device.Identity.DeviceTypeCode == 73) || (this.Device.Identity.DeviceTypeCode == 79) || (this.Device.Identity.DeviceTypeCode == 82))
            {
                if (!this.Device.IsFeatureEnabled("CustodyTransfer") && !this.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
                {
                    this.SetDisplayOption();
                }
            }

            this.ShoworHideContextMenuItems();
        }

        /// <summary>
        /// The methods set the Reset option from the display depending upon the settings for CT9 Licensed Devices
        /// </summary>
        internal void SetResetOptions()
        {
            // Without either custody transfer feature, the method only clears hot items.
            if (this.Device.IsFeatureEnabled("CustodyTransfer") || this.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
            {
                string resetOption = this.Device.ReadValue<string>("TotalizerResetOptionCode_CT");
                // Device type 65 keeps the cached value instead of reading it back from the
                // device.
                if (this.Device.Identity.DeviceTypeCode != 65)
                {
                    this.resetFromDisply = this.Device.ReadValue<bool>("EnableDisplayTotalizerReset");
                }

                // The code acts as two bits: "1" and "3" turn on the display reset, and "2" and
                // "3" turn on the digital communication reset. Example: "3" writes true and sets
                // both screen flags to 1. Any other code writes nothing and leaves both flags
                // unchanged.
                switch (resetOption)
                {
                    case "0":
                        this.WriteDisplayTotalizerReset(false);
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                        break;
                    case "1":
                        this.WriteDisplayTotalizerReset(true);
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                        break;
                    case "2":
                        this.WriteDisplayTotalizerReset(false);
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                        break;
                    case "3":
                        this.WriteDisplayTotalizerReset(true);
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                        break;
                }
            }

            // Runs in every case, so hot items are cleared whenever the options are reapplied,
            // including on each device value change.
            this._DeviceWidget.ClearAllHotItems();
        }

        /// <summary>
        /// The method set the display Reset option depending upon the settings for CT9 Licensed Devices
        /// </summary>
        internal void SetDisplayOption()
        {
            // Same mapping as SetResetOptions but without the feature check, which the caller
            // applies.
            string resetOption = this.Device.ReadValue<string>("TotalizerResetOptionCode_CT");
            if (this.Device.Identity.DeviceTypeCode != 65)
            {
                this.resetFromDisply = this.Device.ReadValue<bool>("EnableDisplayTotalizerReset");
            }

            switch (resetOption)
            {
                case "0":
                    this.WriteDisplayTotalizerReset(false);
                    this._DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                    this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                    break;
                case "1":
                    this.WriteDisplayTotalizerReset(true);
                    this._DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                    this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                    break;
                case "2":
                    this.WriteDisplayTotalizerReset(false);
                    this._DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                    this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                    break;
                case "3":
                    this.WriteDisplayTotalizerReset(true);
                    this._DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                    this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                    break;
            }

            this._DeviceWidget.ClearAllHotItems();
        }

        private void WriteDisplayTotalizerReset(bool value)
        {
            // Writes only when the device defines the item and the value differs from the cache,
            // then updates the cache. Example: with the cache true, passing false writes false; a
            // second call with false writes nothing.
            if (this.Device.GetDataItemDefinition("EnableDisplayTotalizerReset") != null && this.resetFromDisply != value)
            {
                this.Device.Write("EnableDisplayTotalizerReset", value);
                this.resetFromDisply = value;
            }
        }

        private void ShoworHideContextMenuItems()
        {
            // Security code 1 or 2 shows the controls; any other value hides them.
            int offlineMenuSecuritycode = this.Device.ReadValue<int>("OfflineMenuSecurtiy");

            IProLinkControl contextMenuSecurity = this._DeviceWidget.GetControl("TotalizersContextMenuSecurity");
            IProLinkControl contextMenuPassword = this._DeviceWidget.GetControl("TotalizersContextMenuPassword");
            if (contextMenuSecurity != null && contextMenuPassword != null)
            {
                if (offlineMenuSecuritycode == 1 || offlineMenuSecuritycode == 2)
                {
                    this._DeviceWidget.ShowControl(contextMenuSecurity);
                    this._DeviceWidget.ShowControl(contextMenuPassword);
                }
                else
                {
                    this._DeviceWidget.HideControl(contextMenuSecurity);
                    this._DeviceWidget.HideControl(contextMenuPassword);
                }
            }
            else if (this.Device.Identity.DeviceTypeCode == 71)
            {
                if (contextMenuSecurity != null)
                {
                    if (offlineMenuSecuritycode == 1 || offlineMenuSecuritycode == 2)
                    {
                        this._DeviceWidget.ShowControl(contextMenuSecurity);
                    }
                    else
                    {
                        this._DeviceWidget.HideControl(contextMenuSecurity);
                    }
                }
            }
        }

        private void ShowHideGroups()
        {
            DataItem item = this._DeviceWidget.GetItem("EnableDisplayTotalizerResetViaDigitalcommunication");
            // Revision 14 or later, or a simulated or offline device matched by the feature set
            // expression, shows the item; if the item is missing, nothing changes.
            int softwareRevision = this.Device.ReadValue<int>("TransmitterSoftwareVersionNumber");

            if (item != null)
            {
                if (softwareRevision >= 14 || this.Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                    this._DeviceWidget.ShowItem(item);
                }
                else
                {
                    this._DeviceWidget.HideItem(item);
                }
            }
        }
    }
}
