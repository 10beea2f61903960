using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using Xunit;

namespace ProLink.Tests.Connection
{
    /// <summary>
    /// ConfigFiles/Repositories/GuidedConfiguration.xml loaded as the guided wiring screens load it: each converter is
    /// in the converter map under its value (what a drop is matched by), each model's terminal picture exists, and
    /// the two port images stand first serial, then USB.
    /// </summary>
    public class GuidedConfigurationTests
    {
        [Fact]
        public void GuidedConfiguration_ConvertersModelsAndPortsReferToEntriesThatExist()
        {
            var configuration = new Configuration();
            Assert.True(configuration.Load(ProLinkPath.GetAbsoultePath("Repositories/GuidedConfiguration.xml")));

            var converterMap = configuration.GetSection("converterMapSection").Children.Cast<ConverterDefinition>().ToList();
            foreach (ConverterDefinition converter in configuration.GetSection("converterSection").Children.Cast<ConverterDefinition>())
            {
                Assert.Contains(converterMap, entry => entry.Name == converter.Value && entry.Children.Count > 0);
            }

            var categories = configuration.GetSection("deviceInformationSection").Children.Cast<DeviceCategoryDefinition>().ToList();
            Assert.Equal(new[] { "SimulatedTransmitter", "ModbusMeter250" }, categories.Select(category => category.Name));
            Section terminalImages = configuration.GetSection("deviceTerminalImageSection");
            foreach (DeviceModelDefinition model in categories.SelectMany(category => category.Children.Cast<DeviceModelDefinition>()))
            {
                var image = Assert.IsType<DeviceTerminalImageDefinition>(terminalImages.GetElement(model.ImageReference));
                var tab = Assert.IsType<DeviceTerminalImageTabDefinition>(Assert.Single(image.Children));
                Assert.Contains(tab.Children.Cast<HotSpotDefinition>(), hotSpot => hotSpot.Name == tab.DefaultTerminal);
            }

            Assert.Equal(new[] { "SerialPort", "USB" }, configuration.GetSection("portSection").Children.Cast<PortDefinition>().Select(port => port.Name));
        }
    }
}
