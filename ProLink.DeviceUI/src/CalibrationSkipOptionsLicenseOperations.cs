/*
 * Defines screen operations run through the WriteHotItemsOperation pipeline. Two set or clear the
 * device's IsZeroCalSkipped flag, and two expand or collapse the SaveServiceFiles options while
 * swapping which of two buttons is visible. The license operation writes a pending temporary
 * license key on its own before the other hot items. After a successful batch it pauses, reads
 * both feature bitmasks and day counts back into fields, and shows or hides a name row and an
 * expiry row per feature. The label helpers format from those fields, so the reads must come
 * before any label update.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Threading;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Execute only sets the device's IsZeroCalSkipped flag to true and returns true; no hot items
    /// are written and base.Execute is not called.
    /// </summary>
    public class CalibrationSkipOperation : WriteHotItemsOperation, ProLink.Core.IOperation, IDisposable
    {
        public CalibrationSkipOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            this._DeviceWidget.Device.IsZeroCalSkipped = true;
            return true;
        }
    }
    /// <summary>
    /// Counterpart to CalibrationSkipOperation: Execute sets IsZeroCalSkipped back to false, so an
    /// earlier skip choice does not stay in effect, and always returns true without writing hot
    /// items.
    /// </summary>
    public class CalibrationNextOperation : WriteHotItemsOperation, ProLink.Core.IOperation, IDisposable
    {
        public CalibrationNextOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            this._DeviceWidget.Device.IsZeroCalSkipped = false;
            return true;
        }
    }
    /// <summary>
    /// Expands the SaveServiceFiles control's extra options, then swaps the visible button so the
    /// remaining button offers the reverse action.
    /// </summary>
    public class ShowAdditionalOptionsEvent : WriteHotItemsOperation, ProLink.Core.IOperation, IDisposable
    {
        public ShowAdditionalOptionsEvent(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // The panel is expanded before either button is looked up, so a false result caused by
            // a missing button still leaves the options expanded.
            ServiceFilesControl serviceFilesControl = _DeviceWidget.GetControl("SaveServiceFiles") as ServiceFilesControl;
            serviceFilesControl.ShowAdditionalOptions();


            // After expanding, the button named HideAdditionalOptions becomes the visible one and
            // ShowAdditionalOptions is hidden.
            ProLinkButton allOptionButtonControl = _DeviceWidget.GetControl("HideAdditionalOptions") as ProLinkButton;
            ProLinkButton lessOptionButtonControl = _DeviceWidget.GetControl("ShowAdditionalOptions") as ProLinkButton;

            // Both lookups must resolve to ProLinkButton; if either name is missing or is another
            // control type, button visibility is left as it was and false is returned.
            if (lessOptionButtonControl != null && allOptionButtonControl != null)
            {
                _DeviceWidget.HideControl(lessOptionButtonControl);
                _DeviceWidget.ShowControl(allOptionButtonControl);

                return true;
            }
            else
            {
                return false;
            }


        }
    }
    /// <summary>
    /// Mirror of ShowAdditionalOptionsEvent: collapses the extra options on SaveServiceFiles, then
    /// shows ShowAdditionalOptions and hides HideAdditionalOptions.
    /// </summary>
    public class HideAdditionalOptionsEvent : WriteHotItemsOperation, ProLink.Core.IOperation, IDisposable
    {
        public HideAdditionalOptionsEvent(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ServiceFilesControl serviceFilesControl = _DeviceWidget.GetControl("SaveServiceFiles") as ServiceFilesControl;
            // As in the show case, the collapse happens before the button lookups and is not
            // undone when a button is missing.
            serviceFilesControl.HideAdditionalOptions();



            ProLinkButton allOptionButtonControl = _DeviceWidget.GetControl("HideAdditionalOptions") as ProLinkButton;
            ProLinkButton lessOptionButtonControl = _DeviceWidget.GetControl("ShowAdditionalOptions") as ProLinkButton;

            if (lessOptionButtonControl != null && allOptionButtonControl != null)
            {
                // The swap runs only after both buttons resolve, so this method never hides one
                // button without showing the other.
                _DeviceWidget.HideControl(allOptionButtonControl);
                _DeviceWidget.ShowControl(lessOptionButtonControl);

                return true;
            }
            else
            {
                return false;
            }

        }
    }

    /// <summary>
    /// This class writes the license to the device and then refreshes the licensed features shown on the screen.
    /// </summary>
    public class LicenseGenerationWriteHotItemsOperation : WriteHotItemsOperation, ProLink.Core.IOperation, IDisposable
    {

        #region Fields        
        
        /// <summary>
        /// Values read back from the device by HideShowLicensedDays and kept in fields so SetLabel
        /// and SetNeverLabel can format them without reading again.
        /// </summary>
        uint _PermanentLicenseCode;
        uint _TemporaryLicenseCode;
        /// <summary>
        /// _expireDays holds PermanentLicenseDays for SetNeverLabel; _tempexpireDays holds
        /// ExpirationTimeStamp, narrowed to ushort, for SetLabel.
        /// </summary>
        uint _expireDays;
        ushort _tempexpireDays;

        /// <summary>
        /// Each feature code is a single bit in the feature key masks; a feature counts as licensed
        /// when its bit is set in either the temporary or the permanent mask.
        /// </summary>
        private const uint WMFeatureKeyCode = 0x1;
        private const uint GasLinearizationFeatureKeyCode = 0x2;
        private const uint APIReferFeatureKeyCode = 0x8;
        private const uint CMCurveFeatureKeyCode = 0x10;
        private const uint BatcherFeatureKeyCode = 0x20;
        private const uint SILFeatureKeyCode = 0x40;
        private const uint HistorianDownloadFeatureKeyCode = 0x200;
        private const uint MVFeatureKeyCode = 0x800;
        private const uint WGMFeatureKeyCode = 0x2000;
        private const uint FTZFeatureKeyCode = 0x4000;
        private const uint FuelEfficiencyFeatureKeyCode = 0x8000;
        private const uint ChannelAFeatureKeyCode = 0x10000;
        private const uint ChannelBFeatureKeyCode = 0x20000;
        private const uint ChannelCFeatureKeyCode = 0x40000;
        private const uint ChannelDFeatureKeyCode = 0x80000;
        private const uint ChannelEFeatureKeyCode = 0x100000;
        /// <summary>
        /// Consulted only on devices whose type code equals ModbusDeviceTypeCode; it is the same
        /// bit as ChannelCFeatureKeyCode, so on such devices a set 0x40000 bit drives both the
        /// Channel A Modbus rows and the Channel C rows.
        /// </summary>
        private const uint ChannelAFeatureKeyCodeForModbus = 0x40000;
        /// <summary>
        /// Bits 0x100 and 0x400 have no rows of their own below but still count toward the group
        /// test in HideShowLicensedDays.
        /// </summary>
        private const uint UnlistedFeatureKeyCodes = 0x100 | 0x400;

        /// <summary>
        /// Union tested before any row is touched. If neither mask has any of these bits, the whole
        /// LicensedFeatures group is hidden instead. Example: temporary 0x0 and permanent 0x400
        /// pass the test, since 0x400 is in the union, yet no individual row is shown.
        /// </summary>
        private const uint LicensedFeatureKeyCodes =
            ChannelAFeatureKeyCode | ChannelBFeatureKeyCode | ChannelCFeatureKeyCode | ChannelDFeatureKeyCode |
            ChannelEFeatureKeyCode | APIReferFeatureKeyCode | CMCurveFeatureKeyCode | BatcherFeatureKeyCode |
            HistorianDownloadFeatureKeyCode | MVFeatureKeyCode | UnlistedFeatureKeyCodes |
            FuelEfficiencyFeatureKeyCode | WMFeatureKeyCode | SILFeatureKeyCode | GasLinearizationFeatureKeyCode |
            WGMFeatureKeyCode;

        /// <summary>
        /// Compared with the device identity's DeviceTypeCode to decide whether the Modbus variant
        /// of the Channel A rows is considered.
        /// </summary>
        private const byte ModbusDeviceTypeCode = 79;
        #endregion

        public LicenseGenerationWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }
        


        /// <summary>
        /// The temporary key is written first, on its own, and the remaining hot items follow in
        /// one batch. Only the batch result decides the return value. On success the feature rows
        /// are refreshed; on failure an error box is shown.
        /// </summary>
        public override bool Execute()
        {
            string error = string.Empty;
            bool isTemporaryLicenseTried = false;
            StatusCode statusCode = StatusCode.Good;

            // May be null, in which case the temporary-key step is skipped and everything goes
            // through the batch write.
            DataItem item = _DeviceWidget.GetItem("TemporaryLicenseKeyString");
            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            ItemValueCollection hotItemsbyScreen = _DeviceWidget.GetHotItemsBySource("Screen");
            // Nothing is written and true is returned only when both collections are empty;
            // screen-sourced items alone are enough to continue.
            if((hotItems.Count == 0 )&& (hotItemsbyScreen.Count == 0))
            {
                return true;
            }
            // When the DeathByStupidity check fails, nothing is written and false is returned.
            if (!DeathByStupidity())
            {
                return false;
            }

            // The key is written separately only when it is among the pending hot items. Before
            // that, a nonzero FeatureKeyCodeLicense marks that a temporary license is already
            // present.
            if(item !=null && hotItems.Contains(item.Name))
            {
                //Check if there is any temporary license is installed on the device.
                if(_DeviceWidget.Device.ReadValue<uint>("FeatureKeyCodeLicense")>0)
                {
                    isTemporaryLicenseTried = true; // temporary license write has been tried.
                }
                // statusCode keeps this write's result; it stays Good when the key was never
                // written, which rules out the temporary-license message below.
                statusCode = _DeviceWidget.WriteItem(item);
                if(StatusCode.IsGood(statusCode.Code))
                {
                    // Removed only on success, so the batch does not send it again; a failed key
                    // write stays in hotItems and is sent once more with the batch.
                    hotItems.Remove(item.Name);
                }
            }

            if (StatusCode.IsGood(_DeviceWidget.WriteItemsAndClear(hotItems)))
            {
                // The refresh runs only after a successful batch and blocks for five seconds
                // inside HideShowLicensedDays before true is returned.
                HideShowLicensedDays();
                return true;
            }
            else
            {
                // The write-protection message key is resolved through the resource provider; an
                // empty or whitespace result is what allows the temporary-license text to be
                // chosen.
                error = _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage());
                // The temporary-license text needs three things: a temporary license was present
                // before the write, the key write itself was not Good, and there is no
                // write-protection text. Any other failure shows the write-protection text
                // instead. Both messages end with the current local time.
                if (isTemporaryLicenseTried && !StatusCode.IsGood(statusCode) && string.IsNullOrWhiteSpace(error))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                           _DeviceWidget.ResourceProvider.GetString("TempLicenseRejectMsg") + " \n " +
                                           DateTime.Now.ToString(),
                                            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                            MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                }
                else
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n" + error + " \n " +
                                           DateTime.Now.ToString(),
                                            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                            MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                }
                return false;
            }
            
        }

        /// <summary>
        /// Sleeps five seconds on the calling thread, then reads day counts and both masks into
        /// fields. For each feature it shows the name and expiry rows when either mask has the bit.
        /// The label comes from SetNeverLabel when the permanent mask has the bit, else from
        /// SetLabel. Example: temporary 0x20 with permanent 0x0 shows the batcher rows labelled
        /// with the ExpirationTimeStamp count. Permanent 0x20 with PermanentLicenseDays 65535 shows
        /// Never.
        /// </summary>
        private void HideShowLicensedDays()
        {
           Thread.Sleep((int)TimeSpan.FromMilliseconds(5000).TotalMilliseconds);
            // These reads must finish before any SetLabel or SetNeverLabel call, because both
            // format their text from these fields.
            _expireDays = (uint)Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = (ushort)Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = (uint)Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = (uint)Device.ReadValue<uint>("FeatureKeyCodeLicense");

            // When no licensed bit is set in either mask, only the group is hidden; the individual
            // rows keep whatever visibility they had before.
            if (((_TemporaryLicenseCode | _PermanentLicenseCode) & LicensedFeatureKeyCodes) != 0)
            {

                // When the standard Channel A bit 0x10000 is set in either mask, the standard rows
                // win and the Modbus rows are hidden, whatever the device type.
                if ((_TemporaryLicenseCode & ChannelAFeatureKeyCode) != 0 || (_PermanentLicenseCode & ChannelAFeatureKeyCode) != 0)
                {
                    HideControl("ChannelAModbusFeature");
                    HideControl("ChannelAModbusFeatureExpireDays");
                    ShowControl("ChannelAFeature");
                    ShowControl("ChannelAFeatureExpireDays");
                    if ((_PermanentLicenseCode & ChannelAFeatureKeyCode) != 0)
                        SetNeverLabel("ChannelAFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & ChannelAFeatureKeyCode) != 0)
                        SetLabel("ChannelAFeatureExpireDays");
                }
                else
                {
                    // Only when the standard Channel A bit is absent does the device type decide
                    // whether the Modbus bit is consulted at all.
                    if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == ModbusDeviceTypeCode)
                    {
                        if ((_TemporaryLicenseCode & ChannelAFeatureKeyCodeForModbus) != 0 || (_PermanentLicenseCode & ChannelAFeatureKeyCodeForModbus) != 0)
                        {
                            HideControl("ChannelAFeature");
                            HideControl("ChannelAFeatureExpireDays");
                            ShowControl("ChannelAModbusFeature");
                            ShowControl("ChannelAModbusFeatureExpireDays");
                            if ((_PermanentLicenseCode & ChannelAFeatureKeyCodeForModbus) != 0)
                                SetNeverLabel("ChannelAModbusFeatureExpireDays");
                            else if ((_TemporaryLicenseCode & ChannelAFeatureKeyCodeForModbus) != 0)
                                SetLabel("ChannelAModbusFeatureExpireDays");
                        }
                        else
                        {
                            // Neither Channel A bit is set on a Modbus device, so only the
                            // standard rows are hidden here.
                            HideControl("ChannelAFeature");
                            HideControl("ChannelAFeatureExpireDays");
                        }

                    }
                    else
                    {
                        HideControl("ChannelAFeature");
                        HideControl("ChannelAFeatureExpireDays");
                    }
                }

                // Channels B to E and the features below follow one pattern: both rows are shown
                // when either mask has the bit, labelled from the permanent count before the
                // temporary count; otherwise both rows are hidden.
                if ((_TemporaryLicenseCode & ChannelBFeatureKeyCode) != 0 || (_PermanentLicenseCode & ChannelBFeatureKeyCode) != 0)
                {
                    ShowControl("ChannelBFeature");
                    ShowControl("ChannelBFeatureExpireDays");
                    if ((_PermanentLicenseCode & ChannelBFeatureKeyCode) != 0)
                        SetNeverLabel("ChannelBFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & ChannelBFeatureKeyCode) != 0)
                        SetLabel("ChannelBFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelBFeature");
                    HideControl("ChannelBFeatureExpireDays");
                }

                if ((_TemporaryLicenseCode & ChannelCFeatureKeyCode) != 0 || (_PermanentLicenseCode & ChannelCFeatureKeyCode) != 0)
                {
                    ShowControl("ChannelCFeature");
                    ShowControl("ChannelCFeatureExpireDays");
                    if ((_PermanentLicenseCode & ChannelCFeatureKeyCode) != 0)
                        SetNeverLabel("ChannelCFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & ChannelCFeatureKeyCode) != 0)
                        SetLabel("ChannelCFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelCFeature");
                    HideControl("ChannelCFeatureExpireDays");
                }

                if ((_TemporaryLicenseCode & ChannelDFeatureKeyCode) != 0 || (_PermanentLicenseCode & ChannelDFeatureKeyCode) != 0)
                {
                    ShowControl("ChannelDFeature");
                    ShowControl("ChannelDFeatureExpireDays");
                    if ((_PermanentLicenseCode & ChannelDFeatureKeyCode) != 0)
                        SetNeverLabel("ChannelDFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & ChannelDFeatureKeyCode) != 0)
                        SetLabel("ChannelDFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelDFeature");
                    HideControl("ChannelDFeatureExpireDays");
                }

                if ((_TemporaryLicenseCode & ChannelEFeatureKeyCode) != 0 || (_PermanentLicenseCode & ChannelEFeatureKeyCode) != 0)
                {
                    ShowControl("ChannelEFeature");
                    ShowControl("ChannelEFeatureExpireDays");
                    if ((_PermanentLicenseCode & ChannelEFeatureKeyCode) != 0)
                        SetNeverLabel("ChannelEFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & ChannelEFeatureKeyCode) != 0)
                        SetLabel("ChannelEFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelEFeature");
                    HideControl("ChannelEFeatureExpireDays");
                }

                if ((_TemporaryLicenseCode & APIReferFeatureKeyCode) != 0 || (_PermanentLicenseCode & APIReferFeatureKeyCode) != 0)
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if ((_PermanentLicenseCode & APIReferFeatureKeyCode) != 0)
                        SetNeverLabel("APIReferralExpireDays");
                    else if ((_TemporaryLicenseCode & APIReferFeatureKeyCode) != 0)
                        SetLabel("APIReferralExpireDays");                    
                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }

                if ((_TemporaryLicenseCode & CMCurveFeatureKeyCode) != 0 || (_PermanentLicenseCode & CMCurveFeatureKeyCode) != 0)
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & CMCurveFeatureKeyCode) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & CMCurveFeatureKeyCode) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }

                if ((_TemporaryLicenseCode & BatcherFeatureKeyCode) != 0 || (_PermanentLicenseCode & BatcherFeatureKeyCode) != 0)
                {
                    ShowControl("BatcherFeature");
                    ShowControl("BatcherExpireDays");
                    if ((_PermanentLicenseCode & BatcherFeatureKeyCode) != 0)
                        SetNeverLabel("BatcherExpireDays");
                    else if ((_TemporaryLicenseCode & BatcherFeatureKeyCode) != 0)
                        SetLabel("BatcherExpireDays");
                }
                else
                {
                    HideControl("BatcherFeature");
                    HideControl("BatcherExpireDays");
                }

                if ((_TemporaryLicenseCode & WMFeatureKeyCode) != 0 || (_PermanentLicenseCode & WMFeatureKeyCode) != 0)
                {
                    ShowControl("WeightsAndMeasuresFeature");
                    ShowControl("WeightsAndMeasuresExpireDays");
                    if ((_PermanentLicenseCode & WMFeatureKeyCode) != 0)
                        SetNeverLabel("WeightsAndMeasuresExpireDays");
                    else if ((_TemporaryLicenseCode & WMFeatureKeyCode) != 0)
                        SetLabel("WeightsAndMeasuresExpireDays");
                }
                else
                {
                    HideControl("WeightsAndMeasuresFeature");
                    HideControl("WeightsAndMeasuresExpireDays");
                }

                if ((_TemporaryLicenseCode & SILFeatureKeyCode) != 0 || (_PermanentLicenseCode & SILFeatureKeyCode) != 0)
                {
                    ShowControl("SILFeature");
                    ShowControl("SILExpireDays");
                    if ((_PermanentLicenseCode & SILFeatureKeyCode) != 0)
                        SetNeverLabel("SILExpireDays");
                    else if ((_TemporaryLicenseCode & SILFeatureKeyCode) != 0)
                        SetLabel("SILExpireDays");
                }
                else
                {
                    HideControl("SILFeature");
                    HideControl("SILExpireDays");
                }
                
                if ((_TemporaryLicenseCode & MVFeatureKeyCode) != 0 || (_PermanentLicenseCode & MVFeatureKeyCode) != 0)
                {
                    ShowControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    if ((_PermanentLicenseCode & MVFeatureKeyCode) != 0)
                        SetNeverLabel("MeterVerificationExpireDays");
                    else if ((_TemporaryLicenseCode & MVFeatureKeyCode) != 0)
                        SetLabel("MeterVerificationExpireDays");
                }
                else
                {
                    HideControl("MeterVerificationFeature");
                    HideControl("MeterVerificationExpireDays");
                }

                if ((_TemporaryLicenseCode & FuelEfficiencyFeatureKeyCode) != 0 || (_PermanentLicenseCode & FuelEfficiencyFeatureKeyCode) != 0)
                {
                    ShowControl("FuelEfficiencyFeature");
                    ShowControl("FuelEfficiencyExpireDays");
                    if ((_PermanentLicenseCode & FuelEfficiencyFeatureKeyCode) != 0)
                        SetNeverLabel("FuelEfficiencyExpireDays");
                    else if ((_TemporaryLicenseCode & FuelEfficiencyFeatureKeyCode) != 0)
                        SetLabel("FuelEfficiencyExpireDays");
                }
                else
                {
                    HideControl("FuelEfficiencyFeature");
                    HideControl("FuelEfficiencyExpireDays");
                }

                if ((_TemporaryLicenseCode & HistorianDownloadFeatureKeyCode) != 0 || (_PermanentLicenseCode & HistorianDownloadFeatureKeyCode) != 0)
                {
                    ShowControl("HistorianDownloadFeature");
                    ShowControl("HistorianDownloadExpireDays");
                    if ((_PermanentLicenseCode & HistorianDownloadFeatureKeyCode) != 0)
                        SetNeverLabel("HistorianDownloadExpireDays");
                    else if ((_TemporaryLicenseCode & HistorianDownloadFeatureKeyCode) != 0)
                        SetLabel("HistorianDownloadExpireDays");
                }
                else
                {
                    HideControl("HistorianDownloadFeature");
                    HideControl("HistorianDownloadExpireDays");
                }

                if ((_TemporaryLicenseCode & GasLinearizationFeatureKeyCode) != 0 || (_PermanentLicenseCode & GasLinearizationFeatureKeyCode) != 0)
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if ((_PermanentLicenseCode & GasLinearizationFeatureKeyCode) != 0)
                        SetNeverLabel("GasLinearizationExpireDays");
                    else if ((_TemporaryLicenseCode & GasLinearizationFeatureKeyCode) != 0)
                        SetLabel("GasLinearizationExpireDays");
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }

                // FTZFeatureKeyCode drives the marine bunkering rows.
                if ((_TemporaryLicenseCode & FTZFeatureKeyCode) != 0 || (_PermanentLicenseCode & FTZFeatureKeyCode) != 0)
                {
                    ShowControl("MarineBunkeringFeature");
                    ShowControl("MarineBunkeringLicenseExpireDays");
                    if ((_PermanentLicenseCode & FTZFeatureKeyCode) != 0)
                        SetNeverLabel("MarineBunkeringLicenseExpireDays");
                    else if ((_TemporaryLicenseCode & FTZFeatureKeyCode) != 0)
                        SetLabel("MarineBunkeringLicenseExpireDays");
                }
                else
                {
                    HideControl("MarineBunkeringFeature");
                    HideControl("MarineBunkeringLicenseExpireDays");
                }

                if ((_TemporaryLicenseCode & WGMFeatureKeyCode) != 0 || (_PermanentLicenseCode & WGMFeatureKeyCode) != 0)
                {
                    ShowControl("WetGasMeasurementFeature");
                    ShowControl("WetGasMeasurementLicenseExpireDays");
                    if ((_PermanentLicenseCode & WGMFeatureKeyCode) != 0)
                        SetNeverLabel("WetGasMeasurementLicenseExpireDays");
                    else if ((_TemporaryLicenseCode & WGMFeatureKeyCode) != 0)
                        SetLabel("WetGasMeasurementLicenseExpireDays");
                }
                else
                {
                    HideControl("WetGasMeasurementFeature");
                    HideControl("WetGasMeasurementLicenseExpireDays");
                }

            }
            else
                _DeviceWidget.HideGroup("LicensedFeatures");
        }

        /// <summary>
        /// Acts only on ProLinkStaticTextBlock controls; a missing name or a control of another
        /// type is ignored without error.
        /// </summary>
        private void HideControl(string controlName)
        {
            var item = _DeviceWidget.GetControl(controlName);
            if (item != null)
            {
                var ctl = item as ProLinkStaticTextBlock;
                if (ctl != null) _DeviceWidget.HideControl(ctl);
            }
        }

        /// <summary>
        /// Same lookup rules as HideControl: only a ProLinkStaticTextBlock is shown, anything else
        /// is silently skipped.
        /// </summary>
        private void ShowControl(string controlName)
        {
            var item = _DeviceWidget.GetControl(controlName);
            if (item != null)
            {
                var ctl = item as ProLinkStaticTextBlock;
                if (ctl != null) _DeviceWidget.ShowControl(ctl);
            }
        }

        /// <summary>
        /// Formats the ExpireDays resource with _tempexpireDays as its first argument. Example: a
        /// value of 14 gives that resource text with 14 in place of its format item. The text is
        /// built whenever the name resolves, but it is applied only to a text block.
        /// </summary>
        private void SetLabel(string controlName)
        {
            string labelText = null;
            var item = _DeviceWidget.GetControl(controlName);
            if (item != null)
            {
                var ctl = item as ProLinkStaticTextBlock;
                labelText = String.Format(Device.ResourceProvider.GetString("ExpireDays"), _tempexpireDays.ToString());
                if (ctl != null) ctl.SetLabelText(labelText);
            }
        }

        /// <summary>
        /// Uses the permanent day count: any value other than 65535 is formatted into the
        /// ExpireDays resource like SetLabel, while exactly 65535 shows the Never resource string
        /// instead.
        /// </summary>
        private void SetNeverLabel(string controlName)
        {
            var item = _DeviceWidget.GetControl(controlName);
            if (_expireDays != 65535)
            {
                string labelText = null;
                if (item != null)
                {
                    var ctl = item as ProLinkStaticTextBlock;
                    labelText = String.Format(Device.ResourceProvider.GetString("ExpireDays"), _expireDays.ToString());
                    if (ctl != null) ctl.SetLabelText(labelText);
                }
            }
            else
            {
                if (item != null)
                {
                    var ctl = item as ProLinkStaticTextBlock;
                    if (ctl != null)
                        ctl.SetLabelText(Device.ResourceProvider.GetString("Never"));
                }
            }
        }

    }
}
