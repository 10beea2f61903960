/*
 * Drives a flow-configuration widget. It keeps each flow-rate unit code and its matching cutoff
 * from being edited at the same time, switches between the plain volume items and the gas standard
 * volume layout, enables or disables the SpecialUnit button, and shows or hides the entrained gas
 * group. InitializeSubscription attaches a handler to device value containers, and any change in
 * them reruns the entrained gas check; BeforeCloseWidget detaches those handlers. BeforeReadItems
 * sets the gas-volume layout from the device's EnableGasStdVolCalcs value, and AfterReadItems
 * reapplies the locks and visibility from the values just read. UserValueChanged and
 * DeviceValueChanged then update the same controls one item at a time.
 */
using System;
using System.Collections.Generic;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using IValueFormatter = ProLink.Core.IValueFormatter;

namespace ProLink.DeviceUI
{
    public class FlowConfigurationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Used only by the catch block in DeviceValueChanged, which logs the exception message.
        /// </summary>
        readonly Logger log = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Holds only the container most recently resolved by SettoValueContainer. The containers
        /// list, not this field, is what BeforeCloseWidget unsubscribes from.
        /// </summary>
        IValueContainer container;
        /// <summary>
        /// Has one entry per successful subscription, so a name subscribed twice appears twice and
        /// has its handler removed twice at close.
        /// </summary>
        readonly List<IValueContainer> containers = new List<IValueContainer>();
        /// <summary>
        /// These names are fields rather than constants, so UserValueChanged compares them after
        /// its switch instead of using them as case labels, which C# requires to be constants.
        /// </summary>
        readonly string GSVFLOWRATEUNIT = "GSVFlowRateUnitCode";
        readonly string GSVFLOWCUTOFF = "GSVFlowCutOff";
        /// <summary>
        /// IsEntrainAirHandlingEnabled compares FAULT_CODE_NONE with the primary, frequency and
        /// secondary output fault codes, and FAULT_ACT_NONE with the digital comm fault action
        /// code.
        /// </summary>
        private const int FAULT_CODE_NONE = 4;
        private const int FAULT_ACT_NONE = 5;
        /// <summary>
        /// UPDATE_SPECIAL is the DSPBasicCalcUpdateRate value accepted on non-HART devices and
        /// UPDATE_HART_SPECIAL the one accepted on HART devices; a 100Hz assignment equal to
        /// PV_MASS_FLOW_RATE passes on either.
        /// </summary>
        const int UPDATE_SPECIAL = 100;
        const int UPDATE_HART_SPECIAL = 2;
        private const int PV_MASS_FLOW_RATE = 0;

