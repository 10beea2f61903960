/*
 * Shows and hides a temperature view's source, unit, external-input and polling-slot items and its
 * four slot layouts, and picks a polling slot when the source is external. Read completion, user
 * edits and device value changes all run EnableDisable_TempSource and then
 * EnableDisable_PollingSlotGroup, except a user edit, which runs only the one matching the edited
 * item. The two methods share state only through the widget's items: the source logic may write
 * TemperaturePollingSlot, and the group logic reads it to choose the visible layout. The two
 * Get*Slot helpers scan the four polled-variable codes and return a 0-based slot index, or -1 when
 * nothing matches.
 */
using System;

using ProLink.Core.Client;
using ProLink.DeviceUI;

using ProLink.Core;

namespace ProLink.Density
{
    /// <summary>
    /// Keeps the temperature-source fields, the polling slot, and the four external polling layouts
    /// in step with the chosen source and slot.
    /// </summary>
    public class TemperatureSourceMediator:WidgetMediatorBase
    {
        #region Constants

        /// <summary>
        /// Layout names for slots 0 to 3 in that order; the group logic shows at most one of them,
        /// and sources "0" and "2" hide all four.
        /// </summary>
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        /// <summary>
        /// Manual temperature entry item, shown only for the internal source "0" and hidden by
        /// sources "1", "2" and "3".
        /// </summary>
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";

        #endregion

        #region Constructors..

        /// <summary>
        /// A parameterized constructor..
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        public TemperatureSourceMediator(string name,
                                            IDeviceWidget dataConfiguration,
                                            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        /// <summary>
        /// The base setup runs first, and then the visibility of the two temperature groups is
        /// fixed once for this subscription from the device features.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // API takes precedence over ED when both are enabled. With neither, both temperature
            // groups are hidden.
            var apiWidgetGroup = _DeviceWidget.GetControl("TemperatureAPI");
            var cmWidgetGroup = _DeviceWidget.GetControl("TemperatureCM");

            // Because the API check comes first, a device with both features gets the same result
            // as one with API alone.
            if (Device.IsFeatureEnabled("API"))
            {
                _DeviceWidget.HideControl(cmWidgetGroup);
                _DeviceWidget.ShowControl(apiWidgetGroup);
            }
            else if (Device.IsFeatureEnabled("ED"))
            {
                _DeviceWidget.HideControl(apiWidgetGroup);
                _DeviceWidget.ShowControl(cmWidgetGroup);
            }
            else
            {
                _DeviceWidget.HideControl(apiWidgetGroup);
                _DeviceWidget.HideControl(cmWidgetGroup);
            }
        }

