/*
 * Drives the function-block screen of a multi-block device. A channel change on either
 * analog-output block, from the user or the device, reattaches unit enumerations to both output
 * scale-unit items through OutScaleUnitEnumAttach and SetOutScaleUnit. A device change to any of
 * twelve actual-mode items enables or disables that block's channel items. In simulation or
 * offline mode, a target-mode change is written back to the device as the matching actual mode.
 * Every device value change also re-checks the rotary setting to decide whether the station
 * address item is editable.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// 5700  Functionblockmediator class
    /// </summary>
    class FunctionBlocksMediator5700P : WidgetMediatorBase
    {
        /// <summary>
        /// This constant is compared with the text of an actual-mode item's device value. A match
        /// enables that block's channel items, and any other non-null value disables them.
        /// </summary>
        const string OutOfSpecification = "128";
        public FunctionBlocksMediator5700P(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Either channel name triggers a refresh of both output scale-unit items, because
            // OutScaleUnitEnumAttach always handles the pair.
            if (eventArgs.Item.Name == "FieldbusAOChannel" || eventArgs.Item.Name == "FieldbusAOChannel2")
            {
                OutScaleUnitEnumAttach();
            }
        }
        /// <summary>
        /// AfterSubscribe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Nothing is added after subscribing or after reads, so channel items are enabled or
            // disabled only as actual-mode values arrive in DeviceValueChanged.
            base.AfterSubscribe(sender, eventArgs);
        }
        /// <summary>
        /// AfterReadItems
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }

        /// <summary>
        /// FunctionBlock event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "FieldbusAOChannel" || eventArgs.Item.Name == "FieldbusAOChannel2")
            {
                OutScaleUnitEnumAttach();
            }

            // This list holds the same twelve names that EnableDisableLTypeandChannels switches
            // on. A case added there only runs if its name is also added here.
            if (eventArgs.Item.Name == "FieldbusAIActualMode1" || eventArgs.Item.Name == "FieldbusAIActualMode2" ||
                eventArgs.Item.Name == "FieldbusAIActualMode3" || eventArgs.Item.Name == "FieldbusAIActualMode4" ||
                eventArgs.Item.Name == "FieldbusAOActualMode" || eventArgs.Item.Name == "FieldbusAOActualMode2" ||
                eventArgs.Item.Name == "DiscreteInputActualMode" || eventArgs.Item.Name == "DiscreteOutputActualMode" ||
                eventArgs.Item.Name == "FieldbusTOTActualMode1" || eventArgs.Item.Name == "FieldbusTOTActualMode2" ||
                eventArgs.Item.Name == "FieldbusTOTActualMode3" || eventArgs.Item.Name == "FieldbusTOTActualMode4")
            {
                EnableDisableLTypeandChannels(eventArgs.Item.Name);
            }
            // Target modes are copied to actual modes only when the IsSimulation or IsOffline
            // feature is enabled. With neither feature enabled, target-mode changes are not copied
            // here.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                if (eventArgs.Item.Name == "FieldbusAITargetMode1" || eventArgs.Item.Name == "FieldbusAITargetMode2" ||
                    eventArgs.Item.Name == "FieldbusAITargetMode3" || eventArgs.Item.Name == "FieldbusAITargetMode4" ||
                    eventArgs.Item.Name == "FieldbusAOTargetMode" || eventArgs.Item.Name == "FieldbusAOTargetMode2" ||
                    eventArgs.Item.Name == "DiscreteInputTargetMode" || eventArgs.Item.Name == "DiscreteOutputTargetMode" ||
                    eventArgs.Item.Name == "FieldbusTOTTargetMode1" || eventArgs.Item.Name == "FieldbusTOTTargetMode2" ||
                    eventArgs.Item.Name == "FieldbusTOTTargetMode3" || eventArgs.Item.Name == "FieldbusTOTTargetMode4")
                {
                    // SetActualMode reads the target value from the widget rather than from the
                    // event, then writes it to the device.
                    SetActualMode(eventArgs.Item.Name);
                }
            }
            // This check runs on every device value change, whatever the item, and the rotary
            // setting is read even when the address item is missing.
            DataItem dataItem = _DeviceWidget.GetItem("ProfibusStationAddress");
            ushort ronaryValue = Device.ReadValue<ushort>("LOIRotarySetting");
            if (dataItem != null)
            {
                // A rotary value of 125 or below disables the station address item, and 126 or
                // above enables it.
                if (ronaryValue < 126)
                {
                    dataItem.Enabled = false;
                }
                else
                {
                    dataItem.Enabled = true;
                }
            }
        }
        /// <summary>
        /// To set Actualmode
        /// </summary>
        /// <param name="targetMode"></param>
        private void SetActualMode(string targetMode)
        {
            // Each case copies one target mode's widget value to the actual-mode item with the
            // same suffix on the device; names not listed do nothing. The variable index is
            // declared in the first case but belongs to the whole switch block's scope, so the
            // later cases reuse it.
            switch (targetMode)
            {
                case "FieldbusAITargetMode1":
                    int index = _DeviceWidget.GetValue<int>("FieldbusAITargetMode1");
                    Device.Write("FieldbusAIActualMode1", index);
                    break;
                case "FieldbusAITargetMode2":
                    index = _DeviceWidget.GetValue<int>("FieldbusAITargetMode2");
                    Device.Write("FieldbusAIActualMode2", index);
                    break;
                case "FieldbusAITargetMode3":
                    index = _DeviceWidget.GetValue<int>("FieldbusAITargetMode3");
                    Device.Write("FieldbusAIActualMode3", index);
                    break;
                case "FieldbusAITargetMode4":
                    index = _DeviceWidget.GetValue<int>("FieldbusAITargetMode4");
                    Device.Write("FieldbusAIActualMode4", index);
                    break;
                case "FieldbusAOTargetMode":
                    index = _DeviceWidget.GetValue<int>("FieldbusAOTargetMode");
                    Device.Write("FieldbusAOActualMode", index);
                    break;
                case "FieldbusAOTargetMode2":
                    index = _DeviceWidget.GetValue<int>("FieldbusAOTargetMode2");
                    Device.Write("FieldbusAOActualMode2", index);
                    break;
                case "DiscreteInputTargetMode":
                    index = _DeviceWidget.GetValue<int>("DiscreteInputTargetMode");
                    Device.Write("DiscreteInputActualMode", index);
                    break;
                case "DiscreteOutputTargetMode":
                    index = _DeviceWidget.GetValue<int>("DiscreteOutputTargetMode");
                    Device.Write("DiscreteOutputActualMode", index);
                    break;
                case "FieldbusTOTTargetMode1":
                    index = _DeviceWidget.GetValue<int>("FieldbusTOTTargetMode1");
                    Device.Write("FieldbusTOTActualMode1", index);
                    break;
                case "FieldbusTOTTargetMode2":
                    index = _DeviceWidget.GetValue<int>("FieldbusTOTTargetMode2");
                    Device.Write("FieldbusTOTActualMode2", index);
                    break;
                case "FieldbusTOTTargetMode3":
                    index = _DeviceWidget.GetValue<int>("FieldbusTOTTargetMode3");
                    Device.Write("FieldbusTOTActualMode3", index);
                    break;
                case "FieldbusTOTTargetMode4":
                    index = _DeviceWidget.GetValue<int>("FieldbusTOTTargetMode4");
                    Device.Write("FieldbusTOTActualMode4", index);
                    break;
            }
        }

        /// <summary>
        /// To Set ScaleUnits according to selected ChannelValue
        /// </summary>
        private  void OutScaleUnitEnumAttach()
        {
            // Both pairs are handled on every call: FieldbusAOChannel feeds
            // FieldbusAOOutScaleUnits, and FieldbusAOChannel2 feeds FieldbusAOOutScaleUnits2. A
            // pair is skipped when its units item is missing or not an enum item, or when its
            // channel item or value is null. The first pair's outcome does not affect the second.
            var dataItem = _DeviceWidget.GetItem("FieldbusAOOutScaleUnits") as EnumDataItem;
            DataItem channelValueDataItem = _DeviceWidget.GetItem("FieldbusAOChannel");
            if (dataItem != null && channelValueDataItem != null && channelValueDataItem.Value != null)
            {
                dataItem.AttachEnumeration(SetOutScaleUnit(channelValueDataItem));
            }
            dataItem = _DeviceWidget.GetItem("FieldbusAOOutScaleUnits2") as EnumDataItem;
            channelValueDataItem = _DeviceWidget.GetItem("FieldbusAOChannel2");
            if (dataItem != null && channelValueDataItem != null && channelValueDataItem.Value != null)
            {
                dataItem.AttachEnumeration(SetOutScaleUnit(channelValueDataItem));
            }
        }
        /// <summary>
        /// To Get Enumerationrefrence corrsponding to selected ChannelValue
        /// </summary>
        /// <param name="channelDataItem"></param>
        /// <returns></returns>
        protected EnumerationDefinition SetOutScaleUnit(DataItem channelDataItem)
        {
            // Maps the channel value's text to an enumeration from the device's
            // NDDADeviceConfiguration; for example, "3420" gives
            // PressureUnitCode_Channel2Enumeration. Any unlisted string leaves enumRef null, and
            // that null is returned and passed to AttachEnumeration by the caller. Callers must
            // ensure Value is not null, since ToString is called on it.
            EnumerationDefinition enumRef = null;
            switch (channelDataItem.Value.ToString())
            {
                case "3426":// Refno:5700P_291 Starts
                    enumRef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("TemperatureUnitCode_Channel12Enumeration");
                    break;// Refno:5700P_291 End
                //added for SA_76 As Pressure Selection is not available for WCF,Partical Density,CalorificValue
                //Refno:5700P_105 Starts
                case "3420":
                    enumRef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("PressureUnitCode_Channel2Enumeration");
                    break;
                //Refno:5700P_105 End
                case "4904":
                    enumRef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("WaterCutUnitCode_Channel2Enumeration");
                    break;
                case "3396":
                    enumRef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("DensityUnitCode_Channel11Enumeration");
                    break;
                case "3522":
                    enumRef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("CalorificValueCode_Channel2Enumeration");
                    break;
            }
            return enumRef;
        }

        /// <summary>
        /// Enable/Disable Channel/LTYpe values and L-Type Actualmode  values and update the screen  
        /// </summary>
        /// <param name="Name"></param>
        private void EnableDisableLTypeandChannels(string Name)
        {
            
            // Each case reads its actual-mode item's DeviceValue, not Value. When that value is
            // null the linked items keep their current state; when its text equals
            // OutOfSpecification they are enabled; otherwise they are disabled. The actual-mode
            // item must exist on the widget, because GetItem's result is used without a check.
            switch (Name)
            {
                
                case "FieldbusAIActualMode1":
                    if ((_DeviceWidget.GetItem("FieldbusAIActualMode1").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusAIActualMode1").DeviceValue.ToString() == OutOfSpecification)
                        {
                            // EnableItems and DisableItems take both names, so an analog-input
                            // block's channel and L-type items always change together.
                            _DeviceWidget.EnableItems("FieldbusAIChannel1", "FieldbusAILType1");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("FieldbusAIChannel1", "FieldbusAILType1");//Refno:5700P_385
                        }
                    }
                    break;

                case "FieldbusAIActualMode2":
                    if ((_DeviceWidget.GetItem("FieldbusAIActualMode2").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusAIActualMode2").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItems("FieldbusAIChannel2", "FieldbusAILType2");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("FieldbusAIChannel2", "FieldbusAILType2");//Refno:5700P_385
                        }
                    }
                    break;

                case "FieldbusAIActualMode3":
                    if ((_DeviceWidget.GetItem("FieldbusAIActualMode3").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusAIActualMode3").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItems("FieldbusAIChannel3", "FieldbusAILType3");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("FieldbusAIChannel3", "FieldbusAILType3");//Refno:5700P_385
                        }
                    }
                    break;

                case "FieldbusAIActualMode4":
                    if ((_DeviceWidget.GetItem("FieldbusAIActualMode4").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusAIActualMode4").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItems("FieldbusAIChannel4", "FieldbusAILType4");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("FieldbusAIChannel4", "FieldbusAILType4");//Refno:5700P_385
                        }
                    }
                    break;
                // Analog-output and discrete blocks each control a single channel item through
                // EnableItem and DisableItem.
                case "FieldbusAOActualMode":
                    if ((_DeviceWidget.GetItem("FieldbusAOActualMode").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusAOActualMode").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItem("FieldbusAOChannel");
                        }
                        else //Refno:5700P_385
                        {
                            _DeviceWidget.DisableItem("FieldbusAOChannel");
                        }
                    }
                    break;

                case "FieldbusAOActualMode2":
                    if ((_DeviceWidget.GetItem("FieldbusAOActualMode2").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusAOActualMode2").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItem("FieldbusAOChannel2");
                        }
                        else
                        {
                            _DeviceWidget.DisableItem("FieldbusAOChannel2");//Refno:5700P_385
                        }
                    }
                    break;

                case "DiscreteInputActualMode":
                    if ((_DeviceWidget.GetItem("DiscreteInputActualMode").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("DiscreteInputActualMode").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItem("DiscreteInputChannel");
                        }
                        else
                        {
                            _DeviceWidget.DisableItem("DiscreteInputChannel");//Refno:5700P_385
                        }
                    }
                    break;

                case "DiscreteOutputActualMode":
                    if ((_DeviceWidget.GetItem("DiscreteOutputActualMode").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("DiscreteOutputActualMode").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItem("DiscreteOutputChannel");
                        }
                        else
                        {
                            _DeviceWidget.DisableItem("DiscreteOutputChannel"); //Refno:5700P_385
                        }
                    }
                    break;

                // Totalizer block n controls its channel item and ModeTot n. The first block's
                // channel item is named FieldbusTOTChannel, with no number.
                case "FieldbusTOTActualMode1":
                    if ((_DeviceWidget.GetItem("FieldbusTOTActualMode1").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusTOTActualMode1").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItems("FieldbusTOTChannel", "ModeTot1");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("FieldbusTOTChannel", "ModeTot1");//Refno:5700P_385
                        }
                    }
                    break;

                case "FieldbusTOTActualMode2":
                    if ((_DeviceWidget.GetItem("FieldbusTOTActualMode2").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusTOTActualMode2").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItems("FieldbusTOTChannel2", "ModeTot2");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("FieldbusTOTChannel2", "ModeTot2");//Refno:5700P_385
                        }
                    }
                    break;

                case "FieldbusTOTActualMode3":
                    if ((_DeviceWidget.GetItem("FieldbusTOTActualMode3").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusTOTActualMode3").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItems("FieldbusTOTChannel3", "ModeTot3");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("FieldbusTOTChannel3", "ModeTot3");//Refno:5700P_385
                        }
                    }
                    break;

                case "FieldbusTOTActualMode4":
                    if ((_DeviceWidget.GetItem("FieldbusTOTActualMode4").DeviceValue) != null)
                    {
                        if (_DeviceWidget.GetItem("FieldbusTOTActualMode4").DeviceValue.ToString() == OutOfSpecification)
                        {
                            _DeviceWidget.EnableItems("FieldbusTOTChannel4", "ModeTot4");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("FieldbusTOTChannel4", "ModeTot4");//Refno:5700P_385
                        }
                    }
                    break;
            }
        }
    }
}
