/*
 * Builds its tabs in the Loaded handler from the launch-tab definition and the device context, so
 * both must be set before the window loads; the Closed handler walks the same tabs to release what
 * was built.
 */
namespace ProLink.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Practices.Composite.Events;
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using ProLink.UI;
    using Unity;

    /// <summary>
    /// The window a launch-tab menu entry opens: one tab for each widget its definition names (its child
    /// elements, or the widget of its own name), each built through DeviceControlFactory when the window
    /// loads; closing the window takes the widgets off the context and disposes them.
    /// </summary>
    public class ProLinkDeviceTabWindow : ProLinkWindow
    {
        private readonly TabControl _Tabs = new TabControl();

        public ProLinkDeviceTabWindow()
        {
            Content = _Tabs;
            Loaded += ProLinkDeviceTabWindow_Loaded;
            Closed += ProLinkDeviceTabWindow_Closed;
        }

        public IDeviceContext Context { get; set; }

        public IUnityContainer Container
        {
            get { return _Container; }
            set { _Container = value; }
        }

        public LaunchTabWidgetDefinition LauncherDefinition { get; set; }

        private void ProLinkDeviceTabWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a definition or a context the window stays empty, and nothing tries again
            // later.
            if (LauncherDefinition == null || Context == null)
                return;
            Title = Context.ResourceProvider.GetString(LauncherDefinition.Name);
            // A missing container leaves the event aggregator null, and it is passed to the
            // factory as it is.
            IEventAggregator eventAggregator = _Container != null ? _Container.Resolve<IEventAggregator>() : null;
            string[] widgetNames = LauncherDefinition.Children.OfType<ElementDefinition>().Select(c => c.Name).ToArray();
            if (widgetNames.Length == 0)
                widgetNames = new[] { LauncherDefinition.Name };
            foreach (string widgetName in widgetNames)
            {
                WidgetDefinition definition = Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);
                // Names the device configuration does not know are skipped, so there can be fewer
                // tabs than names.
                if (definition == null)
                    continue;
                _Tabs.Items.Add(new TabItem
                {
                    Header = Context.ResourceProvider.GetString(definition.Label ?? definition.Name),
                    Content = DeviceControlFactory.CreateWidget(_Container, eventAggregator, Context, null, definition, this)
                });
            }
        }

        private void ProLinkDeviceTabWindow_Closed(object sender, EventArgs e)
        {
            foreach (TabItem tab in _Tabs.Items.OfType<TabItem>())
            {
                // Each tab's content is checked separately for both roles, so a widget that is
                // also disposable is first taken off the context and then disposed.
                IWidget widget = tab.Content as IWidget;
                if (widget != null && Context != null)
                    Context.RemoveUIWidget(widget);
                IDisposable disposable = tab.Content as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }
    }
}
