using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Tests.DeviceUI;
using Xunit;

namespace ProLink.Tests.Jobs.DeviceCommunications
{
    /// <summary>
    /// The FOUNDATION fieldbus function blocks screen (FunctionBlocksPropertyGridWidget) on the simulated transmitter: when
    /// an analog input block's target mode is read, FunctionBlocksMediator shows the high byte of the block's actual mode,
    /// a mode bit of BlockModes (Auto 8, Manual 16, OOS 128).
    /// </summary>
    [Collection("OfflineDatabase")]
    public class FunctionBlocksTests
    {
        /// <summary>The screen with its target mode bound as a plain item (its list needs WPF), its changes passed to the mediators.</summary>
        private sealed class FunctionBlocksWidget : DeviceWidget
        {
            public FunctionBlocksWidget(ClientNDDADevice device) : base(device.Context)
            {
                Definition = device.DeviceConfiguration.GetWidgetDefinition("FunctionBlocksPropertyGridWidget");
                Initialize();
                var item = new DataItem(device.GetDataItemDefinition("FieldbusAITargetMode1"), device, device.ResourceProvider);
                item.DeviceValueChanged += (sender, changed) => OnDeviceValueChanged(changed);
                AddDataItem(item);
                Assert.NotNull(GetOrCreateBindableDataItem("FieldbusAIActualMode1_Screen"));
            }
        }

        [Fact]
        public void AIBlockOutOfService_ShowsTheOOSModeBit()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                Assert.True(StatusCode.IsGood(device.Write("FieldbusAIActualMode1", 0x8000)));
                var widget = new FunctionBlocksWidget(device);
                widget.RefreshSync();

                Assert.Equal(128, Convert.ToInt32(widget.GetValue("FieldbusAIActualMode1_Screen")));
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
