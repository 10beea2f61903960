/*
 * Drives a proving-result widget: before each read it shows either the primary or the secondary
 * frequency-output item pair, and after each read it relabels the pulses-per-unit control. The
 * choice depends on the device type code and on the FrequencyOutputProving item held by the
 * ProvingSettingsPropertyGridWidget. SetPulseLabel first calls UpdateUnitEnumeration, which points
 * ProveByCodeUnit at the unit enumeration of the variable picked as frequency-output source and
 * loads its current unit from the device. That unit code is then looked up in a table filled once
 * by the constructor, while codes 253 and 255 take their label from a device string named through
 * GetSpecialUnit1. Only device type codes 70, 71, 76 and 78 ever use the secondary items.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System.Data;
using ProLink.Core.UI;
using System.Windows;
using ProLink.Controls;
using NLog;
using System.IO.Ports;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// The base class supplies Device and _DeviceWidget and calls the overridden read hooks around
    /// each read of the widget's items.
    /// </summary>
    public class ProvingResultMediator: WidgetMediatorBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region Varables declaration
        /// <summary>
        /// Maps a unit code, as read into ProveByCodeUnit, to the StringProvider key of that unit's
        /// name. Several codes share one key, e.g. 70, 71 and 72 all map to "g".
        /// </summary>
        private readonly Dictionary<int, string> m_mapUnitTimeConvFactor = new Dictionary<int, string>();
        #endregion

        #region public methods
        public ProvingResultMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
          : base(name, dataConfiguration, widgetDefinition)
        {
            // Filled here, once per instance, so the table is complete before any AfterReadItems
            // call looks codes up in it.
            AddItems();
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
        /// <summary>
        /// Sets item visibility for the coming read; SetPulseLabel later repeats the same
        /// device-code and FrequencyOutputProving test, so the label lands on the control shown
        /// here.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            int deviceCode = ((Device)Device).Identity.DeviceTypeCode;

            // Read from a separate settings widget, so the primary/secondary choice follows
            // whatever that widget currently holds.
            IDeviceWidget d = Device.Context.GetWidget("ProvingSettingsPropertyGridWidget");
            switch (deviceCode)
            {
                case 70:
                case 71:
                case 76:
                case 78:
                    //Get Frequency Output Proving
                    DataItem itm = d.GetItem("FrequencyOutputProving");
                    // Convert.ToInt16 turns a null Value into 0, so a missing or null setting
                    // falls to the secondary branch, as does any value other than 1.
                    if(itm != null && Convert.ToInt16(itm.Value) == 1)
                    {
                        //Primary frequency
                        _DeviceWidget.ShowItem("FreqPulseOutputVariableCode");
                        _DeviceWidget.ShowItem("FrequencyOutputPulsesPerUnit");
                        _DeviceWidget.HideItem("SecondaryfrequencyOutputSource");
                        _DeviceWidget.HideItem("FO2PulsesPerUnit");
                    }
                    else
                    {
                        //Secondary frequency
                        _DeviceWidget.ShowItem("SecondaryfrequencyOutputSource");
                        _DeviceWidget.ShowItem("FO2PulsesPerUnit");
                        _DeviceWidget.HideItem("FreqPulseOutputVariableCode");
                        _DeviceWidget.HideItem("FrequencyOutputPulsesPerUnit");
                    }
                    break;
                // These device codes always use the primary pair, whatever the settings widget
                // says.
                case 72:
                case 73:
                case 74:
                case 79:
                case 82:
                    _DeviceWidget.ShowItem("FreqPulseOutputVariableCode");
                    _DeviceWidget.ShowItem("FrequencyOutputPulsesPerUnit");
                    _DeviceWidget.HideItem("SecondaryfrequencyOutputSource");
                    _DeviceWidget.HideItem("FO2PulsesPerUnit");
                    break;
                // Other device codes leave item visibility as it is.
                default:
                    break;
            }

            
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each code may be listed only once; codes 253
        /// and 255 are deliberately absent because SetPulseLabel handles them through a device
        /// string.
        /// </summary>
        private void AddItems()
        {
            //Mass Flow units
            this.m_mapUnitTimeConvFactor.Add(70,"g");
            this.m_mapUnitTimeConvFactor.Add(71,"g");
            this.m_mapUnitTimeConvFactor.Add(72,"g");
            this.m_mapUnitTimeConvFactor.Add(73,"kg");
            this.m_mapUnitTimeConvFactor.Add(74,"kg");
            this.m_mapUnitTimeConvFactor.Add(75,"kg");
            this.m_mapUnitTimeConvFactor.Add(76,"kg");
            this.m_mapUnitTimeConvFactor.Add(77,"mTon");
            this.m_mapUnitTimeConvFactor.Add(78,"mTon");
            this.m_mapUnitTimeConvFactor.Add(79,"mTon");
            this.m_mapUnitTimeConvFactor.Add(80,"lbs");
            this.m_mapUnitTimeConvFactor.Add(81,"lbs");
            this.m_mapUnitTimeConvFactor.Add(82,"lbs");
            this.m_mapUnitTimeConvFactor.Add(83,"lbs");
            this.m_mapUnitTimeConvFactor.Add(84,"sTon");
            this.m_mapUnitTimeConvFactor.Add(85,"sTon");
            this.m_mapUnitTimeConvFactor.Add(86,"sTon");
            this.m_mapUnitTimeConvFactor.Add(87,"lTon");
            this.m_mapUnitTimeConvFactor.Add(88,"lTon");

            //Volume Flow units
            this.m_mapUnitTimeConvFactor.Add(15,"ft3");
            this.m_mapUnitTimeConvFactor.Add(16,"USgal");
            this.m_mapUnitTimeConvFactor.Add(17,"l");
            this.m_mapUnitTimeConvFactor.Add(18,"Impgal");
            this.m_mapUnitTimeConvFactor.Add(19,"m3");
            this.m_mapUnitTimeConvFactor.Add(22,"USgal");
            this.m_mapUnitTimeConvFactor.Add(23,"USgal");
            this.m_mapUnitTimeConvFactor.Add(24,"l");
            this.m_mapUnitTimeConvFactor.Add(25,"l");
            this.m_mapUnitTimeConvFactor.Add(26,"ft3");
            this.m_mapUnitTimeConvFactor.Add(27,"ft3");
            this.m_mapUnitTimeConvFactor.Add(28,"m3");
            this.m_mapUnitTimeConvFactor.Add(29,"m3");
            this.m_mapUnitTimeConvFactor.Add(30,"Impgal");
            this.m_mapUnitTimeConvFactor.Add(31,"Impgal");
            this.m_mapUnitTimeConvFactor.Add(130,"ft3");
            this.m_mapUnitTimeConvFactor.Add(131,"m3");
            this.m_mapUnitTimeConvFactor.Add(132,"barrels");
            this.m_mapUnitTimeConvFactor.Add(133,"barrels");
            this.m_mapUnitTimeConvFactor.Add(134,"barrels");
            this.m_mapUnitTimeConvFactor.Add(135,"barrels");
            this.m_mapUnitTimeConvFactor.Add(136,"USgal");
            this.m_mapUnitTimeConvFactor.Add(137,"Impgal");
            this.m_mapUnitTimeConvFactor.Add(138,"l");
            //Beer Barrels
            this.m_mapUnitTimeConvFactor.Add(170,"Beerbarrels");
            this.m_mapUnitTimeConvFactor.Add(171,"Beerbarrels");
            this.m_mapUnitTimeConvFactor.Add(172,"Beerbarrels");
            this.m_mapUnitTimeConvFactor.Add(173,"Beerbarrels");
            this.m_mapUnitTimeConvFactor.Add(235,"USgal");

            //Gas units
            this.m_mapUnitTimeConvFactor.Add(121,"Nm3");
            this.m_mapUnitTimeConvFactor.Add(122,"NL");
            this.m_mapUnitTimeConvFactor.Add(123,"SCF");
            this.m_mapUnitTimeConvFactor.Add(174,"NL");
            this.m_mapUnitTimeConvFactor.Add(175,"NL");
            this.m_mapUnitTimeConvFactor.Add(176,"NL");
            this.m_mapUnitTimeConvFactor.Add(177,"SL");
            this.m_mapUnitTimeConvFactor.Add(178,"SL");
            this.m_mapUnitTimeConvFactor.Add(179,"SL");
            this.m_mapUnitTimeConvFactor.Add(180,"SL");
            this.m_mapUnitTimeConvFactor.Add(181,"Nm3");
            this.m_mapUnitTimeConvFactor.Add(182,"Nm3");
            this.m_mapUnitTimeConvFactor.Add(183,"Nm3");
            this.m_mapUnitTimeConvFactor.Add(184,"SCF");
            this.m_mapUnitTimeConvFactor.Add(185,"SCF");
            this.m_mapUnitTimeConvFactor.Add(186,"SCF");
            this.m_mapUnitTimeConvFactor.Add(187,"Sm3");
            this.m_mapUnitTimeConvFactor.Add(188,"Sm3");
            this.m_mapUnitTimeConvFactor.Add(189,"Sm3");
            this.m_mapUnitTimeConvFactor.Add(190,"Sm3");
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            try
            {
                base.AfterReadItems(source, eventArgs);
                // Runs after the base has stored the freshly read values, since it relies on the
                // new FrequencyOutputProving and ProveByCodeUnit values.
                SetPulseLabel();
            }
            catch (Exception ex)
            {
                // Any exception from the base read handling or the labelling is logged and
                // swallowed, so a failed relabel leaves the previous label in place.
                log.Error("Exception captured in proving wizard mediator-ProvingResultMediator in AfterreadItems", ex);
            }
        }

        /// <summary>
        /// Resolves a chain: source item value → entry in ProveByCodeEnumeration → data item
        /// definition named by that entry → its unit element → the unit's definition and
        /// enumeration. Each missing link ends the method without changing ProveByCodeUnit.
        /// </summary>
        private void UpdateUnitEnumeration(EnumDataItem enumDataItem)
        {
            EnumerationDefinition edef = ((Device)Device).NDDADeviceConfiguration.GetEnumeration("ProveByCodeEnumeration");

            if (enumDataItem == null || enumDataItem.Value == null)
                return;
            // The enumeration entry's Name doubles as the name of the device variable whose unit
            // is wanted.
            EnumItemDefinition enumItemDef = edef.GetItemMatchingValue(enumDataItem.Value);
            if (enumItemDef == null)
            {
                log.Info("EnumItem defination not found");
                return;
            }
            DataItemDefinition dataDefItem = Device.GetDataItemDefinition(enumItemDef.Name);
            if (dataDefItem == null)
            {
                log.Info("dataitemdefinition not found");
                return;
            }
            if (dataDefItem.UnitElement != null)
            {
                // UnitElement.Value names the device variable that holds this variable's unit
                // code.
                DataItemDefinition dataDefItemUnit = Device.GetDataItemDefinition(dataDefItem.UnitElement.Value);
                // Only units backed by an enumeration are loaded; others leave ProveByCodeUnit
                // untouched.
                if (dataDefItemUnit.EnumElement != null)
                {
                    EnumDataItem item = _DeviceWidget.GetItem("ProveByCodeUnit") as EnumDataItem;

                    if (item != null)
                    {
                        // Attaching the unit enumeration first makes the value set next resolve
                        // against the right list of units.
                        item.AttachEnumeration(((Device)Device).NDDADeviceConfiguration.GetEnumeration(dataDefItemUnit.EnumElement.Value));

                        object valueUnit = null;
                        // Reads the live unit code from the device; a bad status or null value
                        // leaves the item's value unchanged.
                        StatusCode s = Device.Read(dataDefItem.UnitElement.Value, out valueUnit);
                        if (StatusCode.IsGood(s) && valueUnit != null)
                        {
                            // Codes 253 and 255 are assigned straight to Value, while other codes
                            // go through SetValue; both paths clear IsHot and enable the item.
                            if (String.Equals(valueUnit.ToString(), "253") || String.Equals(valueUnit.ToString(), "255"))
                            {
                                item.Value = valueUnit;
                                item.IsHot = false;
                                item.Enabled = true;
                            }
                            else
                            {
                                item.SetValue(valueUnit);
                                item.IsHot = false;
                                item.Enabled = true;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds the label "PulsePer" plus a unit name and sets it on the pulses-per-unit text
        /// control that matches the active output.
        /// </summary>
        private void SetPulseLabel()
        {
            EnumDataItem fodataItem = null;
            DataItem checkFoPrimaryEnable = null;
            int deviceCode = ((Device)Device).Identity.DeviceTypeCode;
            switch(deviceCode)
            {
                case 70:
                case 71:
                case 76:
                case 78:
                    // Kept in a method-level variable because the same primary/secondary test is
                    // repeated twice further down.
                    checkFoPrimaryEnable = Device.Context.GetWidget("ProvingSettingsPropertyGridWidget").GetItem("FrequencyOutputProving");
                    if (checkFoPrimaryEnable != null && Convert.ToInt16(checkFoPrimaryEnable.Value) == 1)
                    {
                        fodataItem = _DeviceWidget.GetItem("FreqPulseOutputVariableCode") as EnumDataItem;
                    }
                    else
                    {
                        //Secondary Frequency
                        fodataItem = _DeviceWidget.GetItem("SecondaryfrequencyOutputSource") as EnumDataItem;
                    }
                    break;
                default:
                    // Every device code outside 70, 71, 76 and 78 uses the primary source item.
                    fodataItem = _DeviceWidget.GetItem("FreqPulseOutputVariableCode") as EnumDataItem;
                    break;
            }
            // Must run before ProveByCodeUnit is read below, since it refreshes that item's
            // enumeration and value.
            UpdateUnitEnumeration(fodataItem);

            DataItem di = _DeviceWidget.GetItem("ProveByCodeUnit");
            if(di != null)
            {
                if (di.Value != null)
                {
                    int unittype = 0;
                    // A value that does not parse leaves unittype at 0, which is neither a table
                    // key nor 253/255, so no label is changed.
                    int.TryParse((di.Value).ToString(), out unittype);

                    // Example: a unit code of 73 yields StringProvider.GetString("PulsePer") + " "
                    // + StringProvider.GetString("kg").
                    if (m_mapUnitTimeConvFactor.ContainsKey(unittype))
                    {
                        DataItem item = null;

                        int devCode = ((Device)Device).Identity.DeviceTypeCode;
                        switch (devCode)
                        {
                            case 70:
                            case 71:
                            case 76:
                            case 78:
                                if (checkFoPrimaryEnable != null && Convert.ToInt16(checkFoPrimaryEnable.Value) == 1)
                                {
                                    item = _DeviceWidget.GetItem("FrequencyOutputPulsesPerUnit");
                                }
                                else
                                {
                                    item = _DeviceWidget.GetItem("FO2PulsesPerUnit");
                                }
                                break;
                            default:
                                item = _DeviceWidget.GetItem("FrequencyOutputPulsesPerUnit");
                                break;
                        }
                        // If the selected pulses-per-unit item is absent, the label is not
                        // changed.
                        if (item != null)
                        {
                            string text = StringProvider.GetString("PulsePer") + " " + StringProvider.GetString(m_mapUnitTimeConvFactor[unittype]);
                            IProLinkControl control = null;
                            // Picks the control by the same rule used to pick the item above, so
                            // label and item stay paired.
                            switch (devCode)
                            {
                                case 70:
                                case 71:
                                case 76:
                                case 78:
                                    if (checkFoPrimaryEnable != null && Convert.ToInt16(checkFoPrimaryEnable.Value) == 1)
                                    {
                                        control = _DeviceWidget.GetControl("FrequencyOutputPulsesPerUnit");
                                    }
                                    else
                                    {
                                        item = _DeviceWidget.GetItem("FO2PulsesPerUnit");
                                        control = _DeviceWidget.GetControl("FO2PulsesPerUnit");
                                    }
                                    break;
                                default:
                                    control = _DeviceWidget.GetControl("FrequencyOutputPulsesPerUnit");
                                    break;
                            }
                           
                            // Controls of any other type are left unlabelled.
                            if(control is TextControl)
                            {
                                (control as TextControl).SetLabelText(text);
                            }
                        }
                    }
                    else if(unittype == 253 || unittype == 255)
                    {
                        // The special-unit branch starts from the source variable currently
                        // selected in the frequency-output item rather than from ProveByCodeUnit.
                        DataItemDefinition di1 = Device.GetDataItemDefinition(fodataItem.CurrentEnumDataValue.Name);
                        if (di1 == null)
                        {
                            return;
                        }

                        DataItemDefinition dataDefItemUnit = Device.GetDataItemDefinition(di1.Unit);

                        // An empty result means the source's unit has no special-unit string, and
                        // the label is left as is.
                        String strSpecUnit = GetSpecialUnit1(di1.Unit);

                        object sVal = null;

                        if (!string.IsNullOrWhiteSpace(strSpecUnit))
                        {
                            // The label uses the text read from the device, not a StringProvider
                            // lookup, so it is not localized.
                            StatusCode sValRcvd = Device.Read(strSpecUnit, out sVal);
                            if (sVal != null && StatusCode.IsGood(sValRcvd) )
                            {
                                if (sVal != null) { 
                                    // Removes NUL characters and surrounding whitespace, which a
                                    // fixed-length device string may carry.
                                    string Su = sVal.ToString().Replace("\0", "").Trim();

                                    string text = StringProvider.GetString("PulsePer") + " " + Su;
                                    IProLinkControl control = null;

                                    int devCode = ((Device)Device).Identity.DeviceTypeCode;
                                    // Same control choice as in the table branch above.
                                    switch (devCode)
                                    {
                                        case 70:
                                        case 71:
                                        case 76:
                                        case 78:
                                            if (checkFoPrimaryEnable != null && Convert.ToInt16(checkFoPrimaryEnable.Value) == 1)
                                            {
                                                control = _DeviceWidget.GetControl("FrequencyOutputPulsesPerUnit");
                                            }
                                            else
                                            {
                                                control = _DeviceWidget.GetControl("FO2PulsesPerUnit");
                                            }
                                            break;
                                        default:
                                            control = _DeviceWidget.GetControl("FrequencyOutputPulsesPerUnit");
                                            break;
                                    }

                                    

                                    if (control is TextControl)
                                    {
                                        (control as TextControl).SetLabelText(text);
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Maps a unit variable name to the name of the device string variable holding its special
        /// unit text; for example, "GSVFlowRateUnitCode" gives "SpecialGSVTotalOrInventUnit_Str8".
        /// </summary>
        private String GetSpecialUnit1(String name)
        {
            String specialUnit = string.Empty;

            switch (name)
            {
                case "StdOrSpclVolumeFlowRateUnitCode":
                    specialUnit = "SpecialVolumeTotalOrInventUnit_Str8";
                    break;
                case "StdOrSpclMassFlowRateUnitCode":
                    specialUnit = "SpecialMassTotalOrInventUnit_Str8";
                    break;
                case "GSVFlowRateUnitCode":
                    specialUnit = "SpecialGSVTotalOrInventUnit_Str8";
                    break;
                // Any other unit name gives an empty string, which SetPulseLabel treats as "no
                // special unit".
                default:
                    break;
            }
            return specialUnit;
        }


        #endregion private methods
    }
}
