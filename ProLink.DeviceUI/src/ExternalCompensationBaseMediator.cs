/*
 * Manages the external pressure compensation screen using two polled variable codes,
 * PolledVariableCode1 and PolledVariableCode2. On subscription, setValueOnLoad reads both codes
 * from the device and seeds the screen items PresureSource and PollingSlot. After every read,
 * EnableDisableGroup works out which groups and items are visible, and UserValueChanged makes the
 * same kind of changes when the user edits those items. PressureUnitCode and
 * FlowCalibrationPressure lock each other: while one is hot, the other is disabled. Choosing
 * source 0 stages 251 in both codes, while choosing source 1 asks SlotAvailable which slot should
 * carry pressureVariableCode.
 */
namespace ProLink.DeviceUI
{
    using System;
    using ProLink.Core;
    using ProLink.Core.Client;

    using ProLink.Infrastructure;

    public class ExternalCompensationBaseMediator : WidgetMediatorBase
    {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Data item whose boolean value decides whether any of the three compensation groups is
        /// shown.
        /// </summary>
        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        /// <summary>
        /// Slot 0 always maps to ExternalPolling1Group and slot 1 to ExternalPolling2Group, in
        /// every branch that toggles them.
        /// </summary>
        private const string ExternalPolling1Group = "PressureExternalPolling1";
        private const string ExternalPolling2Group = "PressureExternalPolling2";
        private const string PressureSource = "PressureSource";
        /// <summary>
        /// Code that marks a slot as polling pressure; it is compared against both codes on load,
        /// on refresh and during slot selection.
        /// </summary>
        private const int pressureVariableCode = 53;

        public ExternalCompensationBaseMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Called by the main window before closing a widget region.
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Runs after the base close logic and clears only the hot flags tagged with the source
            // "Screen".
            this._DeviceWidget.ClearHotItemsBySource("Screen");
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Runs after the base subscription so PresureSource and PollingSlot start from the
            // device's current codes before the first refresh.
            this.setValueOnLoad();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Group visibility is recomputed first, then the two pressure items are locked against
            // each other, and hot flags tagged "Screen" are cleared last.
            this.EnableDisableGroup();

            // Repeats the lock from UserValueChanged so it also holds after a read: a hot item
            // disables its partner, and otherwise the partner is enabled. A missing item leaves
            // its partner as it was.
            DataItem item = this._DeviceWidget.GetItem("PressureUnitCode");
            if (item != null)
            {
                if (item.IsHot)
                {
                    this._DeviceWidget.DisableItem("FlowCalibrationPressure");
                }
                else
                {
                    this._DeviceWidget.EnableItem("FlowCalibrationPressure");
                }
            }

            DataItem item2 = this._DeviceWidget.GetItem("FlowCalibrationPressure");
            if (item2 != null)
            {
                if (item2.IsHot)
                {
                    this._DeviceWidget.DisableItem("PressureUnitCode");
                }
                else
                {
                    this._DeviceWidget.EnableItem("PressureUnitCode");
                }
            }

