/*
 * Runs the device trending widget. The user ticks variables in list boxes, and each tick is added
 * to or removed from an embedded TrendGraphControl. The interval typed in a text box, in seconds
 * or minutes, is passed to CreateTrendViewModel as a publish rate in seconds. Initialize wires
 * events and sizing, but the graph and view model only exist after the Loaded handler runs, so
 * every graph-dependent handler needs Loaded first. The graph can move to a separate maximized
 * window and back, and device type code 24 gets a sensor index selector that writes to the device
 * and clears the graph. On export, the graph's samples are written as a tab-separated UTF-16 file
 * under TrendData with a metadata line built from one device read, and the path goes to the
 * program at ProLinkPath.ProcessVizPath over a named pipe.
 */
using IValueFormatter = ProLink.Core.IValueFormatter;
using Group = ProLink.Core.Group;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.MessageBox;
using ItemCollection = ProLink.Core.ItemCollection;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for CreateTrend.xaml
    /// </summary>
    public partial class DeviceTrendWidget : ProLinkWidgetControl, ILocalizable
    {
        #region variable/constant declaration

        /// <summary>
        /// Most catch blocks in this class log the exception and then carry on, so a failure in a
        /// handler leaves the widget in whatever state it had reached.
        /// </summary>
        private readonly Logger                 log                 = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created in CreateTrendGraph from the Loaded handler and null before that; it is moved
        /// between TrendGraphControlContainer and the maximized window rather than rebuilt.
        /// </summary>
        private          TrendGraphControl      _TrendGraphControl;
        /// <summary>
        /// View model bound to the grid; it receives publish rates through UpdatePublishRate and
        /// holds the sensor index model list used by the index combo.
        /// </summary>
        private          CreateTrendViewModel   _CreateTrendViewModel;
        /// <summary>
        /// Every ListBox in which an item has been selected, collected as selections happen, so
        /// VariablesCollectionModified can find and deselect a variable the graph dropped. A new
        /// list is made on each Loaded.
        /// </summary>
        private          List<ListBox>          _Listboxs;
        /// <summary>
        /// Window that currently hosts, or last hosted, the graph; it is reused only while the
        /// graph is still one of its children.
        /// </summary>
        private          MaximizedTrendView     _MaxTrendView;
        /// <summary>
        /// Snapshot of the graph's per-sample records from TrendSetForCsv; fetched again after each
        /// variable change and at the start of each export.
        /// </summary>
        private          List<ImportTrendLog>   _TrendSet                = new List<ImportTrendLog>();
        /// <summary>
        /// Container for the SensorIndexSP device value; set only for type code 24 on a service
        /// port or in simulation/offline, otherwise null, which Trend_Unloaded checks before
        /// unsubscribing.
        /// </summary>
        IValueContainer                         SensorIndexValueContainer;
        /// <summary>
        /// Time of the last variable add or remove; ProcessVizButton_Click asks for confirmation
        /// once more than 120 seconds have passed since it.
        /// </summary>
        DateTime                                StartTime               = DateTime.Now;
        /// <summary>
        /// Read results, request list and diagnostics for the metadata read; BuildMetaDataForCsv
        /// replaces all three before each export, so item names do not pile up in itemCollection
        /// across exports.
        /// </summary>
        ItemValueResultCollection               historyResults          = new ItemValueResultCollection();
        ItemCollection                          itemCollection          = new ItemCollection();
        DiagnosticInfoCollection                dialogResults           = new DiagnosticInfoCollection();
        /// <summary>
        /// Metadata strings filled by MetaDataForPelvaTo or MetaDataForGALRAVIODevices and joined
        /// into metaData; BuildMetaDataForCsv resets each of them first, so no value from an
        /// earlier export reaches a later one.
        /// </summary>
        private string                          transSerialNum          = string.Empty;
        private string                          deviceTag               = string.Empty;
        private string                          model                   = string.Empty;
        private string                          deviceType              = string.Empty;
        private string                          sensorSerialNumber      = string.Empty;
        private string                          hartDeviceID            = string.Empty;
        private string                          deviceUid               = string.Empty;
        private string                          hardwareRevision        = string.Empty;
        /// <summary>
        /// Entry assembly version texts set by BuildMetaDataForCsv and written as the last two
        /// metadata fields.
        /// </summary>
        private string                          version                 = string.Empty;
        private string                          buildRev                = string.Empty;
        /// <summary>
        /// Result of whichever metadata builder ran, returned by BuildMetaDataForCsv.
        /// </summary>
        private string                          metaData                = string.Empty;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes the components and blocks pasting into the logging interval box.
        /// </summary>
        public DeviceTrendWidget()
        {
            InitializeComponent();
            // Handling the Paste command and marking it handled stops clipboard text from entering
            // the box, so the interval can only change by typing, which TxtLoggingInterval_KeyUp
            // then checks.
            TxtLoggingInterval.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, DisablePaste));
        }
        #endregion

        #region public method

        /// <summary>
        /// Initializes the widget.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Stays disabled until a variable is on the graph and the viewer executable exists;
            // ListBox_SelectionChanged enables it.
            ProcessVizButton.IsEnabled = false;
            // Close calls ThreadExecutionStop to end this state again.
            ThreadExecutionState.ThreadExecutionStart(); // Setting the thread execution state to continuous

            // Localization
            ApplyLabel();

            //Subscribe Loaded event
            this.Loaded += CreateTrend_Loaded;

            //These changes are done to make trending widget more responsive in case of Vio for smaller screens
            double windowHeight = ProlinkWindowOwner.WindowOwner.ActualHeight;
            // Both sizes are read once here from the owner window; resizing that window later does
            // not re-run this adjustment.
            double windowWidth  = ProlinkWindowOwner.WindowOwner.ActualWidth;
            log.Info("DeviceTrendWidget :: Initialize() : Shell Window Height:" + windowHeight.ToString());
            log.Info("DeviceTrendWidget :: Initialize() : Shell Window Width:" + windowWidth.ToString());
            // Small windows shrink the trend row and container to the window height minus 250
            // pixels, e.g. a 680-pixel window gives 430 pixels; heights above 700 keep the XAML
            // sizes.
            if (windowHeight <= 700)
            {
                windowHeight = windowHeight - 250;
                TrendSurface.Height = new GridLength(windowHeight, GridUnitType.Pixel);
                TrendGraphControlContainer.Height = windowHeight;
            }
            // In the same way, a width of 900 or less sets the container width to width minus 250,
            // e.g. 860 gives 610.
            if (windowWidth <= 900)
            {
                TrendGraphControlContainer.Width = windowWidth - 250;
            }
            //Subscribe Device
            DeviceWidget.Subscribe();
            // Removed again in Close; the handler relabels the variable list, the unit combo and
            // the graph.
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            
            // VIO+ device code starts here
            if(((Device)Context.Device).Identity.DeviceTypeCode == 24)
            {
                // Only type code 24 shows the sensor index panel; other devices keep its XAML
                // visibility.
                stackSensorIndex.Visibility = Visibility.Visible;
            }
            if (((Device)Context.Device).Identity.DeviceTypeCode == 24)
            {
                // The device-side value is only watched on a service port connection or when the
                // device is simulated or offline; otherwise SensorIndexValueContainer stays null
                // and device changes do not reach the combo.
                if (Context.Device.IsFeatureEnabled("IsServicePort") || Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                   SensorIndexValueContainer = Context.Device.GetOrCreateValueContainer("SensorIndexSP");
                    
                    if (SensorIndexValueContainer != null)
                    {
                        // Each device-side change of SensorIndexSP moves CmboSensorIndex, which in
                        // turn runs cmboSensorIndex_SelectionChanged.
                        SensorIndexValueContainer.ValueChanged += new ValueChangedDelegate(SensorContainer_ValueChanged);

                    }
                }
            }
            // VIO+ device code ends here.

            this.Unloaded += Trend_Unloaded;
        }

        // VIO+ device code starts here
        private void Trend_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Unloaded; a new delegate for the same target and method compares
            // equal, so this removes the handler added in Initialize.
            if (SensorIndexValueContainer != null)
            {
                SensorIndexValueContainer.ValueChanged -= new ValueChangedDelegate(SensorContainer_ValueChanged);
            }
        }
        // VIO+ device code ends here

        private void ResourceProvider_LanguageChanged(string culture)
        {
            // Depends on the variable list's ItemsSource and on _TrendGraphControl, both set up
            // after Loaded.
            ApplyLabel();

            //Update local names of items in variable list
            ObservableCollection<LogVariableViewModel> items = VariablesList.ItemsSource as ObservableCollection<LogVariableViewModel>;

            // Top-level entries carry a Group in Tag and take their label from the group's name
            // resource; child entries carry a GroupItemName whose Label is reused as it is.
            foreach (LogVariableViewModel item in items)
            {
                Group group = item.Tag as Group;

                item.Label = Context.ResourceProvider.GetString(group.Name);

                foreach (LogVariableViewModel child in item.Children)
                {
                    GroupItemName groupItemName = child.Tag as GroupItemName;
                    child.Label = groupItemName.Label;
                }
            }

            //Update alpha combo
            int index = CmbTimeUnit.SelectedIndex;

            // The unit combo is bound to a Dictionary keyed by unit, so labels are replaced in
            // place; a Dictionary sends no change notice, hence the explicit Items.Refresh, and
            // the saved index is put back so the chosen unit stays selected.
            Dictionary<TimeUnitTypeInfo, string> dynamicList = CmbTimeUnit.ItemsSource as Dictionary<TimeUnitTypeInfo, string>;

            dynamicList[TimeUnitTypeInfo.SECONDS] = Context.ResourceProvider.GetString("LoggingSession_SECONDS");
            dynamicList[TimeUnitTypeInfo.MINUTES] = Context.ResourceProvider.GetString("LoggingSession_MINUTES");

            CmbTimeUnit.Items.Refresh();
            CmbTimeUnit.SelectedIndex = index;

            // The graph's axis labels are cleared before its labels are applied again from the
            // current culture.
            _TrendGraphControl.ClearAxisLabel();
            _TrendGraphControl.UpdateGraphLabel();

            _TrendGraphControl.ApplyLabels();
        }

        private void DisablePaste(object sender, ExecutedRoutedEventArgs e)
        {
            // Marking the command handled stops the default paste into the text box.
            e.Handled = true;
        }

        /// <summary>
        /// Pulls every button and label text from the resource provider; used at startup and again
        /// on each language change.
        /// </summary>
        private void ApplyLabel()
        {
            //Apply label
            GrpLogInterval.Header = Context.ResourceProvider.GetString("TrendingInterval");
            BtnCustomize.Content = Context.ResourceProvider.GetString("CustomizeGraph");
            BtnMaximize.Content = Context.ResourceProvider.GetString("MaximizeGraph");
            BtnExport.Content = Context.ResourceProvider.GetString("ExportGraph");
            BtnClearGraph.Content = Context.ResourceProvider.GetString("Clear");
            BtnPrint.Content = Context.ResourceProvider.GetString("Print");
            BtnUpdateRate.Content = Context.ResourceProvider.GetString("Update");
            txtSensIndex.Text = Context.ResourceProvider.GetString("SensorIndex");
            ProcessVizText.Text = Context.ResourceProvider.GetString("OpenProcessViz");
        }

        /// <summary>
        /// Load event is handled to create the graph object and assign the device as data context of the tab control.
        /// The time unit combobox is reset to its first entry.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateTrend_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A fresh list on every load, so list boxes tracked before an unload are
                // forgotten.
                _Listboxs = new List<ListBox>();

                // The graph and view model are built before the tab control is bound to the
                // device; index 0 selects the first entry of the unit dictionary.
                CreateTrendGraph();
                UcDeviceTabControl.myGrid.DataContext = Context.Device;
                UcDeviceTabControl.DataContext = Context.Device;
                UcDeviceTabControl.Tag = Context.Device;
                CmbTimeUnit.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// TrendGraphControl & CreateTrendViewModel are initialized and assigned for the widget 
        /// </summary>
        private void CreateTrendGraph()
        {
            try
            {
                // The graph is built from the device and resource provider and placed in the
                // container, and the view model gets a reference to it before its Initialize call.
                _TrendGraphControl = new TrendGraphControl(Context.Device, Context.ResourceProvider);
                _CreateTrendViewModel = new CreateTrendViewModel(this.DeviceWidget);
                this.grid.DataContext = _CreateTrendViewModel;
                this.TrendGraphControlContainer.Children.Add(_TrendGraphControl);
                _CreateTrendViewModel.TrendGraphControl1 = _TrendGraphControl;
                // After this, the graph's VariablesModified event is routed to
                // VariablesCollectionModified so the list selections follow removals made on the
                // graph itself.
                _CreateTrendViewModel.Initialize();

                //Subscribe VariablesModified event.
                _TrendGraphControl.VariablesModified += new TrendVariableModified(VariablesCollectionModified);

            }
            catch (Exception ex)
            {
                // A failure here is only logged, so _TrendGraphControl or _CreateTrendViewModel
                // may stay null for later handlers.
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Handling List box selection changed.
        /// Add or remove selected variable from the graph.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handles both directions of a variable selection in one method: additions go to the
            // graph and may be refused, removals are taken off the graph, and either one resets
            // the CSV snapshot and StartTime.
            try
            {
                // Only one direction is handled per event; when anything was added, RemovedItems
                // is ignored.
                if (e.AddedItems.Count > 0)
                {
                    // An empty or whitespace interval counts as invalid: the box is reset through
                    // the resource provider, the error icon is shown, the rate is set to 0 and a
                    // warning appears, yet the variable is still added below.
                    if (string.IsNullOrWhiteSpace(TxtLoggingInterval.Text))
                    {
                        int defaultinterval = 0;
                        TxtLoggingInterval.Text = Context.ResourceProvider.GetString(" ");
                        StatusIcon.StatusImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ConfigFiles;component/Images/Error1.ico"));
                        StatusIcon.Visibility = Visibility.Visible;
                        _CreateTrendViewModel.UpdatePublishRate(defaultinterval);
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("TrendingIntervalInvalid") + "\n \n " + DateTime.Now.ToString(), "ProLinkIII", MessageBoxButtons.Ok, MessageBoxImage.Exclamation);
                        TxtLoggingInterval.Background = Brushes.White;
                    }
                    else
                        StatusIcon.Visibility = Visibility.Hidden;
                    // Only the first added entry is used; its Tag must be a GroupItemName, whose
                    // Name identifies the variable on the graph.
                    LogVariableViewModel item = e.AddedItems[0] as LogVariableViewModel;

                    GroupItemName groupItemName = item.Tag as GroupItemName;

                    ListBox listBox = sender as ListBox;

                    // The sender list box is recorded once, so VariablesCollectionModified can
                    // later search its SelectedItems.
                    if (!_Listboxs.Contains(listBox))
                    {
                        _Listboxs.Add(listBox);
                    }

                    // Add item to graph. 
                    // If the graph can't take more variables, the item won't be added to graph.
                    if (!_TrendGraphControl.AddItem(groupItemName.Name, false))
                    {
                        // Remove selected item
                        listBox.SelectedItems.RemoveAt(listBox.SelectedItems.Count - 1);
                        // The refused entry was the last one in SelectedItems; removing it raises
                        // another SelectionChanged with that entry in RemovedItems, so the removal
                        // branch below also runs for it before its checkbox is cleared here.
                        item.IsChecked = false;
                    }
                    else
                    {
                        //For CSV add
                        _TrendGraphControl.ClearTrendSet();
                        // After a successful add, the graph's sample set is cleared and StartTime
                        // restarts, so the next export starts from the current variable set.
                        StartTime = DateTime.Now;
                        _TrendSet = _TrendGraphControl.TrendSetForCsv();
                    }

                    // Enables the viewer button when a viewer path is set and exists on disk and
                    // at least one variable is on the graph; the removal branch disables it again
                    // once the graph is empty.
                    if (!string.IsNullOrEmpty(ProLinkPath.ProcessVizPath) && _TrendGraphControl != null && _TrendGraphControl._ItemList.Count > 0 && !ProcessVizButton.IsEnabled && File.Exists(ProLinkPath.ProcessVizPath))
                    {
                        ProcessVizButton.IsEnabled = true;
                    }
                }
                else if (e.RemovedItems.Count > 0)
                {
                    // The first removed entry identifies the variable through its GroupItemName.
                    LogVariableViewModel item = e.RemovedItems[0] as LogVariableViewModel;

                    GroupItemName groupItemName = item.Tag as GroupItemName;

                    // Same empty-interval handling as in the add branch, except that the 0
                    // interval is also written straight to the graph's PublishingIntervel.
                    if (string.IsNullOrWhiteSpace(TxtLoggingInterval.Text))
                    {
                        byte defaultinterval = 0;
                        TxtLoggingInterval.Text = Context.ResourceProvider.GetString(" ");
                        StatusIcon.StatusImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ConfigFiles;component/Images/Error1.ico"));
                        StatusIcon.Visibility = Visibility.Visible;
                        _CreateTrendViewModel.UpdatePublishRate(defaultinterval);
                        _TrendGraphControl.PublishingIntervel = defaultinterval;
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("TrendingIntervalInvalid") + "\n \n " + DateTime.Now.ToString(), "ProLinkIII", MessageBoxButtons.Ok, MessageBoxImage.Exclamation);
                    }
                    else
                        StatusIcon.Visibility = Visibility.Hidden;

                    // The variable is removed by name, with Guid.Empty as the id argument.
                    _TrendGraphControl.RemoveItem(Guid.Empty, groupItemName.Name);
                    item.IsChecked = false;

                    //For CSV remove
                    _TrendGraphControl.ClearTrendSet();
                    // As after an add, the sample set and StartTime restart, so the next export
                    // starts from this point.
                    StartTime = DateTime.Now;
                    _TrendSet = _TrendGraphControl.TrendSetForCsv();
                    
                    // With no variables left on the graph, the viewer button stays disabled until
                    // an add enables it again.
                    if (_TrendGraphControl != null && _TrendGraphControl._ItemList.Count == 0)
                    {
                        ProcessVizButton.IsEnabled = false;
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Handling removing the selected variable in variable list box when graph is full and alert message is triggered.
        /// The item removed from graph control is passed via "itemName" parameter.
        /// </summary>
        /// <param name="itemName"></param>
        private void VariablesCollectionModified(string itemName, bool isAdded)
        {
            // Only removals reported by the graph act here (isAdded false); add notices are
            // ignored.
            try
            {
                if (!isAdded)
                {
                    // Each tracked list box is searched for a selected entry whose GroupItemName
                    // matches; j keeps the position so the entry can be removed by index.
                    foreach (ListBox listBox in this._Listboxs)
                    {
                        int j = 0;
                        foreach (object obj in listBox.SelectedItems)
                        {
                            if ((((LogVariableViewModel)obj).Tag as GroupItemName).Name == itemName)
                            {
                                // Removing changes SelectedItems while it is being enumerated, so
                                // the loop must break at once; the removal also raises
                                // ListBox_SelectionChanged for that entry, and only the first
                                // match per list box is removed.
                                listBox.SelectedItems.RemoveAt(j);
                                break;
                            }
                            j++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Shows the customize dialog of the graph
        /// </summary>
        private void CustomizeGraph_Click(object sender, RoutedEventArgs e)
        {
            // Opens the graph's own customize dialog; the graph must already exist.
            _TrendGraphControl.ShowCustomizeDialog();
        }

        private void MaximizeGraph_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the graph is already inside the open maximized window, that window is brought
                // forward instead of a second one being made.
                if (_MaxTrendView != null && _MaxTrendView.MaximizedTrendViewContainer.Children.Contains(_TrendGraphControl))
                {
                    _MaxTrendView.Activate();
                    return;
                }

                // A new window is made whenever the graph is not in the current one; its close
                // event moves the graph back.
                _MaxTrendView = new MaximizedTrendView();
                _MaxTrendView.closeMaximizedTrendGraph += new MaximizeTrendGraphClose(maxTrendView_closeMaximizedTrendGraph);
                if (_TrendGraphControl != null)
                {
                    // While maximized, the first two custom menu entries of the chart are hidden
                    // and the remove-variable menu item's Tag is set to "Maximized".
                    _TrendGraphControl.proTrendControl.PeUserInterface.Menu.CustomMenu[0, 0] = Gigasoft.ProEssentials.Enums.CustomMenu.Hide;
                    _TrendGraphControl.proTrendControl.PeUserInterface.Menu.CustomMenu[1, 0] = Gigasoft.ProEssentials.Enums.CustomMenu.Hide;
                    _TrendGraphControl.cmnuRemoveVariable.Tag = "Maximized";
                    TrendGraphControl graphcontrol = _TrendGraphControl;
                    // A WPF element can have only one parent, so the graph leaves the widget's
                    // container before it is added to the maximized window.
                    TrendGraphControlContainer.Children.Remove(_TrendGraphControl);
                    _MaxTrendView.MaximizedTrendViewContainer.Children.Add(graphcontrol);
                    _MaxTrendView.ShowInTaskbar = false;
                    _MaxTrendView.Show();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        private void maxTrendView_closeMaximizedTrendGraph()
        {
            try
            {
                // Runs when the maximized window closes and moves the graph back in the same
                // remove-then-add order.
                _MaxTrendView.MaximizedTrendViewContainer.Children.Remove(_TrendGraphControl);
                this.TrendGraphControlContainer.Children.Add(_TrendGraphControl);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        private void ExportGraph_Click(object sender, RoutedEventArgs e)
        {
            // Export and print go straight to the graph control and need it to exist.
            _TrendGraphControl.ExportGraph();
        }

        /// <summary>
        /// Culture changes are handled through ResourceProvider_LanguageChanged, so this override
        /// does nothing.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
        }

        private void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            _TrendGraphControl.PrintGraph();
        }

        private void BtnUpdateRate_Click(object sender, RoutedEventArgs e)
        {
            // The text is read as whole units and converted to seconds when minutes are selected,
            // e.g. 5 with MINUTES gives 300, while 5 with SECONDS stays 5.
            if (!string.IsNullOrWhiteSpace(TxtLoggingInterval.Text))
            {
                int logginginterval = Convert.ToInt32(TxtLoggingInterval.Text);
                StatusIcon.Visibility = Visibility.Hidden;
                // Because the combo's items come from a Dictionary, the selected box item is a
                // KeyValuePair whose Key is the unit.
                var object1 = (KeyValuePair<TimeUnitTypeInfo, string>)CmbTimeUnit.SelectionBoxItem;
                if (object1.Key == TimeUnitTypeInfo.MINUTES)
                {
                    logginginterval = logginginterval * 60;
                }
                _CreateTrendViewModel.UpdatePublishRate(logginginterval);
                TxtLoggingInterval.Background = Brushes.White;
            }
            else
            {
                // Empty box: the same error state as in ListBox_SelectionChanged, with the rate
                // set to 0 after the warning is shown.
                int defaultinterval = 0;
                TxtLoggingInterval.Text = Context.ResourceProvider.GetString(" ");
                StatusIcon.StatusImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ConfigFiles;component/Images/Error1.ico"));
                StatusIcon.Visibility = Visibility.Visible;
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("TrendingIntervalInvalid") + "\n \n " + DateTime.Now.ToString(), "ProLinkIII", MessageBoxButtons.Ok, MessageBoxImage.Exclamation);
               

                _CreateTrendViewModel.UpdatePublishRate(defaultinterval);
            }
        }

        public override void Close()
        {
            // Shutdown order is base close, then the end of the execution state started in
            // Initialize, then graph close; an exception in any step skips the rest of the try
            // block, but the unsubscribing below still runs.
            try
            {
                base.Close();
                ThreadExecutionState.ThreadExecutionStop();

                _TrendGraphControl.Close();
            }

            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            if (Context.ResourceProvider != null)
            {
                Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            }

            // This line is outside the try, so it needs _CreateTrendViewModel to have been created
            // on Loaded.
            _CreateTrendViewModel.UnsubscribeLanguageChange();

        }

        private void BtnClearGraph_Click(object sender, RoutedEventArgs e)
        {
            // Clears the plotted data on the graph control.
            _TrendGraphControl.ClearGraph();
        }

        private void CheckBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
        private void Itm_Initialized(object sender, EventArgs e)
        {
            log.Info("CreateTrend.xaml.cs:: CreateTrend : Itm_Initialized()");
        }

        /// <summary>
        /// After each key release, an interval equal to 0 is replaced by the resource string keyed
        /// "1", so the box does not keep a zero.
        /// </summary>
        private void TxtLoggingInterval_KeyUp(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(TxtLoggingInterval.Text))
            {
                TxtLoggingInterval.Text.Trim();
                if (Convert.ToInt32(TxtLoggingInterval.Text) == 0)
                {
                    TxtLoggingInterval.Text = Context.ResourceProvider.GetString("1");
                }
            }

        }
        /// <summary>
        /// Opening the unit drop-down replaces any positive interval with the resource string keyed
        /// "1" and hides the error icon; 0 or an empty box is left as it is.
        /// </summary>
        private void cmbTimeUnitType_Opened(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(TxtLoggingInterval.Text))
            {
                TxtLoggingInterval.Text.Trim();
                if (Convert.ToInt32(TxtLoggingInterval.Text) > 0)
                {
                    TxtLoggingInterval.Text = Context.ResourceProvider.GetString("1");
                    StatusIcon.Visibility = Visibility.Hidden;
                }
            }
        }
        
		/// <summary>
        /// VIO+ device code starts here 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void SensorContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Device-side index changes are copied into the combo; setting SelectedIndex raises
            // cmboSensorIndex_SelectionChanged, which writes the index back to the device.
            if(args != null && args.Value != null)
            {
                CmboSensorIndex.SelectedIndex = Convert.ToInt16(args.Value);
            }            
        }

        private void CmboSensorIndex_Loaded(object sender, RoutedEventArgs e)
        {
            ushort sensidx;
            // Runs only when the identity's sensorIndex parses as an unsigned 16-bit number; the
            // model list is built first, the parsed value becomes the selected index, and then the
            // list is bound.
            if (((Device)Context.Device).Identity.sensorIndex != null && UInt16.TryParse(((Device)Context.Device).Identity.sensorIndex, out sensidx))
            {

                _CreateTrendViewModel.SensorIndexModels();
                CmboSensorIndex.SelectedIndex = sensidx;
                CmboSensorIndex.ItemsSource = _CreateTrendViewModel.LstSensorIndexModels;
                // A further note is shown when the view model reports isNeptuneServicePort.
                if(_CreateTrendViewModel.isNeptuneServicePort)
                {
                    txtNoteMsg.Text = Context.ResourceProvider.GetString("txtNoteTrendNeptune");
                }                
            }
        }

        /// <summary>
        /// VIO+ code starts - event handler of index combobox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmboSensorIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int sensIndex;
            // Acts only when sensorIndex parses as an int and the combo is enabled. The index is
            // written to SensorIndexSP and read back; 0 picks the Sensor1 resource and anything
            // else Sensor2, and the title joins device name, that label, the trimmed
            // SensorType_Str16 value and the widget name.
            if (int.TryParse(((Device)Context.Device).Identity.sensorIndex, out sensIndex) && CmboSensorIndex.IsEnabled)
            {
                Context.Device.Write("SensorIndexSP", CmboSensorIndex.SelectedIndex);
                string s = (Context.Device.ReadValue<UInt16>("SensorIndexSP") == 0 ? "Sensor1" : "Sensor2");
                string sensorType = Context.Device.ReadValue<String>("SensorType_Str16");
                Application.Current.MainWindow.Title = Context.Device.DisplayName + "-" + Context.ResourceProvider.GetString(s) + "-" + sensorType.Trim() + "-" + Context.ResourceProvider.GetString(Definition.Name);
                // The UI thread waits one second before the graph is cleared and the tab control's
                // DataContext and Tag are assigned the device again.
                Thread.Sleep(1000);
                _TrendGraphControl.ClearGraph();
                UcDeviceTabControl.myGrid.DataContext = Context.Device;
                UcDeviceTabControl.DataContext = Context.Device;
                UcDeviceTabControl.Tag = Context.Device;
            }
        }        
        #endregion
        // VIO+ code Ends Here

        // metadata and export csv section starts here
        private string ISO_Date()
        {
            // Four-digit year, full month name in the current culture, two-digit day, then hours
            // and minutes on a 24-hour clock, joined by underscores; two exports in the same
            // minute get the same name, and the second replaces the first file.
            string fileTimeStamp = System.DateTime.Now.ToString("yyyy_MMMM_dd_HHmm");

            return fileTimeStamp;
        }

        private string ModelForPelvaTo()
        {
            // Maps the identity's DeviceModel to a display name through resource keys; the two
            // HART 7 variants share one key, three models are used verbatim, and any other model
            // gives an empty string.
            string model = string.Empty;
            switch (((Device)Context.Device).Identity.DeviceModel)
            {
                case "8712EM/8732EM":
                    model = Context.Device.ResourceProvider.GetString("8712E_8732E");
                    break;
                case "8732E":
                case "8732ES":
                    model = Context.Device.ResourceProvider.GetString("8732E");
                    break;
                case "8712E":
                    model = Context.Device.ResourceProvider.GetString("8712E");
                    break;
                case "8712H":
                    model = Context.Device.ResourceProvider.GetString("MagHS");
                    break;
                case "8732E HR7":
                    model = Context.Device.ResourceProvider.GetString("8712E_8732E_H7");
                    break;
                case "8712EM/8732EM HART 7":
                    model = Context.Device.ResourceProvider.GetString("8712E_8732E_H7");
                    break;
                case "8782":
                case "8600D":
                case "8800D":
                    model = ((Device)Context.Device).Identity.DeviceModel;
                    break;
                case "8800D HR7":
                    model = Context.Device.ResourceProvider.GetString("8800DHR7");
                    break;
            }

            return model;
        }

        private void MetaDataForPelvaTo()
        {
            string mariaDbVersionRev = string.Empty;
            string deviceAppVersionRev = string.Empty;
            string softwareVerRev = string.Empty;
            string protocolVersion = string.Empty;
            // Every candidate item is requested in one high-priority read; each field below falls
            // back to "0" when its item is absent or has a null value.
            string[] itms = new string[] { "Tag_Str8", "700HartDevID_700", "700HartDevID", "SensorSerialNumber_UINT32", "FinalAssemblyNumber", "FinalAssembly_Number", "FinalAssemblyNumber_Int32", "CurrentHardwareRevision", "HardwareRevision", "SoftwareRevision", "UniversalRevision", "FieldDeviceRevision" };

            itemCollection.AddItems(itms);
            Context.Device.Read(new OperationContext(IOPriority.High), itemCollection, out historyResults, out dialogResults);

            deviceTag = historyResults.Contains("Tag_Str8") && historyResults["Tag_Str8"].Value != null ? historyResults["Tag_Str8"].Value.ToString() : "0";

            // 8712H takes its UID from 700HartDevID, every other model from 700HartDevID_700.
            if (((Device)Context.Device).Identity.DeviceModel == "8712H")
            {
                deviceUid = historyResults.Contains("700HartDevID") && historyResults["700HartDevID"].Value != null ? historyResults["700HartDevID"].Value.ToString() : "0";
            }
            else
            {
                deviceUid = historyResults.Contains("700HartDevID_700") && historyResults["700HartDevID_700"].Value != null ? historyResults["700HartDevID_700"].Value.ToString() : "0";
            }

            // Because && binds tighter than ||, this is true for a modbus 8712EM/8732EM connection
            // or whenever Identity.Count is 24, whatever the connection or model; the same test
            // recurs below.
            if (((Device)Context.Device).Identity.ConnectionType.Contains("modbus") && ((Device)Context.Device).Identity.DeviceModel == "8712EM/8732EM" || ((Device)Context.Device).Identity.Count == 24)
            {
                hardwareRevision = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }

            else
            {
                // The raw HardwareRevision value, or "0", is passed through the device's
                // RF_HardwareRevisionFormatter.
                var rfHardwareRevision = historyResults.Contains("HardwareRevision") && historyResults["HardwareRevision"].Value != null ? historyResults["HardwareRevision"].Value.ToString() : "0";
                IValueFormatter hardwareRevisionFormatter = Context.Device.GetFormatter("RF_HardwareRevisionFormatter");
                hardwareRevision = hardwareRevisionFormatter.Format(rfHardwareRevision, "");
            }

            // The 8800D, 8800D HR7 and 8600D models report the sensor serial as not applicable.
            if (((Device)Context.Device).Identity.DeviceModel == "8800D" || ((Device)Context.Device).Identity.DeviceModel == "8800D HR7" || ((Device)Context.Device).Identity.DeviceModel == "8600D")
            {
                sensorSerialNumber = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }

            else
            {
                sensorSerialNumber = historyResults.Contains("SensorSerialNumber_UINT32") && historyResults["SensorSerialNumber_UINT32"].Value != null ? historyResults["SensorSerialNumber_UINT32"].Value.ToString() : "0";
            }

            // 8712E and 8712H read the transmitter serial from FinalAssemblyNumber, the other
            // models from FinalAssemblyNumber_Int32.
            if (((Device)Context.Device).Identity.DeviceModel == "8712E" || (((Device)Context.Device).Identity.DeviceModel == "8712H"))
            {
                transSerialNum = historyResults.Contains("FinalAssemblyNumber") && historyResults["FinalAssemblyNumber"].Value != null ? historyResults["FinalAssemblyNumber"].Value.ToString() : "0";
            }

            else
            {
                transSerialNum = historyResults.Contains("FinalAssemblyNumber_Int32") && historyResults["FinalAssemblyNumber_Int32"].Value != null ? historyResults["FinalAssemblyNumber_Int32"].Value.ToString() : "0";
            }

            if (((Device)Context.Device).Identity.DeviceModel == "8712H")
            {
                hartDeviceID = historyResults.Contains("700HartDevID") && historyResults["700HartDevID"].Value != null ? historyResults["700HartDevID"].Value.ToString() : "0";
            }

            else if (((Device)Context.Device).Identity.ConnectionType.Contains("modbus") && ((Device)Context.Device).Identity.DeviceModel == "8712EM/8732EM" || ((Device)Context.Device).Identity.Count == 24)
            {
                hartDeviceID = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }

            else
            {
                hartDeviceID = historyResults.Contains("700HartDevID_700") && historyResults["700HartDevID_700"].Value != null ? historyResults["700HartDevID_700"].Value.ToString() : "0";
            }

            // When this is true, both revision parts hold the not-applicable text, which selects
            // the shorter version form below.
            if (((Device)Context.Device).Identity.ConnectionType.Contains("modbus") && ((Device)Context.Device).Identity.DeviceModel == "8712EM/8732EM" || ((Device)Context.Device).Identity.Count == 24)
            {
                mariaDbVersionRev = deviceAppVersionRev =Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else
            {
                mariaDbVersionRev = historyResults.Contains("UniversalRevision") && historyResults["UniversalRevision"].Value != null ? historyResults["UniversalRevision"].Value.ToString() : "0";
                deviceAppVersionRev = historyResults.Contains("FieldDeviceRevision") && historyResults["FieldDeviceRevision"].Value != null ? historyResults["FieldDeviceRevision"].Value.ToString() : "0";
            }

            softwareVerRev = historyResults.Contains("SoftwareRevision") && historyResults["SoftwareRevision"].Value != null ? historyResults["SoftwareRevision"].Value.ToString() : "0";

            // If either part is not applicable, the version is SoftwareRevision divided by ten,
            // e.g. 15 gives 1.5, and protocolVersion stays empty when it does not parse as a
            // float. Otherwise the three parts are joined with dots, e.g. 7, 1 and 15 give 7.1.15.
            if (mariaDbVersionRev == Context.Device.ResourceProvider.GetString("NotApplicableInSMV") || deviceAppVersionRev == Context.Device.ResourceProvider.GetString("NotApplicableInSMV"))
            {
                float swVersion;
                if (float.TryParse(softwareVerRev, out swVersion))
                {
                    swVersion = swVersion / 10.0f;
                    protocolVersion = swVersion.ToString().TrimEnd();
                }
            }
            else
            {
                protocolVersion = mariaDbVersionRev + "." + deviceAppVersionRev + "." + softwareVerRev.Trim();
            }

            // Space-separated KEY:value fields; SM is a fixed N/A, Model comes from
            // ModelForPelvaTo, and deviceType here is the full type code set by
            // BuildMetaDataForCsv.
            metaData = "TAG:" + deviceTag.Trim() + " UID:" + deviceUid.Trim() + " SW:" + protocolVersion + " DeviceType:" + deviceType.Trim() + " Model:" + ModelForPelvaTo() + " SM:N/A SSN:" + sensorSerialNumber.Trim() + " TSN:" + transSerialNum.Trim() + " HR:" + hardwareRevision.Trim() + " HARTDeviceID:" + hartDeviceID.Trim() + " ProLinkIIIVersion:" + version.Trim() + " Build:" + buildRev.Trim();
        }

        private void MetaDataForGALRAVIODevices()
        {
            // Requests every item that any type code below may use, in one high-priority read;
            // each lookup falls back to "0" for an item that is missing or null.
            string[] itms = new string[] { "Tag_Str8_9701", "FinalAssemblyNumber_Int32", "LongTag_Str32", "Tag_Str8", "TransmitterSoftwareVersionNumber", "Model700SoftwareRevision", "SensorType_Str16", "SensorSerialNumber_UINT32", "700HartDevID_Int32", "TransmitterSoftwareRevision", "700HartDevID_700_Int32", "FinalAssemblyNumber", "FieldbusTag", "700HartDevID_700", "DeviceUID", "TimeZone", "SensorSerialNumber" };

            itemCollection.AddItems(itms);
            Context.Device.Read(new OperationContext(IOPriority.High), itemCollection, out historyResults, out dialogResults);

            deviceTag = historyResults.Contains("Tag_Str8") && historyResults["Tag_Str8"].Value != null ? historyResults["Tag_Str8"].Value.ToString() : "0";

            // The tag comes from FieldbusTag for codes 72, 73, 74 and 78, from Tag_Str8_9701 for
            // 30, and from Tag_Str8 otherwise.
            if (((Device)Context.Device).Identity.DeviceTypeCode == 72 || ((Device)Context.Device).Identity.DeviceTypeCode == 73 || (((Device)Context.Device).Identity.DeviceTypeCode == 74) || ((Device)Context.Device).Identity.DeviceTypeCode == 78)
            {
                deviceTag = historyResults.Contains("FieldbusTag") && historyResults["FieldbusTag"].Value != null ? historyResults["FieldbusTag"].Value.ToString() : "0";
            }

            else if (((Device)Context.Device).Identity.DeviceTypeCode == 30)
            {
                deviceTag = historyResults.Contains("Tag_Str8_9701") && historyResults["Tag_Str8_9701"].Value != null ? historyResults["Tag_Str8_9701"].Value.ToString() : "0";
            }

            model = ((Device)Context.Device).Identity.DeviceName.ToString();

            // Codes of three or more digits lose their last digit, e.g. 361 becomes "36"; shorter
            // codes keep the full value set by BuildMetaDataForCsv, e.g. "24".
            if (((Device)Context.Device).Identity.DeviceTypeCode.ToString().Length > 2)
            {
                deviceType = ((Device)Context.Device).Identity.DeviceTypeCode.ToString().Remove(((Device)Context.Device).Identity.DeviceTypeCode.ToString().Length - 1, 1);
            }

            // Code 30 reports no sensor serial; the listed codes read SensorSerialNumber_UINT32
            // and the others SensorSerialNumber.
            if (((Device)Context.Device).Identity.DeviceTypeCode == 30)
            {
                sensorSerialNumber = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }

            else if (((Device)Context.Device).Identity.DeviceTypeCode == 55 || ((Device)Context.Device).Identity.DeviceTypeCode == 53 || ((Device)Context.Device).Identity.DeviceTypeCode == 44 || ((Device)Context.Device).Identity.DeviceTypeCode == 40 || ((Device)Context.Device).Identity.DeviceTypeCode == 57 || ((Device)Context.Device).Identity.DeviceTypeCode == 23 || ((Device)Context.Device).Identity.DeviceTypeCode == 59 || ((Device)Context.Device).Identity.DeviceTypeCode == 7 || ((Device)Context.Device).Identity.DeviceTypeCode == 80 || ((Device)Context.Device).Identity.DeviceTypeCode == 50)
            {
                sensorSerialNumber = historyResults.Contains("SensorSerialNumber_UINT32") && historyResults["SensorSerialNumber_UINT32"].Value != null ? historyResults["SensorSerialNumber_UINT32"].Value.ToString() : "0";
            }
            else
            {
                sensorSerialNumber = historyResults.Contains("SensorSerialNumber") && historyResults["SensorSerialNumber"].Value != null ? historyResults["SensorSerialNumber"].Value.ToString() : "0";
            }

            // Code 44 is not applicable only below software revision 3.0; from 3.0 on it takes the
            // last branch and reads 700HartDevID_700.
            if (((Device)Context.Device).Identity.DeviceTypeCode == 54 || ((Device)Context.Device).Identity.DeviceTypeCode == 55 || ((Device)Context.Device).Identity.DeviceTypeCode == 53 || ((Device)Context.Device).Identity.DeviceTypeCode == 43 || (((Device)Context.Device).Identity.DeviceTypeCode == 44 && ((Device)Context.Device).Identity.SoftwareRevision < 3.0))
            {
                hartDeviceID = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else if (((Device)Context.Device).Identity.DeviceTypeCode == 24 || ((Device)Context.Device).Identity.DeviceTypeCode == 40 || ((Device)Context.Device).Identity.DeviceTypeCode == 50 || ((Device)Context.Device).Identity.DeviceTypeCode == 57 || ((Device)Context.Device).Identity.DeviceTypeCode == 59 || ((Device)Context.Device).Identity.DeviceTypeCode == 30 || ((Device)Context.Device).Identity.DeviceTypeCode == 7)
            {
                hartDeviceID = historyResults.Contains("700HartDevID_700_Int32") && historyResults["700HartDevID_700_Int32"].Value != null ? historyResults["700HartDevID_700_Int32"].Value.ToString() : "0";
            }
            else
            {
                hartDeviceID = historyResults.Contains("700HartDevID_700") && historyResults["700HartDevID_700"].Value != null ? historyResults["700HartDevID_700"].Value.ToString() : "0";
            }

            if (((Device)Context.Device).Identity.DeviceTypeCode == 53 || ((Device)Context.Device).Identity.DeviceTypeCode == 44 || ((Device)Context.Device).Identity.DeviceTypeCode == 40 || ((Device)Context.Device).Identity.DeviceTypeCode == 57 || ((Device)Context.Device).Identity.DeviceTypeCode == 59 || ((Device)Context.Device).Identity.DeviceTypeCode == 30 || ((Device)Context.Device).Identity.DeviceTypeCode == 7 || ((Device)Context.Device).Identity.DeviceTypeCode == 50 || ((Device)Context.Device).Identity.DeviceTypeCode == 80)
            {
                transSerialNum = historyResults.Contains("FinalAssemblyNumber_Int32") && historyResults["FinalAssemblyNumber_Int32"].Value != null ? historyResults["FinalAssemblyNumber_Int32"].Value.ToString() : "0";
            }
            else
            {
                transSerialNum = historyResults.Contains("FinalAssemblyNumber") && historyResults["FinalAssemblyNumber"].Value != null ? historyResults["FinalAssemblyNumber"].Value.ToString() : "0";
            }

            // DeviceUID is turned into an unsigned 32-bit number and written as uppercase hex
            // without padding, e.g. 255 gives "FF"; a missing value gives "0".
            uint deviceIDValue = historyResults.Contains("DeviceUID") && historyResults["DeviceUID"].Value != null ? Convert.ToUInt32(historyResults["DeviceUID"].Value) : 0;
            deviceUid = (deviceIDValue).ToString("X");

            string softwareRevision = string.Empty;
            // The listed codes have no 800 revision; code 75 uses a fixed literal in simulation
            // and not applicable otherwise; the rest prefix six zeros to Model700SoftwareRevision,
            // e.g. 12 becomes 00000012, or use 00000000 when nothing was read.
            if (((Device)Context.Device).Identity.DeviceTypeCode == 22 || ((Device)Context.Device).Identity.DeviceTypeCode == 21 || ((Device)Context.Device).Identity.DeviceTypeCode == 58 || ((Device)Context.Device).Identity.DeviceTypeCode == 61 || ((Device)Context.Device).Identity.DeviceTypeCode == 24 || ((Device)Context.Device).Identity.DeviceTypeCode == 23 || ((Device)Context.Device).Identity.DeviceTypeCode == 7 || ((Device)Context.Device).Identity.DeviceTypeCode == 57 || ((Device)Context.Device).Identity.DeviceTypeCode == 59 || ((Device)Context.Device).Identity.DeviceTypeCode == 80 || ((Device)Context.Device).Identity.DeviceTypeCode == 40 || ((Device)Context.Device).Identity.DeviceTypeCode == 30)
            {
                softwareRevision = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }

            else if (((Device)Context.Device).Identity.DeviceTypeCode == 75)
            {
                if (((Device)Context.Device).Identity.ConnectionType.Contains("simulation"))
                {
                    softwareRevision = "00000011";
                }
                else
                {
                    softwareRevision = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
                }
            }
            else
            {
                softwareRevision = historyResults.Contains("Model700SoftwareRevision") && historyResults["Model700SoftwareRevision"].Value != null ? "000000" + historyResults["Model700SoftwareRevision"].Value.ToString() : "00000000";
            }

            // For these codes the transmitter software version wins over the value set just above.
            if (((Device)Context.Device).Identity.DeviceTypeCode == 52 || ((Device)Context.Device).Identity.DeviceTypeCode == 55 || ((Device)Context.Device).Identity.DeviceTypeCode == 54 || ((Device)Context.Device).Identity.DeviceTypeCode == 50)
            {
                softwareRevision = historyResults.Contains("TransmitterSoftwareVersionNumber") && historyResults["TransmitterSoftwareVersionNumber"].Value != null ? "000000" + historyResults["TransmitterSoftwareVersionNumber"].Value.ToString() : "00000000";
            }

            // Holds the SensorType_Str16 value, trimmed, for live connections and not applicable
            // for simulation or offline; it fills the SM field, or MM in the second layout.
            string transmitterSoftwareRevision = historyResults.Contains("SensorType_Str16") && historyResults["SensorType_Str16"].Value != null ? historyResults["SensorType_Str16"].Value.ToString() : "0";
            transmitterSoftwareRevision = !((Device)Context.Device).Identity.ConnectionType.Contains("simulation") && !((Device)Context.Device).Identity.ConnectionType.Contains("offline") ? transmitterSoftwareRevision.Trim() : Context.Device.ResourceProvider.GetString("NotApplicableInSMV");

            string softwareVersion = string.Empty;
            // softwareVersion takes the first value present in the order
            // TransmitterSoftwareVersionNumber, TransmitterSoftwareRevision,
            // Model700SoftwareRevision, and stays empty if none was read.
            if (historyResults.Contains("TransmitterSoftwareVersionNumber") && historyResults["TransmitterSoftwareVersionNumber"].Value != null)
            {
                softwareVersion = historyResults["TransmitterSoftwareVersionNumber"].Value.ToString();
            }
            else if (historyResults.Contains("TransmitterSoftwareRevision") && historyResults["TransmitterSoftwareRevision"].Value != null)
            {
                softwareVersion = historyResults["TransmitterSoftwareRevision"].Value.ToString();
            }
            else if (historyResults.Contains("Model700SoftwareRevision") && historyResults["Model700SoftwareRevision"].Value != null)
            {
                softwareVersion = historyResults["Model700SoftwareRevision"].Value.ToString();
            }

            string cpuHartId = string.Empty;
            // The first list that contains the type code chooses the HART id item; codes in no
            // list get not applicable.
            if (((Device)Context.Device).Identity.DeviceTypeCode == 37 || ((Device)Context.Device).Identity.DeviceTypeCode == 41 || ((Device)Context.Device).Identity.DeviceTypeCode == 39 || ((Device)Context.Device).Identity.DeviceTypeCode == 361 || ((Device)Context.Device).Identity.DeviceTypeCode == 42 || ((Device)Context.Device).Identity.DeviceTypeCode == 36 || ((Device)Context.Device).Identity.DeviceTypeCode == 43 || ((Device)Context.Device).Identity.DeviceTypeCode == 38 || ((Device)Context.Device).Identity.DeviceTypeCode == 65 || ((Device)Context.Device).Identity.DeviceTypeCode == 72 || ((Device)Context.Device).Identity.DeviceTypeCode == 71 || ((Device)Context.Device).Identity.DeviceTypeCode == 70 || ((Device)Context.Device).Identity.DeviceTypeCode == 75 || ((Device)Context.Device).Identity.DeviceTypeCode == 73 || ((Device)Context.Device).Identity.DeviceTypeCode == 74 || ((Device)Context.Device).Identity.DeviceTypeCode == 78 || ((Device)Context.Device).Identity.DeviceTypeCode == 76 || ((Device)Context.Device).Identity.DeviceTypeCode == 79)
            {
                cpuHartId = historyResults.Contains("700HartDevID_Int32") && historyResults["700HartDevID_Int32"].Value != null ? historyResults["700HartDevID_Int32"].Value.ToString() : "0";
            }

            else if (((Device)Context.Device).Identity.DeviceTypeCode == 53 || ((Device)Context.Device).Identity.DeviceTypeCode == 44 || ((Device)Context.Device).Identity.DeviceTypeCode == 80 || ((Device)Context.Device).Identity.DeviceTypeCode == 30)
            {
                cpuHartId = historyResults.Contains("700HartDevID_700_Int32") && historyResults["700HartDevID_700_Int32"].Value != null ? historyResults["700HartDevID_700_Int32"].Value.ToString() : "0";
            }

            else if (((Device)Context.Device).Identity.DeviceTypeCode == 65)
            {
                cpuHartId = historyResults.Contains("700HartDevID_700") && historyResults["700HartDevID_700"].Value != null ? historyResults["700HartDevID_700"].Value.ToString() : "0";
            }

            else
            {
                cpuHartId = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }

            if (((Device)Context.Device).Identity.DeviceTypeCode == 70 || ((Device)Context.Device).Identity.DeviceTypeCode == 72 || ((Device)Context.Device).Identity.DeviceTypeCode == 73 || ((Device)Context.Device).Identity.DeviceTypeCode == 71 || ((Device)Context.Device).Identity.DeviceTypeCode == 74 || ((Device)Context.Device).Identity.DeviceTypeCode == 75 || ((Device)Context.Device).Identity.DeviceTypeCode == 78 || ((Device)Context.Device).Identity.DeviceTypeCode == 76 || ((Device)Context.Device).Identity.DeviceTypeCode == 79)
            {
                // The TimeZone value, 0 if missing, is looked up in the device's
                // TimeZoneEnumeration and its label translated; daylight saving comes from a
                // separate device read and appears as the DSTON or DSTOFF text before the zone.
                int timeZone = historyResults.Contains("TimeZone") && historyResults["TimeZone"].Value != null ? Convert.ToInt16(historyResults["TimeZone"].Value) : 0;

                var timeZoneItem = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration").GetItemMatchingValue(timeZone);
                string tzone = Context.Device.ResourceProvider.GetString(timeZoneItem.Label);

                string dst = string.Empty;
                dst = !Context.Device.ReadValue<bool>("DayLightSavingsTime") ? Context.Device.ResourceProvider.GetString("DSTOFF") : Context.Device.ResourceProvider.GetString("DSTON");

                // In simulation, the UID written in this layout is not applicable instead of the
                // hex DeviceUID.
                if (((Device)Context.Device).Identity.ConnectionType.Contains("simulation"))
                {
                    deviceUid = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
                }

                // Only this layout writes the real UID and the daylight-saving:zone pair; the
                // other two write UID:N/A.
                metaData = "TAG:" + deviceTag.Trim() + " UID:" + deviceUid.Trim() + " SW:000000" + softwareVersion.Trim() + " 800:" + softwareRevision.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + model + " " + dst.Trim() + ":" + tzone.Trim() + " SM:" + transmitterSoftwareRevision.Trim() + " SSN:" + sensorSerialNumber.Trim() + " TSN:" + transSerialNum.Trim() + " CPUniqueID:" + cpuHartId.Trim() + " HARTDeviceID:" + hartDeviceID.Trim() + " ProLinkIIIVersion:" + version.Trim() + " Build:" + buildRev.Trim();
            }
            else if (((Device)Context.Device).Identity.DeviceTypeCode == 61 || ((Device)Context.Device).Identity.DeviceTypeCode == 43 && Context.Device.IsFeatureEnabled("IsOrionConnected"))
            {
                // Reached for code 61, or for 43 when IsOrionConnected is enabled, since && binds
                // first; here the SM value goes to MM and the sensor serial to MSN, while SM and
                // SSN are N/A.
                metaData = "TAG:" + deviceTag.Trim() + " UID:N/A SW:000000" + softwareVersion.Trim() + " 800:" + softwareRevision.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + model + " SM:N/A SSN:N/A TSN:" + transSerialNum.Trim() + " MM:" + transmitterSoftwareRevision.Trim() + " MSN:" + sensorSerialNumber.Trim() + " CPUniqueID:" + cpuHartId.Trim() + " HARTDeviceID:" + hartDeviceID.Trim() + " ProLinkIIIVersion:" + version.Trim() + " Build:" + buildRev.Trim();
            }
            else
            {
                metaData = "TAG:" + deviceTag.Trim() + " UID:N/A SW:000000" + softwareVersion.Trim() + " 800:" + softwareRevision.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + model + " SM:" + transmitterSoftwareRevision.Trim() + " SSN:" + sensorSerialNumber.Trim() + " TSN:" + transSerialNum.Trim() + " CPUniqueID:" + cpuHartId.Trim() + " HARTDeviceID:" + hartDeviceID.Trim() + " ProLinkIIIVersion:" + version.Trim() + " Build:" + buildRev.Trim();
            }
        }
        
        private string BuildMetaDataForCsv()
        {
            // Each export starts from new read collections and empty metadata fields, so neither
            // builder sees results or item names from a previous export.
            historyResults = new ItemValueResultCollection();
            dialogResults = new DiagnosticInfoCollection();
            itemCollection = new ItemCollection();
            transSerialNum = deviceTag = model = deviceType = sensorSerialNumber = hartDeviceID = deviceUid = hardwareRevision = string.Empty;
            Version assemVersion = Assembly.GetEntryAssembly().GetName().Version;
            version = assemVersion.Major.ToString() + "." + assemVersion.Minor.ToString();
            buildRev = assemVersion.Build.ToString() + "Rev" + assemVersion.Revision.ToString();
            metaData = string.Empty;
            // Starts as the full type code; MetaDataForGALRAVIODevices may shorten it.
            deviceType = ((Device)Context.Device).Identity.DeviceTypeCode.ToString();
      
            // Vendor code 38 uses MetaDataForPelvaTo and every other vendor
            // MetaDataForGALRAVIODevices; both write the shared fields and metaData.
            if (((Device)Context.Device).Identity.VendorCode == 38)
            {
                MetaDataForPelvaTo();
            }
            else
            {
                MetaDataForGALRAVIODevices();
            }

            return metaData;
        }
        
        /// <summary>
        /// Export CSV for Trending.
        /// </summary>
        private void ExportTrendDataToCsv()
        {
            // Nothing is written without a device and its identity.
            if (Context.Device == null || ((Device)Context.Device).Identity == null)
            {
                return;
            }

            //Get Value to Trend
            _TrendSet = _TrendGraphControl.TrendSetForCsv();

            if (_TrendSet != null)
            {
                // Files go into a TrendData folder under the application path, created on first
                // use.
                string parentFolderPath = ProLinkPath.ApplicationPath + "\\TrendData";
                if (!Directory.Exists(parentFolderPath))
                {
                    Directory.CreateDirectory(parentFolderPath);
                }


                // Each run of characters other than ASCII letters and digits in the trimmed short
                // name becomes one underscore, e.g. "A-1 / B" gives "A_1_B"; an empty short name
                // ends the export without a message.
                var modelCsv = Regex.Replace(Context.Device.DeviceShortName.ToString().Trim(), @"[^0-9a-zA-Z]+", "_").ToString();

                if (string.IsNullOrEmpty(modelCsv))
                {
                    return;
                }

                var filePath = ProLinkPath.ApplicationPath + "\\TrendData\\Trend_" + modelCsv.ToString().Trim() + "_" + ISO_Date() + ".csv";

                // store distinct var name for csv colum header. 
                List<string> CsvRow = new List<string>();
                // One column per distinct sample label in the snapshot.
                CsvRow = _TrendSet.Select(name => name.Label).Distinct().ToList();

                if (CsvRow != null)
                {

                    int totalcount1 = 0;
                    int totalcount2 = 0;
                    int totalcount3 = 0;
                    int totalcount4 = 0;

                    // Values are gathered for at most four columns; labels after the fourth appear
                    // in the header and unit rows but get no values.
                    List<float> list1 = new List<float>();
                    List<float> list2 = new List<float>();
                    List<float> list3 = new List<float>();
                    List<float> list4 = new List<float>();

                    int maxIndex = 0;
                    StringBuilder strBuilder = new StringBuilder();
                    // The first line is a title with the current time; the next line holds the
                    // metadata, a tab and then the column labels.
                    strBuilder.Append("Trend Export " + DateTime.Now.ToString() + "\n");

                    // VIO+ - Export to CSV Excel file starts here

                    strBuilder.Append(BuildMetaDataForCsv() + "\t");

                    // VIO+ - Export to CSV Excel file ends here

                    StringBuilder unitBuilder = new StringBuilder();

                    // Timestamps are first read from the first column's samples; before the rows
                    // are written they are taken from the column with the most samples, so each
                    // output row j has a strTime[j] and dt[j].
                    List<string> strTime = _TrendSet.Where(ss => ss.Label == CsvRow[0].ToString()).Select(ss => ss.Time).ToList();
                    List<DateTime> dt = _TrendSet.Where(ss => ss.Label == CsvRow[0].ToString()).Select(ss => ss.Date).ToList();

                    // Swapping the second and third columns in CSV file        
                    if (CsvRow.Count >= 3)
                    {
                        string temp = CsvRow[2];
                        string temp1 = CsvRow[1];
                        CsvRow[1] = temp;
                        CsvRow[2] = temp1;
                    }

                    for (int keyCount = 0; keyCount <= CsvRow.Count - 1; keyCount++)
                    {

                        strBuilder.Append(string.Format(CsvRow[keyCount].Trim() + "\t"));
                        // A column's unit is taken from the Unit of its last sample with that
                        // label.
                        string str4 = _TrendSet.Where(ss => ss.Label == CsvRow[keyCount].ToString()).Select(ss => ss.Unit).LastOrDefault();

                        // The unit loses its second character and then its second-to-last, e.g.
                        // "(_kg_)" becomes "(kg)".
                        if (!string.IsNullOrEmpty(str4))
                        {
                            string str8 = str4.Remove(1, 1);
                            if (!string.IsNullOrEmpty(str8))
                            {
                                str4 = str8.Remove(str8.Length - 2, 1);
                            }
                        }

                        if (str4 != null)
                        {
                            unitBuilder.Append(string.Format(str4.Trim() + "\t"));
                        }

                        // After the last column, both header lines are ended.
                        if (keyCount == CsvRow.Count - 1)
                        {
                            strBuilder.Append("\n");
                            unitBuilder.Append("\n");
                        }

                        // The column index chooses which of the four lists to fill, and maxIndex
                        // ends as the largest sample count, e.g. counts 10, 12 and 8 give 12 rows.
                        if (keyCount == 0)
                        {
                            list1 = _TrendSet.Where(ss => ss.Label == CsvRow[keyCount].ToString()).Select(ss => ss.Value).ToList();
                            totalcount1 = list1.Count();
                            maxIndex = totalcount1;
                        }

                        else if (keyCount == 1)
                        {
                            list2 = _TrendSet.Where(ss => ss.Label == CsvRow[keyCount].ToString()).Select(ss => ss.Value).ToList();
                            totalcount2 = list2.Count();
                            if (maxIndex < totalcount2)
                            {
                                maxIndex = totalcount2;
                            }
                        }

                        else if (keyCount == 2)
                        {
                            list3 = _TrendSet.Where(ss => ss.Label == CsvRow[keyCount].ToString()).Select(ss => ss.Value).ToList();
                            totalcount3 = list3.Count();
                            if (maxIndex < totalcount3)
                            {
                                maxIndex = totalcount3;
                            }
                        }

                        else if (keyCount == 3)
                        {
                            list4 = _TrendSet.Where(ss => ss.Label == CsvRow[keyCount].ToString()).Select(ss => ss.Value).ToList();
                            totalcount4 = list4.Count();
                            if (maxIndex < totalcount4)
                            {
                                maxIndex = totalcount4;
                            }
                        }
                    }

                    // The unit row begins with the DateTime heading over the time column.
                    strBuilder.Append("DateTime\t" + unitBuilder.ToString());

                    // Only the first four labels compete; on equal counts the earlier label wins,
                    // because OrderByDescending keeps ties in their original order.
                    string timeLabel = CsvRow.Take(4).OrderByDescending(l => _TrendSet.Count(ss => ss.Label == l)).First();
                    strTime = _TrendSet.Where(ss => ss.Label == timeLabel).Select(ss => ss.Time).ToList();
                    dt = _TrendSet.Where(ss => ss.Label == timeLabel).Select(ss => ss.Date).ToList();

                    // A column shorter than the longest gives 0 in its missing rows, e.g. with
                    // counts 12 and 10, rows 10 and 11 show 0 in the second column.
                    for (int j = 0; j <= maxIndex - 1; j++)
                    {
                        float v1 = 0;
                        float v2 = 0;
                        float v3 = 0;
                        float v4 = 0;
                        if (list1 != null && totalcount1 > 0 && j < totalcount1)
                        {
                            v1 = list1[j];
                        }
                        if (list2 != null && totalcount2 > 0 && j < totalcount2)
                        {
                            v2 = list2[j];
                        }
                        if (list3 != null && totalcount3 > 0 && j < totalcount3)
                        {
                            v3 = list3[j];
                        }
                        if (list4 != null && totalcount4 > 0 && j < totalcount4)
                        {
                            v4 = list4[j];
                        }

                        // How many values a row holds follows how many of the four lists are
                        // non-empty; every label has at least one sample, so this equals the
                        // column count, capped at four.
                        if ((totalcount1 > 0) && (totalcount2 > 0) && (totalcount3 > 0) && (totalcount4 > 0))
                        {
                            // Date as MM/dd/yyyy, a space and the sample's Time text, then
                            // tab-separated values formatted in the current culture.
                            strBuilder.Append(string.Format(dt[j].ToString("MM/dd/yyyy") + " " + strTime[j] + "\t" + v1.ToString() + "\t" + v2.ToString() + "\t" + v3.ToString() + "\t" + v4.ToString() + "\n"));
                        }
                        else if ((totalcount2 == 0) && (totalcount3 == 0) && (totalcount4 == 0))
                        {
                            strBuilder.Append(string.Format(dt[j].ToString("MM/dd/yyyy") + " " + strTime[j] + "\t" + v1.ToString()) + "\n");
                        }
                        else if ((totalcount3 == 0) && (totalcount4 == 0))
                        {
                            strBuilder.Append(string.Format(dt[j].ToString("MM/dd/yyyy") + " " + strTime[j] + "\t" + v1.ToString() + "\t" + v2.ToString()) + "\n");
                        }
                        else if (totalcount4 == 0)
                        {
                            strBuilder.Append(string.Format(dt[j].ToString("MM/dd/yyyy") + " " + strTime[j] + "\t" + v1.ToString() + "\t" + v2.ToString() + "\t" + v3.ToString()) + "\n");
                        }
                    }

                    try
                    {
                        // The file is replaced rather than appended to, and written with
                        // UnicodeEncoding, which is UTF-16 little-endian with a byte order mark.
                        using (StreamWriter sw = new StreamWriter(filePath, false, new System.Text.UnicodeEncoding()))
                        {
                            sw.Write(strBuilder);
                            sw.Close();
                        }

                        // The viewer only opens after a successful write; an IOException, such as
                        // from a file held open elsewhere, shows a message instead.
                        OpenProcessViz(filePath);
                    }
                    catch (System.IO.IOException s1)
                    {
                        log.Error("CreateTrend.xaml.cs :: CreateTrend : ExportTrendDataToCsv()" + s1);
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FileOpenException"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                    }
                    finally
                    {
                        // The four value lists are emptied whether or not the write succeeded.
                        list1.Clear();
                        list2.Clear();
                        list3.Clear();
                        list4.Clear();
                    }
                }
            }
        }

        private void OpenProcessViz(string filePath)
        {

            // Outputs of PipeClient.Send: whether the send worked and the process id text sent
            // back.
            bool status = true;
            string pvProcessId = string.Empty;

           

            if (File.Exists(filePath))
            {
                MessageBoxResults userChoice = MessageBoxResults.None;

                // When GetStorageInformation reports less than 500, the user must confirm with OK
                // on a message showing that figure; above 500 the launch goes ahead without
                // asking.
                long storageAvailable = ProcessVizRestrictions.GetStorageInformation();
                
                if (storageAvailable < 500)
                {
                    userChoice = ProlinkMessageBox.Show(string.Format(Context.ResourceProvider.GetString("MemoryLimitExceed"), storageAvailable), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OkCancel, MessageBoxImage.Hand);
                }

                if (userChoice == MessageBoxResults.Ok || storageAvailable > 500)
                {
                    // A missing viewer executable shows a message, disables the button and stops
                    // here.
                    if (!File.Exists(ProLinkPath.ProcessVizPath))
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("ProcessVizUnavailable"), "ProLinkIII", MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                        ProcessVizButton.IsEnabled = false;
                        return;
                    }

                    // With no process named ProcessViz running, a new one is started maximized,
                    // given two seconds on this thread, and then sent the file path over the pipe
                    // named LaunchDataVizFromProLinkPipe.
                    Process[] isProcessViz = Process.GetProcessesByName("ProcessViz");
                   
                    if (isProcessViz.Length == 0)
                    {
                        // Start our process load with ProcessViz argument as its parameter.
                        using (Process localProcess = new Process())
                        {
                            localProcess.StartInfo.FileName = ProLinkPath.ProcessVizPath;

                            localProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;

                            localProcess.Start();

                            // wait for the PV process to start ******
                            Thread.Sleep(2000);

                            // Prolink Pipe name 
                            PipeClient.Send(Context.ResourceProvider, filePath, "LaunchDataVizFromProLinkPipe", 6000, out pvProcessId, out status, false);
                        }
                    }
                    else
                    {
                        // When instances are running, the path is sent over the pipe; the loop
                        // stops on a failed send or as soon as a process id comes back. That id is
                        // parsed, or 0 if not numeric, and used to bring the window forward. Every
                        // pass sends the same message, and currentProcess is not used.
                        foreach (Process currentProcess in isProcessViz)
                        {
                            PipeClient.Send(Context.ResourceProvider, filePath, "LaunchDataVizFromProLinkPipe", 6000, out pvProcessId, out status, false);

                            if (!status)
                            {
                                break;
                            }

                            if (!string.IsNullOrEmpty(pvProcessId))
                            {
                                int pvPID = 0;

                                Int32.TryParse(pvProcessId, out pvPID);

                                ForegroundSettings.BringApplicationFront("ProcessViz", pvPID);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // The path given does not exist, so only a message is shown.
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FileDoesNotExist"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
            }


        }

        private void ProcessVizButton_Click(object sender, RoutedEventArgs e)
        {

            // If more than 120 seconds have passed since the last variable change, the user must
            // answer Yes before the export runs; otherwise it runs at once, and either way
            // ExportTrendDataToCsv writes the file and passes it to the viewer.
            if (DateTime.Now.Subtract(StartTime).TotalSeconds > 120)
            {
                MessageBoxResults userChoice = MessageBoxResults.None;
                string message = Context.ResourceProvider.GetString("OpenProcessVizPopupmessage");
                string captionMessage = Context.ResourceProvider.GetString("ProLinkIII");
                userChoice = ProlinkMessageBox.Show(String.Format(message), captionMessage, MessageBoxButtons.YesNo, MessageBoxImage.Asterisk);
                if (userChoice != MessageBoxResults.Yes)
                {
                    return;
                }
                                
                ExportTrendDataToCsv();

            }
            else
            {
                ExportTrendDataToCsv();
            }
        }
    }
}
