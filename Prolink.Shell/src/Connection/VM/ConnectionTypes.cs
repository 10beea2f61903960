/*
 * String keys for each supported transport, in Modbus and HART variants. The HartIP constant holds
 * the text "HartRIP", not its own name.
 */
namespace Prolink.Shell.Connection.VM
{
    public static class ConnectionTypes
    {
        public const string ModbusRTU = "ModbusRTU";
        public const string ModbusASCII = "ModbusASCII";
        public const string ModbusServicePort = "ServicePort";
        public const string ModbusTCP = "ModbusTCP";
        public const string ModbusWIFI = "ModbusWIFI";
        public const string HartBell202 = "HartBell202";
        public const string HartRS485 = "HartRS485";
        public const string HartIP = "HartRIP";
    }

}
