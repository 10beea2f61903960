/*
 * Registers ProLink.Controls.DeviceUI as the IDeviceUI implementation in the Unity container when
 * Initialize runs. Construction subscribes to DeviceConnectedEvent, and each notification is
 * delivered on the UI thread to a handler that only logs.
 */
using System;
using NLog;
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Infrastructure.Events;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Presentation.Events;
using Unity;


namespace ProLink.DeviceUI
{
    public class DeviceUIModule : IModule
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IUnityContainer _container;
        private readonly Logger log = LogManager.GetCurrentClassLogger();


        public DeviceUIModule(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _container = unityContainer;

            // The subscription is made before Initialize runs. Passing true keeps a strong
            // reference, so the event keeps this module alive.
            var deviceConnected = _eventAggregator.GetEvent<DeviceConnectedEvent>();
            if (deviceConnected != null)
                deviceConnected.Subscribe(DeviceConnected, ThreadOption.UIThread, true);
        }

        public void Initialize()
        {
            // No lifetime manager is given, so each resolve of IDeviceUI returns a new instance.
            _container.RegisterType<IDeviceUI, ProLink.Controls.DeviceUI>();
        }

        public void DeviceConnected(ClientNDDADevice device)
        {
            log.Info("DeviceUIModule.cs :: DeviceUIModule : DeviceConnected()");
        }
    }
}
