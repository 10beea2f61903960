using System;
using ProLink.Core.Client;
using Microsoft.Practices.Composite.Presentation.Events;
using ProLink.Core;

namespace ProLink.Infrastructure.Events
{
    /// <summary>
    /// Bundles the device, use case name and action type passed with LaunchUseCaseEvent.
    /// </summary>
    public class UseCaseInfo
    {
        /// <summary>
        /// Data is not set here, so it stays null until a caller assigns it after construction.
        /// </summary>
        public UseCaseInfo(string useCaseName, ClientNDDADevice device, string actionType)
        {
            Device = device;
            Name = useCaseName;
            ActionType = actionType;
        }

        public ClientNDDADevice Device { get; set; }
        public string Name { get; set; }
        public Object Data { get; set; }
        public string ActionType { get; set; }
    }

    /// <summary>
    /// Publishes the device once connected; ActivateDeviceEvent carries the same type, so
    /// subscribers must choose the right event.
    /// </summary>
    public class DeviceConnectedEvent : CompositePresentationEvent<ClientNDDADevice>
    {
    }

    public class ActivateDeviceEvent : CompositePresentationEvent<ClientNDDADevice>
    {
    }

    /// <summary>
    /// Publishes the device that ConnectionService.DisconnectDevice has just stopped, disconnected and
    /// taken off its list.
    /// </summary>
    public class DeviceDisconnectedEvent : CompositePresentationEvent<ClientNDDADevice>
    {
    }

    /// <summary>
    /// Publishes the loading indicator value a device's UI sets (DeviceUI.PublishLoadingindicator).
    /// </summary>
    public class LoadingPopUpVisibility : CompositePresentationEvent<int>
    {
    }

    /// <summary>
    /// Event to indicate the start of a UseCase
    /// </summary>
    public class LaunchUseCaseEvent : CompositePresentationEvent<UseCaseInfo>
    {
    }
    
    /// <summary>
    /// Event to launch a specific Alert View
    /// </summary>
    public class AlertViewEvent : CompositePresentationEvent<AlertViewType>
    {
    }

    /// <summary>
    /// How the alert view is shown: the "Overview" menu item asks for the popup, "DetailedView" for the
    /// docked view.
    /// </summary>
    public enum AlertViewType
    {
        Popup,
        Docked
    }

    /// <summary>
    /// Publish selected DeviceCollection
    /// </summary>
    public class DevicesSelectedEvent : CompositePresentationEvent<DeviceCollection>
    {
    }

    /// <summary>
    /// Publish Maintenace Option (Direct/Offline)
    /// </summary>
    public class PerformOperationEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Publish Maintenance Connection
    /// </summary>
    public class ConnectionEvent : CompositePresentationEvent<ConnectionOption>
    {
    }

    /// <summary>
    /// The maintenance connection: direct to the device or offline (see PerformOperationEvent).
    /// </summary>
    public enum ConnectionOption
    {
        Direct,
        Offline
    }
}
