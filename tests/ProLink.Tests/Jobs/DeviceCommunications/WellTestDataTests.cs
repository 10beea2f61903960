using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Tests.DeviceUI;
using Xunit;

namespace ProLink.Tests.Jobs.DeviceCommunications
{
    /// <summary>
    /// The net oil well test screen's Override Blocked Start (NOCWellTestDataWidget's OverrideBlockedStart operation),
    /// run as the widget runs it on the simulated transmitter: the command reaches the meter. Its DataViewMediator keeps
    /// the archive well in step with the running test.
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

        /// <summary>The screen with its test results item bound as a plain item (its list needs WPF).</summary>
        private sealed class WellTestDataWidget : DeviceWidget
        {
            public WellTestDataWidget(ClientNDDADevice device) : base(device.Context)
            {
                Definition = device.DeviceConfiguration.GetWidgetDefinition("NOCWellTestDataWidget");
                AddDataItem(new DataItem(device.GetDataItemDefinition("TestResultsCode"), device, device.ResourceProvider));
            }
        }

        [Fact]
        public void WellTestInProgress_ArchiveWellFollowsTheTestIndex()
        {
            // (test index, archive index) as read, and the archive well the running test leaves: a test index of 0 is
            // first written as 1.
            foreach (var (testIndex, archiveIndex, expected) in new[] { (3, 0, 3), (0, 5, 1) })
            {
                ClientNDDADevice device = MeterVerificationTests.Connect();
                try
                {
                    Assert.True(StatusCode.IsGood(device.Write("WellTestIndex", testIndex)));
                    Assert.True(StatusCode.IsGood(device.Write("WellWithinTestArchiveIndex", archiveIndex)));
                    var widget = new WellTestDataWidget(device);
                    var mediator = new DataViewMediator("DataViewMediator", widget, widget.Definition) { Device = device };

                    // The screen's read: the net oil computer runs a test (state 2).
                    mediator.Customize(new ItemValueResultCollection { new ItemValueResult("NOCState") { Value = 2 } });

                    Assert.Equal(expected, Convert.ToInt32(SimulatedDevices.Read(device, "WellWithinTestArchiveIndex")));
                }
                finally
                {
                    device.Stop();
                }
            }
        }
    }
}
