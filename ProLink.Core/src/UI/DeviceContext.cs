/*
 * Holds what a device's UI works with: the device, resource, license and connection services, a
 * use-case controller, and two widget collections. Device widgets are keyed by name, and adding
 * one under a name already in use replaces the old one. UI widgets are removed by reference.
 * RemoveWidget drops a widget from the name collection and then from the device, and logs any
 * error instead of throwing. Dispose disposes both collections and sets them to null, so the
 * widget methods rely on the context not having been disposed.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.UI;
using NLog;

namespace ProLink.Core.UI
{
    public class DeviceContext : IDeviceContext, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region IDeviceContext Members

        public DeviceContext()
        {
            WidgetCollection = new DeviceWidgetCollection();
            Widgets = new UIWidgetCollection();
        }

        public UIWidgetCollection Widgets { get; protected set; }

        public ClientNDDADevice Device { get; set; }

        public IResourceProvider ResourceProvider { get; set; }

        public ILicenseService LicenseService { get; set; }

        public IConnectionService ConnectionService { get; set; }

        public IDeviceUI UseCaseController { get; set; }

        public DeviceWidgetCollection WidgetCollection { get; private set; }

        public void RemoveUIWidget(IWidget widget)
        {
            // A null widget, or one not in the collection, is ignored without notice.
            if (widget != null)
            {
                if (Widgets.Contains(widget))
                {
                    Widgets.Remove(widget);
                }
            }
        }

        public IDeviceWidget GetWidget(string name)
        {
            // Returns null for an unknown name instead of throwing.
            if (WidgetCollection.Contains(name))
            {
                return WidgetCollection[name];
            }

            return null;
        }

        public void AddWidget(IDeviceWidget widget)
        {
            if (widget != null)
            {
                // The old entry is removed first, so the newest widget under a name wins.
                if (WidgetCollection.Contains(widget.Name))
                {
                    WidgetCollection.Remove(widget.Name);
                }
                WidgetCollection.Add(widget);
            }
        }

        public void RemoveWidget(IDeviceWidget widget)
        {
            try
            {
                if (widget != null && WidgetCollection.Contains(widget.Name))
                {
                    WidgetCollection.Remove(widget.Name);
                    // If Device is null, the exception is caught and logged, but the widget has
                    // already left WidgetCollection.
                    Device.RemoveWidget(widget);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);

            }
        }

        /// <summary>
        /// Disposing routing in case of IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing routing in case of IDisposable interface.
        /// </summary>
        /// <param name="disposable"></param>
        protected virtual void Dispose(bool disposable)
        {
            // Null checks plus nulling the fields make a repeated Dispose call do nothing.
            if (disposable)
            {
                //clearup managed code here
                if (WidgetCollection != null)
                {
                    WidgetCollection.Dispose();
                    WidgetCollection = null;
                }
                if (Widgets != null)
                {
                    Widgets.Dispose();
                    Widgets = null;
                }
                
            }


        }
        #endregion
    }
}
