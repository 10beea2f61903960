/*
 * A simulated density meter is connected through DensityMeter, and its data source is read and
 * written item by item through helpers that fail the test on any status that is not Good. The
 * tests cover the identity and preset values, the feature key bits, and the temperature-source
 * polling slot rules. They also run single simulators, the external input operation and a
 * mediator, then check a refused write and the gas calibration handshake. Every test connects its
 * own meter. The tests that build a whole ClientNDDADevice stop it in a finally block.
 */
using System;
using System.Net;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DA.Simulation;
using ProLink.Density;
using Xunit;

namespace ProLink.Tests.Density
{
    /// <summary>
    /// The density meter of ConfigFiles/Density, reached as the program reaches it: DeviceRegistry's
    /// galravio.simulation channel, ChannelFactory's connector and the density meter's data source,
    /// DensitySimulationDataSource, with its simulators.
    /// </summary>
    public class DensitySimulationTests
    {
        /// <summary>
        /// Both the call status and the item's own status must be Good. The value comes back boxed,
        /// so each expected value must have the same type the simulation returns (float, int or
        /// bool). A boxed 31 and a boxed 31L would not compare equal.
        /// </summary>
        private static object Read(IDataSource dataSource, string name)
        {
            ItemValueResult result;
            DiagnosticInfo diagnosticInfo;
            Assert.True(StatusCode.IsGood(dataSource.Read(new OperationContext(), new Item(name), out result, out diagnosticInfo)));
            Assert.True(StatusCode.IsGood(result.StatusCode));
            return result.Value;
        }

        /// <summary>
        /// Only the call status is checked here. The test of a refused write checks
        /// result.StatusCode itself.
        /// </summary>
        private static void Write(IDataSource dataSource, string name, object value)
        {
            ItemResult result;
            DiagnosticInfo diagnosticInfo;
            Assert.True(StatusCode.IsGood(dataSource.Write(new OperationContext(), new ItemValue(name, value), out result, out diagnosticInfo)));
        }

        [Fact]
        public void Connect_ReadsTheDensityMeterThroughItsSimulators()
        {
            // 0x18 is 0x8 plus 0x10, so both feature bits are set.
            IDataSourceConnector connector = DensityMeter.Connect(0x18);
            IDataSource dataSource = connector.DataSource;

            Assert.IsType<DensitySimulationDataSource>(dataSource);
            // The trailing parts come from DensityMeter.Connect's properties in order:
            // DEVICE_TYPE_CODE 61, VERSION 10, board 22, device type 0, ADDRESS 1.
            Assert.Equal("device://" + Dns.GetHostName() + "/galravio.simulation/SIMULATION/61/10/22/0/1", connector.Identity.DeviceID);
            Assert.Equal(998.2f, Read(dataSource, "LineDensity"));
            Assert.Equal(20f, Read(dataSource, "LineTemperature"));
            // Preset from the identity and the connection: vendor, and the option board.
            Assert.Equal(31, Read(dataSource, "ManufacturerIDCode"));
            Assert.Equal(22, Read(dataSource, "OutputOptionBoard"));
            // Feature key bits 0x8 and 0x10 on board 22 turn API and CM on.
            Assert.Equal(1, Read(dataSource, "UserEnableAPI"));
            Assert.Equal(1, Read(dataSource, "UserEnableCM"));
        }

        [Fact]
        public void FeatureKey_TurnsOnOnlyTheOptionsWhoseBitsAreSet()
        {
            // With only 0x8 set, API is on and CM stays off.
            IDataSource dataSource = DensityMeter.Connect(0x8).DataSource;

            Assert.Equal(1, Read(dataSource, "UserEnableAPI"));
            Assert.Equal(0, Read(dataSource, "UserEnableCM"));
        }

