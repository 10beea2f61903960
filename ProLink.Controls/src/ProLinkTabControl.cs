/*
 * Shows each child definition as a tab and loads a tab's widget only when that tab is selected.
 * Initialize walks the children, skipping those that fail an include rule or are excluded for the
 * DualCore product type, and passes the rest to InsertControl. InsertControl creates the child's
 * control, adds a TabItem headed by the localized label, and records the child's name in
 * TabItemContents at the position equal to the tab's TabIndex. On selection, the handler maps the
 * TabIndex back to that name, and InitializeTabItem, run at background priority, unsubscribes the
 * previously active widget and then reuses or creates the selected widget as the tab's content. A
 * language change clears the tabs and runs Initialize again.
 */
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// Represents a control that's used to display multiple widgets in a tab control
    /// </summary>
    public class ProLinkTabControl : TabControl, IProLinkControl, IProLinkContainerControl, IProLinkControlEx
    {
        public bool _Enabled = true;
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                // This is a synchronous dispatcher call, so a caller on any thread sees IsEnabled
                // updated when the setter returns.
                this.Dispatcher.Invoke(new Action(() => { this.IsEnabled = value; }));
            }
        }

        /// <summary>
        /// Starts false, so Visible reports false until its setter runs, even though the control
        /// itself starts out visible.
        /// </summary>
        public bool _Visible = false;
        private WidgetData widgetData;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        /// <summary>
        /// Widget names in tab order: the entry at index n belongs to the tab whose TabIndex is n.
        /// </summary>
        public List<string> TabItemContents { get; set; }
        public ControlDefinition Definition { get; set; }
        public bool HideorShowVisibility { get; set; }
        private DockPanel stackPanel;
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        /// <summary>
        /// Next TabIndex to hand out. It advances together with TabItemContents and neither is
        /// reset, so after a language change the new tabs continue the numbering and still line up
        /// with their names.
        /// </summary>
        private int tabItemIndex;
        private TabItem tabItem;
        private WidgetDefinition widgetDefintion;
        /// <summary>
        /// Widget currently shown in the selected tab; its subscription is dropped before another
        /// tab's widget is loaded.
        /// </summary>
        public IDeviceWidget _ActiveWidget;
        private TabItem _NewTabItem;
        private string WidgetName;
        private ILicenseService _licenseService;
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
                this.Dispatcher.Invoke(new Action(() => { this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
            }
        }

        public ProLinkTabControl()
        {
            ControlList = new ProLinkControlCollection();
            Background = Brushes.Transparent;
            TabItemContents = new List<string>();
            this.SelectionChanged += ProLinkTabControl_SelectionChanged;
        }

        void ProLinkTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e != null && e.AddedItems != null)
                {
                    // Only the first added item is used, and an item that is not a TabItem does
                    // nothing.
                    _NewTabItem = e.AddedItems[0] as TabItem;

                    if (_NewTabItem != null)
                    {
                        // ElementAt throws if no name is stored at this TabIndex, and the catch
                        // below logs that.
                        WidgetName = TabItemContents.ElementAt(_NewTabItem.TabIndex);

                        if (WidgetName != null)
                        {
                            // Loading is deferred at Background priority, so it runs after pending
                            // input and render work. The lambda reads the WidgetName field when it
                            // runs, so if a newer selection is made in between, that newer tab is
                            // the one loaded.
                            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    InitializeTabItem(WidgetName);
                }));
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception captured in ProLinkTabControl_SelectionChanged"+ ex.Message);
            }
        }

        public void InitializeTabItem(string WidgetName)
        {
            try
            {
                // Only one widget keeps its subscription at a time: the previous one is
                // unsubscribed before the selected one is loaded.
                if (_ActiveWidget != null && _ActiveWidget.WidgetSubscription != null)
                {
                    _ActiveWidget.WidgetSubscription.Unsubscribe();
                }

                widgetData = new WidgetData();

                if (WidgetName != null)
                {
                    // The widget definition is looked up by the tab's name; an unknown name leaves
                    // the tab as it is.
                    widgetDefintion = Context.Device.DeviceConfiguration.GetWidgetDefinition(WidgetName);

                    if (widgetDefintion != null)
                    {
                        widgetData.WidgetDef = widgetDefintion;
                        // Context.GetWidget decides between building the widget on the first visit
                        // and reusing the one built on an earlier visit.
                        IDeviceWidget widget = Context.GetWidget(WidgetName);

                        if (widget == null)
                        {
                            // On the first visit the factory builds the widget, and the active
                            // widget is then read back from Context by name rather than taken from
                            // the factory's result.
                            widgetData.Widget = DeviceControlFactory.CreateWidget(Container, EventAggregator, Context, null, widgetDefintion, this) as IWidget;

                            if (widgetData.Widget != null)
                            {
                                _NewTabItem.Content = widgetData.Widget;
                                _ActiveWidget = Context.GetWidget(widgetData.WidgetDef.Name);
                            }
                        }
                        else
                        {
                            // Reuse happens only when the stored widget's control is a container
                            // control; otherwise the tab content and the active widget stay
                            // unchanged.
                            if (widget.Widget is IProLinkContainerControl)
                            {
                                _NewTabItem.Content = widget.Widget as ProLinkWidgetControl;
                                _ActiveWidget = Context.GetWidget(widgetData.WidgetDef.Name);
                                // A reused widget was unsubscribed when another tab took over, so
                                // its subscription is renewed here.
                                _ActiveWidget.WidgetSubscription.Subscribe();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProLinkTabControl :: InitializeTabItem : Widget Definition is Null", ex);
            }
        }

        public ProLinkControlCollection ControlList { get; set; }

        /// <summary>
        /// Initializes control from its static tag definition
        /// </summary>
        public void Initialize()
        {
            // Detaching before attaching keeps exactly one handler when Initialize runs again from
            // the language-change handler.
            Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            // insertIndex counts every child, skipped ones included, and supplies the default
            // position; insertCount counts only the children passed to InsertControl.
            int insertIndex = -1;
            int insertCount = 0;
            _licenseService = Container.Resolve<ILicenseService>();
            foreach (ControlDefinition controlDefinition in Definition.Children.OfType<ControlDefinition>())
            {
                try
                {                    
                    insertIndex++;
                    // A negative ElementIndex marks a child with no explicit position. The child
                    // gets its place in the definition list and priority 0, and both values are
                    // written back into the definition, so later runs treat the position as set.
                    if (controlDefinition.ElementIndex < 0)
                    { controlDefinition.ElementIndex = insertIndex; controlDefinition.Priority = 0; }
                    if (!string.IsNullOrWhiteSpace(controlDefinition.IncludeIf))
                    {
                        Context.Device.RegisterControlWithIncludeRule(this, controlDefinition, DeviceWidget);
                        if (!Context.Device.IsFeatureSetMatch(controlDefinition.IncludeIf))
                        {
                            UIElement TempCtrl = new UIElement() { Visibility = Visibility.Collapsed };
                            // A collapsed placeholder takes the excluded child's position in the
                            // current panel.
                            stackPanel.Children.Insert(insertIndex, TempCtrl);
                            continue;
                        }
                    }
                    /* MC Flow Range and MC MultiPhase History are not shown if the product type is DualCore */
                    if (_licenseService != null && _licenseService.ProductType == ProductTypes.DualCore)
                    {
                        // The children skipped here get neither a tab nor a placeholder and are
                        // not counted in insertCount.
                        if (controlDefinition.Name == "MCFlowRange" || controlDefinition.Name == "MCMultiPhaseHistory")
                        {
                            continue;
                        }
                    }

                    ProLink.Core.TabControlDefinition TabDef = Definition as ProLink.Core.TabControlDefinition;

                    // The tab control's own margin is applied again for each included child. Empty
                    // parts are dropped before indexing, so four non-empty numbers are needed.
                    if (!string.IsNullOrWhiteSpace(TabDef.Margin))
                    {
                        var marginParams = TabDef.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        this.Margin = new Thickness(Convert.ToDouble(marginParams[0]), Convert.ToDouble(marginParams[1]), Convert.ToDouble(marginParams[2]), Convert.ToDouble(marginParams[3]));
                    }

                    InsertControl(controlDefinition, controlDefinition.ElementIndex);
                    insertCount++;
                }
                catch (Exception ex)
                {
                    // A failing child is logged and skipped, so the remaining tabs still load.
                    log.Error("Exception Captured", ex);
                }
            }

            // If no child was passed to InsertControl, the definition itself is marked not
            // visible.
            if (insertCount == 0)
                Definition.Visible = false;            
        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            // The tabs are cleared and rebuilt so their headers pick up the new language;
            // TabItemContents is kept and keeps growing.
            this.Items.Clear();
            Initialize();
        }
        public void AddControl(ControlDefinition controlDefinition)
        {
            // Appends the control to the current panel without creating a tab for it.
            UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
            stackPanel.Children.Add(control);
        }
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
            // Each call starts a fresh DockPanel, so the clamp below brings any positive index
            // down to 0. For example, Elementindex 3 with an empty panel gives Count 0 < 3, so the
            // index becomes 0.
            stackPanel = new DockPanel();
            if (stackPanel != null)
            {
                // FindResource throws if McTabItemStyle cannot be found, and because this call
                // sits outside the inner try, that failure reaches the caller's catch; the as-cast
                // only guards against a value that is not a Style.
                Style TabItemStyle = this.FindResource("McTabItemStyle") as Style;
                stackPanel.Background = Brushes.Transparent;
                if (this.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
                {
                    try
                    {
                        UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
                        if (stackPanel.Children.Count < Elementindex)
                        {
                            Elementindex = stackPanel.Children.Count;
                        }
                        stackPanel.Children.Insert(Elementindex, control);
                        tabItem = new TabItem();
                        if (TabItemStyle != null)
                        {
                            tabItem.Style = TabItemStyle;
                        }
                        // The header is the definition's Label resolved through the resource
                        // provider, which is why the tabs are rebuilt on a language change.
                        tabItem.Header = Context.ResourceProvider.GetString(controlDefinition.Label);
                        TabItemContents.Add(controlDefinition.Name);
                        // The name is appended just before the TabIndex is handed out, which keeps
                        // index n in TabItemContents tied to the tab whose TabIndex is n.
                        tabItem.TabIndex = tabItemIndex++;
                        this.Items.Add(tabItem);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Excpetion Occured"+ ex.Message.ToString());
                    }
                }
                else
                {
                    // Off the UI thread, the same call is issued again synchronously through the
                    // dispatcher with the same arguments, so the element and tab work runs on the
                    // UI thread.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new GroupInsertControlDelegate(InsertControl), controlDefinition, Elementindex);
                }
            }
        }
        private delegate void GroupInsertControlDelegate(ControlDefinition controlDefinition, int Elementindex);

        public void RemoveControlHandler(string name)
        {
            // Removal acts only when the name is in ControlList and its element is in the current
            // panel; otherwise nothing changes.
            if (ControlList.Contains(name))
            {
                UIElement controlToRemove = ControlList[name] as UIElement;

                if (controlToRemove != null)
                {
                    if (stackPanel.Children.Contains(controlToRemove))
                    {
                        stackPanel.Children.Remove(controlToRemove);
                        this.Items.Refresh();
                        DeviceWidget.UnsubscribeItem(name);
                        ControlList.Remove(name);
                        //Also update device widget
                        IProLinkControl activeControll = controlToRemove as IProLinkControl;
                        // The DeviceWidget is given the element cast as IProLinkControl, which is
                        // null if the element does not implement that interface.
                        DeviceWidget.RemoveControl(activeControll);
                    }
                }
            }
        }
        public void RemoveControl(string name)
        {
            // Hops synchronously to the UI thread and returns after the removal handler has run.
            Dispatcher.Invoke(new RemoveControlDelegate(RemoveControlHandler), name);
        }

        private delegate void RemoveControlDelegate(string name);

        public void Close()
        {
           // Close also detaches the language handler, so a closed control is not rebuilt on a
           // later language change.
           Context.Device.RemoveControl(DeviceWidget);
           Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
        }
        public void OnCultureChanged(string culture)
        {
            // A culture change takes the same rebuild path as the resource provider's
            // LanguageChanged event.
            ResourceProvider_LanguageChanged(culture);
        }

        public void Dispose()
        {
            // Calls the device's RemoveAllWidgets rather than removing only this control's
            // DeviceWidget, as Close does.
            this.Context.Device.RemoveAllWidgets();
        }
    }
}
