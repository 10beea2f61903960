using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using Xunit;

namespace ProLink.Tests.GALRAVIODevice
{
    /// <summary>
    /// The simulated transmitter's features, loaded by ClientNDDADevice from the featureSection of the device
    /// configuration its ClientDevice definition names (ConfigFiles/Simulation), as ConnectionService.SetupDevice
    /// builds the device (here as ClientNDDADevice: GALRAVIODevice's DeviceUI needs WPF).
    /// </summary>
    public class FeatureTests
    {
        private static ClientNDDADevice Connect(int protocol)
        {
            // Protocol 1 simulates a Modbus device, 2 a HART one.
            return SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;Protocol=" + protocol + ";",
                "GALRAVIO.Device.GALRAVIODevice, ProLink.DeviceUI");
        }

        [Fact]
        public void SecureModeFeatures_FollowTheStartUpSwitches()
        {
            string[] args = ProLinkPath.Args;
            ProLinkPath.Args = new[] { "-FieldOps" };
            ClientNDDADevice device = Connect(2);
            try
            {
                Assert.True(device.IsFeatureEnabled("IsNewSensorEnabled"));
                Assert.False(device.IsFeatureEnabled("IsAlertSimulationEnabled"));
                Assert.False(device.IsFeatureEnabled("IsLDOptimizationEnabled"));
            }
            finally
            {
                device.Stop();
                ProLinkPath.Args = args;
            }
        }

        [Fact]
        public void IsModbusAndIsHart_FollowTheSimulatedDevicesFeatureValues()
        {
            ClientNDDADevice device = Connect(1);
            try
            {
                Assert.True(device.IsFeatureEnabled("IsModbus"));
                Assert.False(device.IsFeatureEnabled("IsHart"));

                // The rule reads the item on each question, so a new value answers at once.
                Assert.True(StatusCode.IsGood(device.Write("ModbusFeatureValue", false)));
                Assert.False(device.IsFeatureEnabled("IsModbus"));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void OptionBoard_FittedBoardIsReportedBeforeAnyChangeNotification()
        {
            ClientNDDADevice device = Connect(2);
            try
            {
                // Board 14 is fitted before the handler subscribes, so only its first read can see it.
                Assert.True(StatusCode.IsGood(device.Write("OutputOptionBoard", 1)));
                var handler = new GALRAVIO.Device.OptionBoardFeatureHandler(null, device);
                Assert.True(handler.IsFeatureEnabled("OptionBoard14"));
                Assert.False(handler.IsFeatureEnabled("OptionBoard9"));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void FeatureNameTheDefinitionLacks_IsReportedDisabled()
        {
            ClientNDDADevice device = Connect(2);
            try
            {
                Assert.True(device.IsFeatureEnabled("IsSimulation"));
                Assert.False(device.IsFeatureEnabled("IsNoSuchFeature"));
                Assert.True(device.IsFeatureSetMatch("IsSimulation And Not IsNoSuchFeature"));
                Assert.Null(device.GetOrCreateFeature("IsNoSuchFeature"));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void FeatureSetMixingAndWithOr_BindsAndTighter()
        {
            ClientNDDADevice device = Connect(2);
            try
            {
                Assert.True(device.IsFeatureEnabled("IsSimulation"));
                Assert.False(device.IsFeatureEnabled("IsModbus"));
                Assert.False(device.IsFeatureEnabled("IsNoSuchFeature"));
                // (false And false) Or true
                Assert.True(device.IsFeatureSetMatch("IsNoSuchFeature And IsModbus Or IsSimulation"));
                // true Or ((Not false) And false)
                Assert.True(device.IsFeatureSetMatch("IsSimulation Or Not IsModbus And IsNoSuchFeature"));
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
