/*
 * Adjusts sensor-model and calibration items on device widgets for several device type codes. For
 * type 23, BeforeReadItems makes the SensorType_Str16 select control editable only when the
 * FeatureKey license option is absent. For type 24, InitializeSubscription prepares the
 * SensorType_Model enum item. AfterReadItems and DeviceValueChanged both toggle the TSeries
 * coefficient items from SensorTypeCode. AfterReadItems also chooses the density calibration items
 * for type 21, and DeviceValueChanged switches the flow calibration items and the ValidSensorNote.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    class TSeriesConfigurationMediator : WidgetMediatorBase
    {
        public TSeriesConfigurationMediator(string name, IDeviceWidget dataConfiguration, Core.WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            if (Device.Identity.DeviceTypeCode == 23) // 23 - TSeries
            {
                // Having the FeatureKey option locks the sensor model against typing; without it
                // the model is editable.
                if (_DeviceWidget.Context.LicenseService.Options.Contains(Core.LicenseOptions.FeatureKey))
                {
                    //Disable sensor model
                    EnableorDisableSensorModel(false);
                }
                else
                {
                    //Enable Sensor Model
                    EnableorDisableSensorModel(true);
                }
            }
        }


        /// <summary>
        /// Does not call the base method, and handles only device type 24.
        /// </summary>
        public override void InitializeSubscription()
        {
            //Disabling Sensor Model for Simulation, UVP data reading
            if (Device.Identity.DeviceTypeCode == 24) // LNG
            {
                // On an offline-database connection, an empty SensorType_Model is set to the exact
                // padded "Invalid" entry, which is the same text DeviceValueChanged tests to show
                // ValidSensorNote.
                if (Device.DataSource.Identity.ConnectionType == "galravio.offline.database")
                {
                    var offlineSensorModel = _DeviceWidget.GetItem("SensorType_Model") as EnumDataItem;
                    if (offlineSensorModel != null && offlineSensorModel.Value == null)
                        offlineSensorModel.SetEnumCurrentDataItem("Invalid         ");
                }

                //this subscription is initialized after switching protocols, so itemValue will be query only for Modbus and Simulation
                var appVersion = Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber");
                var writableSensorModelItem = _DeviceWidget.GetItem("SensorType_Model") as EnumDataItem;
                var ComboBoxSource = this.Device.NDDADeviceConfiguration.GetEnumeration("LatestSensorModelLNGEnumeration");

                    //The sensor list should be populated for LNG, ValidSensorTypeEnum
                    if ((appVersion >= 151 && Device.IsFeatureSetMatch("IsModbus Or IsModbusRTU")) 
                || (( Device.IsFeatureSetMatch("IsSimulation Or IsOffline")) && appVersion >= 15)) 
                {
                    // Reached when Modbus or Modbus RTU reports TransmitterSoftwareVersionNumber
                    // 151 or above, or simulation or offline reports 15 or above. Example: version
                    // 100 qualifies only for simulation or offline. The extra enumeration is
                    // attached only when both the enum item and the configuration's enumeration
                    // exist.
                    if (writableSensorModelItem != null && ComboBoxSource != null)
                    {
                        writableSensorModelItem.AttachExtraEnumeration(ComboBoxSource);
                            
                    }
                }
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

             // Runs for every device type, before the type 21 handling below.
             EnableDisableTSeriesVariables();

             // With HART, a revision below 30 hides DensityFDCalibration and any later revision
             // hides DensityK3. Without HART, a revision below 37 hides DensityFDCalibration and
             // 37 or above shows it. Example: HART at revision 30 hides DensityK3.
             if (Device.Identity.DeviceTypeCode == 21)
             {
                 if (Device.IsFeatureEnabled("IsHart"))
                 {
                     if (Device.Identity.SoftwareRevision < 30)   
                         _DeviceWidget.HideItem("DensityFDCalibration");
                     else
                         _DeviceWidget.HideItem("DensityK3");
                 }
                 else if (Device.Identity.SoftwareRevision < 37)
                 {
                     _DeviceWidget.HideItem("DensityFDCalibration");
                 }
                 else
                 {
                     _DeviceWidget.ShowItem("DensityFDCalibration");
                 }
             }


        }

        /// <summary>
        /// enable or disable the flow tube editable box for Sensor model
        /// </summary>
        /// <param name="IsEditable"></param>
        private void EnableorDisableSensorModel(bool IsEditable)
        {

            
            // Does nothing when the control is missing or is not a SelectControl.
            var control = _DeviceWidget.GetControl("SensorType_Str16");
            if (control != null)
            {
                var controlValue = control as SelectControl;
                if (controlValue != null)
                {
                    controlValue.SetEditable(IsEditable);
                }
            }
        }

        /// <summary>
        /// Re-evaluates the TSeries items on every value change, then reacts only to SensorTypeCode
        /// and, for type 24, to the sensor model text.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // pseudo LJ for when this value changes enable/disable
            EnableDisableTSeriesVariables();

            // The value is compared as text. "0" disables the two Altus-compatible flow items and
            // enables FlowCalFactor_Str10; any other code does the reverse.
            if (eventArgs.Item != null && !String.IsNullOrEmpty(eventArgs.Item.Name) && eventArgs.Item.Name == "SensorTypeCode" && eventArgs.Item.Value != null)
                {
                    if (eventArgs.Item.Value.ToString() == "0")
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "AltusCompatibleFlowCalFactor", "AltusCompatibleFlowTempCoeff"); 
                        _DeviceWidget.EnableItem("FlowCalFactor_Str10");
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "AltusCompatibleFlowCalFactor", "AltusCompatibleFlowTempCoeff"); 
                        _DeviceWidget.DisableItem("FlowCalFactor_Str10");
                    }
                }

            if (Device.Identity.DeviceTypeCode == 24)
            {

                // The note is visible only while SensorType_Model reads exactly the padded
                // "Invalid" text, trailing spaces included.
                var sensorType = Device.ReadValue<string>("SensorType_Model");

                var myValidSensorNoteBlock = _DeviceWidget.GetControl("ValidSensorNote");
                if (myValidSensorNoteBlock != null)
                {
                    var _myValidSensorNoteBlock = myValidSensorNoteBlock as ProLinkStaticTextBlock;
                    if (_myValidSensorNoteBlock != null)
                    {
                        if (sensorType == "Invalid         ")
                        {
                            _myValidSensorNoteBlock.Visible = true;
                        }
                        else
                        {
                            _myValidSensorNoteBlock.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides all nine TSeries coefficient items when SensorTypeCode equals 0 and shows them for
        /// any other value.
        /// </summary>
        private void EnableDisableTSeriesVariables()
        {
            if (_DeviceWidget.IsValueEquals("SensorTypeCode", 0))//"Invalid" option
            {
                _DeviceWidget.HideItem("TSeriesFTG");
                _DeviceWidget.HideItem("TSeriesFFQ");
                _DeviceWidget.HideItem("TSeriesDTG");
                _DeviceWidget.HideItem("TSeriesDFQ1");
                _DeviceWidget.HideItem("TSeriesDFQ2");
                _DeviceWidget.HideItem("TSeriesK3");
                _DeviceWidget.HideItem("TSeriesK4");
                _DeviceWidget.HideItem("TSeriesD3");
                _DeviceWidget.HideItem("TSeriesD4");
            }
            else
            {
                _DeviceWidget.ShowItem("TSeriesFTG");
                _DeviceWidget.ShowItem("TSeriesFFQ");
                _DeviceWidget.ShowItem("TSeriesDTG");
                _DeviceWidget.ShowItem("TSeriesDFQ1");
                _DeviceWidget.ShowItem("TSeriesDFQ2");
                _DeviceWidget.ShowItem("TSeriesK3");
                _DeviceWidget.ShowItem("TSeriesK4");
                _DeviceWidget.ShowItem("TSeriesD3");
                _DeviceWidget.ShowItem("TSeriesD4");
            }
        }
    }
}
