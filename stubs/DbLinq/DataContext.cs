// Stand-in for DbLinq's DataContext, written for this program: reads mapped entities from an ADO.NET connection
// (SQLite), keeps one object per primary key, and on SubmitChanges inserts new entities (also those reached through
// associations) and updates the columns that changed since they were read.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using DbLinq.Sqlite;
using DbLinq.Vendor;

namespace DbLinq.Data.Linq
{
    public class DataContext : IDisposable
    {
        private readonly Dictionary<Type, object> _Tables = new Dictionary<Type, object>();
        private readonly Dictionary<string, object> _Identities = new Dictionary<string, object>();
        private readonly Dictionary<object, object[]> _Tracked = new Dictionary<object, object[]>(ReferenceEqualityComparer.Instance);
        private readonly List<object> _PendingInserts = new List<object>();
        private readonly IVendor _Vendor;

        public DataContext(string connectionString)
            : this(new SQLiteConnection(connectionString), new AttributeMappingSource(), new SqliteVendor())
        {
        }

        public DataContext(string connection, MappingSource mappingSource)
            : this(new SQLiteConnection(connection), mappingSource, new SqliteVendor())
        {
        }

        public DataContext(IDbConnection connection, MappingSource mappingSource)
            : this(connection, mappingSource, new SqliteVendor())
        {
        }

        public DataContext(IDbConnection connection, IVendor vendor)
            : this(connection, new AttributeMappingSource(), vendor)
        {
        }

        /// <summary>
        /// The mappingSource argument is ignored in this stub, which always takes table and column
        /// mapping from the entity types' attributes through MetaTable; DbLinq's DataContext builds
        /// its mapping from the MappingSource it is given.
        /// </summary>
        public DataContext(IDbConnection connection, MappingSource mappingSource, IVendor vendor)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            Connection = connection;
            _Vendor = vendor ?? new SqliteVendor();
        }

        public IDbConnection Connection { get; private set; }

        /// <summary>When set, each SQL statement is written here.</summary>
        public TextWriter Log { get; set; }

        public Table<TEntity> GetTable<TEntity>() where TEntity : class
        {
            object table;
            if (!_Tables.TryGetValue(typeof(TEntity), out table))
            {
                table = new Table<TEntity>(this);
                _Tables[typeof(TEntity)] = table;
            }
            return (Table<TEntity>)table;
        }

        internal void InsertOnSubmit(object entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            // As in LINQ to SQL, an entity this context has read or stored cannot be added again.
            if (_Tracked.ContainsKey(entity))
            {
                throw new InvalidOperationException("Cannot add an entity that already exists.");
            }
            if (!_PendingInserts.Contains(entity))
            {
                _PendingInserts.Add(entity);
            }
        }

        public void SubmitChanges()
        {
            SubmitChanges(ConflictMode.FailOnFirstConflict);
        }

        /// <summary>
        /// Inserts and updates run in one transaction; on an error nothing is written and the entities stay
        /// pending, so a later call tries again.
        /// </summary>
        public virtual void SubmitChanges(ConflictMode failureMode)
        {
            List<object> inserts = CollectInserts();
            var inserted = new List<object>();
            var updated = new List<object>();
            using (new ConnectionScope(Connection))
            using (IDbTransaction transaction = Connection.BeginTransaction())
            {
                var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
                foreach (object entity in inserts)
                {
                    Insert(entity, inserts, done, inserted, transaction);
                }
                foreach (KeyValuePair<object, object[]> tracked in _Tracked.ToList())
                {
                    if (Update(tracked.Key, tracked.Value, transaction))
                    {
                        updated.Add(tracked.Key);
                    }
                }
                transaction.Commit();
            }
            foreach (object entity in inserted)
            {
                _PendingInserts.Remove(entity);
                Track(entity);
            }
            foreach (object entity in updated)
            {
                _Tracked[entity] = Snapshot(entity);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Connection != null)
            {
                Connection.Dispose();
            }
        }

        #region Reading

