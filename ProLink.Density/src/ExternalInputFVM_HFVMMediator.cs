/*
 * Keeps a temperature property grid in step with three device flags and a temperature-source
 * selection. The checkboxes TemperatureAPI or TemperatureCM, TemperatureModulousCompensation and
 * RefViscosity always show the negation of EnableUseExternalTempForCalcs,
 * EnableExternalTempModulusComp and EnableExternalTempVisc. After a read or a device change the
 * boxes are set to the inverse of the flags, and a user edit writes the inverse back to the
 * device. The source item "TemparatureSourceExt" decides which items are visible and which
 * controls are enabled, and the polling slot decides which of four polling layout groups is shown.
 * Which temperature checkbox is visible depends on the device features "API" and "ED", and "API"
 * wins when both are on.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using NLog;

namespace ProLink.Density
{
    /// <summary>
    /// Mediator for the DeviceWidget named 'ExternalInputFVM_HFVMPropertyGridWidget'
    /// </summary>
    /// <remarks>
    /// To read items after subscribe use BeforeSubscribe event instead of the AfterReadItems event
    /// </remarks>
    public class ExternalInputFVM_HFVMMediator : WidgetMediatorBase
    {
        #region Class Logger

        /// <summary>
        /// Records exceptions that AfterReadItems and DeviceValueChanged catch and swallow.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Private constants

        /// <summary>
        /// Layout group names for the four polling slots. EnableDisable_PollingSlotGroup maps slot
        /// values "0" to "3" onto these groups in order and shows at most one of them.
        /// </summary>
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        /// <summary>
        /// Item that is shown only when the source is "0" and hidden for sources "1" and "2".
        /// </summary>
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";

        #endregion

        #region Public methods
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalInputFVM_HFVMMediator"/>class with the specified widget name, device widget object instance and the widget definition.
        /// </summary>
        /// <param name="name">Widget name</param>
        /// <param name="dataConfiguration">device data configuration object</param>
        /// <param name="widgetDefinition">widget definition object instance for this mediator</param>
        public ExternalInputFVM_HFVMMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region IWidgetMediator Members

        /// <summary>
        /// Sets only which of the two temperature checkboxes is visible. With "API" on, the CM box
        /// is hidden. With only "ED" on, the API box is hidden. With neither, both are hidden.
        /// Checkbox values are set later, from read or device data.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl TempSourceComboBoxControlAPICombo = _DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl TempSourceComboBoxControlCMComo = _DeviceWidget.GetControl("TemperatureCM");
            if (Device.IsFeatureEnabled("API"))
            {
                _DeviceWidget.HideControl(TempSourceComboBoxControlCMComo);
                _DeviceWidget.ShowControl(TempSourceComboBoxControlAPICombo);
            }
            else if (Device.IsFeatureEnabled("ED"))
            {
                _DeviceWidget.HideControl(TempSourceComboBoxControlAPICombo);
                _DeviceWidget.ShowControl(TempSourceComboBoxControlCMComo);
            }
            else
            {
                _DeviceWidget.HideControl(TempSourceComboBoxControlAPICombo);
                _DeviceWidget.HideControl(TempSourceComboBoxControlCMComo);
            }
        }
        /// <summary>
        /// Updates the temperature source items and polling slot groups and sets the external temperature check boxes
        /// from the read values.
        /// </summary>
        /// <param name="eventArgs">Event data for the event containing the read value items results for this device.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisable_TempSource();
            EnableDisable_PollingSlotGroup();
            try
            {

                // Each flag comes from the read results when the collection holds it. Otherwise it
                // is read from the device at low priority, so a partial read still yields all
                // three values.
                bool interfaceEnabled = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableUseExternalTempForCalcs"))
                {
                    // Convert.ToBoolean throws on a value it cannot convert. The catch below then
                    // skips every checkbox update that follows.
                    interfaceEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableUseExternalTempForCalcs"].Value);

                }
                else
                {
                    interfaceEnabled = Device.ReadValue<bool>("EnableUseExternalTempForCalcs", new Core.OperationContext(ProLink.Core.IOPriority.Low));
                }
                bool modcompEnabled = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempModulusComp"))
                {
                    modcompEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTempModulusComp"].Value);

                }
                else
                {
                    modcompEnabled = Device.ReadValue<bool>("EnableExternalTempModulusComp", new Core.OperationContext(ProLink.Core.IOPriority.Low));
                }
                bool viscEnabled = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempVisc"))
                {
                    viscEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTempVisc"].Value);

                }
                else
                {
                    viscEnabled = Device.ReadValue<bool>("EnableExternalTempVisc", new Core.OperationContext(ProLink.Core.IOPriority.Low));
                }
                // The checkbox is the inverse of the flag. For example,
                // EnableUseExternalTempForCalcs = true clears TemperatureAPI when "API" is on;
                // otherwise it clears TemperatureCM, whatever "ED" is.
                if (interfaceEnabled)
                {
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _DeviceWidget.SetValue("TemperatureAPI", false);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("TemperatureCM", false);
                    }
                    
                }
                else
                {
                    // In the flag-off case each box whose feature is on gets ticked. With both
                    // "API" and "ED" on, both boxes are set to true.
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _DeviceWidget.SetValue("TemperatureAPI", true);
                    }
                    if(Device.IsFeatureEnabled("ED"))
                    {
                        _DeviceWidget.SetValue("TemperatureCM", true);
                    }

                }
                // TemperatureModulousCompensation is ticked exactly when
                // EnableExternalTempModulusComp is false.
                if (modcompEnabled)
                {
                    _DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                }
                else
                {
                    _DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                }
                // RefViscosity is ticked exactly when EnableExternalTempVisc is false.
                if (viscEnabled)
                {
                    _DeviceWidget.SetValue("RefViscosity", false);
                }
                else
                {
                    _DeviceWidget.SetValue("RefViscosity", true);

                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged. Checkbox updates after the failing step
                // are not applied.
                log.Error("TemperatureSourceMediator.cs :: ExternalInputFVM_HFVMMediator : AfterReadItems() - " + ex.Message);
            }
        }
       
        /// <summary>
        /// Handles device-side changes. A changed modulus or viscosity flag re-derives its
        /// checkbox. A change to the interface flag or FeatureKeyCode refreshes checkbox visibility
        /// and value. Every call then re-applies the source layout, whichever item changed.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            try
            {
                // Events with a null value are ignored. The checkbox is then derived from a fresh
                // device read of the flag, not from the event value.
                if (eventArgs.Item.Name == "EnableExternalTempModulusComp" && eventArgs.Item.Value != null)
                {
                    bool enableExternalTempModulusComp = Device.ReadValue<bool>("EnableExternalTempModulusComp");
                    bool enableUseExternalTempForCalcs = Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
                    bool enableExternalTempVisc = Device.ReadValue<bool>("EnableExternalTempVisc");
                    if (enableExternalTempModulusComp)
                    {
                        // The box shows the inverse of the flag, as in AfterReadItems.
                        _DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                    }
                }
                // Same handling as the modulus branch, for the viscosity flag and the RefViscosity
                // box.
                if (eventArgs.Item.Name == "EnableExternalTempVisc" && eventArgs.Item.Value != null)
                {
                    bool enableExternalTempModulusComp = Device.ReadValue<bool>("EnableExternalTempModulusComp");
                    bool enableUseExternalTempForCalcs = Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
                    bool enableExternalTempVisc = Device.ReadValue<bool>("EnableExternalTempVisc");
                    if (enableExternalTempVisc)
                    {
                        _DeviceWidget.SetValue("RefViscosity", false);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("RefViscosity", true);
                    }
                }
                // FeatureKeyCode is included because the "API" and "ED" features decide which
                // checkbox SetCheckBoxValue shows.
                if (eventArgs.Item.Name == "EnableUseExternalTempForCalcs" || eventArgs.Item.Name == "FeatureKeyCode")
                {
                    if (eventArgs.Item.Value != null)
                    {
                        SetCheckBoxValue();
                    }
                }
                // Runs for every device change, so the source layout and the enabled state of the
                // checkboxes are re-applied after any item updates.
                EnableDisable_TempSource();
            }
            catch (Exception ex)
            {
                log.Error("TemperatureSourceMediator.cs :: ExternalInputFVM_HFVMMediator : DeviceValueChanged() - " + ex.Message);
            }
        }

        /// <summary>
        /// Handles user edits. A source change re-runs the item layout. A source or slot change
        /// re-runs polling group visibility. Each checkbox edit writes the negated value to its
        /// device flag. This method has no try/catch, so a conversion or write failure reaches the
        /// caller.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "TemparatureSourceExt")
            {
                EnableDisable_TempSource();
            }
            // A source change also affects the groups, because any source other than "1" hides all
            // four.
            if (eventArgs.Item.Name == "TemparatureSourceExt" || eventArgs.Item.Name == "TemperaturePollingSlotExt")
            {
                EnableDisable_PollingSlotGroup();
            }
            if (eventArgs.Item.Name == "TemperatureModulousCompensation")
            {
                // Ticking TemperatureModulousCompensation (true) writes false to
                // EnableExternalTempModulusComp, and unticking it writes true.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    Device.Write("EnableExternalTempModulusComp", false);
                }
                else
                {
                    Device.Write("EnableExternalTempModulusComp", true);
                }
            }
            if (eventArgs.Item.Name == "RefViscosity")
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    Device.Write("EnableExternalTempVisc", false);
                }
                else
                {
                    Device.Write("EnableExternalTempVisc", true);
                }
            }
            // Both temperature checkboxes drive the same device flag. Only one of them is visible
            // at a time unless both features are on.
            if (eventArgs.Item.Name == "TemperatureAPI" || eventArgs.Item.Name == "TemperatureCM")
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    Device.Write("EnableUseExternalTempForCalcs", false);
                }
                else
                {
                    Device.Write("EnableUseExternalTempForCalcs", true);
                }
            }
           
        }
         #endregion
        #region Private Methods
        /// <summary>
        /// Repeats the visibility choice of InitializeSubscription from the current features. The
        /// visible checkbox is then set to the negation of EnableUseExternalTempForCalcs as read
        /// from the device. With neither "API" nor "ED" on, both boxes are hidden and no value is
        /// set.
        /// </summary>
        private void SetCheckBoxValue()
        {
            // These are direct device reads without an operation context, unlike the low-priority
            // reads in AfterReadItems.
            bool interfaceEnabled = Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
            bool modcompEnabled = Device.ReadValue<bool>("EnableExternalTempModulusComp");
            bool viscEnabled = Device.ReadValue<bool>("EnableExternalTempVisc");

            IProLinkControl TempSourceComboBoxControlAPICombo = _DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl TempSourceComboBoxControlCMComo = _DeviceWidget.GetControl("TemperatureCM");
            if (interfaceEnabled)
            {
                if (Device.IsFeatureEnabled("API"))
                {
                    _DeviceWidget.HideControl(TempSourceComboBoxControlCMComo);
                    _DeviceWidget.ShowControl(TempSourceComboBoxControlAPICombo);
                    _DeviceWidget.SetValue("TemperatureAPI", false);
                }
                else if (Device.IsFeatureEnabled("ED"))
                {
                    _DeviceWidget.HideControl(TempSourceComboBoxControlAPICombo);
                    _DeviceWidget.ShowControl(TempSourceComboBoxControlCMComo);
                    _DeviceWidget.SetValue("TemperatureCM", false);
                }
                else
                {
                    _DeviceWidget.HideControl(TempSourceComboBoxControlAPICombo);
                    _DeviceWidget.HideControl(TempSourceComboBoxControlCMComo);
                }
            }
            else
            {

                if (Device.IsFeatureEnabled("API"))
                {
                    _DeviceWidget.HideControl(TempSourceComboBoxControlCMComo);
                    _DeviceWidget.ShowControl(TempSourceComboBoxControlAPICombo);
                    _DeviceWidget.SetValue("TemperatureAPI", true);
                }
                else if (Device.IsFeatureEnabled("ED"))
                {
                    _DeviceWidget.HideControl(TempSourceComboBoxControlAPICombo);
                    _DeviceWidget.ShowControl(TempSourceComboBoxControlCMComo);
                    _DeviceWidget.SetValue("TemperatureCM", true);
                }
                else
                {
                    _DeviceWidget.HideControl(TempSourceComboBoxControlAPICombo);
                    _DeviceWidget.HideControl(TempSourceComboBoxControlCMComo);
                }
            }

        }

        /// <summary>
        /// Applies the layout for source values "0", "1" and "2", compared as strings so numeric
        /// and string values match alike. A null item, a null value or any other value changes
        /// nothing. Parts of each case run only when the source item is not hot.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            // Each variable holds the control named in its own GetControl call, whatever the
            // variable name says. RefVisCheckBox holds TemperatureModulousCompensation,
            // TempModulCheckBox holds TemperatureCM, and ComparisonCheckBox holds RefViscosity.
            IProLinkControl TempSourceComboBoxControlAPICombo = _DeviceWidget.GetControl("TemperatureAPI");
            IProLinkControl TempSourceComboBoxControlRefVisCheckBox = _DeviceWidget.GetControl("TemperatureModulousCompensation");
            IProLinkControl TempSourceComboBoxControlTempModulCheckBox = _DeviceWidget.GetControl("TemperatureCM");
            IProLinkControl TempSourceComboBoxControlComparisonCheckBox = _DeviceWidget.GetControl("RefViscosity");
            DataItem tempSource = _DeviceWidget.GetItem("TemparatureSourceExt");
            if (tempSource != null && tempSource.Value != null)
            {
                switch (tempSource.Value.ToString())
                {
                    case "0": //"Internal"
                        if (!tempSource.IsHot)
                        {
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                            _DeviceWidget.HideItem("TemperaturePollingSlotExt");
                            // -1 marks "no slot". The "1" case treats this value, or null, as
                            // needing a default slot.
                            _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                        }
                        // For "0" the four controls are enabled even while the source is hot.
                        // Cases "0" and "1" are the only places that re-enable controls disabled
                        // by case "2".
                        _DeviceWidget.EnableControl(TempSourceComboBoxControlAPICombo);
                        _DeviceWidget.EnableControl(TempSourceComboBoxControlRefVisCheckBox);
                        _DeviceWidget.EnableControl(TempSourceComboBoxControlTempModulCheckBox);
                        _DeviceWidget.EnableControl(TempSourceComboBoxControlComparisonCheckBox);
                        break;
                    case "1": //"Polled Slot"
                        if (!tempSource.IsHot)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                        }
                        _DeviceWidget.ShowItem("TemperaturePollingSlotExt");
                        _DeviceWidget.EnableControl(TempSourceComboBoxControlAPICombo);
                        _DeviceWidget.EnableControl(TempSourceComboBoxControlRefVisCheckBox);
                        _DeviceWidget.EnableControl(TempSourceComboBoxControlTempModulCheckBox);
                        _DeviceWidget.EnableControl(TempSourceComboBoxControlComparisonCheckBox);
                        // A hot polled source with no slot (null or -1) gets a default from
                        // GetAvailableDefaultSlot. When that finds nothing (-1), slot 0 is used
                        // instead. Either way the slot is marked hot. For example, if
                        // PolledVariableCode2 holds sampleTemperature and slot 1 does not match,
                        // slot 1 is chosen.
                        if (tempSource.IsHot)
                        {
                            // Convert.ToInt16 throws on a non-numeric value. That exception
                            // reaches the calling handler's catch, or the caller itself in
                            // UserValueChanged.
                            if (_DeviceWidget.GetItem("TemperaturePollingSlotExt").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlotExt").Value) == -1)
                            {
                                int defaultSlot = GetAvailableDefaultSlot();
                                _DeviceWidget.SetValue("TemperaturePollingSlotExt", defaultSlot);
                                if (defaultSlot != -1)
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
                        // A source that is not hot, on a device that is neither simulated nor
                        // offline, takes the first slot whose polled variable is Temperature. When
                        // none matches, the current slot value is kept.
                        if (!tempSource.IsHot && !(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
                        {
                            int slot = GetTempAvaialableSlot();
                            if (slot != -1)
                            {
                                _DeviceWidget.SetValue("TemperaturePollingSlotExt", slot);
                            }
                        }
                        break;
                    // For "2" everything happens only when the source is not hot: inputs are
                    // hidden, all four controls are disabled, and the slot is reset to -1. A hot
                    // "2" leaves the previous layout in place.
                    case "2": //"External Input"
                        if (!tempSource.IsHot)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideItem("TemperaturePollingSlotExt");
                            _DeviceWidget.DisableControl(TempSourceComboBoxControlComparisonCheckBox);
                            _DeviceWidget.DisableControl(TempSourceComboBoxControlAPICombo);
                            _DeviceWidget.DisableControl(TempSourceComboBoxControlRefVisCheckBox);
                            _DeviceWidget.DisableControl(TempSourceComboBoxControlTempModulCheckBox);
                            _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                            _DeviceWidget.HideItem("TemperatureUnitCode");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// With source "1", shows only the group for slot "0" to "3" and hides the other three. Any
        /// other source value hides all four. A null source, a null slot, or a slot outside "0" to
        /// "3" (such as -1) leaves the groups as they were.
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            DataItem tempSource = _DeviceWidget.GetItem("TemparatureSourceExt");
            if (tempSource != null && tempSource.Value != null)
            {
                if (tempSource.Value.ToString() == "1")
                {
                    DataItem tempSlot = _DeviceWidget.GetItem("TemperaturePollingSlotExt");
                    if (tempSlot != null && tempSlot.Value != null)
                    {
                        switch (tempSlot.Value.ToString())
                        {
                            case "0": //"Slot 1"
                                _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "1": //"Slot 2"
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                _DeviceWidget.HideLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "2": //"Slot 3"
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                _DeviceWidget.ShowLayout(ExternalPolling3Group);
                                _DeviceWidget.HideLayout(ExternalPolling4Group);
                                break;
                            case "3": //"Slot 4"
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
        /// Checks the four polled-variable items in order and returns the zero-based index of the
        /// first whose DeviceValue equals the Temperature code. Returns -1 when none matches.
        /// Convert.ToInt32 turns a null DeviceValue into 0.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            DataItem PolledVariable1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if ((PolledVariable1 != null) && (Convert.ToInt32(PolledVariable1.DeviceValue) == ((int)Enum_PolledVariableCode.Temperature)))
            {
                return 0;
            }
            DataItem PolledVariable2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if ((PolledVariable2 != null) && (Convert.ToInt32(PolledVariable2.DeviceValue) == ((int)Enum_PolledVariableCode.Temperature)))
            {
                return 1;
            }
            // Slots 3 and 4 use a different item naming pattern from slots 1 and 2.
            DataItem PolledVariable3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if ((PolledVariable3 != null) && (Convert.ToInt32(PolledVariable3.DeviceValue) == ((int)Enum_PolledVariableCode.Temperature)))
            {
                return 2;
            }
            DataItem PolledVariable4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if ((PolledVariable4 != null) && (Convert.ToInt32(PolledVariable4.DeviceValue) == ((int)Enum_PolledVariableCode.Temperature)))
            {
                return 3;
            }
            return -1;
        }

        /// <summary>
        /// Returns the first slot, in order 1 to 4, whose DeviceValue is sampleTemperature. Slots 1
        /// and 2 also accept UserDefinedVariable, while slots 3 and 4 accept only
        /// sampleTemperature. Returns -1 when nothing matches, and the caller then falls back to
        /// slot 0.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem PolledVariable1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (PolledVariable1 != null)
            {
                if (Convert.ToInt32(PolledVariable1.DeviceValue) == ((int)Enum_PolledVariableCode.sampleTemperature) || Convert.ToInt32(PolledVariable1.DeviceValue) == ((int)Enum_PolledVariableCode.UserDefinedVariable))
                {
                    return 0;
                }
            }



            DataItem PolledVariable2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (PolledVariable2 != null)
            {
                if (Convert.ToInt32(PolledVariable2.DeviceValue) == ((int)Enum_PolledVariableCode.sampleTemperature) || Convert.ToInt32(PolledVariable2.DeviceValue) == ((int)Enum_PolledVariableCode.UserDefinedVariable))
                {
                    return 1;
                }
            }
            DataItem PolledVariable3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (PolledVariable3 != null && Convert.ToInt32(PolledVariable3.DeviceValue) == ((int)Enum_PolledVariableCode.sampleTemperature))
            {
                return 2;
            }

            DataItem PolledVariable4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (PolledVariable4 != null && Convert.ToInt32(PolledVariable4.DeviceValue) == ((int)Enum_PolledVariableCode.sampleTemperature))
            {
                return 3;
            }
            // No candidate slot was found.
            return -1;
        }
        #endregion
    }
}
