using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using Xunit;

namespace ProLink.Tests.Controls
{
    /// <summary>
    /// A widget's menu (WidgetMenuControl) is the navigationSection group its contextMenu names; the simulated
    /// transmitter's process variable widget names one whose entries are use cases DeviceUI.LaunchUseCase runs.
    /// </summary>
    public class WidgetContextMenuTests
    {
        [Fact]
        public void ProcessVariableWidget_ContextMenuIsAGroupOfTheNavigationSection()
        {
            var configuration = new DeviceConfiguration();
            Assert.True(configuration.Load("Simulation/SimulatedTransmitterScreens.xml"));

            WidgetDefinition widget = configuration.GetWidgetDefinition("ProcessVariableWidget");
            var menu = configuration.GetSection("navigationSection").GetElement(widget.ContextMenu) as MenuGroupDefinition;

            Assert.NotNull(menu);
            Assert.Equal(new[] { "AnalogGaugeOperation", "DigitalGaugeOperation" },
                menu.Children.OfType<MenuItemDefinition>().Select(m => m.Action).ToArray());
        }
    }
}
