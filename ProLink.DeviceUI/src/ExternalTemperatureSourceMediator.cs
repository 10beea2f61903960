/*
 * Keeps an external-temperature widget's layout and three option checkboxes in step with a device.
 * A source selector ("0", "1" or "2") decides which of these is visible or enabled: a manual
 * input, a polling-slot picker with its four slot layout groups, and the checkboxes. Each checkbox
 * shows the inverse of a device flag: AfterReadItems and DeviceValueChanged copy flags into the
 * widget, and UserValueChanged writes inverted widget values back. Every handler ends by
 * re-running EnableDisable_TempSource and/or EnableDisable_PollingSlotGroup, so visibility is
 * recomputed from the widget's current items each time rather than stored in fields.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Linq;
namespace ProLink.DeviceUI
{
    public class ExternalTemperatureSourceMediator : WidgetMediatorBase
    {
        private static readonly PLog.ILog log = PLog.LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        /// <summary>
        /// Layout group names for polling slots 0 to 3; slot value N selects group N+1 in
        /// EnableDisable_PollingSlotGroup.
        /// </summary>
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        /// <summary>
        /// Item name of the manual temperature input, shown only when the source selector is "0".
        /// </summary>
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        public ExternalTemperatureSourceMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Runs after a batch read. It calls the base first so the widget items are updated before
        /// the layout helpers read them.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // These two helper calls are outside the try, so an exception thrown by them is not
            // caught and logged here.
            EnableDisable_TempSource();
            EnableDisable_PollingSlotGroup();
            try
            {



                // For each of the three flags, the value comes from the batch result when the
                // batch holds it. Otherwise it is read from the device at normal priority, so the
                // checkbox is set even when the flag was not part of this read.
                bool isTemparatureAPIEnabled = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableUseExternalTempForCalcs"))
                {
                    isTemparatureAPIEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableUseExternalTempForCalcs"].Value);
                }
                else
                {
                    isTemparatureAPIEnabled = this.Device.ReadValue<bool>("EnableUseExternalTempForCalcs", new OperationContext(IOPriority.Normal));
                }

                bool isModulousComapEnabled = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempModulusComp"))
                {
                    isModulousComapEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTempModulusComp"].Value);
                }
                else
                {
                    isModulousComapEnabled = this.Device.ReadValue<bool>("EnableExternalTempModulusComp", new OperationContext(IOPriority.Normal));
                }
                bool isGasCompEnabled = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableExternalTemperatureforGasCalc"))
                {
                    isGasCompEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTemperatureforGasCalc"].Value);
                }
                else
                {
                    isGasCompEnabled = this.Device.ReadValue<bool>("EnableExternalTemperatureforGasCalc", new OperationContext(IOPriority.Normal));
                }

                // The checkbox is the inverse of the device flag. For example,
                // EnableUseExternalTempForCalcs = true sets TemperatureAPI_CM to false.
                if (isTemparatureAPIEnabled)
                {
                    this._DeviceWidget.SetValue("TemperatureAPI_CM", false);
                }
                else
                {
                    this._DeviceWidget.SetValue("TemperatureAPI_CM", true);
                }

                if (isModulousComapEnabled)
                {
                    this._DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                }
                else
                {
                    this._DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                }


                if (isGasCompEnabled)
                {
                    this._DeviceWidget.SetValue("TemperatureGasComp", false);
                }
                else
                {
                    this._DeviceWidget.SetValue("TemperatureGasComp", true);
                }

            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Reacts to device-side changes. Only the modulus and gas flags update their checkboxes
        /// here, and only when the changed item carries a non-null value. TemperatureAPI_CM is
        /// refreshed only by AfterReadItems.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            try
            {
                bool isGasCompEnabled = false;
                bool isModulousCoampEnabled = false;
                if (eventArgs.Item.Name == "EnableExternalTempModulusComp" && eventArgs.Item.Value != null)
                {
                    // The flag is re-read from the device instead of taken from
                    // eventArgs.Item.Value. The checkbox is then set to its inverse, as in
                    // AfterReadItems.
                    isModulousCoampEnabled = this.Device.ReadValue<bool>("EnableExternalTempModulusComp");
                    isGasCompEnabled = this.Device.ReadValue<bool>("EnableExternalTemperatureforGasCalc");
                    if (isModulousCoampEnabled)
                    {
                        this._DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                    }
                    else
                    {
                        this._DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                    }
                }



                if (eventArgs.Item.Name == "EnableExternalTemperatureforGasCalc" && eventArgs.Item.Value != null)
                {
                    isGasCompEnabled = this.Device.ReadValue<bool>("EnableExternalTemperatureforGasCalc");
                    isModulousCoampEnabled = this.Device.ReadValue<bool>("EnableExternalTempModulusComp");
                    if (isGasCompEnabled)
                    {
                        this._DeviceWidget.SetValue("TemperatureGasComp", false);
                    }
                    else
                    {
                        this._DeviceWidget.SetValue("TemperatureGasComp", true);
                    }
                }
                // Runs for every device item change, not only the two flags above, so the layout
                // follows a device-side change to the source or slot item.
                EnableDisable_TempSource();
                EnableDisable_PollingSlotGroup();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }


        }
        /// <summary>
        /// Handles edits made in the widget. The source and slot items only re-drive the layout,
        /// and the three checkboxes write their inverse to the device.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Changing the source also leads to EnableDisable_PollingSlotGroup, through
            // EnableDisable_TempSource's "1" branch when the item is not hot. Changing the slot
            // re-picks the visible slot group only.
            switch (eventArgs.Item.Name)
            {
                case "TemparatureSourceExt":
                    EnableDisable_TempSource();
                    break;
                case "TemperaturePollingSlotExt":
                    EnableDisable_PollingSlotGroup();
                    break;
                default:
                    break;
            }

            if (eventArgs.Item.Name == "TemperatureAPI_CM")
            {
                // Inversion mirrors the read side. Ticking TemperatureAPI_CM (true) writes
                // EnableUseExternalTempForCalcs = false.
                this.Device.Write("EnableUseExternalTempForCalcs", !Convert.ToBoolean(eventArgs.Item.Value));
            }

            if (eventArgs.Item.Name == "TemperatureModulousCompensation")
            {
                // Same inversion as above, spelled out as an if/else: a checked box writes false,
                // an unchecked one writes true.
                if (Convert.ToBoolean(eventArgs.Item.Value) == true)
                {
                    this.Device.Write("EnableExternalTempModulusComp", false);
                }
                else
                {
                    var returnstatus = this.Device.Write("EnableExternalTempModulusComp", true);
                }
            }

            // Ticking TemperatureGasComp (true) writes EnableExternalTemperatureforGasCalc =
            // false; unticking it writes true.
            if (eventArgs.Item.Name == "TemperatureGasComp")
            {
                if (Convert.ToBoolean(eventArgs.Item.Value) == true)
                {
                    this.Device.Write("EnableExternalTemperatureforGasCalc", false);
                }
                else
                {
                    this.Device.Write("EnableExternalTemperatureforGasCalc", true);
                }
            }
        }
        /// <summary>
        /// Applies the source selector to the widget. The value is compared as a string, so any
        /// value other than "0", "1" or "2" changes nothing, and a missing or null selector item
        /// does nothing at all.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            IProLinkControl isAPIControl = _DeviceWidget.GetControl("TemperatureAPI_CM");
            IProLinkControl modulusControl = _DeviceWidget.GetControl("TemperatureModulousCompensation");
            IProLinkControl gasCompControl = _DeviceWidget.GetControl("TemperatureGasComp");
            
            DataItem tempSourceExtItem = _DeviceWidget.GetItem("TemparatureSourceExt");
            if (tempSourceExtItem != null && tempSourceExtItem.Value != null)
            {
                string tempSourceExtvalString = tempSourceExtItem.Value.ToString();
                switch (tempSourceExtvalString)
                {
                    // Source "0": the manual input and unit are shown, and the slot picker and all
                    // four slot groups are hidden. The slot is reset to -1, so
                    // EnableDisable_PollingSlotGroup matches no slot case for it. The three
                    // checkboxes are enabled whether or not the item is hot.
                    case "0":
                        if (tempSourceExtItem.IsHot == false)
                        {
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");

                            _DeviceWidget.HideItem("TemperaturePollingSlotExt");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                            _DeviceWidget.HideLayout(ExternalPolling4Group);                            
                            _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                        }
                         _DeviceWidget.EnableControl(isAPIControl);
                         _DeviceWidget.EnableControl(modulusControl);
                         _DeviceWidget.EnableControl(gasCompControl);
                        break;
                    // Source "1": the manual input is hidden while the slot picker is always shown
                    // and the checkboxes enabled. What happens next depends on whether the
                    // selector item is hot.
                    case "1":
                        if (tempSourceExtItem.IsHot == false)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                        }
                        _DeviceWidget.ShowItem("TemperaturePollingSlotExt");
                        _DeviceWidget.EnableControl(isAPIControl);
                        _DeviceWidget.EnableControl(modulusControl);
                         _DeviceWidget.EnableControl(gasCompControl);
                        if (tempSourceExtItem.IsHot == true)
                        {
                            // When hot and no slot is set yet (null or -1), a default slot is
                            // chosen. If GetAvailableDefaultSlot finds none (-1), slot 0 is used
                            // instead. Either way the slot item is marked hot.
                            if (this._DeviceWidget.GetItem("TemperaturePollingSlotExt").Value == null || Convert.ToInt16(this._DeviceWidget.GetItem("TemperaturePollingSlotExt").Value) == -1)
                            {
                                int i = GetAvailableDefaultSlot();
                                _DeviceWidget.SetValue("TemperaturePollingSlotExt", i);
                                if (i != -1)
                                {
                                    _DeviceWidget.SetHotItem("TemperaturePollingSlotExt");
                                }
                                else
                                {
                                    _DeviceWidget.SetValue("TemperaturePollingSlotExt", 0);
                                    _DeviceWidget.SetHotItem("TemperaturePollingSlotExt");
                                }

                            }
                        }
                        if (tempSourceExtItem.IsHot == false)
                        {
                            // When not hot, a live connection (neither simulation nor offline)
                            // looks for a slot already polling code 55 and selects it. If none is
                            // found, the current slot is kept. The slot groups are then refreshed
                            // with the resulting value.
                            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                var AvailableSlot = this.GetTempAvaialableSlot();
                                if (AvailableSlot != -1)
                                {
                                    this._DeviceWidget.SetValue("TemperaturePollingSlotExt", AvailableSlot);
                                }
                            }
                            EnableDisable_PollingSlotGroup();
                        }
                        break;
                    // Source "2": everything is hidden (input, slot picker, slot groups, unit) and
                    // the three checkboxes are disabled. All of this happens only when the item is
                    // not hot. Slot is reset to -1.
                    case "2":
                        if (tempSourceExtItem.IsHot == false)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideItem("TemperaturePollingSlotExt");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                            _DeviceWidget.DisableControl(isAPIControl);
                            _DeviceWidget.DisableControl(modulusControl);
                            _DeviceWidget.DisableControl(gasCompControl);
                            _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                            _DeviceWidget.HideItem("TemperatureUnitCode");
                        }
                        break;
                    default:

                        break;
                }
            }
        }
        /// <summary>
        /// Shows at most one of the four slot layout groups. This happens only while the source is
        /// "1". For example, slot "2" shows TempExternalPolling3 and hides groups 1, 2 and 4.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            DataItem tempSourceExtItem = _DeviceWidget.GetItem("TemparatureSourceExt");

            if (tempSourceExtItem != null && tempSourceExtItem.Value != null)
            {
                string tempSourceExtvalString = tempSourceExtItem.Value.ToString();
                if (tempSourceExtvalString == "1")
                {
                    DataItem tempSourceSlot1Item = _DeviceWidget.GetItem("TemperaturePollingSlotExt");
                    // A null slot, or a value outside "0" to "3" such as "-1", matches no case,
                    // and every group keeps its current visibility.
                    if (tempSourceSlot1Item != null && tempSourceSlot1Item.Value != null)
                    {
                        string tempSourceExt1valString = tempSourceSlot1Item.Value.ToString();
                        switch (tempSourceExt1valString)
                        {
                            case "0":
                                _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "1":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "2":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.ShowLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "3":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.ShowLayout(ExternalPolling4Group);
                                break;
                        }
                    }
                }
                else
                {
                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                    _DeviceWidget.HideLayout(ExternalPolling3Group);
                    _DeviceWidget.HideLayout(ExternalPolling4Group);
                }
            }
        }

        /// <summary>
        /// Returns the index (0 to 3) of the first polled-variable item whose device value converts
        /// to 55, checked in slot order, or -1 if none does. For example, codes 0, 55, 55, 0 give
        /// 1.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            DataItem PolledVariableCode1item = _DeviceWidget.GetItem("PolledVariableCode1");
            if (PolledVariableCode1item != null)
            {
                // A missing item is skipped. A null DeviceValue converts to 0 through
                // Convert.ToInt32, so it never matches. A value that cannot convert to an integer
                // throws.
                if (Convert.ToInt32(PolledVariableCode1item.DeviceValue) == 55)
                {
                    return 0;
                }
            }

            DataItem PolledVariableCode2item = _DeviceWidget.GetItem("PolledVariableCode2");
            if (PolledVariableCode2item != null)
            {
                if (Convert.ToInt32(PolledVariableCode2item.DeviceValue) == 55)
                {
                    return 1;
                }
            }

            // Slots 3 and 4 are read from differently named items than slots 1 and 2.
            DataItem PolledVariableCode3item = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (PolledVariableCode3item != null)
            {
                if (Convert.ToInt32(PolledVariableCode3item.DeviceValue) == 55)
                {
                    return 2;
                }
            }

            DataItem PolledVariableCode4item = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (PolledVariableCode4item != null)
            {
                if (Convert.ToInt32(PolledVariableCode4item.DeviceValue) == 55)
                {
                    return 3;
                }
            }

            return -1;
        }

        /// <summary>
        /// Same scan as GetTempAvaialableSlot but for code 251; it picks the default slot when
        /// source "1" is selected while hot. For example, codes 55, 0, 251, 251 give 2, and no
        /// match gives -1, which the caller replaces with 0.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem PolledVariableCode1item = _DeviceWidget.GetItem("PolledVariableCode1");
            if (PolledVariableCode1item != null)
            {
                if (Convert.ToInt32(PolledVariableCode1item.DeviceValue) == 251)
                {
                    return 0;
                }
            }

            DataItem PolledVariableCode2item = _DeviceWidget.GetItem("PolledVariableCode2");
            if (PolledVariableCode2item != null)
            {
                if (Convert.ToInt32(PolledVariableCode2item.DeviceValue) == 251)
                {
                    return 1;
                }
            }

            DataItem PolledVariableCode3item = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (PolledVariableCode3item != null)
            {
                if (Convert.ToInt32(PolledVariableCode3item.DeviceValue) == 251)
                {
                    return 2;
                }
            }

            DataItem PolledVariableCode4item = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (PolledVariableCode4item != null)
            {
                if (Convert.ToInt32(PolledVariableCode4item.DeviceValue) == 251)
                {
                    return 3;
                }
            }
            // -1 is the no-match result, which EnableDisable_TempSource checks for before marking
            // the slot hot.
            return -1;


        }

    }
}
