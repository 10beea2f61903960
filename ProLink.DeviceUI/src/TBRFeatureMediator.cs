/*
 * Enables or disables the TBR settings to match the current values of TBR_Action, TBRTimeOut and
 * TBRTimeOutAction. The same check runs before a read, after a read and on each device value
 * change, so the editable state follows whichever values the widget's items hold at that moment.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// TBRFeatureMediator for enable/Disable TBR Controls
    /// </summary>
    class TBRFeatureMediator : WidgetMediatorBase
    {       
        public TBRFeatureMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// Before the read, the check uses the values the items already hold, not the ones about to
        /// be read.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            EnableDisbaleItems();
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisbaleItems();
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisbaleItems();
        }
        /// <summary>
        /// Enables and disables TBR items
        /// </summary>
        private void EnableDisbaleItems()
        {
            var TBRAction = _DeviceWidget.GetItem("TBR_Action");
            var TBRTimeOut = _DeviceWidget.GetItem("TBRTimeOut");
            var TBRTimeOutAction = _DeviceWidget.GetItem("TBRTimeOutAction");
            // An item that is missing or has no value leaves the items that depend on it in
            // whatever enabled state they already have.
            if (TBRAction != null && TBRAction.Value != null)
            {
                // Only an action value of 0 enables the look-back, averaging and applied-to items;
                // for example, 1 or 2 disables all four.
                if (Convert.ToInt16(TBRAction.Value) == 0)
                {
                    _DeviceWidget.EnableItems(new[] { "TBRLookBackPeriod", "AveragingPeriod", "AppliedtoFlow", "AppliedtoDensity" });
                }
                else
                {
                    _DeviceWidget.DisableItems(new[] { "TBRLookBackPeriod", "AveragingPeriod", "AppliedtoFlow", "AppliedtoDensity" });
                }
                                
            }

            if (TBRTimeOut != null && TBRTimeOut.Value != null)
            {
                // A timeout value of 1 enables the timeout value and action; any other value
                // disables them.
                if (Convert.ToInt16(TBRTimeOut.Value) == 1)
                {
                    _DeviceWidget.EnableItems(new[] { "TBRTimeOutValue", "TBRTimeOutAction" });
                }
                else
                {
                    _DeviceWidget.DisableItems(new[] { "TBRTimeOutValue", "TBRTimeOutAction" });
                }

                // Because this check sits inside the TBRTimeOut check, TimeoutAlertType is updated
                // only when TBRTimeOut has a value.
                if (TBRTimeOutAction != null && TBRTimeOutAction.Value != null)
                {
                    // Enabled only when both values equal 1; for example, a timeout of 1 with an
                    // action of 0 disables TimeoutAlertType.
                    if (Convert.ToInt16(TBRTimeOut.Value) == 1 && Convert.ToInt16(TBRTimeOutAction.Value) == 1)
                    {
                        _DeviceWidget.EnableItem("TimeoutAlertType");
                    }
                    else
                    {
                        _DeviceWidget.DisableItem("TimeoutAlertType");
                    }
                }
            }
        }
    }
}
