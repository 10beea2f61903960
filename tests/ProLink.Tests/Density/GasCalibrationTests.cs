using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Density;
using Xunit;

namespace ProLink.Tests.Density
{
    /// <summary>
    /// The gas calibration's accept step (AcceptGas1calibrationOperation) on the simulated gas meter, run by the
    /// calibration page's widget (SGMCalibrationWidget3 of ConfigFiles/Density) as its Accept button runs it.
    /// </summary>
    public class GasCalibrationTests
    {
        /// <summary>
        /// The accept step as the program builds it, with the user's answer to its confirmation in place of the
        /// message box (OperationBase.DeathByStupidity shows a WPF window).
        /// </summary>
        private sealed class AnsweredAcceptGas1 : AcceptGas1calibrationOperation
        {
            private readonly bool _Answer;
            public AnsweredAcceptGas1(IDeviceWidget widget, bool answer) : base(widget) { _Answer = answer; }
            public override bool DeathByStupidity() { return _Answer; }
        }

        private static bool Accept(ClientNDDADevice device, bool answer, out StatusIndicator accepted)
        {
            var widget = new DeviceWidget(device.Context)
            {
                Device = device,
                ResourceProvider = device.ResourceProvider,
                Definition = device.DeviceConfiguration.GetWidgetDefinition("SGMCalibrationWidget3"),
            };
            accepted = new StatusIndicator { Definition = new ControlDefinition { Name = "AcceptedState" } };
            widget.AddControl(accepted);
            widget.RegisterOperation(new AnsweredAcceptGas1(widget, answer) { Name = "AcceptGas1calibration" });
            return widget.ExecuteOperation("AcceptGas1calibration");
        }

        [Fact]
        public void Accept_WritesTheAcceptOnlyWhenTheUserConfirms()
        {
            ClientNDDADevice device = DensityMeter.ConnectDevice(DensityMeter.GasBoard);
            try
            {
                StatusIndicator accepted;

                // Declined: nothing goes to the meter and the page shows no acceptance.
                Assert.True(Accept(device, false, out accepted));
                Assert.Equal(0, device.ReadValue<int>("AcceptCalibrationOnCalGas1"));
                Assert.Null(accepted.GetStatus());
                Assert.False(accepted.Visible);

                // Confirmed: the meter is told to accept gas 1, and the page shows it accepted.
                Assert.True(Accept(device, true, out accepted));
                Assert.Equal(1, device.ReadValue<int>("AcceptCalibrationOnCalGas1"));
                Assert.Equal("Accepted", accepted.GetStatus());
                Assert.True(accepted.Visible);
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
