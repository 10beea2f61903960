/*
 * Two widget mediators keep a device configuration page's temperature items consistent with the
 * selected temperature source. CommonTemperatureMediator reacts to subscription, read and
 * value-change events. It reads a source item (RefViscosityTempSource, or LineTemparatureSource /
 * TemparatureSource_BaseDen on the temperature configuration grid) and shows, hides or defaults
 * the external input, polling slot and unit code items. ExternalTemperatureSourceMediator applies
 * similar rules to TemparatureSourceExt, switches between four polling-slot layout groups, and
 * mirrors three device booleans into inverted checkbox items, writing them back when the user
 * edits a checkbox. Both pick a polling slot by scanning four polled-variable items in order,
 * either for one already holding TemperatureVariableCode or for the first free one, and use -1 as
 * the value for no slot.
 */
using System;

using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace ProLink.Density
{
    /// <summary>
    ///     The common temperature mediator controls the visibility states of the temperature source,
    ///     temperature polling slot and temperature unit controls.
    /// </summary>
    public class CommonTemperatureMediator : WidgetMediatorBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="CommonTemperatureMediator" /> class.
        /// </summary>
        public CommonTemperatureMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Decides from device features which of the TemperatureAPI and TemperatureCM controls is
        /// visible once the subscription is set up. The API feature is checked first, so a device
        /// that reports both API and ED shows only the API control and never the CM one.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Both controls are fetched up front because every branch below acts on both of them,
            // so exactly one of them or neither ends up visible.
            IProLinkControl temperatureAPI = _DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl temperatureCM = _DeviceWidget.GetControl("TemperatureCM");

            //Show/hide temperature API/CM controls based on selection
            if (Device.IsFeatureEnabled("API"))
            {
                _DeviceWidget.HideControl(temperatureCM);
                _DeviceWidget.ShowControl(temperatureAPI);
            }
            else
                if (Device.IsFeatureEnabled("ED"))
                {
                    _DeviceWidget.HideControl(temperatureAPI);
                    _DeviceWidget.ShowControl(temperatureCM);
                }
                else    //If no features enabled, then hide API/CM controls
                {
                    _DeviceWidget.HideControl(temperatureAPI);
                    _DeviceWidget.HideControl(temperatureCM);
                }
        }

        /// <summary>
        /// Re-evaluates the source-dependent visibility before each read, after the base class has
        /// handled the collection, so the items on screen match the current source choice when the
        /// read is issued.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            EnableDisableTemperature();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // After we subscribe, we need to update some controls and indicators
            // because they were probably disabled/hidden after the firmware version
            // and feature support was discovered, and the layout for the 
            // device/revision showed them as hidden. We therefore cannot be
            // sure the UI will correctly reflect their state after a subscription.
            base.AfterSubscribe(sender, eventArgs);

            // Same visibility pass as the read hooks. It goes through EnableDisableTemperature, so
            // the widget name, not the event, decides which source item is consulted.
            EnableDisableTemperature();
        }

        /// <summary>
        /// After a read completes, re-applies the source rules. It then ties
        /// ExternalTemperatureInput's enabled state to whether TemperatureUnitCode is hot, so the
        /// input stays locked while a unit change is in progress.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            DataItem item = _DeviceWidget.GetItem("TemperatureUnitCode");

            EnableDisableTemperature();

            // If the widget has no TemperatureUnitCode item, the lookup returns null and the
            // enabled state of ExternalTemperatureInput is left as it was.
            DataItem diTempUnitCode = _DeviceWidget.GetItem("TemperatureUnitCode");
            if (diTempUnitCode != null)
            {
                // The enabled state follows IsHot on every read. While the unit code is hot the
                // input is disabled, and it is enabled again as soon as the unit code is no longer
                // hot.
                if (diTempUnitCode.IsHot)
                {
                    _DeviceWidget.DisableItem("ExternalTemperatureInput");
                }
                else
                {
                    _DeviceWidget.EnableItem("ExternalTemperatureInput");
                }
            }
        }

        /// <summary>
        /// Dispatches on the name of the item the user edited. RefViscosityTempSource runs the
        /// viscosity-reference rules and the two line/base-density source items run the
        /// temperature-grid rules. Any other name only reaches the unit-code check that follows the
        /// switch.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // If the temperature source changes, then we need to enable/disable some controls.
            switch (eventArgs.Item.Name)
            {
                // Here the handler is chosen by the edited item itself, not by widget name as
                // EnableDisableTemperature does, so editing this source always applies the
                // viscosity-reference rules.
                case "RefViscosityTempSource":
                    EnableDisable_TempSource();
                    break;

                // Both names go to one handler, which looks up LineTemparatureSource first and
                // falls back to TemparatureSource_BaseDen, whichever of the two was actually
                // edited.
                case "LineTemparatureSource":
                case "TemparatureSource_BaseDen":
                    EnableDisable_TemperatureSource();
                    break;

                // Has an empty body, so a polling slot edit runs no source rules and only reaches
                // the unit-code check below.
                case "TemperaturePollingSlot":
                    break;
            }
            // The external temperature input is disabled while the temperature unit code is being edited.
            DataItem diTempUnitCode = _DeviceWidget.GetItem("TemperatureUnitCode");
            // This check runs after every user edit, not only after unit-code edits, so changing
            // any item on the widget re-syncs the input's enabled state with the unit code.
            if (diTempUnitCode != null)
            {
                if (diTempUnitCode.IsHot)
                {
                    _DeviceWidget.DisableItem("ExternalTemperatureInput");
                }
                else
                {
                    _DeviceWidget.EnableItem("ExternalTemperatureInput");
                }
            }
        }

        // Device values change when the page we're on updates and reads device values. Therefore, when
        // a enough values have been read, we update some controls.
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Runs on every device value change, so the source rules are reapplied many times.
            // With an unchanged source they settle on the same visibility and slot value; the hot
            // default path only writes a slot while it is still null or -1.
            EnableDisableTemperature();
        }

        /// <summary>
        /// Applies the RefViscosityTempSource rules, comparing the value as a string. "0" shows
        /// ExternalTemperatureInput and TemperatureUnitCode and clears the slot, "1" shows the slot
        /// and unit code, and "2" hides the input and slot. A missing item, a null value or any
        /// other value changes nothing.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            DataItem diTempSource = _DeviceWidget.GetItem("RefViscosityTempSource");
            if (diTempSource != null)
                if (diTempSource.Value != null)
                {
                    // Switching on ToString means a numeric 1 and the string "1" select the same
                    // case.
                    switch (diTempSource.Value.ToString())
                    {
                        case "0":
                            {
                                // While the source is hot, the layout for "0" is left as it is and
                                // only changes once the source item is no longer hot.
                                if (!diTempSource.IsHot)
                                {
                                    _DeviceWidget.ShowItem("ExternalTemperatureInput");
                                    _DeviceWidget.ShowItem("TemperatureUnitCode");

                                    _DeviceWidget.HideItem("TemperaturePollingSlot");
                                    // -1 marks no polling slot, so the slot value is cleared
                                    // whenever the polled option is not selected.
                                    _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                                }
                                break;
                            }

                        case "1":
                            {
                                // Unlike "0" and "2", case "1" updates visibility whether or not
                                // the source is hot, so the slot selector appears as soon as the
                                // user picks this source.
                                _DeviceWidget.HideItem("ExternalTemperatureInput");
                                _DeviceWidget.ShowItem("TemperaturePollingSlot");
                                _DeviceWidget.ShowItem("TemperatureUnitCode");

                                // A slot is picked only when the source is hot and no slot is set
                                // yet (null or -1): the first free polled-variable slot, or slot 0
                                // if none is free. For example, if PolledVariableCode1 holds
                                // another code and PolledVariableCode2 holds FreeVariableCode, the
                                // slot becomes 1.
                                if (diTempSource.IsHot)
                                {
                                    if (_DeviceWidget.GetItem("TemperaturePollingSlot").Value == null ||
                                        Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlot").Value) == -1)
                                    {
                                        int slot = GetAvailableDefaultSlot();

                                        // The raw scan result is written first and replaced by 0
                                        // when it is -1, so a -1 from the scan is never left in
                                        // place. The slot item is then marked hot like the source
                                        // item.
                                        _DeviceWidget.SetValue("TemperaturePollingSlot", slot);

                                        if (slot == -1) //defaulting to 0 as no slot is free
                                        {
                                            _DeviceWidget.SetValue("TemperaturePollingSlot", 0);
                                        }
                                        _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                                    }
                                }

                                // When the source is not hot and the device is neither simulated
                                // nor offline, the slot follows the device. If a polled variable
                                // already holds TemperatureVariableCode, its index replaces the
                                // current slot; if none does, the existing slot value is kept.
                                if (!diTempSource.IsHot && !Device.IsFeatureEnabled("IsSimulation") &&
                                    !Device.IsFeatureEnabled("IsOffline")) //Auto update temperature polling slot if available
                                {
                                    // For example, if PolledVariableCode1 and PolledVariableCode2
                                    // hold other codes but DEN_PolledVariable_Code3 holds
                                    // TemperatureVariableCode, the scan returns 2 and the slot is
                                    // set to 2.
                                    int slot = GetTempAvaialableSlot();
                                    if (slot != -1)
                                        _DeviceWidget.SetValue("TemperaturePollingSlot", slot);
                                }
                                break;
                            }

                        case "2":
                            {
                                if (!diTempSource.IsHot)
                                {
                                    _DeviceWidget.HideItem("ExternalTemperatureInput");
                                    _DeviceWidget.HideItem("TemperaturePollingSlot");
                                    _DeviceWidget.SetValue("TemperaturePollingSlot", -1);

                                    // In case "2" the unit code stays visible only on the two
                                    // named property-grid widgets. On any other widget it is
                                    // hidden along with the input and the slot.
                                    if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget" ||  _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
                                    {
                                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                                    }
                                    else
                                    {
                                        _DeviceWidget.HideItem("TemperatureUnitCode");
                                    }
                                }

                                break;
                            }
                    }
                }
        }

        /// <summary>
        /// Uses the same three-way rules as EnableDisable_TempSource, but for the line or
        /// base-density source item. Cases "0" and "2" here apply whether or not the source is hot.
        /// In case "1", a missing slot is defaulted the same way, to the first free slot or else 0,
        /// and marked hot.
        /// </summary>
        private void EnableDisable_TemperatureSource()
        {
            // LineTemparatureSource takes priority. TemparatureSource_BaseDen is read only when
            // the widget has no line source item, so a widget with both follows the line source.
            DataItem diTempSource = _DeviceWidget.GetItem("LineTemparatureSource");
            if (diTempSource == null)
            {
                diTempSource = _DeviceWidget.GetItem("TemparatureSource_BaseDen");
            }

            if (diTempSource != null)
                if (diTempSource.Value != null)
                {
                    switch (diTempSource.Value.ToString())
                    {
                        case "0":
                            {
                                // Unlike the viscosity-reference handler, these items change even
                                // while the source item is hot.
                                _DeviceWidget.ShowItem("ExternalTemperatureInput");
                                _DeviceWidget.ShowItem("TemperatureUnitCode");

                                _DeviceWidget.HideItem("TemperaturePollingSlot");
                                _DeviceWidget.SetValue("TemperaturePollingSlot", -1);

                                break;
                            }

                        case "1":
                            {
                                _DeviceWidget.HideItem("ExternalTemperatureInput");
                                _DeviceWidget.ShowItem("TemperaturePollingSlot");
                                _DeviceWidget.ShowItem("TemperatureUnitCode");

                                if (diTempSource.IsHot)
                                {
                                    if (
                                        _DeviceWidget.GetItem("TemperaturePollingSlot").Value == null ||
                                        Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlot").Value) == -1)
                                    {
                                        // For example, with no free slot the scan returns -1: the
                                        // slot is first set to -1, then overwritten with 0 and
                                        // marked hot. With slot 1 free, it is set to 1 and marked
                                        // hot.
                                        int slot = GetAvailableDefaultSlot();
                                        _DeviceWidget.SetValue("TemperaturePollingSlot", slot);
                                        if (slot != -1)
                                            _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                                        else //defaulting to 0 as no slot is free
                                        {
                                            _DeviceWidget.SetValue("TemperaturePollingSlot", 0);
                                            _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                                        }
                                    }
                                }
                                // This runs after the hot block, so in a single call a hot source
                                // never reaches the device-driven slot update, and a non-hot
                                // source never reaches the defaulting path.
                                if (!diTempSource.IsHot && !Device.IsFeatureEnabled("IsSimulation") &&
                                    !Device.IsFeatureEnabled("IsOffline")) //Auto update temperature polling slot if available
                                {
                                    int slot = GetTempAvaialableSlot();
                                    if (slot != -1)
                                        _DeviceWidget.SetValue("TemperaturePollingSlot", slot);
                                }

                                break;
                            }

                        case "2":
                            {
                                _DeviceWidget.HideItem("ExternalTemperatureInput");
                                _DeviceWidget.HideItem("TemperaturePollingSlot");
                                _DeviceWidget.SetValue("TemperaturePollingSlot", -1);

                                // As in the viscosity handler, the unit code stays visible in case
                                // "2" only on the two named property-grid widgets.
                                if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget" ||
                                    _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
                                {
                                    _DeviceWidget.ShowItem("TemperatureUnitCode");
                                }
                                else
                                {
                                    _DeviceWidget.HideItem("TemperatureUnitCode");
                                }

                                break;
                            }
                    }
                }
        }

        //Get available polled Variable Slot which is set to 'Temperature'
        private int GetTempAvaialableSlot()
        {
            // Checks the slots in order 1 to 4 and returns the zero-based index (0-3) of the first
            // one whose DeviceValue equals TemperatureVariableCode. A missing item is skipped, and
            // -1 means no slot matched. A null DeviceValue converts to 0 and so counts as no
            // match.
            DataItem diPollVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (diPollVar1 != null)
                if (Convert.ToInt32(diPollVar1.DeviceValue) == TemperatureVariableCode)
                {
                    return 0;
                }

            DataItem diPollVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (diPollVar2 != null)
                if (Convert.ToInt32(diPollVar2.DeviceValue) == TemperatureVariableCode)
                {
                    return 1;
                }

            DataItem diPollVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (diPollVar3 != null)
                if (Convert.ToInt32(diPollVar3.DeviceValue) == TemperatureVariableCode)
                {
                    return 2;
                }

            DataItem diPollVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (diPollVar4 != null)
                if (Convert.ToInt32(diPollVar4.DeviceValue) == TemperatureVariableCode)
                {
                    return 3;
                }
            return -1;
        }

        //Get the first polled variable slot which is free

        private int GetAvailableDefaultSlot()
        {
            // Returns the zero-based index of the first polled-variable slot whose DeviceValue
            // marks it free. Slots 1 and 2 accept FreeVariableCode or AlternateFreeVariableCode,
            // while slots 3 and 4 accept only FreeVariableCode, and -1 means none is free. For
            // example, if slot 1 holds another code and slot 3 holds AlternateFreeVariableCode, it
            // moves on and returns 3 only if slot 4 holds FreeVariableCode.
            DataItem diPollVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (diPollVar1 != null)
            {
                if (Convert.ToInt32(diPollVar1.DeviceValue) == FreeVariableCode ||
                    Convert.ToInt32(diPollVar1.DeviceValue) == AlternateFreeVariableCode)
                    return 0;
            }

            DataItem diPollVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (diPollVar2 != null)
            {
                if (Convert.ToInt32(diPollVar2.DeviceValue) == FreeVariableCode ||
                    Convert.ToInt32(diPollVar2.DeviceValue) == AlternateFreeVariableCode)
                    return 1;
            }

            DataItem diPollVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (diPollVar3 != null)
                if (Convert.ToInt32(diPollVar3.DeviceValue) == FreeVariableCode) return 2;

            DataItem diPollVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (diPollVar4 != null)
                if (Convert.ToInt32(diPollVar4.DeviceValue) == FreeVariableCode) return 3;

            return -1;
        }

        /// <summary>
        /// Enable Disable Temperature Source according tot the Screen (Both Density/PM).
        /// 
        /// </summary>
        private void EnableDisableTemperature()
        {
            // Only TemperatureConfigurationPropertyGridWidget uses the line/base-density source
            // items. Every other widget, including PMConfigurationPropertyGridWidget, is driven by
            // RefViscosityTempSource.
            if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget")
            {
                EnableDisable_TemperatureSource();
            }
            else
            {
                EnableDisable_TempSource();
            }

        }        

        #region Fields

        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        /// <summary>
        /// Compared with each polled variable's device value to find a slot that already holds this
        /// code.
        /// </summary>
        private const int TemperatureVariableCode = 55;
        /// <summary>
        /// Device value that marks a polled-variable slot as free in any of the four slots.
        /// </summary>
        private const int FreeVariableCode = 251;
        /// <summary>
        /// Also counts as free, but only for the first two polled-variable slots.
        /// </summary>
        private const int AlternateFreeVariableCode = 250;
       
        #endregion
    }

    /// <summary>
    /// Drives the external temperature source page. Besides the source-driven visibility, it keeps
    /// three inverted checkbox items in step with three device booleans and shows the layout group
    /// for the chosen polling slot.
    /// </summary>
    public class ExternalTemperatureSourceMediator : WidgetMediatorBase
    {
        #region Fields

        /// <summary>
        /// Exceptions in the read and device-change handlers are caught and logged here with their
        /// message only, and the handler then returns normally.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Layout group names, one for each polling slot index 0 to 3, chosen by
        /// EnableDisable_PollingSlotGroup.
        /// </summary>
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        /// <summary>
        /// Same codes as in CommonTemperatureMediator, used by this class's own copies of the two
        /// slot scans.
        /// </summary>
        private const int TemperatureVariableCode = 55;
        private const int FreeVariableCode = 251;
        private const int AlternateFreeVariableCode = 250;
        
        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="ExternalTemperatureSourceMediator" /> class.
        /// </summary>
        public ExternalTemperatureSourceMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// After a read, re-applies source visibility and the slot layout. It then sets the three
        /// checkbox items to the inverse of three device booleans, so a true flag makes its
        /// checkbox false. Each flag is taken from the just-read collection when present, and
        /// otherwise read from the device.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            EnableDisable_TempSource();
            EnableDisable_PollingSlotGroup();

            //read enable gas -api /-cm/-ed value after all value changed
            try
            {
                bool enableUseExternalTempforCalcs = false;
                // A null result collection also falls back to reading the flag from the device.
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableUseExternalTempForCalcs"))
                {
                    // If the ItemCollection has the DataItem, then it should be used to obtain the value,
                    // because the subscription might have not been updated by the device at this time.
                    enableUseExternalTempforCalcs = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableUseExternalTempForCalcs"].Value);
                }
                else // else the DataItem was not included in the "after" collection of items, which means it is safe
                     // to read its value from the subscription.
                {
                    // If this read or any conversion throws, the remaining flags and all checkbox
                    // updates in this block are skipped and only an error is logged.
                    enableUseExternalTempforCalcs = this.Device.ReadValue<bool>("EnableUseExternalTempForCalcs", new OperationContext(IOPriority.Normal));
                }

                bool EnableExternalTempModulusComp = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempModulusComp"))
                {
                    // If the ItemCollection has the DataItem, then it should be used to obtain the value,
                    // because the subscription might have not been updated by the device at this time.
                    EnableExternalTempModulusComp = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTempModulusComp"].Value);
                }
                else // else the DataItem was not included in the "after" collection of items, which means it is safe
                     // to read its value from the subscription.
                {
                    EnableExternalTempModulusComp = this.Device.ReadValue<bool>("EnableExternalTempModulusComp", new OperationContext(IOPriority.Normal));
                }

                bool EnableExternalTemperatureforGasCalc = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableExternalTemperatureforGasCalc"))
                {
                    // If the ItemCollection has the DataItem, then it should be used to obtain the value,
                    // because the subscription might have not been updated by the device at this time.
                    EnableExternalTemperatureforGasCalc = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTemperatureforGasCalc"].Value);
                }
                else // else the DataItem was not included in the "after" collection of items, which means it is safe
                     // to read its value from the subscription.
                {
                    EnableExternalTemperatureforGasCalc = this.Device.ReadValue<bool>("EnableExternalTemperatureforGasCalc", new OperationContext(IOPriority.Normal));
                }


                //if true changes the radio button to (false)api selected
                if (enableUseExternalTempforCalcs)
                {
                    _DeviceWidget.SetValue("TemperatureAPI_CM", false);
                }
                else
                {
                    _DeviceWidget.SetValue("TemperatureAPI_CM", true);
                }
                // The modulus compensation and gas checkboxes use the same inversion, so
                // UserValueChanged inverts again when writing a checkbox back to the device.
                if (EnableExternalTempModulusComp)
                {
                    _DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                }
                else
                {
                    _DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                }
                if (EnableExternalTemperatureforGasCalc)
                {
                    _DeviceWidget.SetValue("TemperatureGasComp", false);
                }
                else
                {
                    _DeviceWidget.SetValue("TemperatureGasComp", true);
                }
                
            }
            catch (Exception ex)
            {
                this.log.Error("TemperatureSourceMediator.cs :: ExternalTemperatureSourceMediator : AfterReadItems() - " + ex.Message);
            }

        } 

        // Device values change when the page we're on updates and reads device values. Therefore, when
        // a enough values have been read, we update some controls.
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Read of enable gas -api /-cm/-ed item will trigger value changed event.
            try
            {
                // Only changes to the two compensation flags update a checkbox here;
                // EnableUseExternalTempForCalcs is mirrored only in AfterReadItems. The flag is
                // read back from the device rather than taken from eventArgs.Item, and a null item
                // value skips the update.
                if (eventArgs.Item.Name == "EnableExternalTempModulusComp")
                {
                    if (eventArgs.Item.Value != null)
                    {
                        // write checkbox state to diable the item change state in widget.
                        bool enableExternalTempModulusComp = this.Device.ReadValue<bool>("EnableExternalTempModulusComp");
                        bool enableExternalTempForGasCalc = this.Device.ReadValue<bool>("EnableExternalTemperatureforGasCalc");
                        if (enableExternalTempModulusComp)
                        {
                            // A true device flag unchecks TemperatureModulousCompensation, the
                            // same inversion AfterReadItems applies.
                            _DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                        }
                        else
                        {
                            _DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                        }

                    }
                }

                if (eventArgs.Item.Name == "EnableExternalTemperatureforGasCalc")
                {
                    if (eventArgs.Item.Value != null)
                    {
                        // write checkbox state to diable the item change state in widget.
                        bool EnableExternalTemperatureforGasCalc = this.Device.ReadValue<bool>("EnableExternalTemperatureforGasCalc");
                        bool enableExternalTempModulusComp = this.Device.ReadValue<bool>("EnableExternalTempModulusComp");
                        if (EnableExternalTemperatureforGasCalc)
                        {
                            // A true EnableExternalTemperatureforGasCalc unchecks
                            // TemperatureGasComp, matching the read-time mapping.
                            _DeviceWidget.SetValue("TemperatureGasComp", false);
                        }
                        else
                        {
                            _DeviceWidget.SetValue("TemperatureGasComp", true);
                        }

                    }
                }

                // The visibility rules run on every device value change, whatever item changed,
                // after the flag handling. An exception in the flag reads skips them for that
                // event.
                this.EnableDisable_TempSource();
                this.EnableDisable_PollingSlotGroup();
               
            }
            catch (Exception ex)
            {
                this.log.Error("TemperatureSourceMediator.cs :: ExternalTemperatureSourceMediator : DeviceValueChanged() - " + ex.Message);
            }
        }

        /// <summary>
        /// Handles user edits in two parts. A source or slot change re-runs the visibility rules,
        /// and an edit to one of the three checkboxes is written straight to the device as the
        /// inverse of the checkbox value. For example, unchecking TemperatureGasComp writes true to
        /// EnableExternalTemperatureforGasCalc.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // If the temperature source changes, then we need to enable/disable some controls.
            switch (eventArgs.Item.Name)
            {
                case "TemparatureSourceExt":
                    EnableDisable_TempSource();
                    break;

                case "TemperaturePollingSlotExt":
                    EnableDisable_PollingSlotGroup();
                    break;
            }
            //set the flag for enable gas -api /-cm/-ed enabling or disabling starts here.
            if (eventArgs.Item.Name == "TemperatureAPI_CM")
            {
                // Convert.ToBoolean returns false for a null item value, so a null
                // TemperatureAPI_CM value writes true.
                Device.Write("EnableUseExternalTempForCalcs", !Convert.ToBoolean(eventArgs.Item.Value));
            }
            if (eventArgs.Item.Name == "TemperatureModulousCompensation")
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                   // write the external temp modulas to false false means api selected
                    Device.Write("EnableExternalTempModulusComp", false);
                }
                else
                {
                    // write the external temp modulas to true true means -cm selected
                    Device.Write("EnableExternalTempModulusComp", true);
                }

            }
            if (eventArgs.Item.Name == "TemperatureGasComp")
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                   // write to checkbox to false false means api selected
                    Device.Write("EnableExternalTemperatureforGasCalc", false);
                }
                else
                {
                    Device.Write("EnableExternalTemperatureforGasCalc", true);

                }

            }
            //radio button option select logic complete.
        }

        /// <summary>
        /// Rules for TemparatureSourceExt, like the common mediator's but also driving the four
        /// layout groups and the three checkbox controls. "0" and "1" enable the controls, and "2"
        /// disables them only when the source is not hot. A missing item, a null value or any other
        /// value changes nothing.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            IProLinkControl temperatureAPI = _DeviceWidget.GetControl("TemperatureAPI_CM");  
            IProLinkControl temperatureCM = _DeviceWidget.GetControl("TemperatureModulousCompensation");
			IProLinkControl temperatureED = _DeviceWidget.GetControl("TemperatureGasComp");
            DataItem diTempSource = _DeviceWidget.GetItem("TemparatureSourceExt");
            if (diTempSource != null)
                if (diTempSource.Value != null)
                {
                    switch (diTempSource.Value.ToString())
                    {
                        case "0":
                            {
                                // A hot source in case "0" leaves item and layout visibility as
                                // they are; only the control enabling below still runs.
                                if (!diTempSource.IsHot)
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
                                // The compensation controls are enabled even while the source is
                                // hot, which re-enables them after a previous "2" selection
                                // disabled them.
                                _DeviceWidget.EnableControl(temperatureAPI);
                                _DeviceWidget.EnableControl(temperatureCM);
								_DeviceWidget.EnableControl(temperatureED);

                                break;
                            }

                        case "1":
                            {
                                _DeviceWidget.HideItem(ExternalTemperatureInput);
                                // The unit code is shown here only when the source is not hot,
                                // while the common mediator shows it in case "1" whether or not
                                // the source is hot.
                                if (!diTempSource.IsHot)
                                {
                                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                                }

                                _DeviceWidget.ShowItem("TemperaturePollingSlotExt");
                                _DeviceWidget.EnableControl(temperatureAPI);
                                _DeviceWidget.EnableControl(temperatureCM);
								_DeviceWidget.EnableControl(temperatureED);

                                if (diTempSource.IsHot)
                                {
                                    if (
                                        _DeviceWidget.GetItem("TemperaturePollingSlotExt").Value == null ||
                                        Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlotExt").Value) == -1)
                                    {
                                        // As in the common mediator, a missing slot (null or -1)
                                        // on a hot source becomes the first free slot, or 0 if
                                        // none is free, and is marked hot.
                                        int slot = GetAvailableDefaultSlot();
                                        _DeviceWidget.SetValue("TemperaturePollingSlotExt", slot);
                                        if (slot != -1)
                                            _DeviceWidget.SetHotItem("TemperaturePollingSlotExt");
                                        else //defaulting to 0 as no slot is free
                                        {
                                            _DeviceWidget.SetValue("TemperaturePollingSlotExt", 0);
                                            _DeviceWidget.SetHotItem("TemperaturePollingSlotExt");
                                        }
                                    }
                                }

                                // The slot layout is refreshed only on the non-hot path. On the
                                // hot path the groups change when EnableDisable_PollingSlotGroup
                                // is next called from a read, a device change or a slot edit.
                                if (!diTempSource.IsHot)
                                {
                                    if (!Device.IsFeatureEnabled("IsSimulation") &&
                                        !Device.IsFeatureEnabled("IsOffline")) //Auto update temperature polling slot if available
                                    {

                                        int slot = GetTempAvaialableSlot();
                                        if (slot != -1)
                                           _DeviceWidget.SetValue("TemperaturePollingSlotExt", slot);

                                    }
                                    EnableDisable_PollingSlotGroup();
                                }
                                break;
                            }

                        case "2":
                            {
                                // Case "2" hides the input, the slot and all four layout groups
                                // and disables the compensation controls, but only when the source
                                // is not hot. A hot "2" leaves the previous state in place.
                                if (!diTempSource.IsHot)
                                {
                                    _DeviceWidget.HideItem(ExternalTemperatureInput);
                                    _DeviceWidget.HideItem("TemperaturePollingSlotExt");

                                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                                    _DeviceWidget.HideLayout(ExternalPolling3Group);
                                    _DeviceWidget.HideLayout(ExternalPolling4Group);

                                    _DeviceWidget.DisableControl(temperatureAPI);
                                    _DeviceWidget.DisableControl(temperatureCM);
									_DeviceWidget.DisableControl(temperatureED);

                                    _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                                    _DeviceWidget.HideItem("TemperatureUnitCode");

                                }
                                break;
                            }
                    }
                }
        }

        /// <summary>
        /// When the source is "1", shows the one layout group that matches
        /// TemperaturePollingSlotExt, so index 0-3 maps to TempExternalPolling1-4. For example,
        /// slot 2 shows only TempExternalPolling3. Any other source value hides all four groups,
        /// while a null slot or a slot outside 0-3, such as -1, leaves the groups as they were.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            DataItem diTempSource = _DeviceWidget.GetItem("TemparatureSourceExt");
            if (diTempSource != null)
                if (diTempSource.Value != null)
                {
                    if (diTempSource.Value.ToString() == "1") //Mutlivariable
                    {
                        DataItem diTemperaturePollingSlot = _DeviceWidget.GetItem("TemperaturePollingSlotExt");
                        if (diTemperaturePollingSlot != null)
                            if (diTemperaturePollingSlot.Value != null)
                            {
                                switch (diTemperaturePollingSlot.Value.ToString())
                                {
                                    case "0":
                                        {
                                            _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                                            break;
                                        }

                                    case "1":
                                        {
                                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                                            _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                                            break;
                                        }

                                    case "2":
                                        {
                                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                                            _DeviceWidget.ShowLayout(ExternalPolling3Group);
                                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                                            break;
                                        }

                                    case "3":
                                        {
                                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                                            _DeviceWidget.ShowLayout(ExternalPolling4Group);
                                            break; 
                                            
                                        }
                                }
                            }
                    }
                    else
                    {
                        // Any source other than "1", such as "0" or "2", has no polled slot, so no
                        // group is shown.
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        _DeviceWidget.HideLayout(ExternalPolling3Group);
                        _DeviceWidget.HideLayout(ExternalPolling4Group);
                    }
                }
        }
       
        //Get available polled Variable Slot which is set to 'Temperature'
        private int GetTempAvaialableSlot()
        {
            // Same first-match scan as the common mediator: returns the zero-based index of the
            // first polled variable whose DeviceValue equals TemperatureVariableCode, or -1 when
            // none does.
            DataItem diPollVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (diPollVar1 != null)
                if (Convert.ToInt32(diPollVar1.DeviceValue) == TemperatureVariableCode)
                {
                    return 0;
                }

            DataItem diPollVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (diPollVar2 != null)
                if (Convert.ToInt32(diPollVar2.DeviceValue) == TemperatureVariableCode)
                {
                    return 1;
                }

            DataItem diPollVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (diPollVar3 != null)
                if (Convert.ToInt32(diPollVar3.DeviceValue) == TemperatureVariableCode)
                {
                    return 2;
                }

            DataItem diPollVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (diPollVar4 != null)
                if (Convert.ToInt32(diPollVar4.DeviceValue) == TemperatureVariableCode)
                {
                    return 3;
                }
            return -1;
        }

        //Get the first polled variable slot which is free

        private int GetAvailableDefaultSlot()
        {
            // Same free-slot scan as the common mediator, including the rule that
            // AlternateFreeVariableCode counts as free only in the first two slots, and -1 when no
            // slot is free.
            DataItem diPollVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (diPollVar1 != null)
            {
                if (Convert.ToInt32(diPollVar1.DeviceValue) == FreeVariableCode ||
                    Convert.ToInt32(diPollVar1.DeviceValue) == AlternateFreeVariableCode)
                    return 0;
            }

            DataItem diPollVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (diPollVar2 != null)
            {
                if (Convert.ToInt32(diPollVar2.DeviceValue) == FreeVariableCode ||
                    Convert.ToInt32(diPollVar2.DeviceValue) == AlternateFreeVariableCode)
                    return 1;
            }

            DataItem diPollVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (diPollVar3 != null)
                if (Convert.ToInt32(diPollVar3.DeviceValue) == FreeVariableCode) return 2;

            DataItem diPollVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (diPollVar4 != null)
                if (Convert.ToInt32(diPollVar4.DeviceValue) == FreeVariableCode) return 3;

            return -1;
        }
        
    }
}
