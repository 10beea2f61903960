/*
 * A widget header control that shows a localized title and, when the widget definition names a
 * context menu, builds and opens that menu on a mouse press. Callers assign Context, Device,
 * DeviceWidget and WidgetDefinition and then call Initialize, which applies the title and
 * subscribes to language changes. A press queues LoadMenus, which returns to the UI thread, stops
 * if the device is busy, builds the menu from the device configuration, prunes submenus left empty
 * and opens it. A click on an item passes that item's definition to DeviceWidget.ProcessMenu, and
 * Dispose releases the subscription and the owned objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Composite.Events;
using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Infrastructure;
using Size = System.Windows.Size;

namespace ProLink.Controls
{
    public partial class WidgetMenuControl : UserControl, IProLinkControlEx, ILocalizable, IDisposable
    {
        #region Fields

        /// <summary>
        /// Class-scoped NLog logger; the constructor and LoadMenus log caught exceptions here
        /// instead of rethrowing them.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(NavigationMenuControl), new UIPropertyMetadata(null));

        #endregion

        #region Constructors and Destructors

        public WidgetMenuControl()
        {
            // Exceptions from InitializeComponent or the title setup are logged and swallowed, so
            // a failed load leaves a partly built control rather than failing whoever creates it.
            try
            {
                InitializeComponent();

                // Placeholder title shown until Initialize calls ApplyLabels and replaces it with
                // the localized widget label.
                TitleBlock.Text = "ProcessVariables";
                DataContextChanged += WidgetMenuControl_DataContextChanged;
            }
            catch (Exception ex)
            {
                this.log.Error<Exception>("Exception Captured", ex);
            }
        }

        private void WidgetMenuControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Supplies the resource provider, license service and device used to localize labels,
        /// filter menu items and check busy state; it must be set before Initialize.
        /// </summary>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Used for IncludeIf feature-set checks while building menus and for reaching the
        /// connection service, so it must be set before the first menu press.
        /// </summary>
        public ClientNDDADevice Device { get; set; }

        /// <summary>
        /// Receives the definition of each clicked menu item; while it is null, clicks do nothing.
        /// </summary>
        public IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Supplies the label resource key and the context menu name; Dispose disposes it and
        /// clears it.
        /// </summary>
        public WidgetDefinition WidgetDefinition { get; set; }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Looks up WidgetDefinition.Label in the current language; throws if Context or
        /// WidgetDefinition has not been assigned yet.
        /// </summary>
        public void ApplyLabels()
        {
            TitleBlock.Text = Context.ResourceProvider.GetString(WidgetDefinition.Label);
        }

        /// <summary>
        /// Expects Context and WidgetDefinition to be assigned first. When no context menu is
        /// named, it hides the menu button and detaches its press handler so no menu is ever built.
        /// </summary>
        public void Initialize()
        {
            ApplyLabels();

            if (string.IsNullOrEmpty(WidgetDefinition.ContextMenu))
            {
                menuControl.Visibility = Visibility.Collapsed;
                menuControl.PreviewMouseLeftButtonDown -= Path_MouseLeftButtonDown;
            }

            // Re-applies the title on every language switch; Dispose removes this subscription so
            // the provider stops calling back into the control.
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // this new thread is to delay the thread so the new mouse click event will not close the window.
            ThreadPool.QueueUserWorkItem(this.LoadMenus);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so all work goes back through the application dispatcher,
        /// because WPF menus may only be created and opened on the UI thread.
        /// </summary>
        private void LoadMenus(object state)
        {
            // With the context menu located on a widget, the controls event click conflicts with the context float window event click.
            // So this approach solves the problem of context menu server request the device floating window to close.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // No menu opens while a file transfer is running, or, for a device whose identity
                // vendor code is 38, while a long-running operation is running; the cast requires
                // Context.Device to be a ProLink.Core.Device.
                if (
                    (Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
                    ||
                    ((((ProLink.Core.Device)Context.Device).Identity.VendorCode == 38) &&
                     (Context.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus)))
                {
                    return;
                }

                // Checked here because Dispose can clear the definition between the press and this
                // dispatcher callback.
                if (WidgetDefinition == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(WidgetDefinition.ContextMenu))
                {
                    return;
                }

                Point point = GetControlPosition(this.menuControl);
                // A fresh menu is built on every press, so feature, license and device-count
                // conditions are evaluated again each time.
                _ContextMenu = new ContextMenu();
                // The menu named by WidgetDefinition.ContextMenu is looked up in the device
                // configuration's navigationSection; if the section is missing or the element is
                // not a MenuGroupDefinition, the menu opens with no items.
                var section = Context.Device.DeviceConfiguration.GetSection("navigationSection");
                MenuGroupDefinition menuGroupDefinition = null;
                if (section != null)
                {
                    menuGroupDefinition = section.GetElement(WidgetDefinition.ContextMenu) as MenuGroupDefinition;
                    if (menuGroupDefinition != null)
                    {
                        CreateMenu(menuGroupDefinition);
                    }
                }

                _ContextMenu.Tag = Context.Device;

                // The menu group named DiscreteEventsWidget opens below the whole control; every
                // other menu opens relative to the path icon.
                if (menuGroupDefinition != null && menuGroupDefinition.Name == "DiscreteEventsWidget")
                {
                    _ContextMenu.PlacementTarget = this;
                    _ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                }
                else
                {
                    _ContextMenu.PlacementTarget = PathIcon;
                    _ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                }

                // If pruning fails, the failure is logged and the menu still opens, possibly with
                // empty submenus left in it.
                try
                {
                    PreProcessMenu(_ContextMenu);
                }
                catch (Exception ex)
                {
                    this.log.Error<Exception>("Exception Captured", ex);
                }

                _ContextMenu.IsOpen = true;

            });

        }

        /// <summary>
        /// Converts the control's top-left corner to screen coordinates, then applies the
        /// composition target's TransformFromDevice to turn device pixels into device-independent
        /// units; PresentationSource.FromVisual returns null for a control that is not being
        /// displayed.
        /// </summary>
        private System.Windows.Point GetControlPosition(StackPanel control)
        {
            System.Windows.Point file_row_pt = control.PointToScreen(new Point(0, 0));
            var source = PresentationSource.FromVisual(control);
            return source.CompositionTarget.TransformFromDevice.Transform(file_row_pt);
        }

        /// <summary>
        /// Removes empty submenus from the bottom up: children are pruned first, then menuItem
        /// itself is removed from parentMenuItem if its Tag is a MenuDefinition or
        /// MenuGroupDefinition and nothing is left under it. Example: submenu A holding only an
        /// empty submenu B loses B, becomes empty itself, and is removed too. Leaf items tagged
        /// with other definitions stay.
        /// </summary>
        private void PreProcessMenu(MenuItem parentMenuItem, MenuItem menuItem)
        {
            // Children are copied first because the recursive calls remove items from
            // menuItem.Items, and changing a collection while enumerating it throws.
            List<MenuItem> collection = new List<MenuItem>();

            foreach (var l1obj in menuItem.Items)
            {
                var newParentItem = l1obj as MenuItem;
                if (newParentItem != null)
                    collection.Add(newParentItem);
            }

            foreach (var parentItem in collection)
            {
                PreProcessMenu(menuItem, parentItem);
            }

            if (menuItem.Tag is MenuDefinition)
                if (menuItem.Items.Count == 0)
                    parentMenuItem.Items.Remove(menuItem);

            if (menuItem.Tag is MenuGroupDefinition)
                if (menuItem.Items.Count == 0)
                    parentMenuItem.Items.Remove(menuItem);
        }

        /// <summary>
        /// Top-level pass of the pruning. Each MenuItem's children are pruned recursively, then
        /// top-level submenus or groups left empty are collected and removed after the loop,
        /// because removing them while enumerating contextMenu.Items would throw. Separators are
        /// not MenuItems and are kept.
        /// </summary>
        private void PreProcessMenu(ContextMenu contextMenu)
        {
            List<MenuItem> collection = new List<MenuItem>();

            foreach (var rootMenuItem in contextMenu.Items)
            {
                var l1 = rootMenuItem as MenuItem;
                if (l1 != null)
                {
                    // ToList takes a snapshot of the children because the recursive pass can
                    // remove them from l1.Items.
                    foreach (var l1obj in l1.Items.OfType<MenuItem>().ToList())
                    {
                        var parentMenuItem = l1obj as MenuItem;
                        if (parentMenuItem != null)
                            PreProcessMenu(l1, parentMenuItem);
                    }

                    if (l1.Tag is MenuDefinition)
                        if (l1.Items.Count == 0)
                            collection.Add(l1);

                    if (l1.Tag is MenuGroupDefinition)
                        if (l1.Items.Count == 0)
                            collection.Add(l1);
                }
            }

            foreach (var l1obj in collection)
            {
                contextMenu.Items.Remove(l1obj);
            }
        }

        /// <summary>
        /// Builds the top level of _ContextMenu from the group's children. An empty IncludeIf or
        /// LicensedIf means no condition; otherwise the item is kept only if Device matches the
        /// feature set and the license service accepts the license key. Separator definitions
        /// become plain separators with no children.
        /// </summary>
        protected void CreateMenu(MenuGroupDefinition menuGroupDefinition)
        {
            foreach (var menuItemDefinition in menuGroupDefinition.Children.OfType<MenuItemDefinition>())
            {
                if (string.IsNullOrEmpty(menuItemDefinition.IncludeIf) || Device.IsFeatureSetMatch(menuItemDefinition.IncludeIf))
                {
                    if (string.IsNullOrEmpty(menuItemDefinition.LicensedIf) || Context.LicenseService.IsValid(menuItemDefinition.LicensedIf))
                    {
                        if (menuItemDefinition is MenuSeparatorDefinition)
                        {
                            _ContextMenu.Items.Add(new Separator());
                            continue;
                        }

                        CreateMenu(menuItemDefinition, _ContextMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one top-level item, labelled from its resource key and tagged with its definition
        /// so the click handler can pass that definition on. Children of a MenuDefinition go
        /// through the same feature and license filters and are built by the MenuItem overload.
        /// </summary>
        protected void CreateMenu(MenuItemDefinition menuItemDefinition, ContextMenu parentMenuItem)
        {
            MenuItem item = new MenuItem();
            item.Header = Context.ResourceProvider.GetString(menuItemDefinition.Label);
            item.Tag = menuItemDefinition;
            item.Click += menuItem_Click;
            parentMenuItem.Items.Add(item);

            if (menuItemDefinition is MenuDefinition)
            {
                foreach (var child in menuItemDefinition.Children.OfType<MenuItemDefinition>())
                {
                    // CompareTrends is dropped when the connection service reports one device or
                    // none; for example, a count of 1 hides it. This check applies only at this
                    // second level.
                    if (child.Name == "CompareTrends" && Device.Context.ConnectionService.GetDevices().Count <= 1)
                        continue;

                    if (string.IsNullOrEmpty(child.IncludeIf) || Device.IsFeatureSetMatch(child.IncludeIf))
                    {
                        if (string.IsNullOrEmpty(child.LicensedIf) || Context.LicenseService.IsValid(child.LicensedIf))
                        {
                            CreateMenu(child, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nested counterpart of the ContextMenu overload: it recurses through MenuDefinition
        /// children to any depth, applying the feature and license filters but no CompareTrends
        /// check.
        /// </summary>
        protected void CreateMenu(MenuItemDefinition menuItemDefinition, MenuItem parentMenuItem)
        {
            MenuItem item = new MenuItem();
            item.Header = Context.ResourceProvider.GetString(menuItemDefinition.Label);
            item.Tag = menuItemDefinition;
            item.Click += menuItem_Click;
            parentMenuItem.Items.Add(item);

            if (menuItemDefinition is MenuDefinition)
            {
                foreach (var child in menuItemDefinition.Children.OfType<MenuItemDefinition>())
                {
                    if (string.IsNullOrEmpty(child.IncludeIf) || Device.IsFeatureSetMatch(child.IncludeIf))
                    {
                        if (string.IsNullOrEmpty(child.LicensedIf) || Context.LicenseService.IsValid(child.LicensedIf))
                        {
                            CreateMenu(child, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tag holds the definition set at build time; a Tag that is not a MenuItemDefinition
        /// reaches ProcessMenu as null.
        /// </summary>
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null && DeviceWidget != null)
            {
                MenuItemDefinition menuItemDefinition = menuItem.Tag as MenuItemDefinition;
                DeviceWidget.ProcessMenu(menuItemDefinition);
            }
        }

        /// <summary>
        /// Builds nested items recursively from the definitions. Unlike CreateMenu, it uses each
        /// child's Name as both the element name and the resource key for the header, tests
        /// Context.Device for IncludeIf, and applies no LicensedIf check.
        /// </summary>
        private void CreatContextMenuSubItems(MenuItemDefinition menuItem, MenuItem item)
        {
            if (menuItem is MenuDefinition)
            {
                foreach (var child in menuItem.Children.OfType<MenuItemDefinition>())
                {
                    if (string.IsNullOrEmpty(child.IncludeIf) || Context.Device.IsFeatureSetMatch(child.IncludeIf))
                    {
                        MenuItem childItem = new MenuItem();
                        childItem.Name = child.Name;
                        childItem.Header = Context.ResourceProvider.GetString(child.Name);
                        childItem.Tag = child;
                        childItem.Click += menuItem_Click;
                        item.Items.Add(childItem);
                        CreatContextMenuSubItems(child, childItem);
                    }
                }
            }
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// Container and EventAggregator are only held here; Dispose sets both to null.
        /// </summary>
        public IUnityContainer Container { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Empty; language changes arrive through the resource provider's LanguageChanged event
        /// subscribed in Initialize.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }

        #endregion

        #region Explicit Interface Methods

        /// <summary>
        /// Dispose of class.  Required for  IDisposabable electric fence.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dispose of class.  Required for  IDisposabable electric fence.
        /// </summary>
        /// <param name="isDisposing">
        /// Indicates if this object is disposing (true) or being finalized (false).
        /// </param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Only the disposing path releases anything; WidgetDefinition and DeviceWidget are set
            // to null after disposal, so a second Dispose call skips them.
            if (isDisposing)
            {
                if (Context != null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }

                this.DataContextChanged -= WidgetMenuControl_DataContextChanged;

                if (WidgetDefinition != null)
                {
                    WidgetDefinition.Dispose();
                    WidgetDefinition = null;
                }

                if (DeviceWidget != null)
                {
                    DeviceWidget.Dispose();
                    DeviceWidget = null;
                }

                Container = null;
                EventAggregator = null;

                // This is the FrameworkElement ContextMenu property, distinct from the
                // _ContextMenu field that LoadMenus assigns.
                this.ContextMenu = null;
            }
        }

        #endregion
    }
}
