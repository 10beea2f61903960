using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Xunit;

namespace ProLink.Tests.Jobs.DeviceCommunications
{
    /// <summary>
    /// Acknowledging an alert on the transmitter family's 5700 (device type 70), as the dashboard's alert widget does it:
    /// the widget runs the operation named by the alert's acknowledge item (the device's operationSection,
    /// AlertStatusOperation) and lists an alert under the group its severity names while it is active or not
    /// acknowledged, reading the 5700's acknowledge item inverted (true until acknowledged). AlertDeviceWidget, which
    /// applies these rules, needs WPF: the test applies them to the items the alert widget subscribes.
    /// </summary>
    public class AlertAcknowledgeTests
    {
        // AlertDeviceWidget's severity groups of the 5700 types.
        private static readonly Dictionary<int, string> Gen5SeverityGroups = new Dictionary<int, string>
        {
            { 1, "AlertMaintenanceWidget" }, { 3, "AlertFailedWidget" }, { 4, "AlertOutofSpecificationWidget" },
            { 5, "AlertFunctionCheckWidget" }, { 10, "OtherAlertsSpecification" },
        };

        private static string ListedUnder(DeviceWidget widget, AlertDefinition alert)
        {
            bool active = Convert.ToBoolean(widget.GetValue(alert.ActiveItemName));
            bool acknowledged = !Convert.ToBoolean(widget.GetValue(alert.AcknowledgeItemName));
            Gen5SeverityGroups.TryGetValue(Convert.ToInt32(widget.GetValue(alert.SeverityItemName)), out string group);
            return active || !acknowledged ? group : null;
        }

        [Theory]
        [InlineData("A033_TubeNotFull_Active", "AlertMaintenanceWidget")]
        [InlineData("A002_CPRAMFailure_Active", "AlertFailedWidget")]
        public void On5700_AcknowledgedAlert_LeavesTheAlertWidgetsList(string activeItem, string group)
        {
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=70;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
            try
            {
                AlertDefinition alert = device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget").Children.OfType<AlertDefinition>()
                    .Single(a => a.ActiveItemName == activeItem);
                var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition("AlertWidget") };
                widget.Initialize();
                foreach (string item in new[] { alert.ActiveItemName, alert.AcknowledgeItemName, alert.SeverityItemName })
                {
                    Assert.NotNull(widget.GetOrCreateBindableDataItem(item));
                }
                widget.RefreshSync();

                // Cleared, but not yet acknowledged: listed under the group of its severity.
                Assert.Equal(group, ListedUnder(widget, alert));

                Assert.True(widget.ExecuteOperation(alert.AcknowledgeItemName));
                widget.RefreshSync();
                Assert.Null(ListedUnder(widget, alert));

                // Raised again, it is listed although acknowledged.
                Assert.True(StatusCode.IsGood(device.Write(alert.ActiveItemName, true)));
                widget.RefreshSync();
                Assert.Equal(group, ListedUnder(widget, alert));
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
