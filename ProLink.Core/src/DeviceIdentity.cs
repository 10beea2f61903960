using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using NLog;
using ProLink.Core.Util;

namespace ProLink.Core
{
    /// <summary>
    /// Identity values live in the inherited key/value set under string keys, so they take part in
    /// Split and ToString. LogPath, sensorIndex, the sensor flags, OthrSensorAddress, BoardType,
    /// HARTID and UniversalHartRevision are plain fields and never appear in that set or in a
    /// connection string.
    /// </summary>
    [Serializable]
    public partial class DeviceIdentity : NamedProperties
    {        
        private string LogPath;
        private string SensorIndex;
        private bool sensor1Gas;
        private bool sensor2Gas;
        private ushort othrSensorAddress;
        private int boardType;
        private int hartDeviceID;

        // Base constructors

        public DeviceIdentity()
        {
            Initialize();
        }

        /// <summary>
        /// Runs for every instance and fills HOST and a new UID. Any exception is swallowed so
        /// construction cannot fail. If Dns.GetHostName throws, UID is not assigned either, because
        /// it comes second.
        /// </summary>
        void Initialize()
        {
            try
            {
                HostName = Dns.GetHostName();
                UID = Guid.NewGuid();
            }
            catch (Exception) { } 
        }

        /// <summary>
        /// Appends one entry to the file at logPath, for example "\nLog: text(timestamp)\n".
        /// Failures, including a null or unset logPath, are logged through NLog and never thrown to
        /// the caller.
        /// </summary>
        public void WriteFieldBaselineLog(string contents)
        {
            var logger = LogManager.GetCurrentClassLogger();
            try
            {
                // Every entry uses Encoding.Unicode (UTF-16), so the file keeps one encoding as
                // long as nothing else writes to it.
                File.AppendAllText(logPath, "\nLog: "+contents + "(" + DateTime.Now.ToString() + ")\n", Encoding.Unicode);
            }
            catch (Exception ex)
            {
                logger.Error("DeviceIdentity :: WriteFieldBaselineLog()" + ex.ToString());
                
            }
        }
        
        public DeviceIdentity(IDictionary<string, object> dictionary)
            : base(dictionary)
        {
             // Initialize runs after the base constructor has copied the dictionary, so any HOST
             // or UID in that dictionary is replaced by this machine's host name and a fresh Guid.
             Initialize();
        }
        
        /// <summary>
        /// This is static and shared by all instances. Text calls it whenever DeviceModel is not
        /// blank, so it must be set before then.
        /// </summary>
        public static IResourceProvider stringProvider { get; set; }

        #region Properties

        /// <summary>
        /// Guid for the Device
        /// </summary>
        public Guid UID
        {
            get
            {
                return GetValueAsGuid("UID");
            }
            set
            {
                this["UID"] = value;
            }
        }

        /// <summary>
        /// DeviceID. This value is the key we use throughout ProLINK and is unique per device
        /// Options:
        /// Serial #
        /// IP:Port
        /// </summary>
        public string DeviceID
        {
            get
            {
                return GetFailSafeString("DeviceID");
            }
            set
            {
                this["DeviceID"] = value;
            }
        }

        /// <summary>
        /// If device is serial this indicates the COM port to use
        /// </summary>
        public string Port
        {
            get
            {
                return GetFailSafeString("PORT");
            }
            set
            {
                this["PORT"] = value;
            }
        }

        /// <summary>
        /// Role this prolink instance may have.
        /// Ex: AMS-Operator, AMS-Ace, Lite, Console
        /// </summary>
        public string Role
        {
            get { return GetFailSafeString("Role"); }
            set { this["Role"] = value; }
        }

        /// <summary>
        /// BufferMaxLength
        /// </summary>
        public int BufferMaxLength
        {
            get
            {
                return GetAsInteger("BufferMaxLength");
            }
            set
            {
                this["BufferMaxLength"] = value;
            }
        }

        /// <summary>
        /// Host we are using. ProLINK might be installed on this box, in case of IWS etc. this will be name of the
        /// box where the connection is made to
        /// </summary>
        public string HostName
        {
            get
            {
                return GetValueAsString("HOST");
            }
            set
            {
                this["HOST"] = value;
            }
        }
        
        /// <summary>
        /// This is a valid device code we load from physical memory
        /// </summary>
        public Int32 VendorCode
        {
            get
            {
                return GetValueAsInteger("VENDOR");
            }
            set
            {
                // Numeric properties are stored as strings, the same form Split produces, so
                // values read back from a connection string and values set in code convert alike.
                this["VENDOR"] = Convert.ToString(value);
            }
        }

        /// <summary>
        /// This is a valid DeviceType code we load from physical memory
        /// for types like 1150 etc 
        /// </summary>
        public string DeviceFamily
        {
            get
            {
                return GetValueAsString("DeviceFamily");
            }
            set
            {
                this["DeviceFamily"] = value;
            }
        }

