using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Composite.Regions;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// An active alert's actions, run as the alert widget runs them: AlertDeviceWidget takes the alert's first child as
    /// its action set (AlertActions), and each action's button, in the alert list's detail view (AlertWidget) or in the
    /// alert's detailed view (AlertDetailedView), runs on the alert widget the operation its action names, an acknowledge
    /// action (buttonType Acknowledge) the one its name gives. The family's operationSection holds them:
    /// AlertStatusOperation (the transmitter family) or AlertStatusOperationRF (Pelvato), whose value picks the screen
    /// the device's use case controller opens (DeviceUI.LaunchUseCase opens the widget definition of that name). The
    /// alert widget and DeviceUI need WPF: the actions run on the widget of the alert widget's definition, and the
    /// controller records the screens it is asked to open.
    /// </summary>
    // The simulated transmitter at address 1, as OperationTests: Stop ends it.
    [Collection("OfflineDatabase")]
    public class AlertActionTests
    {
        private sealed class RecordingController : IDeviceUI
        {
            public readonly List<string> Launched = new List<string>();

            public bool LaunchUseCase(string useCaseName)
            {
                Launched.Add(useCaseName);
                return true;
            }

            public IRegionManager _regionManager { get; set; }
            public void LaunchUseCase(MenuItemDefinition menuDefinition) => LaunchUseCase(menuDefinition.Action);
            public void LaunchLauncher(string launcherName) => Launched.Add(launcherName);
            public bool LaunchUseCaseforAlert(string useCaseName, string target) => LaunchUseCase(useCaseName);
            public bool PrepareToClose() => true;
            public void Close() { }
            public object DeviceIcon => null;
            public object ConnectionTypeIcon => null;
            public void Print() { }
            public DeviceCollection GetDevices() => null;
            public void PrepareToMainWindowClose(ref ObservableCollection<string> statusCollection) { }
            public void Dispose() { }
        }

        [Theory]
        // The simulated transmitter: A033 (tube not full) opens the slug limits.
        [InlineData("CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;",
            "A033_TubeNotFull_Active", "DensityConfigurationPropertyGridWidget")]
        // The Pelvato 8712ES: a failed auto zero opens the auto zero.
        [InlineData("CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=87;ADDRESS=1;VERSION=5;FieldDeviceVersion=5;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=38;Protocol=2;",
            "AUTO_ZERO_FAILURE", "AutoZeroSelectionWidget")]
        public void ActiveAlertsActions_OpenTheScreenTheirCaseNames(string connection, string activeItem, string screen)
        {
            ClientNDDADevice device = SimulatedDevices.Connect(connection);
            try
            {
                var controller = new RecordingController();
                device.Context.UseCaseController = controller;
                AlertDefinition alert = device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget").Children.OfType<AlertDefinition>()
                    .Single(a => a.ActiveItemName == activeItem);
                var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition("AlertWidget") };
                widget.Initialize();
                Assert.NotNull(widget.GetOrCreateBindableDataItem(alert.ActiveItemName));
                Assert.True(StatusCode.IsGood(device.Write(alert.ActiveItemName, true)));
                widget.RefreshSync();
                Assert.True(Convert.ToBoolean(widget.GetValue(alert.ActiveItemName)));

                List<AlertActionDefinition> actions = ((AlertActionsDefinition)alert.Children[0]).Children.OfType<AlertActionDefinition>().ToList();
                Assert.NotEmpty(actions);
                foreach (AlertActionDefinition action in actions)
                {
                    Assert.True(widget.ExecuteOperation(action.ButtonType == "Acknowledge" ? action.Name : action.Action), action.Name);
                }

                Assert.Equal(new[] { screen }, controller.Launched);
                Assert.NotNull(device.DeviceConfiguration.GetWidgetDefinition(screen));
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
