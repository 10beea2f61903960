/*
 * Builds an XML export of one device's identity, revision and license details plus any data values
 * the caller supplies, all in a single in-memory document loaded from a template. The first call
 * to either Write overload appends a device-info section, chosen by vendor code between
 * GetPelvatoDeviceInfo and GetGALRAVIODeviceInfo. Each Write call then appends its items to the
 * data-value section and saves the whole document to the target path. Every entry goes through
 * WriteItem or WriteIndexedItem, and device-info entries carry Modbus addresses looked up through
 * UploadModbusAddress. GetCPRevision and ETOApplicableDevices hand results back through fields
 * (cpRevisionName, _CEQNumber, _CPCEQNumber) that GetGALRAVIODeviceInfo reads right after calling
 * them, so that order of calls must be kept. The Modbus configuration used for alert indexes is
 * loaded lazily, at most once per instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using ProLink.Controls.ViewModels;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DA.Modbus;
using ProLink.DA.HART;
using NLog;
using IValueFormatter = ProLink.Core.IValueFormatter;

namespace ProLink.Controls
{
    /// <summary>
    /// Writes device identity and configuration values into an XML document loaded from
    /// DeviceDataTemplate.xml, saving the file at _filePath after each section is written.
    /// </summary>
    public class XmlDeviceDataUpload : IDeviceDataUpload
    {
        /// <summary>
        /// The device every writer reads from: its identity picks the branches, and its feature
        /// flags and live reads supply most values.
        /// </summary>
        public ClientNDDADevice Device { get; set; }
        private IResourceProvider _ResourceProvider { get; set; }

        /// <summary>
        /// One logger shared by all instances; each catch block in this class logs here and does
        /// not rethrow.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Scratch holder for the Modbus address of the entry being written. It is assigned right
        /// before each use, so a value left from an earlier entry is never read.
        /// </summary>
        private string modbusAddress = string.Empty;
        /// <summary>
        /// Each writer saves the whole document to this path, replacing the file each time rather
        /// than adding to it.
        /// </summary>
        private readonly string _filePath = string.Empty;
        /// <summary>
        /// Starts false and is set only by the Write overloads and never reset, so one instance
        /// writes the device-info section only once.
        /// </summary>
        private bool IsAppendDeviceInfo;
        /// <summary>
        /// Gives the Modbus address text for a data item name. That text becomes the third
        /// UploadDownloadItem argument and ends up in the item's Modbus attribute.
        /// </summary>
        private readonly UploadModbusAddress uploadRegister;
        /// <summary>
        /// Holds the name of the item GetCPRevision last read with success. The CP/ECP entry uses
        /// it to look up its address, so it must be read only after GetCPRevision has returned.
        /// </summary>
        private string cpRevisionName = string.Empty;
        /// <summary>
        /// Every element and attribute is created from this one document, because an XmlNode owned
        /// by another document cannot be appended to it.
        /// </summary>
        private readonly XmlDocument document = new XmlDocument();
        /// <summary>
        /// Fixed culture used for all value attributes, so output does not change with the
        /// machine's regional settings.
        /// </summary>
        private readonly CultureInfo _CultureInfo = new CultureInfo("en-US");
        /// <summary>
        /// Set to true by ETOApplicableDevices when the transmitter ETO number applies.
        /// GetGALRAVIODeviceInfo reads it and then clears it.
        /// </summary>
        private bool _CEQNumber;
        /// <summary>
        /// Core processor ETO flag, with the same lifecycle as _CEQNumber: set by
        /// ETOApplicableDevices, read once, then cleared.
        /// </summary>
        private bool _CPCEQNumber;
        /// <summary>
        /// Used only to decode the legacy feature key into feature names. GetGALRAVIODeviceInfo
        /// sets it to null after the legacy path.
        /// </summary>
        private  UploadDownloadModel viewModel;
        /// <summary>
        /// Filled by LoadModbusConfiguration the first time a matching severity item is written. It
        /// stays null if that load fails.
        /// </summary>
        public Configuration _ModbusConfiguration;
        /// <summary>
        /// Records that a load was tried, so a configuration that fails to load is not tried again
        /// for every later severity item.
        /// </summary>
        private bool _ModbusConfigurationLoadAttempted;

        /// <summary>
        /// Constructor
        /// </summary>
        public XmlDeviceDataUpload(ClientNDDADevice device, IResourceProvider resourceProvider, string path)
        {
            // The path is only stored here. Nothing is written to it until a writer calls Save.
            _filePath = path;            
            Device = device;
            _ResourceProvider = resourceProvider;
            // The template must contain /configuration/deviceInfoSection and
            // /configuration/dataValueSection, because the writers select those nodes.
            document.Load(ProLinkPath.GetAbsoultePath("Repositories/DeviceDataTemplate.xml"));
            document.CreateNavigator();
            // Built once from the device, so every address lookup in this instance goes through
            // the same register map.
            uploadRegister = new UploadModbusAddress(device);

            // Built up front because the legacy feature decoding in GetGALRAVIODeviceInfo needs
            // it. That method releases it after one use.
            viewModel = new UploadDownloadModel(device);
        }


        /// <summary>
        /// Vendor code 38 devices take the separate info layout; all others use the GALRAVIO layout with
        /// Modbus addresses. Any failure is logged and not rethrown, so data values are still
        /// written without, or with only part of, the device info.
        /// </summary>
        public void WriteDeviceInfoSection()
        {
            try
            {
                if(Device.Identity.VendorCode == 38)
                    GetPelvatoDeviceInfo();
                else
                    GetGALRAVIODeviceInfo();
            }
            catch (Exception exe)
            {
                // Entries appended before the exception stay in the document, but this writer's
                // own Save is skipped. The Write call that follows saves them along with the data
                // values.
                log.Error("Exception occurred in WriteDeviceInfoSection", exe);
            }
        }

        /// <summary>
        /// Appends identity entries without Modbus addresses, then the version text and, for vendor
        /// 38, license status entries, and saves the document.
        /// </summary>
        public void GetPelvatoDeviceInfo()
        {
            // The navigator finds the section, and UnderlyingObject returns the live XmlNode, so
            // children appended to it change the document itself and not a copy.
            XmlNode parentNode = document.CreateNavigator().SelectSingleNode("/configuration/deviceInfoSection").UnderlyingObject as XmlNode;

            // Numeric identity values are passed boxed and turned into text with en-US formatting
            // in WriteItem. A null value gives an empty value attribute.
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("VENDOR", Device.Identity.VendorCode)));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("VENDOR_NAME", Device.Identity.VendorName)));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("DEVICE_TYPE_CODE", Device.Identity.DeviceTypeCode)));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("DEVICE_NAME", Device.Identity.DeviceName)));
            // For device type 60 over Modbus, or in simulation or offline mode, the version is
            // read live from the device instead of being taken from the identity.
            if ((Device.Identity.DeviceTypeCode == 60 && Device.IsFeatureEnabled("IsModbus")) || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                // Read as ushort, so VERSION holds the raw integer, for example 23, not a dotted
                // version.
                ushort version = Device.ReadValue<ushort>("SoftwareRevision");
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("VERSION", version)));
            }
            else
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("VERSION", Device.Identity.SoftwareRevision)));

            // Tag, ID, display name and connection type are copied from the identity as they
            // stand, with no address attribute.
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("DEVICE_TAG", Device.Identity.DeviceTag)));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("DeviceID", Device.Identity.DeviceID)));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("NAME", Device.Identity.DisplayName)));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("CONNECTION_TYPE", Device.Identity.ConnectionType)));

            // These branches leave out VERSION_TEXT for a Modbus device whose type is not 60. Type
            // 60 over Modbus gets the formatted text, and every non-Modbus device gets the
            // revision pair.
            if ((Device.Identity.DeviceTypeCode == 60 && Device.IsFeatureEnabled("IsModbus")))
            {
                // string.Format here gets no format provider, so it uses the current culture. On a
                // machine that uses a comma separator, 23 gives "2,3x", and WriteItem then stores
                // that text unchanged.
                ushort version = Device.ReadValue<ushort>("SoftwareRevision");
                // The raw revision is in tenths, for example 23 gives "2.3x" with this format
                // string.
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("VERSION_TEXT", string.Format("{0:0.0x}", version / 10f))));
            }
            else if (!Device.IsFeatureEnabled("IsModbus"))
            {
                // Both revisions are read live from the device, not taken from the identity.
                int universalRevision = Device.ReadValue<int>("UniversalRevision");
                int fieldDeviceRevision = Device.ReadValue<int>("FieldDeviceRevision");
                // Over non-Modbus links the version text is built as "universal.fieldDevice", for
                // example revisions 7 and 2 give "7.2".
                string result = Convert.ToString(universalRevision) + "." + Convert.ToString(fieldDeviceRevision);
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("VERSION_TEXT", result)));
            }

            //Add License Key
            if(Device.Identity.VendorCode == 38)
            {
                // Smart fluid licensing is reported for type 58 above field revision 2, or for any
                // type 115. Simulated or offline devices always show Not Licensed.
                if((Device.Identity.FieldDeviceRevision > 2 && Device.Identity.DeviceTypeCode == 58) || Device.Identity.DeviceTypeCode == 115)
                {
                    // Licensed is written only when the license flag is set and the connection is
                    // live. Any other combination writes Not Licensed, so the entry is always
                    // present for the qualifying types.
                    if (Device.IsFeatureEnabled("IsSmartfluidLicensed") && (!Device.IsFeatureEnabled("IsSimulation")) && (!Device.IsFeatureEnabled("IsOffline")))
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0}", Device.ResourceProvider.GetString("SmartFluidLabel")), "Licensed")));
                    else
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0}", Device.ResourceProvider.GetString("SmartFluidLabel")), "Not Licensed")));
                }
                // Pressure compensation and elapsed time meter entries apply to type 115 from
                // field revision 3, and to type 58 only above field revision 3.
                if ((Device.Identity.FieldDeviceRevision >= 3 && Device.Identity.DeviceTypeCode == 115) || (Device.Identity.FieldDeviceRevision > 3 && Device.Identity.DeviceTypeCode == 58))
                {
                    // The pressure compensation and elapsed time meter checks are separate, so
                    // each entry gets its own status, for example Licensed and Not Licensed side
                    // by side.
                    if (Device.IsFeatureEnabled("IsPressureCompensationLicensed"))
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0}", Device.ResourceProvider.GetString("PressureCompensationFeaturelabel")), "Licensed")));
                    else
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0}", Device.ResourceProvider.GetString("PressureCompensationFeaturelabel")), "Not Licensed")));
                    if(Device.IsFeatureEnabled("IsElapsedTimeMeterFeatureLicensed"))
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0}", Device.ResourceProvider.GetString("ElapsedTimeMeterlabel")), "Licensed")));
                    else
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0}", Device.ResourceProvider.GetString("ElapsedTimeMeterlabel")), "Not Licensed")));
                }
            }

            // Saves the whole document, including any data-value items that were already appended.
            document.Save(_filePath);
        }

        /// <summary>
        /// Writes the identity entries with Modbus addresses where the register map has them, then
        /// revisions, the feature key, unique IDs, licenses or legacy features, and ETO numbers,
        /// and saves. Device reads run in this order, so an exception at any read stops the rest,
        /// and WriteDeviceInfoSection catches it.
        /// </summary>
        public void GetGALRAVIODeviceInfo()
        {
            XmlNode parentNode = document.CreateNavigator().SelectSingleNode("/configuration/deviceInfoSection").UnderlyingObject as XmlNode;

            // The address text from GetModbusAddress is stored in the item's Modbus field.
            // WriteItem writes an address attribute only when that text is not blank.
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("VENDOR", Device.Identity.VendorCode, uploadRegister.GetModbusAddress("ManufacturerIDCode"))));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("VENDOR_NAME", Device.Identity.VendorName)));

            // Device type 361 is exported under type code 36.
            if (Device.Identity.DeviceTypeCode == 361)
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("DEVICE_TYPE_CODE", 36, uploadRegister.GetModbusAddress("DeviceTypeCode"))));
            else
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("DEVICE_TYPE_CODE", Device.Identity.DeviceTypeCode, uploadRegister.GetModbusAddress("DeviceTypeCode"))));

            parentNode.AppendChild(WriteItem(new UploadDownloadItem("DEVICE_NAME", Device.Identity.DeviceName)));
            // VERSION holds the raw identity revision. The scaled SOFTWARE_REVISION entry is added
            // further below.
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("VERSION", Device.Identity.SoftwareRevision, uploadRegister.GetModbusAddress("TransmitterSoftwareRevision"))));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("DEVICE_TAG", Device.Identity.DeviceTag, uploadRegister.GetModbusAddress("Tag_Str8"))));
            // DeviceID and NAME have no register entry, so they are written without an address
            // attribute.
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("DeviceID", Device.Identity.DeviceID)));
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("NAME", Device.Identity.DisplayName)));

            parentNode.AppendChild(WriteItem(new UploadDownloadItem("CONNECTION_TYPE", Device.Identity.ConnectionType)));
            // Only type 24 gets a sensor index entry. WriteItem applies the same type check before
            // it writes a SensorIndex attribute.
            if (Device.Identity.DeviceTypeCode == 24)
            {
                string itemName = string.Empty;
                // Service port, simulated and offline connections record the sensor index as
                // SensorIndexSP; other connections use SensorIndexRTU.
                if (Device.IsFeatureEnabled("IsServicePort") || Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                    itemName = "SensorIndexSP";
                }
                else
                {
                    itemName = "SensorIndexRTU";
                }
                // The sensor index value is written under whichever of the two names was chosen
                // above.
                parentNode.AppendChild(WriteItem(new UploadDownloadItem(itemName, Device.Identity.sensorIndex)));
            }                  
            
            // VersionText is taken from the identity as it stands, with no live read.
            parentNode.AppendChild(WriteItem(new UploadDownloadItem("VERSION_TEXT", Device.Identity.VersionText)));

                #region  Software Revision

                // TransmitterRevision is scaled by magnitude. A value above 99 is in hundredths
                // (310 gives "3.10"). Otherwise it is in tenths (31 gives "3.10"), except that
                // device types 73, 74, 76, 78 and 79 on a live connection use hundredths. A value
                // of zero or less falls back to the identity software revision divided by 10.
                int pcbVersion = Device.TransmitterRevision;
                string pcbVersionString = string.Empty;
                if (pcbVersion > 0)
                {
                    if (pcbVersion > 99)
                    {
                        // The format uses the current culture. For example, 125 gives 1.25f and
                        // then "1.25", or "1,25" on a comma-separator machine.
                        pcbVersionString = string.Format("{0:0.00}", pcbVersion / 100f);
                    }
                    else if (Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 78
                             || Device.Identity.DeviceTypeCode == 73 || Device.Identity.DeviceTypeCode == 76
                             || Device.Identity.DeviceTypeCode == 79)
                    {
                        // A live connection scales by 100 and simulation or offline by 10. So on
                        // types 73–79 listed here, 31 gives "0.31" live and "3.10" when simulated
                        // or offline.
                        pcbVersionString = Device.IsFeatureSetMatch("IsSimulation Or IsOffline") ? string.Format("{0:0.00}", pcbVersion/10f) : string.Format("{0:0.00}", pcbVersion/100f);
                    }
                    else
                        pcbVersionString = string.Format("{0:0.00}", pcbVersion / 10f);

                    // The formatted revision is tied to the TransmitterSoftwareVersionNumber
                    // register. The fallback below uses TransmitterSoftwareRevision instead.
                    parentNode.AppendChild(WriteItem(new UploadDownloadItem("SOFTWARE_REVISION", pcbVersionString, uploadRegister.GetModbusAddress("TransmitterSoftwareVersionNumber"))));
                }
                else
                {
                    // For example, a software revision of 45 gives 4.5, which WriteItem stores as
                    // "4.5" through the en-US culture.
                    double version = Device.Identity.SoftwareRevision / 10d;
                    parentNode.AppendChild(WriteItem(new UploadDownloadItem("SOFTWARE_REVISION", version, uploadRegister.GetModbusAddress("TransmitterSoftwareRevision"))));
                }

                // GetCPRevision also sets cpRevisionName, which picks the Modbus address for the
                // CP/ECP entry, so it must run before that address is looked up.
                string CpRevision = GetCPRevision();
                // A blank result means no core processor revision applies or the read failed. In
                // that case the entry is left out, and it is always left out for type 61.
                if (!string.IsNullOrWhiteSpace(CpRevision) && Device.Identity.DeviceTypeCode != 61)
                    parentNode.AppendChild(WriteItem(new UploadDownloadItem("CP/ECP_Revision", CpRevision, uploadRegister.GetModbusAddress(cpRevisionName))));

                #endregion

            // The raw feature key is exported in hex, for example 0x1F, for devices that are
            // neither Gen5 nor type 75; those devices list their licenses one by one further
            // below.
            if (!Device.IsGen5Device && Device.Identity.DeviceTypeCode != 75)
            {
                // The whole key is written in hex with no padding. A key with the top bit set
                // reads as a negative int, for example -1, which gives "0xFFFFFFFF".
                int uintfeatureKey = Device.ReadValue<int>("FeatureKeyCode", new OperationContext(IOPriority.High));
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("DeviceFeatures", string.Format("0x{0:X}", uintfeatureKey), uploadRegister.GetModbusAddress("FeatureKeyCode"))));
            }

            // CPUniqueID is written only when none of the three exclusion flags is set.
            if (!Device.IsFeatureEnabled("Is8XX") && !Device.IsFeatureEnabled("CPUniqueIDNotApplicable") && !Device.IsFeatureEnabled("IsOrionConnected"))
            {
                // High-priority reads are used for the identifiers here, as they are for the other
                // identification reads in this method.
                int cpUniqueId = Device.ReadValue<int>("700HartDevID_Int32", new OperationContext(IOPriority.High));
                modbusAddress = uploadRegister.GetModbusAddress("700HartDevID_Int32");
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("CPUniqueID", cpUniqueId, modbusAddress)));
            }

            // The HART device ID is written unless the device marks it as not applicable, whatever
            // the connection type.
            if (!Device.IsFeatureEnabled("HartUniqueIDNotApplicable"))
            {
                int hartId = Device.ReadValue<int>("700HartDevID_700", new OperationContext(IOPriority.High));
                modbusAddress = uploadRegister.GetModbusAddress("700HartDevID_700");
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("HARTDeviceID", hartId, modbusAddress)));
            }
            // Type 61 or an Orion-connected device gets the density averaging period, floating
            // point version, product code and, where applicable, the flow software version.
            if (Device.Identity.DeviceTypeCode == 61 || Device.IsFeatureEnabled("IsOrionConnected"))
            {
                // Read without an explicit operation context and written without an address.
                float avgTimePrd = Device.ReadValue<float>("DEN_FactoryAverageTimePeriod_UserCalibration");
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("AverageTimePeriod", avgTimePrd)));

                float flpntversion = 0;
                // Over HART the floating point version is read through a Modbus-over-HART
                // pass-through: data type and start address are written first, then the float is
                // read. This order is required.
                if (!Device.IsFeatureEnabled("IsHart"))
                    flpntversion = Device.ReadValue<float>("FloatingPointVersion", new OperationContext(IOPriority.High));
                else
                {
                    Device.Write("ModbusOverHartDataType", 0x04);
                    Device.Write("ModbusOverHartStartingAddress", 0x1230);
                    flpntversion = Device.ReadValue<float>("ModbusFloatValue", new OperationContext(IOPriority.High));
                }
                parentNode.AppendChild(WriteItem(new UploadDownloadItem("FloatingPointVersion_Number", flpntversion)));

                // If the formatter is missing, the product code is still read but no ProductCode
                // entry is written.
                IValueFormatter productCdFrmtr = Device.GetFormatter("OrionProductCodeFormatter");
                string productcode = Device.ReadValue<string>("OrionProductCode", new OperationContext(IOPriority.High));
                if (productCdFrmtr != null)
                {
                    productcode = productCdFrmtr.Format(productcode, "");
                    parentNode.AppendChild(WriteItem(new UploadDownloadItem("ProductCode", productcode)));
                }

                if (Device.IsFeatureEnabled("OrionCDM"))
                {
                    string swFlowVersion = string.Empty;
                    string readCMFlowVerFrom = string.Empty;
                    IValueFormatter swFlowVer;
                    ItemValueResult itemResult = new ItemValueResult();
                    readCMFlowVerFrom = "WMSoftwareVersion";
                    // The flow software version goes through the raw Read call, so its value is
                    // passed through the two-decimal formatter before being written.
                    swFlowVer = Device.GetFormatter("TwoDecimalVersionFormatter");
                    DiagnosticInfo diagInfo;
                    Item item = new Item(readCMFlowVerFrom);
                    // The status returned by Read is not used. Only the out result decides whether
                    // the entry is written.
                    Device.Read(new OperationContext(IOPriority.High), item, out itemResult, out diagInfo);
                    // The item result is checked only for null and not for read status.
                    if (itemResult != null)
                    {
                        swFlowVersion = swFlowVer.Format(itemResult.Value, "");
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem("WMSoftwareVersion", (swFlowVersion))));
                    }
                }
            }
            
            // Gen5 devices and types 75, 76, 79 and 82 list individual licenses. All other devices
            // decode the legacy feature key into feature names.
            if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == 75
                    || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
            {   
                // The returned collection keeps the order the licenses were added in, and that
                // order becomes the order of the XML entries.
                ItemValueCollection LicInfos = AddFeatureKeysForGen5();
                if (LicInfos != null)
                {
                    foreach (ItemValue LicInfo in LicInfos)
                    {
                        // Each entry is named "<localized label> License" and carries Enabled or
                        // Disabled, with no address attribute.
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0} License", Device.ResourceProvider.GetString(LicInfo.Name)), LicInfo.Value)));
                    }
                }
            }
            else
            {   
                uint DeviceFeatures = 0;
                // If the feature key string does not parse, DeviceFeatures stays 0.
                uint.TryParse(Device.ReadValue<string>("FeatureKeyCode"), out DeviceFeatures);
                // After a first pass has cleared viewModel, this gives null and no legacy features
                // are written.
                List<string> featStrList = viewModel!=null?viewModel.GetLegacyFeatures(DeviceFeatures):null;
                if (featStrList != null)
                {
                    foreach (string strKey in featStrList)
                    {
                        // Empty names from the decoder are skipped. Every other name becomes
                        // "<localized name> Feature" with Enabled.
                        if(!string.IsNullOrEmpty(strKey))
                            parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0} Feature", Device.ResourceProvider.GetString(strKey)), "Enabled")));
                    }
                }
                
                // For type 40, petroleum and concentration measurement are added only from live
                // flags. Simulation and offline never list them.
                if (Device.Identity.DeviceTypeCode == 40)
                {
                    if(Device.IsFeatureEnabled("API") && !Device.IsFeatureEnabled("IsOffline") && !Device.IsFeatureEnabled("IsSimulation"))
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0} Feature", Device.ResourceProvider.GetString("PetroleumMeasurementFeature")), "Enabled")));

                    if (Device.IsFeatureEnabled("ED") && !Device.IsFeatureEnabled("IsOffline") && !Device.IsFeatureEnabled("IsSimulation"))
                        parentNode.AppendChild(WriteItem(new UploadDownloadItem(string.Format("{0} Feature", Device.ResourceProvider.GetString("ConcentrationMeasurementFeature")), "Enabled")));
                }
                // The view model is dropped after the legacy path, so a second call on this
                // instance would skip legacy features.
                viewModel = null; //GC
            }

            // ETOApplicableDevices sets the flags that say which ETO numbers exist. They are
            // cleared afterwards so they do not carry over into a later call.
            if (ETOApplicableDevices())
            {
                // The flags were just set by ETOApplicableDevices. A type it returns true for may
                // still have neither flag set, and then nothing is written here.
                if(_CEQNumber)
                {
                    // Each ETO number is read live with high priority and tied to its own register
                    // address.
                    int CEQNumber = Device.ReadValue<int>("CEQNumber", new OperationContext(IOPriority.High));
                    modbusAddress = uploadRegister.GetModbusAddress("CEQNumber");
                    parentNode.AppendChild(WriteItem(new UploadDownloadItem("Transmitter_ETO_Number", CEQNumber, modbusAddress)));
                }
                if(_CPCEQNumber)
                {
                    int CPCEQNumber = Device.ReadValue<int>("CPCEQNumber", new OperationContext(IOPriority.High));
                    modbusAddress = uploadRegister.GetModbusAddress("CPCEQNumber");
                    parentNode.AppendChild(WriteItem(new UploadDownloadItem("Core_Processor_ETO_Number", CPCEQNumber, modbusAddress)));
                }
                _CEQNumber = false;
                _CPCEQNumber = false;
            }

            // This save ends the device-info writing. The Write caller then appends data values
            // and saves again.
            document.Save(_filePath);
        }

        /// <summary>
        /// Returns whether the device type can carry ETO numbers, and sets _CEQNumber and
        /// _CPCEQNumber as a side effect. Types 37/361 and 36–44, 65 and 40 gate each flag on
        /// software revision, for example type 44 needs revision 30 for the transmitter number and
        /// 40 for the core processor number. A type can return true with neither flag set.
        /// </summary>
        public bool ETOApplicableDevices()
        {
            // This method only ever sets the flags to true. Clearing them is left to the caller,
            // so two calls without a clear in between would keep flags from the first.
            switch (Device.Identity.DeviceTypeCode)
            {
                // These types always get the transmitter ETO number and never the core processor
                // one.
                case 22:
                case 23:
                case 24:
                case 50:
                case 52:
                case 54:
                case 55:
                case 57:
                case 58:
                case 59:
                case 61:
                    _CEQNumber = true;
                    return true;
                // Types 37 and 361 get both numbers from revision 45, and neither below it, but
                // still return true.
                case 37:
                case 361:
                    if (Device.Identity.SoftwareRevision >= 45)
                    {
                        _CEQNumber = true;
                        _CPCEQNumber = true;
                    }
                    return true;
                // These types get both numbers whatever their revision.
                case 70:
                case 71:
                case 72:
                case 73:
                case 74:
                case 76:
                case 78:
                case 79:
                case 82:
                    _CEQNumber = true;
                    _CPCEQNumber = true;
                    return true;
                // Type 75 gets only the transmitter number, with no revision check.
                case 75:
                    _CEQNumber = true;
                    return true;
                // For example, revision 40 sets only the transmitter flag, revision 50 sets both,
                // and revision 37 sets neither.
                case 36:
                case 38:
                case 39:
                case 41:
                case 42:
                    if (Device.Identity.SoftwareRevision >= 38)
                    {
                        _CEQNumber = true;
                    }
                    if(Device.Identity.SoftwareRevision >= 50)
                    {
                        _CPCEQNumber = true;
                    }
                    return true;
                // A type 43 device with Orion connected gets both numbers regardless of revision.
                // Without Orion connected, it gets both only from revision 30.
                case 43:
                    // Orion-connected type 43 gets both flags at any revision, and the two checks
                    // below add nothing for it.
                    if(Device.IsFeatureEnabled("IsOrionConnected"))
                    {
                        _CEQNumber = true;
                        _CPCEQNumber = true;
                    }
                    if (Device.Identity.SoftwareRevision >= 30 && !Device.IsFeatureEnabled("IsOrionConnected"))
                    {
                        _CEQNumber = true;
                    }
                    if (Device.Identity.SoftwareRevision >= 30 && !Device.IsFeatureEnabled("IsOrionConnected"))
                    {
                        _CPCEQNumber = true;
                    }
                    return true;
                case 44:
                    if (Device.Identity.SoftwareRevision >= 30)
                    {
                        _CEQNumber = true;
                    }
                    if (Device.Identity.SoftwareRevision >= 40)
                    {
                        _CPCEQNumber = true;
                    }
                    return true;
                // Type 65 uses higher thresholds: revision 60 for the transmitter number and 70
                // for the core processor number.
                case 65:
                    if (Device.Identity.SoftwareRevision >= 60)
                    {
                        _CEQNumber = true;
                    }
                    if (Device.Identity.SoftwareRevision >= 70)
                    {
                        _CPCEQNumber = true;
                    }
                    return true;
                // Type 40 only ever gets the transmitter number, from revision 32.
                case 40:
                    if (Device.Identity.SoftwareRevision >= 32)
                    {
                        _CEQNumber = true;
                    }
                    return true;
                // Unlisted types return false and leave the flags untouched, so the caller skips
                // the whole ETO block.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds the list of license entries for Gen5-style devices, keyed by resource names.
        /// Several entries are left out over HART. API, CM and fuel efficiency are listed as
        /// Disabled when licensed but not active. Professional meter verification takes precedence
        /// over basic.
        /// </summary>
        private ItemValueCollection AddFeatureKeysForGen5()
        {
            // A new collection is built on each call and returned even when empty, so the caller's
            // null check always passes.
            ItemValueCollection _LicInfos = new ItemValueCollection();
            // Each entry is a new ItemValue, so changing Value on the current entry never changes
            // one already added.
            ItemValue _LicInfo = null;

            // Type 75 always lists Channel A, even without the license flag.
            if (Device.IsFeatureEnabled("IsChannelALicensed") || Device.Identity.DeviceTypeCode == 75)
            {
                _LicInfo = new ItemValue() { Name = "ChannelA", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsChannelBLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "ChannelB", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsChannelCLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "ChannelC", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsChannelDLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "ChannelD", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsChannelELicensed"))
            {
                _LicInfo = new ItemValue() { Name = "ChannelE", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            // A permanent or a temporary license both count. HART connections leave this entry out
            // either way.
            if (Device.IsFeatureEnabled("IsNOCPermanentlyLicensed") || Device.IsFeatureEnabled("IsNOCTemporarlyLicensed"))
            {
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    _LicInfo = new ItemValue() { Name = "APMNOCLicense_label", Value = "Enabled" };
                    _LicInfos.Add(_LicInfo);
                }
            }
            if (Device.IsFeatureEnabled("IsTBRPermanentlyLicensed") || Device.IsFeatureEnabled("IsTBRTemporarlyLicensed"))
            {
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    _LicInfo = new ItemValue() { Name = "APMLiquidWithGasLicense_label", Value = "Enabled" };
                    _LicInfos.Add(_LicInfo);
                }
            }
            if (Device.IsFeatureEnabled("IsTMRPermanentlyLicensed") || Device.IsFeatureEnabled("IsTMRTemporarlyLicensed"))
            {
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    _LicInfo = new ItemValue() { Name = "APMGasWithLiquidLicense_label", Value = "Enabled" };
                    _LicInfos.Add(_LicInfo);
                }
            }
            if (Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed") || Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed"))
            {
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    _LicInfo = new ItemValue() { Name = "APMManualOnlyLicense_label", Value = "Enabled" };
                    _LicInfos.Add(_LicInfo);
                }
            }
            // API is listed whenever it is licensed: Enabled if the API flag is active, Disabled
            // if it is licensed but inactive.
            if (Device.IsFeatureEnabled("IsAPIFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "APIReferral", Value = "Disabled" };
                if (Device.IsFeatureEnabled("API"))
                {
                    _LicInfo.Value = "Enabled";
                }
                _LicInfos.Add(_LicInfo);
            }
            // The CM entry follows the same pattern, but its Enabled state comes from the ED flag.
            if (Device.IsFeatureEnabled("IsCMFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "CMCurveScreen", Value = "Disabled" };
                if (Device.IsFeatureEnabled("ED"))
                {
                    _LicInfo.Value = "Enabled";
                }
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed"))
            {
                // On types 78 and 79, Batcher is not listed when fast fill is licensed; fast fill
                // is listed on its own further below.
                if (Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 79)
                {
                    if(!Device.IsFeatureEnabled("IsFastFillFeatureLicensed"))
                    {
                        _LicInfo = new ItemValue() { Name = "Batcher", Value = "Enabled" };
                        _LicInfos.Add(_LicInfo);
                    }
                }
                else
                {
                    _LicInfo = new ItemValue() {Name = "Batcher", Value = "Enabled"};
                    _LicInfos.Add(_LicInfo);
                }
            }
            // Custody transfer appears under the weights-and-measures label.
            if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "WeightsAndMeasuresFeatureLabel", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            // Because of the else-if, at most one meter verification entry appears. Professional
            // wins when both flags are set.
            if (Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "SmartMeterVerificationProfessional", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            else if(Device.IsFeatureEnabled("IsBasicMeterVerification"))
            {
                _LicInfo = new ItemValue() { Name = "SmartMeterVerificationBasic", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            // Fuel efficiency is Enabled only on a return transmitter and otherwise listed as
            // Disabled.
            if (Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "FuelEfficiencyFeature", Value = "Disabled" };
                if (Device.IsFeatureEnabled("IsReturnTransmitter"))
                {
                    _LicInfo.Value = "Enabled";
                }
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsHistorianDownloadFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "HistorianDownloadFeature", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            // Gas linearization is listed when any of the three flags is set, unless the
            // connection is HART.
            if (Device.IsFeatureSetMatch("IsGasLinearizationPermanentlyLicensed Or IsGen5ETOsPresent Or IsGasLinearizationTemporarlyLicensed") && !Device.IsFeatureEnabled("IsHart"))
            {
                _LicInfo = new ItemValue() { Name = "GasLinearizationFeature", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsNOCMultiWellLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "NOCMultiWell", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsSILFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "SIL", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsMarineBunkerLicensed") && !Device.IsFeatureEnabled("IsHart"))
            {
                _LicInfo = new ItemValue() { Name = "MarineBunkeringFeature", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            if (Device.IsFeatureEnabled("IsWetGasMeasurementFeatureLicensed") && !Device.IsFeatureEnabled("IsHart"))
            {
                _LicInfo = new ItemValue() { Name = "WetGasMeasurementFeature", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            // Flow-only outputs are considered only on type 76, even if another type has the flag.
            if ((Device.Identity.DeviceTypeCode == 76) &&
                Device.IsFeatureEnabled("IsFlowOnlyOutputsFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "FlowOnlyOutputsFeature", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            // Fast fill is listed on every type that has it licensed. On types 78 and 79 it takes
            // the place of Batcher.
            if (Device.IsFeatureEnabled("IsFastFillFeatureLicensed"))
            {
                _LicInfo = new ItemValue() { Name = "FastFill", Value = "Enabled" };
                _LicInfos.Add(_LicInfo);
            }
            return _LicInfos;
        }

        /// <summary>
        /// Returns the formatted core processor revision, or an empty string when none applies or
        /// the read fails. On success it records the item read in cpRevisionName so its Modbus
        /// address can be looked up.
        /// </summary>
        public string GetCPRevision()
        {
            // The numeric revision is used only in the type 40 branch, to decide whether to read
            // the three-decimal number.
            double CpRevision = 0;
            string itemName = string.Empty;
            string itemvalue = string.Empty;
            // These devices get an empty string with cpRevisionName untouched, so the caller
            // writes no CP/ECP entry.
            if (Device.IsFeatureEnabled("FrequencyInputOnly") || Device.IsFeatureEnabled("Is97XX"))
            {
                return itemvalue;
            }

            IValueFormatter formatter;

            // HART devices other than types 70 and 71 use the two-decimal software version
            // formatter.
            if (Device.IsFeatureEnabled("IsHart") && Device.Identity.DeviceTypeCode != 70
                    && Device.Identity.DeviceTypeCode != 71)
            {
                itemName = "Model700SoftwareRevision";
                formatter = Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
            }
            else
            {
                if (Device.Identity.DeviceTypeCode == 40)
                {
                    itemName = "TransmitterSoftwareRevision";
                    formatter = Device.GetFormatter("TwoDecimalVersionFormatter");

                    if (!string.IsNullOrEmpty(itemName))
                    {
                        ItemValueResult result = new ItemValueResult();

                        DiagnosticInfo diagInfo;
                        Item item = new Item(itemName);
                        // Unlike the shared read below, this read ignores the returned status and
                        // checks only that a result came back.
                        Device.Read(new OperationContext(), item, out result, out diagInfo);
                        if (result != null)
                        {
                            itemvalue = formatter.Format(result.Value, "");
                            // The formatter's text has any 'x' trimmed from its ends before
                            // parsing. For example, "3.10x" becomes 3.1.
                            CpRevision = Convert.ToDouble(itemvalue.Trim(new char[] { 'x' }));

                            cpRevisionName = itemName;
                        }
                    }

                    // Type 40 at revision 3.1 or above reads the three-decimal version number
                    // instead, overriding the two-decimal value.
                    if (CpRevision >= 3.1)
                    {
                        // For example, a two-decimal reading of 3.10 meets the 3.1 threshold, so
                        // the three-decimal number replaces it.
                        itemName = "TransmitterSoftwareVersionNumber";
                        formatter = Device.GetFormatter("ThreeDecimalVersionFormatter");

                        ItemValueResult result = new ItemValueResult();

                        DiagnosticInfo diagInfo;
                        Item item = new Item(itemName);
                        Device.Read(new OperationContext(), item, out result, out diagInfo);
                        if (result != null)
                        {
                            itemvalue = formatter.Format(result.Value, "");
                            CpRevision = Convert.ToDouble(itemvalue.Trim(new char[] { 'x' }));

                            cpRevisionName = itemName;
                        }
                    }
                    // Type 40 returns here and never reaches the shared read below.
                    return itemvalue;
                }
                else if (Device.Identity.DeviceTypeCode == 50 ||
                            Device.Identity.DeviceTypeCode == 80 ||
                            Device.Identity.DeviceTypeCode == 51 ||
                            Device.Identity.DeviceTypeCode == 52 ||
                            Device.Identity.DeviceTypeCode == 998 ||
                            Device.Identity.DeviceTypeCode == 57 ||
                            Device.Identity.DeviceTypeCode == 53 ||
                            Device.Identity.DeviceTypeCode == 54 ||
                            Device.Identity.DeviceTypeCode == 58 ||
                            Device.Identity.DeviceTypeCode == 55 ||
                            Device.Identity.DeviceTypeCode == 59 ||
                            Device.Identity.DeviceTypeCode == 22 ||
                            Device.Identity.DeviceTypeCode == 61)
                {
                itemName = "TransmitterSoftwareVersionNumber";
                formatter = Device.GetFormatter("ThreeDecimalVersionFormatter");
                }
                else if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79)
                {
                    itemName = "Model700SoftwareRevision";
                    formatter = Device.GetFormatter("TwoDecimalSoftwareRevisionFormatter");
                }
                else if (Device.GetDataItemDefinition("CoreProcessorSoftwareVersionNumber") != null)
                {
                    itemName = "CoreProcessorSoftwareVersionNumber";
                    formatter = Device.GetFormatter("ThreeDecimalVersionFormatter");
                }
                else
                {
                    itemName = "Model700SoftwareRevision";
                    formatter = Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
                }
            }

            if (!string.IsNullOrEmpty(itemName))
            {
                ItemValueResult result = new ItemValueResult();

                DiagnosticInfo diagInfo;
                Item item = new Item(itemName);
                // Unlike the type 40 branch, this read needs a Good status as well as a non-null
                // result.
                if (StatusCode.IsGood(Device.Read(new OperationContext(), item, out result, out diagInfo)) && (result != null))
                {
                    // Only this path sets cpRevisionName, and only when the read succeeds. A
                    // failed read leaves the returned value empty.
                    itemvalue = formatter.Format(result.Value, "");
                    CpRevision = Convert.ToDouble(itemvalue.Trim(new char[] { 'x' }));

                    cpRevisionName = itemName;
                }
            }

            return itemvalue;
        }

        /// <summary>
        /// Same as the overload without address; the address argument is not used. The device info
        /// section is written only on the first call per instance, and the file is saved again
        /// after each batch, so the file on disk grows with every call.
        /// </summary>
        public StatusCode Write(UploadDownloadItemCollection itemsToWrite, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            StatusCode retVal = StatusCode.Good;

            // IsAppendDeviceInfo makes sure the device info section is appended to the template
            // only once, however many batches are written.
            if (!IsAppendDeviceInfo)
            {
                WriteDeviceInfoSection();
                IsAppendDeviceInfo = true;
            }

            // New empty collections are returned, so no per-item outcome is reported.
            result = new UploadDownloadResultItemCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Data values always go under dataValueSection, after any entries added by earlier
            // calls.
            XmlNode parentNode = document.CreateNavigator().SelectSingleNode("/configuration/dataValueSection").UnderlyingObject as XmlNode;

                // Items are appended in the order given. IndexType picks between the plain and the
                // indexed element shape.
                foreach (var item in itemsToWrite)
                {
                    if (item.IndexType == IndexType.None)
                        parentNode.AppendChild(WriteItem(item));
                    else
                        parentNode.AppendChild(WriteIndexedItem(item));
                }
               
            // Saves the whole document, including the device-info section, to the same path.
            document.Save(_filePath);
            return retVal;
        }

        /// <summary>
        /// Appends each item to the data value section, plain or indexed depending on IndexType,
        /// then saves the whole document. The result and diagnostics collections are always
        /// returned empty and the status is always Good.
        /// </summary>
        public StatusCode Write(UploadDownloadItemCollection itemsToWrite, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode retVal = StatusCode.Good;

            // The first call on the instance writes the device-info section before any data
            // values, so it comes first in the file.
            if (!IsAppendDeviceInfo)
            {
                WriteDeviceInfoSection();
                IsAppendDeviceInfo = true;
            }

            result = new UploadDownloadResultItemCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The section node is looked up again on each call. This works because the document
            // object is the same across calls.
            XmlNode parentNode = document.CreateNavigator().SelectSingleNode("/configuration/dataValueSection").UnderlyingObject as XmlNode;

            // The order of the collection is kept. Indexed items become nested elements, and all
            // others become a single ItemValue.
            foreach (var item in itemsToWrite)
            {
                if (item.IndexType == IndexType.None)
                    parentNode.AppendChild(WriteItem(item));
                else
                    parentNode.AppendChild(WriteIndexedItem(item));
            }
           
            // Each call rewrites the full file, so after the last call the file holds everything
            // written so far.
            document.Save(_filePath);
            return retVal;
        }
       

        /// <summary>
        /// Picks the first serial RTU or ASCII Modbus data source in the device definition and
        /// loads its configuration. First() throws when neither is present, and that exception is
        /// logged and swallowed, leaving _ModbusConfiguration null.
        /// </summary>
        private void LoadModbusConfiguration()
        {
            try{
                // Stays null when the identity is missing, and then no configuration is loaded.
                string currentRtu = null;
                if (Device.Identity != null)
                {
                    // The device definition comes from the shared registry, looked up by the
                    // device's identity.
                    DeviceDefinition deviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(Device.Identity);
                    // Takes the name of the first matching serial data source, RTU or ASCII, in
                    // the definition's order.
                    currentRtu = deviceDefinition.DataSources.Children.Where(item => (item.Name == "galravio.modbus.serial.rtu") || (item.Name == "galravio.modbus.serial.ascii")).Select(item => new { item.Name }).First().Name;
                    if (null != currentRtu)
                    {
                        _ModbusConfiguration = new Configuration();
                        var dataSource = deviceDefinition.GetDataSource(currentRtu);
                        // Loads the data source's own configuration file, which holds the data
                        // item section used for alert indexes.
                        _ModbusConfiguration.Load(dataSource.ConfigurationPath);
                    }
                }
            }catch(Exception ex){
                // A failed load leaves _ModbusConfiguration null, and the caller's null check then
                // skips alert indexes.
                log.Error("Exception Captured", ex);
            }
            
        }

        /// <summary>
        /// Builds one ItemValue element with a name, optional CurveIndex and AlertIndex, a value,
        /// an optional address and an optional SensorIndex. It also changes the passed item's
        /// ItemName, SensorIndex and AlertIndex.
        /// </summary>
        private XmlElement WriteItem(UploadDownloadItem item)
        {
            // Created before the try, so an exception still returns an element holding whatever
            // attributes were added so far.
            XmlElement xmlElement = document.CreateElement("ItemValue");
            
            try
            {
                XmlAttribute xmlAttribute = document.CreateAttribute("name");

                if (item.ItemName.Contains("//*CurveNumber"))
                {
                    string[] tokenSep = item.ItemName.Split(new string[] { "//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries);
                    // The item itself is changed, so a later write of the same object sees the
                    // shortened name.
                    item.ItemName = tokenSep[0];
                }

                // A name of the form "<name>SensorIndexNumber<index>" is split into the bare name
                // and a sensor index. If nothing follows the marker, RemoveEmptyEntries leaves one
                // token and the name is left unchanged.
                if (item.ItemName.Contains("SensorIndexNumber"))
                {
                    // For example, "TempSensorIndexNumber2" gives the name "Temp" and sensor index
                    // "2". Any tokens after the second are dropped.
                    string[] tokens = item.ItemName.Split(new string[] { "SensorIndexNumber" }, StringSplitOptions.RemoveEmptyEntries);
                    if(tokens.Length > 1)
                    {
                        item.ItemName = tokens[0];
                        item.SensorIndex = tokens[1];
                    }
                }

                // The name is taken only after the curve and sensor markers have been removed.
                xmlAttribute.Value = item.ItemName;
                xmlElement.Attributes.Append(xmlAttribute);
                // CurveIndex is written only when the item already has one. This method never
                // derives it from the curve marker.
                if (!string.IsNullOrWhiteSpace(item.CurveIndex) && !string.IsNullOrEmpty(item.CurveIndex))
                {
                    xmlAttribute = document.CreateAttribute("CurveIndex");
                    xmlAttribute.Value = item.CurveIndex;
                    xmlElement.Attributes.Append(xmlAttribute);
                }
                // Alert indexes are added only for vendor 31 "_Severity" items on device types
                // other than 70, 71, 72, 73, 74 and 78.
                if (Device.Identity.VendorCode == 31 && Device.Identity.DeviceTypeCode != 70 
                                                    && Device.Identity.DeviceTypeCode != 72
                                                    && Device.Identity.DeviceTypeCode != 73
                                                    && Device.Identity.DeviceTypeCode != 71
                                                    && Device.Identity.DeviceTypeCode != 74
                                                    && Device.Identity.DeviceTypeCode != 78
                                                    && item.ItemName.Contains("_Severity"))
                { 
                    // Modbus, simulated and offline devices take the alert index from the Modbus
                    // configuration file, which is loaded once and then reused for later items.
                    if (Device.IsFeatureEnabled("IsModbus") || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                        try
                        {
                            // Both checks are needed: the null check alone would retry a failing
                            // load for every severity item.
                            if(_ModbusConfiguration == null && !_ModbusConfigurationLoadAttempted)
                            {
                                _ModbusConfigurationLoadAttempted = true;
                                LoadModbusConfiguration();
                            }
                            if (_ModbusConfiguration != null)
                            {
                                // The item name is looked up in the data item section. A
                                // definition that is not an alarm-indexed item casts to null and
                                // gets no AlertIndex.
                                Section dataSection = _ModbusConfiguration.GetSection("dataItemSection");
                                var item_ = dataSection.GetElement(item.ItemName) as ModbusAlarmIndexedDataItemDefinition;
                                if (item_ != null)
                                {
                                    xmlAttribute = document.CreateAttribute("AlertIndex");
                                    // The alert index comes from the definition's Index and is
                                    // also stored back on the item.
                                    item.AlertIndex = Convert.ToString(item_.Index);
                                    xmlAttribute.Value = item.AlertIndex;
                                    xmlElement.Attributes.Append(xmlAttribute);
                                }
                            }
                        }
                        catch (Exception alertEx)
                        {
                            log.Error("Exception occurred reading alert index in WriteItem", alertEx);
                        }
                    }
                    // HART devices take the alert index from the parameter definition in the
                    // extension reply of the command that reads the item. Any missing link in that
                    // chain leaves the attribute out instead of failing.
                    if (Device.IsFeatureEnabled("IsHart"))
                    {
                        var hartDataSource = Device.DataSource as HartDataSource;

                        Section dataSection = null;
                        if (hartDataSource._configuration.ContainsElement("commandSection"))
                        {
                            dataSection = hartDataSource._configuration.GetSection("commandSection");
                        }

                        if (dataSection != null)
                        {
                            // Finds the read command for this item, because the alert index sits
                            // in that command's extension reply definition.
                            var itemValue = hartDataSource._configuration.GetReadCommandNameForItem(item.ItemName);

                            if (itemValue != null)
                            {
                                var commandItem = dataSection.GetElement(itemValue.CommandName) as HartDataItemDefinition;

                                if (commandItem != null)
                                {
                                    var extensionItem = commandItem.GetElement("ExtensionReply") as HartExtensionReplyDefinition;
                                    if (extensionItem != null)
                                    {
                                        var paramDef = extensionItem.GetElement(item.ItemName) as HartParamDefinition;
                                        if (paramDef != null)
                                        {
                                            var dataItemDef = paramDef as DataItemDefinition;
                                            if (dataItemDef != null)
                                            {
                                                // Each cast narrows the parameter definition to the
                                                // element type whose Value holds the alert index
                                                // text.
                                                var element = dataItemDef as ElementDefinition;
                                                if (element != null)
                                                {
                                                    xmlAttribute = document.CreateAttribute("AlertIndex");
                                                    // The element's Value is used as it stands, with no
                                                    // culture conversion.
                                                    item.AlertIndex = element.Value;
                                                    xmlAttribute.Value = item.AlertIndex;
                                                    xmlElement.Attributes.Append(xmlAttribute);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The value attribute is always written, empty when the value is null.
                xmlAttribute = document.CreateAttribute("value");
                // Values are always written with en-US formatting, so a float such as 1.5 is
                // stored as "1.5" rather than "1,5" whatever the machine culture, keeping the file
                // readable by the upload side on any locale.
                xmlAttribute.Value = item.Value == null ? string.Empty : Convert.ToString(item.Value, _CultureInfo);
                xmlElement.Attributes.Append(xmlAttribute);

                // A blank address writes no address attribute at all, so entries without a
                // register entry carry just name and value.
                if (!string.IsNullOrWhiteSpace(item.Modbus))
                {
                    // The address attribute is named "HART" or "Modbus" from a static flag on
                    // UploadDownloadItem, so the choice applies to every item written while that
                    // flag is set.
                    if(UploadDownloadItem.IsHartOnly)
                        xmlAttribute = document.CreateAttribute("HART");
                    else
                        xmlAttribute = document.CreateAttribute("Modbus");
                    xmlAttribute.Value = item.Modbus;
                    xmlElement.Attributes.Append(xmlAttribute);
                }

                // A sensor index is written only for device type 24, matching the
                // SensorIndexSP/SensorIndexRTU entry in the device info section.
                if (!string.IsNullOrWhiteSpace(item.SensorIndex) && Device.Identity.DeviceTypeCode == 24)
                {
                    // The sensor index is whatever the SensorIndexNumber split left on the item,
                    // or a value the caller set.
                    xmlAttribute = document.CreateAttribute("SensorIndex");
                    xmlAttribute.Value = item.SensorIndex;
                    xmlElement.Attributes.Append(xmlAttribute);  
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception occurred in WriteItem", ex);
            }
            // Returned in every case, so the caller always appends an element, even a partial one.
            return xmlElement;
        }

        /// <summary>
        /// Builds a LinearIndexItem or MatrixIndexItem element holding the item's name, index item
        /// name and value, with one ItemValue child for each index item giving that item's name and
        /// index number.
        /// </summary>
        private XmlElement WriteIndexedItem(UploadDownloadItem item)
        {
            // Stays null if CreateElement throws, and then null is returned.
            XmlElement rootElement = null;
            try
            {
                
                // Any IndexType other than Linear gives a MatrixIndexItem. The Write loops never
                // send IndexType.None here.
                string indexItemTag = item.IndexType == IndexType.Linear ? "LinearIndexItem" : "MatrixIndexItem";
                rootElement = document.CreateElement(indexItemTag);

                XmlAttribute xmlAttribute = document.CreateAttribute("name");
                xmlAttribute.Value = item.ItemName;
                rootElement.Attributes.Append(xmlAttribute);

                xmlAttribute = document.CreateAttribute("indexItemName");
                // IndexItemName is copied as it stands. Unlike WriteItem, no curve or sensor
                // marker parsing is done on these names.
                xmlAttribute.Value = item.IndexItemName;
                rootElement.Attributes.Append(xmlAttribute);

                xmlAttribute = document.CreateAttribute("value");
                // Same en-US rule as plain items: the indexed value is formatted
                // culture-independently so the decimal separator is always a period.
                xmlAttribute.Value = item.Value == null ? string.Empty : Convert.ToString(item.Value, _CultureInfo);
                rootElement.Attributes.Append(xmlAttribute);

                // Children follow the list order. For example, a matrix item indexed by row 1 and
                // column 3 gets two ItemValue children with values "1" and "3".
                foreach (var indexItem in item.IndexItemList)
                {
                    var valueElement = document.CreateElement("ItemValue");

                    xmlAttribute = document.CreateAttribute("name");
                    xmlAttribute.Value = indexItem.ItemName;
                    valueElement.Attributes.Append(xmlAttribute);

                    xmlAttribute = document.CreateAttribute("value");
                    // Index numbers are also written with en-US formatting so the file does not
                    // depend on the exporting machine's culture.
                    xmlAttribute.Value = Convert.ToString(indexItem.Index, _CultureInfo);
                    valueElement.Attributes.Append(xmlAttribute);

                    // Each child is attached to the root element, which the caller appends to the
                    // data-value section.
                    rootElement.AppendChild(valueElement);
                }

            }
            catch(Exception e)
            {
                log.Error("Exception occurred in WriteIndexedItem", e);
            }

            // On an exception, the element is returned with only the children added before it.
            return rootElement;
        }

    }
}
