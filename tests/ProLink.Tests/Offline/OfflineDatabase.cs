using System;
using System.Configuration;
using System.IO;
using ProLink.Core.Util;
using Xunit;

namespace ProLink.Tests.Offline
{
    /// <summary>
    /// Makes the database that the DBConnectionString setting names (in the test program's folder) from the empty
    /// Database/ProlinkDB.db of ConfigFiles, once for the tests of this collection.
    /// </summary>
    public sealed class OfflineDatabase
    {
        public OfflineDatabase()
        {
            string connectionString = ConfigurationSettings.AppSettings["DBConnectionString"];
            string dataSource = connectionString.Substring(connectionString.IndexOf('=') + 1).Trim();
            Path = System.IO.Path.Combine(ProLinkPath.ApplicationPath,
                dataSource.Replace("|DataDirectory|", string.Empty).TrimStart('/', '\\'));
            File.Copy(ProLinkPath.GetAbsoultePath("Database/ProlinkDB.db"), Path, true);
        }

        public string Path { get; private set; }
    }

    [CollectionDefinition("OfflineDatabase")]
    public class OfflineDatabaseCollection : ICollectionFixture<OfflineDatabase>
    {
    }
}
