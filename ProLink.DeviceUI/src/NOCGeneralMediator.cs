/*
 * Keeps a device configuration widget's well-test, gas meter, external water cut, TBR timeout and
 * pressure compensation items enabled, disabled, shown or hidden to match device values, feature
 * flags and user edits. InitializeSubscription sets the initial well-test state and caches the
 * multi-well licence flag. AfterReadItems and AfterSubscribe re-apply item states after each read
 * or subscription. UserValueChanged and DeviceValueChanged react to single item changes. Customize
 * and SetSingleWellMode are shared by several of these handlers, so they run repeatedly.
 * AfterSubscribe reads the cached licence flag, so it relies on InitializeSubscription having run
 * first.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Common;
using ProLink.Core.Client;
using ProLink.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Relies on the _DeviceWidget and Device members it inherits from WidgetMediatorBase, and
    /// overrides that base's lifecycle and value-change hooks, calling the base version first in
    /// each.
    /// </summary>
    internal class NOCGeneralMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set only in InitializeSubscription; until then it is false, so AfterSubscribe skips its
        /// FluidType check.
        /// </summary>
        private bool _IsNOCMultiWellLicensed;
        public NOCGeneralMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Order matters: SetEnableWellTestMode may set EnableTestMode to true from
            // NOCModeState, and SetSingleWellMode then forces it back to false in the unlicensed
            // phase-advisor case. Swapping the two calls would let the mode state override that
            // restriction.
            SetEnableWellTestMode();
            SetSingleWellMode();
            // SetSingleWellMode queries the licence feature itself, so it does not depend on this
            // field being set first.
            _IsNOCMultiWellLicensed = Device.IsFeatureEnabled("IsNOCMultiWellLicensed");
        }

        /// <summary>
        /// In NOC phase advisor mode without the multi-well licence, EnableTestMode is set to false unless it is Continuous, and disabled.
        /// </summary>
        public void SetSingleWellMode()
        {
            // The as-cast yields null when the item is missing or is not an EnumDataItem; the
            // value reset is then skipped, but DisableItem still runs in the restricted case.
            EnumDataItem testModeEnumItemOwner = _DeviceWidget.GetItem("EnableTestMode") as EnumDataItem;
            if (Device.IsFeatureEnabled("IsNOCPhaseAdvisorFeature") && !Device.IsFeatureEnabled("IsNOCMultiWellLicensed"))
            {
                // A value whose Text is "Continuous" is kept; any other non-null value is forced
                // to false. Either way the item is then disabled, so the user cannot change it.
                if (testModeEnumItemOwner != null && testModeEnumItemOwner.Value != null && testModeEnumItemOwner.Text != "Continuous")
                {
                    _DeviceWidget.SetValue("EnableTestMode", false);
                }
                _DeviceWidget.DisableItem("EnableTestMode");
            }
        }

        /// <summary>
        /// Disable Well Test mode if nocmodestate = 0,1,4,5 else Enable Well test mode if nocmodestate = 8,6,7,2,3.
        /// </summary>
        public void SetEnableWellTestMode()
        {
            // NOCModeState values outside both lists, for example 9 or a negative number, leave
            // EnableTestMode untouched.
            int nocmodestate = Device.ReadValue<int>("NOCModeState");
            // Example: a state of 6 sets EnableTestMode to true, and a state of 4 sets it to
            // false.
            if(nocmodestate == 8 || nocmodestate == 6 || nocmodestate == 7 || nocmodestate == 2 || nocmodestate == 3)
            {
                _DeviceWidget.SetValue("EnableTestMode", true);
            }
            else if(nocmodestate == 0 || nocmodestate == 1 || nocmodestate == 4 || nocmodestate == 5)
            {
                _DeviceWidget.SetValue("EnableTestMode", false);
            }
        }

        /// <summary>
        /// Disable All Gas Meter Form Items if EnableGasMeter is false, else Enable All Gas Meter Form Items.
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Both branches pass the same nine item names and differ only in the flag, so a new
            // gas meter item must be added to both lists.
            if (_DeviceWidget.GetValue<bool>("EnableGasMeter"))
                _DeviceWidget.EnableOrDisableItems(true, new string[]
                {
                    "GasVolumeUnitsGasMeter",
                    "GasDensityGasMeter",
                    "FrequencyInputUnitCode",
                    "FrequencyInputScalingMethod",
                    "FrequencyInputFrequency",
                    "FrequencyInputFlowrate",
                    "FrequencyInputPulsesPerUnit",
                    "FrequencyInputUnitsPerPulse",
                    "FrequencyInputKFactor"
                });
            else
                _DeviceWidget.EnableOrDisableItems(false, new string[]
                {
                    "GasVolumeUnitsGasMeter",
                    "GasDensityGasMeter",
                    "FrequencyInputUnitCode",
                    "FrequencyInputScalingMethod",
                    "FrequencyInputFrequency",
                    "FrequencyInputFlowrate",
                    "FrequencyInputPulsesPerUnit",
                    "FrequencyInputUnitsPerPulse",
                    "FrequencyInputKFactor"
                });

            /////NOC External water cut section,Disable Alarm Limit,Minimum values if EnableExtWaterCutForOilOrWaterCalc is false
            if (!_DeviceWidget.GetValue<bool>("EnableExtWaterCutForOilOrWaterCalc"))
            {
                _DeviceWidget.DisableItems(new string[] 
                {
                    "ExternalWaterCutAlarmLimit",
                    "ExternalWaterCutMinimun"
                });
                _DeviceWidget.HideItem("NOCSource");
            }
            else
                _DeviceWidget.EnableItems(new string[]
                {
                    "ExternalWaterCutAlarmLimit",
                    "ExternalWaterCutMinimun"
                });


            // Customize runs before SetSingleWellMode, so in the unlicensed phase-advisor case the
            // disable of EnableTestMode is applied last and wins.
            Customize();
            SetSingleWellMode();

            
        }

        /// <summary>
        /// Disable the items WellCfgIndex, WellName_Str16 and PurgeTimeForSeparator .
        /// if EnableTestMode is false, otherwise enable all the Items
        /// Modifies the enumeration of WellCfgIndex based on EnableTestMode and WellCfgIndex
        /// </summary>
        public void Customize()
        {
            double deviceVersion;
            bool enableTestMode = false;
            
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                deviceVersion = Convert.ToDouble(Device.Identity.SoftwareRevision)/10;
            }
            else
            {
                deviceVersion = Convert.ToDouble(Device.Identity.SoftwareRevision)/100;
            }

            // The source of the test mode flag is chosen in this order: device type 65 at version
            // 7.1 or lower uses the widget's EnableWellTestMode; offline or simulation uses the
            // device value; otherwise the widget's EnableTestMode is used.
            if (deviceVersion <= 7.1 && Device.Identity.DeviceTypeCode == 65)
            {
                enableTestMode = _DeviceWidget.GetValue<bool>("EnableWellTestMode");
            }
            else if (Device.IsFeatureSetMatch("IsOffline Or IsSimulation"))
            {
                // The device value is copied into EnableTestMode here, so the widget control
                // matches the simulated or offline device.
                enableTestMode = Device.ReadValue<bool>("EnableWellTestMode");
                _DeviceWidget.SetValue("EnableTestMode", enableTestMode);
            }
            else
            {
                enableTestMode = _DeviceWidget.GetValue<bool>("EnableTestMode");
            }

            // The three well-selection items follow the chosen flag. The enumeration edits below
            // still run, unless WellCfgIndex is missing.
            if (!enableTestMode)
            {
                _DeviceWidget.DisableItems(new string[] 
                {
                    "WellCfgIndex",
                    "WellName_Str16",
                    "PurgeTimeForSeparator"
                });
            }
            else
            {
                _DeviceWidget.EnableItems(new string[] 
                {
                    "WellCfgIndex",
                    "WellName_Str16",
                    "PurgeTimeForSeparator"
                });
            }

            EnumDataItem mnemonicWellCfg = _DeviceWidget.GetItem("WellCfgIndex") as EnumDataItem;
            // The first entry of WellCfgIndexZero supplies the "zero" well choice. It is added to
            // WellCfgIndex's list if absent and is removed again in test mode, so it is offered
            // only when test mode is off.
            EnumDataItem enumDefultWell = Device.GetorCreateBindableDataItem("WellCfgIndexZero") as EnumDataItem;
            EnumItem enumItmDefultWell = null;
           
            if (enumDefultWell != null && enumDefultWell.Enumeration.Count > 0)
            {
                enumItmDefultWell = enumDefultWell.GetEnumItem(0);
            }
            
            // The enable and disable calls above have already run, so a missing or non-enum
            // WellCfgIndex skips only the enumeration and value changes.
            if (mnemonicWellCfg == null)
            {
                return;
            }

            if (enumItmDefultWell != null && !mnemonicWellCfg.Enumeration.Contains(enumItmDefultWell))
            {
                mnemonicWellCfg.Enumeration.Add(enumItmDefultWell);
            }
            
            // The index is read before the zero entry is removed, so a selection of 0 can still be
            // detected below.
            int wellCfgIndex = _DeviceWidget.GetValue<int>("WellCfgIndex");

            if (enableTestMode)
            {
               
                if (enumItmDefultWell != null)
                {
                    mnemonicWellCfg.Enumeration.Remove(enumItmDefultWell);
                }

                // With the zero entry gone, an index of 0 has no matching choice, so the selection
                // is moved to 1.
                if (wellCfgIndex == 0)
                {
                    mnemonicWellCfg.SetUserValue(1);
                    mnemonicWellCfg.Refresh();
                    _DeviceWidget.ClearHotItem("WellCfgIndex");
                    
                }
            }
            else
            {
                // With test mode off, the selection is forced to 0, which matches the zero entry
                // added above whenever WellCfgIndexZero had one.
                mnemonicWellCfg.SetUserValue(0);
                mnemonicWellCfg.Refresh();
                _DeviceWidget.ClearHotItem("WellCfgIndex");
                

            }

        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            bool isMVDTBREnabled = false;
            // OutputType is compared as a string. Any value other than "4" disables NetOilAction
            // and writes 0 to it, while a missing or null OutputType leaves NetOilAction as it is.
            if (eventArgs.ItemValueResultCollection.Contains("OutputType") && eventArgs.ItemValueResultCollection["OutputType"].Value != null)
            {
                if (eventArgs.ItemValueResultCollection["OutputType"].Value.ToString() != "4")
                {
                    _DeviceWidget.EnableOrDisableItems(false, new string[] {
                        "NetOilAction"
                    });
                    // The write happens on every subscription event that carries a non-"4"
                    // OutputType, not only when OutputType changes.
                    Device.Write("NetOilAction", 0);
                }
                else
                {
                    _DeviceWidget.EnableOrDisableItems(true, new string[] {
                        "NetOilAction"
                    });
                }
            }

            // Device types 70 and 72 take the TBR flag from EnableDisableTBR; all other types take
            // it from EnableMVDTBR.
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72)
            {
                isMVDTBREnabled = _DeviceWidget.GetValue<bool>("EnableDisableTBR");
                // This enable or disable never conflicts with SetSingleWellMode's disable, because
                // that one applies only without the multi-well licence. Here, a FluidType of "1"
                // or "3" disables EnableTestMode and any other non-null value enables it.
                if (_IsNOCMultiWellLicensed)
                {
                    var fluidTypeEnum = _DeviceWidget.GetItem("FluidType") as EnumDataItem;
                    if (fluidTypeEnum != null && fluidTypeEnum.Value != null && (fluidTypeEnum.Value.ToString() == "1" || fluidTypeEnum.Value.ToString() == "3"))
                    {
                        _DeviceWidget.DisableItem("EnableTestMode");
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("EnableTestMode");
                    }
                }
            }
            else
            {
                isMVDTBREnabled = _DeviceWidget.GetValue<bool>("EnableMVDTBR");
            }
            // Both timeout items follow whichever flag was chosen above.
            if (!isMVDTBREnabled)
            {
                _DeviceWidget.EnableOrDisableItems(false, new string[] 
                {
                    "MVDTBR_Timeout",
                    "6_MVDTBRControlTimeout"
                });
            }
            else
            {
                // Both timeout items are re-enabled when the drive-gain flag is on.
                _DeviceWidget.EnableOrDisableItems(true, new string[] 
                {
                    "MVDTBR_Timeout",
                    "6_MVDTBRControlTimeout"
                });
            }

            // The pressure layout is re-applied on every subscription, as well as when
            // EnableCoriolisPressureComp changes.
            PressureCompensationFunction();
            
        }

        /// <summary>
        /// Update the UI based on the Well Test Mode control
        /// Disable the items of Well Cfg Index Mnemonic as well as the Well Name Mnemonic Textbox.
        /// Enable the items of Well Cfg Index Mnemonic as well as the Well Name Mnemonic Textbox.
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Reacts only to edits of EnableTestMode. The choice depends on the item's displayed
            // Text rather than a boolean value.
            if (eventArgs != null && eventArgs.Item != null && !string.IsNullOrEmpty(eventArgs.Item.Name) && eventArgs.Item.Name.Equals("EnableTestMode"))
            {
                if (eventArgs.Item.Text.Equals("Continuous"))
                {
                    _DeviceWidget.DisableItems(new string[] 
                    {
                        "WellCfgIndex",
                        "WellName_Str16",
                        "PurgeTimeForSeparator"
                    });
                }
                else
                {
                    _DeviceWidget.EnableItems(new string[] 
                    {
                        "WellCfgIndex",
                        "WellName_Str16", 
                        "PurgeTimeForSeparator"
                    });                                                    
                }
            }
        }

        /// <summary>
        /// Handles the Device Value Change Event
        /// To Update the Well Test Mode from the NOC mode state,
        /// To Refresh the Well Test items in simulation or offline mode,
        /// To Update the Pressure Compensation layout.
        /// </summary>
        /// <param name="eventArgs">dataItem Event arguments which holds the item and old value and New Value</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The three name checks are independent, but each compares a different name, so a
            // single change triggers at most one of them.
            if (eventArgs.Item.Name == "NOCModeState")
            {
                SetEnableWellTestMode();
            }

            // Limited to simulation or offline, which matches the Customize branch that reads
            // EnableWellTestMode from the device.
            if (eventArgs.Item.Name.Equals("EnableWellTestMode") && Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                Customize();
            }

            if (eventArgs.Item.Name.Equals("EnableCoriolisPressureComp"))
            {
                PressureCompensationFunction();
            }
        }

        /// <summary>
        /// Acts only for device types 70 and 72. The layout is hidden when the item's Text is
        /// "Disabled" and shown for any other text, and nothing changes if the item is missing.
        /// </summary>
        private void PressureCompensationFunction()
        {
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72)
            {
                DataItem pressureCompItem = _DeviceWidget.GetItem("EnableCoriolisPressureComp");
                if (pressureCompItem != null)
                {
                    if (pressureCompItem.Text.ToString() == "Disabled")
                    {
                        _DeviceWidget.HideLayout("PressurePollingSourceLayout");
                    }
                    else
                    {
                        _DeviceWidget.ShowLayout("PressurePollingSourceLayout");
                    }
                }
            }
        }

        /// <summary>
        /// Flips bit 6 (mask 0x40) of MVD_TBR_Control and stores the result back on the item. It
        /// does this by splitting the value into 16 bits, toggling one, and summing the bits again.
        /// Example: 5 (0x05) becomes 69 (0x45), and 69 becomes 5. Bits above 15 are dropped, so
        /// 0x10040 becomes 0.
        /// </summary>
        protected void EnableTBRTimeOutValue()
        {
            // Does nothing unless the 6_MVDTBRControlTimeout item exists and MVD_TBR_Control's
            // value parses as an int from its string form.
            if (_DeviceWidget.GetItem("6_MVDTBRControlTimeout") != null)
            {
                var mvdTBRControlItem = _DeviceWidget.GetItem("MVD_TBR_Control");
                if (mvdTBRControlItem != null && mvdTBRControlItem.Value != null)
                {
                    int mvdTBRControlValue = 0;
                    int value = 0;
                    if (int.TryParse(mvdTBRControlItem.Value.ToString(), out mvdTBRControlValue))
                    {
                        int[] drivenGainArray = new int[16];
                        drivenGainArray[0] = (mvdTBRControlValue & 0x01) == 0x01 ? 1 : 0;
                        drivenGainArray[1] = (mvdTBRControlValue & 0x2) == 0x2 ? 1 : 0;
                        drivenGainArray[2] = (mvdTBRControlValue & 0x4) == 0x4 ? 1 : 0;
                        drivenGainArray[3] = (mvdTBRControlValue & 0x8) == 0x8 ? 1 : 0;
                        drivenGainArray[4] = (mvdTBRControlValue & 0x10) == 0x10 ? 1 : 0;
                        drivenGainArray[5] = (mvdTBRControlValue & 0x20) == 0x20 ? 1 : 0;
                        drivenGainArray[6] = (mvdTBRControlValue & 0x40) == 0x40 ? 1 : 0;
                        drivenGainArray[7] = (mvdTBRControlValue & 0x80) == 0x80 ? 1 : 0;
                        drivenGainArray[8] = (mvdTBRControlValue & 0x100) == 0x100 ? 1 : 0;
                        drivenGainArray[9] = (mvdTBRControlValue & 0x200) == 0x200 ? 1 : 0;
                        drivenGainArray[10] = (mvdTBRControlValue & 0x400) == 0x400 ? 1 : 0;
                        drivenGainArray[11] = (mvdTBRControlValue & 0x800) == 0x800 ? 1 : 0;
                        drivenGainArray[12] = (mvdTBRControlValue & 0x1000) == 0x1000 ? 1 : 0;
                        drivenGainArray[13] = (mvdTBRControlValue & 0x2000) == 0x2000 ? 1 : 0;
                        drivenGainArray[14] = (mvdTBRControlValue & 0x4000) == 0x4000 ? 1 : 0;
                        drivenGainArray[15] = (mvdTBRControlValue & 0x8000) == 0x8000 ? 1 : 0;
                        //Toggle DrivenGainArray[6]
                        if (drivenGainArray[6] == 0x1)
                        {
                            drivenGainArray[6] = 0x00;
                        }
                        else
                        {
                            drivenGainArray[6] = 0x1;
                        }


                        // Math.Pow works in doubles, but sums of powers of two up to 2^15 are
                        // exact, so the cast back to int loses nothing.
                        for (long i = 0; i < 16; i++)
                        {
                            value = (int)(value + (drivenGainArray[i] * Math.Pow(2, i)));
                        }

                        // Formatting with "{0:d}" and converting back yields the same integer.
                        value = Convert.ToInt32(System.String.Format("{0:d}", value));
                        mvdTBRControlItem.Value = value;
                        mvdTBRControlItem.IsHot = true;
                        
                    }
                }
            }

        }
    }
}
