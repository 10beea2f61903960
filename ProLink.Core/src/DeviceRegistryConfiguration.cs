#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using NLog;
#endregion


namespace ProLink.Core
{
    /// <summary>
    /// This will resolve all device related entries from the configuration file.
    /// </summary>
    public class DeviceRegistryConfiguration : Configuration.Configuration
    {
        /// <summary>
        /// Filled by InitialzeDeviceList during Load; every definition lookup below scans this
        /// list, so none of them may be called before Load.
        /// </summary>
        private List<DeviceDefinition> deviceDefinitionList;

        /// <summary>
        /// Initializes the device information from the configuration.
        /// </summary>
        internal void InitializeDeviceInformation()
        {
            var deviceInformationSection = GetSection("deviceInformationSection");
            // Rebuilt from scratch on each call, so reloading drops entries that are gone from the
            // file. A later entry with an equal key replaces an earlier one.
            _DeviceInformationDictionary = new Dictionary<DeviceTypeInfo, DeviceInformationDefinition>();
            foreach (var item in deviceInformationSection.Children.OfType<DeviceInformationDefinition>())
            {
                // Device type 61 entries are keyed by the type code, option board code and device
                // type joined as strings. GetOrionDeviceInformation must build its key the same
                // way. Convert.ToInt16 throws if the code is not numeric.
                if (Convert.ToInt16(item.DeviceTypeCode) != 61)
                {
                    var temp = new DeviceTypeInfo(item.DeviceTypeCode, item.VendorCode);
                    _DeviceInformationDictionary[temp] = item;
                }
                else 
                {
                    var temp = new DeviceTypeInfo(item.DeviceTypeCode + item.OptionBoardCode + item.DeviceType, item.VendorCode);
                    _DeviceInformationDictionary[temp] = item;
                }
            }
        }

        /// <summary>
        /// Initializes the list of device definitions.
        /// </summary>
        internal void InitialzeDeviceList()
        {
            var deviceSection = GetSection("deviceSection");
            deviceDefinitionList = new List<DeviceDefinition>();
            // Only children that are DeviceDefinition are kept; other child types in the section
            // are skipped.
            foreach (var device in deviceSection.Children.OfType<DeviceDefinition>())
            {
                deviceDefinitionList.Add(device);
            }
        }

        /// <summary>
        /// Load the configuration from a file. This file is loaded and transformed and validated against the schema.
        /// </summary>
        /// <param name="path">The xml document path to load.</param>
        /// <returns>True for success, false if the load failed.</returns>
        /// <exception cref="ArgumentNullException">Thrown when path is null or empty.</exception>
        /// <exception cref="System.IO.IOException">Thrown when file cannot be found or accessed.</exception>
        /// <exception cref="XmlException">Thrown when the file contains invalid xml (schema) definition.</exception>
        /// <exception cref="XmlSchemaValidationException">Thrown when the file contains xml entries that violate the configuration schema.</exception>
        public override bool Load(string path)
        {
            
            Guard.StringNotNullOrEmpty(path, "configurationFilePath");
            // The device list and information dictionary are rebuilt even when the base load
            // reports false.
            bool status = base.Load(path);
            InitialzeDeviceList();
            InitializeDeviceInformation();
            return status;
        }

        /// <summary>
        /// Get the deivce information based on the DeviceTypeCode
        /// </summary>
        /// <param name="deviceTypeCode">Unique Code for Device Type.</param>
        /// <returns>Device Information defintion.</returns>
        public DeviceInformationDefinition GetDeviceInformation(string deviceTypeCode)
        {
            // This is a linear scan that returns the first key whose type code matches, whatever
            // its vendor. With several vendors the result depends on dictionary order. Type 61
            // keys hold the joined string, so a plain "61" matches none of them.
            foreach (DeviceTypeInfo item in _DeviceInformationDictionary.Keys)
            {
                if (item.DeviceTypeCode == deviceTypeCode)
                {
                    return _DeviceInformationDictionary[item];
                }
            }
            return null;

        }

