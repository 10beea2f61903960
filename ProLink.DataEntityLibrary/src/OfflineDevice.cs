/*
 * OfflineDevice maps one row of the OfflineDevice table to an object for DbLinq, with each column
 * held in a private field and exposed through a property. Each column setter compares the new
 * value with the stored one and, only when they differ, raises PropertyChanging before storing and
 * PropertyChanged after, so a listener sees the old state first. Two EntitySet collections hold
 * the DataItemValue and DeviceProperty rows whose DeviceID matches this ID. The constructor wires
 * their attach and detach callbacks, so adding or removing a child also sets or clears that
 * child's OfflineDevice reference.
 */
using System;
using DbLinq.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;

namespace ProLink.DataEntityLibrary
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="OfflineDevice")]
	public class OfflineDevice : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared args object with an empty property name is reused for every PropertyChanging
		/// raise, so listeners learn only that this object is about to change, not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _address;
		
		private System.DateTime _created;
		
		private string _deviceTag;
		
		private string _deviceType;
		
		private int _id;
		
		private string _name;
		
		private string _typeCode;
		
		private string _uid;
		
		private System.DateTime _updated;
		
		private string _vendorCode;
		
		private string _vendorName;
		
		private string _version;
		
		/// <summary>
		/// Holds the DataItemValue rows linked through the association on the DataItemValue
		/// property; created once per instance in the constructor.
		/// </summary>
		private EntitySet<DataItemValue> _dataItemValue;
		
		private EntitySet<DeviceProperty> _deviceProperty;

		/// <summary>
		/// The resource provider the offline screens give the offline configurations, one for all of them.
		/// </summary>
		public static ProLink.Core.IResourceProvider ResourceProvider { get; set; }

		/// <summary>
		/// The callbacks are bound here so that every instance's child sets keep each child's
		/// OfflineDevice reference in step with membership from the start.
		/// </summary>
		public OfflineDevice()
		{
			this._dataItemValue = new EntitySet<DataItemValue>(new Action<DataItemValue>(this.DataItemValue_Attach), new Action<DataItemValue>(this.DataItemValue_Detach));
			this._deviceProperty = new EntitySet<DeviceProperty>(new Action<DeviceProperty>(this.DeviceProperty_Attach), new Action<DeviceProperty>(this.DeviceProperty_Detach));
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_address", Name="Address", DbType="varchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string Address
		{
			get
			{
				return this._address;
			}
			set
			{
				// String != compares contents, so assigning an equal string, such as "A1" over
				// "A1", raises no events and leaves the field as it is.
				if ((this._address != value))
				{
					this.SendPropertyChanging();
					this._address = value;
					this.SendPropertyChanged("Address");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_created", Name="Created", DbType="datetime", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public System.DateTime Created
		{
			get
			{
				return this._created;
			}
			set
			{
				// DateTime != compares ticks only, so a value differing from the stored one only
				// in Kind counts as equal and raises no events.
				if ((this._created != value))
				{
					this.SendPropertyChanging();
					this._created = value;
					this.SendPropertyChanged("Created");
				}
			}
		}        
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_deviceTag", Name="DeviceTag", DbType="varchar(255)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string DeviceTag
		{
			get
			{
				return this._deviceTag;
			}
			set
			{
				if ((this._deviceTag != value))
				{
					this.SendPropertyChanging();
					this._deviceTag = value;
					this.SendPropertyChanged("DeviceTag");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_deviceType", Name="DeviceType", DbType="varchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string DeviceType
		{
			get
			{
				return this._deviceType;
			}
			set
			{
				if ((this._deviceType != value))
				{
					this.SendPropertyChanging();
					this._deviceType = value;
					this.SendPropertyChanged("DeviceType");
				}
			}
		}
		
		/// <summary>
		/// ID is the primary key and is marked as generated by the database; it is also ThisKey for
		/// both associations, so the children that match are those whose DeviceID equals this
		/// value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", Name="ID", DbType="integer", IsPrimaryKey=true, IsDbGenerated=true, AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public int ID
		{
			get
			{
				return this._id;
			}
			// Same compare-then-notify pattern as the other columns; an int assignment equal to
			// the current ID raises nothing.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", Name="Name", DbType="varchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_typeCode", Name="TypeCode", DbType="varchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string TypeCode
		{
			get
			{
				return this._typeCode;
			}
			set
			{
				if ((this._typeCode != value))
				{
					this.SendPropertyChanging();
					this._typeCode = value;
					this.SendPropertyChanged("TypeCode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_uid", Name="UID", DbType="varchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string UID
		{
			get
			{
				return this._uid;
			}
			set
			{
				if ((this._uid != value))
				{
					this.SendPropertyChanging();
					this._uid = value;
					this.SendPropertyChanged("UID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_updated", Name="Updated", DbType="datetime", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public System.DateTime Updated
		{
			get
			{
				return this._updated;
			}
			set
			{
				if ((this._updated != value))
				{
					this.SendPropertyChanging();
					this._updated = value;
					this.SendPropertyChanged("Updated");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_vendorCode", Name="VendorCode", DbType="varchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string VendorCode
		{
			get
			{
				return this._vendorCode;
			}
			set
			{
				if ((this._vendorCode != value))
				{
					this.SendPropertyChanging();
					this._vendorCode = value;
					this.SendPropertyChanged("VendorCode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_vendorName", Name="VendorName", DbType="varchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string VendorName
		{
			get
			{
				return this._vendorName;
			}
			set
			{
				if ((this._vendorName != value))
				{
					this.SendPropertyChanging();
					this._vendorName = value;
					this.SendPropertyChanged("VendorName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_version", Name="Version", DbType="varchar(50)", AutoSync=AutoSync.Never, CanBeNull=false)]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public string Version
		{
			get
			{
				return this._version;
			}
			set
			{
				if ((this._version != value))
				{
					this.SendPropertyChanging();
					this._version = value;
					this.SendPropertyChanged("Version");
				}
			}
		}
		
		/// <summary>
		/// Links this device's ID to DeviceID on DataItemValue; a DataItemValue row with DeviceID 7
		/// belongs to the device whose ID is 7.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_dataItemValue", OtherKey="DeviceID", ThisKey="ID", Name="fk_DataItemValue_0")]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public EntitySet<DataItemValue> DataItemValue
		{
			get
			{
				return this._dataItemValue;
			}
			// Assigning replaces the whole set and raises no change events; the callbacks wired in
			// the constructor belong to the old set, so a new set keeps back-references in step
			// only if it was built with its own callbacks.
			set
			{
				this._dataItemValue = value;
			}
		}
		
		/// <summary>
		/// Links this device's ID to DeviceID on DeviceProperty in the same way as the
		/// DataItemValue association.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Storage="_deviceProperty", OtherKey="DeviceID", ThisKey="ID", Name="fk_DeviceProperty_0")]
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public EntitySet<DeviceProperty> DeviceProperty
		{
			get
			{
				return this._deviceProperty;
			}
			// Replaces the set directly, with no events and without carrying over the
			// constructor's attach and detach callbacks.
			set
			{
				this._deviceProperty = value;
			}
		}
		
		/// <summary>
		/// Raised with the shared empty-name args before any column value or child membership
		/// changes.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raised after a column value changes, carrying that column's property name.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		
		#region Functions
		
		/// <summary>
		/// Raises nothing when no handler is subscribed; otherwise passes the shared empty-name
		/// args.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Builds new args on each call so the handler receives the name of the property just
		/// changed.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Called when a DataItemValue is added to this device's set; it signals a pending change
		/// on this device, then points the child at this device.
		/// </summary>
		private void DataItemValue_Attach(DataItemValue entity)
		{
			this.SendPropertyChanging();
			entity.OfflineDevice = this;
		}
		
		/// <summary>
		/// Called when a DataItemValue leaves the set; it signals a pending change, then clears the
		/// child's OfflineDevice reference to null.
		/// </summary>
		private void DataItemValue_Detach(DataItemValue entity)
		{
			this.SendPropertyChanging();
			entity.OfflineDevice = null;
		}
		
		/// <summary>
		/// Same as the DataItemValue attach, for DeviceProperty children added to the set.
		/// </summary>
		private void DeviceProperty_Attach(DeviceProperty entity)
		{
			this.SendPropertyChanging();
			entity.OfflineDevice = this;
		}
		
		/// <summary>
		/// Same as the DataItemValue detach, for DeviceProperty children removed from the set.
		/// </summary>
		private void DeviceProperty_Detach(DeviceProperty entity)
		{
			this.SendPropertyChanging();
			entity.OfflineDevice = null;
		}
		#endregion
	}
}
