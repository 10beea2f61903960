/*
 * One test creates an offline configuration through the offline device connector and finds it
 * through ProLinkDBEntitiesService, both by name and through the list query. It counts the
 * configuration's rows directly in SQLite, deletes it with the service operation, and checks that
 * the configuration and its rows are gone. The OfflineDatabase fixture, shared by the
 * OfflineDatabase collection, supplies the database path. A name that is unique per run keeps
 * configurations from other runs out of the matches.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using ProLink.Core;
using ProLink.DataEntityLibrary;
using ProLink.Tests.Offline;
using Xunit;

namespace ProLink.Tests.Connection
{
    /// <summary>
    /// The offline screens' data service client, ProLinkDBEntitiesService, over the local database the offline
    /// connector keeps its configurations in: the name check of a new configuration, the list's paged query and
    /// its DeleteOfflineRecords.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class OfflineDataServiceTests
    {
        private readonly OfflineDatabase _Database;

        public OfflineDataServiceTests(OfflineDatabase database)
        {
            _Database = database;
        }

        /// <summary>
        /// The connection string's NAME carries the unique name the test later queries by. The
        /// connector is initialised with the same properties it was built from before Connect is
        /// called.
        /// </summary>
        private static void CreateConfiguration(string name)
        {
            // As OfflineDeviceViewModel.NewConnection sends it, for the offline device of ConfigFiles.
            NamedProperties properties = NamedProperties.Split("CONNECTION_TYPE=galravio.offline.database;DEVICE_TYPE_CODE=95;VERSION=10;" +
                "FEATURE_KEY=0;VENDOR=31;NAME=" + name + ";PORT=FileSystem;MODE=New;EnableGasStdVolCalcs=False;");
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties);
            connector.Initialize(properties);
            Assert.True(StatusCode.IsGood(connector.Connect()));
            // Writing Tag_Str8 stores a value for the device, so DataItemValue holds at least one
            // of its rows.
            Assert.True(StatusCode.IsGood(connector.DataSource.Write(new OperationContext(), new ItemValue("Tag_Str8", "LIST"), out ItemResult result, out DiagnosticInfo diagnostic)));
            connector.DataSource.Dispose();
        }

        /// <summary>
        /// Counts one device's rows in a table directly from the SQLite file, bypassing the
        /// service. The table name is spliced into the SQL text, so callers pass only fixed table
        /// names, while the id goes in as a parameter. COUNT(*) comes back as a long.
        /// </summary>
        private long Rows(string table, int deviceId)
        {
            using var connection = new SQLiteConnection("Data Source=" + _Database.Path);
            connection.Open();
            using var command = new SQLiteCommand("SELECT COUNT(*) FROM " + table + " WHERE Device_ID = @id", connection);
            command.Parameters.AddWithValue("@id", deviceId);
            return (long)command.ExecuteScalar();
        }

        [Fact]
        public void OfflineDevices_FindsASavedConfiguration_AndDeleteOfflineRecordsRemovesItWithItsRows()
        {
            string name = "List-" + Guid.NewGuid().ToString("N");
            CreateConfiguration(name);
            var service = new ProLinkDBEntitiesService(new Uri("http://127.0.0.1/ProLinkDBService.svc"));

            // SingleOrDefault gives null when no configuration has the name and throws when
            // several do, so the unique name must match exactly one.
            OfflineDevice saved = service.OfflineDevices.Where(p => p.Name == name).SingleOrDefault();
            Assert.NotNull(saved);
            Assert.Equal("95", saved.DeviceType);
            // The list screen's paged query, taking every row from offset zero; its result must
            // include the new configuration's ID.
            Assert.Contains(service.CreateQuery<OfflineDevice>("OfflineDevices").Skip(0).Take(int.MaxValue).ToList(), device => device.ID == saved.ID);
            Assert.True(Rows("DataItemValue", saved.ID) > 0);

            // The operation returns the number of configurations it deleted, here 1. The id is
            // sent quoted in the relative URI.
            Assert.Equal(1, service.Execute<int>(new Uri(string.Format("DeleteOfflineRecords?deviceId='{0}'", saved.ID), UriKind.Relative)).Single());
            Assert.Null(service.OfflineDevices.Where(p => p.Name == name).SingleOrDefault());
            // The device's value rows and property rows are removed together with the
            // configuration itself.
            Assert.Equal(0, Rows("DataItemValue", saved.ID));
            Assert.Equal(0, Rows("DeviceProperty", saved.ID));
            // A configuration already gone deletes nothing.
            Assert.Equal(0, service.Execute<int>(new Uri(string.Format("DeleteOfflineRecords?deviceId='{0}'", saved.ID), UriKind.Relative)).Single());
        }
    }
}