        /// <summary>
        /// Only passes through to the base class; it adds no items to the read.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // In simulation or offline mode, a relative-density device with ED has
            // GasPurityVariable written as 2 after every read.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                // This nested check only applies in the simulation or offline case, so a live
                // device is never written here.
                if (Device.IsFeatureEnabled("IsOrionRelativeDensity") && Device.IsFeatureEnabled("ED"))
                {
                    Device.Write("GasPurityVariable", 2);
                }
            }
            var tempSource = _DeviceWidget.GetItem("TemperatureUnitCode");
            // The source runs first, because it may set the polling slot that the group logic then
            // reads.
            EnableDisable_TempSource();            
            // The group logic reads the slot value that the source logic may have just written, so
            // swapping these two calls would show the layout for the old slot.
            EnableDisable_PollingSlotGroup();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Edits to other items do nothing here beyond the base handling.
            switch (eventArgs.Item.Name)
            {
                // The item names are spelled as the device defines them ("Temparature"), so they
                // must match exactly.
                case "TemparatureSource":
                    // Only the source logic runs here; it calls the group logic itself only on its
                    // not-hot external path.
                    EnableDisable_TempSource();
                    break;
                case "TemperaturePollingSlot":
                    EnableDisable_PollingSlotGroup();
                    break;
            }
        }

        /// <summary>
        /// Runs both refreshes for every device-side change, whatever item changed, in the same
        /// order as after a read.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisable_TempSource();
            EnableDisable_PollingSlotGroup();
        }

        private void EnableDisable_TempSource()
        {
            // A missing source item or a null value leaves every item and layout as it is.
            var tempSource = _DeviceWidget.GetItem("TemparatureSource");
            if (tempSource != null && (tempSource.Value != null))
            {
                // The value is matched as text, so a numeric 1 and the string "1" both select the
                // external case; values other than "0" to "3" change nothing.
                switch (tempSource.Value.ToString())
                {
                    // Switching to internal source resets the slot to -1 and hides all polling
                    // layouts, but only once the source is no longer being edited.
                    case "0": //Internal
                         // While the source is hot, the internal case does nothing at all, so the
                         // earlier items and layouts stay visible.
                         if (!tempSource.IsHot)
                        {
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                            _DeviceWidget.HideItem("TemperaturePollingSlot");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                            // The value -1 marks "no slot"; the external branch checks for this
                            // same marker before it picks a default.
                            _DeviceWidget.SetValue("TemperaturePollingSlot", -1);                           
                        }
                        break;

                    case "1": //External
                        // These three visibility changes happen whether or not the source is hot,
                        // unlike the other cases.
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                        _DeviceWidget.ShowItem("TemperaturePollingSlot");
                        _DeviceWidget.ShowItem("TemperatureUnitCode");

                        // While the user is editing the source, pick a default slot if none is
                        // set. If no pressure or temperature slot is found, slot 0 is used, and
                        // either way the slot is marked hot so it gets written.
                        if (tempSource.IsHot)
                        {
                            // The null test comes first, so the conversion only runs on a value
                            // that exists; any slot already set to 0 to 3 is kept.
                            if ((_DeviceWidget.GetItem("TemperaturePollingSlot").Value == null) || (Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlot").Value) == -1))
                            {
                                // For example, if PolledVariableCode1 matches neither code and
                                // PolledVariableCode2 holds the pressure code, this returns 1, and
                                // the group logic then shows TempExternalPolling2.
                                int defaultAvailablePollingslot = GetAvailableDefaultSlot();
                                _DeviceWidget.SetValue("TemperaturePollingSlot", defaultAvailablePollingslot);                                
                                if (defaultAvailablePollingslot != -1) // writet dot ONLY if not all 4 slots are not filled.....
                                {
                                    _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                                }
                                else
                                {
                                    _DeviceWidget.SetValue("TemperaturePollingSlot", 0);
                                    _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                                }
                            }
                        }

                        // The hot and not-hot blocks exclude each other, so one call either picks
                        // a default slot or syncs with the device, never both.
                        if (!tempSource.IsHot)
                        {
                            // Against a live device, the slot follows whichever polled slot
                            // already holds sensor temperature. If none does, the result is -1 and
                            // the existing slot value is kept.
                            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline") && _DeviceWidget.Name != "CMSetupDerivedVariableWidget")
                            {
                                int avaliableSlot = GetTempAvaialableSlot();
                                // set only not -1...if some constant or pv or sv has 55....default case is -1 and it will load the existing temperture value
                                if (avaliableSlot != -1)
                                {
                                 _DeviceWidget.SetValue("TemperaturePollingSlot", avaliableSlot);
                                }
                            }
                            // The layouts are refreshed here only on the not-hot path; a hot edit
                            // leaves them until the next read, device change or slot edit.
                            EnableDisable_PollingSlotGroup();
                            
                        }
                        break;
                    case "2":

                        // The same reset as the internal source, except that the external input is
                        // also hidden and the unit item depends on the widget.
                        if (!tempSource.IsHot)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideItem("TemperaturePollingSlot");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                            _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                            // Only these two widget names keep the unit code visible for source
                            // "2".
                            if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget" || _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
                            {
                                _DeviceWidget.ShowItem("TemperatureUnitCode");
                            }
                            else
                            {
                                _DeviceWidget.HideItem("TemperatureUnitCode");
                            }
                        }
                        break;

                    case "3":
                        // Source "3" changes only the external input, leaving the slot and unit
                        // items alone; the group logic still hides all four layouts for it.
                        if (!tempSource.IsHot)
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                        break;
                }
            }
        }

        /// <summary>
        /// Shows only the layout for slot 0 to 3, and only when the source is external ("1"). Any
        /// other slot value, including -1, leaves the layouts unchanged.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            // A null source item or value leaves the layouts untouched, while any non-null value
            // other than "1" hides all four.
            var tempSource = _DeviceWidget.GetItem("TemparatureSource");
            if (tempSource != null)
            {
                if (tempSource.Value != null)
                {
                    if (tempSource.Value.ToString() == "1")
                    {
                        var slot = _DeviceWidget.GetItem("TemperaturePollingSlot");
                        if (slot != null && (slot.Value != null))
                        {
                            // Slot values are matched as text, 0 to 3, each mapping to the layout
                            // one number higher in its name.
                            switch (slot.Value.ToString())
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

                                // Slot -1 and any value outside 0 to 3 fall here and keep
                                // whichever layout was visible before.
                                default:
                                    break;
                            }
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
        }

        /// <summary>
        /// Searches for sensor temperature in slot order 1 to 4 and returns the first match as a
        /// 0-based index, so a value found in two slots resolves to the lower one.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            ProLink.Core.Client.DataItem polledSlot1 = _DeviceWidget.GetItem("PolledVariableCode1");
            // DeviceValue is compared, not the edited value; a null DeviceValue converts to 0
            // instead of throwing.
            if ((polledSlot1 != null) && (Convert.ToInt32(polledSlot1.DeviceValue) == (int)PolledVariableCodes.PVC_SENSOR_TEMPERATURE))
                return 0;
            ProLink.Core.Client.DataItem polledSlot2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if ((polledSlot2 != null) && (Convert.ToInt32(polledSlot2.DeviceValue) == (int)PolledVariableCodes.PVC_SENSOR_TEMPERATURE))
                return 1;
            // Slots 3 and 4 are read from items with a different naming pattern than slots 1 and
            // 2.
            ProLink.Core.Client.DataItem polledSlot3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if ((polledSlot3 != null) && (Convert.ToInt32(polledSlot3.DeviceValue) == (int)PolledVariableCodes.PVC_SENSOR_TEMPERATURE))
                return 2;
            ProLink.Core.Client.DataItem polledSlot4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if ((polledSlot4 != null) && (Convert.ToInt32(polledSlot4.DeviceValue) == (int)PolledVariableCodes.PVC_SENSOR_TEMPERATURE))
                return 3;

            // The caller treats -1 as "leave the slot as it is".
            return -1;
        }
        /// <summary>
        /// Chooses a default slot for the external source: slots 1 and 2 accept pressure or
        /// temperature, while slots 3 and 4 accept only pressure, checked in order with the first
        /// match winning.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            //if any of the VI available ....pick either slot 1 or 2 either TG is selected or user selects this is in line with the proposed design.....
            //defulat is for....newly opened View....
            ProLink.Core.Client.DataItem polledSlot1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledSlot1 != null)
            {
                if (Convert.ToInt32(polledSlot1.DeviceValue) == (int)PolledVariableCodes.PVC_PRESSURE || Convert.ToInt32(polledSlot1.DeviceValue) == (int)PolledVariableCodes.PVC_TEMPERATURE)  
                    return 0;
            }
            ProLink.Core.Client.DataItem polledSlot2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledSlot2 != null)
            {
                if (Convert.ToInt32(polledSlot2.DeviceValue) == (int)PolledVariableCodes.PVC_PRESSURE || Convert.ToInt32(polledSlot2.DeviceValue) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    return 1;
            }
            ProLink.Core.Client.DataItem polledSlot3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            // Unlike slots 1 and 2, a temperature code here does not qualify.
            if ((polledSlot3 != null) && (Convert.ToInt32(polledSlot3.DeviceValue) == (int)PolledVariableCodes.PVC_PRESSURE))
                return 2;
            ProLink.Core.Client.DataItem polledSlot4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if ((polledSlot4 != null) && (Convert.ToInt32(polledSlot4.DeviceValue) == (int)PolledVariableCodes.PVC_PRESSURE))
                return 3;

            // On -1 the caller falls back to slot 0.
            return -1;
        }
    }
}
