namespace ProLink.DataEntityLibrary
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;




	/// <summary>
	/// <para>Class [DatabaseVersion]</para>
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="DatabaseVersion")]
	public partial class DatabaseVersion : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged {
		



		global::System.String _description;
		
		global::System.Int32 _id;
		
		global::System.Nullable<global::System.Int32> _majorVersion;
		
		global::System.Nullable<global::System.Int32> _minorVersion;
		
		
		/// <summary>
		/// Initializes a new instance of the DatabaseVersion class.
		/// </summary>
		public DatabaseVersion() 
		{
			OnCreated();
		}




		/// <summary>
		/// <para>[Column(Storage="_description", Name="Description", DbType="NVARCHAR(100)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_description", Name="Description", DbType="NVARCHAR(100)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public global::System.String Description
		{
			get
			{
				return this._description;
			}
			set
			{
				if ((this._description != value))
				{
					this.OnDescriptionChanging(value);
					this.SendPropertyChanging();
					this._description = value;
					this.SendPropertyChanged("Description");
					this.OnDescriptionChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_id", Name="ID", DbType="INTEGER", IsPrimaryKey=true, IsDbGenerated=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="INTEGER", IsPrimaryKey=true, IsDbGenerated=true, AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public global::System.Int32 ID
		{
			get
			{
				return this._id;
			}
			set
			{
				if ((this._id != value))
				{
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_majorVersion", Name="MajorVersion", DbType="INTEGER")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_majorVersion", Name="MajorVersion", DbType="INTEGER", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public global::System.Nullable<global::System.Int32> MajorVersion
		{
			get
			{
				return this._majorVersion;
			}
			set
			{
				if ((this._majorVersion != value))
				{
					this.OnMajorVersionChanging(value);
					this.SendPropertyChanging();
					this._majorVersion = value;
					this.SendPropertyChanged("MajorVersion");
					this.OnMajorVersionChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_minorVersion", Name="MinorVersion", DbType="INTEGER")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_minorVersion", Name="MinorVersion", DbType="INTEGER", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public global::System.Nullable<global::System.Int32> MinorVersion
		{
			get
			{
				return this._minorVersion;
			}
			set
			{
				if ((this._minorVersion != value))
				{
					this.OnMinorVersionChanging(value);
					this.SendPropertyChanging();
					this._minorVersion = value;
					this.SendPropertyChanged("MinorVersion");
					this.OnMinorVersionChanged();
				}
			}
			
		}
		#region INotifyPropertyChanging, INotifyPropertyChanged Members
		
		/// <summary>
		/// Implements the PropertyChanging event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		/// <summary>
		/// Implements the PropertyChanged event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Sends the PropertyChanging event.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			global::System.ComponentModel.PropertyChangingEventHandler temp = this.PropertyChanging;
			if ((temp != null))
			{
				temp(this, emptyChangingEventArgs);
			}
		}
		/// <summary>
		/// Sends the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected virtual void SendPropertyChanged(string propertyName)
		{
			global::System.ComponentModel.PropertyChangedEventHandler temp = this.PropertyChanged;
			if ((temp != null))
			{
				temp(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(String.Empty);
		#endregion
		partial void OnCreated();
		partial void OnDescriptionChanging(global::System.String value);
		partial void OnDescriptionChanged();
		partial void OnIDChanging(global::System.Int32 value);
		partial void OnIDChanged();
		partial void OnMajorVersionChanging(global::System.Nullable<global::System.Int32> value);
		partial void OnMajorVersionChanged();
		partial void OnMinorVersionChanging(global::System.Nullable<global::System.Int32> value);
		partial void OnMinorVersionChanged();
	}
	/// <summary>
	/// <para>Class [DataItemIndex]</para>
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="DataItemIndex")]
	public partial class DataItemIndex : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged {
		




		private int _dataItemID;
		
		private int _id;
		
		private string _name;
		
		private string _value;
		
		private global::DbLinq.Data.Linq.EntityRef<DataItemValue> _dataItemValue;
		/// <summary>
		/// Implements the OnCreated.
		/// </summary>
		public DataItemIndex()
		{

			OnCreated();
		}



		/// <summary>
		/// <para>[Column(Storage="_dataItemID", Name="DataItemID", DbType="integer")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_dataItemID", Name="DataItemID", DbType="integer", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public int DataItemID
		{
			get
			{
				return this._dataItemID;
			}
			set
			{
				if ((this._dataItemID != value))
				{
					if (this._dataItemValue.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnDataItemIDChanging(value);
					this.SendPropertyChanging();
					this._dataItemID = value;
					this.SendPropertyChanged("DataItemID");
					this.OnDataItemIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true, AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_name", Name="Name", DbType="nvarchar(255)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", Name="Name", DbType="nvarchar(255)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_value", Name="Value", DbType="nvarchar(1000)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_value", Name="Value", DbType="nvarchar(1000)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnValueChanging(value);
					this.SendPropertyChanging();
					this._value = value;
					this.SendPropertyChanged("Value");
					this.OnValueChanged();
				}
			}
			
		}


		/// <summary>
		/// <para>[Association(Storage="_dataItemValue", OtherKey="ID", ThisKey="DataItemID", Name="fk_DataItemIndex_0", IsForeignKey=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_dataItemValue", OtherKey="ID", ThisKey="DataItemID", Name="fk_DataItemIndex_0", IsForeignKey=true)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public DataItemValue DataItemValue
		{
			get
			{
				return this._dataItemValue.Entity;
			}
			set
			{
				if ((this._dataItemValue.Entity != value))
				{
					if ((this._dataItemValue.Entity != null))
					{
						global::ProLink.DataEntityLibrary.DataItemValue previousDataItemValue = this._dataItemValue.Entity;
						this._dataItemValue.Entity = null;
						previousDataItemValue.DataItemIndex.Remove(this);
					}
					this._dataItemValue.Entity = value;
					if ((value != null))
					{
						value.DataItemIndex.Add(this);
						this._dataItemID = value.ID;
					}
					else
					{
						this._dataItemID = default(int);
					}
				}
			}
			
		}
		#region INotifyPropertyChanging, INotifyPropertyChanged Members
		
		/// <summary>
		/// Implements the PropertyChanging event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		/// <summary>
		/// Implements the PropertyChanged event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Sends the PropertyChanging event.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			global::System.ComponentModel.PropertyChangingEventHandler temp = this.PropertyChanging;
			if ((temp != null))
			{
				temp(this, emptyChangingEventArgs);
			}
		}
		/// <summary>
		/// Sends the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected virtual void SendPropertyChanged(string propertyName)
		{
			global::System.ComponentModel.PropertyChangedEventHandler temp = this.PropertyChanged;
			if ((temp != null))
			{
				temp(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(String.Empty);
		#endregion
		partial void OnCreated();
		partial void OnDataItemIDChanging(int value);
		partial void OnDataItemIDChanged();
		partial void OnIDChanging(int value);
		partial void OnIDChanged();
		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnValueChanging(string value);
		partial void OnValueChanged();
	}
	/// <summary>
	/// <para>Class [DataItemValue]</para>
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="DataItemValue")]
	public partial class DataItemValue : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged {
		





		private int _deviceID;
		
		private int _id;
		
		private string _indexItemName;
		
		private string _name;
		
		private string _value;
		
		private global::DbLinq.Data.Linq.EntitySet<DataItemIndex> _dataItemIndex;
		
		private global::DbLinq.Data.Linq.EntityRef<OfflineDevice> _offlineDevice;
		/// <summary>
		/// Implements the OnCreated.
		/// </summary>
		public DataItemValue()
		{
			this._dataItemIndex = new global::DbLinq.Data.Linq.EntitySet<DataItemIndex>(new Action<DataItemIndex>(this.DataItemIndex_Attach), new Action<DataItemIndex>(this.DataItemIndex_Detach));
			OnCreated();
		}



		/// <summary>
		/// <para>[Column(Storage="_deviceID", Name="Device_ID", DbType="integer")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_deviceID", Name="Device_ID", DbType="integer", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public int DeviceID
		{
			get
			{
				return this._deviceID;
			}
			set
			{
				if ((this._deviceID != value))
				{
					this.OnDeviceIDChanging(value);
					this.SendPropertyChanging();
					this._deviceID = value;
					this.SendPropertyChanged("DeviceID");
					this.OnDeviceIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true, AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_indexItemName", Name="IndexItemName", DbType="nvarchar(255)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_indexItemName", Name="IndexItemName", DbType="nvarchar(255)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string IndexItemName
		{
			get
			{
				return this._indexItemName;
			}
			set
			{
				if ((this._indexItemName != value))
				{
					this.OnIndexItemNameChanging(value);
					this.SendPropertyChanging();
					this._indexItemName = value;
					this.SendPropertyChanged("IndexItemName");
					this.OnIndexItemNameChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_name", Name="Name", DbType="nvarchar(255)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", Name="Name", DbType="nvarchar(255)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_value", Name="Value", DbType="nvarchar(1000)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_value", Name="Value", DbType="nvarchar(1000)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnValueChanging(value);
					this.SendPropertyChanging();
					this._value = value;
					this.SendPropertyChanged("Value");
					this.OnValueChanged();
				}
			}
			
		}


		/// <summary>
		/// <para>[Association(Storage="_dataItemIndex", OtherKey="DataItemID", ThisKey="ID", Name="fk_DataItemIndex_0")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_dataItemIndex", OtherKey="DataItemID", ThisKey="ID", Name="fk_DataItemIndex_0")]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public global::DbLinq.Data.Linq.EntitySet<DataItemIndex> DataItemIndex
		{
			get
			{
				return this._dataItemIndex;
			}
			set
			{
				this._dataItemIndex = value;
			}
		}

		/// <summary>
		/// <para>[Association(Storage="_offlineDevice", OtherKey="ID", ThisKey="DeviceID", Name="fk_DataItemValue_0", IsForeignKey=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_offlineDevice", OtherKey="ID", ThisKey="DeviceID", Name="fk_DataItemValue_0", IsForeignKey=true)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public OfflineDevice OfflineDevice
		{
			get
			{
				return this._offlineDevice.Entity;
			}
			set
			{
				if ((this._offlineDevice.Entity != value))
				{
					if ((this._offlineDevice.Entity != null))
					{
						global::ProLink.DataEntityLibrary.OfflineDevice previousOfflineDevice = this._offlineDevice.Entity;
						this._offlineDevice.Entity = null;
						previousOfflineDevice.DataItemValue.Remove(this);
					}
					this._offlineDevice.Entity = value;
					if ((value != null))
					{
						value.DataItemValue.Add(this);
						this._deviceID = value.ID;
					}
					else
					{
						this._deviceID = default(int);
					}
				}
			}
			
		}
		#region INotifyPropertyChanging, INotifyPropertyChanged Members
		
		/// <summary>
		/// Implements the PropertyChanging event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		/// <summary>
		/// Implements the PropertyChanged event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Sends the PropertyChanging event.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			global::System.ComponentModel.PropertyChangingEventHandler temp = this.PropertyChanging;
			if ((temp != null))
			{
				temp(this, emptyChangingEventArgs);
			}
		}
		/// <summary>
		/// Sends the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected virtual void SendPropertyChanged(string propertyName)
		{
			global::System.ComponentModel.PropertyChangedEventHandler temp = this.PropertyChanged;
			if ((temp != null))
			{
				temp(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(String.Empty);
		#endregion
		partial void OnCreated();
		partial void OnDeviceIDChanging(int value);
		partial void OnDeviceIDChanged();
		partial void OnIDChanging(int value);
		partial void OnIDChanged();
		partial void OnIndexItemNameChanging(string value);
		partial void OnIndexItemNameChanged();
		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnValueChanging(string value);
		partial void OnValueChanged();

		private void DataItemIndex_Attach(DataItemIndex entity)
		{
			this.SendPropertyChanging();
			entity.DataItemValue = this;
		}
		
		private void DataItemIndex_Detach(DataItemIndex entity)
		{
			this.SendPropertyChanging();
			entity.DataItemValue = null;
		}
	}
	/// <summary>
	/// <para>Class [DeviceProperty]</para>
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="DeviceProperty")]
	public partial class DeviceProperty : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged {
		




		private int _deviceID;
		
		private int _id;
		
		private string _name;
		
		private string _value;
		
		private global::DbLinq.Data.Linq.EntityRef<OfflineDevice> _offlineDevice;
		/// <summary>
		/// Implements the OnCreated.
		/// </summary>
		public DeviceProperty()
		{

			OnCreated();
		}



		/// <summary>
		/// <para>[Column(Storage="_deviceID", Name="Device_ID", DbType="integer")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_deviceID", Name="Device_ID", DbType="integer", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public int DeviceID
		{
			get
			{
				return this._deviceID;
			}
			set
			{
				if ((this._deviceID != value))
				{
					this.OnDeviceIDChanging(value);
					this.SendPropertyChanging();
					this._deviceID = value;
					this.SendPropertyChanged("DeviceID");
					this.OnDeviceIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true, AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_name", Name="Name", DbType="nvarchar(255)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", Name="Name", DbType="nvarchar(255)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_value", Name="Value", DbType="char(1000)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_value", Name="Value", DbType="char(1000)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnValueChanging(value);
					this.SendPropertyChanging();
					this._value = value;
					this.SendPropertyChanged("Value");
					this.OnValueChanged();
				}
			}
			
		}


		/// <summary>
		/// <para>[Association(Storage="_offlineDevice", OtherKey="ID", ThisKey="DeviceID", Name="fk_DeviceProperty_0", IsForeignKey=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_offlineDevice", OtherKey="ID", ThisKey="DeviceID", Name="fk_DeviceProperty_0", IsForeignKey=true)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public OfflineDevice OfflineDevice
		{
			get
			{
				return this._offlineDevice.Entity;
			}
			set
			{
				if ((this._offlineDevice.Entity != value))
				{
					if ((this._offlineDevice.Entity != null))
					{
						global::ProLink.DataEntityLibrary.OfflineDevice previousOfflineDevice = this._offlineDevice.Entity;
						this._offlineDevice.Entity = null;
						previousOfflineDevice.DeviceProperty.Remove(this);
					}
					this._offlineDevice.Entity = value;
					if ((value != null))
					{
						value.DeviceProperty.Add(this);
						this._deviceID = value.ID;
					}
					else
					{
						this._deviceID = default(int);
					}
				}
			}
			
		}
		#region INotifyPropertyChanging, INotifyPropertyChanged Members
		
		/// <summary>
		/// Implements the PropertyChanging event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		/// <summary>
		/// Implements the PropertyChanged event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Sends the PropertyChanging event.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			global::System.ComponentModel.PropertyChangingEventHandler temp = this.PropertyChanging;
			if ((temp != null))
			{
				temp(this, emptyChangingEventArgs);
			}
		}
		/// <summary>
		/// Sends the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected virtual void SendPropertyChanged(string propertyName)
		{
			global::System.ComponentModel.PropertyChangedEventHandler temp = this.PropertyChanged;
			if ((temp != null))
			{
				temp(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(String.Empty);
		#endregion
		partial void OnCreated();
		partial void OnDeviceIDChanging(int value);
		partial void OnDeviceIDChanged();
		partial void OnIDChanging(int value);
		partial void OnIDChanged();
		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnValueChanging(string value);
		partial void OnValueChanged();
	}
	/// <summary>
	/// <para>Class [MVData]</para>
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="MVData")]
	public partial class MVData : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged {
		





		private int _id;
		
		private string _name;
		
		private string _reportID;
		
		private string _value;
		
		private global::DbLinq.Data.Linq.EntityRef<MVReport> _MVReport;
		
		private global::DbLinq.Data.Linq.EntityRef<RFMVReport> _RFMVReport;
		/// <summary>
		/// Implements the OnCreated.
		/// </summary>
		public MVData()
		{

			OnCreated();
		}



		/// <summary>
		/// <para>[Column(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true, AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_name", Name="Name", DbType="nvarchar(50)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", Name="Name", DbType="nvarchar(50)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_reportID", Name="ReportID", DbType="nvarchar(100)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reportID", Name="ReportID", DbType="nvarchar(100)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					if (this._MVReport.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnReportIDChanging(value);
					this.SendPropertyChanging();
					this._reportID = value;
					this.SendPropertyChanged("ReportID");
					this.OnReportIDChanged();
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_value", Name="Value", DbType="nvarchar(50)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_value", Name="Value", DbType="nvarchar(50)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never)]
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
					this.OnValueChanging(value);
					this.SendPropertyChanging();
					this._value = value;
					this.SendPropertyChanged("Value");
					this.OnValueChanged();
				}
			}
			
		}


		/// <summary>
		/// <para>[Association(Storage="_MVReport", OtherKey="ID", ThisKey="ReportID", Name="fk_MVData_0", IsForeignKey=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_MVReport", OtherKey="ID", ThisKey="ReportID", Name="fk_MVData_0", IsForeignKey=true)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public MVReport MVReport
		{
			get
			{
				return this._MVReport.Entity;
			}
			set
			{
				if ((this._MVReport.Entity != value))
				{
					if ((this._MVReport.Entity != null))
					{
						global::ProLink.DataEntityLibrary.MVReport previousMVReport = this._MVReport.Entity;
						this._MVReport.Entity = null;
						previousMVReport.MVData.Remove(this);
					}
					this._MVReport.Entity = value;
					if ((value != null))
					{
						value.MVData.Add(this);
						this._reportID = value.ID;
					}
					else
					{
						this._reportID = default(string);
					}
				}
			}
			
		}

		[global::System.Diagnostics.DebuggerNonUserCode()]
		public RFMVReport RFMVReport
		{
			get
			{
				return this._RFMVReport.Entity;
			}
			set
			{
				if ((this._RFMVReport.Entity != value))
				{
					if ((this._RFMVReport.Entity != null))
					{
						global::ProLink.DataEntityLibrary.RFMVReport previousRFMVReport = this._RFMVReport.Entity;
						this._RFMVReport.Entity = null;
						previousRFMVReport.MVData.Remove(this);
					}
					this._RFMVReport.Entity = value;
					if ((value != null))
					{
						value.MVData.Add(this);
						this._reportID = value.ID;
					}
					else
					{
						this._reportID = default(string);
					}
				}
			}
			
		}
		#region INotifyPropertyChanging, INotifyPropertyChanged Members
		
		/// <summary>
		/// Implements the PropertyChanging event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		/// <summary>
		/// Implements the PropertyChanged event.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Sends the PropertyChanging event.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			global::System.ComponentModel.PropertyChangingEventHandler temp = this.PropertyChanging;
			if ((temp != null))
			{
				temp(this, emptyChangingEventArgs);
			}
		}
		/// <summary>
		/// Sends the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected virtual void SendPropertyChanged(string propertyName)
		{
			global::System.ComponentModel.PropertyChangedEventHandler temp = this.PropertyChanged;
			if ((temp != null))
			{
				temp(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(String.Empty);
		#endregion
		partial void OnCreated();
		partial void OnIDChanging(int value);
		partial void OnIDChanged();
		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnReportIDChanging(string value);
		partial void OnReportIDChanged();
		partial void OnValueChanging(string value);
		partial void OnValueChanged();
	}
	/// <summary>
	/// <para>Class [MVDataSetData]</para>
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="MVDataSetData")]
	public class MVDataSetData {
		





		private int _id;
		
		private string _name;
		
		private string _reportID;
		
		private string _value;
		
		private global::DbLinq.Data.Linq.EntityRef<MVReport> _MVReport;
		
		private global::DbLinq.Data.Linq.EntityRef<RFMVReport> _RFMVReport;
		/// <summary>
		/// Initializes a new instance of the MVDataSetData class.
		/// </summary>
		public MVDataSetData() 
		{
		}



		/// <summary>
		/// <para>[Column(Storage="_id", Name="ID", DbType="integer")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="integer", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this._id = value;
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_name", Name="Name", DbType="nvarchar(50)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", Name="Name", DbType="nvarchar(50)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					this._name = value;
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_reportID", Name="ReportID", DbType="nvarchar(100)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reportID", Name="ReportID", DbType="nvarchar(100)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never, CanBeNull=false)]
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
					if (this._MVReport.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this._reportID = value;
				}
			}
			
		}

		/// <summary>
		/// <para>[Column(Storage="_value", Name="Value", DbType="nvarchar(50)")]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_value", Name="Value", DbType="nvarchar(50)", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Never)]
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
					this._value = value;
				}
			}
			
		}


		/// <summary>
		/// <para>[Association(Storage="_MVReport", OtherKey="ID", ThisKey="ReportID", Name="fk_MVDataSetData_0", IsForeignKey=true)]</para>
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_MVReport", OtherKey="ID", ThisKey="ReportID", Name="fk_MVDataSetData_0", IsForeignKey=true)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public MVReport MVReport
		{
			get
			{
				return this._MVReport.Entity;
			}
			set
			{
				if ((this._MVReport.Entity != value))
				{
					if ((this._MVReport.Entity != null))
					{
						global::ProLink.DataEntityLibrary.MVReport previousMVReport = this._MVReport.Entity;
						this._MVReport.Entity = null;
						previousMVReport.MVDataSetData.Remove(this);
					}
					this._MVReport.Entity = value;
					if ((value != null))
					{
						value.MVDataSetData.Add(this);
						this._reportID = value.ID;
					}
					else
					{
						this._reportID = default(string);
					}
				}
			}
			
		}

		[global::System.Diagnostics.DebuggerNonUserCode()]
		public RFMVReport RFMVReport
		{
			get
			{
				return this._RFMVReport.Entity;
			}
			set
			{
				if ((this._RFMVReport.Entity != value))
				{
					if ((this._RFMVReport.Entity != null))
					{
						global::ProLink.DataEntityLibrary.RFMVReport previousRFMVReport = this._RFMVReport.Entity;
						this._RFMVReport.Entity = null;
						previousRFMVReport.MVDataSetData.Remove(this);
					}
					this._RFMVReport.Entity = value;
					if ((value != null))
					{
						value.MVDataSetData.Add(this);
						this._reportID = value.ID;
					}
					else
					{
						this._reportID = default(string);
					}
				}
			}
			
		}
	}
}
