/*
 * Offline-mode reading and writing for a device data source, built on members shared across the
 * partial class such as valueCollection, configurationLoaddataValueSection, Save, ReadFromDB and
 * the collection-returning Read. The single-item Write wraps the collection Write, which checks
 * each item against the device configuration. It then applies side writes by device type:
 * well-index mirroring for type 65 and sensor-slot tracking for type 24. Finally it saves the
 * item. The array-based Read and Write fill caller-supplied arrays by position and then derive one
 * diagnostic entry per filled slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using System.Data.SQLite;
using System.Diagnostics;
using NLog;
using ProLink.DA;
using System.IO.Ports;
using System.Configuration;
using System.Xml.Linq;

namespace ProLink.DA.Offline {
	public partial class OfflineDataSource : DataSource, IDataSource, IDisposable {
		#region Logging
		private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
		#endregion Logging

		private static Object _Lock = new object();

		/// <summary>
		/// Adds the item.
		/// </summary>
		/// <param name="_ItemValueResult">The _ item value result.</param>
		private void AddItem(ItemValueResult _ItemValueResult) {
			Update_AddItem(_ItemValueResult);
		}

		private void AddItem(DataItemValue dataItemvalue) {
			// Replacement by name: only the first entry with a matching name is removed, and the
			// new value is appended at the end rather than kept in the old position.
			DataItemValue itemvalue = (from i in valueCollection where i.Name == dataItemvalue.Name select i).FirstOrDefault();
			if (itemvalue == null) {
				valueCollection.Add(dataItemvalue);
			} else {
				valueCollection.Remove(itemvalue);
				valueCollection.Add(dataItemvalue);
			}
		}

		private ItemValueResult GetItem(string dataitemname) {
			ItemValueResult _ItemValueResult = new ItemValueResult();
			_ItemValueResult.Name = dataitemname;
			DataItemValue itemvalue = (from i in this.valueCollection where i.Name == dataitemname select i).FirstOrDefault();
			if (itemvalue != null) {
				_ItemValueResult.Value = itemvalue.Value;
			} else {
				// A name with no stored entry reads as 0, so callers cannot tell an absent item
				// from a stored zero.
				_ItemValueResult.Value = 0;

			}

			return _ItemValueResult;
		}
		/// <summary>
		/// Performs the Write. 
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemsToWrite"></param>
		/// <param name="results"></param>
		/// <param name="diagnosticInfo"></param>
		/// <returns></returns>
		public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
			out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo) {
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
			StatusCode statuscode = StatusCode.Good;
			results = new ItemResultCollection();
			// This overload never produces diagnostics; the out value is always null.
			diagnosticInfo = null;

			foreach (ItemValue itemvalue in itemsToWrite) {
				// Items unknown to the device configuration are logged and skipped without a
				// result entry, so results can end up shorter than itemsToWrite.
				if ((this.DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemvalue.Name) == null) {
					log.Error("Could not find the item in the device configuration " + itemvalue.Name);
					continue;
				}
				// For device type 65, an item flagged as a well index is also written under
				// Name[n], where n is the current WellCfgIndex. Nothing is mirrored when the index
				// is 0. The indexed name comes from the item definition name.
				if (configurationLoaddataValueSection != null && (base.Identity.DeviceTypeCode == 65)) {
					ItemValueDefinition itemValueDefAdvZeroOp = configurationLoaddataValueSection.GetElement(itemvalue.Name) as ItemValueDefinition;
					if (itemValueDefAdvZeroOp != null && itemValueDefAdvZeroOp.IsWellIndex) {
						ItemCollection itemvalueCollection = new ProLink.Core.ItemCollection();
						itemvalueCollection.Add(new Item("WellCfgIndex"));
						DiagnosticInfoCollection _diagnosticvalueinfo;
						ItemValueResultCollection _readValues;
						Read(new OperationContext(), itemvalueCollection, out _readValues, out _diagnosticvalueinfo);
						if (_readValues != null && _readValues[0].Value != null && _readValues[0].Value.ToString() != "0") {
							string itemcmd = itemValueDefAdvZeroOp.Name + "[" + _readValues[0].Value.ToString() + "]";
							Item item = new Item(itemcmd);
							ItemResult results1; DiagnosticInfo diagnosticInfo1;
							// The mirrored write goes through the single-item Write, which
							// re-enters this method, so the indexed name is validated and saved
							// like any item; its result is discarded.
							Write(new OperationContext(), new ItemValue(itemcmd, itemvalue.Value.ToString()), out results1, out diagnosticInfo1);

						}
					}
				}
				// For device type 24, when the definition has both sensor slots set, SensorIndexSP
				// decides where the written value is recorded. An index of "0" stores it in
				// Sensor1Data and "1" stores it in Sensor2Data. Any other index records nothing.
				// This changes the definition object returned by the configuration section.
				if (configurationLoaddataValueSection != null && (base.Identity.DeviceTypeCode == 24)) {
					ItemValueDefinition itemValueDef = configurationLoaddataValueSection.GetElement(itemvalue.Name) as ItemValueDefinition;
					if (itemValueDef != null) {
						if (itemValueDef.Sensor1Data != null && itemValueDef.Sensor2Data != null) {
							ItemCollection itemvalueCollection = new ProLink.Core.ItemCollection();
							itemvalueCollection.Add(new Item("SensorIndexSP"));
							DiagnosticInfoCollection _diagnosticvalueinfo;
							ItemValueResultCollection _readValues;
							Read(new OperationContext(), itemvalueCollection, out _readValues, out _diagnosticvalueinfo);
							if (_readValues != null && _readValues[0].Value != null) {
								if (_readValues[0].Value.ToString() == "0") {
									itemValueDef.Sensor1Data = itemvalue.Value.ToString();
								} else {
									if (_readValues[0].Value.ToString() == "1") {
										itemValueDef.Sensor2Data = itemvalue.Value.ToString();
									}
								}
							}
						}
					}
				}
				ItemResult itemResult = this.Save(itemvalue);
				// The first bad save returns Bad at once. Earlier items stay saved and results
				// holds only the items before the failure.
				if (!StatusCode.IsGood(itemResult.StatusCode)) {
					return StatusCode.Bad;
				}
				try {
					results.Add(itemResult);
				} catch (Exception ex) {
					log.Error("Error while writing offline data to database", ex);
				}
			}

			// Nothing in the loop changes statuscode, so every path that reaches here returns
			// Good.
			return statuscode;
		}

		/// <summary>
		/// Perform the Write
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemToWrite"></param>
		/// <param name="result"></param>
		/// <param name="diagnosticInfo"></param>
		/// <returns></returns>
		public StatusCode Write(OperationContext context, ItemValue itemToWrite,
			out ItemResult result, out DiagnosticInfo diagnosticInfo) {
			Guard.ArgumentNotNull(context, "context");
			Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
			StatusCode statuscode = StatusCode.Good;
			ItemValueCollection _itemToWrite = new ItemValueCollection();
			_itemToWrite.Add(itemToWrite);
			ItemResultCollection _results = null;
			DiagnosticInfoCollection _diagnosticInfos = new DiagnosticInfoCollection();
			diagnosticInfo = null;

			result = null;
			StatusCode _statuscode = Write(context, _itemToWrite, out _results, out _diagnosticInfos);
			if (StatusCode.IsGood(_statuscode)) {
				// If the item was skipped as unknown to the configuration, the inner results are
				// empty and result stays null even though the status is Good.
				if (_results != null && _results.Count > 0) {
					result = _results[0];
				}
				if (diagnosticInfo != null && _diagnosticInfos.Count > 0) {
					diagnosticInfo = _diagnosticInfos[0];
				}
			}

			// The status from the collection Write is passed through unchanged.
			return _statuscode;
		}

		/// <summary>
		/// Disconnect Process
		/// </summary>
		public void Disconnect() {
			log.Info("Processing disconnect for offline mode");
		}

		/// <summary>
		/// Read operation to see the database record
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemsToRead"></param>
		/// <param name="values"></param>
		/// <param name="diagnosticInfos"></param>
		/// <returns></returns>
		public StatusCode Read(OperationContext context, ItemCollection itemsToRead,
						ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos) {
			// The values and diagnosticInfos arrays are filled by position, one slot per item in
			// itemsToRead order.
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
			StatusCode statuscode = StatusCode.Good;
			var index = 0;
			foreach (Item item in itemsToRead) {
				NDDADeviceConfiguration nddaConfig = this.DeviceConfiguration as NDDADeviceConfiguration;
				// validate setup before moving further
				if (nddaConfig == null) {
					// Without an NDDA configuration the loop stops before filling any slot, and
					// the method still returns Good.
					break;
				}

				//get the set up
				if (nddaConfig.GetDataItemTag(item.Name) == null) {
					log.Error("Could not find the item in the device configuration " + item.Name);
					ItemValueResult valueresult = new ItemValueResult(new ItemIdentifier(item.Name));
					valueresult.StatusCode = Core.StatusCode.BadDataNotAvailable;
					// An unknown item still takes its slot, marked BadDataNotAvailable, so later
					// items keep their positions.
					values[index] = valueresult;
					index++;
					continue;
				} else {
					try {
						ItemValueResult valueResult = null;
						//Get From DB
						ReadFromDB(item, out valueResult);
						// A database lookup that produces no result is reported as
						// BadDataNotAvailable instead of leaving the slot null.
						if (valueResult == null) {
							valueResult = new ItemValueResult(new ItemIdentifier(item.Name));
							valueResult.StatusCode = Core.StatusCode.BadDataNotAvailable;
						}
						//assign the value
						values[index] = valueResult;
						index++;
					} catch (Exception ex) {
						// On an exception the slot stays null, but the index still advances so
						// later items keep their positions.
						index++;
						log.Error("Exception Captured", ex);
					}
				}
			}

			//Assign the diagnostic values
			index = 0;
			// A diagnostic entry is created only for non-null value slots, copying that slot's
			// status; other diagnostic slots are left as the caller passed them.
			foreach (ItemValueResult item in values) {
				if (item != null) {
					DiagnosticInfo info = new DiagnosticInfo();
					info.StatusCode = item.StatusCode;
					diagnosticInfos[index] = info;
				}
				index++;
			}

			// Per-item failures appear only in the arrays; the return value is always Good.
			return statuscode;
		}

		/// <summary>
		/// Write to an address, not supported in offline mode
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemsToWrite"></param>
		/// <param name="results"></param>
		/// <param name="diagnosticInfos"></param>
		/// <returns></returns>
		public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos, int address) {
			throw new NotSupportedException();
		}


		/// <summary>
		/// Write operation to load data to database
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemsToWrite"></param>
		/// <param name="results"></param>
		/// <param name="diagnosticInfos"></param>
		/// <returns></returns>
		public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
			ItemResult[] results, DiagnosticInfo[] diagnosticInfos) {
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
			StatusCode statuscode = StatusCode.Good;
			var index = 0;

			foreach (ItemValue item in itemsToWrite) {
				NDDADeviceConfiguration nddaConfig = this.DeviceConfiguration as NDDADeviceConfiguration;
				// validate setup before moving further
				if (nddaConfig == null) {
					// Without an NDDA configuration nothing is written and no result slots are
					// filled.
					break;
				}
				//get the set up
				if (this.DeviceConfiguration is NDDADeviceConfiguration) {
					NDDADeviceConfiguration nddadeviceconfiguration = (NDDADeviceConfiguration)this.DeviceConfiguration;
					if (nddadeviceconfiguration.GetDataItemTag(item.Name) == null) {
						log.Error("Could not find the item in the device configuration " + item.Name);
						ItemResult itemresult = new ItemResult(new ItemIdentifier(item.Name));
						itemresult.StatusCode = Core.StatusCode.BadNodeIdInvalid;
						// An unknown item gets BadNodeIdInvalid in its own slot, and the loop
						// moves on without saving it.
						results[index] = itemresult;
						index++;
						continue;
					}
				}
				// When the definition names a DuplicateData item, the same value is first written
				// under that name through the single-item Write, before this item is saved.
				if (configurationLoaddataValueSection != null) {
					ItemValueDefinition itemValueDef = configurationLoaddataValueSection.GetElement(item.Name) as ItemValueDefinition;
					if (itemValueDef != null && itemValueDef.DuplicateData != null) {
						ItemResult results1; DiagnosticInfo diagnosticInfo;
						Write(new OperationContext(), new ItemValue(itemValueDef.DuplicateData, item.Value), out results1, out diagnosticInfo);
					}
				}
				// Same well-index mirroring as the collection-returning Write; the indexed name
				// comes from the item definition.
				if (configurationLoaddataValueSection != null && (base.Identity.DeviceTypeCode == 65)) {
					ItemValueDefinition itemValueDefAdvZeroOp = configurationLoaddataValueSection.GetElement(item.Name) as ItemValueDefinition;
					if (itemValueDefAdvZeroOp != null && itemValueDefAdvZeroOp.IsWellIndex) {
						ItemCollection itemvalueCollection = new ProLink.Core.ItemCollection();
						itemvalueCollection.Add(new Item("WellCfgIndex"));
						DiagnosticInfoCollection _diagnosticvalueinfo;
						ItemValueResultCollection _readValues;
						Read(new OperationContext(), itemvalueCollection, out _readValues, out _diagnosticvalueinfo);
						if (_readValues != null && _readValues[0].Value != null && _readValues[0].Value.ToString() != "0") {
							string itemcmd = itemValueDefAdvZeroOp.Name + "[" + _readValues[0].Value.ToString() + "]";
							Item item1 = new Item(itemcmd);
							ItemResult results1; DiagnosticInfo diagnosticInfo;
							Write(new OperationContext(), new ItemValue(itemcmd, item.Value.ToString()), out results1, out diagnosticInfo);

						}
					}
				}
				// For a type-24 item with both sensor slots and DuplicateData set, the duplicate
				// write here comes in addition to the one made above.
				if (configurationLoaddataValueSection != null && (base.Identity.DeviceTypeCode == 24)) {
					ItemValueDefinition itemValueDef = configurationLoaddataValueSection.GetElement(item.Name) as ItemValueDefinition;
					if (itemValueDef != null) {
						if (itemValueDef.Sensor1Data != null && itemValueDef.Sensor2Data != null) {
							ItemCollection itemvalueCollection = new ProLink.Core.ItemCollection();
							itemvalueCollection.Add(new Item("SensorIndexSP"));
							DiagnosticInfoCollection _diagnosticvalueinfo;
							ItemValueResultCollection _readValues;
							Read(new OperationContext(), itemvalueCollection, out _readValues, out _diagnosticvalueinfo);
							if (_readValues != null) {
								// A null index value matches neither sensor slot.
								if (Convert.ToString(_readValues[0].Value) == "0") {
									itemValueDef.Sensor1Data = Convert.ToString( item.Value);
								} else {
									if (Convert.ToString(_readValues[0].Value) == "1") {
										itemValueDef.Sensor2Data = Convert.ToString(item.Value);
									}
								}
								if (itemValueDef.DuplicateData != null) {
									ItemResult results1; DiagnosticInfo diagnosticInfo;
									Write(new OperationContext(), new ItemValue(itemValueDef.DuplicateData, item.Value), out results1, out diagnosticInfo);
								}
							}
						}
					}
				}
				// Unlike the collection-returning Write, a bad save does not stop the loop; its
				// status is only kept in the result slot.
				ItemResult result = this.Save(item);
				try { 
                   results[index] = result;
				} catch (Exception ex) {
                    results[index] = result;
					results[index].StatusCode = Core.StatusCode.BadOutOfService;
					log.Error("Error while writing offline data to database", ex);
                }
				// The index advances once per item on every path, keeping results aligned with
				// itemsToWrite.
				index++;
			}
			//Assign the diagnostic values
			index = 0;
			// A diagnostic entry is made only for filled result slots, copying each slot's status.
			foreach (ItemResult item in results) {
				if (item != null) {
					DiagnosticInfo info = new DiagnosticInfo();
					info.StatusCode = item.StatusCode;
					diagnosticInfos[index] = info;
				}
				index++;
			}
			//assign status
			foreach (ItemResult item in results) {
				// The first non-Good status in array order becomes the return value. For example,
				// results of Good, BadNodeIdInvalid, BadOutOfService return BadNodeIdInvalid.
				if (item != null && item.StatusCode != ProLink.Core.StatusCode.Good) {
					statuscode = item.StatusCode;
					break;
				}
			}

			return statuscode;
		}

		/// <summary>
		/// Managed collections are cleared and released, and the identity and database references
		/// are dropped, only when disposing is true; base cleanup runs in both cases.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (ECP820Parameters != null) {
					ECP820Parameters.Clear();
					ECP820Parameters = null;
				}
				if (ReadonLoadValueResultCollection != null) {
					ReadonLoadValueResultCollection.Clear();
					ReadonLoadValueResultCollection = null;
				}
				if (_OfflinecmItemsList != null) {
					_OfflinecmItemsList.Clear();
					_OfflinecmItemsList = null;
				}
				_OfflineIdentity = null;
				_ProLinkDB = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Match predicate that compares a stored device record with the current offline device by
		/// name alone.
		/// </summary>
		private Boolean MatchesOfflineDevice(DataEntityLibrary.OfflineDevice Device) {
			return Device.Name == _OfflineDevice.Name;
		}

		/// <summary>
		/// Performs the same name-only comparison as MatchesOfflineDevice.
		/// </summary>
		private Boolean MatchesOfflineDeviceByName(DataEntityLibrary.OfflineDevice Device) {
			return Device.Name == _OfflineDevice.Name;
		}
		/// <summary>
		/// The explicit IDataSource members forward to the base class, so access through the
		/// interface reads and writes the same state.
		/// </summary>
		string IDataSource.DeviceID {
			get {
				return base.DeviceID;
			}
			set {
				base.DeviceID = value;
			}
		}
		DeviceIdentity IDataSource.Identity {
			get {
				return base.Identity;
			}
			set {
				base.Identity = value;
			}
		}
		ProLink.Core.Configuration.IConfiguration IDataSource.DeviceConfiguration {
			get {
				return base.DeviceConfiguration;
			}
		}
		bool IDataSource.isManualDisconnect {
			get {
				return base.isManualDisconnect;
			}
			set {
				base.isManualDisconnect = value;
			}
		}
		NamedProperties IDataSource.ConnectionProperties {
			get {
				return base.ConnectionProperties;
			}
			set {
				base.ConnectionProperties = value;
			}
		}
	}
}