        /// <summary>
        /// This value is used by DDL, its similar to the serialized DeviceID that we use, but instead 
        /// we use displayname for HART devices, ports if meterface is used.
        /// In 5.4 we will use DeviceID for DDL and hence this is temporarily available for backward compatibility
        /// </summary>
        public string DisplayName
        {
            get
            {
                return GetValueAsString("DisplayName");
            }
            set
            {
                this["DisplayName"] = value;
            }
        }

        
        public string logPath
        {
            get
            {
              return LogPath;
            }
            set
            {
              LogPath = value;
            }
        }

        public string sensorIndex
        {
            get
            {
              return SensorIndex;
            }
            set
            {
              SensorIndex = value;
            }
        }

        public bool Sensor1Gas
        {
          get
          {
            return sensor1Gas;
          }
          set
          {
            sensor1Gas = value;
          }
        }

        public bool Sensor2Gas
        {
          get
          {
            return sensor2Gas;
          }
          set
          {
            sensor2Gas = value;
          }
        }

        public ushort OthrSensorAddress
        {
          get
          {
            return othrSensorAddress;
          }
          set
          {
            othrSensorAddress = value;
          }
        }

        public String DeviceName
        {
          get
          {
              return GetFailSafeString("DEVICE_NAME");
          }
          set
          {
              this["DEVICE_NAME"] = value;
          }
        }

        public String VendorName
        {
          get
          {
              return GetValueAsString("VENDOR_NAME");
          }
          set
          {
              this["VENDOR_NAME"] = value;
          }
        }

        /// <summary>
        /// DeviceTypeCode is a very useful identifier for us. With newer devices this will be used
        /// as a generic identifier to describe a device.
        /// For ex: 1197, 1098, 1191, 2400
        /// </summary>
        public Int32 DeviceTypeCode
        {
            get
            {
                return GetValueAsInteger("DEVICE_TYPE_CODE");
            }
            set
            {
                this["DEVICE_TYPE_CODE"] = Convert.ToString(value);
            }
        }

        /// <summary>
        /// For HART devices this identifies the Board type in the device.
        /// Since all the devices will have a hart modem, this data alone may not be useful
        /// but usually when used along with the DeviceTypeCode, this will provide very valuable info
        /// about a specific device type
        /// </summary>
        public Int32 OrionDeviceBoardType
        {
            get
            {
                return GetValueAsInteger("OrionDeviceBoardType");
            }
            set
            {
                this["OrionDeviceBoardType"] = Convert.ToString(value);
            }
        }

        public Int32 OrionDeviceType
        {
          get
          {
            return GetValueAsInteger("OrionDeviceType");
          }
          set
          {
            this["OrionDeviceType"] = Convert.ToString(value);
          }
        }
        /// <summary>
        /// Device Tag of length 20 having user readable info
        /// </summary>
        public string DeviceTag
        {
            get
            {
                return GetFailSafeString("DEVICE_TAG");
            }
            set
            {
                this["DEVICE_TAG"] = value;
            }
        }

        /// <summary>
        /// Software revision can be retrieved from devices based on different protocols
        /// Ex : MeterRevision, FieldDeviceRevision etc
        /// </summary>
        public Int32 SoftwareRevision
        {
            get
            {
                return GetValueAsInteger("VERSION");
            }
            set
            {
                this["VERSION"] = Convert.ToString(value);
            }
        }

        /// <summary>
        /// Revision number of the field device is reported here
        /// </summary>
        public Int32 FieldDeviceRevision
        {
            get
            {
                return GetValueAsInteger("FieldDeviceVersion");
            }
            set
            {
                this["FieldDeviceVersion"] = Convert.ToString(value);
            }
        }

        /// <summary>
        /// This is the universal command revision number of the field device.
        /// </summary>
        public Int32 UniversalRevision
        {
            get
            {
                return GetValueAsInteger("UNIVERSAL_REV");
            }
            set
            {
                this["UNIVERSAL_REV"] = Convert.ToString(value);
            }
        }

       /// <summary>
        /// Version text.
        /// </summary>
        public String VersionText
        {
          get
          {
              return GetFailSafeString("VERSION_TEXT");
          }
          set
          {
              this["VERSION_TEXT"] = value;
          }
        }

        public String DeviceCategory
        {
            get
            {
                return GetFailSafeString("DEVICE_CATEGORY");
            }
            set
            {
                this["DEVICE_CATEGORY"] = value;
            }
        }

        public String VersionRF
        {
            get
            {
                return GetFailSafeString("VersionRF");
            }
            set
            {
                this["VersionRF"] = value;
            }
        }


        public int BoardType
        {
            get
            {
                return boardType;
            }
            set
            {
                boardType = value;
            }
        }

        /// <summary>
        /// Only devices that have PROFIBUS PA and Modbus to return
        /// Modbus : FullSw32Version
        /// PROFIBUS PA : PAUserProgramRevision
        /// </summary>
        public Int32 FullSoftwareRevision
        {
            get
            {
                return GetValueAsInteger("FULLSWVERSION");
            }
            set
            {
                this["FULLSWVERSION"] = Convert.ToString(value);
            }
        }

        /// <summary>
        /// DP address is the address of the device on the device list
        /// This has the Ordinal number of this device on the multidrop network
        /// </summary>
        public Int32 Address
        {
            get
            {
                return GetValueAsInteger("ADDRESS");
            }
            set
            {
                this["ADDRESS"] = Convert.ToString(value);
            }
        }

