using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// Screen mediators of ProLink.DeviceUI on the simulated transmitter, called as DeviceWidget calls them: the
    /// widget holds the mediator's items, and a device read reaches the mediator.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class WidgetMediatorTests
    {
        [Fact]
        public void PressureSourceLegacy_PolledSourceReadBeforeItsSlot_KeepsTheScreenUpdating()
        {
            ClientNDDADevice device = SimulatedDevices.Connect("CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;VENDOR=31;");
            try
            {
                var widget = new DeviceWidget(device.Context) { Device = device, ResourceProvider = device.ResourceProvider, Definition = new WidgetDefinition() };
                foreach (string name in new[] { "EnableCoriolisPressureComp", "PressureSource", "PressurePollingSlot" })
                    widget.BindableItemCollection.Add(new DataItem(new NDDADataItemDefinition { Name = name }, device, device.ResourceProvider));
                widget.RegisterMediator(new WidgetMediatorDefinition { Name = "ExternalInputsPressureSourceLegacyMediator", Type = "ProLink.DeviceUI.ExternalInputsPressureSourceLegacyMediator, ProLink.DeviceUI" });

                // Compensation on, the source polled (1); the slot has not been read yet.
                widget.GetItem("EnableCoriolisPressureComp").SetDeviceValue(new ItemValueResult("EnableCoriolisPressureComp") { Value = true });
                widget.GetItem("PressureSource").SetDeviceValue(new ItemValueResult("PressureSource") { Value = 1 });
                Assert.Null(Record.Exception(() =>
                    widget._WidgetMediators[0].DeviceValueChanged(widget, new DataItemEventArgs(widget.GetItem("PressureSource")))));
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
