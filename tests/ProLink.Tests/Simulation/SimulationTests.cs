/*
 * Tests the simulated transmitter by connecting to it the way the program does, then reading and
 * writing its items through IDataSource. Connect builds the connection properties, sends them
 * through a connection string and back, gets a connector from ChannelFactory and connects it;
 * every test calls it anew. Read and Write wrap the single-item overloads. Read fails the test on
 * any bad status, while Write returns the status for the test to check.
 */
using System.ComponentModel;
using System.Net;
using ProLink.Core;
using ProLink.StringProvider;
using Xunit;

namespace ProLink.Tests.Simulation
{
    /// <summary>
    /// The simulated transmitter of ConfigFiles/Simulation, reached as the program reaches it:
    /// DeviceRegistry's galravio.simulation channel, ChannelFactory's connector and the connection
    /// properties of the simulation screen.
    /// </summary>
    public class SimulationTests
    {
        private static IDataSourceConnector Connect()
        {
            // As the start sets it, with Settings.ini's language (ProLinkSettings reads the INI
            // through kernel32, which Linux lacks).
            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture("en-US");
            DeviceIdentity.stringProvider = resourceProvider;

            // As 001's SimulationViewModel.Connect sets them; they travel on as a connection string.
            var properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "galravio.simulation";
            properties["DEVICE_TYPE_CODE"] = 52;
            properties["ADDRESS"] = 1;
            properties["VERSION"] = 63;
            properties["PORT"] = "SIMULATION";
            properties["FEATURE_KEY"] = 0;
            properties["VENDOR"] = "31";
            properties["EnableGasStdVolCalcs"] = "False";
            properties["Tag_Str8"] = "FT-101";
            // ToString joins the properties into one string and Split parses it back, so the
            // connector receives them in the same string form that travels in the program.
            NamedProperties connectionProperties = NamedProperties.Split(properties.ToString());

            // Chosen by the CONNECTION_TYPE value.
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(connectionProperties);
            Assert.True(StatusCode.IsGood(connector.Initialize(connectionProperties)));
            connector.ConnectionBackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true };
            Assert.True(StatusCode.IsGood(connector.Connect()));
            return connector;
        }

        private static object Read(IDataSource dataSource, string name)
        {
            ItemValueResult result;
            DiagnosticInfo diagnosticInfo;
            // Both the call's status and the item's own status must be good; an undefined item
            // shows up only in the item's status, as the bad-status test shows.
            Assert.True(StatusCode.IsGood(dataSource.Read(new OperationContext(), new Item(name), out result, out diagnosticInfo)));
            Assert.True(StatusCode.IsGood(result.StatusCode));
            return result.Value;
        }

        private static StatusCode Write(IDataSource dataSource, string name, object value)
        {
            ItemResult result;
            DiagnosticInfo diagnosticInfo;
            // The status is returned instead of asserted, so tests can check refusals; the
            // ItemResult is not looked at.
            return dataSource.Write(new OperationContext(), new ItemValue(name, value), out result, out diagnosticInfo);
        }

        [Fact]
        public void Connect_ReadsItemsFromTheirSimulators()
        {
            IDataSourceConnector connector = Connect();
            IDataSource dataSource = connector.DataSource;

            Assert.True(connector.IsConnected);
            // The id is built from the host name, channel and port, then DEVICE_TYPE_CODE, VERSION
            // and ADDRESS: 52/63/1.
            Assert.Equal("device://" + Dns.GetHostName() + "/galravio.simulation/SIMULATION/52/63/1", connector.Identity.DeviceID);

            var items = new ItemCollection();
            foreach (string name in new[] { "MassFlowRate", "Density", "VolumeFlowRate", "Temperature", "MassFlowUnit", "ManufacturerIDCode", "Tag_Str8" })
            {
                items.Add(new Item(name));
            }
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfo;
            // One batch read returns a collection that is indexed by item name.
            Assert.True(StatusCode.IsGood(dataSource.Read(new OperationContext(), items, out values, out diagnosticInfo)));

            Assert.Equal(50f, values["MassFlowRate"].Value);                      // sine, first step
            Assert.Equal(0.9982f, values["Density"].Value);                       // fixed
            // A float quotient is not exact, so it is compared to three decimal places.
            Assert.Equal(50f / 0.9982f, (float)values["VolumeFlowRate"].Value, 3); // mass flow / density
            Assert.Equal(20.5f, values["Temperature"].Value);                     // rolled, first value
            Assert.Equal(70, values["MassFlowUnit"].Value);                       // enumeration value g/sec
            Assert.Equal(31, values["ManufacturerIDCode"].Value);                 // preset from the identity
            Assert.Equal("FT-101", values["Tag_Str8"].Value);                     // preset from the connection

            // The next reads move the sine and the rolled values on.
            Assert.Equal(52.248f, (float)Read(dataSource, "MassFlowRate"), 3);
            // Each read advances only the items it reads, so the batch read counted as the first
            // step: MassFlowRate's second step gave 52.248 above, and Temperature goes from 20.5
            // to 21.
            Assert.Equal(21f, Read(dataSource, "Temperature"));
        }

