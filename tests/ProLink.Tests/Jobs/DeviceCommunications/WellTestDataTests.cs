using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Tests.DeviceUI;
using Xunit;

namespace ProLink.Tests.Jobs.DeviceCommunications
{
    /// <summary>
    /// The net oil well test screen's Override Blocked Start (NOCWellTestDataWidget's OverrideBlockedStart operation),
    /// run as the widget runs it on the simulated transmitter: the command reaches the meter.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class WellTestDataTests
    {
        [Fact]
        public void OverrideBlockedStart_WritesTheCommand()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition("NOCWellTestDataWidget") };
                widget.Initialize();

                Assert.True(widget.ExecuteOperation("OverrideBlockedStart"));

                Assert.Equal(1, SimulatedDevices.Read(device, "OverrideBlockedStart"));
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
