/*
 * Builds a device widget on the simulated transmitter with one boolean data item per feature name.
 * The test connects with a known feature key, registers the options mediator, and calls its
 * AfterReadItems directly as a finished read would. It then collects the items whose value is true
 * and compares them with the features whose bits were set. The license service must be placed on
 * the context before the mediator runs.
 */
using System.Collections.Generic;
using GALRAVIO.Device;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Tests.Infrastructure;
using Unity;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// TransmitterOptionsConfigurationMediator on the simulated transmitter: after a read, each feature item of the
    /// widget shows whether its bit is set in the device's FeatureKeyCode (the simulation reports the connection's
    /// FEATURE_KEY).
    /// </summary>
    [Collection("OfflineDatabase")]
    public class TransmitterOptionsMediatorTests
    {
        /// <summary>
        /// Item names the widget is filled with. The expected list below keeps this order, not the
        /// order of the feature key bits.
        /// </summary>
        private static readonly string[] Features =
        {
            "ConcentrationMeasurementFeature", "PetroleumMeasurementFeature", "PIDFunctionBlock", "DiscreteBatchFeature",
            "MeterVerificationFeature", "NOCFeature", "TMRFeature", "FCFeature", "TBRFeature", "PVRFeature", "GasLinearization",
            "CustodyTransferFeature", "FlowOnlyFeature", "FrequencyInputOnlyFeature", "AdvancedDiagnosticBlockFeature"
        };

        [Fact]
        public void FeatureItems_FollowTheFeatureKeyBits()
        {
            // Concentration measurement is the enhanced density bit, FC the fuel efficiency bit, TMR transient mist
            // remediation, the PID function block 0x100.
            var featureKey = FeatureKey.FK_ENHANCED_DENSITY | FeatureKey.FK_FUEL_EFFICIENCY | FeatureKey.FK_TRANSIENT_MIST_REMEDIATION
                | FeatureKey.FK_PID_FUNCTION_BLOCK | FeatureKey.FK_CUSTODY_TRANSFER;
            // The key is passed as an int in FEATURE_KEY, which the simulation reports back as
            // FeatureKeyCode.
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=" + (int)featureKey + ";VENDOR=31;");
            try
            {
                // The context receives the license service as the start registers it.
                device.Context.LicenseService = StartRegistrations.Create().Resolve<ILicenseService>();
                // The widget starts with no items. The loop below adds one per feature name, and
                // the items have no value until the mediator sets them.
                var widget = new DeviceWidget(device.Context) { Device = device, ResourceProvider = device.ResourceProvider, Definition = new WidgetDefinition() };
                foreach (string name in Features)
                {
                    widget.BindableItemCollection.Add(new DataItem(new NDDADataItemDefinition { Name = name }, device, device.ResourceProvider));
                }
                // The mediator is loaded by its assembly-qualified type name. It is the only one
                // registered, so it sits at index 0.
                widget.RegisterMediator(new WidgetMediatorDefinition
                {
                    Name = "TransmitterOptionsConfigurationMediator",
                    Type = "ProLink.DeviceUI.TransmitterOptionsConfigurationMediator, ProLink.DeviceUI"
                });
                // Calling AfterReadItems directly stands in for a completed read, with no item
                // list passed.
                widget._WidgetMediators[0].AfterReadItems(widget, null);

                var set = new List<string>();
                foreach (string name in Features)
                {
                    // The cast expects every feature item to hold a bool once the mediator has
                    // run.
                    if ((bool)widget.GetItem(name).Value) set.Add(name);
                }
                // The five bits set give exactly these five items, and the other ten feature items
                // stay false.
                Assert.Equal(new[] { "ConcentrationMeasurementFeature", "PIDFunctionBlock", "TMRFeature", "FCFeature", "CustodyTransferFeature" }, set);
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
