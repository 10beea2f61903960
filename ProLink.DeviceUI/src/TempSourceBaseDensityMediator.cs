/*
 * Keeps the external temperature input, the temperature unit and the polling slot in step with the
 * TemparatureSource_BaseDen item. Reading items, any device value change, or a user edit of that
 * item all rerun EnableDisable_TempSource, which sets visibility from the current source value.
 * For source 1, an empty slot is seeded from the first polled-variable item at 251, and on a live
 * device the slot then follows the first one at 55.
 */
using System;
using PLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class TempSourceBaseDensityMediator : WidgetMediatorBase, IWidgetMediator
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
       
        public TempSourceBaseDensityMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Read results are not used; visibility comes from the items' current values.
        /// </summary>
        public override void  AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
            DataItem item1 = _DeviceWidget.GetItem("TemperatureUnitCode");
            EnableDisable_TempSource();
        }

        /// <summary>
        /// Only a user edit of TemparatureSource_BaseDen recomputes the layout. Other items, the
        /// polling slot included, get only the base handling.
        /// </summary>
        public override void UserValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "TemparatureSource_BaseDen":
                    EnableDisable_TempSource();
                    break;
                case "TemperaturePollingSlot":
                    break;
            }
        }

        /// <summary>
        /// Any device-side change reruns the layout logic, whatever item changed.
        /// </summary>
        public override void DeviceValueChanged(Object sender, DataItemEventArgs eventArgs )
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisable_TempSource();
        }

        /// <summary>
        /// A missing item, a null value, or a value other than 0, 1 or 2 leaves the layout
        /// unchanged.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            DataItem tempSource = _DeviceWidget.GetItem("TemparatureSource_BaseDen");
            if (tempSource != null && tempSource.Value != null)
            {
                switch (tempSource.Value.ToString())
                {
                    // Source 0 applies whether or not the source is hot: the external input and
                    // unit are shown, and the slot is hidden and reset to -1.
                    case ("0"):
                        _DeviceWidget.ShowItem(ExternalTemperatureInput);
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        _DeviceWidget.HideItem("TemperaturePollingSlot");
                        _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                        break;
                    case ("1"):
                        if (tempSource.IsHot == false)
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                        }
                        _DeviceWidget.ShowItem("TemperaturePollingSlot");
                        _DeviceWidget.ShowItem("TemperatureUnitCode");
                        // A hot source with a null or -1 slot gets a default. The slot item must
                        // exist, since its Value is read without a null check.
                        if (tempSource.IsHot && (_DeviceWidget.GetItem("TemperaturePollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlot").Value) == -1))
                        {

                            int defaultValue = GetAvailableDefaultSlot();
                            _DeviceWidget.SetValue("TemperaturePollingSlot", defaultValue);
                            // Both branches mark the slot hot, and when no polled item holds 251
                            // the -1 just written becomes 0. For example, 251 only in
                            // DEN_PolledVariable_Code3 yields slot 2.
                            if (defaultValue != -1)
                            {
                                _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                            }
                            else
                            {
                                _DeviceWidget.SetValue("TemperaturePollingSlot", 0);
                                _DeviceWidget.SetHotItem("TemperaturePollingSlot");
                            }
                            

                        }

                        // Runs only on a live device, and only when neither the source nor the
                        // slot item is hot, so a hot slot keeps its value. With no item at 55, the
                        // slot also keeps its current value.
                        if (tempSource.IsHot == false && !_DeviceWidget.GetItem("TemperaturePollingSlot").IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {

                                int value = GetTempAvaialableSlot();
                                if (value != -1) { _DeviceWidget.SetValue("TemperaturePollingSlot", value); }
                            }


                        break;
                    // Source 2 applies even when the source is hot. It hides the external input
                    // and slot, resets the slot to -1, and keeps the unit visible only on the two
                    // named property-grid widgets.
                    case ("2"):

                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                        _DeviceWidget.HideItem("TemperaturePollingSlot");
                        _DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                        if (_DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget"
                                || _DeviceWidget.Name == "PMConfigurationPropertyGridWidget")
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


        /// <summary>
        /// Returns the zero-based position (0 to 3) of the first of PolledVariableCode1,
        /// PolledVariableCode2, DEN_PolledVariable_Code3 and DEN_PolledVariable_Code4 whose device
        /// value is 55, or -1. Missing items are skipped, and a null device value converts to 0 and
        /// never matches.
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
        /// Same ordered scan, matching 251; the result seeds an empty slot in the source-1 branch.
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
