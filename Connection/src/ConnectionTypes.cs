/*
 * Defines the fixed string names of the supported connection types, three Modbus variants plus
 * service port and two HART variants.
 */
namespace Connection
{
    public class ConnectionTypes
    {
        public const string ModbusRTU = "ModbusRTU";
        public const string ModbusASCII = "ModbusASCII";
        public const string ModbusServicePort = "ServicePort";
        public const string ModbusTCP = "ModbusTCP";
        public const string HartBell202 = "HartBell202";
        public const string HartRS485 = "HartRS485";
    }
}
