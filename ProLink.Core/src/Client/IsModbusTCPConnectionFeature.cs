/*
 * Feature that is enabled only when the device's connection type equals one fixed string exactly.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace ProLink.Core.Client
{
    public class IsModbusTCPConnectionFeature : FeatureBase, IFeature
    {
        #region Logging
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion
        public IsModbusTCPConnectionFeature(String value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        public Dictionary<String, Object> OldValueDic { get; set; }
        public Dictionary<String, Object> CurrentValueDic { get; set; }
        /// <summary>
        /// The name argument is ignored, and the comparison is exact and case-sensitive. Any
        /// exception, for example with no device or identity, is logged and the result stays false.
        /// </summary>
        public Boolean IsFeatureEnabled(string name)
        {
            Boolean isEnabled = false;
            try
            {
                if (_Device.Identity.ConnectionType == "galravio.modbus.serial.tcp")
                {
                    isEnabled = true;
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
