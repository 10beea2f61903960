using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Services.Client;
using System.Data.SQLite;
using System.Linq;

namespace ProLink.DataEntityLibrary
{
    /// <summary>
    /// Client of the program's data service: the ProLinkDBEntitiesService entity container over the local
    /// database. The service is answered in the process from that database, ProLinkDB.db named by the
    /// DBConnectionString setting, where the offline finder and data source keep the offline configurations;
    /// the service root given (the ServiceUrl setting) is kept as BaseUri.
    /// </summary>
    public class ProLinkDBEntitiesService : DataServiceContext
    {
        private readonly ProLinkDBContext _Database;
        private DataServiceQuery<OfflineDevice> _OfflineDevices;

        public ProLinkDBEntitiesService(Uri serviceRoot)
            : base(serviceRoot)
        {
            _Database = new ProLinkDBContext(new SQLiteConnection(ConfigurationSettings.AppSettings["DBConnectionString"]));
        }

        /// <summary>
        /// The saved offline configurations.
        /// </summary>
        public DataServiceQuery<OfflineDevice> OfflineDevices
        {
            get
            {
                if (_OfflineDevices == null)
                {
                    _OfflineDevices = CreateQuery<OfflineDevice>("OfflineDevices");
                }
                return _OfflineDevices;
            }
        }

        protected override IEnumerable<T> QueryEntitySet<T>(string entitySetName)
        {
            if (entitySetName == "OfflineDevices")
            {
                return _Database.OfflineDevice.ToList().Cast<T>();
            }
            return base.QueryEntitySet<T>(entitySetName);
        }

        /// <summary>
        /// DeleteOfflineRecords?deviceId='ID': deletes the offline configuration with that ID and its item values,
        /// their indexes and its properties; the result is the number of configurations deleted.
        /// </summary>
        protected override IEnumerable<T> ExecuteOperation<T>(string operationName, IDictionary<string, string> parameters)
        {
            if (operationName != "DeleteOfflineRecords")
            {
                return base.ExecuteOperation<T>(operationName, parameters);
            }

            IDbConnection connection = _Database.Connection;
            bool opened = connection.State != ConnectionState.Open;
            if (opened)
            {
                connection.Open();
            }
            try
            {
                int deleted = 0;
                foreach (string sql in new[]
                {
                    "DELETE FROM DataItemIndex WHERE DataItemID IN (SELECT ID FROM DataItemValue WHERE Device_ID = @deviceId)",
                    "DELETE FROM DataItemValue WHERE Device_ID = @deviceId",
                    "DELETE FROM DeviceProperty WHERE Device_ID = @deviceId",
                    "DELETE FROM OfflineDevice WHERE ID = @deviceId"
                })
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        IDbDataParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "@deviceId";
                        parameter.Value = Convert.ToInt32(parameters["deviceId"]);
                        command.Parameters.Add(parameter);
                        deleted = command.ExecuteNonQuery();
                    }
                }
                return new[] { (T)(object)deleted };
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }
    }
}