        [Fact]
        public void TemperatureSource_SetsAndClearsThePollingSlots()
        {
            IDataSource dataSource = DensityMeter.Connect(0).DataSource;

            // As simulated at the start: external temperature on, polled in slot 1.
            Assert.Equal(0, Read(dataSource, "TemperaturePollingSlot"));
            // 55 is the code the temperature polls under in these tests. Slot index 0 means
            // PolledVariableCode1.
            Assert.Equal(55, Read(dataSource, "PolledVariableCode1"));
            Assert.Equal(1, Read(dataSource, "LineTemparatureSource"));

            // Moving the temperature to slot 3 frees slot 1.
            Write(dataSource, "TemperaturePollingSlot", 2);
            // Slot index 2 is the third slot. Code 55 moves from PolledVariableCode1 to
            // DEN_PolledVariable_Code3, and the freed slot reads 251.
            Assert.Equal(251, Read(dataSource, "PolledVariableCode1"));
            Assert.Equal(55, Read(dataSource, "DEN_PolledVariable_Code3"));
            Assert.Equal(2, Read(dataSource, "TemperaturePollingSlot"));

            // Disabling the external temperature clears its slot and the enable flag.
            Write(dataSource, "LineTemparatureSource", 2);
            // Source value 2 turns external temperature off. The slot it held goes back to 251.
            Assert.Equal(251, Read(dataSource, "DEN_PolledVariable_Code3"));
            Assert.Equal(false, Read(dataSource, "EnableUseExternalTempForCalcs"));
            Assert.Equal(2, Read(dataSource, "LineTemparatureSource"));
            // -1 means no slot carries the temperature.
            Assert.Equal(-1, Read(dataSource, "TemperaturePollingSlot"));

            // Enabled again with no slot assigned.
            Write(dataSource, "LineTemparatureSource", 0);
            Assert.Equal(true, Read(dataSource, "EnableUseExternalTempForCalcs"));
            Assert.Equal(0, Read(dataSource, "LineTemparatureSource"));
        }

        /// <summary>
        /// Each simulator is paired with the enable item it watches. The expected 3 is the mA-input
        /// case that the test's name describes.
        /// </summary>
        [Theory]
        [InlineData(typeof(ProLink.Density.TempSourceSimulator), "EnableUseExternalTempForCalcs")]
        [InlineData(typeof(BaseDensitySimulatorOrion), "EnableExternalTemperatureforGasCalc")]
        [InlineData(typeof(RefViscositySimulatorOrion), "EnableExternalTempVisc")]
        [InlineData(typeof(TempSourceSimulatorOrion), "EnableExternalTempModulusComp")]
        public void TemperatureSource_EnabledWithTheMilliAmpInputOnTemperatureAndNoSlotReads3(Type simulatorType, string enableItem)
        {
            IDataSource dataSource = DensityMeter.Connect(0).DataSource;
            // The simulator is made by reflection, which needs a public parameterless constructor.
            // It gets the data source and a definition before Initialize, and only then is it
            // read.
            var simulator = (IDataSimulator)Activator.CreateInstance(simulatorType);
            simulator.DataSource = dataSource;
            simulator.Definition = new SimulationDefinition { Name = simulatorType.Name };
            simulator.Initialize();

            // External temperature on, taken from the mA input: no polling slot carries it.
            Write(dataSource, "MilliampInputSource", 55);
            // Slot 1 is cleared to 251 so that the only source left for the temperature is the mA
            // input set to 55.
            Write(dataSource, "PolledVariableCode1", 251);
            Write(dataSource, enableItem, true);
            Assert.Equal(3, simulator.Read());
        }