        /// <summary>
        /// Common protocol type used by the device.
        /// 1 for HART 5/6 
        /// 2 For HART 7
        /// 3 For Modbus
        /// 4 For PROFIBUS
        /// 100 for Simulator
        /// Ex: "3" for Modbus
        /// used by metercomInterface.GetOperationMode()
        /// </summary>
        public string ConnectionType
        {
            get
            {
                return GetFailSafeString("CONNECTION_TYPE");
            }
            set
            {
                this["CONNECTION_TYPE"] = value;
            }
        }

        public int HARTID
        {
            get
            {
                return hartDeviceID;
            }
            set
            {
                hartDeviceID = value;
            }
        }

        /// <summary>
        /// Split a string into NamedProperties based on connection string
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static DeviceIdentity Split(string connectionString)
        {

            Guard.StringNotNullOrEmpty(connectionString, "connectionString");
            // Pairs are separated by ';' and key from value by '='. For example,
            // "DeviceID=123;PORT=COM3;" gives DeviceID "123" and PORT "COM3", and the empty item
            // after the last ';' is skipped.
            string[] items = connectionString.Split(';');
            // The constructor already sets HOST and UID. A pair in the string with the same key is
            // assigned later and so takes their place.
            DeviceIdentity retVal = new DeviceIdentity();
            foreach (string item in items)
            {
                string[] tmp = item.Split('=');
                if (tmp != null)
                {
                    // A piece without '=' is ignored. Only the text between the first and second
                    // '=' is kept, so a value that contains '=' is cut short. All values are
                    // stored as strings.
                    if (tmp.Length > 1)
                    {
                        retVal[tmp[0]] = tmp[1];
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Convert a given IDNamedProperties to a string
        /// </summary>
        /// <param name="namedProperties"></param>
        /// <returns></returns>
        public static string ToString(DeviceIdentity namedProperties)
        {
            // A null or empty set is rejected by the guard. Output is "key=value;" per entry, with
            // a trailing ';' that Split ignores. A key or value containing ';' or '=' does not
            // read back unchanged.
            Guard.CollectionNotNullOrEmpty(namedProperties, "namedProperties");
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> variable in namedProperties)
            {
                sb.Append(variable.Key);
                sb.Append("=");
                sb.Append(variable.Value);
                sb.Append(";");
            }
            return sb.ToString();
        }

        public Int32 GetValueAsInteger(string key)
        {
            
            // Convert.ToInt32 returns 0 for a null value, parses strings with the current culture,
            // and throws FormatException on non-numeric text.
            return Convert.ToInt32(this[key]);
        }

        public Boolean GetValueAsBoolean(string key)
        {
            // String values must be "True" or "False" (any case); other text throws
            // FormatException.
            return Convert.ToBoolean(this[key]);
        }

        public string GetValueAsString(string key)
        {
            return Convert.ToString(this[key]);
        }

        public Guid GetValueAsGuid(string key)
        {
            // A Guid object, as the UID setter stores it, is unboxed directly, and a string, as
            // Split stores it, is parsed. Any other type throws InvalidCastException.
            object value = this[key];
            if (value is string)
            {
                return new Guid((string)value);
            }
            return (Guid)value;
        }
        #endregion

        #region Properties to support Text retrieval using DDL 
        /// <summary>
        /// DDL requires DeviceID to fetch the name using abbreviations
        /// Text can be used to fetch a trimmed version of the text that has been updated using
        /// "default-string" section in DDL resource
        /// </summary>
        public String DeviceModel
        {
            get
            {
                return GetFailSafeString("DeviceModel");
            }
            set
            {
                this["DeviceModel"] = value;
            }
        }

        public String DeviceType
        {
            get
            {
                return GetFailSafeString("DeviceType");
            }
            set
            {
                this["DeviceType"] = value;
            }
        }
        #endregion

        public String Text
        {
            get
            {
                String s = "";
                // Address is zero-padded to at least three digits. For example, Address 7, tag
                // "TT101" and type code 1197 give "007: TT101, 1197".
                s += this.Address.ToString("000");
                s +=  ": ";
                s += this.DeviceTag.ToString();
                s += ", ";
                s += this.DeviceTypeCode.ToString();
                if (!string.IsNullOrWhiteSpace(this.DeviceModel))
                {
                    // DeviceModel is passed as the lookup key to the shared string provider, and
                    // the returned text is appended in parentheses.
                    s = s + " (" + stringProvider.GetString(this.DeviceModel.ToString()) + ")";
                }
                return s;
            }
        }

        /// <summary>
        /// This is a separate auto-property, not the UNIVERSAL_REV entry behind UniversalRevision.
        /// The two are never synchronized.
        /// </summary>
        public int UniversalHartRevision { get; set; }

    }


    /// <summary>
    /// This is a plain list. It does no keying and no duplicate check by DeviceID.
    /// </summary>
    public class DeviceIdentifierList : List<DeviceIdentity>
    {
        public DeviceIdentifierList()
        {
        }
    }

}
