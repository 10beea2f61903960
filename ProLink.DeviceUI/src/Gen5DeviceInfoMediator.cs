/*
 * Drives a device information form for Gen 5 devices, working through the widget (_DeviceWidget)
 * and the connected device (Device) supplied by the base mediator. On subscription it fills in the
 * device model and toggles the NE53 hardware and AutomationLink items. Before each read it chooses
 * the core processor group label from feature flags and the attached core's type code. After each
 * read it stores two license day counters in fields and rebuilds the licensed features section,
 * showing, hiding and labelling a name and expiry pair of controls for each feature. The label
 * helpers read those fields, so they must be refreshed before ShowLicensedFeatures runs.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Serves as the mediator for the Gen 5 DeviceInfo form
    /// </summary>
    public class Gen5DeviceInfoMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Type code of the attached core that, together with a Gen5Direct4WireRTD device, selects
        /// the 824ACP label in BeforeReadItems and keeps the 800ECP label from being chosen.
        /// </summary>
        private const uint LinearizationAppCoreTypeCode = 77;
        /// <summary>
        /// Day count read from PermanentLicenseDays in AfterReadItems; SetNeverLabel uses it to
        /// show either a day count or "Never". It keeps its default of zero until the first
        /// AfterReadItems.
        /// </summary>
        private uint _expireDays;
        /// <summary>
        /// Day count read from ExpirationTimeStamp in AfterReadItems and formatted by SetLabel for
        /// temporarily licensed features; zero until the first AfterReadItems.
        /// </summary>
        private ushort _tempexpireDays;
        /// <summary>
        /// Class-scoped NLog logger, used only for the debug trace of the output option board read.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Mediator name</param>
        /// <param name="dataConfiguration">Parent widget</param>
        /// <param name="widgetDefinition">Widget Definition</param>
        public Gen5DeviceInfoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Initialize forms subscription
        /// </summary>
        public override void InitializeSubscription()
        {
            // The base setup runs first. The code below has to allow for Device being null, so the
            // model name is written only when a device is attached.
            base.InitializeSubscription();
            if (Device != null)
            {
                Device.DeviceName.ToString();
                // DeviceValueChanged writes the same value again, so this only supplies the first
                // display.
                _DeviceWidget.SetValue("DeviceModel", Device.Identity.DeviceName);
            }
            // Both helpers below dereference Device.Identity without their own checks, so
            // returning here is what keeps them from running with no device.
            if (Device == null)
            {
                return;
            }
            //Show or Hide NE53 Hardware Item
            ShowOrHideNE53HardwareItem();
            //Show or Hide MyAsset
            if (Device.Identity.DeviceTypeCode == DeviceTypeCode.Gen5BookEpoxyISeries)
            {
                // The AutomationLink item is toggled only for this device type; for every other
                // type it keeps whatever visibility the widget gave it.
                ShowOrHideMyAssetURL();
            }
            
        }

        /// <summary>
        /// Checks whether the device is ME400 DTM, SITRANS FCT or 410 Hybrid,410 Hybrid (Modbus), 400 FOUNDATION, 400 PROFIBUS
        /// </summary>
        /// <returns></returns>
        public bool NotApplicableDevices()
        {
            // Device must be non-null. The ten listed type codes return true and any other code
            // falls through to false. BeforeReadItems uses a true result to keep these devices
            // from getting the 800ECP label.
            switch (Device.Identity.DeviceTypeCode)
            {
                case DeviceTypeCode.Gen5SiemensME400:
                case DeviceTypeCode.Gen5SiemensME400Hart:
                case DeviceTypeCode.Gen5SiemensME400Fm:
                case DeviceTypeCode.Gen5SiemensME400Prof:
                case DeviceTypeCode.Gen5Me400WithHybrid:
                case DeviceTypeCode.Gen5SiemensFctFm:
                case DeviceTypeCode.Gen5HybridPlus:
                case DeviceTypeCode.Gen5HybridFf:
                case DeviceTypeCode.Gen5HybridProf:
                case DeviceTypeCode.Gen5Hybrid:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Before Reading items from the device.
        /// </summary>
        /// <param name="itemsToReadCollection"></param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            // The base read preparation runs before the extra reads and label changes below; the
            // item collection itself is not changed here.
            base.BeforeReadItems(itemsToReadCollection);
            object outputOptionBoard;
            // The status code returned by the read is not checked. Both the value and the status
            // are only written to the debug log on the next line.
            var status = Device.Read("OutputOptionBoard", out outputOptionBoard);
           log.Debug(string.Format("OputputOptionBoard value :{0} Status Code: {1}", outputOptionBoard, status));
            // The group control is looked up by name, and the label logic is skipped when it is
            // missing or is not a ProLinkGroupControl.
            var control = _DeviceWidget.GetControl("LayoutCoreProcessorWidget");
            // The attached core's type code is read before the type check so that both label
            // conditions below can compare it with LinearizationAppCoreTypeCode.
            var coreProcessor = Device.ReadValue<uint>("DeviceTypeCodeForAttachedCore");

            var resultWidget = control as ProLinkGroupControl;
            if (resultWidget != null)
            {
                // 800ECP is chosen in two cases. The first is an enhanced core connected on a
                // device that is neither a Gen5Direct4WireRTD with core 77 nor one of the
                // NotApplicableDevices types. The second is simulation or offline, whatever the
                // type. Example: a Gen5Direct4WireRTD with core 77 and an enhanced core, online,
                // fails the first case and goes on to the 824ACP branch. The same device in
                // simulation still gets 800ECP.
                if ((Device.IsFeatureEnabled("IsEnhancedCoreConnected") && (!((Device.Identity.DeviceTypeCode == DeviceTypeCode.Gen5Direct4WireRTD) && (coreProcessor == LinearizationAppCoreTypeCode)) && !(NotApplicableDevices()))) ||
                    Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                    // The resource key is passed to the control, and the resolved string is stored
                    // on the definition so both stay in step.
                    resultWidget.SetLabel("800ECPLabel");               //Updating Labels When the Cp mismatches
                    resultWidget.Definition.Label = _DeviceWidget.ResourceProvider.GetString("800ECPLabel");    //Updating Labels When the Cp mismatches
                }
                else if (Device.Identity.DeviceTypeCode == DeviceTypeCode.Gen5Direct4WireRTD && coreProcessor == LinearizationAppCoreTypeCode)
                {
                    // This is reached only when the first condition failed, for example an online
                    // Gen5Direct4WireRTD with core 77. Simulation or offline would already have
                    // taken the 800ECP branch.
                    resultWidget.SetLabel("824ACPLabel");           //Updating Labels When the Cp mismatches
                    resultWidget.Definition.Label = _DeviceWidget.ResourceProvider.GetString("824ACPLabel");      //Updating Labels When the Cp mismatches 
                }
                else
                {
                    // The comm failure flag is read only in this fallback branch, so it costs a
                    // device read only when neither core label applied. True selects
                    // NoCoreProcessor and false selects 700CPLabel.
                    bool noCoreProcessorFound = Device.ReadValue<bool>("7_SensorXmtrCommFailure");
                    resultWidget.SetLabel((noCoreProcessorFound) ? "NoCoreProcessor" : "700CPLabel"); //Updating Labels When the Cp mismatches
                    // The definition label uses the same ternary as the control label above; if
                    // the choice changes, both lines must change together.
                    resultWidget.Definition.Label = (noCoreProcessorFound) ? _DeviceWidget.ResourceProvider.GetString("NoCoreProcessor") : _DeviceWidget.ResourceProvider.GetString("700CPLabel");       //Updating Labels When the Cp mismatches               
                }
            }
        }

        /// <summary>
        /// Do processing for any values that have changed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">data item event args</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The model name is rewritten after every value change, whatever item changed, so the
            // display follows the device identity.
            base.DeviceValueChanged(sender, eventArgs);
            // Device is dereferenced here without a null check.
            _DeviceWidget.SetValue("DeviceModel", Device.Identity.DeviceName);
        }

        /// <summary>
        /// Called after the widget subscribes to the device
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">subscription event args</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // The result collection is checked before indexing so that a subscription without
            // BoardRevision leaves the widget value alone.
            if (eventArgs.ItemValueResultCollection.Contains("BoardRevision"))
            {
                object d = eventArgs.ItemValueResultCollection["BoardRevision"].Value;
                // A null board revision is replaced by 0, so the widget shows a number instead of
                // an empty value. A non-null value is left as the base handling set it.
                if (d == null)
                 _DeviceWidget.SetValue("BoardRevision", 0);   
            }
           
            // This uses whatever day counts the fields hold at this point. If AfterReadItems has
            // not run yet, both are still zero. For a permanent license that shows the formatted
            // day count 0, not "Never".
            ShowLicensedFeatures();

            // Hot items are cleared only after the licensed feature controls have been shown or
            // hidden.
            _DeviceWidget.ClearAllHotItems();

           
        }
        /// <summary>
        /// Called When Reading Items
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // In simulation or offline there is no live transmitter value, so the software
            // revision from the device identity is written in its place.
            if(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                float sw = Device.Identity.SoftwareRevision;
                _DeviceWidget.SetValue("TransmitterSoftwareVersionNumber", sw);
            }
            // Both counters are stored before ShowLicensedFeatures runs, because SetNeverLabel and
            // SetLabel read these fields and not the device.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            // The temporary expiry count is read as a ushort, so it stays between 0 and 65535.
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            // The whole licensed features section is rebuilt after every read, so license changes
            // on the device show up on the next read.
            ShowLicensedFeatures();
        }

        private void HideControl(string controlName)
        {
            // A missing control, or one that is not a ProLinkStaticTextBlock, is silently ignored.
            // The same holds in ShowControl, so a misspelled name hides or shows nothing.
            IProLinkControl control1 = _DeviceWidget.GetControl(controlName);
            if (control1 != null)
            {
                var controlStaticText = control1 as ProLinkStaticTextBlock;
                if (controlStaticText != null)
                {
                    _DeviceWidget.HideControl(controlStaticText);
                }
            }
        }

        private void ShowControl(string controlName)
        {
            // Mirrors HideControl. Only a ProLinkStaticTextBlock found under this name is made
            // visible.
            IProLinkControl control1 = _DeviceWidget.GetControl(controlName);
            if (control1 != null)
            {
                var controlStaticText = control1 as ProLinkStaticTextBlock;
                if (controlStaticText != null)
                {
                    _DeviceWidget.ShowControl(controlStaticText);
                }
            }
        }

        private void ShowMeterVerificationControl(string controlName)
        {
            // Unlike ShowControl, this also chooses the label text, and it never hides the
            // control. When no branch matches, the control keeps its current visibility and text.
            IProLinkControl control1 = _DeviceWidget.GetControl(controlName);
            if (control1 != null)
            {
                var controlStaticText = control1 as ProLinkStaticTextBlock;
                if (controlStaticText != null)
                {
                    // Basic wording applies only when basic verification is on and neither a
                    // temporary nor a permanent license is set. Any license takes the Professional
                    // branch.
                    if ((Device.IsFeatureEnabled("IsBasicMeterVerification")) &&
                        !Device.IsFeatureEnabled("IsMeterVerificationTemporarlyLicensed") &&
                        !Device.IsFeatureEnabled("IsMeterVerificationPermanentlyLicensed"))
                    {
                        // Basic wording also needs an enhanced core or an 8XX device. Without
                        // either, the control is left untouched.
                        if (Device.IsFeatureEnabled("IsEnhancedCoreConnected") || (Device.IsFeatureEnabled("Is8XX")))
                        {
                            controlStaticText.SetLabelText(Device.ResourceProvider.GetString("SmartMeterVerificationBasic"));
                            _DeviceWidget.ShowControl(controlStaticText);
                        }
                    }
                    else if ((Device.IsFeatureEnabled("IsMeterVerificationTemporarlyLicensed")) ||
                             (Device.IsFeatureEnabled("IsMeterVerificationPermanentlyLicensed")))
                    {
                        // Example: a temporary license alone is enough for the Professional label
                        // here, whether or not the basic flag is also set.
                        controlStaticText.SetLabelText(Device.ResourceProvider.GetString("SmartMeterVerificationProfessional"));
                        _DeviceWidget.ShowControl(controlStaticText);
                    }

                }
            }
        }
        
        private void SetLabel(string controlName)
        {
            // Fills an expiry control with the temporary day count and is called for features
            // licensed only temporarily.
            string labelString = null;
            IProLinkControl control1 = _DeviceWidget.GetControl(controlName);
            if (control1 != null)
            {
                var controlStaticText = control1 as ProLinkStaticTextBlock;
                // The string is formatted before the type check, so a control that is not a text
                // block still costs the resource lookup. Example: _tempexpireDays 30 replaces the
                // {0} placeholder in the ExpireDays resource with "30".
                labelString = string.Format(Device.ResourceProvider.GetString("ExpireDays"), _tempexpireDays.ToString());
                if (controlStaticText != null)
                {
                    controlStaticText.SetLabelText(labelString);
                }
            }
        }

        private void SetNeverLabel(string controlName)
        {
            IProLinkControl control1 = _DeviceWidget.GetControl(controlName);
            // Used for permanently licensed features. The limit is inclusive: 90 shows the
            // formatted count "90", 91 shows "Never", and a zero count formats as "0".
            if (_expireDays <= 90)
            {
                string labelString = null;
                if (control1 != null)
                {
                    var controlStaticText = control1 as ProLinkStaticTextBlock;
                    // Uses the same ExpireDays format as SetLabel, but with the permanent day
                    // count.
                    labelString = string.Format(Device.ResourceProvider.GetString("ExpireDays"), _expireDays.ToString());
                    if (controlStaticText != null)
                    {
                        controlStaticText.SetLabelText(labelString);
                    }
                }
            }
            else
            {
                if (control1 != null)
                {
                    var controlStaticText = control1 as ProLinkStaticTextBlock;
                    // Above 90 days the resolved Never resource replaces the day count.
                    if (controlStaticText != null) controlStaticText.SetLabelText(Device.ResourceProvider.GetString("Never"));
                }
            }
        }

        public void ShowLicensedFeatures()
        {
            // Everything below runs only when at least one of these flags is enabled. When none
            // are, the else branch hides the whole LicensedFeatures group and leaves its
            // individual controls as they were.
            if ((Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsAPIFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsCMFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsFastFillFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsTBRFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsHistorianDownloadFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsNOCFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsSILFeatureLicensed")) ||
           (Device.IsFeatureEnabled("IsGen5FeatureKeyBitEnabled")) ||
           (Device.IsFeatureEnabled("IsGen5ETOsPresent")) ||
           (Device.IsFeatureEnabled("IsGasLinearizationPermanentlyLicensed")) ||
           (Device.IsFeatureEnabled("IsGasLinearizationTemporarlyLicensed")) ||
           (Device.IsFeatureEnabled("IsChannelALicensed")) ||
           (Device.IsFeatureEnabled("IsChannelBLicensed")) ||
           (Device.IsFeatureEnabled("IsChannelCLicensed")) ||
           (Device.IsFeatureEnabled("IsChannelDLicensed")) ||
           (Device.IsFeatureEnabled("IsChannelELicensed")) ||
           (Device.IsFeatureEnabled("IsNOCMultiWellLicensed")) ||
           (Device.IsFeatureEnabled("IsBasicMeterVerification")) ||
           (Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed")) ||
           (Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed")) ||
           (Device.IsFeatureEnabled("IsTMRPermanentlyLicensed")) ||
           (Device.IsFeatureEnabled("IsTMRTemporarlyLicensed")) ||
           (Device.IsFeatureEnabled("IsMarineBunkerLicensed")) ||
           Device.IsFeatureEnabled("IsWetGasMeasurementFeatureLicensed")
            )
            {
                var controlwidget = _DeviceWidget.GetControl("ChannelAFeature");

                // Each feature block below follows the same pattern. A temporary or permanent
                // license shows the name and expiry controls. Permanent is tested first, so it
                // wins when both flags are set, and leads to SetNeverLabel. Temporary alone leads
                // to SetLabel. With no license both controls are hidden.
                if (Device.IsFeatureEnabled("IsChannelATemporarlyLicensed") || Device.IsFeatureEnabled("IsChannelAPermanentlyLicensed"))
                {
                    // The Modbus variant of channel A is hidden first, so the two channel A rows
                    // are never shown together when channel A itself is licensed.
                    HideControl("ChannelAModbusFeature");                           //To avoid showing modbus when channel A is available
                    HideControl("ChannelAModbusFeatureExpireDays");
                    ShowControl("ChannelAFeature");
                    ShowControl("ChannelAFeatureExpireDays");
                    if (Device.IsFeatureEnabled("IsChannelAPermanentlyLicensed"))
                    {
                        SetNeverLabel("ChannelAFeatureExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsChannelATemporarlyLicensed"))
                    {
                        SetLabel("ChannelAFeatureExpireDays");
                    }
                }
                else    //Handling Modbus only licensed for ModBus
                {
                    //When  Channel A is unavailable and Modbus is available show modbus.
                    if (Device.Identity.DeviceTypeCode == DeviceTypeCode.Gen5Modbus && (Device.IsFeatureEnabled("IsChannelCTemporarlyLicensed") || Device.IsFeatureEnabled("IsChannelCPermanentlyLicensed")))
                    {
                        // A Gen5Modbus device without its own channel A license shows the Modbus
                        // row instead. Its expiry follows the channel C license, permanent before
                        // temporary.
                        HideControl("ChannelAFeature");
                        HideControl("ChannelAFeatureExpireDays");
                        ShowControl("ChannelAModbusFeature");
                        ShowControl("ChannelAModbusFeatureExpireDays");
                        if (Device.IsFeatureEnabled("IsChannelCPermanentlyLicensed"))
                        {
                            SetNeverLabel("ChannelAModbusFeatureExpireDays");
                        }
                        else if (Device.IsFeatureEnabled("IsChannelCTemporarlyLicensed"))
                        {
                            SetLabel("ChannelAModbusFeatureExpireDays");
                        }
                    }
                    else if (Device.Identity.DeviceTypeCode == DeviceTypeCode.Gen5Profibus || Device.Identity.DeviceTypeCode == DeviceTypeCode.Gen5Hart)
                    {
                        // Profibus and Hart device types show channel A with SetNeverLabel even
                        // without a channel A license. The text then depends only on _expireDays:
                        // "Never" above 90, the count otherwise.
                        ShowControl("ChannelAFeature");
                        ShowControl("ChannelAFeatureExpireDays");
                        SetNeverLabel("ChannelAFeatureExpireDays");
                    }
                    else // if none of the channels are available hide all
                    {
                        // All four channel A controls are hidden, so no stale row is left from an
                        // earlier pass.
                        HideControl("ChannelAFeature");
                        HideControl("ChannelAFeatureExpireDays");
                        HideControl("ChannelAModbusFeature");
                        HideControl("ChannelAModbusFeatureExpireDays");
                    }
                }

                // Channel C is checked again below for its own row, so a licensed channel C on a
                // Gen5Modbus device shows both the Modbus row above and its own channel C row.
                if (Device.IsFeatureEnabled("IsChannelBTemporarlyLicensed") || Device.IsFeatureEnabled("IsChannelBPermanentlyLicensed"))
                {
                    ShowControl("ChannelBFeature");
                    ShowControl("ChannelBFeatureExpireDays");
                    if (Device.IsFeatureEnabled("IsChannelBPermanentlyLicensed"))
                    {
                        SetNeverLabel("ChannelBFeatureExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsChannelBTemporarlyLicensed"))
                    {
                        SetLabel("ChannelBFeatureExpireDays");
                    }
                }
                else
                {
                    HideControl("ChannelBFeature");
                    HideControl("ChannelBFeatureExpireDays");
                }
                if (Device.IsFeatureEnabled("IsChannelCTemporarlyLicensed") || Device.IsFeatureEnabled("IsChannelCPermanentlyLicensed"))
                {
                    ShowControl("ChannelCFeature");
                    ShowControl("ChannelCFeatureExpireDays");
                    if (Device.IsFeatureEnabled("IsChannelCPermanentlyLicensed"))
                    {
                        SetNeverLabel("ChannelCFeatureExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsChannelCTemporarlyLicensed"))
                    {
                        SetLabel("ChannelCFeatureExpireDays");
                    }
                }
                else
                {
                    HideControl("ChannelCFeature");
                    HideControl("ChannelCFeatureExpireDays");
                }
                if (Device.IsFeatureEnabled("IsChannelDTemporarlyLicensed") || Device.IsFeatureEnabled("IsChannelDPermanentlyLicensed"))
                {
                    ShowControl("ChannelDFeature");
                    ShowControl("ChannelDFeatureExpireDays");
                    if (Device.IsFeatureEnabled("IsChannelDPermanentlyLicensed"))
                    {
                        SetNeverLabel("ChannelDFeatureExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsChannelDTemporarlyLicensed"))
                    {
                        SetLabel("ChannelDFeatureExpireDays");
                    }
                }
                else
                {
                    HideControl("ChannelDFeature");
                    HideControl("ChannelDFeatureExpireDays");
                }
                if (Device.IsFeatureEnabled("IsChannelETemporarlyLicensed") || Device.IsFeatureEnabled("IsChannelEPermanentlyLicensed"))
                {
                    ShowControl("ChannelEFeature");
                    ShowControl("ChannelEFeatureExpireDays");
                    if (Device.IsFeatureEnabled("IsChannelEPermanentlyLicensed"))
                    {
                        SetNeverLabel("ChannelEFeatureExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsChannelETemporarlyLicensed"))
                    {
                        SetLabel("ChannelEFeatureExpireDays");
                    }
                }
                else
                {
                    HideControl("ChannelEFeature");
                    HideControl("ChannelEFeatureExpireDays");
                }
                // This feature and several below are also hidden when the Hart flag is set, even
                // if licensed; the else branch covers both cases.
                if ((Device.IsFeatureEnabled("IsNOCPermanentlyLicensed") || Device.IsFeatureEnabled("IsNOCTemporarlyLicensed")) && !Device.IsFeatureEnabled("IsHart"))
                {
                    ShowControl("NetOilComputerFeature");
                    ShowControl("NetOilComputerExpireDays");
                    if (Device.IsFeatureEnabled("IsNOCPermanentlyLicensed"))
                    {
                        SetNeverLabel("NetOilComputerExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsNOCTemporarlyLicensed"))
                    {
                        SetLabel("NetOilComputerExpireDays");
                    }
                }
                else
                {
                    HideControl("NetOilComputerFeature");
                    HideControl("NetOilComputerExpireDays");
                }

                // TBR licensing drives the controls named APMSingleLiquidlicense, and Hart hides
                // them as it does the Net Oil Computer row.
                if ((Device.IsFeatureEnabled("IsTBRPermanentlyLicensed") || Device.IsFeatureEnabled("IsTBRTemporarlyLicensed")) && !Device.IsFeatureEnabled("IsHart"))
                {
                    ShowControl("APMSingleLiquidlicenseFeature");
                    ShowControl("APMSingleLiquidlicenseExpireDays");
                    if (Device.IsFeatureEnabled("IsTBRPermanentlyLicensed"))
                    {
                        SetNeverLabel("APMSingleLiquidlicenseExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsTBRTemporarlyLicensed"))
                    {
                        SetLabel("APMSingleLiquidlicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("APMSingleLiquidlicenseFeature");
                    HideControl("APMSingleLiquidlicenseExpireDays");
                }
                if ((Device.IsFeatureEnabled("IsTMRPermanentlyLicensed") || Device.IsFeatureEnabled("IsTMRTemporarlyLicensed")) && !Device.IsFeatureEnabled("IsHart"))
                {
                    ShowControl("TMRFeature");
                    ShowControl("TMRExpireDays");
                    if (Device.IsFeatureEnabled("IsTMRPermanentlyLicensed"))
                    {
                        SetNeverLabel("TMRExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsTMRTemporarlyLicensed"))
                    {
                        SetLabel("TMRExpireDays");
                    }
                }
                else
                {
                    HideControl("TMRFeature");
                    HideControl("TMRExpireDays");
                }

                // API licensing drives the controls named APIReferral; no Hart exclusion applies
                // here.
                if (Device.IsFeatureEnabled("IsAPITemporarlyLicensed") || Device.IsFeatureEnabled("IsAPIPermanentlyLicensed"))
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if (Device.IsFeatureEnabled("IsAPIPermanentlyLicensed"))
                    {
                        SetNeverLabel("APIReferralExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsAPITemporarlyLicensed"))
                    {
                        SetLabel("APIReferralExpireDays");
                    }

                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }

                // CM licensing drives the CMCurveScreenExpireDays expiry control, whose name does
                // not follow the feature name.
                if (Device.IsFeatureEnabled("IsCMTemporarlyLicensed") || Device.IsFeatureEnabled("IsCMPermanentlyLicensed"))
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if (Device.IsFeatureEnabled("IsCMPermanentlyLicensed"))
                    {
                        SetNeverLabel("CMCurveScreenExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsCMTemporarlyLicensed"))
                    {
                        SetLabel("CMCurveScreenExpireDays");
                    }
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
                if (Device.IsFeatureEnabled("IsDiscreteBatchTemporarlyLicensed") || Device.IsFeatureEnabled("IsDiscreteBatchPermanentlyLicensed"))
                {
                    ShowControl("BatcherFeature");
                    ShowControl("BatcherExpireDays");
                    if (Device.IsFeatureEnabled("IsDiscreteBatchPermanentlyLicensed"))
                    {
                        SetNeverLabel("BatcherExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsDiscreteBatchTemporarlyLicensed"))
                    {
                        SetLabel("BatcherExpireDays");
                    }
                }
                else
                {
                    HideControl("BatcherFeature");
                    HideControl("BatcherExpireDays");
                }
                if (Device.IsFeatureEnabled("IsFastFillTemporarlyLicensed") || Device.IsFeatureEnabled("IsFastFillFeaturePermanentlyLicensed"))
                {
                    ShowControl("FastFillFeature");
                    ShowControl("FastFillExpireDays");
                    if (Device.IsFeatureEnabled("IsFastFillFeaturePermanentlyLicensed"))
                    {
                        SetNeverLabel("FastFillExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsFastFillTemporarlyLicensed"))
                    {
                        SetLabel("FastFillExpireDays");
                    }
                }
                else
                {
                    HideControl("FastFillFeature");
                    HideControl("FastFillExpireDays");
                }
                if (Device.IsFeatureEnabled("IsCustodyTransferTemporarlyLicensed") || Device.IsFeatureEnabled("IsCustodyTransferPermanentlyLicensed"))
                {
                    ShowControl("WeightsAndMeasuresFeature");
                    ShowControl("WeightsAndMeasuresExpireDays");
                    if (Device.IsFeatureEnabled("IsCustodyTransferPermanentlyLicensed"))
                    {
                        SetNeverLabel("WeightsAndMeasuresExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsCustodyTransferTemporarlyLicensed"))
                    {
                        SetLabel("WeightsAndMeasuresExpireDays");
                    }
                }
                else
                {
                    HideControl("WeightsAndMeasuresFeature");
                    HideControl("WeightsAndMeasuresExpireDays");
                }
                if (Device.IsFeatureEnabled("IsSILTemporarlyLicensed") || Device.IsFeatureEnabled("IsSILPermanentlyLicensed"))
                {
                    ShowControl("SILFeature");
                    ShowControl("SILExpireDays");
                    if (Device.IsFeatureEnabled("IsSILPermanentlyLicensed"))
                    {
                        SetNeverLabel("SILExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsSILTemporarlyLicensed"))
                    {
                        SetLabel("SILExpireDays");
                    }
                }
                else
                {
                    HideControl("SILFeature");
                    HideControl("SILExpireDays");
                }
                if (Device.IsFeatureEnabled("IsMeterVerificationTemporarlyLicensed") || Device.IsFeatureEnabled("IsMeterVerificationPermanentlyLicensed"))
                {
                    // ShowMeterVerificationControl is used in place of ShowControl so that the
                    // Professional label is set; a temporary or permanent license always selects
                    // that branch.
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    if (Device.IsFeatureEnabled("IsMeterVerificationPermanentlyLicensed"))
                    {
                        SetNeverLabel("MeterVerificationExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsMeterVerificationTemporarlyLicensed"))
                    {
                        SetLabel("MeterVerificationExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsBasicMeterVerification"))
                    {
                        SetNeverLabel("MeterVerificationExpireDays");
                    }
                }
                else
                {
                    // Without a license, basic verification with an enhanced core or an 8XX device
                    // still shows the row. The same condition makes ShowMeterVerificationControl
                    // pick the Basic label, and the expiry goes through SetNeverLabel.
                    if ((Device.IsFeatureEnabled("IsBasicMeterVerification")) && (Device.IsFeatureEnabled("IsEnhancedCoreConnected") || Device.IsFeatureEnabled("Is8XX")))
                    {
                        ShowMeterVerificationControl("MeterVerificationFeature");
                        ShowControl("MeterVerificationExpireDays");
                        SetNeverLabel("MeterVerificationExpireDays");
                    }
                    else
                    {
                        HideControl("MeterVerificationFeature");
                        HideControl("MeterVerificationExpireDays");
                    }
                }
                if (Device.IsFeatureEnabled("IsFuelEfficiencyTemporarlyLicensed") || Device.IsFeatureEnabled("IsFuelEfficiencyPermanentlyLicensed"))
                {
                    ShowControl("FuelEfficiencyFeature");
                    ShowControl("FuelEfficiencyExpireDays");
                    if (Device.IsFeatureEnabled("IsFuelEfficiencyPermanentlyLicensed"))
                    {
                        SetNeverLabel("FuelEfficiencyExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsFuelEfficiencyTemporarlyLicensed"))
                    {
                        SetLabel("FuelEfficiencyExpireDays");
                    }
                }
                else
                {
                    HideControl("FuelEfficiencyFeature");
                    HideControl("FuelEfficiencyExpireDays");
                }
                if (Device.IsFeatureEnabled("IsHistorianDownloadTemporarlyLicensed") || Device.IsFeatureEnabled("IsHistorianDownloadPermanentlyLicensed"))
                {
                    ShowControl("HistorianDownloadFeature");
                    ShowControl("HistorianDownloadExpireDays");
                    if (Device.IsFeatureEnabled("IsHistorianDownloadPermanentlyLicensed"))
                    {
                        SetNeverLabel("HistorianDownloadExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsHistorianDownloadTemporarlyLicensed"))
                    {
                        SetLabel("HistorianDownloadExpireDays");
                    }
                }
                else
                {
                    HideControl("HistorianDownloadFeature");
                    HideControl("HistorianDownloadExpireDays");
                }

                // Gas linearization is hidden for the Hart flag and also for the Gen5Profibus
                // device type, even when licensed.
                if ((Device.IsFeatureEnabled("IsGasLinearizationPermanentlyLicensed") || Device.IsFeatureEnabled("IsGasLinearizationTemporarlyLicensed")) && (!(Device.IsFeatureEnabled("IsHart") || Device.Identity.DeviceTypeCode == DeviceTypeCode.Gen5Profibus)))
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if (Device.IsFeatureEnabled("IsGasLinearizationPermanentlyLicensed"))
                    {
                        SetNeverLabel("GasLinearizationExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsGasLinearizationTemporarlyLicensed"))
                    {
                        SetLabel("GasLinearizationExpireDays");
                    }
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }

                // Multi-well NOC has its own license flags, separate from the single NOC row
                // above, and is also hidden under Hart.
                if ((Device.IsFeatureEnabled("IsNOCMultiWellPermanentlyLicensed") || Device.IsFeatureEnabled("IsNOCMultiWellTemporarlyLicensed")) && !Device.IsFeatureEnabled("IsHart"))
                {
                    ShowControl("NOCMultiWellFeature");
                    ShowControl("NOCMultiWellExpireDays");
                    if (Device.IsFeatureEnabled("IsNOCMultiWellPermanentlyLicensed"))
                    {
                        SetNeverLabel("NOCMultiWellExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsNOCMultiWellTemporarlyLicensed"))
                    {
                        SetLabel("NOCMultiWellExpireDays");
                    }
                }
                else
                {
                    HideControl("NOCMultiWellFeature");
                    HideControl("NOCMultiWellExpireDays");
                }

                if ((Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed") || Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed")) && !Device.IsFeatureEnabled("IsHart"))
                {
                    ShowControl("APMManualOnlyLicense");
                    ShowControl("APMManualOnlyLicenseExpireDays");
                    if (Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed"))
                    {
                        SetNeverLabel("APMManualOnlyLicenseExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed"))
                    {
                        SetLabel("APMManualOnlyLicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("APMManualOnlyLicense");
                    HideControl("APMManualOnlyLicenseExpireDays");
                }

                // Marine bunkering uses IsMarineBunker flags for the MarineBunkering controls.
                if (Device.IsFeatureEnabled("IsMarineBunkerPermanentlyLicensed") || Device.IsFeatureEnabled("IsMarineBunkerTemporarlyLicensed"))
                {
                    ShowControl("MarineBunkeringFeature");
                    ShowControl("MarineBunkeringLicenseExpireDays");
                    if (Device.IsFeatureEnabled("IsMarineBunkerPermanentlyLicensed"))
                    {
                        SetNeverLabel("MarineBunkeringLicenseExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsMarineBunkerTemporarlyLicensed"))
                    {
                        SetLabel("MarineBunkeringLicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("MarineBunkeringFeature");
                    HideControl("MarineBunkeringLicenseExpireDays");
                }
                if (Device.IsFeatureEnabled("IsWetGasMeasurementPermanentlyLicensed") || Device.IsFeatureEnabled("IsWetGasMeasurementTemporarlyLicensed"))
                {
                    ShowControl("WetGasMeasurementFeature");
                    ShowControl("WetGasMeasurementLicenseExpireDays");
                    if (Device.IsFeatureEnabled("IsWetGasMeasurementPermanentlyLicensed"))
                    {
                        SetNeverLabel("WetGasMeasurementLicenseExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsWetGasMeasurementTemporarlyLicensed"))
                    {
                        SetLabel("WetGasMeasurementLicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("WetGasMeasurementFeature");
                    HideControl("WetGasMeasurementLicenseExpireDays");
                }
                // Flow-only outputs are handled only inside the outer gate, so a device whose only
                // license is this one gets the whole group hidden.
                if (Device.IsFeatureEnabled("IsFlowOnlyOutputsPermanentlyLicensed") || Device.IsFeatureEnabled("IsFlowOnlyOutputsTemporarlyLicensed"))
                {
                    ShowControl("FlowOnlyOutputsFeature");
                    ShowControl("FlowOutputOnlyModeExpireDays");
                    if (Device.IsFeatureEnabled("IsFlowOnlyOutputsPermanentlyLicensed"))
                    {
                        SetNeverLabel("FlowOutputOnlyModeExpireDays");
                    }
                    else if (Device.IsFeatureEnabled("IsFlowOnlyOutputsTemporarlyLicensed"))
                    {
                        SetLabel("FlowOutputOnlyModeExpireDays");
                    }
                }
                else
                {
                    HideControl("FlowOnlyOutputsFeature");
                    HideControl("FlowOutputOnlyModeExpireDays");
                }
            }
            else
            {
                // Only the group is hidden here; the individual controls keep the visibility they
                // had from the last pass.
                _DeviceWidget.HideGroup("LicensedFeatures");
            }


        }
        private void ShowOrHideNE53HardwareItem()
        {
            // Only Gen5NE53 devices are affected; for any other type the NE53Hardware item is left
            // as it was.
            if (Device.Identity.DeviceTypeCode == DeviceTypeCode.Gen5NE53)
            {
                // Online, the item needs revision 274 or higher and the Modbus flag. In simulation
                // or offline, revision 30 or higher is enough. Example: revision 280 offline
                // without Modbus shows it, and revision 100 online with Modbus hides it.
                if ((Device.Identity.SoftwareRevision >= 274 && Device.IsFeatureEnabled("IsModbus")) || (Device.Identity.SoftwareRevision >= 30 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))
                {
                    _DeviceWidget.ShowItem("NE53Hardware");
                }
                else
                {
                    _DeviceWidget.HideItem("NE53Hardware");
                }
                // The return ends the NE53 case and has no effect on other device types.
                return;
            }
        }
        /// <summary>
        /// Method to show or hide MyApp URL
        /// </summary>
        private void ShowOrHideMyAssetURL()
        {
            //parse this as an integer.
            int myAppURLValue;
            // The AutomationLink value is hidden when it parses as an integer, for example "12".
            // Text that is not a whole number, or a null read, leaves int.TryParse false and shows
            // the item.
            if (int.TryParse(Device.ReadValue<string>("AutomationLink"), out myAppURLValue))
            {
                // The item is hidden by its name, the same name used for the device read above.
                _DeviceWidget.HideItem("AutomationLink");
            }
            else 
            {
               _DeviceWidget.ShowItem("AutomationLink");
            }
        }

    }
}
