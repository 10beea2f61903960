using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Xamarin.Forms;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Base for the FRP wizard pages; it copies the wizard's shared services so each page can reach
    /// the device and context directly.
    /// </summary>
    public class FRPBasePage : ContentView
    {
        /// <summary>
        /// Gets the Field verification wizard view model.
        /// </summary>
        /// <value>The verification wizard view model.</value>
        public FRPWizardViewModel FRPWizardViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        public ClientNDDADevice Device { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets or sets th IProLinkContainer 
        /// </summary>
        /// <value>The container.</value>
        public IProLinkContainer Container { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ProLink.DeviceUI.FRPBasePage"/> class.
        /// </summary>
        /// <param name="fRPWizardViewModel">F R P wizard view model.</param>
        public FRPBasePage(FRPWizardViewModel fRPWizardViewModel)
        {
            // The wizard view model must not be null; its Container, Device and Context are read
            // here, and pages use these copies from their constructors on.
            FRPWizardViewModel = fRPWizardViewModel;
            Container = fRPWizardViewModel.Container;
            Device = fRPWizardViewModel.Device;
            Context = fRPWizardViewModel.Context;
        }

        /// <summary>
        /// Dispose the specified isDisposable.
        /// </summary>
        /// <param name="isDisposable">If set to <c>true</c> is disposable.</param>
        public void Dispose(bool isDisposable)
        {
            // Only Context and Container are cleared; Device and the wizard view model stay
            // referenced.
            if (isDisposable)
            {
                Context = null;
                Container = null;
            }
        }
    }
}
