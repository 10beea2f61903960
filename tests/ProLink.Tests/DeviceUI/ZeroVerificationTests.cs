using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// The zero verification's rules that run without WPF: the active-alert check that stops a zero verification of
    /// transmitters before Gen5 (before sampling and before the result), read from the simulated transmitter through
    /// the operation its widget gets from the operationSection, and the sensor table that gives the noise check its
    /// limit. The pass/fail comparisons themselves sit in methods that also show message boxes and drive WPF progress
    /// bars (ZeroVerificationWithNoiseCheckOperation, VerifyZeroAndCalibrateCheckOperationCheck, OldZVROperation's
    /// ZeroCheckCalc), so they run in the program only.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class ZeroVerificationTests
    {
        [Fact]
        public void CheckActiveAlerts_IsTrueWhileAnyListedAlertIsActive()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                var widget = new DeviceWidget(device.Context) { Device = device, ResourceProvider = device.ResourceProvider };
                var operation = (ZeroCheckVerificationOperation)widget.GetOrCreateOperation("ZeroCheckVerification");
                // As DeviceWidget.ExecuteOperation hands them on before Execute, which starts the check.
                operation.Device = device;
                operation.ResourceProvider = device.ResourceProvider;
                Assert.False(operation.CheckActiveAlerts());

                Assert.True(StatusCode.IsGood(device.Write("A033_TubeNotFull_Active", true)));
                Assert.True(operation.CheckActiveAlerts());

                // The first alert of the list counts although the last one is clear again.
                Assert.True(StatusCode.IsGood(device.Write("A033_TubeNotFull_Active", false)));
                Assert.True(StatusCode.IsGood(device.Write("A002_CPRAMFailure_Active", true)));
                Assert.True(operation.CheckActiveAlerts());
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void GetZS_Values_GivesTheSensorsLimit_AndZeroForAnUnknownSensor()
        {
            var operation = new ZeroCheckVerificationOperation(null);
            Assert.Equal(0.0005f, operation.GetZS_Values("CMFS010M"));
            Assert.Equal(0.0014f, operation.GetZS_Values("CMF010M"));
            Assert.Equal(0f, operation.GetZS_Values("T100"));
        }
    }
}