        /// <summary>
        /// Get the deivce information based on the DeviceTypeCode and Vendor ID
        /// </summary>
        /// <param name="vendorCode">Vendor Code.</param>
        /// <param name="deviceTypeCode">Unique Code for Device Type.</param>
        /// <returns>Device Information defintion.</returns>
        public DeviceInformationDefinition GetDeviceInformation(string vendorCode,string deviceTypeCode)
        {
            foreach (DeviceTypeInfo item in _DeviceInformationDictionary.Keys)
            {
                if (item.DeviceTypeCode == deviceTypeCode && item.VenderCode == vendorCode)
                {
                    return _DeviceInformationDictionary[item];
                }
            }
            return null;

        }

        /// <summary>
        /// Get the deivce information based on the DeviceTypeCode and Vendor ID for ORION devices
        /// </summary>
        /// <param name="vendorCode">Vendor Code.</param>
        /// <param name="deviceTypeCode">Unique Code for Device Type.</param>
        /// <returns>Device Information defintion.</returns>
        public DeviceInformationDefinition GetOrionDeviceInformation(string vendorCode, string deviceTypeCode, string OptionBoardCode, string DeviceType)
        {
            foreach (DeviceTypeInfo item in _DeviceInformationDictionary.Keys)
            {
                // The joined value must match the key built in InitializeDeviceInformation. For
                // example "61" + "23" + "5" becomes "61235".
                if (item.DeviceTypeCode == deviceTypeCode + OptionBoardCode + DeviceType && item.VenderCode == vendorCode)
                {
                    return _DeviceInformationDictionary[item];
                }
            }
            return null;

        }

        /// <summary>
        /// Get a RF device definition based on the vendor, device type and RF version
        /// </summary>
        /// <param name="vendor">Device vendor.</param>
        /// <param name="deviceTypeCode">Device type.</param>
        /// <param name="versionRF">RF version.</param>
        /// <returns>The single matching device definition.</returns>
        public DeviceDefinition GetRFDeviceDefinition(string vendor, string deviceTypeCode, string versionRF)
        {
            // Single throws when no definition matches or when more than one matches. This method
            // never returns null.
            return
                deviceDefinitionList.Where(
                    definition =>
                    definition.VendorCode == vendor
                    && versionRF == definition.VersionRF 
                    && definition.DeviceTypeCode == deviceTypeCode).Single();
        }

         /// <summary>
         /// Get RF device definition based on passed in parameters
         /// </summary>
         /// <param name="vendor">Device vendor.</param>
         /// <param name="deviceTypeCode">Device type.</param>
         /// <param name="version">Device revision.</param>
         /// <returns>Device definition or null.</returns>
        public DeviceDefinition GetRFDeviceDefinition(string vendor,
                                                      string deviceTypeCode, 
                                                      string version,
                                                      string feildDevRev,
                                                      string UniversalRev)
        {
            // The version is counted down to 0 until a definition is found. Each miss logs at Info
            // and Error level.
            int decRev = Convert.ToInt32(version);
            do
            {
                string revision = decRev.ToString();
                // The revision used for matching is UniversalRev and feildDevRev joined as
                // strings. For example "7" and "3" become 73. It does not depend on decRev, so
                // every pass of the loop tests the same value.
                string DeviceRev = UniversalRev + feildDevRev;
                int versiondevNum = Convert.ToInt32(DeviceRev);

                // For vendors other than "38", a revision above 100 is scaled down by 10. For
                // example 123 becomes 12.
                if (decRev > 100 && vendor != "38")
                {
                    revision = (decRev / 10).ToString();
                }
                decRev = Convert.ToInt32(revision);
                try
                {
                    var RevDevDefinition = deviceDefinitionList.Where(
                            definition =>
                            definition.VendorCode == vendor
                            &&(definition.MinVersion <= versiondevNum && definition.MaxVersion >= versiondevNum)                            
                            && definition.DeviceTypeCode == deviceTypeCode).Single();
                    log.Info("Device Definition found for the rev " + decRev + " " + RevDevDefinition.Name);
                    return RevDevDefinition;
                }
                catch (Exception ex)
                {
                    log.Info("Device Definition not found for the rev " + decRev);
                    log.Error("Exception Captured", ex);
                }
                decRev -= 1;
            } while (decRev > -1);
            
            return null;

        }