        [Fact]
        public void DeviceFinder_FindsTheSimulatedDeviceAtTheGivenAddress()
        {
            NamedProperties properties = NamedProperties.Split("CONNECTION_TYPE=galravio.simulation;ADDRESS=3;");
            IDeviceFinder finder = ChannelFactory.GetDeviceFinder(properties);
            finder.Initialize(properties);
            finder.Find();

            // Assert.Single fails unless exactly one device is found; its address and tag come
            // from the ADDRESS given, and its codes come from the simulator.
            DeviceIdentity found = Assert.Single(finder.GetDeviceList());
            Assert.Equal(3, found.Address);
            Assert.Equal(52, found.DeviceTypeCode);
            Assert.Equal(31, found.VendorCode);
            Assert.Equal("Simulation-Device-3", found.DeviceTag);
        }

        [Fact]
        public void Write_ThenReadBack_AndAValueOfTheWrongTypeIsRefused()
        {
            IDataSource dataSource = Connect().DataSource;

            // The value goes in as the string "75" and reads back as the number 75, so the write
            // converts text to the item's type.
            Assert.True(StatusCode.IsGood(Write(dataSource, "MassFlowUnit", "75")));
            Assert.Equal(75, Read(dataSource, "MassFlowUnit"));

            // Text that does not convert is refused with this status, and the previous value stays
            // in place.
            Assert.Equal(0x80890000u, Write(dataSource, "MassFlowUnit", "kg/hr").Code);
            Assert.Equal(75, Read(dataSource, "MassFlowUnit"));
        }

        [Fact]
        public void Write_ToAComputedValue_IsReportedAsFailed()
        {
            IDataSource dataSource = Connect().DataSource;

            // VolumeFlowRate is mass flow / density; its simulator takes no writes.
            Assert.Equal(0x80890000u, Write(dataSource, "VolumeFlowRate", "10").Code);
        }

        [Fact]
        public void Read_ItemTheDeviceDoesNotDefine_GivesBadStatus()
        {
            IDataSource dataSource = Connect().DataSource;

            ItemValueResult result;
            DiagnosticInfo diagnosticInfo;
            // The call itself is good even for an unknown item; the failure is only in the item's
            // status.
            Assert.True(StatusCode.IsGood(dataSource.Read(new OperationContext(), new Item("NoSuchItem"), out result, out diagnosticInfo)));
            Assert.Equal(0x80330000u, result.StatusCode.Code);
            Assert.Null(result.Value);

            // The preallocated read returns the first bad item status.
            var items = new ItemCollection { new Item("Density"), new Item("NoSuchItem") };
            var values = new ItemValueResult[2];
            // Here the bad item's status becomes the call's return value, while the good item
            // before it is still filled in.
            StatusCode rc = dataSource.Read(new OperationContext(), items, values, new DiagnosticInfo[2]);
            Assert.Equal(0x80330000u, rc.Code);
            Assert.Equal(0.9982f, values[0].Value);
        }

        [Fact]
        public void ValueChangeRule_ActsOnWritesOfTheNamedItem()
        {
            IDataSource dataSource = Connect().DataSource;

            // Each write adds to BatchTotal: 2.5 + 4 = 6.5; the double and the int both end up as
            // floats.
            Write(dataSource, "BatchAmount", 2.5);
            Write(dataSource, "BatchAmount", 4);
            Assert.Equal(6.5f, Read(dataSource, "BatchTotal"));

            Write(dataSource, "BatchAmount", -1);       // condition "> 0" not met
            Assert.Equal(6.5f, Read(dataSource, "BatchTotal"));

            Write(dataSource, "ResetBatch", 1);         // action Reset
            Assert.Equal(0f, Read(dataSource, "BatchTotal"));
        }

        [Fact]
        public void ValueChangeRule_WithPerformOnlyRead_ActsOnReadsOnly()
        {
            IDataSource dataSource = Connect().DataSource;

            // Two reads move the sine two steps, and each read adds its value to MassTotal.
            float first = (float)Read(dataSource, "MassFlowRate");
            float second = (float)Read(dataSource, "MassFlowRate");
            // This write adds nothing to the total, because that rule acts only on reads.
            Write(dataSource, "MassFlowRate", 1000);

            // The total holds exactly the two values that were read, compared to three decimal
            // places.
            Assert.Equal(first + second, (float)Read(dataSource, "MassTotal"), 3);
        }
    }
}
