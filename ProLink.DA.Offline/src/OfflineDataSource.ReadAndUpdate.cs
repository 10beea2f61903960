/*
 * Reads and writes data item values for an offline device whose item names are checked against an
 * NDDADeviceConfiguration. Read checks each requested item against the configuration and fetches
 * it through ReadFromDB. Update_AddItem converts an incoming value to its native type and
 * culture-invariant text, then passes one or more DataItemValue records to AddItem under _Lock.
 * Items tied to array indexes, bits or severity fields are rewritten into their storage names or
 * merged into the word named by their ReadItem property. GetPropertyIndex resolves the index
 * numbers used in array-style names, and InsertDataItemOfflinetable replaces a value by name in
 * _OfflineDevice.DataItemValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using ProLink.Controls;

namespace ProLink.DA.Offline
{
    public partial class OfflineDataSource : DataSource
    {
        #region methods        
        /// <summary>
        /// Returns the numeric index held by the named property (for example "Index1") of a
        /// definition, or 0 when the definition has no such property or the lookup yields a null
        /// value. The onload flag picks the source: true reads through GetItem, false goes through
        /// ReadFromDB.
        /// </summary>
        private int GetPropertyIndex(string name,DataItemDefinition dataItemDefinition,bool onload)
        {
            int index = 0;
            PropertyDefinition propertyDef = dataItemDefinition.GetElement(name) as PropertyDefinition;
            if (propertyDef != null)
            {
                // An Index of -1 means the index is not fixed in the definition; the property's
                // Value then names another item whose current value supplies the index.
                if (propertyDef.Index == -1)
                {
                    ItemValueResult value = null;
                    if (onload) 
                    {
                        value = GetItem(propertyDef.Value);                       
                    }
                    else 
                    {
                        ReadFromDB(new Item(propertyDef.Value), out value);
                    }
                    if (value.Value != null)
                    {
                        // The looked-up value must fit a 16-bit signed integer, or Convert.ToInt16
                        // throws.
                        index = Convert.ToInt16(value.Value);
                    }
                }
                else
                {
                    index = propertyDef.Index;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns Bad when any requested item is not found in the device configuration, otherwise
        /// Good. Values come back in request order, minus any items that were skipped.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
             Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            foreach (Item item in itemsToRead)
            {
                ItemValueResult valueresult = null;
                // Unknown items are logged and skipped without adding a result, which makes the
                // count check at the end fail.
                if (((NDDADeviceConfiguration)this.DeviceConfiguration).GetDataItemTag(item.Name) == null)
                {
                    log.Error("Could not find the item in the device configuration " + item.Name);
                    continue;
                }
                // A read that throws is only logged; the loop still adds valueresult for that
                // item, so read failures do not change the count and do not turn the status Bad.
                try 
                {
                    ReadFromDB(item, out valueresult);
                }
                catch (Exception ex)
                {
                    log.Error("Error while reading data", ex);
                }
                values.Add(valueresult);
            }
            // Each skipped item leaves values one entry shorter than itemsToRead, so any mismatch
            // means at least one name was not in the configuration.
            if (itemsToRead.Count != values.Count)
            {
                return StatusCode.Bad;
            }
            return status;           
        }

        /// <summary>
        /// Stores one incoming value, turning it into one or more offline records according to how
        /// its definition is flagged: multi-index dependent, bit-index dependent,
        /// severity-bit-index dependent, or plain. Every branch writes through AddItem, and any
        /// exception in them is logged rather than rethrown.
        /// </summary>
        private void Update_AddItem(ItemValueResult _ItemValueResult)
        {
            ItemResult writeResult = new ItemResult();
            writeResult.Name = _ItemValueResult.Name;
            writeResult.StatusCode = StatusCode.Good;
            // _Lock is held for the whole conversion so that read-modify-write steps on shared
            // words, such as the bit and severity merges below, do not interleave with other
            // updates.
            lock(_Lock)
            {
                #region collection add
                DataItemValue valueItem = null;
                DataItemDefinition dataItemDefinition = ((NDDADeviceConfiguration)this.DeviceConfiguration).GetDataItemTag(_ItemValueResult.Name);
                object retValue=null;
                // Names with no definition in the configuration are dropped silently; nothing is
                // stored for them.
                if(dataItemDefinition==null)
                {                    
                    return;
                }
                SystemLanguageConvertor.ConvertValueToNativeType(dataItemDefinition.DataType, _ItemValueResult.Value, out retValue);
                // A converted value of "X" for a uint16 item is stored as 0.
                if (retValue.ToString() == "X" && dataItemDefinition.DataType.ToLower() == "uint16")
                {
                    retValue = 0;
                }
                // The text is formatted with _EnglishCultureInfo, so every stored value uses one
                // fixed number format whatever the machine's culture is.
                string value = Convert.ToString(retValue, _EnglishCultureInfo);
                try
                {
                    if (dataItemDefinition != null && dataItemDefinition.IsMultiIndexDependent)
                    {
                        // The storage name takes the form Item[i1,i2,i3,i4]. If
                        // MultiIndexDependentItem is blank, the item's own name is used as the
                        // base. For example, with base "A" and indexes 1, 0, 0, 2, the stored name
                        // is "A[1,0,0,2]".
                        var name = dataItemDefinition.MultiIndexDependentItem + "[{0}]";
                        if (string.IsNullOrWhiteSpace(dataItemDefinition.MultiIndexDependentItem))
                        {
                            name = dataItemDefinition.Name + "[{0}]";
                        }
                        // These calls pass onload=true, so the indexes are read through GetItem
                        // rather than through ReadFromDB.
                        var index1 = GetPropertyIndex("Index1", dataItemDefinition,true);
                        var index2 = GetPropertyIndex("Index2", dataItemDefinition,true);
                        var index3 = GetPropertyIndex("Index3", dataItemDefinition,true);
                        var index4 = GetPropertyIndex("Index4", dataItemDefinition,true);
                        if (_ItemValueResult.Name.Contains(@"//*CurveNumber"))
                        {
                            var curveNo= _ItemValueResult.Name.Split(new[] { @"//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries);
                            if (!(string.IsNullOrEmpty(curveNo[1]) || string.IsNullOrWhiteSpace(curveNo[1])))
                            {
                                // For the curve name, concentration-unit, reference and trim items
                                // listed here, the curve number goes into the fourth index.
                                if (dataItemDefinition.Name == "Curve1Name_Str12" || dataItemDefinition.Name == "Curve2Name_Str12" || dataItemDefinition.Name == "Curve3Name_Str12"
                                   || dataItemDefinition.Name == "Curve4Name_Str12" || dataItemDefinition.Name == "Curve5Name_Str12" || dataItemDefinition.Name == "Curve6Name_Str12" || dataItemDefinition.Name == "MaxCurveFitOrder" || dataItemDefinition.Name == "CurveNName_Str12" || dataItemDefinition.Name == "CurveNConcUnits_Str8" || dataItemDefinition.Name == "CurveNConcUnitsCode" || dataItemDefinition.Name == "CurveNConcentrationIndex" || dataItemDefinition.Name == "CurveNSGWaterRefTemp" || dataItemDefinition.Name == "CurveNRefTemp" || dataItemDefinition.Name == "CurveNExtrapolationAlarmLimit" || dataItemDefinition.Name == "CurveNOffsetTrim" || dataItemDefinition.Name == "CurveNSlopeTrim" || dataItemDefinition.Name == "CurveNSGWaterRefDensity")
                                {
                                    index4 = Convert.ToInt32(curveNo[1]);                                    
                                }
                                else if (dataItemDefinition.Name == "CurveTemperatureIndex1Value" || dataItemDefinition.Name == "CurveTemperatureIndex2Value" || dataItemDefinition.Name == "CurveTemperatureIndex3Value" 
                                    || dataItemDefinition.Name == "CurveTemperatureIndex4Value" || dataItemDefinition.Name == "CurveTemperatureIndex5Value" || dataItemDefinition.Name == "CurveTemperatureIndex6Value"
                                    || dataItemDefinition.Name == "CurveConcentrationIndex1Value" || dataItemDefinition.Name == "CurveConcentrationIndex2Value" || dataItemDefinition.Name == "CurveConcentrationIndex3Value" 
                                    || dataItemDefinition.Name == "CurveConcentrationIndex4Value" || dataItemDefinition.Name == "CurveConcentrationIndex5Value" || dataItemDefinition.Name == "CurveConcentrationIndex6Value"
                                    || dataItemDefinition.Name == "DensityAtConcentrationYValue1" || dataItemDefinition.Name == "ConcentrationPercentageValue1" || dataItemDefinition.Name == "ConcentrationPercentageValue2"
                                    || dataItemDefinition.Name == "ConcentrationPercentageValue3" || dataItemDefinition.Name == "ConcentrationPercentageValue4" || dataItemDefinition.Name == "ConcentrationPercentageValue5"
                                    || dataItemDefinition.Name == "ConcentrationPercentageValue6" || dataItemDefinition.Name == "DensityAtConcentrationYValue2" || dataItemDefinition.Name == "DensityAtConcentrationYValue3" || dataItemDefinition.Name == "DensityAtConcentrationYValue4"
                                     || dataItemDefinition.Name == "DensityAtConcentrationYValue5" || dataItemDefinition.Name == "DensityAtConcentrationYValue6")
                                {
                                    // For the curve temperature, concentration, density and
                                    // percentage values, the curve number goes into the third
                                    // index.
                                    index3 = Convert.ToInt32(curveNo[1]);
                                }                               
                                else
                                {
                                    // Any other curve-marked item places the curve number in the
                                    // second index.
                                    index2 = Convert.ToInt32(curveNo[1]);
                                }
                            }
                            
                        }
                        string indexStr = index1.ToString() + "," + index2.ToString() + "," + index3.ToString() + "," + index4.ToString();
                        // The four indexes are joined with commas and put in place of {0}, so the
                        // resulting name always has four comma-separated numbers.
                        name = string.Format(name, indexStr);                        
                        valueItem = new DataItemValue();
                        valueItem.Name = name;
                        valueItem.Value = value;
                        valueItem.OfflineDevice = _OfflineDevice;                        
                        AddItem(valueItem);
                    }
                    else if (dataItemDefinition != null && dataItemDefinition.IsBitIndexDependent)
                    {
                        //add readitem
                        //update readitem
                        valueItem = new DataItemValue();
                        // The bit item is first stored under its own name. The definition's
                        // ReadItem property then names the word holding the bit, and that word is
                        // updated next.
                        valueItem.Name = dataItemDefinition.Name;
                        valueItem.Value = value;
                        valueItem.OfflineDevice = _OfflineDevice;                        
                        AddItem(valueItem);
                        PropertyDefinition propertydef = dataItemDefinition.GetElement("ReadItem") as PropertyDefinition;                        
                        if(propertydef!=null)
                        {
                            // The current word is taken from GetItem. When that gives a null
                            // value, the code falls back to a matching entry in valueCollection,
                            // and if neither has one it starts from 0.
                            var readValue = GetItem(propertydef.Value);
                            int valnum = 0;
                            if (readValue.Value != null)
                            {
                                valnum = Convert.ToInt32(readValue.Value);
                            }
                            else
                            {
                                var dataitem = valueCollection.Where(i => i.Name == propertydef.Value).FirstOrDefault();
                                if (dataitem != null)
                                {
                                    valnum = Convert.ToInt32(dataitem.Value);
                                }
                            }

                            int bitPosition = dataItemDefinition.BitPosition;
                            // BitPosition becomes a single-bit mask. For example, position 3 gives
                            // mask 8: with a word of 5, setting the bit yields 13 and clearing it
                            // leaves 5.
                            bitPosition = (1 << bitPosition);
                            object bitVal = null;
                            // Only "true" (in any case) or "1" sets the bit; any other text clears
                            // it.
                            if (value.ToLower() == "true" || value == "1")
                            {
                                bitVal = (valnum | Convert.ToInt32(bitPosition));
                            }
                            else
                            {
                                bitVal = (valnum & ~Convert.ToInt32(bitPosition));
                            }
                            valueItem = new DataItemValue();
                            valueItem.Name = propertydef.Value;
                            valueItem.Value = Convert.ToString(bitVal);
                            valueItem.OfflineDevice = _OfflineDevice;                            
                            // The merged word is written back under the ReadItem name, so the bit
                            // item and its word are stored as two separate records.
                            AddItem(valueItem);
                        }
                    }
                    else if (dataItemDefinition != null && dataItemDefinition.IsSeverityBitIndexDependent)
                    {
                        valueItem = new DataItemValue();
                        valueItem.Name = dataItemDefinition.Name;
                        valueItem.Value = value;
                        valueItem.OfflineDevice = _OfflineDevice;                        
                        AddItem(valueItem);
                        // A severity of 0 sets the IgnoreItem flag to "1" and leaves the ReadItem
                        // word unchanged. A nonzero severity clears the flag and writes the
                        // severity into a 4-bit field of that word.
                        if (Convert.ToInt16(_ItemValueResult.Value) == 0)
                        {
                            // IgnoreItem must exist on a severity definition; if it is missing,
                            // ignorePropertyDef.Value throws and the outer catch logs the failure.
                            PropertyDefinition ignorePropertyDef = dataItemDefinition.GetElement("IgnoreItem") as PropertyDefinition;                            
                            valueItem = new DataItemValue();
                            valueItem.Name = ignorePropertyDef.Value;
                            valueItem.Value = "1";
                            valueItem.OfflineDevice = _OfflineDevice;                           
                            AddItem(valueItem);
                        }
                        else
                        {
                            PropertyDefinition ignorePropertyDef = dataItemDefinition.GetElement("IgnoreItem") as PropertyDefinition;                            
                            valueItem = new DataItemValue();
                            valueItem.Name = ignorePropertyDef.Value;
                            valueItem.Value = "0";
                            valueItem.OfflineDevice = _OfflineDevice;                           
                            AddItem(valueItem);
                            ignorePropertyDef = dataItemDefinition.GetElement("ReadItem") as PropertyDefinition;                            
                            //add readitem
                            //update readitem
                            object severityValue = _ItemValueResult.Value;
                            _ItemValueResult = GetItem(ignorePropertyDef.Value);
                            int valnum = 0;
                            if (_ItemValueResult.Value != null)
                            {
                                valnum = Convert.ToInt32(_ItemValueResult.Value);
                            }
                            else
                            {
                                // The same GetItem-then-valueCollection fallback as the bit branch
                                // decides the starting word, with 0 when neither source has it.
                                var dataitem = valueCollection.Where(i => i.Name == ignorePropertyDef.Value).FirstOrDefault();
                                if (dataitem != null)
                                {
                                    valnum = Convert.ToInt32(dataitem.Value);                                 
                                }
                            }
                            int val=0,temp=0,tempVal=0;
                               
                            // BitPosition 0, 4 and 8 choose the low, second and third nibbles. Any
                            // other position is treated as the top nibble (shift 12), so the
                            // severity always lands in one of these four fields.
                            if (Convert.ToInt16(dataItemDefinition.BitPosition) == 0)
                            {                               
                                // valnum must fit Int16, or the conversion throws and the whole
                                // update is only logged.
                                temp = Convert.ToInt16(valnum) & 0xFFF0;
                                tempVal = Convert.ToInt16(severityValue);
                            }
                            else if (Convert.ToInt16(dataItemDefinition.BitPosition) == 4)
                            {                              
                                // Example: with word 0x1234 and severity 7, the mask gives 0x1204,
                                // the shifted severity is 0x70, and the result is 0x1274 (4724).
                                temp = Convert.ToInt16(valnum) & 0xFF0F;
                                tempVal = Convert.ToInt16(severityValue) << 4;
                            }
                            else if (Convert.ToInt16(dataItemDefinition.BitPosition) == 8)
                            {                                
                                temp = Convert.ToInt16(valnum) & 0xF0FF;
                                tempVal = Convert.ToInt16(severityValue) << 8;
                            }
                            else 
                            {                               
                                temp = Convert.ToInt16(valnum) & 0x0FFF;
                                tempVal = Convert.ToInt16(severityValue) << 12;
                            }
                            // Only the chosen nibble changes; the other twelve bits of the word
                            // are kept.
                            val = temp | tempVal;
                            valueItem = new DataItemValue();
                            valueItem.Name = ignorePropertyDef.Value;
                            // The merged word is stored in decimal text under the ReadItem name.
                            valueItem.Value = val.ToString();
                            valueItem.OfflineDevice = _OfflineDevice;
                            AddItem(valueItem);
                        }
                    }
                    else
                    {
                        valueItem = new DataItemValue();
                        // Plain items keep the incoming name unchanged, including any path or
                        // marker text it carries.
                        valueItem.Name = _ItemValueResult.Name;
                        valueItem.Value = Convert.ToString(value);
                        // For device type code 24, when the isProLinkIIIFile flag is set, the
                        // record is also tagged with the current _NeptuneSensorIndex.
                        if (Identity.DeviceTypeCode == 24 && isProLinkIIIFile)
                        {
                            valueItem.IndexItemName = this._NeptuneSensorIndex.ToString();
                        }
                        valueItem.OfflineDevice = _OfflineDevice;
                        AddItem(valueItem);
                    }  
                    
                   
                    // Returning from inside the try skips the catch, so reaching the log line
                    // below means one of the branches threw.
                    return;                    
                }
                catch (Exception e)
                {
                    // The exception is only logged. Records already passed to AddItem before the
                    // failure stay stored, so a multi-record branch can end partly applied.
                    log.Error("Could not add item to collection. will try to create item " + _ItemValueResult.Name, e);
                }                
                #endregion                  
            }   
        }
       
        /// <summary>
        /// Keeps at most one entry per name in _OfflineDevice.DataItemValue, given that the list
        /// starts with unique names. An existing entry with the same name is removed and the new
        /// object is appended, so a replaced value moves to the end of the list.
        /// </summary>
        private void InsertDataItemOfflinetable(DataItemValue dataItemValue)
        {
            // Names are compared with ordinal, case-sensitive string equality, so names that
            // differ only by case are kept as separate entries.
            var item = _OfflineDevice.DataItemValue.Where(i => i.Name == dataItemValue.Name).FirstOrDefault();
            if (item == null)
            {
                _OfflineDevice.DataItemValue.Add(dataItemValue);
            }
            else 
            {
                _OfflineDevice.DataItemValue.Remove(item);
                _OfflineDevice.DataItemValue.Add(dataItemValue);
            }     
        }
        #endregion
    }
  
}
