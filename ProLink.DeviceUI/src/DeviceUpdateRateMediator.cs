/*
 * Drives the update-rate widget. It shows or hides 100HzUpdateRateVariableAssignment to match
 * DSPBasicCalcUpdateRate, derives the ResponseTime flag from the two chain filters, and shows or
 * hides a warning status depending on device type. Each override calls the base mediator first.
 * AfterReadItems applies every rule once, and later user edits and device changes re-run only the
 * rules tied to the changed item. OnUpdateRateChanged takes its value either from a read result or
 * from the item, depending on the caller.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using NLog;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
    public class DeviceUpdateRateMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Used only by the two catch blocks below, which log at Debug level and swallow the
        /// exception.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public DeviceUpdateRateMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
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

            // In simulation the update rate is set to 20 before the read, and 20 is one of the
            // values that hide 100HzUpdateRateVariableAssignment.
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                _DeviceWidget.SetValue("DSPBasicCalcUpdateRate", 20);
            }
        }


        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
        }

        /// <summary>
        /// Writes displayText into the UpdateRateStatus control. A null, empty or whitespace text
        /// hides the control instead, and nothing happens if the control is missing or is not a
        /// status control.
        /// </summary>
        private void ShowFlashMessage(string displayText)
        {
            IProLinkControl control = _DeviceWidget.GetControl("UpdateRateStatus");
            if (control != null)
            {
                IProLinkStatusControl statusControl = control as IProLinkStatusControl;
                if (statusControl != null)
                {
                    if (string.IsNullOrWhiteSpace(displayText))
                    {
                        statusControl.Visible = false;
                        return;
                    }
                    statusControl.Visible = true;
                    statusControl.SetStatus(displayText);
                }

            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
        }

        private void SetResponseTime()
        {
            // Runs only when the widget defines ResponseTime. The flag is 1 when both filters read
            // back the same text as 0.1.ToString() and 0 otherwise, e.g. "0.1"/"0.1" gives 1 and
            // "0.1"/"0.2" gives 0.
            if (_DeviceWidget.GetItem("ResponseTime") != null)
            {
                try
                {
                    const double default4Hz_Phase = 0.1;
                    const double default4Hz_Frequency = 0.1;

                    string cfr = Device.ReadValue<string>("ChainFrequencyFilter");
                    string cpr = Device.ReadValue<string>("ChainPhaseFilter");

                    var setResponseTime = cfr == default4Hz_Frequency.ToString() && cpr == default4Hz_Phase.ToString() ? Convert.ToUInt32(1) : Convert.ToUInt32(0);
                    // The value is written as a user value, and then the item's hot state is
                    // cleared; OnUpdateRateChanged checks that same IsHot state.
                    _DeviceWidget.SetUserValue("ResponseTime", setResponseTime);
                    _DeviceWidget.ClearHotItem("ResponseTime");
                }
                catch (Exception e)
                {
                    log.Debug("Error while creating update rate Item", e);
                }
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The response time is computed first, but the block below overwrites it with 0 when
            // no enhanced core is connected.
            SetResponseTime();

            if (eventArgs.ItemValueResultCollection.Contains("DSPBasicCalcUpdateRate"))
            {
                var Enumdataitem = _DeviceWidget.GetItem("DSPBasicCalcUpdateRate") as EnumDataItem;
                OnUpdateRateChanged(Enumdataitem, true, eventArgs.ItemValueResultCollection["DSPBasicCalcUpdateRate"]);
            }

            // The status text is a resource key chosen by the ED feature. The device type then
            // decides whether it is shown, or whether the empty text hides the control.
            string messageText = Device.IsFeatureEnabled("ED")
                ? "Text_100Hz_Warn_CM"
                : "Text_100Hz_Warn_PM";

            switch (Device.Identity.DeviceTypeCode)
            {
                case 37:
                case 39:
                case 41:
                case 361:
                case 42:
                case 36:
                case 43:
                case 38:
                case 65:
                case 421:
                    ShowFlashMessage(messageText);
                    break;
                default:
                    ShowFlashMessage("");
                    break;
            }

            if (Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
            {
                _DeviceWidget.EnableItem("ResponseTime");
            }
            else
            {
                _DeviceWidget.SetValue("ResponseTime", 0);
                _DeviceWidget.DisableItem("ResponseTime");
            }
            // Type 65 is also in the warning list above, so it both shows the warning and has its
            // update-rate item disabled.
            if (Device.Identity.DeviceTypeCode == 65)
            {
                _DeviceWidget.DisableItem("DSPBasicCalcUpdateRate");
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "DSPBasicCalcUpdateRate")
            {
                // isSubscribe is false here, so the rule reads the item's current value and runs
                // even while the item is hot.
                OnUpdateRateChanged(eventArgs.Item as EnumDataItem, false, null);
            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "DSPBasicCalcUpdateRate")
            {
                OnUpdateRateChanged(eventArgs.Item as EnumDataItem, false, null);
            }

            // Response Time
            if (eventArgs.Item.Name == "ChainPhaseFilter" || eventArgs.Item.Name == "ChainFrequencyFilter")
            {
                this.SetResponseTime();
            }

            if ((eventArgs.Item.Value != null) && (eventArgs.Item.Name == "DSPBasicCalcUpdateRate"))
            {
                // Applies the same rule directly to the event value: 0 or 20 hides the item, 100
                // or 2 shows it, and any other value leaves visibility unchanged.
                if (Convert.ToInt16(eventArgs.Item.Value) == 20 || Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    _DeviceWidget.HideItem("100HzUpdateRateVariableAssignment");
                }

                else if (Convert.ToInt16(eventArgs.Item.Value) == 100 || Convert.ToInt16(eventArgs.Item.Value) == 2)
                {
                    _DeviceWidget.ShowItem("100HzUpdateRateVariableAssignment");
                }
            }

            if (eventArgs.Item.Name == "DSPMode")
            {
                var item = eventArgs.Item as EnumDataItem;
                // The radio button is found by the name of the selected enum entry. If no control
                // has that name, nothing is checked.
                var radioButton = _DeviceWidget.GetControl(item.CurrentEnumDataValue.Name) as ProLinkRadioButton;
                radioButton?.RadioButtonChecked(true);

            }
        }

        private void OnUpdateRateChanged(EnumDataItem enumDataItem, bool isSubscribe, ItemValueResult valueResult)
        {
            try
            {
                // Read results are skipped while the item is hot. A null item, such as a non-enum
                // item after the cast, is skipped in every case.
                if (enumDataItem == null || (enumDataItem.IsHot && isSubscribe)) return;

                var dataItem = enumDataItem.GetCurrentDataItem();

                // For a read the value comes from the result, otherwise from the item's current
                // data item; e.g. 100 shows the assignment item and 0 hides it.
                var value = isSubscribe ? Convert.ToInt32(valueResult.Value) : Convert.ToInt32(dataItem.Value);

                if (value == 20 || value == 0)
                {
                    _DeviceWidget.HideItem("100HzUpdateRateVariableAssignment");
                }
                else if (value == 100 || value == 2)
                {
                    _DeviceWidget.ShowItem("100HzUpdateRateVariableAssignment");
                }
            }
            catch (Exception e)
            {
                log.Debug("Error while changing the data item", e);
            }
        }
    }
}
