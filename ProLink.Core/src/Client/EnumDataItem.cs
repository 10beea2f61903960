/*
 * Lets a data item take its value from a list of choices: EnumItem entries built from the
 * configuration's Enum definition, mapped between device values, user input and the selected item.
 * The constructor loads the enumeration named by the Enum element and hooks language changes.
 * AttachEnumeration clears the list, reads SensorType when needed, then calls the virtual
 * RefreshEnumItems, which converts each item value by data type and resolves its text. SetValue,
 * SetUserValue and SetManualValue match input to an item by value, alternate value, text or name,
 * keep the previous value in OldValue and select the item. GetFormatedText maps the device value
 * back to text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using ProLink.Core.Configuration;
using NLog;
using ProLink.Core.Util;

namespace ProLink.Core.Client
{
    public class EnumDataItem : DataItem
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private static bool _Multimatrixwindow;
        /// <summary>
        /// Holds the definition attached last; derived refreshes read it, and while it is null
        /// RefreshEnumItems adds no items.
        /// </summary>
        protected EnumerationDefinition _EnumerationDefinition;
        private readonly Dictionary<string, EnumItemIncludeIfCollection> IncludeIfDic;
        private EnumItem _CurrentEnumDataValue;

        public static bool Multimatrixwindow
        {
            get { return _Multimatrixwindow; }
            set { _Multimatrixwindow = value; }
        }

        public EnumDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        {
            // Created first so the list exists even when the constructor returns early below.
            Enumeration = new Enumeration();

            if (Definition.ContainsElement("Enum"))
            {
                ElementDefinition elementDefinition = Definition.GetElement("Enum") as ElementDefinition;
                // An Enum element that is not an ElementDefinition leaves an empty list and no
                // language handler.
                if (elementDefinition == null)
                    return;
                // Hooked before the first attach; Dispose removes it.
                _ResourceProvider.LanguageChanged += _ResourceProvider_LanguageChanged;
                // The Enum element's value names the enumeration in the device configuration; a
                // null result still runs the attach and leaves the list empty.
                AttachEnumeration
                    (_Device.NDDADeviceConfiguration.GetEnumeration
                         (elementDefinition.Value));
            }
        }

        /// <summary>
        /// Turns off the list's include-if subscription flag; an exception is logged, not rethrown.
        /// </summary>
        public void RemoveSubscriptionthread()
        {
            try
            {
                Enumeration.IsIncludeIfSubscriptionActive = false;
            }
            catch (Exception Ex)
            {
                log.Error("Exception Captured", Ex);
            }
        }
        /// <summary>
        /// Clearing first keeps items from piling up across re-attaches and drops the selection.
        /// Sensor filtering needs SensorVal before the refresh, so SensorType is read here and
        /// stored on the shared definition as text, or as "0" when the read gives null.
        /// </summary>
        public void AttachEnumeration(EnumerationDefinition enumerationDefinition)
        {
            // Remove all items
            RemoveAllEnumItems();

            // Read the sensor value used to filter the items
            _EnumerationDefinition = enumerationDefinition;
            if (enumerationDefinition != null)
            {
                if (enumerationDefinition.LoadSensor_Id)
                {
                    object val;
                    _Device.Read("SensorType", out val);
                    if (val != null)
                    {
                        enumerationDefinition.SensorVal = val.ToString();
                    }
                    else
                    {
                        enumerationDefinition.SensorVal = "0";
                    }
                }
            }
            // Add items
            RefreshEnumItems();
            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// Swaps the definition without clearing, so its items are appended to the current list and
        /// the selection is kept when its item is still there.
        /// </summary>
        public void AttachExtraEnumeration(EnumerationDefinition enumerationDefinition)
        {
            _EnumerationDefinition = enumerationDefinition;
            RefreshEnumItems();
            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// Ignores the culture argument and re-attaches the same definition, rebuilding every text
        /// and clearing the selection.
        /// </summary>
        private void _ResourceProvider_LanguageChanged(string culture)
        {
            AttachEnumeration(_EnumerationDefinition);
        }

        public Enumeration Enumeration { get; set; }

        /// <summary>
        /// Picks the first item whose value or alternate value has the same string as the device
        /// value and returns its text. With no device value, the user value's text is used; with no
        /// match, or after a logged exception, the raw device value string is returned.
        /// </summary>
        public override string GetFormatedText()
        {
            try
            {
                if (DeviceValue == null)
                {
                    return GetFormatedValueText();
                }
                if (Enumeration != null)
                {
                    foreach (var enumItem in Enumeration)
                    {
                        if ((enumItem != null && enumItem.Value.ToString() == DeviceValue.ToString()) ||
                            (enumItem != null && enumItem.EnumItemDefinition != null &&
                             enumItem.EnumItemDefinition.AlternateValue.ToString() == DeviceValue.ToString()))
                        {
                            if (enumItem.EnumItemDefinition != null && !enumItem.EnumItemDefinition.AlteredValue)
                            {
                                // For device values 253 and 255, or 249 when the vendor code is
                                // 38, an item not marked AlteredValue shows the device string
                                // named by the definition's SpecialUnit, with NUL characters
                                // removed. A missing definition or SpecialUnit gives empty text,
                                // and a failed or null read falls back to the item text.
                                if (DeviceValue.ToString() == "253" || DeviceValue.ToString() == "255" ||
                                    (DeviceValue.ToString() == "249" && (_Device.Identity.VendorCode == 38)))
                                {
                                    object val = null;
                                    DataItemDefinition definition = _Device.GetDataItemDefinition(Name);
                                    if (definition == null || definition.SpecialUnit == null)
                                    {
                                        return string.Empty;
                                    }
                                    if (StatusCode.IsGood(_Device.Read(definition.SpecialUnit, out val)) && val != null)
                                    {
                                        return val.ToString().Replace("\0", "").Trim();
                                    }
                                }
                            }
                            return enumItem.Text;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                log.Error("Error while formatting", Ex);
            }
            return (DeviceValue.ToString());
        }

        /// <summary>
        /// Text for the user-side Value: empty for null, else the first item whose value string
        /// matches, else the value's own string. E.g. Value 2 with an item valued "2" labeled "Mode
        /// B" gives "Mode B"; with no such item it gives "2".
        /// </summary>
        public string GetFormatedValueText()
        {
            if (Value == null)
            {
                return "";
            }
            else
            {
                try
                {
                    if (Enumeration != null)
                    {
                        foreach (var enumItem in Enumeration)
                        {
                            if (enumItem.Value.ToString() == Value.ToString())
                            {
                                return enumItem.Text;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error while formatting", ex);
                }
            }
            return Value.ToString();
        }
        /// <summary>
        /// this method will be parse the value based on the Available enum list and set the current item.
        /// </summary>
        /// <param name="value">object Value.</param>
        public override void SetValue(object value)
        {
            // Matching order: an EnumItem argument is taken as is. Otherwise the first item whose
            // trimmed value or alternate value equals the trimmed input wins. Then, for Bool data
            // items or "true"/"false" input, an item valued true/1 or false/0 is sought. Values go
            // to _UserValue directly, not through Value, and Value and Text changes are raised at
            // the end.
            Guard.ArgumentNotNull(value, "value");
            bool hasValue = false;
            try
            {
                if (value is EnumItem)
                {
                    // An EnumItem argument is accepted even when it is not in the list.
                    CurrentEnumDataValue = value as EnumItem;
                    OldValue = _UserValue;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    if (Enumeration != null)
                    {
                        foreach (var enumItem in Enumeration)
                        {
                            // Both sides are trimmed, so " 3" matches an item valued "3";
                            // alternate values are only checked on items that carry a definition.
                            if (enumItem.Value.ToString().Trim() == value.ToString().Trim()
                                || (enumItem.EnumItemDefinition != null
                                    && enumItem.EnumItemDefinition.AlternateValue.ToString().Trim() == value.ToString().Trim()))
                            {
                                CurrentEnumDataValue = enumItem;
                                OldValue = _UserValue;
                                _UserValue = CurrentEnumDataValue.Value;
                                hasValue = true;
                                break;
                            }
                        }
                        if (!hasValue && (Definition.DataType.ToLower() == "bool")
                            || (!hasValue && (value.ToString().ToLower() == "true" || value.ToString().ToLower() == "false")))
                        {
                            try
                            {
                                //special case for the write only items
                                string boolstrVal = "false";
                                short boolshortVal = 0;
                                // Only "1" or "true", in any case, select the true side; anything
                                // else, such as "0" or "False", looks for an item valued false or
                                // 0. Bool items print as "True"/"False", hence the lowercasing.
                                if (value.ToString().ToLower() == "1" || value.ToString().ToLower() == "true")
                                {
                                    boolstrVal = "true";
                                    boolshortVal = 1;
                                }

                                foreach (var enumItem in Enumeration)
                                {
                                    if (enumItem.Value.ToString().ToLower() == boolstrVal.ToLower()
                                        || enumItem.Value.ToString().ToLower() == boolshortVal.ToString().ToLower())
                                    {
                                        CurrentEnumDataValue = enumItem;
                                        OldValue = _UserValue;
                                        _UserValue = CurrentEnumDataValue.Value;
                                        hasValue = true;
                                        break;
                                    }
                                }
                            }
                            catch (Exception Ex)
                            {
                                log.Error("SetValue Exception occured", Ex);
                            }
                        }
                        // No match in either pass clears the user value and the selection, keeping
                        // the old value in OldValue.
                        if (!hasValue)
                        {
                            OldValue = _UserValue;
                            _UserValue = null;
                            CurrentEnumDataValue = null;
                        }
                    }
                    else
                    {
                        // With no list, nothing changes and no property change is raised.
                        return;
                    }
                }
            }
            catch (Exception Ex)
            {
                log.Error("Error in SetValue ", Ex);
            }
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }
        /// <summary>
        /// this method allows to set the Value irrespective of whether the value is present in the available enum list or not.
        /// </summary>
        /// <param name="value">object  Value.</param>
        /// <param name="setHot">bool Value.</param>
        public void SetManualValue(object value, bool setHot)
        {
            // Unlike SetValue, this assigns through the Value property and sets IsHot, during
            // which SetDeviceValue drops device updates. An EnumItem argument always sets IsHot; a
            // matched value uses setHot. Matching uses the exact value string, without trimming or
            // alternate values, and needs a non-null list. No match sets Value to null and leaves
            // IsHot as it was.
            Guard.ArgumentNotNull(value, "value");
            bool hasValue = false;
            if (value is EnumItem)
            {
                CurrentEnumDataValue = value as EnumItem;
                OldValue = _UserValue;
                Value = CurrentEnumDataValue.Value;
                IsHot = true;
                return;
            }
            foreach (var enumItem in Enumeration)
            {
                if (enumItem.Value.ToString() == value.ToString())
                {
                    CurrentEnumDataValue = enumItem;
                    OldValue = _UserValue;
                    Value = CurrentEnumDataValue.Value;
                    IsHot = setHot;
                    hasValue = true;
                    break;
                }
            }
            if (!hasValue)
            {
                CurrentEnumDataValue = null;
                OldValue = _UserValue;
                Value = null;
            }
        }

        /// <summary>
        /// this method will be parse the value based on the value, text or name present in the available enum list and set the current item.        
        /// </summary>
        /// <param name="value">object User configurable values.</param>
        public override void SetUserValue(object value)
        {
            // Strings match an item's Text or Name, not its value; EnumItem arguments are taken
            // directly; other objects match by value string. A match passes the item's value to
            // base.SetUserValue. E.g. the int 3 matches an item valued "3", while the string "3"
            // only matches an item shown or named "3".
            Guard.ArgumentNotNull(value, "value");
            bool hasValue = false;
            try
            {
                if (value is string)
                {
                    foreach (EnumItem enumItem in Enumeration)
                    {
                        if (enumItem.Text.ToString() == value.ToString()
                            || enumItem.Name.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = enumItem;
                            OldValue = _UserValue;
                            base.SetUserValue(CurrentEnumDataValue.Value);
                            hasValue = true;
                            break;
                        }
                    }
                }
                else if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    OldValue = _UserValue;
                    base.SetUserValue(CurrentEnumDataValue.Value);
                }
                else
                {
                    foreach (var enumItem in Enumeration)
                    {
                        if (value != null && enumItem.Value.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = enumItem;
                            OldValue = _UserValue;
                            base.SetUserValue(CurrentEnumDataValue.Value);
                            hasValue = true;
                            break;
                        }
                    }
                    // Only the non-string path clears on a miss; an unmatched string leaves the
                    // current value and selection as they were.
                    if (!hasValue)
                    {
                        CurrentEnumDataValue = null;
                        OldValue = _UserValue;
                        _UserValue = null;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("error while setting user value ", ex);
            }
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Skips the list lookup: the selection becomes a new EnumItem named by the value's string,
        /// which is not one of the list's items, and only the Value change is raised.
        /// </summary>
        public void SetDataItemValue(object value)
        {
           
                    OldValue = _UserValue;
                    _UserValue = value;
                    CurrentEnumDataValue = new EnumItem(value.ToString(),value);
                    OnPropertyChanged("Value");           
        }
        /// <summary>
        /// This is the public overload function to set the Device Value
        /// </summary>
        /// <param name="itemValueResult">ItemValueResult Value.</param>

        public override void SetDeviceValue(ItemValueResult itemValueResult)
        {
            // While IsHot is set, device updates are dropped so a manual choice stays. Otherwise
            // ForceSetDeviceValue runs, and any exception is logged, not rethrown.
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            if (IsHot)
            {
                return;
            }
            try
            {
                ForceSetDeviceValue(itemValueResult);
            }
            catch (Exception Ex)
            {
                log.Error("Exception in SetDeviceValue", Ex);
            }
        }

        /// <summary>
        /// Selects the first item equal to Value by string, else by integer value, e.g. Value "07"
        /// matches an item valued "7"; SetCurrentDataItem then reassigns Value. No match leaves the
        /// selection unchanged. An item value that does not parse as an integer compares as 0.
        /// </summary>
        public void SetCurrentEnumItem()
        {
            if (Value != null && Enumeration != null)
            {
                foreach (var enumItem in Enumeration)
                {
                    try
                    {
                        if (enumItem.Value.ToString() == Value.ToString())
                        {
                            SetCurrentDataItem(enumItem);
                            return;
                        }
                        int intValue;
                        if (int.TryParse(Value.ToString(), out intValue))
                        {
                            int intEnum;
                            int.TryParse(enumItem.Value.ToString(), out intEnum);
                            if (intEnum == intValue)
                            {
                                SetCurrentDataItem(enumItem);
                                return;
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        log.Error("Exception Captured", Ex);
                    }
                }
            }
        }
        /// <summary>
        /// This is the public overload function to set the Device Value
        /// </summary>
        /// <param name="itemValueResult">ItemValueResult.</param>
        public override void ForceSetDeviceValue(ItemValueResult itemValueResult)
        {
            // Null device values are ignored. Otherwise, regardless of IsHot, SetValue maps the
            // value to an item, SetDeviceValueInternal stores the raw device value, and
            // SetCurrentEnumItem reselects from Value. If SetValue throws, Value is reset to null
            // and the later steps still run.
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            //If the value is not null
            if (itemValueResult.Value != null)
            {
                try
                {
                    SetValue(itemValueResult.Value);
                }
                catch (Exception Ex)
                {
                    Value = null;
                    log.Error("Exception Captured", Ex);
                }
                SetDeviceValueInternal(itemValueResult.Value);
                SetCurrentEnumItem();
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// A StandardUnit property names the data item whose DataType types the enumeration values.
        /// Otherwise, or if the element is not a PropertyDefinition, this item's own definition is
        /// used. A null lookup result is returned as null, which makes the refresh keep raw values.
        /// </summary>
        protected DataItemDefinition GetAssociatedDataItemDefinition()
        {
            DataItemDefinition DataItemDefn = Definition;
            if (DataItemDefn.ContainsElement("StandardUnit"))
            {
                PropertyDefinition propDefn = DataItemDefn.GetElement("StandardUnit") as PropertyDefinition;
                if (propDefn != null)
                {
                    DataItemDefn = _Device.NDDADeviceConfiguration.GetDataItemTag(propDefn.Value);
                }
            }
            return DataItemDefn;
        }

        /// <summary>
        /// The write carries the user-side Value under this item's Name, not the device value.
        /// </summary>
        public override ItemValue GetWritableValue()
        {
            return new ItemValue(new ItemIdentifier(Name)) { Value = Value };
        }

        public override Item GetItemToRead()
        {
            return new Item(new ItemIdentifier(Name));
        }

        /// <summary>
        /// This is the virtual function to Refresh the UI of the EnumDataItem.
        /// </summary>
        public virtual void RefreshEnumItems()
        {
            // Appends items without clearing; AttachEnumeration clears beforehand. Each item is
            // typed by GetAssociatedDataItemDefinition and labeled from a dynamic device label or
            // from a translated prefix, delimiter and label. It is dropped when its IncludeIf does
            // not match, rewritten for comma-decimal cultures, and optionally sorted by text.
            if (_EnumerationDefinition != null)
            {
                bool dynamicLabelPresent = false;
                //Priority is given to only one Senor Id Items list
                bool isMultilist = false;
                // Definitions tagged with the current SensorVal, "0" or "-1" are marked visible
                // and counted; all others, including untagged ones, are hidden.
                if (_EnumerationDefinition.LoadSensor_Id)
                {
                    int count = 0;
                    foreach (EnumItemDefinition itemDefinition in
                          _EnumerationDefinition.Children.OfType<EnumItemDefinition>())
                    {
                        if (!string.IsNullOrWhiteSpace(itemDefinition.SensorId))
                        {

                            if (itemDefinition.SensorId == _EnumerationDefinition.SensorVal ||
                                itemDefinition.SensorId == "0" || itemDefinition.SensorId == "-1")
                            {
                                itemDefinition.Visible = true;
                                count++;
                            }
                            else
                            {
                                itemDefinition.Visible = false;
                            }
                        }
                        else
                        {
                            itemDefinition.Visible = false;
                        }

                    }
                    // All the items will not show UI in a sitation. For Some sensor values, like Bw25, and read from Low Rate or High Rate.
                    if (count > 2 || _EnumerationDefinition.SensorVal == "0")
                        isMultilist = true;
                }

                // The sensor filter only holds when isMultilist is true, i.e. more than two
                // matches or SensorVal "0"; otherwise each definition is made visible again in
                // this loop. E.g. SensorVal "5" with items tagged 5, 0 and 7 counts two, so all
                // three end up visible.
                foreach (EnumItemDefinition itemDefinition in
                        _EnumerationDefinition.Children.OfType<EnumItemDefinition>())
                {
                    DataItemDefinition dataItemDefn = GetAssociatedDataItemDefinition();
                    object valueToAdd = null;

                    try
                    {
                        CultureInfo defaultculture = new CultureInfo("en-US");
                        switch (dataItemDefn.DataType)
                        {
                            // "0" and "1" are mapped by hand because Convert.ToBoolean accepts
                            // only "True"/"False" as strings and throws on "1".
                            case "Bool":
                                //To avoid conversion problem while displaying the IS has ODD or EVEN
                                if (itemDefinition.Value != null && itemDefinition.Value.ToString() == "0")
                                {
                                    valueToAdd = false;
                                }
                                else if (itemDefinition.Value != null && itemDefinition.Value.ToString() == "1")
                                {
                                    valueToAdd = true;
                                }
                                else
                                {
                                    valueToAdd = Convert.ToBoolean(itemDefinition.Value);
                                }
                                break;

                            case "Int32":
                            case "Byte":
                            case "UInt16":
                            case "UInt32":
                                // Normalized to a decimal string, e.g. "+12" becomes "12"; values
                                // outside Int32 throw and keep the raw value.
                                valueToAdd =
                                    Convert.ToInt32(Convert.ToString(itemDefinition.Value, defaultculture),
                                                    defaultculture).
                                        ToString();
                                break;

                            case "String":
                                valueToAdd = Convert.ToString(itemDefinition.Value);
                                break;

                            case "Float":
                                // Parsed in en-US and printed in the current culture, so the
                                // stored string follows the UI's decimal separator.
                                valueToAdd =
                                    Convert.ToSingle(Convert.ToString(itemDefinition.Value, defaultculture),
                                                     defaultculture).
                                        ToString();
                                break;
                            default:
                                valueToAdd = Convert.ToInt32(itemDefinition.Value);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any conversion failure keeps the raw configured value.
                        log.Error("Error while refresh the enumeration for UI", ex);
                        valueToAdd = itemDefinition.Value;
                    }
                    finally
                    {
                        // Falls back to the raw value when the conversion produced none.
                        if (valueToAdd == null)
                        {
                            valueToAdd = itemDefinition.Value;
                        }
                    }
                    if (_EnumerationDefinition.LoadSensor_Id && !isMultilist)
                    {
                        itemDefinition.Visible = true;
                    }
                    string enumItemText = "";


                    // A dynamic label replaces the whole text when the device returns one and
                    // leaves the text empty otherwise; the flag also triggers the subscription for
                    // later label updates.
                    if (!string.IsNullOrWhiteSpace(itemDefinition.DynamicLabel))
                    {
                        dynamicLabelPresent = true;
                        string label =_Device.GetDynamicLabel(itemDefinition.DynamicLabel);                        
                        if(!string.IsNullOrWhiteSpace(label))
                            enumItemText =label;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(itemDefinition.PrefixLabel))
                        {
                            // The prefix is translated and followed by the Delimiter as written,
                            // e.g. prefix "Slot", delimiter " - " and label "Flow" give "Slot -
                            // Flow".
                            enumItemText += _ResourceProvider.GetString(itemDefinition. PrefixLabel);                            
                            enumItemText += itemDefinition.Delimiter;
                        }
                        enumItemText += _ResourceProvider.GetString(itemDefinition.Label);
                    }


                    EnumItem IteamEnum = new EnumItem(itemDefinition.Name, valueToAdd, enumItemText);
                    // The definition is kept so formatting and SetValue can use AlternateValue and
                    // AlteredValue, and label updates can reach DynamicLabel and Label.
                    IteamEnum.EnumItemDefinition = itemDefinition;
                    if (!string.IsNullOrEmpty(itemDefinition.IncludeIf))
                    {
                        // When IncludeIfDic exists, the item is recorded under its IncludeIf key,
                        // one list per key and without duplicates. This happens before the feature
                        // check, so excluded items are recorded too.
                        if (IncludeIfDic != null)
                        {
                            if (!IncludeIfDic.ContainsKey(itemDefinition.IncludeIf))
                            {
                                EnumItemIncludeIfCollection lstEnumItem = new EnumItemIncludeIfCollection();
                                lstEnumItem.LstEnumItem.Add(IteamEnum);
                                IncludeIfDic[itemDefinition.IncludeIf] = lstEnumItem;
                            }
                            else
                            {
                                EnumItemIncludeIfCollection listEnumItem = IncludeIfDic[itemDefinition.IncludeIf];
                                if (listEnumItem != null && !listEnumItem.LstEnumItem.Contains(IteamEnum))
                                {
                                    listEnumItem.LstEnumItem.Add(IteamEnum);
                                }
                            }
                        }
                        // Items whose IncludeIf does not match the device's feature set are left
                        // out of the list.
                        if (!_Device.IsFeatureSetMatch(itemDefinition.IncludeIf))
                        {
                            continue;
                        }
                    }

                    //fix for cultures using "," as decimal separator

                    if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                    {
                        decimal Result = default(decimal);

                        // Rewrites only texts that become a number once '.' is removed, e.g. "0.5"
                        // becomes "0,5" in Text and Name while "Ver. A" is kept. Value is not
                        // changed, so device matching still uses the '.' form.
                        if (IteamEnum.Text.Contains(".") && decimal.TryParse(IteamEnum.Text.Replace(".", null).ToString(), out Result))
                        {
                            // Convert "." to ",", so that, even if the value has no "," in whole value. we can pass it to text box and desired result can be achived in textbos(MainView)

                            IteamEnum.Name = IteamEnum.Name.Replace(".", ",");

                            IteamEnum.Text = IteamEnum.Text.Replace(".", ",");
                        }
                    }

                    AddEnumItem(IteamEnum);

                }

                //Subscription added for  dynamic  enumlist 
                if (dynamicLabelPresent)
                {
                    // Subscribes to the device's DynamicLabelAssignment events so dynamic texts
                    // are re-read when they fire.
                    IDeviceDataSubscription datasubscription = _Device.GetOrCreateSubscription("DynamicLabelAssignment");
                    if (datasubscription != null)
                        datasubscription.DeviceSubscriptionEvent += datasubscription_DeviceSubscriptionEvent;
                }
            }

            // Drops a selection whose item is not in the list.
            if (CurrentEnumDataValue != null && !Enumeration.Contains(CurrentEnumDataValue))

            {
                CurrentEnumDataValue = null;
            }
            // Moving each item to the end in ascending text order leaves the list sorted; OrderBy
            // buffers the whole sequence first, so changing the list inside the loop is allowed.
            if (Definition.IsSort)
            {
                foreach (EnumItem item in Enumeration.OrderBy(variable => variable.Text))
                {
                    //Sorted the Eunmeration
                    Enumeration.Remove(item);
                    Enumeration.Add(item);

                }

            }


        }

        /// <summary>
        /// Re-reads every dynamic label, falling back to the translated Label when the device
        /// returns none, then builds a sorted list when sorting is on. Every item in the list needs
        /// an EnumItemDefinition here.
        /// </summary>
        private void datasubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {

            bool isuseractive = false;
                if (Enumeration == null)
                return;
            foreach(var iteam in Enumeration)
            {
                
                if (!string.IsNullOrWhiteSpace(iteam.EnumItemDefinition.DynamicLabel))
                {
                    string _SortLabelname = _Device.GetDynamicLabel(iteam.EnumItemDefinition.DynamicLabel);
                    if (!string.IsNullOrWhiteSpace(_SortLabelname))
                    {
                        // In a list of exactly nine items, texts containing "Totalizer" keep their
                        // value as a prefix, e.g. value 2 and label "Mass" give "2 - Mass"; other
                        // items take the label alone.
                        if (Enumeration.Count == 9 && iteam.Text.Contains("Totalizer"))
                        {
                            iteam.Text = iteam.Value?.ToString() + " - " + _SortLabelname;
                        }
                        else
                        {
                            // Reference check on the selected item; a changed label sets the flag
                            // used below.
                            if ((object)CurrentEnumDataValue == (object)iteam && iteam.Text != _SortLabelname)
                                 isuseractive = true;
                            iteam.Text = _SortLabelname;
                        }   
                    }
                    else
                        iteam.Text  = _ResourceProvider.GetString(iteam.EnumItemDefinition.Label);
                }
            }

            if (Definition.IsSort)
            {
                Enumeration listEnum = new Enumeration();
                foreach (EnumItem item in Enumeration.OrderBy(variable => variable.Text))
                {
                    listEnum.Add(item);

                }

                // When the selected item's text changed, the old list is cleared and announced
                // first, so listeners see an empty list before the new one.
                if (isuseractive)
                {
                    Enumeration.Clear();
                    OnPropertyChanged("Enumeration");
                    
                }
                // A new list object replaces the old one, holding the same items in sorted order.
                Enumeration = listEnum;
                OnPropertyChanged("Enumeration");


            }
        }

        /// <summary>
        /// This is the public function to Add the EnumItem to the Enumeration.
        /// </summary>
        /// <param name="Item">EnumItem name.</param>
        public void AddEnumItem(String Item)
        {
            EnumItem enumData = GetEnumItem(Item);
            Guard.ArgumentNotNull(enumData, "dataValue");
            Enumeration.Add(enumData);
            enumData.PropertyChanged += dataValue_PropertyChanged;
        }

        /// <summary>
        /// This is the public function to Add the EnumItem to the Enumeration.
        /// </summary>
        /// <param name="dataValue">EnumItem.</param>
        public void AddEnumItem(EnumItem dataValue)
        {
            // Each added item is hooked for Visible changes; Dispose unhooks them.
            Guard.ArgumentNotNull(dataValue, "dataValue");
            Enumeration.Add(dataValue);
            dataValue.PropertyChanged += dataValue_PropertyChanged;
        }

        private void dataValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Visible is forwarded, because ToArray filters on it.
            if (e.PropertyName == "Visible")
            {
                OnPropertyChanged("Enumeration");
            }
        }

        /// <summary>
        /// This is the public get set property to maintain the current EnumItem.
        /// </summary>
        public EnumItem CurrentEnumDataValue
        {
            get { return _CurrentEnumDataValue; }
            set { _CurrentEnumDataValue = value; }
        }

        /// <summary>
        /// This is the public function to get the CurrentEnumItem.
        /// </summary>
        public EnumItem GetCurrentDataItem()
        {
            return CurrentEnumDataValue;
        }

        /// <summary>
        /// This is the public function to set the CurrentEnumItem.
        /// </summary>
        /// <param name="selectedDataItem">selectedDataItem..</param>
        public void SetCurrentDataItem(EnumItem selectedDataItem)
        {
            Guard.ArgumentNotNull(selectedDataItem, "selectedDataItem");
            CurrentEnumDataValue = selectedDataItem;
            // Assigns through Value and raises Value; the item does not have to be in the list.
            Value = selectedDataItem.Value;
            OnPropertyChanged("Value");
        }

        /// <summary>
        /// This is the public function to set the CurrentEnumItem.
        /// </summary>
        /// <param name="index">index.</param>
        public void SetCurrentDataItem(int index)
        {
            EnumItem EnumDataItem = GetEnumItem(index);
            SetCurrentDataItem(EnumDataItem);
        }

        /// <summary>
        /// This is the public function to set the CurrentEnumItem.
        /// </summary>
        /// <param name="name">name.</param>
        public void SetCurrentDataItem(string name)
        {
            EnumItem EnumDataItem = GetEnumItem(name);
            SetCurrentDataItem(EnumDataItem);
        }

        public void SetEnumCurrentDataItem(string value)
        {
            // Resolves the value through the definition's items and selects the list item that has
            // that definition item's Name.
            EnumItemDefinition enumItemDefinition = _EnumerationDefinition.GetItemMatchingValue(value);
            SetCurrentDataItem(enumItemDefinition.Name);
        }
        /// <summary>
        /// This is the public function to check whether it is selected or not.
        /// </summary>
        /// <param name="enumItem">name.</param>

        public bool IsSelectedEnumItem(string enumItem)
        {
            Guard.StringNotNullOrEmpty(enumItem, "enumItem");
            bool IsSelected = false;
            if (CurrentEnumDataValue != null)
            {
                // Compares with the selected item's Name, case-sensitive, not with its Text; false
                // when nothing is selected.
                if (enumItem == CurrentEnumDataValue.Name)
                {
                    IsSelected = true;
                }
            }

            return IsSelected;
        }

        /// <summary>
        /// This is the public function to get EnumItem.
        /// </summary>
        /// <param name="index">index.</param>
        public EnumItem GetEnumItem(int index)
        {
            return Enumeration[index];
        }

        /// <summary>
        /// This is the public function to Remove an EnumItem.
        /// </summary>
        /// <param name="index">index.</param>
        public void RemoveEnumItem(int index)
        {
            EnumItem enumItem = Enumeration[index];
            RemoveEnumItem(enumItem);
        }

        /// <summary>
        /// This is the public function to Remove an EnumItem.
        /// </summary>
        /// <param name="enumItem">EnumItem.</param>
        public void RemoveEnumItem(EnumItem enumItem)
        {
            Guard.ArgumentNotNull(enumItem, "enumItem");
            // Raises Enumeration changed for each removal, so the params overload raises it once
            // for each name removed.
            Enumeration.Remove(enumItem);
            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// This is the public function to Remove an EnumItem.
        /// </summary>
        /// <param name="toRemoveItemList">string [] Value.</param>

        public void RemoveEnumItem(params string[] toRemoveItemList)
        {
            Guard.ArgumentNotNull(toRemoveItemList, "toRemoveItemList");
            foreach (string name in toRemoveItemList)
            {
                RemoveEnumItem(name);
            }
        }

        /// <summary>
        /// This is the public function to Remove an EnumItem.
        /// </summary>
        /// <param name="name">name.</param>
        public void RemoveEnumItem(string name)
        {
            var enumItem = GetEnumItem(name);
            // A null lookup result is skipped.
            if (enumItem != null)
            {
                RemoveEnumItem(enumItem);
            }
        }

        /// <summary>
        /// This is the public function to remove the entire EnumItem.
        /// </summary>
        public void RemoveAllEnumItems()
        {
            // Also drops the selection; no change is raised here, and AttachEnumeration raises one
            // after refilling.
            Enumeration.Clear();
            CurrentEnumDataValue = null;
        }

        /// <summary>
        /// This is the public function to Show an item the EnumItem.
        /// </summary>
        /// <param name="index">index Value</param>
        public void ShowItem(int index)
        {
            EnumItem enumItem = GetEnumItem(index);
            ShowItem(enumItem);
        }

        /// <summary>
        /// This is the public function to Show an item the EnumItem.
        /// </summary>
        /// <param name="name">name Value.</param>
        public void ShowItem(string name)
        {
            EnumItem enumItem = GetEnumItem(name);
            ShowItem(enumItem);
        }

        /// <summary>
        /// This is the public function to Show an item the EnumItem.
        /// </summary>
        /// <param name="enumItem">EnumItem.</param>
        public void ShowItem(EnumItem enumItem)
        {
            Guard.ArgumentNotNull(enumItem, "enumItem");
            // Hidden items stay in the list: ToArray leaves them out, but SetValue and formatting
            // still match them.
            enumItem.Visible = true;
        }

        /// <summary>
        /// This is the public function to Hide an item the EnumItem.
        /// </summary>
        /// <param name="index">index Value.</param>
        public void HideItem(int index)
        {
            EnumItem enumItem = GetEnumItem(index);
            HideItem(enumItem);
        }

        /// <summary>
        /// This is the public function to Hide an item the EnumItem.
        /// </summary>
        /// <param name="name">name.</param>
        public void HideItem(string name)
        {
            EnumItem enumItem = GetEnumItem(name);
            HideItem(enumItem);
        }

        /// <summary>
        /// This is the public function to Hide an item the EnumItem.
        /// </summary>
        /// <param name="enumItem">EnumItem.</param>
        public void HideItem(EnumItem enumItem)
        {
            Guard.ArgumentNotNull(enumItem, "enumItem");
            enumItem.Visible = false;
        }

        /// <summary>
        /// This is the public function to get the Enumitem with the EnumItem Name.
        /// </summary>
        /// <param name="name">Name.</param>
        public EnumItem GetEnumItem(string name)
        {
            return Enumeration.GetEnumItem(name);
        }

        /// <summary>
        /// This is the public function to Refresh the UI.
        /// </summary>
        public void Refresh()
        {
            // Raises Enumeration changed without rebuilding anything.
            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// This is the public function to convert the Enumeration to array of EnumItem.
        /// </summary>
        public EnumItem[] ToArray()
        {
            // Snapshot of the visible items in list order.
            List<EnumItem> enumItemList = new List<EnumItem>();
            foreach (EnumItem enumItem in Enumeration)
            {
                if (enumItem.Visible)
                {
                    enumItemList.Add(enumItem);
                }
            }
            return enumItemList.ToArray();
        }

        /// <summary>
        /// This is the public overload function to refresh the data when the culture changes
        /// </summary>
        /// <param name="culture">string.</param>
        public override void OnCultureChanged(string culture)
        {
            // Retranslates each item's Label in place, keeping the items and the selection, unlike
            // the LanguageChanged path, which rebuilds the list. Items without a definition keep
            // their text; prefixed or dynamic items show only the translated Label afterwards.
            Guard.StringNotNullOrEmpty(culture, "culture");
            foreach (EnumItem enumItem in Enumeration)
            {
                if (enumItem.EnumItemDefinition != null)
                {
                    enumItem.Text = _ResourceProvider.
                                        GetString(enumItem.EnumItemDefinition.Label);
                    // The data item's Text follows only for the selected item, matched by
                    // reference.
                    if ((object)enumItem == (object)CurrentEnumDataValue)
                        Text = _ResourceProvider.
                                  GetString(enumItem.EnumItemDefinition.Label);
                }
            }
            OnPropertyChanged("Enumeration");
            OnPropertyChanged("Value");
        }

        /// <summary>
        /// This is the protected overload function to dispose.
        /// </summary>
        /// <param name="isDisposing"> boolean  Value.</param>
        protected override void Dispose(bool isDisposing)
        {
            // Everything here runs only when isDisposing; the base dispose runs either way.
            // Definition is skipped when a derived Dispose has already set it to null.
            if (isDisposing)
            {
                if (_ResourceProvider != null)
                {
                    _ResourceProvider.LanguageChanged -= _ResourceProvider_LanguageChanged;
                }
                if (Enumeration != null)
                {
                    IEnumerator<EnumItem> enumeration = Enumeration.GetEnumerator();
                    EnumItem enumItem;
                    while (enumeration.MoveNext())
                    {
                        enumItem = enumeration.Current;
                        if (enumItem != null)
                        {
                            // Unhooks the handler added by AddEnumItem before disposing the item.
                            enumItem.PropertyChanged -= dataValue_PropertyChanged;
                            enumItem.Dispose();
                        }
                    }
                    Enumeration.Dispose();
                    Enumeration = null;
                }
                if (CurrentEnumDataValue != null)
                {
                    // The selection is disposed after the list items.
                    CurrentEnumDataValue.Dispose();
                    CurrentEnumDataValue = null;
                }
                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }

                if (IncludeIfDic != null)
                {
                    Dictionary<string, EnumItemIncludeIfCollection>.Enumerator it = IncludeIfDic.GetEnumerator();
                    while (it.MoveNext())
                    {
                        IDisposable valueIDisposable = it.Current.Value;
                        if (valueIDisposable != null)
                        {
                            valueIDisposable.Dispose();
                        }
                    }
                    IncludeIfDic.Clear();
                }

                if (_EnumerationDefinition != null)
                {
                    _EnumerationDefinition = null;
                }
            }
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Adds no behavior; value typing still follows the definition's DataType in RefreshEnumItems.
    /// </summary>
    public class EnumStringDataItem : EnumDataItem
    {
        public EnumStringDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        {

        }
    }
}
