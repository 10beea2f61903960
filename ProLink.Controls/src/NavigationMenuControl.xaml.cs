/*
 * Shows a device navigation entry and, on a left click, builds a context menu from the navigation
 * section of the device configuration. Menu definitions in the group that matches widgetLabel
 * become top-level items, and their MenuItemDefinition children become sub-items. Children that
 * are MenuDefinitions are expanded recursively. Every level is filtered by the device's feature
 * set and, when a license service is present, by licence checks. All generated items share one
 * click handler, which publishes either an AlertViewEvent or a LaunchUseCaseEvent through the
 * event aggregator. The menu is rebuilt on each click.
 */
using ProLink.Core;
using ProLink.Infrastructure.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ProLink.Core.UI;
using Unity;
using Microsoft.Practices.Composite.Events;

namespace ProLink.Controls
{
    public partial class NavigationMenuControl : System.Windows.Controls.UserControl
    {
        #region Private Members

        /// <summary>
        /// Device whose configuration, feature set and resource provider feed the menu. It is also
        /// stored as the context menu's Tag and sent with each launched use case.
        /// </summary>
        private Core.Client.ClientNDDADevice _device;
        /// <summary>
        /// Group name compared with each MenuGroupDefinition's ToString(). It is set through
        /// WidgetLabel and is separate from the Label dependency property.
        /// </summary>
        private string widgetLabel;
        private IResourceProvider _ResourceProvider;
        private IEventAggregator _eventAggregator;
        private IUnityContainer _unityContainer;
        /// <summary>
        /// When this is null, licence checks are skipped and every item that matches the feature
        /// set is shown.
        /// </summary>
        private ILicenseService _licenseService;
        private ContextMenu cmnu;
        /// <summary>
        /// Top-level item currently being built. LoadContextMenu assigns it, and
        /// AddContextMenuItems attaches sub-items to it.
        /// </summary>
        private MenuItem contextMenuItem;
        #endregion

        public Core.Client.ClientNDDADevice Device
        {
            get { return _device; }
            set { _device = value; }
        }

        public string WidgetLabel
        {
            get { return widgetLabel; }
            set { widgetLabel = value; }
        }

        /// <summary>
        /// Without an aggregator, menu clicks do nothing.
        /// </summary>
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set { _eventAggregator = value; }
        }

        public IUnityContainer UnityContainer
        {
            get { return _unityContainer; }
            set { _unityContainer = value; }
        }

        #region Constructor
        public NavigationMenuControl(Core.Client.ClientNDDADevice device)
        {
            InitializeComponent();
            // Reads device.Context before the device is stored, so a null device throws here.
            _ResourceProvider = device.Context.ResourceProvider;
            _licenseService = _unityContainer != null ? _unityContainer.Resolve<ILicenseService>() : null;

         

            //Set Image to Menu
            string resourceFile = "Images\\Calibration16.png";
            System.Windows.Media.ImageSourceConverter c = new
                System.Windows.Media.ImageSourceConverter();
            ImageSource ImageSource = (System.Windows.Media.ImageSource)c.ConvertFrom(resourceFile);
            // MenuImage and ScreenName are XAML elements, available only after InitializeComponent
            // has run.
            MenuImage.Source = ImageSource;

            // The caption comes from a fixed resource key and does not depend on Label or
            // widgetLabel.
            ScreenName.Text = _ResourceProvider.GetString("ProcessVariables");
            _device = device;


        }
        #endregion

        /// <summary>
        /// Wrapper over LabelProperty. WPF bindings set the value through the dependency property
        /// and do not call this setter.
        /// </summary>
        public string Label
        {
            get { return (String)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Identified property which will be used in the control.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(String), typeof(NavigationMenuControl), new UIPropertyMetadata(null));

     

        #region Path_MouseLeftButtonDown

        /// <summary>
        /// Mouse left button down
        /// </summary>
        /// <param name="sender">Event sender - menu panel</param>
        /// <param name="e">Left button down parameters</param>
        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            GetControlPosition(menuControl);
            // A new ContextMenu is made on each click, so its items follow the current feature set
            // and licences.
            cmnu = new ContextMenu();
            List<MenuItem> contextMenuCollection = new List<MenuItem>();
            contextMenuCollection = LoadContextMenu(widgetLabel);

            foreach (MenuItem item in contextMenuCollection)
            {
                cmnu.Items.Add(item);
            }

            cmnu.Tag = _device;
            cmnu.PlacementTarget = border;
            // Opens below the border element. Setting IsOpen shows the menu without a right click.
            cmnu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

            cmnu.IsOpen = true;
        }
        #endregion

        #region ControlPosition
        /// <summary>
        /// Event to caluculate the control position
        /// </summary>
        /// <param name="control">Stack panel</param>
        /// <returns>Control position point</returns>
        private Point GetControlPosition(StackPanel control)
        {

            // PointToScreen returns physical pixels, and TransformFromDevice converts them to
            // device-independent units: at 150% scaling, screen point (300, 150) becomes (200,
            // 100). Both calls need the control to be connected to a presentation source.
            Point point = control.PointToScreen(new Point(0, 0));
            return PresentationSource.FromVisual(control).CompositionTarget.TransformFromDevice.Transform(point);

        }
        #endregion

