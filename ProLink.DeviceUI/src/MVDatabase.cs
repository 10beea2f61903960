/*
 * Reports whether a feature is enabled by asking a MeterVerificationContext, through
 * ISMVDataExist, about the device's CPHartDeviceID and SensorSerialNumber. The constructor builds
 * the context and device data from the given device and runs the check once; each IsFeatureEnabled
 * call repeats it and caches the result in MVData.
 */
using System;
using System.Collections.Generic;
using log4net;
using ProLink.Core;
using System.Windows.Automation;
using ProLink.Core.Client;
using Microsoft.Practices.Composite.Events;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class MVDatabase: FeatureBase,IFeature   
    {

        #region Private Members
        private MeterVerificationContext _dbContext;
       
        private MVDeviceData _DeviceInfo;
        private bool MVData=false;
        
        #endregion

        #region Public Members
        public Dictionary<string, Object> OldValueDic { get; set; }

        public Dictionary<string, Object> CurrentValueDic { get; set; }

        #endregion

        #region Public Functions

        public MVDatabase(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _dbContext = new MeterVerificationContext();
            _DeviceInfo = new MVDeviceData(device);
            // Initialize must run after _DeviceInfo is assigned, because the check reads its
            // device ID and serial number.
            Initialize();

        }
        #endregion

        #region Private Functions

        private void Initialize()
        {
            CheckDatabaseExist();
        }

       
        private bool CheckDatabaseExist()
        {
          
            // The field is overwritten on every call, so it always holds the latest query result.
            MVData = _dbContext.ISMVDataExist(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber);
            return MVData;
        }

        #endregion

        #region Interface Implementation

        /// <summary>
        /// The name argument is ignored, so every feature name gets the same answer, taken from a
        /// fresh query at call time.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            CheckDatabaseExist();
            return MVData;
        }

        #endregion
    }
}
