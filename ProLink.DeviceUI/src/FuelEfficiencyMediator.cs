/*
 * Keeps a fuel-consumption widget in step with the EnableFuelConsumption setting and the polling
 * setup. After each read, and whenever the device value of EnableFuelConsumption changes,
 * EnableDisableItems shows or hides the differential items, the ClearDifferentialZero button and
 * PollingGroup. UserValueChanged applies the same rule to the value the user has entered but not
 * yet written. SetupPollForSupplyTransmitter runs after reads and when PolledVariableCode1 changes
 * on the device; it writes a reset code straight to the device and then zeroes
 * SupplyTransmitterPollingSlot in the widget. The reset code depends on the device type code, both
 * there and when the user edits PollingControlCode1.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;
using System.Windows;
using ProLink.Controls;
using NLog;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Each override calls its base implementation first and then adds the visibility and polling
    /// rules on top.
    /// </summary>
    public class FuelEfficiencyMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Used only to record a failed device write of PolledVariableCode1.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public FuelEfficiencyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Reacts to values confirmed by the device. A new EnableFuelConsumption re-runs the
        /// visibility rule, and a new PolledVariableCode1 re-runs the polling reset. Any other item
        /// gets only the base handling.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "EnableFuelConsumption")
            {
                EnableDisableItems();
            }

            if (eventArgs.Item.Name.Equals("PolledVariableCode1"))
            {
                SetupPollForSupplyTransmitter();
            }

        }


        /// <summary>
        /// Runs after a batch read, so the layout matches the EnableFuelConsumption value just read
        /// and the polling reset is applied once per read.
        /// </summary>
        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableItems();
            SetupPollForSupplyTransmitter();
        }

        /// <summary>
        /// Does nothing unless the widget has a PollingControlCode1 item with a non-null device
        /// value. The write goes directly to the device, not through the widget. Device type code
        /// 0x4c or 0x52 writes 250, and any other type code writes 251.
        /// </summary>
        public void SetupPollForSupplyTransmitter()
        {
            DataItem PollCode = _DeviceWidget.GetItem("PollingControlCode1");
            if (PollCode != null)
            {
                if (PollCode.Value != null)
                {
                    // Clear Polled Variable code 1 with none and reset polling slot to 0
                    if (!StatusCode.IsGood(Device.Identity.DeviceTypeCode == 0x4c || Device.Identity.DeviceTypeCode == 0x52 ? Device.Write("PolledVariableCode1", 250) : Device.Write("PolledVariableCode1", 251)))
                    {
                        // Returning here leaves SupplyTransmitterPollingSlot as it was, so this
                        // method never shows 0 in the slot after a write that failed.
                        log.Error("FuelEfficiencyMediator :: SetupPollForSupplyTransmitter : Cannot clear polled variable code 1 ");
                        return;
                    }
                    // Reached only after the device write returned a good status.
                    _DeviceWidget.SetValue("SupplyTransmitterPollingSlot", 0);
                }

            }
        }

        /// <summary>
        /// Handles edits the user makes before writing. The fuel-consumption branch mirrors
        /// EnableDisableItems but reads UserValue, so the layout follows the pending choice. A null
        /// UserValue leaves the layout unchanged.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // A null item returns before both branches, including the ClearHotItem call in the
            // else below.
            if (eventArgs.Item == null) return;
            if (eventArgs.Item.Name == "EnableFuelConsumption")
            {

                // Looked up again on every edit. If the control is missing or is not a
                // ProLinkButton, button stays null, and only the items and group change
                // visibility.
                IProLinkControl control = _DeviceWidget.GetControl("ClearDifferentialZero");

                ProLinkButton button = null;

                if (control != null)
                {

                    button = control as ProLinkButton;
                }
                DataItem EnableFuelConsumption = _DeviceWidget.GetItem("EnableFuelConsumption");
                if (EnableFuelConsumption != null)
                {
                    // Convert.ToInt16 treats any non-zero value as enabled: a value of 1 shows the
                    // items, button and group, and 0 hides them.
                    if (EnableFuelConsumption.UserValue != null)
                    {
                        //Fuel efficiency disabled Disable or hide widgets
                        if (Convert.ToInt16(EnableFuelConsumption.UserValue) == 0)
                        {
                            // ClearDifferentialZero button
                            if (button != null)
                            {
                                _DeviceWidget.HideControl(button);
                            }
                            // Widgets
                            _DeviceWidget.ShowOrHideItems(false, new string[] { "DifferentialLowFlowCutOff" , "DifferentialDamping" , "DifferentialZeroMinimum" , "DifferentialZeroMaximum" , "DifferentialZero", "DifferentialTemperatureLimit"});
                            _DeviceWidget.HideGroup("PollingGroup");
                        }
                        else // Fuel efficiency enabled 
                        {
                            // ClearDifferentialZero button
                            if (button != null)
                            {
                                _DeviceWidget.ShowControl(button);
                            }
                            // Widgets
                            _DeviceWidget.ShowOrHideItems(true, new string[] { "DifferentialLowFlowCutOff", "DifferentialDamping", "DifferentialZeroMinimum", "DifferentialZeroMaximum", "DifferentialZero", "DifferentialTemperatureLimit" });
                            _DeviceWidget.ShowGroup("PollingGroup");
                        }
                    }
                }
            }

            // Only a hot PollingControlCode1 edit takes this branch. It stages the reset code for
            // PolledVariableCode1 in the widget and marks that item hot too. Every other item
            // change, and a non-hot PollingControlCode1, falls to the else and clears that hot
            // mark.
            if (eventArgs.Item.Name.Equals("PollingControlCode1") && eventArgs.Item.IsHot)
            {

                // Uses the same device type split as SetupPollForSupplyTransmitter, so both places
                // must change together if the codes change.
                if (this.Device.Identity.DeviceTypeCode == 0x4c || this.Device.Identity.DeviceTypeCode == 0x52)
                {
                    _DeviceWidget.SetValue("PolledVariableCode1", 250); // None
                }
                else
                {
                    _DeviceWidget.SetValue("PolledVariableCode1", 251); // No Polled variable
                }

                _DeviceWidget.SetHotItem("PolledVariableCode1");
            }
            else
            {
                _DeviceWidget.ClearHotItem("PolledVariableCode1");
            }
        }

        /// <summary>
        /// Applies the show/hide rule from the device Value rather than the pending UserValue, so
        /// after a read or a device-side change the layout reflects what the device holds. Nothing
        /// changes if the item is missing or its Value is null.
        /// </summary>
        private void EnableDisableItems()
        {
            // ClearDifferentialZero button
            IProLinkControl control = _DeviceWidget.GetControl("ClearDifferentialZero");

            ProLinkButton button = null;

            if (control != null)
            {

                button = control as ProLinkButton;
            }

            // Enable/Disable Fuel Consumption
            DataItem EnableFuelConsumption = _DeviceWidget.GetItem("EnableFuelConsumption");
            if (EnableFuelConsumption != null)
            {
                if (EnableFuelConsumption.Value != null)
                {
                    //Fuel efficiency disabled Disable or hide widgets
                    if (Convert.ToInt16(EnableFuelConsumption.Value) == 0)
                    {
                        // ClearDifferentialZero button
                        if (button != null)
                        {
                            _DeviceWidget.HideControl(button);
                        }
                        // Widgets
                        _DeviceWidget.ShowOrHideItems(false, new string[] { "DifferentialLowFlowCutOff", "DifferentialDamping", "DifferentialZeroMinimum", "DifferentialZeroMaximum", "DifferentialZero", "DifferentialTemperatureLimit" });
                        _DeviceWidget.HideGroup("PollingGroup");
                    }
                    else // Fuel efficiency enabled 
                    {
                        // ClearDifferentialZero button
                        if (button != null)
                        {
                            _DeviceWidget.ShowControl(button);
                        }
                        // Widgets
                        _DeviceWidget.ShowOrHideItems(true, new string[] { "DifferentialLowFlowCutOff", "DifferentialDamping", "DifferentialZeroMinimum", "DifferentialZeroMaximum", "DifferentialZero", "DifferentialTemperatureLimit" });
                        _DeviceWidget.ShowGroup("PollingGroup");
                    }
                }
            }
        }

    }
}
