/*
 * Hosts device widgets as the content of a WPF ContentControl. It keeps a list-backed stack in
 * which wizard widgets are pushed on their own, while every other widget becomes a tab of one
 * shared WidgetTabControl that sits on the stack as a single entry. Launch finds or creates a
 * widget, adds it as a tab or a stack entry, and calls BringToTop to put it on top. ShowWidget
 * then activates it and sets Content to whatever Peek returns. A tab selection goes from
 * _TabControl_SelectionChanged into the TabItemIndex setter, and the resulting PropertyChanged
 * event deactivates the previous tab's widget and activates the new one. Closing runs the reverse
 * way through CloseAndShowPreviousWidget, and a polling thread marks tabs whose widgets are dirty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

using ProLink.UI;
using ProLink.Core.UI;
using ProLink.Core;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;


using Unity;
using Microsoft.Practices.Composite.Regions;
using System.Threading;
using NLog;

namespace ProLink.Controls
{
    public class WidgetPlaceHolderContentControl : System.Windows.Controls.ContentControl, IWidgetLauncher, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Handled by the command bindings added in the constructor; CloseDocument expects a
        /// TabItem parameter and ActivateDocument expects a widget display name.
        /// </summary>
        public static readonly RoutedCommand CloseDocument = new RoutedCommand();
        public static readonly RoutedCommand MenuPath = new RoutedCommand();
        public static readonly RoutedCommand ActivateDocument = new RoutedCommand();
        public static readonly RoutedCommand MinMaxButtonClicked = new RoutedCommand();
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Display names shown in the menu-path context menu; cleared and refilled on every
        /// MenuPath command.
        /// </summary>
        private readonly ObservableCollection<string> DocumentItems;
        /// <summary>
        /// Polling thread created and started in the constructor and aborted in Dispose.
        /// </summary>
        Thread _TabBackgroundSetter;
        /// <summary>
        /// Used to marshal UpdateBackgroundforTabItem back onto the dispatcher thread.
        /// </summary>
        private delegate void UpdateBackgroundforTabItemDelegate();
        public IDeviceContext Context { get; set; }
        public Unity.IUnityContainer Container { get; set; }
        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; set; }

        #region Public Properties
        /// <summary>
        /// Index that TabItemIndex held before its latest assignment, or -1 before any;
        /// GetPreviousSelectedtabItem uses it to find the tab to deactivate.
        /// </summary>
        public int PreviousTabIndex
        {
            get { return _PreviousTabIndex; }
            set
            {
                _PreviousTabIndex = value;                
            }
        }

        public int TabItemIndex
        {
            get { return _TabItemIndex; }
            set
            {
                int tabitemindex = value;

                // This copy happens before the comparison, so even an unchanged assignment
                // overwrites PreviousTabIndex. For example, setting 2 while the index is already 2
                // makes PreviousTabIndex 2 and raises no event.
                PreviousTabIndex = _TabItemIndex;
                if (_TabItemIndex != tabitemindex)
                {
                    _TabItemIndex = tabitemindex;
                    // Handled by WidgetPlaceHolderContentControl_PropertyChanged, which moves
                    // widget activation from the previous tab to the selected one.
                    OnPropertyChanged("TabItemIndex");
                }
            }


        }
        #endregion

        /// <summary>
        /// Tab items created by AddTabItem, in bring-to-top order with the most recent last; used
        /// to map a widget back to its tab.
        /// </summary>
        private List<ProLinkTabItem> LstTabIItem = new List<ProLinkTabItem>();
        /// <summary>
        /// Stack held in a list whose last element is the top; it holds wizard widgets and the
        /// _TabControl, and its top becomes Content.
        /// </summary>
        private List<object> _WidgetStack = new List<object>();
#region Initialization
        /// <summary>
        /// Single tab control shared by all non-wizard widgets; it appears on the stack at most
        /// once through Push.
        /// </summary>
        private WidgetTabControl _TabControl = new WidgetTabControl();

        private int _PreviousTabIndex = -1;
        private int _TabItemIndex = -1;
        /// <summary>
        /// Maps a display name to its tab; filled by MenuPath and read by ActivateDocument; two
        /// tabs with the same name leave only the later one.
        /// </summary>
        private Dictionary<string, TabItem> menuItemDic = new Dictionary<string, TabItem>();


        public WidgetPlaceHolderContentControl()
        {
            DocumentItems = new ObservableCollection<string>();

            // Links the TabItemIndex setter to widget activation; both subscriptions are removed
            // again in Dispose.
            this.PropertyChanged += new PropertyChangedEventHandler(WidgetPlaceHolderContentControl_PropertyChanged);
            _TabControl.DocumentTabControl.SelectionChanged += new SelectionChangedEventHandler(_TabControl_SelectionChanged);

            this.CommandBindings.Add(new CommandBinding(CloseDocument, (o, e) =>
            {
                // The parameter is cast to TabItem, so it must be a TabItem or null; null makes
                // the close fall back to the current top widget.
                CloseAndShowPreviousWidget((TabItem)e.Parameter);
            }));

            this.CommandBindings.Add(new CommandBinding(MenuPath, (o, e) =>
            {
                DocumentItems.Clear();
                // The command source must be a ToggleButton with a ContextMenu, because its menu
                // receives the rebuilt list below.
                ToggleButton tbtNmmnu = e.OriginalSource as ToggleButton;

                foreach (var item in _TabControl.DocumentTabControl.Items)
                {
                    var tab = item as TabItem;
                    var widget = tab.Content as IWidget;
                    if (widget != null)
                    {
                        // Starts from the widget's header text and uses the menu title instead
                        // when InitializeWidgetStyle gave the tab a WidgetMenuControl header.
                        string widgetName = widget.GetWidgetHeader().ToString();
                        if (tab.Header is WidgetMenuControl)
                             widgetName = (tab.Header as WidgetMenuControl).TitleBlock.Text;
                        menuItemDic[widgetName] = tab;
                        DocumentItems.Add(widgetName);
                    }
                }

                tbtNmmnu.ContextMenu.ItemsSource = DocumentItems;
            }));

            this.CommandBindings.Add(new CommandBinding(ActivateDocument, (o, e) =>
            {
                // Tab switching from the menu is ignored while either the file transfer flag or
                // the long-running operation flag is set.
                if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus==false && Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus==false)
                {   
                    string widgetName = e.Parameter.ToString();
                    if (menuItemDic.ContainsKey(widgetName))
                    {
                        // Clearing the selection first makes the next assignment a real selection
                        // change even when that tab is already selected. The intermediate index of
                        // -1 is ignored by _TabControl_SelectionChanged.
                        _TabControl.DocumentTabControl.SelectedItem = null;
                        _TabControl.DocumentTabControl.SelectedItem = menuItemDic[widgetName];
                    }
                }
            }));

            this.CommandBindings.Add(new CommandBinding(MinMaxButtonClicked, (o, e) =>
            {
                    MinimizeOrMaximizeWidget();
            }));

            // Starts polling immediately, before Context is necessarily assigned.
            _TabBackgroundSetter = new Thread(new ThreadStart(TabBackgroundSetterThread));
            _TabBackgroundSetter.Start();
        }
#endregion                      
        
        #region Tab Widget Functions
        /// <summary>
        /// Toggles the dashboard's widget area. The dashboard view is looked up in the
        /// "DeviceRegion" region under the device UID followed by "DeviceBasePanel". IsMaximized is
        /// taken from the top-grid visibility read before MinimizeMaximizeWidget runs, so a visible
        /// top grid gives true.
        /// </summary>
        private void MinimizeOrMaximizeWidget()
        {
            // Only the file transfer flag blocks the toggle here; the long-running operation flag
            // is not checked.
            if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus == false)
            {
                IRegion NamedRegion = ((Context.Device as IDeviceUI)._regionManager).Regions["DeviceRegion"];
                string UID = ((ProLink.Core.Device)(Context.Device)).DataSource.Identity.UID.ToString();
                DeviceDashboardView grdBasePanel = (DeviceDashboardView)NamedRegion.GetView(UID + "DeviceBasePanel");
                _TabControl.IsMaximized = (grdBasePanel.GrdTopWidget.Visibility == Visibility.Visible);
                grdBasePanel.MinimizeMaximizeWidget();
                SetMinMaxBtnToolTip();
            }
        }

        /// <summary>
        /// Reads IsMaximized, so callers update that flag first and then call this to refresh the
        /// tooltip.
        /// </summary>
        private void SetMinMaxBtnToolTip()
        {
            if (_TabControl.IsMaximized == true)
            {
                _TabControl.ToolTipText = Context.ResourceProvider.GetString("RestoreToolTip");
            }
            else
            {    
               _TabControl.ToolTipText = Context.ResourceProvider.GetString("MaximizeToolTip");
            }          
        }

        /// <summary>
        /// Decides whether the min/max button is shown and, when it is, derives IsMaximized from
        /// the dashboard's top grid; nothing changes while the dashboard view is not found.
        /// </summary>
        private void IsWidgetMaximized()
        {
            IRegion NamedRegion = ((Context.Device as IDeviceUI)._regionManager).Regions["DeviceRegion"];
            string UID = ((ProLink.Core.Device)(Context.Device)).DataSource.Identity.UID.ToString();
            DeviceDashboardView grdBasePanel = (DeviceDashboardView)NamedRegion.GetView(UID + "DeviceBasePanel");
            if (grdBasePanel != null)
            {
                // Because && binds tighter than ||, this reads as offline, or device type code
                // 0x3C with a vendor code other than 0x26; those cases hide the button and the
                // side panel.
                if ((Context.Device.IsFeatureEnabled("IsOffline")) ||((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 0x3C && ((ProLink.Core.Device)this.Context.Device).Identity.VendorCode != 0x26)
                {
                    _TabControl.IsMinMaxEnable = Visibility.Collapsed;
                    grdBasePanel.SidePanelArea.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Maximized means the top widget grid is not visible; any other visibility
                    // gives false.
                    _TabControl.IsMaximized = (grdBasePanel.GrdTopWidget.Visibility == Visibility.Visible) ? false : true;
                    _TabControl.IsMinMaxEnable = Visibility.Visible;
                }                
            }

        }
        /// <summary>
        /// Loops until the thread is aborted, refreshing the tab markers every 500 ms.
        /// </summary>
        private void TabBackgroundSetterThread()
        {
            while (true)
            {

                UpdateBackgroundforTabItem();
                Thread.Sleep(500);
            }
        }
        private void UpdateBackgroundforTabItem()
        {
            // When called from the polling thread, re-enters itself through a synchronous Invoke
            // so that tab items are only touched on the UI thread. The poller waits for each pass
            // to finish, so passes never overlap.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                        new UpdateBackgroundforTabItemDelegate(UpdateBackgroundforTabItem));
            }
            else
            {
                var currentTabItems = _TabControl.DocumentTabControl.Items;                
                if (currentTabItems == null)
                    return;
                // Every item is cast to ProLinkTabItem, which is the only tab type AddTabItem
                // creates.
                foreach (ProLinkTabItem Tabitem in currentTabItems)
                {
                    if (Tabitem == null)
                        continue;
                    if (Tabitem.Content == null)
                        continue;
                    IWidget widget = Tabitem.Content as IWidget;
                    if (widget == null)
                        continue;
                    // A widget whose subscription is inactive keeps whatever IsHot value its tab
                    // already had.
                    if (widget.IsWidgetSubscriptionActive == false)
                        continue;
                    if (widget.IsDirty)
                    {                       
                            Tabitem.IsHot = true;
                    }
                    else
                    {
                            Tabitem.IsHot = false;
                        
                    }
                }
            }
        }

        /// <summary>
        /// While a transfer or long-running operation is flagged, puts the selection back on the
        /// tab at TabItemIndex and returns, which undoes the user's change.
        /// </summary>
        void _TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {   if(Context!=null)
            {
                if(Context.Device.IsFileTransferOperation.FileTransferOperationStatus == true || Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus == true)
                {
                    GetTabItem(TabItemIndex).IsSelected = true;
                    return;
                }
            }
            // Index -1, from a cleared selection or an empty tab control, is ignored, as is
            // reselecting the current index, so the setter runs only on a real move.
            if (_TabControl != null && _TabControl.DocumentTabControl.SelectedIndex != -1 && _TabControl.DocumentTabControl.SelectedIndex != TabItemIndex)
            {
                TabItemIndex = _TabControl.DocumentTabControl.SelectedIndex;

            }
        }

        /// <summary>
        /// Reacts only to TabItemIndex changes. It deactivates the widget in the previous tab and
        /// activates the widget now selected. When there is no previous tab, or that tab's content
        /// is not an IWidget, nothing is activated here, and ShowWidget in Launch does that
        /// instead. Any exception is logged and swallowed.
        /// </summary>
        void WidgetPlaceHolderContentControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TabItemIndex")
            {
                try
                {
                    TabItem PreviousTabItem = GetPreviousSelectedtabItem();


                    if (PreviousTabItem != null)
                    {
                        IWidget iwidget = PreviousTabItem.Content as IWidget;
                        if (iwidget != null)
                        {
                            iwidget.DeactivateWidget();
                            iwidget = GetCurrentSelectedWidget();
                            iwidget.ActivateWidget();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }

        /// <summary>
        /// Exceptions thrown by subscribers are caught and logged, so a failing handler does not
        /// propagate into the TabItemIndex setter.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                log.Error("Terminal Image Could not found", ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Stack function
        /// <summary>
        /// Ignores an item that is already present, so pushing cannot move it; BringToTop removes
        /// the item first to move it to the end.
        /// </summary>
        public void Push(object item)
        {
            if (!_WidgetStack.Contains(item))
                _WidgetStack.Add(item);
        }

        /// <summary>
        /// Removes and returns the last element, or returns null when the stack is empty.
        /// </summary>
        public object Pop()
        {
            if (_WidgetStack.Count > 0)
            {
                object topItem = _WidgetStack.Last();
                _WidgetStack.Remove(topItem);

                return topItem;
            }
            else
            {
                return null;
            }
        }

        public object Peek()
        {
            if (_WidgetStack.Count > 0)
                return _WidgetStack.Last();
            else
                return null;
        }

        /// <summary>
        /// The return value tells RemoveWidget whether it must fall back to removing a tab.
        /// </summary>
        public bool Remove(object item)
        {
            if (_WidgetStack.Contains(item))
            {
                _WidgetStack.Remove(item);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Searches only the stack, where wizard widgets live; every IWidget found there is cast to
        /// IProLinkControl to read its definition name.
        /// </summary>
        public IWidget Find(string widgetName)
        {
            foreach (var ctrl in _WidgetStack)
            {
                if (ctrl is IWidget)
                {
                    if ((ctrl as IProLinkControl).Definition.Name == widgetName)
                    {
                        return ctrl as IWidget;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A widget on the stack is moved to the top. Otherwise the widget is looked up in the
        /// tabs: its tab is selected, moved to the end of LstTabIItem, and the tab control is moved
        /// to the top of the stack. The min/max state and tooltip are refreshed in both cases.
        /// </summary>
        public void BringToTop(string widget)
        {
            IWidget Widget = Find(widget);
            if (Widget != null)
            {
                Remove(Widget);
                Push(Widget);
            }
            else
            {
                Widget = FindWidgetinTab(widget);
                if (Widget != null)
                {
                    ProLinkTabItem tbItem = LstTabIItem.Where<ProLinkTabItem>(lst => lst.Content == Widget).FirstOrDefault();
                    _TabControl.DocumentTabControl.SelectedItem = tbItem;
                    LstTabIItem.Remove(tbItem);
                    LstTabIItem.Add(tbItem);
                    Remove(_TabControl);
                    Push(_TabControl);
                }
            }
            IsWidgetMaximized();
            SetMinMaxBtnToolTip();
        }

        /// <summary>
        /// Wizards go straight onto the stack without the duplicate check that Push applies. Every
        /// other widget gets one tab per instance, and a widget that already has a tab is left as
        /// it is.
        /// </summary>
        public void AddTabItem(IWidget item)
        {
            if (item as WizardWidget != null)
            {
                _WidgetStack.Add(item);
            }
            else
            {
                ProLinkTabItem CurrentTabItem = LstTabIItem.Where<ProLinkTabItem>(lst => lst.Content == item).FirstOrDefault();

                if (CurrentTabItem == null)
                {
                    CurrentTabItem = new ProLinkTabItem();

                    InitializeWidgetStyle(item, CurrentTabItem);
                    CurrentTabItem.Content = item;
                    _TabControl.DocumentTabControl.Items.Add(CurrentTabItem);
                    LstTabIItem.Add(CurrentTabItem);
                }
            }
        }

        /// <summary>
        /// Chooses the tab header. When the widget's definition names a context menu, a
        /// WidgetMenuControl header is built. Otherwise the widget's own header is used and kept up
        /// to date.
        /// </summary>
        private void InitializeWidgetStyle(IWidget item, TabItem CurrentTabItem)
        {
            IProLinkControl widget = item as IProLinkControl;
            // The definition is looked up again by name from the device configuration rather than
            // taken from the widget itself.
            WidgetDefinition definition = Context.Device.DeviceConfiguration.GetWidgetDefinition(widget.Definition.Name);

            if (!string.IsNullOrWhiteSpace(definition.ContextMenu))
            {
                WidgetMenuControl menu = new WidgetMenuControl();
                menu.Device = this.Context.Device;
                menu.WidgetDefinition = definition;
                menu.Context = this.Context;
                menu.DeviceWidget = widget.DeviceWidget;

                menu.Initialize();
                // ShowHeader only controls the visibility of the menu header; the menu header is
                // still created when it is false.
                menu.Visibility = definition.ShowHeader ? Visibility.Visible : Visibility.Collapsed;

                CurrentTabItem.Header = menu;

                // Copies the tab's width once at creation and does not track later width changes.
                menu.Width = CurrentTabItem.Width;

                // Clicking the menu header brings its widget to the top.
                menu.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(NavigationControl_PreviewMouseLeftButtonDown);
            }
            else
            {
                CurrentTabItem.Header = item.GetWidgetHeader();
                // Any property change on the widget rebuilds the tab header through
                // item_PropertyChanged.
                item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);

                //set close button style
                Widget _Widget = item as Widget;
                if (_Widget != null)
                {
                    _Widget.SetWidgetGroupStyle("GroupBoxWithoutHeaderCloseStyle");
                     _Widget.btnHelp.Margin = new Thickness( 0,-15,-15,0);
                }
            }

        }

        /// <summary>
        /// The sender is cast to ProLinkWidgetControl to read its definition name. The widget is
        /// then found by that name, and its tab header is replaced with a fresh GetWidgetHeader
        /// result.
        /// </summary>
        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProLinkWidgetControl Widget = sender as ProLinkWidgetControl;
            IWidget _IWidget = FindWidget(Widget.Definition.Name);

            if (_IWidget != null)
            {
                TabItem tbItem = LstTabIItem.Where<ProLinkTabItem>(lst => lst.Content == _IWidget).FirstOrDefault();
                if (tbItem != null)
                {
                    tbItem.Header = _IWidget.GetWidgetHeader();
                }
            }
        }

        void NavigationControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WidgetMenuControl Control = sender as WidgetMenuControl;
            BringToTop(Control.WidgetDefinition.Name);
        }

        /// <summary>
        /// Returns the widget in the selected tab, or null when there are no tabs, no selection, or
        /// the selected content is not an IWidget.
        /// </summary>
        public IWidget GetCurrentSelectedWidget()
        {
            if (_TabControl.DocumentTabControl.Items.Count > 0)
            {
                TabItem CurrentTabItem = _TabControl.DocumentTabControl.SelectedItem as TabItem;
                if (CurrentTabItem != null)
                    return CurrentTabItem.Content as IWidget;
            }

            return null;
        }
        public TabItem GetCurrentSelectedTabItem()
        {
            if (_TabControl.DocumentTabControl.Items.Count > 0)
            {
                TabItem CurrentTabItem = _TabControl.DocumentTabControl.SelectedItem as TabItem;
                if (CurrentTabItem != null)
                    return CurrentTabItem;
            }

            return null;
        }

        /// <summary>
        /// Handles only an empty tab control and index -1; any other index must be within Items.
        /// </summary>
        public TabItem GetTabItem(int index)
        {
            if (_TabControl.DocumentTabControl.Items.Count > 0 && index != -1)
            {
                TabItem CurrentTabItem = _TabControl.DocumentTabControl.Items[index] as TabItem;
                if (CurrentTabItem != null)
                    return CurrentTabItem;
            }

            return null;
        }

        /// <summary>
        /// Returns null when there is no previous index or it is beyond the current item count, for
        /// example after tabs were removed.
        /// </summary>
        public TabItem GetPreviousSelectedtabItem()
        {
            if (PreviousTabIndex != -1 && _TabControl.DocumentTabControl.Items.Count > PreviousTabIndex)
            {
                TabItem PreviousTabItem = _TabControl.DocumentTabControl.Items[PreviousTabIndex] as TabItem;
                if (PreviousTabItem != null)
                    return PreviousTabItem;
            }
            return null;
        }


        /// <summary>
        /// Tries the stack first for wizards and falls back to removing the widget's tab.
        /// </summary>
        public void RemoveWidget(IWidget item)
        {
            if (!Remove(item))
            {
                RemoveTabItem(item);
            }
        }

        /// <summary>
        /// Removing the last tab also takes the tab control off the stack, so Peek then yields the
        /// next wizard or null.
        /// </summary>
        public void RemoveTabItem(IWidget item)
        {
            ProLinkTabItem CurrentTabItem = LstTabIItem.Where<ProLinkTabItem>(lst => lst.Content == item).FirstOrDefault();
            if (CurrentTabItem != null)
            {
                if (LstTabIItem.Contains(CurrentTabItem))
                {
                    LstTabIItem.Remove(CurrentTabItem);
                    _TabControl.DocumentTabControl.Items.Remove(CurrentTabItem);
                    if (_TabControl.DocumentTabControl.Items.Count == 0)
                        Remove(_TabControl);
                }
            }
        }

        /// <summary>
        /// Visits every tab without stopping early, so when two tabs share a definition name the
        /// later one in LstTabIItem wins.
        /// </summary>
        public IWidget FindWidgetinTab(string widgetName)
        {
            IWidget CurrentWidget = null;
            LstTabIItem.ForEach(lst =>
                {
                    IWidget item = lst.Content as IWidget;
                    if (item is IProLinkControl)
                    {
                        if ((item as IProLinkControl).Definition.Name == widgetName)
                        {
                            CurrentWidget = item;
                        }
                    }
                });
            return CurrentWidget;
        }
        /// <summary>
        /// Wizards on the stack take precedence over tabbed widgets with the same name.
        /// </summary>
        public IWidget FindWidget(string widgetName)
        {
            IWidget wdget = Find(widgetName);
            if (wdget == null)
                wdget = FindWidgetinTab(widgetName);
            return wdget;
        }
#endregion
#endregion

        #region Public Methods:
        /// <summary>
        /// Opens the widget named in the device configuration, reusing an existing instance when
        /// there is one; unknown names do nothing.
        /// </summary>
        public void Launch(string widgetName)
        {
            WidgetDefinition widgetDefn = Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);
           
            if (widgetDefn == null)
            {               
                    return;
            }
           

            //Ensure that there is no dirty widget

            IWidget CurrentTopWidget = GetCurrentTopWidget();

            IWidget CurrentWidget = FindWidget(widgetDefn.Name);

            // For an already open widget, the current top widget is deactivated and the
            // dirty-changes prompt is skipped. For non-wizards the selection is cleared so that
            // BringToTop's reselection raises SelectionChanged. The widget is then brought to the
            // top and shown.
            if (CurrentWidget != null)
            {
                //Top widget could be _TabControl, which is not of type IWidget, hence this condition check. 
                if (CurrentTopWidget != null)
                    CurrentTopWidget.DeactivateWidget();

                if (!(CurrentWidget is WizardWidget))                
                {
                    _TabControl.DocumentTabControl.SelectedItem = null;                    
                }
                AddTabItem(CurrentWidget);
                BringToTop(widgetDefn.Name);
                ShowWidget(CurrentWidget);
                return;
            }

            // Only a launch that creates a new widget asks about unsaved changes. Yes saves, No
            // discards, and Cancel abandons the launch before anything is deactivated.
            if (CurrentTopWidget != null && CurrentTopWidget.IsDirty)
            {
                ProLink.MessageBox.MessageBoxResults ans = ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("WidgetChangesWarning"), "ProLinkIII", ProLink.MessageBox.MessageBoxButtons.YesNoCancel, MessageBoxImage.Exclamation);

                if (ans == ProLink.MessageBox.MessageBoxResults.Yes)
                    CurrentTopWidget.Save();

                if (ans == ProLink.MessageBox.MessageBoxResults.No)
                    CurrentTopWidget.CancelChanges();

                if (ans == ProLink.MessageBox.MessageBoxResults.Cancel)                
                    return;

            }

            if (CurrentTopWidget != null)
                CurrentTopWidget.DeactivateWidget();

            // A created element that is not an IWidget is dropped without being shown.
            UIElement widget = DeviceControlFactory.CreateWidget(Container, EventAggregator, Context, null, widgetDefn, null);

            if (widget is IWidget)
            {
                IWidget iwidget = widget as IWidget;
                // A close request from the widget closes whatever is currently on top.
                iwidget.RequestCloseWidget += new RequestCloseWidgetDelegate(widget_CloseWidget);
                iwidget.EnableCloseWidget = true;
                AddTabItem(iwidget);
                BringToTop(widgetDefn.Name);
                ShowWidget(iwidget);
            }
        }

        /// <summary>
        /// This overload has an empty body, so calling it has no effect.
        /// </summary>
        public void Launch(string widgetName, WidgetDefinition widgetDefinition)
        {
        }

        /// <summary>
        /// Activates the widget, then shows the top of the stack: the tab control for a tabbed
        /// widget, or the wizard itself.
        /// </summary>
        private void ShowWidget(object widget)
        {
            IWidget iwidget = widget as IWidget;
            if (iwidget != null)
                iwidget.ActivateWidget();

            this.Content = Peek();
        }

        /// <summary>
        /// Resolves the top stack entry to a widget. When the top entry is the tab control, the
        /// selected tab's widget is returned, and null is returned when the stack is empty.
        /// </summary>
        private IWidget GetCurrentTopWidget()
        {
            object topItem = Peek();

            if (topItem is IWidget)
                return topItem as IWidget;
            if (topItem is WidgetTabControl)
            {
                return GetCurrentSelectedWidget();
            }

            return null;
        }
#region WidgetCloseEvents
        private void CloseAndShowPreviousWidget(TabItem tabitem = null)
        {
            IWidget CurrentTopWidget = null;
            //If there are no pushed widgets, the top widget would be the widget list.                        
            try
            {
                // While an operation is flagged nothing is removed. Only for vendor code 0x26 the
                // top widget still gets PrepareToClose, and its result is ignored.
                if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus == true || Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus == true)
                {
                    if (((ProLink.Core.Device)this.Context.Device).Identity.VendorCode == 0x26)
                    {
                        CurrentTopWidget = GetCurrentTopWidget();
                        if (CurrentTopWidget != null)
                            CurrentTopWidget.PrepareToClose();
                    }
                    return;
                }
                if (tabitem != null)                
                    CurrentTopWidget = tabitem.Content as IWidget;                
                else
                    CurrentTopWidget = GetCurrentTopWidget();

                if (CurrentTopWidget != null)
                {
                    // A false result from PrepareToClose cancels the close and leaves everything
                    // in place.
                    if (CurrentTopWidget.PrepareToClose() == false)
                    {                      
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // After a logged exception the close still continues with whatever widget was
                // chosen.
                log.Error("Exception Captured", ex);
            }
            RemoveWidget(CurrentTopWidget);
            
            if (CurrentTopWidget is IProLinkControl)
                (CurrentTopWidget as IProLinkControl).Close();

            // Content must be refreshed after removal because the stack top may now be a different
            // wizard, the tab control, or nothing.
            this.Content = Peek();
           
            IWidget CurrentTopWidget1 = GetCurrentTopWidget();
            IsWidgetMaximized();
            SetMinMaxBtnToolTip();
            //Activate the top widget
            if (CurrentTopWidget1 != null)
            {
                CurrentTopWidget1.ActivateWidget();

            }
            else
            {
                //When no widget is left and the tab area is maximized,
                //return to the normal state so the min/max button caption is updated.
                if (_TabControl.IsMaximized)                
                {
                    // With nothing left to show, a maximized area is toggled back so that the
                    // button state and tooltip match again.
                    MinimizeOrMaximizeWidget();
                }
            }
        }

        /// <summary>
        /// Passes no tab item, so the current top widget is closed rather than necessarily the
        /// widget that raised the request.
        /// </summary>
        void widget_CloseWidget(object source, EventArgs ev)
        {
            CloseAndShowPreviousWidget();
        }
#endregion WidgetCloseEvents
        /// <summary>
        /// This overload has an empty body; widgets are removed through RemoveWidget instead.
        /// </summary>
        public void Remove(string widgetName)
        {
        }

        /// <summary>
        /// Only clears what is displayed; the stack, the tabs and the widgets themselves are kept.
        /// </summary>
        public void RemoveAll()
        {
            this.Content = null;
        }
#endregion Public Methods
#region IDisposable Members
        public void Dispose()
        {
            // Dispose(true) does all cleanup on this path.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stack entries and tabbed widgets are closed and disposed here. The tabs are then removed
        /// from Items further down.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_WidgetStack != null)
                {
                    foreach (var item in _WidgetStack)
                    {
                        IWidget widgetItem = item as IWidget;
                        if (widgetItem != null)
                        {
                            widgetItem.Close();
                            widgetItem.Dispose();
                            widgetItem = null;
                        }
                    }
                    _WidgetStack.Clear();
                }

                if (LstTabIItem != null)
                {
                    foreach (var tabItem in LstTabIItem)
                    {
                        IWidget tabWidget = tabItem.Content as IWidget;
                        if (tabWidget != null)
                        {
                            tabWidget.Close();
                            tabWidget.Dispose();
                        }
                    }
                    LstTabIItem.Clear();
                }

                if (_TabBackgroundSetter != null)
                {
                    // Stops the polling thread so that it no longer invokes onto the dispatcher
                    // for this control.
                    _TabBackgroundSetter.Abort();
                    _TabBackgroundSetter = null;

                }

                // Removing a new delegate works because delegates for the same method and target
                // compare equal.
                this.PropertyChanged-= new PropertyChangedEventHandler(WidgetPlaceHolderContentControl_PropertyChanged);
                _TabControl.DocumentTabControl.SelectionChanged -= new SelectionChangedEventHandler(_TabControl_SelectionChanged);
                if (menuItemDic != null)
                {
                    menuItemDic.Clear();
                    menuItemDic = null;
                }
                if (DocumentItems != null)
                {
                    DocumentItems.Clear();
                }
                if (_TabControl != null && _TabControl.DocumentTabControl != null && _TabControl.DocumentTabControl.Items != null)
                    _TabControl.DocumentTabControl.Items.Clear();
                // Context is cleared last because the widget cleanup above can still go through
                // the device.
                this.Content = null;
                Context = null;
            }
        }
#endregion IDisposable Members
    }
}
