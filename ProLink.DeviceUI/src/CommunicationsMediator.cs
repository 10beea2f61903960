/*
 * Drives which items, groups and controls a device communications widget shows or enables, and
 * sets the text of its notes, from the widget's lifecycle callbacks. Before a read it disables the
 * event notification control and picks which floating-point byte order items are visible from
 * device type, software revision, connection type and modem. After a read or subscription, and on
 * value changes, it switches the HART burst groups on the universal mode value, re-evaluates burst
 * variables and device ID items, updates the Modbus ASCII note and shows the HART status message.
 * For some device types on a serial RTU connection, an edit to a per-port byte order item is
 * copied into the matching general byte order item and marked hot. All state lives in the items
 * and controls reached through _DeviceWidget, plus the status control field.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Presentation.Regions;
using Microsoft.Practices.Composite.Regions;
using ProLink.DataEntityLibrary;
using ProLink.Infrastructure;
using GALRAVIO.Device;
using ProLink.Controls;
using ItemCollection = ProLink.Core.ItemCollection;



namespace ProLink.DeviceUI
{
    public class CommunicationsMediator : WidgetMediatorBase
    {        
        /// <summary>
        /// Filled by ShowFlashMessage each time it runs; null when the widget has no HartMessage
        /// control or that control is not an IProLinkStatusControl.
        /// </summary>
        IProLinkStatusControl _statusControl;
        /// <summary>
        /// Names of the per-port byte order items (USB, RS485, TCP). EnableDisableItems decides
        /// which of them are visible, and SetHotItems copies RS485 and TCP values into the two
        /// general items named below.
        /// </summary>
        readonly string FloatbyteorderUSB = "FloatingPointByteOrderUSBPort";
        readonly string FloatbyteorderRS485 = "FloatingPointByteOrderRS485Port";
        readonly string DoubleFloatOrderUSB = "DoubleFloatingPointOrderUSBPort";
        readonly string DoubleFloatOrderRS485 = "DoubleFloatingPointOrderRS485Port";
        readonly string FloatbyteorderTCP = "FloatingPointByteOrderTCPPort";
        readonly string DoubleFloatOrderTCP = "DoubleFloatingPointOrderTCPPort";
        /// <summary>
        /// General single and double precision byte order items that receive copied port values;
        /// they are hidden whenever port-specific items are in use.
        /// </summary>
        readonly string FloatbyteOrder = "FloatingPointByteOrderCode";
        readonly string DoubleFloatbyteOrder = "ModbusDoublePrecisionFloatingPointByteOrder";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of the view.</param>
        /// <param name="dataConfiguration">Device widget.</param>
        public CommunicationsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Calls the base first, then disables the EventNotification control and settles byte order
        /// item visibility, so the layout is fixed before the read.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            
            IProLinkControl iProLinkControl1;
            iProLinkControl1 = _DeviceWidget.GetControl("EventNotification");
            _DeviceWidget.DisableControl(iProLinkControl1);
           
            EnableDisableItems();
        }

        public override void BeforeCloseWidget()
        { 
            base.BeforeCloseWidget();
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Once subscription completes, burst item state is rebuilt from the current item values;
        /// device types other than 61 go through EnableDisableBurstItems a second time.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisableBurstItems();
            if (Device.Identity.DeviceTypeCode != 61)
            {
                EnableDisableBurstItems();
            }
        }

        /// <summary>
        /// After a read, the steps are the Modbus ASCII note, the nickname default, burst group
        /// visibility, the HART status message, device ID items, and finally burst items. Type 57
        /// hides HART_Burst and returns before burst items are touched, and type 61 skips them.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The note is refreshed only on the two Modbus configuration widgets and only for the
            // listed device types; every other case leaves its label unchanged.
            if (_DeviceWidget.Name == "CommunicationsModbusConfigurationPropertyGridWidget" || _DeviceWidget.Name == "Task3CommunicationsModbusConfigurationPropertyGridWidget")
            {
                if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 52 ||
                    Device.Identity.DeviceTypeCode == 54 || Device.Identity.DeviceTypeCode == 55 || Device.Identity.DeviceTypeCode == 50 || Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 22 || Device.Identity.DeviceTypeCode == 76
                     || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
                {
                    HideOrShowModbusASCIINoteMessage();
                }
            }
            IProLinkControl iProLinkControl1;
            iProLinkControl1 = _DeviceWidget.GetControl("EventNotification");
            
            // For types 30 and 7, a nickname the user has not edited (not hot) is filled with the
            // device's address. Its hot flag is then cleared so the filled-in value does not
            // remain marked hot.
            if (Device.Identity.DeviceTypeCode == 30 || Device.Identity.DeviceTypeCode == 7)
            {
                if (!_DeviceWidget.GetItem("IFTHARTSlaveAddressNickname").IsHot)
                {
                    DataItem IFTHARTSlaveAddressNickname = _DeviceWidget.GetItem("IFTHARTSlaveAddressNickname");
                    _DeviceWidget.SetUserValue("IFTHARTSlaveAddressNickname", Device.Identity.Address);
                    _DeviceWidget.ClearHotItem("IFTHARTSlaveAddressNickname");
                }
            }
            // Both null checks guard the ToString below. A universal mode of "5" shows only
            // Hart5HART_Burst and hides EventNotification. Any other value, for example "7", shows
            // the three standard burst groups and the control. UserValueChanged and
            // DeviceValueChanged apply the same switch.
            if (_DeviceWidget.GetItem("HartUniversalMode") != null && _DeviceWidget.GetItem("HartUniversalMode").Value != null)
            {
                if (_DeviceWidget.GetItem("HartUniversalMode").Value.ToString() == "5")
                {
                    _DeviceWidget.ShowOrHideGroups(false, "HART_Burst", "HARTBurstMessage", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(true, "Hart5HART_Burst");
                    if (iProLinkControl1 != null)
                    {
                        _DeviceWidget.HideControl(iProLinkControl1); 
                    }
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, "HART_Burst", "HARTBurstMessage", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(false, "Hart5HART_Burst");
                    if (iProLinkControl1 != null)
                    {
                        _DeviceWidget.ShowControl(iProLinkControl1); 
                    }
                }
            }
            // Shows the HART info status only when the IsHart feature is enabled and the control
            // exists.
            ShowFlashMessage();
            if (Device.Identity.DeviceTypeCode == 57)
            {
                _DeviceWidget.HideGroup("HART_Burst");
                EnableorDisableDevid();
                return;                
            }
            else
            {
                EnableorDisableDevid();
                if (Device.Identity.DeviceTypeCode != 61)
                {
                    EnableDisableBurstItems();
                }
            }
        }

        /// <summary>
        /// Handles a user edit after the base handler has run. Each check below matches on the
        /// edited item's name, so one edit can trigger at most one of the name-specific branches.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Byte order propagation applies only to these device types and only on the serial RTU
            // Modbus connection type.
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 78|| Device.Identity.DeviceTypeCode == 76 
                || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
            {
                if (Device.DataSource.Identity.ConnectionType == "galravio.modbus.serial.rtu")
                {
                    SetHotItems(eventArgs);
                 }
            }
            
            if (eventArgs.Item.Name == "HartUniversalMode")
            {
                if (eventArgs.Item.Value.ToString() == "5")
                {
                    _DeviceWidget.ShowOrHideGroups(false, "HART_Burst", "HARTBurstMessage", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(true, "Hart5HART_Burst");
                    IProLinkControl iProLinkControl1;
                    iProLinkControl1 = _DeviceWidget.GetControl("EventNotification");
                   if (iProLinkControl1 != null)
                    {
                        _DeviceWidget.HideControl(iProLinkControl1);
                    }
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, "HART_Burst", "HARTBurstMessage", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(false, "Hart5HART_Burst");
                    IProLinkControl iProLinkControl1;
                    iProLinkControl1 = _DeviceWidget.GetControl("EventNotification");
                    if (iProLinkControl1 != null)
                    {
                        _DeviceWidget.ShowControl(iProLinkControl1);
                    }
                }
            }
            // A nickname of "0" sets Bell202HARTLoopCurrentMode to 1. Any other nickname, for
            // example "3", sets it to 0, but only if that item exists on the widget. In both cases
            // the loop current item is marked hot so it goes out with the edit.
            if (eventArgs.Item.Name == "HARTSlaveAddressNickname")
            {
                var data = _DeviceWidget.GetItemValue("Bell202HARTLoopCurrentMode");
                if (eventArgs.Item.Value.ToString() == "0")
                {
                    _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 1);
                    _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                }
                else if (_DeviceWidget.GetItem("Bell202HARTLoopCurrentMode") != null)
                {
                    _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 0);
                    _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                }
            }
            // A burst command change can show or hide the burst variables, because command 33 is
            // the case that exposes them.
            if (eventArgs.Item.Name == "BurstCommand")
            {
                EnableDisableBurstItems();
            }
        }

        /// <summary>
        /// A TCP or RS485 single precision value other than "4" is copied into the general single
        /// precision item and marked hot. A double precision value other than "8" is copied to the
        /// general double item. "4" and "8" are the values EnableDisableItems seeds into empty port
        /// items, and they are never copied. ClearScreenHotItems then runs for every edit.
        /// </summary>
        private void SetHotItems(DataItemEventArgs eventArgs)
        {
            if (eventArgs != null && eventArgs.Item != null)
            {
                if (eventArgs.Item.Name == FloatbyteorderTCP || eventArgs.Item.Name == FloatbyteorderRS485)
                {
                    if (eventArgs.Item.Value.ToString() != "4")
                    {
                        _DeviceWidget.SetValue(FloatbyteOrder, eventArgs.Item.Value);
                        _DeviceWidget.SetHotItem(FloatbyteOrder);
                    }
                }
                if (eventArgs.Item.Name == DoubleFloatOrderTCP || eventArgs.Item.Name == DoubleFloatOrderRS485)
                {
                    if (eventArgs.Item.Value.ToString() != "8")
                    {
                        _DeviceWidget.SetValue(DoubleFloatbyteOrder, eventArgs.Item.Value);
                        _DeviceWidget.SetHotItem(DoubleFloatbyteOrder);
                    }
                }
                ClearScreenHotItems(eventArgs);


            }
        }
        /// <summary>
        /// When the edited port value equals the item's device value, this clears the hot flag on
        /// the matching general item, undoing the mark SetHotItems may just have set. Items with
        /// other names are ignored.
        /// </summary>
        private void ClearScreenHotItems(DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.Name == FloatbyteorderTCP || eventArgs.Item.Name == FloatbyteorderRS485)
            {
                if (eventArgs.Item.Value == eventArgs.Item.DeviceValue)
                {
                    _DeviceWidget.ClearHotItem(FloatbyteOrder);
                }
            }
            if (eventArgs.Item.Name == DoubleFloatOrderTCP || eventArgs.Item.Name == DoubleFloatOrderRS485)
            {
                if (eventArgs.Item.Value == eventArgs.Item.DeviceValue)
                {
                    _DeviceWidget.ClearHotItem(DoubleFloatbyteOrder);
                }

            }
        }
        /// <summary>
        /// Reads the Int32 form of the device ID first and falls back to the plain form when the
        /// result is null, empty or whitespace. All three ID items are enabled only when the value
        /// is "0" and the IsHart feature is off; any other value, for example "12", disables all
        /// three.
        /// </summary>
        private void EnableorDisableDevid()
        {
            string s = string.Empty;
            s = Device.ReadValue<string>("700HartDevID_700_Int32");

            if (string.IsNullOrWhiteSpace(s))
            {
                s = Device.ReadValue<string>("700HartDevID");
            }
            if (s == "0" && !Device.IsFeatureEnabled("IsHart"))
            {
                _DeviceWidget.EnableItem("700HartDevID_700");
                _DeviceWidget.EnableItem("700HartDevID");
                _DeviceWidget.EnableItem("700HartDevID_700_Int32");
            }
            else
            {
                _DeviceWidget.DisableItem("700HartDevID_700");
                _DeviceWidget.DisableItem("700HartDevID");
                _DeviceWidget.DisableItem("700HartDevID_700_Int32");
            }
        }
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the burst block runs when universal mode is
        /// "5" or when the device type is in the listed set, whatever the mode.
        /// </summary>
        private void EnableDisableBurstItems()
        {

            int dtc = Device.Identity.DeviceTypeCode;
            var item = _DeviceWidget.GetItem("HartUniversalMode");
            if (item != null && item.Value != null && item.Value.ToString() == "5" || (Device.Identity.DeviceTypeCode == 65 || Device.Identity.DeviceTypeCode == 58 || Device.Identity.DeviceTypeCode == 22 || Device.Identity.DeviceTypeCode == 58 || Device.Identity.DeviceTypeCode == 998 || Device.Identity.DeviceTypeCode == 52))
            {
                var item1 = _DeviceWidget.GetItem("EnableHARTBurstMode");
                
                // EnableHARTBurstMode may hold "0"/"1" text, mapped directly to false/true. Any
                // other value goes through Convert.ToBoolean, for example "True" gives true. A
                // missing item or value leaves it false.
                bool isBoolean = false;
                if (item1 != null && item1.Value != null)
                {
                    if (item1.Value.ToString() == "0" || item1.Value.ToString() == "1")
                    {
                        isBoolean = item1.Value.ToString() == "1" ? true : false;
                    }
                    else
                    {
                        isBoolean = Convert.ToBoolean(item1.Value);
                    }
                }

                // With no burst mode value, the command and the four variables are disabled, but
                // the variables stay visible.
                if ((item1 == null) || (item1.Value == null))
                {
                    _DeviceWidget.DisableItems("BurstCommand", "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                    _DeviceWidget.ShowOrHideItems(true, "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstCommand");
                    var item3 = _DeviceWidget.GetItem("BurstCommand");
                    // Burst command 33 with burst mode on shows and enables the four variables.
                    // With burst mode off, the command is disabled and the variables hidden. Any
                    // other command hides the variables and leaves the command enabled only when
                    // burst mode is on.
                    if (item3 != null && item3.Value != null && Convert.ToInt32(item3.Value) == 33)
                    {
                        if (isBoolean)
                        {
                            _DeviceWidget.ShowOrHideItems(true, "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                            _DeviceWidget.EnableItems("BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                        }
                        else
                        {
                            _DeviceWidget.DisableItems("BurstCommand");
                            _DeviceWidget.ShowOrHideItems(false, "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                        }
                    }
                    else
                    {
                        _DeviceWidget.ShowOrHideItems(false, "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                        if (isBoolean)
                        {
                            _DeviceWidget.EnableItem("BurstCommand");
                        }
                        else
                        {
                            _DeviceWidget.ShowOrHideItems(false, "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                            _DeviceWidget.DisableItems("BurstCommand");
                        }
                    }
                }

            }
            // Runs after the burst block for every device. Type 37 with the Batcher feature hides
            // both HART groups, overriding anything shown above.
            if (dtc == 37 && Device.IsFeatureEnabled("Batcher"))
            {
                _DeviceWidget.HideGroup("HART_General");
                _DeviceWidget.HideGroup("HART_Burst");
            }
        }
        private void ShowFlashMessage()
        {
             // Looked up again on each call, so the field always reflects the control present at
             // the last refresh.
             _statusControl = _DeviceWidget.GetControl("HartMessage") as IProLinkStatusControl;
                if (Device.IsFeatureEnabled("IsHart") && (_statusControl != null))
                {
                    _statusControl.SetStatus("HartMessageInfo");
                }

        }

        /// <summary>
        /// Applies the universal mode group switch when the value changes on the device side, so
        /// the layout follows device updates as well as user edits.
        /// </summary>
        public override void DeviceValueChanged(object sender, Core.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "HartUniversalMode")
            {
                if (eventArgs.Item.Value.ToString() == "5")
                {
                    _DeviceWidget.ShowOrHideGroups(false, "HART_Burst", "HARTBurstMessage", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(true, "Hart5HART_Burst");
                    IProLinkControl iProLinkControl1;
                    iProLinkControl1 = _DeviceWidget.GetControl("EventNotification");
                    if (iProLinkControl1 != null)
                    {
                        _DeviceWidget.HideControl(iProLinkControl1);
                    }
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, "HART_Burst", "HARTBurstMessage", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(false, "Hart5HART_Burst");
                    IProLinkControl iProLinkControl1;
                    iProLinkControl1 = _DeviceWidget.GetControl("EventNotification");
                    if (iProLinkControl1 != null)
                    {
                        _DeviceWidget.ShowControl(iProLinkControl1);
                    }
                }
            }

        }


        /// <summary>
        /// Acts only when DisableModbusASCIISupport has a value and the ModbusASCIIEnabledNote
        /// control is a ProLinkStaticTextBlock. A value of 0 selects the "enable" resource strings
        /// and any nonzero value the others. Types 70 and 71 use a plain string, and 76, 79 and 82
        /// use a formatted one. Every other type gets ModbusASCIIDisabledNote in both cases.
        /// </summary>
        private void HideOrShowModbusASCIINoteMessage()
        {

            DataItem isModbusAsciiDisabled = _DeviceWidget.GetItem("DisableModbusASCIISupport");
            if (isModbusAsciiDisabled != null && isModbusAsciiDisabled.Value != null)
            {
                IProLinkControl dm = _DeviceWidget.GetControl("ModbusASCIIEnabledNote");
                if (dm != null)
                {
                    ProLinkStaticTextBlock proLinkStaticTextBlock = dm as ProLinkStaticTextBlock;
                    if (proLinkStaticTextBlock != null)
                    {
                        if (Convert.ToInt16(isModbusAsciiDisabled.Value) == 0)
                        {
                            switch (Device.Identity.DeviceTypeCode)
                            {
                                case 70:
                                case 71:
                                    proLinkStaticTextBlock.SetLabelText(Device.ResourceProvider.GetString("modbusconnectionAsciiMessageEnablelabel"));
                                    break;
                                case 76:
                                case 79:
                                case 82:
                                    // Only 79 maps to "1600". Types 76 and 82 both fill the format
                                    // placeholder with "4700".
                                    string devType = Device.Identity.DeviceTypeCode == 79 ? "1600" : "4700";
                                    proLinkStaticTextBlock.SetLabelText(string.Format(Device.ResourceProvider.GetString("modbusconnectionAsciiMessageEnablelabel_4700"), devType));
                                    break;
                                default:
                                    proLinkStaticTextBlock.SetLabelText(Device.ResourceProvider.GetString("ModbusASCIIDisabledNote"));
                                    break;
                            }
                            
                        }
                        else
                        {
                            switch (Device.Identity.DeviceTypeCode)
                            {
                                case 70:
                                case 71:
                                    proLinkStaticTextBlock.SetLabelText(Device.ResourceProvider.GetString("modbusconnectionAsciiMessagelabel"));
                                    break;
                                case 76:
                                case 79:
                                case 82:
                                    string devType = Device.Identity.DeviceTypeCode == 79 ? "1600" : "4700";
                                    proLinkStaticTextBlock.SetLabelText(string.Format(Device.ResourceProvider.GetString("modbusconnectionAsciiMessagelabel_4700"), devType));
                                    break;
                                default:
                                    proLinkStaticTextBlock.SetLabelText(Device.ResourceProvider.GetString("ModbusASCIIDisabledNote"));
                                    break;
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses one of three layouts. RS485 port items or TCP port items are shown with the
        /// general items hidden, or, in every other case, all six port items are hidden and the
        /// general items stay visible. The as casts leave a variable null when the item is missing
        /// or not an EnumDataItem.
        /// </summary>
        private void EnableDisableItems()
        {
            object modemType;
            var FloatByteUSBPort = _DeviceWidget.GetItem(FloatbyteorderUSB) as EnumDataItem;
            var FloatbyteorderRS485Port = _DeviceWidget.GetItem(FloatbyteorderRS485) as EnumDataItem;
            var DoubleFloatOrderUSBPort = _DeviceWidget.GetItem(DoubleFloatOrderUSB) as EnumDataItem;
            var DoubleFloatOrderRS485Port = _DeviceWidget.GetItem(DoubleFloatOrderRS485) as EnumDataItem;
            var FloatByteCode = _DeviceWidget.GetItem(FloatbyteOrder) as EnumDataItem;
            var DoubleFloatByteCode = _DeviceWidget.GetItem(DoubleFloatbyteOrder) as EnumDataItem;
            var FloatByteTCP = _DeviceWidget.GetItem(FloatbyteorderTCP) as EnumDataItem;
            var DoubleFloatByteTCP = _DeviceWidget.GetItem(DoubleFloatOrderTCP) as EnumDataItem;
            // When the identity has no ModemType entry, modemType stays null, which is why each
            // branch tests it before calling ToString.
            Device.DataSource.Identity.TryGetValue("ModemType", out modemType);
            // First layout applies to type 70 at software revision 130, 200 or 210, or to types 76
            // and 82, on a serial RTU connection through a "5700USB" modem. The general items are
            // hidden, and empty RS485 port items are seeded with "4" and "8".
            if ((Device.Identity.DeviceTypeCode == 70 && (Device.DataSource.Identity.SoftwareRevision.Equals(130) || Device.DataSource.Identity.SoftwareRevision.Equals(200) || Device.DataSource.Identity.SoftwareRevision.Equals(210))
                || (Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 82)) && Device.DataSource.Identity.ConnectionType == "galravio.modbus.serial.rtu" && modemType != null && modemType.ToString() == "5700USB")
            {
                _DeviceWidget.HideItem(FloatByteCode);
                _DeviceWidget.HideItem(DoubleFloatByteCode);
                if (FloatbyteorderRS485Port.Value == null)
                {
                    FloatbyteorderRS485Port.SetEnumCurrentDataItem("4");
                }
                if (DoubleFloatOrderRS485Port.Value == null)
                {
                    DoubleFloatOrderRS485Port.SetEnumCurrentDataItem("8");
                }

            }
            else if (modemType != null && ((Device.Identity.DeviceTypeCode == 72 && modemType.ToString() == "5700USB")
                || Device.Identity.DeviceTypeCode == 78 && modemType.ToString() == "RS485USB") && Device.DataSource.Identity.ConnectionType == "galravio.modbus.serial.rtu")
            {
                _DeviceWidget.HideItem(FloatByteCode);
                _DeviceWidget.HideItem(DoubleFloatByteCode);
                if (FloatByteTCP.Value == null)
                {
                    FloatByteTCP.SetEnumCurrentDataItem("4");
                }
                if (DoubleFloatByteTCP.Value == null)
                {
                    DoubleFloatByteTCP.SetEnumCurrentDataItem("8");
                }
            }
            else
            {
                // No matching device, modem or connection: all per-port items are hidden so only
                // the general byte order items remain.
                _DeviceWidget.HideItem(FloatByteUSBPort);
                _DeviceWidget.HideItem(FloatbyteorderRS485Port);
                _DeviceWidget.HideItem(DoubleFloatOrderUSBPort);
                _DeviceWidget.HideItem(DoubleFloatOrderRS485Port);
                _DeviceWidget.HideItem(FloatByteTCP);
                _DeviceWidget.HideItem(DoubleFloatByteTCP);
            }
        }
        
    }
}
