using System;
using System.Linq;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// The simulated transmitter's jobs of ProLink.DeviceUI (ConfigFiles/Simulation/SimulatedTransmitterJobs.xml) in
    /// its device configuration, loaded from the path its registry entry gives, as ClientNDDADevice loads it: each
    /// device tab menu entry names a widget, and each mediator and operation a widget names is a class DeviceWidget
    /// can create. Types are only loaded: WPF classes can't be created here.
    /// </summary>
    public class SimulatedTransmitterJobsTests
    {
        private static void AssertLoads(string typeName, Type kind)
        {
            Type type = TypeLoader.LoadType(typeName);
            Assert.True(type != null && kind.IsAssignableFrom(type), typeName + " is not a " + kind.Name);
        }

        [Fact]
        public void Menu_EachJobOpensAWidgetWhoseMediatorsAndOperationsLoad()
        {
            ClientDeviceDefinition client = DeviceRegistry.Configuration.GetDeviceDefinition("SimulatedTransmitter").ClientDeviceDefinition;
            var configuration = new DeviceConfiguration();
            Assert.True(configuration.Load(client.DeviceConfigurationPath));

            var menu = (MenuGroupDefinition)configuration.GetSection("navigationSection").GetElement("DeviceMenuGroup");
            var actions = menu.Children.OfType<MenuItemDefinition>().Where(m => !(m is MenuSeparatorDefinition)).Select(m => m.Action).ToList();
            var jobs = new[] { "ZeroCalibrationPropertyGridWidget", "ZeroCheckVerificationPropertyGridWidget", "MeterVerificationWidget",
                "TotalizerControlWidget", "FixMilliamp1Widget", "DensityCalibrationPropertyGridWidget" };
            Assert.All(jobs, job => Assert.Contains(job, actions));

            int mediators = 0, operations = 0;
            foreach (string action in actions.Where(a => a != "Print"))
            {
                WidgetDefinition widget = configuration.GetWidgetDefinition(action);
                Assert.True(widget != null, action + " is not in widgetSection");
                foreach (WidgetMediatorDefinition mediator in widget.Children.OfType<WidgetMediatorsDefinition>().SelectMany(m => m.Children.OfType<WidgetMediatorDefinition>()))
                {
                    AssertLoads(mediator.Type, typeof(IWidgetMediator));
                    mediators++;
                }
                foreach (OperationDefinition operation in widget.Children.OfType<OperationsDefinition>().SelectMany(o => o.Children.OfType<OperationDefinition>()))
                {
                    AssertLoads(operation.Type, typeof(IOperation));
                    operations++;
                }
            }
            Assert.Equal(4, mediators);
            Assert.Equal(12, operations);

            // The meter verification widget's operation launches this use case (DeviceUI.LaunchLauncher).
            AssertLoads(((ElementDefinition)configuration.GetSection("typeSection").GetElement("MeterVerificationLauncher")).Type, typeof(IDeviceUseCaseLauncher));
        }
    }
}
