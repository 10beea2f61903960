/*
 * Launcher contract that holds a device context, a device UI controller, the dashboard view and a
 * Unity container, all settable, and starts a use case by name.
 */
using System;

using ProLink.Core.UI;
using Unity;
using Microsoft.Practices.Composite.Events;


namespace ProLink.Controls
{
    public interface IDeviceUseCaseLauncher
    {
        IDeviceUI UseCaseController { get; set; }
        IDeviceContext Context { get; set; }

        DeviceDashboardView MainView { get; set; }

        IUnityContainer Container { get; set; }

        void Launch(String name);
    }

}
