/*
 * Writes the edited ("hot") values of a slot-configuration property grid to the device. Execute
 * takes the hot items, stops if DeathByStupidity() fails, saves the chosen assembly type to
 * settings, and rewrites combo labels through UpdatePVComboBoxText or UpdateComboBoxText. It then
 * adjusts each slot value, writes the values, and marks unresolved combos through
 * ChangeToHotState. UpdateComboBoxText looks up Modbus address definitions in one of two places:
 * the live data source, or _ModbusConfiguration. _ModbusConfiguration is loaded once by
 * LoadModbusConfiguration and searched by GetModbusAddressInfomation.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using NLog;
using ProLink.MessageBox;
using ProLink.DA.Modbus;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Handles the slot screens named "ProcessVariableSlotType2PropertyGridWidget" and
    /// "ConfigurableSlotType1PropertyGridWidget"; any other widget name gets no label rewriting but
    /// still goes through the value adjustment.
    /// </summary>
    public class ConfigurableSlotWriteOperation : WriteHotItemsOperation
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Modbus configuration read from the device definition's serial data source; used only
        /// when the device lacks the "IsModbus" feature, and stays null until
        /// LoadModbusConfiguration succeeds in creating it.
        /// </summary>
        public Configuration _ModbusConfiguration;
        public ConfigurableSlotWriteOperation(IDeviceWidget DeviceDataConfiguration): base(DeviceDataConfiguration)
        {

        }
        /// <summary>
        /// Returns true when there is nothing to write or the write succeeds; returns false if
        /// DeathByStupidity() fails or the final write status is bad.
        /// </summary>
        public override bool Execute()
        {
            ItemValueCollection collItems = _DeviceWidget.GetHotItems();
            ItemValueCollection collItems2 = new ItemValueCollection();
            ItemCollection collItems1 = new ItemCollection();
            StatusCode _StatusCode = StatusCode.Good;
            if (collItems.Count == 0)
            {
                return true;
            }

            if (!(DeathByStupidity()))
            {
                return false;
            }

            _DeviceWidget.ClearHotItemsBySource("Screen");

            // The PV widget stores its assembly type under "ProcessVariableAssemblyType"; every
            // other widget stores it under "ConfigureInputAssemblyType", in the
            // "SlotConfiguration" section.
            if (_DeviceWidget.Name == "ProcessVariableSlotType2PropertyGridWidget")
            {
                string ConfigureAssemblyTypeNames = Convert.ToString(_DeviceWidget.GetValue("ProcessVariableAssemblyType"));
                ProLinkSettings.SetValue("SlotConfiguration", "ProcessVariableAssemblyType", ConfigureAssemblyTypeNames);
            }
            else
            {
                string ConfigureAssemblyTypeNames = Convert.ToString(_DeviceWidget.GetValue("ConfigureInputAssemblyType"));
                ProLinkSettings.SetValue("SlotConfiguration", "ConfigureInputAssemblyType", ConfigureAssemblyTypeNames); 
            }

            // Labels are rewritten before the values are decremented, so they are built from the
            // number the user sees in the combo, not the value sent to the device.
            if (_DeviceWidget.Name == "ProcessVariableSlotType2PropertyGridWidget" && !Device.IsFeatureEnabled("IsHart"))
            {
                UpdatePVComboBoxText(collItems);
            }
            else if (_DeviceWidget.Name == "ConfigurableSlotType1PropertyGridWidget")
            {
                UpdateComboBoxText(collItems);
            }
            
            foreach (ItemValue _ItemValue in collItems)
            {
                if (_ItemValue.Value != null)
                {
                    // Assembly type items were saved to settings above and are never written to
                    // the device.
                    if (!(_ItemValue.Name == "ConfigureInputAssemblyType" || _ItemValue.Name == "ProcessVariableAssemblyType"))
                    {
                        //For ProcessVariable Slot configurations - Do not decrement the values
                        if (!(_DeviceWidget.Name == "ProcessVariableSlotType2PropertyGridWidget" || _ItemValue.Name.Contains("ConfigurationSensorIndexSlot") || _ItemValue.Name == "SensorIndexSP" || _ItemValue.Name == "SensorIndexRTU"))
                        {
                            // Values shown to the user are one higher than what the device stores,
                            // so "12" is written as "11"; values on the PV screen and sensor index
                            // items are sent as entered.
                            int slotValue;
                            int.TryParse(_ItemValue.Value.ToString(), out slotValue);
                            // Check for the Slot Values not to be decremented.
                            switch (slotValue)
                            {
                                // These listed values are written unchanged, so a selected 250
                                // stays 250.
                                case 246:
                                case 250:
                                case 258:
                                case 248:
                                case 252:
                                case 260:
                                case 290:
                                case 418:
                                    break;
                                default:
                                    slotValue--;
                                    _ItemValue.Value = slotValue.ToString();
                                    break;
                            }
                        }
                        Item _myItem = new Item(_ItemValue);
                        collItems1.Add(_myItem);
                        collItems2.Add(_ItemValue);
                        // collItems2 keeps growing, so each pass writes every item added so far
                        // again; only the status of the last write is kept for the check below.
                        _StatusCode = _DeviceWidget.WriteHotItems(collItems2);
                    }
                }
            }

            // Runs whatever the write status was, so unresolved combos are flagged even after a
            // rejection.
            ChangeToHotState(collItems);

            if (!(StatusCode.IsGood(_StatusCode)))
            {
                StringBuilder msg = new StringBuilder();

                msg.Append(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue"));
                msg.Append("\r\n");

                if (!String.IsNullOrEmpty(_StatusCode.Message))
                {
                    String prefix = _DeviceWidget.Context.ResourceProvider.GetString("Device");
                    prefix += ": ";
                    bool first = true;
                    // Each line of the status message is looked up as a resource key. The first
                    // line is prefixed "Device: " and later lines get the same number of spaces,
                    // so "Device: " (8 characters) becomes 8 spaces and the lines align.
                    foreach (String m in _StatusCode.Message.Split(new String[] { "\r\n" }, StringSplitOptions.None))
                    {
                        msg.Append(prefix);
                        msg.Append(_DeviceWidget.Context.ResourceProvider.GetString(m));
                        msg.Append("\r\n");
                        if(first)
                        {
                            prefix = new String(' ', prefix.Length);
                            first = false;
                        } 
                    }
                }

                // The dialog adds the device's write-protection text and the current time after
                // the rejection details.
                ProlinkMessageBox.Show(
                    msg.ToString()
                    + "\n"
                    + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                    + " \n \n"
                    + DateTime.Now.ToString(),
                    _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Hand
                );
                return false;
            }
            else
            {
                _DeviceWidget.RefreshAsync();
                return true;
            }
        }
        /// <summary>
        /// For each item except the assembly types and the sensor index items, looks at its combo
        /// text. A text of digits only means no "N - label" text was found, so the data item is
        /// kept hot with status NotBad. An empty text is replaced with the raw value.
        /// </summary>
        public void ChangeToHotState(ItemValueCollection itemValues)
        {
            IProLinkControl ctrl;
            string cText = string.Empty;          

            foreach (ItemValue value in itemValues)
            {
                if (value.Name != "ConfigureInputAssemblyType" && value.Name != "ProcessVariableAssemblyType" && value.Name != "SensorIndexSP" && value.Name != "SensorIndexRTU")
                {

                    ctrl = _DeviceWidget.GetControl(value.Name) as SelectControl;

                    SelectControl c = ctrl as SelectControl;
                    cText = c.GetComboText();

                    if (cText != null && !String.IsNullOrEmpty(cText))
                    {
                        if (Regex.IsMatch(cText, @"^\d+$"))
                        {
                            DataItemBase dataItemBase = (DataItemBase)_DeviceWidget.GetItem(value.Name);
                            dataItemBase.IsHot = true;
                            dataItemBase.Status = IOStatus.NotBad;
                        }
                    }
                    else
                    {
                        c.Combotext(value.Value.ToString());
                    }                   
                    
                }
            }
        }
        /// <summary>
        /// For items whose name contains "ConfigurationIndexSlot" and whose combo shows only
        /// digits, finds the Modbus definition at that address. A match turns "7" into "7 - label";
        /// no match keeps the item hot with status NotBad.
        /// </summary>
        public void UpdateComboBoxText(ItemValueCollection valueCollection)
        {

            // _Id is read only on the IsModbus branch below, where the live data source's
            // configuration is used.
            ModbusDataSource _Id = ((Device)_DeviceWidget.Device).DataSource as ModbusDataSource;
            // Without the IsModbus feature, definitions come from the file configuration, which is
            // loaded on first need and reused by later calls.
            if (!Device.IsFeatureEnabled("IsModbus"))
            {
                if (_ModbusConfiguration == null)
                {
                    LoadModbusConfiguration();
                }
            }

           foreach (string name in valueCollection.Where(y => y.Name.Trim().Contains("ConfigurationIndexSlot")).Select(x => x.Name))
            {
                var ctrl = _DeviceWidget.GetControl(name);
                if (ctrl != null)
                {
                    if (ctrl is SelectControl c)
                    {
                        string cText = c.GetComboText();
                        Regex Digit = new Regex(@"^[0-9]+$");
                        if (Digit.IsMatch(cText))
                        {
                            int enumeration = 0;
                            if (int.TryParse(cText, out enumeration))
                            {
                                ModbusDataItemDefinition defn;
                                if (!Device.IsFeatureEnabled("IsModbus"))
                                {
                                   defn = GetModbusAddressInfomation(enumeration);
                                }
                                else
                                {
                                    defn = _Id.ModbusConfiguration.GetDataItemDefinitionAddress(enumeration);
                                }
                                if (defn != null)
                                {
                                    string displayName = String.Empty;
                                    // The definition's ToString() is the key for the device's data
                                    // item definition; its Label wins, and otherwise the key
                                    // itself is looked up as a resource.
                                    DataItemDefinition dataItemDefinition = Device.GetDataItemDefinition(defn.ToString());
                                    if (dataItemDefinition != null && !String.IsNullOrWhiteSpace(dataItemDefinition.Label))
                                    {
                                        displayName = Device.ResourceProvider.GetString(dataItemDefinition.Label);
                                    }
                                    else
                                    {
                                        displayName = Device.ResourceProvider.GetString(defn.ToString());
                                    }

                                    displayName = enumeration + " - " + displayName;
                                    c.Combotext(displayName);
                                }
                                else
                                {
                                    var dataitem = (DataItemBase)_DeviceWidget.GetItem(name);
                                    dataitem.IsHot = true;
                                    dataitem.Status = IOStatus.NotBad;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For every item except the assembly types, matches the numeric combo text against the
        /// "PVEnumeration" values. A match shows "N - label"; no match keeps the number and marks
        /// the item hot with status NotBad.
        /// </summary>
        private void UpdatePVComboBoxText(ItemValueCollection valueCollection)
        {
            int Value = 0;
            bool FlagSlotValue = false;
            foreach (string name in valueCollection.Select(x => x.Name))
            {
                if (!(name == "ConfigureInputAssemblyType" || name == "ProcessVariableAssemblyType"))
                {
                    var ctrl = _DeviceWidget.GetControl(name);
                    if (ctrl != null)
                    {
                        if (ctrl is SelectControl c)
                        {
                            string cText = c.GetComboText();
                            Regex Digit = new Regex(@"^[0-9]+$");
                            if (Digit.IsMatch(cText))
                            {
                                DataItem dataitem = this._DeviceWidget.GetItem(name);
                                // The comparison uses the parsed number, so "007" parses to 7,
                                // matches an entry valued "7", and shows "007 - label". Digits too
                                // large for int fail here and go to the else branch.
                                if (int.TryParse(cText, out Value))
                                {
                                    // Reset for each item so a match on an earlier item does not
                                    // hide a miss on this one.
                                    FlagSlotValue = false;
                                    var ItemDefn = ((Device)Device).NDDADeviceConfiguration.GetEnumeration("PVEnumeration").Children.OfType<EnumItemDefinition>();
                                    foreach (EnumItemDefinition Item in ItemDefn)
                                    {
                                        if (Value.ToString() == Item.Value)
                                        {
                                            string lblText = Device.ResourceProvider.GetString(Item.Label);
                                            lblText = cText + " - " + lblText;
                                            c.Combotext(lblText);
                                            FlagSlotValue = true;
                                            break;
                                        }
                                    }
                                    if (!FlagSlotValue)
                                    {
                                        c.Combotext(cText);
                                        dataitem.IsHot = true;
                                        dataitem.Status = IOStatus.NotBad;
                                    }
                                }
                                else
                                {
                                    dataitem.IsHot = true;
                                    dataitem.Status = IOStatus.NotBad;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first entry in "dataItemSection" whose Address equals the argument and whose
        /// DataType is not "Bool"; returns null when the configuration is not loaded, the section
        /// is absent or nothing matches.
        /// </summary>
        public ModbusDataItemDefinition GetModbusAddressInfomation(int address)
        {
            Section section = null;
            if (_ModbusConfiguration != null && _ModbusConfiguration.ContainsElement("dataItemSection"))
            {
                section = _ModbusConfiguration.GetSection("dataItemSection");
            }

            if (section != null)
            {
                foreach (IConfigurationElement item in section.Children)
                {
                    ModbusDataItemDefinition configDef = item as ModbusDataItemDefinition;
                    // Entries typed "Bool" at the same address are passed over, so only a non-Bool
                    // definition at that address can be returned.
                    if (configDef.Address == address && configDef.DataType != "Bool")
                    {
                        return configDef;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Finds the device definition for the device's identity, takes the first data source named
        /// for serial RTU or ASCII, and loads that source's configuration file into
        /// _ModbusConfiguration; failures are only logged.
        /// </summary>
        void LoadModbusConfiguration()
        {
            try
            {
                string séResourceName = null;
                if (((Device)_DeviceWidget.Device).Identity != null)
                {
                    DeviceDefinition dd = DeviceRegistry.Configuration.GetDeviceDefinition(((Device)_DeviceWidget.Device).Identity);
                    // First() throws when neither data source exists; the catch below logs it and
                    // the field stays null, so the load is tried again on the next call.
                    séResourceName = dd.DataSources.Children.Where(item => item.Name == "galravio.modbus.serial.rtu" || item.Name == "galravio.modbus.serial.ascii"
                                                                    ).Select(item => new { Name = item.Name }).First().Name;
                    if (séResourceName != null)
                    {
                        // The field is assigned before Load runs, so if Load throws, later calls
                        // see a non-null configuration and do not load it again.
                        _ModbusConfiguration = new Configuration();
                        DataSourceDefinition dsd = dd.GetDataSource(séResourceName);
                        _ModbusConfiguration.Load(dsd.ConfigurationPath);
                    }
                }

            }
            catch (Exception Ex)
            {
                log.Error("CalibrationOperations.cs :: ConfigurableSlotWriteOperation: LoadModbusConfiguration() " + Ex.Message);
            }
        }
    }
}
