/*
 * Drives a Modbus read/write screen and keeps its location type, data type, data length,
 * hex-display toggle and Write button consistent with each other. InitializeSubscription sets the
 * starting state from a device read of the location type. UserValueChanged reacts to each edit by
 * calling the private helpers in a fixed order: the data type is set before the data length,
 * because the length is looked up from the type just chosen. AfterSubscribe reapplies hex
 * formatting to fresh values, refreshes the Write button and resolves the display name of the
 * addressed item. Every helper works on items fetched by name from _DeviceWidget, and several of
 * them skip their work when an item is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class ModbusConfigurationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Byte length for each data type name, written into ModbusDataLength by SetDataLength. A
        /// type name not listed here makes the lookup throw KeyNotFoundException. SetDataLength
        /// catches and logs it, so no length value is set for that type.
        /// </summary>
        private readonly Dictionary<string, int> lengthMap = new Dictionary<string, int>();
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public ModbusConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            lengthMap["Bool"] = 1;
            lengthMap["Int16"] = 2;
            lengthMap["Int32"] = 4;
            lengthMap["UInt16"] = 2;
            lengthMap["UInt32"] = 4;
            lengthMap["Real"] = 4;
            // String maps to 1, but SetDataLength leaves the length field editable only for
            // String, so the user can change it afterwards.
            lengthMap["String"] = 1;
            lengthMap["Double"] = 8;
            lengthMap["Int64"] = 8;
            lengthMap["UInt64"] = 8;
        }

        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            // The hex toggle is forced off whenever its item is added, so ModbusDataValue is first
            // shown in decimal.
            if (eventArgs.Item.Name == "HexaDecimalDisplay")
            {
                eventArgs.Item.SetUserValue(false);
            }
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            //set coils and registers enums.
            object locationTypeObj;
            Device.Read("ModbusLocationType", out locationTypeObj);
            // If the device location is neither Coil nor InputBit, Bool is removed from the
            // data-type choices. This matches what SetDataType does when the user later picks a
            // register location. A null read result leaves the enum untouched.
            if (locationTypeObj != null && (locationTypeObj.ToString() != "Coil" && locationTypeObj.ToString() != "InputBit"))
            {
                EnumDataItem dataTypeEnum = _DeviceWidget.GetItem("ModbusDataType") as EnumDataItem;
                if (dataTypeEnum != null)
                {
                    dataTypeEnum.RemoveEnumItem("Bool");
                }
            }

            // The length field stays disabled until SetDataLength enables it for the String type.
            _DeviceWidget.DisableItem("ModbusDataLength");
        }

        private void EnableDisableWriteButton()
        {
            DataItem locationTypeDataItem = _DeviceWidget.GetItem("ModbusLocationType");
            IProLinkControl writeButton = _DeviceWidget.GetControl("Write");
            if (locationTypeDataItem != null && writeButton != null)
            {
                // Write is disabled for the InputBit and InputRegister locations and enabled for
                // every other location.
                if (locationTypeDataItem.Value.ToString() == "InputBit" || locationTypeDataItem.Value.ToString() == "InputRegister")
                {
                    writeButton.Enabled = false;
                }
                else
                {
                    writeButton.Enabled = true;
                }
            }
        }

        private void SetDataType()
        {
            try
            {
                //set data type enum
                DataItem locationDataItem = _DeviceWidget.GetItem("ModbusLocationType");
                if (locationDataItem != null && locationDataItem.Value != null)
                {
                    EnumDataItem dataTypeEnum = _DeviceWidget.GetItem("ModbusDataType") as EnumDataItem;
                    if (dataTypeEnum != null)
                    {
                        // For Coil or InputBit, the type is forced to Bool and the choice is
                        // locked. Bool is added only when the enum does not already contain it.
                        // Any other location removes Bool, resets the type to UInt16 and unlocks
                        // the choice. Exceptions are logged and not rethrown.
                        if (locationDataItem.Value.ToString() == "Coil" || locationDataItem.Value.ToString() == "InputBit")
                        {
                            EnumItem boolItem = new EnumItem("Bool", "Bool", "Bool");
                            if (!dataTypeEnum.Enumeration.Contains(boolItem))
                            {
                                dataTypeEnum.AddEnumItem(boolItem);
                            }
                            dataTypeEnum.SetUserValue("Bool");
                            dataTypeEnum.Enabled = false;
                        }
                        else
                        {
                            dataTypeEnum.RemoveEnumItem("Bool");
                            dataTypeEnum.SetUserValue("UInt16");
                            dataTypeEnum.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);

            }

        }

        private void SetDataLength()
        {
            try
            {
                //set data length
                DataItem dataTypeDataItem = _DeviceWidget.GetItem("ModbusDataType");
                if (dataTypeDataItem != null && dataTypeDataItem.Value != null)
                {
                    DataItem dataLengthEnum = _DeviceWidget.GetItem("ModbusDataLength");
                    if (dataLengthEnum != null)
                    {
                        // Only String leaves the length editable. Every type still gets its table
                        // length written: Int32, for example, sets 4 and disables the field, while
                        // String sets 1 and enables it.
                        if (dataTypeDataItem.Value.ToString() == "String")
                        {
                            dataLengthEnum.Enabled = true;
                        }
                        else
                        {
                            dataLengthEnum.Enabled = false;
                        }
                        dataLengthEnum.SetUserValue(lengthMap[dataTypeDataItem.Value.ToString()]);
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);

            }
        }

        /// <summary>
        /// Converst decimal vlaue to hexadecimal value.
        /// </summary>
        /// <param name="dataItem"></param>
        private void ConvertDecimalToHexadecimal(DataItem dataItem)
        {
            try
            {
                // Convert.ToInt32 accepts numbers and decimal numeric text. Text that is already
                // hex, such as "1A", throws a FormatException, which the catch below logs without
                // changing the item.
                int integerValue = Convert.ToInt32(dataItem.Value);
                // The "X" format gives uppercase hex without padding: 255 becomes "FF" and
                // 0x1234567 becomes "1234567". A negative value gives its 8-digit two's-complement
                // form, so -1 becomes "FFFFFFFF".
                string hexadecimalValue = integerValue.ToString("X");

                // Only a 7-digit result is padded to 8 digits, so 0x1234567 shows as "01234567".
                // Shorter results such as "FF" stay unpadded.
                if (hexadecimalValue.Length == 7)
                {
                    hexadecimalValue = 0.ToString() + hexadecimalValue;
                }
                dataItem.SetUserValue(hexadecimalValue);
                // IsHot is cleared after the rewrite. AfterSubscribe converts new values only
                // while IsHot is false.
                dataItem.IsHot = false;
            }
            catch (Exception exception)
            {
                log.Error("Error occured while converting decimal to hexadecimal value", exception);
            }
        }

        /// <summary>
        /// converts hexaidecimal to decimal.
        /// </summary>
        /// <param name="dataItem"></param>
        private void CovertHexadecimalToDecimal(DataItem dataItem)
        {
            try
            {
                if (dataItem.Value != null)
                {
                    string hexadecimalString = dataItem.Value.ToString();
                    if (hexadecimalString.Length == 7)
                    {
                        hexadecimalString = 0.ToString() + hexadecimalString;
                    }
                    // HexNumber parsing takes digits with no "0x" prefix, so "01234567" becomes
                    // 19088743. An 8-digit value with the top bit set comes back negative, so
                    // "FFFFFFFF" becomes -1, the reverse of the conversion above. A null value
                    // skips all of this.
                    int integerValue = Int32.Parse(hexadecimalString, NumberStyles.HexNumber);
                    dataItem.SetUserValue(integerValue);
                    dataItem.IsHot = false;
                }
            }
            catch (Exception exception)
            {
                log.Error("Error occured while converting hexadecimal to decimal value", exception);
            }
        }

        private void ShowFlashMessage(bool show)
        {
            // Showing the message sets a named status and makes the control visible. Hiding it
            // only clears Visible, and nothing happens if the control is absent.
            IProLinkStatusControl flashMessage = _DeviceWidget.GetControl("ModbusConfigurationFlashMessage") as IProLinkStatusControl;

            if (flashMessage != null)
            {
                if (show)
                {
                    flashMessage.SetStatus("ModbusConfigurationFlashMessageEnabled");
                    flashMessage.Visible = true;
                }
                else
                {
                    flashMessage.Visible = false;
                }
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {

            base.AfterSubscribe(sender, eventArgs);


            // Hex formatting is applied to a fresh ModbusDataValue only while the display toggle
            // is on and the item is not hot, so a value flagged hot is not rewritten.
            if (eventArgs.ItemValueResultCollection["ModbusDataValue"].Name == "ModbusDataValue")
            {
                DataItem modbusDataValueDataItem = _DeviceWidget.GetItem("ModbusDataValue");
                if ((!modbusDataValueDataItem.IsHot) && Convert.ToBoolean(_DeviceWidget.GetItem("HexaDecimalDisplay").Value))
                {
                    ConvertDecimalToHexadecimal(modbusDataValueDataItem);
                }
            }

            EnableDisableWriteButton();

            DataItem modbusItemName = _DeviceWidget.GetItem("ModbusDataItemName");
            string dataItemName = string.Empty;

            // The shown name is chosen in this order: the definition's label when it is non-blank,
            // otherwise the item's own text, or the "NotAvailable" string when the device has no
            // definition. The localized result is written back into ModbusDataItemName.
            DataItemDefinition dataItemDefinition = Device.GetDataItemDefinition(modbusItemName.Text);

            if (dataItemDefinition != null)
            {
                if (!string.IsNullOrWhiteSpace(dataItemDefinition.Label))
                {
                    dataItemName = StringProvider.GetString(dataItemDefinition.Label);
                }
                else
                {
                    dataItemName = StringProvider.GetString(modbusItemName.Text);
                }
            }
            else
            {
                dataItemName = StringProvider.GetString("NotAvailable");
            }

            _DeviceWidget.SetValue("ModbusDataItemName", dataItemName);

        }


        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // A data-type change recomputes the length and the hex toggle's availability. A
            // location change first resets the data type through SetDataType, then sets the length
            // from that new type, then refreshes Write.
            if (eventArgs.Item.Name == "ModbusDataType")
            {
                SetDataLength();
                SetHexaDecimalValue();
            }

            if (eventArgs.Item.Name == "ModbusLocationType")
            {
                SetDataType();
                SetDataLength();
                EnableDisableWriteButton();
            }

            if (eventArgs.Item.Name == "HexaDecimalDisplay")
            {
                DataItem modbusDataValueDataItem = _DeviceWidget.GetItem("ModbusDataValue");
                // Turning the toggle on or off converts the current value in place in the matching
                // direction. The toggle's own IsHot is cleared afterwards.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    ConvertDecimalToHexadecimal(modbusDataValueDataItem);
                }
                else
                {
                    CovertHexadecimalToDecimal(modbusDataValueDataItem);
                }

                eventArgs.Item.IsHot = false;
            }

            // This runs after every user value change, for any item. The flash message is hidden
            // when the service-port feature is enabled or the device identity matches either code,
            // and shown otherwise.
            if (Device.IsFeatureEnabled("IsServicePort") || Device.Identity.DeviceTypeCode == 21 || Device.Identity.VendorCode == 38)
            {
                ShowFlashMessage(false);
            }
            else
            {
                ShowFlashMessage(true);
            }

        }

        private void SetHexaDecimalValue()
        {
            DataItem dataType = _DeviceWidget.GetItem("ModbusDataType");

            if (dataType != null && dataType.Value != null)
            {
                try
                {
                    // Hex display is offered only for the six integer types listed. Any other
                    // type, such as Real, Double, String or Bool, forces the toggle off and
                    // disables it.
                    if (dataType.Value.Equals("UInt16") || dataType.Value.Equals("UInt32") || dataType.Value.Equals("Int16") || dataType.Value.Equals("Int32") || dataType.Value.Equals("UInt64") || dataType.Value.Equals("Int64"))
                    {
                        _DeviceWidget.EnableItem("HexaDecimalDisplay");
                    }
                    else
                    {
                        _DeviceWidget.GetItem("HexaDecimalDisplay").SetUserValue(false);
                        _DeviceWidget.DisableItem("HexaDecimalDisplay");
                    }
                }
                catch (Exception exception)
                {
                    log.Error("Error occured while setting Hexadecimal value", exception.InnerException);
                }
            }
        }
    }
}
