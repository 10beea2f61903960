/*
 * Keeps a function-block screen consistent with its device. When an analog-output or totalizer
 * channel changes, whether the device or the user changed it, the matching units item gets a new
 * enumeration of allowed units. When an analog-input target mode changes on the device, the
 * device's actual mode is read and its high byte is shown in a screen item. User edits of the
 * totalizer and analog-output target modes are copied into their actual-mode items on the widget.
 * After subscribing and after every read, EnableDisableControls reads the totalizer's mode and set
 * values from the device and enables or disables named buttons to match. The class keeps no fields
 * of its own; all state lives in the widget and the device.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using NLog;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Unit lists depend on the selected channel, and button states depend on totalizer values, so
    /// each is recomputed from current item values whenever the relevant item changes.
    /// </summary>
    class FunctionBlocksMediator : WidgetMediatorBase
    {
        public FunctionBlocksMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        //Refno:SA_29 Starts
        protected void SetFieldbusAOPVScaleUnits()
        {
            // The as-cast gives null when the item is missing or is not an enum item, and then
            // nothing is attached.
            var dataItem = _DeviceWidget.GetItem("FieldbusAOPVScaleUnits") as EnumDataItem;

            if (dataItem != null)
            {
                DataItem channelValueDataItem = _DeviceWidget.GetItem("FieldbusAOChannel");

                // A missing channel item or a null channel value leaves the units item's current
                // enumeration in place.
                if (channelValueDataItem != null && channelValueDataItem.Value != null)
                {
                    // Temperature units are the default, and only the channel string "2930"
                    // switches to the pressure unit enumeration. The comparison is on the value's
                    // text, so the channel's runtime type does not matter.
                    EnumerationDefinition enumDef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAITemperatureUnitEnumeration");
                    if(channelValueDataItem.Value.ToString()=="2930")
                    {
                        enumDef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAIPressureUnitCodeEnumeration");
                    }
                    dataItem.AttachEnumeration(enumDef);
                }
            }
        }
        /// <summary>
        /// Follows the same steps as SetFieldbusAOPVScaleUnits for the output scale units item. It
        /// is driven by FieldbusAOOutChannel, and "2929" is the value that selects pressure units.
        /// </summary>
        protected void SetFieldbusAOOutScaleUnits()
        {
            var dataItem = _DeviceWidget.GetItem("FieldbusAOOutScaleUnits") as EnumDataItem;

            if (dataItem != null)
            {
                DataItem channelValueDataItem = _DeviceWidget.GetItem("FieldbusAOOutChannel");

                if (channelValueDataItem != null && channelValueDataItem.Value != null)
                {
                    EnumerationDefinition enumDef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAITemperatureUnitEnumeration");
                    if (channelValueDataItem.Value.ToString() == "2929")
                    {
                        enumDef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAIPressureUnitCodeEnumeration");
                    }
                    dataItem.AttachEnumeration(enumDef);
                }
            }
        }//Refno:SA_29 End

        //Refno:SA_30 Starts
        protected void SetFieldbusTOTUnits()
        {
            var dataItem = _DeviceWidget.GetItem("FieldbusTOTUnits") as EnumDataItem;

            if (dataItem != null)
            {
                DataItem channelValueDataItem = _DeviceWidget.GetItem("FieldbusTOTChannel");

                if (channelValueDataItem != null && channelValueDataItem.Value != null)
                {
                    // Volume total units are the default. "2837" or "3122" select mass flow units,
                    // and "2880" selects the GSV enumeration. The tested strings don't overlap, so
                    // at most one override applies before the attach.
                    EnumerationDefinition enumDef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAITOTVolumeTotalUnitEnumeration");
                    if (channelValueDataItem.Value.ToString() == "2837" || channelValueDataItem.Value.ToString() == "3122")
                    {
                        enumDef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAITOTMassFlowUnitEnumeration");
                    }
                    if (channelValueDataItem.Value.ToString()=="2880")
                    {
                        //Refno:SA_60 Starts
                        enumDef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAIGSVUnitEnumeration");
                        //Refno:SA_60 End
                    }
                    dataItem.AttachEnumeration(enumDef);
                }
            }
        }
        // Refno:SA_30 End

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
 
            // These are separate ifs, not else-ifs, but each tests a different name, so at most
            // one branch runs per event.
            if (eventArgs.Item.Name == "FieldbusAOChannel")
            {
                SetFieldbusAOPVScaleUnits();
            }
            //Refno:SA_50 Starts
            if (eventArgs.Item.Name == "FieldbusAOOutChannel")
            {
                SetFieldbusAOOutScaleUnits();
            }
            if (eventArgs.Item.Name == "FieldbusTOTChannel")
            {
                SetFieldbusTOTUnits();
            }
            //Refno:SA_50 Ends
            if (eventArgs.Item.Name == "FieldbusAITargetMode0")//Refno:SA_45 Starts
            {
                // The event is for the target mode, but the displayed value comes from the
                // matching actual-mode item read from the device, not from the event's item.
                ushort actualvalue = Device.ReadValue<ushort>("FieldbusAIActualMode0");
                // For example, 0x0810 gives "0810", then "08", then 8. Convert.ToInt16 parses the
                // string as hex, so a high byte of "1a" gives 26.
                int screenValue = Convert.ToInt16(ConvertValue(actualvalue), 16);
                _DeviceWidget.SetValue("FieldbusAIActualMode0_Screen", screenValue);
            }
            if (eventArgs.Item.Name == "FieldbusAITargetMode1")
            {
                ushort actualvalue = Device.ReadValue<ushort>("FieldbusAIActualMode1");
                // Convert.ToInt16 with base 16 parses at most two hex digits here, so the result
                // is between 0 and 255 and fits.
                int screenValue = Convert.ToInt16(ConvertValue(actualvalue), 16);
                _DeviceWidget.SetValue("FieldbusAIActualMode1_Screen", screenValue);
            }
            if (eventArgs.Item.Name == "FieldbusAITargetMode2")
            {
                ushort actualvalue = Device.ReadValue<ushort>("FieldbusAIActualMode2");
                int screenValue = Convert.ToInt16(ConvertValue(actualvalue), 16);
                _DeviceWidget.SetValue("FieldbusAIActualMode2_Screen", screenValue);
            }
            if (eventArgs.Item.Name == "FieldbusAITargetMode3")
            {
                ushort actualvalue = Device.ReadValue<ushort>("FieldbusAIActualMode3");
                int screenValue = Convert.ToInt16(ConvertValue(actualvalue), 16);
                _DeviceWidget.SetValue("FieldbusAIActualMode3_Screen", screenValue);
            }//Refno:SA_45 End
        }
        /// <summary>
        /// Returns the first two lowercase hex digits of the value. Callers pass a ushort, which
        /// widens to int and has at most four hex digits. For example, 0x1A05 gives "1a05" and then
        /// "1a", with no padding needed.
        /// </summary>
        public string ConvertValue(int name)
        {
            string value = name.ToString("x");
            // A value with fewer than four digits gets exactly one leading zero before the cut, so
            // 0x305 becomes "305", then "0305", then "03".
            if (value.Length != 4)
            {
                value = "0" + value;
            }
            return value.Substring(0, 2);
        }

        /// <summary>
        /// Copies the totalizer target mode into its actual-mode item on the widget only; nothing
        /// is written to the device. It runs when the user changes the target mode and after
        /// subscribing.
        /// </summary>
        private void UpdateActualMode()
        {
            int index = _DeviceWidget.GetValue<int>("FieldbusTOTTargetMode");
            _DeviceWidget.SetValue("FieldbusTOTActualMode", index);
        }

        /// <summary>
        /// Does the same as UpdateActualMode, for the analog-output block's target and actual
        /// modes.
        /// </summary>
        private void UpdateAOActualMode()
        {
            int index = _DeviceWidget.GetValue<int>("FieldbusAOTargetMode");
            _DeviceWidget.SetValue("FieldbusAOActualMode", index);
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "FieldbusTOTTargetMode")
            {
                UpdateActualMode();
            }
            if (eventArgs.Item.Name == "FieldbusAOTargetMode")
            {
                UpdateAOActualMode();
            }
            // A channel changed by the user triggers the same unit refresh that DeviceValueChanged
            // performs for device-side channel changes.
            if (eventArgs.Item.Name == "FieldbusAOChannel")
            {
                SetFieldbusAOPVScaleUnits();
            }
            //Refno:SA_62 Starts
            if (eventArgs.Item.Name == "FieldbusAOOutChannel")
            {
                SetFieldbusAOOutScaleUnits();
            }
            if (eventArgs.Item.Name == "FieldbusTOTChannel")
            {
                SetFieldbusTOTUnits();
            }
            //Refno:SA_62 Ends
            //Refno:SA_67 Starts
            if (eventArgs.Item.Name == "ProfibusPA_AI1Channel" || eventArgs.Item.Name == "ProfibusPA_AI2Channel"
 || eventArgs.Item.Name == "ProfibusPA_AI3Channel" || eventArgs.Item.Name == "ProfibusPA_AI4Channel")
            {
                // The changed channel item goes into a one-item collection. It is written to the
                // device immediately with WriteHotItems, and the same collection is then passed to
                // RefreshSync, so the refresh runs after the write.
                var deviceScreen = _DeviceWidget as ProLink.Core.UI.DeviceWidget;
                DataItemCollection dataItems = new DataItemCollection();
                dataItems.Add(eventArgs.Item);
                deviceScreen.WriteHotItems(dataItems);
                deviceScreen.RefreshSync(dataItems);
            }
            //Refno:SA_67 Ends
        }
        /// <summary>
        /// Both actual-mode items are seeded from their target modes first, and then the buttons
        /// are set from the device's totalizer values.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            UpdateActualMode();
            UpdateAOActualMode();
            EnableDisableControls();
        }
        /// <summary>
        /// Button states are re-evaluated after every completed read, so they follow the latest
        /// device values.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableControls();
        }
        /// <summary>
        /// Handles two independent button groups. FieldbusTOTModeTot values 0 to 3 select Balanced,
        /// PositiveOnly, NegativeOnly or Hold, and FieldbusTOTSetTot values 0 to 2 select Totalize,
        /// Reset or Preset. In each group the button for the current value is disabled and the rest
        /// are enabled.
        /// </summary>
        public void EnableDisableControls()
        {
            // For example, a modetot of 2 disables NegativeOnly and enables Balanced, PositiveOnly
            // and Hold.
            int modetot = Device.ReadValue<int>("FieldbusTOTModeTot");//Refno:SA_56
            if (modetot == 0)//balanced mode
            {
                DisableEnableButtons("Balanced", false);
                DisableEnableButtons("Hold", true);
                DisableEnableButtons("PositiveOnly", true);
                DisableEnableButtons("NegativeOnly", true);
            }
            else if(modetot == 1)
            {
                DisableEnableButtons("PositiveOnly", false);
                DisableEnableButtons("Balanced", true);
                DisableEnableButtons("NegativeOnly", true);
                DisableEnableButtons("Hold", true);
            }
            else if (modetot == 2)
            {
                DisableEnableButtons("NegativeOnly", false);
                DisableEnableButtons("PositiveOnly", true);
                DisableEnableButtons("Balanced", true);
                DisableEnableButtons("Hold", true);
            }
            else if (modetot == 3)
            {
                DisableEnableButtons("Hold", false);
                DisableEnableButtons("NegativeOnly", true);
                DisableEnableButtons("PositiveOnly", true);
                DisableEnableButtons("Balanced", true);
            }
            else //Refno:SA_65 Starts
            {
                // A value outside 0 to 3 leaves all four mode buttons enabled.
                DisableEnableButtons("Hold", true);
                DisableEnableButtons("NegativeOnly", true);
                DisableEnableButtons("PositiveOnly", true);
                DisableEnableButtons("Balanced", true);
            }//Refno:SA_65 Ends
            // This value is read separately, and its buttons do not depend on modetot.
            int setmode = Device.ReadValue<int>("FieldbusTOTSetTot");
            if (setmode == 0)//Refno:SA_56
            {
                DisableEnableButtons("Totalize", false);
                DisableEnableButtons("Reset", true);
                DisableEnableButtons("Preset", true);
            }
            else if (setmode == 1)
            {
                DisableEnableButtons("Totalize", true);
                DisableEnableButtons("Reset", false);
                DisableEnableButtons("Preset", true);
            }
            else if (setmode == 2)
            {
                DisableEnableButtons("Totalize", true);
                DisableEnableButtons("Reset", true);
                DisableEnableButtons("Preset", false);
            }
            else//Refno:SA_65 Starts
            {
                // A set value outside 0 to 2 leaves Totalize, Reset and Preset all enabled.
                DisableEnableButtons("Totalize", true);
                DisableEnableButtons("Reset", true);
                DisableEnableButtons("Preset", true);
            }//Refno:SA_65 Ends
        }
        /// <summary>
        /// A status of true enables the button and false disables it. A name with no control, or a
        /// control that is not a ProLinkButton, is ignored without error.
        /// </summary>
        public void DisableEnableButtons(string name, bool status)
        {
            var findControl = _DeviceWidget.GetControl(name);
            if (findControl != null)
            {
                var btn = (findControl as ProLinkButton);
                if (btn != null)
                {
                    if (status)
                    {
                        btn.Enabled = true;
                    }
                    else
                    {
                        btn.Enabled = false;
                    }
                }
            }
        }
    }
}
