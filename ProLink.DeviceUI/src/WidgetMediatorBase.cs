/*
 * Base mediator between a device widget and its screen flow. It holds the widget's name,
 * definition and widget object, and it offers empty virtual hooks for navigation steps, widget
 * lifecycle, subscription, read/write events and data item changes, which subclasses override as
 * needed. Setting Container resolves the device and the resource provider, so it must happen
 * before either is used. Dispose drops these references without disposing the objects behind them.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class WidgetMediatorBase : IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Set once by the constructor; Name exposes it read-only.
        /// </summary>
        protected string _Name;
        protected WidgetDefinition _WidgetDefinition;
        protected IDeviceWidget _DeviceWidget;
        private IUnityContainer _Container;
        public string Name {
            get { return _Name; }
        }
        /// <summary>
        /// Setting the container also resolves Device under the name "Device" and the default
        /// IResourceProvider, so both are ready only after this assignment. If a resolve fails, the
        /// exception leaves the setter and _Container stays set.
        /// </summary>
        public IUnityContainer Container
        {
            get { return _Container; }
            set
            {
                _Container = value;
                Device = Container.Resolve<ClientNDDADevice>("Device");
                StringProvider = Container.Resolve<IResourceProvider>();
            }
        }

        public IResourceProvider StringProvider { get; set; }

        public ClientNDDADevice Device { get; set; }

        /// <summary>
        /// Stores the given parts; Device and StringProvider stay null until Container is set.
        /// </summary>
        public WidgetMediatorBase(string name, IDeviceWidget dataConfiguration,WidgetDefinition widgetDefinition)
        {
            _Name = name;
            _WidgetDefinition = widgetDefinition;
            _DeviceWidget = dataConfiguration;
        }

        /// <summary>
        /// These empty hooks let subclasses override only the steps, events and data item changes
        /// they handle.
        /// </summary>
        public virtual void OnWidgetLoaded()
        {

        }
        public virtual void Initialize()
        {
        }

        public virtual void OnNext()
        {
        }

        public virtual void OnSkip()
        {
        }

        public virtual void OnBack()
        {
        }

        public virtual void OnFinish()
        {
        }

        public virtual void OnCancel()
        {
        }

        public virtual void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {

        }

        public virtual void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
        }

        public virtual void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
        }

        public virtual void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
        }

        public virtual void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
        }

        public virtual void DataItemVisible(object sender, DataItemEventArgs eventArgs)
        {
            

        }

        public virtual void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
        }
        public virtual void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
        }
        public virtual void DataItemRemoved(object sender, DataItemEventArgs eventArgs)
        {
            
        }
        public virtual void DataItemHidden(object sender, DataItemEventArgs eventArgs)
        {
            
        }
        public virtual void DataItemEnabled(object sender, DataItemEventArgs eventArgs)
        {
            
        }
        public virtual void DataItemDisabled(object sender, DataItemEventArgs eventArgs)
        {
       
        }
        public virtual void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            
        }
        public virtual void InitializeSubscription()
        {
            
        }

        public virtual void BeforeCloseWidget()
        {

        }
        public virtual void OnWidgetActivate()
        {
            
        }
        public virtual void OnWidgetDeactivate()
        {

        }
        /// <summary>
        /// Shows or hides the widget's item (or control) of this name, as the screen mediators do for the
        /// items a device's options leave out.
        /// </summary>
        protected void ShoworHideitem(string itemName, bool visible)
        {
            // After Dispose _DeviceWidget is null, so a call at that point throws
            // NullReferenceException.
            _DeviceWidget.ShoworHideVisibilityItem(itemName, visible);
        }
        /// <summary>
        /// Dispose method for clearing all resources
        /// </summary>
        public void Dispose()
        {
            // Only the references are dropped; nothing held here is itself disposed.
            Dispose(true);
        }

        /// <summary>
        /// Subclasses that override this should call the base to clear the shared references.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                _WidgetDefinition = null;
                _DeviceWidget = null;
                StringProvider = null;
                Device = null;
                _Container = null;
            }
        }
    }
}
