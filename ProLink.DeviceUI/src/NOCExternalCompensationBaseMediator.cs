/*
 * Drives the layout of a four-slot pressure compensation screen from device and user values.
 * EnableDisableGroup runs after every read and whenever the device changes the enable flag. It
 * sets whether the density-coefficient items are editable, then either hides every pressure-source
 * control or shows the source selector and runs EnableDisable_PressureSource followed by
 * EnableDisable_PollingSlotGroup. User and device changes to PressureSource or PressurePollingSlot
 * rerun only the matching step. The slot value -1 is state shared between the steps: sources 0 and
 * 2 write it, and source 1 reads it as "no slot chosen yet".
 */
namespace ProLink.DeviceUI
{
    using System;
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// Variant of pressure compensation with four polling slots (0 to 3), a third source option
    /// (2), and density pressure-coefficient items. Only slots 0 and 1 have polling groups on
    /// screen.
    /// </summary>
    public class NOCExternalCompensationBaseMediator : WidgetMediatorBase
    {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Layout names for slots 0 and 1. Slots 2 and 3 have no layout, so selecting them hides
        /// both of these.
        /// </summary>
        private const string ExternalPolling1Group = "PressureExternalPolling1";
        private const string ExternalPolling2Group = "PressureExternalPolling2";

        public NOCExternalCompensationBaseMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Nothing is set at subscription. The layout is built by AfterReadItems and the
        /// value-change handlers instead.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Rebuilds the whole layout after every read, so the screen follows the latest device
        /// values, including the enable flag and the density item.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            this.EnableDisableGroup();
        }

        /// <summary>
        /// The method 'EnableDisableGroup' Enable Disable, Hide Show the operator options on the screen.
        /// </summary>
        private void EnableDisableGroup()
        {
            try
            {
                // The density item may be absent from the widget. In that case the coefficient
                // items are left as they are and the pressure-source layout still runs.
                DataItem writableDensityCoefficientEnableDisableStatus = this._DeviceWidget.GetItem("EnablePressureCompForDensityCalculations");

                if (writableDensityCoefficientEnableDisableStatus != null)
                {
                    if (writableDensityCoefficientEnableDisableStatus.Value != null)
                    {
                        // The density pressure-coefficient items are editable only while density
                        // pressure compensation is on. A null value leaves them unchanged.
                        if (Convert.ToBoolean(writableDensityCoefficientEnableDisableStatus.Value))
                        {
                            this._DeviceWidget.EnableOrDisableItems(true, "OilDensityPressureCoefficient", "ReferencePressure");
                        }
                        else
                        {
                            this._DeviceWidget.EnableOrDisableItems(false, "OilDensityPressureCoefficient", "ReferencePressure");
                        }
                    }
                }

                // A missing item or null value counts as disabled, which hides all pressure-source
                // controls.
                if (!Convert.ToBoolean(this._DeviceWidget.GetItem("EnableCoriolisPressureComp")?.Value))
                {
                    this._DeviceWidget.HideItem("PressureSource");
                    this._DeviceWidget.HideItem("External_PressureInput");
                    this._DeviceWidget.HideItem("PressurePollingSlot");
                    this._DeviceWidget.HideGroup(ExternalPolling1Group);
                    this._DeviceWidget.HideGroup(ExternalPolling2Group);
                }
                else
                {
                    // This undoes the hide from the disabled branch when the flag turns back on.
                    this._DeviceWidget.ShowItem("PressureSource");
                    // Source layout runs first because it may set PressurePollingSlot, which the
                    // slot-group step then reads.
                    this.EnableDisable_PressureSource();
                    this.EnableDisable_PollingSlotGroup();
                }

            }
            catch (Exception exce)
            {
                // Errors are logged and swallowed, so a failure leaves the layout partly updated
                // instead of failing the read.
                this.log.Error<Exception>("Exception captured at NOCExternalCompensationBaseMediator under EnableDisableGroup", exce);
            }
        }