        /// <summary>
        /// Get Device definition based on the device identity. Device Identity represents the type of the device.
        /// </summary>
        /// <param name="deviceIdentity">Device Identity that was extracted from the device</param>
        /// <returns>DeviceData definition.</returns>
        public DeviceDefinition GetDeviceDefinition(DeviceIdentity deviceIdentity)
        {
            _DeviceIdentity = deviceIdentity;
            // Type 61 devices from vendors other than 38 resolve by board type and device type.
            // Entries in the identity's own dictionary take precedence over its properties.
            if (deviceIdentity.DeviceTypeCode == 61 && deviceIdentity.VendorCode != 38) //Orion Device Board Type
            {
                if (deviceIdentity.ContainsKey("OrionDeviceBoardType"))
                {
                    return GetDeviceDefinition(deviceIdentity.VendorCode.ToString()
                                          , deviceIdentity.DeviceTypeCode.ToString()
                                          , deviceIdentity.SoftwareRevision.ToString()
                                          , deviceIdentity["OrionDeviceBoardType"].ToString()
                                          , deviceIdentity["OrionDeviceType"].ToString());
                }
                else
                {
                    return GetDeviceDefinition(deviceIdentity.VendorCode.ToString()
                                          , deviceIdentity.DeviceTypeCode.ToString()
                                          , deviceIdentity.SoftwareRevision.ToString()
                                          , deviceIdentity.OrionDeviceBoardType.ToString()
                                          , deviceIdentity.OrionDeviceType.ToString());
                }
            }
            else if (deviceIdentity.VendorCode == 38 && deviceIdentity.ConnectionType != "galravio.modbus.serial.tcp" 
                                                     && deviceIdentity.ConnectionType != "galravio.modbus.serial.rtu" 
                                                     && deviceIdentity.ConnectionType != "galravio.simulation" 
                                                     && deviceIdentity.ConnectionType != "galravio.offline.database")
            {
                return GetRFDeviceDefinition(deviceIdentity.VendorCode.ToString(),
                                                deviceIdentity.DeviceTypeCode.ToString(),
                                                deviceIdentity.SoftwareRevision.ToString(),
                                                deviceIdentity.FieldDeviceRevision.ToString(),
                                                deviceIdentity.UniversalRevision.ToString());
            }
            else if(deviceIdentity.ContainsKey("Protocol") && deviceIdentity.VendorCode == 38)
            {
                // Vendor 38 in simulation or offline mode resolves by VersionRF, but only when
                // Protocol is "0". Any other case falls through to the general lookup.
                if((deviceIdentity.ConnectionType == "galravio.simulation" || deviceIdentity.ConnectionType == "galravio.offline.database" )
                    && deviceIdentity["Protocol"].ToString() == "0")
                {
                    return GetRFDeviceDefinition(deviceIdentity.VendorCode.ToString(),
                                                deviceIdentity.DeviceTypeCode.ToString(),
                                                deviceIdentity.VersionRF);
                }
            }
            // _DeviceIdentity, set above, is read by the four-argument overload for its
            // connection-type checks. That overload must only be reached through this method or
            // after it has run.
            return GetDeviceDefinition(deviceIdentity.VendorCode.ToString()
                                       , deviceIdentity.DeviceTypeCode.ToString()
                                       , deviceIdentity.SoftwareRevision.ToString()
                                       , deviceIdentity.FullSoftwareRevision);
        }

