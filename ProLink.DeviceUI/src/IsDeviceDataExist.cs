/*
 * Reports, as a device feature, whether meter verification data exists in the local database for
 * the connected device's sensor. The constructor builds a database context and a device descriptor
 * and runs one check. Each call to IsFeatureEnabled repeats the check and returns the stored
 * result.
 */
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
    public class IsDeviceDataExist : FeatureBase, IFeature
    {
        /// <summary>
        /// Holds the last lookup result. It is refreshed only while the device's sync is stopped;
        /// otherwise the previous value is kept and returned.
        /// </summary>
        public bool isDataPresent = false;
        public bool _isFeatureEnabled = false;

        private readonly MeterVerificationContext _dbContext;
        private readonly MVDeviceData _deviceInfo;

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        #region Constructor
        public IsDeviceDataExist(string value, ClientNDDADevice device)
            : base(value, device)
        {

            // With no device, the context and descriptor stay null and no initial check runs.
            if (device == null)
            {
                return;
            }
            _dbContext = new MeterVerificationContext();
            _deviceInfo = new MVDeviceData(device);
            Initialize();
        }
        #endregion

        #region Private Method
        private void Initialize()
        {
            Checksyncdata();
        }


        #endregion

        #region Public Method

        public void Checksyncdata()
        {
            if (_Device.IsStopSync)
            {
                // Check if row is present in the datatable for the sensor.
                isDataPresent = _dbContext.ISMVDataExist(_deviceInfo.CPHartDeviceID, _deviceInfo.SensorSerialNumber);
            }

            // The enabled flag always mirrors the stored lookup result, including a value carried
            // over from an earlier check.
            _isFeatureEnabled = isDataPresent;
        }

        public bool IsFeatureEnabled(String name)
        {
            Checksyncdata();

            return _isFeatureEnabled;
        }
        #endregion
    }
}
