/*
 * Works out which licensed features an offline or simulated device has, checks whether the
 * configuration values loaded from a file conflict with those licenses, and loads the file's
 * values into the data source. The legacy path fills the shared featureKeyCodeItems map once, from
 * the device identity, and then tests a feature-key bitmask against it. The Gen5 check reads the
 * license bits from ConnectionProperties and the uploaded values from the "dataValueSection"
 * configuration section. It stores any conflicts it finds in _Gen5MutualExclusiveFeatures.
 * LoadConfigurationValues converts each value definition to its native type and registers it
 * through AddItem, reporting connection progress along the way. Reading and writing are not
 * supported in offline mode.
 */
namespace ProLink.DA.Offline
{
    using DbLinq.Vendor;

    using global::ProLink.Core;
    using global::ProLink.Core.Client.Connection;
    using global::ProLink.Core.Configuration;
    using global::ProLink.DataEntityLibrary;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    using Exception = System.Exception;

    public partial class OfflineDataSource : DataSource, IDataSource, IDisposable
    {
        #region public methods
        /// <summary>
        /// Fills featureKeyCodeItems, which maps a feature label to the feature-key flag that
        /// enables it, choosing entries by Identity.DeviceTypeCode and SoftwareRevision. The map is
        /// keyed by label and each call adds entries with Add, so GetLegacyFeatures only calls this
        /// while the map is empty, which builds it once per instance.
        /// </summary>
        public void AddFeatureKeysforLegacy()
        {
            if (this.Identity.DeviceTypeCode == PLDeviceType.MVD3700 || this.Identity.DeviceTypeCode == PLDeviceType.MVD2700 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5700_HART || this.Identity.DeviceTypeCode == PLDeviceType.MVD3700_HART)
            {
                featureKeyCodeItems.Add("DiscreteBatchFeature", OfflineFeatureKeyItems.FK_BATCHER);
            }
            if (this.Identity.DeviceTypeCode == PLDeviceType.MVD3700)
            {
                featureKeyCodeItems.Add("NOCFeature", OfflineFeatureKeyItems.FK_NOC);
            }
            // The revision test is strict, so revision 77 gets no fuel-efficiency entry and 78
            // does. Simulation_1241 gets the entry whatever its revision.
            if (((this.Identity.DeviceTypeCode == PLDeviceType.MVD5700 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5000 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5700_SIL3 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5000_SIL3) && this.Identity.SoftwareRevision > 77) || this.Identity.DeviceTypeCode == PLDeviceType.Simulation_1241)
            {
                featureKeyCodeItems.Add("FuelEfficiencyFeature", OfflineFeatureKeyItems.FK_FUEL_EFFICIENCY);
            }

            if (this.Identity.DeviceTypeCode == PLDeviceType.MVD3700 && this.Identity.SoftwareRevision >= 78)
            {
                featureKeyCodeItems.Add("MarineBunkeringFeature", OfflineFeatureKeyItems.FK_MARINE_BUNKERING);
            }

            // These two entries are added for every device type, with no condition.
            featureKeyCodeItems.Add("FlowOnlyFeature", OfflineFeatureKeyItems.FK_FLOW_ONLY_DEVICE);
            featureKeyCodeItems.Add("FrequencyInputOnlyFeature", OfflineFeatureKeyItems.FK_FREQ_INPUT_ONLY);

            if (this.Identity.DeviceTypeCode == PLDeviceType.MVD3610 || this.Identity.DeviceTypeCode == PLDeviceType.MVD3610_HART)
            {
                featureKeyCodeItems.Add("PIDFunctionBlock", OfflineFeatureKeyItems.FK_PID_FUNCTION_BLOCK);
            }

            if (this.Identity.DeviceTypeCode == PLDeviceType.MVD3610)
            {
                featureKeyCodeItems.Add("AdvancedDiagnosticBlock", OfflineFeatureKeyItems.FK_ADV_DIAGOSTIC_BLK);
            }

            // The 2700 and 5700/5000 families map the same labels to different flags depending on
            // how they are connected and on their revision. The two branches below are mutually
            // exclusive, so each label is added at most once.
            if (this.Identity.DeviceTypeCode == PLDeviceType.MVD2700 || this.Identity.DeviceTypeCode == PLDeviceType.MVD2700_HART || this.Identity.DeviceTypeCode == PLDeviceType.Simulation_2731 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5700 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5000 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5700_SIL3 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5000_SIL3)
            {
                // The match is case-sensitive on the connection type text. Revision 77 itself
                // falls into the else branch, for example an offline 5700 at revision 77 gets TBR,
                // PVR and GasLinearization.
                if ((this.Identity.ConnectionType.Contains("simulation") || this.Identity.ConnectionType.Contains("offline")) && this.Identity.SoftwareRevision < 77)
                {
                    featureKeyCodeItems.Add("PVRConfiguration", OfflineFeatureKeyItems.FK_WET_GAS_MEASUREMENT);
                    featureKeyCodeItems.Add("TBRConfiguration", OfflineFeatureKeyItems.FK_TBR_lower);
                }
                else
                {
                    featureKeyCodeItems.Add("TBRConfiguration", OfflineFeatureKeyItems.FK_WET_GAS_MEASUREMENT);
                    featureKeyCodeItems.Add("PVRConfiguration", OfflineFeatureKeyItems.FK_NOC);
                    featureKeyCodeItems.Add("GasLinearization", OfflineFeatureKeyItems.FK_PHASE_GENIUS);
                }
            }
            if ((this.Identity.DeviceTypeCode == PLDeviceType.MVD2700 || this.Identity.DeviceTypeCode == PLDeviceType.MVD2700_HART || this.Identity.DeviceTypeCode == PLDeviceType.Simulation_2731 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5700 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5000 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5700_SIL3 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5000_SIL3) || this.Identity.DeviceTypeCode == PLDeviceType.MVD3700)
            {
                featureKeyCodeItems.Add("TMR", OfflineFeatureKeyItems.FK_TRANSIENT_MIST_REMEDIATION);
            }

            if (this.Identity.DeviceTypeCode == PLDeviceType.MVD5700 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5000 || this.Identity.DeviceTypeCode == PLDeviceType.MVD5000_SIL3 || this.Identity.DeviceTypeCode == PLDeviceType.MVD3700 || this.Identity.DeviceTypeCode == PLDeviceType.Series1500_HART || this.Identity.DeviceTypeCode == PLDeviceType.Simulation_1241)
            {
                featureKeyCodeItems.Add("WeightsAndMeasuresFeatureLabel", OfflineFeatureKeyItems.FK_CUSTODY_TRANSFER);
            }
            
            // Every device type except the three 2700 variants gets the concentration and
            // petroleum measurement entries.
            if (this.Identity.DeviceTypeCode != PLDeviceType.MVD2700 && this.Identity.DeviceTypeCode != PLDeviceType.MVD2700_HART && this.Identity.DeviceTypeCode != PLDeviceType.Simulation_2731)
            {
                featureKeyCodeItems.Add("ConcentrationMeasurementFeature", OfflineFeatureKeyItems.FK_ENHANCED_DENSITY);
                featureKeyCodeItems.Add("PetroleumMeasurementFeature", OfflineFeatureKeyItems.FK_API);
            }
        }

