/*
 * Maps two database tables to entity classes that a DbLinq data context can query and save. Every
 * column property setter raises PropertyChanging before storing a new value and PropertyChanged
 * after it, so a change tracker can snapshot the row and then mark it modified. RFMVReport is a
 * parent row keyed by a string ID and owns four EntitySet collections of child rows that are
 * joined on their ReportID. The callbacks on those sets set or clear each child's back reference
 * to the report. KDVDeviceData is a flat name/value row with a database-generated integer key and
 * a ReportID string, but this class declares no association for it.
 */
namespace ProLink.DataEntityLibrary
{
	using DbLinq.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// The Name here is the SQL table name. Each ColumnAttribute below pairs a property with its
	/// column and uses Storage to name the private field the mapper reads and writes directly.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="RFMVReport")]
	public class RFMVReport : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private string _cpHartUniqueID;
		private System.DateTime _dateTime;
		private string _id;
		private bool? _isOffline;
		private bool? _result;
		private int? _runNumber;
		private string _sensorSerialNumber;
		private int? _sourceType;
		private EntitySet<MVData> _MVData;
		private EntitySet<MVDataSetData> _MVDatasEtData;
		private EntitySet<MVDeviceInfo> _MVDeviceInfo;
		private EntitySet<MVTestInfo> _MVTestInfo;
		/// <summary>
		/// Each EntitySet gets an attach and a detach callback. Adding a child to a collection then
		/// runs the matching _Attach method, which points the child back at this report. Without
		/// these callbacks, children added through a collection would keep a null RFMVReport.
		/// </summary>
		public RFMVReport()
		{
			this._MVData = new EntitySet<MVData>(this.MVData_Attach, this.MVData_Detach);
			this._MVDatasEtData = new EntitySet<MVDataSetData>(this.MVDataSetData_Attach, this.MVDataSetData_Detach);
			this._MVDeviceInfo = new EntitySet<MVDeviceInfo>(this.MVDeviceInfo_Attach, this.MVDeviceInfo_Detach);
			this._MVTestInfo = new EntitySet<MVTestInfo>(this.MVTestInfo_Attach, this.MVTestInfo_Detach);
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_cpHartUniqueID", Name="CPHartUniqueID", DbType="nvarchar(50)", AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string CPHartUniqueID
		{
			get
			{
				return this._cpHartUniqueID;
			}
			set
			{
				// The guard means that assigning the current value raises no events, so the
				// tracker does not mark the row dirty. For strings, != compares contents, so an
				// equal but separate string instance is also ignored.
				if ((this._cpHartUniqueID != value))
				{
					this.SendPropertyChanging();
					this._cpHartUniqueID = value;
					this.SendPropertyChanged("CPHartUniqueID");
				}
			}
		}

		/// <summary>
		/// This is a non-nullable DateTime. A report whose DateTime is never assigned keeps
		/// default(DateTime), which is 0001-01-01.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_dateTime", Name="DateTime", DbType="datetime", AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public System.DateTime DateTime
		{
			get
			{
				return this._dateTime;
			}
			set
			{
				if ((this._dateTime != value))
				{
					this.SendPropertyChanging();
					this._dateTime = value;
					this.SendPropertyChanged("DateTime");
				}
			}
		}
		
		/// <summary>
		/// This is the primary key, and nothing here generates it: it is not marked IsDbGenerated,
		/// so the caller assigns it. The four associations below use it as ThisKey, so child rows
		/// link by storing this same string in their ReportID.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="nvarchar(100)", IsPrimaryKey=true, AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string ID
		{
			get
			{
				return this._id;
			}
			set
			{
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isOffline", Name="IsOffline", DbType="bit", AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public bool? IsOffline
		{
			get
			{
				return this._isOffline;
			}
			set
			{
				// On bool? this comparison is lifted, so null and false count as different.
				// Changing null to false raises both events, while false to false raises none.
				if ((this._isOffline != value))
				{
					this.SendPropertyChanging();
					this._isOffline = value;
					this.SendPropertyChanged("IsOffline");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_result", Name="Result", DbType="bit", AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public bool? Result
		{
			get
			{
				return this._result;
			}
			set
			{
				if ((this._result != value))
				{
					this.SendPropertyChanging();
					this._result = value;
					this.SendPropertyChanged("Result");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_runNumber", Name="RunNumber", DbType="INTEGER", AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public int? RunNumber
		{
			get
			{
				return this._runNumber;
			}
			set
			{
				if ((this._runNumber != value))
				{
					this.SendPropertyChanging();
					this._runNumber = value;
					this.SendPropertyChanged("RunNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sensorSerialNumber", Name="SensorSerialNumber", DbType="nvarchar(50)", AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string SensorSerialNumber
		{
			get
			{
				return this._sensorSerialNumber;
			}
			set
			{
				if ((this._sensorSerialNumber != value))
				{
					this.SendPropertyChanging();
					this._sensorSerialNumber = value;
					this.SendPropertyChanged("SensorSerialNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sourceType", Name="SourceType", DbType="integer", AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public int? SourceType
		{
			get
			{
				return this._sourceType;
			}
			set
			{
				if ((this._sourceType != value))
				{
					this.SendPropertyChanging();
					this._sourceType = value;
					this.SendPropertyChanged("SourceType");
				}
			}
		}
		
		/// <summary>
		/// This set holds the MVData rows whose ReportID equals this report's ID. The setter swaps
		/// the field directly without raising change events. Attach behaviour then comes from
		/// whatever callbacks the assigned set was built with.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_MVData", OtherKey="ReportID", ThisKey="ID", Name="fk_MVData_0")]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public EntitySet<MVData> MVData
		{
			get
			{
				return this._MVData;
			}
			set
			{
				this._MVData = value;
			}
		}
		
		/// <summary>
		/// The field name _MVDatasEtData must match the Storage string exactly. Renaming one
		/// without the other stops the mapper from finding the backing field.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_MVDatasEtData", OtherKey="ReportID", ThisKey="ID", Name="fk_MVDataSetData_0")]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public EntitySet<MVDataSetData> MVDataSetData
		{
			get
			{
				return this._MVDatasEtData;
			}
			set
			{
				this._MVDatasEtData = value;
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_MVDeviceInfo", OtherKey="ReportID", ThisKey="ID", Name="fk_MVDeviceInfo_0")]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public EntitySet<MVDeviceInfo> MVDeviceInfo
		{
			get
			{
				return this._MVDeviceInfo;
			}
			set
			{
				this._MVDeviceInfo = value;
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_MVTestInfo", OtherKey="ReportID", ThisKey="ID", Name="fk_MVTestInfo_0")]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public EntitySet<MVTestInfo> MVTestInfo
		{
			get
			{
				return this._MVTestInfo;
			}
			set
			{
				this._MVTestInfo = value;
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// A single shared args object with an empty property name is passed, so subscribers learn
		/// only that some property on this object is about to change, not which one.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, RFMVReport.emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Unlike the changing event, a new args object carrying the property name is created on
		/// each call.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Runs when an MVData is added to _MVData. Raising PropertyChanging on the report first
		/// lets the tracker treat the report as touched before the child's reference is set.
		/// </summary>
		private void MVData_Attach(MVData entity)
		{
			this.SendPropertyChanging();
			entity.RFMVReport = this;
		}
		
		/// <summary>
		/// Runs when a child is removed from the set. It clears the back reference so the child no
		/// longer points at this report.
		/// </summary>
		private void MVData_Detach(MVData entity)
		{
			this.SendPropertyChanging();
			entity.RFMVReport = null;
		}
		
		private void MVDataSetData_Attach(MVDataSetData entity)
		{
			this.SendPropertyChanging();
			entity.RFMVReport = this;
		}
		
		private void MVDataSetData_Detach(MVDataSetData entity)
		{
			this.SendPropertyChanging();
			entity.RFMVReport = null;
		}
		
		private void MVDeviceInfo_Attach(MVDeviceInfo entity)
		{
			this.SendPropertyChanging();
			entity.RFMVReport = this;
		}
		
		private void MVDeviceInfo_Detach(MVDeviceInfo entity)
		{
			this.SendPropertyChanging();
			entity.RFMVReport = null;
		}
		
		private void MVTestInfo_Attach(MVTestInfo entity)
		{
			this.SendPropertyChanging();
			entity.RFMVReport = this;
		}
		
		private void MVTestInfo_Detach(MVTestInfo entity)
		{
			this.SendPropertyChanging();
			entity.RFMVReport = null;
		}
		/// <summary>
		/// This is one static instance shared by every RFMVReport, so raising PropertyChanging
		/// allocates nothing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }

	/// <summary>
	/// Each row holds one named data item (DataItemName/DataItemValue) tagged with the ID of the
	/// report it belongs to.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="KDVDeviceData")]
	public class KDVDeviceData : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private int _id;
		private string _name;
		private string _reportID;
		private string _value;
		/// <summary>
		/// Unlike RFMVReport, this class has no associations, so the constructor has nothing to
		/// wire up.
		/// </summary>
		public KDVDeviceData()
		{
		}		
		/// <summary>
		/// IsDbGenerated means the database assigns this key on insert, so a new object starts with
		/// ID 0. AutoSync.Never asks the mapper not to read the value back after a save.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true, AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public int ID
		{
			get
			{
				return this._id;
			}
			set
			{
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		/// <summary>
		/// LINQ queries refer to this member as Name, while SQL uses the column DataItemName.
		/// CanBeNull=false declares that the column does not accept null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", Name="DataItemName", DbType="nvarchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				if ((this._name != value))
				{
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// This column has the same nvarchar(100) width as RFMVReport.ID. The link to a report
		/// rests only on matching string values, because this class declares no association.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reportID", Name="ReportID", DbType="nvarchar(100)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string ReportID
		{
			get
			{
				return this._reportID;
			}
			set
			{
				if ((this._reportID != value))
				{
					this.SendPropertyChanging();
					this._reportID = value;
					this.SendPropertyChanged("ReportID");
				}
			}
		}
		
		/// <summary>
		/// Value maps to DataItemValue. It is the only mapped column here without CanBeNull=false,
		/// so it may be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_value", Name="DataItemValue", DbType="nvarchar(50)", AutoSync=AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string Value
		{
			get
			{
				return this._value;
			}
			set
			{
				if ((this._value != value))
				{
					this.SendPropertyChanging();
					this._value = value;
					this.SendPropertyChanged("Value");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Like RFMVReport, this passes the shared empty-name args instead of the changing
		/// property's name.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, KDVDeviceData.emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
