/*
 * A WPF stack panel that builds its child controls from a StackLayoutDefinition, creating each
 * through DeviceControlFactory and, when asked, wrapping it in a vertically scrolling
 * ScrollViewer. ControlDictionary maps each created definition to the element actually placed in
 * Children, and the alphabetical reorder and removal use that map to find children. Initialize
 * must run once Definition, Context and DeviceWidget are set; it applies size, orientation,
 * alignment and margin, builds the children and may subscribe to language changes to re-sort them.
 * Insertion, sorting and removal run on the UI dispatcher synchronously, while AddControl runs on
 * the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ProLink.Core;

using ProLink.Core.UI;
using Unity;
using NLog;
using NLog.Fluent;
using ProLink;

namespace ProLink.Controls
{
    #region ProLinkStackLayout

    public class ProLinkStackLayout : StackPanel, IProLinkControl, IProLinkContainerControl, IProLinkControlEx
    {
         public bool _Enabled;
         public bool _Visible;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Keyed by definition; the value is the child in Children, which is the ScrollViewer
        /// wrapper when the definition asks for scrolling.
        /// </summary>
        private Dictionary<ControlDefinition, UIElement> ControlDictionary = new Dictionary<ControlDefinition, UIElement>();

        #region Properties
        public IUnityContainer Container { get; set; }
        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; set; }
        public ControlDefinition Definition { get; set; }
        public IDevice Device { get; set; }
        public Core.Client.IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        public bool HideorShowVisibility { get; set; }

        /// <summary>
        /// Both this setter and the one for Visible run through a synchronous Dispatcher.Invoke, so
        /// the backing field and the WPF property change together on the UI thread while the caller
        /// waits.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        _Enabled = value;
                        this.IsEnabled = value;
                    }));
                
            }
        }

        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        _Visible = value;
                        this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; ;
                    }));
            }
        }

        #endregion
       
        /// <summary>
        /// The controls listed here are the ones LoadAlphabeticalOrder sorts and
        /// RemoveControlHandler finds by name; this class only reads and removes entries.
        /// </summary>
        public ProLinkControlCollection ControlList { get; set; }

        public ProLinkStackLayout()
        {
            ControlList = new ProLinkControlCollection();
            DataContextChanged += ProLinkStackLayout_DataContextChanged;
            SizeChanged += ProLinkStackLayout_SizeChanged;

        }

        void ProLinkStackLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.NewSize.IsEmpty)
            {
                double height = this.ActualHeight;
            }
        }

        #region Public methods

        public void Initialize()
        {
            // Definition must be a StackLayoutDefinition; otherwise the as-cast yields null and
            // the first property read throws.
            StackLayoutDefinition layout = Definition as StackLayoutDefinition;

            if (layout.Width > 0)
            {
                this.Width = layout.Width;
            }

            // Any value other than "Vertical", including null, gives a horizontal panel.
            if (layout.Orientation == "Vertical")
            {
                this.Orientation = Orientation.Vertical;
            }
            else
            {
                this.Orientation = Orientation.Horizontal;
            }

            // Only Center and Bottom change the vertical alignment, and only Right, Left and
            // Center the horizontal one; any other value keeps the WPF default.
            if (layout.VerticalAlignment == "Center")
            {
                this.VerticalAlignment = VerticalAlignment.Center;
            }
            if (layout.VerticalAlignment == "Bottom")
            {
                this.VerticalAlignment = VerticalAlignment.Bottom;
            }

            if (layout.HorizontalAlignment == "Right")
            {
                this.HorizontalAlignment = HorizontalAlignment.Right;
            }

            if (layout.HorizontalAlignment == "Left")
            {
                this.HorizontalAlignment = HorizontalAlignment.Left;
            }
            if (layout.HorizontalAlignment == "Center")
            {
                this.HorizontalAlignment = HorizontalAlignment.Center;
            }

            if (!String.IsNullOrWhiteSpace(Definition.Margin))
            {
                // Empty entries are dropped, so "5,,10" counts as two values.
                string[] thicknessValue = Definition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (thicknessValue.Length == 1)
                {
                    this.Margin = new Thickness(Convert.ToDouble(thicknessValue[0]));
                }
                else if (thicknessValue.Length == 2)
                {
                    // Two values are read as horizontal then vertical: "5,10" becomes left 5, top
                    // 10, right 5, bottom 10.
                    this.Margin = new Thickness(Convert.ToDouble(thicknessValue[0]), Convert.ToDouble(thicknessValue[1]), Convert.ToDouble(thicknessValue[0]), Convert.ToDouble(thicknessValue[1]));
                }
                else
                {
                    // From here on four values are needed, and only the first four are used.
                    this.Margin = new Thickness(Convert.ToDouble(thicknessValue[0]), Convert.ToDouble(thicknessValue[1]), Convert.ToDouble(thicknessValue[2]), Convert.ToDouble(thicknessValue[3]));
                }
            }

            BuildLayout(layout);

            // Cycle makes Tab wrap from the last child back to the first instead of leaving the
            // panel.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            // With this flag set, the children follow their translated labels: they are sorted
            // once now and again after each language change.
            if (layout.ReLoadAlphabeticalOrderonlanguageChange == true)
            {
                Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;

                LoadAlphabeticalOrder();
            }

        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            LoadAlphabeticalOrder();
        }

        void ProLinkStackLayout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        #endregion

        private void BuildLayout(LayoutDefinition layout)
        {
            // count is the position of the current definition among the ControlDefinition
            // children, starting at 0, and serves as the default ElementIndex.
            int count = -1;
            foreach (ControlDefinition controlDefinition in layout.Children.OfType<ControlDefinition>())
            {
                count = count + 1;
                // A negative ElementIndex is replaced by the document position, with a priority of
                // 0.
                if (controlDefinition.ElementIndex < 0)
                {
                    controlDefinition.ElementIndex = count;
                    controlDefinition.Priority = 0;
                }

                if (!String.IsNullOrWhiteSpace(controlDefinition.IncludeIf))
                {
                    // The include rule is registered with the device whether or not it matches
                    // now.
                    Context.Device.RegisterControlWithIncludeRule(this, controlDefinition, DeviceWidget);
                    if (!Context.Device.IsFeatureSetMatch(controlDefinition.IncludeIf))
                    {
                        // An excluded definition still occupies its slot as a collapsed
                        // placeholder, so later positions keep their numbers; e.g. with three
                        // children and the second excluded, the placeholder sits at 1 and the
                        // third control goes to 2.
                        UIElement test = new UIElement();
                        test.Visibility = System.Windows.Visibility.Collapsed;
                        this.Children.Insert(count, test);
                        continue;
                    }
                }

                InsertControl(controlDefinition,controlDefinition.ElementIndex); 
               }

        }

        private delegate void InsertControlDelegate(ControlDefinition controlDefinition, int Elementindex);
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
            // Off the UI thread the call re-enters itself through a synchronous Dispatcher.Invoke
            // with the same arguments.
            if (this.Dispatcher.CheckAccess())
            {
                try
                {
                    UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);

                    // A definition marked invisible still has its control created and inserted,
                    // only collapsed.
                    if (controlDefinition.Visible == false)
                    {
                        if (control != null)
                        {
                            control.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }

                    UIElement element = control;
                    if (controlDefinition.Scroll)
                    {
                        element = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Visible, CanContentScroll = true, Content = control };
                    }
                    ControlDictionary[controlDefinition] = element;
                    // UIElementCollection.Insert rejects an index beyond Count, so larger indexes
                    // append instead; e.g. Count 2 and index 5 insert at 2.
                    if (this.Children.Count < Elementindex)
                    {
                        Elementindex = this.Children.Count;
                    }
                    this.Children.Insert(Elementindex, element);
                }
                catch (Exception ex)
                {
                    // Any failure while creating or inserting is logged and not rethrown.
                    log.Error("Exception captured in ProLinkStackLayout::  InsertControl(): " + ex.Message);
                }
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new InsertControlDelegate(InsertControl), controlDefinition, Elementindex);
            }
        }

        private delegate void LoadAlphabeticalOrderDelegate();
        public void LoadAlphabeticalOrder()
        {
            if (this.Dispatcher.CheckAccess())
            {

                // Controls are ordered by their label translated in the current language; each
                // one's Definition must be a key in ControlDictionary, or the lookup below throws.
                List<IProLinkControl> temp = ControlList.OrderBy(PC => DeviceWidget.ResourceProvider.GetString(PC.Definition.Label)).ToList();

                // Children is rebuilt from the sorted list, so placeholders and any child not in
                // ControlList leave the panel.
                this.Children.Clear();
                foreach (IProLinkControl proLinkControl in temp)
                {
                    this.Children.Add(ControlDictionary[proLinkControl.Definition]);
                }

                // UpdateLayout forces an immediate measure and arrange so the new order shows at
                // once.
                this.UpdateLayout();
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new LoadAlphabeticalOrderDelegate(LoadAlphabeticalOrder));
            }

        }

        /// <summary>
        /// Appends at the end with no dispatcher check, so it must be called on the UI thread; the
        /// placed element is recorded in ControlDictionary just as InsertControl does.
        /// </summary>
        public void AddControl(ControlDefinition controlDefinition)
        {
            UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
            UIElement element = control;
            if (controlDefinition.Scroll)
            {
                element = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Visible, CanContentScroll = true, Content = control };
            }
            ControlDictionary[controlDefinition] = element;
            this.Children.Add(element);
        }
        private delegate void RemoveControlDelegate(string name);

        public void RemoveControlHandler(string name)
        {
            try
            {
                // A name that is unknown or not a direct child is ignored. A control wrapped in a
                // ScrollViewer is removed through its wrapper.
                if (ControlList.Contains(name))
                {
                    UIElement control = ControlList[name] as UIElement;
                    IProLinkControl listed = control as IProLinkControl;
                    // Falls back to the control itself when its definition has no entry in
                    // ControlDictionary.
                    UIElement child = listed != null && listed.Definition != null && ControlDictionary.ContainsKey(listed.Definition) ? ControlDictionary[listed.Definition] : control;
                    if (control != null && this.Children.Contains(child))
                    {
                        // After leaving Children the item is unsubscribed from the widget, dropped
                        // from ControlList and passed to the widget's RemoveControl, in that
                        // order.
                        this.Children.Remove(child);
                        this.DeviceWidget.UnsubscribeItem(name);
                        ControlList.Remove(name);
                        IProLinkControl controlName = control as IProLinkControl;
                        DeviceWidget.RemoveControl(controlName);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception captured in ProLinkStackLayout::  RemoveControlHandler(): " + ex.Message);
            }
        }
        public void RemoveControl(string name)
        {
            // Dispatcher.Invoke blocks until RemoveControlHandler has finished on the UI thread;
            // called on that thread it runs directly.
            Dispatcher.Invoke(new RemoveControlDelegate(RemoveControlHandler), name);
        }

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
            
        }

        public void OnCultureChanged(string culture)
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Handlers added in the constructor and Initialize are detached first, so no later
                // size or language event reaches a partly disposed panel.
                this.SizeChanged -= ProLinkStackLayout_SizeChanged;
                this.DataContextChanged -= ProLinkStackLayout_DataContextChanged;
                if (Context != null && Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }
                if (Children != null)
                {
                    // A direct child is disposed when it is a ProLink control or a ScrollViewer
                    // holding one; placeholders and other elements are only removed.
                    foreach (UIElement child in Children)
                    {
                        if (child != null)
                        {
                            IProLinkControl proLinkControl = null;
                            if (child is IProLinkControl)
                            {
                                proLinkControl = child as IProLinkControl;
                            }
                            else if (child is ScrollViewer)
                            {
                                ScrollViewer scrollViewer = child as ScrollViewer;
                                if (scrollViewer != null)
                                {
                                    proLinkControl = scrollViewer.Content as IProLinkControl;
                                }
                            }

                            if (proLinkControl != null)
                            {
                                proLinkControl.Dispose();
                                proLinkControl = null;
                            }
                        }
                    }
                    //Clear all stackpanel children
                    if (Dispatcher.CheckAccess())
                    {
                        // Children are cleared on the UI thread, through a synchronous Invoke when
                        // disposal runs elsewhere.
                        Children.Clear();
                    }
                    else
                    {
                        Dispatcher.Invoke(new Action(() => { Children.Clear(); }));
                    }
                }
                if (ControlDictionary != null)
                {
                    ControlDictionary.Clear();
                    // With the map and list set to null, InsertControl, AddControl and
                    // LoadAlphabeticalOrder can no longer be used on this instance.
                    ControlDictionary = null;
                }
                if (ControlList != null)
                {
                    ControlList.Clear();
                    ControlList = null;
                }
                DeviceWidget = null;

                if (Definition != null)
                {
                    // The definition object is disposed along with the layout.
                    Definition.Dispose();
                    Definition = null;
                }

                Container = null;
                EventAggregator = null;
            }
        }
        #endregion

    }

    #endregion
}
