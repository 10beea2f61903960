/*
 * Adapts the output levels screen to the connected device. Before items are read, it caches the
 * device type code and the software revision, dividing the revision by 10 for Modbus connections.
 * For listed type codes it then shows or hides the discrete output fields according to the channel
 * B or C type assignment read from the device. After reading, and for type code 58 only, it fills
 * the level-shifted 4-20 mA value and resets the measurement point selector to 0; later user
 * changes to that selector switch between the level-shifted and direct groups. Device changes to
 * one of three output variable code items subscribe the selected process variable and its unit,
 * and set the matching variable item.
 */
namespace ProLink.DeviceUI
{
    using System;
    using System.Collections.Generic;
    using Core;
    using Core.Client;
    using Core.Configuration;
    using NLog;

    /// <summary>
    /// This class is widget mediator for the Output Levels module
    /// </summary>
    public class OutputLevelsMediator : WidgetMediatorBase
    {
        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stays -1 until BeforeReadItems runs, so the type-58 handling in AfterReadItems and
        /// UserValueChanged does nothing before the first read.
        /// </summary>
        private int _deviceTypeCode = -1;

        /// <summary>
        /// Compared with 53 in ShowOrHideFields, after the Modbus division by 10 applied in
        /// BeforeReadItems.
        /// </summary>
        private int _swRevision = -1;

        /// <summary>
        /// refObject to store the process varaible custom Mapping with the item names
        /// </summary>
        private readonly Dictionary<string, string> _virtualDataItem;

        /// <summary>
        /// refObject to store the process varaible custom Mapping with the item group names in the UI design.
        /// </summary>
        private readonly Dictionary<string, string> _virtualDataItemGroup;

        /// <summary>
        /// convert value
        /// </summary>        
        private ConvertValue4_12_20 convertValue4_12_20 = new ConvertValue4_12_20();
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputLevelsMediator"/> class.
        /// </summary>
        /// <param name="name">The widget name.</param>
        /// <param name="dataConfiguration">The IDeviceWidget.</param>
        /// <param name="widgetDefinition">The widget definintion.</param>
        public OutputLevelsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            // Each output variable code item maps to the item that shows its value.
            // UpdateProcessVariable uses these keys to ignore all other items.
            this._virtualDataItem = new Dictionary<string, string>();
            this._virtualDataItem.Add(ItemNames.PrimaryMAOVariableCode, ItemNames.PrimaryMAOVariable);
            this._virtualDataItem.Add(ItemNames.SecondaryVariableCodeHART, ItemNames.SecondaryVariable);
            this._virtualDataItem.Add(ItemNames.FreqPulseOutputVariableCode, ItemNames.FreqPulseOutputVariable);
            this._virtualDataItemGroup = new Dictionary<string, string>();
            this._virtualDataItemGroup.Add(ItemNames.PrimaryMAOVariable, "Milliamp1");
            this._virtualDataItemGroup.Add(ItemNames.SecondaryVariable, "Milliamp2");
            this._virtualDataItemGroup.Add(ItemNames.FreqPulseOutputVariable, "Frequency");
        }

