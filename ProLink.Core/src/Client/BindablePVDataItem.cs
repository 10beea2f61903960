/*
 * Turns an enumeration value into text taken from another data item. UpdateRelatedItem finds the
 * enumeration entry whose Value matches the incoming value and treats that entry's Name as a data
 * item name. It reads that item from the device and copies the Text of a bindable copy into this
 * item's Value. SetValue maps a raw value onto an entry by its Value, with a Bool fallback, and
 * keeps the raw value when nothing matches. Bindable copies created for the reads are kept in a
 * dictionary keyed by name and reused on later updates.
 */
using System;
using System.Collections.Generic;
using NLog;
using ProLink.Core.Util;

namespace ProLink.Core.Client
{
    /// <summary>
    /// this class will be used by flowpvunit, flowpvlabel and bindable pv unit on page 358(Volume Derived Base). Now we are using bindablePVUnitDataItem class to change unit on 358 page
    /// </summary>
    public class BindablePVDataItem : EnumDataItem
    {
        private Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Keyed by data item name and filled only by GetOrCreateBindableDataItem; nothing here
        /// removes entries.
        /// </summary>
        private readonly Dictionary<string, DataItem> DataItemDictionary = new Dictionary<string, DataItem>();
        public BindablePVDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider) : base(dataItemDefinition, device, stringProvider)
        {
        }

        /// <summary>
        /// Returns the cached item for the name or asks the device to create one. Whatever the
        /// device returns, null included, is stored, so a name that once gave null keeps giving
        /// null with no new attempt.
        /// </summary>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            if (DataItemDictionary.ContainsKey(dataItemName))
            {
                return DataItemDictionary[dataItemName];
            }
            DataItem dataItem = _Device.CreateBindableDataItem(dataItemName);
            DataItemDictionary[dataItemName] = dataItem;
            return dataItem;
        }

        public override void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");

            // Matching is by string form, so a short 5 and an int 5 both match an entry whose
            // Value prints as "5".
            foreach (EnumItem eItem in this.Enumeration)
            {
                // A null incoming value, or a null value on any entry reached before a match,
                // stops the whole update and leaves Value unchanged.
                if (eItem.Value == null || itemValueResult.Value == null)
                {
                    log.Error("Enumeration item value missing");
                    return;
                }
                if (eItem.Value.ToString() == itemValueResult.Value.ToString())
                {
                    // The matched entry's Name must name a defined data item; otherwise the update
                    // stops with an error and Value keeps its old text.
                    if(_Device.GetDataItemDefinition(eItem.Name)==null)
                    {
                        log.Error("Not able to find the unit tag");
                        return;
                    }
                    object dataValue = null;
                    StatusCode readSCode = _Device.Read(eItem.Name, out dataValue);
                    // A failed read or a null result does not return, so the loop goes on to any
                    // later entry with the same value string.
                    if (StatusCode.IsGood(readSCode) && dataValue != null)
                    {
                        DataItem dataItemTemp = GetOrCreateBindableDataItem(eItem.Name);
                        if (dataItemTemp != null)
                        {
                            dataItemTemp.Value = dataValue;
                            // Value takes the other item's formatted Text, not its raw value.
                            Value = dataItemTemp.Text;
                        }
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Picks the current entry in up to three steps. An EnumItem is used as given. Otherwise
        /// the first entry whose Value string equals the value's string is chosen. Failing that,
        /// Bool definitions fall back to the True or False entry. If nothing matches, the raw value
        /// is kept with no current entry.
        /// </summary>
        public override void SetValue(object value)
        {
            Guard.ArgumentNotNull(value, "value");
            bool bCurrentValueSet = false;
            try
            {
                // An EnumItem passed in is taken without checking that it belongs to this item's
                // Enumeration.
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    foreach (EnumItem eItem in this.Enumeration)
                    {
                        if (eItem.Value.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = eItem;
                            _UserValue = CurrentEnumDataValue.Value;
                            bCurrentValueSet = true;
                            break;
                        }
                    }

                    // For example, a value "1" looks for the entry whose Value prints "True",
                    // while "0", "2" or "yes" all look for "False".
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
                                    break;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            log.Error("SetValue Exception occured", ex);
                        }
                    }
                    // No entry matched, so the raw value becomes the user value and the current
                    // entry is cleared.
                    if (!bCurrentValueSet)
                    {
                        _UserValue = value;
                        CurrentEnumDataValue = null;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in SetValue ", ex);
            }
            // Both notifications go out on every call, including after a logged exception, so
            // bindings always re-read Value and Text.
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }
    }
}
