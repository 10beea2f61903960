/*
 * Drives the calorific-value polling part of a device widget. CalorificValueSource decides whether
 * the polling-slot item, the two CalorificValuePolling layouts and DEN_SuperiorCalrificVal are
 * visible, and what value EnableGasDensityPolling takes. AfterSubscribe and DeviceValueChanged
 * always run EnableDisable_CalorificValueSource and then EnableDisable_PollingSlotGroup, so the
 * layout matches any slot the source step wrote. UserValueChanged runs only the method that
 * matches the edited item. When the source is 1, the slot default comes from one of two searches
 * over PolledVariableCode1 and then PolledVariableCode2.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
namespace ProLink.DeviceUI
{
    class StandardCalorificValuePollingConfiguration : WidgetMediatorBase, IWidgetMediator 
    {
         /// <summary>
         /// Layout names: the first is shown for polling slot 0 and the second for slot 1, and both
         /// are hidden unless the source is 1.
         /// </summary>
         private const string CalorificValuePolling1Group = "CalorificValuePolling1";
         private const string CalorificValuePolling2Group = "CalorificValuePolling2";

        public StandardCalorificValuePollingConfiguration(string name, IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

         /// <summary>
         /// Sets the initial visibility as soon as the subscription exists, using whatever values
         /// the items hold at that point.
         /// </summary>
         public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisable_CalorificValueSource();
            EnableDisable_PollingSlotGroup();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            switch (eventArgs.Item.Name)
            { 
                case "CalorificValueSource":
                    EnableDisable_CalorificValueSource();
                    break;

                case "CalorificValuePollingSlot":
                    EnableDisable_PollingSlotGroup();
                    break;
            }
        }

        /// <summary>
        /// Refreshes on every device-side change, whatever the item, so a value read from the
        /// device always updates the visibility.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisable_CalorificValueSource();
            EnableDisable_PollingSlotGroup();
        }

        /// <summary>
        /// Source 0 hides the polling controls, shows DEN_SuperiorCalrificVal and sets the slot to
        /// -1 and the polling flag to 0. Source 1 shows the slot item, hides
        /// DEN_SuperiorCalrificVal, sets the flag to 1 and may choose a slot. Source 3 hides the
        /// polling controls and DEN_SuperiorCalrificVal, but only when the source is not hot. Other
        /// values change nothing.
        /// </summary>
        private void EnableDisable_CalorificValueSource()
        {
            var calorificValueSource = _DeviceWidget.GetItem("CalorificValueSource");

            if ((calorificValueSource != null) && (calorificValueSource.Value != null))
            {
                switch (calorificValueSource.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.ShowItem("CalorificValueSource");
                        _DeviceWidget.HideItem("CalorificValuePollingSlot");
                        _DeviceWidget.HideLayout(CalorificValuePolling1Group);
                        _DeviceWidget.HideLayout(CalorificValuePolling2Group);
                        // -1 marks "no slot", which the source-1 branch checks before choosing a
                        // default.
                        _DeviceWidget.SetValue("CalorificValuePollingSlot", -1);
                        _DeviceWidget.ShowItem("DEN_SuperiorCalrificVal");
                        _DeviceWidget.SetValue("EnableGasDensityPolling", 0);
                        // When the source is hot, the polling flag is flagged hot too, so its
                        // change goes along with the source.
                        if (calorificValueSource.IsHot)
                        {
                            _DeviceWidget.SetHotItem("EnableGasDensityPolling");
                        }
                        break;

                    case "1":
                        _DeviceWidget.ShowItem("CalorificValueSource");
                        _DeviceWidget.ShowItem("CalorificValuePollingSlot");
                        _DeviceWidget.HideItem("DEN_SuperiorCalrificVal");
                        _DeviceWidget.SetValue("EnableGasDensityPolling", 1);

                        if (calorificValueSource.IsHot)
                        {
                            // Only an empty slot (null or -1) gets a default, so a slot the user
                            // already chose is kept.
                            if ((_DeviceWidget.GetItem("CalorificValuePollingSlot").Value == null) ||
                                (Convert.ToInt16(_DeviceWidget.GetItem("CalorificValuePollingSlot").Value) == -1))
                            {
                                // Example: if PolledVariableCode1 holds Temperature, this gives 0.
                                // If neither polled variable holds Temperature or GasDensity, it
                                // gives -1, and the else branch below stores slot 0 instead.
                                int defaultSlot = GetAvailableDefaultSlot();
                                _DeviceWidget.SetHotItem("EnableGasDensityPolling");
                                _DeviceWidget.SetValue("CalorificValuePollingSlot", defaultSlot);
                                if (defaultSlot != -1)
                                {
                                    _DeviceWidget.SetHotItem("CalorificValuePollingSlot");
                                }
                                else
                                {
                                    _DeviceWidget.SetValue("CalorificValuePollingSlot", 0);
                                    _DeviceWidget.SetHotItem("CalorificValuePollingSlot");
                                }
                            }
                        }
                        // When the source was not edited and the device is online, the slot
                        // follows whichever polled variable holds CalorificValue. A result of -1
                        // leaves the slot untouched.
                        if (!calorificValueSource.IsHot)
                        {
                            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                int pressureDefaultSlot = GetCalorificValueAvaialableSlot();
                                if (pressureDefaultSlot != -1)
                                {
                                    _DeviceWidget.SetValue("CalorificValuePollingSlot", pressureDefaultSlot);
                                }
                            }
                        }
                        // Updates the layouts right after the slot may have changed.
                        EnableDisable_PollingSlotGroup();
                        break;

                    // When the source is hot, the controls keep their current visibility and the
                    // polling values are not touched.
                    case "3":
                        if (!calorificValueSource.IsHot)
                        {
                            _DeviceWidget.ShowItem("CalorificValueSource");
                            _DeviceWidget.HideItem("CalorificValuePollingSlot");
                            _DeviceWidget.HideLayout(CalorificValuePolling1Group);
                            _DeviceWidget.HideLayout(CalorificValuePolling2Group);

                            _DeviceWidget.HideItem("DEN_SuperiorCalrificVal");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the avaiable default slot for calorific value polling configuration
        /// </summary>
        /// <returns>returns the avaiable slot</returns>
        private int GetCalorificValueAvaialableSlot()
        {
            DataItem pv1ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode1");
            if ((pv1ProcessVariableCodeItem != null)
                && (pv1ProcessVariableCodeItem.Value != null)
                && (Convert.ToInt32(pv1ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.CalorificValue))
            {
                return 0;
            }

            DataItem pv2ProcessVariableCodeItem = _DeviceWidget.GetItem("PolledVariableCode2");
            if ((pv2ProcessVariableCodeItem != null)
                && (pv2ProcessVariableCodeItem.Value != null)
                && (Convert.ToInt32(pv2ProcessVariableCodeItem.DeviceValue) == (int)ProcessVariableCode.CalorificValue))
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
            var calorificValueSourceItem = _DeviceWidget.GetItem("CalorificValueSource");

            if (calorificValueSourceItem.Value != null)
            {
                if (calorificValueSourceItem.Value.ToString() == "1")
                {
                    var pollingSlotItem = _DeviceWidget.GetItem("CalorificValuePollingSlot");

                    if ((pollingSlotItem != null) && (pollingSlotItem.Value != null))
                    {
                        switch (pollingSlotItem.Value.ToString())
                        {
                            case "0":
                                _DeviceWidget.ShowLayout(CalorificValuePolling1Group);
                                _DeviceWidget.HideLayout(CalorificValuePolling2Group);
                                break;

                            case "1":
                                _DeviceWidget.HideLayout(CalorificValuePolling1Group);
                                _DeviceWidget.ShowLayout(CalorificValuePolling2Group);
                                break;
                        }
                    }
                }
                else
                {
                    _DeviceWidget.HideLayout(CalorificValuePolling1Group);
                    _DeviceWidget.HideLayout(CalorificValuePolling2Group);
                }
            }
        }

        /// <summary>
        /// Same search as the calorific one, but it looks for Temperature or GasDensity and checks
        /// only that each item exists before converting its DeviceValue. It returns 0, 1 or -1.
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

    }
}
