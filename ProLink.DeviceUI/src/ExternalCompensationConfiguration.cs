/*
 * Drives which external pressure compensation controls are visible. It works from the pressure
 * source, the polling slot and the compensation-enable item. The read, subscribe and value-change
 * hooks all lead into EnableDisableGroup, EnableDisablePressureSource and
 * EnableDisablePollingSlotGroup, which read current widget values and show or hide items and
 * layouts. EnableDisablePressureSource may also write the polling slot, so it runs before
 * EnableDisablePollingSlotGroup, which reads that slot. For four device types, the
 * RecommendedValues group follows the sensor status, and PressureUnitCode and DEN_PressureOffset
 * lock each other while one is hot.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DA.Modbus;
using ProLink.Infrastructure;
using System;

namespace ProLink.DeviceUI
{
    class ExternalCompensationConfiguration : WidgetMediatorBase
    {
        /// <summary>
        /// Used both as a device data item definition name and as a widget item name; it gates the
        /// whole external pressure section on non-Configurator devices.
        /// </summary>
        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        /// <summary>
        /// Layout names for the four polling slots. Slot value n (0 to 3) belongs to layout
        /// PressureExternalPolling n+1.
        /// </summary>
        private const string ExternalPolling1Group = "PressureExternalPolling1";
        private const string ExternalPolling2Group = "PressureExternalPolling2";
        private const string ExternalPolling3Group = "PressureExternalPolling3";
        private const string ExternalPolling4Group = "PressureExternalPolling4";

        #region Constructor

        public ExternalCompensationConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            // Only these four device types get the RecommendedValues handling. For any other type,
            // and when SensorFailed is missing or has a null value, the group's visibility is left
            // untouched.
            if (this.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.SigmaCoriolis
                || this.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.SigmaMassFlow
                || this.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.SigmaDensity
                || this.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.H2O_CO2)
            {
                DataItem sensorItem = this._DeviceWidget.GetItem("SensorFailed");
                if (sensorItem != null && sensorItem.Value != null)
                {
                    // The group is shown only when the status equals SensorStatus.Normal. Any
                    // other status hides it.
                    if (Convert.ToInt16(sensorItem.Value) == (int)SensorStatus.Normal)
                    {
                         this._DeviceWidget.ShowGroup("RecommendedValues");
                    }
                    else
                    {
                        this._DeviceWidget.HideGroup("RecommendedValues");
                    }
                }
            }
        }

		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Repeats the BeforeReadItems check after subscribing, so the group is set again from
            // the sensor status current at that point.
            if (this.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.SigmaCoriolis
                || this.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.SigmaMassFlow
                || this.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.SigmaDensity
                || this.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.H2O_CO2)
            {
                DataItem sensorItem = this._DeviceWidget.GetItem("SensorFailed");
                if (sensorItem != null && sensorItem.Value != null)
                {
                    if (Convert.ToInt16(sensorItem.Value) == (int)SensorStatus.Normal)
                    {
                        this._DeviceWidget.ShowGroup("RecommendedValues");
                    }
                    else
                    {
                        this._DeviceWidget.HideGroup("RecommendedValues");
                    }
                }
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Configurator devices skip the compensation-enable check and go straight to the
            // source and slot layouts, which is the same path as EnableDisableGroup's else branch.
            // The offset lock then runs for every device type.
            if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Configurator)
            {
                EnableDisableGroup();
            }
            else
            {
                EnableDisablePressureSource();
                EnableDisablePollingSlotGroup();
            }
            EnableDisableOffset();
        }
        
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Source and slot edits re-run their visibility methods, and unit and offset edits
            // lock the other item from the edited item's hot state alone. All other items are
            // ignored.
            switch (eventArgs.Item.Name)
            {
                case "PressureSource":
                    EnableDisablePressureSource();
                    break;
                case "PressurePollingSlot":
                    EnableDisablePollingSlotGroup();
                    break;
                case "PressureUnitCode":
                    if (eventArgs.Item.IsHot)
                    {
                        this._DeviceWidget.DisableItem("DEN_PressureOffset");
                    }
                    else
                    {
                        this._DeviceWidget.EnableItem("DEN_PressureOffset");
                    }
                    break;
                case "DEN_PressureOffset":
                    if (eventArgs.Item.IsHot)
                    {
                        this._DeviceWidget.DisableItem("PressureUnitCode");
                    }
                    else
                    {
                        this._DeviceWidget.EnableItem("PressureUnitCode");
                    }
                    break;
                default:
                    break;
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Runs on every device value change, whichever item changed, so the section follows
            // the compensation-enable flag as soon as the device reports it.
            EnableDisableGroup();
        }
		
		private void EnableDisableOffset()
        {

            // If both items are hot, both end up disabled; if neither is, both are enabled. This
            // uses DisableItem and EnableItem for both directions.
            DataItem itemOffset = this._DeviceWidget.GetItem("DEN_PressureOffset");
            if (itemOffset != null && itemOffset.IsHot)
            {
                this._DeviceWidget.DisableItem("PressureUnitCode");
            }
            else
            {
                this._DeviceWidget.EnableItem("PressureUnitCode");
            }

            DataItem dataItemDensity = this._DeviceWidget.GetItem("PressureUnitCode");
            if (dataItemDensity != null && dataItemDensity.IsHot)
            {
                this._DeviceWidget.DisableItem("DEN_PressureOffset");
            }
            else
            {
                this._DeviceWidget.EnableItem("DEN_PressureOffset");
            }
        }

        private void EnableDisableGroup()
        {
            // On non-Configurator devices the section depends on EnableCoriolisPressureComp. If
            // that item definition is absent, nothing is shown or hidden here.
            if (this.Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Configurator)
            {
                DataItemDefinition itemDef = this.Device.GetDataItemDefinition(EnableCoriolisPressureComp);
                if (itemDef != null)
                {
                    // Uses the device value, not the user value. Convert.ToBoolean turns a null
                    // object into false, so a null device value takes the hidden branch.
                    bool isEnableCoriolisPressureComp = Convert.ToBoolean(this._DeviceWidget.GetItem(EnableCoriolisPressureComp).DeviceValue);
                    if (!isEnableCoriolisPressureComp)
                    {
                        this._DeviceWidget.HideItem("PressureSource");
                        this._DeviceWidget.HideItem("External_PressureInput");
                        this._DeviceWidget.HideItem("PressurePollingSlot");
                        this._DeviceWidget.HideGroup("PressureSource");
                        this._DeviceWidget.HideGroup("PressureSourcegroup");
                        this._DeviceWidget.HideLayout(ExternalPolling1Group);
                        this._DeviceWidget.HideLayout(ExternalPolling2Group);
                        this._DeviceWidget.HideLayout(ExternalPolling3Group);
                        this._DeviceWidget.HideLayout(ExternalPolling4Group);

                        // Only the widget with exactly this name keeps the unit and offset visible
                        // while compensation is off. Every other widget hides them as well.
                        if (this._DeviceWidget.Name == "ExternalCompensationConfigurationPropertyGridWidget")
                        {
                            this._DeviceWidget.ShowItem("PressureUnitCode");
                            this._DeviceWidget.ShowItem("DEN_PressureOffset");
                        }
                        else
                        {
                            this._DeviceWidget.HideItem("PressureUnitCode");
                            this._DeviceWidget.HideItem("DEN_PressureOffset");
                        }
                    }
                    else
                    {
                        // With compensation on, the group is shown and the source and slot methods
                        // decide the individual items and layouts.
                        this._DeviceWidget.ShowGroup("PressureSourcegroup");
						EnableDisablePressureSource();
                        EnableDisablePollingSlotGroup();
                    }
                }
            }
            else
            {
                EnableDisablePressureSource();
                EnableDisablePollingSlotGroup();
            }
        }

        private void EnableDisablePressureSource()
        {
            DataItem pressureSourceItem = this._DeviceWidget.GetItem("PressureSource");
            // A null source value, or any value other than "0" to "3", leaves all visibility and
            // the slot value unchanged.
            if (pressureSourceItem.Value != null)
            {
                switch (pressureSourceItem.Value.ToString())
                {
                    // External input: the polling slot is hidden and reset to -1. The slot layouts
                    // are hidden here, and EnableDisablePollingSlotGroup also hides them for this
                    // source.
                    case "0":
                        this._DeviceWidget.ShowItem("PressureSource");
                        this._DeviceWidget.ShowItem("External_PressureInput");
                        this._DeviceWidget.ShowItem("DEN_PressureOffset");
                        this._DeviceWidget.HideItem("PressurePollingSlot");
                        this._DeviceWidget.ShowItem("PressureUnitCode");
                        this._DeviceWidget.ShowLayout("PressureSource");
                        this._DeviceWidget.HideLayout(ExternalPolling1Group);
                        this._DeviceWidget.HideLayout(ExternalPolling2Group);
                        this._DeviceWidget.HideLayout(ExternalPolling3Group);
                        this._DeviceWidget.HideLayout(ExternalPolling4Group);
                        this._DeviceWidget.SetValue("PressurePollingSlot", -1);
                        break;
                    case "1":
                        this._DeviceWidget.ShowItem("PressureSource");
                        this._DeviceWidget.ShowItem("PressureUnitCode");
                        this._DeviceWidget.ShowLayout("PressureSource");

                        this._DeviceWidget.ShowItem("DEN_PressureOffset");
                        this._DeviceWidget.HideItem("External_PressureInput");
                        this._DeviceWidget.ShowItem("PressurePollingSlot");
                        // When the user has just set polling and no slot is chosen yet, a slot is
                        // picked. Example: PolledVariableCode1 and DEN_PolledVariable_Code3 both
                        // report None, so GetAvailableDefaultSlot returns 2. The slot becomes 2
                        // and is marked hot, and layout PressureExternalPolling3 is shown. If no
                        // slot is free (-1), the slot falls back to 0, still marked hot.
                        if (pressureSourceItem.IsHot)
                        {
                            if (this._DeviceWidget.GetItem("PressurePollingSlot").Value == null || Convert.ToInt16(this._DeviceWidget.GetItem("PressurePollingSlot").Value) == (int)PollingSlotStatus.NotAvailable)
                            {
                                int defaultSlot = GetAvailableDefaultSlot();
                                this._DeviceWidget.SetValue("PressurePollingSlot", defaultSlot);
                                if (defaultSlot != -1)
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
                        // When the source was not edited and the device is live (neither
                        // simulation nor offline), the slot follows whichever polled variable
                        // already reports Pressure. If none does, the current slot value is kept.
                        if (!pressureSourceItem.IsHot && !Device.IsFeatureEnabled(ProlinkConstants.ISSIMULATION) && !Device.IsFeatureEnabled(ProlinkConstants.ISOFFLINE))
                        {
                            int deviceAvailableSlot = GetPressureAvaialableSlot();
                            if (deviceAvailableSlot != -1)
                            {
                                this._DeviceWidget.SetValue("PressurePollingSlot", deviceAvailableSlot);
                            }
                           
                        }
                        // Re-run after the slot may have changed, so the layout matches the slot
                        // value just set.
                        EnableDisablePollingSlotGroup();
                        break;
                    // Sources "2" and "3" hide the input, slot and all four layouts, and reset the
                    // slot to -1. The unit and offset visibility is left as it was.
                    case "2":
                    case "3":
                        this._DeviceWidget.ShowItem("PressureSource");
                        this._DeviceWidget.HideItem("External_PressureInput");
                        this._DeviceWidget.HideItem("PressurePollingSlot");
                        this._DeviceWidget.HideLayout(ExternalPolling1Group);
                        this._DeviceWidget.HideLayout(ExternalPolling2Group);
                        this._DeviceWidget.HideLayout(ExternalPolling3Group);
                        this._DeviceWidget.HideLayout(ExternalPolling4Group);
                        this._DeviceWidget.SetValue("PressurePollingSlot", -1);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Scans slots 0 to 3 in order, and each later match overwrites an earlier one, so the
        /// highest-numbered slot whose device value is Pressure wins. For example, if codes 2 and 4
        /// both hold Pressure, the result is 3. Missing items are skipped, and -1 means no slot
        /// holds Pressure.
        /// </summary>
        private int GetPressureAvaialableSlot()
        {
            int deviceslot = -1;
            DataItem polledVar1 = this._DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVar1 != null && Convert.ToInt32(polledVar1.DeviceValue) == (int)PolledVariableCodes.Pressure)
            {
                deviceslot = 0;
            }
            DataItem polledVar2 = this._DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVar2 != null && Convert.ToInt32(polledVar2.DeviceValue) == (int)PolledVariableCodes.Pressure)
            {
                deviceslot = 1;
            }
            DataItem polledVar3 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVar3 != null && Convert.ToInt32(polledVar3.DeviceValue) == (int)PolledVariableCodes.Pressure)
            {
                deviceslot = 2;
            }
            DataItem polledVar4 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVar4 != null && Convert.ToInt32(polledVar4.DeviceValue) == (int)PolledVariableCodes.Pressure)
            {
                deviceslot = 3;
            }
            return deviceslot;
        }

        /// <summary>
        /// Shows slot layouts only while the source is "1", mapping slot n to
        /// PressureExternalPolling n+1. A slot value outside "0" to "3" leaves the layouts as they
        /// were. Any other non-null source hides all four layouts.
        /// </summary>
        private void EnableDisablePollingSlotGroup()
        {
            DataItem pressureSourceItem = this._DeviceWidget.GetItem("PressureSource");
            if (pressureSourceItem.Value != null)
            {
                if (pressureSourceItem.Value.ToString() == "1")
                {
                    DataItem pollingSlotitem = this._DeviceWidget.GetItem("PressurePollingSlot");
                    switch (pollingSlotitem.Value.ToString())
                    {
                        case "0":
                            this._DeviceWidget.ShowLayout(ExternalPolling1Group);
                            this._DeviceWidget.HideLayout(ExternalPolling2Group);
                            this._DeviceWidget.HideLayout(ExternalPolling3Group);
                            this._DeviceWidget.HideLayout(ExternalPolling4Group);
                            break;
                        case "1":
                            this._DeviceWidget.HideLayout(ExternalPolling1Group);
                            this._DeviceWidget.ShowLayout(ExternalPolling2Group);
                            this._DeviceWidget.HideLayout(ExternalPolling3Group);
                            this._DeviceWidget.HideLayout(ExternalPolling4Group);
                            break;
                        case "2":
                            this._DeviceWidget.HideLayout(ExternalPolling1Group);
                            this._DeviceWidget.HideLayout(ExternalPolling2Group);
                            this._DeviceWidget.ShowLayout(ExternalPolling3Group);
                            this._DeviceWidget.HideGroup(ExternalPolling4Group);
                            break;
                        case "3":
                            this._DeviceWidget.HideLayout(ExternalPolling1Group);
                            this._DeviceWidget.HideLayout(ExternalPolling2Group);
                            this._DeviceWidget.HideLayout(ExternalPolling3Group);
                            this._DeviceWidget.ShowLayout(ExternalPolling4Group);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    this._DeviceWidget.HideLayout(ExternalPolling1Group);
                    this._DeviceWidget.HideLayout(ExternalPolling2Group);
                    this._DeviceWidget.HideLayout(ExternalPolling3Group);
                    this._DeviceWidget.HideLayout(ExternalPolling4Group);
                }
            }
        }

        /// <summary>
        /// Same scan as GetPressureAvaialableSlot, but it looks for PolledVariableCodes.None. The
        /// highest-numbered free slot wins, and -1 means every slot is taken or its item is
        /// missing.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            int deviceslot = -1;
            DataItem polledVar1 = this._DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVar1 != null && Convert.ToInt32(polledVar1.DeviceValue) == (int)PolledVariableCodes.None)
            {
                deviceslot = 0;
            }
            DataItem polledVar2 = this._DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVar2 != null && Convert.ToInt32(polledVar2.DeviceValue) == (int)PolledVariableCodes.None)
            {
                deviceslot = 1;
            }
            DataItem polledVar3 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVar3 != null && Convert.ToInt32(polledVar3.DeviceValue) == (int)PolledVariableCodes.None)
            {
                deviceslot = 2;
            }
            DataItem polledVar4 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVar4 != null && Convert.ToInt32(polledVar4.DeviceValue) == (int)PolledVariableCodes.None)
            {
                deviceslot = 3;
            }
            return deviceslot;
        }

    }
}
