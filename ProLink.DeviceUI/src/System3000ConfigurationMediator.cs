/*
 * Manages the world-area-dependent settings on the configuration page. Before each read it
 * attaches an enumeration to WorldAreaCode, chosen by firmware version: the approval-code list
 * below 6.2 and the world-area list from 6.2 on. After reading, a simulated or offline device with
 * area code 1 has gas standard-volume calculations written off. Pre-6.2 devices get four security
 * options enabled only for Europe. On every device, the OIML custody-transfer options are set by
 * area and licensed features, and that rule also runs again after every user edit.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
    public class System3000ConfigurationMediator : WidgetMediatorBase
    {

        public System3000ConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public void AttachEnumeration()
        {
            var wordAreaCode = _DeviceWidget.GetItem("WorldAreaCode") as EnumDataItem;
            EnumerationDefinition deviceEnumeration = null;
            // The version is parsed with the invariant culture, so "6.1" reads as 6.1 under any
            // locale setting.
            if (System.Convert.ToDouble(Device.DeviceInformation.Version, System.Globalization.CultureInfo.InvariantCulture) < 6.2)
                deviceEnumeration = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("WMApprovalCodeEnumeration");
            else
                deviceEnumeration = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("WorldAreaCodeEnumeration");
            if (wordAreaCode != null)
                wordAreaCode.AttachEnumeration(deviceEnumeration);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {

            base.AfterReadItems(source, eventArgs);

            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                var wordAreaCode = _DeviceWidget.GetItem("WorldAreaCode") as EnumDataItem;
                if (wordAreaCode != null && wordAreaCode.Value.ToString() == "1")
                {
                    //Disable Gas standard volume/Flow(Liquids) Are calculation for simulation mode.
                    Device.Write("EnableGasStdVolCalcs", "false");
                }
            }
            
            // This uses the same 6.2 cut-off as AttachEnumeration: only pre-6.2 devices get the
            // Europe rule, while the OIML rule runs on every device.
            if (System.Convert.ToDouble(Device.DeviceInformation.Version, System.Globalization.CultureInfo.InvariantCulture) < 6.2)
                EnableDisableItems();
            EnableorDisableItems();
            
        }

        public void EnableDisableItems()
        {
            var wordAreaCode = _DeviceWidget.GetItem("WorldAreaCode") as EnumDataItem;
            if (wordAreaCode != null)
            {
                // The test compares the display text of the current enumeration entry, so the
                // attached enumeration decides which code reads as "Europe".
                if (wordAreaCode.CurrentEnumDataValue.ToString() == "Europe")
                {
                    _DeviceWidget.EnableItems(new string[] { "EnableFrontPanelSensorZeroSecurity" , "EnableFrontPanelBatchResetSecurity" ,"EnableRemoteCommSensorZeroSecurity" , "EnableRemoteCommBatchResetSecurity" });
                }
                else
                {
                    _DeviceWidget.DisableItems(new string[] { "EnableFrontPanelSensorZeroSecurity", "EnableFrontPanelBatchResetSecurity", "EnableRemoteCommSensorZeroSecurity", "EnableRemoteCommBatchResetSecurity" });
                }
            }

        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // This runs for any changed item, not only WorldAreaCode, so the OIML options are
            // checked again on every edit.
            EnableorDisableItems();
        }

        public void EnableorDisableItems()
        {
            var param = _DeviceWidget.GetItem("WorldAreaCode");
            if (param != null && param.Value != null)
            {
                // Area 0 disables all four OIML options and clears the hot-item state of each one.
                if (System.Convert.ToInt16(param.Value) == 0)
                {
                    _DeviceWidget.EnableOrDisableItems(false, new string[] { "EnableOIML_CTApprovalForAPI", "EnableOIML_CTApprovalForED", "EnableOIML_CTApprovalForDB", "EnableOIML_CTApprovalForProcMonitor" });
                    _DeviceWidget.ClearHotItem("EnableOIML_CTApprovalForAPI");
                    _DeviceWidget.ClearHotItem("EnableOIML_CTApprovalForED");
                    _DeviceWidget.ClearHotItem("EnableOIML_CTApprovalForDB");
                    _DeviceWidget.ClearHotItem("EnableOIML_CTApprovalForProcMonitor");
                }
                else
                {
                    // For any nonzero area, the options change only when custody transfer is
                    // licensed, and otherwise they keep their current state. The process-monitor
                    // option is then always enabled, while the other three each follow their own
                    // feature flag.
                    if (Device.IsFeatureEnabled("CustodyTransfer"))
                    {
                        _DeviceWidget.EnableItem("EnableOIML_CTApprovalForProcMonitor");
                        if (Device.IsFeatureEnabled("API"))
                            _DeviceWidget.EnableItem("EnableOIML_CTApprovalForAPI");
                        else
                            _DeviceWidget.DisableItem("EnableOIML_CTApprovalForAPI");

                        if (Device.IsFeatureEnabled("ED"))
                            _DeviceWidget.EnableItem("EnableOIML_CTApprovalForED");
                        else
                            _DeviceWidget.DisableItem("EnableOIML_CTApprovalForED");

                        if (Device.IsFeatureEnabled("Batcher"))
                            _DeviceWidget.EnableItem("EnableOIML_CTApprovalForDB");
                        else
                            _DeviceWidget.DisableItem("EnableOIML_CTApprovalForDB");
                    }
                }
            }

        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // This runs on every read cycle, so the enumeration is attached again before each
            // read.
            AttachEnumeration();

        }
    }
}