        #region LoadContextMenu
        /// <summary>
        /// Event to load the context menu for the widget
        /// </summary>
        /// <param name="widget">Widget</param>
        /// <returns>Menu collection</returns>
        private List<MenuItem> LoadContextMenu(string widget)
        {
            List<MenuItem> menuItemCollection = new List<MenuItem>();
            // Falls back to the device's provider when none was set.
            if (_ResourceProvider == null)
                _ResourceProvider = _device.Context.ResourceProvider;

            //Iterates thro the widget menu group definitions
            ProLink.Core.Configuration.Configuration _navigationMenu = _device.DeviceConfiguration as ProLink.Core.Configuration.Configuration;
            // If DeviceConfiguration is not a ProLink.Core.Configuration.Configuration, the
            // as-cast above gives null and this call throws NullReferenceException.
            var _menuGroupDefinitions = _navigationMenu.GetSection("navigationSection").Children.OfType<MenuGroupDefinition>();
            foreach (var _menulDefinition in _menuGroupDefinitions)
            {
                // Only groups whose ToString() equals the widget label exactly add items. With no
                // match the list comes back empty and the menu opens with no items.
                if (_menulDefinition.ToString() == widget)
                {
                    //Check whether the menu item have to be displayed
                    var _menuDefinitionChild = _menulDefinition.Children.OfType<MenuDefinition>();
                    foreach (var _menuDefinition in _menuDefinitionChild)
                    {
                        // An empty IncludeIf always shows the item; otherwise the device's feature
                        // set decides. The licence test below follows the same pattern with
                        // LicensedIf.
                        if ((string.IsNullOrEmpty(_menuDefinition.IncludeIf) || _device.IsFeatureSetMatch(_menuDefinition.IncludeIf)))
                        {
                            //Check Whether the menu is licensed
                            if (_licenseService == null || string.IsNullOrEmpty(_menuDefinition.LicensedIf) || _licenseService.IsValid(_menuDefinition.LicensedIf))
                            {
                                //Menu items added
                                contextMenuItem = new MenuItem();
                                // The header is the localized string for the definition's
                                // ToString(), while Tag keeps the definition itself for the click
                                // handler.
                                contextMenuItem.Header = _ResourceProvider.GetString(_menuDefinition.ToString());
                                contextMenuItem.Tag = _menuDefinition;
                                contextMenuItem.Click += new RoutedEventHandler(contextMenuItem_Click);
                              
                                // Must follow the assignment of contextMenuItem above, because the
                                // sub-items are attached to that field.
                                AddContextMenuItems(_menuDefinition);
                                //Added to association menu
                                menuItemCollection.Add(contextMenuItem);
                            }
                        }
                    }
                }
            }
            return menuItemCollection;
        }
        #endregion

        #region contextMenuItem_Click
        /// <summary>
        /// Event to action the selected menu item
        /// </summary>
        /// <param name="sender">Menu item</param>
        /// <param name="e">Event</param>
        void contextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // sender is the clicked MenuItem. Its Tag holds the MenuDefinition or
            // MenuItemDefinition stored when the item was built.
            MenuItem item = sender as MenuItem;

