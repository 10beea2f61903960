using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Tests.DeviceUI;
using Xunit;

namespace ProLink.Tests.Jobs.VerificationCalibration
{
    /// <summary>
    /// The field baseline's check of the meter verification parameters, run as its wizard page runs it on Next: the
    /// page (Step2EnterOrverifyWidget of the simulated transmitter) reads the device's parameters, and
    /// CheckMeterVerificationParams sets SMVMeterParamsZero, which the firmware checks read from the page, true only
    /// when all eight of the checked parameters are zero. Beside it, the gas linearization graph of the same job's points.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class MeterVerificationParametersTests
    {
        private static readonly string[] Checked = { "ToneLevelDeivicevalue", "RampDeviceValue", "BLTempCoeffDeviceValue", "DriveSPFCFDeviceValue",
            "PuckPFCFDeviceValue", "dFToneSpacingDeviceValue", "FreqDriftLimitDeviceValue", "MaxSensorCurrentDeviceValue" };

        private static bool ParamsZero(DeviceWidget page)
        {
            page.RefreshSync();
            Assert.True(page.ExecuteOperation("CheckMeterVerificationParams"));
            return Convert.ToBoolean(page.GetValue("SMVMeterParamsZero"));
        }

        [Fact]
        public void SMVMeterParamsZero_IsSetOnlyWhenAllCheckedParametersAreZero()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                var page = new DeviceWidget(device.Context)
                {
                    Device = device,
                    ResourceProvider = device.ResourceProvider,
                    Definition = device.DeviceConfiguration.GetWidgetDefinition("Step2EnterOrverifyWidget"),
                };
                page.Initialize();
                foreach (string name in Checked)
                {
                    Assert.NotNull(page.GetOrCreateBindableDataItem(name));
                }
                Assert.NotNull(page.GetOrCreateBindableDataItem("KFQ2DeviceValue"));
                Assert.NotNull(page.GetOrCreateBindableDataItem("SMVMeterParamsZero"));

                Assert.False(ParamsZero(page));

                // KFQ2 is not among the checked parameters.
                foreach (string name in Checked)
                {
                    Assert.True(StatusCode.IsGood(device.Write(name, 0f)));
                }
                Assert.True(ParamsZero(page));

                Assert.True(StatusCode.IsGood(device.Write("MaxSensorCurrentDeviceValue", 30f)));
                Assert.False(ParamsZero(page));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void GasLinearizationGraph_PlotsTheCorrectionInPercent_OppositeTheError()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                var graph = new ProLink.DeviceUI.GasLinearizationGraphModel(device.Context, null, device);
                // The first point, at 10, has the correction 0.004: an error of -0.4 % and a correction of 0.4 %.
                Assert.Equal(10, graph.ErrorDataSeries.XValues[0]);
                Assert.Equal(-0.4, graph.ErrorDataSeries.YValues[0], 6);
                Assert.Equal(0.4, graph.FlowDataSeries.YValues[0], 6);
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
