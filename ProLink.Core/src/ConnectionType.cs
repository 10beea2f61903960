namespace ProLink.Core
{
    /// <summary>
    /// Defines the connection types of a Device.
    /// The value contained in this class will be used in determining what connection to use to connect to the device.
    /// </summary>
    public static class ConnectionType
    {
        /// <summary>
        /// Connection type keys. MODBUS_TCP keeps "serial" in its string, so match the whole string
        /// rather than split it into parts.
        /// </summary>
        public const string RTU                 = "galravio.modbus.serial.rtu";
        public const string MODBUS_TCP          = "galravio.modbus.serial.tcp";        
        public const string ASCII               = "galravio.modbus.serial.ascii";
        public const string BEL202              = "galravio.hart.serial.bel202";        
        public const string RS485               = "galravio.hart.serial.rs485";
        public const string SIMULATION          = "galravio.simulation";
        /// <summary>
        /// Wi-Fi uses its own key, separate from MODBUS_TCP.
        /// </summary>
        public const string WIFI                = "galravio.modbus.wifi.tcp";
    }
}