        /// <summary>
        /// Returns the labels of every mapped feature whose flag bits are all set in
        /// featureKeyCode. The result keeps the map's enumeration order and is empty when nothing
        /// matches.
        /// </summary>
        public List<string> GetLegacyFeatures(uint featureKeyCode)
        {
            // Builds the map lazily on first use, so callers do not have to call
            // AddFeatureKeysforLegacy first.
            if (featureKeyCodeItems.Count == 0)
            {
                AddFeatureKeysforLegacy();
            }

            List<string> foundFeatures = new List<string>();

            foreach (var item in featureKeyCodeItems.Keys)
            {
                OfflineFeatureKeyItems licensedFeature = featureKeyCodeItems[item];

                // Requires all bits of the flag, not just any of them. For example, a key of 0x0C
                // against a flag of 0x08 gives 0x08 == 0x08, so the feature is listed. A flag of
                // 0x03 would need both bits set in the key.
                if ((featureKeyCode & (uint)licensedFeature) == (uint)licensedFeature)
                {
                    foundFeatures.Add(item);
                }
            }

            return foundFeatures;
        }

        /// <summary>
        /// Checks whether the loaded configuration uses settings that conflict with the licensed
        /// Gen5 feature. It returns true on a conflict and saves the conflicting labels to
        /// _Gen5MutualExclusiveFeatures. Only the first licensed group in the else-if chain is
        /// checked: API, then CM, then the NOC/TMR/APM-manual/TBR group, then gas linearization.
        /// </summary>
        public bool Check5700FeatureMismatch()
        {
            ItemValueCollection labels = new ItemValueCollection();
            bool isMismatch = false;
           
            // Each license test recomputes the combined feature key from ConnectionProperties, so
            // the checks see the current connection values.
            if (IsFeatureEnabled("IsAPIFeatureLicensed"))
            {
                foreach (var flowCheck in new string[] { "volumeFlowType", "OutputType" })
                {
                    // The ternary stops calling the check once a conflict is found. volumeFlowType
                    // is tested first, so if gas standard volume conflicts, OutputType is not
                    // examined.
                    labels = labels.Count == 0 ? CheckforMutualExclusiveItemValue(flowCheck, "API") : labels;
                }

                if (labels.Count > 0)
                {
                    // A marker label with a true value, naming the licensed feature, is appended
                    // after the conflicting item labels, which carry false.
                    labels.Add(new ItemValue("APIReferral", true));
                    isMismatch = true;
                }
            }
            else if (IsFeatureEnabled("IsCMFeatureLicensed"))
            {

                foreach (var flowCheck in new string[] { "volumeFlowType", "OutputType" })
                {
                    labels = labels.Count == 0 ? CheckforMutualExclusiveItemValue(flowCheck, "CM") : labels;
                }

                if (labels.Count > 0)
                {
                    labels.Add(new ItemValue("CMCurveScreen", true));
                    isMismatch = true;
                }
            }
            else if (IsFeatureEnabled("IsNOCFeatureLicensed") || IsFeatureEnabled("IsTMRPermanentlyLicensed") || IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed") || IsFeatureEnabled("IsTBRFeatureLicensed"))
            {
                // This group only checks gas standard volume. OutputType is not tested for APM.
                labels = CheckforMutualExclusiveItemValue("volumeFlowType", "APM");

                if (labels.Count > 0)
                {
                    labels.Add(new ItemValue("AdvancePhaseMeasurement_label", true));
                    isMismatch = true;
                }
            }
            else if (IsFeatureEnabled("IsGasLinearizationLicensed"))
            {
                foreach (var flowCheck in new string[] { "volumeFlowType", "OutputType" })
                {
                    labels = labels.Count == 0 ? CheckforMutualExclusiveItemValue(flowCheck, "PWL") : labels;
                }
                if (labels.Count > 0)
                {
                    labels.Add(new ItemValue("GasLinearizationFeature", true));
                    isMismatch = true;
                }
            }

            // With no conflict the field keeps whatever it held before, so callers should rely on
            // the return value and not on the field being cleared.
            if (labels.Count > 0)
            {
                _Gen5MutualExclusiveFeatures = new ItemValueCollection();
                _Gen5MutualExclusiveFeatures = labels;
            }
            
            return isMismatch;
        }

        /// <summary>
        /// Tells whether the named license bit is set in the permanent license key OR-ed with the
        /// FEATURE_KEY property. Names not listed in the switch return false.
        /// </summary>
        private bool IsFeatureEnabled(string name)
        {
            bool selectedFeature = false;
            // Convert.ToInt32 turns a null string into 0 but throws on text that is not numeric.
            // As an example, a permanent key of "8" and a FEATURE_KEY of 1024 give 1032, which
            // makes both the API and NOC checks true.
            int featureKeyCode = Convert.ToInt32(ConnectionProperties.GetValueAsString("FeatureKeyCodePermanentLicense")) | Convert.ToInt32(ConnectionProperties.GetAsInteger("FEATURE_KEY"));
            // Each case tests a single bit mask, so any other bits in the key do not affect that
            // name's result.
            switch (name)
            {
                case "IsAPIFeatureLicensed":
                    if ((featureKeyCode & 8) != 0)
                    { selectedFeature = true; }
                    break;
                case "IsCMFeatureLicensed":
                    if ((featureKeyCode & 16) != 0)
                    { selectedFeature = true; }
                    break;
                case "IsTBRFeatureLicensed":
                    if ((featureKeyCode & 256) != 0)
                    { selectedFeature = true; }
                    break;
                case "IsNOCFeatureLicensed":
                    if ((featureKeyCode & 1024) != 0)
                    { selectedFeature = true; }
                    break;
                case "IsTMRPermanentlyLicensed":
                    if ((featureKeyCode & 4096) != 0)
                    { selectedFeature = true; }
                    break;
                case "IsAPMManualOnlyPermanentlyLicensed":
                    if ((featureKeyCode & 128) != 0)
                    { selectedFeature = true; }
                    break;
                case "IsGasLinearizationLicensed":
                    if ((featureKeyCode & 2) != 0)
                    { selectedFeature = true; }
                    break;
            }
            return selectedFeature;
        }

        /// <summary>
        /// Returns the labels of configured values that conflict with the given feature for one
        /// checked item, either "OutputType" or "volumeFlowType". Any other item name yields an
        /// empty collection.
        /// </summary>
        private ItemValueCollection CheckforMutualExclusiveItemValue(string item, string feature)
        {
            ItemValueCollection labels = new ItemValueCollection();
            switch (item)
            {
                case "OutputType":
                    bool inconsistentValue = false;
                    // An empty result, meaning the value is missing or not convertible through the
                    // device configuration, is treated as no conflict.
                    string value = GetFileUploadValue("OutputType");
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (isAPMPhaseII())
                        {
                            inconsistentValue = CheckOutputType(feature, value);
                        }
                        else
                        {  // In Phase I, any OutputType other than 'Backward Compatibility Mode(0)' is inconsistent
                            if (value != "0")
                            {
                                inconsistentValue = true;
                            }
                        }
                    }

                    if (inconsistentValue)
                    {
                        labels.Add(new ItemValue("AdvancePhaseMeasurement_label", false));
                    }
                    break;
                case "volumeFlowType":
                    // GetFileUploadValue returns the native value's ToString, so a boolean setting
                    // arrives as "True" or "False", which Convert.ToBoolean accepts. Any other
                    // text makes it throw.
                    string output = GetFileUploadValue("EnableGasStdVolCalcs");
                    bool gasStandardVolumeEnabled = false;
                    if (!string.IsNullOrEmpty(output))
                    {
                        // For APM on Phase II devices, gas standard volume counts as a conflict
                        // only when TMR is not permanently licensed. All other features treat an
                        // enabled GSV as a conflict.
                        if (feature == "APM" && isAPMPhaseII())
                        {
                            if (!IsFeatureEnabled("IsTMRPermanentlyLicensed"))
                            {
                                gasStandardVolumeEnabled = Convert.ToBoolean(output);
                            }
                        }
                        else
                        {
                            gasStandardVolumeEnabled = Convert.ToBoolean(output);
                        }
                    }

                    if (gasStandardVolumeEnabled)
                    {
                        labels.Add(new ItemValue("GasStandardVolumeGSV", false));
                    }
                    break;
            }

            return labels;
        }

