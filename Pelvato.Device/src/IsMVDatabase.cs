/*
 * Reports whether meter verification data exists for the connected device, keyed by its HART
 * device ID and sensor serial number. The check runs once in the constructor and again on every
 * IsFeatureEnabled call, so each query reads the serial number from the device again.
 */
using System;
using System.Collections.Generic;
using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class IsMVDatabase : FeatureBase, IFeature
    {
        private bool mvdata;

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsMVDatabase(string value, ClientNDDADevice device) : base(value, device)
        {
            Initialize();
        }

        private bool MVDatabaseExist()
        {
            RFMeterVerificationContext rfMvContext = new RFMeterVerificationContext();
            // The serial is read as text, converted to UInt32 and written back onto the device
            // object before the lookup; text that is not a number throws FormatException here.
            string sensorSerialNumber = _Device.ReadValue<string>("SensorSerialNumber", new OperationContext(IOPriority.NORMAL));
            _Device.SensorSerialNumber = Convert.ToUInt32(sensorSerialNumber);

            if (rfMvContext.ISMVDataExist(_Device.CPHartDeviceID.ToString(), _Device.SensorSerialNumber.ToString()))
            {
                mvdata = true;
            }
            else
            {
                mvdata = false;
            }
            return mvdata;
        }

        private void Initialize()
        {
            MVDatabaseExist();
        }

        public bool IsFeatureEnabled(string name)
        {
            MVDatabaseExist();
            // The name argument is ignored.
            return mvdata;
        }
    }
}
