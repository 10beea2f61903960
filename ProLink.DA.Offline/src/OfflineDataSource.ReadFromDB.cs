/*
 * Resolves the value of one named item for an offline device, from its stored database rows and
 * loaded configuration, and returns a status together with an ItemValueResult. A read first passes
 * through device-type-specific branches. Some of them build a value from other items fetched
 * through the class's Read method (fixed-width strings, source codes, unit codes) and return at
 * once. Others only prepare a value from configuration and fall through. Every read that is still
 * unresolved then queries the DataItemValue rows owned by the current offline device under _Lock.
 * The lookup chooses by multi-index name, bit position, severity bits, configuration overrides or
 * the selected sensor, and the found text is converted to the item's declared native type.
 */
namespace ProLink.DA.Offline
{
    using System;
    using System.Linq;
    using DbLinq.Data.Linq;
    using Core;
    using Core.Configuration;
    using Core.Util;
    using DataEntityLibrary;
    using ProLink.UI;
    using sqlmnt = DbLinq.Data.Linq;
 

    /// <summary>
    /// The implementation of <see cref="OfflineDataSource"/>
    /// </summary>
    public partial class OfflineDataSource : DataSource, IDataSource, IDisposable
    {



        /// <summary>
        /// Read the data from offline database.
        /// </summary>
        /// <param name="itemToRead">The item to read.</param>
        /// <param name="itemValueResult">The value read for the item.</param>
        /// <returns>The status of the read.</returns>
        private StatusCode ReadFromDB(Item itemToRead,  out ItemValueResult itemValueResult)
        {

            // A null item is rejected before any result is built, because every path below
            // dereferences itemToRead.Name.
            Guard.ArgumentNotNull(itemToRead, "itemToRead");
            bool isSensorDependent = false;
            // This is the method's return value. The special branches overwrite it with their own
            // Read status, while the general database path leaves it Good, so a failed lookup
            // there shows only in itemValueResult.StatusCode.
            StatusCode readStatus = StatusCode.Good;
            // The result starts as BadNoCommunication, so a path that never reaches an explicit
            // success assignment, such as an exception inside the database lookup, reports no
            // communication.
            itemValueResult = new ItemValueResult();
            itemValueResult.Name = itemToRead.Name;
            itemValueResult.StatusCode = StatusCode.BadNoCommunication;
            // The device type code comes from the identity rather than the database, so this item
            // needs no lookup and returns immediately with a Good status.
            if (itemToRead.Name == "DeviceTypeCode")
            {
                itemValueResult.StatusCode = StatusCode.Good;
                itemValueResult.Value = this.Identity.DeviceTypeCode;
                return readStatus;
            }

               // Get the value from the configuration.
            if (this.configurationLoaddataValueSection != null && this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.Discrete)
            {
                // Only configuration elements that are ItemValueDefinition take part; an element
                // of any other type becomes null through the as cast and the block is skipped.
                ItemValueDefinition itemValueDefinition = this.configurationLoaddataValueSection.GetElement(itemToRead.Name) as ItemValueDefinition;
                // Well-indexed items take their value from an indexed sibling item chosen by the
                // current WellCfgIndex. For example, a WellCfgIndex of 2 for a definition named X
                // leads to a read of "X[2]".
                if (itemValueDefinition != null && itemValueDefinition.IsWellIndex)
                {
                    ItemCollection items = new ItemCollection();
                    items.Add(new Item("WellCfgIndex"));
                    DiagnosticInfoCollection diagnoticInfo;
                    ItemValueResultCollection ItemValueCollection;
                    // Each nested read uses a fresh OperationContext, and its results are
                    // addressed by position, so index 0 is the single item added just above.
                    this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);
                    // An index of "0" or a missing value skips the indexed read, which leaves
                    // whatever Value the definition already holds from earlier reads or from the
                    // configuration.
                    if (ItemValueCollection != null && ItemValueCollection[0].Value != null && ItemValueCollection[0].Value.ToString() != "0")
                    {
                        string str = itemValueDefinition.Name + "[" + ItemValueCollection[0].Value.ToString() + "]";
                        items.Clear();
                        items.Add(new Item(str));
                        // The same collection is reused after Clear, so position 0 now refers to
                        // the indexed item name built above.
                        this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                        if (ItemValueCollection[0].Value != null)
                        {
                            // The read value is written back onto the shared configuration
                            // element. Later reads of the same definition therefore see it, even
                            // after the well index returns to 0.
                            itemValueDefinition.Value = ItemValueCollection[0].Value.ToString();
                        }
                    }

                    // There is no return here, so execution continues. In the general section, a
                    // well-indexed definition makes no row lookup, so this value normally reaches
                    // the caller unchanged.
                    itemValueResult.Value = itemValueDefinition.Value;
                }
            }

            // For mass-flow devices, a definition that carries both sensor variants has its value
            // picked by the current SensorIndexSP.
            if (this.configurationLoaddataValueSection != null && this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.MassFlow)
            {
                // The selection runs when the connection properties contain
                // LoadConfigurationFiles, or when isProLinkIIIFile is false.
                if (this.ConnectionProperties.ContainsKey("LoadConfigurationFiles") || !this.isProLinkIIIFile)
                {
                    ItemValueDefinition itemValueDefinition = this.configurationLoaddataValueSection.GetElement(itemToRead.Name) as ItemValueDefinition;
                    // Both Sensor1Data and Sensor2Data must be present. A definition with only one
                    // of them skips sensor selection and is handled by the general lookup.
                    if (itemValueDefinition != null && (itemValueDefinition.Sensor1Data != null && itemValueDefinition.Sensor2Data != null))
                    {

                        ItemCollection items = new ItemCollection();
                        items.Add(new Item("SensorIndexSP"));
                        DiagnosticInfoCollection diagnoticInfo;
                        ItemValueResultCollection ItemValueCollection;
                        this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                        // For example, SensorIndexSP "0" selects Sensor1Data and "1" selects
                        // Sensor2Data. Any other value leaves the definition's Value as it was.
                        if (ItemValueCollection[0].Value != null)
                        {
                            if (ItemValueCollection[0].Value.ToString() == "0")
                            {
                                // As in the well-index case, the chosen text is stored on the
                                // shared definition, so it persists into later reads of the same
                                // item.
                                itemValueDefinition.Value = itemValueDefinition.Sensor1Data;
                            }
                            else if (ItemValueCollection[0].Value.ToString() == "1")
                            {
                                itemValueDefinition.Value = itemValueDefinition.Sensor2Data;
                            }

                        }
                        // When DuplicateData is set, the value is replaced again by the
                        // DuplicateData item's value read below, overriding the sensor selection made
                        // above.
                        if (itemValueDefinition.DuplicateData != null)
                        {
                            ItemValueResultCollection tempItemValueCollection;
                            ItemCollection items2 = new ItemCollection();

                            // The item named by DuplicateData is read through Read. Only a
                            // non-null collection and value replace the definition's Value, and
                            // they replace it as text.
                            Item itemnew = new Item(itemValueDefinition.DuplicateData);
                            items2.Add(itemnew);
                            this.Read(new OperationContext(), items2, out tempItemValueCollection, out diagnoticInfo);
                            if (tempItemValueCollection != null && tempItemValueCollection[0].Value != null)
                            {
                                itemValueDefinition.Value = tempItemValueCollection[0].Value.ToString();
                            }
                        }


                        // The chosen value is kept in the result. The final mass-flow conversion
                        // prefers it over the database row when it is non-null and
                        // isProLinkIIIFile is false.
                        itemValueResult.Value = itemValueDefinition.Value;
                        isSensorDependent = true;

                    }

                }



            }

