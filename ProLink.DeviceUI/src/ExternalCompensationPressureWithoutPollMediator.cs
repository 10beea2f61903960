/*
 * Manages which pressure compensation items can be edited on a widget without polling:
 * External_PressureInput, FlowCalibrationPressure and PressureUnitCode. After each read the
 * enabled state is rebuilt from the EnableCoriolisPressureComp device value, the IsHot state of
 * the three items and, on device type 0x2C, the CompensationSelect value. User edits lock the unit
 * against the two pressure values and the reverse, and device value changes on 0x2C reapply the
 * CompensationSelect rule. With the IsOrionConnected feature on, the compensation checkbox is
 * hidden and the header is relabeled before reads.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ExternalCompensationPressureWithoutPollMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region private fields
        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        private const string External_PressureInput = "External_PressureInput";
        #endregion

        public ExternalCompensationPressureWithoutPollMediator(string name, IDeviceWidget dataConfiguration,
                                                    WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region events
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // With IsOrionConnected on, the checkbox is hidden both before and after each read;
            // its device value is still read below and still drives the pressure input.
            if (Device.IsFeatureEnabled("IsOrionConnected"))
            {
                var enableCoriolisPressureCompItem = _DeviceWidget.GetItem(EnableCoriolisPressureComp);
                if (enableCoriolisPressureCompItem != null)
                {
                    enableCoriolisPressureCompItem.Visible = false;
                }
            }
            // A missing item or a null DeviceValue counts as false.
            var bEnableCoriolisPressureComp = false;
            var enableCoriolisPressureCompItem1 = _DeviceWidget.GetItem(EnableCoriolisPressureComp);
            if (enableCoriolisPressureCompItem1 != null)
            {
                if (enableCoriolisPressureCompItem1.DeviceValue != null)
                {
                    bEnableCoriolisPressureComp =
                        Convert.ToBoolean((enableCoriolisPressureCompItem1).DeviceValue);
                }
            }
            // On device type 0x2C the flag does not enable the input here; CompensationSelect
            // decides for that type further down.
            if (bEnableCoriolisPressureComp && Device.Identity.DeviceTypeCode != 0x2C)
            {
                _DeviceWidget.EnableItem(External_PressureInput);
            }

            var pressureUnitCodeItem = _DeviceWidget.GetItem("PressureUnitCode");
            // When the unit item exists and IsHot is not set, FlowCalibrationPressure is enabled,
            // and so is the pressure input if compensation is on. A hot unit leaves both as they
            // were.
            if (pressureUnitCodeItem != null && !pressureUnitCodeItem.IsHot)
            {
                if (bEnableCoriolisPressureComp)
                {
                    _DeviceWidget.EnableItem(External_PressureInput);
                }
                _DeviceWidget.EnableItem("FlowCalibrationPressure");
            }

            // While a pressure value is pending, the pressure unit cannot be changed.
            var externalPressureItem = _DeviceWidget.GetItem(External_PressureInput);
            var flowCalibrationPressureItem = _DeviceWidget.GetItem("FlowCalibrationPressure");

            // The check runs only when both items exist; if either is missing, PressureUnitCode
            // keeps its current state.
            if (externalPressureItem != null && flowCalibrationPressureItem != null)
            {
                if (externalPressureItem.IsHot || flowCalibrationPressureItem.IsHot)
                {
                    _DeviceWidget.DisableItem("PressureUnitCode");
                }
                else
                {
                    _DeviceWidget.EnableItem("PressureUnitCode");
                }
            }

            // This is the final decision on External_PressureInput and overrides the enables
            // above. On 0x2C, CompensationSelect 0 enables it and any other value disables it (a
            // null value converts to 0); every other type uses the compensation flag alone.
            if (Device.Identity.DeviceTypeCode == 0x2C)
            {
                var compensationSelectItem = _DeviceWidget.GetItem("CompensationSelect");
                if (compensationSelectItem != null)
                {
                    if (Convert.ToInt16(compensationSelectItem.Value) == 0)//manual
                    {
                        _DeviceWidget.EnableItem(External_PressureInput);
                    }
                    else
                    {
                        _DeviceWidget.DisableItem(External_PressureInput);
                    }
                }
            }
            else
            {
                if (bEnableCoriolisPressureComp)
                {
                    _DeviceWidget.EnableItem(External_PressureInput);
                }
                else
                {
                    _DeviceWidget.DisableItem(External_PressureInput);
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "PressureUnitCode")
            {
                // A hot unit locks both pressure values. Once it is no longer hot,
                // FlowCalibrationPressure is enabled again, and so is the pressure input when the
                // flag's device value is true.
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.DisableItem(External_PressureInput);
                    _DeviceWidget.DisableItem("FlowCalibrationPressure");
                }
                else
                {
                    if (Convert.ToBoolean((_DeviceWidget.GetItem(EnableCoriolisPressureComp)).DeviceValue))
                    {
                        _DeviceWidget.EnableItem(External_PressureInput);
                    }
                    _DeviceWidget.EnableItem("FlowCalibrationPressure");
                }
            }

            if (eventArgs.Item.Name == External_PressureInput)
            {
                // The unit is unlocked only when neither pressure value is hot, so clearing
                // External_PressureInput while FlowCalibrationPressure is still hot keeps
                // PressureUnitCode disabled.
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.DisableItem("PressureUnitCode");
                }
                else
                {
                    var flowCalibrationPressureItem = _DeviceWidget.GetItem("FlowCalibrationPressure");
                    if (flowCalibrationPressureItem == null || !flowCalibrationPressureItem.IsHot)
                    {
                        _DeviceWidget.EnableItem("PressureUnitCode");
                    }
                }
            }

            if (eventArgs.Item.Name == "FlowCalibrationPressure")
            {
                // Same rule with the two pressure items swapped; a missing External_PressureInput
                // item counts as not hot.
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.DisableItem("PressureUnitCode");
                }
                else
                {
                    var externalPressureItem = _DeviceWidget.GetItem(External_PressureInput);
                    if (externalPressureItem == null || !externalPressureItem.IsHot)
                    {
                        _DeviceWidget.EnableItem("PressureUnitCode");
                    }
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only device type 0x2C reacts here, applying the same CompensationSelect rule as
            // AfterReadItems when a device value changes.
            if (Device.Identity.DeviceTypeCode == 0x2C)
            {
                var compensationSelectItem = _DeviceWidget.GetItem("CompensationSelect");
                if (compensationSelectItem != null)
                {
                    if (Convert.ToInt16(compensationSelectItem.Value) == 0)
                    {
                        _DeviceWidget.EnableItem(External_PressureInput);
                    }
                    else
                    {
                        _DeviceWidget.DisableItem(External_PressureInput);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Apply the Orion Labels
        /// </summary>
        private void ApplyOrionLabel()
        {
            var widget = _DeviceWidget.Widget as Widget;
            // Does nothing when the widget is not a Widget; the label text comes from the device's
            // resource provider under the LinePressureData key.
            if (widget != null) widget.SetHeaderLabel(Device.ResourceProvider.GetString("LinePressureData"));
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // The Orion adjustments run after the base has prepared the read list.
            if (Device.IsFeatureEnabled("IsOrionConnected"))
            {
                var enableCoriolisPressureCompItem = _DeviceWidget.GetItem(EnableCoriolisPressureComp);
                if (enableCoriolisPressureCompItem != null)
                {
                    enableCoriolisPressureCompItem.Visible = false;
                }
                ApplyOrionLabel();
            }
        }
    }
}
