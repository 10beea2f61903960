/*
 * Controls what an outputs screen shows. After a subscription completes while the device reports
 * an OK communication status, the whole widget is shown or hidden. It is shown when any subscribed
 * control is visible or when any of a set of channel features is enabled. A separate routine maps
 * eight device features one-to-one onto individual output labels, showing each label when its
 * feature is enabled and hiding it otherwise. Both paths look controls up by name through the
 * shared device widget, and the null checks make a renamed control stop being toggled without any
 * error.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    internal class Gen5OutputsScreenWidgetMediator : WidgetMediatorBase, IWidgetMediator
    {
        public Gen5OutputsScreenWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Adds nothing beyond the base read handling; DeviceValueChanged below likewise only
        /// defers to the base.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        /// <summary>
        /// OnAfterSubscribe, perform add'l operations after successful completion of Subscribe event
        /// </summary>
        /// <param name="sender">The sender of the Subscribe event</param>
        /// <param name="eventArgs">Event arguments</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The show-or-hide decision runs only when communication is OK; otherwise this handler
            // leaves the widget's visibility as it was.
            if (this.Device.DataSource.GetCommunicationStatus() == DeviceCommunicationStatus.OK)
            {
                ShowHideWidget(eventArgs);
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Each feature check passes its result straight to ShoworHideitem, so a label is actively
        /// hidden when its feature is off rather than left in its previous state.
        /// </summary>
        public void EnableDisableGroup()
        {
            if (this.Device.IsFeatureEnabled("IsChannelAPrimarymAOutput"))
            {
                ShoworHideitem("PrimarymAOutputActual", true);
            }
            else
            {
                ShoworHideitem("PrimarymAOutputActual", false);
            }
            if (this.Device.IsFeatureEnabled("IsChannelBSecondaryOutput"))
            {
                ShoworHideitem("SecondarymAOutputActual", true);
            }
            else
            {
                ShoworHideitem("SecondarymAOutputActual", false);
            }
            if (this.Device.IsFeatureEnabled("IsChannelCTertiaryOutput"))
            {
                ShoworHideitem("TertiaryMAOActualValue", true);
            }
            else
            {
                ShoworHideitem("TertiaryMAOActualValue", false);
            }
            if (this.Device.IsFeatureEnabled("IsChannelCFrequency"))
            {
                ShoworHideitem("PresentOutputFrequency", true);
            }
            else
            {
                ShoworHideitem("PresentOutputFrequency", false);
            }
            if (this.Device.IsFeatureEnabled("FrequencyOutputSingleModeFeature"))
            {
                ShoworHideitem("PresentOutput2Frequency", true);
            }
            else
            {
                ShoworHideitem("PresentOutput2Frequency", false);
            }
            if (this.Device.IsFeatureEnabled("IsChannelBDiscreteOutput"))
            {
                ShoworHideitem("4_DO1Status", true);
            }
            else
            {
                ShoworHideitem("4_DO1Status", false);
            }
            if (this.Device.IsFeatureEnabled("IsChannelCSecondaryDiscreteOutput"))
            {
                ShoworHideitem("5_DO2Status", true);
            }
            else
            {
                ShoworHideitem("5_DO2Status", false);
            }
            if (this.Device.IsFeatureEnabled("IsChannelDTertiaryDiscreteOutput"))
            {
                ShoworHideitem("8_DO3Status", true);
            }
            else
            {
                ShoworHideitem("8_DO3Status", false);
            }
        }

        /// <summary>
        /// Changes visibility only when the screen has a container control named Layout and the
        /// named control is a Gen5ProLinkGradientOutputWaveLabel; a missing name or any other
        /// control type leaves the screen untouched.
        /// </summary>
        public void ShoworHideitem(string ItemName, bool Visible)
        {
            // The Layout lookup only acts as a gate; the item itself is fetched from the device
            // widget, not from inside the container.
            IProLinkContainerControl m_OutputsScreen = this._DeviceWidget.GetControl("Layout") as IProLinkContainerControl;
            if (m_OutputsScreen != null)
            {
                IProLinkControl ip = this._DeviceWidget.GetControl(ItemName);
                if (ip != null)
                {
                    if (ip is Gen5ProLinkGradientOutputWaveLabel)
                    {
                        Gen5ProLinkGradientOutputWaveLabel Deviceitem = ip as Gen5ProLinkGradientOutputWaveLabel;
                        Deviceitem.Visible = Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Show Hide widget based on hot items
        /// </summary>
        /// <param name="eventArgs"></param>
        private void ShowHideWidget(SubscriptionEvent eventArgs)
        {
            // Starts hidden and becomes visible if at least one subscribed item has a control that
            // exists and is currently visible; for example, three results whose controls are all
            // hidden or absent leave visible false, so the feature test below decides.
            bool visible = false;
            if (eventArgs.ItemValueResultCollection.Count > 0)
            {
                foreach (ItemValueResult itemValueResult in eventArgs.ItemValueResultCollection)
                {
                    if (this._DeviceWidget.GetControl(itemValueResult.Name) != null && this._DeviceWidget.GetControl(itemValueResult.Name).Visible)
                    {
                        visible = true;
                    }
                }
            }
            // The widget is still shown when any listed channel feature matches, even if no
            // subscribed control is visible; with an empty result collection this test alone
            // decides.
            if (!visible && this.Device.IsFeatureSetMatch("IsChannelAPrimarymAOutput Or IsChannelBSecondaryOutput Or IsChannelCTertiaryOutput Or IsChannelCFrequency Or FrequencyOutputSingleModeFeature Or IsChannelBDiscreteOutput Or IsChannelCSecondaryDiscreteOutput Or IsChannelDTertiaryDiscreteOutput Or IsChannelDSecondaryDiscreteOutput Or IsChannelCDiscreteOutput"))
            {
                visible = true;
            }
            if (visible)
            {
                this._DeviceWidget.Widget.ShowWidget();
            }
            else
            {
                this._DeviceWidget.Widget.HideWidget();
            }
        }
    }
}
