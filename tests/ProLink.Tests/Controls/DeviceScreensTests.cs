/*
 * One test loads the simulated transmitter's screen configuration through DeviceConfiguration and
 * parses DeviceControls.xaml from the source tree as plain XML. It gathers the widget names the
 * device menu's items launch, leaving out separators, together with the online and offline startup
 * widget sets. Each name is resolved through GetWidgetDefinition, and the widget's TypeOf must be
 * among the DataTemplate keys.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using Xunit;

namespace ProLink.Tests.Controls
{
    /// <summary>
    /// The simulated transmitter's screens (ConfigFiles/Simulation/SimulatedTransmitterScreens.xml) as the device
    /// configuration loads them: each device tab menu entry and startup widget names a widget, and each widget's
    /// typeof is a control template of the dictionary the start merges (ProLink.Controls' DeviceControls.xaml).
    /// </summary>
    public class DeviceScreensTests
    {
        /// <summary>
        /// CallerFilePath fills in this source file's compile-time path, and three levels up from
        /// tests/ProLink.Tests/Controls is the repository root. This only works while the sources
        /// stay where they were compiled.
        /// </summary>
        private static string RepositoryPath([CallerFilePath] string thisFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", ".."));
        }

        [Fact]
        public void MenuAndStartupWidgets_NameWidgetsTheStartCanBuild()
        {
            var configuration = new DeviceConfiguration();
            Assert.True(configuration.Load("Simulation/SimulatedTransmitterScreens.xml"));

            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Only DataTemplate elements directly under the root are collected, keyed by their
            // x:Key. Templates nested deeper or merged from other dictionaries do not count.
            var templateKeys = XDocument.Load(Path.Combine(RepositoryPath(), "ProLink.Controls", "src", "Themes", "DeviceControls.xaml"))
                .Root.Elements().Where(e => e.Name.LocalName == "DataTemplate").Select(e => (string)e.Attribute(x + "Key")).ToList();

            var menu = (MenuGroupDefinition)configuration.GetSection("navigationSection").GetElement("DeviceMenuGroup");
            var actions = menu.Children.OfType<MenuItemDefinition>().Where(m => !(m is MenuSeparatorDefinition)).Select(m => m.Action).ToList();
            Assert.Contains("LogSessionWidget", actions);
            Assert.Contains("UploadDownloadWidget", actions);

            Section startup = configuration.GetSection("deviceInformationSection");
            var startupWidgets = new[] { "OnlineStartupWidgets", "OfflineStartupWidgets" }
                .SelectMany(set => ((WidgetSetDefinition)startup.GetElement(set)).Children.OfType<LaunchWidgetDefinition>().Select(w => w.Name));

            // The Print action is left out of the lookup; every other action and every startup
            // widget must resolve to a widget.
            foreach (string widgetName in actions.Where(a => a != "Print").Concat(startupWidgets))
            {
                WidgetDefinition widget = configuration.GetWidgetDefinition(widgetName);
                Assert.True(widget != null, widgetName + " is not in widgetSection");
                Assert.Contains(widget.TypeOf, templateKeys);
            }
        }
    }
}