            if (_eventAggregator != null)
            {
                if (item.Tag != null)
                {

                    string associationName = string.Empty;
                    string actionType = string.Empty;
                    #region Bring or Close Alert View
                    // The check uses the definition's ToString(), so a definition whose text is
                    // Overview or DetailedView opens the alert view as a popup or docked instead
                    // of launching a use case.
                    if (item.Tag.ToString()  == "Overview")
                    {
                        AlertViewEvent alertViewEvent = _eventAggregator.GetEvent<AlertViewEvent>();
                        if (alertViewEvent != null)
                        {
                            alertViewEvent.Publish(AlertViewType.Popup);
                            // Returns after publishing. If the event cannot be obtained, nothing
                            // happens, because the else branch is not entered.
                            return;
                        }
                    }
                    else if (item.Tag.ToString() == "DetailedView")
                    {
                        AlertViewEvent alertViewEvent = _eventAggregator.GetEvent<AlertViewEvent>();
                        if (alertViewEvent != null)
                        {
                            alertViewEvent.Publish(AlertViewType.Docked);
                            return;
                        }
                    }
                    #endregion
                    else
                    {
                        #region Load Association
                        //to load the association view
                        if (item.Tag is MenuItemDefinition)
                        {
                            MenuItemDefinition _menuItemDefinition = item.Tag as MenuItemDefinition;
                            if (!string.IsNullOrEmpty(_menuItemDefinition.Action))
                            {
                                associationName = _menuItemDefinition.Action;
                                actionType = _menuItemDefinition.ActionType;
                            }
                        }
                        else if (item.Tag is MenuDefinition)
                        {
                            MenuDefinition _menuDefinition = item.Tag as MenuDefinition;
                            if (!string.IsNullOrEmpty(_menuDefinition.Action))
                            {
                                associationName = _menuDefinition.Action;
                            }
                        }
                        #endregion

                        LaunchUseCaseEvent launchUseCaseEvent = _eventAggregator.GetEvent<LaunchUseCaseEvent>();
                        // A definition with an empty Action publishes nothing when clicked.
                        if (launchUseCaseEvent != null && !string.IsNullOrEmpty(associationName))
                        {
                            // Subscribers receive the action name, this control's device and the
                            // action type, which may be empty.
                            launchUseCaseEvent.Publish(new UseCaseInfo(associationName, _device, actionType));
                        }
                    }
                }
            }
        }
        #endregion

        #region AddContextMenuItems
        /// <summary>
        /// Function to add the context menu and its associated menu items
        /// </summary>
        /// <param name="menuGroup">Menu definition</param>
        private void AddContextMenuItems(MenuDefinition menuGroup)
        {
            if (menuGroup != null)
            {
                // Only direct MenuItemDefinition children are taken; children of other types are
                // ignored.
                IEnumerable<MenuItemDefinition> childCollection = menuGroup.Children.OfType<MenuItemDefinition>();

                foreach (MenuItemDefinition _menuItemDefinition in childCollection)
                {
                    if ((string.IsNullOrEmpty(_menuItemDefinition.IncludeIf) || _device.IsFeatureSetMatch(_menuItemDefinition.IncludeIf)))
                    {

                        if (_licenseService == null || string.IsNullOrEmpty(_menuItemDefinition.LicensedIf) || _licenseService.IsValid(_menuItemDefinition.LicensedIf))
                        {
                            MenuItem _childMenuItem = new MenuItem();
                            // Name is also the resource key for the header text. WPF throws if a
                            // MenuItem's Name is not a valid identifier.
                            _childMenuItem.Name = _menuItemDefinition.Name;
                            _childMenuItem.Header = _ResourceProvider.GetString(_menuItemDefinition.Name);
                            _childMenuItem.Tag = _menuItemDefinition;
                            _childMenuItem.Click += new RoutedEventHandler(contextMenuItem_Click);
                            // Added under the shared contextMenuItem field, which is the top-level
                            // item LoadContextMenu is currently building.
                            contextMenuItem.Items.Add(_childMenuItem);

                            //Create the sub menu
                            CreatContextMenuSubItems(_menuItemDefinition, _childMenuItem);
                        }
                    }
                }
            }
        }
        #endregion

        #region CreateContextMenuSubItems
        /// <summary>
        /// Function to create the menu items
        /// </summary>
        /// <param name="menuItem">Menu item</param>
        /// <param name="item">Parent menu item</param>
        private void CreatContextMenuSubItems(MenuItemDefinition menuItem, MenuItem item)
        {
            // If it is a menu, its child items are added recursively
            if (menuItem is MenuDefinition)
            {
                // The same IncludeIf and LicensedIf filters apply at every depth, and recursion
                // stops at definitions that are not MenuDefinitions. A parent that is filtered out
                // drops its whole subtree.
                IEnumerable<MenuItemDefinition> childCollection = (menuItem as MenuDefinition).Children.OfType<MenuItemDefinition>();

                foreach (MenuItemDefinition _menuItemDef in childCollection)
                {
                    if ((string.IsNullOrEmpty(_menuItemDef.IncludeIf) || _device.IsFeatureSetMatch(_menuItemDef.IncludeIf)))
                    {
                        if (_licenseService == null || string.IsNullOrEmpty(_menuItemDef.LicensedIf) || _licenseService.IsValid(_menuItemDef.LicensedIf))
                        {
                            MenuItem _childMenuItem = new MenuItem();
                            _childMenuItem.Name = _menuItemDef.Name;
                            _childMenuItem.Header = _ResourceProvider.GetString(_menuItemDef.Name);
                            _childMenuItem.Tag = _menuItemDef;
                            _childMenuItem.Click += new RoutedEventHandler(contextMenuItem_Click);
                            item.Items.Add(_childMenuItem);

                            // Depth is limited only by how deeply the configuration nests menus.
                            CreatContextMenuSubItems(_menuItemDef, _childMenuItem);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Loads only the XAML and the icon, leaving the device and resource provider unset. Device
        /// must therefore be assigned before the first click builds a menu.
        /// </summary>
        public NavigationMenuControl()
        {
            InitializeComponent();
            //Set Image to Menu
            string resourceFile = "Images\\Calibration16.png";
            System.Windows.Media.ImageSourceConverter c = new
                System.Windows.Media.ImageSourceConverter();
            ImageSource ImageSource = (System.Windows.Media.ImageSource)c.ConvertFrom(resourceFile);
            MenuImage.Source = ImageSource;
        }

    }
}
