/*
 * Drives the layout of a temperature property grid from the source item "TemparatureSource_Gen5",
 * whose commented values are "0" Internal, "1" Polled Slot, "2" External Input and "3" Fixed
 * Value. It also shows or hides the "TemparatureSource" group from EnableFuelConsumption, but only
 * when the fuel-efficiency feature is licensed. It disables the external temperature input while
 * TemperatureUnitCode is hot. The source layout is re-applied after a read, after subscription,
 * after any device change, and after a user edit of the source item. A polled source without a
 * slot gets a default slot chosen from the four polled-variable items.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    /// <summary>
    /// Mediator for the temperature source items of the temperature property grid widgets
    /// </summary>
    /// <remarks>
    /// To read items after subscribe use BeforeSubscribe event instead of the AfterReadItems event
    /// </remarks>
    public class TemperatureSourceGen5Mediator : WidgetMediatorBase
    {
           

        #region Private constants

        /// <summary>
        /// Shown only for the internal source "0" and hidden for sources "1", "2" and "3".
        /// </summary>
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";

        #endregion

        #region Public methods
        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureSourceGen5Mediator"/>class with the specified widget name, device widget object instance and the widget definition.
        /// </summary>
        /// <param name="name">Widget name</param>
        /// <param name="dataConfiguration">device data configuration object</param>
        /// <param name="widgetDefinition">widget definition object instance for this mediator</param>
        public TemperatureSourceGen5Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region IWidgetMediator Members

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        /// <summary>
        /// Shows/hides the temperature source group and enables/disables the external temperature input
        /// after the items are read.
        /// </summary>
        /// <param name="eventArgs">Event data for the event containing the read value items results for this device.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Group visibility changes only when the feature is licensed and EnableFuelConsumption
            // has a value. A false value hides the group and a true value shows it. In all other
            // cases the current visibility is kept.
            DataItem fuelConsumptionEnabled = _DeviceWidget.GetItem("EnableFuelConsumption");
            if (Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && fuelConsumptionEnabled != null && fuelConsumptionEnabled.Value != null)
            {
                bool enabled = Convert.ToBoolean(fuelConsumptionEnabled.Value);
                if (!enabled)
                {
                    _DeviceWidget.HideGroup("TemparatureSource");
                }
                else
                {
                    _DeviceWidget.ShowGroup("TemparatureSource");
                }
            }
            DataItem temperatureUnitCode = _DeviceWidget.GetItem("TemperatureUnitCode");
            if (temperatureUnitCode != null)
            {
                // While the unit code is hot, the external input is disabled. Otherwise it is
                // enabled again.
                if (temperatureUnitCode.IsHot)
                {
                    _DeviceWidget.DisableItem(ExternalTemperatureInput);
                }
                else
                {
                    _DeviceWidget.EnableItem(ExternalTemperatureInput);
                }
            }
                
            DataItem polledVarTemp = _DeviceWidget.GetItem("TemperatureUnitCode");
            // Re-applies the source layout after the visibility and enabled-state updates above.
            EnableDisable_TempSource();
        }

        /// <summary>
        /// Applies the source layout once subscription completes, before any user edit.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisable_TempSource();
        }

        /// <summary>
        /// Updates the enabled state of the external input on every user edit, whichever item
        /// changed. The source layout is re-applied only when the source item itself changed.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem temperatureUnitCode = _DeviceWidget.GetItem("TemperatureUnitCode");
            if (temperatureUnitCode != null)
            {
                if (temperatureUnitCode.IsHot)
                {
                    _DeviceWidget.DisableItem(ExternalTemperatureInput);
                }
                else
                {
                    _DeviceWidget.EnableItem(ExternalTemperatureInput);
                }
            }
            if (eventArgs.Item.Name == "TemparatureSource_Gen5")
            {
                EnableDisable_TempSource();
            }
            
        }

        /// <summary>
        /// Re-checks the fuel-consumption group on every device change, then always re-applies the
        /// source layout.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem fuelConsumptionEnabled = _DeviceWidget.GetItem("EnableFuelConsumption");
            if (Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && fuelConsumptionEnabled != null && fuelConsumptionEnabled.Value != null)
            {
                bool enabled = Convert.ToBoolean(fuelConsumptionEnabled.Value);
                if (!enabled)
                {
                    _DeviceWidget.HideGroup("TemparatureSource");
                }
                else
                {
                    _DeviceWidget.ShowGroup("TemparatureSource");
                }
            }
            EnableDisable_TempSource();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Cases "0", "1" and "2" apply their visibility changes whether or not the source is hot.
        /// Case "3" acts only when the source is not hot. A null value or any other value changes
        /// nothing.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            DataItem tempSource = _DeviceWidget.GetItem("TemparatureSource_Gen5");
            if (tempSource != null && tempSource.Value != null)
            {
                switch (tempSource.Value.ToString())
                {
                    case "0"://"Internal"
                        _DeviceWidget.ShowItem(ExternalTemperatureInput);
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        _DeviceWidget.HideItem("TemperaturePollingSlot");
                        // -1 marks "no slot". The "1" case looks for this value, or null, before
                        // choosing a default.
                        _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                        break;
                    case "1"://"Polled Slot"
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                        _DeviceWidget.ShowItem("TemperaturePollingSlot");
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        // A hot polled source with no slot gets GetAvailableDefaultSlot's result,
                        // falling back to 0 when that returns -1, and the slot is marked hot. For
                        // example, if only DEN_PolledVariable_Code3 holds sampleTemperature, slot
                        // 2 is chosen.
                        if (tempSource.IsHot)
                        {
                            if (_DeviceWidget.GetItem("TemperaturePollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlot").Value) == -1)
                            {
                                int defaultSlot = GetAvailableDefaultSlot();
                                _DeviceWidget.SetValue("TemperaturePollingSlot", defaultSlot);
                                if (defaultSlot != -1)
                                {
                                    _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                                }
                                else
                                {
                                    _DeviceWidget.SetValue("TemperaturePollingSlot", 0);
                                    _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                                }
                            }
                        }
                        // A source that is not hot, on a device that is neither simulated nor
                        // offline, switches to the first slot whose polled variable is
                        // Temperature. When none matches, the current slot is kept.
                        if (!tempSource.IsHot && !(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
                        {
                            int slot = GetTempAvaialableSlot();
                            if (slot != -1)
                            {
                                _DeviceWidget.SetValue("TemperaturePollingSlot", slot);
                            }
                        }
                        break;
                    case "2"://"External Input"
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                        _DeviceWidget.HideItem("TemperaturePollingSlot");
                        _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                        // With an external input, the unit code stays visible only on the two
                        // named widgets and is hidden everywhere else.
                        if(_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget" || _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
                        {
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                        }
                        else
                            _DeviceWidget.HideItem("TemperatureUnitCode");
                        break;
                    // For a fixed value, TemperatureUnitCode keeps whatever visibility it had.
                    case "3"://"Fixed Value"
                        if(!tempSource.IsHot)
                        {
                            _DeviceWidget.HideItem("TemperaturePollingSlot");
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the zero-based index of the first of the four polled-variable items whose
        /// DeviceValue equals the Temperature code, or -1 when none does. A null DeviceValue
        /// converts to 0.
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
        /// Returns the first slot whose DeviceValue is sampleTemperature. Slots 1 and 2 also accept
        /// UserDefinedVariable. Returns -1 when nothing matches, and the caller then uses slot 0.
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
            return -1;
        }
        #endregion
    }

}
