/*
 * Shows live values from several devices side by side in a WPF grid, with one row per selected
 * variable and one column per device. Container must be set before Initialize, which resolves the
 * resource and connection services and creates Map; ReInitialize then adds or removes device
 * columns and rebuilds the per-group variable lists. Each device gets one background subscription,
 * whose events reach UpdateSubscribedData, are moved onto the UI thread, are formatted with unit
 * text and are written into DataModel under the device's column key. The group list boxes add and
 * remove rows through AddVariable and DataModel, and a row-change handler greys out cells that do
 * not apply to a device. SelectedDeviceList, Map, DeviceColumns, DataModel and the two unit
 * dictionaries are shared by all of these paths and have to stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NLog;
using ProLink.Core.Client.Connection;
using Unity;
using System.Windows.Threading;
using System.ComponentModel;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for MultiMeterMatrixView.xaml
    /// </summary>
    public partial class MultiMeterMatrixView : UserControl
    {
        /// <summary>
        /// Must be assigned before Initialize, which resolves its services from it; it is also
        /// handed on to the device-selection popup.
        /// </summary>
        public IUnityContainer Container { get; set; }
        readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Devices that currently have a column, kept in step with Map and DeviceColumns by
        /// ReInitialize and RemoveDevice.
        /// </summary>
        private DeviceCollection SelectedDeviceList;
        private IResourceProvider ResourceProvider;
        private IConnectionService _ConnectionService;
        /// <summary>
        /// One subscription per shown device, created in Initialize, so it is null until then.
        /// UnSubscribe and AddVariable index it directly, so every device in SelectedDeviceList
        /// must already have an entry.
        /// </summary>
        private Dictionary<ClientNDDADevice, IDeviceDataSubscription> Map;
        private DeviceMatrixDataModel DataModel = new DeviceMatrixDataModel();
        /// <summary>
        /// Group names serve three purposes: keys for the device groups, resource keys for the
        /// localized group labels, and element names under the device configuration's groupSection.
        /// </summary>
        private string[] groupList = new string[] { "ProcessVars", "OutputVars", "Diagnostics", "Configuration","APMvariables", "WetGasvariables" };
        private readonly Dictionary<ClientNDDADevice, DataGridTextColumn> DeviceColumns = new Dictionary<ClientNDDADevice, DataGridTextColumn>();
        /// <summary>
        /// Keyed by the localized group label rather than the raw group name; ListBox_Initialized
        /// looks up a list box's Tag in this dictionary.
        /// </summary>
        private readonly Dictionary<string, GroupItemCollection> Groups = new Dictionary<string, GroupItemCollection>();
        /// <summary>
        /// Rebuilt for each group inside InitializeVariables; after that method returns it holds
        /// the last group's items.
        /// </summary>
        private GroupItemCollection collection;
        /// <summary>
        /// Kept so that BtnAddDevice_Click opens no second popup while this one is open.
        /// </summary>
        private Popup selectDevicesPopup;
        /// <summary>
        /// Rows for these variables are shown as not applicable in the columns of devices for which
        /// IsApplicable returns true.
        /// </summary>
        private string[] phaseIIVariables = new string[] {"MeasuredMassFlow", "MeasuredMassTotal", "MeasuredVolumeFlow", "CurrentDGThreshold", "MeasuredVolumeTotal","MeasuredDensity" };


        /// <summary>
        /// Maps a variable name to the name of its unit item. AddVariable fills it, and
        /// UpdateSubscribedData uses it to append unit text to a value.
        /// </summary>
        private Dictionary<string, string> UnitDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps a variable that has no unit item to itself, so that UpdateSubscribedData shows the
        /// variable's own value as enumeration text.
        /// </summary>
        private Dictionary<string, string> UnitlabelDictionary = new Dictionary<string, string>();

        public MultiMeterMatrixView()
        {

            // Static flag that stays set for as long as this view is shown; the Unloaded handler
            // clears it.
            EnumDataItem.Multimatrixwindow = true;
            InitializeComponent();
            // Paired with ThreadExecutionStop in the Unloaded handler.
            ThreadExecutionState.ThreadExecutionStart();
            // Rows are grouped by the GroupLabel column of the data view, which holds the
            // localized group name.
            Multimatrix.Items.GroupDescriptions.Add(new PropertyGroupDescription("GroupLabel"));
            SelectedDeviceList = new DeviceCollection();
            // The cell style is looked up and applied once the control has loaded.
            this.Loaded += (sender, args) =>
            {
                var cellStyle = FindResource("CellStyle") as Style;
                Multimatrix.CellStyle = cellStyle;
            };
            this.Unloaded += MultiMeterMatrixView_Unloaded;
        }

        /// <summary>
        /// Clears the static flag, stops every selected device's subscription and ends the thread
        /// execution state. The Map entries and columns stay in place.
        /// </summary>
        void MultiMeterMatrixView_Unloaded(object sender, RoutedEventArgs e)
        {
            EnumDataItem.Multimatrixwindow = false;
            if(SelectedDeviceList.Count > 0)
            {
                foreach (ClientNDDADevice widgetDevice in SelectedDeviceList.OfType<ClientNDDADevice>())
                {
                    UnSubscribe(widgetDevice);
                }
            }
            ThreadExecutionState.ThreadExecutionStop();
        }
        /// <summary>
        /// Rebuilds Groups from the given devices. For each group name it takes the union of item
        /// names across all devices, keeping the label of the first device that has the name. For
        /// example, if device A's ProcessVars holds X and Y and device B's holds Y and Z, the
        /// collection becomes X, Y, Z, with Y labelled from A.
        /// </summary>
        private void InitializeVariables(DeviceCollection devices)
        {
            Groups.Clear();
            // The model table is reset before the groups are added again, so the group
            // registrations always match the current device set.
            DataModel.DeleteTable();
            // Update available to subscribe variables and unit information
            if (devices.Count > 0)
            {
                foreach (string group in groupList)
                {
                    collection = new GroupItemCollection();

                    foreach (ClientNDDADevice widgetDevice in devices.OfType<ClientNDDADevice>())
                    {
                        var g = widgetDevice.GetGroup(group);
                        if (g != null)
                        {
                            if (g.ItemList.Count > 0)
                            {
                                foreach (var item in g.ItemList)
                                {
                                    // A name already added by an earlier device is skipped, which
                                    // keeps one entry per variable name.
                                    if (!collection.Contains(item.Name))
                                    {
                                        collection.Add(new GroupItemName(item.Name, item.Label));
                                    }
                                }
                            }
                        }
                    }
                    // A group that no device has items for is neither registered in the model nor
                    // stored in Groups.
                    if (collection.Count > 0)
                    {
                        // copy the variables to model and build view
                        DataModel.AddGroup(group, ResourceProvider.GetString(group));
                        Groups[ResourceProvider.GetString(group)] = collection;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the resource provider and connection service from the container and shows the devices
        /// given (as ReInitialize does for a later selection).
        /// </summary>
        public void Initialize(DeviceCollection deviceCollection)
        {
            ResourceProvider = Container.Resolve<IResourceProvider>();
            _ConnectionService = Container.Resolve<IConnectionService>();
            // A fresh map is created here, so ReInitialize and AddDevice depend on Initialize
            // having run first.
            Map = new Dictionary<ClientNDDADevice, IDeviceDataSubscription>();
            ReInitialize(deviceCollection);
        }

        /// <summary>
        /// Brings the grid in line with a new selection. Devices in the selection that are not yet
        /// shown are added, and every device known to the connection service but missing from the
        /// selection is removed. After that the variable groups are rebuilt.
        /// </summary>
        public void ReInitialize(DeviceCollection selectedDeviceList)
        {
            // The row-loading handler hides placeholder rows and hooks up the change handler for
            // rows loaded from now on.
            Multimatrix.LoadingRow += Multimatrix_LoadingRow;
            if (selectedDeviceList != null)
            {
                var candidateDevices = _ConnectionService.GetDevices();
                // SelectedDeviceList is updated before AddDevice runs, because AddDevice's
                // AddVariable loop walks SelectedDeviceList and needs the new device to be in it.
                foreach (ClientNDDADevice widgetDevice in selectedDeviceList.OfType<ClientNDDADevice>())
                {
                    if (!SelectedDeviceList.Contains(widgetDevice))
                    {
                        var device = widgetDevice as ClientNDDADevice;
                        SelectedDeviceList.Add(widgetDevice);
                        AddDevice(device);
                    }
                }
                // RemoveDevice only acts on devices that have a Map entry, so devices that were
                // never shown pass through harmlessly.
                foreach (ClientNDDADevice widgetDevice in candidateDevices.OfType<ClientNDDADevice>())
                {
                    if (!selectedDeviceList.Contains(widgetDevice))
                    {
                       
                            RemoveDevice(widgetDevice);
                        
                    }
                }
                // Groups are rebuilt from the resulting device set, not from the incoming
                // argument.
                InitializeVariables(SelectedDeviceList);
                // The add-device button is enabled only when the connection service reports more
                // than 3 devices.
                if (candidateDevices.Count <= 3)
                {
                    BtnAddDevice.IsEnabled = false;
                }
                else
                {
                    BtnAddDevice.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Rows whose Variable is "EMPTY" are collapsed; GetAllVariables skips the same marker.
        /// Every other loaded row gets rowView_PropertyChanged attached.
        /// </summary>
        void Multimatrix_LoadingRow(object sender, DataGridRowEventArgs e)
        {

            var row = e.Row;

            DataRowView drv = e.Row.DataContext as DataRowView;

            if (drv != null)
            {
                if ((drv["Variable"] as string) == "EMPTY")
                {
                    row.Visibility = Visibility.Collapsed;
                }
                drv.PropertyChanged += new PropertyChangedEventHandler(rowView_PropertyChanged);
            }
        }
        /// <summary>
        /// Returns true only for device type codes 0x46 and 0x49 below the given software
        /// revisions. One revision limit applies with simulation or offline features and another
        /// with Modbus. For example, code 0x46 at revision 50 with Modbus gives true (50 &lt; 120),
        /// while revision 130 gives false. A true result makes rowView_PropertyChanged mark phase
        /// II variables as not applicable.
        /// </summary>
        private bool IsApplicable(ClientNDDADevice device)
        {
            switch (device.Identity.DeviceTypeCode)
            {
                case 0x46:
                    if ((device.Identity.SoftwareRevision < 12 && device.IsFeatureSetMatch("IsSimulation Or IsOffline")) || (device.Identity.SoftwareRevision < 120 && device.IsFeatureEnabled("IsModbus")))
                    {
                        return true;
                    }
                    break;
                case 0x49:
                    if ((device.Identity.SoftwareRevision < 20 && device.IsFeatureSetMatch("IsSimulation Or IsOffline")) || (device.Identity.SoftwareRevision < 175 && device.IsFeatureEnabled("IsModbus")))
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Runs when a row's data changes. For each selected device it decides whether the row's
        /// variable applies and, if not, replaces that device's cell with the localized
        /// not-applicable text and disables the cell. Any exception is logged and swallowed, so a
        /// failure leaves the cell as it was.
        /// </summary>
        void rowView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                DataRowView drv = sender as DataRowView;
                // When the row has no generated container, row is null, GetVisualChild returns
                // null and no cell is changed.
                var row = this.Multimatrix.ItemContainerGenerator.ContainerFromItem(drv) as DataGridRow;
                foreach (ClientNDDADevice widgetDevice in SelectedDeviceList.OfType<ClientNDDADevice>())
                {
                    var item = widgetDevice.GetDataItemDefinition(drv["Variable"].ToString());
                    // A cell counts as not applicable in four cases: the device has no definition
                    // for the variable; the variable is a net oil or water total and the wet gas
                    // feature is off; it is a phase II variable on a device for which IsApplicable
                    // is true; or its definition has ReadingNull set.
                    if (item == null || (( item.Name == "NetTotalOilAt60F" || item.Name == "NetTotalWaterAt60F") && !widgetDevice.IsFeatureEnabled("IsWetGasFeatureEnabled")) || (phaseIIVariables.Contains(item.Name) && IsApplicable(widgetDevice)) || (item.ReadingNull))
                    {
                        var presenter = this.GetVisualChild<DataGridCellsPresenter>(row);
                        // The column index is found through the same DeviceName plus UID key that
                        // AddDevice uses as the column's binding path.
                        var index = DataModel.GetColumnIndex(widgetDevice.DeviceName + widgetDevice.Identity.UID.ToString());
                        if (presenter != null)
                        {
                            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(index);
                            // Only the displayed cell is changed; the value stored in DataModel is
                            // not touched here.
                            cell.Content = ResourceProvider.GetString("NotApplicable_MultiMatrix");
                            cell.Foreground = Brushes.Black;
                            cell.IsEnabled = false;
                        }
                    }
                    else{

                        // For a variable that does have a definition, it looks for the first
                        // configured group that lists the variable and tests that entry's
                        // IncludeIf condition against the device's features.
                        var groupSection = widgetDevice.DeviceConfiguration.GetSection("groupSection");
                        if (groupSection != null)
                        {
                            foreach (string groupString in groupList)
                            {                                
                                var variableList = groupSection.GetElement(groupString);
                                
                                if (variableList != null)
                                {
                                   
                                    var variable = variableList.GetElement(item.Name);
                                    if (variable != null)
                                    {
                                        //For certain variables, include element resides in another section.
                                        bool includeElementInOtherSection = true;
                                        var groupItem = variable as GroupItemDefinition;

                                        // When wet gas is enabled and the variable's element is
                                        // also listed under WetGasvariables, its IncludeIf check
                                        // in the APM group is skipped.
                                        if (groupString == "APMvariables" && widgetDevice.IsFeatureEnabled("IsWetGasFeatureEnabled"))
                                        {
                                            var groupVariable = groupSection.GetElement("WetGasvariables");
                                            if (groupVariable != null && groupVariable.ContainsElement(Convert.ToString(variable)))
                                            {
                                                includeElementInOtherSection = false;
                                            }
                                        }
                                        if (includeElementInOtherSection)
                                        {
                                            
                                            // The variable is included, and its cell left alone,
                                            // when the element is not a GroupItemDefinition, when
                                            // it has no condition, or when the device's features
                                            // match the condition.
                                            if(groupItem == null || string.IsNullOrWhiteSpace(groupItem.IncludeIf) || widgetDevice.IsFeatureSetMatch(groupItem.IncludeIf))
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                var presenter = this.GetVisualChild<DataGridCellsPresenter>(row);
                                                if (presenter != null)
                                                {
                                                    var index = DataModel.GetColumnIndex(widgetDevice.DeviceName + widgetDevice.Identity.UID.ToString());
                                                    var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(index);
                                                    cell.Content = ResourceProvider.GetString("NotApplicable_MultiMatrix");
                                                    cell.Foreground = Brushes.Black;
                                                    cell.IsEnabled = false;
                                                }
                                                else
                                                {
                                                    // Without a cells presenter there is no cell to
                                                    // change, so the group search simply ends.
                                                    break;
                                                }
                                            }                                            
                                        }
                                        // Only the first group that lists the variable is
                                        // considered.
                                        break;
                                    }
                                }
                            }
                            
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occured in MultiMeter MAtrix-rowView_PropertyChanged", ex);
            }
        }

        /// <summary>
        /// Sets up a device: a background subscription, a grid column bound to the device's column
        /// key, a model column and subscription items for every variable already shown. Map.Add
        /// throws if the device already has an entry; ReInitialize guards against this with its
        /// SelectedDeviceList check.
        /// </summary>
        private void AddDevice(ClientNDDADevice device)
        {
            IDeviceDataSubscription subscription = device.CreateSubscription();

            // Refreshes of this publishing interval are turned off on the next line, so the value
            // set here stays.
            subscription.PublishingInterval = 10;

            subscription.IsRefereshPublishIntervalAllowed = false;

            subscription.Priority = IOPriority.Background;

            subscription.DeviceSubscriptionEvent += widgetSubscription_DeviceSubscriptionEvent;

            device.AddSubscription(subscription);


            var columnName = device.DeviceName + device.Identity.UID.ToString();

            var col = new DataGridTextColumn();

            col.IsReadOnly = true;

            col.HeaderTemplate = FindResource("gvchDeviceStyle") as DataTemplate;

            // The header is the device object itself, rendered through the gvchDeviceStyle
            // template; CheckBox_Unchecked later reads that device back from a checkbox's
            // DataContext.
            col.Header = device;

            // The binding path is DeviceName followed by UID, the same key that
            // UpdateSubscribedData and DataModel.GetColumnIndex use.
            col.Binding = new Binding(columnName);
            
            //If the same device exists, remove it
            if (DeviceColumns.ContainsKey(device))
            {
                Multimatrix.Columns.Remove(col);
            } 
            col.Width = 190;
            var style = FindResource("ColumnStyle") as Style;
            if (style != null)
            {
                col.ElementStyle = style;
            }
            Multimatrix.Columns.Add(col);

            //Adds column to the etesionary
            DeviceColumns[device] = col;

            //Adds variable to the datatable
            DataModel.AddDevice(device);

            // The items source is set again after the model gains the device's column, so the grid
            // picks up the new column.
            Multimatrix.ItemsSource = DataModel.GetDataView();

            //Adds device and subscription to map
            Map.Add(device, subscription);

            subscription.Subscribe();

            // Every variable already in the model is added again so that the new device's
            // subscription gets its items. Because AddVariable walks all selected devices, the
            // subscriptions of devices already shown also receive AddItem calls for these names.
            var variables = GetAllVariables();

            foreach (var variable in variables.Keys )
            {
                AddVariable(variables[variable], variable.Name, variable.Label);
            }
        }

        /// <summary>
        /// Reads the model's rows into a map from variable name and label to group name. Rows with
        /// an empty name or group, and "EMPTY" placeholders, are skipped, and a repeated key keeps
        /// its first group. The result is empty but never null when the model has no rows.
        /// </summary>
        public Dictionary<GroupItemName, string> GetAllVariables()
        {

            Dictionary<GroupItemName, string> allVariables = new Dictionary<GroupItemName, string>();

            DataRowCollection varList = DataModel.GetVariables();

            if (varList != null)
            {
                foreach (DataRow row in varList)
                {
                    var name = row["Variable"].ToString();
                    var group = row["Group"].ToString();
                    var label = row["VariableLabel"].ToString();
                    if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(group) && name != "EMPTY")
                    {
                        var groupItem = new GroupItemName(name, label);
                        if (!allVariables.ContainsKey(groupItem))
                        {
                            allVariables[groupItem] = group;
                        }
                    }
                }
            }
            return allVariables;
        }

        private void widgetSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            UpdateSubscribedData(eventArgs);
        }

        /// <summary>
        /// Does nothing for a device without a Map entry. The device leaves SelectedDeviceList
        /// first, so the pruning below checks only the devices that remain. UnSubscribe runs before
        /// Map.Remove because it reads Map[device].
        /// </summary>
        public void RemoveDevice(ClientNDDADevice device)
        {
            if (Map.ContainsKey(device))
            {
                //Remove entry from selected list
                SelectedDeviceList.Remove(device);
                //Remove data column from data model
                DataModel.RemoveColumn(device);
                //Unsubscribe device
                UnSubscribe(device);
                //Remove entry from subscription map
                Map.Remove(device);
                //Removes column from ethesionary
                var column = DeviceColumns[device];
                if (column != null)
                {
                    Multimatrix.Columns.Remove(column);
                }
                DeviceColumns.Remove(device);

                var variables = GetAllVariables();
                if (variables == null)   // If there is no variable currently exists in data mode
                    return;

                // Drops rows for variables that no remaining device defines. For example, if only
                // device A defines X, removing A also removes row X.
                foreach (var variable in variables.Keys)
                {
                    bool isVariableExists = false;
                    foreach (ClientNDDADevice widgetDevice in SelectedDeviceList.OfType<ClientNDDADevice>())
                    {
                        if (widgetDevice.GetDataItemDefinition(variable.Name) != null)
                        {
                            isVariableExists = true;
                            break;
                        }
                    }
                    if(!isVariableExists)
                    {
                        DataModel.RemoveRow(variable.Name);
                    }
                }

            }
        }
        /// <summary>
        /// Map[device] throws KeyNotFoundException for a device that was never added. The Map entry
        /// is left here; RemoveDevice deletes it afterwards.
        /// </summary>
        public void UnSubscribe(ClientNDDADevice device)
        {
            IDeviceDataSubscription subscription = Map[device];
            if (subscription != null)
            {
                subscription.Unsubscribe();
                try
                {
                    // A failure while detaching the handler is logged, and the subscription is
                    // still removed from the device afterwards.
                    subscription.DeviceSubscriptionEvent -= widgetSubscription_DeviceSubscriptionEvent;
                }
                catch (Exception ex)
                {
                    log.Error("Error while removing the subscription callback", ex);
                }
                device.RemoveSubscription(subscription);
            }
        }

        /// <summary>
        /// Adds the variable's row to the model, using the resource text for the name when no label
        /// is given. Then, for each selected device that defines the variable, it subscribes to the
        /// variable and to its unit item. Devices without a definition get no items for it.
        /// </summary>
        private void AddVariable(string group, string name, string label)
        {
            if (!string.IsNullOrWhiteSpace(label))
            {
                DataModel.AddVariable(group, ResourceProvider.GetString(group), name, label);
            }
            else
            {
                DataModel.AddVariable(group, ResourceProvider.GetString(group), name, ResourceProvider.GetString(name));
            }
          
            foreach (ClientNDDADevice device in SelectedDeviceList.OfType<ClientNDDADevice>())
            {
                // Every device in SelectedDeviceList must already have a Map entry at this point,
                // or the indexer throws.
                IDeviceDataSubscription subscription = Map[device];
                var item = device.GetDataItemDefinition(name);
                if (item != null)
                {
                    Item dataItem = new Item(new ItemIdentifier(name));
                    subscription.AddItem(dataItem);

                    if (!string.IsNullOrWhiteSpace(item.PrefixLabel))
                    {
                        // A prefixed label is built from the prefix resource text, a space and the
                        // name resource text; with prefix text P and name text N the row label
                        // becomes "P N".
                        DataModel.Updatelabel(name, ResourceProvider.GetString(item.PrefixLabel) + " " + ResourceProvider.GetString(name));
                    }                   
                    
                    if (item.Unit != null)
                    {
                        // Remembered so that UpdateSubscribedData can find this variable's unit
                        // value in the same event.
                        UnitDictionary[name] = item.Unit;
                        dataItem = new Item(new ItemIdentifier(item.Unit));
                        subscription.AddItem(dataItem);
                    }
                    else
                    {
                        // Without a unit item the variable is marked as a unit-like value that is
                        // shown as its own enumeration text, and its name is added to the
                        // subscription a second time.
                        UnitlabelDictionary[name] = name;
                        dataItem = new Item(new ItemIdentifier(name));
                        subscription.AddItem(dataItem);
                    }

                    // Subscribe is called after each device's items are added, so the new items
                    // take effect at once.
                    subscription.Subscribe();
                }
            }
        }

        /// <summary>
        /// Searches the visual tree below parent. A direct child of type T ends the loop; for any
        /// other child, that child's subtree is searched. A null parent or a parent without
        /// children gives default(T).
        /// </summary>
        public T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            if (parent != null)
            {
                int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < numVisuals; i++)
                {
                    Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                    child = v as T;
                    if (child != null)
                    {
                        break;
                    }
                    child = GetVisualChild<T>(v);
                }
            }
            return child;
        }

        /// <summary>
        /// Turns a raw unit code into display text through the device's enumeration item for
        /// unitItem. It returns an empty string when that item is not an EnumDataItem or when
        /// nothing matches. The loop has no break, so the last matching entry wins.
        /// </summary>
        public string GetUnitString(string unitItem, string result,ClientNDDADevice device)
        {
            string unitString = string.Empty;
            var ed = device.CreateBindableDataItem(unitItem) as EnumDataItem;
            if (ed != null)
            {
                foreach (EnumItem item in ed.Enumeration)
                {
                    if (item.Value.ToString() == result)
                    {
                        // For vendor code 38 and enumeration value "253", the text is read from
                        // the device's SpecialFlowUnit item instead of the enumeration.
                        if (device.Identity.VendorCode == 38 && item.Value.ToString() == "253")
                        {
                            unitString = device.ReadValue<string>("SpecialFlowUnit");
                        }
                        else
                        {
                            unitString = item.Text;
                        }
                    }
                    else
                    {
                        // Falls back to numeric comparison so that codes written differently still
                        // match; for example result "05" and item value 5 both parse to 5.
                        int itemValue;
                        bool isItemNumeric = int.TryParse(item.Value.ToString(), out itemValue);
                        int resultValue;
                        bool isResultNumeric = int.TryParse(result, out resultValue);
                        if (isItemNumeric && isResultNumeric && itemValue == resultValue)
                        {
                            unitString = item.Text;
                        }
                    }
                }
            }
            return unitString;
        }

        /// <summary>
        /// Used with Dispatcher.Invoke to run UpdateSubscribedData again on the UI thread.
        /// </summary>
        public delegate void UpdateSubscribedDataDelegate(SubscriptionEvent eventArgs);

        /// <summary>
        /// Handles a subscription event. The event is first moved onto the UI thread with a
        /// synchronous Invoke. Then each non-null value is formatted as text and written into the
        /// device's column of its row. Values of variables with a unit item get the unit text
        /// appended. Values of unit-like variables are replaced by their enumeration text. Any
        /// other value is written unchanged.
        /// </summary>
        public void UpdateSubscribedData(SubscriptionEvent eventArgs)
        {

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateSubscribedDataDelegate(UpdateSubscribedData), eventArgs);
            }
            else
            {
                var update = eventArgs.Device as ClientNDDADevice;

                if (update != null)
                {
                    var wdev = update;
                    foreach (var itemResult in eventArgs.ItemValueResultCollection)
                    {
                        var format = itemResult.Value;
                        if (format != null)
                        {

                            // The unit text is taken from a unit value that arrived in the same
                            // event when there is one. Otherwise it is derived from the device
                            // configuration in the branch further down.
                            if (UnitDictionary.ContainsKey(itemResult.Name))
                            {
                                string unitString = UnitDictionary[itemResult.Name];
                                
                                // For example, value 12.5 with a unit code that resolves to the
                                // text "kg/h" becomes "12.5 kg/h".
                                if (eventArgs.ItemValueResultCollection.Contains(unitString))
                                {
                                    string valueString = string.Empty;
                                    if (eventArgs.ItemValueResultCollection[unitString].Value != null)
                                    {
                                        valueString = GetUnitString(unitString, eventArgs.ItemValueResultCollection[unitString].Value.ToString(), wdev);
                                    }
                                    // When the enumeration gives no text, only fixed-unit and
                                    // curve temperature concentration unit definitions can still
                                    // supply unit text; any other type leaves the value without a
                                    // unit.
                                    if (string.IsNullOrWhiteSpace(valueString))
                                    {
                                        var unitItemDefinition = wdev.GetDataItemDefinition(unitString);
                                        if (unitItemDefinition != null && unitItemDefinition.TypeOf == "FixedUnitDataItem")
                                        {
                                            var fixedUnitItem = wdev.CreateBindableDataItem(unitString);
                                            format = format.ToString() + " " + fixedUnitItem.Text;
                                        }
                                        else if (unitItemDefinition != null && unitItemDefinition.TypeOf == "CurveTempConcUnitDataItem")
                                        {
                                            CurveTempConcUnitDataItem curveTempConc = new CurveTempConcUnitDataItem(unitItemDefinition, wdev, wdev.ResourceProvider);
                                            format = format.ToString() + " " + curveTempConc.GetFormatedText();
                                        }
                                    }
                                    else
                                    {
                                        format = format.ToString() + " " + valueString;
                                    }
                                }
                                else if (format != null)
                                {
                                    // The unit item name comes from the Unit property in the
                                    // device configuration's tag for this variable.
                                    var nddaDeviceVarDef = wdev.NDDADeviceConfiguration.GetDataItemTag(itemResult.Name);
                                    if (nddaDeviceVarDef != null)
                                    {
                                        var unitDefinition = nddaDeviceVarDef.GetElement("Unit") as PropertyDefinition;
                                        if (unitDefinition != null)
                                        {
                                            DataItemDefinition uniDataItemDefinition = wdev.GetDataItemDefinition(unitDefinition.Value);
                                            if (uniDataItemDefinition != null)
                                            {
                                                // These four batch preset items always use the
                                                // primary batch units, whatever type their unit
                                                // definition has.
                                                if (itemResult.Name == "DiscreteBatchPresetXOpenPrimary" || itemResult.Name == "DiscreteBatchPresetXOpenSecondary" || itemResult.Name == "DiscreteBatchPresetXClosePrimary" || itemResult.Name == "DiscreteBatchMaximumTarget")
                                                {
                                                    string batchUnit = string.Empty;
                                                    batchUnit = wdev.GetPrimaryBatchUnits();
                                                    format = format.ToString() + " " + batchUnit;
                                                }
                                                else if (uniDataItemDefinition.TypeOf == "PVUnitDataItem")
                                                {
                                                    BindablePVUnitDataItem PVUnitDataitem = new BindablePVUnitDataItem(uniDataItemDefinition, wdev, ResourceProvider);
                                                    PVUnitDataitem.InitializePVUnit();
                                                    string unitString1 = PVUnitDataitem.GetFormatedText();
                                                    format = format.ToString() + " " + unitString1;

                                                }
                                                else if (uniDataItemDefinition.TypeOf == "FixedUnitDataItem")
                                                {
                                                    var fixedUnitDataItem = wdev.CreateBindableDataItem(unitDefinition.Value);
                                                    format = format.ToString() + " " + fixedUnitDataItem.Text;
                                                }
                                                else if (uniDataItemDefinition.Name == "fillTargetUnit" && itemResult.Name == "DiscreteBatchCurrentTotal")
                                                {
                                                    // The current batch total takes its unit from the
                                                    // device only when its unit definition is
                                                    // fillTargetUnit.
                                                    string currentBatchUnit = string.Empty;
                                                    currentBatchUnit = wdev.GetDiscreteBatchCurrentUnit();
                                                    format = format.ToString() + " " + currentBatchUnit;
                                                }
                                                else
                                                {
                                                    // For other unit types the unit value is read from
                                                    // the device. When the read returns null, no unit is
                                                    // appended.
                                                    object v;
                                                    wdev.Read(uniDataItemDefinition.Name, out v);
                                                    if (v != null)
                                                    {
                                                        var unitService = GetUnitString(uniDataItemDefinition.Name, v.ToString(), wdev);
                                                        format = format.ToString() + " " + unitService;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            //Process variables which are units variables 
                            else
                            {
                                // For a variable without a unit item, its own code in this event
                                // is replaced by the enumeration text; when there is no text, the
                                // raw value is kept.
                                if (UnitlabelDictionary.ContainsKey(itemResult.Name))
                                {
                                    string unitString = UnitlabelDictionary[itemResult.Name];
                                    if (eventArgs.ItemValueResultCollection.Contains(unitString) && eventArgs.ItemValueResultCollection[unitString].Value != null)
                                    {
                                        var valueString = GetUnitString(unitString, eventArgs.ItemValueResultCollection[unitString].Value.ToString(), wdev);
                                        if (string.IsNullOrWhiteSpace(valueString))
                                        {
                                            format = format.ToString();
                                        }
                                        else
                                        {
                                            format = valueString;
                                        }
                                    }
                                    
                                }
                            }
                            // This is the device's column key, matching the binding path set in
                            // AddDevice; the variable name passed with it selects the row.
                            var rowName = wdev.DeviceName + wdev.Identity.UID.ToString();
                            DataModel.UpdateData(itemResult.Name, rowName, format, ResourceProvider.GetString("NotApplicable_MultiMatrix"));
                        }
                       
                    }

                }
            }
        }

        /// <summary>
        /// Fills a group list box from Groups, using the box's Tag as the localized group label
        /// key. Items with a blank label are left out, and the rest are sorted by label.
        /// </summary>
        void ListBox_Initialized(object sender, EventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                var groupName = listBox.Tag.ToString();
                var itemList = Groups[groupName];
                ItemNameList items = new ItemNameList();
                var device = SelectedDeviceList[0];
                foreach (var item in itemList)
                {
                    if (!string.IsNullOrWhiteSpace(item.Label))
                    {
                        GroupItemName nameLabel = new GroupItemName(item.Name, item.Label);
                        items.Add(nameLabel);
                    }
                }
                var Sitems = items.OrderBy(c => c.Label);

                listBox.ItemsSource = Sitems;
            }
        }

        /// <summary>
        /// Keeps the select-all checkbox in step with the box: all items selected gives checked,
        /// some selected gives indeterminate, none selected gives unchecked. For example, 2 of 5
        /// gives the null state. An empty list box counts as all selected. Newly selected variables
        /// get rows, and deselected ones lose theirs.
        /// </summary>
        void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                var cbox = listBox.DataContext as CheckBox;
                if (cbox != null)
                {
                    if (listBox.SelectedItems.Count == listBox.Items.Count)
                    {
                        cbox.IsChecked = true;
                        cbox.IsThreeState = false;
                    }
                    else if (listBox.SelectedItems.Count != listBox.Items.Count && listBox.SelectedItems.Count != 0)
                    {
                        cbox.IsThreeState = true;
                        cbox.IsChecked = null;
                    }
                    else if (listBox.SelectedItems.Count == 0)
                    {
                        cbox.IsChecked = false;
                    }
                }
                string groupName = listBox.Tag.ToString();
                foreach (var item in e.AddedItems)
                {
                    var groupItem = item as GroupItemName;
                    // Checking for an existing row first keeps a variable that is already shown
                    // from being added twice.
                    if (DataModel.FindDataRow(groupItem.Name) == null)
                    {
                        AddVariable(groupName, groupItem.Name, groupItem.Label);
                    }
                }

                foreach (var item in e.RemovedItems)
                {
                    var groupItem = item as GroupItemName;
                    // Only the model row is removed; the subscription items added by AddVariable
                    // stay.
                    DataModel.RemoveRow(groupItem.Name);
                }
            }
        }

        /// <summary>
        /// Unchecking a device header removes that device's column, its subscription and any rows
        /// that no other device defines.
        /// </summary>
        void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            //Remove selected device and update matrix
            var checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                var device = checkBox.DataContext as ClientNDDADevice;
                if (device != null)
                {
                    if (SelectedDeviceList.Contains(device))
                    {
                        RemoveDevice(device);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new selection popup each time, seeded with the current selection. It does
        /// nothing while an earlier popup is still open.
        /// </summary>
        private void BtnAddDevice_Click(object sender, RoutedEventArgs e)
        {
            if(selectDevicesPopup == null || selectDevicesPopup.IsOpen == false)
            {
                DeviceToSelect select = new DeviceToSelect() { Container = Container };
                select.AlreadySelectedDeviceList = SelectedDeviceList;
                select.Initialize();
                select.CloseWindow += select_CloseWindow;
                select.CancelWindow += select_CancelWindow;
                select.BorderBrush = new SolidColorBrush(Colors.Gray);
                select.BorderThickness = new Thickness(2);
                selectDevicesPopup = new Popup();
                selectDevicesPopup.PlacementTarget = this.BtnAddDevice;
                selectDevicesPopup.Child = select;
                selectDevicesPopup.IsOpen = true;
                selectDevicesPopup.Placement = PlacementMode.MousePoint;
                selectDevicesPopup.PopupAnimation = PopupAnimation.Fade;
            }
        }
        
        void select_CancelWindow(object sender, EventArgs args)
        {
            selectDevicesPopup.IsOpen = false;
        }
        
        /// <summary>
        /// Closes the popup and applies the popup's selection through ReInitialize, which both adds
        /// and removes devices. Any exception is logged and swallowed.
        /// </summary>
        void select_CloseWindow(object sender, EventArgs args)
        {
            DeviceToSelect selectDevices = sender as DeviceToSelect;
            try
            {

               
                if (selectDevicesPopup != null)
                {
                    selectDevicesPopup.IsOpen = false;
                }
                if(selectDevices != null)
                {
                    ReInitialize(selectDevices.SelectedDeviceList);
                               
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// Raised by BtnOk_Click; this control takes no other action when OK is pressed.
        /// </summary>
        public event CloseWindowDelegate CloseWindow;

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // if anyone is listenning raise the event
            if (CloseWindow != null)
            {
                CloseWindow(this, e);
            }
        }

        private void Multimatrix_Loaded(object sender, RoutedEventArgs e)
        {
            var source = e.Source as DataGrid;
            if (source != null)
            {
                // Sets the header of the first grid column, the one that exists before AddDevice
                // appends device columns. ResourceProvider is set by Initialize.
                source.Columns[0].Header = ResourceProvider.GetString("Variables");
            }
        }
        private void chkAll_Loaded(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if(checkbox != null && checkbox.Content == null)
            {
                // Supplies the localized "SelectAll" text only when no content is already set.
                checkbox.Content = ResourceProvider.GetString("SelectAll");
            }
        }
        /// <summary>
        /// The select-all checkbox's DataContext is its list box. SelectAll raises
        /// ListBox_SelectionChanged, which adds a row for each newly selected variable.
        /// </summary>
        private void chkAll_Checked(object sender, RoutedEventArgs e)
        {
            var chkAll = sender as CheckBox;
            if (chkAll != null)
            {
                var listBox = chkAll.DataContext as ListBox;
                if (listBox != null)
                {
                    // Turning three-state off keeps a user click from cycling the box into the
                    // indeterminate state; ListBox_SelectionChanged turns it on only for a partial
                    // selection.
                    chkAll.IsThreeState = false;
                    listBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// UnselectAll raises ListBox_SelectionChanged, which removes the row of each deselected
        /// variable.
        /// </summary>
        private void chkAll_Unchecked(object sender, RoutedEventArgs e)
        {
            var chkAll = sender as CheckBox;
            if (chkAll != null)
            {
                var listBox = chkAll.DataContext as ListBox;
                if (listBox != null)
                {
                    chkAll.IsThreeState = false;
                    listBox.UnselectAll();
                }
            }
        }
    }
}
