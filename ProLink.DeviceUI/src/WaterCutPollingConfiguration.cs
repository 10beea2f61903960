/*
 * Keeps a water-cut polling widget consistent. It shows the water-cut data group by output type
 * and manages the water-cut source, the external polling slot and the two external polling
 * layouts. A read and any device value change run the same three refreshes; a user edit runs only
 * the source or slot-layout refresh. With source "1", the slot is chosen the same way as for
 * pressure: a hot source takes the last slot reading 251, and a non-hot source on a live device
 * takes the last slot reading 74. Only two slots, 0 and 1, are checked.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
	public class WaterCutPollingConfiguration : WidgetMediatorBase
    {
		public WaterCutPollingConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
		{
		} // WaterCutPollingConfiguration
		/// <summary>
		/// One layout per slot index: slot 0 shows the first and slot 1 shows the second.
		/// </summary>
		private const string EXTERNALPOLLING1GROUP = "WaterCutPressureExternalPolling1";
        private const string EXTERNALPOLLING2GROUP = "WaterCutPressureExternalPolling2";
      

        /// <summary>
        /// The wet-gas grid never has the data group touched, only the source and slot refreshes.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            if (_DeviceWidget.Name != "WetGasConfigurationPropertyGridWidget")
            {
                HideShowWaterCutDataGroup();
            }
            EnableDisableWaterCutSource();
            EnableDisablePollingSlotGroup();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Uses ?. on the widget here, unlike AfterReadItems, so a null widget passes the name
            // check.
            if (_DeviceWidget?.Name != "WetGasConfigurationPropertyGridWidget")
            {
                HideShowWaterCutDataGroup();
            }
            EnableDisableWaterCutSource();
            EnableDisablePollingSlotGroup();
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "WaterCutSource":
                    EnableDisableWaterCutSource();
                    break;
                case "ExternalWaterCutPollingSlot":
                    EnableDisablePollingSlotGroup();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// OutputType 2, 4, 5 or 6 shows the group. Any other value, e.g. 3, and a missing item or
        /// a null value hide it.
        /// </summary>
        private void HideShowWaterCutDataGroup()
        {
            var outputTypeItem = _DeviceWidget.GetItem("OutputType");
            if (outputTypeItem != null && outputTypeItem.Value != null)
            {
                if (System.Convert.ToInt16(outputTypeItem.Value) == 2 || System.Convert.ToInt16(outputTypeItem.Value) == 4 || System.Convert.ToInt16(outputTypeItem.Value) == 5 || System.Convert.ToInt16(outputTypeItem.Value) == 6)
                {
                    _DeviceWidget.ShowGroup("WaterCutDataGroup");
                }
                else
                {

                    _DeviceWidget.HideGroup("WaterCutDataGroup");
                }
            }
            else
            {
                _DeviceWidget.HideGroup("WaterCutDataGroup");
            }
        }
        /// <summary>
        /// Source "0" keeps the external data editable and clears the slot. Source "1" locks the
        /// data and chooses a slot. Any other value changes nothing here.
        /// </summary>
        private void EnableDisableWaterCutSource()
        {
            var waterCutSourceItem = _DeviceWidget.GetItem("WaterCutSource");
            if (waterCutSourceItem != null && waterCutSourceItem.Value != null)
            {
                switch (waterCutSourceItem.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.ShowItem("WaterCutSource");
                        _DeviceWidget.HideItem("ExternalWaterCutPollingSlot");
                        _DeviceWidget.HideLayout(EXTERNALPOLLING1GROUP);
                        _DeviceWidget.HideLayout(EXTERNALPOLLING2GROUP);
                        // -1 matches neither case in EnableDisablePollingSlotGroup, so the layouts
                        // stay hidden.
                        _DeviceWidget.SetValue("ExternalWaterCutPollingSlot", -1);
                        _DeviceWidget.EnableItem("ExternalWaterCutData");
                        break;
                    case "1":
                        _DeviceWidget.ShowItem("WaterCutSource");
                        _DeviceWidget.ShowItem("ExternalWaterCutPollingSlot");
                        _DeviceWidget.DisableItem("ExternalWaterCutData");
                        // When the user has just chosen source 1 and no slot is set (null or -1),
                        // the default is slot 1 if PolledVariableCode2 reads 251, else slot 0 if
                        // code 1 does. If neither reads 251, -1 is written and then replaced by 0;
                        // the slot is marked hot in every case.
                        if (waterCutSourceItem.IsHot && (_DeviceWidget.GetItem("ExternalWaterCutPollingSlot").Value == null ||
                            System.Convert.ToInt16(_DeviceWidget.GetItem("ExternalWaterCutPollingSlot").Value) == -1))
                        {
                            var slot = GetAvailableDefaultSlot();
                            _DeviceWidget.SetValue("ExternalWaterCutPollingSlot", slot);
                            if (slot != -1)
                                _DeviceWidget.SetHotItem("ExternalWaterCutPollingSlot");
                            else
                            {
                                _DeviceWidget.SetValue("ExternalWaterCutPollingSlot", 0);
                                _DeviceWidget.SetHotItem("ExternalWaterCutPollingSlot");
                            }

                        }
                        // On a live device with a non-hot source, the slot follows the polled
                        // variable reading 74; a result of -1 leaves it unchanged.
                        if (!waterCutSourceItem.IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                        {
                            var slot = GetPressureAvaialableSlot();
                            if (slot != -1)
                            {
                                _DeviceWidget.SetValue("ExternalWaterCutPollingSlot", slot);
                            }
                        }

                        // Re-applies the layouts after the slot may have changed.
                        EnableDisablePollingSlotGroup();
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// With source "1", slot 0 shows the first layout and slot 1 the second; other slot values,
        /// e.g. -1, leave both layouts as they are. Any other source hides both layouts and the
        /// slot item.
        /// </summary>
        private void EnableDisablePollingSlotGroup()
        {
            var waterCutSourceItem = _DeviceWidget.GetItem("WaterCutSource");
            if (waterCutSourceItem?.Value != null)
            {
                if (waterCutSourceItem.Value.ToString() == "1")
                {
                    var externalWaterCutPollingSlotItem = _DeviceWidget.GetItem("ExternalWaterCutPollingSlot");
                    if (externalWaterCutPollingSlotItem != null && externalWaterCutPollingSlotItem.Value != null)
                    {
                        switch (externalWaterCutPollingSlotItem.Value.ToString())
                        {
                            case "0":
                                _DeviceWidget.ShowLayout(EXTERNALPOLLING1GROUP);
                                _DeviceWidget.HideLayout(EXTERNALPOLLING2GROUP);
                                break;
                            case "1":
                                _DeviceWidget.HideLayout(EXTERNALPOLLING1GROUP);
                                _DeviceWidget.ShowLayout(EXTERNALPOLLING2GROUP);
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    _DeviceWidget.HideLayout(EXTERNALPOLLING1GROUP);
                    _DeviceWidget.HideLayout(EXTERNALPOLLING2GROUP);
                    _DeviceWidget.HideItem("ExternalWaterCutPollingSlot");

                }
            }
        }
        /// <summary>
        /// Only two slots are checked, and the code-2 match overrides code 1: both reading 251
        /// gives 1. Value must be non-null, but the comparison uses DeviceValue.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            int retval = -1;

            var polledVariable1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVariable1 != null && polledVariable1.Value != null && Convert.ToInt32(polledVariable1.DeviceValue) == 251)
            {
                retval = 0;
            }
            var polledVariable2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVariable2 != null && polledVariable2.Value != null && Convert.ToInt32(polledVariable2.DeviceValue) == 251)
            {
                retval = 1;
            }

            return retval;
        }
        /// <summary>
        /// Compares Value rather than DeviveValue against 74. Returns 1 if PolledVariableCode2
        /// matches, else 0 if PolledVariableCode1 matches, else -1.
        /// </summary>
        private int GetPressureAvaialableSlot()
        {
            int retval = -1;

            var polledVariable1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVariable1 != null && polledVariable1.Value != null && Convert.ToInt32(polledVariable1.Value) == 74)
            {
                retval = 0;
            }
            var polledVariable2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVariable2 != null && polledVariable2.Value != null && Convert.ToInt32(polledVariable2.Value) == 74)
            {
                retval = 1;
            }

            return retval;
        }
    }

}
