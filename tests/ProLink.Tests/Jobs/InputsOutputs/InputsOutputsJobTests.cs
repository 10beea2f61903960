using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.Jobs.InputsOutputs
{
    /// <summary>
    /// The inputs' and outputs' jobs of the transmitter family (ConfigFiles/Simulation/Jobs/InputsOutputs*.xml) whose rules
    /// act across items: a loop test releases the output it left fixed when it closes, and a channel that carries mA
    /// output 2 (its own loop power) offers no power source. The widgets are opened from their definitions as the menu
    /// opens them; an enumerated item is bound as a plain item, as the job test binds it (its list needs WPF). The
    /// external compensation and external polling screens' Apply writes the device items the user edits on them. The
    /// petroleum measurement screen (Applications.xml), whose temperature source takes one of the same polling slots, keeps
    /// the slot that already polls temperature.
    /// </summary>
    public class InputsOutputsJobTests
    {
        private static ClientNDDADevice Connect(int deviceType)
        {
            return SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=" + deviceType + ";ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
        }

        /// <summary>
        /// The widget with its Layout's items bound, their changes passed to its mediators as the program's items pass them,
        /// and its status controls (which show, and for the loop tests decide, an output's fixed state).
        /// </summary>
        private sealed class JobWidget : DeviceWidget
        {
            public JobWidget(ClientNDDADevice device, string name, params string[] items) : base(device.Context)
            {
                Definition = device.DeviceConfiguration.GetWidgetDefinition(name);
                Initialize();
                foreach (ImageStateDefinition status in Definition.GetElement("Layout").Children.OfType<ImageStateDefinition>())
                {
                    AddControl(new Density.StatusIndicator { Definition = status, DeviceWidget = this, Visible = true });
                }
                foreach (string itemName in items)
                {
                    var item = new DataItem(device.GetDataItemDefinition(itemName), device, device.ResourceProvider);
                    item.DeviceValueChanged += (sender, changed) => OnDeviceValueChanged(changed);
                    item.UserChangedDataItem += (sender, changed) => _WidgetMediators.ForEach(m => m.UserValueChanged(sender, changed));
                    AddDataItem(item);
                }
                RefreshSync();
            }

            /// <summary>
            /// As the program initializes it, the write of the pending items (PropertyGridWriteHotItemsOperation, whose
            /// Execute names WPF types, which don't load here) registered first under its name, so Initialize keeps it: the
            /// write after the user's OK.
            /// </summary>
            public override void Initialize()
            {
                foreach (OperationDefinition write in (Definition.GetElement("Operations")?.Children.OfType<OperationDefinition>() ?? Enumerable.Empty<OperationDefinition>())
                    .Where(o => o.Type.StartsWith(typeof(PropertyGridWriteHotItemsOperation).FullName + ",")))
                {
                    RegisterOperation(new ConfirmedWrite(this) { Name = write.Name });
                }
                base.Initialize();
            }
        }

        /// <summary>PropertyGridWriteHotItemsOperation's write after the user's OK: the pending items, less the screen's own.</summary>
        private sealed class ConfirmedWrite : OperationBase
        {
            public ConfirmedWrite(IDeviceWidget widget) : base(widget)
            {
            }

            public override bool Execute()
            {
                ItemValueCollection pending = _DeviceWidget.GetHotItems();
                _DeviceWidget.ClearHotItemsBySource("Screen");
                return StatusCode.IsGood(_DeviceWidget.WriteHotItems(pending));
            }
        }

        [Fact]
        public void FrequencyOutputLoopTest_ReleasesTheOutputLeftFixedWhenItCloses()
        {
            // The simulated transmitter shows the fixed output by its status bit, the 5700 by its register bit.
            foreach (var (deviceType, fixedBit) in new[] { (52, "2_FrequencyOutputFixed"), (70, "Register5588Bit0") })
            {
                ClientNDDADevice device = Connect(deviceType);
                try
                {
                    Assert.True(StatusCode.IsGood(device.Write(fixedBit, 1)));
                    Assert.True(StatusCode.IsGood(device.Write("PresentOutputFrequency", 2500f)));

                    var widget = new JobWidget(device, "FixFrequencyOutputWidget", "FOSetOutputTo", "PresentOutputFrequency");
                    widget.Subscribe();
                    widget.Close();
                    Assert.Equal(0, Convert.ToInt32(SimulatedDevices.Read(device, fixedBit)));
                    Assert.Equal(1d, Convert.ToDouble(SimulatedDevices.Read(device, "PresentOutputFrequency")));
                }
                finally
                {
                    device.Stop();
                }
            }
        }

        [Fact]
        public void SecondaryFrequencyOutputLoopTest_ReleasesTheOutputLeftFixedWhenItCloses()
        {
            // Both transmitters show the second output's fixed state by its register bit.
            foreach (int deviceType in new[] { 52, 70 })
            {
                ClientNDDADevice device = Connect(deviceType);
                try
                {
                    Assert.True(StatusCode.IsGood(device.Write("Register5590Bit2", 1)));
                    Assert.True(StatusCode.IsGood(device.Write("PresentOutput2Frequency", 2500f)));

                    var widget = new JobWidget(device, "SecondaryFixFrequencyOutputWidget", "SecondaryFOSetOutputTo", "PresentOutput2Frequency");
                    widget.Subscribe();
                    widget.Close();
                    Assert.Equal(0, Convert.ToInt32(SimulatedDevices.Read(device, "Register5590Bit2")));
                    Assert.Equal(1d, Convert.ToDouble(SimulatedDevices.Read(device, "PresentOutput2Frequency")));
                }
                finally
                {
                    device.Stop();
                }
            }
        }

        [Fact]
        public void Channels_ChannelBCarryingMAOutput2_OffersNoPowerSource()
        {
            ClientNDDADevice device = Connect(52);
            try
            {
                Assert.True(StatusCode.IsGood(device.Write("OutputChannelBTypeAssignment", 3)));
                var widget = new JobWidget(device, "ChannelsPropertyGridWidget",
                    "OutputChannelATypeAssignment", "ChannelAPower", "OutputChannelBTypeAssignment", "ChannelBPower");
                Assert.False(widget.GetItem("ChannelBPower").Enabled);
                // The simulated transmitter's channel A offers its power source.
                Assert.True(widget.GetItem("ChannelAPower").Enabled);

                // Channel B made a frequency output offers it; made mA output 2 again, not.
                widget.GetItem("OutputChannelBTypeAssignment").SetUserValue(1);
                Assert.True(widget.GetItem("ChannelBPower").Enabled);
                widget.GetItem("OutputChannelBTypeAssignment").SetUserValue(3);
                Assert.False(widget.GetItem("ChannelBPower").Enabled);
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void ExternalCompensationAndPolling_ApplyWritesTheEditedPressureInput()
        {
            foreach (var (screen, pressure) in new[] { ("ExternalCompensationConfigurationPropertyGridWidget", 4.5f), ("ExternalCompensationPollingPropertyGridWidget", 6f) })
            {
                ClientNDDADevice device = Connect(52);
                try
                {
                    var widget = new JobWidget(device, screen, "External_PressureInput");
                    widget.SetUserValue("External_PressureInput", pressure);

                    // The Apply button, as ProLinkButton runs it: its event, or its operation. (The slot checks' message
                    // boxes need WPF: here the event logs them and goes on, as it goes on in the program when no slot changed.)
                    ButtonDefinition apply = widget.Definition.GetElement("Layout").Children.OfType<ButtonDefinition>().Single(b => b.Name == "Apply");
                    Assert.True(apply.ActionType == "Event" ? widget.ExecuteEvent(apply.Action) : widget.ExecuteOperation(apply.Action));
                    Assert.Equal(pressure, Convert.ToSingle(SimulatedDevices.Read(device, "External_PressureInput")));
                    widget.Close();
                }
                finally
                {
                    device.Stop();
                }
            }
        }

        [Fact]
        public void PetroleumMeasurementTemperatureSource_BackToPolled_ReusesTheSlotAlreadyPollingTemperature()
        {
            // Slot 1 polls pressure (53) and slot 2 temperature (55): neither slot is free.
            ClientNDDADevice device = Connect(52);
            try
            {
                Assert.True(StatusCode.IsGood(device.Write("PolledVariableCode1", 53)));
                Assert.True(StatusCode.IsGood(device.Write("PolledVariableCode2", 55)));
                var widget = new JobWidget(device, "PMConfigurationPropertyGridWidget", "TemparatureSource", "TemperaturePollingSlot",
                    "PolledVariableCode1", "PolledVariableCode2", "EnableUseExternalTempForCalcs", "ExternalTemperatureInput");

                // The user picks the internal source, then the polled one again.
                widget.GetItem("TemparatureSource").SetUserValue(2);
                widget.GetItem("TemparatureSource").SetUserValue(1);

                // The second slot, which already polls temperature, not the first, whose pressure it would displace.
                Assert.Equal(1, Convert.ToInt32(widget.GetItem("TemperaturePollingSlot").Value));
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
