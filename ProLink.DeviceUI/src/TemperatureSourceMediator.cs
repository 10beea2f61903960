/*
 * Drives the temperature section of the widget from the TemparatureSource item. It shows or hides
 * the external temperature input, the temperature unit and the polling slot, and picks which of
 * four per-slot layout groups is visible. EnableDisable_TempSource sets item visibility and may
 * write the slot; EnableDisable_PollingSlotGroup then reads the slot to choose a group, so when
 * both run, the source step goes first. Reading items and any device value change run both steps,
 * while a user edit runs only the step tied to the edited item. For source 1, an empty slot is
 * seeded from the first polled item at 251, then follows the first at 55 on a live device.
 */
using System;
using PLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class TemperatureSourceMediator : WidgetMediatorBase, IWidgetMediator
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        /// <summary>
        /// One layout group per polling slot value, 0 to 3 in order; for example, slot 2 pairs with
        /// TempExternalPolling3.
        /// </summary>
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
       
        public TemperatureSourceMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
            // The write reaches the device only in simulation or offline mode, only when both
            // feature checks pass, and before any visibility work.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                if (Device.IsFeatureEnabled("IsOrionRelativeDensity") && Device.IsFeatureEnabled("ED"))
                {
                    //In Simulation we want Gassed/gas entrained setting on offline mode
                    Device.Write("GasPurityVariable", 2);
                }
            }

            DataItem item1 = _DeviceWidget.GetItem("TemperatureUnitCode");

            EnableDisable_TempSource();
            EnableDisable_PollingSlotGroup();
        }

        /// <summary>
        /// A source edit recomputes item visibility and refreshes the groups only for a non-hot
        /// source 1. A slot edit only switches the shown group.
        /// </summary>
        public override void UserValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "TemparatureSource":
                    EnableDisable_TempSource();
                    break;
                case "TemperaturePollingSlot":
                    EnableDisable_PollingSlotGroup();
                    break;
            }
        }

        /// <summary>
        /// Any device-side change reruns both steps, whatever item changed.
        /// </summary>
        public override void DeviceValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisable_TempSource();
            EnableDisable_PollingSlotGroup();
        }

        /// <summary>
        /// A missing item or null value does nothing; values outside 0 to 3 leave the layout as it
        /// was.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            DataItem tempSource = _DeviceWidget.GetItem("TemparatureSource");
            if (tempSource != null && tempSource.Value != null)
            {
                switch (tempSource.Value.ToString())
                {
                    // Source 0 acts only for a non-hot source. It shows the external input and
                    // unit, hides the slot and all four groups, and resets the slot to -1.
                    case ("0"):
                        if (tempSource.IsHot == false)
                        {
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                            _DeviceWidget.HideItem("TemperaturePollingSlot");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                            _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                        }
                        break;
                    case ("1"):
                        if (tempSource.IsHot == false)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                        }
                        // The slot and unit are shown even for a hot source; only hiding the
                        // external input waits for a non-hot one.
                        _DeviceWidget.ShowItem("TemperaturePollingSlot");
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        // A hot source with a null or -1 slot gets a default. The slot item must
                        // exist, since its Value is read without a null check.
                        if (tempSource.IsHot && (_DeviceWidget.GetItem("TemperaturePollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlot").Value) == -1))
                        {
                            
                                int defaultValue = GetAvailableDefaultSlot();
                                    _DeviceWidget.SetValue("TemperaturePollingSlot", defaultValue);
                            // Both branches mark the slot hot, and a -1 result becomes 0, so slot
                            // 0 is the fallback. For example, only PolledVariableCode2 at 251 sets
                            // the slot to 1.
                            if (defaultValue != -1)
                            {
                                    _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                            }
                            else
                            {
                                _DeviceWidget.SetValue("TemperaturePollingSlot", 0);
                                    _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                            }


                        }

                        // A non-hot source refreshes the groups after any slot change. For a hot
                        // source, the groups are left to the callers that run
                        // EnableDisable_PollingSlotGroup directly.
                        if (tempSource.IsHot== false)
                        {
                            // Simulation and offline mode skip the 55 lookup. On a live device, a
                            // match overwrites the slot and no match keeps it.
                            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {

                                int value = GetTempAvaialableSlot();
                                if (value != -1) { _DeviceWidget.SetValue("TemperaturePollingSlot", value); }
                            }

                            EnableDisable_PollingSlotGroup();
                        }

                        break;
                    // Source 2 acts only for a non-hot source. It hides the external input, slot
                    // and all groups, resets the slot to -1, and keeps the unit visible only on
                    // the two named property-grid widgets.
                    case ("2"):
                        if (tempSource.IsHot == false)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideItem("TemperaturePollingSlot");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                            _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                            if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget"
                                || _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
                            {
                                _DeviceWidget.ShowItem("TemperatureUnitCode");
                            }
                            else
                            {
                                _DeviceWidget.HideItem("TemperatureUnitCode");
                            }
                        }
                        break;
                    // Source 3 only hides the external input, and only when not hot; the slot,
                    // unit and groups are left as they were here.
                    case ("3"):

                        if (tempSource.IsHot == false)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// When the source is 1, shows the group matching the slot and hides the other three. A
        /// missing or null slot, or a value outside 0 to 3 such as the -1 reset value, leaves the
        /// groups as they were.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            DataItem tempSource = _DeviceWidget.GetItem("TemparatureSource");
            if (tempSource != null && tempSource.Value != null)
            {
                if (tempSource.Value.ToString() == "1")
                {
                    DataItem telType = _DeviceWidget.GetItem("TemperaturePollingSlot");
                    if (telType != null && telType.Value != null)
                    {
                        switch (telType.Value.ToString())
                        {
                            case ("0"):
                                _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case ("1"):
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case ("2"):
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.ShowLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case ("3"):
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.ShowLayout(ExternalPolling4Group);
                                break;
                        }
                    }
                }
                else if (tempSource.Value.ToString() != "1")
                {
                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                    _DeviceWidget.HideLayout(ExternalPolling3Group);
                    _DeviceWidget.HideLayout(ExternalPolling4Group);
                }
            }
        }

        /// <summary>
        /// Returns the zero-based position (0 to 3) of the first of PolledVariableCode1,
        /// PolledVariableCode2, DEN_PolledVariable_Code3 and DEN_PolledVariable_Code4 whose device
        /// value is 55, or -1 when none matches. Missing items are skipped, and a null device value
        /// converts to 0 and never matches.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            DataItem polledVarCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVarCode1 != null && Convert.ToInt32(polledVarCode1.DeviceValue) == 55)
            {
                return 0;
            }
            DataItem polledVarCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVarCode2 != null && Convert.ToInt32(polledVarCode2.DeviceValue) == 55)
            {
                return 1;
            }
            DataItem polledVarCode3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVarCode3 != null && Convert.ToInt32(polledVarCode3.DeviceValue) == 55)
            {
                return 2;
            }
            DataItem polledVarCode4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVarCode4 != null && Convert.ToInt32(polledVarCode4.DeviceValue) == 55)
            {
                return 3;
            }
            return -1;
        }

        /// <summary>
        /// Same ordered scan, matching 251; its result seeds an empty slot for a hot source 1. For
        /// example, 251 in both the first and fourth items gives 0.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem polledVarCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVarCode1 != null && Convert.ToInt32(polledVarCode1.DeviceValue) == 251)
            {
                return 0;
            }
            DataItem polledVarCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVarCode2 != null && Convert.ToInt32(polledVarCode2.DeviceValue) == 251)
            {
                return 1;
            }
            DataItem polledVarCode3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVarCode3 != null && Convert.ToInt32(polledVarCode3.DeviceValue) == 251)
            {
                return 2;
            }
            DataItem polledVarCode4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVarCode4 != null && Convert.ToInt32(polledVarCode4.DeviceValue) == 251)
            {
                return 3;
            }
            return -1;
        }
    }
}