        /// <summary>
        /// Decides from device type and revision whether the Phase II output-type rules apply.
        /// Device types not listed are Phase I.
        /// </summary>
        private bool isAPMPhaseII()
        {
            bool isPhasII = false;
            switch (Identity.DeviceTypeCode)
            {
                case PLDeviceType.MVD7800:
                    if (Identity.SoftwareRevision < 13)
                    {
                        isPhasII = false;
                    }
                    else
                    {
                        isPhasII = true;
                    }
                    break;
                case PLDeviceType.MVD1500:
                    if (Identity.SoftwareRevision < 20)
                    {
                        isPhasII = false;
                    }
                    else
                    {
                        isPhasII = true;
                    }
                    break;
                case PLDeviceType.MVD7800_SIL3:
                case PLDeviceType.MVD1500_HART:
                case PLDeviceType.Series1500:
                case PLDeviceType.Series1500_SIL3_HART:
                    isPhasII = true;
                    break;
            }

            return isPhasII;
        }

        /// <summary>
        /// Returns true when the OutputType value is not allowed for the feature. The values are
        /// compared as strings, so "00" or " 1" would not match the allowed codes.
        /// </summary>
        private bool CheckOutputType(string feature, string value)
        {
            bool inconsistentValue = false;
            switch (feature)
            {
                // CM allows output types 0, 1 and 3, so for example "2" is a conflict.
                case "CM":
                    if (value == "0" || value == "1" || value == "3")
                    {
                        inconsistentValue = false;
                    }
                    else
                    {
                        inconsistentValue = true;
                    }
                    break;
                // PWL and GSV allow 0 and 5, so for example "3" is a conflict.
                case "PWL":
                case "GSV":
                    if (value == "5")
                    {
                        inconsistentValue = false;
                    }
                    else
                    {
                        inconsistentValue = value != "0" ? true : false;
                    }
                    break;
                // Any other feature, such as API, allows only "0".
                default:
                    inconsistentValue = value != "0" ? true : false;
                    break;
            }
            return inconsistentValue;
        }

