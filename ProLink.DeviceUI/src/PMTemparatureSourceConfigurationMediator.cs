/*
 * Keeps the temperature-source selector and its dependent polling controls consistent with each
 * other and with the device's two polled-variable codes. When the widget subscribes,
 * setValueOnLoad reads the device codes and seeds TemparatureSource and TemperaturePollingSlot.
 * After every read, EnableDisableGroup recomputes visibility from the widget's current item
 * values, and UserValueChanged reacts to edits. When an edited item is hot, UserValueChanged marks
 * the items that depend on it hot as well; when it is not, it clears those markers. SlotAvailable
 * picks which of the two polling slots should take the temperature code, judged from device
 * values.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
    public class PMTemparatureSourceConfigurationMediator : WidgetMediatorBase, IWidgetMediator
    {
        private const string EnableExternalTemperature = "EnableUseExternalTempForCalcs";
        private const string ExternalPolling1Group = "ExternalPolling1";
        private const string ExternalPolling2Group = "ExternalPolling2";
        private const string TemparatureSource = "TemparatureSource";
        private const string TemperaturePollingSlot = "TemperaturePollingSlot";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        /// <summary>
        /// Polled-variable code that the selector and slot logic look for in PolledVariableCode1
        /// and PolledVariableCode2 throughout this class.
        /// </summary>
        private const int temparatureVariableCode = 55;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #region Constructors

        public PMTemparatureSourceConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region Protected Instance Methods
        /// <summary>
        /// Runs the base close logic first, then drops hot markers from the screen source, so edits
        /// still pending in this widget are not left marked hot after it closes.
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();

            this._DeviceWidget.ClearHotItemsBySource(ViewModules.Screen.ToString());
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
                // Seeds values once, from device values; after that, AfterReadItems and
                // UserValueChanged keep the controls in step.
                setValueOnLoad();
        }
        /// <summary>
        /// Works from widget item values rather than device values, so pending edits count. Does
        /// nothing when the device has no EnableExternalTemperature definition. Any exception is
        /// logged and swallowed, so visibility stays as far as the method got.
        /// </summary>
        private void EnableDisableGroup()
        {
            try
            {
                if (Device.GetDataItemDefinition(EnableExternalTemperature) != null)
                {
                    // Convert.ToBoolean turns a null item or null value into false, so a missing
                    // flag hides all four external-temperature controls.
                    if (!(Convert.ToBoolean(this._DeviceWidget.GetItem(EnableExternalTemperature)?.Value)))
                    {
                        _DeviceWidget.HideItem(TemperaturePollingSlot);
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                        _DeviceWidget.HideGroup(ExternalPolling1Group);
                        _DeviceWidget.HideGroup(ExternalPolling2Group);
                    }
                    else
                    {
                        DataItem teamparatureSource;
                        DataItem pollingVariable1;
                        DataItem pollingVariable2;
                        teamparatureSource = _DeviceWidget.GetItem(TemparatureSource);
                        pollingVariable1 = _DeviceWidget.GetItem("PolledVariableCode1");
                        pollingVariable2 = _DeviceWidget.GetItem("PolledVariableCode2");
                        // Convert.ToInt32 turns a null value into 0, and a 0 code hides the
                        // matching PollingTag item below.
                        int PollingVariableValue1 = Convert.ToInt32(pollingVariable1.Value);
                        int PollingVariableValue2 = Convert.ToInt32(pollingVariable2.Value);
                        // Derives the selector from the codes. Both codes 251 give 0, and either
                        // code equal to temparatureVariableCode gives 1; otherwise the existing
                        // value is kept. Example: codes 55 and 251 give 1.
                        if (PollingVariableValue1 == 251 && PollingVariableValue2 == 251)
                        {
                            teamparatureSource.Value = 0;
                        }
                        else if (PollingVariableValue1 == temparatureVariableCode ||
                            PollingVariableValue2 == temparatureVariableCode)
                        {
                            teamparatureSource.Value = 1;
                        }

                        // Compared as text, so int and string item values behave alike.
                        if (teamparatureSource.Value.ToString() == "1")
                        {
                            // Each PollingTag item is shown only when its slot's code is non-zero.
                            if (PollingVariableValue1 == 0)
                            {
                                _DeviceWidget.HideItem("PollingTag1_Str8");
                            }
                            else
                            {
                                _DeviceWidget.ShowItem("PollingTag1_Str8");
                            }
                            if (PollingVariableValue2 == 0)
                            {
                                _DeviceWidget.HideItem("PollingTag2_Str8");
                            }
                            else
                            {
                                _DeviceWidget.ShowItem("PollingTag2_Str8");
                            }
                            DataItem temperatureVariableSlot = _DeviceWidget.GetItem(TemperaturePollingSlot);
                            // Slot 1 shows the second polling group and slot 0 the first. A null
                            // slot or any other value leaves both groups as they were.
                            if (temperatureVariableSlot != null && temperatureVariableSlot.Value != null && temperatureVariableSlot.Value.ToString() == "1")
                            {
                                _DeviceWidget.HideItem(ExternalTemperatureInput);
                                _DeviceWidget.HideGroup(ExternalPolling1Group);
                                _DeviceWidget.ShowGroup(ExternalPolling2Group);
                                _DeviceWidget.ShowItem(TemperaturePollingSlot);
                            }
                            if (temperatureVariableSlot != null && temperatureVariableSlot.Value != null && temperatureVariableSlot.Value.ToString() == "0")
                            {
                                _DeviceWidget.HideItem(ExternalTemperatureInput);
                                _DeviceWidget.ShowGroup(ExternalPolling1Group);
                                _DeviceWidget.HideGroup(ExternalPolling2Group);
                                _DeviceWidget.ShowItem(TemperaturePollingSlot);
                            }
                        }
                        else if (teamparatureSource.Value.ToString() == "0")
                        {
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            _DeviceWidget.HideGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            _DeviceWidget.HideItem(TemperaturePollingSlot);
                        }
                        else
                        {
                            // Any other selector value, such as 2, hides all four controls.
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            _DeviceWidget.HideItem(TemperaturePollingSlot);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception Captured at PMTemparatureSourceConfigurationMediator in EnableDisableGroup", ex);
            }
        }

        /// <summary>
        /// Reads the codes from the device, not from widget items. When neither code is
        /// temparatureVariableCode, the selector becomes 0 or 2 from the device's
        /// EnableExternalTemperature flag, and all polling controls are hidden. Otherwise the
        /// selector becomes 1, and its polling visibility is left to EnableDisableGroup when
        /// AfterReadItems runs.
        /// </summary>
        private void setValueOnLoad()
        {
            int PollingVariable1 = Device.ReadValue<int>("PolledVariableCode1");
            int PollingVariable2 = Device.ReadValue<int>("PolledVariableCode2");
            // This test and the one below are exact opposites, so exactly one of the two branches
            // runs.
            if (PollingVariable1 != temparatureVariableCode && PollingVariable2 != temparatureVariableCode)
            {
                if( Device.ReadValue<bool>(EnableExternalTemperature))
                {
                    _DeviceWidget.SetValue(TemparatureSource, 0);
                    _DeviceWidget.ShowItem(ExternalTemperatureInput);
                }
                else
                {
                    _DeviceWidget.SetValue(TemparatureSource, 2);
                    _DeviceWidget.HideItem(ExternalTemperatureInput);
                }

                _DeviceWidget.HideGroup(ExternalPolling1Group);
                _DeviceWidget.HideGroup(ExternalPolling2Group);
                _DeviceWidget.HideItem(TemperaturePollingSlot);
            }
            if (PollingVariable1 == temparatureVariableCode ||
                PollingVariable2 == temparatureVariableCode)
            {
                _DeviceWidget.SetValue(TemparatureSource, 1);
            }
            // Slot 0 is checked first, so it wins when both codes match. Example: codes 251 and 55
            // give selector 1 and slot 1.
            if (PollingVariable1 == temparatureVariableCode)
            {
                _DeviceWidget.SetValue(TemperaturePollingSlot, 0);

            }
            else if (PollingVariable2 == temparatureVariableCode)
            {
                _DeviceWidget.SetValue(TemperaturePollingSlot, 1);
            }
        }

        /// <summary>
        /// The order matters: EnableDisableGroup may rewrite the selector from the fresh values,
        /// and the hot markers from the screen source are cleared only after that.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableGroup();
            this._DeviceWidget.ClearHotItemsBySource(ViewModules.Screen.ToString());
        }

        /// <summary>
        /// Only the selector and the slot are handled; edits to other items reach only the base
        /// handler. Selector values other than 0, 1 and 2 fall through with no effect.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case TemparatureSource:
                    switch (eventArgs.Item.Value.ToString())
                    {
                        // Shows the external input, resets both codes to 251 when the item is hot,
                        // and turns EnableExternalTemperature on.
                        case "0":
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            HideGroupandSetPVCode(eventArgs);
                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, true);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);
                            }
                            else
                            {
                                // A non-hot change drops the dependent hot markers, so those items
                                // are no longer pending writes.
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                                _DeviceWidget.ClearHotItem(TemperaturePollingSlot);
                            }
                            break;
                        // When the item is hot, the slot comes from SlotAvailable, and slot 0 is
                        // forced when no slot is free. Example: device codes 251 and 55 give slot
                        // 1, so the second group is shown below.
                        case "1":

                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem(TemperaturePollingSlot);
                            int slot = 3;
                            bool isTemperaturePresentInOtherSlot = false;
                            if (eventArgs.Item.IsHot)
                            {
                                if (eventArgs.Item.Value.ToString() == "1")
                                {
                                    if (SlotAvailable(out slot, out isTemperaturePresentInOtherSlot))
                                    {
                                        _DeviceWidget.SetValue(TemperaturePollingSlot, slot);
                                        _DeviceWidget.SetHotItem(TemperaturePollingSlot);
                                    }
                                    else
                                    {
                                        _DeviceWidget.SetValue(TemperaturePollingSlot, 0);
                                        _DeviceWidget.SetHotItem(TemperaturePollingSlot);
                                    }
                                }
                            }
                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, true);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);                               
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                                _DeviceWidget.ClearHotItem(TemperaturePollingSlot);
                            }
                            // Group visibility follows the slot item's current value, whether it
                            // was just set above or left from before. A null value leaves both
                            // groups unchanged, and any non-null value other than 1 shows the
                            // first group.
                            if (_DeviceWidget.GetItem(TemperaturePollingSlot).Value != null && _DeviceWidget.GetItem(TemperaturePollingSlot).Value.ToString() == "1")
                            {
                                _DeviceWidget.HideGroup(ExternalPolling1Group);
                                _DeviceWidget.ShowGroup(ExternalPolling2Group);
                            }
                            else if (_DeviceWidget.GetItem(TemperaturePollingSlot).Value != null)
                            {
                                _DeviceWidget.ShowGroup(ExternalPolling1Group);
                                _DeviceWidget.HideGroup(ExternalPolling2Group);
                            }
                            break;
                        // Works like case 0 but hides the external input and turns
                        // EnableExternalTemperature off.
                        case "2":
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            HideGroupandSetPVCode(eventArgs);
                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, false);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                                _DeviceWidget.ClearHotItem(TemperaturePollingSlot);
                            }
                            break;
                    }
                    break;
                // A slot edit only swaps which polling group is shown; any other value leaves the
                // groups as they are.
                case TemperaturePollingSlot:
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            _DeviceWidget.ShowGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            break;
                        case "1":
                            _DeviceWidget.HideGroup(ExternalPolling1Group);
                            _DeviceWidget.ShowGroup(ExternalPolling2Group);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Hides all polling controls. When the item is hot, both codes become 251 and are marked
        /// hot so they are written with the selector. Otherwise the slot item reverts to its device
        /// value, and the codes' hot markers are cleared.
        /// </summary>
        private void HideGroupandSetPVCode(DataItemEventArgs eventArgs)
        {
            _DeviceWidget.HideGroup(ExternalPolling1Group);
            _DeviceWidget.HideGroup(ExternalPolling2Group);
            _DeviceWidget.HideItem(TemperaturePollingSlot);
            if (eventArgs.Item.IsHot)
            {
                _DeviceWidget.SetValue("PolledVariableCode1", 251);
                _DeviceWidget.SetValue("PolledVariableCode2", 251);
                _DeviceWidget.SetHotItem("PolledVariableCode1");
                _DeviceWidget.SetHotItem("PolledVariableCode2");
            }
            else
            {
                // The slot is reverted only when the device value exists, so a null device value
                // cannot wipe the current slot.
                if (_DeviceWidget.GetItem(TemperaturePollingSlot).DeviceValue != null)
                {
                    _DeviceWidget.GetItem(TemperaturePollingSlot).Value = _DeviceWidget.GetItem(TemperaturePollingSlot).DeviceValue;
                }

                _DeviceWidget.ClearHotItem("PolledVariableCode1");
                _DeviceWidget.ClearHotItem("PolledVariableCode2");
            }
        }

        /// <summary>
        /// Slot availability is judged from device values, not pending edits. Slot 0 is preferred
        /// when it is free, unless slot 1 already polls temperature. It returns false when both
        /// slots are in use by other variables or either item is missing.
        /// </summary>
        private bool SlotAvailable(out int Slot,out bool isTemperatureFoundInotherslot)
        {
            // These defaults stand when false is returned, so Slot is 3 on every failing path.
            Slot = 3;
            isTemperatureFoundInotherslot = false;
            DataItem PollingVariable1 = _DeviceWidget.GetItem("PolledVariableCode1");
            DataItem PollingVariable2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (PollingVariable1 != null && PollingVariable2 != null)
            {
                // Convert.ToInt32 reads a null device value as 0. Example: codes 251 and 100 give
                // slot 0; codes 251 and 55 give slot 1 with the flag set.
                if (Convert.ToInt32(PollingVariable1.DeviceValue) == 251)
                {
                    Slot = 0;
                    if (Convert.ToInt32(PollingVariable2.DeviceValue) == temparatureVariableCode)
                    {
                        Slot = 1;
                        isTemperatureFoundInotherslot = true;
                    }
                    return true;
                }

                if (Convert.ToInt32(PollingVariable2.DeviceValue) == 251)
                {
                    Slot = 1;
                    if (Convert.ToInt32(PollingVariable1.DeviceValue) == temparatureVariableCode)
                    {
                        Slot = 0;
                        isTemperatureFoundInotherslot = true;                        
                    }
                    return true;
                }
                // Neither code is 251 here. The result is true only when slot 1 already holds
                // temparatureVariableCode; a match only in slot 0 returns false.
                if (Convert.ToInt32(PollingVariable2.DeviceValue) == temparatureVariableCode)
                {
                    Slot = 1;
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion
    }
}
