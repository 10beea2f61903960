/*
 * Keeps the external temperature input, the temperature unit and the polling slot in step with the
 * RefViscosityTempSource item. Three hooks feed one routine: items being read, any device value
 * change, and a user edit of the source all run EnableDisable_TempSource. That routine rereads the
 * current source value each time, so the layout depends on the widget's present state rather than
 * on which event fired. For source 1, an empty slot is seeded from the first polled-variable item
 * at 251, and on a live device the slot then follows the first one at 55.
 */
using System;
using PLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class RefViscTempSourceMediator : WidgetMediatorBase, IWidgetMediator
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        /// <summary>
        /// Serves as the item name for both show/hide calls and value reads and writes. -1 is
        /// written whenever the slot is hidden, and a null or -1 value lets a hot source 1 seed a
        /// default.
        /// </summary>
        private const string PollingSlot = "TemperaturePollingSlot";
       
        public RefViscTempSourceMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Ignores the read results and recomputes visibility from the items' current values, so
        /// the first display matches what was just read.
        /// </summary>
        public override void  AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
            DataItem item1 = _DeviceWidget.GetItem("TemperatureUnitCode");
            EnableDisable_TempSource();
        }

        /// <summary>
        /// Only a user edit of RefViscosityTempSource recomputes visibility. Edits to any other
        /// item, the polling slot included, get only the base handling.
        /// </summary>
        public override void UserValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "RefViscosityTempSource":
                    EnableDisable_TempSource();
                    break;
                case PollingSlot:
                    break;
            }
        }

        /// <summary>
        /// Every device-side change reruns the layout logic, whatever item changed.
        /// </summary>
        public override void DeviceValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisable_TempSource();
        }

        /// <summary>
        /// A missing source item or a null value does nothing, and values other than 0, 1 or 2
        /// leave the layout as it was.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            DataItem tempSource = _DeviceWidget.GetItem("RefViscosityTempSource");
            if (tempSource != null && tempSource.Value != null)
            {
                switch (tempSource.Value.ToString())
                {
                    // Source 0 shows the external input and unit, then hides and clears the slot,
                    // but only for a non-hot source. A hot source 0 changes nothing.
                    case ("0"):
                        if (tempSource.IsHot == false)
                        {
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem("TemperatureUnitCode");
                            _DeviceWidget.HideItem(PollingSlot);
                            _DeviceWidget.SetValue(PollingSlot, -1);
                        }
                        break;
                    case ("1"):
                        if (tempSource.IsHot == false)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                        }
                        // The slot and unit are shown even for a hot source; only hiding the
                        // external input waits for a non-hot one.
                        _DeviceWidget.ShowItem(PollingSlot);
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        // The slot item must exist here, since its Value is read without a null
                        // check.
                        if (tempSource.IsHot && (_DeviceWidget.GetItem(PollingSlot).Value == null || Convert.ToInt16(_DeviceWidget.GetItem(PollingSlot).Value) == -1))
                        {

                            // Example: PolledVariableCode1 not at 251 and PolledVariableCode2 at
                            // 251 gives 1, so the slot is set to 1 and marked hot.
                            int defaultValue = GetAvailableDefaultSlot();
                            _DeviceWidget.SetValue(PollingSlot, defaultValue);
                            // Both branches mark the slot hot. A -1 result is overwritten with 0,
                            // so slot 0 is the fallback when no polled item holds 251.
                            if (defaultValue != -1)
                            {
                                _DeviceWidget.SetHotItem(PollingSlot);
                            }
                            else
                            {
                                _DeviceWidget.SetValue(PollingSlot, 0);
                                _DeviceWidget.SetHotItem(PollingSlot);
                            }


                        }

                        // On a live device (neither simulation nor offline) with a non-hot source,
                        // the slot follows the first polled item reporting 55. With no match, it
                        // keeps its current value.
                        if (tempSource.IsHot== false && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                        {
                            int value = GetTempAvaialableSlot();
                            if (value != -1) { _DeviceWidget.SetValue(PollingSlot, value); }
                        }

                        break;
                    // Source 2 hides the external input and the slot and resets the slot to -1.
                    // The unit stays visible only on the two named property-grid widgets, and a
                    // hot source 2 changes nothing.
                    case ("2"):
                        if (tempSource.IsHot == false)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideItem(PollingSlot);
                            _DeviceWidget.SetValue(PollingSlot, -1);
                            
                            if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget"
                                || _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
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


        /// <summary>
        /// Checks PolledVariableCode1, PolledVariableCode2, DEN_PolledVariable_Code3 and
        /// DEN_PolledVariable_Code4 in that order. Returns the zero-based position of the first
        /// whose device value is 55, or -1. Missing items are skipped, and a null device value
        /// converts to 0 and never matches.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            DataItem polledVarCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVarCode1 != null && Convert.ToInt32(polledVarCode1.DeviceValue) == 55)
            {
                return 0;
            }
            DataItem polledVarCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVarCode2 != null && Convert.ToInt32(polledVarCode2.DeviceValue) == 55)
            {
                return 1;
            }
            DataItem polledVarCode3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVarCode3 != null && Convert.ToInt32(polledVarCode3.DeviceValue) == 55)
            {
                return 2;
            }
            DataItem polledVarCode4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVarCode4 != null && Convert.ToInt32(polledVarCode4.DeviceValue) == 55)
            {
                return 3;
            }
            return -1;
        }


        /// <summary>
        /// Same ordered scan, matching 251 instead of 55. For example, items 2 and 4 both at 251
        /// gives 1, the first match.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem polledVarCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVarCode1 != null && Convert.ToInt32(polledVarCode1.DeviceValue) == 251)
            {
                return 0;
            }
            DataItem polledVarCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVarCode2 != null && Convert.ToInt32(polledVarCode2.DeviceValue) == 251)
            {
                return 1;
            }
            DataItem polledVarCode3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVarCode3 != null && Convert.ToInt32(polledVarCode3.DeviceValue) == 251)
            {
                return 2;
            }
            DataItem polledVarCode4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVarCode4 != null && Convert.ToInt32(polledVarCode4.DeviceValue) == 251)
            {
                return 3;
            }
            return -1;
        }
    }
}
