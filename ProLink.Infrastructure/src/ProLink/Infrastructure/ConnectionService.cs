/*
 * Keeps the list of connected devices and drives their lifecycle. ConnectDevice and Poll pass a
 * connection string to a new LocalNetwork. SetupDevice or LaunchDeviceFromDataSource then turns
 * the resulting data source into a device: they look up its definition in DeviceRegistry, load the
 * client device type by name, build it through a container, initialize it, add it to DeviceList
 * and publish DeviceConnectedEvent. SetupDevice first compares the user's selection in the
 * connection properties with the identity the device reports, and the user can cancel on a
 * mismatch. Disconnecting removes devices from DeviceList, stops and disconnects them and
 * publishes DeviceDisconnectedEvent, so DeviceList is the state every method shares.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using ProLink.Infrastructure.Events;
using Microsoft.Practices.Composite.Events;
using NLog;
using ProLink.Core;
using InversionOfControl;
using Unity;
using Unity.Lifetime;
using ProLink.Core.Util;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Core.UI;
using ProLink.MessageBox;

namespace ProLink.Infrastructure
{
    /// <summary>
    /// Within this class only SetupDevice and LaunchDeviceFromDataSource add devices, both through
    /// AddConnectedDevice. Every query and disconnect reads DeviceList, which is keyed by device
    /// ID.
    /// </summary>
    public class ConnectionService : IConnectionService
    {
        /// <summary>
        /// Shared container. SetupDevice registers each new device's data source, definition, type
        /// mapping and IDeviceUI here, so these registrations outlast the call and the latest one
        /// wins.
        /// </summary>
        private readonly IUnityContainer _Container;
        /// <summary>
        /// Resolved once in the constructor and handed to every device this class builds.
        /// ConnectDevice also uses it for its warning text.
        /// </summary>
        public IResourceProvider _ResourceProvider;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        private IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Gets the actual list of connected devices. 
        /// </summary>
        public DeviceCollection DeviceList { get; protected set; }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public ConnectionService(IUnityContainer container, IEventAggregator eventAggregator)
        {
            // The aggregator may be null. Each publish below checks for that and skips the event
            // when there is none.
            this.EventAggregator = eventAggregator;
            _Container = container;
            // Resolved eagerly, so IResourceProvider has to be registered in the container before
            // this service is constructed.
            _ResourceProvider = _Container.Resolve<IResourceProvider>();
            // Starts empty and is never replaced, so the collection handed out by GetDevices stays
            // the one this service uses.
            DeviceList = new DeviceCollection();
        }

        /// <summary>
        /// Disconnects the specified device from the network.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        public void DisconnectDevice(string deviceID)
        {
            Guard.StringNotNullOrEmpty(deviceID, "deviceID");

            // Unknown IDs are ignored. The entry is removed from the list before Stop and
            // Disconnect run, so an exception from either still leaves the device out of the list.
            // DeviceDisconnectedEvent then tells the views that the device is gone.
            if (DeviceList.Contains(deviceID))
            {
                IDevice device = DeviceList[deviceID];
                // The device is read before it is removed, so it can still be stopped,
                // disconnected and sent as the event payload.
                ClientNDDADevice newDevice = device as ClientNDDADevice;
                DeviceList.Remove(deviceID);
                newDevice.Stop();
                device.Disconnect();
                if (EventAggregator != null)
                {
                    EventAggregator.GetEvent<DeviceDisconnectedEvent>().Publish(newDevice);
                }
            }
        }

        /// <summary>
        /// Returns a collection of all the devices we are currently connected to and their
        /// respective device IDs.
        /// </summary>
        /// <returns></returns>
        public DeviceCollection GetDevices()
        {
            // Returns the live collection, not a copy. Later connects and disconnects show up in
            // it, and a caller that changes it changes this service's state.
            return DeviceList;
        }

        /// <summary>
        /// Returns the requested connected device object
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public ClientNDDADevice GetDevice(string deviceID)
        {
            // An unknown ID gives null. A known entry is cast directly, so an entry that is not a
            // ClientNDDADevice throws InvalidCastException instead of returning null.
            if (DeviceList.Contains(deviceID))
            {
                return (ClientNDDADevice)DeviceList[deviceID];
            }

            return null;
        }

        /// <summary>
        /// Disconnects from all currently connected devices.
        /// </summary>
        public void DisconnectAllDevices()
        {
            // Always takes index 0, because DisconnectDevice removes that entry before stopping
            // it, so each pass shortens the list by one. A foreach over DeviceList would fail,
            // since the collection changes while it runs.
            while (DeviceList.Count > 0)
            {
                DisconnectDevice(DeviceList[0].DeviceID);
            }
        }

        /// <summary>
        /// Returns true if the connection service is currently connected to a device
        /// with the specified device ID.
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public bool IsDeviceConnected(string deviceID)
        {
            // Same answer as DeviceList.Contains; the method adds no other check.
            if (DeviceList.Contains(deviceID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds the device to the list of connected devices.
        /// </summary>
        /// <param name="clientDevice"></param>
        public void AddConnectedDevice(IDevice clientDevice)
        {
            try
            {
                // Any exception from Add is logged and swallowed. Callers such as SetupDevice then
                // publish DeviceConnectedEvent whether or not the device made it into the list.
                DeviceList.Add(clientDevice);
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }


        /// <summary>
        /// Disconnect from all devices
        /// </summary>
        public void Close()
        {
            // Runs the same loop as DisconnectAllDevices, so closing the service stops,
            // disconnects and announces every device in turn.
            while (DeviceList.Count > 0)
            {
                DisconnectDevice(DeviceList[0].DeviceID);
            }
        }

        /// <summary>
        /// Connects to the device specified by the <paramref name="deviceConnectionString"/>
        /// </summary>
        /// <param name="deviceConnectionString"></param>
        public StatusCode ConnectDevice(string serverUrl, string deviceConnectionString, out IDataSourceConnector deviceConnection)
        {
            StatusCode ret = StatusCode.Bad;
            deviceConnection = null;
            try
            {
                // A new LocalNetwork is made for each call. It has no fields, so nothing carries
                // over between connects, and its status is returned unchanged.
                ret = new LocalNetwork().Connect(deviceConnectionString, out deviceConnection);
            }
            catch (Exception exception)
            {
                // The warning is marshalled to the WPF dispatcher so this works from any thread.
                // Invoke is synchronous, so the log entry below is written only after the
                // dispatched call returns.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    ProlinkMessageBox.Show(_ResourceProvider.GetString("OPCUAServer_WarningMessage"));
                }));

                // serverUrl is used only in this message; the connection itself is made from
                // deviceConnectionString alone.
                log.Error("Failed to connect the server, url = " + serverUrl, exception);
                return StatusCode.Bad;
            }

            return ret;
        }

        /// <summary>
        /// Builds a device for a data source with a private CompactContainer, where SetupDevice
        /// uses the shared Unity container. Unlike SetupDevice, it returns nothing and skips both
        /// the mismatch check and the already-connected check.
        /// </summary>
        public void LaunchDeviceFromDataSource(IDataSourceConnector dataSourceConnector)
        {
            if (dataSourceConnector != null)
            {
                IDevice device = null;
                // The definition is chosen by the identity the data source reports. It names the
                // client device type, the configuration and context types, and both configuration
                // paths.
                DeviceDefinition definition = DeviceRegistry.Configuration.GetDeviceDefinition(dataSourceConnector.DataSource.Identity);

                string clientDevice = definition.ClientDeviceDefinition.Type;
                string configType = definition.ClientDeviceDefinition.DeviceConfigurationType;
                string configPath = definition.ClientDeviceDefinition.DeviceConfigurationPath;
                string contextTypeName = definition.ClientDeviceDefinition.ConfigurationType;
                string configNDDAPath = definition.ClientDeviceDefinition.ConfigurationPath;

                log.Info("Loaded device configuration path: " + configPath);

                Type type = null;
                StatusCode ret = StatusCode.Bad;
                Type configurationType = null;
                Type contextType = null;
                Assembly deviceAssembly = null;

                try
                {
                    // All three loads write the same deviceAssembly variable; only the types are
                    // used afterwards.
                    TypeLoader.Load(clientDevice, out type, out deviceAssembly);
                    TypeLoader.Load(configType, out configurationType, out deviceAssembly);
                    TypeLoader.Load(contextTypeName, out contextType, out deviceAssembly);
                }
                catch (Exception e)
                {
                    log.Error("Error while loading data types ", e);
                    ret = StatusCode.Bad;
                }

                // ClientNDDADevice is mapped to the loaded device type and NDDADeviceConfiguration
                // to the context type. The data source and the NDDA path are supplied as
                // instances, and the NDDA path is registered under its own value as the key.
                CompactContainer container = new CompactContainer();
                container.AddComponent(type.ToString(), typeof(ClientNDDADevice), type);
                container.AddComponentInstance(dataSourceConnector.DataSource.ToString(), typeof(IDataSource), dataSourceConnector.DataSource);
                container.AddComponent(contextType.ToString(), typeof(NDDADeviceConfiguration), contextType);
                container.AddComponentInstance(configNDDAPath, configNDDAPath);

                try
                {
                    device = container.Resolve<ClientNDDADevice>();

                    if (device != null)
                    {
                        ret = StatusCode.Good;
                        ClientNDDADevice newDevice = (ClientNDDADevice)device;
                        // As in SetupDevice, the resource provider and both paths are assigned
                        // before Initialize is called.
                        newDevice.ResourceProvider = _ResourceProvider;
                        newDevice.DeviceConfigurationPath = configPath;
                        newDevice.NDDADeviceConfigurationPath = configNDDAPath;
                        newDevice.Initialize();
                    }
                }
                catch (Exception e)
                {
                    // Here device keeps whatever the resolve returned, so a device whose
                    // Initialize threw still reaches the identity check below. SetupDevice clears
                    // it instead.
                    ret = StatusCode.Bad;
                    log.Error("Error while creating ClientNDDADEvice object", e);
                    DiagnosticInfo info = new DiagnosticInfo();
                    info.StatusCode = ret;
                    info.AdditionalInfo = e.Message;
                }

                // A device without an identity is dropped: it is neither added to DeviceList nor
                // announced.
                if (device == null || device.Identity == null)
                {
                    return;
                }

                ClientNDDADevice newclientdevice = device as ClientNDDADevice;
                // Adding and publishing both sit inside the aggregator and event checks. Without
                // an aggregator the device is built but never enters DeviceList.
                if (EventAggregator != null)
                {
                    var deviceConnectedEvent = EventAggregator.GetEvent<DeviceConnectedEvent>();
                    if (deviceConnectedEvent != null)
                    {
                        this.AddConnectedDevice(newclientdevice);
                        deviceConnectedEvent.Publish(newclientdevice);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the device for a data source, or null when the data source or its identity is
        /// missing, the user cancels on a mismatch, or the build fails. If the DeviceID is already
        /// in DeviceList, the stored device is returned and no new one is built.
        /// </summary>
        public IDevice SetupDevice(IDataSource dataSource)
        {

            // validate the dataSource object and it's contents
            if (dataSource == null)
            {
                return null;
            }

            if (dataSource.Identity == null)
            {
                return null;
            }

            #region DeviceMismatchScenario
            // The mismatch check runs only when CurrentSelectDevice is present, non-null and not
            // 999. Otherwise the reported device is accepted as it is.
            if (dataSource.ConnectionProperties.ContainsKey("CurrentSelectDevice") && dataSource.ConnectionProperties["CurrentSelectDevice"] != null &&
                Convert.ToInt16(dataSource.ConnectionProperties["CurrentSelectDevice"]) != 999)
            {
                bool isMisMatchOccuredBetweenDevices = false;
                // A different type code is always a mismatch; for example, selection 61 with
                // reported code 60. The finer checks below run only when the two codes are equal.
                if (Convert.ToInt16(dataSource.ConnectionProperties["CurrentSelectDevice"]) != (Int32)dataSource.Identity.DeviceTypeCode)
                {
                    isMisMatchOccuredBetweenDevices = true;
                }

                else
                {
                    // For type code 61 with vendor code 31, the selected option board is also
                    // compared with the reported one. A matching board type of 23 clears the flag
                    // without comparing the measurement type; any other matching board also needs
                    // a matching measurement type.
                    if (dataSource.Identity.DeviceTypeCode == 61 && dataSource.Identity.VendorCode == 31)
                    {
                        if (dataSource.ConnectionProperties.ContainsKey("CurrentOptionBoardSelected") && dataSource.ConnectionProperties["CurrentOptionBoardSelected"] != null)
                        {
                            if (Convert.ToInt16(dataSource.ConnectionProperties["CurrentOptionBoardSelected"]) != (Int32)dataSource.Identity.OrionDeviceBoardType)
                            {
                                isMisMatchOccuredBetweenDevices = true;
                            }

                            else if (dataSource.Identity.OrionDeviceBoardType == 23)
                            {
                                isMisMatchOccuredBetweenDevices = false;
                            }

                            else if (dataSource.ConnectionProperties.ContainsKey("CurrentMeasurementTypeSelected") && dataSource.ConnectionProperties["CurrentMeasurementTypeSelected"] != null
                               && Convert.ToInt16(dataSource.ConnectionProperties["CurrentMeasurementTypeSelected"]) != (Int32)dataSource.Identity.OrionDeviceType)
                            {
                                isMisMatchOccuredBetweenDevices = true;
                            }
                        }
                    }

                    if (dataSource.Identity.DeviceTypeCode == 60 &&
                       Convert.ToInt16(dataSource.ConnectionProperties["CurrentSelectDevice"]) == 60)
                    {
                        if (dataSource.ConnectionProperties.ContainsKey("CurrentHardwareRevision") && dataSource.ConnectionProperties["CurrentHardwareRevision"] != null
                            && dataSource.ConnectionProperties.ContainsKey("FieldDeviceVersion") && dataSource.ConnectionProperties["FieldDeviceVersion"] != null)
                        {
                            // The variable names are swapped relative to their keys:
                            // FieldDeviceVersion is compared with CurrentHardwareRevision. A
                            // failed TryParse leaves 0, so two unparsable values count as equal.
                            // FieldDeviceVersion 5 against CurrentHardwareRevision 4 sets the
                            // flag.
                            int currentHardwareRevision = 0;
                            int.TryParse(dataSource.ConnectionProperties["FieldDeviceVersion"].ToString(), out currentHardwareRevision);
                            int deviceType = 0;
                            int.TryParse(dataSource.ConnectionProperties["CurrentHardwareRevision"].ToString(), out deviceType);
                            if (currentHardwareRevision != deviceType)
                            {
                                isMisMatchOccuredBetweenDevices = true;
                            }

                        }

                    }

                }
                // These two labels fill the mismatch message: the first describes what the user
                // selected, the second what actually connected.
                string strCurrentDeviceTypeInConnector = string.Empty;
                string strNewConnectedDeviceTypeInConnector = string.Empty;

                if (isMisMatchOccuredBetweenDevices)
                {
                    // The selected label is a fixed string for vendor 38 with selection 58.
                    // Selection 61 on any other vendor is looked up by option board and
                    // measurement type; every other case is looked up by selected type code.
                    if (dataSource.Identity.VendorCode == 38 && Convert.ToInt16(dataSource.ConnectionProperties["CurrentSelectDevice"]) == 58)
                    {
                        strCurrentDeviceTypeInConnector = "8800D";
                    }
                    else if (Convert.ToInt16(dataSource.ConnectionProperties["CurrentSelectDevice"]) != 61 || dataSource.Identity.VendorCode == 38)
                    {
                        DeviceInformationDefinition currentSelectedDevice = DeviceRegistry.Configuration.GetDeviceInformation(dataSource.ConnectionProperties["CurrentSelectDevice"].ToString());
                        strCurrentDeviceTypeInConnector = DeviceIdentity.stringProvider.GetString(currentSelectedDevice.Label);
                    }
                    else
                    {
                        DeviceInformationDefinition definition = DeviceRegistry.Configuration.GetOrionDeviceInformation("31", "61", dataSource.ConnectionProperties["CurrentOptionBoardSelected"].ToString(), dataSource.ConnectionProperties["CurrentMeasurementTypeSelected"].ToString());
                        strCurrentDeviceTypeInConnector = DeviceIdentity.stringProvider.GetString(definition.Label);
                    }
                    // The connected label follows the same rules, but uses the reported identity
                    // instead of the selected properties.
                    if (dataSource.Identity.DeviceTypeCode != 61 || dataSource.Identity.VendorCode == 38)
                    {
                        if (dataSource.Identity.DeviceTypeCode == 58 && dataSource.Identity.VendorCode == 38)
                        {
                            strNewConnectedDeviceTypeInConnector = "8800D";

                        }
                        else
                        {
                            DeviceInformationDefinition newConnectedDevice = DeviceRegistry.Configuration.GetDeviceInformation(dataSource.Identity.DeviceTypeCode.ToString());
                            strNewConnectedDeviceTypeInConnector = DeviceIdentity.stringProvider.GetString(newConnectedDevice.Label);
                        }

                    }

                    else
                    {
                        DeviceInformationDefinition newConnectedDevice = DeviceRegistry.Configuration.GetOrionDeviceInformation("31", "61", dataSource.Identity.OrionDeviceBoardType.ToString(), dataSource.Identity.OrionDeviceType.ToString());
                        strNewConnectedDeviceTypeInConnector = DeviceIdentity.stringProvider.GetString(newConnectedDevice.Label);
                    }

                    // When CurrentHardwareRevision is present, it overrides the selected label
                    // whichever branch ran above. A value of 4 or less, including an unparsable
                    // value read as 0, picks the 8732E string; 7 picks 8712E_8732E.
                    if (dataSource.ConnectionProperties.ContainsKey("CurrentHardwareRevision") && dataSource.ConnectionProperties["CurrentHardwareRevision"] != null
                        && dataSource.ConnectionProperties["CurrentHardwareRevision"] != null)
                    {
                        int val = 0;
                        int.TryParse(dataSource.ConnectionProperties["CurrentHardwareRevision"].ToString(), out val);
                        if (val <= 4)
                        {
                            strCurrentDeviceTypeInConnector = DeviceIdentity.stringProvider.GetString("8732E");
                        }
                        else if (val >= 5)
                        {
                            strCurrentDeviceTypeInConnector = DeviceIdentity.stringProvider.GetString("8712E_8732E");
                        }
                    }

                    // In the same way, for a connected type code of 60, FieldDeviceVersion
                    // overrides the connected label with the same split between 4 and 5.
                    if (dataSource.Identity.DeviceTypeCode == 60 && dataSource.ConnectionProperties.ContainsKey("FieldDeviceVersion") && dataSource.ConnectionProperties["FieldDeviceVersion"] != null
                        && dataSource.ConnectionProperties["FieldDeviceVersion"] != null)
                    {
                        int val = 0;
                        int.TryParse(dataSource.ConnectionProperties["FieldDeviceVersion"].ToString(), out val);
                        if (val >= 5)
                        {
                            strNewConnectedDeviceTypeInConnector = DeviceIdentity.stringProvider.GetString("8712E_8732E");
                        }
                        else if (val <= 4)
                        {
                            strNewConnectedDeviceTypeInConnector = DeviceIdentity.stringProvider.GetString("8732E");
                        }
                    }

                    // show msg and return if cancel is clicked
                    if (!ProMessageBox.ShowLocalizedMessageBox(string.Format(DeviceIdentity.stringProvider.GetString("GC_DeviceSelectionMisMatch"), strCurrentDeviceTypeInConnector, strNewConnectedDeviceTypeInConnector)))
                    {
                        // On cancel the data source is disconnected before returning, so the
                        // caller gets null with the connection already closed. Accepting keeps the
                        // device that actually connected.
                        dataSource.Disconnect();
                        return null;
                    }
                }
            }
            #endregion

            // check if the device is in the pipeline or not
            if (DeviceList.Contains(dataSource.DeviceID))
            {
                // An already connected device is only reactivated: ActivateDeviceEvent is
                // published and the stored instance returned. The new data source is never
                // registered in the container.
                log.Info("Device " + dataSource.DeviceID + " already connected");
                if (EventAggregator != null)
                {
                    var activateEvent = EventAggregator.GetEvent<ActivateDeviceEvent>();
                    if (activateEvent != null)
                    {
                        ClientNDDADevice device = DeviceList[dataSource.DeviceID] as ClientNDDADevice;

                        if (device != null)
                        {
                            activateEvent.Publish(device);
                        }
                    }

                }
                return DeviceList[dataSource.DeviceID];
            }

            // The shared container is used, so the registrations below persist, and later resolves
            // of these types see the latest ones.
            IUnityContainer container = _Container;

            IDevice device1 = null;
            // Unlike LaunchDeviceFromDataSource, only the device type mapping and the data source
            // and definition instances are registered; no context type is loaded.
            DeviceDefinition definition1 = DeviceRegistry.Configuration.GetDeviceDefinition(dataSource.Identity);

            string _clientDevice = definition1.ClientDeviceDefinition.Type;
            string _configType = definition1.ClientDeviceDefinition.DeviceConfigurationType;
            string _configPath = definition1.ClientDeviceDefinition.DeviceConfigurationPath;
            string _configNDDAPath = definition1.ClientDeviceDefinition.ConfigurationPath;

            log.Info("Loaded device configuration path: " + _configPath);

            Type _type = null;
            StatusCode ret = StatusCode.Bad;
            Type _configurationType = null;
            Assembly _deviceAssembly = null;

            try
            {
                TypeLoader.Load(_clientDevice, out _type, out _deviceAssembly);
                TypeLoader.Load(_configType, out _configurationType, out _deviceAssembly);
            }
            catch (Exception e)
            {
                log.Error("Error while loading data types ", e);
                ret = StatusCode.Bad;
            }

            // Externally controlled: Unity disposes the instance a registration replaces, and the
            // devices connected before this one still use theirs.
            container.RegisterInstance<IDataSource>(dataSource, new ExternallyControlledLifetimeManager());
            container.RegisterInstance<DeviceDefinition>(definition1, new ExternallyControlledLifetimeManager());

            // The mapping is re-registered on every call, so the resolve below builds the type
            // loaded for this device.
            container.RegisterType(typeof(ClientNDDADevice), _type, new ExternallyControlledLifetimeManager());

            try
            {
                device1 = container.Resolve<ClientNDDADevice>();

                if (device1 != null)
                {
                    ret = StatusCode.Good;
                    ClientNDDADevice newDevice = (ClientNDDADevice)device1;
                    newDevice.ResourceProvider = _ResourceProvider;
                    newDevice.DeviceConfigurationPath = _configPath;
                    newDevice.NDDADeviceConfigurationPath = _configNDDAPath;
                    newDevice.Initialize();
                    // The device is also registered in the shared container as IDeviceUI, named by
                    // its DeviceID, so it can be resolved by that ID later.
                    container.RegisterInstance<IDeviceUI>(newDevice.DeviceID, newDevice as IDeviceUI);
                }
            }
            catch (Exception e)
            {
                // Cleared on any failure, including one thrown by Initialize, so a device that
                // failed to initialize is neither returned nor added. Initialize runs before the
                // IDeviceUI registration, so a failing device leaves no UI registration behind.
                device1 = null;
                ret = StatusCode.Bad;
                log.Error("Error while creating ClientNDDADEvice object", e);
                DiagnosticInfo info = new DiagnosticInfo();
                info.StatusCode = ret;
                info.AdditionalInfo = e.Message;
            }

            // A device without an identity is returned to the caller, but it is not added to
            // DeviceList or announced.
            if (device1 == null || device1.Identity == null)
            {
                return device1;
            }

            ClientNDDADevice newclientdevice = device1 as ClientNDDADevice;
            // As in LaunchDeviceFromDataSource, a missing aggregator or event leaves the device
            // out of DeviceList, even though it is still returned.
            if (EventAggregator != null)
            {
                var deviceConnectedEvent = EventAggregator.GetEvent<DeviceConnectedEvent>();
                if (deviceConnectedEvent != null)
                {
                    this.AddConnectedDevice(newclientdevice);
                    deviceConnectedEvent.Publish(newclientdevice);
                }
            }

            return device1;
        }



        /// <summary>
        /// Starts a search through a new LocalNetwork and hands back its finder. The search runs on
        /// a background thread, so the finder comes back before any result. Unlike ConnectDevice,
        /// exceptions here are not caught and reach the caller.
        /// </summary>
        public StatusCode Poll(string serverUrl, string deviceConnectionString, out IDeviceFinder finder)
        {
            StatusCode ret = StatusCode.Bad;
            finder = null;
            new LocalNetwork().Poll(deviceConnectionString, out finder);
            return ret;
        }
    }
}