        /// <summary>
        /// Only source and slot edits are handled here. Any other item name changes nothing beyond
        /// the base handling.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            string itemName = eventArgs.Item.Name;
            switch (itemName)
            {
                case "PressureSource":
                    {
                        this.EnableDisable_PressureSource();
                        break;
                    }

                case "PressurePollingSlot":
                    {
                        this.EnableDisable_PollingSlotGroup();
                        break;
                    }
            }
        }

        /// <summary>
        /// Unlike user edits, a device change to the enable flag reruns the full layout, so the
        /// density items and every pressure-source control are refreshed together.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            string itemName = eventArgs.Item.Name;

            switch (itemName)
            {
                case "EnableCoriolisPressureComp":
                    {
                        this.EnableDisableGroup();
                        break;
                    }

                case "PressureSource":
                    {
                        this.EnableDisable_PressureSource();
                        break;
                    }

                case "PressurePollingSlot":
                    {
                        this.EnableDisable_PollingSlotGroup();
                        break;
                    }
            }
        }

        /// <summary>
        /// The method 'EnableDisable_PressureSource' Enable Disable, Hide Show the Pressure Source contents on the screen.
        /// </summary>
        private void EnableDisable_PressureSource()
        {
            // Values are compared as strings. A null value, or any string other than "0", "1" or
            // "2", changes nothing.
            DataItem pressureSource = this._DeviceWidget.GetItem("PressureSource");
            if (pressureSource.Value != null)
            {
                string presureSource2 = pressureSource.Value.ToString();
                switch (presureSource2)
                {
                    case "0":
                        {
                            // Fixed pressure: the fixed input and the unit code are shown, and
                            // every polling control is hidden.
                            this._DeviceWidget.ShowItem("PressureSource");
                            this._DeviceWidget.ShowItem("External_PressureInput");
                            this._DeviceWidget.HideItem("PressurePollingSlot");
                            this._DeviceWidget.ShowItem("PressureUnitCode");
                            this._DeviceWidget.ShowLayout("PressureSource");
                            this._DeviceWidget.HideLayout(ExternalPolling1Group);
                            this._DeviceWidget.HideLayout(ExternalPolling2Group);
                            // -1 marks "no slot". Source 1 relies on this to trigger picking a
                            // default slot.
                            this._DeviceWidget.SetValue("PressurePollingSlot", -1);
                            break;
                        }

                    case "1":
                        {
                            this._DeviceWidget.ShowItem("PressureSource");
                            this._DeviceWidget.ShowItem("PressureUnitCode");
                            this._DeviceWidget.ShowLayout("PressureSource");
                            this._DeviceWidget.HideItem("External_PressureInput");
                            this._DeviceWidget.ShowItem("PressurePollingSlot");

                            // Only a user switch to polling picks a default slot, and only when
                            // none is set yet. If no slot is free, slot 0 is still chosen and
                            // marked for writing.
                            if (pressureSource.IsHot)
                            {
                                // Example: the user switches from 0 to 1 while the slot holds -1,
                                // and the device codes are 53 and 251. GetAvailableDefaultSlot
                                // then returns 1, which is set and marked hot.
                                if (this._DeviceWidget.GetItem("PressurePollingSlot").Value == null || Convert.ToInt16(this._DeviceWidget.GetItem("PressurePollingSlot").Value) == -1)
                                {
                                    int slot = this.GetAvailableDefaultSlot();
                                    // When the search returns -1, this briefly stores -1, and the
                                    // else branch then replaces it with 0.
                                    this._DeviceWidget.SetValue("PressurePollingSlot", slot);
                                    if (slot != -1)
                                    {
                                        this._DeviceWidget.SetHotItem("PressurePollingSlot");
                                    }
                                    else
                                    {
                                        this._DeviceWidget.SetValue("PressurePollingSlot", 0);
                                        this._DeviceWidget.SetHotItem("PressurePollingSlot");
                                    }
                                }
                            }

                            // On a device refresh with a live connection, the slot already polling
                            // pressure (code 53) is shown. In simulation or offline there is no
                            // polled data to go by.
                            if (!pressureSource.IsHot && !this.Device.IsFeatureEnabled("IsSimulation") && !this.Device.IsFeatureEnabled("IsOffline"))
                            {
                                // Example: device codes 251 and 53 give slot 1. That slot is set
                                // but not marked hot, because it mirrors the device. When no slot
                                // polls pressure, the current slot value is kept, and -1 then
                                // leaves both groups unchanged.
                                int slot = this.GetPressureAvaialableSlot();
                                if (slot != -1)
                                {
                                    this._DeviceWidget.SetValue("PressurePollingSlot", slot);
                                }
                            }

                            // Applies group visibility for whatever slot value this case ended
                            // with.
                            this.EnableDisable_PollingSlotGroup();
                            break;
                        }

                    // Source 2 hides both the fixed input and the polling controls, and clears the
                    // slot to -1.
                    case "2":
                        {
                            this._DeviceWidget.ShowItem("PressureSource");
                            this._DeviceWidget.HideItem("External_PressureInput");
                            this._DeviceWidget.HideItem("PressurePollingSlot");
                            this._DeviceWidget.HideLayout(ExternalPolling1Group);
                            this._DeviceWidget.HideLayout(ExternalPolling2Group);
                            // Clearing to -1 here means a later switch to source 1 by the user
                            // picks a fresh default slot.
                            this._DeviceWidget.SetValue("PressurePollingSlot", -1);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The method 'GetPressureAvaialableSlot' returns the Pressure Avaiable device variable polling slot.
        /// </summary>
        /// <returns>returns the Pressure Avaiable device variable polling slot.</returns>
        private int GetPressureAvaialableSlot()
        {
            // Checks slots 0 to 3 in order and returns the first one whose device value is 53, so
            // the lowest slot wins when several poll pressure. Missing items are skipped.
            // Convert.ToInt32 turns a null device value into 0, so it never matches.
            DataItem pressureTag1 = this._DeviceWidget.GetItem("PolledVariableCode1");
            if (pressureTag1 != null && Convert.ToInt32(pressureTag1.DeviceValue) == 53)
            {
                return 0;
            }

            DataItem pressureTag2 = this._DeviceWidget.GetItem("PolledVariableCode2");
            if (pressureTag2 != null && Convert.ToInt32(pressureTag2.DeviceValue) == 53)
            {
                return 1;
            }

            DataItem pressureTag3 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (pressureTag3 != null && Convert.ToInt32(pressureTag3.DeviceValue) == 53)
            {
                return 2;
            }

            DataItem pressureTag4 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (pressureTag4 != null && Convert.ToInt32(pressureTag4.DeviceValue) == 53)
            {
                return 3;
            }

            // No slot polls pressure. The caller then leaves the slot value unchanged.
            return -1;
        }

        /// <summary>
        /// The method 'EnableDisable_PollingSlotGroup' Enable Disable, Hide Show the PollingSlotGroup on the screen.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            // Does nothing when the source value is null. Under source 1, it also does nothing for
            // a missing or null slot.
            DataItem pressureSource = this._DeviceWidget.GetItem("PressureSource");
            if (pressureSource.Value != null)
            {
                if (pressureSource.Value.ToString() == "1")
                {
                    DataItem poolingSlot = this._DeviceWidget.GetItem("PressurePollingSlot");
                    if (poolingSlot != null)
                    {
                        if (poolingSlot.Value != null)
                        {
                            string presureSource2 = poolingSlot.Value.ToString();
                            // A slot value of -1, or any other value not listed, leaves both
                            // groups as they are.
                            switch (presureSource2)
                            {
                                case "0":
                                    {
                                        this._DeviceWidget.ShowLayout(ExternalPolling1Group);
                                        this._DeviceWidget.HideLayout(ExternalPolling2Group);
                                        break;
                                    }

                                case "1":
                                    {
                                        this._DeviceWidget.HideLayout(ExternalPolling1Group);
                                        this._DeviceWidget.ShowLayout(ExternalPolling2Group);
                                        break;
                                    }

                                // Slots 2 and 3 have no group on this screen, so both groups are
                                // hidden.
                                case "2":
                                case "3":
                                    {
                                        this._DeviceWidget.HideLayout(ExternalPolling1Group);
                                        this._DeviceWidget.HideLayout(ExternalPolling2Group);
                                        break;
                                    }
                            }
                        }
                    }
                }
                else
                {
                    // Any source other than 1 hides both groups. A slot change made while polling
                    // is off therefore never reveals them.
                    this._DeviceWidget.HideLayout(ExternalPolling1Group);
                    this._DeviceWidget.HideLayout(ExternalPolling2Group);
                }
            }
        }

        /// <summary>
        /// The methods returns the default value for Polling slot. if slot 1 and 2 is occupied the it return the slot 3 or return the default value.
        /// </summary>
        /// <returns>default polling slot.</returns>
        private int GetAvailableDefaultSlot()
        {
            // Checks slots 0 to 3 in order and returns the first slot whose device value is 251 or
            // 250. Example: device codes 53, 250, 251 and 251 give 1. Missing items are skipped,
            // and a null device value converts to 0, so that slot counts as occupied.
            DataItem variableCode1 = this._DeviceWidget.GetItem("PolledVariableCode1");
            if (variableCode1 != null)
            {
                if (Convert.ToInt32(variableCode1.DeviceValue) == 251 || Convert.ToInt32(variableCode1.DeviceValue) == 250)
                {
                    return 0;
                }
            }

            DataItem variableCode2 = this._DeviceWidget.GetItem("PolledVariableCode2");
            if (variableCode2 != null)
            {
                if (Convert.ToInt32(variableCode2.DeviceValue) == 251 || Convert.ToInt32(variableCode2.DeviceValue) == 250)
                {
                    return 1;
                }
            }

            DataItem variableCode3 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (variableCode3 != null)
            {
                if (Convert.ToInt32(variableCode3.DeviceValue) == 251 || Convert.ToInt32(variableCode3.DeviceValue) == 250)
                {
                    return 2;
                }
            }

            DataItem variableCode4 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (variableCode4 != null)
            {
                if (Convert.ToInt32(variableCode4.DeviceValue) == 251 || Convert.ToInt32(variableCode4.DeviceValue) == 250)
                {
                    return 3;
                }
            }

            // Every slot is occupied or missing. The caller then falls back to slot 0 and marks it
            // hot.
            return -1;
        }
    }
}