            // Special code to return the Flow Cal and Temp Coeff 10 character string specified by interface doc hector 10 .
            if (this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.Hector10 || 
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.FSTCorolisMV || 
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.FSTCoriolisS200 ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.FSTSefNanoMV ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.FSTCoriolisS100 ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.FSTSefNanoS200 ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.T4THub05 ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.T4TIMV ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.T4TIMI ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.FstIvr ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.PelvatoCoriolisRFT9739) 
            {
                // The ten-character string is six characters of the flow cal factor followed by
                // four of the temperature coefficient, each formatted with the current culture's
                // decimal separator. For example, 12.3456 and 5.13 give "12.345" and "5.13", so
                // the result is "12.3455.13".
                if (itemToRead.Name == "FlowCalFactor_Str10")
                {
                    try
                    {
                        // The buffer has a fixed width of exactly ten characters, and the two
                        // loops below fill every slot.
                        char[] charWrite = new char[10];
                        
                        // Read the altus compatible flow cal and temp coeffs
                        ItemCollection items = new ItemCollection();
                        items.Add(new Item("AltusCompatibleFlowCalFactor"));
                        items.Add(new Item("AltusCompatibleFlowTempCoeff"));
                        DiagnosticInfoCollection diagnoticInfo;
                        ItemValueResultCollection ItemValueCollection;
                        // Both values come back from a single Read, and the indexing relies on the
                        // results following the Add order: index 0 is the cal factor and index 1
                        // is the coefficient.
                        this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);
                        // Convert.ToSingle turns a null value into 0, which formats as "0.0000"
                        // and so still supplies six characters.
                        string flowCalFactorICCompatible =  string.Format("{0:0.0000}", Convert.ToSingle(ItemValueCollection[0].Value));
                        string flowTempCoeffICCompatible =  string.Format("{0:0.00}", Convert.ToSingle(ItemValueCollection[1].Value));
                        
                        // A formatted string shorter than six characters, such as "NaN", makes the
                        // indexing throw. The catch below logs it, and execution then falls
                        // through to the later branches instead of returning.
                        for (int i = 0; i < 6; i++)
                        {
                            charWrite[i] = flowCalFactorICCompatible[i];
                        }

                        int j = 0;
                        // j walks the coefficient string from its start while i fills positions 6
                        // to 9. For example, "5.13" contributes all four characters, whereas
                        // "-0.50" contributes only "-0.5".
                        for (int i = 6; i < 10; i++)
                        {
                            charWrite[i] = flowTempCoeffICCompatible[j++];
                        }

                        string str = new string(charWrite);
                        itemValueResult.StatusCode = StatusCode.Good;
                        itemValueResult.Value = str;
                        // The status of the Read above is not used, so the returned status stays
                        // Good.
                        return readStatus;

                        
                    }
                    catch (Exception arg)
                    {
                        // After logging, no value is set and control continues to the remaining
                        // checks. The item may still be resolved by the general database lookup.
                        log.Error("OfflineDataSource.cs :: OfflineDataSource : ReadFromDB() - " + arg.Message);
                    }
                }


                // The output is seven characters of the slope, a literal 'T', then five characters
                // of the offset, with a leading '0' of the offset dropped. For example, slope 1
                // and offset 2.5 give "1.00000" and "2.5000", so the result is "1.00000T2.500".
                if (itemToRead.Name == "TemperatureCalSlopeAndOffset_Str16")
                {
                    try
                    {   
                        // Fourteen slots are allocated but at most thirteen are written. The last
                        // slot stays '\0' and is trimmed off before returning.
                        char[] charWrite = new char[14];
                        
                        // Read the altus compatible flow cal and temp coeffs
                        ItemCollection items = new ItemCollection();
                        items.Add(new Item("AltusCompatibleTempCalSlope"));
                        items.Add(new Item("AltusCompatibleTempCalOffset"));
                        DiagnosticInfoCollection diagnoticInfo;
                        ItemValueResultCollection ItemValueCollection;
                        this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);
                        // The slope gets five decimals and the offset four. Convert.ToSingle maps
                        // a null value to 0 for either.
                        string str1 = string.Format("{0:0.00000}", Convert.ToSingle(ItemValueCollection[0].Value));
                        string str2 = string.Format("{0:0.0000}", Convert.ToSingle(ItemValueCollection[1].Value));
                        
                        // Slopes of 10 or more lose trailing digits: 12.5 formats as "12.50000",
                        // and only "12.5000" is copied.
                        for (int i = 0; i < 7; i++)
                        {
                            charWrite[i] = str1[i];
                        }

                        charWrite[7] = 'T'; 
                        int j = 0;
                        // A zero offset is widened to "0.00000" before copying, so after the
                        // leading zero is dropped, ".0000" remains.
                        if (str2 == "0.0000")
                        {
                            str2 = "0.00000";
                        }

                        for (int i = 8; i < 13; i++)
                        {
                            charWrite[i] = str2[j++];
                        }

                        // A leading '0' in the offset is dropped and the remaining characters are
                        // shifted left within the five-character space. A zero offset becomes ".0000",
                        // giving "1.00000T.0000".
                        if (charWrite[8] == '0')
                        {
                            // The shift reads str2 one position further along than the first copy.
                            // For example, an offset of 0.25 formats as "0.2500"; the first copy
                            // gives "0.250", and the shift turns it into ".2500".
                            for (int i = 8; i < 13; i++)
                            {
                                charWrite[i] = str2[i - 7];
                            }
                        }

                        string str = new string(charWrite);
                        itemValueResult.StatusCode = StatusCode.Good;
                        // Trim removes the unwritten fourteenth slot, so the returned text is
                        // thirteen characters long.
                        itemValueResult.Value = str.Trim('\0');
                        return readStatus;   
                        
                    }
                    catch (Exception arg)
                    {
                        log.Error("OfflineDataSource.cs :: OfflineDataSource : ReadFromDB() - " + arg.Message);
                    }
                }

