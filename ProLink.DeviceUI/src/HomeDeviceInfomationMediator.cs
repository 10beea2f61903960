/*
 * Fills a device information widget with the device tag, a model-and-firmware line, the sensor
 * model and, for one device type, an alert-status image. InitializeSubscription writes the three
 * text labels once and subscribes to language changes, which rewrite them; Dispose removes that
 * subscription, so the two must stay paired. Each DeviceValueChanged call reads the device status
 * code and maps it to an image state. Controls are looked up by name on _DeviceWidget, and a
 * control that is absent or of another type is skipped. Model text comes from the vendor and
 * device type codes in the Identity data, and that step also writes names back into the device.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;
using System.Collections.Generic;
using System.Text;

namespace ProLink.DeviceUI
{
    public class HomeDeviceInfomationMediator : WidgetMediatorBase
    {

        #region Constructor
        public HomeDeviceInfomationMediator(string name, IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Overridden method, which calls from Base Class while setting DataConfiguration. 
        /// It will fetches default device values and default device widget controls. 
        /// </summary>
        public override void InitializeSubscription()
        {
            // The base call runs first so that Device and _DeviceWidget are set up before the
            // label updates below read them.
            base.InitializeSubscription();

            this.UpdateDeviceName();
            this.UpdateFirmwareVersion();
            SetSensorInfo();
            // Each subscription here must be matched by the removal in Dispose, or the provider's
            // event keeps this mediator reachable and keeps updating its controls.
            Device.Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        /// <summary>
        /// When new values are received from device, this method will invoked. 
        /// Updates the device alert status.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The cast throws InvalidCastException if Device is not the concrete Device type, as
            // do the other casts in this class.
            int deviceStatus = ((Device)Device).DeviceStatus;

            SetDeviceAlertsStatus(deviceStatus);
        }
        #endregion

        #region Protected Methods / Functions
        protected override void Dispose(bool disposable)
        {
            // Unsubscribes before the base disposal, which undoes the subscription made in
            // InitializeSubscription.
            Device.Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            base.Dispose(disposable);
        }
        #endregion

        #region Private Methods
        private void ResourceProvider_LanguageChanged(string culture)
        {
            // Rebuilds all three labels so that the localized "Sensor" prefix follows the new
            // culture.
            UpdateDeviceName();
            SetSensorInfo();
            UpdateFirmwareVersion();
        }

        private void SetSensorInfo()
        {
            int FirmwareVersion = ((Device)Device).Identity.SoftwareRevision;
            // Trim is called directly on the read value, so the read must not return null.
            string sensorModel = Device.ReadValue<string>("SensorType_Str16").Trim();

            if (!string.IsNullOrWhiteSpace(FirmwareVersion.ToString()))
            {
                string SensorInfo;

                if (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                {
                    SensorInfo = UpdateSensorInfo(sensorModel, string.Empty);
                }
                else if (Device.IsFeatureEnabled("IsModbus"))
                {
                    SensorInfo = UpdateSensorInfo(sensorModel, string.Empty);
                }
                else
                {
                    if (((Device)Device).Identity.DeviceTypeCode == 23 || ((Device)Device).Identity.DeviceTypeCode == 24)
                        SensorInfo = UpdateSensorInfo(sensorModel, string.Empty);
                    else
                        SensorInfo = Device.ResourceProvider.GetString("Sensor") + " = <none>";
                }
                // If the control is missing or is not a ProLinkStaticTextBlock, the cast yields
                // null and the label is left unchanged.
                ProLinkStaticTextBlock Sensor_Model = _DeviceWidget.GetControl("SensorDetail") as ProLinkStaticTextBlock;
                if (Sensor_Model != null)
                {
                    Sensor_Model.SetLabelText(SensorInfo);
                }
            }
        }

        private void UpdateDeviceName()
        {
            ProLinkStaticTextBlock DeviceName = _DeviceWidget.GetControl("DeviceModel") as ProLinkStaticTextBlock;
            if (DeviceName != null)
            {
                // TrimEnd drops trailing padding from the tag before it is shown.
                DeviceName.SetLabelText(((Device)Device).Identity.DeviceTag.ToString().TrimEnd());
            }
        }
        private void UpdateFirmwareVersion()
        {
            // Get FirmWare Version
            string DeviceModel = string.Empty;
            string firmware = string.Empty;

            // Vendor code 38 joins three revision numbers with dots, e.g. universal 7, field
            // device 3 and software 12 give "7.3.12". Every other vendor divides the software
            // revision by 100 with two decimals, e.g. 125 gives "1.25" and 5 gives "0.05". The
            // decimal separator follows the current culture.
            string FirmwareVersion = ((Device)Device).Identity.VendorCode == 38 ? (((Device)Device).Identity.UniversalRevision.ToString() + "." + ((Device)Device).Identity.FieldDeviceRevision.ToString() + "." + ((Device)Device).Identity.SoftwareRevision.ToString()) : string.Format("{0:0.00}", ((Convert.ToDouble(((Device)Device).Identity.SoftwareRevision)) / 100));

            // Only vendor 31 uses this switch. All other vendors fall to the chain below, which
            // tests the type code alone, so code 58 gives "2200S" for vendor 31 but "8800D" for
            // any other vendor.
            if (((Device)Device).Identity.VendorCode == 31)
            {
                switch (((Device)Device).Identity.DeviceTypeCode)
                {
                    // Coriolis 31
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 51:
                    case 53:
                    case 56:
                    case 61:
                    case 62:
                    case 63:
                    case 64:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                        // These type codes keep an empty model, so the label starts with " v".
                        break;
                    case 70:
                        DeviceModel = "5700C"; break;
                    case 72:
                        DeviceModel = "5700E"; break;
                    case 73:
                        DeviceModel = "5700F"; break;
                    case 71:
                        DeviceModel = "5700I"; break;
                    case 74:
                        DeviceModel = "5700P"; break;
                    // Magnetic 31
                    case 57:
                        DeviceModel = "FMT"; break;
                    case 59:
                        DeviceModel = "FMTP"; break;
                    // ECP 31
                    case 23:
                        DeviceModel = "K Series"; break;
                    case 22:
                        DeviceModel = "MVD9739"; break;
                    case 40:
                        DeviceModel = "CP"; break;
                    case 50:
                        DeviceModel = "ECP"; break;
                    case 24:
                        DeviceModel = "ECP820"; break;
                    case 30:
                        DeviceModel = "IFT9701/03"; break;
                    // Generic Meter
                    case 37:
                        DeviceModel = "1500"; break;
                    case 361:
                        DeviceModel = "2500"; break;
                    case 41:
                        DeviceModel = "1700A"; break;
                    case 39:
                        DeviceModel = "1700I"; break;
                    case 42:
                        DeviceModel = "2700A"; break;
                    case 36:
                        DeviceModel = "2700C"; break;
                    case 38:
                        DeviceModel = "2700I"; break;
                    case 44:
                        DeviceModel = "2700P"; break;
                    case 43:
                        DeviceModel = "2700F"; break;
                    case 58:
                        DeviceModel = "2200S"; break;
                    case 52:
                        DeviceModel = "2400SA"; break;
                    case 54:
                        DeviceModel = "2400SD"; break;
                    case 55:
                        DeviceModel = "2400SP"; break;
                    // Turbine
                    case 7:
                        DeviceModel = "RFT9712"; break;
                    case 21:
                        DeviceModel = "RFT9739"; break;
                    case 65:
                        DeviceModel = "Series 3000"; break;
                    case 75:
                        DeviceModel = "4200"; break;
                    case 60:
                        DeviceModel = "ALTUS NOC"; break;
                }
            }
            // 8800D
            else if (((Device)Device).Identity.DeviceTypeCode == 58)
            {
                DeviceModel = "8800D";
            }
            // 8732E or 8712EM/8732EM
            else if (((Device)Device).Identity.DeviceTypeCode == 60)
            {
                // && binds tighter than ||, so this reads as (key present and field device
                // revision at most 4) or (Modbus and software revision below 43). The cast
                // requires Identity to be a Dictionary<string, object> and throws otherwise.
                if (((Dictionary<string, object>)((Device)Device).Identity).ContainsKey("FieldDeviceVersion") && ((Device)Device).Identity.FieldDeviceRevision <= 4
                        || (Device.IsFeatureEnabled("IsModbus")
                        && ((Device)Device).Identity.SoftwareRevision < 43))
                {
                    // Besides the local label text, this branch and the ones for codes 60 and 111
                    // also write DeviceName and DeviceModel back into the device's Identity.
                    DeviceModel = "8732E";
                    ((Device)Device).Identity.DeviceName = "8732E";
                    ((Device)Device).Identity.DeviceModel = "8732E";
                }
                else
                {
                    DeviceModel = "8712EM/8732EM";
                    ((Device)Device).Identity.DeviceName = "8712EM/8732EM";
                    ((Device)Device).Identity.DeviceModel = "8712EM/8732EM";

                }
            }
            // 8712E
            else if (((Device)Device).Identity.DeviceTypeCode == 87)
            {
                DeviceModel = "8712E";
            }
            // 8712EM  HART 7
            else if (((Device)Device).Identity.DeviceTypeCode == 111)
            {
                ((Device)Device).Identity.DeviceName = "8712EM/8732EM HART 7";
                ((Device)Device).Identity.DeviceModel = "8712EM/8732EM HART 7";
                DeviceModel = "8712EM/8732EM HART 7";
            }
            // 8800D HART 7
            else if (((Device)Device).Identity.DeviceTypeCode == 115)
            {
                DeviceModel = "8800D HR7";
            }
            // 8600D
            else if (((Device)Device).Identity.DeviceTypeCode == 63)
            {
                DeviceModel = "8600D";
            }
            // 8712H
            else if (((Device)Device).Identity.DeviceTypeCode == 12)
            {
                DeviceModel = "8712H";
            }
            // When no branch sets a model, DeviceModel stays empty, so the text is " v" plus the
            // version and DeviceShortName is set to an empty string.
            firmware = DeviceModel + " v" + FirmwareVersion;
            // The short name is assigned on every call, including the one made on each language
            // change.
            Device.DeviceShortName = DeviceModel;
            ProLinkStaticTextBlock Firmware_Version = _DeviceWidget.GetControl("FirmwareVersion") as ProLinkStaticTextBlock;
            if (Firmware_Version != null)
            {
                Firmware_Version.SetLabelText(firmware);
            }
        }
        private string UpdateSensorInfo(string sensorModel, string sensorIndex)
        {
            string SensorIndex = string.Empty;
            // Both callers in this class pass an empty index, so they take the else branch.
            if (!string.IsNullOrEmpty(sensorIndex))
            {
                if (string.IsNullOrWhiteSpace(sensorModel) || sensorModel.Contains("@"))
                    SensorIndex = Device.ResourceProvider.GetString("Sensor") + " " + sensorIndex + " = <none>";
                else
                    SensorIndex = Device.ResourceProvider.GetString("Sensor") + " " + sensorIndex + " = " + sensorModel;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(sensorModel) || sensorModel.Contains("@"))
                    SensorIndex = Device.ResourceProvider.GetString("Sensor") + " = <none>";
                else
                    SensorIndex = Device.ResourceProvider.GetString("Sensor") + " = " + sensorModel;
            }
            return SensorIndex;
        }

        private void SetDeviceAlertsStatus(int deviceStatus)
        {
            
            ProLinkImageStateGrid Device_Status = _DeviceWidget.GetControl("DeviceAlertStatus") as ProLinkImageStateGrid;

            // Only device type code 70 sets an alert state; for any other type, or when the
            // control is missing, the image is left unchanged.
            if (Device_Status != null && ((Device)Device).Identity.DeviceTypeCode == 70)
            {
                DEVICE_STATUS deviceStatusStringValue;
                // Enum.TryParse accepts the numeric text, so a status number is matched to the
                // enum member with that value. If parsing fails, the out value is the enum's
                // default.
                Enum.TryParse<DEVICE_STATUS>(deviceStatus.ToString(), out deviceStatusStringValue);
                switch (deviceStatusStringValue)
                {
                    case DEVICE_STATUS.FAILURE:
                        Device_Status.SetStatus("ErrorStatus");
                        break;
                    case DEVICE_STATUS.OUT_OF_SPEC:
                        Device_Status.SetStatus("Specification");
                        break;
                    case DEVICE_STATUS.FUNCTION_CHECK:
                        Device_Status.SetStatus("CheckFunction");
                        break;
                    case DEVICE_STATUS.MAINTENANCE_REQUIRED:
                        Device_Status.SetStatus("Maintenance");
                        break;
                    // Any status not matching one of the four named members, including values with
                    // no named member, is shown as "Good".
                    default:
                        Device_Status.SetStatus("Good");
                        break;
                }
            }
        }
        #endregion
    }
}
