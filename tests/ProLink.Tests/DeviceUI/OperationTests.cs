using System.IO.Ports;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DA.Modbus;
using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// Operations of ProLink.DeviceUI run as a widget runs them: DeviceWidget.ExecuteOperation finds the name in
    /// the simulated transmitter's operationSection (ConfigFiles/Simulation/SimulatedTransmitterOperations.xml),
    /// CompactContainer builds the type with the widget, and the operation works on the simulated device.
    /// </summary>
    // Not beside MeterVerificationTests: both use the simulated transmitter at address 1, which Stop ends.
    [Collection("OfflineDatabase")]
    public class OperationTests
    {
        private static DeviceWidget Connect()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            // ProLinkWidgetControl.Initialize's widget.
            return new DeviceWidget(device.Context) { Device = device, ResourceProvider = device.ResourceProvider };
        }

        private static object Read(DeviceWidget widget, string name)
        {
            ItemValueResult result;
            DiagnosticInfo diagnosticInfo;
            Assert.True(StatusCode.IsGood(widget.Device.Read(new OperationContext(), new Item(name), out result, out diagnosticInfo)));
            return result.Value;
        }

        [Fact]
        public void ResetFillTotal_ClearsTheBatchCurrentTotal()
        {
            DeviceWidget widget = Connect();
            try
            {
                Assert.True(StatusCode.IsGood(widget.Device.Write("BatchAmount", 2.5f)));
                Assert.NotEqual(0f, Read(widget, "DiscreteBatchCurrentTotal"));

                Assert.True(widget.ExecuteOperation("ResetFillTotal"));

                Assert.Equal(0f, Read(widget, "DiscreteBatchCurrentTotal"));
                Assert.Equal(1, Read(widget, "ResetDiscreteBatchCurrentTotal"));
            }
            finally
            {
                widget.Device.Stop();
            }
        }

        [Fact]
        public void WriteConfigFlowItem_WritesTheEditedItems()
        {
            DeviceWidget widget = Connect();
            try
            {
                Assert.NotNull(widget.GetOrCreateBindableDataItem("BatchAmount"));
                widget.SetUserValue("BatchAmount", 7.5f);
                Assert.True(widget.IsItemHot("BatchAmount"));

                Assert.True(widget.ExecuteOperation("WriteConfigFlowItem"));

                Assert.Equal(7.5f, Read(widget, "BatchAmount"));
                Assert.False(widget.IsItemHot("BatchAmount"));
            }
            finally
            {
                widget.Device.Stop();
            }
        }

        /// <summary>
        /// A written stop-bit code 0 is taken to the Modbus serial channel before the port is opened again
        /// (OpenCOMPort builds its SerialPort from these settings), where System.IO.Ports refuses StopBits.None.
        /// </summary>
        [Fact]
        public void WriteHotItems_StopBitsCodeZero_GivesASettingThePortTakes()
        {
            var channel = new ModbusSerialRTUChannel(new NamedProperties
            {
                ["PORT"] = "prolink-port",
                ["BAUDRATE"] = "9600",
                ["PARITY"] = "0",
                ["STOP_BITS"] = "2",
            });
            new WriteHotItemsOperation(null).GetUpdatedStopBits(channel, "0");

            using var port = new SerialPort("prolink-port", 9600, Parity.None, 8, channel.m_PortStopBits);
            Assert.Equal(StopBits.One, port.StopBits);
        }
    }
}
