/*
 * Fills a device-information widget with the model, board revision, core-processor label and a set
 * of True/False feature indicators. The constructor builds a map from widget item names to the
 * feature-key bits that turn each item on. InitializeSubscription and DeviceValueChanged both set
 * the model and refresh Coriolis meter-verification items, then call EnableFeatures.
 * EnableFeatures reads device feature flags and the FeatureKeyCode and writes each indicator,
 * using _StatusControl as a scratch reference. It shares featureEnabled with both callers to
 * decide whether the Features group is shown. BeforeReadItems relabels the core-processor group,
 * and AfterSubscribe and AfterReadItems patch the board revision and the software version shown.
 */
using ProLink.Core;
using ProLink.Core.Client;
using GALRAVIO.Device;
using System.Collections.Generic;
using System;

namespace ProLink.DeviceUI
{
    public class DeviceInfoMediator : WidgetMediatorBase
    {
        #region Fields
        /// <summary>
        /// Maps widget item names to the FeatureKey bits that the device's FeatureKeyCode must
        /// contain for that item to show True. EnableFeatures walks every entry, so an item name
        /// missing here is never set from the key code.
        /// </summary>
        private readonly Dictionary<string, FeatureKey> _featureKeyCodeItems = new Dictionary<string, FeatureKey>();
        /// <summary>
        /// Written by InitializeSubscription, DeviceValueChanged and EnableFeatures, and never
        /// reset at the start of a call. Whichever write comes last decides whether the Features
        /// group is shown, so a true from an earlier update stays until some branch writes false.
        /// </summary>
        private bool featureEnabled = false;
        /// <summary>
        /// Scratch reference for the widget item being written; each block reassigns it with
        /// GetItem before use.
        /// </summary>
        private DataItem _StatusControl = null;
        /// <summary>
        /// Second scratch reference for EnableEnhancedDensity and EnableAPI2540, so _StatusControl
        /// can keep the ConcentrationMeasurement item while these are written.
        /// </summary>
        private DataItem _StatusControlNoServiceLicense = null;
        #endregion

        public DeviceInfoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            // Dictionary.Add throws on a duplicate key, so each item name may be added only once,
            // though two names may share one FeatureKey.
            _featureKeyCodeItems.Add("AdvancedDiagnosticBlock", FeatureKey.FK_ADV_DIAGOSTIC_BLK);
            // Since feature key code value for FCFEATURE and FUELFEATURE is same, 
            // but KeyCode (ie value) is different depending on the Transmitter software version.
            // Hence we already got the value (ie KeyCode) from "FuelConsumptionFeature" 
            // item should be used.
            _featureKeyCodeItems.Add("FCFeature", FeatureKey.FK_FUEL_EFFICIENCY);
            _featureKeyCodeItems.Add("FieldbusPIDFunctionBlock", FeatureKey.FK_PID_FUNCTION_BLOCK);
            _featureKeyCodeItems.Add("Batcher", FeatureKey.FK_BATCHER);
            _featureKeyCodeItems.Add("MeterVerification", FeatureKey.FK_METER_VERIFY);
            _featureKeyCodeItems.Add("NetOilComputer", FeatureKey.FK_NOC);
            _featureKeyCodeItems.Add("FrequencyInputOnly", FeatureKey.FK_FREQ_INPUT_ONLY);
            _featureKeyCodeItems.Add("FuelConsumptionFeature", FeatureKey.FK_FUEL_EFFICIENCY);
            // Marine bunkering is mapped for an enhanced core processor at software revision 78 or
            // later, or failing that when the named service licence is valid. The else-if means
            // MarineFeature runs at most once, which matters because a second Add of the same name
            // would throw.
            if (dataConfiguration != null && dataConfiguration.Context.Device.Identity.DeviceTypeCode == (uint)DeviceType.Enhanced_Core_Processor && dataConfiguration.Context.Device.Identity.SoftwareRevision >= 78)
            {
                MarineFeature();
            }
            else if ( dataConfiguration.Context.LicenseService.IsValid("VelledexService"))
            {
                MarineFeature();
            }
            _featureKeyCodeItems.Add("CustodyTransfer", FeatureKey.FK_CUSTODY_TRANSFER);
            _featureKeyCodeItems.Add("TMRFeature", FeatureKey.FK_TRANSIENT_MIST_REMEDIATION);
            _featureKeyCodeItems.Add("TBRFeature", FeatureKey.FK_TBR);
            _featureKeyCodeItems.Add("PVRFeature", FeatureKey.FK_PVR);
            _featureKeyCodeItems.Add("GasLinearization", FeatureKey.FK_GAS_LINEARIZATION);
        }