        /// <summary>
        /// Looks up a named value in the "dataValueSection" of the loaded configuration and returns
        /// it converted to the tag's native data type, as a string. An empty string comes back
        /// whenever the section, the element, the device configuration, the element's value or the
        /// data item tag is missing.
        /// </summary>
        public string GetFileUploadValue(string name)
        {
            Section section = configuration.GetSection("dataValueSection");
            if (section != null)
            {
                var element = section.GetElement(name) as ItemValueDefinition;
                // Only plain ItemValue definitions are read, and other element kinds give an empty
                // string.
                if (element != null && element.TypeOf == "ItemValue")
                {
                    object value = null;
                    ItemValueDefinition definition = element;
                    NDDADeviceConfiguration deviceConfiguration = base.DeviceConfiguration as NDDADeviceConfiguration;

                    if (deviceConfiguration != null && definition != null && definition.Value != null)
                    {
                        DataItemDefinition dataItemDefinition = deviceConfiguration.GetDataItemTag(element.Name);
                        if (dataItemDefinition != null)
                        {
                            // The conversion uses the data type from the device's tag definition,
                            // not from the file, so the same text can come out differently for
                            // different tags.
                            LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDefinition.DataType, definition.Value, out value);

                            return value.ToString();
                        }
                    }
                }
            }

