/*
 * Keeps a device widget's temperature-source items consistent with the value of
 * RefViscosityTempSource. It reacts after each read, after any device value change, and when the
 * user edits RefViscosityTempSource, always through EnableDisable_TempSource. Depending on source
 * 0, 1 or 2, that method shows or hides the external temperature input, the polling slot and the
 * temperature unit. For source 1 it also chooses a polling slot by scanning the four
 * polled-variable items for a given variable code. The IsHot flag on RefViscosityTempSource
 * separates a pending user edit from a value already on the device, and most layout changes happen
 * only for the latter.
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
    public class RefViscTempSourceMediator : WidgetMediatorBase, IWidgetMediator
    {

        #region Private Strings
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        private const string EnableExternalTemperature = "EnableUseExternalTempForCalcs";
        private const string TemparatureSource = "TemparatureSource";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        private const string PollingSlot = "TemperaturePollingSlot";
        /// <summary>
        /// GetTempAvaialableSlot looks for this code in the four polled-variable items. A slot
        /// whose device value equals 55 is shown as the current slot for a source-1 setting that is
        /// already on the device.
        /// </summary>
        private const Int32 temparatureVariableCode = 55;
        /// <summary>
        /// GetAvailableDefaultSlot looks for this code when a user has just chosen source 1 and no
        /// slot is set yet.
        /// </summary>
        private Int32 polledVariableCode = 251;
        #endregion

        #region Logger
        private static readonly ILog log = LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        #endregion

        public RefViscTempSourceMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, 
            ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        /// <summary>
        /// After each read, visibility is reapplied from the values that were just read.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
                DataItem temperatureUnitCode = _DeviceWidget.GetItem("TemperatureUnitCode");
                EnableDisable_TempSource();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Only a change to RefViscosityTempSource updates the layout. A PollingSlot change
            // gets only the base handling, so the slot the user picks is not replaced here.
            switch (eventArgs.Item.Name)
            {
                case "RefViscosityTempSource":
                    EnableDisable_TempSource();
                    break;
                case PollingSlot:
                    break;
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Runs for any changed item, not only the temperature source.
            EnableDisable_TempSource();
        }

        /// <summary>
        /// Reads RefViscosityTempSource as a string and handles "0", "1" and "2". A missing item, a
        /// null value or any other value leaves the layout unchanged.
        /// </summary>
        void EnableDisable_TempSource()
        {
            DataItem tempSrc = _DeviceWidget.GetItem("RefViscosityTempSource");
            if (tempSrc != null && tempSrc.Value != null)
            {
                string item = tempSrc.Value.ToString();
                switch (item)
                {
                    // For source 0, the external input and unit are shown and the slot is hidden
                    // and reset to -1. This happens only when the value is not a pending edit, so
                    // while the choice is still pending the layout stays as it was.
                    case "0":
                        if (!tempSrc.IsHot)
                        {
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                            _DeviceWidget.HideItem(PollingSlot);
                            _DeviceWidget.SetValue(PollingSlot, (-1));
                        }
                        break;
                    case "1":
                        if (!tempSrc.IsHot)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                        }
                        // The slot and unit are shown whether or not the choice is pending, but
                        // the external input is hidden only for a value already on the device.
                        _DeviceWidget.ShowItem(PollingSlot);
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        // A new source-1 choice with no slot set (null or -1) gets a default slot.
                        // For example, if PolledVariableCode1 is 10 and PolledVariableCode2 is
                        // 251, the slot becomes 1. If nothing matches, -1 comes back and is
                        // replaced by 0. Either way the slot is marked hot so it is treated as a
                        // pending edit.
                        if (tempSrc.IsHot && ((_DeviceWidget.GetItem(PollingSlot).Value == null ||
                            Convert.ToInt16(_DeviceWidget.GetItem(PollingSlot).Value) == -1)))
                        {
                            int slot;
                            slot = GetAvailableDefaultSlot();
                            _DeviceWidget.SetValue(PollingSlot, slot);
                            if (slot != -1)
                            {
                                _DeviceWidget.SetHotItem(PollingSlot);
                            }
                            else
                            {
                                _DeviceWidget.SetValue(PollingSlot, 0);
                                _DeviceWidget.SetHotItem(PollingSlot);
                            }
                            
                        }
                        // For a setting already on the device, the shown slot follows the slot
                        // whose polled code is 55. The current slot value is kept if no slot
                        // matches or the device is simulated or offline.
                        if (tempSrc.IsHot == false)
                        {
                            if (!(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
                            {
                                int slot = GetTempAvaialableSlot();
                                if (slot != -1)
                                {
                                    _DeviceWidget.SetValue(PollingSlot, slot);
                                }
                            }
                        }
                        break;
                    case "2":
                        if (!tempSrc.IsHot)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideItem(PollingSlot);
                            _DeviceWidget.SetValue(PollingSlot, (-1));
                            // The unit item is hidden only on these two widget names and stays
                            // visible on any other widget.
                            if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget" || _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
                            {
                                _DeviceWidget.HideItem("TemperatureUnitCode");
                            }
                            else
                            {
                                _DeviceWidget.ShowItem("TemperatureUnitCode");
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Checks PolledVariableCode1, PolledVariableCode2, DEN_PolledVariable_Code3 and
        /// DEN_PolledVariable_Code4 in that order and returns the zero-based index of the first
        /// whose device value is 55, or -1. A missing item is skipped, and a null DeviceValue
        /// converts to 0.
        /// </summary>
        private Int32 GetTempAvaialableSlot()
        {
            DataItem portNumber;
            portNumber = _DeviceWidget.GetItem("PolledVariableCode1");
            if (portNumber != null)
            {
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
        /// Runs the same ordered scan over the same four items as GetTempAvaialableSlot, but
        /// matches polledVariableCode (251). It returns index 0 to 3 for the first match, or -1
        /// when none matches.
        /// </summary>
        private Int32 GetAvailableDefaultSlot()
        {
            DataItem portNumber;
            portNumber = _DeviceWidget.GetItem("PolledVariableCode1");
            if (portNumber != null)
            {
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
            return -1;
        }
    }
}
