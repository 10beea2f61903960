/*
 * Binds a widget's device data items to its screen controls and coordinates reading, writing and
 * live updates of those items with the device. The constructor takes the device context and
 * creates a private subscription. After Definition is set, Initialize builds operations and
 * mediators from the widget definition and subscribes the listed items. Bound items are created
 * through GetOrCreateBindableDataItem and kept in one name-keyed collection, which the read,
 * write, hot-flag, visibility and comparison helpers all share. Items marked hot are skipped by
 * subscription updates until a good write result, an undo, a cancel or hiding clears the flag.
 * Subscribe starts publishing, and UnSubscribe, Close and Dispose tear the widget down in
 * increasing depth, with Dispose leaving several fields null.
 */
using NLog;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.UI;
using System;
using System.Linq;
using System.Collections.Generic;


namespace ProLink.Core.UI
{
    /// <summary>
    /// Represents a device widget. 
    /// </summary>
    public class DeviceWidget : IDeviceWidget, IDisposable
    {
        /// <summary>
        /// True when any bound item has an unsaved user edit. This is the same test as IsHot.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                // The loop stops at the first hot item it finds. OfType skips entries that are not
                // DataItem, and an empty collection gives false.
                foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
                {
                    if (bindableItem.IsHot)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #region "Fields"
        /// <summary>
        /// Created once in the constructor and set to null only by Dispose. Every subscription
        /// method that checks it for null becomes a no-op after that.
        /// </summary>
        protected IDeviceDataSubscription _Subscription;
        /// <summary>
        /// Backing field for Context. The setter also copies Device and ResourceProvider from the
        /// value, so those two properties follow each new context.
        /// </summary>
        private IDeviceContext _Context;
        /// <summary>
        /// Overwritten by each lookup in GetOrCreateOperation. It holds the operation most recently
        /// asked for, or null when the last name could not be found or created.
        /// </summary>
        private IOperation operation;
        /// <summary>
        /// NLog logger named after this class. Most handlers in this class log their exceptions
        /// through it instead of rethrowing.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Free-form key/value store behind SetObject and GetObject. Dispose disposes any value
        /// that implements IDisposable and then empties the dictionary.
        /// </summary>
        private readonly Dictionary<string, object> _ObjectCollections = new Dictionary<string, object>();
        /// <summary>
        /// Maps a control definition name to every control registered under that name, in the order
        /// AddControl received them.
        /// </summary>
        private readonly Dictionary<string, List<IProLinkControl>> _ControlDictionary = new Dictionary<string, List<IProLinkControl>>();
        /// <summary>
        /// Mediators that receive item, read, write and subscription events.
        /// RegisterMediator(WidgetMediatorDefinition) fills this list, and Dispose clears it and
        /// sets it to null.
        /// </summary>
        public List<IWidgetMediator> _WidgetMediators = new List<IWidgetMediator>();
        /// <summary>
        /// The bound items, keyed by name. AddDataItem fills it, the read, write and hot-flag
        /// helpers all walk it, and Dispose disposes its items and sets the field to null.
        /// </summary>
        private Client.DataItemCollection bindableItemCollection = new Client.DataItemCollection();
        /// <summary>
        /// Reverse map from a related item name to the bound items whose values depend on it.
        /// Subscribe builds it, and UpdateItemValueInternal uses it to push each incoming value to
        /// the dependent items.
        /// </summary>
        public Dictionary<string, List<DataItem>> RelatedItemToBindableItemMap = new Dictionary<string, List<DataItem>>();
        /// <summary>
        /// Screen-source items whose text is rebuilt from other values after each subscription
        /// batch. AddDataItem adds each such item at most once.
        /// </summary>
        public List<DataItem> RelatedScreenItemMap = new List<DataItem>();
        /// <summary>
        /// Feature names collected by AddFeature and AddFeatureByExpression. AddFeature keeps the
        /// names unique.
        /// </summary>
        protected List<string> _FeatureList = new List<string>();
        /// <summary>
        /// Becomes true when the first feature name is added. ResetFeatureList clears the names but
        /// does not set this back to false.
        /// </summary>
        protected bool _isBelongToFeature;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes an instance of the device widget.
        /// </summary>
        /// <param name="context"></param>
        public DeviceWidget(IDeviceContext context)
        {
            // Going through the property runs its setter, so Device and ResourceProvider are
            // filled before the subscription below is created. The context and its Device must
            // therefore be non-null.
            Context = context;
            // Both collections must exist before Initialize, because the registration methods add
            // to them without a null check.
            this.OperationCollection = new OperationCollection();
            this.MediatorCollection = new MediatorCollection();
            // Each widget gets its own subscription, named by a new GUID, so widgets never share
            // subscribed items.
            _Subscription = Context.Device.CreateSubscription(Guid.NewGuid().ToString());
        }
        /// <summary>
        /// Adds a new control to the WidgetConfiguration.
        /// </summary>
        /// <param name="control"></param>
        public void AddControl(IProLinkControl control)
        {
            // Several controls may share a name. GetControl returns the first one added, and
            // RemoveControl drops every control with that name.
            if (!_ControlDictionary.ContainsKey(control.Definition.Name))
            {
                // The first control seen with a given name creates that name's list.
                _ControlDictionary[control.Definition.Name] = new List<IProLinkControl>();
            }
            // Nothing prevents the same control instance from being added twice. It would then
            // appear twice in the list.
            _ControlDictionary[control.Definition.Name].Add(control);
        }

        /// <summary>
        /// Removes a widget control from the WidgetConfiguration.
        /// </summary>
        /// <param name="control">Widget control to remove.</param>
        public void RemoveControl(IProLinkControl control)
        {
            // A null control or an unregistered name does nothing. The removed controls are only
            // taken out of the dictionary and are not disposed here.
            if (control != null && _ControlDictionary.ContainsKey(control.Definition.Name))
            {
                _ControlDictionary.Remove(control.Definition.Name);
            }
        }


        /// <summary>
        /// Identifies the widget control based on the given name.
        /// </summary>
        /// <param name="name">Name of the widget control to find.</param>
        /// <returns></returns>
        public IProLinkControl GetControl(string name)
        {
            // GetControlList hands out the stored list, so a caller can empty it. The count check
            // makes that case return null instead of throwing.
            if (_ControlDictionary.ContainsKey(name) && _ControlDictionary[name].Count > 0)
            {
                return _ControlDictionary[name][0];
            }
            return null;
        }

        /// <summary>
        /// Gets a list of widget controls based on the given widget control name.
        /// </summary>
        /// <param name="name">Name of the widget control to find in widget controls collection.</param>
        /// <returns></returns>
        public List<IProLinkControl> GetControlList(string name)
        {
            if (_ControlDictionary.ContainsKey(name))
            {
                // Returns the stored list itself, not a copy. Changes a caller makes to it change
                // what GetControl and Dispose see.
                return _ControlDictionary[name];
            }
            // An unknown name gives a new empty list that is not stored. Adding to it does not
            // register controls.
            return Enumerable.Empty<IProLinkControl>().ToList();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Name-keyed store of registered operations, read through Contains and the indexer.
        /// Dispose disposes it and sets it to null.
        /// </summary>
        private OperationCollection OperationCollection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the current device subscription.
        /// </summary>
        public IDeviceDataSubscription WidgetSubscription
        {
            get
            {
                // Becomes null after Dispose.
                return _Subscription;
            }
        }

        /// <summary>
        /// Gets or sets the IWidget object.
        /// </summary>
        public IWidget Widget
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the IDeviceContext object.
        /// </summary>
        public IDeviceContext Context
        {
            get
            {
                return _Context;
            }
            set
            {
                _Context = value;
                // Context must not be null. Device and ResourceProvider are copied from it on
                // every assignment.
                Device = _Context.Device;
                ResourceProvider = _Context.ResourceProvider;
            }
        }

        /// <summary>
        /// Gets the name of the widget.
        /// </summary>
        public string Name
        {
            get
            {
                // Null while no Definition has been set, and again after Dispose.
                return Definition?.Name;
            }
        }

        /// <summary>
        /// Determines whether to process menu or not.
        /// </summary>
        /// <param name="menuDefinition">Definition of the menu.</param>
        public void ProcessMenu(MenuItemDefinition menuDefinition)
        {
            // Without a use-case controller on the context, the menu request is dropped without
            // logging.
            if (_Context.UseCaseController != null)
            {
                _Context.UseCaseController.LaunchUseCase(menuDefinition);
            }
        }

        /// <summary>
        /// Gets and sets the Client NDDA Device object.
        /// </summary>
        public ClientNDDADevice Device { get; set; }

        /// <summary>
        /// Gets and sets the resources.
        /// </summary>
        public IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// Gets and sets the Widget Definition property.
        /// </summary>
        public WidgetDefinition Definition { get; set; }

        #endregion

        #region Initialize
        /// <summary>
        /// Initializes operations, mediators, subscription and feature subscription.
        /// </summary>
        public virtual void Initialize()
        {
            // Definition must be set before this call. An exception in any step is logged and
            // skips the steps after it.
            try
            {
                // When Definition is null, each of the four steps logs its own error and returns.
                // Nothing is registered, and four log entries are written.
                InitializeOperations();
                InitializeMediators();
                InitializeSubscriptions();
                InitializeFeatureSubscriptions();
            }
            catch (Exception ex)
            {
                log.Error("Initialize Exception occured", ex);
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Registers the operation.
        /// </summary>
        /// <param name="operation"></param>
        public void RegisterOperation(IOperation operation)
        {
            // Adds an operation that is already built. Unlike the definition overload, no
            // IncludeIf filter is applied.
            OperationCollection.Add(operation);
        }

        /// <summary>
        /// Registers the operation.
        /// </summary>
        /// <param name="operationDefinition"></param>
        public void RegisterOperation(OperationDefinition operationDefinition)
        {
            // Definitions whose IncludeIf expression does not match the device feature set are
            // skipped without logging.
            if (!string.IsNullOrEmpty(operationDefinition.IncludeIf) && !Device.IsFeatureSetMatch(operationDefinition.IncludeIf))
            {
                return;
            }
            try
            {
                // The definition's Type string names the concrete operation class to be loaded.
                Type operationType = TypeLoader.LoadType(operationDefinition.Type);
                // A new container is built for each operation, so no component is shared between
                // two registrations.
                InversionOfControl.CompactContainer container = new InversionOfControl.CompactContainer();
                if (this != null)
                    container.AddComponentInstance("deviceDataConfiguration", typeof(IDeviceWidget), this);
                // The operation is registered as IOperation with its loaded type, so Resolve
                // constructs that type using the instances registered around it.
                container.AddComponent("Operation", typeof(IOperation), operationType);
                container.AddComponentInstance("operationDefinition", typeof(OperationDefinition), operationDefinition);
                // The container supplies the widget as IDeviceWidget and the definition to the
                // operation's constructor. Any failure while loading or building it is logged, and
                // the operation is not registered.
                IOperation operation = container.Resolve<IOperation>();
                // Name and definition are set again after construction. The collection key
                // therefore always comes from the definition's Name, whatever the constructor did.
                operation.Name = operationDefinition.Name;
                operation.OperationDefinition = operationDefinition;
                // Goes to the IOperation overload, which adds the operation without a further
                // IncludeIf check.
                RegisterOperation(operation);
            }
            catch (Exception error)
            {
                log.Error("Error while registering the oprtaiton " + operationDefinition.Name, error);
            }
        }

        /// <summary>
        /// Gets the operation.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IOperation GetOperation(string name)
        {
            // An unknown name gives null. A caller that needs the operation built on demand uses
            // GetOrCreateOperation instead.
            if (OperationCollection.Contains(name))
                return OperationCollection[name];
            return null;

        }

        /// <summary>
        /// Gets or creates a new operation.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IOperation GetOrCreateOperation(string name)
        {
            try
            {
                // The result is kept in the operation field, which Dispose later releases.
                // Exceptions from the lookup are logged and treated as "not found".
                operation = GetOperation(name);
            }
            catch (Exception ex)
            {
                log.Error("GetOrCreateOperation Exception occured", ex);
            }
            if (operation != null)
                return operation;
            // If the operation is not registered yet, it is created from the device's
            // operationSection and looked up again. The method returns null when neither source
            // knows the name.
            var operationSection = Device.DeviceConfiguration.GetSection("operationSection");
            if (operationSection != null)
            {
                // An element of another kind under the same name fails the as cast and is treated
                // as absent.
                OperationDefinition operationDefiniton = operationSection.GetElement(name) as OperationDefinition;
                // RegisterOperation can still skip the definition because of its IncludeIf. The
                // second lookup below then returns null.
                if (operationDefiniton != null)
                    RegisterOperation(operationDefiniton);
            }
            try
            {
                operation = GetOperation(name);
            }
            catch (Exception ex)
            {
                log.Error("error while getting operation " + name, ex);
            }

            return operation;
        }

        /// <summary>
        /// Registers the operations.
        /// </summary>
        /// <param name="operationsDefinition"></param>
        public void RegisterOperations(OperationsDefinition operationsDefinition)
        {
            // The group's IncludeIf gates all of its children. Each child is then also checked
            // against its own IncludeIf inside RegisterOperation.
            if (!string.IsNullOrEmpty(operationsDefinition.IncludeIf) && !Device.IsFeatureSetMatch(operationsDefinition.IncludeIf))
            {
                return;
            }
            // OfType skips children that are not operation definitions.
            foreach (OperationDefinition opDefinition in operationsDefinition.Children.OfType<OperationDefinition>())
            {
                RegisterOperation(opDefinition);
            }
        }

        /// <summary>
        /// Initialize operations.
        /// </summary>
        protected void InitializeOperations()
        {
            // Logged rather than thrown, so Initialize carries on to the next step.
            if (Definition == null)
            {
                log.Error("WidgetConfiguration is null ");
                return;
            }
            if (Definition.ContainsElement("Operations"))
            {
                // An Operations element of another type fails the cast, and no widget-specific
                // operations are registered.
                OperationsDefinition operationsDefinition = Definition.GetElement("Operations") as OperationsDefinition;

                if (operationsDefinition != null)
                {
                    RegisterOperations(operationsDefinition);
                }
            }
            // Standard operations come from the device-wide operationSection, not from the widget
            // definition.
            if (Definition.IncludeStandardOperations)
            {
                // The standard operations are added after the widget's own ones, so a same-named
                // widget operation always wins the Contains check below.
                Section operationSection = Device.DeviceConfiguration.GetSection("operationSection");
                // Apply is the only standard operation. It is added from the device configuration
                // only when the widget's own Operations element did not already register it.
                foreach (string op in new string[] { "Apply" })
                {
                    if (!OperationCollection.Contains(op))
                    {
                        OperationDefinition opDef = operationSection.GetElement(op) as OperationDefinition;
                        if (opDef != null)
                        {
                            RegisterOperation(opDef);
                        }
                    }
                }
            }
        }
        #endregion

        #region Subscription
        public void SubscribeItem(string itemName)
        {
            // Wraps the name in a new Item, so related items of a bound item are still found by
            // GetItem.
            SubscribeItem(new Item(itemName));
        }
        public void SubscribeItem(Item item)
        {
            if (_Subscription == null)
            {
                // After Dispose the subscription is null, so all subscribe calls stop here.
                return;
            }
            //Check if already exists
            if (_Subscription.ContainsItem(item.Name))
            {
                // Returning here also ends the related-item recursion below when two items list
                // each other. The current item is added before its related items are visited.
                return;
            }
            // Names unknown to the device configuration, and fixed-unit items, are never
            // subscribed.
            DataItemDefinition itemDef = Device.GetDataItemDefinition(item.Name);
            if (itemDef == null) return;
            if (itemDef is FixedUnitDataItemDefinition) return;
            // Screen and Application items exist only in the client, so they are never subscribed
            // on the device.
            if (itemDef.Source == "Screen" || itemDef.Source == "Application")
            {
                return;
            }
            // Only items with a device-side source reach this point.
            _Subscription.AddItem(item);

            // Related items are subscribed only for an item that is already in the bound
            // collection. An item not yet added gets its related items later, through Subscribe.
            DataItem bindableItem = GetItem(item.Name);
            if (bindableItem != null)
            {
                // Related items of a bound item are subscribed as well. GetItem finds the item
                // only once it is in the bound collection.
                foreach (Item relatedItem in bindableItem.GetRelatedDataItems())
                {
                    // The recursion applies the same filters to each related item and may go
                    // further through that item's own related items.
                    SubscribeItem(relatedItem);
                }
            }
        }
        public void UnsubscribeItem(string itemName)
        {
            if (_Subscription != null)
            {
                // Unknown names are ignored. Related items that were subscribed along with this
                // item stay subscribed.
                if (_Subscription.ContainsItem(itemName))
                {
                    _Subscription.RemoveItem(itemName);
                }
            }
        }
        protected void InitializeSubscriptions()
        {
            if (Definition == null)
            {
                log.Error("WidgetConfiguration is null ");
                return;
            }
            if (Definition.ContainsElement("Subscription"))
            {
                // Each SubscribeItemDefination child is subscribed by name when its IncludeIf is
                // empty or matches. SubscribeItem then applies its own source and type filters.
                SubscriptionDefiniton subscriptionAction = Definition.GetElement("Subscription") as SubscriptionDefiniton;
                foreach (SubscribeItemDefination subscribeItem in subscriptionAction.Children.OfType<SubscribeItemDefination>())
                {
                    string includeIfValue = subscribeItem.IncludeIf;
                    // An empty or missing IncludeIf means the item is always included.
                    if (string.IsNullOrEmpty(includeIfValue) || Device.IsFeatureSetMatch(includeIfValue))
                    {
                        SubscribeItem(subscribeItem.Name);
                    }
                }
            }
        }



        private void InitializeFeatureSubscriptions()
        {
            if (Definition == null)
            {
                log.Error("WidgetConfiguration is null ");
                return;
            }
            if (Definition.ContainsElement("FeatureSubscription"))
            {
                FeatureSubscriptionsDefinition featureSubscriptionsDefinition = Definition.GetElement("FeatureSubscription") as FeatureSubscriptionsDefinition;
            }
        }

        #endregion

        #region Mediator
        /// <summary>
        /// Name-keyed store of all registered mediators. Close, the navigation methods and
        /// GetWidgetMediatorCollection iterate or index it.
        /// </summary>
        private MediatorCollection MediatorCollection
        {
            get;
            set;
        }
        /// <summary>
        /// Registers the mediator.
        /// </summary>
        /// <param name="mediator"></param>
        public void RegisterMediator(IWidgetMediator mediator)
        {
            // This overload does not add the mediator to _WidgetMediators or call its Initialize,
            // so a mediator added only here gets no data events.
            MediatorCollection.Add(mediator);
        }
        public void RegisterMediator(WidgetMediatorDefinition mediatorDefinition)
        {
            // A mediator whose IncludeIf does not match the device is skipped without logging.
            if (!string.IsNullOrEmpty(mediatorDefinition.IncludeIf) && !Device.IsFeatureSetMatch(mediatorDefinition.IncludeIf))
            {
                return;
            }
            // An unloadable mediator type is logged and skipped. The rest of the widget keeps
            // working without that mediator.
            Type mediatorType = TypeLoader.LoadType(mediatorDefinition.Type);
            if (mediatorType == null)
            {
                log.Error("Unable to load the type " + mediatorDefinition.Type + " part of mediator element " + mediatorDefinition.Name);
                return;
            }
            InversionOfControl.CompactContainer container = new InversionOfControl.CompactContainer();
            // The mediator's name, the widget as IDeviceWidget and the widget definition are all
            // offered to the container for constructor injection.
            container.AddComponentInstance("name", mediatorDefinition.Name);
            if (this != null)
                container.AddComponentInstance("dataConfiguration", typeof(IDeviceWidget), this);
            container.AddComponentInstance("WidgetDefinition", typeof(WidgetDefinition), Definition);
            container.AddComponent("mediator", typeof(IWidgetMediator), mediatorType);
            IWidgetMediator mediator = container.Resolve<IWidgetMediator>();
            // Device and StringProvider are set after construction and before Initialize, so
            // Initialize can use both.
            mediator.Device = Device;
            mediator.StringProvider = ResourceProvider;
            // The mediator goes into both lists. MediatorCollection is used for lookup by name and
            // for navigation and close calls, and _WidgetMediators receives data events.
            // Initialize runs only after both registrations.
            RegisterMediator(mediator);
            _WidgetMediators.Add(mediator);
            mediator.Initialize();
        }

        public void RegisterMediators(WidgetMediatorsDefinition mediatorsDefinition)
        {
            if (!string.IsNullOrEmpty(mediatorsDefinition.IncludeIf) && !Device.IsFeatureSetMatch(mediatorsDefinition.IncludeIf))
            {
                return;
            }
            // Mediators are built and initialized one at a time in definition order. A mediator's
            // Initialize therefore sees only the mediators registered before it.
            foreach (WidgetMediatorDefinition mediatorDefinition in mediatorsDefinition.Children.OfType<WidgetMediatorDefinition>())
            {
                RegisterMediator(mediatorDefinition);
            }
        }
        private ICollection<IWidgetMediator> GetWidgetMediatorCollection()
        {
            // A new list is built on each call, so callers never receive MediatorCollection
            // itself.
            List<IWidgetMediator> mediatorCollection = new List<IWidgetMediator>();
            if (Definition == null)
            {
                log.Error("WidgetConfiguration is null ");
                return mediatorCollection;
            }
            if (!Definition.ContainsElement("Mediators"))
            {
                return mediatorCollection;
            }
            WidgetMediatorsDefinition mediators = Definition.GetElement("Mediators") as WidgetMediatorsDefinition;
            // Uses the same IncludeIf test as RegisterMediators, so a filtered-out group yields an
            // empty list here as well.
            if (!string.IsNullOrEmpty(mediators.IncludeIf) && !Device.IsFeatureSetMatch(mediators.IncludeIf))
            {
                return mediatorCollection;
            }
            // Builds the mediator list in definition order. Names that are not registered are
            // logged and skipped, and nothing is returned while no mediator is registered at all.
            foreach (string mediatorName in mediators.Children.Select(mediatorDef => mediatorDef.Name))
            {
                try
                {
                    if (MediatorCollection.Count > 0)
                    {
                        // A name missing from the collection either comes back null or throws.
                        // Both cases are logged and the name is skipped.
                        IWidgetMediator widgetMediator = MediatorCollection[mediatorName];
                        if (widgetMediator == null)
                        {
                            log.Error("Could not find the mediator " + mediatorName);
                            continue;
                        }
                        mediatorCollection.Add(widgetMediator);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Could not find the mediator " + mediatorName, e);
                }
            }
            return mediatorCollection;
        }

        protected void InitializeMediators()
        {
            if (Definition == null)
            {
                log.Error("WidgetConfiguration is null ");
                return;
            }
            if (!Definition.ContainsElement("Mediators"))
            {
                return;
            }
            // RegisterMediators applies the group's IncludeIf and then each child's IncludeIf.
            WidgetMediatorsDefinition mediatorsDefinition = Definition.GetElement("Mediators") as WidgetMediatorsDefinition;
            RegisterMediators(mediatorsDefinition);
        }

        #endregion

        /// <summary>
        /// Discards every pending edit and reloads the affected items from the device.
        /// </summary>
        public void UndoEdits()
        {
            // GetHotItems includes hot device items and hot Screen-source items.
            var hotItems = GetHotItems();

            // Only the names are kept, because a read needs no values.
            var itemCollection = new ItemCollection();
            foreach (var itemName in hotItems.Select(itemName => itemName.Name))
            {
                itemCollection.Add(new Item(itemName));
                // Hot flags are cleared before the values are read back, so IsDirty is false at
                // once. The asynchronous read then restores the displayed values.
                ClearHotItem(itemName);
            }
            // The ItemCollection overload returns at once for an empty collection, so nothing is
            // read when there were no hot items.
            RefreshAsync(itemCollection);
        }
        private void OnDataItemAdded(DataItem dataItem)
        {
            // Wraps the item in event args for the mediators.
            OnDataItemAdded(new DataItemEventArgs(dataItem));
        }

        private void OnDataItemAdded(DataItemEventArgs eventArgs)
        {
            try
            {
                // All mediators share one try block. If one throws, the error is logged and the
                // mediators after it are not notified.
                foreach (IWidgetMediator mediator in _WidgetMediators)
                {
                    mediator.DataItemAdded(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                log.Error("OnDataItemAdded Exception occured", ex);
            }
        }
        protected void OnDeviceValueChanged(DataItem dataItem)
        {
            try
            {
                // The inner overload catches its own errors, so this outer guard only sees
                // failures from building the event args.
                OnDeviceValueChanged(new DataItemEventArgs(dataItem));
            }
            catch (Exception ex)
            {
                log.Error("OnDeviceValueChanged Exception occured", ex);
            }
        }
        protected void OnDeviceValueChanged(DataItemEventArgs eventArgs)
        {
            try
            {
                // As with the other notifiers, one failing mediator ends the loop for the rest.
                foreach (IWidgetMediator mediator in _WidgetMediators)
                {
                    mediator.DeviceValueChanged(this, eventArgs);
                }
            }
            catch (Exception e)
            {
                log.Error("Error while handling device value changed", e);
            }
        }
        #region EventMethods
        /// <summary>
        /// Mediators see the item collection just before RefreshSync or RefreshAsync sends it to
        /// the device.
        /// </summary>
        public void OnBeforeRead(ItemCollection itemsToRead)
        {
            try
            {
                foreach (IWidgetMediator mediator in _WidgetMediators)
                {
                    mediator.BeforeReadItems(itemsToRead);
                }
            }
            catch (Exception ex)
            {
                log.Error("error ", ex);
            }
        }
        public void OnAfterRead(StatusCode statusCode, ItemValueResultCollection itemValueCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            try
            {
                // Packs the status, value results and diagnostics into one event args object for
                // the mediators.
                OnAfterRead(new ResultValueItemsEventArgs(statusCode, itemValueCollection, diagnosticInfoCollection));
            }
            catch (Exception ex)
            {
                log.Error("error ", ex);
            }
        }
        public void OnBeforeWrite(ItemValueCollection itemsToWriteCollection)
        {
            try
            {
                // Mediator errors are caught in the private overload, so a failing mediator never
                // stops the write that follows.
                OnBeforeWrite(new WriteItemsEventArgs(itemsToWriteCollection));
            }
            catch (Exception ex)
            {
                log.Error("error ", ex);
            }
        }
        public void OnAfterWrite(StatusCode statusCode, ItemValueCollection itemsToWrite, ItemResultCollection itemResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            try
            {
                // The event args carry the status, the per-item results and the diagnostics. The
                // written values themselves are not included.
                OnAfterWrite(new ResultItemsEventArgs(statusCode, itemResultCollection, diagnosticInfoCollection));
            }
            catch (Exception ex)
            {
                log.Error("error ", ex);
            }
        }
        public void OnSubscribe(StatusCode statusCode, ItemValueResultCollection itemValueCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            try
            {
                // The device is passed along with the results, so mediators can query it while
                // handling the event.
                OnSubscribe(new SubscriptionEvent(statusCode, itemValueCollection, diagnosticInfoCollection, Device));
            }
            catch (Exception ex)
            {
                log.Error("error ", ex);
            }
        }

        private void OnAfterRead(ResultValueItemsEventArgs eventArgs)
        {
            try
            {
                // The list is null after Dispose. Read results that arrive later therefore return
                // here quietly.
                if (_WidgetMediators == null) return;
                foreach (IWidgetMediator mediator in _WidgetMediators)
                {
                    mediator.AfterReadItems(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                log.Error("OnAfterRead Exception occured", ex);
            }
        }
        private void OnBeforeWrite(WriteItemsEventArgs eventArgs)
        {
            try
            {
                foreach (IWidgetMediator mediator in _WidgetMediators)
                {
                    mediator.BeforeWriteItems(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                log.Error("OnBeforeWrite Exception occured", ex);
            }
        }

        private void OnAfterWrite(ResultItemsEventArgs eventArgs)
        {
            try
            {
                foreach (IWidgetMediator mediator in _WidgetMediators)
                {
                    mediator.AfterWriteItems(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                log.Error("OnAfterWrite Exception occured", ex);
            }
        }

        /// <summary>
        /// Virtual, so derived widgets can replace how subscription results reach the mediators.
        /// </summary>
        public virtual void OnSubscribe(SubscriptionEvent eventArgs)
        {
            // Checked outside the try block, so after Dispose this returns without logging.
            if (_WidgetMediators == null) return;
            try
            {
                foreach (IWidgetMediator mediator in _WidgetMediators)
                {
                    mediator.AfterSubscribe(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                log.Error("OnSubscribe Exception occured", ex);
            }
        }
        #endregion

        #region Hot Items

        /// <summary>
        /// Unknown names are ignored. A hot item makes IsDirty true and is skipped by the
        /// subscription update path until the flag is cleared.
        /// </summary>
        public void SetHotItem(string itemName)
        {
            try
            {
                var bindableItem = GetItem(itemName);
                if (bindableItem != null)
                {
                    bindableItem.IsHot = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("SetHotItem Exception occured", ex);
            }
        }

        public void SetHotItem(Item item)
        {
            SetHotItem(item.Name);
        }

        /// <summary>
        /// Marks each item in turn. Names that are not bound are skipped one by one.
        /// </summary>
        public void SetHotItems(ItemCollection itemCollection)
        {
            foreach (Item item in itemCollection)
            {
                SetHotItem(item);
            }
        }
        /// <summary>
        /// Unknown names are ignored. Clearing the flag lets the next subscription batch overwrite
        /// the item's value.
        /// </summary>
        public void ClearHotItem(string itemName)
        {
            try
            {
                var bindableItem = GetItem(itemName);
                if (bindableItem != null)
                {
                    bindableItem.IsHot = false;
                }
            }
            catch (Exception ex)
            {
                log.Error("error ", ex);
            }
        }
        public void ClearHotItem(Item item)
        {
            ClearHotItem(item.Name);
        }

        public void ClearHotItems(ItemCollection itemResultCollection)
        {
            foreach (Item item in itemResultCollection)
            {
                ClearHotItem(item);
            }
        }

        /// <summary>
        /// Clears every bound item whatever its source, unlike ClearHotItemsBySource.
        /// </summary>
        public void ClearAllHotItems()
        {
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                bindableItem.IsHot = false;
            }
        }

        /// <summary>
        /// Any single hot item makes the whole widget hot.
        /// </summary>
        public bool IsHot
        {
            get
            {
                foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
                {
                    if (bindableItem.IsHot)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only the hot flag changes here. The items keep their edited values until something reads
        /// them back.
        /// </summary>
        public void ClearHotItemsBySource(string source)
        {
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                // The value "Screen" selects items that are not device items. Any other string
                // selects device items.
                if (source == "Screen")
                {
                    if (!bindableItem.IsDeviceItem)
                    {
                        if (bindableItem.IsHot)
                            bindableItem.IsHot = false;
                    }
                }
                else
                {
                    if (bindableItem.IsHot && bindableItem.IsDeviceItem)
                        bindableItem.IsHot = false;
                }
            }
        }
        #endregion

        #region Highlight Items
        /// <summary>
        /// Clears the flag whatever the result's status. UpdateItemWriteResultInternal is the path
        /// that checks the status first.
        /// </summary>
        public void ClearHotItem(ItemResult itemResult)
        {
            ClearHotItem(itemResult.Name);
        }
        public void ClearHotItems(ItemResultCollection itemResultCollection)
        {
            // Every result in the collection clears its item, including failed ones.
            foreach (ItemResult itemResult in itemResultCollection)
            {
                ClearHotItem(itemResult);
            }
        }


        /// <summary>
        /// Unknown names are ignored, and other item state is unchanged.
        /// </summary>
        public void ClearItemHighlight(string itemName)
        {
            var bindableItem = GetItem(itemName);
            if (bindableItem != null)
            {
                bindableItem.IsHighlight = false;
            }
        }

        public void ClearItemHighlight(Item item)
        {
            ClearItemHighlight(item.Name);
        }

        /// <summary>
        /// Applies ClearItemHighlight to each item in the collection.
        /// </summary>
        public void ClearItemsHighlight(ItemCollection itemCollection)
        {
            foreach (Item item in itemCollection)
            {
                ClearItemHighlight(item);
            }
        }
        /// <summary>
        /// It will clear all the highlight of items
        /// </summary>
        public void ClearAllItemsHighlightColor()
        {
            // Walks every bound DataItem, whatever its source or visibility.
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                bindableItem.IsHighlight = false;
            }
        }
        #endregion

        #region Read/Write

        /// <summary>
        /// Gets the device items to read.
        /// </summary>
        /// <returns></returns>
        public ItemCollection GetDeviceItemToReadCollection()
        {
            // Only items marked as device items are read. The item sent to the device comes from
            // each item's GetItemToRead rather than from its name.
            var itemCollection = new ItemCollection();
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                if (bindableItem.IsDeviceItem)
                {
                    itemCollection.Add(bindableItem.GetItemToRead());
                }
            }
            return itemCollection;
        }
        /// <summary>
        /// Gets the items to read.
        /// </summary>
        /// <returns></returns>
        public ItemCollection GetItemsToReadCollection()
        {
            // Reads use the same device-item set as subscriptions. Screen and other local items
            // are never read from the device.
            return GetDeviceItemToReadCollection();
        }

        /// <summary>
        /// Gets the items to subscribe.
        /// </summary>
        /// <returns></returns>
        public ItemCollection GetItemsToSubscribeCollection()
        {
            // Same set as reading, so Subscribe and RefreshSync cover the same device items.
            return GetDeviceItemToReadCollection();
        }
        /// <summary>
        /// Determines whether or not subscription feature is available.
        /// </summary>
        /// <returns></returns>
        public bool CanSubscribe()
        {
            // Needs Definition to be set. When this is false, Subscribe returns before touching
            // the subscription.
            return Definition.CanSubscribe;
        }

        private void UpdateItemValueInternal(ItemValueResult valueResult)
        {
            // Null when the name is not bound on this widget. Related items are still updated
            // below in that case.
            var bindableItem = GetItem(valueResult.Name);

            // RelatedItemToBindableItemMap is filled in Subscribe(). Before that runs, related
            // items get no updates here.
            if (RelatedItemToBindableItemMap.ContainsKey(valueResult.Name))
            {
                var relatedItems = RelatedItemToBindableItemMap[valueResult.Name];
                foreach (var relatedItem in relatedItems)
                {
                    relatedItem.UpdateRelatedItem(valueResult);
                }
            }

            // Only items whose definition declares the String data type are trimmed.
            if (bindableItem != null && bindableItem.Definition != null && bindableItem.Definition.DataType == "String")
            {
                // String values are trimmed before the bound item stores them. Related items are
                // updated above with the value as it arrived, before trimming.
                valueResult.Value = valueResult.Value.ToString().Trim();
            }
            if (bindableItem != null)
            {
                // The bound item takes the result, trimmed where the type is String.
                bindableItem.SetDeviceValue(valueResult);
            }
        }

        /// <summary>
        /// A hot item keeps the user's value. The related items that depend on it also miss this
        /// update, because the whole call is skipped.
        /// </summary>
        private void UpdateItemValueIfNotChangedInternal(ItemValueResult valueResult)
        {
            if (!IsItemHot(valueResult.Name))
            {
                UpdateItemValueInternal(valueResult);
            }
        }

        private void UpdateItemsValueInternal(ItemValueResultCollection valueResultCollection)
        {
            // Expects a non-null collection. The IfNotChanged variant is the one that accepts
            // null.
            foreach (ItemValueResult valueResult in valueResultCollection)
            {
                UpdateItemValueInternal(valueResult);
            }
        }

        private void UpdateItemsValueIfNotChangedInternal(ItemValueResultCollection valueResultCollection)
        {
            // A null batch skips the per-item updates but still reaches the screen-item refresh
            // below.
            if (valueResultCollection != null)
            {
                foreach (ItemValueResult valueResult in valueResultCollection)
                {
                    UpdateItemValueIfNotChangedInternal(valueResult);
                }
            }
            // Runs even when the batch is null, so screen items that depend on other values are
            // reformatted on every subscription event.
            if (RelatedScreenItemMap != null)
            {
                foreach (var relatedItem in RelatedScreenItemMap)
                {
                    // Each listed screen item rebuilds its text from GetFormatedText.
                    relatedItem.Text = relatedItem.GetFormatedText();
                }
            }
        }

        /// <summary>
        /// Updates the value of the item.
        /// </summary>
        public void UpdateItemValue(ItemValueResult valueResult, DiagnosticInfo diagnosticInfo)
        {
            // Applies the value even when the item is hot, unlike UpdateItemValueIfNotChanged.
            UpdateItemValueInternal(valueResult);
        }
        /// <summary>
        /// Updates the values of the items.
        /// </summary>
        public void UpdateItemsValue(ItemValueResultCollection valueResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Used by both read paths, so a read always replaces displayed values, edited or not.
            UpdateItemsValueInternal(valueResultCollection);
        }

        /// <summary>
        /// Updates the item unless the user has changed it.
        /// </summary>
        public void UpdateItemValueIfNotChanged(ItemValueResult valueResult, DiagnosticInfo diagnosticInfo)
        {
            // Leaves the value alone if the user is editing the item.
            UpdateItemValueIfNotChangedInternal(valueResult);
        }
        /// <summary>
        /// Updates the items that the user has not changed.
        /// </summary>
        public void UpdateItemsValueIfNotChanged(ItemValueResultCollection valueResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            try
            {
                UpdateItemsValueIfNotChangedInternal(valueResultCollection);
            }
            catch (Exception ex)
            {
                // Exceptions while applying a subscription batch are logged and the rest of the
                // batch is dropped.
                log.Error("collection modified " + ex.Message);
            }
        }

        public void UpdateItemWriteResultInternal(ItemResult itemResult, DiagnosticInfo diagnosticInfo)
        {
            // Only a good status clears the hot flag. A failed write leaves the edit pending.
            if (StatusCode.IsGood(itemResult.StatusCode))
            {
                ClearHotItem(itemResult);
            }
        }

        /// <summary>
        /// Each result is processed without its own diagnostic info.
        /// </summary>
        public void UpdateItemsWriteResultInternal(ItemResultCollection itemResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            foreach (ItemResult itemResult in itemResultCollection)
            {
                UpdateItemWriteResultInternal(itemResult, null);
            }
        }

        public void UpdateItemWriteResult(ItemResult itemResult, DiagnosticInfo diagnosticInfo)
        {
            // Passes straight to the internal method, which clears the hot flag only on a good
            // status.
            UpdateItemWriteResultInternal(itemResult, diagnosticInfo);
        }
        public void UpdateItemsWriteResult(ItemResultCollection itemResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Each result is handled separately, so good results clear their items while failed
            // ones stay hot.
            UpdateItemsWriteResultInternal(itemResultCollection, diagnosticInfoCollection);
        }

        /// <summary>
        /// Gets the hot items.
        /// </summary>
        /// <returns></returns>
        public ItemValueCollection GetHotItems()
        {
            // Builds a new collection from each qualifying item's writable value.
            var itemValueCollection = new ItemValueCollection();
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                // Hot device items and hot items whose definition source is Screen are both
                // collected. Other hot local items are left out.
                if (bindableItem.IsHot && bindableItem.IsDeviceItem)
                {
                    itemValueCollection.Add(GetItemValue(bindableItem));
                }

                else if (bindableItem.IsHot && bindableItem.Definition.Source == "Screen")
                {
                    itemValueCollection.Add(GetItemValue(bindableItem));
                }
            }
            return itemValueCollection;
        }
        /// <summary>
        /// Every DataItem in the given collection is included, and the hot flag is not checked. The
        /// parameter hides the field of the same name.
        /// </summary>
        public ItemValueCollection GetHotItems(Client.DataItemCollection bindableItemCollection)
        {
            var itemValueCollection = new ItemValueCollection();
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                itemValueCollection.Add(GetItemValue(bindableItem));
            }
            return itemValueCollection;
        }

        /// <summary>
        /// Gets the items by source.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public ItemValueCollection GetHotItemsBySource(string source)
        {
            // Collects the writable value of each matching item.
            var itemValueCollection = new ItemValueCollection();
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                // Same source rule as ClearHotItemsBySource: "Screen" means non-device items, and
                // anything else means device items.
                if (source == "Screen")
                {
                    if (!bindableItem.IsDeviceItem)
                    {
                        if (bindableItem.IsHot)
                            itemValueCollection.Add(GetItemValue(bindableItem));
                    }
                }
                else
                {
                    if (bindableItem.IsHot && bindableItem.IsDeviceItem)
                        itemValueCollection.Add(GetItemValue(bindableItem));
                }
            }
            return itemValueCollection;
        }

        /// <summary>
        /// Gets the item value of the given bindable item.
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        public ItemValue GetItemValue(DataItem dataItem)
        {
            // The item decides which value is written, through GetWritableValue.
            return dataItem.GetWritableValue();
        }
        /// <summary>
        /// Gets the item value of the given item.
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public ItemValue GetItemValue(string itemName)
        {
            var bindableItem = GetItem(itemName);
            if (bindableItem != null)
            {
                return GetItemValue(bindableItem);
            }
            // Null for names that are not bound on this widget.
            return null;
        }
        /// <summary>
        /// Gets the item value of the given item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public ItemValue GetItemValue(Item item)
        {
            return GetItemValue(item.Name);
        }
        /// <summary>
        /// Gets the item value collection.
        /// </summary>
        /// <returns></returns>
        public ItemValueCollection GetAllItemValueCollection()
        {
            // Includes every bound item whatever its source or hot state.
            var itemValueCollection = new ItemValueCollection();
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                itemValueCollection.Add(GetItemValue(bindableItem));
            }
            return itemValueCollection;
        }
        /// <summary>
        /// Gets the bindable items collection.
        /// </summary>
        public Client.DataItemCollection BindableItemCollection
        {
            get
            {
                // Returns the live collection, not a copy. It is null after Dispose.
                return bindableItemCollection;
            }
        }
        /// <summary>
        /// Determines whether the item specified is hot.
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public bool IsItemHot(string itemName)
        {
            var bindableItem = GetItem(itemName);
            // An unknown name counts as not hot, so UpdateItemValueIfNotChangedInternal applies
            // values for it.
            return bindableItem != null && bindableItem.IsHot;
        }
        /// <summary>
        /// Gets the bindable item based on the item name.
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public Client.DataItem GetItem(string itemName)
        {
            // The null check covers use after Dispose, which sets the collection to null.
            if (bindableItemCollection != null && bindableItemCollection.Contains(itemName))
                return bindableItemCollection[itemName] as DataItem;
            return null;
        }

        public void ShowItem(string itemName)
        {
            var bindableItem = GetItem(itemName);
            if (bindableItem != null)
            {
                // Unknown names are ignored.
                ShowItem(bindableItem);
            }
        }

        public void ShowItems(params string[] toShowItemList)
        {
            Guard.ArgumentNotNull(toShowItemList, "toShowItemList");

            // Names are handled one at a time, and unknown ones are skipped.
            foreach (string return_value in toShowItemList)
            {
                ShowItem(return_value);
            }
        }

        public void ShowItem(DataItem dataItem)
        {
            if (dataItem != null)
            {
                // Sets only Visible. Any hot flag cleared when the item was hidden stays cleared.
                dataItem.Visible = true;
            }
        }

        public void HideItem(string itemName)
        {
            var bindableItem = GetItem(itemName);
            if (bindableItem != null)
            {
                HideItem(bindableItem);
            }
        }


        public void ShoworHideVisibilityItem(string itemName, bool visible)
        {
            var bindableItem = GetItem(itemName);
            if (bindableItem != null)
            {
                // This sets ShowHideVisibility, a property separate from the Visible flag that
                // ShowItem and HideItem use.
                bindableItem.ShowHideVisibility = visible;
                // Hiding an item also clears its hot flag, so a hidden edit is not written.
                // Showing it again does not restore the flag.
                if (!visible)
                    bindableItem.IsHot = visible;
            }
            else
            {
                // A name that is not a bound item falls back to a control of that name. No hot
                // flag is touched in that case.
                IProLinkControl control = GetControl(itemName);
                if (control != null)
                    control.HideorShowVisibility = visible;
            }
        }

        public void HideItems(params string[] toHideItemList)
        {
            Guard.ArgumentNotNull(toHideItemList, "toHideItemList");

            foreach (string return_value in toHideItemList)
            {
                // Each hidden item also loses its hot flag through HideItem.
                HideItem(return_value);
            }
        }

        public void HideItem(DataItem dataItem)
        {
            if (dataItem != null)
            {
                dataItem.Visible = false;
                // Hidden items lose their pending edit, which keeps them out of GetHotItems.
                dataItem.IsHot = false;
            }
        }

        public void EnableItem(string itemName)
        {
            var bindableItem = GetItem(itemName);
            if (bindableItem != null)
            {
                // Unknown names are ignored.
                EnableItem(bindableItem);
            }
        }

        public void EnableItem(DataItem dataItem)
        {
            if (dataItem != null)
            {
                // Sets only Enabled. A pending edit is kept, unlike when an item is hidden.
                dataItem.Enabled = true;
            }
        }

        public void EnableItems(params string[] toEnableItemList)
        {
            Guard.ArgumentNotNull(toEnableItemList, "toEnableItemList");
            foreach (string return_value in toEnableItemList)
            {
                // Unknown names are skipped one by one.
                EnableItem(return_value);
            }
        }

        public void DisableItem(string itemName)
        {
            var bindableItem = GetItem(itemName);
            if (bindableItem != null)
            {
                DisableItem(bindableItem);
            }
        }

        public void DisableItem(DataItem dataItem)
        {
            if (dataItem != null)
            {
                // Disabling keeps the hot flag, so a disabled item with an edit is still collected
                // by GetHotItems and written.
                dataItem.Enabled = false;
            }
        }

        public void DisableItems(params string[] toDisableItemList)
        {
            Guard.ArgumentNotNull(toDisableItemList, "toDisableItemList");
            foreach (string return_value in toDisableItemList)
            {
                // Unknown names are skipped one by one.
                DisableItem(return_value);
            }
        }

        public void EnableControl(IProLinkControl control)
        {
            // Accepts null, so callers can pass the result of GetControl straight in.
            if (control != null)
            {
                control.Enabled = true;
            }
        }

        public void DisableControl(IProLinkControl group)
        {
            // Accepts null for the same reason as EnableControl.
            if (group != null)
            {
                group.Enabled = false;
            }
        }

        /// <summary>
        /// Shows the control.
        /// </summary>
        /// <param name="group"></param>
        public void ShowControl(IProLinkControl group)
        {
            if (group != null)
            {
                // Sets only the control's own Visible flag. Children are not changed here.
                group.Visible = true;
            }
        }

        /// <summary>
        /// Hides the control.
        /// </summary>
        /// <param name="group"></param>
        public void HideControl(IProLinkControl group)
        {
            if (group != null)
            {
                // Hides only the control itself. HideGroup is the method that also resets the
                // group's items.
                group.Visible = false;
            }
        }

        public void HideGroups(params string[] toHideGroupList)
        {
            Guard.ArgumentNotNull(toHideGroupList, "toHideGroupList");
            foreach (string return_value in toHideGroupList)
            {
                // Each group is hidden through HideGroup, so the edits of its items are discarded
                // as well.
                HideGroup(return_value);
            }
        }


        public void ShowGroup(string groupName)
        {
            // Showing a group makes only the group control visible. Edits discarded when it was
            // hidden are not restored.
            var group = GetControl(groupName);
            if (group != null)
            {
                ShowControl(group);
            }
        }

        public void ShowGroups(params string[] toShowGroupList)
        {
            Guard.ArgumentNotNull(toShowGroupList, "toShowGroupList");
            foreach (string return_value in toShowGroupList)
            {
                // Groups are looked up by control name, and unknown names are skipped.
                ShowGroup(return_value);
            }
        }

        /// <summary>
        /// To Enable the group
        /// </summary>
        /// <param name="groupName"></param>
        public void EnableGroup(string groupName)
        {
            IProLinkControl control = GetControl(groupName);
            if (control != null)
            {
                foreach (ControlDefinition child in control.Definition.Children.OfType<ControlDefinition>())
                {
                    // Only ReadWrite children that are enabled in the definition and whose
                    // EnableIf matches the device are enabled. DisableGroup, by contrast, disables
                    // every child element.
                    if (child.Access == "ReadWrite" && child.Enabled)
                    {
                        //verify the feature set 
                        if (string.IsNullOrWhiteSpace(child.EnableIf) || Device.IsFeatureSetMatch(child.EnableIf))
                        {
                            // A child with no registered control gives null, which EnableControl
                            // ignores. The group control itself is not enabled here.
                            IProLinkControl ctrl = GetControl(child.Name);
                            EnableControl(ctrl);
                        }
                    }
                }
            }


        }

        public void EnableGroups(params string[] toEnableGroupList)
        {
            Guard.ArgumentNotNull(toEnableGroupList, "toEnableGroupList");
            foreach (string return_value in toEnableGroupList)
            {
                // Each group is handled by EnableGroup, so its children are filtered by access,
                // definition and EnableIf.
                EnableGroup(return_value);
            }
        }

        /// <summary>
        /// To Disable the group
        /// </summary>
        /// <param name="groupName"></param>
        public void DisableGroup(string groupName)
        {
            // Only the children are disabled, and the group control itself keeps its state.
            // Children without a control are skipped through the null check in DisableControl.
            IProLinkControl control = GetControl(groupName);
            if (control != null)
            {
                foreach (ElementDefinition child in control.Definition.Children.OfType<ElementDefinition>())
                {
                    IProLinkControl ctrl = GetControl(child.Name);
                    DisableControl(ctrl);
                }
            }
        }

        public void DisableGroups(params string[] toDisableGroupList)
        {
            Guard.ArgumentNotNull(toDisableGroupList, "toDisableGroupList");

            foreach (string return_value in toDisableGroupList)
            {
                // Disables every child of each named group, whatever its access or EnableIf.
                DisableGroup(return_value);
            }
        }

        /// <summary>
        /// To Enable/Disable the group
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toEnableOrDisableGroupList"></param>
        public void EnableOrDisableGroups(bool value, params string[] toEnableOrDisableGroupList)
        {
            // True goes to EnableGroups and false to DisableGroups, with the child filtering each
            // of those applies.
            if (value)
                this.EnableGroups(toEnableOrDisableGroupList);
            else
                this.DisableGroups(toEnableOrDisableGroupList);
        }

        public void HideGroup(string groupName)
        {
            IProLinkControl control = GetControl(groupName);
            if (control != null)
            {
                // The group control is hidden first. The child items' own Visible flags are left
                // unchanged.
                HideControl(control);
                foreach (ElementDefinition child in control.Definition.Children.OfType<ElementDefinition>())
                {
                    var dataItem = GetItem(child.Name);
                    if (dataItem != null)
                    {
                        // Hiding a group discards the edits of its items. Each value is reset to
                        // the last device value when one is known.
                        dataItem.IsHot = false;
                        // Items with no device value yet keep their edited value, though they are
                        // no longer hot.
                        if (dataItem.DeviceValue != null) dataItem.Value = dataItem.DeviceValue;
                    }
                }
            }
        }

        public void HideLayout(string groupName)
        {
            // For hiding and showing, a layout is handled as a group, so hiding one also discards
            // its items' edits.
            HideGroup(groupName);
        }

        public void HideLayouts(params string[] toHideLayoutList)
        {
            Guard.ArgumentNotNull(toHideLayoutList, "toHideLayoutList");

            foreach (string return_value in toHideLayoutList)
            {
                // Each layout goes through HideGroup, which discards its items' edits.
                HideLayout(return_value);
            }
        }

        public void ShowLayout(string groupName)
        {
            // Same as ShowGroup: only the control itself becomes visible.
            ShowGroup(groupName);
        }

        public void ShowLayouts(params string[] toShowLayoutList)
        {
            Guard.ArgumentNotNull(toShowLayoutList, "toShowLayoutList");

            foreach (string return_value in toShowLayoutList)
            {
                // Layouts are looked up by control name, and unknown names are skipped.
                ShowLayout(return_value);
            }
        }

        public void EnableLayout(string groupName)
        {
            IProLinkControl control = GetControl(groupName);
            if (control != null)
            {
                // Enables the layout control itself. EnableGroup, by contrast, enables the group's
                // filtered children.
                EnableControl(control);
            }
        }

        public void EnableLayouts(params string[] toEnableLayoutList)
        {
            Guard.ArgumentNotNull(toEnableLayoutList, "toEnableLayoutList");

            foreach (string return_value in toEnableLayoutList)
            {
                // Unknown layout names are skipped.
                EnableLayout(return_value);
            }
        }

        public void DisableLayout(string groupName)
        {
            IProLinkControl control = GetControl(groupName);
            if (control != null)
            {
                // Disables only the layout control, not its children.
                DisableControl(control);
            }
        }

        public void DisableLayouts(params string[] toDisableLayoutList)
        {
            Guard.ArgumentNotNull(toDisableLayoutList, "toDisableLayoutList");

            foreach (string return_value in toDisableLayoutList)
            {
                // Each layout is disabled through DisableLayout.
                DisableLayout(return_value);
            }
        }


        public ItemValueCollection GetWritableItems(DataItemCollection bindableItemCollection)
        {
            // Goes to the GetHotItems overload that takes a collection, so every item in it is
            // treated as writable.
            return GetHotItems(bindableItemCollection);
        }

        public StatusCode WriteItems(DataItemCollection bindableItemCollection)
        {
            // Writes every item in the collection. Hot flags are neither checked nor cleared on
            // this path.
            var itemValueCollection = GetWritableItems(bindableItemCollection);
            return WriteItems(itemValueCollection);
        }

        public StatusCode WriteSync(DataItemCollection bindableItemCollection)
        {
            // Same as WriteItems. The call returns only after Device.Write has returned its
            // status.
            return WriteItems(bindableItemCollection);
        }

        public StatusCode WriteAsync(ItemValueCollection dataItemCollection)
        {
            // Goes through WriteItems and returns the status of Device.Write directly.
            return WriteItems(dataItemCollection);
        }

        public StatusCode WriteItem(DataItem dataItem)
        {
            var valueCollection = new ItemValueCollection();
            // A single-item collection, so the overall status is also this item's status.
            valueCollection.Add(GetItemValue(dataItem));
            var status = WriteItems(valueCollection);
            if (StatusCode.IsGood(status))
            {
                // The hot flag is cleared only when the overall write status is good.
                ClearHotItem(dataItem.Name);
            }
            return status;
        }

        public StatusCode WriteAsync(DataItemCollection bindableItemCollection)
        {
            var itemValueCollection = GetWritableItems(bindableItemCollection);
            // Every item in the collection is written, hot or not, through the ItemValueCollection
            // overload.
            return WriteAsync(itemValueCollection);
        }

        /// <summary>
        /// Writes the given collection of items.
        /// </summary>
        /// <param name="valueCollection">Collection of items to write.</param>
        /// <returns>status of the operation error or good</returns>
        public StatusCode WriteItems(ItemValueCollection valueCollection)
        {
            // An empty collection returns Good without raising the before-write or after-write
            // notifications.
            if (valueCollection.Count == 0) return StatusCode.Good;
            // Mediator errors here are logged inside OnBeforeWrite and do not stop the write.
            OnBeforeWrite(valueCollection);

            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            // A new operation context is created for each write.
            StatusCode status = Device.Write(new OperationContext(), valueCollection, out itemResultCollection, out diagnosticInfoCollection);
            // Mediators are notified whatever the status. Hot flags are left unchanged on this
            // path, unlike WriteHotItems.
            OnAfterWrite(new ResultItemsEventArgs(status, itemResultCollection, diagnosticInfoCollection));
            return status;
        }
        public StatusCode WriteItemsAndClear(ItemValueCollection valueCollection)
        {
            // Hands over to WriteHotItems, which also updates item status and hot flags and reads
            // the screen back.
            if (valueCollection.Count == 0) return StatusCode.Good;
            return WriteHotItems(valueCollection);
        }
        #endregion
        #region Write

        public StatusCode WriteHotItems(DataItemCollection bindableItemCollection)
        {
            // Writes every item of the collection, whether or not it is hot.
            var itemValueCollection = GetHotItems(bindableItemCollection);
            return WriteHotItems(itemValueCollection);
        }

        /// <summary>
        /// Sets the device values for the changed items of the widget items.
        /// </summary>
        public StatusCode WriteHotItems()
        {
            // Hot items that are not device items are cleared first. GetHotItems also collects hot
            // Screen-source items, so without this step local-only values would be sent to the
            // device.
            ClearHotItemsBySource("Screen");
            // With the Screen items already cleared, this leaves only the hot device items to
            // write.
            var itemValueCollection = GetHotItems();
            return WriteHotItems(itemValueCollection);
        }

        /// <summary>
        /// Sets the device values for the given collection of items.
        /// </summary>
        /// <param name="valueCollection">Collection of device values.</param>
        /// <returns></returns>
        public StatusCode WriteHotItems(ItemValueCollection valueCollection)
        {
            if (valueCollection.Count == 0) return StatusCode.Good;
            OnBeforeWrite(valueCollection);
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            // Writes the whole batch in one call. The per-item results are examined below.
            StatusCode status = Device.Write(new OperationContext(), valueCollection, out itemResultCollection, out diagnosticInfoCollection);
            OnAfterWrite(new ResultItemsEventArgs(status, itemResultCollection, diagnosticInfoCollection));

            // Only results whose item is bound on this widget are processed. A good result clears
            // the hot flag, and an error keeps the item hot with Status set to Error.
            var message = new List<string>();
            //Process the Item Results...
            foreach (ItemResult result in itemResultCollection)
            {
                var bindableItem = GetItem(result.Name);
                if (bindableItem != null)
                {
                    // A status that is neither good nor error leaves the item's Status and its hot
                    // flag unchanged.
                    if (StatusCode.IsGood(result.StatusCode))
                    {
                        bindableItem.Status = IOStatus.Good;
                        bindableItem.IsHot = false;
                    }
                    else if (StatusCode.IsError(result.StatusCode))
                    {
                        bindableItem.Status = IOStatus.Error;
                        // Each distinct error message is kept once, in the order it first appears.
                        if (!message.Contains(result.StatusCode.Message))
                        {
                            message.Add(result.StatusCode.Message);
                        }
                    }
                }
            }

            // After the write, every device item on the screen is read back. UpdateItemsValue does
            // not check the hot flag, so an item whose write failed also shows the device value
            // again.
            RefreshSync();

            if (message.Count > 0)
            {
                // Distinct error messages are joined with CRLF into the returned status. For
                // example, three failed items that share two messages give a two-line message.
                status.Message = string.Join("\r\n", message);
            }
            return status;
        }
        #endregion
        #region Refresh

        public ItemCollection GetItemsToReadFromBindableCollection(DataItemCollection itemsToRefresh)
        {
            var itemCollection = new ItemCollection();
            foreach (var bindableItem in itemsToRefresh.OfType<DataItem>())
            {
                // Every item in the given collection is read, device item or not.
                itemCollection.Add(bindableItem.GetItemToRead());
            }
            return itemCollection;
        }

        public void RefreshSync(DataItemCollection itemsToRefresh)
        {
            var itemCollectionToRead = GetItemsToReadFromBindableCollection(itemsToRefresh);
            // Reads the given items and replaces their values, even those being edited.
            RefreshSync(itemCollectionToRead);
        }

        public void RefreshSync(ItemCollection itemsToRead)
        {
            ItemValueResultCollection itemValueResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            OnBeforeRead(itemsToRead);
            // Blocks until the device returns the values, the diagnostics and the overall status.
            StatusCode status = Device.Read(new OperationContext(), itemsToRead, out itemValueResultCollection, out diagnosticInfoCollection);
            // A synchronous read overwrites the values of all requested items, including ones the
            // user is editing. The subscription path does not do this.
            UpdateItemsValue(itemValueResultCollection, new DiagnosticInfoCollection());
            // Mediators see the results only after the items already hold the new values.
            OnAfterRead(status, itemValueResultCollection, diagnosticInfoCollection);
        }


        public void GroupRefreshSync(ItemCollection collection)
        {
            // An empty collection is not sent, and mediators get no read notifications for it.
            if (collection.Count > 0)
            {
                RefreshSync(collection);
            }
        }
        /// <summary>
        /// Refresh all the visible values synchronously
        /// </summary>
        public void RefreshSync()
        {
            // Reads only device items. With none, nothing is sent and the mediators are not
            // notified.
            var itemCollectionToRead = GetItemsToReadCollection();
            if (itemCollectionToRead.Count > 0)
            {
                RefreshSync(itemCollectionToRead);
            }
        }

        /// <summary>
        /// Refreshes the items.
        /// </summary>
        /// <param name="itemsToRefresh"></param>
        public void RefreshAsync(DataItemCollection itemsToRefresh)
        {
            // Every item of the given collection is read, device or not. Nothing is sent when it
            // is empty.
            var itemCollectionToRead = GetItemsToReadFromBindableCollection(itemsToRefresh);
            if (itemCollectionToRead.Count > 0)
            {
                RefreshAsync(itemCollectionToRead);
            }
        }

        /// <summary>
        /// Refreshes Asynchronously.
        /// </summary>
        /// <param name="itemsToRead"></param>
        public void RefreshAsync(ItemCollection itemsToRead)
        {
            // A null collection passes this check and is handed to the device as is.
            if (itemsToRead != null && itemsToRead.Count == 0)
                return;
            OnBeforeRead(itemsToRead);
            // The results come back in DeviceReadCallback, which fills the items and then notifies
            // the mediators.
            Device.ReadAsync(new OperationContext(IOPriority.Normal), itemsToRead, DeviceReadCallback);
        }

        /// <summary>
        /// Refreshes Asynchronously.
        /// </summary>
        /// <param name="itemsToRead"></param>
        /// <param name="priority"></param>
        public void RefreshAsync(ItemCollection itemsToRead, IOPriority priority)
        {
            // No empty-collection check here, unlike the overload above.
            OnBeforeRead(itemsToRead);
            // Callers that pass an empty collection still notify the mediators and issue the read.
            Device.ReadAsync(new OperationContext(priority), itemsToRead, DeviceReadCallback);
        }

        /// <summary>
        /// Refreshes the visible items asynchronously. 
        /// </summary>
        public void RefreshAsync()
        {
            // An empty set makes the overload return early without any read.
            var itemCollectionToRead = GetItemsToReadCollection();
            RefreshAsync(itemCollectionToRead);
        }

        private void DeviceReadCallback(StatusCode statusCode, ItemValueResultCollection resultCollection, DiagnosticInfoCollection diagnosticInfoColleciton)
        {
            try
            {
                // Runs on whatever thread the device calls back on. Exceptions are logged rather
                // than passed back to the device.
                UpdateItemsValue(resultCollection, new DiagnosticInfoCollection());
                // Mediators are notified after the items are updated, which matches the order used
                // by RefreshSync.
                OnAfterRead(statusCode, resultCollection, diagnosticInfoColleciton);
            }
            catch (Exception ex)
            {
                log.Error("Error while processing callback ", ex);
            }
        }
        #endregion

        #region Subscription

        public virtual void SetSubscribeInterval(int milliSeconds)
        {
            // Subscribe later sets the interval from Definition.UpdateInterval. A value set here
            // before Subscribe is replaced at that point.
            if (_Subscription != null)
            {
                _Subscription.PublishingInterval = milliSeconds;
            }
        }

        public virtual void Subscribe()
        {
            // Does nothing unless the widget definition allows subscriptions.
            if (!CanSubscribe()) return;

            foreach (var item in bindableItemCollection.OfType<Client.DataItem>())
            {
                // Items that AddDataItem already subscribed are skipped at once. Since they are
                // now bound, however, their related items get subscribed here.
                SubscribeItem(item.GetItemToRead());
                // Builds the reverse map from each related item name to the bound items that
                // depend on it. Each Subscribe() call appends again, so calling it twice lists an
                // item twice.
                foreach (string relatedItemName in item.GetRelatedDataItems().Select(bindableItem => bindableItem.Name))
                {
                    // Looks up or creates the list of dependent items for this related name.
                    List<Client.DataItem> relateditemList = null;
                    if (RelatedItemToBindableItemMap.ContainsKey(relatedItemName))
                    {
                        relateditemList = RelatedItemToBindableItemMap[relatedItemName];
                    }
                    else
                    {
                        relateditemList = new List<Client.DataItem>();
                        RelatedItemToBindableItemMap[relatedItemName] = relateditemList;
                    }
                    relateditemList.Add(item);
                }
            }
            // The order matters. The interval is set, the handler attached and the subscription
            // registered with the device before mediators run InitializeSubscription. Publishing
            // starts only afterwards, so items that mediators add are part of the first update.
            _Subscription.PublishingInterval = Definition.UpdateInterval;
            // Each Subscribe call attaches the handler once more, and UnSubscribe removes one
            // attachment. Calls to the two should therefore be paired.
            _Subscription.DeviceSubscriptionEvent += (subscription_DeviceSubscriptionEvent);
            // The device gets the subscription object before any mediator runs, so mediators can
            // already rely on it being registered.
            Device.AddSubscription(_Subscription);
            foreach (var mediator in GetWidgetMediatorCollection())
            {
                mediator.InitializeSubscription();
            }
            // Starts publishing with every item that the widget and its mediators have added.
            _Subscription.Subscribe();
        }

        /// <summary>
        /// Resumes the device subscription.
        /// </summary>
        public virtual void ResumeSubscription()
        {
            if (_Subscription != null)
            {
                // Restarts publishing on the existing subscription. It neither reattaches the
                // handler nor re-registers with the device, so after UnSubscribe the method to
                // call is Subscribe.
                _Subscription.Subscribe();
            }
        }
        /// <summary>
        /// Pauses the device subscription.
        /// </summary>

        public virtual void PauseSubscription()
        {
            // Stops publishing but keeps the handler and the device registration, so
            // ResumeSubscription can restart it.
            if (_Subscription != null)
                _Subscription.Unsubscribe();
        }

        /// <summary>
        /// Pauses publishing, detaches the handler and unregisters from the device. The
        /// subscription object stays, so Subscribe() can register it again.
        /// </summary>
        public virtual void UnSubscribe()
        {
            if (_Subscription != null)
            {
                PauseSubscription();
                try
                {
                    // Removing a handler that is not attached does nothing. The guard only logs
                    // unexpected failures.
                    _Subscription.DeviceSubscriptionEvent -= (subscription_DeviceSubscriptionEvent);
                }
                catch (Exception ex)
                {
                    log.Error("Error while removing the subscription callback", ex);
                }
                // The subscription object is kept and is disposed only by Dispose.
                Device.RemoveSubscription(_Subscription);
            }
        }


        private void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Subscription values are not applied while a print is in progress and the batch
            // contains CurveConfigurationIndex. In every other case, items the user has not edited
            // take the published values. Mediators and OnDeviceSubscribe are notified either way.
            if (!eventArgs.ItemValueResultCollection.Contains("CurveConfigurationIndex") || !Device.IsPrintInProgress)
                UpdateItemsValueIfNotChanged(eventArgs.ItemValueResultCollection, eventArgs.DiagnosticInfoColleciton);

            // Mediators receive the whole batch, including values that were not applied because
            // items were hot.
            OnSubscribe(eventArgs.StatusCode, eventArgs.ItemValueResultCollection, eventArgs.DiagnosticInfoColleciton);

            //To invoke any Device Subscribe implemented in widget class
            OnDeviceSubscribe(sender, eventArgs);
        }

        /// <summary>
        /// Empty here, and called after the mediators have been notified of each batch.
        /// </summary>
        public virtual void OnDeviceSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            //To be Overridden by other class
        }

        #endregion

        #region Public Methods

        protected void AddDataItem(DataItem bindableDataItem)
        {
            // The subscription happens before the item joins the collection. At that point GetItem
            // returns null, so related items are picked up later by Subscribe().
            if (_Subscription != null && bindableDataItem.Definition is NDDADataItemDefinition && bindableDataItem.Definition.Source!="Screen")
                SubscribeItem(new Item(bindableDataItem.Name));

            // A second item with the same name is ignored. Mediators hear DataItemAdded only for
            // the first one.
            if (!bindableItemCollection.Contains(bindableDataItem.Name))
            {
                // The item is added before the notification, so mediators handling DataItemAdded
                // can already find it with GetItem.
                bindableItemCollection.Add(bindableDataItem);
                OnDataItemAdded(bindableDataItem);
            }
            // Screen items marked UpdateOnWrite get their text reformatted after every
            // subscription batch (see UpdateItemsValueIfNotChangedInternal).
            if (bindableDataItem.Definition.UpdateOnWrite &&
                bindableDataItem.Definition.Source == "Screen")
            {
                if (!RelatedScreenItemMap.Contains(bindableDataItem))
                    RelatedScreenItemMap.Add(bindableDataItem);
            }
        }

        #endregion

        #region Actions

        public virtual bool ExecuteEvent(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
                return false;

            EventSubscriptionDefinition eventSubscriptionDefinition = null;
            // Every request is logged at Info level, including those that end up doing nothing.
            log.Info("Perform operation " + eventName);
            try
            {
                if (Definition.ContainsElement("EventSubscription"))
                {
                    eventSubscriptionDefinition = Definition.GetElement("EventSubscription") as EventSubscriptionDefinition;
                }
                // If the widget has no EventSubscription element, OnFinish and OnClose succeed and
                // every other event fails.
                if (eventSubscriptionDefinition == null)
                {
                    if (eventName == "OnFinish" || eventName == "OnClose")
                        return true;
                }
                if (eventSubscriptionDefinition == null)
                    return false;

                // If the event is not configured, the navigation events OnFinish, OnNext, OnClose
                // and OnSkip succeed by default. Any other event name fails.
                if (!eventSubscriptionDefinition.ContainsElement(eventName))
                {
                    if (eventName == "OnFinish" || eventName == "OnNext" || eventName == "OnClose" || eventName == "OnSkip")
                        return true;
                    else
                        return false;
                }
                // An element of another kind under the event's name fails the event.
                EventDefinition eventDefinition = eventSubscriptionDefinition.GetElement(eventName) as EventDefinition;
                if (eventDefinition == null)
                {
                    return false;
                }
                // A non-matching IncludeIf on the event itself fails the event. The same test on a
                // single operation only skips that operation.
                if (!string.IsNullOrEmpty(eventDefinition.IncludeIf) && !Device.IsFeatureSetMatch(eventDefinition.IncludeIf))
                {
                    return false;
                }
                // Behaviours run in definition order. The first operation that returns false stops
                // the event with false, while an exception in one operation is logged and the loop
                // continues.
                foreach (OperationalDefinition behaviorDefintion in eventDefinition.Children.OfType<OperationalDefinition>())
                {
                    if (behaviorDefintion is PublishStateDefinition)
                    {
                        // PublishState applies the named state from the widget's States element.
                        // It cannot stop the event.
                        PublishState(behaviorDefintion.Name);
                    }
                    if (behaviorDefintion is ExecuteOperationDefinition)
                    {
                        ExecuteOperationDefinition opDefinition = behaviorDefintion as ExecuteOperationDefinition;

                        // An operation whose IncludeIf does not match is skipped, and the loop
                        // moves on to the next behaviour.
                        if (string.IsNullOrEmpty(opDefinition.IncludeIf) || Device.IsFeatureSetMatch(opDefinition.IncludeIf))
                        {
                            try
                            {
                                // When the operation is not registered yet, GetOrCreateOperation
                                // builds it from the device's operationSection. A null result is
                                // skipped.
                                IOperation operation = GetOrCreateOperation(behaviorDefintion.Name);
                                if (operation != null)
                                {
                                    // Device and ResourceProvider are assigned again on every run,
                                    // so the operation always uses the widget's current values.
                                    operation.Device = Device;
                                    operation.ResourceProvider = ResourceProvider;
                                    // While a file transfer or long-running device operation is
                                    // active, no operation is executed. The event returns false,
                                    // and the remaining behaviours are not processed.
                                    if (Device.IsFileTransferOperation.FileTransferOperationStatus || Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus) return false;
                                    bool returnValue = operation.Execute();
                                    if (!returnValue) return returnValue;
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error while performing the operation" + behaviorDefintion.Name, ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error while performing operation " + eventName + " On widget " + Definition.Name, ex);
            }
            // Also returns true when the outer block caught and logged an exception.
            return true;
        }

        public virtual bool ExecuteOperation(string operationName)
        {
            // Unlike ExecuteEvent, this runs no IncludeIf or file-transfer checks. An unknown
            // operation gives false.
            bool returnValue = false;
            try
            {
                IOperation operation = GetOrCreateOperation(operationName);
                if (operation != null)
                {
                    operation.Device = Device;
                    operation.ResourceProvider = ResourceProvider;
                    // The operation's own result is returned unchanged.
                    returnValue = operation.Execute();
                }
            }
            catch (Exception ex)
            {
                log.Error("Error while performing the operation" + operationName, ex);
                // An exception while creating or running the operation counts as failure.
                returnValue = false;
            }
            return returnValue;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Checks if its possible to include based on "IncludeIf" value of a given 
        /// definition element.
        /// </summary>
        /// <param name="elementDefintion">Section Element.</param>
        /// <returns></returns>
        protected bool CanInclude(ElementDefinition elementDefintion)
        {
            // An element with no IncludeIf is always included.
            return IsExpressionMatch(elementDefintion.IncludeIf);
        }

        protected bool IsExpressionMatch(string expression)
        {
            // An empty or null expression counts as a match, so the default for these checks is to
            // include, enable or show.
            if (string.IsNullOrEmpty(expression))
            {
                return true;
            }
            if (Device.IsFeatureSetMatch(expression))
            {
                return true;
            }
            return false;
        }

        protected bool CanEnable(string expression)
        {
            // Uses the same rule as IsExpressionMatch, so an empty EnableIf enables.
            return IsExpressionMatch(expression);
        }

        protected bool CanVisible(string expression)
        {
            // Uses the same rule, so an empty VisibleIf shows.
            return IsExpressionMatch(expression);
        }

        /// <summary>
        /// Checks if the item can be enabled.
        /// </summary>
        /// <param name="controlState"></param>
        /// <returns></returns>
        protected bool CanEnable(ControlStateDefinition controlState)
        {
            // Passes the state's EnableIf to the expression check.
            return CanEnable(controlState.EnableIf);
        }

        /// <summary>
        /// Checks if the widget and its items can be visible or not.
        /// </summary>
        /// <param name="controlState">Items Definition.</param>
        /// <returns>true if passed every condition check in widget and its items.</returns>
        protected bool CanVisible(ControlStateDefinition controlState)
        {
            // Passes the state's VisibleIf to the expression check.
            return CanVisible(controlState.VisibleIf);
        }

        protected void SyncUIWithDevice()
        {
            // Whether the screen is filled synchronously or asynchronously depends on the widget
            // definition.
            if (Definition.IsReadAsync)
                RefreshAsync();
            else
                RefreshSync();
        }

        protected void ClearWidget()
        {
            // Stops publishing and unregisters, then empties the item collection. The items are
            // not disposed and their handlers are not detached here.
            UnSubscribe();
            bindableItemCollection.Clear();
        }

        public void OnBeforeWriteDataItems(ItemValueCollection dataItems)
        {
            // Lets callers raise the before-write notification without writing anything.
            OnBeforeWrite(dataItems);
        }

        public void AddFeature(string name)
        {
            // The name is added once. Any added feature marks the widget as belonging to a
            // feature.
            if (!_FeatureList.Contains(name))
            {
                _FeatureList.Add(name);
                _isBelongToFeature = true;
            }
        }

        public void AddFeatures(List<string> names)
        {
            foreach (string name in names)
            {
                // Duplicates within the list, or of names already added, are skipped by
                // AddFeature.
                AddFeature(name);
            }
        }

        public void ResetFeatureList()
        {
            // Only the names are cleared, and the flag set by AddFeature stays as it was.
            _FeatureList.Clear();
        }

        public void AddFeatureByExpression(string expression)
        {
            if (!string.IsNullOrEmpty(expression))
            {
                // The parser supplies the feature names found in the expression. Each one is added
                // once.
                ExpressionParser parser = new ExpressionParser(expression);
                AddFeatures(parser.FeatureList);
            }
        }
        #endregion
        #region For PestControl
        public DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            if (!string.IsNullOrWhiteSpace(dataItemName))
            {
                // For this item, the unit definition is set to the current batch unit before the
                // bound item is created, so the item is built with that unit.
                if (dataItemName == "DiscreteBatchCurrentTotal")
                {
                    var dataitem = Context.Device.GetDataItemDefinition(dataItemName);
                    if (dataitem != null)
                    {
                        // The unit definition is changed only when this item's Unit is named
                        // fillTargetUnit.
                        if (dataitem.Unit == "fillTargetUnit")
                        {
                            var unitItem = Context.Device.GetDataItemDefinition("fillTargetUnit") as PVUnitDataItemDefinition;
                            if (unitItem != null)
                            {
                                // The value comes from the device's current discrete batch unit.
                                unitItem.Value = Context.Device.GetDiscreteBatchCurrentUnit();
                            }
                        }
                    }
                }

                IDataItem dataItem = null;
                // An existing item is returned as it is. The subscribe call does nothing when the
                // item is already subscribed.
                if (bindableItemCollection.Contains(dataItemName))
                {
                    dataItem = bindableItemCollection[dataItemName];
                    SubscribeItem(new Item(dataItemName));
                    return dataItem as Client.DataItem;
                }

                try
                {
                    // The device builds the item from its definition. A null result is logged and
                    // returned as null.
                    dataItem = Device.CreateBindableDataItem(dataItemName);
                    if (dataItem == null)
                    {
                        log.Error("Error while creating BindableDataItem" + dataItemName);
                        return null;
                    }
                    // If the created item is not a Client.DataItem, attaching the handlers fails,
                    // the error is logged, and the method returns null.
                    Client.DataItem bindableItem = dataItem as Client.DataItem;
                    // Handlers are attached only when the item is created here. Dispose detaches
                    // them.
                    bindableItem.UserChangedDataItem += (DataItem_UserChangedDataItem);
                    bindableItem.DeviceValueChanged += (DataItem_DeviceValueChanged);
                    // AddDataItem subscribes the item where its source allows, stores it and
                    // notifies the mediators.
                    AddDataItem(bindableItem);
                    return dataItem as Client.DataItem;
                }
                catch (Exception ex)
                {
                    log.Error("Error while creating BindableDataItem", ex);
                }
            }
            return null;
        }

        private void DataItem_DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Forwards each device value change of a created item to every mediator.
            OnDeviceValueChanged(eventArgs);
        }

        private void DataItem_UserChangedDataItem(object sender, DataItemEventArgs eventArgs)
        {
            try
            {
                // All mediators share one try block, so a throwing mediator stops the rest from
                // hearing about the edit.
                foreach (IWidgetMediator mediator in _WidgetMediators)
                {
                    mediator.UserValueChanged(sender, eventArgs);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error on updating user value changed ", ex);
            }
        }

        public bool IsItemExists(string itemName)
        {
            // True only for items in the bound collection, whether or not they are subscribed.
            return bindableItemCollection.Contains(itemName);
        }

        public bool IsItemVisible(string itemName)
        {
            // An unknown name gives false, the same answer as for a hidden item.
            if (bindableItemCollection.Contains(itemName))
            {
                var dataItem = bindableItemCollection[itemName] as Client.DataItem;
                if (dataItem != null)
                    return dataItem.Visible;
            }
            return false;
        }

        public bool IsItemEnabled(string itemName)
        {
            // An unknown name gives false, the same answer as for a disabled item.
            if (bindableItemCollection.Contains(itemName))
            {
                var dataItem = bindableItemCollection[itemName] as Client.DataItem;
                if (dataItem != null)
                    return dataItem.Enabled;
            }
            return false;
        }

        public void SetUserValue(string name, object value)
        {
            // Unknown names are ignored.
            if (bindableItemCollection.Contains(name))
            {
                var dataItem = bindableItemCollection[name] as Client.DataItem;
                if (dataItem != null)
                    dataItem.SetUserValue(value);
            }
        }
        public object GetValue(string itemName)
        {
            if (bindableItemCollection.Contains(itemName))
            {
                var dataItem = bindableItemCollection[itemName] as Client.DataItem;
                // Gives null both for an unknown name and for an item whose value is null.
                if (dataItem != null && dataItem.Value != null)
                    return dataItem.Value;
            }
            return null;
        }
        public void SetValue(string name, object value)
        {
            if (bindableItemCollection.Contains(name))
            {
                var dataItem = bindableItemCollection[name] as Client.DataItem;
                // Unknown names are ignored.
                if (dataItem != null)
                    dataItem.SetValue(value);
            }
        }

        public virtual void OnWidgetLoaded()
        {
            // Only mediators that are named in the Mediators element and registered are called, in
            // definition order.
            var mediatorCollection = GetWidgetMediatorCollection();
            foreach (IWidgetMediator mediator in mediatorCollection)
            {
                mediator.OnWidgetLoaded();
            }
        }

        public void WidgetActivate()
        {
            // Same selection and order as OnWidgetLoaded.
            foreach (IWidgetMediator mediator in GetWidgetMediatorCollection())
            {
                mediator.OnWidgetActivate();
            }
        }

        public void WidgetDeactivate()
        {
            // Same selection and order as OnWidgetLoaded.
            foreach (IWidgetMediator mediator in GetWidgetMediatorCollection())
            {
                mediator.OnWidgetDeactivate();
            }
        }

        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            if (sourceValue != null)
            {
                // Convert.ChangeType throws for values that cannot become T, for example
                // ConvertTo<int>("abc"). GetValue<T> and IsValueEquals catch this, but the
                // ordering helpers below do not.
                return (T)Convert.ChangeType(sourceValue, typeof(T));
            }
            // A null value converts the number 0 instead. For example, ConvertTo<bool>(null) is
            // false and ConvertTo<string>(null) is "0".
            return (T)Convert.ChangeType(0, typeof(T));
        }

        public T GetValue<T>(string itemName) where T : IConvertible
        {
            try
            {
                if (IsItemExists(itemName))
                {
                    var dataItem = GetItem(itemName);
                    // Converts the item's current value, which may be a user edit rather than the
                    // device value.
                    return ConvertTo<T>(dataItem.Value);
                }
            }
            catch (Exception ex)
            {
                log.Warn("Item not exist to get the value--- public T GetValue<T>(string itemName) where T : IConvertible{ } in DeviceWidget.cs", ex);
            }
            // A missing item or a failed conversion gives the converted 0 and logs a warning.
            return ConvertTo<T>(0);
        }

        public bool IsValueEquals<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            try
            {
                // Converts the item value to T before comparing. For example, an item holding the
                // string "2" equals the int 2.
                if (IsItemExists(itemName))
                {
                    var dataItem = GetItem(itemName);
                    if (dataItem != null)
                        return value.CompareTo(ConvertTo<T>(dataItem.Value)) == 0;
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
                return false;
            }
        }

        public bool IsValueNotEquals<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // Also true when the item does not exist or the comparison throws, because
            // IsValueEquals returns false in those cases.
            return !IsValueEquals(itemName, value);
        }

        public bool IsValueGreaterThan<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // A missing item gives false, so the greater-than helpers then do nothing.
            if (IsItemExists(itemName))
            {
                var dataItem = GetItem(itemName);
                // value.CompareTo(item) < 0 means the item value is greater. For example, an item
                // of 5 and a value of 3 give true.
                return value.CompareTo(ConvertTo<T>(dataItem.Value)) < 0;
            }
            return false;
        }

        public bool IsValueGreaterThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            if (IsItemExists(itemName))
            {
                var dataItem = GetItem(itemName);
                // True when the item value is at least the given value. For example, an item of 3
                // and a value of 3 give true.
                return value.CompareTo(ConvertTo<T>(dataItem.Value)) <= 0;
            }
            return false;
        }

        public bool IsValueLessorThan<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // A missing item gives false.
            if (IsItemExists(itemName))
            {
                var dataItem = GetItem(itemName);
                // True when the item value is below the given value. For example, an item of 2 and
                // a value of 3 give true.
                return value.CompareTo(ConvertTo<T>(dataItem.Value)) > 0;
            }
            return false;
        }

        public bool IsValueLessorThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            if (IsItemExists(itemName))
            {
                var dataItem = GetItem(itemName);
                // True when the item value is at most the given value. For example, an item of 4
                // and a value of 4 give true.
                return value.CompareTo(ConvertTo<T>(dataItem.Value)) >= 0;
            }
            return false;
        }

        public void DisableIfValueEqualsTo<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            // Acts only when the condition holds, and otherwise leaves the listed items as they
            // are. The EnableOrDisable and ShowOrHide variants act either way.
            if (IsValueEquals(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfValueNotEqualsTo<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            // A missing item or a failed conversion counts as not equal, so the listed items are
            // disabled in those cases too.
            if (!IsValueEquals(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            // A missing item gives false, so nothing is disabled.
            if (IsValueGreaterThanOrEqualTo(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThanOrEqualTo(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfValueGreaterThan<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            // For example, an item of 5 with a value of 3 disables the listed items.
            if (IsValueGreaterThan(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfValueLessorThan<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThan(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void EnableIfValueEqualsTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            // Enables the listed items only on a match. On no match their state is left as it is.
            if (IsValueEquals(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfValueNotEqualsTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            // A missing item also counts as not equal, so the listed items are enabled.
            if (!IsValueEquals(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThanOrEqualTo(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThanOrEqualTo(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfValueGreaterThan<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThan(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfValueLessorThan<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThan(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void ShowIfValueEqualsTo<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            // Shows only. Hidden items regain visibility, but not their cleared hot flags.
            if (IsValueEquals(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfValueNotEqualsTo<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            // A missing item counts as not equal, so the listed items are shown.
            if (!IsValueEquals(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThanOrEqualTo(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThanOrEqualTo(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfValueGreaterThan<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThan(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfValueLessorThan<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThan(itemName, value))
                ShowItems(toShowItemList);
        }

        public void HideIfValueEqualsTo<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            // Hiding clears the hot flags of the listed items, so their pending edits are not
            // written.
            if (IsValueEquals(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfValueNotEqualsTo<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            // A missing item counts as not equal, so the listed items are hidden and lose their
            // edits.
            if (!IsValueEquals(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThanOrEqualTo(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThanOrEqualTo(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfValueGreaterThan<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThan(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfValueLessorThan<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThan(itemName, value))
                HideItems(toHideItemList);
        }

        public void DisableIfDeviceValueEqualsTo<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            // The test is made by Device on the item name, not on this widget's bound item.
            if (Device.IsDeviceValueEqualsTo(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfDeviceValueNotEqualsTo<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            // The negated device test. Whatever makes the equality test false leads to disabling.
            if (!Device.IsDeviceValueEqualsTo(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfDeviceValueGreaterThan<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueGreaterThan(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfDeviceValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueGreaterThanOrEqualTo(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfDeviceValueLessorThan<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueLessorThan(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void DisableIfDeviceValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueLessorThanOrEqualTo(itemName, value))
                DisableItems(toDisableItemList);
        }

        public void EnableIfDeviceValueEqualsTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueEqualsTo(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableItemsIfDeviceValueNotEqualsTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            // Same pattern as the other device-value enablers, with the equality test negated.
            if (!Device.IsDeviceValueEqualsTo(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfDeviceValueGreaterThan<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueGreaterThan(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfDeviceValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueGreaterThanOrEqualTo(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfDeviceValueLessorThan<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueLessorThan(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void EnableIfDeviceValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueLessorThanOrEqualTo(itemName, value))
                EnableItems(toEnableItemList);
        }

        public void HideIfDeviceValueEqualsTo<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueEqualsTo(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfDeviceValueNotEqualsTo<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (!Device.IsDeviceValueEqualsTo(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfDeviceValueGreaterThan<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueGreaterThan(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfDeviceValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueGreaterThanOrEqualTo(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfDeviceValueLessorThan<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueLessorThan(itemName, value))
                HideItems(toHideItemList);
        }

        public void HideIfDeviceValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueLessorThanOrEqualTo(itemName, value))
                HideItems(toHideItemList);
        }

        public void ShowIfDeviceValueEqualsTo<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueEqualsTo(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfDeviceValueNotEqualsTo<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (!Device.IsDeviceValueEqualsTo(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfDeviceValueGreaterThan<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueGreaterThan(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfDeviceValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueGreaterThanOrEqualTo(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfDeviceValueLessorThan<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueLessorThan(itemName, value))
                ShowItems(toShowItemList);
        }

        public void ShowIfDeviceValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            if (Device.IsDeviceValueLessorThanOrEqualTo(itemName, value))
                ShowItems(toShowItemList);
        }

        public void EnableOrDisableIfValueEqualsTo<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            // Exactly one branch runs, so every listed item ends either enabled or disabled.
            if (IsValueEquals(itemName, value))
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void EnableOrDisableIfValueNotEqualsTo<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            // A missing item counts as not equal here, so the listed items are enabled.
            if (!IsValueEquals(itemName, value))
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void EnableOrDisableIfValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThanOrEqualTo(itemName, value))
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void EnableOrDisableItemsIfItemValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThanOrEqualTo(itemName, value))
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void EnableOrDisableIfValueGreaterThan<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThan(itemName, value))
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void EnableOrDisableIfValueLessorThan<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThan(itemName, value))
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void EnableOrDisableItems(bool value, params string[] toEnableOrDisableItemList)
        {
            // Sets all listed items to one state from the flag.
            if (value)
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void ShowOrHideGroups(bool value, params string[] toShowOrHideGroupList)
        {
            // Hiding goes through HideGroup, so the groups' item edits are discarded.
            if (value)
                ShowGroups(toShowOrHideGroupList);
            else
                HideGroups(toShowOrHideGroupList);
        }

        public void ShowOrHideItems(bool value, params string[] toShowOrHideItemList)
        {
            // Hiding clears the hot flags of the listed items.
            if (value)
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void ShowOrHideIfValueEqualsTo<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            // Exactly one branch runs. A missing item hides the listed items.
            if (IsValueEquals(itemName, value))
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void ShowOrHideIfValueNotEqualsTo<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            // A missing item counts as not equal, so the listed items are shown.
            if (!IsValueEquals(itemName, value))
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void ShowOrHideIfValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThanOrEqualTo(itemName, value))
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void ShowOrHideIfValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThanOrEqualTo(itemName, value))
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void ShowOrHideIfValueGreaterThan<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            if (IsValueGreaterThan(itemName, value))
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void ShowOrHideIfValueLessorThan<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            if (IsValueLessorThan(itemName, value))
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void EnableOrDisableIfValueMatchOne<T>(string itemName, T[] values, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            // Enables when the item equals any of the given values, and disables otherwise.
            if (IsValuesEqualsTo(itemName, values))
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void EnableOrDisableIfValueNotMatchOne<T>(string itemName, T[] values, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            // The inverse of EnableOrDisableIfValueMatchOne.
            if (IsValuesEqualsTo(itemName, values))
                DisableItems(toEnableOrDisableItemList);
            else
                EnableItems(toEnableOrDisableItemList);
        }

        public void EnableOrDisableIfDeviceValueEqualsTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            // Uses the device-side test instead of the bound item's value.
            if (Device.IsDeviceValueEqualsTo(itemName, value))
                EnableItems(toEnableItemList);
            else
                DisableItems(toEnableItemList);
        }

        public bool IsValuesEqualsTo<T>(string itemName, params T[] values) where T : IConvertible, IComparable
        {
            bool isMatch = false;
            if (IsItemExists(itemName))
            {
                var dataItem = GetItem(itemName);
                // The conversion is not guarded here, so an unconvertible item value throws to the
                // caller.
                T itemValue = ConvertTo<T>(dataItem.Value);
                foreach (T value in values)
                {
                    // True if any value matches. An empty array gives false, so the "not match"
                    // helpers then enable or show.
                    if (value.CompareTo(itemValue) == 0)
                        isMatch = true;
                }
                return isMatch;
            }
            return false;
        }

        public void ShowOrHideIfValueMatchAny<T>(string itemName, T[] values, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            // For example, values {1, 2} and an item of 2 show the listed items, while an item of
            // 3 hides them.
            if (IsValuesEqualsTo(itemName, values))
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void ShowOrHideIfNotValueMatchAny<T>(string itemName, T[] values, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            // The inverse of ShowOrHideIfValueMatchAny. A missing item shows the listed items.
            if (IsValuesEqualsTo(itemName, values))
                HideItems(toShowOrHideItemList);
            else
                ShowItems(toShowOrHideItemList);
        }

        public void EnableOrDisableIfValueBetween<T>(string itemName, T lowerRange, T upperRange, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable
        {
            // For example, a range of 1 to 10 enables the listed items for an item of 10 and
            // disables them for 0.
            if (IsValueWithInRange(itemName, lowerRange, upperRange))
                EnableItems(toEnableOrDisableItemList);
            else
                DisableItems(toEnableOrDisableItemList);
        }

        public void ShowOrHideIfValueBetween<T>(string itemName, T lowerRange, T upperRange, params string[] toShowOrHideItemList) where T : IConvertible, IComparable
        {
            // Uses the inclusive range test. A missing item hides the listed items.
            if (IsValueWithInRange(itemName, lowerRange, upperRange))
                ShowItems(toShowOrHideItemList);
            else
                HideItems(toShowOrHideItemList);
        }

        public void ShowIfValueMatchAny<T>(string itemName, T[] values, params string[] toShowItemList) where T : IConvertible, IComparable
        {
            // Shows on any match and changes nothing otherwise.
            if (IsValuesEqualsTo(itemName, values))
                ShowItems(toShowItemList);
        }

        public void HideIfValueMatchAny<T>(string itemName, T[] values, params string[] toHideItemList) where T : IConvertible, IComparable
        {
            // Hides on any match, which also clears the listed items' hot flags.
            if (IsValuesEqualsTo(itemName, values))
                HideItems(toHideItemList);
        }

        public void EnableOrDisableGroupsIfValueEqualsTo<T>(string itemName, T value, params string[] toEnableOrDisableGroupList) where T : IConvertible, IComparable
        {
            // Group enabling goes through EnableGroup, so only the filtered children of each group
            // are enabled.
            if (IsValueEquals(itemName, value))
                EnableGroups(toEnableOrDisableGroupList);
            else
                DisableGroups(toEnableOrDisableGroupList);
        }

        public void EnableOrDisableGroupsIfDeviceValueEqualsTo<T>(string itemName, T value, params string[] toEnableOrDisableGroupList) where T : IConvertible, IComparable
        {
            // The device-side test chooses between EnableGroups and DisableGroups.
            if (Device.IsDeviceValueEqualsTo(itemName, value))
                EnableGroups(toEnableOrDisableGroupList);
            else
                DisableGroups(toEnableOrDisableGroupList);
        }

        public void ShowOrHideGroupsIfValueEqualsTo<T>(string itemName, T value, params string[] toShowOrHideGroupList) where T : IConvertible, IComparable
        {
            // Hiding goes through HideGroup, which discards the groups' item edits.
            if (IsValueEquals(itemName, value))
                ShowGroups(toShowOrHideGroupList);
            else
                HideGroups(toShowOrHideGroupList);
        }

        public void ShowOrHideGroupsIfValueNotEqualsTo<T>(string itemName, T value, params string[] toShowOrHideGroupList) where T : IConvertible, IComparable
        {
            // A missing item counts as not equal, so the groups are shown.
            if (!IsValueEquals(itemName, value))
                ShowGroups(toShowOrHideGroupList);
            else
                HideGroups(toShowOrHideGroupList);
        }

        public void EnableIfValueMatchOne<T>(string itemName, T[] values, params string[] toEnableItemList) where T : IConvertible, IComparable
        {
            // Enables on any match and changes nothing otherwise.
            if (IsValuesEqualsTo(itemName, values))
                EnableItems(toEnableItemList);
        }

        public void DisableIfValueMatchOne<T>(string itemName, T[] values, params string[] toDisableItemList) where T : IConvertible, IComparable
        {
            // Disables on any match and changes nothing otherwise.
            if (IsValuesEqualsTo(itemName, values))
                DisableItems(toDisableItemList);
        }

        public bool IsValueWithInRange<T>(string itemName, T lowerRange, T upperRange) where T : IConvertible, IComparable
        {
            if (IsItemExists(itemName))
            {
                // Missing items were already handled by the check above, so GetItem finds the item
                // here.
                var dataItem = GetItem(itemName);
                T itemValue = ConvertTo<T>(dataItem.Value);
                // Both bounds are inclusive. For example, with a range of 1 to 10, item values 1
                // and 10 are both within range.
                if (lowerRange.CompareTo(itemValue) <= 0 && upperRange.CompareTo(itemValue) >= 0)
                    return true;
                return false;
            }
            return false;
        }

        public virtual void Cleanup()
        {
            // Only stops and unregisters the subscription. Items, mediators and operations stay
            // until Dispose.
            UnSubscribe();
        }

        public void SetObject(string key, object value)
        {
            if (_ObjectCollections != null)
            {
                // Existing keys are overwritten. Values that implement IDisposable are disposed
                // with the widget.
                _ObjectCollections[key] = value;
            }
        }

        public object GetObject(string key)
        {
            // A missing key gives null, the same as a key stored with a null value.
            if (_ObjectCollections.ContainsKey(key))
            {
                return _ObjectCollections[key];
            }
            return null;
        }

        /// <summary>
        /// Empty here. Being virtual, it lets a derived widget react to named states.
        /// </summary>
        public virtual void SetState(string stateName)
        {
        }

        public virtual void SetControlState(string itemName, bool value)
        {
            // Sets Enabled on the first control registered under the name. Unknown names are
            // ignored.
            var control = GetControl(itemName);
            if (control != null)
            {
                control.Enabled = value;
            }
        }

        /// <summary>
        /// Empty here, and a derived widget can override it.
        /// </summary>
        public virtual void Launchusecase(string UseCase)
        {
        }

        public bool LaunchUseCaseforAlert(string UseCase, string target)
        {
            // Returns true for any input.
            return true;
        }
        #endregion
        /// <summary>
        /// Publishes the state.
        /// </summary>
        /// <param name="stateName"></param>
        public void PublishState(string stateName)
        {
            // Needs Definition. A missing States element, or one of another type, is logged at
            // Info level and nothing changes.
            StatesDefinition statesDefinition = Definition.GetElement("States") as StatesDefinition;
            if (statesDefinition == null)
            {
                log.Info("Could not get states defintion " + stateName + " on widget " + Definition.Name);
                return;
            }
            StateDefinition stateDefinition = statesDefinition.GetElement(stateName) as StateDefinition;
            if (stateDefinition == null)
            {
                log.Info("Could not get state defintion " + stateName + " on widget " + Definition.Name);
                return;
            }

            // Only the child StateDefinition elements of the named state are applied, in
            // definition order.
            foreach (StateDefinition state in stateDefinition.Children.OfType<StateDefinition>())
            {
                // States whose IncludeIf does not match the device are skipped.
                if (CanInclude(state))
                {
                    // Item states target bound items by name. Every other state kind targets a
                    // control of the same name.
                    if (state is ItemStateDefinition)
                    {
                        var item = GetItem(state.Name);
                        if (item != null)
                        {
                            // A state changes only the properties it mentions, so items can keep
                            // their current visibility while their enabled state changes.
                            if (state.IsEnableMentioned) item.Enabled = state.Enabled;
                            if (state.IsVisibleMentioned) item.Visible = state.Visible;
                        }
                    }
                    else
                    {
                        // Uses the first control registered under the state's name.
                        IProLinkControl control = GetControl(state.Name);
                        if (control != null)
                        {
                            if (state.IsEnableMentioned) control.Enabled = state.Enabled;
                            if (state.IsVisibleMentioned) control.Visible = state.Visible;
                        }
                    }
                }
            }
        }

        public void Close()
        {
            // Mediators are told before the subscription stops, so they can still read current
            // values.
            foreach (var mediator in MediatorCollection)
            {
                mediator.BeforeCloseWidget();
            }
            // UnSubscribe keeps the subscription object. Dispose is what releases it.
            UnSubscribe();
            // Runs after publishing has stopped, so no new batch can re-enable filtering while the
            // loop runs.
            foreach (var bindableDataItem in bindableItemCollection.OfType<DataItem>())
            {
                try
                {
                    var bindableEnumDataItem = bindableDataItem as EnumDataItem;
                    if (bindableEnumDataItem != null)
                    {
                        // Enum items stop filtering their entries by subscription data once the
                        // widget closes.
                        bindableEnumDataItem.Enumeration.IsIncludeIfSubscriptionActive = false;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured in DeviceWidget:: Close(): " + ex.Message);
                }
            }
        }

        #region Event Handlers
        /// <summary>
        /// Show help from the widget.
        /// </summary>
        /// <param name="text">Text to add to the widget.</param>
        public event HelpTextChangedDelegate HelpTextChanged;
        public void ShowControlHelp(string text)
        {
            // With no handler attached, the request is dropped.
            if (HelpTextChanged != null)
            {
                HelpTextChanged.Invoke(text);
            }
        }
       
        /// <summary>
        /// To Show Control label
        /// </summary>
        /// <param name="text">Text to be added to label.</param>
        public event HelpLabelChangedDelegate HelpLabelChanged;
        public void ShowControlLabel(string text)
        {
            // With no handler attached, the label request is dropped.
            if (HelpLabelChanged != null)
            {
                HelpLabelChanged.Invoke(text);
            }
        }

        /// <summary>
        /// Raises the request to save the widget as PDF.
        /// </summary>
        public void SaveToPDF()
        {
            // With no handler attached, nothing happens.
            if (SaveAsPDF != null)
            {
                SaveAsPDF.Invoke();
            }
        }

        public event SaveToPDFDelegate SaveAsPDF;
        /// <summary>
        /// Event trigger for print existing widget data
        /// </summary>
        public void Print()
        {
            // With no handler attached, nothing happens.
            if (OnPrint != null)
            {
                OnPrint.Invoke();
            }
        }
       
        public event PrintDelegate OnPrint;

        #endregion
        #region Methods

        public void OnNext()
        {
            // Walks MediatorCollection, so mediators registered only through the IWidgetMediator
            // overload are included as well.
            foreach (var mediator in MediatorCollection)
            {
                mediator.OnNext();
            }
            
        }
        public void OnSkip()
        {
            // Same set of mediators as OnNext, with each one's OnSkip called in order.
            foreach (var mediator in MediatorCollection)
            {
                mediator.OnSkip();
            }
        }
        public void OnBack()
        {
            // Same set of mediators as OnNext, with each one's OnBack called in order.
            foreach (var mediator in MediatorCollection)
            {
                mediator.OnBack();

            }

        }
        public void OnFinish()
        {
            foreach (var mediator in MediatorCollection)
            {
                // Each mediator gets BeforeCloseWidget right before its own OnFinish, not all at
                // once.
                mediator.BeforeCloseWidget();
                mediator.OnFinish();
            }
        }

        public void OnCancel()
        {
            foreach (var mediator in MediatorCollection)
            {
                // Same per-mediator pairing as OnFinish: each mediator gets BeforeCloseWidget,
                // then its own OnCancel.
                mediator.BeforeCloseWidget();
                mediator.OnCancel();
            }
        }

        public void CancelChanges()
        {
            foreach (var bindableItem in bindableItemCollection.OfType<DataItem>())
            {
                // Only edited items with a known device value are reverted. Edited items without
                // one stay hot.
                if (bindableItem.IsHot && bindableItem.DeviceValue != null)
                {
                    // The flag is cleared after SetValue, so the item ends up not hot whatever
                    // SetValue did to it.
                    bindableItem.SetValue(bindableItem.DeviceValue);
                    bindableItem.IsHot = false;
                }
            }
        }
        #endregion
        public void Dispose()
        {
            // The finalizer call is suppressed because the cleanup has already run.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose our resources
        /// </summary>
        /// <param name="isDisposable"></param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (_Subscription != null)
            {
                // The handler is detached before the subscription is removed and disposed. The
                // field is then set to null, so the null-guarded subscription methods do nothing
                // afterwards.
                _Subscription.DeviceSubscriptionEvent -= (subscription_DeviceSubscriptionEvent);
                // The device drops the subscription before it is disposed, so nothing is left
                // registered with the device.
                Device.RemoveSubscription(_Subscription);
                _Subscription.Dispose();
                _Subscription = null;
            }
            if (bindableItemCollection != null)
            {
                // Removing a handler that was never attached does nothing. Items not created by
                // GetOrCreateBindableDataItem are therefore handled the same way.
                foreach (var bindableItem in bindableItemCollection)
                {
                    if (bindableItem != null)
                    {
                        var bindableDataItem = bindableItem as DataItem;
                        if (bindableDataItem != null)
                        {
                            bindableDataItem.UserChangedDataItem -= (DataItem_UserChangedDataItem);
                            bindableDataItem.DeviceValueChanged -= (DataItem_DeviceValueChanged);
                            bindableDataItem.Dispose();
                        }
                    }
                }
                bindableItemCollection.Clear();
                // After this, GetItem and other methods that check the collection for null return
                // as if the widget had no items.
                bindableItemCollection = null;
            }

            if (RelatedItemToBindableItemMap != null)
            {
                foreach (var item in RelatedItemToBindableItemMap)
                {
                    if (item.Value != null)
                    {
                        // Each map value is a List of items, so this cast does not dispose the
                        // related items. Those items are disposed through the bound collection
                        // above.
                        var disposable = item.Value as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            if (RelatedScreenItemMap != null)
            {
                RelatedScreenItemMap.Clear();
                RelatedScreenItemMap = null;
            }

            if (MediatorCollection != null)
            {
                // The collection is disposed and set to null, after the items and their handlers
                // are gone.
                MediatorCollection.Dispose();
                MediatorCollection = null;
            }

            if (OperationCollection != null)
            {
                OperationCollection.Dispose();
                OperationCollection = null;
            }

            if (Definition != null)
            {
                // The definition is disposed after the mediators and operations that may hold it.
                Definition.Dispose();
                Definition = null;
            }

            if (_WidgetMediators != null)
            {
                _WidgetMediators.Clear();
                // Set to null, so the read and subscribe notifiers that check for null return
                // quietly.
                _WidgetMediators = null;
            }

            if (_ObjectCollections != null)
            {
                foreach (var objectItem in _ObjectCollections)
                {
                    if (objectItem.Value != null)
                    {
                        var disposable = objectItem.Value as IDisposable;
                        if (disposable != null)
                        {
                            // Only values that implement IDisposable are disposed. The dictionary
                            // is then emptied but kept.
                            disposable.Dispose();
                        }
                    }
                }
                _ObjectCollections.Clear();
            }

            if (_ControlDictionary != null)
            {
                foreach (var controlItem in _ControlDictionary)
                {
                    foreach (var subControlItem in controlItem.Value)
                    {
                        if (subControlItem != null)
                        {
                            var disposable = subControlItem as IDisposable;
                            if (disposable != null)
                            {
                                // Controls that implement IDisposable are disposed. The dictionary
                                // is then emptied but kept.
                                disposable.Dispose();
                            }
                        }
                    }
                }
                _ControlDictionary.Clear();
            }

            if (operation != null)
            {
                operation.Dispose();
                operation = null;
            }    

            if (_FeatureList != null)
            {
                _FeatureList.Clear();
                _FeatureList = null;
            }

            // Clearing the event fields drops every handler, so later Print or SaveToPDF calls do
            // nothing.
            OnPrint = null;
            SaveAsPDF = null;
            ResourceProvider = null;
            Definition = null;

        }

    }
}
