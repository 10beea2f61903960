using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// The printed actual mode of the first fieldbus AI block on the simulated transmitter: the high byte of
    /// FieldbusAIActualMode1, read as the hex byte it is.
    /// </summary>
    // Beside MeterVerificationTests: both use the simulated transmitter at address 1, which Stop ends.
    [Collection("OfflineDatabase")]
    public class FieldbusAIActualModePrintTests
    {
        [Fact]
        public void GetPrintableItem_PrintsTheHighByteAsAHexNumber()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                var print = new FieldbusAIActualMode_ScreenItem { Context = device.Context };
                foreach (var (mode, printed) in new[] { (0x0808, "8"), (0x1008, "16"), (0x8008, "128") })
                {
                    Assert.True(StatusCode.IsGood(device.Write("FieldbusAIActualMode1", mode)));
                    Assert.Equal(printed, print.GetPrintableItem().Value);
                }
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
