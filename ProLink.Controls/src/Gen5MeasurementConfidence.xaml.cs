/*
 * Shows a tree of measurement-confidence items and hosts one child widget at a time in a
 * placeholder beside it. Initialize builds the view model, binds the tree to its group collection,
 * binds a starting widget chosen from the device status, and queues a background call that selects
 * that widget's node in the tree. Each later tree selection starts a short-lived STA thread that
 * marshals back to the dispatcher and calls WidgetBind. WidgetBind releases the current widget's
 * subscriptions before creating and launching the new one. The tree expansion and selection
 * handlers do nothing while a file transfer is running on the device.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.UI;
using ProLink.DA.Modbus;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for Gen5MeasurementConfidence.xaml
    /// </summary>
    public partial class Gen5MeasurementConfidence : ProLinkWidgetControl
    {
        #region #### members ####
        /// <summary>
        /// Created in Initialize; supplies the tree groups, the device status and the alert reads,
        /// and is unsubscribed in Close and disposed in Dispose.
        /// </summary>
        public MeasurementConfidenceBaseVM _ViewModel;
        /// <summary>
        /// Signature used to queue LoadWidget on the dispatcher with its item.
        /// </summary>
        private delegate void LoadWidgetdelegate(MeasurementConfidenceVM str);
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set by the first bind of "MCOverallStatus" or "MCAlerts", so ReadAllAlertVariables runs
        /// at most once per control.
        /// </summary>
        public bool IsWidgetInitialized = false;
        /// <summary>
        /// Widget read back from Context after each launch; its subscription is the one released on
        /// the next switch and in Close.
        /// </summary>
        private IDeviceWidget _ActiveWidget;
        /// <summary>
        /// Definition currently flagged IsActive; its flag is cleared on the next switch and in
        /// Close.
        /// </summary>
        private WidgetDefinition _CurrentDefinition;
        /// <summary>
        /// UI widget shown in the placeholder, removed from the context on the next switch.
        /// </summary>
        private IWidget _CurrentWidget;
        /// <summary>
        /// Set at the end of Initialize so the first selection change after it is ignored, such as
        /// the one the queued FindAndSelect causes, and the starting widget is not bound twice.
        /// </summary>
        private bool callOnce;

        #endregion

        #region #### constructors ####

        public Gen5MeasurementConfidence()
        {
            InitializeComponent();
        }

        #endregion

        #region #### methods ####

        /// <summary>
        /// Once a generator has built its containers, each child container is expanded and given
        /// this same handler, so expansion cascades down one level each time a child's containers
        /// are generated.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (DeviceWidget.Device.IsFileTransferOperation.FileTransferOperationStatus == false)
            {
                ItemContainerGenerator itemContainer = sender as ItemContainerGenerator;
                if (itemContainer.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    int index = 0;
                    // The post-increment makes the first call use index 0; with three root nodes,
                    // indices 0 to 2 return nodes and index 3 returns null, which ends the loop.
                    TreeViewItem treeNode = (TreeViewItem)(itemContainer.ContainerFromIndex(index++));
                    while (treeNode != null)
                    {
                        treeNode.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
                        treeNode.IsExpanded = true;
                        treeNode = (TreeViewItem)(itemContainer.ContainerFromIndex(index++));
                    }
                }
            }
        }

        public override Object GetWidgetHeader()
        {
            return Context.Device.ResourceProvider.GetString("MCSmartMeterVerification");
        }

        /// <summary>
        /// Each cleanup step is null-guarded, so Close works even when no widget or view model was
        /// set up.
        /// </summary>
        public override void Close()
        {
            base.Close();
            if (_ActiveWidget != null && _ActiveWidget.WidgetSubscription != null)
            {
                _ActiveWidget.WidgetSubscription.Unsubscribe();
            }
            if (_CurrentDefinition != null)
            {
                _CurrentDefinition.IsActive = false;
            }
            if (_ViewModel!=null)
            {
                _ViewModel.UnSubscribe();
            }
        }

        /// <summary>
        /// e.NewValue that is not a MeasurementConfidenceVM becomes null, which LoadWidget ignores.
        /// </summary>
        public void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DeviceWidget.Device.IsFileTransferOperation.FileTransferOperationStatus == false)
            {
                if (callOnce)
                {
                    callOnce = false;
                    return;
                }
                MeasurementConfidenceVM str = e.NewValue as MeasurementConfidenceVM;
                Thread LoadThread = new Thread(() => LoadWidget(str));
                // Apartment state must be set before Start, because it cannot be changed once the
                // thread runs.
                LoadThread.SetApartmentState(ApartmentState.STA);
                LoadThread.Start();
            }
        }

        /// <summary>
        /// Off the UI thread this re-invokes itself synchronously through the dispatcher at
        /// ContextIdle priority, so the bind always runs on the UI thread after pending
        /// higher-priority work, and the calling thread waits until it finishes.
        /// </summary>
        public void LoadWidget(MeasurementConfidenceVM str)
        {
            if (this.Dispatcher.CheckAccess())
            {
                string name = string.Empty;
                if (str != null)
                {
                    name = str.Id;
                    this.WidgetBind(name);
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new LoadWidgetdelegate(LoadWidget), str);
            }
        }

        /// <summary>
        /// The view model must exist before ItemsSource is set and before WidgetBind, which calls
        /// ReadAllAlertVariables on it; a nonzero DeviceStatus starts on "MCAlerts", zero on
        /// "MCOverallStatus".
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _ViewModel = new MeasurementConfidenceBaseVM(Context, Context.Device);
            treeSelect.ItemsSource = _ViewModel.GroupCollection;
            if (_ViewModel.DeviceStatus != 0)
            {
                WidgetBind("MCAlerts");
            }
            else
            {
                WidgetBind("MCOverallStatus");
            }
            // Hooked after ItemsSource is set, so root containers are expanded as soon as they are
            // generated.
            treeSelect.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
            // Background priority lets the tree generate its containers first; the lambda reads
            // _ActiveWidget.Name only when it runs, after the bind above.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => FindAndSelect(_ActiveWidget.Name)));

            callOnce = true;
        }

        /// <summary>
        /// Unsubscribes only when the widget and its Definition are both present.
        /// </summary>
        private void UnsubscribeTabWidgets(IDeviceWidget TabWidget)
        {
            if (TabWidget != null && TabWidget.Definition != null)
            {
                TabWidget.WidgetSubscription.Unsubscribe();
            }
        }

        /// <summary>
        /// An open WizardWidget whose EnableCloseWidget is false blocks the switch entirely and
        /// keeps the panel. Otherwise the old widget is unsubscribed and removed, and three widget
        /// names also release related tab widgets found by name: "MCAlerts" releases "AlertWidget"
        /// and "MCAlertsArchive", "MCFlowRangeNew" releases "MCFlowRange", and "MCMultiPhaseFS"
        /// releases "MultiPhaseFlowGraphView".
        /// </summary>
        public void WidgetBind(string name)
        {
            WidgetData wData;
            WidgetDefinition WDef;
            if (_ActiveWidget != null)
            {
                WizardWidget wizardWidget = _ActiveWidget.Widget as WizardWidget;
                if (wizardWidget != null && !wizardWidget.EnableCloseWidget)
                {
                    return;
                }
                else
                {
                    _ActiveWidget.WidgetSubscription.Unsubscribe();
                    if (DeviceWidget.Device != null && DeviceWidget.Device.Widgets != null && this.Context != null)
                    {
                        DeviceWidget.Context.RemoveUIWidget(_CurrentWidget);
                        if (_ActiveWidget.Name.Equals("MCAlerts"))
                        {
                            if (Context.WidgetCollection.Contains("AlertWidget"))
                            {
                                IDeviceWidget AlertWidget = Context.GetWidget("AlertWidget");
                                UnsubscribeTabWidgets(AlertWidget);
                            }
                            if (Context.WidgetCollection.Contains("MCAlertsArchive"))
                            {
                                IDeviceWidget ArchiveWidget = Context.GetWidget("MCAlertsArchive");
                                UnsubscribeTabWidgets(ArchiveWidget);
                            }
                        }
                        if (_ActiveWidget.Name.Equals("MCFlowRangeNew"))
                        {
                            if (Context.WidgetCollection.Contains("MCFlowRange"))
                            {
                                IDeviceWidget FlowRangeWidget = Context.GetWidget("MCFlowRange");
                                UnsubscribeTabWidgets(FlowRangeWidget);
                            }
                        }
                        if (_ActiveWidget.Name.Equals("MCMultiPhaseFS"))
                        {
                            if (Context.WidgetCollection.Contains("MultiPhaseFlowGraphView"))
                            {
                                IDeviceWidget MultiPhaseGraphViewWidget = Context.GetWidget("MultiPhaseFlowGraphView");
                                UnsubscribeTabWidgets(MultiPhaseGraphViewWidget);
                            }
                        }
                    }
                }
            }
            // If the new definition lookup below returns null, no widget is created and
            // _ActiveWidget still refers to the old widget, whose subscription was already
            // released.
            if (_CurrentDefinition != null)
            {
                _CurrentDefinition.IsActive = false;
            }
            wData = new WidgetData();
            WDef = Context.Device.DeviceConfiguration.GetWidgetDefinition(name);
            if (WDef != null)
            {
                // A false flag disables that scroll bar; true lets it appear as needed.
                if (WDef.VerticalScrollVisibility == false)
                {
                    RightScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
                else
                {
                    RightScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                if (WDef.HorizontalScrollVisibility == false)
                {
                    RightScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
                else
                {
                    RightScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                _CurrentDefinition = WDef;
                WDef.IsActive = true;

                wData.WidgetDef = WDef;
                // The "as" cast leaves Widget null when the factory result is not an IWidget.
                wData.Widget = DeviceControlFactory.CreateWidget(Container, EventAggregator, this.Context, null, WDef, this) as IWidget;

                LaunchWidget(wData);
                // _ActiveWidget is read back from Context by the definition name after the launch
                // rather than taken from wData.
                _ActiveWidget = Context.GetWidget(wData.WidgetDef.Name);

                WizardWidget wizardWidget = _ActiveWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    // A newly launched wizard starts closable; the guard at the top of this method
                    // blocks a later switch only if this flag is false by then.
                    wizardWidget.EnableCloseWidget = true;
                }
            }

            // Example: Initialize binds "MCAlerts", so the alert read runs; selecting
            // "MCOverallStatus" later skips it because the flag is already set.
            if (name == "MCOverallStatus" || name == "MCAlerts")
            {
                if (!IsWidgetInitialized)
                {
                    IsWidgetInitialized = true;
                    _ViewModel.ReadAllAlertVariables(_ActiveWidget);
                }
            }
        }

        /// <summary>
        /// Records the shown widget so the next WidgetBind can remove it from the context.
        /// </summary>
        private void LaunchWidget(WidgetData wData)
        {
            this.MCPlaceHolder.Content = wData.Widget;
            _CurrentWidget = wData.Widget;
        }
        /// <summary>
        /// Searches at most three levels (roots, children, grandchildren) for an item whose Id
        /// equals the name, and selects the first match. A node is expanded while its children are
        /// scanned so their containers get generated, then collapsed again when nothing matched
        /// below it. A root with no container yet logs an error and stops the whole search.
        /// </summary>
        public void FindAndSelect(string ItemName)
        {
            foreach (object item in treeSelect.Items)
            {
                MeasurementConfidenceVM vm = item as MeasurementConfidenceVM;
                if (vm != null)
                {
                    TreeViewItem tv1 = treeSelect.ItemContainerGenerator.ContainerFromItem(vm) as TreeViewItem;
                    if (tv1 == null)
                    {
                        log.Error("Gen5MeasurementConfidence :: FindAndSelect: Selected item is null");
                        return;
                    }
                    if (vm.Id.Equals(ItemName))
                    {
                        tv1.IsSelected = true;
                        return;
                    }
                    if (tv1 != null || tv1.Items.Count > 0)
                    {
                        foreach (object child1 in tv1.Items)
                        {
                            tv1.IsExpanded = true;
                            MeasurementConfidenceVM childVM = child1 as MeasurementConfidenceVM;

                            if (childVM != null)
                            {
                                TreeViewItem tv2 = tv1.ItemContainerGenerator.ContainerFromItem(childVM) as TreeViewItem;
                                if (childVM.Id.Equals(ItemName))
                                {
                                    // A child container may not exist yet; UpdateLayout on the
                                    // parent forces generation before the second lookup.
                                    if (tv2 == null)
                                    {
                                        tv1.UpdateLayout();
                                        tv2 = tv1.ItemContainerGenerator.ContainerFromItem(childVM) as TreeViewItem;
                                    }
                                    if (tv2 != null)
                                    {
                                        tv2.IsSelected = true;
                                    }
                                    // Returns after a name match even if no container could be
                                    // made, so nothing is selected in that case.
                                    return;
                                }
                                if (tv2 != null && tv2.Items.Count > 0)
                                {
                                    foreach (object child2 in tv2.Items)
                                    {
                                        tv2.IsExpanded = true;
                                        MeasurementConfidenceVM childVM2 = child2 as MeasurementConfidenceVM;

                                        if (childVM2 != null)
                                        {
                                            TreeViewItem tv3 = tv2.ItemContainerGenerator.ContainerFromItem(childVM2) as TreeViewItem;
                                            if (childVM2.Id.Equals(ItemName))
                                            {
                                                // Same forced generation one level deeper.
                                                if (tv3 == null)
                                                {
                                                    tv2.UpdateLayout();
                                                    tv3 = tv2.ItemContainerGenerator.ContainerFromItem(childVM2) as TreeViewItem;
                                                }
                                                if (tv3 != null)
                                                {
                                                    tv3.IsSelected = true;
                                                }
                                                return;
                                            }
                                        }
                                    }
                                    // No grandchild matched, so this child is collapsed again.
                                    tv2.IsExpanded = false;
                                }
                            }
                        }
                        // No match under this root, so it is collapsed again.
                        tv1.IsExpanded = false;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// When disposing, the placeholder content and the view model are released before the base
        /// class.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                MCPlaceHolder.Dispose();
                if (_ViewModel != null)
                {
                    _ViewModel.Dispose();
                }
            }
            base.Dispose(isDisposable);
        }
    }
}
