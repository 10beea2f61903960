/*
 * Keeps a device widget's temperature-source items in step with the base-density source value.
 * Reads, user edits to the source, and any device change all run EnableDisable_TempSource, which
 * shows or hides the external temperature input, the polling slot and the unit item, and sets the
 * slot. Source "0" uses the external input, "1" uses a polling slot, and "2" uses neither; in
 * cases "0" and "2" the slot is set to -1. In case "1" a slot index from 0 to 3 is found by
 * scanning the device values of four polled-variable items in order.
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
    /// Temperature source rules for base density, driven by "TemparatureSource_BaseDen". They match
    /// RefViscTempSourceMediator except where noted.
    /// </summary>
    public class TempSourceBaseDensityMediator : WidgetMediatorBase, IWidgetMediator
    {

        #region Private Strings
        private const string ExternalPolling1Group = "TempExternalPolling1";
        private const string ExternalPolling2Group = "TempExternalPolling2";
        private const string ExternalPolling3Group = "TempExternalPolling3";
        private const string ExternalPolling4Group = "TempExternalPolling4";
        private const string EnableExternalTemperature = "EnableExternalTemperatureforGasCalc";
        private const string TemparatureSource = "TemparatureSource_BaseDen";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        private const string PollingSlot = "TemperaturePollingSlot";
        /// <summary>
        /// A device polled code of 55 marks a slot as already carrying temperature;
        /// GetTempAvaialableSlot compares against it.
        /// </summary>
        private const Int32 temparatureVariableCode = 55;
        /// <summary>
        /// GetAvailableDefaultSlot looks for this code when a slot must be proposed for a newly
        /// chosen polling source.
        /// </summary>
        private Int32 polledVariableCode = 251;
        #endregion

        #region Logger
        private static readonly ILog log = LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        #endregion

        public TempSourceBaseDensityMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, 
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

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
                DataItem temperatureUnitCode = _DeviceWidget.GetItem("TemperatureUnitCode");
                // Running the rules after every read makes visibility and the slot follow the
                // values just read from the device.
                EnableDisable_TempSource();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Only the item name is checked; any other edited item leaves visibility and the slot
            // as they are.
            switch (eventArgs.Item.Name)
            {
                // Only a change to the source reruns the rules. Polling slot edits are left alone.
                case TemparatureSource:
                    EnableDisable_TempSource();
                    break;
                case PollingSlot:
                    break;
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // This runs for a change to any item, so a device-side slot change is picked up while
            // the source is "1".
            EnableDisable_TempSource();
        }

        /// <summary>
        /// Unlike the reference viscosity version, options 0 and 2 apply even while the source is
        /// hot. So an unsaved choice resets the slot to -1 at once.
        /// </summary>
        void EnableDisable_TempSource()
        {
            DataItem tempSrc = _DeviceWidget.GetItem(TemparatureSource);
            if (tempSrc != null && tempSrc.Value != null)
            {
                // The value is compared as text, so any value other than "0", "1" or "2" changes
                // nothing.
                string item = tempSrc.Value.ToString();
                switch (item)
                {
                    case "0":

                        _DeviceWidget.ShowItem(ExternalTemperatureInput);
                        _DeviceWidget.ShowItem("TemperatureUnitCode");

                        _DeviceWidget.HideItem(PollingSlot);
                        // -1 is the no-slot marker; a later switch to polling that is still hot
                        // sees it and proposes a slot.
                        _DeviceWidget.SetValue(PollingSlot, (-1));

                        break;
                    case "1":
                        // While the polling choice is unsaved the external input stays visible,
                        // and it is hidden only once the source is no longer hot.
                        if (!tempSrc.IsHot)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                        }
                        _DeviceWidget.ShowItem(PollingSlot);
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        // When polling has just been chosen and there is no slot yet, a slot is
                        // proposed and marked hot for writing. It falls back to 0 when no slot
                        // carries code 251.
                        if (tempSrc.IsHot && ((_DeviceWidget.GetItem(PollingSlot).Value == null ||
                            Convert.ToInt16(_DeviceWidget.GetItem(PollingSlot).Value) == -1)))
                        {
                            int slot;
                            // For example, device codes 55, 251, 0, 0 in the four slots give slot
                            // 1, which is then marked hot.
                            slot = GetAvailableDefaultSlot();
                            _DeviceWidget.SetValue(PollingSlot, slot);
                            if (slot != -1)
                            {
                                _DeviceWidget.SetHotItem(PollingSlot);
                            }
                            else 
                            {
                                // The -1 just written is replaced by 0, so the first slot is
                                // proposed and still marked hot for writing.
                                _DeviceWidget.SetValue(PollingSlot, 0);
                                _DeviceWidget.SetHotItem(PollingSlot);
                            }
                        }
                        // The slot is also left alone while the user is editing it, so a pending
                        // slot choice is not replaced by the device's slot.
                        if (tempSrc.IsHot == false && _DeviceWidget.GetItem(PollingSlot).IsHot == false)
                        {
                            // In simulation or offline mode no device slot is looked up, so the
                            // slot keeps the value it already has.
                            if (!(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
                            {
                                // For example, device codes 0, 55, 55, 0 give 1, the first match;
                                // -1 keeps the current slot value.
                                int slot = GetTempAvaialableSlot();
                                if (slot != -1)
                                {
                                    _DeviceWidget.SetValue(PollingSlot, slot);
                                }
                            }
                        }
                        break;

                    case "2":
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                        _DeviceWidget.HideItem(PollingSlot);
                        _DeviceWidget.SetValue(PollingSlot, (-1));
                                         
                        // Only these two widget names hide the unit item for option 2; every other
                        // widget shows it.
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
        /// First slot, 0 to 3, whose device polled code is 55, else -1. The third and fourth slots
        /// use the "DEN_" item names.
        /// </summary>
        private Int32 GetTempAvaialableSlot()
        {
            // Each slot is checked only when its item exists on this widget; a missing item is
            // skipped and the next slot is tried.
            DataItem portNumber;
            portNumber = _DeviceWidget.GetItem("PolledVariableCode1");
            if (portNumber != null)
            {
                // Convert.ToInt32 turns a null DeviceValue into 0, so a slot with no device value
                // never matches 55.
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
            // No slot carries code 55, so the caller leaves the slot unchanged.
            return -1;
        }

        /// <summary>
        /// First slot, 0 to 3, whose device polled code equals polledVariableCode, else -1.
        /// </summary>
        private Int32 GetAvailableDefaultSlot()
        {
            // Slots are scanned in the same order and with the same item names as
            // GetTempAvaialableSlot, but against polledVariableCode.
            DataItem portNumber;
            portNumber = _DeviceWidget.GetItem("PolledVariableCode1");
            if (portNumber != null)
            {
                // A null DeviceValue converts to 0 and so never equals 251.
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
            // The caller writes this -1 and then replaces it with slot 0.
            return -1;
        }
    }
}
