/*
 * Drives a device-configuration widget for external temperature input. It mirrors three device
 * enable flags into checkboxes that show the opposite value, and it writes user checkbox changes
 * back to the device as the opposite value. It also shows, hides, enables or disables related
 * items and layout groups according to the temperature source and polling slot items. Batch reads
 * arrive through AfterReadItems, device-side changes through DeviceValueChanged and user edits
 * through UserValueChanged; each first calls the base class and then uses EnableDisable_TempSource
 * to rework the fields. InitializeSubscription picks which of the two feature-dependent
 * temperature checkboxes is shown, and SetCheckBoxValue repeats that choice when the calculation
 * flag or the feature key changes.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using System;

    public class ExternalInputFVMHFVMMediator : WidgetMediatorBase
    {
        /// <summary>
        /// The catch blocks in AfterReadItems and DeviceValueChanged log caught exceptions here
        /// instead of rethrowing them, so a failure in those handlers leaves the widget only partly
        /// updated.
        /// </summary>
        private static readonly PLog.ILog log = PLog.LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        /// <summary>
        /// Layout group names that EnableDisable_PollingSlotGroup shows one at a time, matched to
        /// polling slots 0 to 3 in order.
        /// </summary>
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        /// <summary>
        /// Item name for the manually entered temperature, which is shown only when the source
        /// value is "0".
        /// </summary>
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";

        public ExternalInputFVMHFVMMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Runs after a batch read in this order: base handling, then source-dependent visibility,
        /// then the polling-group layout, and only then checkbox mirroring. The two EnableDisable
        /// calls sit outside the try, so an exception from them reaches the caller instead of being
        /// logged.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            this.EnableDisable_TempSource();
            this.EnableDisable_PollingSlotGroup();
            try
            {
                bool useExternalTempForCalcsEnabled = false;
                // Each flag comes from the just-read batch when the batch has it, and otherwise is
                // read straight from the device at low IO priority. This way a checkbox still gets
                // a value when the batch did not include its item.
                if ((eventArgs.ItemValueResultCollection != null) && eventArgs.ItemValueResultCollection.Contains("EnableUseExternalTempForCalcs"))
                {
                    useExternalTempForCalcsEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableUseExternalTempForCalcs"].Value);
                }
                else
                {
                    useExternalTempForCalcsEnabled = base.Device.ReadValue<bool>("EnableUseExternalTempForCalcs", new OperationContext(IOPriority.Low));
                }
                bool externalTempModulusCompEnabled = false;
                if ((eventArgs.ItemValueResultCollection != null) && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempModulusComp"))
                {
                    externalTempModulusCompEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTempModulusComp"].Value);
                }
                else
                {
                    externalTempModulusCompEnabled = base.Device.ReadValue<bool>("EnableExternalTempModulusComp", new OperationContext(IOPriority.Low));
                }
                bool externalTempViscEnabled = false;
                if ((eventArgs.ItemValueResultCollection != null) && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempVisc"))
                {
                    externalTempViscEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTempVisc"].Value);
                }
                else
                {
                    externalTempViscEnabled = base.Device.ReadValue<bool>("EnableExternalTempVisc", new OperationContext(IOPriority.Low));
                }
                // Each checkbox is the inverse of its device flag: a true flag clears the box.
                // With the flag set, only one box is written: the API one if the API feature is
                // on, and the CM one otherwise. With the flag cleared, each box whose feature
                // (API, ED) is on gets checked, so both boxes can be set.
                if (useExternalTempForCalcsEnabled)
                {
                    if (base.Device.IsFeatureEnabled("API"))
                    {
                        base._DeviceWidget.SetValue("TemperatureAPI", false);
                    }
                    else
                    {
                        base._DeviceWidget.SetValue("TemperatureCM", false);
                    }
                }
                else
                {
                    if (base.Device.IsFeatureEnabled("API"))
                    {
                        base._DeviceWidget.SetValue("TemperatureAPI", true);
                    }
                    if (base.Device.IsFeatureEnabled("ED"))
                    {
                        base._DeviceWidget.SetValue("TemperatureCM", true);
                    }
                }
                // Modulus compensation and reference viscosity use the same inversion: for
                // example, EnableExternalTempVisc = true leaves RefViscosity unchecked.
                if (externalTempModulusCompEnabled)
                {
                    base._DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                }
                else
                {
                    base._DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                }
                if (externalTempViscEnabled)
                {
                    base._DeviceWidget.SetValue("RefViscosity", false);
                }
                else
                {
                    base._DeviceWidget.SetValue("RefViscosity", true);
                }
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }
        }

        /// <summary>
        /// Reacts to a change in a single device item. The event's own value is only checked for
        /// null, while the flag that sets each checkbox is re-read from the device, so the box
        /// follows the device state at the time of that read.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            try
            {
                bool useExternalTempForCalcsEnabled = false;
                bool externalTempModulusCompEnabled = false;
                bool externalTempViscEnabled = false;
                if (((eventArgs.Item.Name == "EnableExternalTempModulusComp") && (eventArgs.Item.Value != null)))
                {
                    externalTempModulusCompEnabled = base.Device.ReadValue<bool>("EnableExternalTempModulusComp");
                    useExternalTempForCalcsEnabled = base.Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
                    externalTempViscEnabled = base.Device.ReadValue<bool>("EnableExternalTempVisc");
                    if (externalTempModulusCompEnabled)
                    {
                        base._DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                    }
                    else
                    {
                        base._DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                    }
                }
                if (((eventArgs.Item.Name == "EnableExternalTempVisc") && (eventArgs.Item.Value != null)))
                {
                    externalTempModulusCompEnabled = base.Device.ReadValue<bool>("EnableExternalTempModulusComp");
                    useExternalTempForCalcsEnabled = base.Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
                    externalTempViscEnabled = base.Device.ReadValue<bool>("EnableExternalTempVisc");
                    if (externalTempViscEnabled)
                    {
                        base._DeviceWidget.SetValue("RefViscosity", false);
                    }
                    else
                    {
                        base._DeviceWidget.SetValue("RefViscosity", true);
                    }
                }
                // A change in the calculation flag or in the feature key can change both which
                // temperature checkbox is visible and its value, so SetCheckBoxValue redoes both.
                if ((eventArgs.Item.Name == "EnableUseExternalTempForCalcs") || (eventArgs.Item.Name == "FeatureKeyCode"))
                {
                    if (eventArgs.Item.Value != null)
                    {
                        this.SetCheckBoxValue();
                    }
                }
                // Runs on every device change, whichever item changed, so field visibility keeps
                // up with the source item.
                this.EnableDisable_TempSource();
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }
        }

        /// <summary>
        /// Chooses which temperature checkbox is visible once subscriptions are set up. The API
        /// feature takes precedence over ED, and with neither enabled both checkboxes are hidden.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl control = base._DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl control2 = base._DeviceWidget.GetControl("TemperatureCM");
            if (base.Device.IsFeatureEnabled("API"))
            {
                base._DeviceWidget.HideControl(control2);
                base._DeviceWidget.ShowControl(control);
            }
            else if (base.Device.IsFeatureEnabled("ED"))
            {
                base._DeviceWidget.HideControl(control);
                base._DeviceWidget.ShowControl(control2);
            }
            else
            {
                base._DeviceWidget.HideControl(control);
                base._DeviceWidget.HideControl(control2);
            }
        }

        /// <summary>
        /// Returns the index 0 to 3 of the first polled-variable item whose device value equals
        /// 0xfb, checking the items in order. It returns -1 when none matches or the items are
        /// absent. For example, if only the second and fourth items match, the result is 1.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem item = base._DeviceWidget.GetItem("PolledVariableCode1");
            if (((item != null) && (Convert.ToInt32(item.DeviceValue) == 0xfb)))
            {
                return 0;
            }
            DataItem item2 = base._DeviceWidget.GetItem("PolledVariableCode2");
            if (((item2 != null) && (Convert.ToInt32(item2.DeviceValue) == 0xfb)))
            {
                return 1;
            }
            DataItem item3 = base._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (((item3 != null) && (Convert.ToInt32(item3.DeviceValue) == 0xfb)))
            {
                return 2;
            }
            DataItem item4 = base._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (((item4 != null) && (Convert.ToInt32(item4.DeviceValue) == 0xfb)))
            {
                return 3;
            }
            return -1;
        }

        /// <summary>
        /// Same scan as GetAvailableDefaultSlot but for device value 0x37, so it finds the slot
        /// already holding that code; it returns -1 when no slot has it.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            DataItem item = base._DeviceWidget.GetItem("PolledVariableCode1");
            if (((item != null) && (Convert.ToInt32(item.DeviceValue) == 0x37)))
            {
                return 0;
            }
            DataItem item2 = base._DeviceWidget.GetItem("PolledVariableCode2");
            if (((item2 != null) && (Convert.ToInt32(item2.DeviceValue) == 0x37)))
            {
                return 1;
            }
            DataItem item3 = base._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (((item3 != null) && (Convert.ToInt32(item3.DeviceValue) == 0x37)))
            {
                return 2;
            }
            DataItem item4 = base._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (((item4 != null) && (Convert.ToInt32(item4.DeviceValue) == 0x37)))
            {
                return 3;
            }
            return -1;
        }

        /// <summary>
        /// Turns user edits into device writes. There is no try/catch here, so a failing write or
        /// conversion reaches the caller.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Changing the source only reworks item visibility here; the polling-slot layout
            // groups are updated by EnableDisable_PollingSlotGroup, which only AfterReadItems
            // calls.
            if (eventArgs.Item.Name == "TemparatureSourceExt")
            {
                this.EnableDisable_TempSource();
            }
            // Each checkbox and its device flag are inverted: checking the box writes false, and
            // clearing it writes true.
            if ((eventArgs.Item.Name == "TemperatureModulousCompensation"))
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    base.Device.Write("EnableExternalTempModulusComp", false);
                }
                else
                {
                    StatusCode code = base.Device.Write("EnableExternalTempModulusComp", true);
                }
            }
            if ((eventArgs.Item.Name == "RefViscosity"))
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    base.Device.Write("EnableExternalTempVisc", false);
                }
                else
                {
                    StatusCode code2 = base.Device.Write("EnableExternalTempVisc", true);
                }
            }
            // Both temperature checkboxes drive the same device flag, so whichever one is visible
            // controls EnableUseExternalTempForCalcs.
            if (((eventArgs.Item.Name == "TemperatureAPI") || (eventArgs.Item.Name == "TemperatureCM")))
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    base.Device.Write("EnableUseExternalTempForCalcs", false);
                }
                else
                {
                    base.Device.Write("EnableUseExternalTempForCalcs", true);
                }
            }
        }

        /// <summary>
        /// Reads the calculation flag from the device and shows one temperature checkbox, using the
        /// same API-before-ED precedence as InitializeSubscription. It sets that checkbox to the
        /// inverse of the flag. When neither feature is enabled, both checkboxes are hidden and no
        /// value is written.
        /// </summary>
        private void SetCheckBoxValue()
        {
            bool useExternalTempForCalcsEnabled = base.Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
            bool externalTempModulusCompEnabled = base.Device.ReadValue<bool>("EnableExternalTempModulusComp");
            bool externalTempViscEnabled = base.Device.ReadValue<bool>("EnableExternalTempVisc");
            IProLinkControl control = base._DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl control2 = base._DeviceWidget.GetControl("TemperatureCM");
            if (useExternalTempForCalcsEnabled)
            {
                if (base.Device.IsFeatureEnabled("API"))
                {
                    base._DeviceWidget.HideControl(control2);
                    base._DeviceWidget.ShowControl(control);
                    base._DeviceWidget.SetValue("TemperatureAPI", false);
                }
                else if (base.Device.IsFeatureEnabled("ED"))
                {
                    base._DeviceWidget.HideControl(control);
                    base._DeviceWidget.ShowControl(control2);
                    base._DeviceWidget.SetValue("TemperatureCM", false);
                }
                else
                {
                    base._DeviceWidget.HideControl(control);
                    base._DeviceWidget.HideControl(control2);
                }
            }
            else if (base.Device.IsFeatureEnabled("API"))
            {
                base._DeviceWidget.HideControl(control2);
                base._DeviceWidget.ShowControl(control);
                base._DeviceWidget.SetValue("TemperatureAPI", true);
            }
            else if (base.Device.IsFeatureEnabled("ED"))
            {
                base._DeviceWidget.HideControl(control);
                base._DeviceWidget.ShowControl(control2);
                base._DeviceWidget.SetValue("TemperatureCM", true);
            }
            else
            {
                base._DeviceWidget.HideControl(control);
                base._DeviceWidget.HideControl(control2);
            }
        }

        /// <summary>
        /// When the source value is "1", shows only the layout group that matches the polling slot.
        /// A slot value outside "0" to "3" (such as "-1"), or a null slot item, leaves the layouts
        /// as they were. Any other non-null source hides all four groups, and a null source changes
        /// nothing.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            DataItem item = base._DeviceWidget.GetItem("TemparatureSourceExt");
            if (((item != null) && (item.Value != null)))
            {
                if (item.Value.ToString() == "1")
                {
                    DataItem item2 = base._DeviceWidget.GetItem("TemperaturePollingSlotExt");
                    if ((item2 != null) && (item2.Value != null))
                    {
                        string str = item2.Value.ToString();
                        if (str == "0")
                        {
                            base._DeviceWidget.ShowLayout(ExternalPolling1Group);
                            base._DeviceWidget.HideLayout(ExternalPolling2Group);
                            base._DeviceWidget.HideLayout(ExternalPolling3Group);
                            base._DeviceWidget.HideLayout(ExternalPolling4Group);
                        }
                        else if (str == "1")
                        {
                            base._DeviceWidget.HideLayout(ExternalPolling1Group);
                            base._DeviceWidget.ShowLayout(ExternalPolling2Group);
                            base._DeviceWidget.HideLayout(ExternalPolling3Group);
                            base._DeviceWidget.HideLayout(ExternalPolling4Group);
                        }
                        else if (str == "2")
                        {
                            base._DeviceWidget.HideLayout(ExternalPolling1Group);
                            base._DeviceWidget.HideLayout(ExternalPolling2Group);
                            base._DeviceWidget.ShowLayout(ExternalPolling3Group);
                            base._DeviceWidget.HideLayout(ExternalPolling4Group);
                        }
                        else if (str == "3")
                        {
                            base._DeviceWidget.HideLayout(ExternalPolling1Group);
                            base._DeviceWidget.HideLayout(ExternalPolling2Group);
                            base._DeviceWidget.HideLayout(ExternalPolling3Group);
                            base._DeviceWidget.ShowLayout(ExternalPolling4Group);
                        }
                    }
                }
                else
                {
                    base._DeviceWidget.HideLayout(ExternalPolling1Group);
                    base._DeviceWidget.HideLayout(ExternalPolling2Group);
                    base._DeviceWidget.HideLayout(ExternalPolling3Group);
                    base._DeviceWidget.HideLayout(ExternalPolling4Group);
                }
            }
        }

        /// <summary>
        /// Sets the visibility and enabled state of the source-dependent fields from the string
        /// form of the source item. A null item or value, or a value other than "0", "1" or "2",
        /// leaves the widget untouched. Parts of each branch run only when the source item is not
        /// hot.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            IProLinkControl control = base._DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl control2 = base._DeviceWidget.GetControl("TemperatureModulousCompensation");
            IProLinkControl control3 = base._DeviceWidget.GetControl("TemperatureCM");
            IProLinkControl control4 = base._DeviceWidget.GetControl("RefViscosity");
            DataItem item = base._DeviceWidget.GetItem("TemparatureSourceExt");
            if (((item == null) || (item.Value == null)))
            {
                return;
            }
            string str = item.Value.ToString();
            // Source "0": when not hot, the manual input and unit are shown and the polling slot
            // is hidden and reset to -1, so no slot stays selected. The four checkboxes are always
            // enabled.
            if (str == "0")
            {
                if (!item.IsHot)
                {
                    base._DeviceWidget.ShowItem(ExternalTemperatureInput);
                    base._DeviceWidget.ShowItem("TemperatureUnitCode");
                    base._DeviceWidget.HideItem("TemperaturePollingSlotExt");
                    base._DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                }
                base._DeviceWidget.EnableControl(control);
                base._DeviceWidget.EnableControl(control2);
                base._DeviceWidget.EnableControl(control3);
                base._DeviceWidget.EnableControl(control4);
            }
            else if (str == "1")
            {
                if (!item.IsHot)
                {
                    base._DeviceWidget.HideItem(ExternalTemperatureInput);
                    base._DeviceWidget.ShowItem("TemperatureUnitCode");
                }
                // Source "1": the polling slot is always shown and the checkboxes always enabled.
                // The manual input is hidden and the unit shown only when the item is not hot.
                base._DeviceWidget.ShowItem("TemperaturePollingSlotExt");
                base._DeviceWidget.EnableControl(control);
                base._DeviceWidget.EnableControl(control2);
                base._DeviceWidget.EnableControl(control3);
                base._DeviceWidget.EnableControl(control4);
                int availableDefaultSlot = 0;
                // While the item is hot and no slot is chosen (null or -1), the first slot with
                // code 0xfb is picked; if there is none, slot 0 is used, and in both cases the
                // slot item is marked hot. Example: if only the third polled item holds 0xfb, the
                // slot becomes 2.
                if (item.IsHot)
                {
                    if ((base._DeviceWidget.GetItem("TemperaturePollingSlotExt").Value == null) || (Convert.ToInt16(base._DeviceWidget.GetItem("TemperaturePollingSlotExt").Value) == -1))
                    {
                        availableDefaultSlot = this.GetAvailableDefaultSlot();
                        base._DeviceWidget.SetValue("TemperaturePollingSlotExt", availableDefaultSlot);
                        if (availableDefaultSlot != -1)
                        {
                            base._DeviceWidget.SetHotItem("TemperaturePollingSlotExt");
                        }
                        else
                        {
                            base._DeviceWidget.SetValue("TemperaturePollingSlotExt", 0);
                            base._DeviceWidget.SetHotItem("TemperaturePollingSlotExt");
                        }
                    }
                }
                // When the item is not hot and the device is neither in simulation nor offline,
                // the slot is set to the one whose code is 0x37. If no slot has that code, the
                // current slot value is kept.
                if (!item.IsHot && (!base.Device.IsFeatureEnabled("IsSimulation") && !base.Device.IsFeatureEnabled("IsOffline")))
                {
                    availableDefaultSlot = this.GetTempAvaialableSlot();
                    if (availableDefaultSlot != -1)
                    {
                        base._DeviceWidget.SetValue("TemperaturePollingSlotExt", availableDefaultSlot);
                    }
                }
            }
            else if (str == "2")
            {
                // Source "2": only when the item is not hot, all source-specific items are hidden,
                // the four checkboxes disabled and the slot reset to -1. While the item is hot,
                // nothing changes.
                if (!item.IsHot)
                {
                    base._DeviceWidget.HideItem(ExternalTemperatureInput);
                    base._DeviceWidget.HideItem("TemperaturePollingSlotExt");
                    base._DeviceWidget.DisableControl(control4);
                    base._DeviceWidget.DisableControl(control);
                    base._DeviceWidget.DisableControl(control2);
                    base._DeviceWidget.DisableControl(control3);
                    base._DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                    base._DeviceWidget.HideItem("TemperatureUnitCode");
                }
            }
        }
    }
}
