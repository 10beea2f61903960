/*
 * Feature that is enabled when the device's connection type, address and identity settings match
 * fixed values.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace ProLink.Core.Client
{
    public class IsServicePortConnectionFeature : FeatureBase, IFeature
    {
        #region Logging
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion
        public IsServicePortConnectionFeature(String value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        public Dictionary<String, Object> OldValueDic { get; set; }
        public Dictionary<String, Object> CurrentValueDic { get; set; }
        public Boolean IsFeatureEnabled(string name)
        {
            // Any other connection type, or an exception such as a missing or null identity entry,
            // leaves the result false; exceptions are logged.
            Boolean isEnabled = false;
            try
            {
                //Prologix 5700E connection handling
                switch (_Device.Identity.ConnectionType)
                {
                    case "galravio.modbus.serial.rtu":
                        // On the serial RTU connection every condition must hold: address 111,
                        // BAUDRATE "38400", PARITY "0" and STOP_BITS "0", each compared as its
                        // ToString text.
                        if (_Device.Identity.Address == 111 && _Device.Identity["BAUDRATE"].ToString() == "38400" && _Device.Identity["PARITY"].ToString() == 0.ToString() && _Device.Identity["STOP_BITS"].ToString() == 0.ToString())
                        {
                            isEnabled = true;
                        }
                        break;
                    case "galravio.modbus.serial.tcp":
                        // Over TCP only the address is checked.
                        if (_Device.Identity.Address == 111)
                        {
                            isEnabled = true;
                        }
                        break;
                }
                
            }
            catch (Exception exc)
            {
                log.Error("Exception Captured", exc);
            }
            return isEnabled;
        }
    }
}
