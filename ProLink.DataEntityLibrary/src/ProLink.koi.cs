namespace ProLink.DataEntityLibrary {
	
	
	/// <summary>
	/// <para>This is a strong-typed <see cref="global::DbLinq.Data.Linq.DataContext"/> class for [ProLink].</para>
	/// </summary>
	public class ProLinkDBContext : global::DbLinq.Data.Linq.DataContext {
		
		/// <summary>
		/// <para>Initializes a new instance of the ProLinkDBContext class data context.</para>
		/// </summary>
		public ProLinkDBContext(string connectionString) : 
				base(connectionString) {
			
		}
		
		/// <summary>
		/// <para>Initializes a new instance of the ProLinkDBContext class data context.</para>
		/// </summary>
		public ProLinkDBContext(string connection, global::System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource) {
			
		}
		
		/// <summary>
		/// <para>Initializes a new instance of the ProLinkDBContext class data context.</para>
		/// </summary>
		public ProLinkDBContext(global::System.Data.IDbConnection connection, global::System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource) {
			
		}

		/// <summary>
		/// <para>[db=main, Table=DatabaseVersion]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.DatabaseVersion> DatabaseVersion {
			get {
				// The table name comes from the TableAttribute on the entity class, not from this
				// property's name.
				return this.GetTable<global::ProLink.DataEntityLibrary.DatabaseVersion>();
			}
		}

		/// <summary>
		/// <para>[db=main, Table=DataItemIndex]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.DataItemIndex> DataItemIndex {
			get {
				// DataItemID on these rows throws when set after DataItemValue is loaded or
				// assigned; link rows through the DataItemValue property instead.
				return this.GetTable<global::ProLink.DataEntityLibrary.DataItemIndex>();
			}
		}

		/// <summary>
		/// <para>[db=main, Table=DataItemValue]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.DataItemValue> DataItemValue {
			get {
				// Adding to or removing from DataItemIndex on a row also sets or clears each
				// child's DataItemValue and DataItemID.
				return this.GetTable<global::ProLink.DataEntityLibrary.DataItemValue>();
			}
		}

		/// <summary>
		/// <para>[db=main, Table=DeviceProperty]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.DeviceProperty> DeviceProperty {
			get {
				return this.GetTable<global::ProLink.DataEntityLibrary.DeviceProperty>();
			}
		}

		/// <summary>
		/// <para>[db=main, Table=MVData]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.MVData> MVData {
			get {
				// Both MVReport and RFMVReport on an MVData row write the same ReportID; setting
				// ReportID directly throws once MVReport is loaded or assigned.
				return this.GetTable<global::ProLink.DataEntityLibrary.MVData>();
			}
		}

		/// <summary>
		/// <para>[db=main, Table=MVDataSetData]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.MVDataSetData> MVDataSetData {
			get {
				// MVDataSetData maps ID without IsPrimaryKey and raises no change events, unlike
				// MVData or DataItemValue.
				return this.GetTable<global::ProLink.DataEntityLibrary.MVDataSetData>();
			}
		}


        /// <summary>
        /// <para>[db=main, Table=MVDeviceInfo]</para>
        /// </summary>
        public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.MVDeviceInfo> MVDeviceInfo
        {
            get
            {
                return this.GetTable<global::ProLink.DataEntityLibrary.MVDeviceInfo>();
            }
        }

		/// <summary>
		/// <para>[db=main, Table=MVReport]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.MVReport> MVReport {
			get {
				return this.GetTable<global::ProLink.DataEntityLibrary.MVReport>();
			}
		}

      
		/// <summary>
		/// <para>[db=main, Table=RFMVReport]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.RFMVReport> RFMVReport {
			get {
				return this.GetTable<global::ProLink.DataEntityLibrary.RFMVReport>();
			}
		}

		/// <summary>
		/// <para>[db=main, Table=MVTestInfo]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.MVTestInfo> MVTestInfo {
			get {
				return this.GetTable<global::ProLink.DataEntityLibrary.MVTestInfo>();
			}
		}

		/// <summary>
		/// <para>[db=main, Table=OfflineDevice]</para>
		/// </summary>
		public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.OfflineDevice> OfflineDevice {
			get {
				return this.GetTable<global::ProLink.DataEntityLibrary.OfflineDevice>();
			}
		}

		/// <summary>
		/// <para>[db=main, Table=KDV]</para>
		/// </summary>
        public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.Kdvdata> KDVData
		{
			get {
				// The property is named KDVData while its element type is Kdvdata; the queried
				// table follows the mapping on Kdvdata.
				return this.GetTable<global::ProLink.DataEntityLibrary.Kdvdata>();
			}
		}

        /// <summary>
        /// <para>[db=main, Table=KDVDeviceData]</para>
        /// </summary>
        public global::DbLinq.Data.Linq.Table<global::ProLink.DataEntityLibrary.KDVDeviceData> KdvDeviceData
        {
            get
            {
                return this.GetTable<global::ProLink.DataEntityLibrary.KDVDeviceData>();
            }
        }

        /// <summary>
        /// <para>Initializes a new instance of the ProLinkDBContext class.</para>
        /// </summary>
        /// <param name="connection">The connection.</param>
        public ProLinkDBContext(global::System.Data.IDbConnection connection)
            : 
                base(connection, new global::DbLinq.Sqlite.SqliteVendor()) {
            
        }
        
        /// <summary>
        /// Use this overload to choose the SQL dialect; the constructor taking only a connection
        /// always uses the SQLite vendor.
        /// </summary>
        public ProLinkDBContext(global::System.Data.IDbConnection connection, global::DbLinq.Vendor.IVendor sqlDialect) : 
                base(connection, sqlDialect) {
            
        }
        
        /// <summary>
        /// Here both the mapping source and the dialect are given, so neither falls back to a
        /// default.
        /// </summary>
        public ProLinkDBContext(global::System.Data.IDbConnection connection, global::System.Data.Linq.Mapping.MappingSource mappingSource, global::DbLinq.Vendor.IVendor sqlDialect) : 
                base(connection, mappingSource, sqlDialect) {
            
        }
    }
}
