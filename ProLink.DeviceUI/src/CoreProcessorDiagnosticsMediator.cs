/*
 * Drives the core processor diagnostics widget, adapting captions, units and controls to the
 * connected device. Before each read, it picks the caption of the "Core" group from the device
 * type code, the attached core's type code and feature flags, and it shows or hides the restore
 * control; the same show/hide rule also runs after each user edit. Read and subscription results
 * pass through UpdateDynamicUnit, which binds temperature and voltage controls to a unit chosen by
 * the GetUnit helpers, and DSPBasicCalcUpdateRate values are mirrored into DSPCalcUpdateRate.
 * Writes of SensorFailureTimeoutTime are rescaled before they go out, and device changes refresh
 * the reset timestamp label and a derived RTD resistance.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Infrastructure;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Core Processor's Diagnostic Mediator class as Diagnostics section is common to all coriolis
    /// </summary>
    public class CoreProcessorDiagnosticsMediator : WidgetMediatorBase, IWidgetMediator
    {
        #region -- members--
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="name">window name</param>
        /// <param name="dataConfiguration">device configuration</param>
        /// <param name="widgetDefinition">widget definition</param>
        public CoreProcessorDiagnosticsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Base handling runs first, and the restore control's visibility is then recomputed
            // after every user edit, whichever item changed.
            base.UserValueChanged(sender, eventArgs);
            IProLinkControl restoreEditableFieldsControl = _DeviceWidget.GetControl("RestoreEditableFields");
            if (restoreEditableFieldsControl != null)
            {
                // The restore control appears only when the widget has unsaved edits and the
                // VelledexService license is valid. The same rule is applied again on read.
                if (_DeviceWidget.IsDirty && _DeviceWidget.Context.LicenseService.IsValid("VelledexService"))
                {
                    _DeviceWidget.ShowControl(restoreEditableFieldsControl);
                }
                else
                {
                    _DeviceWidget.HideControl(restoreEditableFieldsControl);
                }
            }
        }

        /// <summary>
        /// Returns true only for the listed device type codes, and any other code, including an
        /// unknown one, gives false. BeforeReadItems uses it inside the enhanced core branch to
        /// choose the "EnhancedCoreProcessor" caption over "800ECPLabel".
        /// </summary>
        public bool NotApplicableDevices()
        {
            bool retValue = false;
            switch (Device.Identity.DeviceTypeCode)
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
                    retValue = true;
                    break;
            }
            return retValue;
        }
        /// <summary>
        /// Lists the device type codes whose caption in BeforeReadItems depends on the sensor
        /// communication failure flag; one entry comes from the DeviceType enum rather than a
        /// literal. Code 43 is on this list, but BeforeReadItems handles it earlier when its
        /// attached core reports 61.
        /// </summary>
        public bool InternalCPApplicableDevices()
        {
            bool retValue = false;
            switch (Device.Identity.DeviceTypeCode)
            {

                case 36:
                case 37:
                case 38:
                case 39:
                case 41:
                case 42:
                case 43:
                case (int)DeviceType.eLow_Flow_730:
                case 65:
                case 361:
                    retValue = true;
                    break;
            }
            return retValue;
        }
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            try
            {
                IProLinkControl restoreEditableFieldsControl = _DeviceWidget.GetControl("RestoreEditableFields");
                IProLinkControl coreControl = _DeviceWidget.GetControl("Core");
                // This read happens before the group control is checked, so a failed read aborts
                // the whole method, including the restore and reset control steps, and is only
                // logged.
                uint coreCPType = Device.ReadValue<uint>("DeviceTypeCodeForAttachedCore");
                ProLinkGroupControl groupControl = coreControl as ProLinkGroupControl;
                // The branches are tried in order and the first match wins. The three explicit
                // device type checks therefore take priority over the feature-based enhanced core
                // branch, and the check for code 43 with core 61 must stay ahead of
                // InternalCPApplicableDevices, which also contains 43. If nothing matches, the
                // group keeps the caption it already had.
                if (groupControl != null)
                {
                    //Neptune
                    if (Device.Identity.DeviceTypeCode == (int)DeviceType.eNeptune)
                    {
                        //Neptune ECP
                        groupControl.SetLabel("820ECPLabel");
                        // Each caption is set twice: SetLabel gets the resource key and
                        // Definition.Label gets the string resolved by the widget's resource
                        // provider. Both must change together when a caption changes.
                        groupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("820ECPLabel");
                    }//Dynamic check for CPU Topaz 700 Total Support CPU
                    else if (Device.Identity.DeviceTypeCode == (int)DeviceType.eT700)
                    {
                        groupControl.SetLabel("700CPLabel");
                        groupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("700CPLabel");
                    }
                    //Dynamic check for CPU Atlas
                    else if (Device.Identity.DeviceTypeCode == (int)DeviceType.eAtlas)
                    {
                        groupControl.SetLabel("800ECPLabel");
                        groupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("800ECPLabel");
                    }
                    else if ((Device.IsFeatureEnabled("IsEnhancedCoreConnected") && Device.Identity.DeviceTypeCode != (int)DeviceType.eNeptune && (Device.Identity.DeviceTypeCode != (int)DeviceType.eGemini2000 || coreCPType != (int)DeviceType.eGemini2000Clean)) ||
                        Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                    {
                        // This branch is taken when an enhanced core is connected, except for a
                        // Gemini 2000 device whose attached core reports the Gemini2000Clean type.
                        // It is also taken whenever the device is simulated or offline, whatever
                        // its type. A non-simulated, online Gemini 2000 with a Gemini2000Clean
                        // core therefore falls through to the 824A caption below.
                        if (NotApplicableDevices())
                        {
                            groupControl.SetLabel("EnhancedCoreProcessor");
                            groupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("EnhancedCoreProcessor");
                        }
                        else
                        {
                            //8xx ECP
                            groupControl.SetLabel("800ECPLabel");
                            groupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("800ECPLabel");
                        }

                    }
                    //Dynamic check for Gemini 2000 CPU
                    else if (Device.Identity.DeviceTypeCode == (int)DeviceType.eGemini2000 && coreCPType == (int)DeviceType.eGemini2000Clean)
                    {
                        // Reached for a Gemini 2000 device with a Gemini2000Clean core that is
                        // neither simulated nor offline, because the enhanced core branch above
                        // excludes exactly that pair.
                        groupControl.SetLabel("824ACPLabel");
                        groupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("824ACPLabel");

                    }
                    else if (Device.Identity.DeviceTypeCode == 43 && coreCPType == 61)
                    {
                        groupControl.SetLabel("EnhancedCoreProcessor");
                        groupControl.Definition.Label = _DeviceWidget.ResourceProvider.GetString("EnhancedCoreProcessor");

                    }
                    else if (InternalCPApplicableDevices())
                    {
                        bool flag = Device.ReadValue<bool>("A026_Sensor_XmtrCommFailure_Active");
                        groupControl.SetLabel(flag ? "CoreProcessor" : "700CPLabel");
                        groupControl.Definition.Label = flag ? _DeviceWidget.ResourceProvider.GetString("CoreProcessor") : _DeviceWidget.ResourceProvider.GetString("700CPLabel");
                    }
                    else if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == (int)DeviceType.eGemini2000 || Device.Identity.DeviceTypeCode == (int)DeviceType.eMVU || Device.Identity.DeviceTypeCode == (int)DeviceType.eMVU750)
                    {
                        // Gen5, Gemini 2000, MVU and MVU750 devices not matched earlier read a
                        // differently named failure item. The flag maps to the caption the same
                        // way as in the branch above: true gives "CoreProcessor" and false gives
                        // "700CPLabel".
                        bool flag = Device.ReadValue<bool>("7_SensorXmtrCommFailure");
                        groupControl.SetLabel(flag ? "CoreProcessor" : "700CPLabel");
                        groupControl.Definition.Label = flag ? _DeviceWidget.ResourceProvider.GetString("CoreProcessor") : _DeviceWidget.ResourceProvider.GetString("700CPLabel");
                    }

                }

                if (restoreEditableFieldsControl != null)
                {
                    if (_DeviceWidget.IsDirty && _DeviceWidget.Context.LicenseService.IsValid("VelledexService"))
                    {
                        _DeviceWidget.ShowControl(restoreEditableFieldsControl);
                    }
                    else
                    {
                        _DeviceWidget.HideControl(restoreEditableFieldsControl);
                    }
                }
                // Only the Low Flow 730 type below software revision 30 has its reset control
                // disabled, and the restore control variable is reused to hold it. Nothing here
                // re-enables the control in other cases.
                if (Device.Identity.DeviceTypeCode == (int)DeviceType.eLow_Flow_730 && Device.Identity.SoftwareRevision < 30)
                {
                    restoreEditableFieldsControl = _DeviceWidget.GetControl("ResetLifetimeStatistics");
                    if (restoreEditableFieldsControl != null)
                        restoreEditableFieldsControl.Enabled = false;
                }

            }
            catch (Exception ex)
            {
                // A failure in caption, visibility or reset handling is logged with the exception
                // and swallowed, and the steps after the failing one are skipped.
                log.Error("CoreProcessor Method", ex);
            }
        }


        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Runs after base subscription setup, so the rate item gets its enumeration each time
            // subscriptions are initialised.
            SetDSPUpdateRateEnumeration();
        }

        private void SetDSPUpdateRateEnumeration()
        {
            try
            {
                // If the item is missing or is not an EnumDataItem, or the enumeration is not
                // found, nothing is attached and no error is logged.
                EnumDataItem control = _DeviceWidget.GetItem("DSPBasicCalcUpdateRate") as EnumDataItem;
                if (control != null)
                {
                    EnumerationDefinition itemDefinition = Device.NDDADeviceConfiguration.GetEnumeration("DSPBasicCalcUpdateRateValueEnumeration");
                    if (itemDefinition != null)
                        control.AttachEnumeration(itemDefinition);
                }

            }
            catch (Exception ex)
            {
                log.Error(" Error while executing SetDSPUpdateRateEnumeration", ex);
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            // Base processing runs first, and the rescaled value then replaces the entry in the
            // collection that is being written.
            base.BeforeWriteItems(source, eventArgs);
            try
            {
                if (eventArgs.ItemValueCollection.Contains("SensorFailureTimeoutTime"))
                {
                    ItemValue result = eventArgs.ItemValueCollection["SensorFailureTimeoutTime"];
                    // The entered value is divided by 0.0625 and truncated toward zero to an int:
                    // 2.0 becomes 32, and 1.03 becomes 16 (16.48 truncated). If the value cannot
                    // be converted to double, the exception is logged and the entry keeps its
                    // original value.
                    double dGemini2000NonLinearScaleFactor = 0.0625;
                    int dGemini2000NonLinearFactor = (int)(Convert.ToDouble(result.Value) / dGemini2000NonLinearScaleFactor);
                    result.Value = dGemini2000NonLinearFactor;
                }
            }
            catch (Exception ex)
            {
                log.Error(" Error while executing Core Processor's Methods", ex);
            }
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            try
            {
                // Each result is matched to a widget item by name. A DSPBasicCalcUpdateRate result
                // is copied into DSPCalcUpdateRate and that item's hot flag is cleared, whether or
                // not the source item is hot.
                foreach (ItemValueResult item in eventArgs.ItemValueResultCollection)
                {

                    DataItem dataitem = _DeviceWidget.GetItem(item.Name);
                    if (dataitem != null)
                    {
                        if (dataitem.Name == "DSPBasicCalcUpdateRate")
                        {

                            _DeviceWidget.SetValue("DSPCalcUpdateRate",
                                                                item.Value);
                            _DeviceWidget.ClearHotItem("DSPCalcUpdateRate");

                        }
                    }
                    // Unit binding runs for results that have no widget item or whose item is not
                    // hot, and it is skipped for hot items.
                    if (dataitem == null || !dataitem.IsHot)
                        UpdateDynamicUnit(item);
                }

                //If device is NE Device then show reset all timestamp instead of Reset all Lifetime statisticts
                if (Device.Identity.DeviceTypeCode == 70 ||
                    Device.Identity.DeviceTypeCode == 71 ||
                    Device.Identity.DeviceTypeCode == 72 ||
                    Device.Identity.DeviceTypeCode == 73 ||
                    Device.Identity.DeviceTypeCode == 74 ||
                    Device.Identity.DeviceTypeCode == (int)DeviceType.eGemini2000 ||
                    Device.Identity.DeviceTypeCode == (int)DeviceType.eMVU750 ||
                    Device.Identity.DeviceTypeCode == 82)
                {

                    // The label is rewritten only for this widget name and only for the type codes
                    // listed above. Unlike the list in DeviceValueChanged, this one does not
                    // include 78.
                    if (_DeviceWidget.Name == "LifetimeStatisticsCore800PropertyWidget")
                    {
                        // The timestamp is read from the device and passed as the argument to the
                        // localized resource, which acts as the format string. A malformed
                        // resource throws, and the exception is caught and logged below.
                        string Resettimestamp = Device.ReadValue<string>("ResetAllTimestamp");
                        //change the label and file CMFMaintenancePropertyView
                        IProLinkControl resetControl = _DeviceWidget.GetControl("ResetAllTimestampLabel");
                        if (resetControl != null)
                        {
                            var value = resetControl as ProLinkStaticTextBlock;

                            if (value != null)
                            {
                                //Assumption: Other DEv will have xaml  for Blank  line above the Label  i.e  ""
                                //and NE will have default one line instead of blank.
                                value.SetLabelText(string.Format(Device.ResourceProvider.GetString("ResetAllLifetimeStatistics"), Resettimestamp));
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                log.Error(" Error while executing Core Processor's Methods", ex);
            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            //If device is NE Device then show reset all timestamp instead of Reset all Lifetime statisticts
            if (eventArgs.Item.Name == "ResetAllTimestamp")
            {
                // Reacts only to ResetAllTimestamp changes, rebuilding the label the same way as
                // AfterReadItems; code 78 is also accepted here.
                if (Device.Identity.DeviceTypeCode == 70 ||
                    Device.Identity.DeviceTypeCode == 71 ||
                    Device.Identity.DeviceTypeCode == 72 ||
                    Device.Identity.DeviceTypeCode == 73 ||
                    Device.Identity.DeviceTypeCode == 74 ||
                    Device.Identity.DeviceTypeCode == 78 ||
                    Device.Identity.DeviceTypeCode == (int)DeviceType.eGemini2000 ||
                    Device.Identity.DeviceTypeCode == (int)DeviceType.eMVU750 ||
                    Device.Identity.DeviceTypeCode == 82)
                {

                    if (_DeviceWidget.Name == "LifetimeStatisticsCore800PropertyWidget")
                    {
                        // The new timestamp is read again from the device rather than taken from
                        // the event's item.
                        string Resettimestamp = Device.ReadValue<string>("ResetAllTimestamp");
                        //change the label and file CMFMaintenancePropertyView
                        IProLinkControl resetControl = _DeviceWidget.GetControl("ResetAllTimestampLabel");
                        if (resetControl != null)
                        {
                            var value = resetControl as ProLinkStaticTextBlock;

                            if (value != null)
                            {
                                value.SetLabelText(string.Format(
                                    Device.ResourceProvider.GetString("ResetAllLifetimeStatistics"), Resettimestamp));
                            }
                        }
                    }
                }
            }

            // On Neptune devices, each change of WireRTDResistance refreshes the derived value in
            // WireRTDResistanceNeptune.
            if (eventArgs.Item.Name == "WireRTDResistance" && Device.Identity.DeviceTypeCode == (int)DeviceType.eNeptune)
            {
                ValueConversion();
            }
        }

        /// <summary>
        /// Reads WireRTDResistance from the device and stores resistance * 0.296 / 3 in the widget
        /// item; for example, 30 becomes 2.96. The float is widened to double by the arithmetic,
        /// and nothing is stored when the widget has no such item.
        /// </summary>
        private void ValueConversion()
        {

            float rtdResistance = _DeviceWidget.Device.ReadValue<float>("WireRTDResistance");
            DataItem item = _DeviceWidget.GetItem("WireRTDResistanceNeptune");
            if (item != null)
            {
                item.Value = rtdResistance * 0.296 / 3;
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            try
            {
                // If the subscription event is any other type, the cast throws, and the whole
                // update is logged and skipped.
                ResultValueItemsEventArgs results = (ResultValueItemsEventArgs)eventArgs;
                foreach (ItemValueResult item in results.ItemValueResultCollection)
                {

                    DataItem dataitem = _DeviceWidget.GetItem(item.Name);


                    // Unlike AfterReadItems, the DSPBasicCalcUpdateRate mirroring here also waits
                    // until the source item is not hot. Results with no widget item still go to
                    // UpdateDynamicUnit.
                    if (dataitem == null || !dataitem.IsHot)
                    {
                        if (dataitem != null)
                            if (dataitem.Name == "DSPBasicCalcUpdateRate")
                            {
                                _DeviceWidget.SetValue("DSPCalcUpdateRate",
                                                                    item.Value);
                                _DeviceWidget.ClearHotItem("DSPCalcUpdateRate");
                            }
                        UpdateDynamicUnit(item);
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error(" Error while executing Core Processor's Methods", ex);
            }
        }
        /// <summary>
        /// Mirrors a non-null DSPBasicCalcUpdateRate value into DSPCalcUpdateRate the same way the
        /// read and subscribe handlers do. The returned string is empty in every case.
        /// </summary>
        public String GetFormateValue(ItemValueResult item)
        {
            String sProcessedValue = string.Empty;
            var itemValue = item.Value;
            if (itemValue != null)
            {
                if (item.Name == "DSPBasicCalcUpdateRate")
                {
                    _DeviceWidget.SetValue("DSPCalcUpdateRate",
                                                        itemValue);
                    _DeviceWidget.ClearHotItem("DSPCalcUpdateRate");

                }
            }
            return sProcessedValue;
        }
        /// <summary>
        /// Sets the unit shown by text controls for known temperature and pickoff voltage items;
        /// any other item name is ignored. A case acts only when the result has a value, the item's
        /// definition has a non-empty Unit, and the widget control of the same name is a
        /// TextControl. The unit comes from the GetUnit helper for that group, or from the
        /// localized Volts string for the pickoff voltages.
        /// </summary>
        private void UpdateDynamicUnit(ItemValueResult itemResult)
        {
            string propValue = string.Empty;
            if (itemResult.Value != null)
            {
                //Hot properties
                switch (itemResult.Name)
                {
                    // The recorded electronics and sensor temperature statistics all share the
                    // GetUnit4 rule.
                    case "ElectronicsMinRecordedTemperature":
                    case "ElectronicsMaxRecordedTemperature":
                    case "ElectronicsAvgRecordedTemperature":
                    case "ElectronicsMinRecordedTemp":
                    case "ElectronicsMaxRecordedTemp":
                    case "ElectronicsAvgRecordedTemp":
                    case "SensorTempMin":
                    case "SensorTempMax":
                    case "SensorTempAvg":
                        DataItemDefinition itemInfo = Device.GetDataItemDefinition(
                                itemResult.Name);
                        if (itemInfo != null && !string.IsNullOrEmpty(itemInfo.Unit))
                        {
                            IProLinkControl control =
                                     _DeviceWidget.GetControl(itemResult.Name);
                            if (control is TextControl)
                            {
                                (control as TextControl).SetUnitDataItem(GetUnit4().ToString());
                            }
                        }
                        break;
                    // Line RTD uses GetUnit2, case RTD uses GetUnit1 and board temperature uses
                    // GetUnit3, so each can follow its own device and revision rule.
                    case "TempLineRTD":
                        DataItemDefinition Tempslr = Device.GetDataItemDefinition(
                                 "TempLineRTD");
                        if (Tempslr != null && !string.IsNullOrEmpty(Tempslr.Unit))
                        {
                            IProLinkControl Lcontrol =
                                     _DeviceWidget.GetControl(itemResult.Name);
                            if (Lcontrol is TextControl)
                                (Lcontrol as TextControl).SetUnitDataItem(GetUnit2().ToString());
                        }
                        break;

                    case "TempCaseRTD":
                        DataItemDefinition tempCase = Device.GetDataItemDefinition(
                                 "TempCaseRTD");
                        if (tempCase != null && !string.IsNullOrEmpty(tempCase.Unit))
                        {
                            IProLinkControl cControl =
                                     _DeviceWidget.GetControl(itemResult.Name);
                            if (cControl is TextControl)
                                (cControl as TextControl).SetUnitDataItem(GetUnit1().ToString());
                        }
                        break;

                    case "BoardTemp":
                        DataItemDefinition tempBoard = Device.GetDataItemDefinition(
                                 "BoardTemp");
                        if (tempBoard != null && !string.IsNullOrEmpty(tempBoard.Unit))
                        {
                            IProLinkControl bControl =
                                     _DeviceWidget.GetControl(itemResult.Name);
                            if (bControl is TextControl)
                                (bControl as TextControl).SetUnitDataItem(GetUnit3().ToString());
                        }
                        break;
                    case "LeftPickoffVoltage":
                    case "RightPickoffVoltage":
                        DataItemDefinition pickoff = Device.GetDataItemDefinition(itemResult.Name);
                        if (pickoff != null && !string.IsNullOrEmpty(pickoff.Unit))
                        {
                            IProLinkControl pControl = _DeviceWidget.GetControl(itemResult.Name);
                            if (pControl is TextControl)
                                (pControl as TextControl).SetUnitDataItem(StringProvider.GetString("Volts"));
                        }
                        break;
                }

            }
        }


        /// <summary>
        /// Chooses the unit name for recorded temperature statistics. T700 and Atlas get DegreeC,
        /// and the listed type codes get TemperatureUnitCode. Any other device gets
        /// TemperatureUnitCode below software revision 34 and DegreeC from 34 on; for example, an
        /// unlisted device at revision 33 yields TemperatureUnitCode and at 34 DegreeC.
        /// </summary>
        private object GetUnit4()
        {
            object unit = null;
            bool flag = true;
            if (Device.Identity.DeviceTypeCode == (int)DeviceType.eT700 || Device.Identity.DeviceTypeCode == (int)DeviceType.eAtlas)
            {
                flag = true;
            }
            else if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 ||
                     Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
                     Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == (int)DeviceType.eMVU ||
                     Device.Identity.DeviceTypeCode == (int)DeviceType.eGemini2000 || Device.Identity.DeviceTypeCode == (int)DeviceType.eMVU750 ||
                     Device.Identity.DeviceTypeCode == 78)
            {
                flag = false;
            }
            else if (Device.Identity.SoftwareRevision < 34)
            {
                flag = false;
            }
            else
            {
                flag = true;
            }

            if (flag)
            {
                // The name is returned as an object, and UpdateDynamicUnit turns it back into text
                // with ToString before passing it to the control.
                unit = "DegreeC";
            }
            else
            {
                unit = "TemperatureUnitCode";
            }
            return unit;
        }

        /// <summary>
        /// Board temperature gets DegreeC for T700 and Atlas devices and TemperatureUnitCode for
        /// every other device type.
        /// </summary>
        private object GetUnit3()
        {
            object unit = null;
            bool flag = true;
            if (Device.Identity.DeviceTypeCode == (int)DeviceType.eT700 || Device.Identity.DeviceTypeCode == (int)DeviceType.eAtlas)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }

            if (flag)
            {
                unit = "DegreeC";
            }
            else
            {
                unit = "TemperatureUnitCode";
            }
            return unit;
        }

        /// <summary>
        /// Chooses the case RTD unit in two stages. The first test returns TemperatureUnitCode
        /// early for older firmware on specific type codes, with a separate revision threshold per
        /// communication feature; for example, code 71 over Modbus at revision 150 is below 164 and
        /// returns early, while the same revision over HART (threshold 16) passes on. Otherwise the
        /// listed types and 8XX devices get DegreeC, an enhanced core gets DegreeC from revision
        /// 45, and everything else gets TemperatureUnitCode.
        /// </summary>
        private object GetUnit1()
        {
            object unit = null;
            bool flag = true;
            int deviceTypeCode = Device.Identity.DeviceTypeCode;
            bool isSimulation = Device.IsFeatureEnabled("IsSimulation");
            bool isModbus = Device.IsFeatureEnabled("Modbus");
            bool isHart = Device.IsFeatureEnabled("Hart");
            // The feature flags are read once above, so a device with none of them set never
            // matches this test. Codes 72, 73 and 74 have no HART threshold, so over HART they
            // never take the early return.
            if ((deviceTypeCode == 70 && ((isSimulation && Device.Identity.SoftwareRevision < 44) || (isModbus && Device.Identity.SoftwareRevision < 440) || (isHart && Device.Identity.SoftwareRevision < 44))) ||
                (deviceTypeCode == 71 && ((isSimulation && Device.Identity.SoftwareRevision < 20) || (isModbus && Device.Identity.SoftwareRevision < 164) || (isHart && Device.Identity.SoftwareRevision < 16))) ||
                (deviceTypeCode == (int)DeviceType.eMVU && ((isSimulation && Device.Identity.SoftwareRevision < 20) || (isModbus && Device.Identity.SoftwareRevision < 19) || (isHart && Device.Identity.SoftwareRevision < 19))) ||
                (deviceTypeCode == 72 && ((isSimulation && Device.Identity.SoftwareRevision < 30) || (isModbus && Device.Identity.SoftwareRevision < 267))) ||
                (deviceTypeCode == 73 && ((isSimulation && Device.Identity.SoftwareRevision < 20) || (isModbus && Device.Identity.SoftwareRevision < 192))) ||
                (deviceTypeCode == 74 && ((isSimulation && Device.Identity.SoftwareRevision < 12) || (isModbus && Device.Identity.SoftwareRevision < 140))))
            {
                unit = "TemperatureUnitCode";
                return unit;
            }

            if (deviceTypeCode == (int)DeviceType.eT700 || deviceTypeCode == (int)DeviceType.eAtlas ||
                deviceTypeCode == 70 || deviceTypeCode == 71 || deviceTypeCode == 72 ||
                deviceTypeCode == 73 || deviceTypeCode == 74 ||
                deviceTypeCode == (int)DeviceType.eGemini2000 || deviceTypeCode == (int)DeviceType.eMVU750 ||
                deviceTypeCode == (int)DeviceType.eMVU || deviceTypeCode == 78)
            {
                flag = true;
            }
            else if (Device.IsFeatureEnabled("Is8XX"))
            {
                flag = true;
            }
            else if (Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
            {
                // Example: an enhanced core at revision 44 gets TemperatureUnitCode and at 45 gets
                // DegreeC. Is8XX is checked first and gives DegreeC at any revision.
                if (Device.Identity.SoftwareRevision >= 45)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            else
            {
                flag = false;
            }

            if (flag)
            {
                unit = "DegreeC";
            }
            else
            {
                unit = "TemperatureUnitCode";
            }
            return unit;
        }

        /// <summary>
        /// Chooses the line RTD unit. The flag starts true and no final else resets it, so any
        /// device the branches do not match gets DegreeC. TemperatureUnitCode results only for an
        /// enhanced core below revision 34 that is not a listed type and lacks Is8XX; for example,
        /// such a core at revision 40 gets DegreeC and at 33 gets TemperatureUnitCode.
        /// </summary>
        private object GetUnit2()
        {
            object unit = null;
            bool flag = true;
            if (Device.Identity.DeviceTypeCode == (int)DeviceType.eT700 || Device.Identity.DeviceTypeCode == (int)DeviceType.eAtlas ||
                Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 ||
                Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
                Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == (int)DeviceType.eGemini2000 ||
                Device.Identity.DeviceTypeCode == (int)DeviceType.eMVU750 || Device.Identity.DeviceTypeCode == 78)
            {
                flag = true;
            }
            else if (Device.IsFeatureEnabled("Is8XX"))
            {
                flag = true;
            }
            else if (Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
            {
                if (Device.Identity.SoftwareRevision >= 45)
                {
                    flag = true;
                }
                else if (Device.Identity.SoftwareRevision < 34)
                {
                    flag = false;
                }
                else
                {
                    flag = true;
                }
            }

            if (flag)
            {
                unit = "DegreeC";
            }
            else
            {
                unit = "TemperatureUnitCode";
            }
            return unit;
        }
        #endregion
    }
}
