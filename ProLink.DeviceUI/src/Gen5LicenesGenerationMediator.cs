/*
 * Shows or hides the licensed-feature rows of a device widget and fills in each row's expiry text,
 * using two key-code bit masks and two day counts read from the connected transmitter. Three
 * lifecycle hooks each route on the device type code to one layout method, and each layout
 * re-reads all four values before it tests bits row by row. A row whose permanent bit is set gets
 * its text from SetNeverLabel, and a row with only a temporary bit gets it from SetLabel. Both
 * helpers read the day-count fields the layout has just refreshed, so those reads must stay first.
 * Controls are looked up by name, and the row helpers skip any name that does not resolve to a
 * static text block.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This mediator decides, for each supported transmitter type, which licensed-feature rows are
    /// visible and what each row's expiry label says. A feature counts as licensed if its bit is
    /// set in either the temporary or the permanent key code. When both bits are set, the permanent
    /// label wins.
    /// </summary>
    public class Gen5LicenesGenerationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// This holds the day count of the permanent licence. Values above 90 are shown as "Never".
        /// </summary>
        uint _expireDays;
        /// <summary>
        /// This holds the day count of the temporary licence. One value is shared by every
        /// temporarily licensed row.
        /// </summary>
        ushort _tempexpireDays;
        /// <summary>
        /// These are bit masks tested against LicensedFeatureId values, and a nonzero AND means the
        /// feature is licensed. Every Show method re-reads them before it uses them.
        /// </summary>
        uint _PermanentLicenseCode, _TemporaryLicenseCode;

        /// <summary>
        /// All three arguments go straight to WidgetMediatorBase and nothing licence-related
        /// happens here. The day-count and key-code fields therefore keep their default of zero
        /// until one of the hooks below calls a layout method.
        /// </summary>
        public Gen5LicenesGenerationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// This runs the base setup, draws the rows once, and then, for two device types, chooses
        /// which key-entry fields are visible. The two calls touch separate controls. The layout
        /// methods change only feature rows and the group, while DisplayLicenseKeyBasedOnFirmware
        /// changes only the four key-string controls, so their order relative to each other does
        /// not affect either result.
        /// </summary>
        public override void InitializeSubscription()
        {
            // Keeping the base call first means the layout method below runs after the base class
            // has finished its own subscription handling.
            base.InitializeSubscription();
            // The device type picks exactly one feature layout. Any type not listed here,
            // including FieldMountTransmitter, falls through to the 5700E layout.
            if (Device.Identity.DeviceTypeCode == FieldbusMid.Gen5)
                ShowLicensedFeaturesGen5();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e5700FF || Device.Identity.DeviceTypeCode == FieldbusMid.e5700FFGen1)
                ShowLicensedFeatures5700FF();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e5700IS)
                ShowLicensedFeatures5700IS();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t4200SingleIO)
                ShowLicensedFeatures4200();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t4700SingleIO)
                ShowLicensedFeatures4700();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t1600C)
                ShowLicensedFeatures1600C();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e4700IS)
                ShowLicensedFeatures4700IS();
            else
                ShowLicensedFeatures5700E();
            // The firmware-based key-field choice is made only once, at subscription time, and
            // only for these two device types. A later change to the revision is not reflected
            // until the widget subscribes again.
            if (Device.Identity.DeviceTypeCode == FieldbusMid.FieldMountTransmitter || Device.Identity.DeviceTypeCode == FieldbusMid.e5700IS)
                DisplayLicenseKeyBasedOnFirmware();
        }

        /// <summary>
        /// After each read, the day counts are refreshed and the layout for the current device type
        /// is redrawn. The shown layout methods read these values again themselves.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The ordering matches the other hooks: the base handler deals with the read results
            // before any row is redrawn from device values.
            base.AfterReadItems(source, eventArgs);
            // PermanentLicenseDays is read as a uint and ExpirationTimeStamp as a ushort, matching
            // the two field types. The ushort read limits the temporary count to 0 through 65535,
            // while the permanent count can take any 32-bit unsigned value. The layout method
            // called below reads both items again into the same fields before SetLabel or
            // SetNeverLabel uses them.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            // This chain appears verbatim in InitializeSubscription, AfterReadItems and
            // AfterSubscribe. A new device type has to be added to all three. Otherwise a chain
            // that lacks it sends that type to the 5700E layout, and the same device could get the
            // Gen5 rows after subscribing but the 5700E rows after every read.
            if (Device.Identity.DeviceTypeCode == FieldbusMid.Gen5)
                ShowLicensedFeaturesGen5();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e5700FF || Device.Identity.DeviceTypeCode == FieldbusMid.e5700FFGen1)
                ShowLicensedFeatures5700FF();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e5700IS)
                ShowLicensedFeatures5700IS();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t4200SingleIO)
                ShowLicensedFeatures4200();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t4700SingleIO)
                ShowLicensedFeatures4700();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t1600C)
                ShowLicensedFeatures1600C();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e4700IS)
                ShowLicensedFeatures4700IS();
            else
                ShowLicensedFeatures5700E();
        }

        /// <summary>
        /// This handler reacts to single value changes rather than bulk reads. It refreshes the
        /// stored day counts when a licence-key item changes, and it redraws rows only for the
        /// field-mount transmitter. It does not run the type dispatch that the other three hooks
        /// use, so for every other type a key edit changes no rows until the next read or
        /// subscription.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler sees every change first, whichever item it is, before the
            // licence-specific checks below run.
            base.DeviceValueChanged(sender, eventArgs);
            // The stored day counts are refreshed only when one of the four licence-key string
            // items changes, because entering a key is what alters the licence state. These names
            // have to match the device item names exactly, including the differing case of
            // "Twchar" and "TWChar".
            if (eventArgs.Item.Name == "PermanentLicenseKeyString" || eventArgs.Item.Name == "PermanentLicenseKeyStringTwchar" ||
               eventArgs.Item.Name == "TemporaryLicenseKeyString" || eventArgs.Item.Name == "TemporaryLicenseKeyStringTWChar")
            {
                // For a field-mount transmitter these stored counts are read again by
                // ShowLicensedFeatures5700E a few lines below. For any other type they remain in
                // the fields until the next layout call, which overwrites them with fresh reads
                // before it writes labels.
                _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
                _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            }
            // Only the field-mount transmitter redraws its rows on a value change. Other device
            // types keep their layout until the next read or subscription.
            if (Device.Identity.DeviceTypeCode == FieldbusMid.FieldMountTransmitter)
                ShowLicensedFeatures5700E();
        }

       /// <summary>
       /// After the subscription is established, the rows are redrawn so they reflect the current
       /// device values.
       /// </summary>
       public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handler runs first. The rows are then redrawn through the same type
            // dispatch as InitializeSubscription, but without the firmware-based key-field step.
            base.AfterSubscribe(sender, eventArgs);
            // As a routing example, a 5700 FF Gen1 identity takes the second branch and shares the
            // FF layout. An HRT identity matches no branch and reaches the 5700E layout, which is
            // the only place the HRT-only Channel B row is handled.
            if (Device.Identity.DeviceTypeCode == FieldbusMid.Gen5)
                ShowLicensedFeaturesGen5();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e5700FF || Device.Identity.DeviceTypeCode == FieldbusMid.e5700FFGen1)
                ShowLicensedFeatures5700FF();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e5700IS)
                ShowLicensedFeatures5700IS();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t4200SingleIO)
                ShowLicensedFeatures4200();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t4700SingleIO)
                ShowLicensedFeatures4700();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.t1600C)
                ShowLicensedFeatures1600C();
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e4700IS)
                ShowLicensedFeatures4700IS();
            else
                ShowLicensedFeatures5700E();
        }

        /// <summary>
        /// This switches between the plain and TWChar key-entry controls according to the
        /// transmitter revision. Within this class it is called only from InitializeSubscription,
        /// and only when the type is the field-mount transmitter or the 5700 IS. The case where
        /// both flags stay false is therefore not reached from the code shown here.
        /// </summary>
        private void DisplayLicenseKeyBasedOnFirmware()
        {
            // Both flags start false, so a device type that matches neither branch hides all four
            // key-string controls.
            bool isShow = false;
            // Keeping a separate isHide lets a type that matches neither branch hide both pairs.
            // Deriving the TWChar visibility from !isShow below would instead show the TWChar pair
            // for every unmatched type.
            bool isHide = false;

            // More field-mount cases: revisions 279 and 283 both get the TWChar fields, because
            // neither is below 266 nor one of 280 to 282. Every revision from 0 through 265 gets
            // the plain fields.
            if (Device.Identity.DeviceTypeCode == FieldbusMid.FieldMountTransmitter)
            {
                // On a field-mount transmitter, the plain key-string fields are shown for
                // revisions below 266 and for revisions 280, 281 and 282. Every other revision
                // gets the TWChar fields instead. For example, revision 265 gets the plain fields,
                // 266 gets TWChar, and 281 gets the plain fields.
                isShow = Device.TransmitterRevision < 266 || Device.TransmitterRevision == 280 ||
                        Device.TransmitterRevision == 281 || Device.TransmitterRevision == 282;
                // isHide is always the opposite of isShow, so exactly one of the two key-string
                // pairs is visible.
                isHide = !isShow;
            }
            else if (Device.Identity.DeviceTypeCode == FieldbusMid.e5700IS)
            {
                // On the 5700 IS, the plain key-string fields are shown for revisions below 165
                // and for revisions 170 and 180. All other revisions get the TWChar fields.
                isShow = Device.TransmitterRevision < 165 || Device.TransmitterRevision == 170 || Device.TransmitterRevision == 180;
                // Worked 5700 IS values: 164 shows the plain fields, and 165 through 169 show
                // TWChar. Revision 170 shows the plain fields again, 171 through 179 show TWChar,
                // 180 shows plain, and 181 or higher shows TWChar.
                isHide = !isShow;
            }
            // These four controls are used without a null check, so the widget definition has to
            // contain all four names whenever this method runs.
            IProLinkControl LESC = _DeviceWidget.GetControl("PermanentLicenseKeyString");
            IProLinkControl LESCTwChar = _DeviceWidget.GetControl("PermanentLicenseKeyStringTWChar");
            IProLinkControl TLESC = _DeviceWidget.GetControl("TemporaryLicenseKeyString");
            IProLinkControl TLESCTwChar = _DeviceWidget.GetControl("TemporaryLicenseKeyStringTWChar");

            // Visible is set directly on each IProLinkControl here. The row helpers instead go
            // through the widget's ShowControl and HideControl and accept only
            // ProLinkStaticTextBlock controls, so these four key controls may be of any control
            // type.
            LESC.Visible = isShow;
            TLESC.Visible = isShow;
            // In both matched branches the TWChar pair receives the opposite value to the plain
            // pair. For example, revision 270 on a field-mount transmitter gives plain false and
            // TWChar true, and revision 281 gives plain true and TWChar false.
            LESCTwChar.Visible = isHide;
            TLESCTwChar.Visible = isHide;
        }

        /// <summary>
        /// This is the 4200 single-I/O layout. Channel A is always shown as never expiring,
        /// whatever the key codes say. The group appears only if at least one optional feature, or
        /// basic meter verification, applies.
        /// </summary>
        private void ShowLicensedFeatures4200()
        {
            // Every layout method starts with these four reads. The bit tests and the SetLabel and
            // SetNeverLabel calls below then use values fetched during this call, not whatever an
            // earlier hook left in the fields.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = Device.ReadValue<uint>("FeatureKeyCodeLicense");

            // Channel A is shown before the group check, so it is set even when the group is
            // hidden afterwards.
            ShowControl("ChannelAFeature");
            // SetNeverLabel still checks _expireDays, so the unconditional Channel A row does not
            // always say Never. With PermanentLicenseDays at 30 it shows the ExpireDays text
            // formatted with 30. Only a count of 91 or more gives the Never text.
            ShowControl("ChannelAFeatureExpireDays");
            SetNeverLabel("ChannelAFeatureExpireDays");

            // The group-visibility test does not include Historian Download. A device licensed
            // only for Historian Download therefore has its group hidden.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                || Device.IsFeatureEnabled("IsBasicMeterVerification"))
            {
                // Inside the group every row follows one pattern. If either bit is set, both the
                // caption and the expiry control are shown, and the label is chosen by the
                // permanent bit first, then the temporary bit. If neither bit is set, both
                // controls are hidden. For example, ChannelB set only in the temporary code shows
                // the row with the shared ExpirationTimeStamp count.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                {
                    ShowControl("ChannelBFeature");
                    ShowControl("ChannelBFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetNeverLabel("ChannelBFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetLabel("ChannelBFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelBFeature");
                    HideControl("ChannelBFeatureExpireDays");
                }
                // API referral is one of the six terms of the group test. A device whose only
                // licensed option is API referral therefore still opens the group and shows this
                // row.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetNeverLabel("APIReferralExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetLabel("APIReferralExpireDays");
                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }
                // The CurveBlender bit drives the controls named CMFeature and
                // CMCurveScreenExpireDays. The control names do not follow the feature name, so
                // any renaming has to keep this pairing in every layout that has the row.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
                // With SIL set in both codes the permanent branch wins. The row reads Never when
                // PermanentLicenseDays is above 90 and shows the permanent count otherwise, and
                // the temporary count is not used.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                {
                    ShowControl("SILFeature");
                    ShowControl("SILExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetNeverLabel("SILExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetLabel("SILExpireDays");
                }
                else
                {
                    HideControl("SILFeature");
                    HideControl("SILExpireDays");
                }
                // Meter verification has three outcomes in this layout. A licence bit shows the
                // row with the usual permanent-first label. Basic verification on an 8XX device
                // shows it with SetNeverLabel text. Anything else hides it. Only this layout
                // checks Is8XX for the basic case, and the others check IsEnhancedCoreConnected.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                {
                    // ShowMeterVerificationControl is used for the caption in place of ShowControl
                    // because it also rewrites the caption to the Basic or Professional wording.
                    // The expiry control beside it is shown in the ordinary way.
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetNeverLabel("MeterVerificationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetLabel("MeterVerificationExpireDays");
                    else if (Device.IsFeatureEnabled("IsBasicMeterVerification"))
                        SetNeverLabel("MeterVerificationExpireDays");
                }
                else if (Device.IsFeatureEnabled("IsBasicMeterVerification") && Device.IsFeatureEnabled("Is8XX"))
                {
                    // This branch is reached with no meter-verification bit in either code. The
                    // label still goes through SetNeverLabel, so it shows a day count when
                    // PermanentLicenseDays is 90 or less, even though no permanent bit is set.
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    SetNeverLabel("MeterVerificationExpireDays");
                }
                else
                {
                    // Take basic verification enabled, Is8XX off and no key bits set. The group
                    // test passes through the basic-verification term, and Channel A is already
                    // shown above. Every row in this block, including this one, is then hidden.
                    HideControl("MeterVerificationFeature");
                    HideControl("MeterVerificationExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                {
                    // Historian Download follows its own bits once some other term has opened the
                    // group. For example, SIL plus Historian Download shows both rows, while
                    // Historian Download alone leaves the group hidden.
                    ShowControl("HistorianDownloadFeature");
                    ShowControl("HistorianDownloadExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetNeverLabel("HistorianDownloadExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetLabel("HistorianDownloadExpireDays");
                }
                else
                {
                    HideControl("HistorianDownloadFeature");
                    HideControl("HistorianDownloadExpireDays");
                }
                // The group is shown only after every row's visibility has been set.
                _DeviceWidget.ShowGroup("LicensedFeatures");
            }
            else
                _DeviceWidget.HideGroup("LicensedFeatures");
        }

        /// <summary>
        /// This is the Gen5 layout, which covers channels A to E and the full feature set. If no
        /// feature and no basic verification applies, the whole group is hidden.
        /// </summary>
        private void ShowLicensedFeaturesGen5()
        {
            // The same four reads as every layout. The Gen5 layout is the only one with a Marine
            // Bunkering row and the only one that tests Channel E.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = Device.ReadValue<uint>("FeatureKeyCodeLicense");

            // The group opens if any listed feature bit is set in either code, or if basic meter
            // verification is enabled. FastFill is one of the terms, so a FastFill-only device
            // opens the group, and the FastFill row below then applies its own combined FastFill
            // and Batcher test.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelE) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelE) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                || Device.IsFeatureEnabled("IsBasicMeterVerification")
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MarineBunkering) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.MarineBunkering) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FastFill) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.FastFill) != 0))
            {
                // Unlike in the 4200 and 4700 IS layouts, Channel A here depends on its bits. With
                // neither ChannelA bit set, both Channel A controls are hidden, even while other
                // channels are shown.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                {
                    ShowControl("ChannelAFeature");
                    ShowControl("ChannelAFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                        SetNeverLabel("ChannelAFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                        SetLabel("ChannelAFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelAFeature");
                    HideControl("ChannelAFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                {
                    ShowControl("ChannelBFeature");
                    ShowControl("ChannelBFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetNeverLabel("ChannelBFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetLabel("ChannelBFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelBFeature");
                    HideControl("ChannelBFeatureExpireDays");
                }
                // Channels C, D and E repeat the Channel A pattern. A device licensed permanently
                // for Channel C and temporarily for Channel D shows C through SetNeverLabel and D
                // with the shared temporary count.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                {
                    ShowControl("ChannelCFeature");
                    ShowControl("ChannelCFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                        SetNeverLabel("ChannelCFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                        SetLabel("ChannelCFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelCFeature");
                    HideControl("ChannelCFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0)
                {
                    ShowControl("ChannelDFeature");
                    ShowControl("ChannelDFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0)
                        SetNeverLabel("ChannelDFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0)
                        SetLabel("ChannelDFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelDFeature");
                    HideControl("ChannelDFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelE) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelE) != 0)
                {
                    ShowControl("ChannelEFeature");
                    ShowControl("ChannelEFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelE) != 0)
                        SetNeverLabel("ChannelEFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelE) != 0)
                        SetLabel("ChannelEFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelEFeature");
                    HideControl("ChannelEFeatureExpireDays");
                }
                // Two checks apply here: the licence bits first, then the HART flag.
                // NetOilComputer in the permanent code on a HART-enabled device hides the row. The
                // same code with IsHart off shows it, labelled through SetNeverLabel.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                {
                    // With HART enabled, the NOC, TMR and APM single-liquid rows are hidden even
                    // when they are licensed.
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("NetOilComputerFeature");
                        ShowControl("NetOilComputerExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                            SetNeverLabel("NetOilComputerExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                            SetLabel("NetOilComputerExpireDays");
                    }
                    else
                    {
                        HideControl("NetOilComputerFeature");
                        HideControl("NetOilComputerExpireDays");
                    }
                }
                else
                {
                    HideControl("NetOilComputerFeature");
                    HideControl("NetOilComputerExpireDays");
                }
                // IsHart is queried inside each gated row rather than stored. Net Oil Computer,
                // TMR and APM single-liquid each read the flag at the moment their block runs.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                {
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("TMRFeature");
                        ShowControl("TMRExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                            SetNeverLabel("TMRExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                            SetLabel("TMRExpireDays");
                    }
                    else
                    {
                        HideControl("TMRFeature");
                        HideControl("TMRExpireDays");
                    }
                }
                else
                {
                    HideControl("TMRFeature");
                    HideControl("TMRExpireDays");
                }
                // The APM single-liquid controls spell "licenseFeature" and "licenseExpireDays"
                // with a lower-case l. These strings must match the widget definition exactly,
                // because ShowControl and HideControl skip any name that GetControl does not
                // resolve.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                {
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("APMSingleLiquidlicenseFeature");
                        ShowControl("APMSingleLiquidlicenseExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                            SetNeverLabel("APMSingleLiquidlicenseExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                            SetLabel("APMSingleLiquidlicenseExpireDays");
                    }
                    else
                    {
                        HideControl("APMSingleLiquidlicenseFeature");
                        HideControl("APMSingleLiquidlicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("APMSingleLiquidlicenseFeature");
                    HideControl("APMSingleLiquidlicenseExpireDays");
                }
                // API referral has no HART gate in this layout. It is shown on HART devices as
                // well whenever either bit is set.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetNeverLabel("APIReferralExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetLabel("APIReferralExpireDays");
                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }
                // Curve Blender is driven only by its own bits here. No other row in this layout
                // reads the CurveBlender bits.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
                // The Batcher bits drive this row and also feed the FastFill test just below. Any
                // change to how Batcher is tested therefore affects two rows.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                {
                    ShowControl("BatcherFeature");
                    ShowControl("BatcherExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                        SetNeverLabel("BatcherExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                        SetLabel("BatcherExpireDays");
                }
                else
                {
                    HideControl("BatcherFeature");
                    HideControl("BatcherExpireDays");
                }
                // The FastFill row depends on the Batcher bits as well as the FastFill bits.
                // Because && binds tighter than ||, the Batcher-permanent test is its own
                // alternative.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FastFill) != 0 ||
                    ((_PermanentLicenseCode & (uint)LicensedFeatureId.FastFill) != 0 && (_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) == 0 ||
                     (_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) == 0))
                {
                    // Worked case for the test above: FastFill set only in the temporary code
                    // satisfies the first alternative. The row is then shown and SetLabel writes
                    // the shared temporary count. Whenever the row is shown and the permanent
                    // FastFill bit is set, SetNeverLabel is used instead.
                    ShowControl("FastFillFeature");
                    ShowControl("FastFillExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
                        SetNeverLabel("FastFillExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
                        SetLabel("FastFillExpireDays");
                }
                else
                {
                    HideControl("FastFillFeature");
                    HideControl("FastFillExpireDays");
                }
                // In this layout Weights and Measures sits inside the group, whereas the 5700E
                // layout sets the same two controls after its group test.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                {
                    ShowControl("WeightsAndMeasuresFeature");
                    ShowControl("WeightsAndMeasuresExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                        SetNeverLabel("WeightsAndMeasuresExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                        SetLabel("WeightsAndMeasuresExpireDays");
                }
                else
                {
                    HideControl("WeightsAndMeasuresFeature");
                    HideControl("WeightsAndMeasuresExpireDays");
                }
                // SIL has no HART gate here. With SIL only in the temporary code, the label shows
                // the ExpirationTimeStamp count formatted by the ExpireDays resource.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                {
                    ShowControl("SILFeature");
                    ShowControl("SILExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetNeverLabel("SILExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetLabel("SILExpireDays");
                }
                else
                {
                    HideControl("SILFeature");
                    HideControl("SILExpireDays");
                }
                // This is the same three-way choice as in the 4200 layout, except that the
                // basic-only case here needs IsEnhancedCoreConnected rather than Is8XX.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                {
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetNeverLabel("MeterVerificationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetLabel("MeterVerificationExpireDays");
                    else if (Device.IsFeatureEnabled("IsBasicMeterVerification"))
                        SetNeverLabel("MeterVerificationExpireDays");
                }
                else if (Device.IsFeatureEnabled("IsBasicMeterVerification") && Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
                {
                    // This covers basic verification with an enhanced core and no
                    // meter-verification bits. The row is shown, and its label depends only on
                    // PermanentLicenseDays: 60 gives a 60-day text and 120 gives Never.
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    SetNeverLabel("MeterVerificationExpireDays");
                }
                else
                {
                    // Basic verification without an enhanced core still opens the group through
                    // its own term, but this row is hidden. The group can therefore be open with
                    // only other rows visible, or with none of them.
                    HideControl("MeterVerificationFeature");
                    HideControl("MeterVerificationExpireDays");
                }
                // Fuel Efficiency has no HART gate and follows the plain pattern. Its bits are
                // also a group term, so a Fuel-Efficiency-only device opens the group with just
                // this row.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                {
                    ShowControl("FuelEfficiencyFeature");
                    ShowControl("FuelEfficiencyExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                        SetNeverLabel("FuelEfficiencyExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                        SetLabel("FuelEfficiencyExpireDays");
                }
                else
                {
                    HideControl("FuelEfficiencyFeature");
                    HideControl("FuelEfficiencyExpireDays");
                }
                // In this layout Historian Download is a group term, unlike in the 4200 layout, so
                // a Historian-only device opens the group and shows this row.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                {
                    ShowControl("HistorianDownloadFeature");
                    ShowControl("HistorianDownloadExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetNeverLabel("HistorianDownloadExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetLabel("HistorianDownloadExpireDays");
                }
                else
                {
                    HideControl("HistorianDownloadFeature");
                    HideControl("HistorianDownloadExpireDays");
                }
                // Both Gas Linearization bits count here, in the group test and in the row. By
                // contrast, the 1600C group test looks only at the permanent Gas Linearization
                // bit.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetNeverLabel("GasLinearizationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetLabel("GasLinearizationExpireDays");
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }
                // NOC Multi-Well is gated by the group here. The 5700E layout sets the same two
                // controls after its group test instead.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0)
                {
                    ShowControl("NOCMultiWellFeature");
                    ShowControl("NOCMultiWellExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0)
                        SetNeverLabel("NOCMultiWellExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0)
                        SetLabel("NOCMultiWellExpireDays");
                }
                else
                {
                    HideControl("NOCMultiWellFeature");
                    HideControl("NOCMultiWellExpireDays");
                }
                // Here APM manual-only licensing follows key-code bits. The 1600C and 4700 IS
                // layouts read the IsAPMManualOnly feature flags instead, so which source decides
                // this row depends on the device type.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                {
                    ShowControl("APMManualOnlyLicense");
                    ShowControl("APMManualOnlyLicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetNeverLabel("APMManualOnlyLicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetLabel("APMManualOnlyLicenseExpireDays");
                }
                else
                {
                    HideControl("APMManualOnlyLicense");
                    HideControl("APMManualOnlyLicenseExpireDays");
                }
                // Marine Bunkering appears only in this layout. On other device types this class
                // never shows or hides these two controls, so it leaves them as they are.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MarineBunkering) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.MarineBunkering) != 0)
                {
                    ShowControl("MarineBunkeringFeature");
                    ShowControl("MarineBunkeringLicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.MarineBunkering) != 0)
                        SetNeverLabel("MarineBunkeringLicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MarineBunkering) != 0)
                        SetLabel("MarineBunkeringLicenseExpireDays");
                }
                else
                {
                    HideControl("MarineBunkeringFeature");
                    HideControl("MarineBunkeringLicenseExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0)
                {
                    // The Wet Gas expiry control name ends in LicenseExpireDays, as the Marine
                    // Bunkering one does. Most other rows use a name ending in plain ExpireDays.
                    ShowControl("WetGasMeasurementFeature");
                    ShowControl("WetGasMeasurementLicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0)
                    {
                        SetNeverLabel("WetGasMeasurementLicenseExpireDays");
                    }
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0)
                    {
                        SetLabel("WetGasMeasurementLicenseExpireDays");
                    }
                }
                else
                {
                    // With neither Wet Gas bit set, both controls are hidden, even though Wet Gas
                    // is one of the terms that can open the group.
                    HideControl("WetGasMeasurementFeature");
                    HideControl("WetGasMeasurementLicenseExpireDays");
                }
            }
            else
                _DeviceWidget.HideGroup("LicensedFeatures");
        }

        /// <summary>
        /// This is the 5700E layout, and the default for unlisted device types. Weights and
        /// Measures, Channel B, Wet Gas, NOC Multi-Well and FastFill are set after the group block,
        /// so they are updated even when the group is hidden.
        /// </summary>
        private void ShowLicensedFeatures5700E()
        {
            // Besides the 5700E, this layout serves any type that no dispatch branch matches. It
            // is also the one layout that DeviceValueChanged calls, for the field-mount
            // transmitter.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = Device.ReadValue<uint>("FeatureKeyCodeLicense");
            // Channel B counts toward the group only on an HRT identity, so ChannelB licensed on
            // any other type adds nothing. The extra parentheses around the last three terms do
            // not change the result, because every operator joining them is ||.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FastFill) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                || Device.IsFeatureEnabled("IsBasicMeterVerification")
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                || ((((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        && Device.Identity.DeviceTypeCode == FieldbusMid.HRT)
                    || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                    || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0)))
            {
                // Net Oil Computer has no HART gate in this layout, unlike in Gen5, 5700 IS, 4700
                // and 4700 IS. A HART-enabled device with the NOC bit therefore shows the row
                // here.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                {
                    ShowControl("NetOilComputerFeature");
                    ShowControl("NetOilComputerExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                        SetNeverLabel("NetOilComputerExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                        SetLabel("NetOilComputerExpireDays");
                }
                else
                {
                    HideControl("NetOilComputerFeature");
                    HideControl("NetOilComputerExpireDays");
                }
                // TMR is likewise shown here regardless of IsHart whenever either TMR bit is set.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                {
                    ShowControl("TMRFeature");
                    ShowControl("TMRExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                        SetNeverLabel("TMRExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                        SetLabel("TMRExpireDays");
                }
                else
                {
                    HideControl("TMRFeature");
                    HideControl("TMRExpireDays");
                }
                // APM single-liquid also has no HART gate here and uses the same lower-case
                // "license" control names as the other layouts.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                {
                    ShowControl("APMSingleLiquidlicenseFeature");
                    ShowControl("APMSingleLiquidlicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                        SetNeverLabel("APMSingleLiquidlicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                        SetLabel("APMSingleLiquidlicenseExpireDays");
                }
                else
                {
                    HideControl("APMSingleLiquidlicenseFeature");
                    HideControl("APMSingleLiquidlicenseExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetNeverLabel("APIReferralExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetLabel("APIReferralExpireDays");
                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                {
                    ShowControl("BatcherFeature");
                    ShowControl("BatcherExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                        SetNeverLabel("BatcherExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                        SetLabel("BatcherExpireDays");
                }
                else
                {
                    HideControl("BatcherFeature");
                    HideControl("BatcherExpireDays");
                }
                // The same meter-verification rules as Gen5 apply: a licence bit, or basic
                // verification together with an enhanced core, shows the row, and anything else
                // hides it.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                {
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetNeverLabel("MeterVerificationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetLabel("MeterVerificationExpireDays");
                    else if (Device.IsFeatureEnabled("IsBasicMeterVerification"))
                        SetNeverLabel("MeterVerificationExpireDays");
                }
                else if (Device.IsFeatureEnabled("IsBasicMeterVerification") && Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
                {
                    // For basic verification with an enhanced core, the label is chosen by
                    // PermanentLicenseDays alone. For example, a count of 45 shows 45 days and a
                    // count of 200 shows Never.
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    SetNeverLabel("MeterVerificationExpireDays");
                }
                else
                {
                    HideControl("MeterVerificationFeature");
                    HideControl("MeterVerificationExpireDays");
                }
                // Historian Download is a group term in this layout, so a Historian-only device
                // opens the group and shows this row.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                {
                    ShowControl("HistorianDownloadFeature");
                    ShowControl("HistorianDownloadExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetNeverLabel("HistorianDownloadExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetLabel("HistorianDownloadExpireDays");
                }
                else
                {
                    HideControl("HistorianDownloadFeature");
                    HideControl("HistorianDownloadExpireDays");
                }
                // Gas Linearization tests both bits, in the group test and here.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetNeverLabel("GasLinearizationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetLabel("GasLinearizationExpireDays");
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }
                // APM manual-only follows key-code bits here, as in Gen5 and 5700 FF, not the
                // feature flags used by the 1600C and 4700 IS layouts.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                {
                    ShowControl("APMManualOnlyLicense");
                    ShowControl("APMManualOnlyLicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetNeverLabel("APMManualOnlyLicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetLabel("APMManualOnlyLicenseExpireDays");
                }
                else
                {
                    HideControl("APMManualOnlyLicense");
                    HideControl("APMManualOnlyLicenseExpireDays");
                }
            }
            else
                _DeviceWidget.HideGroup("LicensedFeatures");

            // This runs outside the group test, so the row's visibility follows its own bits
            // alone.
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
            {
                // Suppose Weights and Measures is licensed and nothing else is. The group test
                // fails and the group is hidden, yet this call still shows the two Weights and
                // Measures controls.
                ShowControl("WeightsAndMeasuresFeature");
                ShowControl("WeightsAndMeasuresExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                    SetNeverLabel("WeightsAndMeasuresExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                    SetLabel("WeightsAndMeasuresExpireDays");
            }
            else
            {
                HideControl("WeightsAndMeasuresFeature");
                HideControl("WeightsAndMeasuresExpireDays");
            }
            // The Channel B row is shown only on HRT devices. Other types hide it even when it is
            // licensed.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 ||
                 (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0) &&
                 Device.Identity.DeviceTypeCode == FieldbusMid.HRT)
            {
                // ChannelB set permanently on an HRT device shows the row through SetNeverLabel.
                // The same code on a field-mount transmitter reaches the else branch and hides the
                // row.
                ShowControl("ChannelBFeature");
                ShowControl("ChannelBFeatureExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                    SetNeverLabel("ChannelBFeatureExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                    SetLabel("ChannelBFeatureExpireDays");
            }
            else
            {
                HideControl("ChannelBFeature");
                HideControl("ChannelBFeatureExpireDays");
            }
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0)
            {
                // Wet Gas is both a group term and set here outside the test, so its row is
                // updated whether or not the group test passed.
                ShowControl("WetGasMeasurementFeature");
                ShowControl("WetGasMeasurementLicenseExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0)
                    SetNeverLabel("WetGasMeasurementLicenseExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WetGasMeasurement) != 0)
                    SetLabel("WetGasMeasurementLicenseExpireDays");
            }
            else
            {
                HideControl("WetGasMeasurementFeature");
                HideControl("WetGasMeasurementLicenseExpireDays");
            }
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0)
            {
                // In this layout NOC Multi-Well is not a group term. A device licensed only for it
                // keeps the group hidden while these two controls are shown.
                ShowControl("NOCMultiWellFeature");
                ShowControl("NOCMultiWellExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0)
                    SetNeverLabel("NOCMultiWellExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NOCMultiWell) != 0)
                    SetLabel("NOCMultiWellExpireDays");
            }
            else
            {
                HideControl("NOCMultiWellFeature");
                HideControl("NOCMultiWellExpireDays");
            }

            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FastFill) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
            {
                // Here FastFill depends only on its own two bits, with none of the Batcher
                // conditions used in the Gen5 layout. FastFill is also a group term in this
                // layout.
                ShowControl("FastFillFeature");
                ShowControl("FastFillExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
                    SetNeverLabel("FastFillExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
                    SetLabel("FastFillExpireDays");
            }
            else
            {
                HideControl("FastFillFeature");
                HideControl("FastFillExpireDays");
            }
        }

        /// <summary>
        /// This is the 5700 FF layout, used for both the FF and the FF Gen1 identities. It has no
        /// channel rows and no HART gating.
        /// </summary>
        private void ShowLicensedFeatures5700FF()
        {
            // The 5700 FF and FF Gen1 identities both land here and read the same four items as
            // every other layout.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = Device.ReadValue<uint>("FeatureKeyCodeLicense");
            // This test has no channel, Batcher, FastFill, Weights and Measures, Fuel Efficiency
            // or Wet Gas terms, and the method has no rows for them either. A device licensed only
            // for Batcher keeps the group hidden, and this layout leaves the Batcher controls as
            // they are.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                || Device.IsFeatureEnabled("IsBasicMeterVerification")
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0))
            {
                // Net Oil Computer is not gated by IsHart in this layout and is shown whenever
                // either bit is set.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                {
                    ShowControl("NetOilComputerFeature");
                    ShowControl("NetOilComputerExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                        SetNeverLabel("NetOilComputerExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                        SetLabel("NetOilComputerExpireDays");
                }
                else
                {
                    HideControl("NetOilComputerFeature");
                    HideControl("NetOilComputerExpireDays");
                }
                // TMR follows the plain pattern here: either bit shows it, the permanent bit first
                // chooses SetNeverLabel, and neither bit hides it.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                {
                    ShowControl("TMRFeature");
                    ShowControl("TMRExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                        SetNeverLabel("TMRExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                        SetLabel("TMRExpireDays");
                }
                else
                {
                    HideControl("TMRFeature");
                    HideControl("TMRExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                {
                    ShowControl("APMSingleLiquidlicenseFeature");
                    ShowControl("APMSingleLiquidlicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                        SetNeverLabel("APMSingleLiquidlicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                        SetLabel("APMSingleLiquidlicenseExpireDays");
                }
                else
                {
                    HideControl("APMSingleLiquidlicenseFeature");
                    HideControl("APMSingleLiquidlicenseExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetNeverLabel("APIReferralExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetLabel("APIReferralExpireDays");
                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
                // This uses the same three-way meter-verification choice with
                // IsEnhancedCoreConnected as the 5700E and Gen5 layouts.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                {
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetNeverLabel("MeterVerificationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetLabel("MeterVerificationExpireDays");
                    else if (Device.IsFeatureEnabled("IsBasicMeterVerification"))
                        SetNeverLabel("MeterVerificationExpireDays");
                }
                else if (Device.IsFeatureEnabled("IsBasicMeterVerification") && Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
                {
                    // Basic verification with an enhanced core and no key bits shows the row, with
                    // text taken from SetNeverLabel and so from PermanentLicenseDays.
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    SetNeverLabel("MeterVerificationExpireDays");
                }
                else
                {
                    HideControl("MeterVerificationFeature");
                    HideControl("MeterVerificationExpireDays");
                }
                // Historian Download is a group term here, so it alone is enough to open the
                // group.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                {
                    ShowControl("HistorianDownloadFeature");
                    ShowControl("HistorianDownloadExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetNeverLabel("HistorianDownloadExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetLabel("HistorianDownloadExpireDays");
                }
                else
                {
                    HideControl("HistorianDownloadFeature");
                    HideControl("HistorianDownloadExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetNeverLabel("GasLinearizationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetLabel("GasLinearizationExpireDays");
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }
                // APM manual-only follows key-code bits in this layout.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                {
                    ShowControl("APMManualOnlyLicense");
                    ShowControl("APMManualOnlyLicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetNeverLabel("APMManualOnlyLicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetLabel("APMManualOnlyLicenseExpireDays");
                }
                else
                {
                    HideControl("APMManualOnlyLicense");
                    HideControl("APMManualOnlyLicenseExpireDays");
                }
            }
            else
                _DeviceWidget.HideGroup("LicensedFeatures");
        }

        /// <summary>
        /// This is the 5700 IS layout, which has channels A to D. NOC, TMR and APM single-liquid
        /// are hidden under HART.
        /// </summary>
        private void ShowLicensedFeatures5700IS()
        {
            // The 5700 IS layout reads the same four items. It is also the one layout whose device
            // type additionally runs DisplayLicenseKeyBasedOnFirmware during
            // InitializeSubscription.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = Device.ReadValue<uint>("FeatureKeyCodeLicense");
            // Historian Download and Gas Linearization have rows in the block below but are not
            // terms here. A device whose only bit is one of those two therefore keeps the group
            // hidden and both rows untouched.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                || Device.IsFeatureEnabled("IsBasicMeterVerification")
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0))
            {
                // Channels A to D are each driven by their own bits. This layout has no Channel E
                // row, so a Channel E bit changes nothing here.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                {
                    ShowControl("ChannelAFeature");
                    ShowControl("ChannelAFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                        SetNeverLabel("ChannelAFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                        SetLabel("ChannelAFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelAFeature");
                    HideControl("ChannelAFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                {
                    ShowControl("ChannelBFeature");
                    ShowControl("ChannelBFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetNeverLabel("ChannelBFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetLabel("ChannelBFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelBFeature");
                    HideControl("ChannelBFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                {
                    ShowControl("ChannelCFeature");
                    ShowControl("ChannelCFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                        SetNeverLabel("ChannelCFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                        SetLabel("ChannelCFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelCFeature");
                    HideControl("ChannelCFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0)
                {
                    ShowControl("ChannelDFeature");
                    ShowControl("ChannelDFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0)
                        SetNeverLabel("ChannelDFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelD) != 0)
                        SetLabel("ChannelDFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelDFeature");
                    HideControl("ChannelDFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                {
                    // With IsHart on, this row is hidden even if NetOilComputer is set
                    // permanently. With IsHart off, the row shows through the usual
                    // permanent-first label choice.
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("NetOilComputerFeature");
                        ShowControl("NetOilComputerExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                            SetNeverLabel("NetOilComputerExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                            SetLabel("NetOilComputerExpireDays");
                    }
                    else
                    {
                        HideControl("NetOilComputerFeature");
                        HideControl("NetOilComputerExpireDays");
                    }
                }
                else
                {
                    HideControl("NetOilComputerFeature");
                    HideControl("NetOilComputerExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                {
                    // TMR is gated by IsHart in the same way as Net Oil Computer just above.
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("TMRFeature");
                        ShowControl("TMRExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                            SetNeverLabel("TMRExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                            SetLabel("TMRExpireDays");
                    }
                    else
                    {
                        HideControl("TMRFeature");
                        HideControl("TMRExpireDays");
                    }
                }
                else
                {
                    HideControl("TMRFeature");
                    HideControl("TMRExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                {
                    // APM single-liquid is the third HART-gated row in this layout.
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("APMSingleLiquidlicenseFeature");
                        ShowControl("APMSingleLiquidlicenseExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                            SetNeverLabel("APMSingleLiquidlicenseExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                            SetLabel("APMSingleLiquidlicenseExpireDays");
                    }
                    else
                    {
                        HideControl("APMSingleLiquidlicenseFeature");
                        HideControl("APMSingleLiquidlicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("APMSingleLiquidlicenseFeature");
                    HideControl("APMSingleLiquidlicenseExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetNeverLabel("APIReferralExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetLabel("APIReferralExpireDays");
                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                {
                    ShowControl("BatcherFeature");
                    ShowControl("BatcherExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                        SetNeverLabel("BatcherExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                        SetLabel("BatcherExpireDays");
                }
                else
                {
                    HideControl("BatcherFeature");
                    HideControl("BatcherExpireDays");
                }
                // SIL is set here first. The second SIL block at the end of the group uses the
                // same inputs, so it leaves the row in the same state.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                {
                    ShowControl("SILFeature");
                    ShowControl("SILExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetNeverLabel("SILExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetLabel("SILExpireDays");
                }
                else
                {
                    HideControl("SILFeature");
                    HideControl("SILExpireDays");
                }
                // The meter-verification rules here use IsEnhancedCoreConnected for the basic-only
                // case, as in most layouts.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                {
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetNeverLabel("MeterVerificationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetLabel("MeterVerificationExpireDays");
                    else if (Device.IsFeatureEnabled("IsBasicMeterVerification"))
                        SetNeverLabel("MeterVerificationExpireDays");
                }
                else if (Device.IsFeatureEnabled("IsBasicMeterVerification") && Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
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
                // Fuel Efficiency is a group term here and follows the plain pattern with no HART
                // gate.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                {
                    ShowControl("FuelEfficiencyFeature");
                    ShowControl("FuelEfficiencyExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                        SetNeverLabel("FuelEfficiencyExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                        SetLabel("FuelEfficiencyExpireDays");
                }
                else
                {
                    HideControl("FuelEfficiencyFeature");
                    HideControl("FuelEfficiencyExpireDays");
                }
                // Historian Download is shown only after some other term has opened the group. For
                // example, Channel A plus Historian Download shows both rows.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                {
                    ShowControl("HistorianDownloadFeature");
                    ShowControl("HistorianDownloadExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetNeverLabel("HistorianDownloadExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetLabel("HistorianDownloadExpireDays");
                }
                else
                {
                    HideControl("HistorianDownloadFeature");
                    HideControl("HistorianDownloadExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                {
                    ShowControl("APMManualOnlyLicense");
                    ShowControl("APMManualOnlyLicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetNeverLabel("APMManualOnlyLicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetLabel("APMManualOnlyLicenseExpireDays");
                }
                else
                {
                    HideControl("APMManualOnlyLicense");
                    HideControl("APMManualOnlyLicenseExpireDays");
                }
                // Gas Linearization also needs another term to open the group first. Inside the
                // group it follows both of its own bits.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetNeverLabel("GasLinearizationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetLabel("GasLinearizationExpireDays");
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }
                // The SIL row is evaluated a second time here, with the same inputs, so the result
                // matches the earlier block.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                {
                    ShowControl("SILFeature");
                    ShowControl("SILExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetNeverLabel("SILExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetLabel("SILExpireDays");
                }
                else
                {
                    HideControl("SILFeature");
                    HideControl("SILExpireDays");
                }
            }
            else
                _DeviceWidget.HideGroup("LicensedFeatures");
        }

        /// <summary>
        /// This is the 4700 single-I/O layout. It has channels A to C and a Flow-Only-Outputs row
        /// that the other layouts lack.
        /// </summary>
        private void ShowLicensedFeatures4700()
        {
            // The 4700 single-I/O layout reads the same four items. It is the only layout that
            // tests FlowOnlyOutputs.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = Device.ReadValue<uint>("FeatureKeyCodeLicense");
            // SIL is not a term in this test, but it has a row below. A SIL-only device therefore
            // keeps the group hidden, while SIL combined with any listed term shows the SIL row.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                || Device.IsFeatureEnabled("IsBasicMeterVerification")
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FlowOnlyOutputs) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.FlowOnlyOutputs) != 0))
            {
                // Channels A to C each follow their own bits, and this layout has no Channel D or
                // E rows.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                {
                    ShowControl("ChannelAFeature");
                    ShowControl("ChannelAFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                        SetNeverLabel("ChannelAFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                        SetLabel("ChannelAFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelAFeature");
                    HideControl("ChannelAFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                {
                    ShowControl("ChannelBFeature");
                    ShowControl("ChannelBFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetNeverLabel("ChannelBFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetLabel("ChannelBFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelBFeature");
                    HideControl("ChannelBFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                {
                    ShowControl("ChannelCFeature");
                    ShowControl("ChannelCFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                        SetNeverLabel("ChannelCFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelC) != 0)
                        SetLabel("ChannelCFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelCFeature");
                    HideControl("ChannelCFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                {
                    // As in the 5700 IS layout, Net Oil Computer, TMR and APM single-liquid are
                    // hidden under HART even when licensed.
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("NetOilComputerFeature");
                        ShowControl("NetOilComputerExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                            SetNeverLabel("NetOilComputerExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                            SetLabel("NetOilComputerExpireDays");
                    }
                    else
                    {
                        HideControl("NetOilComputerFeature");
                        HideControl("NetOilComputerExpireDays");
                    }
                }
                else
                {
                    HideControl("NetOilComputerFeature");
                    HideControl("NetOilComputerExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                {
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("TMRFeature");
                        ShowControl("TMRExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                            SetNeverLabel("TMRExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                            SetLabel("TMRExpireDays");
                    }
                    else
                    {
                        HideControl("TMRFeature");
                        HideControl("TMRExpireDays");
                    }
                }
                else
                {
                    HideControl("TMRFeature");
                    HideControl("TMRExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                {
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("APMSingleLiquidlicenseFeature");
                        ShowControl("APMSingleLiquidlicenseExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                            SetNeverLabel("APMSingleLiquidlicenseExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                            SetLabel("APMSingleLiquidlicenseExpireDays");
                    }
                    else
                    {
                        HideControl("APMSingleLiquidlicenseFeature");
                        HideControl("APMSingleLiquidlicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("APMSingleLiquidlicenseFeature");
                    HideControl("APMSingleLiquidlicenseExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetNeverLabel("APIReferralExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetLabel("APIReferralExpireDays");
                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
                // Weights and Measures is a group term here and sits inside the group.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                {
                    ShowControl("WeightsAndMeasuresFeature");
                    ShowControl("WeightsAndMeasuresExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                        SetNeverLabel("WeightsAndMeasuresExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.WeightsAndMeasures) != 0)
                        SetLabel("WeightsAndMeasuresExpireDays");
                }
                else
                {
                    HideControl("WeightsAndMeasuresFeature");
                    HideControl("WeightsAndMeasuresExpireDays");
                }
                // With SIL and, say, Channel A both licensed, this row is shown. Its label comes
                // from SetNeverLabel if the permanent SIL bit is set and from SetLabel otherwise.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                {
                    ShowControl("SILFeature");
                    ShowControl("SILExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetNeverLabel("SILExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetLabel("SILExpireDays");
                }
                else
                {
                    HideControl("SILFeature");
                    HideControl("SILExpireDays");
                }
                // This uses the same meter-verification choice as the 5700 IS, with
                // IsEnhancedCoreConnected for the basic-only case.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                {
                    ShowMeterVerificationControl("MeterVerificationFeature");
                    ShowControl("MeterVerificationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetNeverLabel("MeterVerificationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                        SetLabel("MeterVerificationExpireDays");
                    else if (Device.IsFeatureEnabled("IsBasicMeterVerification"))
                        SetNeverLabel("MeterVerificationExpireDays");
                }
                else if (Device.IsFeatureEnabled("IsBasicMeterVerification") && Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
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
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetNeverLabel("GasLinearizationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetLabel("GasLinearizationExpireDays");
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                {
                    ShowControl("APMManualOnlyLicense");
                    ShowControl("APMManualOnlyLicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetNeverLabel("APMManualOnlyLicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                        SetLabel("APMManualOnlyLicenseExpireDays");
                }
                else
                {
                    HideControl("APMManualOnlyLicense");
                    HideControl("APMManualOnlyLicenseExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                {
                    ShowControl("HistorianDownloadFeature");
                    ShowControl("HistorianDownloadExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetNeverLabel("HistorianDownloadExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                        SetLabel("HistorianDownloadExpireDays");
                }
                else
                {
                    HideControl("HistorianDownloadFeature");
                    HideControl("HistorianDownloadExpireDays");
                }
                // Fuel Efficiency is a group term here and has no HART gate.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                {
                    ShowControl("FuelEfficiencyFeature");
                    ShowControl("FuelEfficiencyExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                        SetNeverLabel("FuelEfficiencyExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0)
                        SetLabel("FuelEfficiencyExpireDays");
                }
                else
                {
                    HideControl("FuelEfficiencyFeature");
                    HideControl("FuelEfficiencyExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FlowOnlyOutputs) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.FlowOnlyOutputs) != 0)
                {
                    // The expiry control for this row is named FlowOutputOnlyModeExpireDays, which
                    // does not mirror the caption name FlowOnlyOutputsFeature. Both names must
                    // match the widget definition, or the row helpers skip them.
                    ShowControl("FlowOnlyOutputsFeature");
                    ShowControl("FlowOutputOnlyModeExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.FlowOnlyOutputs) != 0)
                        SetNeverLabel("FlowOutputOnlyModeExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FlowOnlyOutputs) != 0)
                        SetLabel("FlowOutputOnlyModeExpireDays");
                }
                else
                {
                    HideControl("FlowOnlyOutputsFeature");
                    HideControl("FlowOutputOnlyModeExpireDays");
                }
            }
            else
                _DeviceWidget.HideGroup("LicensedFeatures");
        }

        /// <summary>
        /// This is the 1600C layout. Only the rows inside the if block depend on the group test.
        /// The rows from TMR onward are always evaluated, and this method never hides the group
        /// itself.
        /// </summary>
        private void ShowLicensedFeatures1600C()
        {
            // The 1600C layout reads the same four items. Part of its output depends on the group
            // test and part is set unconditionally afterwards.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = Device.ReadValue<uint>("FeatureKeyCodeLicense");
            // Here the Gas Linearization term checks only the permanent bit. Gas Linearization set
            // only in the temporary code does not open the group, but if another term opens it,
            // the row below shows that temporary licence with SetLabel.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                || ((_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                || Device.IsFeatureEnabled("IsBasicMeterVerification")
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMManual) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.APMManual) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.FuelEfficiency) != 0))
            {
                // API referral is a group term and has the plain row pattern, with no HART gate.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                {
                    ShowControl("APIReferralFeature");
                    ShowControl("APIReferralExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetNeverLabel("APIReferralExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APIReferralWeightsMeasures) != 0)
                        SetLabel("APIReferralExpireDays");
                }
                else
                {
                    HideControl("APIReferralFeature");
                    HideControl("APIReferralExpireDays");
                }
                // Inside the group, Gas Linearization tests both bits. For example, Channel B
                // permanent plus Gas Linearization temporary shows this row with the shared
                // temporary count.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetNeverLabel("GasLinearizationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetLabel("GasLinearizationExpireDays");
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }
                // Channel A and Channel A Modbus are mutually exclusive. The standard row wins
                // whenever a Channel A bit is set.
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                {
                    // The Modbus pair is hidden before the standard pair is shown. A Channel A bit
                    // therefore always leaves exactly one of the two Channel A rows visible, even
                    // if the Modbus compensation bit is also set.
                    HideControl("ChannelAModbusFeature");
                    HideControl("ChannelAModbusFeatureExpireDays");
                    ShowControl("ChannelAFeature");
                    ShowControl("ChannelAFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                        SetNeverLabel("ChannelAFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelA) != 0)
                        SetLabel("ChannelAFeatureExpireDays");
                }
                else
                {
                    // The Modbus compensation row replaces Channel A only when that bit is set and
                    // the device is a 1600C.
                    if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.TemperaturePressueCompensationModbus) != 0 ||
                        (_PermanentLicenseCode & (uint)LicensedFeatureId.TemperaturePressueCompensationModbus) != 0)
                        && Device.Identity.DeviceTypeCode == FieldbusMid.t1600C)
                    {
                        // When this method is reached through the dispatch, the type is always
                        // t1600C, so the type check holds. The result then rests only on the
                        // TemperaturePressueCompensationModbus bits.
                        HideControl("ChannelAFeature");
                        HideControl("ChannelAFeatureExpireDays");
                        ShowControl("ChannelAModbusFeature");
                        ShowControl("ChannelAModbusFeatureExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.TemperaturePressueCompensationModbus) != 0)
                            SetNeverLabel("ChannelAModbusFeatureExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TemperaturePressueCompensationModbus) != 0)
                            SetLabel("ChannelAModbusFeatureExpireDays");
                    }
                    else
                    {
                        // With neither a Channel A bit nor the Modbus compensation bit set, all
                        // four Channel A controls are hidden.
                        HideControl("ChannelAFeature");
                        HideControl("ChannelAFeatureExpireDays");
                        HideControl("ChannelAModbusFeature");
                        HideControl("ChannelAModbusFeatureExpireDays");
                    }
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                {
                    // Channel B is a group term and follows the plain pattern.
                    ShowControl("ChannelBFeature");
                    ShowControl("ChannelBFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetNeverLabel("ChannelBFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetLabel("ChannelBFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelBFeature");
                    HideControl("ChannelBFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                {
                    // Curve Blender is a group term here, and no other row in this layout reads
                    // its bits.
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
            }
            // This block and every block after it run whether or not the group test passed. TMR is
            // a group term, but its row here is set regardless, gated by IsHart.
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
            {
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    ShowControl("TMRFeature");
                    ShowControl("TMRExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                        SetNeverLabel("TMRExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                        SetLabel("TMRExpireDays");
                }
                else
                {
                    HideControl("TMRFeature");
                    HideControl("TMRExpireDays");
                }
            }
            else
            {
                HideControl("TMRFeature");
                HideControl("TMRExpireDays");
            }
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
            {
                // APM single-liquid is likewise set outside the group and hidden under HART even
                // when licensed.
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    ShowControl("APMSingleLiquidlicenseFeature");
                    ShowControl("APMSingleLiquidlicenseExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                        SetNeverLabel("APMSingleLiquidlicenseExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                        SetLabel("APMSingleLiquidlicenseExpireDays");
                }
                else
                {
                    HideControl("APMSingleLiquidlicenseFeature");
                    HideControl("APMSingleLiquidlicenseExpireDays");
                }
            }
            else
            {
                HideControl("APMSingleLiquidlicenseFeature");
                HideControl("APMSingleLiquidlicenseExpireDays");
            }
            // On the 1600C and the 4700 IS, APM manual-only licensing comes from device feature
            // flags rather than key-code bits. The permanent flag wins over the temporary one.
            if ((Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed")) ||
                (Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed")))
            {
                // This uses the feature flags, not key-code bits. The APMManual group term above
                // does read bits, so the group can open through APMManual bits while this row
                // stays hidden because neither flag is set.
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    ShowControl("APMManualOnlyLicense");
                    ShowControl("APMManualOnlyLicenseExpireDays");
                    if ((Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed")))
                        SetNeverLabel("APMManualOnlyLicenseExpireDays");
                    else if ((Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed")))
                        SetLabel("APMManualOnlyLicenseExpireDays");
                }
                else
                {
                    HideControl("APMManualOnlyLicense");
                    HideControl("APMManualOnlyLicenseExpireDays");
                }
            }
            else
            {
                HideControl("APMManualOnlyLicense");
                HideControl("APMManualOnlyLicenseExpireDays");
            }
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
            {
                // Meter verification is set outside the group here. Basic verification with an
                // enhanced core shows the row even when the group test result would not matter to
                // it.
                ShowMeterVerificationControl("MeterVerificationFeature");
                ShowControl("MeterVerificationExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                    SetNeverLabel("MeterVerificationExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.MeterVerification) != 0)
                    SetLabel("MeterVerificationExpireDays");
                else if (Device.IsFeatureEnabled("IsBasicMeterVerification"))
                    SetNeverLabel("MeterVerificationExpireDays");
            }
            else if (Device.IsFeatureEnabled("IsBasicMeterVerification") && Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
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
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
            {
                // Historian Download is set outside the group, so its row follows its own bits
                // alone.
                ShowControl("HistorianDownloadFeature");
                ShowControl("HistorianDownloadExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                    SetNeverLabel("HistorianDownloadExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.HistorianDownload) != 0)
                    SetLabel("HistorianDownloadExpireDays");
            }
            else
            {
                HideControl("HistorianDownloadFeature");
                HideControl("HistorianDownloadExpireDays");
            }
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
            {
                // Batcher is not a group term in this layout. Its row is set here regardless, so a
                // Batcher-only device shows this row while the group is neither shown nor hidden
                // by this method.
                ShowControl("BatcherFeature");
                ShowControl("BatcherExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                    SetNeverLabel("BatcherExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.Batcher) != 0)
                    SetLabel("BatcherExpireDays");
            }
            else
            {
                HideControl("BatcherFeature");
                HideControl("BatcherExpireDays");
            }
            if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FastFill) != 0 ||
                (_PermanentLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
            {
                // FastFill is not a group term either and depends only on its own two bits, with
                // no Batcher condition.
                ShowControl("FastFillFeature");
                ShowControl("FastFillExpireDays");
                if ((_PermanentLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
                    SetNeverLabel("FastFillExpireDays");
                else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.FastFill) != 0)
                    SetLabel("FastFillExpireDays");
            }
            else
            {
                HideControl("FastFillFeature");
                HideControl("FastFillExpireDays");
            }
        }

        /// <summary>
        /// This is the 4700 IS layout. Channel A is always shown as never expiring. Only Channel B,
        /// Gas Linearization or Curve Blender make the rest of the group visible.
        /// </summary>
        private void ShowLicensedFeatures4700IS()
        {
            // The 4700 IS layout reads the same four items before anything is shown.
            _expireDays = Device.ReadValue<uint>("PermanentLicenseDays");
            _tempexpireDays = Device.ReadValue<ushort>("ExpirationTimeStamp");
            _PermanentLicenseCode = Device.ReadValue<uint>("FeatureKeyCodePermanentLicense");
            _TemporaryLicenseCode = Device.ReadValue<uint>("FeatureKeyCodeLicense");
            // Channel A is set before the group test, so it is updated even when the group is
            // hidden.
            ShowControl("ChannelAFeature");
            ShowControl("ChannelAFeatureExpireDays");
            // As in the 4200 layout, this label is not fixed at Never: PermanentLicenseDays of 90
            // or less shows that day count here.
            SetNeverLabel("ChannelAFeatureExpireDays");
            // Only Channel B, Gas Linearization and Curve Blender open this group. A device
            // licensed for SIL, TMR or Net Oil Computer alone keeps the group hidden, and those
            // rows are left as they were.
            if (((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                || ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 || (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0))
            {
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                {
                    // Channel B follows its own bits once the group is open.
                    ShowControl("ChannelBFeature");
                    ShowControl("ChannelBFeatureExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetNeverLabel("ChannelBFeatureExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.ChannelB) != 0)
                        SetLabel("ChannelBFeatureExpireDays");
                }
                else
                {
                    HideControl("ChannelBFeature");
                    HideControl("ChannelBFeatureExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                {
                    ShowControl("CMFeature");
                    ShowControl("CMCurveScreenExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetNeverLabel("CMCurveScreenExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.CurveBlender) != 0)
                        SetLabel("CMCurveScreenExpireDays");
                }
                else
                {
                    HideControl("CMFeature");
                    HideControl("CMCurveScreenExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                {
                    ShowControl("GasLinearizationFeature");
                    ShowControl("GasLinearizationExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetNeverLabel("GasLinearizationExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.GasLinearization) != 0)
                        SetLabel("GasLinearizationExpireDays");
                }
                else
                {
                    HideControl("GasLinearizationFeature");
                    HideControl("GasLinearizationExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                {
                    // SIL appears only inside the group here. For example, Curve Blender plus SIL
                    // shows both rows, while SIL alone does not.
                    ShowControl("SILFeature");
                    ShowControl("SILExpireDays");
                    if ((_PermanentLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetNeverLabel("SILExpireDays");
                    else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.SIL) != 0)
                        SetLabel("SILExpireDays");
                }
                else
                {
                    HideControl("SILFeature");
                    HideControl("SILExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                {
                    // TMR is gated by IsHart, as in the 5700 IS and 4700 layouts.
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("TMRFeature");
                        ShowControl("TMRExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                            SetNeverLabel("TMRExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.TMR) != 0)
                            SetLabel("TMRExpireDays");
                    }
                    else
                    {
                        HideControl("TMRFeature");
                        HideControl("TMRExpireDays");
                    }
                }
                else
                {
                    HideControl("TMRFeature");
                    HideControl("TMRExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                {
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("APMSingleLiquidlicenseFeature");
                        ShowControl("APMSingleLiquidlicenseExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                            SetNeverLabel("APMSingleLiquidlicenseExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.APMSingle) != 0)
                            SetLabel("APMSingleLiquidlicenseExpireDays");
                    }
                    else
                    {
                        HideControl("APMSingleLiquidlicenseFeature");
                        HideControl("APMSingleLiquidlicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("APMSingleLiquidlicenseFeature");
                    HideControl("APMSingleLiquidlicenseExpireDays");
                }
                // APM manual-only follows the feature flags here, as in the 1600C layout, but only
                // inside the group.
                if ((Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed")) ||
                    (Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed")))
                {
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("APMManualOnlyLicense");
                        ShowControl("APMManualOnlyLicenseExpireDays");
                        if ((Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed")))
                            SetNeverLabel("APMManualOnlyLicenseExpireDays");
                        else if ((Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed")))
                            SetLabel("APMManualOnlyLicenseExpireDays");
                    }
                    else
                    {
                        HideControl("APMManualOnlyLicense");
                        HideControl("APMManualOnlyLicenseExpireDays");
                    }
                }
                else
                {
                    HideControl("APMManualOnlyLicense");
                    HideControl("APMManualOnlyLicenseExpireDays");
                }
                if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0 ||
                    (_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                {
                    // Net Oil Computer is shown only when licensed, when the group is open and
                    // when IsHart is off.
                    if (!Device.IsFeatureEnabled("IsHart"))
                    {
                        ShowControl("NetOilComputerFeature");
                        ShowControl("NetOilComputerExpireDays");
                        if ((_PermanentLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                            SetNeverLabel("NetOilComputerExpireDays");
                        else if ((_TemporaryLicenseCode & (uint)LicensedFeatureId.NetOilComputer) != 0)
                            SetLabel("NetOilComputerExpireDays");
                    }
                    else
                    {
                        HideControl("NetOilComputerFeature");
                        HideControl("NetOilComputerExpireDays");
                    }
                }
                else
                {
                    HideControl("NetOilComputerFeature");
                    HideControl("NetOilComputerExpireDays");
                }
            }
            else
                _DeviceWidget.HideGroup("LicensedFeatures");
        }

        /// <summary>
        /// This hides the named control only if it exists and is a ProLinkStaticTextBlock. Other
        /// names and other control types are ignored silently.
        /// </summary>
        private void HideControl(string controlName)
        {
            // The lookup result is typed as IProLinkControl, and a null result is skipped before
            // the cast.
            IProLinkControl c = _DeviceWidget.GetControl(controlName);
            if (c != null)
            {
                // The as-cast yields null for any control that is not a ProLinkStaticTextBlock, so
                // such controls are skipped here instead of causing an exception.
                Controls.ProLinkStaticTextBlock control = c as Controls.ProLinkStaticTextBlock;

                if (control != null)
                {
                    // Hiding goes through the widget rather than a property on the control, unlike
                    // the key-string controls, whose Visible property is set directly.
                    _DeviceWidget.HideControl(control);
                }
            }
        }

        /// <summary>
        /// This shows the named control only if it exists and is a ProLinkStaticTextBlock. A
        /// missing name is ignored, so a layout can list rows that a given widget does not define.
        /// </summary>
        private void ShowControl(string controlName)
        {
            // This mirrors HideControl: a null lookup result or a non-text-block control is
            // skipped without any error.
            IProLinkControl c = _DeviceWidget.GetControl(controlName);
            if (c != null)
            {
                Controls.ProLinkStaticTextBlock control = c as Controls.ProLinkStaticTextBlock;

                if (control != null)
                {
                    // The widget's ShowControl receives the cast text block, so only
                    // ProLinkStaticTextBlock controls can be shown through this helper.
                    _DeviceWidget.ShowControl(control);
                }
            }
        }

        /// <summary>
        /// This sets the meter-verification caption to the Basic or Professional text before it
        /// shows the control, so the caption is always updated each time the row is displayed.
        /// </summary>
        private void ShowMeterVerificationControl(string controlName)
        {
            // This is used only for the meter-verification caption. A lookup that fails or a
            // control of another type leaves both the caption text and the visibility unchanged.
            IProLinkControl c = _DeviceWidget.GetControl(controlName);
            if (c != null)
            {
                Controls.ProLinkStaticTextBlock control = c as Controls.ProLinkStaticTextBlock;

                if (control != null)
                {
                    // The "Basic" meter-verification text is used only when basic verification is
                    // enabled, neither the temporary nor the permanent meter-verification flag is
                    // set, and either an enhanced core or an 8XX device is present. Every other
                    // case, including a plain licence bit, gets the "Professional" text.
                    if (Device.IsFeatureEnabled("IsBasicMeterVerification") &&
                        !Device.IsFeatureEnabled("IsMeterVerificationTemporarlyLicensed") &&
                        !Device.IsFeatureEnabled("IsMeterVerificationPermanentlyLicensed") &&
                        (Device.IsFeatureEnabled("IsEnhancedCoreConnected") ||
                         Device.IsFeatureEnabled("Is8XX")))
                        control.SetLabelText(Device.ResourceProvider.GetString("SmartMeterVerificationBasic"));
                    else
                        control.SetLabelText(Device.ResourceProvider.GetString("SmartMeterVerificationProfessional"));
                    // The text is set before the control is shown, so a row that becomes visible
                    // already carries the current Basic or Professional wording.
                    _DeviceWidget.ShowControl(control);
                }
            }
        }

        /// <summary>
        /// This writes the temporary-licence remaining days into the named label. If the control is
        /// not a ProLinkStaticTextBlock, nothing happens.
        /// </summary>
        private void SetLabel(string controlName)
        {
            // This stays null unless the lookup succeeds, and it is not used outside the block
            // below.
            string text = null;
            // GetControl is called once per label. The text below is formatted even if the cast
            // then fails, in which case it is discarded.
            IProLinkControl c = _DeviceWidget.GetControl(controlName);
            if (c != null)
            {
                Controls.ProLinkStaticTextBlock control = c as Controls.ProLinkStaticTextBlock;

                // Every temporary row shows the same ExpirationTimeStamp value, because the device
                // supplies one shared count rather than one per feature. The format string comes
                // from the "ExpireDays" resource, and the value is passed as its first argument.
                text = string.Format(Device.ResourceProvider.GetString("ExpireDays"), _tempexpireDays.ToString());
                // If the control is not a static text block, the formatted text is dropped and the
                // label keeps its previous text.
                if (control != null)
                {
                    control.SetLabelText(text);
                }
            }
        }

        /// <summary>
        /// This is used for permanently licensed features. The label shows remaining days while the
        /// count is 90 or less, and otherwise shows "Never".
        /// </summary>
        private void SetNeverLabel(string controlName)
        {
            // The control is looked up once before the branch, and both branches reuse it.
            IProLinkControl c = _DeviceWidget.GetControl(controlName);

            // The permanent row shows a day count only when PermanentLicenseDays is 90 or less;
            // anything above 90 shows the "Never" text. For example, 45 shows the "ExpireDays"
            // text formatted with 45, 90 shows it formatted with 90, and 91 shows "Never". Because
            // the field is unsigned, 0 also takes the day-count branch.
            if (_expireDays <= 90)
            {
                string text = null;
                if (c != null)
                {
                    Controls.ProLinkStaticTextBlock control = c as Controls.ProLinkStaticTextBlock;

                    // _expireDays.ToString() produces a plain decimal string that becomes the
                    // first argument of the ExpireDays format. For example, 7 fills the resource
                    // placeholder with "7".
                    text = string.Format(Device.ResourceProvider.GetString("ExpireDays"), _expireDays.ToString());
                    if (control != null)
                    {
                        control.SetLabelText(text);
                    }
                }
            }
            else
            {
                // In this branch _expireDays is 91 or more. A count as high as uint.MaxValue also
                // lands here and shows the Never text.
                if (c != null)
                {
                    Controls.ProLinkStaticTextBlock control = c as Controls.ProLinkStaticTextBlock;
                    if (control != null)
                    {
                        // The Never text comes from the resource provider. Unlike in the other
                        // branch, no count is formatted into it.
                        control.SetLabelText(Device.ResourceProvider.GetString("Never"));
                    }
                }
            }
        }
    }
}