        /// <summary>
        /// Only passes its arguments to the base; subscriptions are made later, in
        /// InitializeSubscription.
        /// </summary>
        public FlowConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // These six containers hold the settings that IsEntrainAirHandlingEnabled reads, so a
            // change to any of them reruns the entrained gas visibility check.
            SettoValueContainer("PrimaryOutputFaultCode");
            SettoValueContainer("SecondaryOutputFaultCode");
            SettoValueContainer("FrequencyOutputFaultCode");
            SettoValueContainer("DigitalCommFaultActionCode");
            SettoValueContainer("100HzUpdateRateVariableAssignment");
            SettoValueContainer("DSPBasicCalcUpdateRate");
            // FeatureKeyCode is watched only for device type 37 with revision 43 to 44, the same
            // case in which ShowOrHideEnatrainedGasControls reads EnableDiscreteBatcher.
            if (Device.Identity.DeviceTypeCode == 37 && Device.Identity.SoftwareRevision >= 43 && Device.Identity.SoftwareRevision <= 44)
            {
                SettoValueContainer("FeatureKeyCode");
            }
        }

        /// <summary>
        /// Every container subscribed here is kept in a list, and BeforeCloseWidget removes the
        /// handler from each of them.
        /// </summary>
        private void SettoValueContainer(string name)
        {
            // When no container comes back, the name is skipped: nothing is subscribed and nothing
            // is recorded for cleanup.
            container = Device.GetOrCreateValueContainer(name);
            if (container != null)
            {
                container.ValueChanged += conatainer_ValueChanged;
                containers.Add(container);
            }
        }

        /// <summary>
        /// Ignores sender and arguments and recomputes the whole entrained gas state, whichever
        /// container changed.
        /// </summary>
        private void conatainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            ShowOrHideEnatrainedGasControls();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handling runs first. The lock below then uses the item's current IsHot
            // state.
            base.UserValueChanged(sender, eventArgs);
            // A unit code and its cutoff lock each other: while one item is hot, its partner is
            // disabled, and once it is no longer hot the partner is enabled again. For example,
            // editing StdOrSpclMassFlowRateUnitCode disables MassFlowCutoffForDigitalOutputs until
            // that unit item stops being hot.
            switch (eventArgs.Item.Name)
            {
                case "StdOrSpclMassFlowRateUnitCode":
                    if (eventArgs.Item.IsHot)
                        _DeviceWidget.DisableItem("MassFlowCutoffForDigitalOutputs");
                    else
                        _DeviceWidget.EnableItem("MassFlowCutoffForDigitalOutputs");
                    break;
                case "MassFlowCutoffForDigitalOutputs":
                    if (eventArgs.Item.IsHot)
                        _DeviceWidget.DisableItem("StdOrSpclMassFlowRateUnitCode");
                    else
                        _DeviceWidget.EnableItem("StdOrSpclMassFlowRateUnitCode");
                    break;

                case "StdOrSpclVolumeFlowRateUnitCode":
                    if (eventArgs.Item.IsHot)
                        _DeviceWidget.DisableItem("VolumeFlowCutoffForDigitalOutputs");
                    else
                        _DeviceWidget.EnableItem("VolumeFlowCutoffForDigitalOutputs");
                    break;
                case "VolumeFlowCutoffForDigitalOutputs":
                    if (eventArgs.Item.IsHot)
                        _DeviceWidget.DisableItem("StdOrSpclVolumeFlowRateUnitCode");
                    else
                        _DeviceWidget.EnableItem("StdOrSpclVolumeFlowRateUnitCode");
                    break;
                default:
                    break;
            }
            // Applies the same two-way lock to the gas standard volume unit and cutoff pair.
            if (eventArgs.Item.Name == GSVFLOWRATEUNIT)
            {
                if (eventArgs.Item.IsHot)
                    _DeviceWidget.DisableItem(GSVFLOWCUTOFF);
                else
                    _DeviceWidget.EnableItem(GSVFLOWCUTOFF);
            }
            else if (eventArgs.Item.Name == GSVFLOWCUTOFF)
            {

                if (eventArgs.Item.IsHot)
                    _DeviceWidget.DisableItem(GSVFLOWRATEUNIT);
                else
                    _DeviceWidget.EnableItem(GSVFLOWRATEUNIT);

            }
        }

        /// <summary>
        /// Enables SpecialUnit only when at least one relevant unit code reads 253. Device types 55
        /// and 54 keep it disabled in every case, and nothing happens if the control is absent.
        /// </summary>
        private void EnableDisableSpecialunitButton()
        {
            // Starts false and becomes true when any checked unit item has the value 253.
            bool flag = false;
            DataItem mItem = _DeviceWidget.GetItem("StdOrSpclMassFlowRateUnitCode");
            // A missing item or a null value leaves the flag unchanged. A present value is
            // converted with Convert.ToInt16, so it must be numeric text or a number within Int16
            // range.
            if (mItem != null && mItem.Value != null && Convert.ToInt16(mItem.Value) == 253)
            {
                flag = true;
            }
            // The mass unit is checked in every case. Without the "Gas" feature the standard
            // volume unit is checked next; with it, the GSV unit is checked instead.
            if (!Device.IsFeatureEnabled("Gas"))
            {
                mItem = _DeviceWidget.GetItem("StdOrSpclVolumeFlowRateUnitCode");
                if (mItem != null && mItem.Value != null && Convert.ToInt16(mItem.Value) == 253)
                {
                    flag = true;
                }
            }
            else
            {
                mItem = _DeviceWidget.GetItem(GSVFLOWRATEUNIT);
                if (mItem != null && mItem.Value != null && Convert.ToInt16(mItem.Value) == 253)
                {
                    flag = true;
                }
            }
            IProLinkControl MyControl = _DeviceWidget.GetControl("SpecialUnit");
            if (MyControl != null)
            {
                // Device types 55 and 54 are tested before the flag, so they stay disabled even
                // when a unit reads 253. BeforeReadItems applies the same rule.
                if (Device.Identity.DeviceTypeCode == 55 || Device.Identity.DeviceTypeCode == 54)
                {
                    _DeviceWidget.DisableControl(MyControl);
                }
                else if (flag)
                {
                    _DeviceWidget.EnableControl(MyControl);
                }
                else
                {
                    _DeviceWidget.DisableControl(MyControl);
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Runs for every device value change, whatever the item, and before the try block, so
            // the SpecialUnit state tracks any unit code update.
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisableSpecialunitButton();
            try
            {
                if (eventArgs.Item.Name == "EnableGasStdVolCalcs")
                {
                    // The value is read back from the device as text. "1" and "0" map directly to
                    // true and false; any other text goes to Convert.ToBoolean, which accepts
                    // "True" or "False" and throws on anything else, and that exception is caught
                    // below.
                    string mvalue = Device.ReadValue<string>("EnableGasStdVolCalcs");
                    bool mBool = true;
                    if (mvalue == "1" || mvalue == "0")
                        mBool = mvalue == "1";
                    else
                        mBool = Convert.ToBoolean(mvalue);
                    EnableDisableControls(mBool);
                }

                // When the world area or a feature key or licence changes, the code decides again
                // whether the EnableGasStdVolCalcs switch can be edited.
                if (eventArgs.Item.Name == "WorldAreaCode" || eventArgs.Item.Name == "FeatureKeyCode" || eventArgs.Item.Name == "FeatureKeyCodeLicense" || eventArgs.Item.Name == "FeatureKeyCodePermanentLicense")
                {
                    if (Device.Identity.DeviceTypeCode == 70)
                    {
                        // For type 70 the switch is disabled only when both features are on and
                        // the revision is below the limit for the connection: 375 for Modbus, 37
                        // for HART, and 40 for simulation or offline. For example, Modbus at
                        // revision 374 disables it, and at revision 375 it is enabled.
                        if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && Device.IsFeatureEnabled("IsOIML"))
                        {
                            if ((Device.Identity.SoftwareRevision < 375 && Device.IsFeatureEnabled("IsModbus")) || (Device.Identity.SoftwareRevision < 37 && Device.IsFeatureEnabled("IsHart")) || (Device.Identity.SoftwareRevision < 40 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))
                            {
                                _DeviceWidget.DisableItem("EnableGasStdVolCalcs");
                            }
                            else
                            {
                                _DeviceWidget.EnableItem("EnableGasStdVolCalcs");
                            }
                        }
                        else
                        {
                            _DeviceWidget.EnableItem("EnableGasStdVolCalcs");
                        }
                    }

                    // Type 24 counts only when its sensorIndex is "0". These types use the
                    // "CustodyTransfer" feature and have no revision limit.
                    if (Device.Identity.DeviceTypeCode == 36 || Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 65 || Device.Identity.DeviceTypeCode == 22 || Device.Identity.DeviceTypeCode == 42 || (Device.Identity.DeviceTypeCode == 24 && Device.Identity.sensorIndex == "0"))
                    {
                        if (Device.IsFeatureEnabled("CustodyTransfer") && Device.IsFeatureEnabled("IsOIML"))
                        {
                            _DeviceWidget.DisableItem("EnableGasStdVolCalcs");
                        }else
                        {
                            _DeviceWidget.EnableItem("EnableGasStdVolCalcs");
                        }
                    }
                }
                // Refreshed on every device change inside the try block, so an exception thrown
                // earlier in the block skips it.
                ShowComparedtoWaterNote();
            }
            catch (Exception ex)
            {
                // Only the message is logged. The widget is left in whatever state the steps
                // before the failure produced.
                log.Error("FlowConfigurationMediator.cs :: FlowConfigurationMediator : DeviceValueChanged() - " + ex.Message);
            }
        }

        private void ShowComparedtoWaterNote()
        {
            // The note is visible only while DensityUnitCode reads 90 and hidden for any other
            // value.
            int mDensityCodeCP = Device.ReadValue<int>("DensityUnitCode");
            IProLinkControl myControl = _DeviceWidget.GetControl("SGUComparedtoWater");
            if (myControl != null) myControl.Visible = (mDensityCodeCP == 90);
        }

        /// <summary>
        /// Detaches every handler recorded by SettoValueContainer, then clears the list, so a later
        /// InitializeSubscription starts from an empty list.
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            foreach (IValueContainer subscribed in containers)
                subscribed.ValueChanged -= conatainer_ValueChanged;
            containers.Clear();
        }

        /// <summary>
        /// With true, the plain volume unit and cutoff are hidden and the GSV items, the
        /// GasStandardVolume and GasDensity groups, the wizard control and the status message are
        /// shown. With false, each of those is reversed.
        /// </summary>
        private void EnableDisableControls(bool BValue)
        {
            // The cast gives null when the control is missing or is not a status control; the
            // status steps are then skipped while the rest still runs.
            IProLinkStatusControl statusctrl = _DeviceWidget.GetControl("FlowGasStatus") as IProLinkStatusControl;
            if (BValue)
            {
                _DeviceWidget.ShowOrHideItems(false, new string[] { "StdOrSpclVolumeFlowRateUnitCode", "VolumeFlowCutoffForDigitalOutputs" });
                _DeviceWidget.ShowGroup("GasStandardVolume");
                _DeviceWidget.ShowOrHideItems(true, new string[] { "GSVDensityForCalculation", "GSVFlowRateUnitCode", "GSVFlowCutOff" });
                _DeviceWidget.SetControlState("StdGasWizard", true);
                if (statusctrl != null)
                {
                    statusctrl.SetStatus("FlowGasStatusInfo");
                    statusctrl.Visible = true;
                }
                _DeviceWidget.ShowGroup("GasDensity");
            }
            else
            {
                _DeviceWidget.ShowOrHideItems(true, new string[] { "StdOrSpclVolumeFlowRateUnitCode", "VolumeFlowCutoffForDigitalOutputs" });
                _DeviceWidget.ShowOrHideItems(false, new string[] { "GSVDensityForCalculation", "GSVFlowRateUnitCode", "GSVFlowCutOff" });
                _DeviceWidget.HideGroup("GasStandardVolume");
                _DeviceWidget.SetControlState("StdGasWizard", false);
                if (statusctrl != null)
                {
                    statusctrl.Visible = false;
                }
                _DeviceWidget.HideGroup("GasDensity");
            }
        }

        private void ShowOrHideEnatrainedGasControls()
        {
            // The device type is passed to IsEntrainAirHandlingEnabled, which uses it to decide
            // whether the secondary output fault code matters.
            int deviceTypeCode = _DeviceWidget.Device.Identity.DeviceTypeCode;
            bool isEnabledDBCalc = false;
            // The note control is used only as a presence check: if it or the EntrainedGasHandling
            // item is absent, the group is hidden.
            IProLinkControl entroidlnote = _DeviceWidget.GetControl("EnableEntrainedNote");
            DataItem entrainedGasHandllingWidget = _DeviceWidget.GetItem("EntrainedGasHandling");
            // EnableDiscreteBatcher is read only for type 37 with revision 43 to 44. When it is
            // true the group is hidden in both branches below.
            if (Device.Identity.DeviceTypeCode == 37 && Device.Identity.SoftwareRevision >= 43 && Device.Identity.SoftwareRevision <= 44)
            {
                isEnabledDBCalc = _DeviceWidget.Device.ReadValue<bool>("EnableDiscreteBatcher");
            }
            // For these types the group needs IsCoreProcessorConnected to be on. For every other
            // type it needs IsEnhancedCoreConnected to be off.
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 82 )
            {
                if (entroidlnote != null && entrainedGasHandllingWidget != null && _DeviceWidget.Context.Device.IsFeatureEnabled("IsCoreProcessorConnected") && !isEnabledDBCalc)
                {
                    _DeviceWidget.ShowOrHideGroups(true, "EntrainedGas");
                    // Each time the group is shown, EntrainedGasHandling is overwritten with the
                    // value computed from the fault codes and update rates.
                    entrainedGasHandllingWidget.SetValue(IsEntrainAirHandlingEnabled(deviceTypeCode));
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(false, "EntrainedGas");
                }
            }
            else
            {
                if (entroidlnote != null && entrainedGasHandllingWidget != null && !_DeviceWidget.Context.Device.IsFeatureEnabled("IsEnhancedCoreConnected") && !isEnabledDBCalc)
                {
                    _DeviceWidget.ShowOrHideGroups(true, "EntrainedGas");
                    entrainedGasHandllingWidget.SetValue(IsEntrainAirHandlingEnabled(deviceTypeCode));
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(false, "EntrainedGas");
                }
            }
        }

        /// <summary>
        /// Returns true only when every relevant fault code reads its none value and the
        /// update-rate condition also holds. For example, non-HART with all fault codes at none,
        /// DSPBasicCalcUpdateRate 100 and any 100Hz assignment gives true. The same settings with
        /// DSPBasicCalcUpdateRate 2 and a 100Hz assignment of 3 give false.
        /// </summary>
        private bool IsEntrainAirHandlingEnabled(int deviceTypeCode)
        {
            int PrimaryFaultCode = _DeviceWidget.Device.ReadValue<int>("PrimaryOutputFaultCode");
            int FrequencyFaultCode = _DeviceWidget.Device.ReadValue<int>("FrequencyOutputFaultCode");
            int DigitalFaultCode = _DeviceWidget.Device.ReadValue<int>("DigitalCommFaultActionCode");
            int Update100Hz = _DeviceWidget.Device.ReadValue<int>("100HzUpdateRateVariableAssignment");
            int UpdateTH = _DeviceWidget.Device.ReadValue<int>("DSPBasicCalcUpdateRate");
            bool isEntrainAirHandlingEnabled = (PrimaryFaultCode == FAULT_CODE_NONE) &&
                                                (FrequencyFaultCode == FAULT_CODE_NONE) &&
                                                (DigitalFaultCode == FAULT_ACT_NONE);
            bool Is100hzHart = false;
            // For types 42, 41, 37 and 39 the secondary output fault code is not read at all. For
            // other types it must also read FAULT_CODE_NONE.
            if (deviceTypeCode != 42 && deviceTypeCode != 41 && deviceTypeCode != 37 && deviceTypeCode != 39)
            {
                int SecondaryFault = _DeviceWidget.Device.ReadValue<int>("SecondaryOutputFaultCode");
                if (isEntrainAirHandlingEnabled)
                    isEntrainAirHandlingEnabled = (SecondaryFault == FAULT_CODE_NONE);
            }
            // HART devices accept a DSPBasicCalcUpdateRate of 2 and others accept 100. A 100Hz
            // assignment of 0 satisfies the check on either.
            if (_DeviceWidget.Device.IsFeatureEnabled("IsHart"))
                Is100hzHart = (UpdateTH == UPDATE_HART_SPECIAL || Update100Hz == PV_MASS_FLOW_RATE);
            else
                Is100hzHart = (UpdateTH == UPDATE_SPECIAL || Update100Hz == PV_MASS_FLOW_RATE);
            return isEntrainAirHandlingEnabled && Is100hzHart;
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // A null result means the device configuration defines no EnableGasStdVolCalcs item.
            // The show/hide step is then skipped, and an existing widget item gets the non-gas
            // layout below.
            NDDADataItemDefinition ScaledNDDAConfigurationItem = Device.NDDADeviceConfiguration.GetDataItemTag("EnableGasStdVolCalcs");
            if (ScaledNDDAConfigurationItem != null)
            {
                int mDeviceTypeCode = Device.Identity.DeviceTypeCode;
                // Types 65 and 70 always show the switch. Other types hide it only when they are
                // not Is8XX, not type 75, and report a revision below 2.6. Because &&
                // short-circuits, GetCPRevision reads the device only when the earlier tests pass.
                if (mDeviceTypeCode == 65 || mDeviceTypeCode == 70)
                {
                    _DeviceWidget.ShowItem("EnableGasStdVolCalcs");
                }
                else if (!Device.IsFeatureEnabled("Is8XX") && Device.Identity.DeviceTypeCode != 75 && GetCPRevision() < 2.6)
                {
                    _DeviceWidget.HideItem("EnableGasStdVolCalcs");
                }
            }
            // There are three paths. If the item is on the widget, the layout follows the device
            // value. If not, an Is700CP device gets the GSV group and wizard. Any other device has
            // them hidden.
            if (_DeviceWidget.IsItemExists("EnableGasStdVolCalcs"))
            {
                if (ScaledNDDAConfigurationItem != null)
                {
                    string mvalue = Device.ReadValue<string>("EnableGasStdVolCalcs");
                    bool mBool = true;
                    if (mvalue == "1" || mvalue == "0")
                        mBool = mvalue == "1";
                    else
                        mBool = Convert.ToBoolean(mvalue);
                    EnableDisableControls(mBool);
                }
                else
                {
                    EnableDisableControls(false);
                }
            }
            else if(Device.IsFeatureEnabled("Is700CP"))
            {
                IProLinkStatusControl statusctrl = _DeviceWidget.GetControl("FlowGasStatus") as IProLinkStatusControl;
                _DeviceWidget.SetControlState("StdGasWizard", true);
                _DeviceWidget.ShowGroup("GasStandardVolume");
                if (statusctrl != null)
                {
                    statusctrl.SetStatus("FlowGasStatusInfo");
                    statusctrl.Visible = true;
                }
            }
            else
            {
                _DeviceWidget.SetControlState("StdGasWizard", false);
                _DeviceWidget.HideGroup("GasStandardVolume");
            }

            // Repeats the SpecialUnit rule for types 55 and 54 so the button starts disabled
            // before any value change arrives.
            if (Device.Identity.DeviceTypeCode == 55 || Device.Identity.DeviceTypeCode == 54)
            {
                IProLinkControl MyControl = _DeviceWidget.GetControl("SpecialUnit");
                if (MyControl != null)
                {
                    _DeviceWidget.DisableControl(MyControl);
                }
            }
        }

        /// <summary>
        /// Adds nothing beyond the base activation.
        /// </summary>
        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
        }

        /// <summary>
        /// Returns 0 without a device read when the device is FrequencyInputOnly or Is97XX, or when
        /// a read gives no result. The item read and its formatter depend on the protocol and
        /// device type. The formatted text has 'x' characters trimmed from both ends before it is
        /// parsed as a double, so text such as "3.1x" becomes 3.1.
        /// </summary>
        public double GetCPRevision()
        {
            double mSWVersion = 0;
            string mVar = string.Empty;
            if (Device.IsFeatureEnabled("FrequencyInputOnly") || Device.IsFeatureEnabled("Is97XX"))
            {
                return mSWVersion;
            }

            IValueFormatter formatter;

            // HART devices always read Model700SoftwareRevision with the two-decimal formatter,
            // whatever their type code.
            if (Device.IsFeatureEnabled("IsHart"))
            {
                mVar = "Model700SoftwareRevision";
                formatter = Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
            }
            else
            {
                // Type 40 first reads a two-decimal revision. At 3.1 or above it reads again with
                // the three-decimal version number, and it returns from here without the shared
                // read below.
                if (Device.Identity.DeviceTypeCode == 40)
                {
                    mVar = "TransmitterSoftwareRevision";
                    formatter = Device.GetFormatter("TwoDecimalVersionFormatter");

                    ItemValueResult minforesult = new ItemValueResult();
                    DiagnosticInfo nextDiagnosticInfo;
                    Item mItem = new Item(mVar);
                    Device.Read(new OperationContext(), mItem, out minforesult, out nextDiagnosticInfo);
                    if (minforesult != null)
                    {
                        mSWVersion = Convert.ToDouble(formatter.Format(minforesult.Value, "").Trim('x'));
                    }
                    if (mSWVersion >= 3.1)
                    {
                        mVar = "TransmitterSoftwareVersionNumber";
                        formatter = Device.GetFormatter("ThreeDecimalVersionFormatter");

                        ItemValueResult minforesult1 = new ItemValueResult();
                        DiagnosticInfo nextDiagnosticInfo1;
                        Item mItem1 = new Item(mVar);
                        Device.Read(new OperationContext(), mItem1, out minforesult1,
                                    out nextDiagnosticInfo1);
                        if (minforesult1 != null)
                        {
                            mSWVersion = Convert.ToDouble(formatter.Format(minforesult1.Value, "").Trim('x'));
                        }
                    }
                    return mSWVersion;
                }

                // The listed types read TransmitterSoftwareVersionNumber with three decimals;
                // every other non-HART type reads Model700SoftwareRevision.
                if (Device.Identity.DeviceTypeCode == 50 ||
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
                    mVar = "TransmitterSoftwareVersionNumber";
                    formatter = Device.GetFormatter("ThreeDecimalVersionFormatter");
                }
                else
                {
                    mVar = "Model700SoftwareRevision";
                    formatter = Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
                }
            }
            var minfo = new ItemValueResult();
            DiagnosticInfo nextDiagnosticInfo2;
            Item mItem2 = new Item(mVar);
            // Needs both a good status and a result; otherwise 0 is returned, which
            // BeforeReadItems treats as below 2.6.
            if (StatusCode.IsGood(Device.Read(new OperationContext(), mItem2, out minfo, out nextDiagnosticInfo2)) && minfo != null)
            {
                mSWVersion = Convert.ToDouble(formatter.Format(minfo.Value, "").Trim('x'));
            }
            return mSWVersion;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The wizard buttons are changed only for these types, only on
            // ConfigIOFlowScreenWidget, and only when none of channels A to D is licensed.
            if (Device.Identity.DeviceTypeCode == 70 ||
                Device.Identity.DeviceTypeCode == 71 ||
                Device.Identity.DeviceTypeCode == 76 ||
                Device.Identity.DeviceTypeCode == 79 ||
                Device.Identity.DeviceTypeCode == 82)
            {
                if (_DeviceWidget.Name == "ConfigIOFlowScreenWidget" && !Device.IsFeatureSetMatch("IsChannelALicensed") &&
                    !Device.IsFeatureSetMatch("IsChannelBLicensed") && !Device.IsFeatureSetMatch("IsChannelCLicensed") &&
                    !Device.IsFeatureSetMatch("IsChannelDLicensed"))
                {
                    ApplyWizardButtonState();
                }
            }
            // Refreshes the density note and entrained gas group from the values just read.
            ShowComparedtoWaterNote();
            ShowOrHideEnatrainedGasControls();

            // All four items are enabled first. Each pair is then locked again from its current
            // hot state, so a lock left over from before the read stays only while its item is
            // still hot. The GSV pair is not in this call and is handled only by the branches
            // below.
            _DeviceWidget.EnableItems("MassFlowCutoffForDigitalOutputs", "StdOrSpclMassFlowRateUnitCode", "StdOrSpclVolumeFlowRateUnitCode", "VolumeFlowCutoffForDigitalOutputs");
            DataItem cutoff = _DeviceWidget.GetItem("MassFlowCutoffForDigitalOutputs");
            if (cutoff != null)
            {
                if (cutoff.IsHot)
                {
                    _DeviceWidget.DisableItem("StdOrSpclMassFlowRateUnitCode");
                }
                else
                {
                    _DeviceWidget.EnableItem("StdOrSpclMassFlowRateUnitCode");
                }
            }
            DataItem unit = _DeviceWidget.GetItem("StdOrSpclMassFlowRateUnitCode");
            if (unit != null)
            {
                if (unit.IsHot)
                {
                    _DeviceWidget.DisableItem("MassFlowCutoffForDigitalOutputs");
                }
                else
                {
                    _DeviceWidget.EnableItem("MassFlowCutoffForDigitalOutputs");
                }
            }

            DataItem cutoffstdsv = _DeviceWidget.GetItem("VolumeFlowCutoffForDigitalOutputs");
            if (cutoffstdsv != null)
            {
                if (cutoffstdsv.IsHot)
                {
                    _DeviceWidget.DisableItem("StdOrSpclVolumeFlowRateUnitCode");
                }
                else
                {
                    _DeviceWidget.EnableItem("StdOrSpclVolumeFlowRateUnitCode");
                }
            }
            DataItem unitstdsv = _DeviceWidget.GetItem("StdOrSpclVolumeFlowRateUnitCode");
            if (unitstdsv != null)
            {
                if (unitstdsv.IsHot)
                {
                    _DeviceWidget.DisableItem("VolumeFlowCutoffForDigitalOutputs");
                }
                else
                {
                    _DeviceWidget.EnableItem("VolumeFlowCutoffForDigitalOutputs");
                }
            }

            DataItem cutoffgsv = _DeviceWidget.GetItem("GSVFlowCutOff");
            if (cutoffgsv != null)
            {
                if (cutoffgsv.IsHot)
                {
                    _DeviceWidget.DisableItem("GSVFlowRateUnitCode");
                }
                else
                {
                    _DeviceWidget.EnableItem("GSVFlowRateUnitCode");
                }
            }
            DataItem unitgsv = _DeviceWidget.GetItem("GSVFlowRateUnitCode");
            if (unitgsv != null)
            {
                if (unitgsv.IsHot)
                {
                    _DeviceWidget.DisableItem("GSVFlowCutOff");
                }
                else
                {
                    _DeviceWidget.EnableItem("GSVFlowCutOff");
                }
            }
            // A mass cutoff whose read value prints as "NaN" is replaced with 0 and its hot mark
            // is cleared.
            if (eventArgs.ItemValueResultCollection.Contains("MassFlowCutoffForDigitalOutputs"))
            {
                if (eventArgs.ItemValueResultCollection["MassFlowCutoffForDigitalOutputs"].Value != null && eventArgs.ItemValueResultCollection["MassFlowCutoffForDigitalOutputs"].Value.ToString() == "NaN")
                {
                    _DeviceWidget.SetValue("MassFlowCutoffForDigitalOutputs", 0);
                    _DeviceWidget.ClearHotItem("MassFlowCutoffForDigitalOutputs");
                }
            }
        }

        /// <summary>
        /// Changes the buttons only when the Task2ConfigureIOWizard widget exists and is a
        /// WizardWidget. Otherwise it does nothing.
        /// </summary>
        private void ApplyWizardButtonState()
        {
            IDeviceWidget nextButtonWidget = Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (nextButtonWidget != null)
            {
                WizardWidget wizalink = nextButtonWidget.Widget as WizardWidget;
                if(null != wizalink)
                    wizalink.SetButtonState(false, false, true);
            }
        }


    }
}
