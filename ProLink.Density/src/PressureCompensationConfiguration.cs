/*
 * Drives the visibility and enabled state of the pressure-compensation fields of a device widget,
 * reacting to the framework's subscription, read, user-change and device-change events. Each
 * handler reads current data items from _DeviceWidget and checks the device type code, software
 * revision and feature flags. It then shows, hides, enables or disables named items, groups,
 * layouts and controls. EnableDisable_PressureSource is the shared step that lays out the
 * pressure-source fields and picks a polling slot, using GetAvailableDefaultSlot and
 * GetPressureAvaialableSlot to scan the four polled-variable items. The class keeps no state
 * beyond name constants, so the layout is worked out again from item values each time a handler
 * runs.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Density
{
    /// <summary>
    /// The widget mediator class for PressureCompensationWidget.xaml
    /// </summary>
    internal class PressureCompensationConfiguration : WidgetMediatorBase
    {
        /// <summary>
        /// Name of the data item that switches Coriolis pressure compensation on. It is used to
        /// read that value, to look up the item's definition, and to enable or disable the item
        /// itself.
        /// </summary>
        const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        /// <summary>
        /// Layout names for the four external polling slots; EnableDisableGroup hides all four
        /// whenever compensation is off.
        /// </summary>
        const string ExternalPolling1Group = "PressureExternalPolling1";
        const string ExternalPolling2Group = "PressureExternalPolling2";
        const string ExternalPolling3Group = "PressureExternalPolling3";
        const string ExternalPolling4Group = "PressureExternalPolling4";
        /// <summary>
        /// Passes its arguments straight to WidgetMediatorBase, so all layout work waits for the
        /// subscription and read events.
        /// </summary>
        public PressureCompensationConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// Subscribe the device values
        /// </summary>
        public override void InitializeSubscription()
        {
            // Adds no subscriptions of its own beyond the base class.
            base.InitializeSubscription();
        }
        /// <summary>
        /// This method is called after the widget is subscribed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Only for these ten device types does the RecommendedValues group follow the
            // SensorFailed item: it is shown when the value converts to 0 and hidden for any other
            // number. A missing item or null value leaves the group as it was.
            if (Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.ELITE500 ||
               Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FIT_451 ||
               Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass500_FFI ||
               Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_HART_ONLY ||
               Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_INTRINSIC_APPROVED ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_THREE_WIRE_INTRINSIC_APPROVED ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS800 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Apex3 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass3000 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FlowGood100
                )
            {
                DataItem sensorFailed = _DeviceWidget.GetItem("SensorFailed");
                if (sensorFailed != null && sensorFailed.Value != null)
                {
                    if (Convert.ToInt16(sensorFailed.Value) == 0)
                    {
                        _DeviceWidget.ShowGroup("RecommendedValues");
                    }
                    else
                    {
                        _DeviceWidget.HideGroup("RecommendedValues");
                    }
                }
            }
            // Runs for every device type, so the pressure-source fields are laid out as soon as
            // the widget is subscribed, not only after the first read.
            EnableDisable_PressureSource();
        }

        /// <summary>
        /// Called after item values are read. It relabels the pressure fields, refreshes the
        /// RecommendedValues group and correction-factor items, and shows or hides the
        /// pressure-source group. Then, in that order, it re-applies the pressure-source layout,
        /// the unit/offset lock and the compensation status.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            
            base.AfterReadItems(source, eventArgs);

            // Relabelling needs software revision 17 or later and is skipped when any of the three
            // listed features is on. DeviceValueChanged repeats the same test when PressureType
            // changes.
            if (Device.Identity.SoftwareRevision >= 17)
            {
                if (!Device.IsFeatureEnabled("IsOrionViscomaster") && !Device.IsFeatureEnabled("IsOrionViscomasterDynamic") && !Device.IsFeatureEnabled("IsOrionViscDradatia"))
                {
                    SetPressureLabel();
                }
            }
            

            // Same RecommendedValues rule as in AfterSubscribe, so the group also follows
            // SensorFailed after each read.
            if (Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.ELITE500 ||
             Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FIT_451 ||
             Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass500_FFI ||
             Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_HART_ONLY ||
             Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_INTRINSIC_APPROVED ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_THREE_WIRE_INTRINSIC_APPROVED ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS800 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Apex3 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass3000 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FlowGood100
                )
            {
                DataItem sensorFailed = _DeviceWidget.GetItem("SensorFailed");
                if (sensorFailed != null && sensorFailed.Value != null)
                {
                    if (Convert.ToInt16(sensorFailed.Value) == 0)
                    {
                        _DeviceWidget.ShowGroup("RecommendedValues");
                    }
                    else
                    {
                        _DeviceWidget.HideGroup("RecommendedValues");
                    }
                }
                
                // On devices with the IsHart feature, the two pressure correction factors are made
                // read-only; on the other listed types they stay editable.
                if (Device.IsFeatureEnabled("IsHart"))
                {
                    _DeviceWidget.DisableItem("PressureCorrectionFactorForDensity");
                    _DeviceWidget.DisableItem("PressureCorrectionFactorForFlow");
                }
                else
                {
                    _DeviceWidget.EnableItem("PressureCorrectionFactorForDensity");
                    _DeviceWidget.EnableItem("PressureCorrectionFactorForFlow");
                }
            }
            // Decides whether the pressure-source group is visible. With compensation on, a
            // fuel-efficiency licence and EnableFuelConsumption false, the group and
            // PressureSource are shown; with EnableFuelConsumption true the group is hidden.
            // Without the licence, or with no fuel value, the group is shown whenever compensation
            // is on.
            if (Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.ELITE500 ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FIT_451 ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass500_FFI ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_HART_ONLY ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_INTRINSIC_APPROVED ||
Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_THREE_WIRE_INTRINSIC_APPROVED ||
Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS800 ||
Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Apex3 ||
Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass3000 ||
Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FlowGood100
                )
            {
                DataItem enableCoriolisPressureComp = _DeviceWidget.GetItem(EnableCoriolisPressureComp);

                // A missing compensation item or null value leaves the group untouched for this
                // read.
                if (enableCoriolisPressureComp != null && enableCoriolisPressureComp.Value != null)
                {

                    if (Convert.ToBoolean(enableCoriolisPressureComp.Value))
                    {
                            DataItem EnableFuelConsumption = _DeviceWidget.GetItem("EnableFuelConsumption");
                            if (_DeviceWidget.Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && EnableFuelConsumption != null && EnableFuelConsumption.Value != null)
                            {
                                if (!Convert.ToBoolean(EnableFuelConsumption.Value))
                                {
                                    _DeviceWidget.ShowGroup("PressureSourceGroup");
                                    _DeviceWidget.ShowItem("PressureSource");
                                }
                            else if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                                {
                                // Hiding is skipped on the PMConfigurationPropertyGridWidget, so
                                // that widget keeps the pressure-source group visible even when
                                // fuel consumption or a disabled switch would hide it on other
                                // widgets.
                                _DeviceWidget.HideGroup("PressureSourceGroup");
                            }
                            }
                            else
                            {
                                _DeviceWidget.ShowGroup("PressureSourceGroup");
                                _DeviceWidget.ShowItem("PressureSource");

                            }
                    }
                    else if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                        {
                            _DeviceWidget.HideGroup("PressureSourceGroup");
                        }
                }
            }

          // Re-applied after every read so the source fields and polling slot match the freshly
          // read PressureSource value.
          EnableDisable_PressureSource();

            // Re-applies the unit/offset lock from each item's hot state, covering edits made
            // before this read.
            EnableDisableOffset();
            if (Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.ELITE500 ||
              Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass500_FFI ||
              Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_HART_ONLY ||
              Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_INTRINSIC_APPROVED ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FIT_451 ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_THREE_WIRE_INTRINSIC_APPROVED ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS800 ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Apex3 ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass3000 ||
            Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FlowGood100)
            {
                // Only the listed device types get the measurement-confidence check on the
                // compensation switch.
                EnableOrDisablePCompStatus();
            }
        }

        /// <summary>
        /// To set Pressure Label based on Pressure unit Type. 
        /// If Pressure type is Gauge set the Pressure unit as guage and Base Pressure as Gauge
        /// Else set the Pressure unit as Guage and Base Pressure as Absolute respectively.
        /// </summary>
        private void SetPressureLabel()
        {
            // The labels change only when PressureType, its value and the target control all exist
            // and the control has the expected type; any missing piece leaves that label as it
            // was. A PressureType of 0 selects the PressureUnit_Orion and DEN_BasePressureGauge
            // resources, and every other value, such as 1, selects PressureUnit_Gas and
            // DEN_BasePressureAbsolute.
            EnumDataItem pressureTypeItem = _DeviceWidget.GetItem("PressureType") as EnumDataItem;
            if (pressureTypeItem != null)
            {
                if (pressureTypeItem.Value != null)
                {
                    IProLinkControl pressureCode = this._DeviceWidget.GetControl("PressureUnitCode");
                    if (pressureCode != null)
                    {
                        SelectControl pressureCodeControl = pressureCode as SelectControl;
                        if (pressureCodeControl != null)
                        {
                            if (Convert.ToInt16(pressureTypeItem.Value) == 0)
                            {
                                pressureCodeControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("PressureUnit_Orion"));                                
                            }
                            else
                            {
                                pressureCodeControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("PressureUnit_Gas"));
                                
                            }
                        }
                    }
                       
                    // The base-pressure label is handled separately from the unit label, so one
                    // can change even when the other control is absent.
                    IProLinkControl basePressureCode = this._DeviceWidget.GetControl("DEN_BasePressure");
                    if (basePressureCode != null)
                    {
                        TextControl basePressureCodeControl = basePressureCode as TextControl;
                        if (basePressureCodeControl != null)
                        {
                            if (Convert.ToInt16(pressureTypeItem.Value) == 0)
                            {
                                basePressureCodeControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("DEN_BasePressureGauge"));
                            }
                            else
                            {
                                basePressureCodeControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("DEN_BasePressureAbsolute"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps PressureUnitCode and DEN_PressureOffset from being edited together: whichever item
        /// is hot disables the other, and a non-hot item leaves the other enabled. For example,
        /// offset hot and unit not hot gives a disabled unit and an enabled offset; if both are
        /// hot, both end up disabled.
        /// </summary>
        private void EnableDisableOffset()
        {
            DataItem dataItem = this._DeviceWidget.GetItem("DEN_PressureOffset");
            if (dataItem != null && dataItem.IsHot)
            {
                this._DeviceWidget.DisableItem("PressureUnitCode");
            }
            else
            {
                this._DeviceWidget.EnableItem("PressureUnitCode");
            }

            dataItem = this._DeviceWidget.GetItem("PressureUnitCode");
            if (dataItem != null && dataItem.IsHot)
            {
                this._DeviceWidget.DisableItem("DEN_PressureOffset");
            }
            else
            {
                this._DeviceWidget.EnableItem("DEN_PressureOffset");
            }            
        }

        /// <summary>
        /// Runs on every device value change. For any device type but FirstGenN160L, and only when
        /// the device defines the compensation item, it shows the source group and re-lays out the
        /// source when compensation is on. When compensation is off, it removes the source and
        /// polling fields. FirstGenN160L devices skip the switch and only re-lay out the pressure
        /// source.
        /// </summary>
        private void EnableDisableGroup()
        {
            if (Device.Identity.DeviceTypeCode != (short)Peripheral.ModbusDevice.DeviceTypeCode.FirstGenN160L
                )
            {
                if (Device.GetDataItemDefinition(EnableCoriolisPressureComp) != null)
                {
                    // Convert.ToBoolean returns false for a null, so a missing item or value is
                    // treated the same as compensation switched off.
                    Boolean enable = Convert.ToBoolean(((DataItem)_DeviceWidget.GetItem(EnableCoriolisPressureComp))?.Value);
                    if (enable)
                    {
                        _DeviceWidget.ShowGroup("PressureSourcegroup");
                        EnableDisable_PressureSource();
                    }
                    else
                    {
                        // Source items are hidden only outside the
                        // PMConfigurationPropertyGridWidget, while the polling slot and the four
                        // external polling layouts below are hidden on every widget.
                        if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                        {
                            _DeviceWidget.HideItem("PressureSource");
                            _DeviceWidget.HideItem("External_PressureInput");
                            _DeviceWidget.HideGroup("PressureSource");
                            _DeviceWidget.HideGroup("PressureSourcegroup");
                        }

                        _DeviceWidget.HideItem("PressurePollingSlot");
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        _DeviceWidget.HideLayout(ExternalPolling3Group);
                        _DeviceWidget.HideLayout(ExternalPolling4Group);

                        // The ExternalCompensationConfigurationPropertyGridWidget keeps the unit
                        // and offset visible with compensation off; other widgets hide them too.
                        if (_DeviceWidget.Name == "ExternalCompensationConfigurationPropertyGridWidget")
                        {
                            _DeviceWidget.ShowItem("PressureUnitCode");
                            _DeviceWidget.ShowItem("DEN_PressureOffset");
                        }
                        else
                        {
                            _DeviceWidget.HideItem("PressureUnitCode");
                            _DeviceWidget.HideItem("DEN_PressureOffset");
                        }
                    }
                }
            }
            else
            {
                EnableDisable_PressureSource();
            }
        }

        /// <summary>
        /// This method is called when user value been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // A new PressureSource choice re-lays out the source fields at once; a
            // PressurePollingSlot edit causes nothing further here.
            switch (eventArgs.Item.Name)
            {
                case "PressureSource":
                    EnableDisable_PressureSource();
                    break;
                case "PressurePollingSlot":   
                    break;
            }
            // Same unit/offset lock as EnableDisableOffset, but applied to the edited item only:
            // when it becomes hot the other item is disabled, otherwise the other is enabled
            // again.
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
        /// Lays out the pressure-source fields for the current PressureSource value, compared as a
        /// string. Only "0", "1" and "3" are handled; any other value, a missing item or a null
        /// value changes nothing. The hot state of the source decides whether a slot is proposed
        /// for an edit or copied from the device.
        /// </summary>
        private void EnableDisable_PressureSource()
        {
            DataItem pressureSourceitem = _DeviceWidget.GetItem("PressureSource");
            if (pressureSourceitem != null && pressureSourceitem.Value != null)
            {
                string value = pressureSourceitem.Value.ToString();
                switch (value)
                {
                    // Source 0 clears the polling slot to -1. It shows External_PressureInput only
                    // when the source is not hot.
                    case "0":
                        if (!pressureSourceitem.IsHot)
                        {
                            _DeviceWidget.ShowItem("External_PressureInput");
                        }
                        _DeviceWidget.SetValue("PressurePollingSlot", -1);
                        break;
                    // Source 1 shows the unit, offset, polling slot and source layout, and hides
                    // the external input.
                    case "1":
                        _DeviceWidget.ShowItem("PressureSource");
                        _DeviceWidget.ShowItem("PressureUnitCode");
                        _DeviceWidget.ShowLayout("PressureSource");
                        _DeviceWidget.ShowItem("DEN_PressureOffset");
                        _DeviceWidget.ShowItem("PressurePollingSlot");
                        _DeviceWidget.HideItem("External_PressureInput");

                        // While the source choice is hot, an unset slot (null or -1) gets a
                        // default and is marked hot as well. Example: PolledVariableCode1 holds
                        // some other code and PolledVariableCode2 holds 250, so
                        // GetAvailableDefaultSlot returns 1 and the slot becomes 1.
                        if (pressureSourceitem.IsHot)
                        {
                            if (_DeviceWidget.GetItem("PressurePollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("PressurePollingSlot").Value) == -1)
                            {
                                int availableAddr = GetAvailableDefaultSlot();
                                _DeviceWidget.SetValue("PressurePollingSlot", availableAddr);
                                if (availableAddr != -1)
                                {
                                    _DeviceWidget.SetHotItem("PressurePollingSlot");
                                }
                                else
                                {
                                    // No free slot was found, so the -1 just written is replaced
                                    // by 0 before the slot is marked hot.
                                    _DeviceWidget.SetValue("PressurePollingSlot", 0);
                                    _DeviceWidget.SetHotItem("PressurePollingSlot");
                                }
                            }
                        }
                        
                        // When the source is not hot and the device is neither simulated nor
                        // offline, the slot follows the device: it is set to the first slot whose
                        // polled code already reads pressure, and left alone when none does.
                        if(pressureSourceitem.IsHot==false && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                        {
                            int address = GetPressureAvaialableSlot();
                            if (address != -1)
                            {
                                _DeviceWidget.SetValue("PressurePollingSlot", address);
                            }
                        }
                        break;
                    // Source 3 only hides the external input, and only when the source is not hot.
                    case "3":
                        if (!pressureSourceitem.IsHot)
                        {
                            _DeviceWidget.HideItem("External_PressureInput");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Scans the four polled-variable items in order and returns the zero-based index of the
        /// first whose DeviceValue equals PVC_PRESSURE, or -1 when none does. A missing item is
        /// skipped. The item names run 1 to 4, while the returned index runs 0 to 3, matching the
        /// values written to PressurePollingSlot.
        /// </summary>
        private int GetPressureAvaialableSlot()
        {
            DataItem item1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (item1 != null && (Convert.ToInt32(item1.DeviceValue) == (int)PolledVariableCodes.PVC_PRESSURE))
            {
                return 0;
            }
            DataItem item2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (item2 != null && (Convert.ToInt32(item2.DeviceValue) == (int)PolledVariableCodes.PVC_PRESSURE))
            {
                return 1;
            }
            DataItem item3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (item3 != null && (Convert.ToInt32(item3.DeviceValue) == (int)PolledVariableCodes.PVC_PRESSURE))
            {
                return 2;
            }
            DataItem item4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (item4 != null && (Convert.ToInt32(item4.DeviceValue) == (int)PolledVariableCodes.PVC_PRESSURE))
            {
                return 3;
            }
            return -1;
        }

        /// <summary>
        /// Called when a device value changes. PressureType changes trigger relabelling under the
        /// same revision and feature test as AfterReadItems. EnableDisableGroup then runs whatever
        /// the item. The pressure-source group is re-evaluated only for changes to the compensation
        /// or fuel-consumption switches, and the compensation status only for SNS_MF_Press_Effect
        /// or SensorType_Str16.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "PressureType")
            {
                if (Device.Identity.SoftwareRevision >= 17)
                {
                    if (!Device.IsFeatureEnabled("IsOrionViscomaster") && !Device.IsFeatureEnabled("IsOrionViscomasterDynamic") && !Device.IsFeatureEnabled("IsOrionViscDradatia"))
                    {
                        SetPressureLabel();
                    }
                }
            }

            // Runs for every changed item, so any device value change re-applies the compensation
            // on/off layout.
            EnableDisableGroup();
            // Same visibility rule as in AfterReadItems, limited to the ten device types and to
            // changes of the two switches it depends on.
            if (eventArgs.Item.Name == EnableCoriolisPressureComp || eventArgs.Item.Name == "EnableFuelConsumption")
            {
                if (Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.ELITE500 ||
                       Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FIT_451 ||
                       Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass500_FFI ||
                       Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_HART_ONLY ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_THREE_WIRE_INTRINSIC_APPROVED ||
                       Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_INTRINSIC_APPROVED ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS800 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Apex3 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass3000 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FlowGood100
                    )
                {
                    DataItem enableCoriolisPressureComp = _DeviceWidget.GetItem(EnableCoriolisPressureComp);
                    DataItem pressureSource = _DeviceWidget.GetItem("PressureSource");
                    if (enableCoriolisPressureComp != null && enableCoriolisPressureComp.Value != null)
                    {
                        if (Convert.ToBoolean(enableCoriolisPressureComp.Value))
                        {
                            DataItem EnableFuelConsumption = _DeviceWidget.GetItem("EnableFuelConsumption");
                            if (_DeviceWidget.Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && EnableFuelConsumption != null && EnableFuelConsumption.Value != null)
                            {
                                if (!Convert.ToBoolean(EnableFuelConsumption.Value))
                                {
                                    _DeviceWidget.ShowGroup("PressureSourceGroup");
                                    _DeviceWidget.ShowItem("PressureSource");
                                }
                                else if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                                {
                                    _DeviceWidget.HideGroup("PressureSourceGroup");
                                }
                            }
                            else
                            {
                                _DeviceWidget.ShowGroup("PressureSourceGroup");
                                _DeviceWidget.ShowItem("PressureSource");
                            }
                        }
                        else if (_DeviceWidget.Name != "PMConfigurationPropertyGridWidget")
                        {
                            _DeviceWidget.HideGroup("PressureSourceGroup");
                        }
                    }
                }
            }
            // Only these two items trigger a fresh compensation status check.
            if (eventArgs.Item.Name == "SNS_MF_Press_Effect" || eventArgs.Item.Name == "SensorType_Str16")
            {
                if (Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.ELITE500 ||
                   Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass500_FFI ||
                   Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_HART_ONLY ||
                    Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FIT_451 ||
                   Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_INTRINSIC_APPROVED ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS500_THREE_WIRE_INTRINSIC_APPROVED ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.MASS800 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Apex3 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.Mass3000 ||
 Device.Identity.DeviceTypeCode == (short)Peripheral.ModbusDevice.DeviceTypeCode.FlowGood100
                    )
                {
                    EnableOrDisablePCompStatus();
                }
            }
        }

        /// <summary>
        /// P&C Diag Status is disabled when the device option switch based on the device, 
        /// </summary>
        private void EnableOrDisablePCompStatus()
        {
            // Fetched up front because both branches may show or hide it; a null control is simply
            // skipped.
            IProLinkControl pressureCompNote = this._DeviceWidget.GetControl("PressureNote");
            // The check applies only with the IsMeasurementConfidence feature on a live
            // connection. ConnectionType is searched for lower-case "simulation" and "offline"
            // with String.Contains, which is case-sensitive.
            if (Device.IsFeatureEnabled("IsMeasurementConfidence")
                      && !Device.Identity.ConnectionType.Contains("simulation")
                            && !Device.Identity.ConnectionType.Contains("offline"))
            {
                // The IsPressureCompensationEnabled feature decides whether the compensation
                // switch can be edited. When it is off, the
                // ExternalCompensationConfigurationPropertyGridWidget shows the PressureNote
                // control and any other widget shows PressureMsg; when it is on, both are hidden.
                Boolean enabled = Device.IsFeatureEnabled("IsPressureCompensationEnabled");
                _DeviceWidget.EnableOrDisableItems(enabled, EnableCoriolisPressureComp);
                if (_DeviceWidget.Name != null && _DeviceWidget.Name == "ExternalCompensationConfigurationPropertyGridWidget")
                {
                    if (pressureCompNote != null)
                    {
                        if (!enabled)
                        {
                            _DeviceWidget.ShowControl(pressureCompNote);
                        }
                        else
                        {
                            _DeviceWidget.HideControl(pressureCompNote);
                        }
                    }
                }
                else
                {
                    _DeviceWidget.ShoworHideVisibilityItem("PressureMsg", (!enabled));
                }
            }
            else
            {
                // Without the measurement-confidence check, the switch stays editable and the note
                // and message are hidden.
                _DeviceWidget.EnableItem(EnableCoriolisPressureComp);
                if (_DeviceWidget.Name != null && _DeviceWidget.Name == "ExternalCompensationConfigurationPropertyGridWidget")
                {
                    if (pressureCompNote != null)
                    {
                        _DeviceWidget.HideControl(pressureCompNote);
                    }
                }
                else
                {
                    _DeviceWidget.ShoworHideVisibilityItem("PressureMsg", false);
                }
            }
        }

        /// <summary>
        /// Returns the first polling slot that holds no polled variable:
        /// any slot whose code is 251 or 250.
        /// -1 is returned when no such slot is found.
        /// </summary>
        /// <returns>0, 1, 2, 3 or -1</returns>
        private int GetAvailableDefaultSlot()
        {
            // Each slot's DeviceValue is checked in order, and a missing item is skipped so the
            // next slot is tried. For example, PolledVariableCode1 at 251 returns 0 without
            // reading later slots; if no slot holds 250 or 251 the result is -1, which
            // EnableDisable_PressureSource then replaces with 0.
            DataItem slot0 = this._DeviceWidget.GetItem("PolledVariableCode1");
            if (slot0 != null)
            {
                if (Convert.ToInt32(slot0.DeviceValue) == 251 || Convert.ToInt32(slot0.DeviceValue) == 250)
                {
                    return 0;
                }
            }
            DataItem slot1 = this._DeviceWidget.GetItem("PolledVariableCode2");
            if (slot1 != null)
            {
                if (Convert.ToInt32(slot1.DeviceValue) == 251 || Convert.ToInt32(slot1.DeviceValue) == 250)
                {
                    return 1;
                }
            }

            DataItem slot2 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (slot2 != null && (Convert.ToInt32(slot2.DeviceValue) == 251 || Convert.ToInt32(slot2.DeviceValue) == 250))
            {
                return 2;
            }

            DataItem slot3 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (slot3 != null && (Convert.ToInt32(slot3.DeviceValue) == 251 || Convert.ToInt32(slot3.DeviceValue) == 250))
            {
                return 3;
            }
           
            return -1;
        }
    }
}