        /// <summary>
        /// Reads the rows of the entity's table that match the column values given (all rows when none), and
        /// returns the tracked object of each row's key in place of a new one.
        /// </summary>
        internal List<TEntity> Load<TEntity>(IList<KeyValuePair<string, object>> where) where TEntity : class
        {
            MetaTable table = MetaTable.Get(typeof(TEntity));
            var result = new List<TEntity>();
            using (new ConnectionScope(Connection))
            using (IDbCommand command = Connection.CreateCommand())
            {
                string sql = "SELECT " + string.Join(", ", table.Columns.Select(c => _Vendor.Quote(c.ColumnName))) +
                             " FROM " + _Vendor.Quote(table.TableName);
                if (where != null && where.Count > 0)
                {
                    sql += " WHERE " + string.Join(" AND ", where.Select((w, i) => _Vendor.Quote(w.Key) + " = @p" + i));
                    for (int i = 0; i < where.Count; i++)
                    {
                        AddParameter(command, "@p" + i, where[i].Value);
                    }
                }
                command.CommandText = sql;
                WriteLog(command);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add((TEntity)Materialize(table, reader));
                    }
                }
            }
            return result;
        }

        private object Materialize(MetaTable table, IDataReader reader)
        {
            string key = null;
            if (table.HasPrimaryKey)
            {
                key = table.GetKey(table.Columns.Select((c, i) => new { c, i }).Where(x => x.c.IsPrimaryKey)
                    .Select(x => ValueConverter.ToType(reader.GetValue(x.i), x.c.Type)));
                object known;
                if (_Identities.TryGetValue(key, out known))
                {
                    return known;
                }
            }
            object entity = Activator.CreateInstance(table.Type, true);
            for (int i = 0; i < table.Columns.Count; i++)
            {
                table.Columns[i].SetValue(entity, reader.GetValue(i));
            }
            AttachDeferredLoaders(table, entity);
            if (key != null)
            {
                _Identities[key] = entity;
            }
            // Tracked also without a key, so that SubmitChanges does not insert the row again.
            _Tracked[entity] = Snapshot(entity);
            return entity;
        }

        /// <summary>Gives each association of a read entity a source that reads the joined entities on first use.</summary>
        private void AttachDeferredLoaders(MetaTable table, object entity)
        {
            foreach (MetaAssociation association in table.Associations)
            {
                if (association.Storage == null)
                {
                    continue;
                }
                MethodInfo method = typeof(DataContext).GetMethod(association.IsMany ? "AttachSet" : "AttachRef", BindingFlags.Instance | BindingFlags.NonPublic)
                    .MakeGenericMethod(association.OtherType);
                method.Invoke(this, new object[] { table, association, entity });
            }
        }

        private void AttachSet<TOther>(MetaTable table, MetaAssociation association, object entity) where TOther : class
        {
            var set = association.Storage.GetValue(entity) as EntitySet<TOther>;
            if (set != null)
            {
                set.SetSource(Related<TOther>(table, association, entity));
            }
        }

        private void AttachRef<TOther>(MetaTable table, MetaAssociation association, object entity) where TOther : class
        {
            association.Storage.SetValue(entity, new EntityRef<TOther>(Related<TOther>(table, association, entity)));
        }

        /// <summary>The entities whose OtherKey columns equal this entity's ThisKey values, read when enumerated.</summary>
        private IEnumerable<TOther> Related<TOther>(MetaTable table, MetaAssociation association, object entity) where TOther : class
        {
            MetaTable other = MetaTable.Get(typeof(TOther));
            object[] values = association.ThisKey.Select(k => table.GetColumn(k).GetValue(entity)).ToArray();
            if (values.Any(v => v == null))
            {
                yield break;
            }
            string[] otherColumns = association.OtherKey.Select(k => other.GetColumn(k).ColumnName).ToArray();
            // A reference to a primary key that is already tracked needs no query.
            if (!association.IsMany && other.HasPrimaryKey &&
                other.PrimaryKey.Select(c => c.MemberName).SequenceEqual(association.OtherKey))
            {
                object known;
                if (_Identities.TryGetValue(other.GetKey(values.Select((v, i) => ValueConverter.ToType(v, other.GetColumn(association.OtherKey[i]).Type))), out known))
                {
                    yield return (TOther)known;
                    yield break;
                }
            }
            foreach (TOther related in Load<TOther>(otherColumns.Select((c, i) => new KeyValuePair<string, object>(c, values[i])).ToList()))
            {
                yield return related;
            }
        }

        #endregion

        #region Writing

        /// <summary>The pending inserts plus every new entity reachable through the associations of known ones.</summary>
        private List<object> CollectInserts()
        {
            var result = new List<object>(_PendingInserts);
            var queue = new Queue<object>(_Tracked.Keys.Concat(_PendingInserts));
            var seen = new HashSet<object>(queue, ReferenceEqualityComparer.Instance);
            while (queue.Count > 0)
            {
                object entity = queue.Dequeue();
                MetaTable table = MetaTable.Get(entity.GetType());
                foreach (MetaAssociation association in table.Associations)
                {
                    IEnumerable<object> related = association.IsMany
                        ? (association.GetSet(entity) == null ? Enumerable.Empty<object>() : association.GetSet(entity).LoadedEntities.Cast<object>())
                        : new[] { association.GetAssignedEntity(entity) };
                    foreach (object other in related.Where(o => o != null))
                    {
                        if (seen.Add(other))
                        {
                            queue.Enqueue(other);
                            if (!_Tracked.ContainsKey(other))
                            {
                                result.Add(other);
                            }
                        }
                    }
                }
            }
            return result;
        }

        private void Insert(object entity, List<object> inserts, HashSet<object> done, List<object> inserted, IDbTransaction transaction)
        {
            if (!done.Add(entity))
            {
                return;
            }
            MetaTable table = MetaTable.Get(entity.GetType());
            // The entity a foreign key points at is written first, and its key is copied into the foreign key.
            foreach (MetaAssociation association in table.Associations.Where(a => a.IsForeignKey && !a.IsMany))
            {
                object parent = association.GetAssignedEntity(entity);
                if (parent == null)
                {
                    continue;
                }
                if (inserts.Contains(parent))
                {
                    Insert(parent, inserts, done, inserted, transaction);
                }
                SyncForeignKey(table, association, entity, parent);
            }
            List<MetaColumn> columns = table.Columns.Where(c => !c.IsDbGenerated).ToList();
            using (IDbCommand command = Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "INSERT INTO " + _Vendor.Quote(table.TableName) +
                    " (" + string.Join(", ", columns.Select(c => _Vendor.Quote(c.ColumnName))) + ") VALUES (" +
                    string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
                for (int i = 0; i < columns.Count; i++)
                {
                    AddParameter(command, "@p" + i, columns[i].GetValue(entity));
                }
                WriteLog(command);
                command.ExecuteNonQuery();
            }
            MetaColumn generated = table.Columns.FirstOrDefault(c => c.SyncOnInsert);
            if (generated != null)
            {
                using (IDbCommand command = Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = _Vendor.IdentityQuery;
                    generated.SetValue(entity, command.ExecuteScalar());
                }
            }
            inserted.Add(entity);
        }

        private static void SyncForeignKey(MetaTable table, MetaAssociation association, object entity, object parent)
        {
            MetaTable parentTable = MetaTable.Get(parent.GetType());
            for (int i = 0; i < association.ThisKey.Length && i < association.OtherKey.Length; i++)
            {
                table.GetColumn(association.ThisKey[i]).SetValue(entity, parentTable.GetColumn(association.OtherKey[i]).GetValue(parent));
            }
        }

        /// <summary>Writes the columns that differ from the values read; a table without a primary key is not updated.</summary>
        private bool Update(object entity, object[] original, IDbTransaction transaction)
        {
            MetaTable table = MetaTable.Get(entity.GetType());
            if (!table.HasPrimaryKey)
            {
                return false;
            }
            foreach (MetaAssociation association in table.Associations.Where(a => a.IsForeignKey && !a.IsMany))
            {
                object parent = association.GetAssignedEntity(entity);
                if (parent != null)
                {
                    SyncForeignKey(table, association, entity, parent);
                }
            }
            var changed = new List<int>();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (!Equals(table.Columns[i].GetValue(entity), original[i]))
                {
                    changed.Add(i);
                }
            }
            if (changed.Count == 0)
            {
                return false;
            }
            using (IDbCommand command = Connection.CreateCommand())
            {
                command.Transaction = transaction;
                var keys = table.Columns.Select((c, i) => new { c, i }).Where(x => x.c.IsPrimaryKey).ToList();
                command.CommandText = "UPDATE " + _Vendor.Quote(table.TableName) + " SET " +
                    string.Join(", ", changed.Select(i => _Vendor.Quote(table.Columns[i].ColumnName) + " = @v" + i)) +
                    " WHERE " + string.Join(" AND ", keys.Select(k => _Vendor.Quote(k.c.ColumnName) + " = @k" + k.i));
                foreach (int i in changed)
                {
                    AddParameter(command, "@v" + i, table.Columns[i].GetValue(entity));
                }
                foreach (var k in keys)
                {
                    AddParameter(command, "@k" + k.i, original[k.i]);
                }
                WriteLog(command);
                command.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>
        /// Starts change tracking of a written entity (a table without a primary key is never updated). Its key
        /// is known only when no part of it is generated by the database without being copied back.
        /// </summary>
        private void Track(object entity)
        {
            MetaTable table = MetaTable.Get(entity.GetType());
            _Tracked[entity] = Snapshot(entity);
            if (table.HasPrimaryKey && !table.PrimaryKey.Any(c => c.IsDbGenerated && !c.SyncOnInsert))
            {
                _Identities[table.GetKey(entity)] = entity;
            }
        }

        private static object[] Snapshot(object entity)
        {
            return MetaTable.Get(entity.GetType()).Columns.Select(c => c.GetValue(entity)).ToArray();
        }

        #endregion

        private static void AddParameter(IDbCommand command, string name, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        private void WriteLog(IDbCommand command)
        {
            if (Log != null)
            {
                Log.WriteLine(command.CommandText);
            }
        }

        /// <summary>Opens a closed connection for one operation and closes it again afterwards.</summary>
        private sealed class ConnectionScope : IDisposable
        {
            private readonly IDbConnection _Connection;
            private readonly bool _Opened;

            public ConnectionScope(IDbConnection connection)
            {
                _Connection = connection;
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                    _Opened = true;
                }
            }

            public void Dispose()
            {
                if (_Opened)
                {
                    _Connection.Close();
                }
            }
        }
    }
}
