/*
 * Three widget mediators drive the compensation configuration pages by reacting to item reads,
 * user edits and device value changes on the shared _DeviceWidget. The pressure handler relabels
 * the unit and base-pressure controls from the pressure type. It shows, hides, enables or disables
 * controls according to the pressure source, and never lets the pressure unit code and pressure
 * offset be edited together. It also chooses which of four polling slots (0 to 3, backed by
 * PolledVariableCode1, PolledVariableCode2, DEN_PolledVariable_Code3 and DEN_PolledVariable_Code4)
 * carries the pressure. The mass-flow and volume-flow mediators apply the same slot choice when
 * their source is changed by the user.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core.UI;
using NLog;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.Controls; 

namespace ProLink.Density
{
    /// <summary>
    /// Mediator for the pressure compensation page; all its state lives in _DeviceWidget items,
    /// apart from the four fixed name lists below.
    /// </summary>
    internal class PressureCompensationHandlerConfiguration : WidgetMediatorBase
    {
        /// <summary>
        /// Each pollingN array lists the item names whose hot state RefreshPollingitems clears for
        /// slot N-1; all four end with PressurePollingSlot, so leaving any slot also clears the
        /// slot selector itself.
        /// </summary>
        readonly string[] polling1 = new string[3] { "PollingControlCode1", "PollingTag1_Str8", "PressurePollingSlot" };
        readonly string[] polling2 = new string[3] { "PollingControlCode2", "PollingTag2_Str8", "PressurePollingSlot" };
        readonly string[] polling3 = new string[3] { "DEN_HARTPollControlCode3", "DEN_HARTPollingTag3", "PressurePollingSlot" };
        readonly string[] polling4 = new string[3] { "DEN_HARTPollControlCode4", "DEN_HARTPollingTag4", "PressurePollingSlot" };

        /// <summary>
        /// create the logger and use the name of the class
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public PressureCompensationHandlerConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name,  dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Runs after a batch read, so every rule below sees freshly read values: labels first,
        /// then source-driven visibility and slot choice, then the unit/offset exclusion.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The unit and base pressure labels depend on the pressure type only from revision 17
            // on, and never on the three Viscomaster/Dradatia variants.
            if (Device.Identity.SoftwareRevision >= 17 && !Device.IsFeatureEnabled("IsOrionViscomaster") 
                && !Device.IsFeatureEnabled("IsOrionViscomasterDynamic") && !Device.IsFeatureEnabled("IsOrionViscDradatia"))
            {
                SetPressureLabel();
            }

            // Re-applies the source-driven layout and, when the source isn't hot, may adopt a slot
            // that the device already polls for pressure.
            EnableDisable_PressureSource();

            // Called last so its enable/disable decisions override the
            // EnableItem("DEN_PressureOffset") calls made for sources 0, 1 and 3.
            EnableDisableOffset();
        }

        /// <summary>
        /// Chooses labels from PressureType: value 0 gives the "PressureUnit_Orion" and
        /// "DEN_BasePressureGauge" strings, and any other value, e.g. 1, gives "PressureUnit_Gas"
        /// and "DEN_BasePressureAbsolute"; a missing item, a null value or a control of another
        /// type leaves that label untouched.
        /// </summary>
        private void SetPressureLabel()
        {
            var pressureType = _DeviceWidget.GetItem("PressureType") as EnumDataItem;

            if (pressureType != null && pressureType.Value != null)
            {
                var PressureUnitCode = _DeviceWidget.GetControl("PressureUnitCode");

                if (PressureUnitCode != null)
                {
                    if (PressureUnitCode is SelectControl)
                    {
                        if (Convert.ToInt16(pressureType.Value) == 0)
                            ((SelectControl)PressureUnitCode).SetLabelText(_DeviceWidget.ResourceProvider.GetString("PressureUnit_Orion"));
                        else
                            ((SelectControl)PressureUnitCode).SetLabelText(_DeviceWidget.ResourceProvider.GetString("PressureUnit_Gas"));
                    }
                }

                var dEN_BasePressure = _DeviceWidget.GetControl("DEN_BasePressure");

                if (dEN_BasePressure != null)
                {
                    if (dEN_BasePressure is TextControl)
                    {
                        if (Convert.ToInt16(pressureType.Value) == 0)
                            ((TextControl)dEN_BasePressure).SetLabelText(_DeviceWidget.ResourceProvider.GetString("DEN_BasePressureGauge"));
                        else
                            ((TextControl)dEN_BasePressure).SetLabelText(_DeviceWidget.ResourceProvider.GetString("DEN_BasePressureAbsolute"));
                    }
                }
            }

        }

        /// <summary>
        /// Keeps the unit code and the offset from being edited together: a hot offset disables the
        /// unit code, and a hot unit code disables the offset.
        /// </summary>
        private void EnableDisableOffset()
        {
            var dEN_PressureOffset = _DeviceWidget.GetItem("DEN_PressureOffset");

            if (dEN_PressureOffset != null && dEN_PressureOffset.IsHot)
            {
                _DeviceWidget.DisableItem("PressureUnitCode");
            }

            else
            {
                _DeviceWidget.EnableItem("PressureUnitCode");
            }        

            var pressureUnitCode = _DeviceWidget.GetItem("PressureUnitCode");
            var pressuresource = _DeviceWidget.GetItem("PressureSource");

            // When the unit code isn't hot, the offset is still disabled if the pressure source is
            // ExternalInput, and enabled for every other source.
            if (pressureUnitCode != null && pressureUnitCode.IsHot)
                _DeviceWidget.DisableItem("DEN_PressureOffset");

            else
            {
                if (Convert.ToInt16(pressuresource.Value) == (int)Ftb1300FieldValues.PressureSourceForCoriolisMeasure.ExternalInput)
                {
                    _DeviceWidget.DisableItem("DEN_PressureOffset");
                }
                else
                {
                    _DeviceWidget.EnableItem("DEN_PressureOffset");
                }
            }
        }
        
        /// <summary>
        /// handles the user value changed. in this case when the PressureSource changed,
        /// also load different value for the polled variable
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The item is taken from the event args before the base handler runs, and it is the
            // item compared by name in all three checks below.
            DataItem item = eventArgs.Item;
            base.UserValueChanged(sender, eventArgs);

            // Only a PressureSource change re-runs the source layout; PressurePollingSlot and all
            // other names fall through with no action here.
            switch(item.Name)
            {
                case "PressureSource":
                    EnableDisable_PressureSource();
                    break;
                case "PressurePollingSlot":
                    break;
                default:
                    break;
            }
            
            // Applies the same exclusion as EnableDisableOffset, but only for the item just
            // edited; unlike that method, this branch enables the offset again without looking at
            // the pressure source.
            if (item.Name == "PressureUnitCode")
            {
                if (item.IsHot)
                {
                    _DeviceWidget.DisableItem("DEN_PressureOffset");
                }
                else
                {
                    _DeviceWidget.EnableItem("DEN_PressureOffset");
                }
            }

            if (item.Name == "DEN_PressureOffset")
            {
                if (item.IsHot)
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
        /// Lays out the page from the PressureSource value as a string, "0" to "3"; any other
        /// value, or a missing item or null value, changes nothing.
        /// </summary>
        private void EnableDisable_PressureSource()
        {
            var pressSource = _DeviceWidget.GetItem("PressureSource");
            var pressureVariable = _DeviceWidget.GetItem("PressurePollingSlot");
            if (pressSource != null && pressSource.Value != null)
            {
                // select the hide and show groupboxes depends on the drop down selection
                switch (pressSource.Value.ToString())
                {
                    // Source "0" uses a polling slot: the polling controls are shown and the
                    // external input is hidden.
                    case "0":
                        _DeviceWidget.ShowItem("PressureSource");
                        _DeviceWidget.ShowItem("PressureUnitCode");
                        _DeviceWidget.ShowLayout("PressureSource");
                        _DeviceWidget.ShowItem("DEN_PressureOffset");
                        _DeviceWidget.ShowItem("PressurePollingSlot");
                        _DeviceWidget.HideItem("External_PressureInput");

                        // A hot source means the user has just picked "0"; if no slot is set yet
                        // (null or -1), the first free default slot is chosen. For example, if
                        // PolledVariableCode1 reads None, slot 0 is chosen.
                        if (pressSource.IsHot)
                        {
                            if (_DeviceWidget.GetItem("PressurePollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("PressurePollingSlot").Value) == -1)
                            {
                                int availableSlot = GetAvailableDefaultSlot();
                                _DeviceWidget.SetValue("PressurePollingSlot", availableSlot);
                                if (availableSlot != -1)
                                {
                                    _DeviceWidget.SetHotItem("PressurePollingSlot");
                                }
                                else
                                {
                                    // No free slot was found (-1), so slot 0 is used instead, and
                                    // the selector is marked hot in both branches.
                                    _DeviceWidget.SetValue("PressurePollingSlot", 0);
                                    _DeviceWidget.SetHotItem("PressurePollingSlot");
                                }
                            }
                        }

                        // Outside simulation and offline modes, with the source not hot, the
                        // selector is synced to whichever slot the device already polls for
                        // pressure; the value stays as it is when no slot matches.
                        if (!pressSource.IsHot && !(Device.IsFeatureEnabled("IsSimulation")) && !(Device.IsFeatureEnabled("IsOffline")))
                        {
                            int pressAvailableSlot = GetPressureAvaialableSlot();
                            if (pressAvailableSlot != -1)
                            {
                                _DeviceWidget.SetValue("PressurePollingSlot", pressAvailableSlot);
                            }
                        }
                        _DeviceWidget.EnableItem("PressureType");
                        _DeviceWidget.EnableItem("DEN_PressureOffset");
                        break;

                    // Source "1" shows the external input only while the source isn't hot, then
                    // leaves polling.
                    case "1":
                        if (!pressSource.IsHot)
                            _DeviceWidget.ShowItem("External_PressureInput");

                        // clear the hot item first
                        if(pressureVariable != null && pressureVariable.IsHot)
                        {
                            // The current slot's items must be cleared before the selector is
                            // overwritten with -1 below, since after that the slot number is lost.
                            RefreshPollingitems(Convert.ToInt16(pressureVariable.Value));
                        }

                        // -1 marks "no polling slot", the same value the case "0" branch checks
                        // for before choosing a slot.
                        _DeviceWidget.SetValue("PressurePollingSlot", -1);
                        _DeviceWidget.EnableItem("PressureType");
                        _DeviceWidget.EnableItem("DEN_PressureOffset");
                        break;

                    // Source "2" leaves polling like "1", but also disables PressureType and the
                    // offset and always shows the external input.
                    case "2":
                    
                        // clear the hot item first
                        if (pressureVariable != null && pressureVariable.IsHot)
                        {
                            RefreshPollingitems(Convert.ToInt16(pressureVariable.Value));
                        }

                        _DeviceWidget.SetValue("PressurePollingSlot", -1);
                        _DeviceWidget.DisableItem("PressureType");
                        _DeviceWidget.DisableItem("DEN_PressureOffset");
                        _DeviceWidget.ShowItem("External_PressureInput");
                        break;

                    // Source "3" hides the external input and enables both items, but leaves
                    // PressurePollingSlot as it is.
                    case "3":
                        _DeviceWidget.HideItem("External_PressureInput");
                        _DeviceWidget.EnableItem("PressureType");
                        _DeviceWidget.EnableItem("DEN_PressureOffset");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Scans slots 0 to 3 in order and returns the first whose polled-variable DeviceValue
        /// equals MilliAmpInput.Pressure, or -1; for example, if only DEN_PolledVariable_Code3
        /// matches, it returns 2. A missing item is skipped.
        /// </summary>
        private int GetPressureAvaialableSlot()
        {
            var pollingVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (pollingVar1 != null)
            {
                if (Convert.ToInt32(pollingVar1.DeviceValue) == (int)Ftb1300FieldValues.MilliAmpInput.Pressure)
                {
                    return 0;
                }
            }

            var pollingVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (pollingVar2 != null)
            {
                if (Convert.ToInt32(pollingVar2.DeviceValue) == (int)Ftb1300FieldValues.MilliAmpInput.Pressure)
                {
                    return 1;
                }
            }

            var pollingVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (pollingVar3 != null)
            {
                if (Convert.ToInt32(pollingVar3.DeviceValue) == (int)Ftb1300FieldValues.MilliAmpInput.Pressure)
                {
                    return 2;
                }
            }

            var pollingVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (pollingVar4 != null)
            {
                if (Convert.ToInt32(pollingVar4.DeviceValue) == (int)Ftb1300FieldValues.MilliAmpInput.Pressure)
                {
                    return 3;
                }
            }

            return -1;
        }

        /// <summary>
        /// Relabels only when PressureType changes on the device, under the same revision and
        /// feature checks as AfterReadItems.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "PressureType" && Device.Identity.SoftwareRevision >= 17 && !Device.IsFeatureEnabled("IsOrionViscomaster")
                && !Device.IsFeatureEnabled("IsOrionViscomasterDynamic") && !Device.IsFeatureEnabled("IsOrionViscDradatia"))
            {
                SetPressureLabel();
            }
        }


        /// <summary>
        /// get the polling variable slot that is available and none have been assigned.
        /// in this case, the slots 0, 1, 2 and 3 will be checked.
        /// </summary>
        /// <returns>return the slot that is available, if there's no slot available return -1 indicating there's no slot.</returns>
        private int GetAvailableDefaultSlot()
        {
            // The first match wins; for example, if Code1 reads Pressure and Code2 reads
            // Temperature, the method returns 1.
            var pollingVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (pollingVar1 != null)
            {
                if (Convert.ToInt32(pollingVar1.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None
                    || Convert.ToInt32(pollingVar1.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.Temperature)
                {
                    return 0;
                }
            }

            var pollingVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (pollingVar2 != null)
            {
                if (Convert.ToInt32(pollingVar2.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None
                    || Convert.ToInt32(pollingVar2.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.Temperature)
                {
                    return 1;
                }
            }

            var pollingVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (pollingVar3 != null)
            {
                // Slots 2 and 3 count as free only when None, whereas slots 0 and 1 also accept
                // Temperature.
                if (Convert.ToInt32(pollingVar3.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None)
                {
                    return 2;
                }
            }

            var pollingVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (pollingVar4 != null)
            {
                if (Convert.ToInt32(pollingVar4.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None)
                {
                    return 3;
                }
            }

            return -1;
        }


        /// <summary>
        /// Turns a slot number (0 to 3) into its three item names and clears their hot state on the
        /// widget in a single call.
        /// </summary>
        private void RefreshPollingitems(int slot)
        {
            var stringsToCopy = new string[3];
            ItemCollection items = new ItemCollection();

            switch (slot)
            {
                case 0:
                    // The name list is copied into a new array, so the readonly pollingN fields
                    // themselves are never handed to ItemCollection.
                    Array.Copy(polling1, stringsToCopy, 3);
                    break;
                case 1:
                    Array.Copy(polling2, stringsToCopy, 3);
                    break;
                case 2:
                    Array.Copy(polling3, stringsToCopy, 3);
                    break;
                case 3:
                    Array.Copy(polling4, stringsToCopy, 3);
                    break;
                default:
                    break;
            }
            foreach (var n in stringsToCopy)
            {
                items.Add(new Item(n));
            }

            // A failure to clear is only logged, so the caller continues and still sets the
            // selector to -1.
            try
            {
                _DeviceWidget.ClearHotItems(items);
            }
            catch (Exception e)
            {
                log.Error("ExternalCompensationConfiguration.cs :: PressureCompensationHandlerConfiguration : RefreshPollingitems() - " + e.Message);
            }
        }
    }

    /// <summary>
    /// Mediator for mass-flow compensation, which picks a polling slot for MassFlowPollingSlot when
    /// the user changes MassFlowSource.
    /// </summary>
    internal class ExternalCompensationMassFlowConfiguration : WidgetMediatorBase
    {
        public ExternalCompensationMassFlowConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Uses EnableMassFlowCalcFrmHART from the read result when it is present; otherwise it
        /// requests a fresh device read of that value at BackgroundHigh priority.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            var readResult = eventArgs.ItemValueResultCollection;
            bool EnableMassFlow;
            if (readResult != null && readResult.Contains("EnableMassFlowCalcFrmHART"))
            {
                EnableMassFlow = Convert.ToBoolean(readResult["EnableMassFlowCalcFrmHART"].Value);
            }
            else
            {
                Device.ReadValue<bool>("EnableMassFlowCalcFrmHART", new OperationContext(IOPriority.BackgroundHigh));
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // if massSource changed
            if (eventArgs.Item.Name == "MassFlowSource" && _DeviceWidget.GetItem("MassFlowSource").IsHot)
            {
                if (_DeviceWidget.GetItem("MassFlowPollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("MassFlowPollingSlot").Value) == -1)
                {
                    // If no slot is free (-1), slot 0 is used, and the selector is marked hot
                    // either way.
                    int availableSlot = GetAvailableDefaultSlot();
                    _DeviceWidget.SetValue("MassFlowPollingSlot", availableSlot);
                    if (availableSlot != -1)
                    {
                        _DeviceWidget.SetHotItem("MassFlowPollingSlot");
                    }
                    else
                    {
                        _DeviceWidget.SetValue("MassFlowPollingSlot", 0);
                        _DeviceWidget.SetHotItem("MassFlowPollingSlot");
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same slot rules as the pressure handler: slots 0 and 1 count as free when
        /// None or Temperature, slots 2 and 3 only when None, and the method returns -1 if none is
        /// free.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            var pollingVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (pollingVar1 != null)
            {
                if (Convert.ToInt32(pollingVar1.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None 
                    || Convert.ToInt32(pollingVar1.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.Temperature)
                {
                    return 0;
                }
            }

            var pollingVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (pollingVar2 != null)
            {
                if (Convert.ToInt32(pollingVar2.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None 
                    || Convert.ToInt32(pollingVar2.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.Temperature)
                {
                    return 1;
                }
            }

            var pollingVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (pollingVar3 != null)
            {
                if (Convert.ToInt32(pollingVar3.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None)
                {
                    return 2;
                }
            }

            var pollingVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (pollingVar4 != null)
            {
                if (Convert.ToInt32(pollingVar4.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None)
                {
                    return 3;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// Volume-flow counterpart of the mass-flow mediator, working on VolumeFlowSource and
    /// VolumeFlowPollingSlot.
    /// </summary>
    internal class ExternalCompensationVolumeFlowConfiguration : WidgetMediatorBase
    {
        public ExternalCompensationVolumeFlowConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Uses EnableCorrectedVolFrmHART from the read result when it is present; otherwise it
        /// requests a device read at BackgroundHigh priority.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            var readResult = eventArgs.ItemValueResultCollection;
            bool EnableVolFlow;

            if (readResult != null && readResult.Contains("EnableCorrectedVolFrmHART"))
            {
                EnableVolFlow = Convert.ToBoolean(readResult["EnableCorrectedVolFrmHART"].Value);
            }
            else
            {
                Device.ReadValue<bool>("EnableCorrectedVolFrmHART", new OperationContext(IOPriority.BackgroundHigh));
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // if volumeSource changed
            if (eventArgs.Item.Name == "VolumeFlowSource" && _DeviceWidget.GetItem("VolumeFlowSource").IsHot)
            {
                if (_DeviceWidget.GetItem("VolumeFlowPollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("VolumeFlowPollingSlot").Value) == -1)
                {
                    int availableSlot = GetAvailableDefaultSlot();
                    _DeviceWidget.SetValue("VolumeFlowPollingSlot", availableSlot);
                    if(availableSlot != -1)
                    {
                        _DeviceWidget.SetHotItem("VolumeFlowPollingSlot");
                    }
                    else
                    {
                        _DeviceWidget.SetValue("VolumeFlowPollingSlot", 0);
                        _DeviceWidget.SetHotItem("VolumeFlowPollingSlot"); 
                    }
                }
            }
        }

        /// <summary>
        /// Same scan as the other mediators: it checks slots 0 to 3 in order, accepts Temperature
        /// only in slots 0 and 1, and returns -1 when no slot is free.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            var pollingVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (pollingVar1 != null)
            {
                if (Convert.ToInt32(pollingVar1.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None
                    || Convert.ToInt32(pollingVar1.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.Temperature)
                {
                    return 0;
                }
            }

            var pollingVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (pollingVar2 != null)
            {
                if (Convert.ToInt32(pollingVar2.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None
                    || Convert.ToInt32(pollingVar2.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.Temperature)
                {
                    return 1;
                }
            }

            var pollingVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (pollingVar3 != null)
            {
                if (Convert.ToInt32(pollingVar3.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None)
                {
                    return 2;
                }
            }

            var pollingVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (pollingVar4 != null)
            {
                if (Convert.ToInt32(pollingVar4.DeviceValue) == (int)Ftb1300FieldValues.PolledVariable.None)
                {
                    return 3;
                }
            }

            return -1;
        }
    }
}
