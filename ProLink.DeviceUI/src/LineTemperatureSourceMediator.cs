/*
 * Drives visibility of line-temperature-source items in a device widget, based on the
 * LineTemparatureSource selection and the hot state of TemperatureUnitCode. Each read, user edit
 * and device change re-applies the source rules. When the source is "1", a polling slot 0–3 is
 * defaulted from four polled-variable codes. ExternalTemperatureInput is disabled while the unit
 * code item is hot.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class LineTemperatureSourceMediator : WidgetMediatorBase
    {
        const string ExternalTemperatureInput = "ExternalTemperatureInput";

        public LineTemperatureSourceMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// Enables ExternalTemperatureInput only when TemperatureUnitCode exists and is not hot,
        /// then re-applies the source rules. When the unit item is missing, the enable state is
        /// left as it was.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            DataItem item = _DeviceWidget.GetItem("TemperatureUnitCode");
            if (item != null)
            {
                if (item.IsHot)
                    _DeviceWidget.DisableItem(ExternalTemperatureInput);
                else _DeviceWidget.EnableItem(ExternalTemperatureInput);
            }

            DataItem Source = _DeviceWidget.GetItem("TemperatureUnitCode");
            EnableDisable_TempSource();
        }

        /// <summary>
        /// Recomputes the ExternalTemperatureInput enable state on every user edit. Source rules
        /// are re-applied only for a LineTemparatureSource edit; a TemperaturePollingSlot edit does
        /// nothing further.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            DataItem item = _DeviceWidget.GetItem("TemperatureUnitCode");
            if (item != null)
            {
                if (item.IsHot)
                    _DeviceWidget.DisableItem(ExternalTemperatureInput);
                else _DeviceWidget.EnableItem(ExternalTemperatureInput);
            }

            switch (eventArgs.Item.Name)
            {
                case "LineTemparatureSource":
                    EnableDisable_TempSource();
                    break;
                case "TemperaturePollingSlot":
                    {

                        break;
                    }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisable_TempSource();
        }

        /// <summary>
        /// There is no IsHot gate on show/hide here, so each case applies in full every time. A
        /// null item, a null value, or a value outside "0"–"2" changes nothing.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            DataItem tempSource = _DeviceWidget.GetItem("LineTemparatureSource");
            if (tempSource != null && tempSource.Value != null)
            {
                string sTempSource = tempSource.Value.ToString();
                switch (sTempSource)
                {
                    // Source "0": input and unit are shown, and the slot is hidden and reset to
                    // -1.
                    case "0":
                        {
                                _DeviceWidget.ShowItem(ExternalTemperatureInput);
                                _DeviceWidget.ShowItem("TemperatureUnitCode");
                                _DeviceWidget.HideItem("TemperaturePollingSlot");
                                _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                            break;
                        }
                    case "1":
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperaturePollingSlot");
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                            // When hot with no slot set (null or -1), take the first slot whose
                            // code is 0xFB, or 0 when none match, and mark the slot item hot.
                            if (tempSource.IsHot)
                            {
                                if (_DeviceWidget.GetItem("TemperaturePollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlot").Value) == -1)
                                {
                                    int nextSlot = GetAvailableDefaultSlot();
                                    _DeviceWidget.SetValue("TemperaturePollingSlot", nextSlot);
                                    if (nextSlot != -1)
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

                            // A hot source, simulation or offline stops here. Otherwise the first
                            // slot with code 0x37 replaces the value; with no match, the value
                            // already set stays.
                            if (tempSource.IsHot || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                                break;
                            var avaialableSlot = GetTempAvaialableSlot();
                            if (avaialableSlot != -1)
                            {
                                _DeviceWidget.SetValue("TemperaturePollingSlot", avaialableSlot);
                            }
                            break;
                        }
                    case "2":
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideItem("TemperaturePollingSlot");
                            _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                            // Source "2": the unit code stays visible only in the two named
                            // property-grid widgets; elsewhere it is hidden along with the input
                            // and slot.
                            if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget" || _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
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

        /// <summary>
        /// Index 0–3 of the first polled-variable DeviceValue equal to 0x37, else -1. Missing items
        /// are skipped, and a null DeviceValue converts to 0.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            DataItem item = _DeviceWidget.GetItem("PolledVariableCode1");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0X37) // Temp 0x37 - 55
                return 0;  // Assume Polling1 Var as external temp
            item = _DeviceWidget.GetItem("PolledVariableCode2");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0X37) // Temp 0x37 - 55
                return 1;
            item = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0X37) // Temp 0x37 - 55
                return 2;
            item = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0X37) // Temp 0x37 - 55
                return 3;
    
            return -1;
        }

        /// <summary>
        /// Same ordered scan, matching 0xFB instead; the first match wins.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem item = _DeviceWidget.GetItem("PolledVariableCode1");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0XFB) // 0xFB - 251
                return 0;
            item = _DeviceWidget.GetItem("PolledVariableCode2");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0XFB) // 0xFB - 251
                return 1;
            item = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0XFB) // 0xFB - 251
                return 2;
            item = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (item != null && Convert.ToInt32(item.DeviceValue) == 0XFB) // 0xFB - 251
                return 3;
     
            return -1;
        }

        private static readonly PLog.ILog log = PLog.LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
    }
}
