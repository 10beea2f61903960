/*
 * On subscription setup, hides a download progress bar and its status item, then enables the
 * buttons of a separate wizard widget. After every read it enables those buttons again. The wizard
 * is found by name through the device context. Each step does nothing when that widget or the
 * expected control type is absent.
 */
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.UI;
namespace ProLink.DeviceUI
{
    public class GetDeviceDataMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Constructor of GetDeviceDataMediator
        /// </summary>
        /// <param name="name">Name of the mediator</param>
        /// <param name="dataConfiguration">Device widget</param>
        public GetDeviceDataMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// This method is used to Initialize  Subscription of GetDeviceDataMediator
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // The bar is hidden only when the control really is a ProLinkProgressBar; any other
            // control under this name keeps its visibility.
            IProLinkControl DownloadDeviceDataBar = this._DeviceWidget.GetControl("DownloadConfigurationProgressBar");
            if (DownloadDeviceDataBar != null)
            {
                ProLinkProgressBar DeviceDataDownloadProgressBar = DownloadDeviceDataBar as ProLinkProgressBar;
                if (DeviceDataDownloadProgressBar != null)
                {
                    DeviceDataDownloadProgressBar.Visible = false;
                }
            }
            this._DeviceWidget.HideItem("ProgressBarStatus");

            // Buttons are enabled once the progress indicators are hidden, so the screen starts in
            // its idle state.
            this.SetButtonState(true);
        }

        /// <summary>
        /// Passes three flags to the wizard. True selects one of two enabled patterns depending on
        /// the IsOldDevice feature, and false clears all three. For example, an old device gets
        /// true, false, true and any other device gets true, true, false.
        /// </summary>
        public void SetButtonState(bool value)
        {
            IDeviceWidget wizardWidget = this.Device.Context.GetWidget("MeterVerificationBaselineWizard") as IDeviceWidget;
            if (wizardWidget != null)
            {
                WizardWidget wizard = wizardWidget.Widget as WizardWidget;
                if (wizard != null)
                {
                    if (value)
                    {
                        if (this.Device.IsFeatureEnabled("IsOldDevice"))
                        {
                            wizard.SetButtonState(true, false, true);
                        }
                        else
                        {
                            wizard.SetButtonState(true, true, false);
                        }
                    }
                    else
                    {
                        wizard.SetButtonState(false, false, false);
                    }
                }
            }
        }
        /// <summary>
        /// Re-enables the wizard buttons after every completed read, once the base read handling
        /// has run.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            this.SetButtonState(true);
        }
    }
}
