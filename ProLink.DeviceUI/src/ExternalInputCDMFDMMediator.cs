/*
 * Keeps an external-temperature configuration widget in step with two device flags and with the
 * TemparatureSourceExt selection. The TemperatureAPI/TemperatureCM checkboxes and
 * TemperatureModulousCompensation show the inverse of the device booleans
 * EnableUseExternalTempForCalcs and EnableExternalTempModulusComp. Reads and device-change events
 * push the inverted flag into the widget, and user edits write the inverted checkbox value back.
 * The source value "0", "1" or "2" decides which items, polling layouts and checkboxes are shown
 * or enabled. When the source is "1", a polling slot 0–3 is picked by scanning four
 * polled-variable codes. The API feature takes precedence over ED when deciding which checkbox is
 * visible.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    public class ExternalInputCDMFDMMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Layout names for polling slots 0–3; EnableDisable_PollingSlotGroup shows at most one of
        /// them, matching the selected slot.
        /// </summary>
        const string ExternalPolling1Group = "TempExternalPolling1";
        const string ExternalPolling2Group = "TempExternalPolling2";
        const string ExternalPolling3Group = "TempExternalPolling3";
        const string ExternalPolling4Group = "TempExternalPolling4";
        const string ExternalTemperatureInput = "ExternalTemperatureInput";

        public ExternalInputCDMFDMMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Sets visibility only, not values. With API enabled only TemperatureAPI shows; otherwise,
        /// with ED enabled only TemperatureCM shows; with neither, both stay hidden. So at most one
        /// of the pair is visible after subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl TemperatureAPI = _DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl TemperatureCM = _DeviceWidget.GetControl("TemperatureCM");
            if (Device.IsFeatureEnabled("API"))
            {
                _DeviceWidget.HideControl(TemperatureCM);
                _DeviceWidget.ShowControl(TemperatureAPI);
            }
            else if (Device.IsFeatureEnabled("ED"))
            {
                _DeviceWidget.HideControl(TemperatureAPI);
                _DeviceWidget.ShowControl(TemperatureCM);
            }
            else
            {
                _DeviceWidget.HideControl(TemperatureAPI);
                _DeviceWidget.HideControl(TemperatureCM);
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // These refreshes sit before and outside the try block. They run on every read, and
            // any exception they raise is not caught by the handler below.
            base.AfterReadItems(source, eventArgs);
            EnableDisable_TempSource();
            EnableDisable_PollingSlotGroup();
            try
            {
                bool ExtTempCalc = false;
                bool bModulusCompensation = false;
                // Prefer the value delivered with this read; when the collection is null or lacks
                // the item, fall back to a low-priority device read.
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableUseExternalTempForCalcs"))
                {
                    ExtTempCalc = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableUseExternalTempForCalcs"].Value);
                }
                else
                {
                    ExtTempCalc = Device.ReadValue<bool>("EnableUseExternalTempForCalcs", new OperationContext(IOPriority.Low));
                }

                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempModulusComp"))
                {
                    bModulusCompensation = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTempModulusComp"].Value);
                }
                else
                {
                    bModulusCompensation = Device.ReadValue<bool>("EnableExternalTempModulusComp", new OperationContext(IOPriority.Low));
                }

                // The checkbox holds the inverse of the device flag. When the flag is true only
                // one box is cleared: TemperatureAPI if API is enabled, otherwise TemperatureCM
                // even when ED is off. When the flag is false, each box whose feature is enabled
                // is checked, so with both features both are set.
                if (ExtTempCalc)
                {
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _DeviceWidget.SetValue("TemperatureAPI", false);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("TemperatureCM", false);
                    }
                }
                else
                {
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _DeviceWidget.SetValue("TemperatureAPI", true);
                    }
                    if (Device.IsFeatureEnabled("ED"))
                    {
                        _DeviceWidget.SetValue("TemperatureCM", true);

                    }
                }

                // Same inversion for modulus compensation: device true gives an unchecked box,
                // device false gives a checked box.
                if (bModulusCompensation)
                {
                    _DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                }
                else
                {
                    _DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                }
            }
            catch (Exception exp)
            {
                // A failure while reading or setting the flags is logged and swallowed, leaving
                // the widget in whatever state it reached.
                log.Error("Exception Captured", exp);
            }
        }

        /// <summary>
        /// Handles one changed device item at a time. A null value skips both flag branches, but
        /// source and slot visibility are refreshed for every change, whatever its item.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            try
            {
                bool ExtTempCalc = false;
                bool bModulusCompensation = false;
                // The flag is re-read from the device rather than converted from
                // eventArgs.Item.Value, then the same inversion as AfterReadItems is applied to
                // the checkbox.
                if (eventArgs.Item.Name == "EnableExternalTempModulusComp" && eventArgs.Item.Value != null)
                {
                    bModulusCompensation = Device.ReadValue<bool>("EnableExternalTempModulusComp");
                    ExtTempCalc = Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
                    if (bModulusCompensation)
                    {
                        _DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                    }

                }

                // A FeatureKeyCode change can switch the API/ED features, so SetCheckBoxValue
                // re-decides which checkbox is visible as well as its value.
                if (eventArgs.Item.Name == "EnableUseExternalTempForCalcs" || eventArgs.Item.Name == "FeatureKeyCode")
                {

                    if (eventArgs.Item.Value != null)
                    {
                        SetCheckBoxValue();
                    }
                }

                EnableDisable_TempSource();
                EnableDisable_PollingSlotGroup();

            }
            catch (Exception exp)
            {
                log.Error("Exception Captured", exp);
            }
        }

        /// <summary>
        /// Refreshes visibility when the source or slot selection changes, and writes checkbox
        /// edits to the device inverted. There is no try block here, so conversion or write
        /// exceptions reach the caller.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "TemparatureSourceExt":
                    EnableDisable_TempSource();
                    break;
                case "TemperaturePollingSlotExt":
                    EnableDisable_PollingSlotGroup();
                    break;
            }

            // A checked box writes false to EnableExternalTempModulusComp and an unchecked box
            // writes true, matching the inversion used when reading.
            if (eventArgs.Item.Name == "TemperatureModulousCompensation")
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    Device.Write("EnableExternalTempModulusComp", false);
                }
                else
                {
                    var status = Device.Write("EnableExternalTempModulusComp", true);
                }
            }

            // Both checkboxes drive the same device flag; for example, checking TemperatureCM
            // writes EnableUseExternalTempForCalcs = false.
            if (eventArgs.Item.Name == "TemperatureAPI" || eventArgs.Item.Name == "TemperatureCM")
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    Device.Write("EnableUseExternalTempForCalcs", false);
                }
                else
                {
                    Device.Write("EnableUseExternalTempForCalcs", true);
                }
            }
        }

        /// <summary>
        /// Combines InitializeSubscription's visibility choice with AfterReadItems' inverted value.
        /// It re-reads EnableUseExternalTempForCalcs, shows only the API or CM checkbox by feature
        /// (API first), and sets the visible one to the inverse of the flag. With neither feature
        /// enabled, both are hidden and no value is set.
        /// </summary>
        private void SetCheckBoxValue()
        {
            Boolean ExtTempCalc = Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
            Boolean bModulusCompensation = Device.ReadValue<bool>("EnableExternalTempModulusComp");
            IProLinkControl TemperatureAPI = _DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl TemperatureCM = _DeviceWidget.GetControl("TemperatureCM");
            if (ExtTempCalc)
            {
                if (Device.IsFeatureEnabled("API"))
                {
                    _DeviceWidget.HideControl(TemperatureCM);
                    _DeviceWidget.ShowControl(TemperatureAPI);
                    _DeviceWidget.SetValue("TemperatureAPI", false);
                }
                else if (Device.IsFeatureEnabled("ED"))
                {
                    _DeviceWidget.HideControl(TemperatureAPI);
                    _DeviceWidget.ShowControl(TemperatureCM);
                    _DeviceWidget.SetValue("TemperatureCM", false);
                }
                else
                {
                    _DeviceWidget.HideControl(TemperatureAPI);
                    _DeviceWidget.HideControl(TemperatureCM);
                }
            }
            else
            {
                if (Device.IsFeatureEnabled("API"))
                {
                    _DeviceWidget.HideControl(TemperatureCM);
                    _DeviceWidget.ShowControl(TemperatureAPI);
                    _DeviceWidget.SetValue("TemperatureAPI", true);
                }
                else if (Device.IsFeatureEnabled("ED"))
                {
                    _DeviceWidget.HideControl(TemperatureAPI);
                    _DeviceWidget.ShowControl(TemperatureCM);
                    _DeviceWidget.SetValue("TemperatureCM", true);

                }
                else
                {
                    _DeviceWidget.HideControl(TemperatureAPI);
                    _DeviceWidget.HideControl(TemperatureCM);
                }
            }
        }

        /// <summary>
        /// Applies the TemparatureSourceExt selection, compared by its string form. When the source
        /// item is not hot, the full show/hide set is applied; when hot, only enabling and slot
        /// defaulting run. A null item, a null value, or a value other than "0", "1" or "2" changes
        /// nothing.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            IProLinkControl TemperatureAPI = _DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl TemperatureModulousCompensation = _DeviceWidget.GetControl("TemperatureModulousCompensation");
            IProLinkControl TemperatureCM = _DeviceWidget.GetControl("TemperatureCM");
            DataItem tempSource = _DeviceWidget.GetItem("TemparatureSourceExt");
            if (tempSource != null && tempSource.Value != null)
            {
                string sTempSource = tempSource.Value.ToString();
                switch (sTempSource)
                {
                    // Source "0": external input and unit are shown, the slot is hidden and reset
                    // to -1, and all four polling layouts are hidden. The checkboxes are enabled
                    // whatever IsHot is.
                    case "0":
                        {
                            if (!tempSource.IsHot)
                            {
                                _DeviceWidget.ShowItem(ExternalTemperatureInput);
                                _DeviceWidget.ShowItem("TemperatureUnitCode");
                                _DeviceWidget.HideItem("TemperaturePollingSlotExt");
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                            }
                            _DeviceWidget.EnableControl(TemperatureAPI);
                            _DeviceWidget.EnableControl(TemperatureModulousCompensation);
                            _DeviceWidget.EnableControl(TemperatureCM);
                            break;
                        }
                    // Source "1": the slot item is shown and the checkboxes are enabled. The slot
                    // value is then either defaulted (hot) or taken from the device codes (not
                    // hot).
                    case "1":
                        {
                            if (!tempSource.IsHot)
                            {
                                _DeviceWidget.HideItem(ExternalTemperatureInput);
                                _DeviceWidget.ShowItem("TemperatureUnitCode");
                            }
                            _DeviceWidget.ShowItem("TemperaturePollingSlotExt");
                            _DeviceWidget.EnableControl(TemperatureAPI);
                            _DeviceWidget.EnableControl(TemperatureModulousCompensation);
                            _DeviceWidget.EnableControl(TemperatureCM);
                            // When hot and no slot is set (null or -1), take the first slot whose
                            // polled-variable code is 0xFB, falling back to slot 0 if none match;
                            // either way the slot item is marked hot. Example: codes 1 and 2 are
                            // not 0xFB and code 3 is, so slot 2 is chosen.
                            if (tempSource.IsHot)
                            {
                                if (_DeviceWidget.GetItem("TemperaturePollingSlotExt").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlotExt").Value) == -1)
                                {
                                    int nextSlot = GetAvailableDefaultSlot();
                                    _DeviceWidget.SetValue("TemperaturePollingSlotExt", nextSlot);

                                    if (nextSlot != -1)
                                    {
                                        _DeviceWidget.SetHotItem("TemperaturePollingSlotExt");
                                    }
                                    else
                                    {
                                        _DeviceWidget.SetValue("TemperaturePollingSlotExt", 0);
                                        _DeviceWidget.SetHotItem("TemperaturePollingSlotExt");
                                    }
                                }
                            }
                            // The hot path ends here without reading device codes or refreshing
                            // layouts; AfterReadItems and DeviceValueChanged refresh layouts right
                            // after calling this method.
                            if (tempSource.IsHot)
                                break;
                            // Only with a live device, neither simulated nor offline: pick the
                            // first slot whose code is 0x37. When none match, the current slot
                            // value is kept.
                            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                var avaialableSlot = GetTempAvaialableSlot();
                                if (avaialableSlot != -1)
                                {
                                    _DeviceWidget.SetValue("TemperaturePollingSlotExt", avaialableSlot);
                                }
                            }
                            EnableDisable_PollingSlotGroup();

                            break;
                        }
                    // Source "2": when not hot, hide the input, slot, layouts and unit, disable
                    // all three checkboxes and reset the slot to -1. When hot, nothing changes.
                    case "2":
                        {
                            if (!tempSource.IsHot)
                            {
                                _DeviceWidget.HideItem(ExternalTemperatureInput);
                                _DeviceWidget.HideItem("TemperaturePollingSlotExt");
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                _DeviceWidget.DisableControl(TemperatureAPI);
                                _DeviceWidget.DisableControl(TemperatureModulousCompensation);
                                _DeviceWidget.DisableControl(TemperatureCM);
                                _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                                _DeviceWidget.HideItem("TemperatureUnitCode");
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// With source "1", shows the one layout matching the slot ("0" shows group 1 through "3"
        /// shows group 4). A null slot or any other slot value, including -1, leaves layouts
        /// untouched. Any other non-null source hides all four layouts.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            DataItem tempSource = _DeviceWidget.GetItem("TemparatureSourceExt");
            if (tempSource != null && tempSource.Value != null)
            {
                string sSource = tempSource.Value.ToString();

                if (sSource == "1")
                {
                    DataItem pollPointSlot = _DeviceWidget.GetItem("TemperaturePollingSlotExt");
                    if (pollPointSlot != null && pollPointSlot.Value != null)
                        switch (pollPointSlot.Value.ToString())
                        {
                            case "0":
                                _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "1":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "2":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.ShowLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "3":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.ShowLayout(ExternalPolling4Group);
                                break;
                        }
                }
                else
                {
                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                    _DeviceWidget.HideLayout(ExternalPolling3Group);
                    _DeviceWidget.HideLayout(ExternalPolling4Group);
                }
            }
        }

        /// <summary>
        /// Checks the four polled-variable DeviceValues in order and returns the index 0–3 of the
        /// first one equal to 0x37, or -1 when none match. A missing item is skipped, and a null
        /// DeviceValue converts to 0, so it never matches.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            DataItem item = _DeviceWidget.GetItem("PolledVariableCode1");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0X37) // Temp 0x37 - 55
                return 0;  // Assume Polling1 Var as external temp
            item = _DeviceWidget.GetItem("PolledVariableCode2");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0X37) // Temp 0x37 - 55
                return 1;
            item = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0X37) // Temp 0x37 - 55
                return 2;
            item = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0X37) // Temp 0x37 - 55
                return 3;

            return -1;
        }
        /// <summary>
        /// Same ordered scan as GetTempAvaialableSlot, but matching 0xFB; the first match wins, so
        /// codes [0xFB, 0xFB, …] give 0.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem item = _DeviceWidget.GetItem("PolledVariableCode1");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0xFB) // 0xFB - 251
                return 0;
            item = _DeviceWidget.GetItem("PolledVariableCode2");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0xFB) // 0xFB - 251
                return 1;
            item = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0xFB) // 0xFB - 251
                return 2;
            item = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0xFB) // 0xFB - 251
                return 3;

            return -1;
        }

        /// <summary>
        /// Logger used by the exception handlers in AfterReadItems and DeviceValueChanged.
        /// </summary>
        private static readonly PLog.ILog log = PLog.LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
    }
}
