using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using Xunit;

namespace ProLink.Tests.Controls
{
    /// <summary>
    /// Every device of the registry that the program shows (a ClientDevice), with its device and item configurations
    /// loaded as ClientNDDADevice loads them: the sections its screens read are there. The alert widget on its dashboard
    /// takes the group AlertFailedWidget (AlertDeviceWidget.Initialize), the process variable widget the groups
    /// ProcessVariables and AllProcessVariables (GetDefaultPV), the values it saves the Generic formatter (GetFormatter's
    /// fallback), a widget that takes the standard operations the operationSection (DeviceWidget.InitializeOperations);
    /// each item an alert, a group or the save and restore tree names is one of the device's item definitions
    /// (GetDataItemDefinition, through which the screens bind and subscribe it).
    /// </summary>
    public class DeviceSectionCoverageTests
    {
        private static IEnumerable<T> Descendants<T>(IConfigurationElement element)
        {
            if (element == null)
            {
                return Enumerable.Empty<T>();
            }
            return element.Children.OfType<T>().Concat(element.Children.SelectMany(Descendants<T>));
        }

        [Fact]
        public void EachShownDevice_HasTheSectionsItsScreensRead_OverItsOwnItems()
        {
            List<DeviceDefinition> devices = DeviceRegistry.Configuration.GetSection("deviceSection").Children.OfType<DeviceDefinition>()
                .Where(definition => definition.ClientDeviceDefinition != null).ToList();
            Assert.NotEmpty(devices);
            var missing = new List<string>();
            foreach (DeviceDefinition definition in devices)
            {
                ClientDeviceDefinition client = definition.ClientDeviceDefinition;
                var device = new ClientNDDADevice(null) { NDDADeviceConfigurationPath = client.ConfigurationPath, DeviceConfiguration = new DeviceConfiguration() };
                device.InitializeDeviceConfiguration();
                Assert.True(device.DeviceConfiguration.Load(client.DeviceConfigurationPath), client.DeviceConfigurationPath);
                DeviceConfiguration configuration = device.DeviceConfiguration;

                Section startup = configuration.GetSection("deviceInformationSection");
                List<string> widgetTypes = Descendants<LaunchWidgetDefinition>(startup)
                    .Select(widget => configuration.GetWidgetDefinition(widget.Name).TypeOf).ToList();
                if (widgetTypes.Contains("AlertWidget") && configuration.GetAlertGroup("AlertFailedWidget") == null)
                {
                    missing.Add(definition.Name + ": alert group AlertFailedWidget");
                }
                Section groups = configuration.GetSection("groupSection");
                foreach (string group in new[] { "ProcessVariables", "AllProcessVariables" })
                {
                    if (widgetTypes.Contains("ProcessVariableWidget") && groups?.GetElement(group) == null)
                    {
                        missing.Add(definition.Name + ": group " + group);
                    }
                }
                if (Descendants<WidgetDefinition>(configuration.GetSection("widgetSection")).Any(widget => widget.IncludeStandardOperations)
                    && configuration.GetSection("operationSection") == null)
                {
                    missing.Add(definition.Name + ": operationSection");
                }
                if (!(configuration.GetSection("formatterSection")?.GetElement("Generic") is FormatterDefinition))
                {
                    missing.Add(definition.Name + ": formatter Generic");
                }

                IEnumerable<string> named = Descendants<AlertDefinition>(configuration.GetSection("alertSection"))
                    .SelectMany(alert => new[] { alert.ActiveItemName, alert.SeverityItemName, alert.AcknowledgeItemName })
                    .Concat(Descendants<GroupItemDefinition>(groups).Select(item => item.Name))
                    .Concat(Descendants<UpDownItemDefinition>(device.NDDADeviceConfiguration.GetSection("uploadDownloadSection")).Select(item => item.Name));
                missing.AddRange(named.Where(name => !string.IsNullOrEmpty(name) && device.GetDataItemDefinition(name) == null)
                    .Distinct().Select(name => definition.Name + ": item " + name));
            }
            Assert.True(missing.Count == 0, string.Join("; ", missing));
        }
    }
}
