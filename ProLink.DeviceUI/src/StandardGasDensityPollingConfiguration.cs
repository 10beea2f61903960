/*
 * Drives the gas-density polling part of a device widget. GasDensitySource and
 * GasDensityPollingSlot decide whether the slot item, the two PressureExternalPolling layouts and
 * GSVDensityForCalculation are available, and what value EnableGasDensityPolling takes.
 * AfterReadItems and DeviceValueChanged run EnableDisable_GasDensitySource and then
 * EnableDisable_PollingSlotGroup, while UserValueChanged runs only the method that matches the
 * edited item. In simulation or offline mode, a change to EnableGasStdVolCalcs first passes
 * through SetGSVPolling, which can write the source back to 0 before the layout is refreshed.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    class StandardGasDensityPollingConfiguration : WidgetMediatorBase, IWidgetMediator 
    {
        /// <summary>
        /// Layout names: the first is shown for polling slot 0 and the second for slot 1, and both
        /// are hidden unless the source is 1.
        /// </summary>
        private const string ExternalPolling1Group = "PressureExternalPolling1";
        private const string ExternalPolling2Group = "PressureExternalPolling2";

        public StandardGasDensityPollingConfiguration(string name, IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Refreshes source and slot visibility once the read values are in the items.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisable_GasDensitySource();
            EnableDisable_PollingSlotGroup();
        }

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
        /// When the gas standard-volume calculations are switched off while a non-zero density
        /// source is set, writes source 0 to the device and resets the slot to -1 and polling to 0.
        /// Every item must exist and hold a value, or nothing is written.
        /// </summary>
        private void SetGSVPolling()
        {
            var gsvEnableItem = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
            var densitySourceItem = _DeviceWidget.GetItem("GasDensitySource");

            if ((gsvEnableItem != null) && (gsvEnableItem.Value != null) &&  (!(Convert.ToBoolean(gsvEnableItem.Value.ToString()))) && (densitySourceItem != null) && (densitySourceItem.Value != null) && (densitySourceItem.Value.ToString() != "0"))
                {
                Device.Write("GasDensitySource", 0);
                _DeviceWidget.SetValue("GasDensityPollingSlot", -1);
                _DeviceWidget.SetValue("EnableGasDensityPolling", 0);
            }
        }

        /// <summary>
        /// Source 0 hides the slot item and both layouts, sets the slot to -1, enables
        /// GSVDensityForCalculation and turns polling off. Source 1 shows the slot item, disables
        /// GSVDensityForCalculation, turns polling on and may choose a slot. Other values, or a
        /// null source, change nothing.
        /// </summary>
        private void EnableDisable_GasDensitySource()
        {
            var gasDensitySource = _DeviceWidget.GetItem("GasDensitySource");
            
            if ((gasDensitySource != null) && (gasDensitySource.Value != null))
            {
                switch (gasDensitySource.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.ShowItem("GasDensitySource");
                        _DeviceWidget.HideItem("GasDensityPollingSlot");
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        _DeviceWidget.SetValue("GasDensityPollingSlot", -1);
                        _DeviceWidget.EnableItem("GSVDensityForCalculation");
                        _DeviceWidget.SetValue("EnableGasDensityPolling", 0);

                        // When the source is hot, the polling flag is flagged hot as well, so it
                        // goes along with the source.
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
                            // Only an empty slot (null or -1) gets a default, so a slot the user
                            // already chose is kept.
                            if ((_DeviceWidget.GetItem("GasDensityPollingSlot").Value == null) ||
                                (Convert.ToInt16(_DeviceWidget.GetItem("GasDensityPollingSlot").Value) == -1))
                            {
                                // Example: if PolledVariableCode2 holds GasDensity and
                                // PolledVariableCode1 holds neither Temperature nor GasDensity,
                                // this gives 1. With no match at all it gives -1, and the else
                                // branch below stores slot 0.
                                int defaultSlot = GetAvailableDefaultSlot();
                                _DeviceWidget.SetHotItem("EnableGasDensityPolling");
                                _DeviceWidget.SetValue("GasDensityPollingSlot", defaultSlot);
                                if (defaultSlot != -1)
                                {
                                    _DeviceWidget.SetHotItem("GasDensityPollingSlot");
                                }
                                else
                                {
                                    _DeviceWidget.SetValue("GasDensityPollingSlot", 0);
                                    _DeviceWidget.SetHotItem("GasDensityPollingSlot");
                                }
                            }
                        }
                        // When the source was not edited and the device is online, the slot
                        // follows whichever polled variable holds Pressure; -1 leaves it
                        // untouched.
                        if (!gasDensitySource.IsHot)
                        {
                            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                int defaultSlot = GetPressureAvaialableSlot();
                                if (defaultSlot != -1)
                                {
                                    _DeviceWidget.SetValue("GasDensityPollingSlot", defaultSlot);
                                }
                            }
                        }
                        // Updates the layouts right after the slot may have changed.
                        EnableDisable_PollingSlotGroup();
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the avaiable default slot for gas density polling configuration
        /// </summary>
        /// <returns>returns the avaiable slot</returns>
        private int GetPressureAvaialableSlot()
        {
            DataItem pv1ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode1");
            if ((pv1ProcessVariableCodeItem != null)
                && (pv1ProcessVariableCodeItem.Value != null)
                && (Convert.ToInt32(pv1ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.Pressure))
            {
                return 0;
            }

            DataItem pv2ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode2");
            if ((pv2ProcessVariableCodeItem != null)
                && (pv2ProcessVariableCodeItem.Value != null)
                && (Convert.ToInt32(pv2ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.Pressure))
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// While the source is 1, slot 0 shows layout 1 and slot 1 shows layout 2. Any other source
        /// value hides both. A null slot, or one outside 0 and 1, changes nothing.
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
        /// Looks for Temperature or GasDensity in PolledVariableCode1 and then PolledVariableCode2
        /// by DeviceValue, with only an existence check on each item. It returns 0, 1 or -1.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem pv1ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode1");
          
            if ((pv1ProcessVariableCodeItem != null))
            {
                if ((Convert.ToInt32(pv1ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.Temperature)
                    || (Convert.ToInt32(pv1ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.GasDensity))
                {
                    return 0;
                }
            }

            DataItem pv2ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode2");

            if ((pv2ProcessVariableCodeItem != null))
            {
                if ((Convert.ToInt32(pv2ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.Temperature)
                    || (Convert.ToInt32(pv2ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.GasDensity))
                {
                    return 1;
                }
            }
            return -1;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // SetGSVPolling runs before the refresh below, so a source it resets to 0 is already
            // in place when the visibility is updated.
            if (eventArgs.Item.Name.ToString() == "EnableGasStdVolCalcs")
            {
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    SetGSVPolling();

                }
            }
            EnableDisable_GasDensitySource();
            EnableDisable_PollingSlotGroup();
        }
    }
}
