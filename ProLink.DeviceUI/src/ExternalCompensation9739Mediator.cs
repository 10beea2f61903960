/*
 * Drives the enabled state of a 9739 pressure-compensation widget's items. After each read,
 * External_PressureInput is enabled only when the device value of EnableCoriolisPressureComp
 * converts to true. The PollingControlCode1 rules in EnableDisableDependentControls run after
 * reads and again before user edits reach the base.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ExternalCompensation9739Mediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region private fields
        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        private const string External_PressureInput = "External_PressureInput";
        #endregion
        public ExternalCompensation9739Mediator(string name, IDeviceWidget dataConfiguration,
                                                     WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region events
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableDependentControls();
            bool bEnableCoriolisPressureComp = false;
            // DeviceValue is used rather than Value; a missing item or a null device value counts
            // as false.
            var enableCoriolisPressureCompItem = _DeviceWidget.GetItem(EnableCoriolisPressureComp);
            if (enableCoriolisPressureCompItem != null)
            {
                if (enableCoriolisPressureCompItem.DeviceValue != null)
                {
                    bEnableCoriolisPressureComp =
                        Convert.ToBoolean((enableCoriolisPressureCompItem).DeviceValue);
                }
            }
            if (bEnableCoriolisPressureComp)
            {
                _DeviceWidget.EnableItem(External_PressureInput);
            }
            else
            {
                _DeviceWidget.DisableItem(External_PressureInput);
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Here the rules run before the base handler, while in AfterReadItems the base runs
            // first.
            EnableDisableDependentControls();
            base.UserValueChanged(sender, eventArgs);
        }

        #endregion

        private void EnableDisableDependentControls()
        {
            // Both helper calls key on PollingControlCode1: codes 5 and 6 govern the two 9739
            // pressure input items, and codes 1–4, 7 and 8 govern PollingTag1_Str8.
            _DeviceWidget.EnableOrDisableIfValueMatchOne<Int32>("PollingControlCode1", new int[]{5, 6},
            "PressureInput4Ma_9739", "PressureInput20Ma_9739");

            _DeviceWidget.ShowOrHideIfValueMatchAny<Int32>("PollingControlCode1", new Int32[]{1,2,3,4,7,8}, "PollingTag1_Str8");
        }
    }
}
