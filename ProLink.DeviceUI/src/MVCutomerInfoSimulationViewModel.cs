/*
 * Fills the sensor identity fields of a simulated customer-information page. When a view is
 * supplied, the constructor reads the sensor serial number from the device and pushes it to the
 * view. It then shows a simulated sensor-model label or hides the model controls, depending on the
 * MVMasterVars group.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using ProLink.Core;
using NLog;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using System.Windows;
using ProLink.Infrastructure;
using GALRAVIO.Device;
using System.Data;
using ProLink.MessageBox;
using ProLink.DA.Modbus;

namespace ProLink.DeviceUI
{
    public class MVCutomerInfoSimulationViewModel : INotifyPropertyChanged
    {
        public bool IsStopSync { get; set; }

        #region Private Member Variables

        public IMVCustomerInfoPage View;
        readonly ClientNDDADevice _Device;
        protected string _SensorSerialNumber;
        protected string _SensorModel;

        readonly IResourceProvider ResourceProvider;


        #endregion

        #region constructor

        public MVCutomerInfoSimulationViewModel(IMVCustomerInfoPage view, ClientNDDADevice device, MVDeviceData deviceData, IMVGraphPage Grph)
        {
            _Device = device;

            // device and its Context must be non-null, since this runs even when view is null; in
            // that case View stays null and nothing is read from the device.
            ResourceProvider = _Device.Context.ResourceProvider;
            if (view != null)
            {
                View = view;
                
                UpdateBasicTransmitterValues();
            }

        }
        #endregion

        #region Private Methods

        private void UpdateBasicTransmitterValues()
        {
            // Generic 3700 devices expose the serial number under the _UINT32 variable and others
            // under SensorSerialNumber. It is pushed before the group check, so it reaches the
            // view even when the group lookup returns null.
            _SensorSerialNumber = _Device.Identity.DeviceTypeCode == DeviceType.DTgeneric3700 ? _Device.ReadValue<string>("SensorSerialNumber_UINT32") : _Device.ReadValue<string>("SensorSerialNumber");
            View.SetSensorSerialNumber(_SensorSerialNumber);
            Group masterVars = _Device.GetGroup("MVMasterVars");
            // Without an MVMasterVars group the method returns here, and the model controls are
            // neither filled nor hidden.
            if (masterVars == null) return;

            if (masterVars.ItemList.Contains("SensorType_Str16"))
            {
                // The model text is a localized label, not a device value, with the literal
                // "Simulated" used when there is no resource provider.
                _SensorModel = ResourceProvider != null ? ResourceProvider.GetString("Simulation_Connection") : "Simulated";
                View.SetSensorModel(_SensorModel);
            }
            else
            {
                View.HideSensorModelControls();
            }
        }


        #endregion


        #region INotifyPropertyChanged Members


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no handler attached the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
