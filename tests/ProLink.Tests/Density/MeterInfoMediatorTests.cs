using System.Collections.Generic;
using GALRAVIO.Device;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Density;
using ProLink.Tests.Infrastructure;
using Unity;
using Xunit;

namespace ProLink.Tests.Density
{
    /// <summary>
    /// MeterInfoMediator on the simulated density meter: its feature indicators follow the bits of the meter's
    /// FeatureKeyCode (the simulation reports the connection's FEATURE_KEY), and the Features group shows while
    /// any indicator does.
    /// </summary>
    public class MeterInfoMediatorTests
    {
        private static readonly string[] Features =
        {
            "ConcentrationMeasurementFeature", "PetroleumMeasurementFeature", "PIDFunctionBlock", "DiscreteBatchFeature",
            "MeterVerificationFeature", "NOCFeature", "FrequencyInputOnlyFeature", "TMRFeature", "CustodyTransferFeature"
        };

        /// <summary>The indicators (and the Features group) shown for a meter reporting this feature key.</summary>
        private static Dictionary<string, bool> Shown(FeatureKey featureKey)
        {
            ClientNDDADevice device = DensityMeter.ConnectDevice(DensityMeter.ForkDensityBoard, (int)featureKey);
            try
            {
                // The licence service as the start registers it and the device UI hands to the context.
                device.Context.LicenseService = StartRegistrations.Create().Resolve<ILicenseService>();
                var widget = new DeviceWidget(device.Context)
                {
                    Device = device,
                    ResourceProvider = device.ResourceProvider,
                    Definition = device.DeviceConfiguration.GetWidgetDefinition("MeterInformationalParametersPropertyGridWidget"),
                };
                var indicators = new Dictionary<string, StatusIndicator>();
                foreach (string name in new List<string>(Features) { "Features" })
                {
                    indicators[name] = new StatusIndicator { Definition = new ControlDefinition { Name = name }, Visible = true };
                    widget.AddControl(indicators[name]);
                }
                widget.RegisterMediator(new WidgetMediatorDefinition { Name = "MeterInfoMediator", Type = "ProLink.Density.MeterInfoMediator, ProLink.Density" });
                widget._WidgetMediators[0].InitializeSubscription();

                var shown = new Dictionary<string, bool>();
                foreach (var indicator in indicators)
                {
                    shown[indicator.Key] = indicator.Value.Visible;
                    if (indicator.Key != "Features")
                        Assert.Equal(indicator.Value.Visible ? "True" : null, indicator.Value.GetStatus());
                }
                return shown;
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void Indicators_FollowTheFeatureKeyBits()
        {
            // Concentration measurement is the enhanced density bit, discrete batch the batcher bit, TMR transient
            // mist remediation; meter verification shows on a simulated meter.
            var shown = Shown(FeatureKey.FK_ENHANCED_DENSITY | FeatureKey.FK_BATCHER | FeatureKey.FK_METER_VERIFY | FeatureKey.FK_TRANSIENT_MIST_REMEDIATION);
            Assert.True(shown["ConcentrationMeasurementFeature"]);
            Assert.True(shown["DiscreteBatchFeature"]);
            Assert.True(shown["MeterVerificationFeature"]);
            Assert.True(shown["TMRFeature"]);
            Assert.False(shown["PetroleumMeasurementFeature"]);
            Assert.False(shown["PIDFunctionBlock"]);
            Assert.False(shown["NOCFeature"]);
            Assert.False(shown["FrequencyInputOnlyFeature"]);
            Assert.False(shown["CustodyTransferFeature"]);
            Assert.True(shown["Features"]);

            // No feature: every indicator and the group are hidden.
            Assert.DoesNotContain(true, Shown(FeatureKey.FK_NONE).Values);
        }
    }
}
