/*
 * Produces offline device identities from a SQLite-backed database, chosen by the MODE connection
 * property. Find sets a 5000 time-remaining value and the in-progress flag, then runs Run
 * synchronously, then reports zero time remaining. Run opens a database context, adds identities
 * to the base device list, and clears the in-progress flag. "List" adds one identity per stored
 * device, "Open" adds the single record whose name equals NAME, and "New" adds an identity with no
 * database lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using System.Data.SQLite;
using System.Data;
using System.Configuration;

namespace ProLink.DA.Offline {
	public class OfflineDeviceFinder : DeviceFinderBase, IDeviceFinder {
		#region Logging
		private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
		#endregion Logging

		private ProLinkDBContext _ProLinkDB;
		protected int _TimeRemaining = 0;
		/// <summary>
		/// The connection string is read from the DBConnectionString application setting once, when
		/// the finder is created.
		/// </summary>
		private readonly String _DBConnectionString = ConfigurationSettings.AppSettings["DBConnectionString"];

		/// <summary>
		/// ChannelFactory creates finders without arguments; Initialize then gives the connection properties.
		/// </summary>
		public OfflineDeviceFinder() {
		}

		public OfflineDeviceFinder(NamedProperties connectionProperties) {
			Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
			this.ConnectionProperties = connectionProperties;
		}

		public override void Initialize(NamedProperties connectionProperties) {
			base.Initialize(connectionProperties);
		}

		public int GetTimeRemaining() {
			return _TimeRemaining;
		}

		/// <summary>
		/// Searches for offline devices
		/// </summary>	 	
		public void Find() {
			// Because Run executes synchronously, the 5000 value is visible only while Run is in
			// progress.
			_TimeRemaining = 5000;
			log.Info("Offline Device Finder Start");
			//pre process steps
			this._IsInProgress = true;
			Run();
			_TimeRemaining = 0;
		}

		public void Run() {
			// Each Run opens a new database context, replacing any context from an earlier call.
			_ProLinkDB = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));

			string mode = ConnectionProperties["MODE"] as String;
			string offlineFolder = ConnectionProperties["NAME"] as String;

			// A MODE outside the three cases adds no devices but still clears the in-progress
			// flag.
			switch (mode) {
				case "List":
					foreach (var device in _ProLinkDB.OfflineDevice) {
						DeviceIdentity identit = new OfflineDeviceIdentity(ConnectionProperties);
						identit.SoftwareRevision = Convert.ToInt32(device.Version);
						identit.VendorCode = Convert.ToInt32(device.VendorCode);
						identit.DeviceTypeCode = Convert.ToInt32(device.TypeCode);
						identit["NAME"] = device.Name;
						identit["ID"] = device.UID.ToString();
						identit["PORT"] = "Offline";
						identit.DeviceTag = device.DeviceTag;
						identit.Address = Convert.ToInt32(device.Address);
						base.AddDeviceList(identit);
					}
					break;
				case "Open":
					log.Info("Offline Open Record: " +this.ConnectionProperties.ToString() );
					DeviceIdentity offlineDevice = new OfflineDeviceIdentity(this.ConnectionProperties);
					String offlineName = this.ConnectionProperties.GetFailSafeString("NAME");
					// Single throws if no stored device, or more than one, has exactly this name.
					var offlinedevice = _ProLinkDB.OfflineDevice.Where(device2 => device2.Name.Equals(offlineName)).Single();
					offlineDevice.SoftwareRevision = Convert.ToInt32(offlinedevice.Version);
					offlineDevice.VendorCode = Convert.ToInt32(offlinedevice.VendorCode);
					offlineDevice.DeviceTypeCode = Convert.ToInt32(offlinedevice.TypeCode);
					offlineDevice["NAME"] = offlinedevice.Name;
					base.AddDeviceList(offlineDevice);
					break;
				case "New":
					log.Info("Offline New Record: " + this.ConnectionProperties.ToString());
					DeviceIdentity newdeviceIdentity = new OfflineDeviceIdentity(this.ConnectionProperties);
					// For example, a NAME of "Site1" gives the port "FileSystemSite1".
					newdeviceIdentity.Port = "FileSystem" + offlineFolder;
					base.AddDeviceList(newdeviceIdentity);
					break;
			}

			//post process steps
			this._IsInProgress = false;
		}

		NamedProperties IDeviceFinder.ConnectionProperties {
			get { return base.ConnectionProperties; }
		}

		DiagnosticInfoCollection IDeviceFinder.GetErrors() {
			return base.GetErrors();
		}

	}
}