        /// <summary>
        /// This method is called by the framework before reading the items from the device.
        /// </summary>
        /// <param name="itemsToReadCollection">Items collection to be read from the device.</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            try
            {
                this._deviceTypeCode = this.Device.Identity.DeviceTypeCode;

                if (Device.IsFeatureEnabled(DeviceFeatures.IsModbus))
                {
                    // Integer division drops the last digit: a Modbus revision of 534 becomes 53,
                    // which is the value ShowOrHideFields checks against.
                    this._swRevision = this.Device.Identity.SoftwareRevision / 10;
                }
                else
                {
                    this._swRevision = this.Device.Identity.SoftwareRevision;
                }

                // Only the ShowOrHideFields cases 42, 52, 39, 41 and 37 read anything. For 51 and
                // 58 no case matches, so both flags stay false and the discrete output items and
                // their group are hidden.
                if (this._deviceTypeCode == 37 || this._deviceTypeCode == 39 || this._deviceTypeCode == 41 || this._deviceTypeCode == 42 || this._deviceTypeCode == 51 || this._deviceTypeCode == 52 || this._deviceTypeCode == 58)
                {
                    this.ShowOrHideFields();
                }

                if (this._deviceTypeCode == 36 || this._deviceTypeCode == 38 || this._deviceTypeCode == 22 || this._deviceTypeCode == 65)
                {
                    this.ShowOrHideOutputLevels3000Fields();
                }
            }
            catch (Exception exception)
            {
                // Any exception in this block is logged by its message only and is not rethrown,
                // so reading goes ahead. Fields set before the exception keep their new values.
                log.Error(exception.Message);
            }
        }

        /// <summary>
        /// Called after items are read from the device
        /// </summary>
        /// <param name="source">The object calling this method.</param>
        /// <param name="eventArgs">object containing the eventArgs.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // For type 58, the level-shifted value is refreshed after every read and the
            // measurement point selector is set back to 0.
            if (this._deviceTypeCode == 58)
            {
                this.Update2200SLevelItem();
                this._DeviceWidget.SetValue(ItemNames.DefinemAmeasurementpoint, 0);
            }
        }

        /// <summary>
        /// This will get called when the user changes a value in the User Interface
        /// </summary>
        /// <param name="sender">object raising the event</param>
        /// <param name="eventArgs">The DataItemChangedEventArgs containg the datai item.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (this._deviceTypeCode == 58)
            {
                if (eventArgs.Item.Name == ItemNames.DefinemAmeasurementpoint)
                {
                    // OOR_Low shows both groups, OOR_Direct shows only the 12-20 mA direct group,
                    // and OOR_None shows only the level-shifted group. Any other value leaves
                    // visibility unchanged.
                    if (Convert.ToInt32(eventArgs.Item.Value) == (int)ScalingMethod.OOR_Low)
                    {
                        this._DeviceWidget.ShowGroup("4_20mA(Level_Shifted)");
                        this._DeviceWidget.ShowGroup("12_20mA_Direct");
                    }
                    else if (Convert.ToInt32(eventArgs.Item.Value) == (int)ScalingMethod.OOR_Direct)
                    {
                        this._DeviceWidget.HideGroup("4_20mA(Level_Shifted)");
                        this._DeviceWidget.ShowGroup("12_20mA_Direct");
                    }
                    else if (Convert.ToInt32(eventArgs.Item.Value) == (int)ScalingMethod.OOR_None)
                    {
                        this._DeviceWidget.HideGroup("12_20mA_Direct");
                        this._DeviceWidget.ShowGroup("4_20mA(Level_Shifted)");
                    }

                    // The selector's hot flag is cleared after the groups are switched, so
                    // choosing a view does not leave the selector among the widget's hot items.
                    this._DeviceWidget.ClearHotItem(ItemNames.DefinemAmeasurementpoint);
                }
            }
        }

        /// <summary>
        /// This method will get called when the process variable is changed.
        /// </summary>
        /// <param name="item">Data Item.</param>
        private void UpdateProcessVariable(DataItem item)
        {
            try
            {
                // Items not keyed in _virtualDataItem are ignored. For a code item, its value is
                // replaced by an int read from the device, and the value returned by
                // UpdateProcessVariableInfo is written to the matching item. Any exception is
                // logged and swallowed.
                string itemName = item.Name;
                if (this._virtualDataItem.ContainsKey(itemName))
                {
                    string virtualItemName = this._virtualDataItem[itemName];
                    if (this._virtualDataItemGroup.ContainsKey(virtualItemName))
                    {
                        string itemGroupName = this._virtualDataItemGroup[virtualItemName];
                        item.Value = Device.ReadValue<int>(itemName);
                        double unitValue = this.UpdateProcessVariableInfo(item.Value);
                        if (virtualItemName == ItemNames.PrimaryMAOVariable)
                        {
                            this._DeviceWidget.SetValue(ItemNames.PrimaryMAOVariable, unitValue);
                        }

                        if (virtualItemName == ItemNames.SecondaryVariable)
                        {
                            this._DeviceWidget.SetValue(ItemNames.SecondaryVariable, unitValue);
                        }

                        if (virtualItemName == ItemNames.FreqPulseOutputVariable)
                        {
                            this._DeviceWidget.SetValue(ItemNames.FreqPulseOutputVariable, unitValue);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.log.Error(exception.Message);
            }
        }

        /// <summary>
        /// This will get called when the device item value is changed.
        /// </summary>
        /// <param name="sender">device item value change event raiser</param>
        /// <param name="eventArgs">event argument passed to the event</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Every device value change passes through here; UpdateProcessVariable filters by item
            // name.
            this.UpdateProcessVariable(eventArgs.Item);
        }

        /// <summary>
        /// This method will Update the UI with low value and high value of the Selected PV.
        /// </summary>
        /// <param name="pvCode">PV Code has been selected.</param>
        /// <returns>return the value as a object type</returns>
        private double UpdateProcessVariableInfo(object pvCode)
        {
            int code = Convert.ToInt32(pvCode);
            string selectedPvName = string.Empty;
            // All three code items are matched against the enumeration of PrimaryMAOVariableCode.
            // If that item is absent or is not an EnumDataItem, the null reference throws, and the
            // catch in UpdateProcessVariable logs it.
            foreach (EnumItem item in (this._DeviceWidget.GetItem(ItemNames.PrimaryMAOVariableCode) as EnumDataItem).Enumeration)
            {
                // Only the first entry whose value equals the code is used, and the method returns
                // inside the loop. Example: if the code matches an entry whose widget item has a
                // Unit element, the entry and its unit item are subscribed and 0 is returned; a
                // DriveGain entry is subscribed and 0 is returned without any unit.
                if (code == Convert.ToInt32(item.Value))
                {
                    this._DeviceWidget.SubscribeItem(new Core.Item(new ItemIdentifier(item.Name)));
                    if (item.Name != "DriveGain")
                    {
                        DataItem dataItem = this._DeviceWidget.GetItem(item.Name);
                        if (dataItem != null)
                        {
                            DataItemDefinition definition = dataItem.Definition;
                            if (definition.ContainsElement("Unit"))
                            {
                                ElementDefinition element = definition.GetElement("Unit") as ElementDefinition;
                                this._DeviceWidget.SubscribeItem(new Core.Item(new ItemIdentifier(element.Value)));
                            }
                        }
                        else
                        {
                            // A device value is returned only on this path, when the widget has no
                            // item for the entry. The unit definition from the NDDA configuration
                            // is subscribed alongside the item, and the item is read as a double.
                            NDDADataItemDefinition itemDefinition = Device.NDDADeviceConfiguration.GetUnitDefinitionForItem(item.Name);
                            this._DeviceWidget.SubscribeItem(new Core.Item(new ItemIdentifier(item.Name)));
                            this._DeviceWidget.SubscribeItem(new Core.Item(new ItemIdentifier(itemDefinition.Name)));
                            return Device.ReadValue<double>(item.Name);
                        }
                    }

                    return 0;
                }
            }

            // No matching entry gives 0.
            return 0;
        }

        private void ShowOrHideFields()
        {
            object tempObject = null;
            object tempObject1 = null;
            int discreteOutputEvent = 1;
            // The channel type assignment value that turns on the discrete output display; each
            // case below compares against it.
            int discreteOutputEventOrBatchHold = 4;
            bool isDiscreteBAssignmentEnabled = false;
            bool isDiscreteCAssignmentEnabled = false;

            // Types 42, 52 and 57 always check channel B. Types 39 and 41 check channel B, and
            // type 37 checks channel C, only from revision 53 on. Other types keep both flags
            // false. Read status is ignored, and Convert.ToInt32 turns a null result into 0.
            switch (this._deviceTypeCode)
            {
                case 42:
                case 52:
                case 57:
                    {
                        Device.Read(ItemNames.OutputChannelBTypeAssignment, out tempObject);
                        isDiscreteBAssignmentEnabled = Convert.ToInt32(tempObject) == discreteOutputEventOrBatchHold;
                        break;
                    }

                case 39:
                case 41:
                    {
                        if (this._swRevision >= 53)
                        {
                            Device.Read(ItemNames.OutputChannelBTypeAssignment, out tempObject);
                            isDiscreteBAssignmentEnabled = Convert.ToInt32(tempObject) == discreteOutputEventOrBatchHold;
                        }

                        break;
                    }

                case 37:
                    {
                        if (this._swRevision >= 53)
                        {
                            Device.Read(ItemNames.OutputChannelCTypeAssignment, out tempObject1);
                            isDiscreteCAssignmentEnabled = Convert.ToInt32(tempObject1) == discreteOutputEventOrBatchHold;
                        }

                        break;
                    }
            }

            // Each assignment item is shown only for its own channel, while the shared status
            // group is shown if either channel is enabled.
            this._DeviceWidget.ShowOrHideItems(isDiscreteBAssignmentEnabled, ItemNames.DiscreteOutput1Assignment);
            this._DeviceWidget.ShowOrHideItems(isDiscreteCAssignmentEnabled, ItemNames.DiscreteOutput2Assignment);

            if (isDiscreteBAssignmentEnabled || isDiscreteCAssignmentEnabled)
            {
                this._DeviceWidget.ShowGroup("DiscreteOutputStatus");
            }
            else
            {
                this._DeviceWidget.HideGroup("DiscreteOutputStatus");
            }
        }

        private void ShowOrHideOutputLevels3000Fields()
        {
            Device.ReadValue<int>(ItemNames.OutputChannelBTypeAssignment);
            Device.ReadValue<int>(ItemNames.OutputOptionBoard);
            Device.ReadValue<int>(ItemNames.OutputChannelCTypeAssignment);
        }

        private void Update2200SLevelItem()
        {
            // Reads the actual milliamp output and converts it with Convert_To_4_20. The result is
            // stored as text with six decimals, so a converted value of 12.5 is stored as
            // "12.500000", with the current culture's separator.
            double currentValue = Device.ReadValue<double>(ItemNames.PrimarymAOutputActual);
            string tempObject = string.Format("{0:0.000000}", this.convertValue4_12_20.Convert_To_4_20(currentValue));
            this._DeviceWidget.SetValue(ItemNames.Level_Shifted_4_20mASetOutputTo, tempObject);
        }
    }
}
