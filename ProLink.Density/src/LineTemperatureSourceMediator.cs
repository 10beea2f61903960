/*
 * Keeps a temperature widget's items consistent with the line temperature source and the
 * temperature unit. After each read and on each user edit, the external temperature input is
 * enabled or disabled by whether the unit item is hot. The source rules in
 * EnableDisable_TempSource run after each read, on each device value change, and when the user
 * changes the source. Those rules show or hide the input, the unit and the polling slot for source
 * values "0", "1" and "2", and write the slot value, with -1 meaning no slot. For polling, two
 * scans over four polled-variable-code items choose the slot to show or propose.
 */
#region

using System;
using ProLink.Core;
using ProLink.Core.Client;
using log4net;
using ProLink.DeviceUI;
#endregion


namespace ProLink.Density
{
    /// <summary>
    /// Temperature source rules for line temperature, driven by "LineTemparatureSource". The
    /// external input is also locked while the temperature unit has an unsaved change.
    /// </summary>
    public class LineTemperatureSourceMediator : WidgetMediatorBase, IWidgetMediator
    {

        #region Private Strings
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        private const string EnableExternalTemperature = "EnableUseExternalTempForCalcs";
        private const string TemparatureSource = "TemparatureSource";
        /// <summary>
        /// This item is hidden for source 2, and for source 1 once the source is no longer hot;
        /// sources 0 and 1 also enable or disable it through the unit check.
        /// </summary>
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        /// <summary>
        /// Holds a slot index from 0 to 3. Sources 0 and 2 write -1, and source 1 treats -1 the
        /// same as null, as unset.
        /// </summary>
        private const string PollingSlot = "TemperaturePollingSlot";
        /// <summary>
        /// Compared only with each slot item's DeviceValue, so a code the user has edited but not
        /// yet written never counts as a match.
        /// </summary>
        private const Int32 temparatureVariableCode = 55;
        private Int32 polledVariableCode = 251;
        #endregion
        #region Logger
        private static readonly ILog log = LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        #endregion       

        /// <summary>
        /// Passes everything to the base class and sets up no state of its own.
        /// </summary>
        public LineTemperatureSourceMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, 
            ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Passes the read list to the base class without adding or removing any items.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        /// <summary>
        /// The external input is disabled while the unit is hot, so a value is not entered in a
        /// unit the device has not yet taken.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            {
                // A widget without the unit item leaves the input's enabled state as it is.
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

                DataItem pollInterval = _DeviceWidget.GetItem("TemperatureUnitCode");
                // Runs after every read so that source and slot values just read from the device
                // are reflected in visibility and in the slot value.
                EnableDisable_TempSource();
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base class handles the edit first, then the unit lock and the source rules are
            // applied to the result.
            base.UserValueChanged(sender, eventArgs);
            // The unit lock is checked again on every user edit, since the edit may be the unit
            // itself.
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
            // Only a change to the source reruns the visibility rules.
            switch (eventArgs.Item.Name)
            {
                case "LineTemparatureSource":
                    EnableDisable_TempSource();
                    break;
                // A slot the user picks by hand is not touched here, so it is not overwritten
                // until a device value change reruns the source rules. Any other item name matches
                // no case and does nothing further.
                case PollingSlot:
                    break;
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Every device value change reruns the rules. For sources 0 and 2 this writes the slot
            // back to -1 each time.
            EnableDisable_TempSource();
        }

