/*
 * Shared constants for connecting to and describing devices. They consist of a port type enum and
 * a static class holding key strings, a USB vendor and product ID pair, and one size value.
 */
namespace ProLink.Core
{
    /// <summary>
    /// Serial, USB, AllPorts and None are numbered 0 to 3. SERIAL, RS232 and COM are aliases with
    /// Serial's value 0, so a switch cannot list them as separate cases, and ToString on 0 may
    /// return any of the four names.
    /// </summary>
    public enum CommPortType
        {
            Serial,
            USB,
            AllPorts,
            // No port chosen yet (the guided wiring screen's start).
            None,
            // The connection screens' other names for a serial port.
            SERIAL = Serial,
            RS232 = Serial,
            COM = Serial
        }
    /// <summary>
    /// For the string keys, it is the value that gets compared, not the field name, and several
    /// differ from their names: BAUD_RATE is "BAUDRATE" and VENDOR_CODE is "VENDOR". A few values,
    /// such as DEVICE_ID and ROLE, are not upper case, so code must use the constant rather than
    /// retyping its name.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The printed API chapter 11 table of a CTL table code, as APIChapterATablesOrionPrint prints the same codes
        /// (17, 49, 81: 1; 18, 50, 82: 2; 36, 68, 100: 3; 53: 5; 69: 21).
        /// </summary>
        public enum APICHAPTERATABLESORION { B = 1, D = 2, C = 3, E = 5, TABLE69 = 21 }

        /// <summary>
        /// Product type codes the print screens compare with DeviceIdentity.DeviceTypeCode: the wafer meter's code is not
        /// in the code base, so it holds a number no device reports (100000 and up) until the table joins.
        /// </summary>
        public enum PRODUCT_TYPE { WAFER = 100111 }

        public const string PORT                = "PORT";
        public const string TYPE                = "TYPE";
        public const string STOP_BITS           = "STOP_BITS";
        public const string PARITY              = "PARITY";
        public const string BAUD_RATE           = "BAUDRATE";
        public const string ADDRESS             = "ADDRESS";
        public const string IPADDRESS           = "IPADDRESS";
        public const string START_IPADDRESS     = "START_IPADDRESS";
        public const string END_IPADDRESS       = "END_IPADDRESS";
        /// <summary>
        /// TCP_PORT has the same value as PORT, so in any name-value map keyed by these strings,
        /// the two share one entry and setting one overwrites the other.
        /// </summary>
        public const string TCP_PORT            = "PORT";
        public const string ADDRESS_SET         = "ADDRESS_SET";
        public const string TOGGLES_RTS         = "TOGGLES_RTS";
        public const string MASTER_TYPE         = "MASTER_TYPE"; //HART ONLY
        public const string CONNECTION_TYPE     = "CONNECTION_TYPE";
        public const string HOST                = "HOST";
        public const string DEVICE_TAG          = "DEVICE_TAG";
        public const string VENDOR_CODE         = "VENDOR";
        public const string VERSION             = "VERSION";
        public const string FULLSWVERSION       = "FULLSWVERSION"; //SOFTWARE REVESION
        public const string DEVICE_TYPE_CODE    = "DEVICE_TYPE_CODE";
        public const string MAX_TIMEOUT         = "MAX_TIMEOUT";
        public const string ESTIMATED_TIME      = "ESTIMATED_TIME";
        public const string DEVICE_ID           = "DeviceID";
        public const string DEVICE_NAME         = "DEVICE_NAME";
        public const string VENDOR_NAME = "VENDOR_NAME";
        public const string VERSION_TEXT = "VERSION_TEXT";
        public const string FEATURE_KEY = "FEATURE_KEY";
        public const string SOFTWARE_REVISION = "SOFTWARE_REVISION";
        public const string NAME = "NAME";
        public const string MODE = "MODE";
        public const string CPRevision = "CP/ECP_Revision";
        public const string OrionDeviceBoardType = "OrionDeviceBoardType";
        public const string OrionDeviceType = "OrionDeviceType";
        public const string FeatureKeyCodePermanentLicense ="FeatureKeyCodePermanentLicense";
        public const string BufferMaxLength = "BufferMaxLength";
        /// <summary>
        /// A USB vendor and product ID pair written in hex; in decimal, 0x15a2 is 5538 and 0x400 is
        /// 1024.
        /// </summary>
        public const int VENDOR_ID_5700USB      = 0x15a2;
        public const int PRODUCT_ID_5700USB     =0x400;
        public const string DEVICE_CATEGORY = "DEVICE_CATEGORY";
        public const string VersionRF = "VersionRF";
        public const string FIELDDEVICEREV = "FieldDeviceVersion";
        public const string UniversalRevision = "UNIVERSAL_REV";
        public const string SensorIndex = "SensorIndex";
        public const string ModemType = "ModemType";
        public const string ROLE = "Role";
        public const string PASSWORD="Password";
        public const string LOGINSTATUS="LogInStatus";
        public const string WIFISSID = "WIFISSID";
        public const string NOTSTARTED = "NotStarted";
        public const string NOTPERFORMED = "NotPerformed";
        public const string DEFAULTIPADDRESS = "192.168.1.1";

        public const int JFILE_CMDDAT_SIZE = 123;
    }
}