        /// <summary>
        /// Get a Device definition based on the specified device name
        /// </summary>
        /// <param name="name">Friendly device name such as 1000.01</param>
        /// <returns>Device definition specified by the unique name else null.</returns>
        public DeviceDefinition GetDeviceDefinition(string name)
        {
            DeviceDefinition device = null;
            Section deviceSection = GetSection("deviceSection");
            // Looks up by element name in deviceSection directly, not in deviceDefinitionList.
            // Returns null if the element is missing or has a different type.
            if (deviceSection.ContainsElement(name))
            {
                device = deviceSection.GetElement(name) as DeviceDefinition;
            }
            return device;
        }

        /// <summary>
        /// Get device definition based on passed in parameters
        /// </summary>
        /// <param name="vendor">Device vendor.</param>
        /// <param name="deviceTypeCode">Device type.</param>
        /// <param name="version">Device revision.</param>
        /// <returns>Device definition or null.</returns>
        public DeviceDefinition GetDeviceDefinition(string vendor, 
                                                    string deviceTypeCode, 
                                                    string version,
                                                    int threeDecimalVersion)
        {
            int decRev = Convert.ToInt32(version);
            // A revision of -1 means a Modbus device, and no definition is looked up for it.
            if (decRev == -1)//Modbus devices
            {
                return null;
            }
            bool hartRevisionAdjusted = false;
            bool revisionScaled = false;
            do
            {
                string revision = decRev.ToString();
                // Above 100, revisions are scaled down by 10, except for vendor 38 and types 72
                // and 73. Type 70 also scales at exactly 100. For example 105 becomes 10.
                if ((decRev > 100 && vendor != "38" && deviceTypeCode != "73" && deviceTypeCode != "72")
                    || (decRev >= 100 && deviceTypeCode == "70"))
                {
                    revision =  (decRev/10).ToString();
                }
                // Type 73 in simulation or offline mode scales up by 10. For example 12 becomes
                // 120.
                if (deviceTypeCode == "73" && decRev >= 11 && !revisionScaled)
                {
                    if (_DeviceIdentity.ConnectionType.Contains("simulation")||
                        _DeviceIdentity.ConnectionType.Contains("offline"))
                    {
                                revision = (decRev * 10).ToString();
                                revisionScaled = true;
                    }
                }
                if (deviceTypeCode == "72")
                {
                    // Type 72 over Modbus keeps values of 267 and above and divides values below
                    // 266 by 10. A value of exactly 266 is left as it is. In simulation or offline
                    // mode, values of 30 and above are multiplied by 10.
                    if (decRev >= 267 && _DeviceIdentity.ConnectionType.Contains("galravio.modbus"))
                        revision = decRev.ToString();
                    else if (decRev < 266 && _DeviceIdentity.ConnectionType.Contains("galravio.modbus") && !revisionScaled)
                    {
                        revision = (decRev / 10).ToString();
                        revisionScaled = true;
                    }
                    else if (decRev >= 30 && !revisionScaled)
                    {
                        if(_DeviceIdentity.ConnectionType.Contains("simulation") ||
                            _DeviceIdentity.ConnectionType.Contains("offline"))
                        {
                                    revision = (decRev * 10).ToString();
                                    revisionScaled = true;
                        }
                    }
               }
                decRev = Convert.ToInt32(revision);
                // Vendor 31, type 65 over HART serial shifts up by one once. The flag stops the
                // shift from repeating on later passes, so the countdown can still go below it.
                if (decRev >= 84 && vendor == "31" && deviceTypeCode == "65" && !hartRevisionAdjusted)
                {
                    if (_DeviceIdentity.ConnectionType == "galravio.hart.serial.bel202"
                        || _DeviceIdentity.ConnectionType == "galravio.hart.serial.rs485")
                    {
                        decRev = decRev + 1;
                        hartRevisionAdjusted = true;
                    }
                }
                // The increment is applied only on the first pass and is skipped for type 72. The
                // parameter is cleared so later passes are not shifted again.
                if(threeDecimalVersion > 0)
                {
                    if(deviceTypeCode != "72")
                    decRev = decRev + 1;
                    threeDecimalVersion = 0;
                }
                try
                {
                    // A definition matches when decRev lies within its inclusive
                    // MinVersion–MaxVersion range. Single throws on overlapping ranges, and that
                    // is logged as a miss.
                    var RevDevDefinition = deviceDefinitionList.Where(
                            definition =>
                            definition.VendorCode == vendor
                            && definition.MinVersion <= decRev
                            && definition.MaxVersion >= decRev
                            && definition.DeviceTypeCode == deviceTypeCode).Single();
                    log.Info("Device Definition found for the rev " + decRev + " " + RevDevDefinition.Name);
                    return RevDevDefinition;
                }
                catch (Exception ex)
                {
                    log.Info("Device Definition not found for the rev " + decRev);
                    log.Error("Exception Captured", ex);
                }
                // Stepping down by one on each miss finds the nearest lower supported revision.
                // The type 72 and 73 scaling is applied only once.
                decRev -= 1;
            } while (decRev > -1);

            return null;
        }

