/*
 * Adjusts an outputs screen widget once its device data subscription completes. When the device's
 * communication status is 0, it first shows or hides three items according to device feature
 * flags. It then shows the whole widget if any subscribed item maps to a visible control, and
 * hides it otherwise.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    class MercuryOutputsScreenWidgetMediator : WidgetMediatorBase
    {

        public MercuryOutputsScreenWidgetMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// The base handling runs first. The widget is adjusted only when the device reports
        /// communication status 0; for any other status the widget and its items are left as they
        /// are.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if(Device.DataSource.GetCommunicationStatus() ==0)
            {
                // The feature-based item toggling runs before ShowHideWidget, which then reads
                // control visibility to decide on the whole widget.
                EnableDisableGroup();
                ShowHideWidget(eventArgs);
            }
        }
        /// <summary>
        /// Shows the widget when at least one item in the subscription result has a control on this
        /// widget whose Visible is true, and hides it otherwise, so an empty result collection
        /// hides it. The event must be a ResultValueItemsEventArgs or the cast throws
        /// InvalidCastException.
        /// </summary>
        private void ShowHideWidget(SubscriptionEvent eventArgs)
        {
            bool showWidget = false;
            if (((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection.Count > 0)
            {
                foreach (ItemValueResult item in ((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection)
                {
                    if (_DeviceWidget.GetControl(item.Name) != null && _DeviceWidget.GetControl(item.Name).Visible == true)
                    {
                        showWidget = true;
                    }
                }
            }
            if (showWidget)
            {
                _DeviceWidget.Widget.ShowWidget();
            }
            else
                _DeviceWidget.Widget.HideWidget();
        }

        /// <summary>
        /// Each of the three items follows its own feature flag, so repeated calls just reapply the
        /// current feature state.
        /// </summary>
        public  void EnableDisableGroup()
        {

            if (Device.IsFeatureEnabled("ChannelBSecondaryOutput") == true)
            {
                ShoworHideitem("SecondarymAOutputActual", true);
            }
            else
                ShoworHideitem("SecondarymAOutputActual", false);


            if(Device.IsFeatureEnabled("ChannelBDiscreteOutput") == true)
            {
                ShoworHideitem("4_DO1Status", true);
            }
            else
                ShoworHideitem("4_DO1Status", false);

            if(Device.IsFeatureEnabled("ChannelBFrequency") == true)
            {
                ShoworHideitem("PresentOutputFrequency", true);
            }
            else
                ShoworHideitem("PresentOutputFrequency", false);
        }
    }

}
