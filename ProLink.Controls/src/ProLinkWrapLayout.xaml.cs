using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Util;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Composite.Events;
using Unity;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Linq;
using NLog;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace ProLink.Controls
{
    /// <summary>
    /// Wrap panel that hosts the controls of a wrap layout definition.
    /// </summary>
    public class ProLinkWrapLayout : WrapPanel, IProLinkControl, IDisposable, IProLinkContainerControl, IProLinkControlEx, ILocalizable
    {
        /// <summary>
        /// The enabled flag
        /// </summary>
        public bool _Enabled;
        /// <summary>
        /// The visible flag
        /// </summary>
        public bool _Visible;
        /// <summary>
        /// Initializes a new instance of the <see cref="ProLinkWrapLayout" /> class.
        /// </summary>
        public ProLinkWrapLayout()
        {
            // ControlList exists from construction, so it is never null before Dispose; Dispose
            // sets it to null, and the instance is not meant to be used after that.
            ControlList = new ProLinkControlCollection();
            // Dispose(true) detaches this handler with a new delegate instance. That works because
            // delegates compare equal by target and method.
            SizeChanged +=new SizeChangedEventHandler(ProLinkStackLayout_SizeChanged);
        }

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        /// <value>The container.</value>
        public IUnityContainer Container { get; set; }
        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        public IEventAggregator EventAggregator { get; set; }
        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition { get; set; }
        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        public IDevice Device { get; set; }
        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        /// <value>The device widget.</value>
        public IDeviceWidget DeviceWidget { get; set; }
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IDeviceContext Context { get; set; }
        /// <summary>
        /// Gets or sets the hide orshow visibility.
        /// </summary>
        /// <value>The hide orshow visibility.</value>
        public bool HideorShowVisibility { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProLinkWrapLayout"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                // Dispatcher.Invoke is synchronous, so a call from a worker thread blocks until
                // the UI thread has stored the flag and applied it to IsEnabled.
                Dispatcher.Invoke(new Action(() =>
                    {
                        _Enabled = value;
                        IsEnabled = value;
                    }));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProLinkWrapLayout"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // False maps to Collapsed rather than Hidden, so a hidden layout takes no space in
                // its parent.
                Dispatcher.Invoke(new Action(() => { _Visible = value; this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
            }
        }
        /// <summary>
        /// Gets or sets the control list.
        /// </summary>
        /// <value>The control list.</value>
        public ProLinkControlCollection ControlList { get; set; }

        /// <summary>
        /// The logger
        /// </summary>
        private readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The control dictionary
        /// </summary>
        readonly Dictionary<ControlDefinition, UIElement> ControlDictionary = new Dictionary<ControlDefinition, UIElement>();

        /// <summary>
        /// Prolinks the stack layout_ size changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        void ProLinkStackLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
           if (!e.NewSize.IsEmpty)
            {
                var a = ActualHeight;
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Definition must be a WrapLayoutDefinition. Otherwise the cast yields null and the
            // Width read below throws.
            WrapLayoutDefinition wrapLayouDefs = Definition as WrapLayoutDefinition;
            // A zero or negative width leaves Width unset, so the panel takes its size from the
            // parent and its content.
            if (wrapLayouDefs.Width > 0)
            {
                Width = (double)(wrapLayouDefs.Width);
            }

            // Only the exact, case-sensitive "Horizontal" gives Horizontal. Any other value,
            // including null, gives Vertical.
            if (wrapLayouDefs.Orientation == "Horizontal") {
                Orientation = Orientation.Horizontal;
            } else {
                Orientation = Orientation.Vertical;
            }

            // Unrecognised or null alignment strings leave the WPF default of Stretch in place.
            if (wrapLayouDefs.VerticalAlignment == "Center")
            {
                VerticalAlignment = VerticalAlignment.Center;
            }

            if (wrapLayouDefs.VerticalAlignment == "Bottom") {
                VerticalAlignment = VerticalAlignment.Bottom;
            }

            if (wrapLayouDefs.HorizontalAlignment == "Right") {
                HorizontalAlignment = HorizontalAlignment.Right;
            }

            if (wrapLayouDefs.HorizontalAlignment == "Left") {
                HorizontalAlignment = HorizontalAlignment.Left;
            }

            if (wrapLayouDefs.HorizontalAlignment == "Center")
            {
                HorizontalAlignment = HorizontalAlignment.Center;
            }

            // The layout must be built before the alphabetical load, because LoadAlphabeticalOrder
            // reads the ControlDictionary entries that InsertControl fills.
            BuildLayout(wrapLayouDefs);
            // Cycle makes Tab wrap from the last child back to the first inside this panel.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            if (wrapLayouDefs.ReLoadAlphabeticalOrderonlanguageChange)
            {
                // This subscription is removed in Dispose(true), which checks Context and
                // ResourceProvider for null first.
                Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                LoadAlphabeticalOrder();
            }
        }


        /// <summary>
        /// Builds the layout.
        /// </summary>
        /// <param name="layout">The layout.</param>
        void BuildLayout(LayoutDefinition layout)
        {
            // i counts every ControlDefinition child, including excluded ones. This keeps
            // placeholder positions in step with definition order.
            int i = -1;
            foreach (ControlDefinition controlDef in layout.Children.OfType<ControlDefinition>())
            {
                i++;
                // A negative ElementIndex means none was assigned. The definition object itself
                // gets its position and priority 0, so the index persists on that definition.
                if (controlDef.ElementIndex < 0)
                {
                    controlDef.ElementIndex = i;
                    controlDef.Priority = 0;
                }

                if (!string.IsNullOrWhiteSpace(controlDef.IncludeIf))
                {
                    // Registration happens before the feature check, so the control is registered
                    // whether or not it is shown now.
                    Context.Device.RegisterControlWithIncludeRule(this, controlDef, DeviceWidget);
                    if (!Context.Device.IsFeatureSetMatch(controlDef.IncludeIf))
                    {
                        // A collapsed placeholder holds slot i. Later controls inserted at their
                        // ElementIndex then land where the definition order puts them.
                        UIElement element = new UIElement
                        {
                            Visibility = Visibility.Collapsed
                        };
                        Children.Insert(i, element);
                        continue;
                    }
                }
                // This uses the stored ElementIndex, which can differ from i when the definition
                // already carried an index.
                InsertControl(controlDef, controlDef.ElementIndex);
            }
        }
     
        /// <summary>
        /// Inserts the control.
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        private delegate void InsertControlDelegate(ControlDefinition controlDefinition, int Elementindex);
        /// <summary>
        /// Inserts the control.
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
            // Children may only be changed on the dispatcher thread. Calls from other threads
            // re-enter here through a synchronous Invoke.
            if (Dispatcher.CheckAccess())
            {
                try
                {
                    UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
                    if (!controlDefinition.Visible)
                    {
                        if (control != null)
                        {
                            control.Visibility = Visibility.Collapsed;
                        }
                    }
                    UIElement scroll = control;
                    if (controlDefinition.Scroll)
                    {
                        // With Scroll set, the ScrollViewer becomes the child and the dictionary
                        // value, not the control itself. Dispose unwraps it through Content.
                        scroll = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Visible, CanContentScroll = true, Content = control };
                    }

                    // Entries are keyed by definition, so inserting the same definition again
                    // replaces its entry.
                    ControlDictionary[controlDefinition] = scroll;
                    // Insert accepts at most Count. For example, ElementIndex 7 with 3 children
                    // becomes 3, which appends.
                    if (Children.Count < Elementindex)
                    {
                        Elementindex = Children.Count;
                    }
                    Children.Insert(Elementindex, scroll);
                }
                catch (Exception ex)
                {
                    // Only the message is logged and nothing is rethrown, so BuildLayout goes on
                    // with the next definition.
                    log.Error("Exception captured in ProLinkWrapLayout::  InsertControl(): " +  ex.Message);
                }
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new InsertControlDelegate(InsertControl), controlDefinition, Elementindex);
            }
        }
        /// <summary>
        /// Loads the alphabetical order.
        /// </summary>
        private delegate void LoadAlphabeticalOrderDelegate();
        /// <summary>
        /// Loads the alphabetical order.
        /// </summary>
        public void LoadAlphabeticalOrder()
        {
            if (Dispatcher.CheckAccess())
            {
                // Sorting uses the localised label text, so the order follows the current
                // language. OrderBy is stable, so equal labels keep ControlList order. Every
                // control in ControlList needs a ControlDictionary entry, or the lookup below
                // throws KeyNotFoundException.
                List<IProLinkControl> SortedElments = ControlList.OrderBy(PC => DeviceWidget.ResourceProvider.GetString(PC.Definition.Label)).ToList();
                // Children not represented in ControlList, including the collapsed placeholders,
                // are not added back after this Clear.
                Children.Clear();
                foreach (IProLinkControl item in SortedElments)
                {
                    Children.Add(ControlDictionary[item.Definition]);
                }
                // This forces a synchronous measure and arrange, so the new order is laid out
                // before the call returns.
                UpdateLayout();
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new LoadAlphabeticalOrderDelegate(LoadAlphabeticalOrder));
            }

        }
        /// <summary>
        /// Adds the control.
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        public void AddControl(ControlDefinition controlDefinition)
        {
            // Unlike InsertControl, this has no dispatcher check and no try/catch. Callers must be
            // on the UI thread, and the control is always appended at the end.
            UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
            UIElement scroll = control;
            if (controlDefinition.Scroll)
            {
                scroll = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Visible, CanContentScroll = true, Content = control };
            }

            ControlDictionary[controlDefinition] = scroll;
            Children.Add(scroll);
        }

        /// <summary>
        /// Removes the control.
        /// </summary>
        /// <param name="name">The name.</param>
        public void RemoveControlHandler(string name)
        {
            try
            {
                // The removal only runs when the list entry, or the ScrollViewer wrapping it, is a
                // direct child. Steps go in this order: leave the panel, unsubscribe the item, drop
                // it from the list, detach it from the widget.
                if (ControlList.Contains(name))
                {
                    UIElement element = ControlList[name] as UIElement;
                    UIElement child = element;
                    IProLinkControl listed = element as IProLinkControl;
                    if (listed != null && listed.Definition != null && ControlDictionary.ContainsKey(listed.Definition))
                    {
                        child = ControlDictionary[listed.Definition];
                    }
                    if (element != null && Children.Contains(child))
                    {
                        Children.Remove(child);
                        DeviceWidget.UnsubscribeItem(name);
                        ControlList.Remove(name);
                        IProLinkControl proLinkControl = element as IProLinkControl;
                        DeviceWidget.RemoveControl(proLinkControl);
                    }
                }
            }
            catch (System.Exception exe)
            {
                log.Error("Error occurred while Removing control in wrap layout", exe);
            }
        }
        /// <summary>
        /// The remove control delegate
        /// </summary>
        private delegate void RemoveControlDelegate(string name);
        /// <summary>
        /// Removes the control.
        /// </summary>
        /// <param name="name">The name.</param>
        public void RemoveControl(string name)
        {
            // The call is synchronous and can be made from any thread; failures are logged inside
            // the handler.
            Dispatcher.Invoke(new RemoveControlDelegate(RemoveControlHandler), new object[] { name });
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // This only detaches the widget from the device and disposes nothing; Dispose releases
            // the children.
            Context.Device.RemoveControl(DeviceWidget);
        }

        #region ILocalizable Support
        /// <summary>
        /// Called when [culture changed].
        /// </summary>
        /// <param name="culture">The culture.</param>
        public void OnCultureChanged(string culture)
        {
        }
        #endregion

        /// <summary>
        /// Disposes the specified is disposable.
        /// </summary>
        /// <param name="isDisposable">if set to <c>true</c> [is disposable].</param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                SizeChanged -= new SizeChangedEventHandler(ProLinkStackLayout_SizeChanged);
                if (Children != null)
                {
                    // A child is either an IProLinkControl, a ScrollViewer wrapping one, or a
                    // plain placeholder. Placeholders end with a null control and are skipped.
                    foreach (UIElement element in Children)
                    {
                        if (element != null)
                        {
                            IProLinkControl control = null;

                            if (element is IProLinkControl)
                            {
                                control = element as IProLinkControl;
                            }
                            else if (element is ScrollViewer)
                            {
                                ScrollViewer viewer = element as ScrollViewer;
                                if (viewer != null)
                                {
                                    control = viewer.Content as IProLinkControl;
                                }
                            }

                            if (control != null)
                            {
                                control.Dispose();
                                control = null;
                            }
                        }
                    }
                    // Children are cleared only after every hosted control has been disposed.
                    Children.Clear();
                }

                if (Context != null && Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                }
                if (ControlList != null)
                {
                    ControlList.Clear();
                    ControlList = null;
                }
                Device = null;
                DeviceWidget = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
            }
        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            // Labels change with the language, so the alphabetical order is rebuilt on every
            // change.
            LoadAlphabeticalOrder();
        }

        #region IDisposable Support
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
