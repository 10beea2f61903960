using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Tests.Density;
using Xunit;

namespace ProLink.Tests.Jobs.Totals
{
    /// <summary>
    /// Rules of the totals jobs, each on its widget of the transmitter family's menu as DeviceWidget builds it: the
    /// run batcher screen refuses to start a batch while one is running, the 5700's filler screen keeps its AOC
    /// calibration buttons disabled in secure mode, and the weights and measures reset option decides whether the
    /// display and digital communication may reset the totals.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class TotalsJobTests
    {
        private static DeviceWidget Open(ClientNDDADevice device, string name)
        {
            var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition(name) };
            widget.Initialize();
            // The Layout's controls, which the mediators enable, show and set (the controls themselves need WPF).
            foreach (ControlDefinition control in ((ElementDefinition)widget.Definition.GetElement("Layout")).Children.OfType<ControlDefinition>())
            {
                widget.AddControl(new StatusIndicator { Definition = control, DeviceWidget = widget, Enabled = true, Visible = control.Visible });
            }
            return widget;
        }

        [Fact]
        public void RunBatcher_RefusesToStartWhileABatchRuns()
        {
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
            try
            {
                DeviceWidget widget = Open(device, "RunBatcherPropertyGridWidget");
                IWidgetMediator mediator = widget._WidgetMediators.OfType<RunBatcherOperationMediator>().Single();
                Assert.True(StatusCode.IsGood(device.Write("EnableDiscreteBatchResetOnStart", false)));

                // What the screen subscribes, as the device publishes it for the batch state set.
                bool Enabled(int batchState, string button)
                {
                    Assert.True(StatusCode.IsGood(device.Write("DiscreteBatchState", batchState)));
                    var items = new ItemCollection();
                    foreach (string name in new[] { "DiscreteBatchState", "DiscreteBatchFlowSource", "EndBatch", "EnableDiscreteBatchResetOnStart",
                        "DiscreteBatchReadyToStart", "DiscreteOutput1Assignment", "DiscreteOutput2Assignment", "DiscreteOutput3Assignment", "DiscreteBatchNumberOfStages" })
                    {
                        items.Add(new Item(name));
                    }
                    StatusCode status = device.Read(new OperationContext(), items, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnostics);
                    mediator.AfterSubscribe(widget, new SubscriptionEvent(status, values, diagnostics, device));
                    return widget.GetControl(button).Enabled;
                }

                // Idle: a batch may start; there is none to end.
                Assert.True(Enabled(1, "StartBatch"));
                Assert.False(Enabled(1, "EndBatch"));
                // Batching: start is refused until the batch ends; it may be ended.
                Assert.False(Enabled(2, "StartBatch"));
                Assert.True(Enabled(2, "EndBatch"));
                // A running batch may be stopped, not resumed; a stopped one may be resumed, not stopped again.
                Assert.True(Enabled(2, "StopBatch"));
                Assert.False(Enabled(2, "ResumeBatch"));
                Assert.True(Enabled(3, "ResumeBatch"));
                Assert.False(Enabled(3, "StopBatch"));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void RunFiller5700_SecureModeKeepsTheCalibrationButtonsDisabled()
        {
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=70;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
            try
            {
                DeviceWidget widget = Open(device, "RunFiller5700PropertyGridWidget");
                // Secure mode, as the device's write protection item tells it.
                Assert.False(device.IsFeatureEnabled("IsSecureModeEnabled"));
                IValueContainer writeProtection = device.GetOrCreateValueContainer("EnableWriteProtection");
                writeProtection.UpdateValue(0);
                writeProtection.UpdateValue(1);
                writeProtection.FireValueChanged();
                Assert.True(device.IsFeatureEnabled("IsSecureModeEnabled"));

                // The fill state read (ready, no AOC training), then an event without it.
                var items = new ItemCollection { new Item("DiscreteBatchState"), new Item("9_PrimaryAOCTrainning") };
                StatusCode status = device.Read(new OperationContext(), items, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnostics);
                foreach (ItemValueResultCollection published in new[] { values, new ItemValueResultCollection() })
                {
                    widget._WidgetMediators.OfType<RunFiller5700OperationMediator>().Single().AfterSubscribe(widget, new SubscriptionEvent(status, published, diagnostics, device));
                    Assert.False(widget.GetControl("StartAOCCal").Enabled);
                    Assert.False(widget.GetControl("SaveAOCCal").Enabled);
                }
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void TotalizerResetOptions_TheOptionCodeSaysWhoMayResetTheTotals()
        {
            // On the 5700 the option code sets the screen's check boxes and the display's reset switch without custody transfer.
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=70;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
            try
            {
                DeviceWidget widget = Open(device, "TotalizerResetOptionsWidget");
                foreach (string name in new[] { "TotalizerResetOptionCode_CT", "EnableDisplayTotalizerResetCT", "EnableDisplayTotalizerResetViaDigitalcommunication" })
                {
                    Assert.NotNull(widget.GetOrCreateBindableDataItem(name));
                }
                IWidgetMediator mediator = widget._WidgetMediators.Single();

                // Bit 0: the display may reset the totals; bit 1: digital communication may.
                void Option(int code, bool display, bool digital)
                {
                    Assert.True(StatusCode.IsGood(device.Write("TotalizerResetOptionCode_CT", code)));
                    mediator.DeviceValueChanged(widget, new DataItemEventArgs(widget.GetItem("TotalizerResetOptionCode_CT")));
                    Assert.Equal(display, Convert.ToBoolean(widget.GetItem("EnableDisplayTotalizerResetCT").Value));
                    Assert.Equal(digital, Convert.ToBoolean(widget.GetItem("EnableDisplayTotalizerResetViaDigitalcommunication").Value));
                    Assert.Equal(display, device.ReadValue<bool>("EnableDisplayTotalizerReset"));
                }

                Option(2, false, true);
                Option(1, true, false);
                Option(3, true, true);
                Option(0, false, false);
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
