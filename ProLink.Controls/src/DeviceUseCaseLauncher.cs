/*
 * Routes launch requests either to a new tab window or to a widget loaded into the main dashboard
 * view. Context, Container and MainView must be set before the launch methods are called.
 */
#region Using directives

using ProLink.Core;
using ProLink.Core.UI;
using Unity;

#endregion

namespace ProLink.Controls
{
    public class DeviceUseCaseLauncher : IDeviceUseCaseLauncher
    {
        #region Public Properties

        public IDeviceUI UseCaseController { get; set; }
        public IDeviceContext Context { get; set; }
        public DeviceDashboardView MainView { get; set; }
        public IUnityContainer Container { get; set; }
        #endregion

        #region IDeviceUseCaseLauncher Members

        public void LaunchTabWidget(LaunchTabWidgetDefinition launchWidgetDefinition)
        {
            // Each call opens a separate window that shares this launcher's Context and Container;
            // the window is not kept, so repeated calls open more windows.
            new ProLinkDeviceTabWindow
                {
                    Context = Context,
                    Container = Container,
                    LauncherDefinition = launchWidgetDefinition
                }.Show();
        }

        public void LaunchWidget(string widgetName, string target)
        {
            var device = Context.Device;
            var definition = device.DeviceConfiguration.GetWidgetDefinition(widgetName);
            // A widget name the device configuration does not know yields null, and the request is
            // dropped without loading anything.
            if (definition == null)
            {
                return;
            }
            MainView.LoadWidget(target, widgetName, definition);
        }
        public void Launch(string name)
        {
        }

        #endregion
    }

}
