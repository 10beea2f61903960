/*
 * Keeps the external-input page in step with the device's two polled-variable slots. On load it
 * sets the radio-button source values for temperature, pressure and four gas percentages from
 * whichever slot holds each variable code. After reads and device changes it recomputes those
 * values and shows or hides the matching input items and polling groups. User radio changes flow
 * the other way: they toggle the external-temperature enable flag and, for some choices, reset
 * both slots to 251 through HideGroupandSetPVCode. Source radios follow one rule: 0 shows the
 * input item, 1 means a slot holds the code and hides the item, and temperature's 2 also hides it.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    /// <summary>
    /// Widget mediator for the external input configuration
    /// </summary>
    public class ExternalInputWidgetMediators : WidgetMediatorBase
    {
        #region Constructor
        /// <summary>
        /// Item names and the variable codes looked for in PolledVariableCode1 and
        /// PolledVariableCode2. A slot matching one of the codes sets the related source radio to
        /// 1.
        /// </summary>
        private const string EnableExternalTemperature = "EnableUseExternalTempForCalcs";
        // Widget name for Cloriolis pressure sensor
        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        private const string PressureSource = "PressureSource";
        private const string ExternalPolling1Group = "ExternalPolling1";
        private const string ExternalPolling2Group = "ExternalPolling2";
        private const string TemparatureSource = "TemparatureSource";
        private const string CO2Source = "CO2Source";
        private const string N2Source = "N2Source";
        private const string H2Source = "H2Source";
        private const string COSource = "COSource";
        private const string PollingSlot = "PollingSlot";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        /// <summary>
        /// The temperature and pressure codes are also the literals
        /// ExternalInputConfigurationOperation compares against when a disabled flag clears slots.
        /// </summary>
        private const int temparatureVariableCode = 55;
        private const int pressureVariableCode = 53;
        /// <summary>
        /// The gas codes only drive the CO2Source, N2Source, H2Source and COSource radios; no code
        /// path here writes them into a slot.
        /// </summary>
        private const int percentCO2VariableCode = 176;
        private const int percentN2VariableCode = 181;
        private const int percentH2VariableCode = 182;
        private const int percentCOVariableCode = 183;

        /// <summary>
        /// Init new instance of the <see cref="ExternalInputWidgetMediators"/> class
        /// </summary>
        /// <param name="name">The name of the widget</param>
        /// <param name="dataConfiguration">The device data config</param>
        /// <param name="widgetDefinition">The widget definition</param>
        public ExternalInputWidgetMediators(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        ///<summary>
        /// Set TemparaturSource widget & PollingSlot value at start
        ///</summary>
        /// <param name="itemsToReadCollection"></param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            // Base read setup runs first, then temperature before pressure. Both helpers write
            // PollingSlot, so the pressure helper's slot index wins. Example: codes 55 and 53 give
            // PollingSlot 0, then 1.
            base.BeforeReadItems(itemsToReadCollection);
            OnLoadSetValue();
            OnLoadSetPressureValue();
        }
        #endregion

        #region Private Methods

        ///<summary>
        /// Set TemparaturSource widget & PollingSlot value
        ///</summary>
        private void OnLoadSetValue()
        {
            // Reads both slots through Device, not through the widget items that
            // EnableDisableGroup reads later.
            int polledVariableCode1 = Device.ReadValue<int>("PolledVariableCode1");
            int polledVariableCode2 = Device.ReadValue<int>("PolledVariableCode2");
            // This test and the next are complements, so exactly one sets TemparatureSource. It
            // becomes 0 or 2 from the device enable flag when no slot holds 55, and 1 otherwise.
            if (polledVariableCode1 != temparatureVariableCode && polledVariableCode2 != temparatureVariableCode)
            {
                if (Device.ReadValue<bool>(EnableExternalTemperature))
                {
                    _DeviceWidget.SetValue(TemparatureSource, 0);
                    _DeviceWidget.ShowItem(ExternalTemperatureInput);
                }
                else
                {
                    _DeviceWidget.SetValue(TemparatureSource, 2);
                    // Choice 2 is set whenever the device enable flag reads false, and the
                    // external input is hidden to match.
                    _DeviceWidget.HideItem(ExternalTemperatureInput);
                }
            }
            if (polledVariableCode1 == temparatureVariableCode || polledVariableCode2 == temparatureVariableCode)
            {
                _DeviceWidget.SetValue(TemparatureSource, 1);
            }
            // Slot 0 takes precedence when both slots hold 55. PollingSlot is left unchanged when
            // neither does.
            if (polledVariableCode1 == temparatureVariableCode)
            {
                _DeviceWidget.SetValue(PollingSlot, 0);
            }
            else if (polledVariableCode2 == temparatureVariableCode)
            {
                // Reached only when slot 1 holds something other than 55 and slot 2 holds 55.
                _DeviceWidget.SetValue(PollingSlot, 1);
            }
        }

        /// <summary>
        /// Same derivation for PresureSource and the gas radios. The early returns mean that when
        /// either slot holds the pressure code, the CO2, N2, H2 and CO radios keep their previous
        /// values. Example: codes 53 and 176 set PresureSource 1 and PollingSlot 0 but leave
        /// CO2Source untouched.
        /// </summary>
        private void OnLoadSetPressureValue()
        {
            int polledVariableCode1 = Device.ReadValue<int>("PolledVariableCode1");
            int polledVariableCode2 = Device.ReadValue<int>("PolledVariableCode2");
            if (polledVariableCode1 != pressureVariableCode && polledVariableCode2 != pressureVariableCode)
            {
                // Writes the item named PresureSource, the same name UserValueChanged and
                // EnableDisableGroup use. The PressureSource constant is used here only as a group
                // name.
                _DeviceWidget.SetValue("PresureSource", 0);
            }
            if (polledVariableCode1 == pressureVariableCode || polledVariableCode2 == pressureVariableCode)
            {
                _DeviceWidget.SetValue("PresureSource", 1);
            }
            if (polledVariableCode1 == pressureVariableCode)
            {
                _DeviceWidget.SetValue(PollingSlot, 0);
                return;
            }
            if (polledVariableCode2 == pressureVariableCode)
            {
                _DeviceWidget.SetValue(PollingSlot, 1);
                return;
            }
            // Each gas radio gets 1 when either slot holds its code and 0 otherwise. Each pair of
            // tests are complements, so exactly one write happens per gas.
            if (polledVariableCode1 != percentCO2VariableCode && polledVariableCode2 != percentCO2VariableCode)
            {
                _DeviceWidget.SetValue(CO2Source, 0);
            }
            if (polledVariableCode1 == percentCO2VariableCode || polledVariableCode2 == percentCO2VariableCode)
            {
                _DeviceWidget.SetValue(CO2Source, 1);
            }
            //n2
            if (polledVariableCode1 != percentN2VariableCode && polledVariableCode2 != percentN2VariableCode)
            {
                _DeviceWidget.SetValue(N2Source, 0);
            }
            if (polledVariableCode1 == percentN2VariableCode || polledVariableCode2 == percentN2VariableCode)
            {
                _DeviceWidget.SetValue(N2Source, 1);
            }
            //h2
            if (polledVariableCode1 != percentH2VariableCode && polledVariableCode2 != percentH2VariableCode)
            {
                _DeviceWidget.SetValue(H2Source, 0);
            }
            if (polledVariableCode1 == percentH2VariableCode || polledVariableCode2 == percentH2VariableCode)
            {
                _DeviceWidget.SetValue(H2Source, 1);
            }
            //co
            if (polledVariableCode1 != percentCOVariableCode && polledVariableCode2 != percentCOVariableCode)
            {
                _DeviceWidget.SetValue(COSource, 0);
            }
            if (polledVariableCode1 == percentCOVariableCode || polledVariableCode2 == percentCOVariableCode)
            {
                _DeviceWidget.SetValue(COSource, 1);
            }
        }
        #endregion

        /// <summary>
        /// Initialise WidgetMediators subscription
        /// </summary>
        public override void InitializeSubscription()
        {
            // Reapplies the load-time derivation when subscriptions start, in the same
            // temperature-then-pressure order as BeforeReadItems.
            base.InitializeSubscription();
            OnLoadSetValue();
            OnLoadSetPressureValue();
        }

        /// <summary>
        /// After read item value assign to widget view and set hot item
        /// </summary>
        /// <param name="source">Source of event</param>
        /// <param name="eventArgs">Items read from device</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Hot flags are cleared only after EnableDisableGroup runs, so none survive a read,
            // whatever that pass assigned.
            base.AfterReadItems(source, eventArgs);
            //to check external temp calclution & temperature source
            EnableDisableGroup();
            _DeviceWidget.ClearAllHotItems();
        }

        /// <summary>
        /// To set the pressure and temperature group to display from device
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="eventArgs">Results of read item</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Every device-side value change reruns the full visibility pass. Unlike
            // AfterReadItems, hot flags are left as they are.
            EnableDisableGroup();
        }

        /// <summary>
        /// User Changes Radio button of the widget
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="eventArgs">Event for changed field</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Only the five source radios react here. Other items, and any radio value not listed
            // in its inner switch, have no effect.
            switch (eventArgs.Item.Name)
            {
                case TemparatureSource:
                    // For each temperature choice, the enable flag is written and marked hot only
                    // when the radio itself is hot; otherwise only the flag's hot mark is cleared.
                    // Choices 0 and 1 set it true, and 2 sets it false.
                    switch (eventArgs.Item.Value.ToString())
                    {

                        case "0":
                            //to show only if PV

                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, true);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                            }
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            // Choice 0 shows the external input and hides the polling groups,
                            // resetting the slots when the radio is hot.
                            HideGroupandSetPVCode(eventArgs);
                            break;
                        case "1":
                            //to show only if slot 0/1
                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, true);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                            }
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            // Choice 1 is the only path that shows the polling groups and
                            // PollingSlot; EnableDisableGroup only ever hides those groups.
                            _DeviceWidget.ShowGroup(ExternalPolling1Group);
                            _DeviceWidget.ShowGroup(ExternalPolling2Group);
                            _DeviceWidget.ShowItem(PollingSlot);
                            break;
                        case "2":
                            //to hide for N/A
                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, false);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                            }
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            HideGroupandSetPVCode(eventArgs);
                            break;
                    }
                    break;
                case "PresureSource":
                    // Pressure choice 0 shows External_PressureInput and, when hot, resets both
                    // slots to 251 and marks them hot. Choice 1 only hides the input and leaves
                    // the slots and their hot flags alone.
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            //to show only if PV
                            _DeviceWidget.ShowItem("External_PressureInput");
                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue("PolledVariableCode1", 251);
                                _DeviceWidget.SetHotItem("PolledVariableCode1");
                                _DeviceWidget.SetValue("PolledVariableCode2", 251);
                                _DeviceWidget.SetHotItem("PolledVariableCode2");
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem("PolledVariableCode1");
                                _DeviceWidget.ClearHotItem("PolledVariableCode2");
                            }
                            break;
                        case "1":
                            //to hide for N/A
                            _DeviceWidget.HideItem("External_PressureInput");
                            break;

                    }
                    break;
                case CO2Source:
                    // Gas radios only toggle the visibility of their DEN_ percent item: 0 shows it
                    // and 1 hides it. No item value is written.
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            //to show only if PV
                            _DeviceWidget.ShowItem("DEN_PercentCO2");
                            break;
                        case "1":
                            //to hide for N/A
                            _DeviceWidget.HideItem("DEN_PercentCO2");
                            break;
                    }
                    break;
                case H2Source:
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            //to show only if PV
                            _DeviceWidget.ShowItem("DEN_PercentH2");
                            break;
                        case "1":
                            //to hide for N/A
                            _DeviceWidget.HideItem("DEN_PercentH2");
                            break;
                    }
                    break;
                case N2Source:
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            //to show only if PV
                            _DeviceWidget.ShowItem("DEN_PercentN2");
                            break;
                        case "1":
                            //to hide for N/A
                            _DeviceWidget.HideItem("DEN_PercentN2");
                            break;
                    }
                    break;
                case COSource:
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            //to show only if PV
                            _DeviceWidget.ShowItem("DEN_PercentCO");
                            break;
                        case "1":
                            //to hide for N/A
                            _DeviceWidget.HideItem("DEN_PercentCO");
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Enable/disable Poll Slot, polled variables to the Pressure widget
        /// </summary>
        private void EnableDisableGroup()
        {
            // The temperature part runs only when the device defines the enable item. Without it,
            // TemparatureSource and the gas radios are never recomputed here, so gas visibility
            // depends on this item too.
            if (Device.GetDataItemDefinition(EnableExternalTemperature) != null)
            {
                // A false flag hides both polling groups and leaves the temperature and gas radios
                // and their input items unchanged.
                if (!Convert.ToBoolean(_DeviceWidget.GetItem(EnableExternalTemperature).Value))
                {
                    //hide polling
                    _DeviceWidget.HideGroup(ExternalPolling1Group);
                    _DeviceWidget.HideGroup(ExternalPolling2Group);
                }
                else
                {
                    var widgetTempItem = _DeviceWidget.GetItem(TemparatureSource);
                    var val1 = _DeviceWidget.GetItem("PolledVariableCode1");
                    var val2 = _DeviceWidget.GetItem("PolledVariableCode2");
                    // Convert.ToInt32 maps a null value to 0, which matches none of the codes.
                    int engineVal1 = Convert.ToInt32(val1.Value);
                    int engineVal2 = Convert.ToInt32(val2.Value);

                    // The derivation keeps the previous value when neither case applies. Example:
                    // codes 55 and 251 give 1 and hide the input; 251 and 251 give 0 and show it;
                    // 176 and 251 leave the radio as it was.
                    if (engineVal1 == 251 && engineVal2 == 251)
                        widgetTempItem.Value = 0;
                    else if (engineVal1 == temparatureVariableCode || engineVal2 == temparatureVariableCode)
                        widgetTempItem.Value = 1;
                    // Any radio value other than 0 or 1, such as 2, hides the input.
                    if (widgetTempItem.Value.ToString() == "1")
                    {
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                    }
                    else if (widgetTempItem.Value.ToString() == "0")
                    {
                        _DeviceWidget.ShowItem(ExternalTemperatureInput);
                    }
                    else
                    {
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                    }
                    // Gas items get their own source value, and their visibility below follows
                    // their own source value.
                    var percentCO2Item = _DeviceWidget.GetItem(CO2Source);
                    // Same rule as the temperature radio: both slots at 251 force 0 (shown), a
                    // slot holding 176 forces 1 (hidden), and otherwise the existing value
                    // decides. Example: codes 176 and 181 set CO2Source and N2Source to 1 and hide
                    // both percent items.
                    if (engineVal1 == 251 && engineVal2 == 251)
                        percentCO2Item.Value = 0;
                    else if (engineVal1 == percentCO2VariableCode|| engineVal2 == percentCO2VariableCode)
                        percentCO2Item.Value = 1;
                    if (Convert.ToString(percentCO2Item.Value) == "1")
                    {
                        _DeviceWidget.HideItem("DEN_PercentCO2");
                    }
                    else if (Convert.ToString(percentCO2Item.Value) == "0")
                    {
                        _DeviceWidget.ShowItem("DEN_PercentCO2");
                    }
                    else
                    {
                        _DeviceWidget.HideItem("DEN_PercentCO2");
                    }
                    //N2
                    var percentN2Item = _DeviceWidget.GetItem(N2Source);
                    // When a slot holds some other code, this radio is not reset to 0; it keeps
                    // its earlier value.
                    if (engineVal1 == 251 && engineVal2 == 251)
                        percentN2Item.Value = 0;
                    else if (engineVal1 == percentN2VariableCode || engineVal2 == percentN2VariableCode)
                        percentN2Item.Value = 1;
                    if (Convert.ToString(percentN2Item.Value) == "1")
                    {
                        _DeviceWidget.HideItem("DEN_PercentN2");
                    }
                    else if (Convert.ToString(percentN2Item.Value) == "0")
                    {
                        _DeviceWidget.ShowItem("DEN_PercentN2");
                    }
                    else
                    {
                        _DeviceWidget.HideItem("DEN_PercentN2");
                    }
                    //H2
                    var percentH2Item = _DeviceWidget.GetItem(H2Source);
                    if (engineVal1 == 251 && engineVal2 == 251)
                        percentH2Item.Value = 0;
                    else if (engineVal1 == percentH2VariableCode || engineVal2 == percentH2VariableCode)
                        percentH2Item.Value = 1;
                    if (Convert.ToString(percentH2Item.Value) == "1")
                    {
                        _DeviceWidget.HideItem("DEN_PercentH2");
                    }
                    else if (Convert.ToString(percentH2Item.Value) == "0")
                    {
                        _DeviceWidget.ShowItem("DEN_PercentH2");
                    }
                    else
                    {
                        _DeviceWidget.HideItem("DEN_PercentH2");
                    }
                    //CO
                    var percentCOItem = _DeviceWidget.GetItem(COSource);
                    if (engineVal1 == 251 && engineVal2 == 251)
                        percentCOItem.Value = 0;
                    else if (engineVal1 == percentCOVariableCode || engineVal2 == percentCOVariableCode)
                        percentCOItem.Value = 1;
                    if (Convert.ToString(percentCOItem.Value) == "1")
                    {
                        _DeviceWidget.HideItem("DEN_PercentCO");
                    }
                    else if (Convert.ToString(percentCOItem.Value) == "0")
                    {
                        _DeviceWidget.ShowItem("DEN_PercentCO");
                    }
                    else
                    {
                        _DeviceWidget.HideItem("DEN_PercentCO");
                    }
                }
            }
            // The pressure part runs after the temperature part, so a disabled pressure flag hides
            // both polling groups even when the temperature flag is on.
            if (Device.GetDataItemDefinition(EnableCoriolisPressureComp) != null)
            {
                if (Device.GetDataItemDefinition(EnableCoriolisPressureComp) != null)
                {
                    // A missing item or a null value converts to false through Convert.ToBoolean,
                    // which takes the hide branch.
                    var enableCoriolisPressureComp = Convert.ToBoolean(_DeviceWidget.GetItem(EnableCoriolisPressureComp)?.Value);

                    if (!enableCoriolisPressureComp)
                    {
                        _DeviceWidget.HideGroup(PressureSource);
                        _DeviceWidget.HideGroup(ExternalPolling1Group);
                        _DeviceWidget.HideGroup(ExternalPolling2Group);
                    }
                    else
                    {
                        _DeviceWidget.ShowGroup(PressureSource);
                        // Reads the slots from the widget items, unlike OnLoadSetPressureValue,
                        // which reads them from Device.
                        var widgetPressureItem = _DeviceWidget.GetItem("PresureSource");
                        var val1 = _DeviceWidget.GetItem("PolledVariableCode1");
                        var val2 = _DeviceWidget.GetItem("PolledVariableCode2");
                        int engineVal1 = Convert.ToInt32(val1.Value);
                        int engineVal2 = Convert.ToInt32(val2.Value);

                        // Example: codes 53 and 251 give PresureSource 1 and hide
                        // External_PressureInput; 251 and 251 give 0 and show it. Unlike the
                        // temperature radio, any value other than 1 shows the input.
                        if (engineVal1 == 251 && engineVal2 == 251)
                            widgetPressureItem.Value = 0;
                        else if (engineVal1 == pressureVariableCode || engineVal2 == pressureVariableCode)
                            widgetPressureItem.Value = 1;
                        if (widgetPressureItem.Value.ToString() == "1")
                        {
                            _DeviceWidget.HideItem("External_PressureInput");
                        }
                        else
                            _DeviceWidget.ShowItem("External_PressureInput");
                    }
                }
            }
        }

        /// <summary>
        /// Shared by temperature choices 0 and 2. It first hides the polling controls. When the
        /// radio is hot, it resets both slots to 251, marks them hot and empties PollingSlot. When
        /// the radio is not hot, it restores PollingSlot from its device value and drops the slots'
        /// hot marks.
        /// </summary>
        private void HideGroupandSetPVCode(DataItemEventArgs eventArgs)
        {
            _DeviceWidget.HideGroup(ExternalPolling1Group);
            _DeviceWidget.HideGroup(ExternalPolling2Group);
            _DeviceWidget.HideItem(PollingSlot);
            if (eventArgs.Item.IsHot)
            {
                _DeviceWidget.SetValue("PolledVariableCode1", 251);
                _DeviceWidget.SetValue("PolledVariableCode2", 251);
                _DeviceWidget.SetHotItem("PolledVariableCode1");
                _DeviceWidget.SetHotItem("PolledVariableCode2");               
                // Emptying PollingSlot here means a later call with the radio not hot can restore
                // it only from the device value.
                _DeviceWidget.GetItem(PollingSlot).Value = null;
            }
            else
            {
                // A null device value leaves PollingSlot's current value in place rather than
                // overwriting it with null.
                if(_DeviceWidget.GetItem(PollingSlot).DeviceValue!=null)
                _DeviceWidget.GetItem(PollingSlot).Value = _DeviceWidget.GetItem(PollingSlot).DeviceValue;
                _DeviceWidget.ClearHotItem("PolledVariableCode1");
                _DeviceWidget.ClearHotItem("PolledVariableCode2");
            }
        }
    }
}