        /// <summary>
        /// Options 0 and 2 apply whether or not the source is hot. Option 1 changes the slot only
        /// as described below.
        /// </summary>
        void EnableDisable_TempSource()
        {
            DataItem tempSrc = _DeviceWidget.GetItem("LineTemparatureSource");
            // A missing source item or a null value leaves visibility unchanged. The value is
            // compared as a string, so any value other than "0", "1" or "2" also changes nothing.
            if (tempSrc != null && tempSrc.Value != null)
            {
                string item = tempSrc.Value.ToString();
                switch (item)
                {
                    case "0":

                        _DeviceWidget.ShowItem(ExternalTemperatureInput);
                        _DeviceWidget.ShowItem("TemperatureUnitCode");

                        _DeviceWidget.HideItem(PollingSlot);
                        // The slot is cleared after it is hidden, so a source that does not use
                        // polling carries no slot.
                        _DeviceWidget.SetValue(PollingSlot, (-1));

                        break;
                    case "1":
                        {
                            // While the source itself is being edited, the external input keeps
                            // its current visibility.
                            if (!tempSrc.IsHot)
                            {
                                _DeviceWidget.HideItem(ExternalTemperatureInput);
                            }
                            _DeviceWidget.ShowItem(PollingSlot);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                            // A fresh choice of polling with no slot set proposes the slot holding
                            // code 251, or else slot 0. The slot is marked hot so it is written
                            // with the source.
                            if (tempSrc.IsHot && ((_DeviceWidget.GetItem(PollingSlot).Value == null || Convert.ToInt16(_DeviceWidget.GetItem(PollingSlot).Value) == -1)))
                            {
                                int slot;
                                // For example, if PolledVariableCode1 reads 10 and
                                // PolledVariableCode2 reads 251 on the device, slot becomes 1 and
                                // is marked hot.
                                slot = GetAvailableDefaultSlot();
                                _DeviceWidget.SetValue(PollingSlot, slot);
                                if (slot != -1)
                                {
                                    _DeviceWidget.SetHotItem(PollingSlot);
                                }
                                else
                                {
                                    // The -1 returned when no slot matches is replaced by 0, so a
                                    // newly chosen polling source always proposes a real slot.
                                    // Both branches mark the slot hot.
                                    _DeviceWidget.SetValue(PollingSlot, 0);
                                    _DeviceWidget.SetHotItem(PollingSlot);
                                }
                            }
                            // When the source is not being edited, the slot shown follows the
                            // device's slot that already polls code 55. Simulation and offline are
                            // skipped.
                            if (tempSrc.IsHot == false)
                            {
                                if (!(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
                                {
                                    int slot = GetTempAvaialableSlot();
                                    // A -1 here leaves the slot as it stands. For example, if only
                                    // DEN_PolledVariable_Code4 holds 55, the slot becomes 3.
                                    if (slot != -1)
                                    {
                                        _DeviceWidget.SetValue(PollingSlot, slot);
                                    }
                                }
                            }
                            break;
                        }
                    case "2":
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                        _DeviceWidget.HideItem(PollingSlot);
                        _DeviceWidget.SetValue(PollingSlot, (-1));
                        
                         // Only these two widget names hide the unit for the internal source.
                         if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget" || _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
                         {
                             _DeviceWidget.HideItem("TemperatureUnitCode");
                         }
                         else
                         {
                             _DeviceWidget.ShowItem("TemperatureUnitCode");
                         }

                        break;
                }
            }
        }

        /// <summary>
        /// First slot, 0 to 3, whose device polled code is 55, else -1.
        /// </summary>
        private Int32 GetTempAvaialableSlot()
        {
            DataItem portNumber;
            // Slots 0 and 1 read PolledVariableCode1 and PolledVariableCode2, while slots 2 and 3
            // read DEN_PolledVariable_Code3 and DEN_PolledVariable_Code4. A missing item is
            // skipped, and the checks run in order, so the lowest matching slot wins.
            portNumber = _DeviceWidget.GetItem("PolledVariableCode1");
            if (portNumber != null)
            {
                // Convert.ToInt32 turns a null DeviceValue into 0, so an unread slot never matches
                // 55.
                if (Convert.ToInt32(portNumber.DeviceValue) == temparatureVariableCode)
                {
                    return 0;
                }
            }
            portNumber = _DeviceWidget.GetItem("PolledVariableCode2");
            if (portNumber != null)
            {
                if (Convert.ToInt32(portNumber.DeviceValue) == temparatureVariableCode)
                {
                    return 1;
                }
            }
            portNumber = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (portNumber != null)
            {
                if (Convert.ToInt32(portNumber.DeviceValue) == temparatureVariableCode)
                {
                    return 2;
                }
            }
            portNumber = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (portNumber != null)
            {
                if (Convert.ToInt32(portNumber.DeviceValue) == temparatureVariableCode)
                {
                    return 3;
                }
            }
            return -1;
        }

        /// <summary>
        /// First slot, 0 to 3, whose device polled code equals polledVariableCode, else -1.
        /// </summary>
        private Int32 GetAvailableDefaultSlot()
        {
            DataItem portNumber;
            // Runs the same ordered scan as GetTempAvaialableSlot, over the same four items, and
            // differs only in the code it compares against.
            portNumber = _DeviceWidget.GetItem("PolledVariableCode1");
            if (portNumber != null)
            {
                // A null DeviceValue converts to 0 here too, so it can match only when the
                // compared code is 0.
                if (Convert.ToInt32(portNumber.DeviceValue) == polledVariableCode)
                {
                    return 0;
                }
            }
            portNumber = _DeviceWidget.GetItem("PolledVariableCode2");
            if (portNumber != null)
            {
                if (Convert.ToInt32(portNumber.DeviceValue) == polledVariableCode)
                {
                    return 1;
                }
            }
            portNumber = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (portNumber != null)
            {
                if (Convert.ToInt32(portNumber.DeviceValue) == polledVariableCode)
                {
                    return 2;
                }
            }
            portNumber = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (portNumber != null)
            {
                if (Convert.ToInt32(portNumber.DeviceValue) == polledVariableCode)
                {
                    return 3;
                }
            }
            // The caller replaces this -1 with slot 0.
            return -1;
        }
    }
}
