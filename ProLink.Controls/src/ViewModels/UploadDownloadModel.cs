/*
 * Keeps one tree of UploadDownloadItemInfo nodes under a single Configuration root, built by
 * Initialize or InitializeTreeURD from the device's configuration and filtered by each element's
 * feature condition. SearchOperation swaps in a flat copy of the matching items and passes ticks
 * on those copies back to the real nodes. StartOperation turns the ticked names into an item
 * collection. It pairs a source with a destination: file to live device for a restore, live device
 * to file for a save. It then runs a transfer engine whose status and completion events update the
 * widget through its dispatcher. Device and resources come from whichever constructor was used.
 */
namespace ProLink.Controls.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.MessageBox;

    /// <summary>
    /// The view model of the save / restore configuration widget (UploadDownloadDeviceWidget): the tree of
    /// the device's uploadDownloadSection (UpDownGroup / UpDownItem), the chosen file and operation, and the
    /// transfer of the ticked items between the device and the file (DeviceDataTransfer).
    /// </summary>
    public class UploadDownloadModel : INotifyPropertyChanged, IDisposable
    {
        public enum OperationType
        {
            OperationNone,
            OperationUpload,
            OperationDownload
        }

        public enum OperationStatus
        {
            OperationNone,
            OperationStarted,
            OperationCompleted,
            OperationCompletedWithErrors,
            OperationStopped
        }

        private const string RootName = "Configuration";
        private const string URDTemplateGroupName = "URDTemplateInformation";

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly UploadDownloadDeviceWidget _Widget;
        private DeviceDataTransfer _Engine;
        private FileToDeviceUploadHelpers _FileHelper;
        /// <summary>
        /// The root of the real tree; search results never replace it, so ticks and transfers
        /// always go by these nodes.
        /// </summary>
        private UploadDownloadItemInfo _Root;
        private readonly ObservableCollectionEx<ErrorInfo> _ErrorItemList = new ObservableCollectionEx<ErrorInfo>();

        /// <summary>
        /// StartOperation moves the status from None to Started, and a running status also blocks a
        /// second start. From there it becomes CompletedWithErrors on the first bad item, Stopped
        /// through StopOperation, or Completed when the engine finishes.
        /// </summary>
        public OperationStatus _OperationStatus = OperationStatus.OperationNone;
        public ObservableCollection<UploadDownloadItemInfo> _DownloadGroupCollection;

        public UploadDownloadModel(UploadDownloadDeviceWidget widget)
        {
            _Widget = widget;
            GroupCollection = new ObservableCollection<UploadDownloadItemInfo>();
            PromptVariableList = new HashSet<string>();
        }

        /// <summary>The model of a device alone (XmlDeviceDataUpload decodes its legacy feature key with it).</summary>
        public UploadDownloadModel(ClientNDDADevice device)
        {
            _Device = device;
            GroupCollection = new ObservableCollection<UploadDownloadItemInfo>();
            PromptVariableList = new HashSet<string>();
        }

        private readonly ClientNDDADevice _Device;

        private ClientNDDADevice Device
        {
            // A device given to the constructor wins; otherwise the widget's context supplies it,
            // so with the widget constructor the context must exist before any tree or file method
            // runs.
            get { return _Device ?? _Widget.Context.Device; }
        }

        private IResourceProvider ResourceProvider
        {
            get { return _Widget != null ? _Widget.Context.ResourceProvider : _Device.ResourceProvider; }
        }

        /// <summary>
        /// The features a legacy feature key (FeatureKeyCode) enables: the name of each single-bit
        /// FeatureKeyList member whose bit is set (the first name of a bit that has several).
        /// </summary>
        public List<string> GetLegacyFeatures(uint deviceFeatures)
        {
            List<string> features = new List<string>();
            List<int> bits = new List<int>();
            foreach (FeatureKeyList feature in Enum.GetValues(typeof(FeatureKeyList)))
            {
                // bit & (bit - 1) is zero only for a power of two, so zero and combined members
                // are skipped. For example, with deviceFeatures 0x5 the members of value 1 and 4
                // are named and a member of value 5 is not. The bits list keeps a second name for
                // a bit already named from being added.
                int bit = (int)feature;
                if (bit != 0 && (bit & (bit - 1)) == 0 && (deviceFeatures & (uint)bit) != 0 && !bits.Contains(bit))
                {
                    bits.Add(bit);
                    features.Add(Enum.GetName(typeof(FeatureKeyList), feature));
                }
            }
            return features;
        }

        #region Bound properties

        private ObservableCollection<UploadDownloadItemInfo> _GroupCollection;
        public ObservableCollection<UploadDownloadItemInfo> GroupCollection
        {
            get { return _GroupCollection; }
            set { _GroupCollection = value; OnPropertyChanged("GroupCollection"); }
        }

        /// <summary>The groups that have a check box of their own beside the tree.</summary>
        public HashSet<string> PromptVariableList { get; private set; }

        private OperationType _Operation = OperationType.OperationNone;
        /// <summary>Choosing an operation shows the file path and enables Start.</summary>
        public OperationType Operation
        {
            get { return _Operation; }
            set
            {
                _Operation = value;
                OnPropertyChanged("Operation");
                // Setting Operation also drives the file path row and the Start button, so both
                // follow every change, including a reset to None.
                StkFilePathVisibility = value == OperationType.OperationNone ? Visibility.Collapsed : Visibility.Visible;
                StartButtonEnable = value != OperationType.OperationNone;
            }
        }

        public bool IsSaveOperation { get; set; }

        /// <summary>Whether the network settings group is ticked (CheckIfNetworkSettingsIsSelected).</summary>
        public bool IsNetworkSettingsSelected { get; private set; }

        private bool _IsMaximized;
        public bool IsMaximized
        {
            get { return _IsMaximized; }
            set { _IsMaximized = value; OnPropertyChanged("IsMaximized"); }
        }

        private bool _MinMaxBtnVisibility;
        public bool MinMaxBtnVisibility
        {
            get { return _MinMaxBtnVisibility; }
            set { _MinMaxBtnVisibility = value; OnPropertyChanged("MinMaxBtnVisibility"); }
        }

        private string _ToolTipText;
        public string ToolTipText
        {
            get { return _ToolTipText; }
            set { _ToolTipText = value; OnPropertyChanged("ToolTipText"); }
        }

        private bool _CustomUpDownEnabled;
        public bool CustomUpDownEnabled
        {
            get { return _CustomUpDownEnabled; }
            set { _CustomUpDownEnabled = value; OnPropertyChanged("CustomUpDownEnabled"); }
        }

        private string _StartButtonLabel;
        public string StartButtonLabel
        {
            get { return _StartButtonLabel; }
            set { _StartButtonLabel = value; OnPropertyChanged("StartButtonLabel"); }
        }

        private bool _StartButtonEnable;
        public bool StartButtonEnable
        {
            get { return _StartButtonEnable; }
            set { _StartButtonEnable = value; OnPropertyChanged("StartButtonEnable"); }
        }

        private string _FilePath;
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; OnPropertyChanged("FilePath"); }
        }

        // A flag rather than a Visibility field: the model's fields load without WPF, as XmlDeviceDataUpload creates it.
        private bool _StkFilePathVisible;
        public Visibility StkFilePathVisibility
        {
            get { return _StkFilePathVisible ? Visibility.Visible : Visibility.Collapsed; }
            set { _StkFilePathVisible = value == Visibility.Visible; OnPropertyChanged("StkFilePathVisibility"); }
        }

        private bool _URDTemplateIsChecked;
        public bool URDTemplateIsChecked
        {
            get { return _URDTemplateIsChecked; }
            set { _URDTemplateIsChecked = value; OnPropertyChanged("URDTemplateIsChecked"); }
        }

        private bool _URDTemplateEnabled = true;
        public bool URDTemplateEnabled
        {
            get { return _URDTemplateEnabled; }
            set { _URDTemplateEnabled = value; OnPropertyChanged("URDTemplateEnabled"); }
        }

        private bool _TreeControlEnable = true;
        public bool TreeControlEnable
        {
            get { return _TreeControlEnable; }
            set { _TreeControlEnable = value; OnPropertyChanged("TreeControlEnable"); }
        }

        #endregion

        #region Tree

        /// <summary>
        /// Builds the tree of the device's uploadDownloadSection under one "Configuration" node; the handler
        /// is attached to the prompt groups and the nodes above them.
        /// </summary>
        public void Initialize(PropertyChangedEventHandler handler, HashSet<string> promptVariableList)
        {
            // A null list becomes an empty set, so later lookups need no null check.
            PromptVariableList = promptVariableList ?? new HashSet<string>();
            // The root is always created, even when the section is missing, which then leaves a
            // tree with no children.
            _Root = new UploadDownloadItemInfo { DataItemName = RootName, Label = ResourceProvider.GetString(RootName), IsExpanded = true, IsSaveEnabled = true };
            Section section = ((Configuration)Device.NDDADeviceConfiguration).GetSection("uploadDownloadSection");
            if (section != null)
            {
                foreach (ElementDefinition element in section.Children.OfType<ElementDefinition>())
                {
                    // A top-level element with a feature condition is kept only when the device
                    // matches it; an empty condition always includes the element.
                    if (string.IsNullOrEmpty(element.IncludeIf) || Device.IsFeatureSetMatch(element.IncludeIf))
                        AddChildren(_Root, element);
                }
            }
            // The root is initialized only after every child is attached, so the handler reaches
            // the finished tree.
            _Root.Initialize(handler, PromptVariableList);
            TreeControlEnable = true;
            // Assigning a new collection raises the GroupCollection change, which rebinds the tree
            // view.
            GroupCollection = new ObservableCollection<UploadDownloadItemInfo> { _Root };
        }

        /// <summary>
        /// The tree of the unit-reference (URD) template group alone, with every item ticked: a URD
        /// template saves that group only.
        /// </summary>
        public ObservableCollection<UploadDownloadItemInfo> InitializeTreeURD(bool isExpanded, bool isSelected, bool isSaveEnabled)
        {
            _Root = new UploadDownloadItemInfo { DataItemName = RootName, Label = ResourceProvider.GetString(RootName), IsExpanded = isExpanded, IsSaveEnabled = true };
            Section section = ((Configuration)Device.NDDADeviceConfiguration).GetSection("uploadDownloadSection");
            // The URD group is found at any depth; if it or the section is missing, the root is
            // left without children.
            ElementDefinition urdGroup = section == null ? null : FindElement(section, URDTemplateGroupName);
            if (urdGroup != null)
                AddChildren(_Root, urdGroup);
            _Root.Initialize();
            _Root.IsSelected = isSelected;
            foreach (UploadDownloadItemInfo child in _Root.Children)
                child.IsSaveEnabled = child.IsSaveEnabled || isSaveEnabled;
            GroupCollection = new ObservableCollection<UploadDownloadItemInfo> { _Root };
            return GroupCollection;
        }

        private static ElementDefinition FindElement(ConfigurationElement parent, string name)
        {
            foreach (ElementDefinition child in parent.Children.OfType<ElementDefinition>())
            {
                // Depth-first: each child is compared before its own subtree is searched, so the
                // first match in document order wins.
                if (child.Name == name)
                    return child;
                ElementDefinition found = FindElement(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Adds the groups and items under the element whose IncludeIf the device matches.</summary>
        private void AddChildren(UploadDownloadItemInfo parent, ElementDefinition element)
        {
            // An element counts as an item either by its definition class or by its TypeOf text,
            // so both kinds of entry are recognized.
            bool isItem = element is UpDownItemDefinition || element.TypeOf == "UpDownItem";
            UploadDownloadItemInfo node = new UploadDownloadItemInfo
            {
                DataItemName = element.Name,
                Label = ResourceProvider.GetString(element.Name),
                TypeOf = element.TypeOf,
                IsItem = isItem,
                SensorIndex = element.SensorIndex,
                IsSaveEnabled = !string.Equals(element.SaveDisabled, "true", StringComparison.OrdinalIgnoreCase)
            };
            foreach (ElementDefinition child in element.Children.OfType<ElementDefinition>())
            {
                if (string.IsNullOrEmpty(child.IncludeIf) || Device.IsFeatureSetMatch(child.IncludeIf))
                    AddChildren(node, child);
            }
            // Groups left empty after filtering are dropped, e.g. a group whose three items all
            // fail their feature condition never appears; items are always kept.
            if (node.IsItem || node.Children.Count > 0)
                parent.Children.Add(node);
        }

        private static IEnumerable<UploadDownloadItemInfo> Walk(UploadDownloadItemInfo node)
        {
            if (node == null)
                yield break;
            // Pre-order: a node comes before its descendants. A null node yields nothing, which is
            // why the lookups work before any tree is built.
            yield return node;
            foreach (UploadDownloadItemInfo child in node.Children)
                foreach (UploadDownloadItemInfo descendant in Walk(child))
                    yield return descendant;
        }

        /// <summary>Ticks or unticks the node of that name (a group ticks or unticks its items).</summary>
        public void SetItemState(string itemName, bool state)
        {
            // When names repeat, only the first node of that name is changed.
            UploadDownloadItemInfo node = Walk(_Root).FirstOrDefault(n => n.DataItemName == itemName);
            if (node != null)
                node.IsSelected = state;
        }

        /// <summary>The network settings are restored only when their check box is ticked.</summary>
        public void CheckIfNetworkSettingsIsSelected(bool state)
        {
            IsNetworkSettingsSelected = state;
        }

        /// <summary>
        /// Shows the items whose name or label contains the text (all of the tree for an empty text);
        /// ticking a found item ticks it in the tree.
        /// </summary>
        public void SearchOperation(string text)
        {
            Action search = () =>
            {
                // Before any tree exists there is nothing to search, and the call does nothing.
                if (_Root == null)
                    return;
                if (string.IsNullOrWhiteSpace(text))
                {
                    // Blank text restores the full tree, including ticks made during the search,
                    // because these are the same node objects.
                    GroupCollection = new ObservableCollection<UploadDownloadItemInfo> { _Root };
                    return;
                }
                UploadDownloadItemInfo searchRoot = new UploadDownloadItemInfo { DataItemName = RootName, Label = _Root.Label, IsExpanded = true, IsSaveEnabled = true };
                // Only items match, not groups, and each one is shown flat under a new root, e.g.
                // searching "temp" lists every item whose name or label contains it, ignoring
                // case.
                foreach (UploadDownloadItemInfo item in Walk(_Root).Where(n => n.IsItem && Matches(n, text)))
                {
                    // The copy's tick reaches the real node only through this handler; ticks flow
                    // one way, so ticking the original later does not update an open search list.
                    UploadDownloadItemInfo found = new UploadDownloadItemInfo(item) { SearchParent = searchRoot };
                    UploadDownloadItemInfo original = item;
                    found.PropertyChanged += (sender, e) =>
                    {
                        // The equality check skips the assignment when both states already agree.
                        if (e.PropertyName == "IsSelected" && original.IsSelected != found.IsSelected)
                            original.IsSelected = found.IsSelected;
                    };
                    searchRoot.Children.Add(found);
                }
                GroupCollection = new ObservableCollection<UploadDownloadItemInfo> { searchRoot };
            };
            // GroupCollection is bound to the view, so the search runs on the UI thread. It is
            // invoked synchronously from another thread, and run directly otherwise or when there
            // is no application object.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
                Application.Current.Dispatcher.Invoke(search);
            else
                search();
        }

        private static bool Matches(UploadDownloadItemInfo item, string text)
        {
            return (item.DataItemName ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                || (item.Label ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>The ticked items of the tree (an item with a sensor index carries it in its name).</summary>
        private List<string> SelectedItemNames()
        {
            // Only a state equal to true counts as ticked. An item with sensor index 2 becomes its
            // name, then the marker, then 2, and Distinct drops repeated names.
            return Walk(_Root).Where(n => n.IsItem && n.IsSelected == true)
                .Select(n => string.IsNullOrEmpty(n.SensorIndex) ? n.DataItemName : n.DataItemName + FileToDeviceUploadHelpers.SensorIndexMarker + n.SensorIndex)
                .Distinct().ToList();
        }

        #endregion

        #region File and transfer

        /// <summary>
        /// Reads the configuration file to restore; a file of another device or version is restored only
        /// if the user agrees. False for a file that can't be read or when the user declines.
        /// </summary>
        public bool ValidateDownloadFile(string filePath, bool showMessages)
        {
            try
            {
                // The helper is kept for StartOperation, which reuses it instead of reading the
                // file again.
                _FileHelper = new FileToDeviceUploadHelpers(filePath);
                DeviceIdentity fileIdentity = _FileHelper.DeviceIdentity;
                Device.Is5700ConfigurationFile = fileIdentity.DeviceTypeCode == 70 || fileIdentity.DeviceTypeCode == 71
                    || fileIdentity.DeviceTypeCode == 72 || fileIdentity.DeviceTypeCode == 73 || fileIdentity.DeviceTypeCode == 78;
                if (Device.Identity.DeviceTypeCode == 361 && fileIdentity.DeviceName == "Model 2500")
                    fileIdentity.DeviceTypeCode = 361;
                // Any difference in vendor, device type or software revision counts as a mismatch.
                if (Device.Identity.VendorCode != fileIdentity.VendorCode || Device.Identity.DeviceTypeCode != fileIdentity.DeviceTypeCode
                    || Device.Identity.SoftwareRevision != fileIdentity.SoftwareRevision)
                {
                    // Without messages, a mismatch is rejected and no prompt is shown.
                    if (!showMessages)
                        return false;
                    string message = string.Format(ResourceProvider.GetString("ConfigurationMismatchError"),
                        fileIdentity.DeviceName, fileIdentity.VersionText, Device.Identity.DeviceName, Device.Identity.VersionText);
                    // Only an explicit No rejects the file; any other answer accepts it.
                    return ProlinkMessageBox.Show(message, ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) != MessageBoxResults.No;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error("UploadDownloadModel :: ValidateDownloadFile", ex);
                // On a read failure the helper is cleared, so a later start validates the file
                // again.
                _FileHelper = null;
                if (showMessages)
                    ProlinkMessageBox.Show(ResourceProvider.GetString("InvalidConfigurationFile"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// The items to restore: the ticked items the file holds a value for, each curve and sensor value
        /// under the name the transfer splits ("name//*CurveNumberN", "nameSensorIndexNumberN").
        /// </summary>
        private ItemValueCollection FileItems(List<string> selected)
        {
            ItemValueCollection items = new ItemValueCollection();
            // Names are compared by base name, so a ticked item matches all of its curve and
            // sensor keys in the file. perCurveOrSensor keeps a data-section value from also being
            // added under its plain name when such keys exist.
            HashSet<string> selectedNames = new HashSet<string>(selected.Select(BaseName));
            HashSet<string> perCurveOrSensor = new HashSet<string>(_FileHelper._cmItemsList.Keys.Concat(_FileHelper.SensorIndexItemsList.Keys).Select(BaseName));
            foreach (string key in _FileHelper._cmItemsList.Keys.Concat(_FileHelper.SensorIndexItemsList.Keys))
            {
                if (selectedNames.Contains(BaseName(key)) && !items.Contains(key))
                    items.Add(new ItemValue(key));
            }
            Section dataValueSection = _FileHelper.Configuration.GetSection("dataValueSection");
            if (dataValueSection != null)
            {
                foreach (ItemValueDefinition value in dataValueSection.Children.OfType<ItemValueDefinition>())
                {
                    // An index item is looked up by its index item name when it has one.
                    string name = value is IndexItemDefintion && !string.IsNullOrEmpty(value.IndexItemName) ? value.IndexItemName : value.Name;
                    if (selectedNames.Contains(name) && !perCurveOrSensor.Contains(name) && !items.Contains(name))
                        items.Add(new ItemValue(name));
                }
            }
            return items;
        }

        private static string BaseName(string name)
        {
            // The curve marker is cut wherever it appears, but the sensor marker only after at
            // least one character, so a name that starts with the sensor marker stays whole; e.g.
            // a name followed by the curve marker and 3 gives back just the name.
            int at = name.IndexOf(FileToDeviceUploadHelpers.CurveNumberMarker, StringComparison.Ordinal);
            if (at >= 0)
                name = name.Substring(0, at);
            at = name.IndexOf(FileToDeviceUploadHelpers.SensorIndexMarker, StringComparison.Ordinal);
            return at > 0 ? name.Substring(0, at) : name;
        }

        /// <summary>
        /// Starts the chosen operation: a restore (upload) writes the ticked items of the file to the device;
        /// a save (download) reads them from the device into the file.
        /// </summary>
        public void StartOperation()
        {
            // A running transfer or an empty file path makes the call do nothing.
            if (_OperationStatus == OperationStatus.OperationStarted || string.IsNullOrEmpty(FilePath))
                return;
            List<string> selected = SelectedItemNames();
            IDeviceDataDownload source;
            IDeviceDataUpload destination;
            ItemValueCollection items = new ItemValueCollection();
            if (Operation == OperationType.OperationUpload)
            {
                // A restore needs a file that has been read; when no helper exists the file is
                // validated now with messages, and a false result ends the start.
                if (_FileHelper == null && !ValidateDownloadFile(FilePath, true))
                    return;
                source = new XmlDeviceDataDownload(Device, ResourceProvider, _FileHelper);
                destination = new LiveDeviceDataUpload(Device);
                items = FileItems(selected);
            }
            else if (Operation == OperationType.OperationDownload)
            {
                source = new LiveDeviceDataDownload(Device);
                destination = new XmlDeviceDataUpload(Device, ResourceProvider, FilePath);
                // A save asks the device for every ticked name as it is, including names that
                // carry a sensor index.
                foreach (string name in selected)
                    items.Add(new ItemValue(name));
            }
            else
            {
                return;
            }
            // When nothing is ticked, or none of the ticked items is in the file, a warning is
            // shown and nothing starts.
            if (destination == null || items.Count == 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("Upload_DownloadWarning"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                return;
            }

            // The widget is reset and the tree locked before the engine starts. The status is set
            // to Started beforehand, so status events that arrive at once are judged against it.
            _ErrorItemList.Clear();
            _Widget.lstErrorList.ItemsSource = null;
            _Widget.ProLinkProgressBar.Visible = true;
            _Widget.ProLinkProgressBar.UpdateProgressBarValue(0);
            StartButtonEnable = false;
            TreeControlEnable = false;
            _OperationStatus = OperationStatus.OperationStarted;
            _Engine = new DeviceDataTransfer(source, destination);
            _Engine.ResourceProvider = ResourceProvider;
            // The handlers are attached before SetCollection and Start, so no event arrives
            // unhandled; Dispose detaches them again.
            _Engine.DataTransferStatus += Engine_DataTransferStatus;
            _Engine.DataTransferCompleted += Engine_DataTransferCompleted;
            _Engine.SetCollection(items);
            _Engine.Start();
        }

        /// <summary>Stops a running transfer; the engine then reports its completion.</summary>
        public void StopOperation()
        {
            if (_Engine != null && _OperationStatus == OperationStatus.OperationStarted)
            {
                // The status changes before Stop, so the completion the engine then reports is
                // shown as stopped, not completed.
                _OperationStatus = OperationStatus.OperationStopped;
                _Engine.Stop();
            }
        }

        private void Engine_DataTransferStatus(TransferEventArgs status)
        {
            // Only the first bad item changes the status, and only while the run is Started, so an
            // earlier stop is not overwritten.
            if (!StatusCode.IsGood(status.StatusCode) && _OperationStatus == OperationStatus.OperationStarted)
                _OperationStatus = OperationStatus.OperationCompletedWithErrors;
            // The engine's events may come from another thread, so the widget updates are queued
            // on its dispatcher without waiting.
            _Widget.Dispatcher.BeginInvoke(new Action(() =>
            {
                _Widget.ProLinkProgressBar.UpdateProgressBarValue(status.PrecentCompleted);
                _Widget.ItemTransfered.Text = string.Format("{0} - {1} : {2}", ResourceProvider.GetString("ItemTransfered"),
                    ResourceProvider.GetString(status.ItemName), ResourceProvider.GetString(StatusCode.IsGood(status.StatusCode) ? "Good" : "Bad"));
                // The remaining time is shown as its minute and second parts in the localized
                // format.
                _Widget.RemainingTime.Text = string.Format(ResourceProvider.GetString("RemainingTime"), status.RemainingTime.Minute, status.RemainingTime.Second);
                if (!StatusCode.IsGood(status.StatusCode))
                {
                    _ErrorItemList.Add(new ErrorInfo(status.ItemName, status.StatusCode, status.ItemLabel));
                    // The list is rebuilt from all errors so far each time, showing each item's
                    // label where one is known and its name otherwise.
                    _Widget.lstErrorList.ItemsSource = _ErrorItemList.Select(e => ResourceProvider.GetString(e.ItemLabel ?? e.ItemName)).ToList();
                }
            }));
        }

        private void Engine_DataTransferCompleted(EventArgs arg)
        {
            if (_OperationStatus == OperationStatus.OperationStarted)
                _OperationStatus = OperationStatus.OperationCompleted;
            // The message and icon follow the final status: e.g. a run with one bad item ends with
            // the error message and a warning icon, and only a clean completion shows the
            // information icon.
            string message = _OperationStatus == OperationStatus.OperationCompletedWithErrors ? "DataTransferCompletedWithError"
                : _OperationStatus == OperationStatus.OperationStopped ? "DataTransferStopped" : "DataTransferCompleted";
            MessageBoxImage icon = _OperationStatus == OperationStatus.OperationCompleted ? MessageBoxImage.Information : MessageBoxImage.Warning;
            _Widget.Dispatcher.BeginInvoke(new Action(() =>
            {
                _Widget.ProLinkProgressBar.UpdateProgressBarValue(0);
                _Widget.ProLinkProgressBar.Visible = false;
                StartButtonEnable = true;
                // The tree is unlocked again only when the URD template option is not ticked.
                TreeControlEnable = !URDTemplateIsChecked;
                ProlinkMessageBox.Show(ResourceProvider.GetString(message), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, icon);
            }));
        }

        #endregion

        public void Dispose()
        {
            // Detaching the handlers keeps a late engine event from reaching this model; the
            // engine itself is not stopped here.
            if (_Engine != null)
            {
                _Engine.DataTransferStatus -= Engine_DataTransferStatus;
                _Engine.DataTransferCompleted -= Engine_DataTransferCompleted;
                _Engine = null;
            }
            _FileHelper = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
