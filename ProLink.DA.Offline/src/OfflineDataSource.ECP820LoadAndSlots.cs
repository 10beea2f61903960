/*
 * Loads an offline device's saved configuration into this data source, and answers which
 * polled-variable slots hold given codes. LoadConfigurationValuesECP820 walks the supplied ECP820
 * entries and converts each value to its tag's native type. It reports connection progress through
 * ConnectionBackgroundWorker, hands each result to AddItem, and then reads the file at
 * ConnectionProperties["Configurationpath"] again for curve and alert entries. GetItemDefinition
 * does the type conversion for the curve entries. GetDefaultDownloadName builds a file name from
 * the device type code and the OutputOptionBoard value read through ReadFromDB. The slot methods
 * read an ItemValueResultCollection by position, looking for codes 55 or 53, and return either a
 * slot index or a yes/no answer.
 */
using DbLinq.Data.Linq;
using DbLinq.Vendor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core.Client.Connection;
using ProLink.Core;
using System.IO.Ports;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DataEntityLibrary;
using System.Xml.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.SQLite;
using NLog;



namespace ProLink.DA.Offline
{
    public partial class OfflineDataSource : DataSource, IDisposable
    {
        /// <summary>
        /// Returns false at the first entry that has a known tag when no OfflineDevice row matches
        /// _OfflineDevice.Name. Entries handled before that point have already been added, and the
        /// curve and alert passes are skipped. Otherwise it returns true, even when individual
        /// entries fail, because each entry's exception is caught and logged and the loop moves on
        /// to the next entry.
        /// </summary>
        private bool LoadConfigurationValuesECP820(List<ECP820> section, NDDADeviceConfiguration NDDADeviceConfiguration, bool loadfromtemplate)
        {
            // One-based count of the entries processed so far; it is used only to derive the
            // progress percentage.
            int i = 0;

            foreach (var curItem in section)
            {
                try
                {
                    
                    i++;
                    // The fraction i/Count*100 is truncated to an integer, and progress is
                    // reported only when the result lands exactly on 10, 25, 50, 75 or 95. With 3
                    // entries the values are 33, 66 and 100, so nothing is reported. With 200
                    // entries, both i=20 (10.0) and i=21 (10.5) give 10, so that step is reported
                    // twice.
                    int percantageComplete = (int)((Convert.ToDouble(i) / (Convert.ToDouble(section.Count))) * 100);

                    // A template load with a non-blank configuration path reports the 40–60 band
                    // of overall progress. Every other case, including a template load without a
                    // path, reports the 65–95 band. The last step of that band switches the status
                    // text to the LoadingUserInterface message.
                    if (loadfromtemplate && ConnectionProperties.ContainsKey("Configurationpath") && !string.IsNullOrWhiteSpace(ConnectionProperties["Configurationpath"].ToString()))
                    {
                        if (percantageComplete == 10)
                        {
                            // The first ReportProgress argument is the overall percentage.
                            // TimeRemaining falls in fixed steps alongside it rather than being
                            // computed from the entry count.
                            ConnectionBackgroundWorker.ReportProgress(40, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 20000
                            });
                        }
                        else if (percantageComplete == 25)
                        {
                            ConnectionBackgroundWorker.ReportProgress(45, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 18000
                            });
                        }
                        else if (percantageComplete == 50)
                        {
                            ConnectionBackgroundWorker.ReportProgress(50, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 16000
                            });
                        }
                        else if (percantageComplete == 75)
                        {
                            ConnectionBackgroundWorker.ReportProgress(55, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 14000
                            });
                        }
                        else if (percantageComplete == 95)
                        {
                            ConnectionBackgroundWorker.ReportProgress(60, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 12000
                            });
                        }
                    }
                    else
                    {
                        if (percantageComplete == 10)
                        {
                            ConnectionBackgroundWorker.ReportProgress(65, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 10000
                            });
                        }
                        else if (percantageComplete == 25)
                        {
                            ConnectionBackgroundWorker.ReportProgress(75, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 9000
                            });
                        }
                        else if (percantageComplete == 50)
                        {
                            ConnectionBackgroundWorker.ReportProgress(80, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 7000
                            });
                        }
                        else if (percantageComplete == 75)
                        {
                            ConnectionBackgroundWorker.ReportProgress(85, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                TimeRemaining = 5000
                            });
                        }
                        else if (percantageComplete == 95)
                        {
                            ConnectionBackgroundWorker.ReportProgress(95, new DeviceConnectionEventArgs
                            {
                                IsDeviceConnected = false,
                                IsInProgress = true,
                                Status = ProLink.Core.DeviceIdentity.stringProvider.GetString("LoadingUserInterface"),
                                TimeRemaining = 4000
                            });
                        }
                    }

                        // An entry whose name has no tag in the device configuration is skipped
                        // without a log entry and adds nothing.
                        var curTag = NDDADeviceConfiguration.GetDataItemTag(curItem.Name);

                        if (curTag != null)
                        {
                            var item = new ItemValue(curTag.Name);

                            object result;
                            // Converts the stored raw value to the tag's declared data type. The
                            // converted object, not the raw text, becomes the item value.
                            LanguageNeutralConvertor.ConvertValueToNativeType(curTag.DataType, curItem.Value, out result);

                            item.Value = result;

                            // The whole OfflineDevice table is materialised and then filtered in
                            // memory for every entry. A missing match leads to the false return
                            // below.
                            var oflDev = _ProLinkDB.OfflineDevice.ToList().Where(Device => Device.Name == _OfflineDevice.Name).FirstOrDefault();

                            bool isAvailableEnum = false;
                            // For enum tags, the converted value must match, ignoring case, one
                            // EnumItemDefinition under the enumeration named by the tag's Enum
                            // property. If nothing matches, the first child's value, lower-cased,
                            // replaces it. For example, "High" checked against items "low" and
                            // "high" is kept as "High"; checked against "a" and "b" it becomes
                            // "a". Any failure here, such as a first child that is not an
                            // EnumItemDefinition, is logged and the unchecked value stays.
                            if (curTag.TypeOf == "EnumDataItem")
                            {
                                try
                                {
                                    PropertyDefinition enumVariable = curTag.GetElement("Enum") as PropertyDefinition;
                                    if (enumVariable != null)
                                    {
                                        var availableEnum = NDDADeviceConfiguration.GetSection("enumerationSection").GetElement(enumVariable.Value) as EnumerationDefinition;
                                        if (availableEnum != null)
                                        {
                                            foreach (EnumItemDefinition enumItem in availableEnum.Children.OfType<EnumItemDefinition>())
                                            {
                                                if (enumItem.Value.ToLower() == result.ToString().ToLower())
                                                {
                                                    isAvailableEnum = true;
                                                    break;
                                                }
                                            }

                                            if (!isAvailableEnum)
                                            {
                                                // The fallback reads the enumeration's first child
                                                // by position, so it depends on the order of the
                                                // enumeration's children.
                                                var item0 = availableEnum.Children[0] as EnumItemDefinition;
                                                item.Value = item0.Value.ToLower();
                                            }
                                        }
                                    }
                                }
                                catch (Exception exception)
                                {
                                    log.Error("Couldnt able to set alternate value in simulation", exception);
                                }
                            }

                            if (oflDev != null)
                            {
                                // A new result object is built for each entry. It carries the
                                // tag's name, not the entry's name, into AddItem.
                                var resultItem = new ItemValueResult();                                

                                resultItem.Name = item.Name;

                                // For SensorIndexSP only, a non-empty _NeptuneSensorType takes the
                                // place of the converted value.
                                resultItem.Value = item.Name == "SensorIndexSP" && _NeptuneSensorType != string.Empty ? _NeptuneSensorType : item.Value;

                                // This field is overwritten for every entry that reaches this
                                // point. After the loop it holds the SensorIndex of the last such
                                // entry.
                                _NeptuneSensorIndex = Convert.ToInt32(curItem.SensorIndex);

                                // Only for the listed device type codes does the
                                // FlowCalFactor_Str10 entry also produce two derived items, which
                                // are added before the entry itself.
                                if (Identity.DeviceTypeCode == 24 || Identity.DeviceTypeCode == 70 || Identity.DeviceTypeCode == 72 || Identity.DeviceTypeCode == 78 || Identity.DeviceTypeCode == 71 || Identity.DeviceTypeCode == 76 || Identity.DeviceTypeCode == 79)
                                {
                                    if (curItem.Name == "FlowCalFactor_Str10") //Special condition for core processor 
                                    {
                                        try

                                        {
                                            // The buffer holds 11 bytes and characters are copied
                                            // one per byte. A value longer than 11 characters, or
                                            // a character above 255, throws and is logged, and
                                            // neither derived item is added. Positions that are
                                            // not filled stay zero.
                                            byte[] AscciArray = new byte[11];

                                            string im23_bank_FlowCalcFactor = resultItem.Value.ToString();

                                            for (int k = 0; k <= im23_bank_FlowCalcFactor.Length - 1; k++)
                                            {
                                                AscciArray[k] = Convert.ToByte(im23_bank_FlowCalcFactor[k]);
                                            }
                                            // Bytes 0–5 plus a trailing zero form the first
                                            // derived value. For example, the text "1.23454.56"
                                            // gives "1.2345" followed by a NUL character.
                                            var Altus_cal_Uncomp = new byte[7];

                                            for (int j = 0; j < 6; j++)
                                            {
                                                Altus_cal_Uncomp[j] = AscciArray[j];
                                            }

                                            Altus_cal_Uncomp[6] = 0;

                                            // Encoding.GetString keeps the trailing zero byte as a
                                            // NUL character in the resulting string; it does not
                                            // end the string there.
                                            string uncomp_cal = System.Text.Encoding.UTF8.GetString(Altus_cal_Uncomp);


                                            var AltusCalFactorResultItem = new ItemValueResult();

                                            AltusCalFactorResultItem.Name = "AltusCompatibleFlowCalFactor";
                                            AltusCalFactorResultItem.Value = uncomp_cal;

                                            AddItem(AltusCalFactorResultItem);

                                            //FlowTemp coefficients

                                            var Altus_Temp_Coeff = new byte[5];

                                            // Bytes 6–9 plus a zero form the second derived value.
                                            // For the example above this is "4.56" followed by
                                            // NUL.
                                            for (int k = 0; k < 4; k++)
                                            {
                                                Altus_Temp_Coeff[k] = AscciArray[k + 6];
                                            }

                                            Altus_Temp_Coeff[4] = 0;
                                            string temp_coeffs = System.Text.Encoding.UTF8.GetString(Altus_Temp_Coeff);

                                            // A value of six characters or fewer leaves bytes 6–9
                                            // zero, so this string holds only NULs and is replaced
                                            // by "0".
                                            if (string.IsNullOrWhiteSpace(temp_coeffs.Trim('\0')))
                                                temp_coeffs = "0";

                                            var AltusTempCoeffResultItem = new ItemValueResult();

                                            AltusTempCoeffResultItem.Name = "AltusCompatibleFlowTempCoeff";
                                            AltusTempCoeffResultItem.Value = temp_coeffs;

                                            AddItem(AltusTempCoeffResultItem);
                                        }
                                        catch (Exception error)
                                        {
                                            log.Error("OfflineDataSource.cs :: OfflineDataSource : LoadConfigurationValuesECP820() - " + error.Message);
                                        }

                                    }
                                }

                                // The entry itself is added after any derived items, so those
                                // items are already present when it arrives.
                                AddItem(resultItem);
                            }
                            else
                            {
                                // Returning from inside the try skips the catch. Remaining entries
                                // are not processed, and the curve and alert passes never run.
                                return false;
                            }
                        }
                }
                catch (Exception ex)
                {
                    log.Error("Error while initialing offline configuration " + curItem.Name, ex);
                }
            }

            // Curve entries come from the template file itself. This reads
            // ConnectionProperties["Configurationpath"] only when the key is present, like the
            // guarded check inside the loop.
            var curveitem = new ItemValueResult();
            if (ConnectionProperties.ContainsKey("Configurationpath") && !string.IsNullOrWhiteSpace(ConnectionProperties["Configurationpath"].ToString()))
            {
                // XDocument.Load throws on a missing or malformed file, and nothing here catches
                // it, so the exception leaves the method.
                XDocument CurveConfigurationdocument = XDocument.Load(ConnectionProperties["Configurationpath"].ToString());

                if (CurveConfigurationdocument != null)
                {
                    object actualvalues;
                    foreach (var curitem in CurveConfigurationdocument.Descendants("ItemValue").Attributes("CurveIndex"))
                    {
                        GetItemDefinition(NDDADeviceConfiguration, curitem.PreviousAttribute.Value, curitem.NextAttribute.Value, out actualvalues);
                        curveitem.Name = curitem.PreviousAttribute.Value + "//*CurveNumber" + curitem.Value;
                        curveitem.Value = actualvalues;
                        AddItem(curveitem);
                        _OfflineCurveitemname = string.Empty;
                    }
                }

            }

            var Alarmitem = new ItemValueResult();
            if (ConnectionProperties.ContainsKey("Configurationpath") && !string.IsNullOrWhiteSpace(ConnectionProperties["Configurationpath"].ToString()))
            {
                // The same file is loaded a second time for the alert pass, with the same
                // exception behaviour as the curve pass.
                XDocument AlarmXdocument = XDocument.Load(ConnectionProperties["Configurationpath"].ToString());

                if (AlarmXdocument != null)
                {                    
                    // Alert entries follow the same neighbour-attribute rule: the attribute before
                    // AlertIndex gives the name and the one after gives the value. That value is
                    // added as read, without type conversion, and the AlertIndex value itself is
                    // not used.
                    foreach (var curitem in AlarmXdocument.Descendants("ItemValue").Attributes("AlertIndex"))
                    {
                        Alarmitem.Name = curitem.PreviousAttribute.Value;
                        Alarmitem.Value = curitem.NextAttribute.Value;
                        AddItem(Alarmitem);
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Converts sourceValue to the native type of the tag named itemName. When no tag exists,
        /// value stays the boxed int 0, which is what a curve item then carries.
        /// </summary>
        private void GetItemDefinition(NDDADeviceConfiguration NDDADeviceConfiguration, string itemName, object sourceValue, out object value)
        {
            value = 0;
            var currentItemDefinition = NDDADeviceConfiguration.GetDataItemTag(itemName);

            if (currentItemDefinition != null)
            {
                LanguageNeutralConvertor.ConvertValueToNativeType(currentItemDefinition.DataType, sourceValue, out value);
            }

        }

        /// <summary>
        /// Returns "ConfigFile." followed by a device name. When an OutputOptionBoard value is
        /// stored, a few device type codes, some only together with one board value, map to fixed
        /// names, and all other codes use the registry label. Without a stored value, only code 21
        /// has a fixed name. For example, code 52 with board 14 takes its board-specific name, and
        /// code 52 with board 3 falls to the general code-52 name. Code 21 with any stored board
        /// value falls to the registry label.
        /// </summary>
        private string GetDefaultDownloadName()
        {
            string defaultname = "ConfigFile.";
            string devicename;
            int devicetypecode = Identity.DeviceTypeCode;
            Item item = null;
            ItemValueResult outturnResult = null;

            item = new Item("OutputOptionBoard");


            // ReadFromDB fills outturnResult. A null result or a null value sends the method to
            // the code-21 check and the registry lookup.
            ReadFromDB(item, out outturnResult);

            if (outturnResult != null && outturnResult.Value != null)
            {
                // Convert.ToInt32 throws if the stored value is not numeric, and nothing here
                // catches it.
                int val = Convert.ToInt32(outturnResult.Value);

                // The checks run in order, so the board-specific code-52 pairs must come before
                // the general code-52 branch or they would never be reached.
                if (devicetypecode == 36 && val == 5)
                {
                    devicename = "2500";
                }               
                else if (devicetypecode == 52 && val == 14)
                {
                    devicename = "2400S Config IO";
                }
                else if (devicetypecode == 52 && val == 15)
                {
                    devicename = "2400S IS Outputs";
                }
                else if (devicetypecode == 58 && val == 17)
                {
                    devicename = "2200S";
                }
                else if (devicetypecode == 41)
                {
                    devicename = "1700A";
                }
                else if (devicetypecode == 42)
                {
                    devicename = "2700A";
                }

                else if (devicetypecode == 52)
                {
                    devicename = "2400S Analog";
                }
                else
                {
                    // The device is looked up by its type code written as a string. Its Label is a
                    // resource key resolved through stringProvider.
                    var deviceType = DeviceRegistry.Configuration.GetDeviceInformation(Identity.DeviceTypeCode.ToString());
                    devicename = DeviceIdentity.stringProvider.GetString(deviceType.Label);
                }

            }
            else if (devicetypecode == 21)
            {
                devicename = "9739";
            }
            else
            {
                var deviceType = DeviceRegistry.Configuration.GetDeviceInformation(Identity.DeviceTypeCode.ToString());
                devicename = DeviceIdentity.stringProvider.GetString(deviceType.Label);
            }

            return defaultname + devicename;
        }

        /// <summary>
        /// Returns the slot index 0–3 whose polled variable code is 55, or -1 if none is found.
        /// Names are checked with Contains, but values are read by position: indexes 0 and 1 serve
        /// slots one and two. Indexes 2 and 3 serve both the tie-break and the third and fourth
        /// slots.
        /// </summary>
        private int GetTemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            
            // When both of the first two slots hold 55, the values at indexes 2 and 3 break the
            // tie. For example, [55,55,0,1] returns 1 and [55,55,3,0] returns 0. If both are zero,
            // the method falls through and the next check returns 0.
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null &&
                newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null &&
                 Convert.ToInt32(newResultCollection[0].Value) == 55 && Convert.ToInt32(newResultCollection[1].Value) == 55)
            {
                if (Convert.ToInt16(newResultCollection[2].Value) != 0)
                {
                    return 0;
                }
                else if (Convert.ToInt16(newResultCollection[3].Value) != 0)
                {
                    return 1;
                }
            }
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null &&
                Convert.ToInt32(newResultCollection[0].Value) == 55)
            {
                return 0;
            }
            else if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null &&
                Convert.ToInt32(newResultCollection[1].Value) == 55)
            {
                return 1;
            }
            else if ((Identity.DeviceTypeCode == 61) && _OfflineDevice.VendorCode != "38")
            {
                if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null && Convert.ToInt32(newResultCollection[2].Value) == 55)
                {
                    return 2;
                }
                else if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null && Convert.ToInt32(newResultCollection[3].Value) == 55)
                {
                    return 3;
                }
            }

            return -1;
        }

        /// <summary>
        /// Ranks slots in the same way as GetTemperatureAssignedtoAnySlot, but for code 53 and only
        /// two slots. For example, [53,53,0,2] returns 1, [53,53,0,0] returns 0, and a collection
        /// with no 53 at index 0 or 1 returns -1.
        /// </summary>
        private int GetPressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null &&
                newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null &&
                 Convert.ToInt32(newResultCollection[0].Value) == 53 && Convert.ToInt32(newResultCollection[1].Value) == 53)
            {
                if (Convert.ToInt16(newResultCollection[2].Value) != 0)
                {
                    return 0;
                }
                else if (Convert.ToInt16(newResultCollection[3].Value) != 0)
                {
                    return 1;
                }
            }
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null &&
                Convert.ToInt32(newResultCollection[0].Value) == 53)
            {
                return 0;
            }
            else if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null
                && Convert.ToInt32(newResultCollection[1].Value) == 53)
            {
                return 1;
            }
            

            return -1;
        }

        /// <summary>
        /// True when a slot holds polled code 55 and a nonzero control value. This layout differs
        /// from the index-returning methods: indexes 1 and 2 hold the polled codes, and indexes 3
        /// and 4 hold the matching control values. For example, [x,0,55,0,4] is true through the
        /// second slot, while [x,55,55,0,0] is false. A slot whose names are missing stays false.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool firstSlot = false;
            bool secondSlot = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null &&
                newResultCollection.Contains("PollingControlCode1") && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == 55 && Convert.ToInt32(newResultCollection[3].Value) != 0)
                    firstSlot = true;
                else
                    firstSlot = false;

            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null &&
                newResultCollection.Contains("PollingControlCode2") && newResultCollection[4].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == 55 && Convert.ToInt32(newResultCollection[4].Value) != 0)
                    secondSlot = true;
                else
                    secondSlot = false;
            }
            
            if (firstSlot || secondSlot)
                return true;

            return false;
        }

        /// <summary>
        /// Ignores control values entirely. The result is true if index 1 or index 2 holds 55 and
        /// its name is present.
        /// </summary>
        private bool TemperatureAssignedtoAnySlotLegacy(ItemValueResultCollection newResultCollection)
        {
            bool firstSlot = false;
            bool secondSlot = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null)
            {
                firstSlot = (Convert.ToInt32(newResultCollection[1].Value) == 55);
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null)
            {
                secondSlot = (Convert.ToInt32(newResultCollection[2].Value) == 55);
            }

            if (firstSlot || secondSlot)
                return true;

            return false;
        }

        /// <summary>
        /// Four-slot variant without control values. The result is true if any of indexes 1 to 4
        /// holds 55 and the matching polled-variable name is present.
        /// </summary>
        private bool TemperatureAssignedtoAnySlotOrion(ItemValueResultCollection newResultCollection)
        {
            bool firstSlot = false;
            bool secondSlot = false;
            bool thirdSlot = false;
            bool fourthSlot = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null)
            {
                firstSlot = (Convert.ToInt32(newResultCollection[1].Value) == 55);
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null)
            {
                secondSlot = (Convert.ToInt32(newResultCollection[2].Value) == 55);
            }

            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[3].Value != null)
            {
                thirdSlot = (Convert.ToInt32(newResultCollection[3].Value) == 55);
            }

            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[4].Value != null)
            {
                fourthSlot = (Convert.ToInt32(newResultCollection[4].Value) == 55);
            }

            if (firstSlot || secondSlot || thirdSlot || fourthSlot)
                return true;

            return false;
        }

        /// <summary>
        /// Code-53 counterpart of TemperatureAssignedtoAnySlot. The slot at index 1 uses the
        /// control value at index 3, and the slot at index 2 uses the control value at index 4.
        /// Each slot counts only when both names in its guard are present and both positions are
        /// non-null.
        /// </summary>
        private bool PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool firstSlot = false;
            bool secondSlot = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null &&
                newResultCollection.Contains("PollingControlCode2") && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == 53 && Convert.ToInt32(newResultCollection[3].Value) != 0)
                    firstSlot = true;
                else
                    firstSlot = false;

            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null &&
                newResultCollection.Contains("PollingControlCode1") && newResultCollection[4].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == 53 && Convert.ToInt32(newResultCollection[4].Value) != 0)
                    secondSlot = true;
                else
                    secondSlot = false;
            }


            if (firstSlot || secondSlot)
                return true;

            return false;
        }
    }
}
