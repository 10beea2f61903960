using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.StringProvider;
using ProLink.Tests.Infrastructure;
using Unity;
using Xunit;

namespace ProLink.Tests
{
    /// <summary>
    /// A simulated device connected as the simulation screen connects it (DeviceRegistry's galravio.simulation
    /// channel, ChannelFactory's connector) and built as ConnectionService.SetupDevice builds it from its
    /// ClientDevice definition, here as ClientNDDADevice: the device families' DeviceUI classes need WPF.
    /// </summary>
    internal static class SimulatedDevices
    {
        /// <param name="properties">The connection properties, as the simulation screen sets them.</param>
        /// <param name="clientType">The ClientDevice type the registry must name, or null.</param>
        internal static ClientNDDADevice Connect(string properties, string clientType = null)
        {
            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture("en-US");
            DeviceIdentity.stringProvider = resourceProvider;

            NamedProperties namedProperties = NamedProperties.Split(properties);
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(namedProperties);
            Assert.True(StatusCode.IsGood(connector.Initialize(namedProperties)));
            connector.ConnectionBackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true };
            Assert.True(StatusCode.IsGood(connector.Connect()));

            // The ClientDevice definition gives the configuration paths.
            ClientDeviceDefinition client = DeviceRegistry.Configuration.GetDeviceDefinition(connector.DataSource.Identity).ClientDeviceDefinition;
            if (clientType != null)
            {
                Assert.Equal(clientType, client.Type);
            }
            // Named as GALRAVIODevice names itself: the label of its deviceInformation entry.
            DeviceInformationDefinition information = DeviceRegistry.Configuration.GetDeviceInformation(
                connector.DataSource.Identity.VendorCode.ToString(), connector.DataSource.Identity.DeviceTypeCode.ToString());
            var device = new NamedDevice(connector.DataSource, information?.Label)
            {
                ResourceProvider = resourceProvider,
                DeviceConfigurationPath = client.DeviceConfigurationPath,
                NDDADeviceConfigurationPath = client.ConfigurationPath,
            };
            // DeviceUI.InitializeContext's context, without the UI parts: the licence service is the start's.
            device.Context = new DeviceContext { Device = device, ResourceProvider = resourceProvider,
                LicenseService = StartRegistrations.Create().Resolve<ILicenseService>() };
            device.Initialize();
            return device;
        }

        /// <summary>The device's value of an item, read as the widgets read it.</summary>
        internal static object Read(ClientNDDADevice device, string name)
        {
            object value;
            Assert.True(StatusCode.IsGood(device.Read(name, out value)));
            return value;
        }

        /// <summary>Each data control of a screen's XAML (its path from the repository's root): its kind and the item its ControlName joins it to.</summary>
        internal static List<(string Kind, string Item)> ScreenControls(string xaml)
        {
            return XDocument.Load(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", xaml)).Descendants()
                .Where(e => new[] { "TextControl", "SelectControl", "LabelControl" }.Contains(e.Name.LocalName))
                .Select(e => (e.Name.LocalName, (string)e.Attribute("ControlName"))).ToList();
        }

        private static string ThisFile([CallerFilePath] string thisFile = "") => thisFile;

        private sealed class NamedDevice : ClientNDDADevice
        {
            internal NamedDevice(IDataSource dataSource, string name) : base(dataSource)
            {
                _DeviceName = name;
            }
        }
    }
}
