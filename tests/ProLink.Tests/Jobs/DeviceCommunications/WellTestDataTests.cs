using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Tests.Density;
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

        [Fact]
        public void OilDensity_AfterAveraging_SaveMeasuredDensityAtReferenceIsOffered()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition("NOCDDOilPropertyGridWidget") };
                widget.Initialize();
                // The Layout's controls, which the mediators enable (the controls themselves need WPF).
                foreach (ControlDefinition control in ((ElementDefinition)widget.Definition.GetElement("Layout")).Children.OfType<ControlDefinition>())
                {
                    widget.AddControl(new StatusIndicator { Definition = control, DeviceWidget = widget, Enabled = true, Visible = control.Visible });
                }
                IWidgetMediator mediator = widget._WidgetMediators.OfType<NOCDDOilActionMediator>().Single();

                // The meter has averaged the oil sample, with the external water cut.
                Assert.True(StatusCode.IsGood(device.Write("NOCState", (int)NOCState.AveragingComplete)));
                Assert.True(StatusCode.IsGood(device.Write("EnableExtWaterCutForOilOrWaterCalc", 1)));
                var items = new ItemCollection();
                foreach (string name in new[] { "EnableWellTestMode", "WellCfgIndex", "DensityOperationComplete", "EnablePressureCompForDensityCalculations",
                    "NOCState", "EnableExtWaterCutForOilOrWaterCalc" })
                {
                    items.Add(new Item(name));
                }
                // The steps done take effect from the next publication on.
                for (int i = 0; i < 2; i++)
                {
                    StatusCode status = device.Read(new OperationContext(), items, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnostics);
                    // As the meter publishes it once its density determination has done.
                    values["DensityOperationComplete"].Value = true;
                    mediator.AfterSubscribe(widget, new SubscriptionEvent(status, values, diagnostics, device));
                }

                Assert.True(widget.GetControl("SaveMeasuredDensityAtRef").Enabled);
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
