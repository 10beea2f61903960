/*
 * Reports whether Bluetooth display hardware is detected by reading the BluetoothHardwareDetect
 * value from the device on every query; nothing is monitored or cached, and the name argument is
 * ignored.
 */
using System;
using System.Collections.Generic;

using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace GALRAVIO.Device
{
    public class IsBLEDisplayDetected : FeatureBase, IFeature, IDisposable
    {
        #region Properties

        /// <summary>
        /// Old Dictionary Value
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Current Dictionary Value
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        #endregion

        #region Class Variables

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IsBLEDisplayDetected"/>
        /// </summary>
        /// <param name="value">Value of the feature.</param>
        public IsBLEDisplayDetected(string value, ClientNDDADevice device) : base(value, device)
        {
        }

        #endregion

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            try
            {
                // Only the value 1 counts as detected; 0, 2 or any other reading returns false.
                return ((_Device.ReadValue<UInt16>("BluetoothHardwareDetect") ==  1));
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Exception Captured", ex);
            }
            // Reached only when the read throws: the exception is logged and the feature is
            // reported as present rather than absent.
            return true;
        }
        #endregion
    }
}
