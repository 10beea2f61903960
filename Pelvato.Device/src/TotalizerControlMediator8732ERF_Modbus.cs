/*
 * Sets which totalizer start, stop and reset controls are usable, based on device items. The check
 * reruns on subscription, after each read and on every device value change. Under Modbus, Start
 * and Stop follow "Totalizer_Enable_1". Each of the three reset buttons is enabled only when its
 * reset option equals 1, and Reset All is enabled when any option is not 0. For three device
 * identities, a true "Totalizer_Reset_WriteProtect" then disables all four reset controls. A
 * change to the start/stop write-protect item also publishes a TotalizerDisabled or
 * TotalizerEnabled state.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    internal class TotalizerControlMediator8732ERF_Modbus : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        public TotalizerControlMediator8732ERF_Modbus(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SetTotalizerResetConditions();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // After a read, the write-protect value is copied into a companion item before the
            // conditions are rechecked. If the item is missing or empty, the recheck is skipped
            // for this read.
            DataItem item = _DeviceWidget.GetItem("Totalizer_Reset_WriteProtect");
            if (item == null || item.Value == null)
            {
                return;
            }

            _DeviceWidget.SetValue("Totalizer_Reset_WriteProtectValueChanged", item.Value);
            SetTotalizerResetConditions();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // The state is published only for this item's change, but the reset conditions below
            // are rechecked on every change.
            if (eventArgs.Item.Name == "Totalizer_StartStop_WriteProtect" && eventArgs.Item.Value != null)
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                    _DeviceWidget.PublishState("TotalizerDisabled");
                else
                    _DeviceWidget.PublishState("TotalizerEnabled");
            }
            SetTotalizerResetConditions();
        }

        /// <summary>
        /// This routine determines if the total+ reset button should be enabled.
        /// </summary>
        public void SetTotalizerResetConditions()
        {
            // The start/stop part runs only under Modbus and before the reset checks, so it still
            // applies when the reset options below are missing.
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                if (Device.ReadValue<bool>("Totalizer_Enable_1")) // with Moudbus modification
                {
                    //Totalizer is currenlty enabled.
                    _DeviceWidget.SetControlState("StartTotalizer", false);
                    _DeviceWidget.SetControlState("StopTotalizer", true);
                }
                else
                {
                    // Totalizer is currently disabled.
                    //      Set the "EnableTotalizer" control to ReadWrite.
                    //      set the "DisableTotalizer" control to readonly.
                    _DeviceWidget.SetControlState("StartTotalizer", true);
                    _DeviceWidget.SetControlState("StopTotalizer", false);
                }
            }
            DataItem t1Reset = _DeviceWidget.GetItem("Totalizer1ResetOptions");
            DataItem t2Reset = _DeviceWidget.GetItem("Totalizer2ResetOptions");
            DataItem t3Reset = _DeviceWidget.GetItem("Totalizer3ResetOptions");
            DataItem ResetALL = _DeviceWidget.GetItem("ResetALLTotals");

            // If any option item or value is missing, the method returns before any reset control
            // changes, which also skips the write-protect override.
            if (t1Reset == null || t2Reset == null || t3Reset == null || t1Reset.Value == null || t2Reset.Value == null || t3Reset.Value == null)
            {
                   return;
            }

            // Example: options 1, 0, 2 enable ResetTotalA only, and because not all three are 0,
            // ResetALLTotals is enabled too.
            if (Convert.ToInt16(t1Reset.UserValue) == 1)
            {
                _DeviceWidget.SetControlState("ResetTotalA", true);
            }
            else
            {
                _DeviceWidget.SetControlState("ResetTotalA", false);
            }
            if (Convert.ToInt16(t2Reset.UserValue) == 1)
            {
                _DeviceWidget.SetControlState("ResetTotalB", true);
            }
            else
            {
                _DeviceWidget.SetControlState("ResetTotalB", false);
            }
            if (Convert.ToInt16(t3Reset.UserValue) == 1)
            {
                _DeviceWidget.SetControlState("ResetTotalC", true);
            }
            else
            {
                _DeviceWidget.SetControlState("ResetTotalC", false);
            }
            // Reset All is disabled only when all three options are 0, so an option other than 0
            // or 1 still enables it while its own button stays off.
            if (Convert.ToInt16(t1Reset.UserValue) == 0 && Convert.ToInt16(t2Reset.UserValue) == 0 && Convert.ToInt16(t3Reset.UserValue) == 0)
            {
                _DeviceWidget.SetControlState("ResetALLTotals", false);
            }
            else
            {
                _DeviceWidget.SetControlState("ResetALLTotals", true);
            }

            // The write-protect override runs last, so it takes precedence over the option
            // results; it applies only to type codes 60 and 111, or 61 with vendor 38.
            if (Device.Identity.DeviceTypeCode == 60 || Device.Identity.DeviceTypeCode == 111 || (Device.Identity.DeviceTypeCode == 61 && Device.Identity.VendorCode == 38))
            {
                DataItem itm = _DeviceWidget.GetItem("Totalizer_Reset_WriteProtect");
                if (itm != null && itm.Value != null)
                {
                    // A write-protect item that is missing, null or false leaves the option-based
                    // states as set.
                    if (Convert.ToBoolean(itm.Value))
                    {
                        _DeviceWidget.SetControlState("ResetTotalA", false);
                        _DeviceWidget.SetControlState("ResetTotalB", false);
                        _DeviceWidget.SetControlState("ResetTotalC", false);
                        _DeviceWidget.SetControlState("ResetALLTotals", false);
                    }
                }
            }
        }
    }
}
