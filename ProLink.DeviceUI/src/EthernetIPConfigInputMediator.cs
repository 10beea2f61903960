/*
 * Keeps a slot-configuration screen in step with the device: it shows or hides four layout
 * controls from a stored slot setting, and rewrites the displayed text of slot combo boxes as
 * "number - label". Read, write, subscribe and language-change events all go through
 * ReadScreenItems. Depending on the event source's widget name, they also go through one of two
 * combo updaters. The configuration-slot updater resolves each slot value to a Modbus data item
 * definition, taken from the Modbus data source or from a file loaded once into
 * _ModbusConfiguration; the process-variable updater resolves values through the PVEnumeration
 * enumeration. Values that resolve to nothing are shown as bare numbers, and their item is flagged
 * with an IOException status.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using NLog;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;

using ProLink.Controls;
using ProLink.Infrastructure;
using System.Windows.Forms;
using ProLink.DA.Modbus;
using System.IO;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Works on the _DeviceWidget and Device inherited from WidgetMediatorBase; every handler below
    /// reads and changes state through those two.
    /// </summary>
    public class EthernetIPConfigInputMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region fields
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set after the first AfterReadItems pass, so later reads reapply only the layouts and not
        /// the combo text; nothing in this class resets it.
        /// </summary>
        public bool IsItemsLoaded;
        /// <summary>
        /// Modbus definitions loaded from a file by LoadModbusConfiguration when the IsModbus
        /// feature is off; null until UpdateComboBoxText first needs it, then read by
        /// GetModbusAddressInfomation.
        /// </summary>
        public Configuration _ModbusConfiguration;
        #endregion

        #region constructor
        public EthernetIPConfigInputMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region methods

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // A language change only reapplies the layouts; combo labels are rebuilt only by the
            // read, write and subscribe handlers.
            Device.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            ReadScreenItems();
        }

        /// <summary>
        /// Method notifying that the subscribe operation has been accomplished.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            var source = sender as DeviceWidget;
            // Nothing happens while the subscribing widget is hot. Only the two slot widget names
            // trigger a combo update, and the process-variable one only when HART is not enabled.
            if (!source.IsHot)
            {
                if (source.Name == "ProcessVariableSlotType2PropertyGridWidget")
                {
                    if (!Device.IsFeatureEnabled("IsHart"))
                        UpdateComboBoxTextPV(source);
                }
                else if (source.Name == "ConfigurableSlotType1PropertyGridWidget")
                {
                    UpdateComboBoxText(source);
                }
            }
        }

        /// <summary>
        /// Method for notifying that the read operation has been completed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Layouts are reapplied on every read, but combo text is built only on the first read,
            // guarded by IsItemsLoaded.
            ReadScreenItems();
            var _source = source as DeviceWidget;
            if (!IsItemsLoaded)
            {
                if (_source.Name == "ProcessVariableSlotType2PropertyGridWidget")
                {
                    if (!Device.IsFeatureEnabled("IsHart"))
                        UpdateComboBoxTextPV(_source);
                }
                else if (_source.Name == "ConfigurableSlotType1PropertyGridWidget")
                {
                    UpdateComboBoxText(_source);
                }

                IsItemsLoaded = true;
            }
        }

        /// <summary>
        /// Method notifying a data item change in the device has been mapped to the UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            var _source = source as DeviceWidget;
            // After a write, the layouts and combo text are always refreshed with no IsItemsLoaded
            // guard, so a newly written slot value gets its label.
            ReadScreenItems();          
            if (_source.Name == "ProcessVariableSlotType2PropertyGridWidget")
            {
                if (!Device.IsFeatureEnabled("IsHart"))
                    UpdateComboBoxTextPV(_source);
            }
            else if (_source.Name == "ConfigurableSlotType1PropertyGridWidget")
            {
                UpdateComboBoxText(_source);
            }
        }

        /// <summary>
        /// For every bound item whose name contains ConfigurationIndexSlot, reads the device value
        /// and turns it into a Modbus address. It finds the definition at that address and writes
        /// the resulting label into the item's SelectControl. Items with no value, no control or a
        /// control that is not a SelectControl are left untouched.
        /// </summary>
        public void UpdateComboBoxText(DeviceWidget deviceWidget)
        {
            object value;
            ModbusDataSource ds = _DeviceWidget.Device.DataSource as ModbusDataSource;
            // The file-based configuration is loaded lazily, only when IsModbus is off and nothing
            // is loaded yet; with IsModbus on, the Modbus data source's own configuration is used
            // instead.
            if (!Device.IsFeatureEnabled("IsModbus") && _ModbusConfiguration == null)
            {
                LoadModbusConfiguration();
            }
            foreach (IDataItem item in deviceWidget.BindableItemCollection)
            {
                var dItem = item as DataItem;

                string selectedIndx;
                if (item.Name.Trim().Contains("ConfigurationIndexSlot"))
                {
                    Device.Read(item.Name, out value);
                    if (value != null)
                    {
                        // The device value is offset by one before use as the address: a stored 4
                        // looks up address 5 and yields text such as "5 - <label>".
                        int configurationIndex = Convert.ToInt32(value) + 1;
                        IProLinkControl control = _DeviceWidget.GetControl(item.Name); ;
                        if (control != null)
                        {
                            SelectControl outputConfig = control as SelectControl;
                            if (outputConfig != null)
                            {
                                // The round trip through TryParse succeeds because the text was
                                // produced from an int.
                                selectedIndx = configurationIndex.ToString();
                                int configIndex = 0;
                                if (int.TryParse(selectedIndx, out configIndex))
                                {
                                    ModbusDataItemDefinition definitionAddress;
                                    if (!Device.IsFeatureEnabled("IsModbus"))
                                    {
                                        definitionAddress = GetModbusAddressInfomation(configIndex);
                                    }
                                    else
                                    {
                                        definitionAddress = ds.ModbusConfiguration.GetDataItemDefinitionAddress(configIndex);
                                    }
                                    if (definitionAddress != null)
                                    {
                                        string XMTChanLabel = string.Empty;
                                        var Enumdata = dItem as EnumDataItem;
                                        // When the item's current enum value already names the
                                        // same definition, its display text is used as is, without
                                        // the number prefix.
                                        if (Enumdata.CurrentEnumDataValue != null && (Enumdata.CurrentEnumDataValue.Name == definitionAddress.Name))
                                        {
                                            XMTChanLabel = Enumdata.CurrentEnumDataValue.Text;
                                        }
                                        else
                                        {
                                            // Otherwise the label comes from the definition named
                                            // by the address definition's string form. A dynamic
                                            // label is preferred, then the static label, then a
                                            // resource lookup of that string itself; the number
                                            // prefix is added in all three cases.
                                            var definition = Device.GetDataItemDefinition(definitionAddress.ToString());
                                            if (definition != null && !string.IsNullOrEmpty(definition.DynamicLabel))
                                            {
                                                var dyn = _DeviceWidget.Device.GetDynamicLabel(definition.Name);
                                                XMTChanLabel = Device.ResourceProvider.GetString(dyn);
                                            }
                                            else if (definition != null && !string.IsNullOrWhiteSpace(definition.Label))
                                            {
                                                XMTChanLabel = Device.ResourceProvider.GetString(definition.Label);
                                            }
                                            else
                                            {
                                                XMTChanLabel = Device.ResourceProvider.GetString(definitionAddress.ToString());
                                            }
                                            XMTChanLabel = configIndex.ToString() + " - " + XMTChanLabel;
                                        }
                                        outputConfig.Combotext(XMTChanLabel);
                                    }
                                    else
                                    {
                                        // No non-Bool definition exists at that address, so the
                                        // bare number is shown and the item is marked hot with an
                                        // IOException status.
                                        var tem = _DeviceWidget.GetItem(item.Name);
                                        outputConfig.Combotext(configurationIndex.ToString());
                                        tem.IsHot = true;
                                        tem.Status = IOStatus.IOException;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each bound item whose name contains TransmitterVarIndexSlot or
        /// TransmitterVariableSlot, finds the PVEnumeration entry whose Value string equals the
        /// device value. That entry's label goes into the SelectControl. Items that are already hot
        /// are skipped.
        /// </summary>
        private void UpdateComboBoxTextPV(DeviceWidget deviceWidget)
        {
            object value;

            foreach (IDataItem item in deviceWidget.BindableItemCollection)
            {
                bool isFound = false;
                if (item.Name.Trim().Contains("TransmitterVarIndexSlot") || item.Name.Trim().Contains("TransmitterVariableSlot"))
                {
                    Device.Read(item.Name, out value);
                    if (value != null)
                    {
                        int varIndex = Convert.ToInt32(value);
                        IProLinkControl control = _DeviceWidget.GetControl(item.Name);
                        if (control != null)
                        {
                            SelectControl varIndexControl = control as SelectControl;
                            if (varIndexControl != null)
                            {
                                string transVarlabel = string.Empty;
                                var dataItem = _DeviceWidget.GetItem(item.Name);
                                if (dataItem != null && !dataItem.IsHot)
                                {
                                    // The enumeration is fetched per item, and the loop stops at
                                    // the first entry whose Value matches, so with duplicate
                                    // Values the earlier entry wins; for example, a device value
                                    // of 3 matches the entry whose Value is "3".
                                    var def = Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");

                                    foreach (var enumItem in def.Children.OfType<EnumItemDefinition>())
                                    {
                                        var enumdata = dataItem as EnumDataItem;
                                        var dynamicVariable = string.Empty;
                                        NDDADataItemDefinition itemDef = null;
                                        if (varIndex.ToString() == enumItem.Value)
                                        {
                                            itemDef = _DeviceWidget.Device.NDDADeviceConfiguration.GetDataItemTag(enumItem.Name);
                                            // A dynamic label on the entry's tag definition takes
                                            // priority and gets the number prefix, e.g. "3 -
                                            // <dynamic text>".
                                            if (itemDef != null && !string.IsNullOrEmpty(itemDef.DynamicLabel))
                                            {
                                                dynamicVariable = _DeviceWidget.Device.GetDynamicLabel(enumItem.Name);
                                                transVarlabel = Device.ResourceProvider.GetString(dynamicVariable);
                                                transVarlabel = varIndex.ToString() + " - " + transVarlabel;
                                            }
                                            // Without a dynamic label, this test chooses between
                                            // the item's current enum text, shown unprefixed, and
                                            // the entry's resource label prefixed with the number.
                                            if (enumdata.CurrentEnumDataValue != null && (enumdata.Value == dataItem.Value))
                                            {
                                                if (string.IsNullOrEmpty(transVarlabel))
                                                {
                                                    transVarlabel = enumdata.CurrentEnumDataValue.Text;
                                                }
                                            }
                                            else
                                            {
                                                if (string.IsNullOrEmpty(transVarlabel))
                                                {
                                                    transVarlabel = Device.ResourceProvider.GetString(enumItem.Label);
                                                    transVarlabel = varIndex.ToString() + " - " + transVarlabel;
                                                }
                                                
                                            }

                                            varIndexControl.Combotext(transVarlabel);
                                            isFound = true;
                                            break;
                                        }
                                    }
                                    // No entry matched, so the raw number is shown and the item is
                                    // flagged hot with IOException; while it stays hot, the IsHot
                                    // check above makes later passes leave it alone.
                                    if (!isFound)
                                    {
                                        varIndexControl.Combotext(varIndex.ToString());
                                        dataItem.IsHot = true;
                                        dataItem.Status = IOStatus.IOException;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the setting key from this mediator's own widget name, not the event source: the
        /// process-variable widget uses ProcessVariableAssemblyType, and any other uses
        /// ConfigureInputAssemblyType. The stored value sets that item and reveals layouts
        /// cumulatively: "0" shows Small only, "1" adds Medium, "2" adds Large, "3" shows all four.
        /// Any other string leaves the item and the layouts unchanged.
        /// </summary>
        private void ReadScreenItems()
        {
            string selectedConfig = string.Empty;
            string ListTextName = string.Empty;
            ListTextName = _DeviceWidget.Name == "ProcessVariableSlotType2PropertyGridWidget" ? "ProcessVariableAssemblyType" : "ConfigureInputAssemblyType";
            selectedConfig = ProLinkSettings.GetValue("SlotConfiguration", ListTextName, "0");

            IProLinkControl layout1Small = _DeviceWidget.GetControl("SmallLayout");
            IProLinkControl layout2Medium = _DeviceWidget.GetControl("MediumLayout");
            IProLinkControl layout3Large = _DeviceWidget.GetControl("LargeLayout");
            IProLinkControl layout4Extended = _DeviceWidget.GetControl("ExtendedLayout");

            switch (selectedConfig)
            {
                case "0":
                    _DeviceWidget.SetValue(ListTextName, 0);
                    _DeviceWidget.ShowControl(layout1Small);
                    _DeviceWidget.HideControl(layout2Medium);
                    _DeviceWidget.HideControl(layout3Large);
                    _DeviceWidget.HideControl(layout4Extended);
                    break;
                case "1":
                    _DeviceWidget.SetValue(ListTextName, 1);
                    _DeviceWidget.ShowControl(layout1Small);
                    _DeviceWidget.ShowControl(layout2Medium);
                    _DeviceWidget.HideControl(layout3Large);
                    _DeviceWidget.HideControl(layout4Extended);
                    break;
                case "2":
                    _DeviceWidget.SetValue(ListTextName, 2);
                    _DeviceWidget.ShowControl(layout1Small);
                    _DeviceWidget.ShowControl(layout2Medium);
                    _DeviceWidget.ShowControl(layout3Large);
                    _DeviceWidget.HideControl(layout4Extended);
                    break;
                case "3":
                    _DeviceWidget.SetValue(ListTextName, 3);
                    _DeviceWidget.ShowControl(layout1Small);
                    _DeviceWidget.ShowControl(layout2Medium);
                    _DeviceWidget.ShowControl(layout3Large);
                    _DeviceWidget.ShowControl(layout4Extended);
                    break;
            }
        }

        /// <summary>
        /// Returns the first child of dataItemSection whose Address equals the given value and
        /// whose DataType is not Bool. Returns null when nothing matches, when no configuration is
        /// loaded, or when the section is absent.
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
                foreach (var configElement in section.Children)
                {
                    ModbusDataItemDefinition dataItem = configElement as ModbusDataItemDefinition;
                    if (dataItem.Address == address && dataItem.DataType != "Bool") //exclude all bool items
                    {
                        return dataItem;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Takes the first data source of the device definition named galravio.modbus.serial.rtu or
        /// galravio.modbus.serial.ascii and loads its configuration file into _ModbusConfiguration.
        /// A device with no Identity loads nothing.
        /// </summary>
        private void LoadModbusConfiguration()
        {
            try
            {
                string dataSourceName = null;
                if (_DeviceWidget.Device.Identity != null)
                {
                    var deviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(_DeviceWidget.Device.Identity);
                    //find out what modbus config is for this connection
                    dataSourceName = (
                        from item in deviceDefinition.DataSources.Children
                        where item.Name == "galravio.modbus.serial.rtu" || item.Name == "galravio.modbus.serial.ascii"
                        select new { item.Name }
                        ).First().Name;
                    if (dataSourceName != null)
                    {
                        _ModbusConfiguration = new Configuration();
                        var dataSource = deviceDefinition.GetDataSource(dataSourceName);
                        _ModbusConfiguration.Load(dataSource.ConfigurationPath);
                    }
                }
            }
            catch (Exception er)
            {
                // Any failure is logged and swallowed, including First throwing when neither data
                // source exists. If it happens before the Configuration is created, the field
                // stays null and the next UpdateComboBoxText call tries again.
                log.Error("FlowConfigurationMediator.cs:: EthernetIPConfigInputMediator : LoadModbusConfiguration " + er.Message);
            }
        }

        #endregion
    }
}
