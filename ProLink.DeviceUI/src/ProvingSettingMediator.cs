using System;
using System.Collections.Generic;
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core;
using ProLink.Core.Configuration;
using GALRAVIO.Device;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Drives the proving settings screen: proving type, flow unit list, pulse count and the
    /// "pulses per unit" label.
    /// </summary>
    public class ProvingSettingMediator : WidgetMediatorBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly string PROVINGPULSES = "ProvingPulses";
        private readonly string PROCESSFLUIDMAXFLOW = "ProcessFluidMaXFlow";

        /// <summary>
        /// Maps a flow unit code to the total unit shown in the pulse label, e.g. 73 gives
        /// "PulsePer kg". Codes 253 and 255 are not listed and use the device's special unit text
        /// instead.
        /// </summary>
        readonly Dictionary<int, string> m_mapUnitTimeConvFactor = new Dictionary<int, string>();

        /// <summary>
        /// This Method is constructor for ProvingSettingMediator class
        /// </summary>
        public ProvingSettingMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            AddItems();
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            var progressBar = _DeviceWidget.GetControl("DownloadConfigurationProgressBar") as ProLinkProgressBar;
            if (progressBar != null)
            {
                progressBar.Visible = false;
            }
            _DeviceWidget.HideItem("ProgressBarStatus");
            var provingPulses = _DeviceWidget.GetItem("ProveByCode");
            object readValue = null;

            // Picks which output source register supplies the proving type. Type 78 uses the
            // secondary source, other Gen5 or type 76 devices use the frequency output, and older
            // devices depend on channel licences. When both licence checks pass, the channel C
            // read is the one kept.
            if (!Device.IsGen5Device && Device.Identity.DeviceTypeCode != 76)
            {
                if (Device.IsFeatureEnabled("IsChannelBLicensed") || Device.IsFeatureEnabled("IsChannelDLicensed"))
                {
                    Device.Read("SecondaryfrequencyOutputSource", out readValue);
                }
                if (Device.IsFeatureEnabled("IsChannelCLicensed"))
                {
                    Device.Read("FreqPulseOutputVariableCode", out readValue);
                }
            }
            else if (Device.Identity.DeviceTypeCode != 78)
            {
                Device.Read("FreqPulseOutputVariableCode", out readValue);
            }
            else
            {
                Device.Read("SecondaryfrequencyOutputSource", out readValue);
            }

            // The pulse count is based on the raw read, before the gas/volume remapping below.
            AssignValueToProvingPulses(readValue);

            if (provingPulses != null)
            {
                if (readValue != null)
                {
                    // Codes 5 and 62 are swapped to match whether the gas feature is on. An
                    // unexpected code is forced to 5 and marked hot so it counts as a pending
                    // change.
                    if (readValue.ToString() == "5" && (Device.IsFeatureEnabled("Gas")))
                    {
                        readValue = "62";
                        provingPulses.IsHot = false;
                    }
                    else if ((readValue.ToString() == "62" && !Device.IsFeatureEnabled("Gas")))
                    {
                        readValue = "5";
                        provingPulses.IsHot = false;

                    }
                    else if (readValue.ToString() != "62" && readValue.ToString() != "5" && readValue.ToString() != "0")
                    {
                        readValue = "5";
                        provingPulses.IsHot = true;
                    }
                }
                provingPulses.SetValue(readValue);
            }
            UpdateUnitEnumeration();

        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            try
            {
                SetUnitforProcessFluidMaXFlow();
                // Pending screen edits win; no device values are re-read over them.
                if (_DeviceWidget.GetHotItemsBySource("Screen").Count > 0)
                {
                    return;
                }
                var provingPulses = _DeviceWidget.GetItem("ProveByCode");
                object readValue = null;
                if (Device.Identity.DeviceTypeCode == 78)
                {
                    Device.Read("SecondaryfrequencyOutputSource", out readValue);
                    if (readValue != null)
                    {
                        // Writes back the value just read, leaving the output source as it is on
                        // the device.
                        Device.Write("SecondaryfrequencyOutputSource", readValue);
                    }
                }
                else
                {
                    Device.Read("FreqPulseOutputVariableCode", out readValue);
                    if (readValue != null)
                    {
                        Device.Write("FreqPulseOutputVariableCode", readValue);
                    }
                }
                AssignValueToProvingPulses(readValue);
                if (provingPulses != null)
                {
                    if (readValue != null)
                    {
                        if (readValue.ToString() == "5" && (Device.IsFeatureEnabled("Gas")))
                        {
                            readValue = "62";

                        }
                        else if ((readValue.ToString() == "62" && !Device.IsFeatureEnabled("Gas")))
                        {
                            readValue = "5";
                        }
                    }
                    provingPulses.SetValue(readValue);
                    // The remapped value is not a user edit, so hot is cleared even when a swap
                    // happened.
                    provingPulses.IsHot = false;
                }
                UpdateUnitEnumeration();
                SetPulseLabel();
            }
            catch (Exception ex)
            {
                log.Error("Exception is captured at After Subscribe Proving Wizard Screen 1 " + ex.ToString());
            }
            base.AfterSubscribe(sender, eventArgs);
        }
        /// <summary>
        /// A proving type change resets the pulse count and reloads the unit list. The label is
        /// refreshed after any change.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "ProveByCode")
            {
                SetProvingPulsesValue(eventArgs.Item);
                UpdateUnitEnumeration();
            }
            if (eventArgs.Item.Name == "ProveByCodeUnit")
            {
                SetUnitforProcessFluidMaXFlow();
            }
            SetPulseLabel();
        }

        /// <summary>
        /// This method will set the process fluid maximum flow label
        /// </summary>
        private void SetUnitforProcessFluidMaXFlow()
        {
            var provingFor = _DeviceWidget.GetItem("ProveByCode") as EnumDataItem;
            var processFluidMaX = _DeviceWidget.GetItem("ProveByCodeUnit") as EnumDataItem;
            DataItemDefinition DDdata = null;
            if (provingFor.CurrentEnumDataValue != null)
            {
                DDdata = Device.GetDataItemDefinition(provingFor.CurrentEnumDataValue.Name);
            }
            if (DDdata == null)
            {
                return;
            }
            var DDunit = Device.GetDataItemDefinition(DDdata.Unit);
            var unitName = GetSpecialUnit(DDdata.Unit);
            object readValue = null;
            if (!string.IsNullOrWhiteSpace(unitName))
            {
                // Codes 253 and 255 use the special unit text read from the device; the trailing
                // NULs of the fixed-width string are removed. Other codes take the enumeration
                // text.
                if (processFluidMaX.Value.ToString() == "253" || processFluidMaX.Value.ToString() == "255")
                {
                    StatusCode status = Device.Read(unitName, out readValue);

                    if (readValue != null && StatusCode.IsGood(status))
                    {
                        string specialString = readValue.ToString().Replace("\0", "").Trim();
                        var txtProcessFluidMaXFlow = _DeviceWidget.GetControl("ProcessFluidMaXFlow");
                        if (txtProcessFluidMaXFlow is TextControl)
                        {
                            var mytxt = txtProcessFluidMaXFlow as TextControl;
                            _DeviceWidget.SetUserValue("SpecialUnit", specialString);
                            mytxt.SetUnitDataItem("SpecialUnit");
                        }
                    }
                }
                else
                {
                    var MyTxtProcessFluidMaXFlow = _DeviceWidget.GetControl("ProcessFluidMaXFlow") as TextControl;
                    MyTxtProcessFluidMaXFlow.SetUnitText(processFluidMaX.CurrentEnumDataValue.Text);
                }
            }
        }
        /// <summary>
        /// This method will add items to the dictionary
        /// </summary>
        private void AddItems()
        {
            m_mapUnitTimeConvFactor.Add(70, "g");
            m_mapUnitTimeConvFactor.Add(71, "g");
            m_mapUnitTimeConvFactor.Add(72, "g");
            m_mapUnitTimeConvFactor.Add(73, "kg");
            m_mapUnitTimeConvFactor.Add(74, "kg");
            m_mapUnitTimeConvFactor.Add(75, "kg");
            m_mapUnitTimeConvFactor.Add(76, "kg");
            m_mapUnitTimeConvFactor.Add(77, "mTon");
            m_mapUnitTimeConvFactor.Add(78, "mTon");
            m_mapUnitTimeConvFactor.Add(79, "mTon");
            m_mapUnitTimeConvFactor.Add(80, "lbs");
            m_mapUnitTimeConvFactor.Add(81, "lbs");
            m_mapUnitTimeConvFactor.Add(82, "lbs");
            m_mapUnitTimeConvFactor.Add(83, "lbs");
            m_mapUnitTimeConvFactor.Add(84, "sTon");
            m_mapUnitTimeConvFactor.Add(85, "sTon");
            m_mapUnitTimeConvFactor.Add(86, "sTon");
            m_mapUnitTimeConvFactor.Add(87, "lTon");
            m_mapUnitTimeConvFactor.Add(88, "lTon");
           
            m_mapUnitTimeConvFactor.Add(15, "ft3");
            m_mapUnitTimeConvFactor.Add(16, "USgal");
            m_mapUnitTimeConvFactor.Add(17, "l");
            m_mapUnitTimeConvFactor.Add(18, "Impgal");
            m_mapUnitTimeConvFactor.Add(19, "m3");
            m_mapUnitTimeConvFactor.Add(22, "USgal");
            m_mapUnitTimeConvFactor.Add(23, "USgal");
            m_mapUnitTimeConvFactor.Add(24, "l");
            m_mapUnitTimeConvFactor.Add(25, "l");
            m_mapUnitTimeConvFactor.Add(26, "ft3");
            m_mapUnitTimeConvFactor.Add(27, "ft3");
            m_mapUnitTimeConvFactor.Add(28, "m3");
            m_mapUnitTimeConvFactor.Add(29, "m3");
            m_mapUnitTimeConvFactor.Add(30, "Impgal");
            m_mapUnitTimeConvFactor.Add(31, "Impgal");
            
            m_mapUnitTimeConvFactor.Add(130, "ft3");
            m_mapUnitTimeConvFactor.Add(131, "m3");
            m_mapUnitTimeConvFactor.Add(132, "barrels");
            m_mapUnitTimeConvFactor.Add(133, "barrels");
            m_mapUnitTimeConvFactor.Add(134, "barrels");
            m_mapUnitTimeConvFactor.Add(135, "barrels");
            m_mapUnitTimeConvFactor.Add(136, "USgal");
            m_mapUnitTimeConvFactor.Add(137, "Impgal");
            m_mapUnitTimeConvFactor.Add(138, "l");

            m_mapUnitTimeConvFactor.Add(170, "Beerbarrels");
            m_mapUnitTimeConvFactor.Add(171, "Beerbarrels");
            m_mapUnitTimeConvFactor.Add(172, "Beerbarrels");
            m_mapUnitTimeConvFactor.Add(173, "Beerbarrels");
          
            m_mapUnitTimeConvFactor.Add(235, "USgal");
            m_mapUnitTimeConvFactor.Add(121, "Nm3");
            m_mapUnitTimeConvFactor.Add(122, "NL");
            m_mapUnitTimeConvFactor.Add(123, "SCF");
            m_mapUnitTimeConvFactor.Add(174, "NL");
            m_mapUnitTimeConvFactor.Add(175, "NL");
            m_mapUnitTimeConvFactor.Add(176, "NL");
            m_mapUnitTimeConvFactor.Add(177, "SL");
            m_mapUnitTimeConvFactor.Add(178, "SL");
            m_mapUnitTimeConvFactor.Add(179, "SL");
            m_mapUnitTimeConvFactor.Add(180, "SL");
            m_mapUnitTimeConvFactor.Add(181, "Nm3");
            m_mapUnitTimeConvFactor.Add(182, "Nm3");
            m_mapUnitTimeConvFactor.Add(183, "Nm3");
            m_mapUnitTimeConvFactor.Add(184, "SCF");
            m_mapUnitTimeConvFactor.Add(185, "SCF");
            m_mapUnitTimeConvFactor.Add(186, "SCF");

            m_mapUnitTimeConvFactor.Add(187, "Sm3");
            m_mapUnitTimeConvFactor.Add(188, "Sm3");
            m_mapUnitTimeConvFactor.Add(189, "Sm3");
            m_mapUnitTimeConvFactor.Add(190, "Sm3");
            
        }

        /// <summary>
        /// This method will update the unit enumeration based on proving for selection
        /// </summary>
        private void UpdateUnitEnumeration()
        {
            var provingFor = _DeviceWidget.GetItem("ProveByCode") as EnumDataItem;
            // Finds the flow item for the selected proving type, then attaches the enumeration of
            // its unit item to the unit selector, so the list follows the type.
            var EnumerationDefn = Device.NDDADeviceConfiguration.GetEnumeration("ProveByCodeEnumeration");
            if (provingFor == null || provingFor.Value == null)
            {
                return;
            }
            var item = EnumerationDefn.GetItemMatchingValue(provingFor.Value);
            if (item == null)
            {
                log.Info("EnumItem defination not found");
                return;
            }
            var dd = Device.GetDataItemDefinition(item.Name);
            if (dd == null)
            {
                log.Info("dataitemdefinition not found");
                return;
            }
            if (dd.UnitElement != null)
            {
                var ddtemp = Device.GetDataItemDefinition(dd.UnitElement.Value);
                if (ddtemp.EnumElement != null)
                {
                    var processFluidMax = _DeviceWidget.GetItem("ProveByCodeUnit") as EnumDataItem;
                    if (processFluidMax != null)
                    {
                        processFluidMax.AttachEnumeration(Device.NDDADeviceConfiguration.GetEnumeration(ddtemp.EnumElement.Value));
                        object readValue = null;
                        if (StatusCode.IsGood(Device.Read(dd.UnitElement.Value, out readValue)) && readValue != null)
                        {
                            // 253 and 255 are assigned directly rather than through SetValue.
                            if (readValue.ToString() == "253" || readValue.ToString() == "255")
                            {
                                processFluidMax.Value = readValue;
                            }
                            else
                            {
                                processFluidMax.SetValue(readValue);
                            }
                        
                            // The value came from the device, so it is not pending.
                            processFluidMax.IsHot = false;

                            processFluidMax.Enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will set the pulse per label
        /// </summary>
        private void SetPulseLabel()
        {

            var provingFor = _DeviceWidget.GetItem("ProveByCode") as EnumDataItem;
          
            var processFluidMaX = _DeviceWidget.GetItem("ProveByCodeUnit");
            if (processFluidMaX != null && processFluidMaX.Value != null)
            {
                int proveByCodeUnit = 0;
                // A non-numeric value parses as 0, which is not a map key, so no label is set.
                int.TryParse(processFluidMaX.Value.ToString(),out proveByCodeUnit);
                if (m_mapUnitTimeConvFactor.ContainsKey(proveByCodeUnit))
                {
                   

                    if (_DeviceWidget.GetItem("ProvingPulses") != null)
                    {
                        String final = StringProvider.GetString("PulsePer") + " " + StringProvider.GetString(m_mapUnitTimeConvFactor[proveByCodeUnit]);
                        var txt = _DeviceWidget.GetControl("ProvingPulses");
                        if (txt is TextControl)
                        {
                            var myTxt = txt as TextControl;
                            myTxt.SetLabelText(final);
                        }
                    }
                }
                else if(proveByCodeUnit == 253 || proveByCodeUnit == 255)
                {
                    DataItemDefinition DDdata = null;
                    if (provingFor.CurrentEnumDataValue != null)
                    {
                        DDdata = Device.GetDataItemDefinition(provingFor.CurrentEnumDataValue.Name);
                    }
                    if (DDdata == null)
                    {
                        return;
                    }
                    var DDunit = Device.GetDataItemDefinition(DDdata.Unit);
                    // The label uses the total/inventory special unit string, while the max-flow
                    // field uses the flow-rate one.
                    var unitName = GetSpecialUnit1(DDdata.Unit);
                    object readValue = null;
                    if (!string.IsNullOrWhiteSpace(unitName))
                    {
                        StatusCode status = Device.Read(unitName, out readValue);

                        if (readValue != null && StatusCode.IsGood(status))
                        {
                            string specialString = readValue.ToString().Replace("\0", "").Trim();

                          

                            if (_DeviceWidget.GetItem("ProvingPulses") != null)
                            {
                                String final = StringProvider.GetString("PulsePer") + " " + specialString;
                                var txt = _DeviceWidget.GetControl("ProvingPulses");
                                if (txt is TextControl)
                                {
                                    var myTxt = txt as TextControl;
                                    myTxt.SetLabelText(final);
                                }
                            }
                        }
                    }
                }
            }  
        }
        private string GetSpecialUnit1(string name)
        {
            string spclUnit = string.Empty;
            switch (name)
            {
                case "StdOrSpclVolumeFlowRateUnitCode":
                    spclUnit = "SpecialVolumeTotalOrInventUnit_Str8";
                    break;
                case "StdOrSpclMassFlowRateUnitCode":
                    spclUnit = "SpecialMassTotalOrInventUnit_Str8";
                    break;
                case "GSVFlowRateUnitCode":
                    spclUnit = "SpecialGSVTotalOrInventUnit_Str8";
                    break;
            }
            return spclUnit;
        }
        private string GetSpecialUnit(string name)
        {
            string spclUnit = string.Empty;
            switch (name)
            {
                case "StdOrSpclVolumeFlowRateUnitCode" :
                    spclUnit = "SpecialVolumeFlowUnit_Str8";
                    break;
                case "StdOrSpclMassFlowRateUnitCode":
                    spclUnit = "SpecialMassFlowUnit_Str8";
                    break;
                case "GSVFlowRateUnitCode":
                    spclUnit = "SpecialGSVFlowUnit_Str8";
                    break;
            }
            return spclUnit;
        }
        /// <summary>
        /// This method will initialize the screen setting when this screen is active
        /// </summary>
        private void InitializeScreenSettings()
        {
            SetManualValue(PROVINGPULSES, "100");
            SetManualValue(PROCESSFLUIDMAXFLOW, "0");
            // Default pulses is 100 and max flow is 0 before the first read. The output choice is
            // only set for Gen5 and device types 76, 79 and 82.
            if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
            {
                setFrequencyOutput();
            }
        }

        public void setFrequencyOutput()
        {
            int license = 0;
            if (Device.IsFeatureEnabled("IsChannelBLicensed") || Device.IsFeatureEnabled("IsChannelDLicensed"))
            {
                // With both channel groups licensed, channel C's value 1 is the one kept. The
                // choice is editable only when both are licensed.
                _DeviceWidget.SetValue("FrequencyOutputProving",10);

                license++;
            }
            if (Device.IsFeatureEnabled("IsChannelCLicensed"))
            {
                _DeviceWidget.SetValue("FrequencyOutputProving",1);
                license++;
            }
            if (license == 2)
            {
                _DeviceWidget.EnableItem("FrequencyOutputProving");
            }
            else
            {
                _DeviceWidget.DisableItem("FrequencyOutputProving");
            }
        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
        }
        
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            try
            {
                var pulseOutput = _DeviceWidget.GetItem("FreqPulseOutputVariableCode");
                SetProvingPulsesValue(pulseOutput);
                SetPulseLabel();
                SetUnitforProcessFluidMaXFlow();
            }
            catch (Exception ex)
            {
                log.Error("Exception is captured at After Subscribe Proving Wizard Screen 1 " + ex.ToString());
            }
        }

        /// <summary>
        /// Defaults are set before the base subscription, so values read afterwards replace them.
        /// </summary>
        public override void InitializeSubscription()
        {
            InitializeScreenSettings();
            base.InitializeSubscription();
        }

        private void SetManualValue(string itemName, object value)
        {
            var item = _DeviceWidget.GetItem(itemName);
            if (item != null)
            {
                item.Value = value;
            }
        }

        /// <summary>
        /// Proving type 0 uses 100 pulses and any other value uses 10000. A non-numeric value
        /// parses as 0 and gives 100.
        /// </summary>
        public void AssignValueToProvingPulses(object proveByCode)
        {
            if (proveByCode != null)
            {
                var proveVal = 0;
                int.TryParse(proveByCode.ToString(), out proveVal);
                var numberOfPulses = string.Empty;
                if (proveVal == 0)
                {
                    numberOfPulses = "100";
                }
                else
                {
                    numberOfPulses = "10000";
                }
       
                SetManualValue(PROVINGPULSES, numberOfPulses);
            }
        }
        public void SetProvingPulsesValue(DataItem dataItem)
        {
            if (dataItem != null && dataItem.Value != null)
            {
                int proveVal = 0;
                int.TryParse(dataItem.Value.ToString(), out proveVal); 
                int numberOfPluses = 0;
                if (proveVal == 0)
                {
                    numberOfPluses = 100;
                }
                else
                {
                    numberOfPluses = 10000;
                }
                _DeviceWidget.SetValue("ProvingPulses", numberOfPluses);
                // A computed count is not a user edit, so its pending flag is cleared.
                _DeviceWidget.ClearHotItem("ProvingPulses");
            }
        }
    }
}
