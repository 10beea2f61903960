/*
 * Holds the string keys under which HART connection and device-identity settings are looked up in
 * property dictionaries. HartChannelMaster reads TOGGLES_RTS and MASTER_TYPE through these fields,
 * and HartDeviceQuery reads ADDRESS.
 */
using System.Collections.Generic;
using ProLink.Core;

namespace ProLink.DA.HART
{
    public class ConnectionParams : Dictionary<string, object>
    {
        public static readonly string PORT = "PORT";
        public static readonly string TYPE = "TYPE";
        public static readonly string STOP_BITS = "STOP_BITS";
        public static readonly string PARITY = "PARITY";
        public static readonly string BAUD_RATE = "BAUDRATE";
        public static readonly string ADDRESS = "ADDRESS";
        public static readonly string TOGGLES_RTS = "TOGGLES_RTS";
        public static readonly string MASTER_TYPE = "MASTER_TYPE";
        /// <summary>
        /// BAUD_RATE and BAUDRATE hold the same text, so either field addresses the same dictionary
        /// entry.
        /// </summary>
        public static readonly string BAUDRATE = "BAUDRATE";
        public static readonly string CONNECTION_TYPE = "CONNECTION_TYPE";
    }

    /// <summary>
    /// The identity keys HartDeviceIdentity checks for (the keys DeviceIdentity stores them under).
    /// </summary>
    public static class ConnectionParameters
    {
        public const string ADDRESS = "ADDRESS";
        public const string DEVICE_TYPE_CODE = "DEVICE_TYPE_CODE";
        public const string VENDOR = "VENDOR";
        public const string VERSION = "VERSION";
        public const string FULLSWVERSION = "FULLSWVERSION";
    }
}