        [Fact]
        public void ExternalInputConfiguration_TurningPressureAndTemperatureOffTogetherFreesBothSlots()
        {
            // The device is stopped in finally, so a failed assertion still stops it.
            ClientNDDADevice device = DensityMeter.ConnectDevice();
            try
            {
                var widget = new DeviceWidget(device.Context)
                {
                    Device = device,
                    ResourceProvider = device.ResourceProvider,
                    Definition = device.DeviceConfiguration.GetWidgetDefinition("ExternalCompensationConfigurationPropertyGridWidget"),
                };
                // These are the items the operation reads. Each name must produce a bindable item
                // on this widget definition.
                foreach (string item in new[] { "EnableCoriolisPressureComp", "EnableUseExternalTempForCalcs", "PolledVariableCode1", "PolledVariableCode2" })
                    Assert.NotNull(widget.GetOrCreateBindableDataItem(item));

                // Slot 1 polls pressure, slot 2 temperature; the user unticks both external inputs.
                widget.SetValue("PolledVariableCode1", 53);
                widget.SetValue("PolledVariableCode2", 55);
                // The slot codes are set with SetValue and the enables with SetUserValue, the
                // state the screen holds after the user unticks them. 53 is pressure and 55 is
                // temperature.
                widget.SetUserValue("EnableCoriolisPressureComp", false);
                widget.SetUserValue("EnableUseExternalTempForCalcs", false);

                // Execute must succeed and leave both slots at 251.
                Assert.True(new ExternalInputConfigurationOperation(widget).Execute());
                Assert.Equal(251, Convert.ToInt32(widget.GetValue("PolledVariableCode1")));
                Assert.Equal(251, Convert.ToInt32(widget.GetValue("PolledVariableCode2")));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void ExternalCompensation_PolledPressureSourceReadBeforeItsSlot_KeepsTheScreenUpdating()
        {
            ClientNDDADevice device = DensityMeter.ConnectDevice();
            try
            {
                // The definition is empty, so the widget holds only the two items added by hand.
                // The mediator is loaded from its assembly-qualified type name.
                var widget = new DeviceWidget(device.Context) { Device = device, ResourceProvider = device.ResourceProvider, Definition = new WidgetDefinition() };
                foreach (string name in new[] { "PressureSource", "PressurePollingSlot" })
                    widget.BindableItemCollection.Add(new DataItem(new NDDADataItemDefinition { Name = name }, device, device.ResourceProvider));
                widget.RegisterMediator(new WidgetMediatorDefinition { Name = "ExternalCompensationConfiguration", Type = "ProLink.Density.ExternalCompensationConfiguration, ProLink.Density" });

                // The source reads as polled (1) before the slot has been read.
                widget.GetItem("PressureSource").SetDeviceValue(new ItemValueResult("PressureSource") { Value = 1 });
                // Record.Exception returns null when nothing is thrown. _WidgetMediators[0] is the
                // mediator registered above.
                Assert.Null(Record.Exception(() =>
                    widget._WidgetMediators[0].DeviceValueChanged(widget, new DataItemEventArgs(widget.GetItem("PressureSource")))));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void Write_AValueTheMeterCannotTakeIsReportedAsFailed()
        {
            IDataSource dataSource = DensityMeter.Connect(0).DataSource;

            // Text in the density field: the meter keeps its density and the write is not Good.
            ItemResult result;
            DiagnosticInfo diagnosticInfo;
            // The call status and the item status must both fail. The density afterwards must
            // still be the starting 998.2.
            Assert.False(StatusCode.IsGood(dataSource.Write(new OperationContext(), new ItemValue("LineDensity", "abc"), out result, out diagnosticInfo)));
            Assert.False(StatusCode.IsGood(result.StatusCode));
            Assert.Equal(998.2f, Read(dataSource, "LineDensity"));
        }

        [Fact]
        public void GasCalibration_TheMeterConfirmsARunWhileItRunsOnTheCalibrationGas()
        {
            // GasBoard is 21, and DensityMeter sets device type 1 for it.
            IDataSource dataSource = DensityMeter.Connect(0, DensityMeter.GasBoard).DataSource;

            // The gas calibration's Start writes StartCalibrationOnCalGas, then waits for the confirmation.
            Assert.Equal(false, Read(dataSource, "14_CalibrationInProgress"));
            // Writing 1 makes the meter report the calibration as in progress, and writing 0
            // clears it again.
            Write(dataSource, "StartCalibrationOnCalGas", 1);
            Assert.Equal(true, Read(dataSource, "14_CalibrationInProgress"));
            Write(dataSource, "StartCalibrationOnCalGas", 0);
            Assert.Equal(false, Read(dataSource, "14_CalibrationInProgress"));
        }
    }
}