        /// <summary>
        /// Adds the single marine bunkering entry; it is kept separate so the constructor can add
        /// it under either of its two conditions.
        /// </summary>
        private void MarineFeature()
        {
            _featureKeyCodeItems.Add("MarineBunkering", FeatureKey.FK_MARINE_BUNKERING);
        }
        #region Overrides of WidgetMediatorBase
        
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            string tempModel = Device.DeviceName.ToString();

            // The model text comes from the device identity; DeviceValueChanged repeats this so
            // the model follows later identity changes.
            _DeviceWidget.SetValue("DeviceModel", Device.Identity.DeviceName);

            // A PM_Coriolis device shows board revision 0 from the start; AfterSubscribe does the
            // same for any device whose subscribed BoardRevision comes back null.
            if (Device.Identity.DeviceTypeCode == (uint)DeviceType.PM_Coriolis)
            {
                _DeviceWidget.SetValue("BoardRevision", 0);
            }
            if (Device.Identity.DeviceTypeCode == (uint)DeviceType.Coriolis)
            {
                // Only a simulated or offline Coriolis sets MeterVerificationFeature from feature
                // flags here. The item is made visible only when one of the listed
                // meter-verification flags is set; otherwise only its value becomes False and its
                // visibility is left as it was.
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    _StatusControl = _DeviceWidget.GetItem("MeterVerificationFeature");
                    if (_StatusControl != null)
                    {
                        if (Device.IsFeatureEnabled("MeterVerify") || Device.IsFeatureEnabled("Is16483TBRAndSMV")
                            || Device.IsFeatureEnabled("Is16483SMV") || Device.IsFeatureEnabled("Is22701PVRAndSMV")
                            || Device.IsFeatureEnabled("Is22706TMRAndSMV") || Device.IsFeatureEnabled("Is25699TBRAndSMV"))
                        {
                            _StatusControl.Visible = true;
                            _StatusControl.SetValue("True");
                            featureEnabled = true;
                        }
                        else
                        {
                            _StatusControl.SetValue("False");
                            featureEnabled = false;
                        }
                    }
                }
            }
            // EnableFeatures runs last, so its own writes to featureEnabled and its show or hide
            // of the Features group override what the block above decided.
            EnableFeatures();
        }

        private void EnableFeatures()
        {
            // Nothing below runs for a HART connection, so every feature indicator and the
            // Features group keep whatever state they already had.
            if (!Device.IsFeatureEnabled("IsHart"))
            {
                // PM_Coriolis takes a short path of its own: three items set from the ED, API and
                // TBR ETO flags, then the Features group decision. It returns before the key-code
                // and 5700TC handling.
                if (Device.Identity.DeviceTypeCode == (uint)DeviceType.PM_Coriolis)
                {
                    // The three flags are read once and reused for the three matching items.
                    bool ed = Device.IsFeatureEnabled("ED");
                    bool api = Device.IsFeatureEnabled("API");
                    bool IsTBRETO = Device.IsFeatureEnabled("IsTBRETOEnabled");

                    _StatusControl = _DeviceWidget.GetItem("EnableEnhancedDensity");
                    if (_StatusControl != null)
                    {
                        // In this branch featureEnabled only ever becomes true; a false flag
                        // leaves it as it was.
                        if (ed)
                        {
                            _StatusControl.SetValue("True");
                            featureEnabled = true;
                        }
                        else
                        {
                            _StatusControl.SetValue("False");
                        }
                    }

                    _StatusControl = _DeviceWidget.GetItem("EnableAPI2540");
                    if (_StatusControl != null)
                    {
                        if (api)
                        {
                            _StatusControl.SetValue("True");
                            featureEnabled = true;
                        }
                        else
                        {
                            _StatusControl.SetValue("False");
                        }
                    }
                    _StatusControl = _DeviceWidget.GetItem("EnableMVDTBR");
                    if (_StatusControl != null)
                    {
                        if (IsTBRETO)
                        {
                            _StatusControl.SetValue("True");
                            featureEnabled = true;
                        }
                        else
                        {
                            _StatusControl.SetValue("False");
                        }
                    }

                    // Because this branch never writes false, the group stays shown if any earlier
                    // call left featureEnabled true.
                    if (featureEnabled)
                        _DeviceWidget.ShowGroup("Features");
                    else
                        _DeviceWidget.HideGroup("Features");
                    return;
                }

                // UserEnableAPI, UserEnableAPIFeature and PetroleumMeasurement all mirror the API
                // flag, and UserEnableCM mirrors ED. None of these four touch featureEnabled.
                _StatusControl = _DeviceWidget.GetItem("UserEnableAPI");
                if (_StatusControl != null)
                {
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }

                _StatusControl = _DeviceWidget.GetItem("UserEnableCM");
                if (_StatusControl != null)
                {
                    if (Device.IsFeatureEnabled("ED"))
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }

                _StatusControl = _DeviceWidget.GetItem("UserEnableAPIFeature");
                if (_StatusControl != null)
                {
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }
                _StatusControl = _DeviceWidget.GetItem("PetroleumMeasurement");
                if (_StatusControl != null)
                {
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }

                object TempValue = null;

                // The key code is used only when the device configuration defines a FeatureKeyCode
                // tag and the read returns a non-null value. Otherwise every item named in
                // _featureKeyCodeItems keeps its earlier value.
                if (Device.NDDADeviceConfiguration.GetDataItemTag("FeatureKeyCode") != null)
                {
                    Device.Read("FeatureKeyCode", out TempValue);

                    if (TempValue != null)
                    {
                        // The code is read again as a uint for the bit test; the object read above
                        // only serves as the presence check.
                        uint ActualKeyCode = Device.ReadValue<uint>("FeatureKeyCode"); 
                        // Every mapped name that has a widget item is written, and names without
                        // one are skipped. featureEnabled is written per item, so after the loop
                        // it reflects the last item the loop wrote.
                        foreach (string device in _featureKeyCodeItems.Keys)
                        {
                            FeatureKey featureKey = _featureKeyCodeItems[device];
                            _StatusControl = _DeviceWidget.GetItem(device);
                            if (_StatusControl != null)
                            {
                                // Every bit of the key must be present. For example, a key of 0x4
                                // against a code of 0x6 gives 0x6 & 0x4 = 0x4, so True; against a
                                // code of 0x3 it gives 0, so False.
                                if ((ActualKeyCode & (uint)featureKey) == (uint)featureKey)
                                {
                                    _StatusControl.SetValue("True");
                                    featureEnabled = true;
                                    // Meter verification is hidden unless an enhanced core or an
                                    // 8XX is connected.
                                    if(featureKey.ToString() == "FK_METER_VERIFY" && !Device.IsFeatureEnabled("IsEnhancedCoreConnected") && !Device.IsFeatureEnabled("Is8XX"))
                                    {
                                        // Without an enhanced core or an 8XX, the item is hidden
                                        // even though its bit is set, and it does not count toward
                                        // showing the Features group.
                                        _StatusControl.Visible=false;
                                        featureEnabled = false;
                                    } else if(featureKey.ToString() == "FK_METER_VERIFY") { 
                                        if (Device.IsFeatureEnabled("IsMeasurementConfidence")|| Device.IsFeatureEnabled("IsMCValnelioV623")) {
                                            _StatusControl.Visible = true;
                                            _DeviceWidget.ShowGroup("MeterVerificationFeatureLayout");
                                        }
                                    }
                                    // For a simulated or offline Coriolis whose key code, compared
                                    // as decimal text, is one of the two listed values, gas
                                    // linearization is forced to False even though its bit is set.
                                    if (Device.Identity.DeviceTypeCode == (uint)DeviceType.Coriolis &&
                                     (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")) &&
                                    (ActualKeyCode.ToString() == "516" || ActualKeyCode.ToString() == "8708") && featureKey == FeatureKey.FK_GAS_LINEARIZATION)
                                    {
                                        _StatusControl.SetValue("False");
                                        featureEnabled = false;
                                    }
                                }
                                else
                                {
                                    if (featureKey.ToString() == "FK_METER_VERIFY")
                                    {
                                        // && binds tighter than ||, so this reads (not MC and
                                        // simulation) or ((MC or MCValnelio) and not simulation); in
                                        // those cases the item is hidden instead of set to False.
                                        if (!Device.IsFeatureEnabled("IsMeasurementConfidence") && Device.IsFeatureEnabled("IsSimulation") || ((Device.IsFeatureEnabled("IsMeasurementConfidence")|| Device.IsFeatureEnabled("IsMCValnelioV623")) && (!Device.IsFeatureEnabled("IsSimulation"))))
                                        {
                                            _StatusControl.Visible = false;
                                            _DeviceWidget.HideGroup("MeterVerificationFeatureLayout");
                                        } else {
                                            // In the remaining cases the item stays visible and
                                            // shows False.
                                            featureEnabled = false;
                                            _StatusControl.SetValue("False");
                                        }
                                    }
                                    else
                                    {
                                        featureEnabled = false;
                                        _StatusControl.SetValue("False");
                                    }
                                }
                            }
                        }
                    }
                }
            
                // For 5700TC
                bool polledDensity = Device.IsFeatureEnabled("ED");
                bool senseicCalculation = Device.IsFeatureEnabled("API");
                bool tbrCalculation = Device.IsFeatureEnabled("IsTBRETOEnabled");
                bool pvrCalculation = Device.IsFeatureEnabled("IsPVREnabled");
                bool tmrCalculation = Device.IsFeatureEnabled("IsTMREnabled");
                bool linearize = Device.IsFeatureEnabled("GasLinearization");
                bool fcFeature = Device.IsFeatureEnabled("FCFeature");
                bool fuelFlow = Device.IsFeatureEnabled("FuelConsumptionFeature");
                // The ETO, SMV and coil flags stay false unless the device is a Coriolis, so on
                // other types the TMR, TBR and PVR bits follow only the calculation flags.
                bool tmrETO18922        = false;
                bool tmrSMV             = false;
                bool pvrETO22166        = false;
                bool pvrSMV             = false;
                bool tbrETO0            = false;
                bool tbrSMV             = false;
                bool IsTBRCoilEnabled   = false;
                bool IsTMRCoilEnabled   = false;
                bool IsPVRCoilEnabled   = false;

                if (Device.Identity.DeviceTypeCode == (uint)DeviceType.Coriolis)
                {
                    tmrETO18922 = Device.IsFeatureEnabled("IsTMRETO18922");
                    tmrSMV = Device.IsFeatureEnabled("Is22706TMRAndSMV");
                    pvrETO22166 = Device.IsFeatureEnabled("IsPVRETO22166");
                    pvrSMV = Device.IsFeatureEnabled("Is22701PVRAndSMV");
                    tbrETO0 = Device.IsFeatureEnabled("Is0TBR");
                    tbrSMV = Device.IsFeatureEnabled("Is16483TBRAndSMV");
                    IsTBRCoilEnabled = Device.IsFeatureEnabled("IsTBRCoilEnabled");
                    IsTMRCoilEnabled = Device.IsFeatureEnabled("IsTMRCoilEnabled");
                    IsPVRCoilEnabled = Device.IsFeatureEnabled("IsPVRCoilEnabled");
                }

                 // Each of the three bit items shows True when any one of its four related flags
                 // is set.
                 _StatusControl = _DeviceWidget.GetItem("EnableTMRbit");
                if (_StatusControl != null)
                {
                    if (tmrCalculation || tmrETO18922 || tmrSMV || IsTMRCoilEnabled)
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }

                _StatusControl = _DeviceWidget.GetItem("EnableTBRbit");
                if (_StatusControl != null)
                {
                    if (tbrCalculation || tbrETO0 || tbrSMV || IsTBRCoilEnabled)
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }

                _StatusControl = _DeviceWidget.GetItem("EnablePVRbit");
                if (_StatusControl != null)
                {
                    if (pvrCalculation || pvrETO22166 || pvrSMV || IsPVRCoilEnabled)
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }

                // FCFeature may already have been set in the key-code loop, and this write
                // replaces it. It shows True from the FCFeature flag, or from the fuel-consumption
                // flag, but the latter only on a plain core processor.
                _StatusControl = _DeviceWidget.GetItem("FCFeature");
                if (_StatusControl != null)
                {
                    if (fcFeature || (fuelFlow && this._DeviceWidget.Device.Identity.DeviceTypeCode == (uint)DeviceType.Core_Processor))
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }

                _StatusControl = _DeviceWidget.GetItem("ConcentrationMeasurement");
                // ConcentrationMeasurement and EnableEnhancedDensity both mirror the ED flag, held
                // in two references so each can be null-checked on its own.
                _StatusControlNoServiceLicense = _DeviceWidget.GetItem("EnableEnhancedDensity");

                if (_StatusControl != null)
                {
                    if (polledDensity)
                    {
                        _StatusControl.SetValue("True");
                    }
                    else
                    {
                        _StatusControl.SetValue("False");
                    }
                }

                if (_StatusControlNoServiceLicense != null)
                {
                    if (polledDensity)
                    {
                        _StatusControlNoServiceLicense.SetValue("True");
                    }
                    else
                    {
                        _StatusControlNoServiceLicense.SetValue("False");
                    }
                }

                _StatusControlNoServiceLicense = _DeviceWidget.GetItem("EnableAPI2540");
                if (_StatusControlNoServiceLicense != null)
                {
                    if (Convert.ToBoolean(senseicCalculation))
                    {
                        _StatusControlNoServiceLicense.SetValue("True");
                    }
                    else
                    {
                        _StatusControlNoServiceLicense.SetValue("False");
                    }
                }

                // On an enhanced core processor the valve switch is set first. The TMR bit item is
                // then rewritten from the TMR flag alone, replacing the value computed above from
                // the four TMR flags.
                if (Device.Identity.DeviceTypeCode == (uint)DeviceType.Enhanced_Core_Processor)
                {
                    SetValveSwitchValue();

                    bool tmrCalcEnabled = Device.IsFeatureEnabled("TMR");

                    _StatusControl = _DeviceWidget.GetItem("EnableTMRbit");
                    if (_StatusControl != null)
                    {
                        if (tmrCalcEnabled)
                        {
                            _StatusControl.SetValue("True");
                        }
                        else
                        {
                            _StatusControl.SetValue("False");
                        }
               
                    }
                }
                // This is the final show or hide for this path. It reflects the last write to
                // featureEnabled, including writes from the key-code loop and from the calling
                // method.
                if (featureEnabled)
                    _DeviceWidget.ShowGroup("Features");
                else
                    _DeviceWidget.HideGroup("Features");
            }

        }
        /// <summary>
        /// Writes 1 to ValveSwitch only when marine bunkering is enabled, WorldAreaCode reads as 1
        /// and DIAStartStopAllTotalization reads as 98. Any other combination writes 0, and a null
        /// WorldAreaCode read leaves the item untouched.
        /// </summary>
        private void SetValveSwitchValue()
        {
            object PMD = null;

            Device.Read("WorldAreaCode", out PMD);
            if (PMD != null)
            {
                int valveSwitchValue = Device.ReadValue<int>("DIAStartStopAllTotalization");
                if (Device.IsFeatureEnabled("MarineBunkering") && Convert.ToInt32(PMD) == 1 && valveSwitchValue == 98)
                    _DeviceWidget.SetValue("ValveSwitch", 1);
                else
                    _DeviceWidget.SetValue("ValveSwitch", 0);
            }
        }
        /// <summary>
        /// Returns true for the listed device type codes and false for every other code.
        /// BeforeReadItems uses it to choose the EnhancedCoreProcessor label instead of
        /// 800ECPLabel.
        /// </summary>
        public bool NotApplicableDevices()
        {
            var deviceType = Device.Identity.DeviceTypeCode;

            switch (deviceType)
            {
                case 22:
                case 23:
                case 52:
                case 53:
                case 54:
                case 55:
                case 57:
                case 58:
                case 59:
                case 61:
                    return true;
                default:
                    break;
            }
            return false;
        }
        /// <summary>
        /// Picks the core-processor group label before each read. With an enhanced core connected,
        /// or in simulation or offline mode, NotApplicableDevices decides the label. A ZenbeLio
        /// F-series pulse device whose attached core reads type code 61 gets CoreProcessor. Any
        /// other device gets NoCoreProcessor when transmitter communication has failed, and
        /// 700CPLabel otherwise.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            var group = _DeviceWidget.GetControl("LayoutCoreProcessorWidget");
            var deviceTypeCodeForAttachedCore = Device.ReadValue<uint>("DeviceTypeCodeForAttachedCore");
            // The as-cast yields null for any other control type, and then no label is changed.
            var layoutGroupControl = group as ProLink.Controls.ProLinkGroupControl;

            if (layoutGroupControl != null)
            {
                if (Device.IsFeatureEnabled("IsEnhancedCoreConnected") || Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {

                    if (!NotApplicableDevices())
                    {

                        layoutGroupControl.SetLabel("800ECPLabel");
                        layoutGroupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("800ECPLabel");
                    }
                    else
                    {
                        layoutGroupControl.SetLabel("EnhancedCoreProcessor");
                        layoutGroupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("EnhancedCoreProcessor");
                    }
                }
                else if (Device.Identity.DeviceTypeCode == (uint)DeviceType.ZenbeLio_F_Series_Pulse 
                    && deviceTypeCodeForAttachedCore == 61)
                {
                    layoutGroupControl.SetLabel("CoreProcessor");
                    layoutGroupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("CoreProcessor");
                }
                else
                {
                    var isXmtCommFail = Device.ReadValue<bool>("A026_Sensor_XmtrCommFailure_Active");
                    layoutGroupControl.SetLabel(isXmtCommFail ? "NoCoreProcessor" : "700CPLabel");
                    layoutGroupControl.Definition.Label = isXmtCommFail ? _DeviceWidget.ResourceProvider.GetString("NoCoreProcessor") : _DeviceWidget.ResourceProvider.GetString("700CPLabel");
                }
            }
        }
        /// <summary>
        /// On each device value change the model and the Coriolis MeterVerification_ECP item are
        /// refreshed, then EnableFeatures recomputes every indicator and the Features group.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            _DeviceWidget.SetValue("DeviceModel", Device.Identity.DeviceName);

            if (Device.Identity.DeviceTypeCode == (uint)DeviceType.Coriolis)
            {
                object TempValue = null;
                 Device.Read("MeterVerificationEnable", out TempValue);
                _StatusControl = _DeviceWidget.GetItem("MeterVerification_ECP");
                if (_StatusControl != null)
                {
                    // Shows True when any listed SMV flag is set or MeterVerificationEnable reads
                    // as true; Convert.ToBoolean returns false for a null read value.
                    if (Device.IsFeatureEnabled("Is16483TBRAndSMV") || Device.IsFeatureEnabled("Is16483SMV")
                        || Device.IsFeatureEnabled("Is22701PVRAndSMV") || Device.IsFeatureEnabled("Is22706TMRAndSMV")
                        || Device.IsFeatureEnabled("Is25699TBRAndSMV") || Device.IsFeatureEnabled("Is25699NotTBRAndSMV") || Convert.ToBoolean(TempValue))
                    {
                        _StatusControl.Visible = true;
                        _StatusControl.SetValue("True");
                        featureEnabled = true;
                    }
                    else
                    {
                        // Visibility is not changed here, so an item made visible earlier stays
                        // visible and shows False.
                        _StatusControl.SetValue("False");
                    }
                }
            }
            EnableFeatures();


        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // A BoardRevision that arrives as null is shown as 0 instead.
            if (eventArgs.ItemValueResultCollection.Contains("BoardRevision"))
            {
                if (eventArgs.ItemValueResultCollection["BoardRevision"].Value == null)
                {
                    _DeviceWidget.SetValue("BoardRevision", 0);
                }
            }
            _DeviceWidget.ClearAllHotItems();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                // Get the actual xmtr version from the device identity.
                float actualSwRev = Device.Identity.SoftwareRevision;
                // Only in simulation or offline mode does the identity revision replace whatever
                // value the read produced for this item.
                _DeviceWidget.SetValue("TransmitterSoftwareVersionNumber", actualSwRev);
            }
        }

        #endregion

    }
}