                // Both item names produce the same integer code. The code is 2 when external
                // temperature for calculations is disabled; otherwise it is 3, 0 or 1, depending
                // on polling-slot assignment, device type and the milliamp input source.
                if (itemToRead.Name == "TemparatureSource_Gen5" || itemToRead.Name == "TemparatureSource")
                {

                    int temperatureSource = 0;
                    // readStatus starts as Bad but is replaced by the status of the Read call
                    // below. The value itself is reported Good whatever that status is.
                    readStatus = StatusCode.Bad;
                    ItemCollection items = new ItemCollection();
                    ItemValueResultCollection ItemValueCollection = null;
                    DiagnosticInfoCollection diagnoticInfo = null;

                    // This device type requests only the enable flag, so the collection has one
                    // entry. The device checks further down exclude this type before index 5 is
                    // read.
                    if (this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.FstIvr)
                    {
                        items.Add(new Item("EnableUseExternalTempForCalcs"));                       
                        
                    }
                    else
                    {
                        items.Add(new Item("EnableUseExternalTempForCalcs")); // 0
                        items.Add(new Item("PolledVariableCode1"));           // 1
                        items.Add(new Item("PolledVariableCode2"));           // 2
                        items.Add(new Item("PollingControlCode1"));           // 3
                        items.Add(new Item("PollingControlCode2"));           // 4

                        // These three types omit MilliampInputSource, which leaves five entries.
                        // They are also excluded from the condition that reads index 5.
                        if (this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.FSTSefNanoS200 &&
                            this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.T4THub05 &&
                            this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.T4TIMV)
                        {
                            items.Add(new Item("MilliampInputSource")); // 5  
                        }
                        
                    }                        

                    // The positional comments above are what the later index lookups depend on, so
                    // adding or reordering items shifts every index.
                    readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);
                   
                    // If the flag is missing or null, the code stays 0 and no slot check runs.
                    if (ItemValueCollection.Contains("EnableUseExternalTempForCalcs") && ItemValueCollection[0].Value != null)
                    {
                        // A false flag selects code 2 without consulting the polling slots.
                        if (!Convert.ToBoolean(ItemValueCollection[0].Value))
                        {
                            temperatureSource = 2; 
                        }
                        else
                        {
                            // If Temperature falls under any tab then desplay it under that tab 
                            // in other only in Interface and Modbus tab 
                            // that's why conted for  1)Nano-MV-S200, 2)Hub05, 3)Sef-MV, 5)FlowMeter.
                            bool isTemperatureAssignedtoAnySlot = TemperatureAssignedtoAnySlot(ItemValueCollection);
                            // Code 3 needs three things: a device type outside the excluded list,
                            // no polling slot carrying temperature, and a milliamp input source
                            // equal to RTDInput. Because && short-circuits, index 5 is read only
                            // for types that added MilliampInputSource.
                            if (this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.FstIvr &&
                                this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.FSTSefNanoS200 &&
                                this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.T4THub05 &&
                                this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.T4TIMV &&
                                this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.T4TIMI &&
                                this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.PelvatoCoriolisRFT9739 &&
                                !isTemperatureAssignedtoAnySlot && ItemValueCollection[5].Value != null &&
                                Convert.ToInt16(ItemValueCollection[5].Value) == (int)MilliampInputSource.RTDInput)
                            {
                                temperatureSource = 3; 
                            }
                            else if (!isTemperatureAssignedtoAnySlot)
                            {
                                // A temperature that is not assigned to any slot and not fed by an
                                // RTD milliamp input gives 0.
                                temperatureSource = 0;  
                            }
                            else
                            {
                                // An assigned slot gives 1, except for T4TIMI, which keeps the
                                // initial 0.
                                if (this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.T4TIMI)
                                {
                                    temperatureSource = 1;  
                                }                               
                            }

                        }
                    }

