/*
 * Keeps the gas-density part of a device widget in step with the device. The GasDensity group is
 * shown while EnableGasStdVolCalcs reads true and hidden while it reads false. GasDensitySource
 * and GasDensityPollingSlot then decide which of two external polling layouts is visible.
 * AfterReadItems and DeviceValueChanged redo the group check and then call
 * EnableDisable_GasDensitySource followed by EnableDisable_PollingSlotGroup, while
 * UserValueChanged calls only the one that matches the edited item. All state lives in the
 * widget's items, and slot defaults come from searching PolledVariableCode1 before
 * PolledVariableCode2.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class FlowConfigurationMediatorExternalinputs : WidgetMediatorBase, IWidgetMediator 
    {
        /// <summary>
        /// Layout names toggled by EnableDisable_PollingSlotGroup: the first is shown for polling
        /// slot 0, the second for slot 1, and both are hidden whenever the source is not 1.
        /// </summary>
        private const string ExternalPolling1Group = "GasDensityPolling1Layout";
        private const string ExternalPolling2Group = "GasDensityPolling2Layout";

        public FlowConfigurationMediatorExternalinputs(string name, IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Only sets the GasDensity group's visibility before the read; the source and slot
        /// handling waits for AfterReadItems, when the items hold read values.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            var enableGsvCalcItem = _DeviceWidget.GetItem("EnableGasStdVolCalcs");

            // A missing item or a null value leaves the group's visibility as it was, so nothing
            // changes until the flag has a value.
            if ((enableGsvCalcItem != null) && (enableGsvCalcItem.Value != null))
            {
                if ((Convert.ToBoolean(enableGsvCalcItem.Value)))
                {
                    _DeviceWidget.ShowGroup("GasDensity");
                }
                else
                {
                    _DeviceWidget.HideGroup("GasDensity");
                }
            }
        }

        /// <summary>
        /// Repeats the group check on the freshly read values, then refreshes the source and slot
        /// layout, but only when the enable flag has a value.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var enableGsvCalcItem = _DeviceWidget.GetItem("EnableGasStdVolCalcs");

            if ((enableGsvCalcItem != null) && (enableGsvCalcItem.Value != null))
            {
                if ((Convert.ToBoolean(enableGsvCalcItem.Value)))
                {
                    _DeviceWidget.ShowGroup("GasDensity");
                }
                else
                {
                    _DeviceWidget.HideGroup("GasDensity");
                }
                // Source first, then slot: the source branch can rewrite GasDensityPollingSlot,
                // and the slot pass must see the result.
                EnableDisable_GasDensitySource();
                EnableDisable_PollingSlotGroup();
            }

        }

        /// <summary>
        /// Refreshes only for changes to the source, the slot or the enable flag, so changes to
        /// unrelated items leave the layout alone.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            var enableGsvCalcItem = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
 
            if ((eventArgs.Item.Name.Equals("GasDensitySource"))||(eventArgs.Item.Name.Equals("GasDensityPollingSlot"))||(eventArgs.Item.Name.Equals("EnableGasStdVolCalcs")))
            {
                if ((enableGsvCalcItem != null) && (enableGsvCalcItem.Value != null))
                {
                    if ((Convert.ToBoolean(enableGsvCalcItem.Value)))
                    {
                        _DeviceWidget.ShowGroup("GasDensity");
                    }
                    else
                    {
                        _DeviceWidget.HideGroup("GasDensity");
                    }
                    EnableDisable_GasDensitySource();
                    EnableDisable_PollingSlotGroup();
                }
            } 
        }
        /// <summary>
        /// A user edit re-runs only the handler for that item, since the group visibility depends
        /// on the enable flag, which is not handled here.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            switch (eventArgs.Item.Name)
            { 
                case "GasDensitySource":
                    EnableDisable_GasDensitySource();
                    break;

                case "GasDensityPollingSlot":
                    EnableDisable_PollingSlotGroup();
                    break;
            }
        }

        /// <summary>
        /// Applies the rules for the selected density source. For 0, polling is off: the slot item
        /// and both layouts are hidden, the slot becomes -1 and GSVDensityForCalculation is
        /// enabled. For 1, the slot item is shown, GSVDensityForCalculation is disabled and a slot
        /// is chosen when needed. Any other value, or a missing or null source, changes nothing.
        /// </summary>
        private void EnableDisable_GasDensitySource()
        {
            var gasDensitySource = _DeviceWidget.GetItem("GasDensitySource");
            Device.ReadValue<int>("GasDensitySource");
            if ((gasDensitySource != null) && (gasDensitySource.Value != null))
            {
                switch (gasDensitySource.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.ShowItem("GasDensitySource");
                        _DeviceWidget.HideItem("GasDensityPollingSlot");
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        // -1 is the value this code reads as "no slot chosen"; the source-1 branch
                        // tests for it before choosing a default.
                        _DeviceWidget.SetValue("GasDensityPollingSlot", -1);
                        _DeviceWidget.EnableItem("GSVDensityForCalculation");
                        _DeviceWidget.SetValue("EnableGasDensityPolling", 0);
                        // When the source item is hot, EnableGasDensityPolling is flagged hot as
                        // well, so the changed polling flag goes along with the source.
                        if (gasDensitySource.IsHot)
                        {
                            _DeviceWidget.SetHotItem("EnableGasDensityPolling");
                        }
                        break;

                    case "1":
                        _DeviceWidget.ShowItem("GasDensitySource");
                        _DeviceWidget.ShowItem("GasDensityPollingSlot");
                        _DeviceWidget.DisableItem("GSVDensityForCalculation");
                        _DeviceWidget.SetValue("EnableGasDensityPolling", 1);

                        if (gasDensitySource.IsHot)
                        {
                            // A default is chosen only when the slot is empty (null or -1), so a
                            // slot the user already set is kept.
                            if (
                                (_DeviceWidget.GetItem("GasDensityPollingSlot").Value == null) ||
                                (Convert.ToInt16(_DeviceWidget.GetItem("GasDensityPollingSlot").Value) == -1))
                            {
                                // Example: if PolledVariableCode1 holds Pressure and
                                // PolledVariableCode2 holds GasDensity, this gives 1. If neither
                                // holds Temperature or GasDensity, it gives -1, and the else
                                // branch below falls back to slot 0.
                                int defaultSlot = GetAvailableDefaultSlot();
                                _DeviceWidget.SetHotItem("EnableGasDensityPolling");
                                _DeviceWidget.SetValue("GasDensityPollingSlot", defaultSlot);
                                if (defaultSlot != -1)
                                {
                                    _DeviceWidget.SetHotItem("GasDensityPollingSlot");
                                }
                                else
                                {
                                    // Overwrites the -1 just written, so a hot source never leaves
                                    // the slot unset.
                                    _DeviceWidget.SetValue("GasDensityPollingSlot", 0);
                                    _DeviceWidget.SetHotItem("GasDensityPollingSlot");
                                }
                            }
                        }
                        // When the source was not edited and the device is online (neither
                        // simulation nor offline), the slot follows whichever polled variable
                        // holds Pressure. If none does, the slot is left as is.
                        if (!gasDensitySource.IsHot)
                        {
                            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                int pressureDefaultSlot = GetPressureAvaialableSlot();
                                if (pressureDefaultSlot != -1)
                                {
                                    _DeviceWidget.SetValue("GasDensityPollingSlot", pressureDefaultSlot);
                                }
                            }
                        }
                        // Called here because the slot may have just changed; the callers call it
                        // again afterwards, which gives the same result.
                        EnableDisable_PollingSlotGroup();
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the layout that matches the chosen slot (0 gives layout 1, 1 gives layout 2) while
        /// the source is 1, and hides both for any other source value. A slot value outside 0 and
        /// 1, or a null slot, leaves both layouts as they were.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            var gasDensitySourceItem = _DeviceWidget.GetItem("GasDensitySource");

            if (gasDensitySourceItem.Value != null)
            {
                if (gasDensitySourceItem.Value.ToString() == "1")
                {
                    var pollingSlotItem = _DeviceWidget.GetItem("GasDensityPollingSlot");

                    if ((pollingSlotItem != null) && (pollingSlotItem.Value != null))
                    {
                        switch (pollingSlotItem.Value.ToString())
                        {
                            case "0":
                                _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                break;

                            case "1":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                break;
                        }
                    }
                }
                else
                {
                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                }
            }
        }

        /// <summary>
        /// Returns the index of the first polled variable whose device value is Temperature or
        /// GasDensity: 0 for PolledVariableCode1, 1 for PolledVariableCode2, or -1 if neither
        /// matches. Each item is checked for a null Value, and the compared value is DeviceValue.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem pv1ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode1");

            if ((pv1ProcessVariableCodeItem != null) && (pv1ProcessVariableCodeItem.Value != null))
            {
                // Slot 1 wins when both match, because it is tested first and returns at once.
                if ((Convert.ToInt32(pv1ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.Temperature) ||
                    (Convert.ToInt32(pv1ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.GasDensity))
                {
                    return 0;
                }
            }

            DataItem pv2ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode2");

            if ((pv2ProcessVariableCodeItem != null) && (pv2ProcessVariableCodeItem.Value != null))
            {
                if ((Convert.ToInt32(pv2ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.Temperature)
                    || (Convert.ToInt32(pv2ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.GasDensity))
                {
                    return 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the avaiable default slot for gas density polling configuration
        /// </summary>
        /// <returns>returns the avaiable slot</returns>
        private int GetPressureAvaialableSlot()
        {
            // This search checks the item's Value, not DeviceValue, so a Pressure code typed into
            // a polled variable counts here before it is written.
            DataItem pv1ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode1");
            if ((pv1ProcessVariableCodeItem != null) && (pv1ProcessVariableCodeItem.Value != null))
            {
                if (Convert.ToInt32(pv1ProcessVariableCodeItem.Value) == (int)ProcessVariableCode.Pressure)
                {
                    return 0;
                }
            }

            DataItem pv2ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode2");
            if ((pv2ProcessVariableCodeItem != null) && (pv2ProcessVariableCodeItem.Value != null))
            {
                if (Convert.ToInt32(pv2ProcessVariableCodeItem.Value) == (int)ProcessVariableCode.Pressure)
                {
                    return 1;
                }
            }
            return -1;
        }
    }
}
