/*
 * Defines the string names of the supported Modbus and HART connection kinds as constants, so code
 * can compare against shared values.
 */
using log4net;
using Unity;
using ProLink.Core;
using Microsoft.Practices.Composite.Events;
using ProLink.Controls;
using System.IO.Ports;
using ProLink.DataEntityLibrary;

namespace Connection.ConnectionViews.ConnectionModels
{
    public class ConnectionTypes
    {
        public const string ModbusRTU = "ModbusRTU";
        public const string ModbusASCII = "ModbusASCII";
        /// <summary>
        /// The value is "ServicePort", not the field name, so comparisons must use the constant and
        /// not a spelled-out name.
        /// </summary>
        public const string ModbusServicePort = "ServicePort";
        public const string ModbusTCP = "ModbusTCP";
        public const string HartBell202 = "HartBell202";
        public const string HartRS485 = "HartRS485";
    }
}
