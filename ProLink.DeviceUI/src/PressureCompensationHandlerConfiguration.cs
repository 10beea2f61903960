/*
 * Mediates a pressure compensation screen. It swaps label texts by pressure type, shows, hides,
 * enables and disables items by pressure source, and keeps the pressure unit and pressure offset
 * from being edited together. Reads, device-side changes and user edits route into shared helpers
 * that recompute screen state from current item values. Moving the source to internal polling
 * picks a polling slot from the four polled variable codes. Moving to the external or fixed source
 * clears hot state on the previous slot's polling items through RefreshPollingitems, then sets the
 * slot to -1.
 */
using System;
using PLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Pressure compensation mediator.
    /// </summary>
    internal class PressureCompensationHandlerConfiguration : WidgetMediatorBase
    {
        /// <summary>
        /// Each array lists the three items tied to one polling slot: its control code, its tag,
        /// and the shared pressure polling slot. RefreshPollingitems picks an array by slot index 0
        /// to 3.
        /// </summary>
        private string[] _Polling1 = new string[] { "PollingControlCode1", DD_ItemNames.PollingTag1_Str8, DD_ItemNames.PressurePollingSlot };
        private string[] _Polling2 = new string[] { "PollingControlCode2", DD_ItemNames.PollingTag2_Str8, DD_ItemNames.PressurePollingSlot };
        private string[] _Polling3 = new string[] { DD_ItemNames.DEN_HARTPollControlCode3, DD_ItemNames.DEN_HARTPollingTag3, DD_ItemNames.PressurePollingSlot };
        private string[] _Polling4 = new string[] { DD_ItemNames.DEN_HARTPollControlCode4, DD_ItemNames.DEN_HARTPollingTag4, DD_ItemNames.PressurePollingSlot };

        /// <summary>
        /// This logger only records exceptions caught while clearing hot polling items.
        /// </summary>
        private readonly ILog _Log = LogManager.GetLogger(typeof(PressureCompensationHandlerConfiguration));
        /// <summary>
        /// Construction.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public PressureCompensationHandlerConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Initialize subscription
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Label switching applies only at software revision 17 or higher, and only when none
            // of the three listed feature flags is enabled. The source and offset steps below run
            // in every case.
            if(Device.Identity.SoftwareRevision >= 17 && !Device.IsFeatureEnabled(FeatureFlags.IsOrionViscomaster) && !Device.IsFeatureEnabled(FeatureFlags.IsOrionViscomasterDynamic) && !Device.IsFeatureEnabled(FeatureFlags.IsOrionViscDradatia))
            {
                SetPressureLabel();
            }
            // EnableDisableOffset runs after the source handler, so its enable and disable
            // decisions for the offset and unit items win over those made by the source handler.
            EnableDisable_PressureSource();
            EnableDisableOffset();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a device-side change of PressureType is handled. It refreshes the labels under
            // the same revision and feature conditions used after a read.
            switch (eventArgs.Item.Name)
            {
                case "PressureType":
                    {
                        if (Device.Identity.SoftwareRevision >= 17 && !Device.IsFeatureEnabled(FeatureFlags.IsOrionViscomaster) && !Device.IsFeatureEnabled(FeatureFlags.IsOrionViscomasterDynamic) && !Device.IsFeatureEnabled(FeatureFlags.IsOrionViscDradatia))
                        {
                            SetPressureLabel();
                        }
                        break;
                    }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            switch (eventArgs.Item.Name)
            {
                // A user change of source recomputes visibility, slot defaults and enable states
                // for the new source.
                case DD_ItemNames.PressureSource:
                    EnableDisable_PressureSource();
                    break;
                // Pressure unit and pressure offset lock each other. Editing one, which makes it
                // hot, disables the other, and returning it to not hot re-enables the other.
                case DD_ItemNames.PressureUnitCode:
                    {
                        if (eventArgs.Item.IsHot)
                        {
                            _DeviceWidget.DisableItem(DD_ItemNames.DEN_PressureOffset);
                        }
                        else
                        {
                            _DeviceWidget.EnableItem(DD_ItemNames.DEN_PressureOffset);
                        }
                        break;
                    }
                case DD_ItemNames.DEN_PressureOffset:
                    {
                        if (eventArgs.Item.IsHot)
                        {
                            _DeviceWidget.DisableItem(DD_ItemNames.PressureUnitCode);
                        }
                        else
                        {
                            _DeviceWidget.EnableItem(DD_ItemNames.PressureUnitCode);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads PressureType. A value of 0 selects the PressureUnit_Orion unit label and the gauge
        /// base pressure label; any other value selects the gas unit label and the absolute base
        /// pressure label. Nothing changes when the type item or its value is null. Each control is
        /// skipped when it is absent or not of the expected control class.
        /// </summary>
        private void SetPressureLabel()
        {
            EnumDataItem d = _DeviceWidget.GetItem(DD_ItemNames.PressureType) as EnumDataItem;

            if (d != null && d.Value != null)
            {
                SelectControl c = _DeviceWidget.GetControl(DD_ItemNames.PressureUnitCode) as SelectControl;

                if (c != null)
                {
                    if (Convert.ToInt16(d.Value) == 0)
                    {
                        c.SetLabelText(_DeviceWidget.ResourceProvider.GetString(DD_ItemNames.PressureUnit_Orion));
                    }
                    else
                    {
                        c.SetLabelText(_DeviceWidget.ResourceProvider.GetString(DD_ItemNames.PressureUnit_Gas));
                    }
                }

                TextControl te = _DeviceWidget.GetControl(DD_ItemNames.DEN_BasePressure) as TextControl;
                if (te != null)
                {
                    if (Convert.ToInt16(d.Value) == 0)
                    {
                        te.SetLabelText(_DeviceWidget.ResourceProvider.GetString(DD_ItemNames.DEN_BasePressureGauge));
                    }
                    else
                    {
                        te.SetLabelText(_DeviceWidget.ResourceProvider.GetString(DD_ItemNames.DEN_BasePressureAbsolute));
                    }
                }
            }
        }

        /// <summary>
        /// First disables the unit when the offset is hot, otherwise enables it. Then it disables
        /// the offset when the unit is hot or the source is Fixed_Value, otherwise enables it. With
        /// both items hot, both end up disabled.
        /// </summary>
        private void EnableDisableOffset()
        {
            DataItem d = _DeviceWidget.GetItem(DD_ItemNames.DEN_PressureOffset);

            if (d != null && d.IsHot)
            {
                _DeviceWidget.DisableItem(DD_ItemNames.PressureUnitCode);
            }
            else
            {
                _DeviceWidget.EnableItem(DD_ItemNames.PressureUnitCode);
            }

            DataItem pressureUnitCode = _DeviceWidget.GetItem(DD_ItemNames.PressureUnitCode);
            DataItem pressureSource = _DeviceWidget.GetItem(DD_ItemNames.PressureSource);

            if (pressureUnitCode != null && pressureUnitCode.IsHot)
            {
                _DeviceWidget.DisableItem(DD_ItemNames.DEN_PressureOffset);
            }
            else
            {
                // With the unit not hot, a fixed-value source still keeps the offset disabled.
                if (Convert.ToInt16(pressureSource.Value) == (short)PressureSources.Fixed_Value)
                {
                    _DeviceWidget.DisableItem(DD_ItemNames.DEN_PressureOffset);
                }
                else
                {
                    _DeviceWidget.EnableItem(DD_ItemNames.DEN_PressureOffset);
                }
            }
        }

        /// <summary>
        /// Switches on the string form of the pressure source value, handling "0" to "3" and
        /// ignoring anything else. It returns at once when the source item or its value is null.
        /// </summary>
        private void EnableDisable_PressureSource()
        {
            DataItem pressureSourceItem = _DeviceWidget.GetItem(DD_ItemNames.PressureSource);

            if (pressureSourceItem?.Value == null)
                return;

            // The slot item is fetched before the switch so cases 1 and 2 can clear the old slot's
            // polling items before overwriting the slot with -1.
            DataItem pollingSlotItem = _DeviceWidget.GetItem(DD_ItemNames.PressurePollingSlot);
            switch (pressureSourceItem.Value.ToString())
            {
                // For source 0, the source, unit, offset and polling slot items and the source
                // layout are all shown.
                case "0":
                    _DeviceWidget.ShowItem(DD_ItemNames.PressureSource);
                    _DeviceWidget.ShowItem(DD_ItemNames.PressureUnitCode);
                    _DeviceWidget.ShowLayout(DD_ItemNames.PressureSource);
                    _DeviceWidget.ShowItem(DD_ItemNames.DEN_PressureOffset);
                    _DeviceWidget.ShowItem(DD_ItemNames.PressurePollingSlot);

                    if (!pressureSourceItem.IsHot)
                    {
                        _DeviceWidget.HideItem(DD_ItemNames.External_PressureInput);
                    }

                    if (pressureSourceItem.IsHot)   // when the user changed the polling source from external to internal polling
                    {
                        // A default slot is filled only when none is chosen (null or -1). A scan
                        // result of -1 becomes slot 0, and either way the slot is marked hot.
                        if (_DeviceWidget.GetItem(DD_ItemNames.PressurePollingSlot).Value == null || Convert.ToInt16((_DeviceWidget.GetItem(DD_ItemNames.PressurePollingSlot).Value)) == -1)
                        {
                            int slot = GetAvailableDefaultSlot();
                            _DeviceWidget.SetValue(DD_ItemNames.PressurePollingSlot, slot);

                            if (slot != -1)
                            {
                                _DeviceWidget.SetHotItem(DD_ItemNames.PressurePollingSlot);
                            }
                            else
                            {
                                _DeviceWidget.SetValue(DD_ItemNames.PressurePollingSlot, 0);
                                _DeviceWidget.SetHotItem(DD_ItemNames.PressurePollingSlot);
                            }
                        }
                    }

                    if (!pressureSourceItem.IsHot && !Device.IsFeatureEnabled(FeatureFlags.IsSimulation) && !Device.IsFeatureEnabled(FeatureFlags.IsOffline))   // when the user switched the pressure source from Fixed and HART to Internal, should show Polling tag of the same
                    {
                        // This scan looks for PolledVaribale.PressureAI rather than
                        // ProcessPressure. If nothing matches, the slot keeps the value read from
                        // the device.
                        int pressureSlot = GetPressureAvaialableSlot();

                        if (pressureSlot != -1)
                        {
                            _DeviceWidget.SetValue(DD_ItemNames.PressurePollingSlot, pressureSlot);
                        }
                    }

                    _DeviceWidget.EnableItem(DD_ItemNames.PressureType);
                    // The offset is re-enabled only when the unit is not hot, which keeps the
                    // mutual lock. The comparison with true also covers a missing unit item.
                    if (_DeviceWidget.GetItem(DD_ItemNames.PressureUnitCode)?.IsHot != true)
                    {
                        _DeviceWidget.EnableItem(DD_ItemNames.DEN_PressureOffset);
                    }
                    break;

                // For source 1, the external input is shown only when the source came from the
                // device rather than a user edit.
                case "1":
                    if (!pressureSourceItem.IsHot)
                    {
                        _DeviceWidget.ShowItem(DD_ItemNames.External_PressureInput);   //show HART in read only method
                    }

                    // When a polling slot is pending as hot, its three polling items are cleared
                    // of hot state before the slot is overwritten.
                    if (pollingSlotItem != null && pollingSlotItem.IsHot)
                    {
                        RefreshPollingitems(Convert.ToInt16(pollingSlotItem.Value));
                    }

                    _DeviceWidget.SetValue(DD_ItemNames.PressurePollingSlot, -1); // for device to write -1

                    _DeviceWidget.EnableItem(DD_ItemNames.PressureType);
                    if (_DeviceWidget.GetItem(DD_ItemNames.PressureUnitCode)?.IsHot != true)
                    {
                        _DeviceWidget.EnableItem(DD_ItemNames.DEN_PressureOffset);
                    }
                    break;

                // For source 2, PressureType and the offset are disabled and the external input is
                // shown, whatever the hot state.
                case "2":
                    if (pollingSlotItem != null && pollingSlotItem.IsHot)
                    {
                        RefreshPollingitems(Convert.ToInt16(pollingSlotItem.Value));
                    }

                    _DeviceWidget.SetValue(DD_ItemNames.PressurePollingSlot, -1); // for device to write -1
                    _DeviceWidget.DisableItem(DD_ItemNames.PressureType);
                    _DeviceWidget.DisableItem(DD_ItemNames.DEN_PressureOffset);
                    _DeviceWidget.ShowItem(DD_ItemNames.External_PressureInput);   //show Fixed value in read only method 
                    break;

                // For source 3, only the external input's visibility is touched, and only when the
                // source is not hot.
                case "3":
                    if (!pressureSourceItem.IsHot)
                    {
                        _DeviceWidget.HideItem(DD_ItemNames.External_PressureInput);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the same scan as GetAvailableDefaultSlot but matches PolledVaribale.PressureAI. The
        /// highest matching slot index is returned, or -1 when none matches or all four items are
        /// absent.
        /// </summary>
        private int GetPressureAvaialableSlot()
        {
            int slot = -1;
            DataItem variable1 = _DeviceWidget.GetItem(DD_ItemNames.PolledVariableCode1);
            if (variable1 != null)
            {
                if (Convert.ToInt32(variable1.DeviceValue) == (int)PolledVaribale.PressureAI)
                {
                    slot = 0;
                }
            }

            DataItem variable2 = _DeviceWidget.GetItem(DD_ItemNames.PolledVariableCode2);
            if (variable2 != null)
            {
                if (Convert.ToInt32(variable2.DeviceValue) == (int)PolledVaribale.PressureAI)
                {
                    slot = 1;
                }
            }

            DataItem variable3 = _DeviceWidget.GetItem(DD_ItemNames.DEN_PolledVariable_Code3);
            if (variable3 != null)
            {
                if (Convert.ToInt32(variable3.DeviceValue) == (int)PolledVaribale.PressureAI)
                {
                    slot = 2;
                }
            }

            DataItem variable4 = _DeviceWidget.GetItem(DD_ItemNames.DEN_PolledVariable_Code4);
            if (variable4 != null)
            {
                if (Convert.ToInt32(variable4.DeviceValue) == (int)PolledVaribale.PressureAI)
                {
                    slot = 3;
                }
            }
            return slot;
        }

        /// <summary>
        /// Returns the highest slot from 0 to 3 whose polled variable DeviceValue equals
        /// PolledVaribale.ProcessPressure, or -1 when no slot matches.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            int slot = -1;
            DataItem variable1 = _DeviceWidget.GetItem(DD_ItemNames.PolledVariableCode1);
            if (variable1 != null)
            {
                if (Convert.ToInt32(variable1.DeviceValue) == (int)PolledVaribale.ProcessPressure)
                {
                    slot = 0;
                }
            }

            DataItem variable2 = _DeviceWidget.GetItem(DD_ItemNames.PolledVariableCode2);
            if (variable2 != null)
            {
                if (Convert.ToInt32(variable2.DeviceValue) == (int)PolledVaribale.ProcessPressure)
                {
                    slot = 1;
                }
            }

            DataItem variable3 = _DeviceWidget.GetItem(DD_ItemNames.DEN_PolledVariable_Code3);
            if (variable3 != null)
            {
                if (Convert.ToInt32(variable3.DeviceValue) == (int)PolledVaribale.ProcessPressure)
                {
                    slot = 2;
                }
            }

            DataItem variable4 = _DeviceWidget.GetItem(DD_ItemNames.DEN_PolledVariable_Code4);
            if (variable4 != null)
            {
                if (Convert.ToInt32(variable4.DeviceValue) == (int)PolledVaribale.ProcessPressure)
                {
                    slot = 3;
                }
            }
            return slot;
        }

        /// <summary>
        /// Copies the three item names for the given slot into a fresh array, wraps each in an
        /// Item, and asks the widget to clear their hot state. For a slot outside 0 to 3, the array
        /// keeps three null entries, and those still reach new Item.
        /// </summary>
        private void RefreshPollingitems(int slot)
        {
            string[] itemNames = new string[3];

            ItemCollection items = new ItemCollection();

            switch (slot)
            {
                case 0:
                    Array.Copy(_Polling1, itemNames, 3);
                    break;

                case 1:
                    Array.Copy(_Polling2, itemNames, 3);
                    break;

                case 2:
                    Array.Copy(_Polling3, itemNames, 3);
                    break;

                case 3:
                    Array.Copy(_Polling4, itemNames, 3);
                    break;
            }

            foreach (string name in itemNames)
            {
                items.Add(new Item(name));
            }

            // An exception from ClearHotItems is logged and not rethrown, so the caller goes on to
            // set the slot to -1.
            try
            {
                _DeviceWidget.ClearHotItems(items);
            }
            catch (Exception ex)
            {
                _Log.Error("Exception Captured", ex);
            }
        }
    }
}
