/*
 * Shows the unit text of whatever item an enumeration value selects. UpdateRelatedItem matches the
 * incoming value to an enumeration entry and resolves a data item definition from it: DynamicLabel
 * first, then the entry Name, remapped by code for four definitions. It then follows that
 * definition's Unit element to a unit item and fills Value according to the unit item's TypeOf.
 * Most branches end in SetValue, which matches text against the entries' Text and sets Special
 * when nothing matches. InitializePVUnit feeds the first related item's current value through the
 * same path, and bindable unit items are cached by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using ProLink.Core.Util;

namespace ProLink.Core.Client
{
    // this class is used to reflect the pv unit on the Ms and device, for IsFlow it mitches the same pattern as id358
    public class BindablePVUnitDataItem : EnumDataItem
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Cache of bindable unit items by name. Only non-null results are stored, so a name the
        /// device could not create is tried again on the next update.
        /// </summary>
        private readonly Dictionary<string, DataItem> DataItemDictionary = new Dictionary<string, DataItem>();
        public BindablePVUnitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider) : base(dataItemDefinition, device, stringProvider)
        {
        }
        /// <summary>
        /// Fills the display without waiting for a change event. It reads the first related item as
        /// a short and passes it to UpdateRelatedItem as if it had arrived; with no related items
        /// nothing happens.
        /// </summary>
        public void InitializePVUnit()
        {
            ItemCollection itemCollection = GetRelatedDataItems();
            if (itemCollection.Count > 0)
            {
                ItemValueResult itemRes = new ItemValueResult();
                itemRes.Name = itemCollection[0].Name;
                itemRes.Value = _Device.ReadValue<short>(itemCollection[0].Name);
                UpdateRelatedItem(itemRes);
            }
        }

        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            if (DataItemDictionary.ContainsKey(dataItemName))
            {
                return DataItemDictionary[dataItemName];
            }
            DataItem dataItem = _Device.CreateBindableDataItem(dataItemName);
            if (dataItem != null)
            {
                DataItemDictionary[dataItemName] = dataItem;
            }
            return dataItem;
        }

        /// <summary>
        /// A raw value is matched against each entry's Text, because UpdateRelatedItem passes unit
        /// text such as dataItemTemp.Text here. Special records whether the shown text came from an
        /// entry (false) or is the raw value (true).
        /// </summary>
        public override void SetValue(object value)
        {
            Guard.ArgumentNotNull(value, "value");
            bool bCurrentValueSet = false;
            try
            {
                // The EnumItem path leaves Special as it was.
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    foreach (EnumItem eItem in this.Enumeration)
                    {
                        if (eItem.Text.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = eItem;
                            _UserValue = CurrentEnumDataValue.Value;
                            bCurrentValueSet = true;
                            Special = false;
                            break;
                        }
                    }

                    // The Bool fallback still compares entry Value, not Text: "1" selects the
                    // entry printing "True", and anything else selects the one printing "False".
                    if (!bCurrentValueSet && Definition.DataType == "Bool")
                    {
                        try
                        {
                            string sValue = "False";
                            if (value.ToString() == "1")
                            {
                                sValue = "True";
                            }
                            foreach (EnumItem eItem in this.Enumeration)
                            {
                                if (eItem.Value.ToString() == sValue.ToString())
                                {
                                    CurrentEnumDataValue = eItem;
                                    _UserValue = CurrentEnumDataValue.Value;
                                    bCurrentValueSet = true;
                                    Special = false;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("SetValue Exception occured", ex);
                        }
                    }

                    // Unmatched values become the Text directly. SetValue("") therefore shows
                    // empty text, clears the current entry and sets Special.
                    if (!bCurrentValueSet)
                    {
                        _UserValue = value;
                        Text = _UserValue.ToString();
                        CurrentEnumDataValue = null;
                        Special = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in SetValue ", ex);
            }
            // Notifications are raised on every call, even after a caught exception.
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Nothing happens when no entry matches. A null value on the incoming result, or on an
        /// entry reached first, stops with an error.
        /// </summary>
        public override void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");

            foreach (EnumItem eItem in this.Enumeration)
            {
                if (eItem.Value == null || itemValueResult.Value == null)
                {
                    log.Error("Enumeration item value missing");
                    return;
                }
                if (eItem.Value.ToString() == itemValueResult.Value.ToString())
                {
                    DataItemDefinition dataItemDefinition = null;
                    // A DynamicLabel on the entry wins over both the entry Name and the code
                    // mapping below.
                    if (!string.IsNullOrWhiteSpace(eItem.EnumItemDefinition.DynamicLabel))
                    {
                        dataItemDefinition = _Device.GetDataItemDefinition(eItem.EnumItemDefinition.DynamicLabel);
                    }
                    else
                    {
                        string dataItemDefName = eItem.Name;
                        //this 3 things are handled for volume format it need signle item to check name for Flow source,CurrentPresetUnitDataItem,PrintTotalUnit
                        if (Definition.Name == "FlowSource_ConfigurePresetsByUnit" || Definition.Name == "fillTargetUnit" || Definition.Name == "FrequencyPulsesUnit" || Definition.Name == "SecondaryFrequencyPulsesUnit")
                        {
                            if (Convert.ToInt16(eItem.Value) == 0 || Convert.ToInt16(eItem.Value) == 210 || Convert.ToInt16(eItem.Value) == 230 || Convert.ToInt16(eItem.Value) == 219)
                            {
                                dataItemDefName = "MassTotal";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 5 || Convert.ToInt16(eItem.Value) == 212 || Convert.ToInt16(eItem.Value) == 76 || Convert.ToInt16(eItem.Value) == 77 || Convert.ToInt16(eItem.Value) == 80)
                            {
                                dataItemDefName = "VolumeTotal";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 62)
                            {
                                dataItemDefName = "GSVRefVolumeTotal";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 23)
                            {
                                dataItemDefName = "CMStdVolTotal";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 26)
                            {
                                dataItemDefName = "CMNetMassTotal";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 29)
                            {
                                dataItemDefName = "CMNetVolumeTotal";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 91)
                            {
                                dataItemDefName = "FrequencyInputMeasTotal";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 16)
                            {
                                dataItemDefName = "APICorrectedVolumeTotal";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 73)
                            {
                                dataItemDefName = "NetTotalOilAtLine";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 78)
                            {
                                dataItemDefName = "NetTotalOilAt60F";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 75)
                            {
                                dataItemDefName = "NetTotalWaterAtLine";
                            }
                            else if (Convert.ToInt16(eItem.Value) == 81)
                            {
                                dataItemDefName = "NetTotalWaterAt60F";
                            }
                        }
                        dataItemDefinition = _Device.GetDataItemDefinition(dataItemDefName);
                    }
                    // Without a definition the text is cleared through SetValue(""), which lands
                    // in its unmatched branch.
                    if (dataItemDefinition == null)
                    {
                        log.Error("Not able to find the unit tag");
                        SetValue("");
                        return;
                    }
                    // applied from object model PARAMETER V27:7.1.450.2, to check where the uint is pointing.
                    if (dataItemDefinition.ContainsElement("Unit"))
                    {
                        ProLink.Core.Configuration.ElementDefinition unitElement = dataItemDefinition.GetElement("Unit") as ProLink.Core.Configuration.ElementDefinition;
                        object dataValue = null;
                        if (unitElement != null)
                        {
                            // The Unit element's Value is the name of the unit data item, and that
                            // item's TypeOf decides how the text is produced.
                            DataItemDefinition unitdefinition = _Device.GetDataItemDefinition(unitElement.Value);
                            if (unitdefinition.TypeOf == "FixedUnitDataItem")
                            {
                                // A fixed unit needs no device read; its label is looked up
                                // directly.
                                Value = _ResourceProvider.GetString(unitdefinition.Label);
                            }
                            else if (unitdefinition.TypeOf == "CurveTempConcUnitDataItem")
                            {
                                // A temporary item is built only to get its formatted text and is
                                // not cached.
                                CurveTempConcUnitDataItem dataItemTemp = new CurveTempConcUnitDataItem(unitdefinition, _Device, _ResourceProvider);
                                Value = dataItemTemp.GetFormatedText();
                            }
                            else if (unitdefinition.TypeOf == "SpecialViscosityUnitDataItem")
                            {
                                BindableViscosityUnitDataItem dataItemTemp = new BindableViscosityUnitDataItem(unitdefinition, _Device, _ResourceProvider);
                                ItemValueResult TempItemResult = new ItemValueResult();
                                string tempUnit = string.Empty;
                                TempItemResult.Name = unitdefinition.Name;
                                tempUnit = dataItemTemp.GetFormatedText();
                                // NUL characters and then whitespace are stripped from the
                                // viscosity text before use; TempItemResult only carries the
                                // string on the way.
                                TempItemResult.Unit = tempUnit.Trim('\0');
                                TempItemResult.Unit = TempItemResult.Unit.Trim();
                                Value = TempItemResult.Unit;
                            }
                            else if (unitdefinition.TypeOf == "TotalizerUnitDataItem")
                            {
                                // For a totalizer unit the cached item's current Text is used with
                                // no device read here. The method returns even if the item could
                                // not be created.
                                DataItem dataItemTemp = GetOrCreateBindableDataItem(unitElement.Value);
                                if (dataItemTemp != null)
                                {
                                    Value = dataItemTemp.Text;
                                }
                                return;
                            }
                            else
                            {
                                // Other unit types are read from the device. A good read is pushed
                                // into the cached bindable item, and its Text is handed to
                                // SetValue, which matches it against this item's entries by Text.
                                StatusCode readSCode = _Device.Read(unitElement.Value, out dataValue);
                                if (StatusCode.IsGood(readSCode) && dataValue != null)
                                {
                                    DataItem dataItemTemp = GetOrCreateBindableDataItem(unitElement.Value);
                                    if (dataItemTemp != null)
                                    {
                                        dataItemTemp.Value = dataValue;

                                        // This applies on device type code 65 with the Batcher
                                        // feature. When the update came from
                                        // DiscreteBatchFlowSource, IsBatchFlowPercent is set and
                                        // DiscreteBatchConfigurePresetsBy reads 0, the text is
                                        // left as it was; every other case calls SetValue.
                                        if (_Device.Identity.DeviceTypeCode == 65 && _Device.IsFeatureEnabled("Batcher")
                                            )
                                        {
                                            if (itemValueResult.Name == "DiscreteBatchFlowSource" && _Device.IsBatchFlowPercent)
                                            {
                                                if (_Device.ReadValue<ushort>("DiscreteBatchConfigurePresetsBy") == 0)
                                                {
                                                    return;
                                                }
                                                else
                                                {
                                                    SetValue(dataItemTemp.Text);
                                                }
                                            }
                                            else
                                            {
                                                SetValue(dataItemTemp.Text);
                                            }
                                        }
                                        else
                                        {
                                            SetValue(dataItemTemp.Text);
                                        }
                                    }
                                    return;
                                }
                                else if (dataValue == null)
                                {
                                    SetValue("");
                                }
                            }
                        }
                        else
                        {
                            // Reached when the Unit element is not an ElementDefinition.
                            SetValue("");
                            log.Error("Not able to find the unit tag");
                            return;
                        }
                    }
                    else
                    {
                        SetValue("");
                    }
                }
            }
        }
    }
}