                    // The branch returns here, so no database row is consulted for the temperature
                    // source.
                    itemValueResult.StatusCode = StatusCode.Good;
                    itemValueResult.Value = temperatureSource;
                    return readStatus;  

                }
                else if (itemToRead.Name == "PressureSource")
                {
                    // This follows the same pattern as the temperature source, keyed on
                    // EnableCoriolisPressureComp. All six items are requested for every listed
                    // type, so index 5 exists whenever the read returns all six results.
                    int pressureSource = 0;
                    readStatus = StatusCode.Bad;
                    ItemCollection items = new ItemCollection();
                    ItemValueResultCollection ItemValueCollection = null;
                    DiagnosticInfoCollection diagnoticInfo = null;


                    items.Add(new Item("EnableCoriolisPressureComp")); // 0
                    items.Add(new Item("PolledVariableCode1"));        // 1
                    items.Add(new Item("PolledVariableCode2"));        // 2
                    items.Add(new Item("PollingControlCode1"));        // 3
                    items.Add(new Item("PollingControlCode2"));        // 4
                    items.Add(new Item("MilliampInputSource"));        // 5                 
                    

                    readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);
                                      

                    // If the flag is missing or null, the code stays 0.
                    if (ItemValueCollection.Contains("EnableCoriolisPressureComp") && ItemValueCollection[0].Value != null)
                    {
                        // A disabled compensation flag gives 0, the same code as an enabled but
                        // unassigned pressure, so the result alone does not tell the two cases
                        // apart.
                        if (!Convert.ToBoolean(ItemValueCollection[0].Value))
                        {
                            pressureSource = 0; 
                        }
                        else
                        {
                            // If Pressure falls under any tab then desplay it under that tab 
                            // in other only in Interface and Modbus tab 
                            // that's why conted for  1)Nano-MV-S200, 2)Hub05, 3)Sef-MV, 5)FlowMeter.
                            bool isPressureAssignedtoAnySlot = PressureAssignedtoAnySlot(ItemValueCollection);
                            // For device types outside this list, the milliamp input can add code
                            // 3. The listed types only report 1 for an assigned slot or 0
                            // otherwise.
                            if (this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.PelvatoCoriolisRFT9739 && 
                                this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.T4TIMV &&
                                    this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.T4THub05 &&
                                    this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.FSTCorolisMV &&
                                    this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.FSTCoriolisS100 &&
                                    this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.FSTSefNanoMV &&
                                    this.Identity.DeviceTypeCode != (ushort)NetworkDeviceType.FstIvr)
                               // Not Good in case of nano (0 or 1), flow meter and sef-mv.
                            {
                                if (!isPressureAssignedtoAnySlot && ItemValueCollection[5].Value != null &&
                                    Convert.ToInt16(ItemValueCollection[5].Value) == (int)MilliampInputSource.PressureInput)
                                {
                                    // For example, with no slot carrying pressure and
                                    // MilliampInputSource equal to PressureInput, the code is 3.
                                    // If a slot does carry pressure, the slot wins and the code is
                                    // 1.
                                    pressureSource = 3;  
                                }
                                else if (!isPressureAssignedtoAnySlot)
                                {
                                    pressureSource = 0;  
                                }
                                else
                                {
                                    pressureSource = 1;  
                                }
                            }
                            else
                            {
                                // Listed device types ignore the milliamp input entirely.
                                pressureSource = isPressureAssignedtoAnySlot ? 1 : 0;  
                                
                            }

                        }
                    }

                    itemValueResult.StatusCode = StatusCode.Good;
                    itemValueResult.Value = pressureSource;
                    return readStatus;  

                }
                else if (itemToRead.Name == "TemperaturePollingSlot")
                {
                    // The polling-slot item skips any enable flag and returns the helper's answer
                    // for the four polling codes as it is.
                    int temperatureSource = 0;
                    ItemCollection items = new ItemCollection();
                    ItemValueResultCollection ItemValueCollection = null;
                    DiagnosticInfoCollection diagnoticInfo = null;

                    items.Add(new Item("PolledVariableCode1"));
                    items.Add(new Item("PolledVariableCode2"));
                    items.Add(new Item("PollingControlCode1"));
                    items.Add(new Item("PollingControlCode2"));

                    readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                    // Whatever GetTemperatureAssignedtoAnySlot returns is passed through
                    // unchanged, and the status of the Read call becomes the method's return
                    // value.
                    temperatureSource = GetTemperatureAssignedtoAnySlot(ItemValueCollection);

                    itemValueResult.StatusCode = StatusCode.Good;
                    itemValueResult.Value = temperatureSource;
                    return readStatus;

                }
                else if (itemToRead.Name == "PressurePollingSlot")
                {
                    // This mirrors the temperature polling slot, using the pressure helper over
                    // the same four polling codes.
                    int pressureSource = 0;
                    ItemCollection items = new ItemCollection();
                    ItemValueResultCollection ItemValueCollection = null;
                    DiagnosticInfoCollection diagnoticInfo = null;

                   

                    items.Add(new Item("PolledVariableCode1"));
                    items.Add(new Item("PolledVariableCode2"));
                    items.Add(new Item("PollingControlCode1"));
                    items.Add(new Item("PollingControlCode2"));
                    
                    readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);
                    // The helper's value is reported with a Good item status, whatever status the
                    // Read call returned.
                    pressureSource = GetPressureAssignedtoAnySlot(ItemValueCollection);

                    itemValueResult.StatusCode = StatusCode.Good;
                    itemValueResult.Value = pressureSource;
                    return readStatus;

                }
                else if (itemToRead.Name == "ConfigTotal1UnitsCodeRegister" || itemToRead.Name == "ConfigTotal2UnitsCodeRegister" ||
                          itemToRead.Name == "ConfigTotal3UnitsCodeRegister" || itemToRead.Name == "ConfigTotal4UnitsCodeRegister" ||
                          itemToRead.Name == "ConfigTotal5UnitsCodeRegister" || itemToRead.Name == "ConfigTotal6UnitsCodeRegister" ||
                          itemToRead.Name == "ConfigTotal7UnitsCodeRegister" ||
                          itemToRead.Name == "ConfigInv1UnitsCodeRegister" || itemToRead.Name == "ConfigInv2UnitsCodeRegister" ||
                          itemToRead.Name == "ConfigInv3UnitsCodeRegister" || itemToRead.Name == "ConfigInv4UnitsCodeRegister" ||
                          itemToRead.Name == "ConfigInv5UnitsCodeRegister" || itemToRead.Name == "ConfigInv6UnitsCodeRegister" ||
                          itemToRead.Name == "ConfigInv7UnitsCodeRegister")
                {
                    
                    // Each units register names a ReadItem in its data item definition. The code
                    // read from that item is then mapped to one of four results.
                    NDDADataItemDefinition dataItem=
                        (this.DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToRead.Name);

                    // 224 is also the result when the read item returns no value.
                    object result = 224;
                    PropertyDefinition nativeUnitCode = dataItem.GetElement("ReadItem") as PropertyDefinition;
                    ItemCollection items = new ItemCollection();
                    items.Add(new Item(nativeUnitCode.Value)); 
                    DiagnosticInfoCollection diagnoticInfo;
                    ItemValueResultCollection ItemValueCollection;
                    this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                    // For example, a read code of 62 yields 226, a code of 26 yields 224, and a
                    // code of 100 falls into the final else and yields 227.
                    if (ItemValueCollection[0].Value != null)
                    {
                       
                        // The raw value is converted again for each comparison. Codes 0, 26 and
                        // 210 map to 224, and the nine codes in the next test map to 225.
                        if (Convert.ToInt16(ItemValueCollection[0].Value) == 0 ||
                            Convert.ToInt16(ItemValueCollection[0].Value) == 26 ||
                            Convert.ToInt16(ItemValueCollection[0].Value) == 210)
                        {
                            result = 224;
                        }
                        else if (Convert.ToInt16(ItemValueCollection[0].Value) == 5 ||
                                 Convert.ToInt16(ItemValueCollection[0].Value) == 16 ||
                                 Convert.ToInt16(ItemValueCollection[0].Value) == 23 ||
                                 Convert.ToInt16(ItemValueCollection[0].Value) == 29 ||
                                 Convert.ToInt16(ItemValueCollection[0].Value) == 73 ||
                                 Convert.ToInt16(ItemValueCollection[0].Value) == 75 ||
                                 Convert.ToInt16(ItemValueCollection[0].Value) == 78 ||
                                 Convert.ToInt16(ItemValueCollection[0].Value) == 81 ||
                                 Convert.ToInt16(ItemValueCollection[0].Value) == 212)
                        {
                            result = 225;
                        }
                        else if (Convert.ToInt16(ItemValueCollection[0].Value) == 62)
                        {
                            result = 226;
                        }
                        else
                        {
                            result = 227;
                        }

                    }

                    // The branch returns here, and readStatus is still the initial Good because
                    // the Read status above is not kept.
                    itemValueResult.StatusCode = StatusCode.Good;
                    itemValueResult.Value = result;
                    return readStatus;
                }
            }

            // H-MV temperature.

            if (this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.HMV ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.HG3 ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.Hector14V3 ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.GV60Sef ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.Discrete ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.GV40HMV ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.GV80HG3 ||
                this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.GV20Hector14V3)
            {
                // For these device types, only two polling codes are checked with the legacy
                // helper and no milliamp input is involved, so the temperature source code is 2, 0
                // or 1.
                if (itemToRead.Name == "TemparatureSource")
                {

                    int temperatureSource = 0;
                    readStatus = StatusCode.Bad;
                    ItemCollection items = new ItemCollection();
                    ItemValueResultCollection ItemValueCollection = null;
                    DiagnosticInfoCollection diagnoticInfo = null;

                    items.Add(new Item("EnableUseExternalTempForCalcs")); // 0
                    items.Add(new Item("PolledVariableCode1"));           // 1
                    items.Add(new Item("PolledVariableCode2"));           // 2
                   
                   
                    readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                    // If the flag is missing or null, the code stays 0 and the legacy slot check
                    // is not run.
                    if (ItemValueCollection.Contains("EnableUseExternalTempForCalcs") && ItemValueCollection[0].Value != null)
                    {
                        if (!Convert.ToBoolean(ItemValueCollection[0].Value))
                        {
                            temperatureSource = 2;
                        }
                        else
                        {

                            // 0 means the legacy helper found no polling slot carrying
                            // temperature, and 1 means it found one.
                            if (!TemperatureAssignedtoAnySlotLegacy(ItemValueCollection))
                            {
                                temperatureSource = 0;
                            }
                            else
                            {
                                temperatureSource = 1;
                            }
                        }
                    }
                    itemValueResult.StatusCode = StatusCode.Good;
                    itemValueResult.Value = temperatureSource;
                    return readStatus;

                }
                else if (itemToRead.Name == "TemperaturePollingSlot")
                {
                    // The polling slot for these devices is decided from two polling codes only,
                    // not four.
                    int temperatureSource = 0;
                    ItemCollection items = new ItemCollection();
                    ItemValueResultCollection ItemValueCollection = null;
                    DiagnosticInfoCollection diagnoticInfo = null;

                    items.Add(new Item("PolledVariableCode1"));
                    items.Add(new Item("PolledVariableCode2"));


                    readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);


                    // The same helper as the four-code case receives a two-entry collection here.
                    temperatureSource = GetTemperatureAssignedtoAnySlot(ItemValueCollection);

                    itemValueResult.StatusCode = StatusCode.Good;
                    itemValueResult.Value = temperatureSource;
                    return readStatus;

                }

            }

            // Both Line and H-MV temperature.
            if (this.Identity.VendorCode == (ushort)VendorCode.Zenbelio &&
                this.Identity.DeviceTypeCode == ((ushort)NetworkDeviceType.MVTDensitoViscometer))
            {
                // This block covers only this vendor and device type with one of the three listed
                // board types. Other boards fall through to the general lookup.
                if (this.Identity.OrionDeviceBoardType == OrionBoardType.MVT ||
                   this.Identity.OrionDeviceBoardType == OrionBoardType.Densitio ||
                   this.Identity.OrionDeviceBoardType == OrionBoardType.RQ)
                {
                    // Line temperature is keyed on EnableExternalTempModulusComp and reads four
                    // polling codes, including the two DEN codes, which
                    // TemperatureAssignedtoAnySlotOrion checks.
                    if (itemToRead.Name == "LineTemparatureSource")
                    {
                        int temperatureSource = 0;
                        readStatus = StatusCode.Bad;
                        ItemCollection items = new ItemCollection();
                        ItemValueResultCollection ItemValueCollection = null;
                        DiagnosticInfoCollection diagnoticInfo = null;

                        items.Add(new Item("EnableExternalTempModulusComp")); // 0
                        items.Add(new Item("PolledVariableCode1"));           // 1
                        items.Add(new Item("PolledVariableCode2"));           // 2
                        items.Add(new Item("DEN_PolledVariable_Code3"));      // 3
                        items.Add(new Item("DEN_PolledVariable_Code4"));      // 4


                        // Results follow the Add order, so index 0 is the enable flag that the
                        // check below reads.
                        readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                        if (ItemValueCollection.Contains("EnableExternalTempModulusComp") && ItemValueCollection[0].Value != null)
                        {
                            if (!Convert.ToBoolean(ItemValueCollection[0].Value))
                            {
                                temperatureSource = 2; 
                            }
                            else
                            {

                                // 2 for a disabled flag, 0 for no slot and 1 for an assigned slot
                                // keep the same meaning as in the other temperature sources.
                                if (!TemperatureAssignedtoAnySlotOrion(ItemValueCollection))
                                {
                                    temperatureSource = 0;
                                }
                                else
                                {
                                    temperatureSource = 1;
                                }
                            }
                        }
                        itemValueResult.StatusCode = StatusCode.Good;
                        itemValueResult.Value = temperatureSource;
                        return readStatus;
                    }
                    else if (itemToRead.Name == "TemparatureSource")
                    {

                        // The general temperature source for these boards uses only two polling
                        // codes and the legacy helper, unlike the line temperature above.
                        int temperatureSource = 0;
                        readStatus = StatusCode.Bad;
                        ItemCollection items = new ItemCollection();
                        ItemValueResultCollection ItemValueCollection = null;
                        DiagnosticInfoCollection diagnoticInfo = null;

                        items.Add(new Item("EnableUseExternalTempForCalcs")); // 0
                        items.Add(new Item("PolledVariableCode1"));           // 1
                        items.Add(new Item("PolledVariableCode2"));           // 2


                        readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                        // If the flag is missing or null, the code stays 0.
                        if (ItemValueCollection.Contains("EnableUseExternalTempForCalcs") && ItemValueCollection[0].Value != null)
                        {
                            if (!Convert.ToBoolean(ItemValueCollection[0].Value))
                            {
                                temperatureSource = 2; 
                            }
                            else
                            {

                                if (!TemperatureAssignedtoAnySlotLegacy(ItemValueCollection))
                                {
                                    temperatureSource = 0;
                                }
                                else
                                {
                                    temperatureSource = 1;
                                }
                            }
                        }
                        itemValueResult.StatusCode = StatusCode.Good;
                        itemValueResult.Value = temperatureSource;
                        return readStatus;

                    }
                    else if (itemToRead.Name == "TemperaturePollingSlot")
                    {
                        // The polling slot for these boards includes the two DEN codes, four
                        // entries in all.
                        int temperatureSource = 0;
                        ItemCollection items = new ItemCollection();
                        ItemValueResultCollection ItemValueCollection = null;
                        DiagnosticInfoCollection diagnoticInfo = null;

                        items.Add(new Item("PolledVariableCode1"));
                        items.Add(new Item("PolledVariableCode2"));
                        items.Add(new Item("DEN_PolledVariable_Code3"));
                        items.Add(new Item("DEN_PolledVariable_Code4"));


                        readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);


                        // The same helper receives four codes here, in the same order as for the
                        // other device types.
                        temperatureSource = GetTemperatureAssignedtoAnySlot(ItemValueCollection);

                        itemValueResult.StatusCode = StatusCode.Good;
                        itemValueResult.Value = temperatureSource;
                        return readStatus;

                    }
                    else if (itemToRead.Name == "RefViscosityTempSource")
                    {
                        
                        // The reference viscosity source is keyed on EnableExternalTempVisc, with
                        // the same 2, 0 or 1 result built from two polling codes.
                        int temperatureSource = 0;
                        readStatus = StatusCode.Bad;
                        ItemCollection items = new ItemCollection();
                        ItemValueResultCollection ItemValueCollection = null;
                        DiagnosticInfoCollection diagnoticInfo = null;

                        items.Add(new Item("EnableExternalTempVisc")); // 0
                        items.Add(new Item("PolledVariableCode1"));           // 1
                        items.Add(new Item("PolledVariableCode2"));           // 2


                        readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                        // If the flag is missing or null, the code stays 0.
                        if (ItemValueCollection.Contains("EnableExternalTempVisc") && ItemValueCollection[0].Value != null)
                        {
                            if (!Convert.ToBoolean(ItemValueCollection[0].Value))
                            {
                                temperatureSource = 2;  
                            }
                            else
                            {

                                if (!TemperatureAssignedtoAnySlotLegacy(ItemValueCollection))
                                {
                                    temperatureSource = 0;
                                }
                                else
                                {
                                    temperatureSource = 1;
                                }
                            }
                        }
                        itemValueResult.StatusCode = StatusCode.Good;
                        itemValueResult.Value = temperatureSource;
                        return readStatus;

                    }
                    else if (itemToRead.Name == "TemparatureSource_BaseDen")
                    {

                        // The base density source is keyed on EnableExternalTemperatureforGasCalc
                        // and follows the same three-way pattern.
                        int temperatureSource = 0;
                        readStatus = StatusCode.Bad;
                        ItemCollection items = new ItemCollection();
                        ItemValueResultCollection ItemValueCollection = null;
                        DiagnosticInfoCollection diagnoticInfo = null;

                        items.Add(new Item("EnableExternalTemperatureforGasCalc")); // 0
                        items.Add(new Item("PolledVariableCode1"));           // 1
                        items.Add(new Item("PolledVariableCode2"));           // 2


                        readStatus = this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                        // A disabled flag gives 2; otherwise the legacy helper decides between 0
                        // and 1.
                        if (ItemValueCollection.Contains("EnableExternalTemperatureforGasCalc") && ItemValueCollection[0].Value != null)
                        {
                            if (!Convert.ToBoolean(ItemValueCollection[0].Value))
                            {
                                temperatureSource = 2; 
                            }
                            else
                            {

                                if (!TemperatureAssignedtoAnySlotLegacy(ItemValueCollection))
                                {
                                    temperatureSource = 0;
                                }
                                else
                                {
                                    temperatureSource = 1;
                                }
                            }
                        }
                        itemValueResult.StatusCode = StatusCode.Good;
                        itemValueResult.Value = temperatureSource;
                        return readStatus;

                    }


                }


            }


            // Every item not returned above is resolved here. Exceptions are caught and logged as
            // warnings, and the returned status stays Good on this path.
            try
            {
                
                // The data item definition decides which lookup style applies. When it is null,
                // only the configuration, mass-flow or plain-name lookups can run.
                NDDADataItemDefinition dataItem = 
                    (this.DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToRead.Name);

                // This is the row whose Value is converted after the lock. It stays null when
                // nothing matched, which leaves itemValueResult.Value as set earlier.
                DataItemValue resultItem = null;
                // This holds the SensorIndexSP row used to match sensor-specific rows.
                DataItemValue dtValue = null;

                // Queries against _ProLinkDB run under _Lock, while the native-type conversion
                // after this block runs outside it.
                lock (_Lock)
                {
                    if (dataItem != null && dataItem.IsMultiIndexDependent)
                    {
                        // Multi - Index.
                        // Eg of attributes-"Index1,Index2,Index3,Index4", "PointNumDisplay" , "1,1,0,0"
                        // or "Index1,Index2,Index3,Index4", "CurveNConc_PVFormat" , "1,2,0,0"
                        string itemname = dataItem.MultiIndexDependentItem + "[{0}]";

                        // An empty or whitespace dependent name falls back to the definition's own
                        // name.
                        if (string.IsNullOrWhiteSpace(dataItem.MultiIndexDependentItem))
                        {
                            itemname = dataItem.Name + "[{0}]";
                        }

                        // The four indexes are read in a fixed order and always all four, so the
                        // composed name always carries four comma-separated values.
                        int index1 = GetPropertyIndex("Index1", dataItem, false);
                        int index2 = GetPropertyIndex("Index2", dataItem, false);
                        int index3 = GetPropertyIndex("Index3", dataItem, false);
                        int index4 = GetPropertyIndex("Index4", dataItem, false);

                        // The values are joined with commas and substituted into the {0}
                        // placeholder.
                        string indexes = index1.ToString() + "," + index2.ToString() + "," + index3.ToString() + "," + index4.ToString();

                        // PointNum[1,1,0,0]
                        itemname = string.Format(itemname, indexes);

                        // Only rows belonging to the current offline device with exactly the
                        // composed name match. FirstOrDefault yields null when none do.
                        resultItem = _ProLinkDB.DataItemValue
                        .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && itemValue.Name == itemname)
                        .FirstOrDefault<DataItemValue>();

                        if (resultItem == null)
                        {
                            // No data items with the index number and the item name
                            // null referance exception was occured in the curve-n result, due to nonavailablity of data item in offline DB
                            // to avoid exception defualt data should be sent to result item value.
                            // to make sure all the attributes are set to default value 0 here upper check is there.

                            if (dataItem.Name == "CurveNConcUnitsCode")
                            {
                                // These defaults go straight into itemValueResult, and resultItem
                                // stays null, so the later conversion is skipped and each default
                                // keeps its raw int or string type. Any other multi-indexed item
                                // without a row reads 0.
                                itemValueResult.Value = 107;
                            }
                            else if (dataItem.Name == "CurveNConcUnits_Str8")
                            {
                                itemValueResult.Value = "NONE";
                            }
                            else if (dataItem.Name == "MaxCurveFitOrder")
                            {
                                itemValueResult.Value = 3;
                            }
                            else if (dataItem.Name == "CurveNSlopeTrim")
                            {
                                // Sending Curve Trim Enabled value.
                                // In B-Density the correction is only allowed for curve not for linearity.
                                // Sending enable value will allow the D.D to send true value to the functions. Core Function.
                                // Example actual value was true and if the value is 0 then the functions return false as value was 0
                                // though actual value is true.
                                // In that case the condition complains.
                                itemValueResult.Value = 1;
                            }
                            else
                            {
                            itemValueResult.Value = 0;
                            }

                        }
                    }
                    else if (dataItem != null && dataItem.IsBitIndexDependent)
                    {
                        // Read from the read item and derive the bit value.
                        resultItem = new DataItemValue();
                        // The bit value is derived from another item, whose value comes from a
                        // recursive call to ReadFromDB.
                        resultItem.Name = dataItem.Name;
                        PropertyDefinition readItem = dataItem.GetElement("ReadItem") as PropertyDefinition;
                        if (readItem != null)
                        {
                            ItemValueResult readItemValue;
                            // The recursive read's status is ignored. A null value converts to 0,
                            // so every bit then reads false.
                            this.ReadFromDB(new Item(readItem.Value), out readItemValue);
                            // For example, BitPosition 3 gives a mask of 8. A read value of 13
                            // (binary 1101) ANDed with 8 equals 8, so the flag is true.
                            int bitpos = dataItem.BitPosition;
                            bitpos = 1 << bitpos;
                            object converredValue = ((Convert.ToInt32(readItemValue.Value) & Convert.ToInt32(bitpos))) == Convert.ToInt32(bitpos);

                            // Non-Bool types get 1 or 0 instead of true or false.
                            if (dataItem.DataType != "Bool")
                                // Datatype mismatch was there in IChart.cs function for Machine Model.
                            {
                                converredValue = Convert.ToBoolean(converredValue) ? 1 : 0;
                            }

                            // The flag is stored as text ("True"/"False" or "1"/"0") and converted
                            // to the native type after the lock.
                            resultItem.Value = converredValue.ToString();
                        }
                    }
                    else if (dataItem != null && dataItem.IsSeverityBitIndexDependent)
                    {
                        // Read from the read item and derive the bit value.
                        // Read from the Ignore Item/ Manual Ignore item and calculate the value.
                        // IF Ignore item / Manulal ignore item is 1 then 
                        // Report result is 0.
                        // else
                        // Return the actual reported result.
                        resultItem = new DataItemValue();
                        // The severity-bit result is built in a new row rather than read from the
                        // database.
                        resultItem.Name = dataItem.Name;
                        object convertedValue = null;
                        PropertyDefinition readItem = dataItem.GetElement("ReadItem") as PropertyDefinition;
                        PropertyDefinition ignoreItem = dataItem.GetElement("IgnoreItem") as PropertyDefinition;

                        ItemCollection items = new ItemCollection();
                        // Index 0 is the reported value and index 1 is the ignore flag, following
                        // the Add order.
                        items.Add(new Item(readItem.Value));
                        items.Add(new Item(ignoreItem.Value));
                        DiagnosticInfoCollection diagnoticInfo;
                        ItemValueResultCollection ItemValueCollection;
                        this.Read(new OperationContext(), items, out ItemValueCollection, out diagnoticInfo);

                        // An ignore value of 1 gives 0. Otherwise, the read value is shifted right by
                        // BitPosition and its low four bits are kept.
                        if (Convert.ToInt16(ItemValueCollection[1].Value) == 1)
                        {
                            convertedValue = 0;
                        }
                        else
                        {
                            // For example, a read value of 165 (0xA5) with BitPosition 4 shifts to
                            // 10 and masks to 10. With BitPosition 0, the same value masks to 5.
                            convertedValue = Convert.ToInt16(ItemValueCollection[0].Value) >> Convert.ToInt16(dataItem.BitPosition); // LSBIT
                            convertedValue = Convert.ToInt16(convertedValue) & (0x0F); // Masking last 4 bits.
                        }
                        // The result is stored as text, so the later conversion turns it into the
                        // definition's native type.
                        resultItem.Value = convertedValue.ToString();
                    }

                    else if (this.configurationLoaddataValueSection != null)
                    {

                        // In case of H-ART Overridable values are read from the configuration.

                        ItemValueDefinition itemValueDefinition = this.configurationLoaddataValueSection.GetElement(itemToRead.Name) as ItemValueDefinition;

                        // Items without an ItemValueDefinition get no row here, so resultItem
                        // stays null and the result keeps any value set earlier.
                        if (itemValueDefinition != null)
                        {
                            // DuplicateData copies another item's current value, as text, directly
                            // into the result. resultItem stays null, so no native-type conversion
                            // follows.
                            if (itemValueDefinition.DuplicateData != null)
                            {
                                DiagnosticInfoCollection tempDiagnoticInfo;
                                ItemValueResultCollection tempItemValueCollection;
                                ItemCollection tempIarrItemtoread = new ItemCollection();
                                Item itemDupPV = new Item(itemValueDefinition.DuplicateData);
                                tempIarrItemtoread.Add(itemDupPV);
                                
                                this.Read(new OperationContext(), tempIarrItemtoread, out tempItemValueCollection, out tempDiagnoticInfo);
                                if (tempItemValueCollection != null && tempItemValueCollection[0].Value != null)
                                {
                                    itemValueResult.Value = tempItemValueCollection[0].Value.ToString();
                                }


                            }
                            else
                            {
                                // This placeholder is replaced by the SensorIndexSP row in the
                                // mass-flow lookup below.
                                dtValue = new DataItemValue();

                                // NET MASS 
                                // Based on the sensor selection the soft data is present in different sections.
                                // Sensor Selection Data is Offline DB, with that result we can fetch the soft data.

                                // Not A H-ART, Well Dependent Data will not be changed.

                                if (!itemValueDefinition.IsWellIndex)
                                {
                                    // Well-indexed definitions skip the lookup entirely, which
                                    // keeps the value set in the discrete well block. For
                                    // mass-flow sources with isProLinkIIIFile set, rows are first
                                    // matched by name and by an IndexItemName equal to the stored
                                    // SensorIndexSP value.
                                    if (this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.MassFlow && this.isProLinkIIIFile)
                                    {
                                        // Read information from the database which is read offline.
                                        dtValue =
                                       _ProLinkDB.DataItemValue
                                       .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && itemValue.Name == "SensorIndexSP")
                                       .FirstOrDefault<DataItemValue>();
                                        // The stored sensor index text is compared with
                                        // IndexItemName, so a sensor-specific row is found only
                                        // when the two strings are equal.
                                        string SensorValue = dtValue.Value;
                                        if (!_NonSensorDependentValues.Contains(itemValueDefinition.Name))
                                        {
                                            resultItem =
                                             _ProLinkDB.DataItemValue
                                            .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && (itemValue.Name == itemToRead.Name && itemValue.IndexItemName == SensorValue))
                                            .FirstOrDefault<DataItemValue>();
                                        }
                                        // Items listed in _NonSensorDependentValues, and any
                                        // sensor-specific miss, fall back to the first row with
                                        // the name alone.
                                        if (resultItem == null)
                                        {
                                            resultItem = _ProLinkDB.DataItemValue
                                               .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && (itemValue.Name == itemToRead.Name))
                                               .FirstOrDefault<DataItemValue>();
                                        }
                                    }
                                    else
                                    {
                                        resultItem =
                                      _ProLinkDB.DataItemValue
                                     .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && (itemValue.Name == itemToRead.Name))
                                     .FirstOrDefault<DataItemValue>();
                                    }
                                }
                            }

                        }

                    }
                    else if (this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.MassFlow)
                    {
                        // NET MASS 
                        // Based on the sensor selection the soft data is present in different sections.
                        // Sensor Selection Data is Offline DB, with that result we can fetch the soft data.
                        dtValue =
                       _ProLinkDB.DataItemValue
                       .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && itemValue.Name == "SensorIndexSP")
                       .FirstOrDefault<DataItemValue>();
                        // The mass-flow lookup without loaded configuration uses the same
                        // sensor-first matching as above.
                        string SensorValue = dtValue.Value;
                        // Items in _NonSensorDependentValues skip the sensor match and go straight
                        // to the plain-name lookup.
                        if (!_NonSensorDependentValues.Contains(itemToRead.Name))
                        {                            
                            resultItem =
                              _ProLinkDB.DataItemValue
                             .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && (itemValue.Name == itemToRead.Name && itemValue.IndexItemName == SensorValue))
                             .FirstOrDefault<DataItemValue>();
                        }
                        if (resultItem == null)
                        {
                            // A miss for SensorType_Model is served from the SensorType_Str16 row
                            // of the same sensor, with no plain-name fallback. Every other item
                            // falls back to the first row with its name.
                            if (itemToRead.Name == "SensorType_Model")
                            {
                                resultItem =
                               _ProLinkDB.DataItemValue
                               .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && (itemValue.Name == "SensorType_Str16" && itemValue.IndexItemName == SensorValue))
                               .FirstOrDefault<DataItemValue>();
                            }
                            else
                            {                               
                                resultItem = _ProLinkDB.DataItemValue
                                   .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && (itemValue.Name == itemToRead.Name))
                                   .FirstOrDefault<DataItemValue>();                                
                            }
                        }
                    }
                    else
                    {
                        // Non Index fields.
                        resultItem =
                          _ProLinkDB.DataItemValue
                         .Where(itemValue => itemValue.OfflineDevice.ID == this._OfflineDevice.ID && (itemValue.Name == itemToRead.Name))
                         .FirstOrDefault<DataItemValue>();
                    }

                }

                // Success is recorded only after the lookup completes, so an exception inside the
                // lock leaves BadNoCommunication.
                itemValueResult.StatusCode = StatusCode.Good;

                // None of this runs when no row was found, so defaults and DuplicateData values
                // set earlier keep their form.
                if (resultItem != null)
                {
                   
                    // With a definition, the stored text is converted through
                    // LanguageNeutralConvertor into the declared DataType.
                    if (dataItem != null)
                    {
                        object finalResult;

                        if (this.Identity.DeviceTypeCode == (ushort)NetworkDeviceType.MassFlow)
                        {
                            // For mass-flow devices, a value already placed in the result by
                            // sensor selection is converted in preference to the row when
                            // isProLinkIIIFile is false. Otherwise, the row's text is converted.
                            if (itemValueResult.Value != null&& !this.isProLinkIIIFile)
                            {

                                LanguageNeutralConvertor.ConvertValueToNativeType(dataItem.DataType, itemValueResult.Value, out finalResult);
                            }
                            else
                            {
                                LanguageNeutralConvertor.ConvertValueToNativeType(dataItem.DataType, resultItem.Value, out finalResult);
                            }
                            // The converted value replaces whatever the result held, including any
                            // earlier sensor-selected text.
                            itemValueResult.Value = finalResult;


                        }
                        else
                        {
                            if (isSensorDependent)
                            {
                                LanguageNeutralConvertor.ConvertValueToNativeType(dataItem.DataType, itemValueResult.Value, out finalResult);
                            }
                            else
                            {
                                LanguageNeutralConvertor.ConvertValueToNativeType(dataItem.DataType, resultItem.Value, out finalResult);
                            }
                            itemValueResult.Value = finalResult;
                        }


                    }
                    else if (resultItem.Value != null)
                    {
                        // Without a definition, the stored text is returned unconverted.
                        itemValueResult.Value = resultItem.Value;
                    }
                }

                // Specific to GV handled here
                if (itemValueResult.Name == "EnableGasStdVolCalcs")
                {
                    // A stored "1" or any casing of "true" becomes true. Everything else,
                    // including "0" and "False", becomes false.
                    if (itemValueResult.Value.ToString() == "1" || itemValueResult.Value.ToString().ToLower() == "true")
                    {
                        itemValueResult.Value = true;
                    }
                    else
                    {
                        itemValueResult.Value = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // This is because sometime for some of the devices only some non nsvd , non trend devices are accessbiel
                // So try to simulate the device as much as possible.
                log.Warn("Could not retrive item from DB " + itemToRead.Name, ex);
            }

            // This return is reached by every path that did not return earlier, including the
            // general lookup and logged failures. The returned status is whatever the earlier
            // branches left, Good by default.
            return readStatus;
        }
    }
}