            return string.Empty;
        }

        #endregion public methods

        #region IDataSource Methods

        /// <summary>
        /// Reading is not supported by the offline data source.
        /// </summary>
        /// <param name="context">Operation context for the read operation.</param>
        /// <param name="itemsToRead">The items to be read.</param>
        /// <param name="values">The returned values.</param>
        /// <param name="diagnosticInfos">The diagnostic infos.</param>
        /// <param name="address">The device address.</param>
        /// <returns>Never returns.</returns>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writing is not supported by the offline data source.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="itemToWrite">The item.</param>
        /// <param name="result">The result.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <param name="address">The device address.</param>
        /// <returns>Never returns.</returns>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }
        #endregion IDataSource Methods

        #region Private Methods

        /// <summary>
        /// Turns each value definition in the section into an item on this data source and reports
        /// connection progress as it goes. It returns false as soon as no stored offline device
        /// matches _OfflineDevice.Name, leaving any items already added in place. Otherwise it adds
        /// the curve and alert items from the configuration file and returns true.
        /// </summary>
        private bool LoadConfigurationValues(Section section, NDDADeviceConfiguration NDDADeviceConfiguration, bool loadfromtemplate)
        {
            int i = 0;
            // Only ItemValueDefinition children are processed. Each one is wrapped in its own try,
            // so an exception is logged and the loop moves on to the next element.
            foreach (var element in section.Children.OfType<ItemValueDefinition>())
            {
                try
                {
                    i++;
                    // The percentage is computed against all children, not just value definitions,
                    // and then truncated. Reports fire only when it lands exactly on 10, 25, 50,
                    // 75 or 95. For example, with 40 children the 4th gives 10. With 7 children
                    // the values are 14, 28, 42, 57, 71, 85 and 100, so no report fires.
                    int progress = (int)((Convert.ToDouble(i) / Convert.ToDouble(section.Children.Count)) * 100);

                    // When loading from a template file, the progress covers the 40–60 band.
                    // Otherwise it covers the 65–95 band, and its last step switches the status
                    // text to the user-interface message.
                    if (loadfromtemplate && ConnectionProperties.ContainsKey("Configurationpath") && !string.IsNullOrWhiteSpace(ConnectionProperties["Configurationpath"].ToString()))
                    {
                        if (progress == 10)
                        {
                            ConnectionBackgroundWorker.ReportProgress(40, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 20000 });
                        }
                        else if (progress == 25)
                        {
                            ConnectionBackgroundWorker.ReportProgress(45, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 18000 });
                        }
                        else if (progress == 50)
                        {
                            ConnectionBackgroundWorker.ReportProgress(50, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 16000 });
                        }
                        else if (progress == 75)
                        {
                            ConnectionBackgroundWorker.ReportProgress(55, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 14000 });
                        }
                        else if (progress == 95)
                        {
                            ConnectionBackgroundWorker.ReportProgress(60, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 12000 });
                        }
                    }
                    else
                    {
                        if (progress == 10)
                        {
                            ConnectionBackgroundWorker.ReportProgress(65, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 10000 });
                        }
                        else if (progress == 25)
                        {
                            ConnectionBackgroundWorker.ReportProgress(75, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 9000 });
                        }
                        else if (progress == 50)
                        {
                            ConnectionBackgroundWorker.ReportProgress(80, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 7000 });
                        }
                        else if (progress == 75)
                        {
                            ConnectionBackgroundWorker.ReportProgress(85, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 5000 });
                        }
                        else if (progress == 95)
                        {
                            ConnectionBackgroundWorker.ReportProgress(95, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("LoadingUserInterface"), TimeRemaining = 4000 });
                        }
                    }

                    // Values with no tag in the device configuration are skipped without being
                    // added.
                    DataItemDefinition tagDataItemDefinition = NDDADeviceConfiguration.GetDataItemTag(element.Name);

                    if (tagDataItemDefinition == null)
                    {
                        continue;
                    }

                    var item = new ItemValue(tagDataItemDefinition.Name);

                    // Native Value from values xml
                    Object value;
                    // The text from the values file becomes the tag's native type before
                    // validation. The enum check below compares it again as lowercase text.
                    LanguageNeutralConvertor.ConvertValueToNativeType(tagDataItemDefinition.DataType, element.Value, out value);
                    item.Value = value;

                    // Loads the offline device table and matches it by name on every element. A
                    // missing device ends the whole load with false below.
                    OfflineDevice databaseDevice = _ProLinkDB.OfflineDevice.ToList().Where(Device => Device.Name == this._OfflineDevice.Name).FirstOrDefault();

                    bool isAvailable = false;
                    // Enum values not found among the enumeration's items are replaced so that the
                    // item holds a listed value. Any exception here is logged and the converted
                    // value is kept.
                    if (tagDataItemDefinition.TypeOf == "EnumDataItem")
                    {
                        try
                        {
                            var propEnum = tagDataItemDefinition.GetElement("Enum") as PropertyDefinition;

                            if (propEnum != null)
                            {
                                var offlineEnumDefinition = ((Core.Configuration.Configuration)NDDADeviceConfiguration).GetSection("enumerationSection").GetElement(propEnum.Value) as EnumerationDefinition;
                                if (offlineEnumDefinition != null)
                                {
                                    foreach (var enumItemDefinition in offlineEnumDefinition.Children.OfType<EnumItemDefinition>())
                                    {
                                        if (enumItemDefinition.Value.ToLower() == value.ToString().ToLower())
                                        {
                                            isAvailable = true;
                                            break;
                                        }
                                    }

                                    if (!isAvailable)
                                    {

                                        // For polling slots, an unmatched value of "-1" is stored
                                        // as the string "-1". Any other unmatched value is left
                                        // unchanged.
                                        if (offlineEnumDefinition.Name == "PollingSlotEnumeration")
                                        {
                                            /*  When the value is set to “None” it can be in any of six polling slots (i.e. they are all the same).
                                             * Hence assigning -1 to its value */
                                            if (value.ToString().ToLower() == "-1")
                                            {
                                                item.Value = value.ToString().ToLower();
                                            }
                                        }
                                        else
                                        {
                                            // For other enumerations, an unmatched value falls
                                            // back to the first item in the enumeration,
                                            // lowercased. For example, a value of "7" on an enum
                                            // whose first item is "Off" becomes "off".
                                            var enumItemDefinition = ((ReadOnlyCollection<IConfigurationElement>)offlineEnumDefinition.Children)[0] as EnumItemDefinition;
                                            item.Value = enumItemDefinition.Value.ToLower();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Couldnt able to set alternate value in simulation", ex);
                        }
                    }


                    if (databaseDevice != null)
                    {
                        ItemValueResult valueResult = new ItemValueResult();
                        valueResult.Name = item.Name;
                        // This only sets the index field for Simulation_1241 devices when the file
                        // came from the ProLink III format.
                        if (Identity.DeviceTypeCode == PLDeviceType.Simulation_1241 && this.isProLinkIIIFile)
                        {
                            _NeptuneSensorIndex = 3;
                        }
                        // SensorIndexSP takes the stored sensor type in place of the file value
                        // whenever that field is not the empty string.
                        valueResult.Value = item.Name == "SensorIndexSP" && _NeptuneSensorType != String.Empty ? _NeptuneSensorType : item.Value;

                        // The password decoding and the splitting of the two packed calibration
                        // strings below apply only to these device types.
                        if (Identity.DeviceTypeCode == PLDeviceType.MVD7800 || Identity.DeviceTypeCode == PLDeviceType.MVD7800_SIL3 || Identity.DeviceTypeCode == PLDeviceType.Series1500_SIL3 || Identity.DeviceTypeCode == PLDeviceType.MVD7800_HART
                            || Identity.DeviceTypeCode == PLDeviceType.Series1500 || Identity.DeviceTypeCode == PLDeviceType.Series1500_SIL3_HART)
                        {
                            if (element.Name.ToString() == "OfflineDisplayMenuPassword" || element.Name.ToString() == "ConstantBatchModePassword")
                            {
                                try
                                {
                                    // Decoding happens only once _isConfigLoaded is set. If
                                    // decryption throws, the error is logged and the value as read
                                    // is kept.
                                    if (valueResult.Value != null && _isConfigLoaded)
                                    {
                                        string decryptpassword = global::ProLink.Controls.EncryptionDecryption.Decrypt(valueResult.Value.ToString().ToString(), "");
                                        valueResult.Value = decryptpassword.Trim();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Error("Exception caught OfflineDataSource::LoadConfigurationValues:: " + ex.Message);
                                }
                            }

                            // Splits the packed flow calibration string into two extra items that
                            // are added before the original item. Characters 0–5 form the
                            // calibration factor and characters 6–9 form the temperature
                            // coefficient. For example, "1.23450.12" gives "1.2345" and "0.12",
                            // each followed by a NUL character.
                            if (element.Name == "FlowCalFactor_Str10")
                            {
                                try
                                {
                                    // The buffer holds 11 bytes, so a string longer than that, or
                                    // one with a character above 255, throws. The exception is
                                    // logged, no split items are added, and the original item is
                                    // still added.
                                    byte[] asciibytes = new byte[11];
                                    string originalstring = valueResult.Value.ToString();
                                    for (int i1 = 0; i1 <= originalstring.Length - 1; i1++)
                                    {
                                        asciibytes[i1] = Convert.ToByte(originalstring[i1]);
                                    }
                                    byte[] FlowTempCalSlopeByteArray = new byte[7];
                                    for (int i1 = 0; i1 < 6; i1++)
                                    {
                                        FlowTempCalSlopeByteArray[i1] = asciibytes[i1];
                                    }
                                    FlowTempCalSlopeByteArray[6] = 0;
                                    String FlowTempCalSlope = System.Text.Encoding.UTF8.GetString(FlowTempCalSlopeByteArray);
                                    ItemValueResult ItemFlowTempCalSlope = new ItemValueResult();
                                    ItemFlowTempCalSlope.Name = "AltusCompatibleFlowCalFactor";
                                    ItemFlowTempCalSlope.Value = FlowTempCalSlope;
                                    this.AddItem(ItemFlowTempCalSlope);
                                    byte[] FlowTempCalOffsetByteArray = new byte[5];
                                    for (int i1 = 0; i1 < 4; i1++)
                                    {
                                        FlowTempCalOffsetByteArray[i1] = asciibytes[i1 + 6];
                                    }
                                    FlowTempCalOffsetByteArray[4] = 0;
                                    String FlowTempCalOffset = System.Text.Encoding.UTF8.GetString(FlowTempCalOffsetByteArray);
                                    // A coefficient that is only NULs or whitespace, as with a
                                    // 6-character input, becomes "0".
                                    if (string.IsNullOrWhiteSpace(FlowTempCalOffset.Trim(new char[] { (char)0 })))
                                    {
                                        FlowTempCalOffset = "0";
                                    }
                                    ItemFlowTempCalSlope = new ItemValueResult();
                                    ItemFlowTempCalSlope.Name = "AltusCompatibleFlowTempCoeff";
                                    ItemFlowTempCalSlope.Value = FlowTempCalOffset;
                                    this.AddItem(ItemFlowTempCalSlope);
                                }
                                catch (Exception ex)
                                {
                                    log.Error("Exception captured", ex);
                                }
                            }
                            // Splits the packed temperature calibration string into a slope
                            // (characters 0–6) and an offset (characters 8–13), and character 7 is
                            // skipped. For example, "1.00000 -0.500" gives "1.00000" and "-0.500".
                            if (element.Name == "TemperatureCalSlopeAndOffset_Str16")
                            {
                                try
                                {
                                    // After trimming, only the first 14 characters fit. A longer
                                    // string stops the copy with a logged error, and the split
                                    // still uses the 14 bytes already copied.
                                    byte[] asciibytes = new byte[14];
                                    String originalstring = valueResult.Value.ToString().Trim();
                                    try
                                    {
                                        for (int i1 = 0; i1 <= originalstring.Length - 1; i1++)
                                        {
                                            asciibytes[i1] = Convert.ToByte(originalstring[i1]);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Error("OfflineDataSource.cs :: OfflineDataSource : LoadConfigurationValues() - " + ex.Message);
                                    }

                                    byte[] TempCalSlopeByteArray = new byte[7];
                                    try
                                    {
                                        for (int i1 = 0; i1 < 7; i1++)
                                        {
                                            TempCalSlopeByteArray[i1] = asciibytes[i1];

                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Error("OfflineDataSource.cs :: OfflineDataSource : LoadConfigurationValues() - " + ex.Message);
                                    }

                                    String TempCalSlope = System.Text.Encoding.UTF8.GetString(TempCalSlopeByteArray);

                                    // Unlike the slope, the offset array has no extra terminating
                                    // byte.
                                    byte[] TempCalOffsetByteArray = new byte[6];
                                    for (int i1 = 0; i1 < 6; i1++)
                                    {
                                        TempCalOffsetByteArray[i1] = asciibytes[i1 + 8];
                                    }
                                    ItemValueResult ItemTempCalSlope = new ItemValueResult();
                                    ItemTempCalSlope.Name = "AltusCompatibleTempCalSlope";
                                    ItemTempCalSlope.Value = TempCalSlope;
                                    this.AddItem(ItemTempCalSlope);
                                    String TempCalOffset = System.Text.Encoding.UTF8.GetString(TempCalOffsetByteArray);
                                    // An offset with no characters, as with a trimmed input of 8
                                    // characters or fewer, becomes "0".
                                    if (string.IsNullOrWhiteSpace(TempCalOffset.Trim(new char[] { (char)0 })))
                                    {
                                        TempCalOffset = "0";
                                    }
                                    ItemTempCalSlope = new ItemValueResult();
                                    ItemTempCalSlope.Name = "AltusCompatibleTempCalOffset";
                                    ItemTempCalSlope.Value = TempCalOffset;
                                    this.AddItem(ItemTempCalSlope);
                                }
                                catch (Exception ex)
                                {
                                    log.Error("OfflineDataSource.cs :: OfflineDataSource : LoadConfigurationValues() - " + ex.Message);
                                }
                            }
                        }

                        // The item is added only when the offline device was found. The derived
                        // calibration items above were added before it.
                        AddItem(valueResult);
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one element is logged with its name, and loading continues with
                    // the rest of the section.
                    log.Error("Error while initialing offline configuration " + element.Name, ex);
                }
            }

            ItemValueResult itemValue = new ItemValueResult();

            // Curve values come straight from the configuration file, not from the section. The
            // attribute just before CurveIndex names the item and the one just after it holds the
            // value, so these lookups depend on the attribute order in the file.
            if (!string.IsNullOrWhiteSpace(ConnectionProperties["Configurationpath"].ToString()))
            {
                XDocument xDoc = LoadConfigurationDocument(ConnectionProperties["Configurationpath"].ToString());

                if (xDoc != null)
                {
                    object value;
                    foreach (var curveElement in xDoc.Descendants("ItemValue").Attributes("CurveIndex"))
                    {
                        GetItemDefinition(NDDADeviceConfiguration, curveElement.PreviousAttribute.Value, curveElement.NextAttribute.Value, out value);
                        itemValue.Name = curveElement.PreviousAttribute.Value + "//*CurveNumber" + curveElement.Value;
                        itemValue.Value = value;
                        AddItem(itemValue);
                        _OfflineCurveitemname = string.Empty;
                    }
                }
            }

            ItemValueResult alerts = new ItemValueResult();

            if (!string.IsNullOrWhiteSpace(ConnectionProperties["Configurationpath"].ToString()))
            {
                XDocument xDoc = LoadConfigurationDocument(ConnectionProperties["Configurationpath"].ToString());

                if (xDoc != null)
                {
                    // Alert entries follow the same attribute order as curves, but their value is
                    // stored as the raw attribute text with no type conversion.
                    foreach (var alertelement in xDoc.Descendants("ItemValue").Attributes("AlertIndex"))
                    {
                        alerts.Name = alertelement.PreviousAttribute.Value;
                        alerts.Value = alertelement.NextAttribute.Value;
                        AddItem(alerts);
                    }
                }
            }

            return true;

        }

        /// <summary>
        /// Opens the file at the given path and parses it into an XDocument, disposing the reader
        /// afterwards. DTDs are ignored and no resolver is set, so nothing the document references
        /// externally is fetched. A missing file or malformed XML throws to the caller.
        /// </summary>
        private static XDocument LoadConfigurationDocument(string path)
        {
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(path, settings))
            {
                return XDocument.Load(reader);
            }
        }

        #endregion Private Methods
    }
}
