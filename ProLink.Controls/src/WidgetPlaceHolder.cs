/*
 * Provides two widget hosts that both resolve a widget definition by name from the device
 * configuration and build the widget through DeviceControlFactory. The factory receives the
 * Container, EventAggregator and Context properties, so these must be assigned before any Launch
 * call. WidgetPlaceHolderControl accumulates launched widgets as items, while
 * WidgetSizePlaceHolderContentControl holds a single widget as its content. Each Dispose clears
 * the hosted widgets and drops the three service references, after which Launch can no longer
 * resolve definitions.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;

using Unity;
using Microsoft.Practices.Composite.Events;

namespace ProLink.Controls
{
    /// <summary>
    /// Hosts any number of widgets side by side, and each successful Launch appends one more item.
    /// </summary>
    public class WidgetPlaceHolderControl : ItemsControl, IWidgetLauncher, IDisposable
    {
        public IDeviceContext Context { get; set; }
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }

        public WidgetPlaceHolderControl()
        {
        }

        #region IWidgetLauncher Members

        /// <summary>
        /// A name with no definition in the device configuration is ignored without error.
        /// Launching the same name twice adds a second, separate widget.
        /// </summary>
        public void Launch(string widgetName)
        {
            WidgetDefinition definition = this.Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);

            if (definition == null)
                return;

            UIElement item = DeviceControlFactory.CreateWidget(this.Container, this.EventAggregator, this.Context, null, definition);

            this.Items.Add(item);
        }

        public void Launch(string widgetName, WidgetDefinition widgetDefinition)
        {

        }

        public void Remove(string widgetName)
        {
        }

        public void RemoveAll()
        {
            this.Items.Clear();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Walks the underlying source collection and disposes each item that implements IWidget.
        /// Items of other types are only removed by the Clear that follows.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Items != null)
                {
                    System.Collections.IEnumerator enumerator = this.Items.SourceCollection.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        ProLink.UI.IWidget wg = enumerator.Current as ProLink.UI.IWidget;
                        if (wg != null)
                        {
                            wg.Dispose();
                            wg = null;
                        }
                    }

                    this.Items.Clear();
                }

                // Nulling these makes a later Launch fail at the Context lookup rather than create
                // widgets against released services.
                this.Context = null;
                this.Container = null;
                this.EventAggregator = null;
            }
        }

        #endregion

    }

    /// <summary>
    /// Shows at most one widget at a time, because each Launch replaces the content.
    /// </summary>
    public class WidgetSizePlaceHolderContentControl : ContentControl, IWidgetLauncher, IDisposable
    {
        public IDeviceContext Context { get; set; }
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }

        public WidgetSizePlaceHolderContentControl()
        {
            SizeChanged += new SizeChangedEventHandler(WidgetSizePlaceHolderContentControl_SizeChanged);
        }

        void WidgetSizePlaceHolderContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #region IWidgetLauncher Members
        public void Launch(string widgetName)
        {            
            WidgetDefinition definition = this.Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);

            UIElement item = DeviceControlFactory.CreateWidget(this.Container, this.EventAggregator, this.Context, null, definition);
            
            // Assigning Content replaces any widget launched earlier, and this control keeps no
            // other reference to it.
            this.Content = (UIElement)item;
        }

        public void Launch(string widgetName, WidgetDefinition widgetDefinition)
        {

        }

        public void Remove(string widgetName)
        {
        }

        public void RemoveAll()
        {
            this.Content = null;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Removal works with a fresh delegate instance because delegates compare equal by
                // target and method.
                this.SizeChanged -= new SizeChangedEventHandler(WidgetSizePlaceHolderContentControl_SizeChanged);

                this.Content = null;

                this.Context = null;
                this.Container = null;
                this.EventAggregator = null;
            }
        }

        #endregion

    }
}
