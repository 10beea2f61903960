using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Tests.Connection;
using ProLink.Tests.HART;
using Unity;
using Xunit;

namespace ProLink.Tests.PelvatoDevice
{
    /// <summary>
    /// The Pelvato 8712ES on a real HART connection: the HART stand-in reporting vendor 38 and device type 87,
    /// connected through the screens' connect path (DeviceKindTests'). IsHart answers from the connection, so the
    /// device menu's HART-only entries show.
    /// </summary>
    [Collection("SimulationScreen")]
    public class PelvatoHartTests
    {
        [Fact]
        public void OnAHartConnection_IsHart_AndTheHartOnlyEntriesShow()
        {
            using var meter = new HartStandIn(2, "--vendor 38 --device-type 87");
            using var ui = new UIThread();
            IUnityContainer container = LocalConnectionService.Register(out LocalConnectionService service);
            NamedProperties properties = meter.ConnectionProperties("2");
            properties["ADDRESS"] = "2";
            IDataSource source = DeviceKindTests.ConnectAndSetUp(ui, container, properties).DataSource;
            try
            {
                ClientNDDADevice device = DeviceKindTests.Device(container, source, "Pelvato8712ES", "Pelvato.Device.PelvatoDevice, Pelvato.Device");
                Assert.True(device.IsFeatureEnabled("IsHart"));
                Assert.False(device.IsFeatureEnabled("IsModbus"));

                // The menu entries the program shows only on HART (ProcessMenu drops an entry whose includeIf does not match).
                var menu = (MenuGroupDefinition)device.DeviceConfiguration.GetSection("navigationSection").GetElement("DeviceMenuGroup");
                var hartOnly = menu.Children.OfType<MenuDefinition>().SelectMany(m => m.Children.OfType<MenuItemDefinition>())
                    .Where(entry => entry.IncludeIf == "IsHart").Select(entry => entry.Name).ToList();
                Assert.Contains("HartMessageWidget", hartOnly);
                Assert.Contains("HartProtocolWidget", hartOnly);
                Assert.True(device.IsFeatureSetMatch("IsHart"));
                Assert.False(device.IsFeatureSetMatch("IsModbus"));
            }
            finally
            {
                source.Disconnect();
            }
        }
    }
}
