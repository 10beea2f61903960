#region Using
using System;
#endregion

namespace ProLink.Core
{
    /// <summary>
    /// Error constants for Prolink Namespace.
    /// </summary>
    public static class ProLinkNamespace
    {
        /// <summary>
        /// Error code integer value for NDDA constants.
        /// </summary>
        public static readonly int NDDA = 10;

        /// <summary>
        /// Error code integer value for Modbus constants.
        /// </summary>
        public static readonly int Modbus = 2;

        /// <summary>
        /// Error code integer value for Connection constants.
        /// </summary>
        public static readonly int Connection = 4;
    }

    /// <summary>
    /// Device connection (NDDA) related procol status designation codes. Value must be short to match 
    /// procol designation.
    /// </summary>
    public static class NDDAErrors
    {

        /// <summary>
        /// Indicates that selected identification number for read/write item was not found in procolie slave's
        /// </summary>
        public static readonly int BadItemNotFound = 1;

        /// <summary>
        /// Indicates that device configration xml was bad
        /// </summary>
        public static readonly int ConfigurationError = 6;

        /// <summary>
        /// Indicates that specifief device was not found in our device database
        /// </summary>
        public static readonly int DeviceNotFound = 7;

        /// <summary>
        /// Indicates that specified device was not found in our database with a warning
        //  Instead of exception for display purpose
        /// </summary>
        public static readonly int DeviceNotFoundWarning = 13;

        /// <summary>
        /// Indicates that selected device version is not supported
        /// </summary>
        public static readonly int DeviceVersionNotSupported = 8;

        /// <summary>
        /// Indicated that target device did not support featurel
        /// </summary>
        public static readonly int DeviceFeatureNotSupported = 9;

        /// <summary>
        /// Indicates that device data dictionary file was not found for the specified device
        /// </summary>
        public static readonly int DeviceConfigurationFileNotFound = 10;

        /// <summary>
        /// Indicates that transmitter did not support selected protocol
        /// </summary>
        public static readonly int BadProtocolNotSupported = 12;
    }

    /// <summary>
    /// Modbus Transport Error Codes
    /// </summary>
    public static class ModbusErrors
    {
        /// <summary>
        /// Device Version Not Supported
        /// </summary>
        public static readonly int DeviceNotFound = 1010;

        /// <summary>
        /// Modbus Time out Codes
        /// </summary>
        public static readonly int ModbusTimeOut = 1;

        /// <summary>
        /// Invalid Modbus request Format
        /// </summary>
        public static readonly int InvalidRtuRequest = 3;

        /// <summary>
        ///Check For Modbus Request Format 
        /// </summary>
        public static readonly int InvalidAsciiRequest = 4;

        /// <summary>
        /// Function Code is Not Supported
        /// </summary>
        public static readonly int InvalidFunctionCode = 5;

        /// <summary>
        /// Frame Paser Not Supported
        /// </summary>
        public static readonly int FrameParserNotFound = 6;

        /// <summary>
        /// Query Builder is not Supported
        /// </summary>
        public static readonly int QueryBuilderNotFound = 7;

        /// <summary>
        /// Device To Host Converter is Not Found
        /// </summary>
        public static readonly int DeviceToHostConverterNotFound = 8;

        /// <summary>
        /// Host To Device Converter is Not Found
        /// </summary>
        public static readonly int HostToDeviceConverterNotFound = 9;

        /// <summary>
        /// Data Source is Not found
        /// </summary>
        public static readonly int DataSourceNotFound = 10;

        /// <summary>
        /// When Please give configuration Files for the Modbus transport
        /// </summary>
        public static readonly int DeviceConfigurationNotFound = 11;

        /// <summary>
        /// When Time is out
        /// </summary>
        public static readonly int BadTimeout = 1011;

        /// <summary>
        /// Not Response is From Device or port is Invalid
        /// </summary>
        public static readonly int NoDataReceived = 13;
        
        /// <summary>
        /// Device Finder Not Found
        /// </summary>
        public static readonly int DeviceFinderNotFound = 14;

        /// <summary>
        /// Read Handler Not Defined
        /// </summary>
        public static readonly int ReadHandlerNotDefined = 15;

        /// <summary>
        /// Write Handler Not Defined
        /// </summary>
        public static readonly int WriteHandlerNotDefined = 16;

        /// <summary>
        /// Continues the Modbus code sequence after NoDataReceived at 13. Other classes reuse the
        /// same numbers, so a code only has meaning together with its namespace.
        /// </summary>
        public static readonly int BadInsufficientData = 17;
    }

    /// <summary>
    /// Serial port status designation codes
    /// </summary>
    public static class SerialPortErrors
    {
        /// <summary>
        /// Indicates the write to serial port is failed
        /// </summary>
        public static readonly int BadWriteFailed = 1000;
        /// <summary>
        /// Indicates the read from the serial port failed
        /// </summary>
        public static readonly int BadReadFailed = 1001;
        /// <summary>
        /// Indicates the if serial port is not open
        /// </summary>
        public static readonly int SerialPortNotOpen = 1002;
        
        /// <summary>
        /// Indicates the if control IO failed
        /// </summary>
        public static readonly int ControlIOFailed = 0x00000004; 
    }

    /// <summary>
    /// Codes for the Connection namespace (4). The number 4 appears both here and in
    /// SerialPortErrors.ControlIOFailed, so the namespace tells them apart.
    /// </summary>
    public static class ConnectionErrors
    {
        /// <summary>
        /// Indicate that session is closed
        /// </summary>
        public static readonly int BadSessionClosed = 0x00000001;
        /// <summary>
        /// Indcate the communication channel is closed
        /// </summary>
        public static readonly int BadConnectionClosed = 0x00000002;
        /// <summary>
        /// Indicate that connection has a network error
        /// </summary>
        public static readonly int BadNetworkError = 0x00000003;
        /// <summary>
        /// Control Operation Failed
        /// </summary>
        public static readonly int ControlIOError = 0x00000004; 
    }
}
