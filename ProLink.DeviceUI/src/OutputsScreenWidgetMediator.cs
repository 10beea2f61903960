/*
 * Shows or hides the output fields on the outputs screen according to device type, software
 * revision and enabled features. BeforeReadItems applies the general rules in EnableDisableGroup.
 * AfterSubscribe and every DeviceValueChanged call ShowOutputFields, which picks one of three rule
 * sets: a Batcher-driven set for the basic enhanced and 1700 types, a filling set for the 1500
 * type at revisions 43 to 44, and EnableDisableGroup for all other types. Each rule calls
 * ShoworHideitem per field, so the latest call decides a field's visibility.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Widget Mediator class for handling the Outputs screen events.
    /// </summary>
    internal class OutputsScreenWidgetMediator : WidgetMediatorBase
    {
        #region Constructor
        public OutputsScreenWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Widget Mediator Overrides
        /// <summary>
        /// Runs after the base so the general rules are in place before items are read; for the
        /// types ShowOutputFields handles separately, these settings can be replaced after
        /// subscription.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            EnableDisableGroup();

        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            ShowOutputFields();
        }

        private void ShowOutputFields()
        {
            // On these types, Batcher hides the frequency field and ties 4_DO1Status to
            // ChannelBDiscreteOutput; without Batcher the frequency field shows and 4_DO1Status
            // hides. 5_DO2Status is not touched on this path.
            if (this.Device.Identity.DeviceTypeCode == DeviceUniqueType.CoriolisEnhancedSeriesBasic ||
                this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1700)
            {
                if (Device.IsFeatureEnabled("Batcher"))
                {
                    ShoworHideitem("PresentOutputFrequency", false);
                    if (Device.IsFeatureEnabled("ChannelBDiscreteOutput"))
                        ShoworHideitem("4_DO1Status", true);
                    else
                        ShoworHideitem("4_DO1Status", false);
                }
                else
                {
                    ShoworHideitem("PresentOutputFrequency", true);
                    ShoworHideitem("4_DO1Status", false);
                }
            }
            else if(is1500Filling())
            {
                EnableorDisablefor1500Filling();

            }
            else
            {
                EnableDisableGroup();
            }
        }

        /// <summary>
        /// True only for Enhanced1500_SEC at software revision 43 or 44 inclusive; for example,
        /// revision 45 falls through to EnableDisableGroup.
        /// </summary>
        private bool is1500Filling()
        {
            if(this.Device.Identity.DeviceTypeCode==DeviceUniqueType.Enhanced1500_SEC&&this.Device.Identity.SoftwareRevision>=43&&this.Device.Identity.SoftwareRevision<=44)
                return true;


            return false;
        }

        /// <summary>
        /// Like the enhanced branch, but under Batcher 4_DO1Status always shows and 5_DO2Status
        /// follows ChannelCDiscreteOutput; without Batcher both discrete output fields hide and the
        /// frequency field shows.
        /// </summary>
        private void EnableorDisablefor1500Filling()
        {
            if (Device.IsFeatureEnabled("Batcher"))
            {
                ShoworHideitem("PresentOutputFrequency", false);
                ShoworHideitem("4_DO1Status", true);
                if (Device.IsFeatureEnabled("ChannelCDiscreteOutput"))
                    ShoworHideitem("5_DO2Status", true);
                    
                  else
                    ShoworHideitem("5_DO2Status", false);
            }
            else
            {
                ShoworHideitem("PresentOutputFrequency", true);
                ShoworHideitem("4_DO1Status", false);
                ShoworHideitem("5_DO2Status", false);

            }
            
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Every value change reapplies the same visibility rules as AfterSubscribe.
            ShowOutputFields();
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Holds the general rules. Enhanced1700_1200_SECFilling and both Analog2000 types are
        /// skipped entirely, so their fields keep whatever visibility was set elsewhere.
        /// </summary>
        public void EnableDisableGroup()
        {
            if (this.Device.Identity.DeviceTypeCode != DeviceUniqueType.Enhanced1700_1200_SECFilling)
            {
                if ((this.Device.Identity.DeviceTypeCode != DeviceUniqueType.Analog2000 && this.Device.Identity.DeviceTypeCode != DeviceUniqueType.Analog2000RH))
                {
                    // Secondary mA shows when the channel B secondary output feature is on or the
                    // device is one of the three listed types.
                    if (this.Device.IsFeatureEnabled("ChannelBSecondaryOutput") || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.CoriolisBaseSeriesBasic
                         || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.CoriolisEnhancedSeriesBasic || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1700)
                    {
                        ShoworHideitem("SecondarymAOutputActual", true);
                    }
                    else
                    {
                        ShoworHideitem("SecondarymAOutputActual", false);
                    }
                    // For these three types below revision 60, the frequency field is forced
                    // visible and the method returns early, so both discrete output fields keep
                    // their previous visibility; for example, Model7821 at revision 59 stops here,
                    // while at revision 60 it continues.
                    if (this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1500_SEC || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Model7821
                        || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.BaseGALRAVIO)
                    {
                        if (this.Device.Identity.SoftwareRevision < 60)
                        {
                            ShoworHideitem("PresentOutputFrequency", true);
                            return;
                        }
                    }
                    // Frequency shows if either channel B or channel C has the frequency feature.
                    if (this.Device.IsFeatureEnabled("ChannelBFrequency") || this.Device.IsFeatureEnabled("ChannelCFrequency"))
                    {
                        ShoworHideitem("PresentOutputFrequency", true);
                    }
                    else
                    {
                        ShoworHideitem("PresentOutputFrequency", false);
                    }

                    if (this.Device.IsFeatureEnabled("ChannelBDiscreteOutput"))
                        ShoworHideitem("4_DO1Status", true);
                    else
                        ShoworHideitem("4_DO1Status", false);
                    if (this.Device.IsFeatureEnabled("ChannelCDiscreteOutput"))
                        ShoworHideitem("5_DO2Status", true);
                    else
                        ShoworHideitem("5_DO2Status", false);
                }
            }
                
        }
        #endregion
    }
}
