using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// The update rate print entry on the simulated transmitter: it prints only for the 100 Hz and the HART 2 Hz
    /// update rates of DSPBasicCalcUpdateRate. Beside it, the printed PVR application status.
    /// </summary>
    // Not beside MeterVerificationTests: both use the simulated transmitter at address 1, which Stop ends.
    [Collection("OfflineDatabase")]
    public class UpdateRatePrintTests
    {
        [Fact]
        public void DynamicPrint_PrintsOnlyForTheSpecialUpdateRates()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                var print = new UpdateRatePrintContainterType { Context = device.Context };
                foreach (var (rate, prints) in new[] { (100, true), (2, true), (20, false) })
                {
                    Assert.True(StatusCode.IsGood(device.Write("DSPBasicCalcUpdateRate", rate)));
                    Assert.Equal(prints, print.DynamicPrint());
                }
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void PVRApplicationStatus_PrintsEnabledOnlyWhenTBRAndNetOilAreBothOn()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                var print = new PVRApplicationStatusPrint { Context = device.Context };
                foreach (var (tbr, noc, printed) in new[] { (1, 0, "False"), (1, 1, "True") })
                {
                    Assert.True(StatusCode.IsGood(device.Write("EnableMVDTBR", tbr)));
                    Assert.True(StatusCode.IsGood(device.Write("EnableNOC", noc)));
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