            // Clearing comes after the two IsHot checks above, so those checks see the hot state
            // from before the clear.
            this._DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// The method 'EnableDisableGroup' Enable Disable, Hide Show the operator options on the screen.
        /// </summary>
        private void EnableDisableGroup()
        {
            // Any exception thrown during the refresh is logged and swallowed, so groups keep
            // whatever visibility the earlier steps already set.
            try
            {
                //// if EnableCoriolisPressureComp is false then hide all the Compensation Groups.
                //// if EnableCoriolisPressureComp is true then check the Polling Variable Tags available in the device.
                //// If EnableCoriolisPressureComp is already hot item then it will not reload the setting. 

                DataItemDefinition pressureCoefficeintDef = this.Device.GetDataItemDefinition(EnableCoriolisPressureComp);
                DataItem pressureCoefficeint = this._DeviceWidget.GetItem(EnableCoriolisPressureComp);

                // Without a definition for EnableCoriolisPressureComp on the device, the screen is
                // left unchanged.
                if (pressureCoefficeintDef != null)
                {
                    // False hides PressureSource and both polling groups; true shows
                    // PressureSource and goes on to choose between the polling layout and the
                    // direct input.
                    bool pressure1 = Convert.ToBoolean(this._DeviceWidget.GetItem(EnableCoriolisPressureComp)?.Value);
                    if (!pressureCoefficeint.IsHot)
                    {
                        if (!pressure1)
                        {
                            this._DeviceWidget.HideGroup(PressureSource);
                            this._DeviceWidget.HideGroup(ExternalPolling1Group);
                            this._DeviceWidget.HideGroup(ExternalPolling2Group);
                        }
                        else
                        {
                            this._DeviceWidget.ShowGroup(PressureSource);
                            DataItem pressureSource = this._DeviceWidget.GetItem("PresureSource");
                            DataItem variableCode1 = this._DeviceWidget.GetItem("PolledVariableCode1");
                            DataItem variableCode2 = this._DeviceWidget.GetItem("PolledVariableCode2");
                            int polledVariable1 = Convert.ToInt32(variableCode1.Value);
                            int polledVariable2 = Convert.ToInt32(variableCode2.Value);
                            // Both codes at 251 (the value that choosing source 0 stages) give
                            // source 0, and either code equal to pressureVariableCode gives source
                            // 1. Any other pair keeps the current PresureSource value. Example:
                            // codes 251 and 53 fail the first test and pass the second, giving 1.
                            if (polledVariable1 == 251 && polledVariable2 == 251)
                            {
                                pressureSource.Value = 0;
                            }
                            else if (polledVariable1 == pressureVariableCode || polledVariable2 == pressureVariableCode)
                            {
                                pressureSource.Value = 1;
                            }

                            // Compared as text, so an int 1 and a string "1" both select the
                            // polling layout; any other value shows the direct
                            // External_PressureInput instead.
                            if (pressureSource.Value.ToString() == "1")
                            {
                                // A code of 0 hides that slot's polling tag; any other code shows
                                // it.
                                if (polledVariable1 == 0)
                                {
                                    this._DeviceWidget.HideItem("PollingTag1_Str8");
                                }
                                else
                                {
                                    this._DeviceWidget.ShowItem("PollingTag1_Str8");
                                }

                                if (polledVariable2 == 0)
                                {
                                    this._DeviceWidget.HideItem("PollingTag2_Str8");
                                }
                                else
                                {
                                    this._DeviceWidget.ShowItem("PollingTag2_Str8");
                                }

                                // PollingSlot "1" shows the second polling group and "0" the
                                // first. Any other value leaves both groups as they were but still
                                // hides the direct input above.
                                DataItem pollingSlot = (DataItem)this._DeviceWidget.GetItem("PollingSlot");

                                if (pollingSlot.Value.ToString() == "1")
                                {
                                    this._DeviceWidget.HideItem("External_PressureInput");
                                    this._DeviceWidget.HideGroup(ExternalPolling1Group);
                                    this._DeviceWidget.ShowGroup(ExternalPolling2Group);
                                    this._DeviceWidget.ShowItem("PollingSlot");
                                }

                                if (pollingSlot.Value.ToString() == "0")
                                {
                                    this._DeviceWidget.HideItem("External_PressureInput");
                                    this._DeviceWidget.ShowGroup(ExternalPolling1Group);
                                    this._DeviceWidget.HideGroup(ExternalPolling2Group);
                                    this._DeviceWidget.ShowItem("PollingSlot");
                                }
                            }
                            else
                            {
                                // Direct input layout: External_PressureInput is shown, and both
                                // polling groups and the slot chooser are hidden.
                                this._DeviceWidget.ShowItem("External_PressureInput");
                                this._DeviceWidget.HideGroup(ExternalPolling1Group);
                                this._DeviceWidget.HideGroup(ExternalPolling2Group);
                                this._DeviceWidget.HideItem("PollingSlot");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error<Exception>("Pressure Compensation Exception Captured in EnableDisableMetho", ex);
            }
        }

        /// <summary>
        /// The method 'setValueOnLoad' set the value on Load for the Pressure Pressource and PollingSlot.
        /// </summary>
        private void setValueOnLoad()
        {
            // Reads straight from the device rather than from widget items, so the seed matches
            // the codes the device holds now.
            int polledVariable1 = this.Device.ReadValue<int>("PolledVariableCode1");
            int polledVariable2 = this.Device.ReadValue<int>("PolledVariableCode2");

            // The two conditions are complements, so exactly one PresureSource write happens: 1
            // when either code equals pressureVariableCode, otherwise 0.
            if (polledVariable1 != pressureVariableCode && polledVariable2 != pressureVariableCode)
            {
                this._DeviceWidget.SetValue("PresureSource", (int)0);
            }

            if (polledVariable1 == pressureVariableCode || polledVariable2 == pressureVariableCode)
            {
                this._DeviceWidget.SetValue("PresureSource", (int)1);
            }

            // PollingSlot points at the slot that holds pressure, with slot 0 winning if both do;
            // if neither does, PollingSlot is not written. Example: codes 12 and 53 give
            // PresureSource 1 and PollingSlot 1.
            if (polledVariable1 == pressureVariableCode)
            {
                this._DeviceWidget.SetValue("PollingSlot", (int)0);
            }
            else if (polledVariable2 == pressureVariableCode)
            {
                this._DeviceWidget.SetValue("PollingSlot", (int)1);
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Dispatches on the edited item's name; any name not listed below gets only the base
            // handling.
            string itemName = eventArgs.Item.Name;
            switch (itemName)
            {
                /////// The methods disable and Enables the Pressure Unit Code and Flow caliberation Pressure Controls if on is hot. 
                case "PressureUnitCode":
                    {
                        if (eventArgs.Item.IsHot)
                        {
                            this._DeviceWidget.DisableItem("FlowCalibrationPressure");
                        }
                        else
                        {
                            this._DeviceWidget.EnableItem("FlowCalibrationPressure");
                        }

                        break;
                    }

                case "FlowCalibrationPressure":
                    {
                        if (eventArgs.Item.IsHot)
                        {
                            this._DeviceWidget.DisableItem("PressureUnitCode");
                        }
                        else
                        {
                            this._DeviceWidget.EnableItem("PressureUnitCode");
                        }

                        break;
                    }

                case "PresureSource":
                    {
                        // Only the text values "0" and "1" change the layout; any other value
                        // falls through with no effect.
                        string presureSource1 = eventArgs.Item.Value.ToString();
                        switch (presureSource1)
                        {
                            case "0":
                                {
                                    this._DeviceWidget.ShowItem("External_PressureInput");
                                    this._DeviceWidget.HideGroup(ExternalPolling1Group);
                                    this._DeviceWidget.HideGroup(ExternalPolling2Group);
                                    this._DeviceWidget.HideItem("PollingSlot");

                                    // When this choice is hot, both codes are staged as 251 and
                                    // marked hot, and the PollingSlot hot flag is cleared.
                                    if (eventArgs.Item.IsHot)
                                    {
                                        DataItem pollingSlot = this._DeviceWidget.GetItem("PollingSlot");

                                        this._DeviceWidget.SetValue("PolledVariableCode1", 251);
                                        this._DeviceWidget.SetHotItem("PolledVariableCode1");
                                        this._DeviceWidget.SetValue("PolledVariableCode2", 251);
                                        this._DeviceWidget.SetHotItem("PolledVariableCode2");

                                        this._DeviceWidget.ClearHotItem("PollingSlot");
                                    }
                                    else
                                    {
                                        // When the choice is not hot, PollingSlot goes back to its
                                        // device value if it has one, and the two codes stop being
                                        // hot.
                                        if (this._DeviceWidget.GetItem("PollingSlot").DeviceValue != null)
                                        {
                                            this._DeviceWidget.GetItem("PollingSlot").Value = this._DeviceWidget.GetItem("PollingSlot").DeviceValue;
                                        }

                                        this._DeviceWidget.ClearHotItem("PolledVariableCode1");
                                        this._DeviceWidget.ClearHotItem("PolledVariableCode2");
                                    }

                                    break;
                                }
                            case "1":
                                {
                                    // Removes any hot 251 codes left by an earlier source 0 choice
                                    // before the slot chooser replaces the direct input.
                                    this._DeviceWidget.ClearHotItem("PolledVariableCode1");
                                    this._DeviceWidget.ClearHotItem("PolledVariableCode2");
                                    this._DeviceWidget.HideItem("External_PressureInput");
                                    this._DeviceWidget.ShowItem("PollingSlot");
                                    // 3 is only an initial value; SlotAvailable sets both out
                                    // values on every path before they are used.
                                    int slot = 3;
                                    bool isPressureFoundInotherslot = false;
                                    if (eventArgs.Item.IsHot)
                                    {
                                        // The chosen slot is staged, and it is marked hot only
                                        // when pressure is not already in the partner slot. With
                                        // no slot found, slot 0 is staged and marked hot. Example:
                                        // device codes 251 and 53 give Slot 1 with the flag set,
                                        // so PollingSlot shows 1 without being marked hot.
                                        if (this.SlotAvailable(out slot, out isPressureFoundInotherslot))
                                        {
                                            this._DeviceWidget.SetValue("PollingSlot", slot);
                                            if (!isPressureFoundInotherslot)
                                            {
                                                this._DeviceWidget.SetHotItem("PollingSlot");
                                            }
                                        }
                                        else
                                        {
                                            this._DeviceWidget.SetValue("PollingSlot", 0);
                                            this._DeviceWidget.SetHotItem("PollingSlot");
                                        }
                                    }

                                    // Shows the group for the current PollingSlot: "1" selects the
                                    // second group, and any other non-null value selects the
                                    // first. A null value changes neither.
                                    if (this._DeviceWidget.GetItem("PollingSlot").Value != null && this._DeviceWidget.GetItem("PollingSlot").Value.ToString() == "1")
                                    {
                                        this._DeviceWidget.HideGroup(ExternalPolling1Group);
                                        this._DeviceWidget.ShowGroup(ExternalPolling2Group);
                                    }
                                    else if (this._DeviceWidget.GetItem("PollingSlot").Value != null)
                                    {
                                        this._DeviceWidget.ShowGroup(ExternalPolling1Group);
                                        this._DeviceWidget.HideGroup(ExternalPolling2Group);
                                    }

                                    break;
                                }
                        }

                        break;
                    }

                case "PollingSlot":
                    {
                        // Toggles the two polling groups for the chosen slot; values other than
                        // "0" and "1" change nothing.
                        string presureSource2 = eventArgs.Item.Value.ToString();
                        switch (presureSource2)
                        {
                            case "0":
                                {
                                    this._DeviceWidget.ShowGroup(ExternalPolling1Group);
                                    this._DeviceWidget.HideGroup(ExternalPolling2Group);
                                    break;
                                }
                            case "1":
                                {
                                    this._DeviceWidget.HideGroup(ExternalPolling1Group);
                                    this._DeviceWidget.ShowGroup(ExternalPolling2Group);
                                    break;
                                }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Returns true when either slot's device value is 251 (free). Slot 0 is preferred. If the
        /// free slot's partner already polls pressure, Slot points at the partner and
        /// isPressureFoundInotherslot is true. Returns false if an item is missing or both slots
        /// are in use, unless slot 1 already polls pressure.
        /// </summary>
        private bool SlotAvailable(out int Slot, out bool isPressureFoundInotherslot)
        {
            // Checks DeviceValue, the value read from the device, and ignores any staged edit.
            // Example: codes 53 and 251 skip the first branch, set Slot 1 in the second, then move
            // to Slot 0 with the flag true. Example: codes 40 and 60 return false with Slot still
            // 3.
            Slot = 03;
            isPressureFoundInotherslot = false;
            DataItem variableCode1 = this._DeviceWidget.GetItem("PolledVariableCode1");
            DataItem variableCode2 = this._DeviceWidget.GetItem("PolledVariableCode2");

            if (variableCode1 != null && variableCode2 != null)
            {
                // Both codes at 251 take this branch and give Slot 0 with the flag false.
                if (Convert.ToInt32(variableCode1.DeviceValue) == 251)
                {
                    Slot = 0;
                    if (Convert.ToInt32(variableCode2.DeviceValue) == pressureVariableCode)
                    {
                        Slot = 1;
                        isPressureFoundInotherslot = true;
                    }

                    return true;
                }

                if (Convert.ToInt32(variableCode2.DeviceValue) == 251)
                {
                    Slot = 1;
                    if (Convert.ToInt32(variableCode1.DeviceValue) == pressureVariableCode)
                    {
                        Slot = 0;
                        isPressureFoundInotherslot = true;
                    }

                    return true;
                }

                if (Convert.ToInt32(variableCode2.DeviceValue) == pressureVariableCode)
                {
                    Slot = 1;
                    isPressureFoundInotherslot = true;
                    return true;
                }

                return false;
            }

            return false;
        }
    }
}
