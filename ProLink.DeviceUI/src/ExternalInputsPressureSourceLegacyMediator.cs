/*
 * Drives the pressure compensation screen for external inputs: which pressure items are enabled or
 * shown, which external polling layout is visible, and which polling slot is chosen when pressure
 * is polled. EnableDisableGroup is the entry point after reads and device value changes. It gates
 * everything on EnableCoriolisPressureComp and, when compensation is on, hands off to
 * EnableDisable_PressureSource and EnableDisable_PollingSlotGroup. User edits to PressureSource or
 * PressurePollingSlot call those two directly. Slot choice scans four polled-variable codes, one
 * per slot index 0 to 3, through GetAvailableDefaultSlot and GetPressureAvaialableSlot.
 */
using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class ExternalInputsPressureSourceLegacyMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        /// <summary>
        /// This item name is checked both as a device definition and as a widget item, and it
        /// switches the whole screen between compensation off and on.
        /// </summary>
        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        /// <summary>
        /// Layout names for polling slots 0 to 3. Only the first two are ever shown, by
        /// EnableDisable_PollingSlotGroup; the last two are only ever hidden.
        /// </summary>
        private const string ExternalPolling1Group = "PressureExternalPolling1";
        private const string ExternalPolling2Group = "PressureExternalPolling2";
        private const string ExternalPolling3Group = "PressureExternalPolling3";
        private const string ExternalPolling4Group = "PressureExternalPolling4";

        public ExternalInputsPressureSourceLegacyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region Overridden Methods

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // The as cast yields null when the control is missing or is not a status control, and
            // then no status is set.
            IProLinkStatusControl extLinkControl = _DeviceWidget.GetControl("ExternalCompensationLink") as IProLinkStatusControl;
            if (extLinkControl != null)
            {
                extLinkControl.SetStatus("True");
            }
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {

            base.AfterReadItems(source, eventArgs);
            EnableDisableGroup();
        }

        /// <summary>
        /// If the device has no EnableCoriolisPressureComp definition, nothing on the screen
        /// changes. Otherwise, a widget item whose DeviceValue is false, null or missing counts as
        /// compensation off, since Convert.ToBoolean returns false for null.
        /// </summary>
        private void EnableDisableGroup()
        {
            DataItemDefinition enableCoriolisPressureCompDefn = Device.GetDataItemDefinition(EnableCoriolisPressureComp);
            IProLinkControl pressureStatusNote = _DeviceWidget.GetControl("EnablePressureStatusNote");
            if (enableCoriolisPressureCompDefn != null)
            {
                if (!Convert.ToBoolean(((DataItem)_DeviceWidget.GetItem(EnableCoriolisPressureComp))?.DeviceValue))
                {
                    // With compensation off, the source and external input are disabled, yet
                    // External_PressureInput stays visible. The slot picker and polling layouts 1
                    // and 2 are hidden, and the status note is shown.
                    _DeviceWidget.EnableOrDisableItems(false, new string[] { "PressureSource","External_PressureInput" });
                    _DeviceWidget.ShowItem("External_PressureInput");
                    _DeviceWidget.HideItem("PressurePollingSlot");
                    // Only in simulation or offline mode is the source forced back to 0; with a
                    // live device the stored source is left alone.
                    if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                        _DeviceWidget.SetValue("PressureSource", 0);
                    }
                    if (pressureStatusNote != null)
                    {
                        _DeviceWidget.ShowControl(pressureStatusNote);
                    }
                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                }
                else
                {
                    _DeviceWidget.EnableOrDisableItems(true, new string[] { "PressureSource", "External_PressureInput", "PressurePollingSlot" });
                    if (pressureStatusNote != null)
                    {
                        _DeviceWidget.HideControl(pressureStatusNote);
                    }
                    // Order matters: the source pass may write PressurePollingSlot, and the slot
                    // pass then reads that value to pick the polling layout.
                    EnableDisable_PressureSource();
                    EnableDisable_PollingSlotGroup();
                }
            }
        }
        #endregion

        #region Write Methods

        /// <summary>
        /// Besides re-running the source or slot logic for those two items, PressureUnitCode and
        /// DEN_PressureOffset lock each other. While one is hot the other is disabled, and once it
        /// is no longer hot the other is enabled again. For example, a user change that leaves
        /// PressureUnitCode hot disables DEN_PressureOffset.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "PressureSource":
                    EnableDisable_PressureSource();
                    break;
                case "PressurePollingSlot":
                    EnableDisable_PollingSlotGroup();
                    break;
            }

            if (eventArgs.Item.Name == "PressureUnitCode")
            {
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.DisableItem("DEN_PressureOffset");
                }
                else
                {
                    _DeviceWidget.EnableItem("DEN_PressureOffset");
                }
            }
            if (eventArgs.Item.Name == "DEN_PressureOffset")
            {
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.DisableItem("PressureUnitCode");
                }
                else
                {
                    _DeviceWidget.EnableItem("PressureUnitCode");
                }
            }
        }

        /// <summary>
        /// Source 0 shows the external input and offset items and clears the slot to -1. Source 1
        /// shows the slot picker and picks a slot. Sources 2 and 3 hide both the external input and
        /// the slot picker and clear the slot to -1. Any other value, or a missing or null source,
        /// changes nothing. All four polling layouts are hidden for 0, 2 and 3.
        /// </summary>
        private void EnableDisable_PressureSource()
        {
            DataItem itemPressureSource = _DeviceWidget.GetItem("PressureSource");
            if (itemPressureSource != null && itemPressureSource.Value != null)
            {
                switch (itemPressureSource.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.ShowItem("PressureSource");
                        _DeviceWidget.ShowItem("External_PressureInput");
                        _DeviceWidget.ShowItem("DEN_PressureOffset");
                        _DeviceWidget.HideItem("PressurePollingSlot");
                        _DeviceWidget.ShowItem("PressureUnitCode");
                        _DeviceWidget.ShowLayout("PressureSource");
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        _DeviceWidget.HideLayout(ExternalPolling3Group);
                        _DeviceWidget.HideLayout(ExternalPolling4Group);
                        // -1 is the no-slot marker that case 1 later looks for before choosing a
                        // fresh slot.
                        _DeviceWidget.SetValue("PressurePollingSlot", -1);
                        break;
                    case "1":
                        _DeviceWidget.ShowItem("PressureSource");
                        _DeviceWidget.ShowItem("PressureUnitCode");
                        _DeviceWidget.ShowLayout("PressureSource");
                        _DeviceWidget.ShowItem("DEN_PressureOffset");
                        _DeviceWidget.HideItem("External_PressureInput");
                        _DeviceWidget.ShowItem("PressurePollingSlot");

                        // A hot source with no slot yet (null or -1) gets the first free slot; if
                        // none is free, slot 0 is used instead. In both cases the slot is marked
                        // hot. A slot that is already chosen is kept.
                        if (itemPressureSource.IsHot)
                        {
                            if (((DataItem)_DeviceWidget.GetItem("PressurePollingSlot")).Value == null || Convert.ToInt16(((DataItem)_DeviceWidget.GetItem("PressurePollingSlot")).Value) == -1)
                            {
                                int availableSlot1 = GetAvailableDefaultSlot();
                                _DeviceWidget.SetValue("PressurePollingSlot", availableSlot1);
                                if (availableSlot1 != -1)
                                {
                                    _DeviceWidget.SetHotItem("PressurePollingSlot");
                                }
                                else
                                {
                                    _DeviceWidget.SetValue("PressurePollingSlot", 0);
                                    _DeviceWidget.SetHotItem("PressurePollingSlot");
                                }
                            }
                        }

                        // For a source that is not hot on a live device, the slot follows the
                        // device: the first slot already polling code 53 is selected, and a result
                        // of -1 leaves the slot value unchanged.
                        if (!itemPressureSource.IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                        {
                            int availableSlot = GetPressureAvaialableSlot();
                            if (availableSlot != -1)
                            {
                                _DeviceWidget.SetValue("PressurePollingSlot", availableSlot);
                            }
                        }
                        // Called here so the polling layouts match the slot chosen above.
                        EnableDisable_PollingSlotGroup();
                        break;
                    case "2":
                    case "3":
                        _DeviceWidget.ShowItem("PressureSource");
                        _DeviceWidget.HideItem("External_PressureInput");
                        _DeviceWidget.HideItem("PressurePollingSlot");
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        _DeviceWidget.HideLayout(ExternalPolling3Group);
                        _DeviceWidget.HideLayout(ExternalPolling4Group);
                        _DeviceWidget.SetValue("PressurePollingSlot", -1);
                        break;
                }
            }
        }

        /// <summary>
        /// Checks slots 0 to 3 in order and returns the index of the first whose polled-variable
        /// DeviceValue equals 53, or -1 if none does. Slots 2 and 3 are read from the DEN_ item
        /// names. A missing item is skipped, and a null DeviceValue converts to 0, which does not
        /// match. For example, codes 0, 53, 53, 0 give 1.
        /// </summary>
        private int GetPressureAvaialableSlot()
        {
            DataItem itemPolledVariableCode1 = _DeviceWidget.GetItem("PolledVariableCode1");

            if (itemPolledVariableCode1 != null)
            {
                if (System.Convert.ToInt32(itemPolledVariableCode1.DeviceValue) == 53)
                {
                    return 0;
                }
            }
            DataItem itemPolledVariableCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (itemPolledVariableCode2 != null)
            {
                if (System.Convert.ToInt32(itemPolledVariableCode2.DeviceValue) == 53)
                {
                    return 1;
                }
            }
            DataItem itemPolledVariableCode3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (itemPolledVariableCode3 != null)
            {
                if (System.Convert.ToInt32(itemPolledVariableCode3.DeviceValue) == 53)
                {
                    return 2;
                }
            }
            DataItem itemPolledVariableCode4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (itemPolledVariableCode4 != null)
            {
                if (System.Convert.ToInt32(itemPolledVariableCode4.DeviceValue) == 53)
                {
                    return 3;
                }
            }

            return -1;
        }

        /// <summary>
        /// Acts only when the source is 1: slot 0 shows layout 1, slot 1 shows layout 2, and slots
        /// 2 or 3 hide both. Any other source hides layouts 1 and 2, while a missing or null source
        /// leaves them as they are. Layouts 3 and 4 are never touched here.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            DataItem itemPressureSource = _DeviceWidget.GetItem("PressureSource");
            if (itemPressureSource != null && itemPressureSource.Value != null)
            {
                if(itemPressureSource.Value.ToString() == "1")
                {
                    // This throws if the slot item is null. A null value, or a value outside 0
                    // to 3, leaves both layouts unchanged.
                    switch (((DataItem)_DeviceWidget.GetItem("PressurePollingSlot")).Value?.ToString())
                    {
                        case "0":
                            _DeviceWidget.ShowLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            break;
                        case "1":
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.ShowLayout(ExternalPolling2Group);
                            break;
                        case "2":
                        case "3":
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            break;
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
        /// Every device value change, whatever the item, re-runs the full enable and visibility
        /// pass.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisableGroup();
        }

        /// <summary>
        /// Returns the first slot whose code marks it as free, or -1. Every slot accepts 250 or
        /// 251.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            // Lower slot indexes win: codes 53, 250, 251, 0 give 1. A missing item is skipped, and
            // a null DeviceValue converts to 0, so it does not count as free.
            DataItem itemPolledVariableCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (itemPolledVariableCode1 != null)
            {
                if ((System.Convert.ToInt32(itemPolledVariableCode1.DeviceValue) == 251) || (System.Convert.ToInt32(itemPolledVariableCode1.DeviceValue) == 250))
                {
                    return 0;
                }
            }
            DataItem itemPolledVariableCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (itemPolledVariableCode2 != null)
            {
                if ((System.Convert.ToInt32(itemPolledVariableCode2.DeviceValue) == 251) || (System.Convert.ToInt32(itemPolledVariableCode2.DeviceValue) == 250))
                {
                    return 1;
                }
            }
            DataItem itemPolledVariableCode3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (itemPolledVariableCode3 != null)
            {
                if ((System.Convert.ToInt32(itemPolledVariableCode3.DeviceValue) == 251) || (System.Convert.ToInt32(itemPolledVariableCode3.DeviceValue) == 250))
                {
                    return 2;
                }
            }
            DataItem itemPolledVariableCode4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (itemPolledVariableCode4 != null)
            {
                if ((System.Convert.ToInt32(itemPolledVariableCode4.DeviceValue) == 251) || (System.Convert.ToInt32(itemPolledVariableCode4.DeviceValue) == 250))
                {
                    return 3;
                }
            }

            return -1;
        }
        #endregion
    }
}