        /// <summary>
        /// Get device definition based on passed in parameters
        /// </summary>
        /// <param name="vendor">Device vendor.</param>
        /// <param name="deviceTypeCode">Device type.</param>
        /// <param name="version">Device revision.</param>
        /// <param name="BoardType">On Board Board type.</param>
        /// <param name="DeviceType">Device type.</param>
        /// <returns>Device definition or null.</returns>
        public DeviceDefinition GetDeviceDefinition(string vendor, 
                                                        string deviceTypeCode, 
                                                        string version,
                                                        string BoardType,
                                                        string DeviceType)
        {
            int decRev = Convert.ToInt32(version);
            do
            {
                string revision = decRev.ToString();
                // This branch assigns decRev back to its own value, so no scaling happens here.
                if (decRev > 100 && vendor != "38")
                {
                    decRev = Convert.ToInt32(revision);
                }
                try
                {
                   DeviceDefinition deviceDefintion;
					// Board "23" matches on option board code alone. Other boards must also match
					// DeviceType.
					if(BoardType == "23")
                	{ 
                    	deviceDefintion = deviceDefinitionList.Where(
                            definition =>
                            definition.VendorCode == vendor
                            && definition.MinVersion <= decRev
                            && definition.MaxVersion >= decRev
                            && definition.DeviceTypeCode == deviceTypeCode
                            && definition.OptionBoardCode == BoardType).Single();
                	}
					else
					{
						deviceDefintion = deviceDefinitionList.Where(
                            definition =>
                            definition.VendorCode == vendor
                            && definition.MinVersion <= decRev
                            && definition.MaxVersion >= decRev
                            && definition.DeviceTypeCode == deviceTypeCode
                            && definition.OptionBoardCode == BoardType
							&& definition.DeviceType == DeviceType ).Single();
					
					
					}
                    return deviceDefintion;
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
                decRev -= 1;
            } while (decRev > -1);

            return null;
        }

        /// <summary>
        /// Get Channel definition based on the friendly name.
        /// </summary>
        /// <param name="name">Friendly channel name.</param>
        /// <returns>Channel definition or null.</returns>
        public ChannelDefinition GetChannelDefinition(string name)
        {
            // Returns null when the name is missing or the element is not a ChannelDefinition.
            var channelSection = GetSection("channelSection");
            if (channelSection.ContainsElement(name))
            {
                return channelSection.GetElement(name) as ChannelDefinition;
            }
            return null;
        }


        readonly Logger log = LogManager.GetCurrentClassLogger();
        Dictionary<DeviceTypeInfo, DeviceInformationDefinition> _DeviceInformationDictionary;
        /// <summary>
        /// Holds the identity from the last GetDeviceDefinition(DeviceIdentity) call, so this
        /// instance keeps state between lookups.
        /// </summary>
        DeviceIdentity _DeviceIdentity;
    }
}
