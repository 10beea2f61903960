/*
 * Builds the rows of a device data grid from a control definition and keeps them filled with live
 * values. The constructor turns each column definition's items into cell descriptors tagged with a
 * ColumnNValues property name, adds their parameters to the device's "DataGridVariables"
 * subscription and starts it. After Subscribe attaches the handler, each subscription event is
 * marshalled to the UI thread. There every cell finds or creates its row by RowName and writes a
 * resource label, an enumeration unit name or a formatted value into its column property. Format
 * and DateFormat turn raw values into display text, and UnSubscribe detaches the handler again.
 */
namespace ProLink.Controls
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;

    using System;
    using System.Text;

    using NLog;

    /// <summary>
    /// View model for the grid. ColumnValues holds the bound rows, and the cell list built once in
    /// the constructor drives every refresh that follows.
    /// </summary>
    public class ProLinkDataGridModelViewModel : BaseModel
    {
        #region Fields

        /// <summary>
        /// Subscription fetched from the device by name through GetOrCreateSubscription. The
        /// constructor checks it for null, and items are added only when not already present.
        /// Subscribe and UnSubscribe use it without a null check, so they need a non-null
        /// subscription.
        /// </summary>
        private readonly IDeviceDataSubscription DynamicLabelAssignmentSubscription;

        /// <summary>
        /// Turns label keys from the definition, and enumeration item labels, into display strings.
        /// </summary>
        private readonly IResourceProvider _ResourceProvider;

        /// <summary>
        /// Source of the subscription, the data item definitions, the configuration used for tag
        /// and enumeration lookups, and the identity type code that DateFormat uses to pick its
        /// base date.
        /// </summary>
        private readonly ClientNDDADevice Device;

        /// <summary>
        /// Backing list of rows. Rows are added in place by the event handler, so bound views see
        /// them through the collection's own change notifications.
        /// </summary>
        private ObservableCollection<ProLinkDataGridModel> _ColumnValues;

        /// <summary>
        /// Rows bound by the grid. Each row is keyed by RowName and carries up to fifteen
        /// ColumnNValues texts.
        /// </summary>
        public ObservableCollection<ProLinkDataGridModel> ColumnValues
        {
            get
            {
                return this._ColumnValues;
            }

            set
            {
                // Replacing the whole collection raises PropertyChanged so that bindings switch to
                // the new instance. Rows added later are reported by the collection itself.
                this._ColumnValues = value;
                this.OnPropertyChanged("ColumnValues");
            }
        }

        /// <summary>
        /// One descriptor per included column item, in column order and then item order. The event
        /// handler walks this list in the same order, so where two cells target the same row and
        /// column, the later one's value is the one that stays.
        /// </summary>
        private readonly List<CellModelComparer> _ColumnItemVariables = new List<CellModelComparer>();

        /// <summary>
        /// Reused buffer holding the current column's property name. It is cleared after each
        /// column.
        /// </summary>
        private readonly StringBuilder PropertyNameColumnItems = new StringBuilder();

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the cell list and prepares the subscription. The event handler is not attached
        /// here, so callers must call Subscribe before any values reach the grid.
        /// </summary>
        public ProLinkDataGridModelViewModel(IResourceProvider resourceProvider, ClientNDDADevice _Device, ControlDefinition Definition, IDeviceContext Context)
        {
            this.Device = _Device;
            this._ResourceProvider = resourceProvider;
            // Either fetches or creates the named subscription on the device. A null result skips
            // all setup below and leaves ColumnValues empty.
            this.DynamicLabelAssignmentSubscription = this.Device.GetOrCreateSubscription("DataGridVariables");

            // Set through the property so that bindings see an empty collection right away, even
            // when no subscription exists.
            this.ColumnValues = new ObservableCollection<ProLinkDataGridModel>();

            if (DynamicLabelAssignmentSubscription != null)
            {
                int Index = 0;
                // Only children of type ProLinkColumnDefinition count as columns. Any other child
                // types are skipped and use up no index, so the third column definition becomes
                // Column3Values.
                foreach (ProLinkColumnDefinition column in Definition.Children.OfType<ProLinkColumnDefinition>())
                {
                    // The index is incremented before use, so numbering starts at 1, which matches
                    // the "Column1Values" case in the handler.
                    Index++;
                    PropertyNameColumnItems.Append("Column" + Index.ToString() + "Values").ToString();
                    foreach (ProLinkColumnItemDefinition item in column.Children.OfType<ProLinkColumnItemDefinition>())
                    {
                        // An item is kept when it has no IncludeIf condition, or when the device's
                        // feature set matches that condition. Items that are left out never get a
                        // cell, a row or a subscription entry.
                        if (string.IsNullOrEmpty(item.IncludeIf) || Context.Device.IsFeatureSetMatch(item.IncludeIf))
                        {
                            // Captures everything the handler needs per cell: the row key, the
                            // parameter to display, the target column property, a fixed label, the
                            // unit and date flags, the data item for the unit lookup, and the
                            // format string.
                            this._ColumnItemVariables.Add(new CellModelComparer
                            {
                                RowName = item.RowName,
                                ParameterName = item.Name,
                                PropertyName = PropertyNameColumnItems.ToString(),
                                Label = item.label,
                                IsUnitText = item.IsUnitField,
                                IsDateField = item.IsDateField,
                                ParameterDataItem = item.DataItem,
                                FormatString = item.FormatString,
                                IncludeIf = item.IncludeIf
                            });
                        }
                    }

                    // Clearing here keeps each name from running on. Without it the second column
                    // would be named "Column1ValuesColumn2Values", which matches no case in the
                    // handler, so its cells would never be written.
                    PropertyNameColumnItems.Clear();
                }

                Index = 0;
                // Registers the parameter of each cell with the subscription. Parameters unknown
                // to the device configuration are not added.
                foreach (CellModelComparer cell in this._ColumnItemVariables)
                {
                    // A parameter is added only if the configuration has a data item tag for it.
                    // Cells whose parameter lacks a tag stay in the cell list and still get rows,
                    // but their value text is empty unless a label or unit applies.
                    if (this.Device.NDDADeviceConfiguration.GetDataItemTag(cell.ParameterName) != null)
                    {
                        Item item = new Item(cell.ParameterName);
                        // Several cells can name the same parameter, and the subscription may
                        // already hold items, so each name is added at most once.
                        if (!this.DynamicLabelAssignmentSubscription.ContainsItem(item.Name))
                        {
                            this.DynamicLabelAssignmentSubscription.AddItem(item);
                        }
                    }
                }

                // The subscription is started only when it holds at least one item. With no items
                // it stays idle, and the handler is never called from it.
                if (this.DynamicLabelAssignmentSubscription.GetItems().Count() >= 1)
                {
                    // Sets the subscription's publishing interval to 1 just before starting it.
                    this.DynamicLabelAssignmentSubscription.PublishingInterval = 1;
                    this.DynamicLabelAssignmentSubscription.Subscribe();
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the same collection instance that ColumnValues holds, not a copy. A caller sees
        /// later row additions and cell updates through it.
        /// </summary>
        public ObservableCollection<ProLinkDataGridModel> UpdateDateSource()
        {
            return this._ColumnValues;
        }

        /// <summary>
        /// Subscribes the data event handler for getting data item values.
        /// </summary>
        public void Subscribe()
        {
            // Adding the handler twice makes each event run it twice, so every Subscribe call
            // should be paired with one UnSubscribe.
            this.DynamicLabelAssignmentSubscription.DeviceSubscriptionEvent += this.DynamicLabelAssignmentSubscription_DeviceSubscriptionEvent;
        }

        /// <summary>
        /// Detaches the handler added by Subscribe. After this, events no longer update the rows,
        /// though the subscription itself is not stopped here.
        /// </summary>
        public void UnSubscribe()
        {
            this.DynamicLabelAssignmentSubscription.DeviceSubscriptionEvent -= this.DynamicLabelAssignmentSubscription_DeviceSubscriptionEvent;
        }

        public string DateFormat(object value, string FormatString)
        {
            try
            {
                TimeSpan timespan = TimeSpan.FromSeconds(Convert.ToDouble(value));
                // The text must parse as a whole int. "3600" gives 3600, but "3600.5" fails,
                // leaves dateValue at 0 and so returns "None".
                int.TryParse(value.ToString(), out int dateValue);
                if (dateValue == 0)
                {
                    return "None";
                }

                DateTime offDate;
                // The device type code picks one of two fixed base dates: one for codes 70 to 74,
                // the other for every other code.
                if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 73 ||
                    this.Device.Identity.DeviceTypeCode == 74)
                {
                    offDate = new DateTime(1970, 1, 1);
                }
                else
                {
                    offDate = new DateTime(1996, 1, 1);
                }

                DateTime date = new DateTime(timespan.Ticks);
                // The seconds are added to the chosen base date. For example, a value of 3600
                // gives a time one hour after that base date.
                date = offDate + timespan;

                // Without a format string the date is not shown at all. The handler passes the
                // cell's FormatString, which may be null.
                if (string.IsNullOrEmpty(FormatString))
                {
                    return ("");
                }

            // FormatString is a composite format such as "{0:d}", with the date as argument 0. A
            // string with no placeholder returns its own text unchanged.
            return string.Format(FormatString, date);
            }
            catch (Exception ex)
            {
                this.log.Error("ProLinkDataGridModelViewModel.cs :: ProLinkDataGridModelViewModel : DateFormat() - " + ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Makes display text for a numeric value. It returns null for null input. When the text
        /// does not parse as a float or the format is blank, it returns the value's own text. On an
        /// exception it logs the error and falls back to the value's text.
        /// </summary>
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    float DataValue;

                    // Both conditions must hold to apply formatting: the value's text parses as a
                    // float, and the format string is not null, empty or white space.
                    if (float.TryParse(value.ToString(), out DataValue) && formatString != null && !string.IsNullOrWhiteSpace(formatString.ToString()))
                    {
                        string strValue = string.Empty;
                        // Checks whether the float's default text is in exponent form, which is
                        // the case for very small or very large magnitudes. Those are handled
                        // apart from ordinary values.
                        if (DataValue.ToString().Contains("e") || DataValue.ToString().Contains("E"))
                        {
                            // Exponent-form values from 0.00001 to 0.00009 are still formatted
                            // normally, from the original value rounded to five decimals. For
                            // example, 0.00003 with format "F5" gives "0.00003".
                            if (DataValue >= 0.00001f && DataValue <= 0.00009f)
                            {
                                return string.Format("{0:" + formatString.ToString() + "}", (Math.Round(Convert.ToDouble(value), 5)));
                            }
                            else
                            {
                                // Any other exponent-form value ignores formatString and is shown
                                // in scientific notation with nine decimals. For example, 1.5E+20
                                // gives "1.500000000e+020".
                                strValue = DataValue.ToString("e9");
                            }
                        }
                        else
                        {
                            // Ordinary values are converted to double, rounded to five decimals
                            // and then formatted. For example, 3.1415926 with format "F2" is
                            // rounded to 3.14159 and shown as "3.14". Here formatString is only
                            // the specifier, wrapped in {0:...}, unlike the composite string
                            // DateFormat takes.
                            strValue = string.Format("{0:" + formatString.ToString() + "}", (Math.Round(Convert.ToDouble(value), 5)));
                        }

                        return strValue;
                    }
                    else
                    {
                        return value.ToString();
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                this.log.Error("ProLinkDataGridModelViewModel.cs :: ProLinkDataGridModelViewModel : Format() - " + ex.Message);
            }

            // Only reached after an exception. The raw text is returned so that the cell still
            // shows something.
            if (value != null)
            {
                return value.ToString();
            }

            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the rows from one subscription event. A null event is ignored. The handler then
        /// runs on the UI thread, because ColumnValues is bound there, and it blocks the calling
        /// thread until the update is done.
        /// </summary>
        private void DynamicLabelAssignmentSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null)
            {
                // Shared by the loop below and reset for every cell. A cell with no matching
                // value, or with no format while not a date, therefore writes an empty string and
                // not a neighbour's value.
                string cellItemValues = string.Empty;

                // Dispatch to the UI thread
                System.Windows.Application.Current.Dispatcher.Invoke(
                 DispatcherPriority.Normal,
                 (Action)(() =>
                 {
                     // Every cell is processed on every event, even if the event carries no value
                     // for it, so label and unit cells are refreshed each time as well.
                     foreach (CellModelComparer cell in this._ColumnItemVariables)
                     {
                         cellItemValues = string.Empty;

                         // Cells from different columns that share a RowName fill the same row.
                         // The first cell that names a row creates it, so rows appear in the order
                         // of the cell list, on the first event.
                         ProLinkDataGridModel dynamicColumn = this.ColumnValues.FirstOrDefault(arg => arg.RowName == cell.RowName);  // Get the item with this row name from an existing collection
                         if (dynamicColumn == null)     // If the item does not exist, create one
                         {
                             dynamicColumn = new ProLinkDataGridModel
                             {
                                 RowName = cell.RowName
                             };
                             this.ColumnValues.Add(dynamicColumn);
                         }

                         // The unit cell reads its raw value from the result named by the data
                         // item, not by the parameter. This value selects the enumeration item
                         // shown as the unit.
                         ItemValueResult itemValueIfUnit = eventArgs.ItemValueResultCollection.FirstOrDefault(arg => arg.Name == cell.ParameterDataItem);
                         ItemValueResult itemValue = eventArgs.ItemValueResultCollection.FirstOrDefault(arg => arg.Name == cell.ParameterName);

                         // A non-date cell is formatted only when it has a FormatString. A date
                         // cell always goes to DateFormat, which returns "" when its format is
                         // empty.
                         if (itemValue != null && cell.FormatString != null && !cell.IsDateField)
                         {
                             cellItemValues = this.Format(itemValue.Value, cell.FormatString);
                         }
                         else if (cell.IsDateField && itemValue != null)
                         {
                             cellItemValues = this.DateFormat(itemValue.Value, cell.FormatString);
                         }

                         // Routes the cell to the column property named in the constructor. Names
                         // beyond Column15Values reach the default case and are not shown.
                         switch (cell.PropertyName)
                         {
                             // In each case a non-empty Label wins and shows a fixed resource
                             // string. Next, a unit cell shows an enumeration label. Otherwise the
                             // formatted value is shown. The fourteen cases after this one repeat
                             // these rules for their own column.
                             case "Column1Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column1Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     // The unit name comes from the data item definition of the
                                     // device, looked up by the cell's ParameterDataItem.
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         // Inside the switch, continue skips to the next cell, so
                                         // this cell's column keeps whatever text it had before.
                                         continue;
                                     }

                                     // Each property value is tried as an enumeration name. If
                                     // more than one resolves, the last one wins, because each
                                     // match overwrites the column text.
                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             // The raw unit value is matched against the
                                             // enumeration's items. With no unit result, a null is
                                             // passed in, and the label used is null when no item
                                             // matches.
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column1Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column1Values = cellItemValues;
                                 }

                                 break;

                             // Same rules as the first case, written to the second column's
                             // property.
                             case "Column2Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column2Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     // Unit lookup for the second column, done the same way as in
                                     // the first case.
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column2Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column2Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the third column.
                             case "Column3Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column3Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column3Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column3Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the fourth column.
                             case "Column4Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column4Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column4Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column4Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the fifth column.
                             case "Column5Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column5Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column5Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column5Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the sixth column.
                             case "Column6Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column6Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column6Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column6Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the seventh column.
                             case "Column7Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column7Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column7Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column7Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the eighth column.
                             case "Column8Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column8Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column8Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column8Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the ninth column.
                             case "Column9Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column9Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column9Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column9Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the tenth column. The numeric suffix here
                             // matches the two-digit index the constructor builds for the tenth
                             // column definition.
                             case "Column10Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column10Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column10Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column10Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the eleventh column.
                             case "Column11Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column11Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column11Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column11Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the twelfth column.
                             case "Column12Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column12Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column12Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column12Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the thirteenth column.
                             case "Column13Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column13Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column13Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column13Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the fourteenth column.
                             case "Column14Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column14Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column14Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column14Values = cellItemValues;
                                 }

                                 break;

                             // Same rules, written to the fifteenth column. This is the last
                             // column the grid can show.
                             case "Column15Values":
                                 if (!string.IsNullOrEmpty(cell.Label))
                                 {
                                     dynamicColumn.Column15Values = this._ResourceProvider.GetString(cell.Label);
                                 }
                                 else if (cell.IsUnitText)
                                 {
                                     // If the definition is missing, the loop moves on to the next
                                     // cell, and this column keeps its earlier text.
                                     NDDADataItemDefinition dataItem = this.Device.GetDataItemDefinition(cell.ParameterDataItem) as NDDADataItemDefinition;
                                     if (dataItem == null)
                                     {
                                         continue;
                                     }

                                     foreach (PropertyDefinition property in dataItem.Children.OfType<PropertyDefinition>())
                                     {
                                         var enumeration = Device.NDDADeviceConfiguration?.GetEnumeration(property.Value);
                                         if (enumeration != null)
                                         {
                                             EnumItemDefinition item = enumeration.GetItemMatchingValue(itemValueIfUnit?.Value.ToString());
                                             dynamicColumn.Column15Values = this._ResourceProvider.GetString(item?.Label);
                                         }
                                     }
                                 }
                                 else
                                 {
                                     dynamicColumn.Column15Values = cellItemValues;
                                 }

                                 break;

                             // Cells of a sixteenth or later column definition reach this case.
                             // Their row is still created, but nothing is written to it.
                             default:
                                 break;
                         }
                     }
                 }));
            }
        }
        #endregion
    }
}
