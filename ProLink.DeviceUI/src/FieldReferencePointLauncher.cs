/*
 * Opens the field reference point wizard as a modal dialog, built from the shared Unity container.
 */
using Unity;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class FieldReferencePointLauncher : IDeviceUseCaseLauncher
    {
        public IDeviceUI UseCaseController { get; set; }

        public IDeviceContext Context { get; set; }

        public DeviceDashboardView MainView { get; set; }

        public IUnityContainer Container { get; set; }

        public void Launch(string name)
        {
            var context = new FRPWizard(Container)
                                {
                                    Context = Context
                                };
            // Initialize runs only after the object initializer has assigned Context, so the
            // wizard can see the device context.
            context.Initialize();
            context.ShowDialog();
        }
    }
}
