/*
 * Drives offline configurations through ChannelFactory: a connector in New mode creates a
 * configuration, and one in Open mode loads it by name. The finder lists the stored configuration
 * with the identity it was created with. All tests share the OfflineDatabase fixture through its
 * collection, so each one uses a configuration name made unique with a Guid to keep its rows apart
 * from the others'. One test also opens the SQLite file at the fixture's Path directly to count
 * stored rows.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using ProLink.Core;
using ProLink.DataEntityLibrary;
using Xunit;

namespace ProLink.Tests.Offline
{
    /// <summary>
    /// Offline configurations through the program's join: ChannelFactory finds the galravio.offline.database
    /// finder and connector in DeviceRegistry.xml, with the properties that 001's offline views set.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class OfflineConfigurationTests
    {
        /// <summary>
        /// The shared fixture; only its Path is used, for the direct SQLite check.
        /// </summary>
        private readonly OfflineDatabase _Database;

        public OfflineConfigurationTests(OfflineDatabase database)
        {
            _Database = database;
        }

        /// <summary>The properties of OfflineDeviceViewModel.NewConnection for the offline device of ConfigFiles.</summary>
        private static NamedProperties NewProperties(string name)
        {
            var properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "galravio.offline.database";
            properties["DEVICE_TYPE_CODE"] = 95;
            properties["VERSION"] = 10;
            properties["FEATURE_KEY"] = 5;
            properties["VENDOR"] = "31";
            properties["NAME"] = name;
            properties["PORT"] = "FileSystem";
            properties["MODE"] = "New";
            properties["EnableGasStdVolCalcs"] = "True";
            return properties;
        }

        /// <summary>The connection string of OfflineConfigurationListView.ConnectDevices.</summary>
        private static NamedProperties OpenProperties(string name)
        {
            // Open mode carries no vendor or feature key, so those must come from the stored
            // configuration.
            return NamedProperties.Split("CONNECTION_TYPE=galravio.offline.database;NAME=" + name +
                ";DEVICE_TYPE_CODE=95;VERSION=10;ESTIMATED_TIME=0;MODE=Open;PORT=FileSystem;");
        }

        /// <summary>
        /// Asserts only the status of Connect; the missing-configuration test shows that Connect
        /// can return good while the connector stays disconnected.
        /// </summary>
        private static IDataSourceConnector Connect(NamedProperties properties)
        {
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties);
            connector.Initialize(properties);
            Assert.True(StatusCode.IsGood(connector.Connect()));
            return connector;
        }

        private static void Write(IDataSource dataSource, string name, object value)
        {
            ItemResult result;
            DiagnosticInfo diagnostic;
            Assert.True(StatusCode.IsGood(dataSource.Write(new OperationContext(), new ItemValue(name, value), out result, out diagnostic)));
        }

        /// <summary>
        /// Ignores the read status and returns the value, which may be null when the read fails.
        /// </summary>
        private static object Read(IDataSource dataSource, string name)
        {
            ItemValueResult result;
            DiagnosticInfo diagnostic;
            dataSource.Read(new OperationContext(), new Item(name), out result, out diagnostic);
            return result.Value;
        }

        /// <summary>
        /// Returns the finder without checking its list or errors, so each caller decides what to
        /// assert.
        /// </summary>
        private static IDeviceFinder Find(NamedProperties properties)
        {
            IDeviceFinder finder = ChannelFactory.GetDeviceFinder(properties);
            finder.Initialize(properties);
            finder.Find();
            return finder;
        }

        [Fact]
        public void NewConfiguration_WrittenClosedAndReopened_ReadsItsValuesBack()
        {
            // The Guid keeps the name unique in the shared database, so Single below finds only
            // this test's row.
            string name = "Plant-" + Guid.NewGuid().ToString("N");
            IDataSourceConnector created = Connect(NewProperties(name));
            Assert.True(created.IsConnected);
            Write(created.DataSource, "Tag_Str8", "FIRST");
            // The second write to the same item must replace the first one; the row count at the
            // end of the test checks this.
            Write(created.DataSource, "Tag_Str8", "SECOND");
            Write(created.DataSource, "ModbusSlaveAddress", 7);
            // Disposing the data source closes the configuration before it is found and reopened.
            created.DataSource.Dispose();

            // The finder's identity comes from the stored configuration: the vendor string "31"
            // comes back as the number 31, and VERSION 10 as the software revision.
            DeviceIdentity found = Find(OpenProperties(name)).GetDeviceList().Cast<DeviceIdentity>().Single();
            Assert.Equal(name, found["NAME"]);
            Assert.Equal(95, found.DeviceTypeCode);
            Assert.Equal(31, found.VendorCode);
            Assert.Equal(10, found.SoftwareRevision);

            IDataSourceConnector opened = Connect(OpenProperties(name));
            Assert.True(opened.IsConnected);
            // The reopened identity follows the items: the tag is the last value written, and
            // Address is the value written to ModbusSlaveAddress.
            Assert.Equal("SECOND", opened.Identity.DeviceTag);
            Assert.Equal(7, opened.Identity.Address);
            Assert.Equal("SECOND", Read(opened.DataSource, "Tag_Str8"));
            // The string "True" given at creation reads back as the boolean true.
            Assert.Equal(true, Read(opened.DataSource, "EnableGasStdVolCalcs"));
            // Convert.ToInt32 accepts whatever integer type the stored value comes back as.
            Assert.Equal(5, Convert.ToInt32(Read(opened.DataSource, "FeatureKeyCode")));
            Assert.Equal(31, Convert.ToInt32(Read(opened.DataSource, "ManufacturerIDCode")));
            opened.DataSource.Dispose();

            // A rewritten item keeps one row.
            using (var connection = new SQLiteConnection("Data Source=" + _Database.Path))
            {
                var context = new ProLinkDBContext(connection);
                int deviceId = context.OfflineDevice.Single(d => d.Name == name).ID;
                // Exactly one Tag_Str8 row for this device, so rewriting an item updates its row
                // rather than adding one.
                Assert.Equal(1, context.DataItemValue.Count(v => v.DeviceID == deviceId && v.Name == "Tag_Str8"));
            }
        }

        [Fact]
        public void TwoConfigurations_EachReadsItsOwnValues()
        {
            string first = "First-" + Guid.NewGuid().ToString("N");
            string second = "Second-" + Guid.NewGuid().ToString("N");
            // Both configurations are open at the same time; each write must go to its own
            // device's rows.
            IDataSourceConnector one = Connect(NewProperties(first));
            IDataSourceConnector two = Connect(NewProperties(second));
            Write(one.DataSource, "Tag_Str8", "ONE");
            Write(two.DataSource, "Tag_Str8", "TWO");

            Assert.Equal("ONE", Read(Connect(OpenProperties(first)).DataSource, "Tag_Str8"));
            Assert.Equal("TWO", Read(Connect(OpenProperties(second)).DataSource, "Tag_Str8"));
        }

        [Fact]
        public void MissingConfiguration_OpenFailsAsTheCodeReportsIt()
        {
            string missing = "Missing-" + Guid.NewGuid().ToString("N");

            // The connector logs the failed open, stays disconnected and stops itself.
            IDataSourceConnector connector = Connect(OpenProperties(missing));
            Assert.False(connector.IsConnected);
            Assert.True(connector.CancelOperation);

            // The finder's Single() finds no stored configuration of that name.
            Assert.Throws<InvalidOperationException>(() => Find(OpenProperties(missing)));
        }
    }
}
