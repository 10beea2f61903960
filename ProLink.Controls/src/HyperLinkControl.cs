/*
 * Shows a localized hyperlink whose target comes from a ProLinkHyperLinkDefinition. Initialize
 * must run first, because it caches that definition and sets the text, target URI and margin. When
 * the link is clicked, a non-local link opens its URL as an external process. A local link
 * launches application use cases: four fixed names go to helper methods, and each helper opens one
 * use case for every device feature flag that is enabled. Any other local name is launched as a
 * use case named by NavigateUrl.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using NLog;
using ProLink.Core;



namespace ProLink.Controls
{
    public partial class HyperLinkControl
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Stays null when Definition is not a ProLinkHyperLinkDefinition, and every handler below
        /// then does nothing.
        /// </summary>
        private ProLinkHyperLinkDefinition hyperlinkDef = null;
        
        public HyperLinkControl()
            : base()
        {
            this.InitializeComponent();
        }

        public override void Initialize()
        {
            base.Initialize();
           
            this.hyperlinkDef = this.Definition as ProLinkHyperLinkDefinition;
          
            if (this.hyperlinkDef != null)
            {

                this.HyperLinkText.Text = this.DeviceWidget.ResourceProvider.GetString(this.hyperlinkDef.Label);               

                // A Hyperlink raises RequestNavigate only when NavigateUri is set. For local links
                // this value is never opened, because the handler dispatches by Name instead.
                if (this.hyperlinkDef.IsLocal)
                {
                    this.HyperLink.NavigateUri = new System.Uri("https://dummy@abc.com");
                }
                else
                {
                    this.HyperLink.NavigateUri = new System.Uri(this.hyperlinkDef.NavigateUrl);
                }
                string[] labelMargin = this.Definition.Margin.Split(',');
                this.Margin = new Thickness(Convert.ToDouble(labelMargin[0]), Convert.ToDouble(labelMargin[1]), Convert.ToDouble(labelMargin[2]), Convert.ToDouble(labelMargin[3]));
            }
        }

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            // Re-reads the label from the resource provider so the text follows the new culture.
            // It uses Definition.Label, not the cached hyperlinkDef.
            this.HyperLinkText.Text = this.DeviceWidget.ResourceProvider.GetString(this.Definition.Label);
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Any exception from launching is logged rather than passed on, so a failed launch leaves
        /// the UI running.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                if (this.hyperlinkDef != null)
                {
                    if (this.hyperlinkDef.IsLocal)
                    {
                        // Each of these four cases returns at once. The generic use-case launch
                        // below therefore never runs for these names, even when their helper
                        // launches nothing.
                        switch (this.hyperlinkDef.Name)
                        {
                            case "milliamp":
                                LaunchMilliAmp();
                                return;
                            case "frequency":
                                LaunchFrequency();
                                return;
                            case "discrete":
                                LaunchDO();
                                return;
                            case "fix":
                                LaunchMaFix();
                                return;
                        }

                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase(this.hyperlinkDef.NavigateUrl);
                      
                    }
                    else
                    {
                        // Opens the URI string with the shell, which normally starts the default
                        // handler, such as a browser.
                        System.Diagnostics.Process.Start(this.HyperLink.NavigateUri.ToString());
                    }
                }
            }
            catch (Exception exception)
            {
                this.log.Error("Failed to launch window associated with opeartion in HyperLinkControl class", exception);
            }
        }
        /// <summary>
        /// Launches anything only if Name also equals the localized "InfoText32" string. The three
        /// channel checks are independent, so a single click can open up to three configuration use
        /// cases.
        /// </summary>
        public void LaunchMilliAmp()
        {
            if (this.hyperlinkDef != null)
            {
                if (this.hyperlinkDef.Name.Equals(this.DeviceWidget.ResourceProvider.GetString("InfoText32")))
                {
                    if (Context.Device.IsFeatureEnabled("IsChannelAPrimarymAOutput"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("AnalogOutputPrimaryConfigurationPropertyGridWidget");
                    }
                    if(Context.Device.IsFeatureEnabled("IsChannelBSecondaryOutput"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("AnalogOutputSecondaryConfigurationPropertyGridWidget");

                    }
                    if(Context.Device.IsFeatureEnabled("IsChannelCTertiaryOutput"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("AnalogTertiaryMAOutputConfigurationPropertyGridWidget");

                    }
                }
            }
        }
        /// <summary>
        /// Guarded by the localized "InfoText33" string. Both frequency use cases open when both
        /// features are enabled.
        /// </summary>
        public void LaunchFrequency()
        {
            if (this.hyperlinkDef != null)
            {
                if (this.hyperlinkDef.Name.Equals(this.DeviceWidget.ResourceProvider.GetString("InfoText33")))
                {
                    if (Context.Device.IsFeatureEnabled("IsChannelCFrequency"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("FOConfigurationPropertyGridWidget");
                    }
                    if (Context.Device.IsFeatureEnabled("FrequencyOutputSingleModeFeature"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("SecondaryFOConfigurationPropertyGridWidget");
                    }
                }
            }
            
        }
        /// <summary>
        /// Guarded by the localized "InfoText41" string. The six feature checks run in order and
        /// are independent, so up to six fix-output use cases can open from one click.
        /// </summary>
        public void LaunchMaFix()
        {
            if (this.hyperlinkDef != null)
            {
                if (this.hyperlinkDef.Name.Equals(this.DeviceWidget.ResourceProvider.GetString("InfoText41")))
                {
                    if (Context.Device.IsFeatureEnabled("IsChannelAPrimarymAOutput"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("FixMilliamp1Widget");
                    }
                    if (Context.Device.IsFeatureEnabled("IsChannelBSecondaryOutput"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("FixMilliamp2Widget");

                    }
                    if (Context.Device.IsFeatureEnabled("IsChannelCTertiaryOutput"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("FixMilliamp3Widget");

                    }
                    if (Context.Device.IsFeatureEnabled("IsDiscreteOutputAssigned"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("FixDiscreteOutputWidget");
                    }
                    if (Context.Device.IsFeatureEnabled("IsChannelCFrequency"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("FixFrequencyOutputWidget");
                    }
                    if (Context.Device.IsFeatureEnabled("FrequencyOutputSingleModeFeature"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("SecondaryFixFrequencyOutputWidget");
                    }
                }
            }
        }
        /// <summary>
        /// Guarded by the localized "InfoText34" string. It opens the discrete-output configuration
        /// only when a discrete output is assigned.
        /// </summary>
        public void LaunchDO()
        {
            if (this.hyperlinkDef != null)
            {
                if (this.hyperlinkDef.Name.Equals(this.DeviceWidget.ResourceProvider.GetString("InfoText34")))
                {
                    if (Context.Device.IsFeatureEnabled("IsDiscreteOutputAssigned"))
                    {
                        this.DeviceWidget.Context.UseCaseController.LaunchUseCase("DiscreteOutputConfigurationPropertyGridWidget");
                    }
                }
            }
        }
    }
}
