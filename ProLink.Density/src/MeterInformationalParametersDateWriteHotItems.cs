/*
 * Validates a hot-item write of meter information before handing it to the base property-grid
 * write. It checks the user-entered FinalAssemblyNumber and SensorSerialNumber against 24-bit or
 * 32-bit limits. Non-HART devices check the assembly number against the full 32-bit range, and
 * every other case goes through the 24-bit check with rules that depend on device type, software
 * revision and protocol. When any check fails, a warning box is shown and Execute returns false
 * without calling the base write. For device type 40, hot string items are also right-padded to
 * fixed widths before the write.
 */
using System;
using System.Text;

using ProLink.Core.Client;
using ProLink.Core;
using ProLink.MessageBox;
using System.Windows;
using Unity;
using ProLink.DeviceUI;


namespace ProLink.Density
{
    /// <summary>
    /// This overridden class is used for write hot to edit values for meter informational with valid maxvalue checks for serial number and final assembly numbers
    /// </summary>
    public class MeterInformationalParametersDateWriteHotItems : PropertyGridWriteHotItemsOperation, IOperation, IDisposable
    {
        #region Constructors..

        /// <summary>
        /// Passes the widget straight to the base operation; this type keeps no state of its own.
        /// </summary>
        public MeterInformationalParametersDateWriteHotItems(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
       
        #endregion Constructors..


        #region Methods..

        /// <summary>
        /// Execute method for the overriden operation....
        /// </summary>
        /// <returns></returns>
        public override bool Execute() // override base method for hot item...
        {
            var variableName = string.Empty;
            var strValue = string.Empty;
            // Both flags must end up true for the write to go ahead.
            bool logixFinalAssemblyNumber = false, isSerialNumber = false;
            //check for Logix Devices
            if (Device.IsFeatureEnabled("IsNonHARTDevice"))
            {
                // Connections flagged "IsNonHARTDevice" accept the full 0 to 4294967295 range for
                // the final assembly number.
                logixFinalAssemblyNumber = this.ValidateRangeFor32Bit("FinalAssemblyNumber");
            }
            else
            {
                logixFinalAssemblyNumber = this.ValidateRangeFor24Bit("FinalAssemblyNumber");
            }
            // The sensor serial number always goes through the 24-bit check, whatever the
            // connection type.
            isSerialNumber = this.ValidateRangeFor24Bit("SensorSerialNumber");
            //Unable to edit the hot item
            if (!logixFinalAssemblyNumber || !isSerialNumber)
            {
                // Returns before base.Execute, so this call writes nothing at all, not even other
                // hot items.
                return false;
            }
            if ((this.Device as ProLink.Core.Device).Identity.DeviceTypeCode== 40)
            {
                var stringLength = 0;
                // Each name is paired with a fixed width in the switch below: 8, 32 and 16
                // characters.
                var itemNames = new string[] { "Tag_Str8", "UserMessage_Str32", "Description_Str16" };                  
                for (var itemCount = 0; itemCount < itemNames.Length; itemCount++)
                {
                        ProLink.Core.Client.DataItem itemText = _DeviceWidget.GetItem(itemNames[itemCount]);
                        if (itemText != null && itemText.IsHot)
                        {
                            {
                                switch (itemNames[itemCount])
                                {
                                    case "Tag_Str8":
                                        stringLength = 8;
                                        break;
                                    case "UserMessage_Str32":
                                        stringLength = 32;
                                        break;
                                    case "Description_Str16":
                                        stringLength = 16;
                                        break;

                                }
                                //if required padding is possible in the property grid....
                                //http://stackoverflow.com/questions/2859197/string-format-whole-number-left-pad-exceptions?rq=1                            
                                itemText.Value = itemText.Value.ToString().PadRight(stringLength);
                            }


                        }
                }
            }
            return base.Execute();                               

            }
      
        /// <summary>
        /// Convert the value to 24 bit integer....
        /// &0xFFFFFF
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string GetConvert24BitNum(uint number)
        {                      
            // Keeps only the low 24 bits. For example, 16777216 becomes 0 and 16777217 becomes 1,
            // and this masked number is what the range popup displays.
            return (number & 0xFFFFFF).ToString();            
        }
        /// <summary>
        /// Validate the given 24 bit I/P...
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>    
        private bool ValidateRangeFor24Bit(string name)
        {
            // 0xFFFFFF is 16777215, the largest value that fits in 24 bits.
            int minVal = 0, maxVal = 0xFFFFFF;
            UInt32 maxVal32Bit = 0xFFFFFFFF, tempStoreInteger; // else it wil throw compilation error at call location - http://stackoverflow.com/questions/4081038/overflow-error-in-conversion-int-uint                    
            
            string  userVal=string.Empty;
            bool validateFlag = true; //default is valid value....
            // Display texts for the limits, formatted into the range warning messages below.
            string maxValu32bit = "4 294 967 295";
            string maxValu24bit = "16 777 215";


            ProLink.Core.Client.DataItem currHotItem = _DeviceWidget.GetItem(name);
            // An item that is missing or not hot is not checked, and the method returns true.
            if (currHotItem != null && currHotItem.IsHot)
            {
                if (currHotItem.UserValue != null)
                {
                    userVal = currHotItem.UserValue.ToString();
                }


                if (!string.IsNullOrEmpty(userVal))
                {
                    
                    // TryParse rejects negative numbers, non-numeric text and anything above
                    // 4294967295, and each of these goes to the rejection branch below.
                    bool isUint = UInt32.TryParse(userVal, out tempStoreInteger);
                    if (isUint) //valid  integer
                    {
                        if (tempStoreInteger > maxVal32Bit && !(currHotItem.Name == "SensorSerialNumber" )) //in case of non-logix 32 bit the value shd be within 2^32-1
                        {
                            validateFlag = false;                           
                        }
                        else if ((tempStoreInteger >= minVal && tempStoreInteger <= maxVal) || (tempStoreInteger <= maxVal32Bit && (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 72 && ((Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 240 && Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 24 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))))) // in case of logix available range, do nothing as mentioned in the document                        
                        {
                            validateFlag = true;                                                        
                        }
                        else if (tempStoreInteger > maxVal && tempStoreInteger <= maxVal32Bit && !Device.IsFeatureEnabled("IsHart") && !(currHotItem.Name == "SensorSerialNumber") || (((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 70 && ((Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 408 && Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 40 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))) || ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 76 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 82 || ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 71 && ((Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 164 && Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 20 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))))) && (tempStoreInteger > maxVal && tempStoreInteger <= maxVal32Bit)) // if SV is out of range but in 32 bit range - message...
                        {
                            ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("RangePopup"), GetConvert24BitNum(tempStoreInteger)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                            validateFlag = true;
                        }
                        else if ((tempStoreInteger > maxVal && tempStoreInteger <= maxVal32Bit) && Device.IsFeatureEnabled("IsHart") && !(currHotItem.Name == "SensorSerialNumber") || ((((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 70 && Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 40) || ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 76 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 82 || ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 71 && ((Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 164 && Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 20 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")) || (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 16 && Device.IsFeatureEnabled("IsHart")))))) && (tempStoreInteger > maxVal && tempStoreInteger <= maxVal32Bit && Device.IsFeatureEnabled("IsHart")))) //a. As all the latest devices support both Modbus and HART, messae will be propmted only when all 'N' digits are followed. b. In case of modbus message will not be prompted...
                        {
                            validateFlag = true;
                        }
                        else if ((tempStoreInteger > maxVal && (currHotItem.Name == "SensorSerialNumber") && (Device as ProLink.Core.Device).Identity.DeviceTypeCode != 70) || (tempStoreInteger > maxVal && (((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 70 && Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) < 408 && Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) < 40 && Device.IsFeatureEnabled("IsHart") || Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) < 40 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))) && (currHotItem.Name == "SensorSerialNumber"))) //SensorSerialNumber 24 bit only has range check
                        {
                            validateFlag = false;  //24 bit return false even for valid value....
                        }
                    }
                    else
                    {
                        validateFlag = false;
                    }
                }
                else //hot with no value...
                {
                    // A hot item left empty counts as invalid, so the user cannot clear these
                    // fields.
                    validateFlag = false; //valid flag in therms of hot is based on text ..

                }
                // On failure, the warning cites the 32-bit maximum when the item is
                // FinalAssemblyNumber or the device is one of the listed newer type, revision and
                // protocol combinations.
                if (!validateFlag && currHotItem.Name == "FinalAssemblyNumber" || (!validateFlag && (((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 70 && (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 408 && Device.IsFeatureEnabled("IsModbus") || Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 40 && Device.IsFeatureEnabled("IsHart") || Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 40 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))) || ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 76 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 82 || ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 71 && (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 164 && Device.IsFeatureEnabled("IsModbus") || Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 20 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline") || Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 16 && Device.IsFeatureEnabled("IsHart"))) || ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 72 && (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 240 && Device.IsFeatureEnabled("IsModbus") || Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) >= 24 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))))))
                {
                    ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("SerialNumberRangeWarningMessage"), maxValu32bit), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return false;
                }
                else if (!validateFlag && currHotItem.Name == "SensorSerialNumber" || (!validateFlag && (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 70 && (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) < 408 && Device.IsFeatureEnabled("IsModbus") || (Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) < 40 && Device.IsFeatureEnabled("IsHart") || Convert.ToInt16((Device as ProLink.Core.Device).Identity.SoftwareRevision) < 40 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))))//Not hot, not in 32 bit range, but in 24 bit range
                {
                    ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("SerialNumberRangeWarningMessage"), maxValu24bit), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return false;
                }
       
            }

            // Reached when the item is absent, not hot, or accepted by the checks above.
            return true;
        }
        /// <summary>
        /// Validate the 32 bit value and return true or false....
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>      
        private bool ValidateRangeFor32Bit(string name)
        {
            int  minVal = 0;
            uint maxVal = 0xFFFFFFFF, tempStoreInteger; // Max FW annunciators for 32 bit, 16bit-65536 
            string userVal = string.Empty;
            bool validateFlag = true; //default is valid value....
            string maxValu32bit = "4 294 967 295";

            ProLink.Core.Client.DataItem currHotItem = _DeviceWidget.GetItem(name);
            // Falls back to the "FinalAssemblyNumber_Int32" item when the named item does not
            // exist in this widget.
            if (currHotItem == null)
            {
                currHotItem = _DeviceWidget.GetItem("FinalAssemblyNumber_Int32");
            }
            if (currHotItem != null && currHotItem.IsHot)
            {

                if (currHotItem.UserValue != null)
                {
                    userVal = currHotItem.UserValue.ToString();
                }
                if (!string.IsNullOrEmpty(userVal))
                {
                    
                    // Any text that parses as an unsigned 32-bit integer is accepted, from 0 to
                    // 4294967295. Text that does not parse is rejected.
                    bool isUint = UInt32.TryParse(userVal, out tempStoreInteger);
                    //valid  integer
                    if (!isUint || tempStoreInteger < minVal || tempStoreInteger > maxVal) //in case of logix 32 bit the value shd be within 0 to 2^32-1
                    {
                        validateFlag = false;
                    } 
                }
                else //hot with no value...
                {                    
                    // As in the 24-bit check, a hot item left empty is rejected rather than
                    // written.
                    validateFlag = false; 
                }
                if (!validateFlag)
                {
                    // The warning always cites the 32-bit maximum here. Returning false makes
                    // Execute skip the write.
                    ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("SerialNumberRangeWarningMessage"), maxValu32bit), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return false;
                }

            }

            return true;
        }

        #endregion Methods..
    }
}
