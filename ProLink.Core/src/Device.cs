using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ProLink.Core.Util;
using NLog;

namespace ProLink.Core {
	/// <summary>
	/// A representation of a device, with a data source to serve its data.
	/// 
	/// This class supports notification of property changes through INotifyPropertyChanged,
	/// but only for the few properties that are managed by the underlying data source.
	/// </summary>
	public class Device: INotifyPropertyChanged, IDisposable {
		private static readonly Logger log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Indicates the number of loaded devices, eventually this should probably be managed by the Workbench
		/// </summary>
		public int DeviceCount { get; set; }

		#region DataInterface

		protected IDataSource _DataSource;

		public IDataSource DataSource {
			get { return this._DataSource; }
		}//DataSource


		public Device() {

		}
		/// <summary>
		/// The data source must not be null. Its byte order settings are always replaced with new
		/// default instances, overwriting any set earlier.
		/// </summary>
		public Device(IDataSource dataSource) {
			this._DataSource = dataSource;

			this._DataSource.FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
			this._DataSource.DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
		}//Device

		/// <summary>
		/// Attempts to read the specified item from the data source. Returns True if the read is successful.
		/// </summary>
		public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo) {
			// Single-slot arrays, matching the one item packed into the collection below; the data
			// source fills slot 0.
			ItemValueResult[] results = new ItemValueResult[1];

			DiagnosticInfo[] errors = new DiagnosticInfo[1];

			//sets default values just in case these aren't set.
			resultValue = new ItemValueResult(itemToRead.Name);
			resultValue.StatusCode = StatusCode.Bad;

			diagnosticInfo = new DiagnosticInfo();
			diagnosticInfo.StatusCode = StatusCode.Bad;

			//package the items to read in an item collection
			ItemCollection ic = new ItemCollection();
			ic.Add(itemToRead);

			StatusCode status = this.Read(context, ic, results, errors);

			// Both arrays have length 1, so slot 0 always replaces the Bad defaults above,
			// whatever the data source left in it.
			if (results.Length > 0) {
				//we requested only one item, so return only what the method was able to read.
				resultValue = results[0];
			}
			if (errors.Length > 0) {
				diagnosticInfo = errors[0];
			}
			//return the status from reading the item
			return status;
		}//Read



		/// <summary>
		/// Attempts to read the specified items from the data source. Returns True if the read is successful.
		/// </summary>
		private StatusCode Read(OperationContext context, ItemCollection itemCollection, ItemValueResult[] results, DiagnosticInfo[] di) {
			return this._DataSource.Read(context, itemCollection, results, di);
		}//Read


		public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo) {
			return this._DataSource.Write(context, itemToWrite, out result, out diagnosticInfo);
		}//Write

		/// <summary>
		/// Gets the device identity associated with the device.
		/// </summary>
		public DeviceIdentity Identity {
			get { 
				// Null-safe: yields null when there is no data source or it has no identity.
				return this.DataSource?.Identity;
			}
		}//Identity

		/// <summary>
		/// This property provides the ability to retrieve the device ID.
		/// </summary>
		public string DeviceID {
			get {
				// Unlike Identity, this throws when the data source or its identity is null.
				return this.DataSource.Identity.DeviceID;
			}
		}//DeviceID
		#endregion


		#region Data Dictionary
		/// <summary>
		/// The name of the definition XML file that represents this device.
		/// </summary>
		protected string _NDDADeviceConfigurationPath;

		/// <summary>
		/// The name of the definition XML file that represents this device.
		/// </summary>
		public string NDDADeviceConfigurationPath {
			get { return this._NDDADeviceConfigurationPath; }
			set { this._NDDADeviceConfigurationPath = value; }
		}//NDDADeviceDefinitionPath

		protected NDDADeviceConfiguration _NDDADeviceConfiguration;
		/// <summary>
		/// The configuration defition for this device.
		/// </summary>
		public NDDADeviceConfiguration NDDADeviceConfiguration {
			get { return this._NDDADeviceConfiguration; }
			set { this._NDDADeviceConfiguration = value; }
		}//NDDADeviceDefinition


		/// <summary>
		/// Load failures are logged, not thrown. The new, unloaded configuration stays assigned, so
		/// NDDADeviceConfiguration is non-null after this call either way.
		/// </summary>
		public void InitializeDeviceConfiguration() {
			try {
				this._NDDADeviceConfiguration = new NDDADeviceConfiguration();
				this._NDDADeviceConfiguration.Load(this._NDDADeviceConfigurationPath);
			} catch (Exception ex) {
				log.Error("Failed to load NDDA device configuration file" + this._NDDADeviceConfigurationPath, ex);
			}
		}//InitializeDeviceConfiguration
		#endregion

		#region NotifyPropertyChanged Support
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName) {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private int _DeviceStatus;
		public int DeviceStatus {
			get { return this._DeviceStatus; }
			set {
				// PropertyChanged is raised on every set, even when the value is unchanged.
				this._DeviceStatus = value;
				this.OnPropertyChanged("DeviceStatus");
			}
		}

		/// <summary>
		/// This value indicates if the device is really communication or if we are in simulator mode.
		/// Not a good place to have this, but it is usable.
		/// </summary>
		private int _DeviceCommunicationStatus;
		public int DeviceCommunicationStatus {
			get { return this._DeviceCommunicationStatus; }
			set {
				this._DeviceCommunicationStatus = value;
				this.OnPropertyChanged("DeviceCommunicationStatus");
			}
		}

		#endregion NotifyPropertyChanged Support

		#region IDisposable Members

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}//Dispose

		protected virtual void Dispose(bool disposable) {
			if (disposable) {

				//Clean up device configuration
				if (this._NDDADeviceConfiguration != null) {
					this._NDDADeviceConfiguration.Dispose();
					this._NDDADeviceConfiguration = null;
				}

				//Clean up
				if (this._DataSource != null && this.DeviceCount == 1) {
					this._DataSource.Dispose();
					this._DataSource = null;
				}
			}
		}//Dispose

		#endregion
	}//class

}
