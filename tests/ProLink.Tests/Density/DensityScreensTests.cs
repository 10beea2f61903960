using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using Xunit;

namespace ProLink.Tests.Density
{
    /// <summary>
    /// The density meters' screens (ConfigFiles/Density/DensityMenus.xml) as their device configuration loads them:
    /// each device tab menu entry names a widget the start can build (its typeof a DataTemplate of ProLink.Controls'
    /// DeviceControls.xaml), each wizard's pages are widgets, and each mediator and operation a widget names is a
    /// ProLink.Density class that DeviceWidget can create.
    /// </summary>
    public class DensityScreensTests
    {
        private static string RepositoryPath([CallerFilePath] string thisFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", ".."));
        }

        [Fact]
        public void Menu_NamesEachJobsWidgetsMediatorsAndOperations()
        {
            var configuration = new DeviceConfiguration();
            Assert.True(configuration.Load("Density/DensityMeterDevice.xml"));

            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var templateKeys = XDocument.Load(Path.Combine(RepositoryPath(), "013_ProLinkControls", "src", "Themes", "DeviceControls.xaml"))
                .Root.Elements().Where(e => e.Name.LocalName == "DataTemplate").Select(e => (string)e.Attribute(x + "Key")).ToList();

            var menu = (MenuGroupDefinition)configuration.GetSection("navigationSection").GetElement("DeviceMenuGroup");
            var widgets = menu.Children.OfType<MenuItemDefinition>().Select(m => configuration.GetWidgetDefinition(m.Action)).ToList();
            Assert.Equal(12, widgets.Count);
            // A wizard's pages are widgets of the same configuration.
            widgets.AddRange(widgets.OfType<WizardWidgetDefinition>().ToList()
                .SelectMany(w => ((WidgetSetDefinition)w.GetElement("Startup")).Children.OfType<LaunchWidgetDefinition>())
                .Select(page => configuration.GetWidgetDefinition(page.Name)));

            int mediators = 0, operations = 0;
            foreach (WidgetDefinition widget in widgets)
            {
                Assert.NotNull(widget);
                Assert.Contains(widget.TypeOf, templateKeys);
                foreach (WidgetMediatorDefinition mediator in widget.Children.OfType<WidgetMediatorsDefinition>().SelectMany(m => m.Children.OfType<WidgetMediatorDefinition>()))
                {
                    Type type = TypeLoader.LoadType(mediator.Type);
                    Assert.True(type != null && typeof(IWidgetMediator).IsAssignableFrom(type), mediator.Type);
                    mediators++;
                }
                foreach (OperationDefinition operation in widget.Children.OfType<OperationsDefinition>().SelectMany(o => o.Children.OfType<OperationDefinition>()))
                {
                    Type type = TypeLoader.LoadType(operation.Type);
                    Assert.True(type != null && typeof(IOperation).IsAssignableFrom(type), operation.Type);
                    operations++;
                }
            }
            Assert.Equal(41, mediators);
            Assert.Equal(44, operations);
        }
    }
}
