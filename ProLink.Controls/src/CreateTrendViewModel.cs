/*
 * View model for creating a trend graph of device variables. The constructor builds a tree of
 * variable groups from the device configuration. Initialize then sets the subscription interval
 * from the device baud rate and wires events: subscription results go to TrendGraphControl, and
 * variables added to or removed from the graph are subscribed or unsubscribed on the device
 * widget. TrendGraphControl1 must be assigned before Initialize, because Initialize dereferences
 * it. PublishingRate is shared state: a value above zero lets updates reach the graph, and it is
 * reapplied as the interval whenever a variable is added. UnsubscribeLanguageChange detaches the
 * language handler that Initialize attached.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Infrastructure;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using NLog;

namespace ProLink.Controls
{
    public class CreateTrendViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// This value is compared with Identity.DeviceTypeCode to switch on the Neptune-specific
        /// visibility and service-port behaviour.
        /// </summary>
        private const int NeptuneDeviceTypeCode = 24;

        #region IDeviceWidget

        /// <summary>
        /// The <see cref="IDeviceWidget" /> instance
        /// </summary>
        private readonly IDeviceWidget _IDeviceWidget;
        #endregion
        /// <summary>
        /// The top-level tree nodes, one for each non-empty device group; each node's Tag holds its
        /// Group.
        /// </summary>
        private ObservableCollection<LogVariableViewModel> _GroupCollection = new ObservableCollection<LogVariableViewModel>();

        /// <summary>
        /// The <see cref="TrendGraphControl" />
        /// </summary>
        private TrendGraphControl _TrendGraphControl;
        /// <summary>
        /// The <see cref="Dictionary{TimeUnitTypeInfo, String}" />
        /// </summary>
        private Dictionary<TimeUnitTypeInfo, string> _TimeUnitType;

        /// <summary>
        /// Passed to SetSubscribeInterval. Values above zero allow graph updates; it starts at 1
        /// until Initialize or UpdatePublishRate changes it.
        /// </summary>
        private int _PublishingRate = 1;

        private Visibility _isNeptune = Visibility.Collapsed;

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        private bool _isNeptuneServicePort;

        /// <summary>
        /// Gets or sets the GroupCollection
        /// </summary>
        public ObservableCollection<LogVariableViewModel> GroupCollection
        {
            get { return _GroupCollection; }
            set { _GroupCollection = value; }
        }

        /// <summary>
        /// Gets or sets the TrendGraphControl1
        /// </summary>
        public TrendGraphControl TrendGraphControl1
        {
            get { return _TrendGraphControl; }
            set { _TrendGraphControl = value; }
        }

        /// <summary>
        /// Gets or sets the TimeUnitType
        /// </summary>
        public Dictionary<TimeUnitTypeInfo, string> TimeUnitType
        {
            get { return _TimeUnitType; }
            set { _TimeUnitType = value; }
        }

        public int PublishingRate
        {
            get { return _PublishingRate; }
            set
            {
                _PublishingRate = value;
                OnPropertyChanged("PublishingRate");
            }
        }

        public bool isNeptuneServicePort
        {
            get
            {
                // Because && binds tighter than ||, this is true for a Neptune device with the
                // IsServicePort feature, or for any device whose features match simulation or
                // offline. Once set, the getter keeps returning true, and it raises no change
                // notification itself.
                if (((Device)_IDeviceWidget.Device).Identity.DeviceTypeCode == NeptuneDeviceTypeCode && _IDeviceWidget.Device.IsFeatureEnabled("IsServicePort") || _IDeviceWidget.Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                    _isNeptuneServicePort = true;
                return _isNeptuneServicePort;
            }
            set
            {
                _isNeptuneServicePort = value;
                OnPropertyChanged("isNeptuneServicePort");
            }
        }
        public Visibility isNeptune
        {
            get
            {
                // This latches the same way: once the device type matches, the getter returns
                // Visible until the setter changes the value.
                if (((Device) _IDeviceWidget.Device).Identity.DeviceTypeCode == NeptuneDeviceTypeCode)
                    _isNeptune = Visibility.Visible;
                return _isNeptune;
            }
            set
            {
                _isNeptune = value;
                OnPropertyChanged("isNeptune");
            }
        }

        /// <summary>
        /// SensorIndexModels appends to this list and never clears it, so calling that method twice
        /// gives four entries.
        /// </summary>
        private List<string> lstSensorIndexModels=new List<string>();
        public List<string> LstSensorIndexModels
        {
            get { return lstSensorIndexModels; }
            set { lstSensorIndexModels = value; }
        }


        /// <summary>
        /// Builds two labels, the first for sensor 1 and the second for sensor 2. In service-port
        /// mode it reads both sensor types by temporarily switching SensorIndexSP. For example,
        /// with index "0" it reads type A, writes "1", reads type B, then writes "0" back, giving
        /// "Sensor1 text-A" and "Sensor2 text-B". Otherwise only the label for the current index is
        /// filled, and the other entry stays an empty string.
        /// </summary>
        public void SensorIndexModels()
        {
            string sensorType_Str1 = string.Empty;
            string sensorType_Str2 = string.Empty;
            string tempSensor1 = string.Empty;
            // This read uses whatever sensor index the device is currently set to.
            sensorType_Str1 = _IDeviceWidget.Device.ReadValue<string>("SensorType_Str16");
            if (isNeptuneServicePort)
            {
                if (((Device)_IDeviceWidget.Device).Identity.sensorIndex == "0")
                {
                    sensorType_Str2 = sensorType_Str1;
                    _IDeviceWidget.Device.Write("SensorIndexSP", "1");
                    tempSensor1 = _IDeviceWidget.Device.ReadValue<string>("SensorType_Str16");
                }
                else if (((Device)_IDeviceWidget.Device).Identity.sensorIndex == "1")
                {
                    tempSensor1 = sensorType_Str1;
                    _IDeviceWidget.Device.Write("SensorIndexSP", "0");
                    sensorType_Str2 = _IDeviceWidget.Device.ReadValue<string>("SensorType_Str16");
                }
                // Restores the device's own sensor index, so later reads are not left pointing at
                // the other sensor. If the index is neither "0" nor "1", both type strings stay
                // empty and the labels end in a bare dash.
                _IDeviceWidget.Device.Write("SensorIndexSP", ((Device)_IDeviceWidget.Device).Identity.sensorIndex);
                sensorType_Str2 = _IDeviceWidget.Device.Context.ResourceProvider.GetString("Sensor1") + "-" + sensorType_Str2.Trim();
                tempSensor1 = _IDeviceWidget.Device.Context.ResourceProvider.GetString("Sensor2") + "-" + tempSensor1.Trim();
            }
            else if (((Device)_IDeviceWidget.Device).Identity.sensorIndex == "0")
            {
                sensorType_Str2 = _IDeviceWidget.Device.Context.ResourceProvider.GetString("Sensor1") + "-" + sensorType_Str1.Trim();
            }
            else if (((Device)_IDeviceWidget.Device).Identity.sensorIndex == "1")
            {
                tempSensor1 = _IDeviceWidget.Device.Context.ResourceProvider.GetString("Sensor2") + "-" + sensorType_Str1.Trim();
            }
            lstSensorIndexModels.Add(sensorType_Str2);
            lstSensorIndexModels.Add(tempSensor1);
        }
        /// <summary>
        /// The <see cref="DataItemCollection" />
        /// </summary>
        private readonly DataItemCollection bindableItemCollection = new DataItemCollection();


        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateTrendViewModel"/> class.
        /// </summary>
        /// <param name="deviceWidget">The deviceWidget<see cref="IDeviceWidget"/></param>
        public CreateTrendViewModel(IDeviceWidget deviceWidget)
        {
            // The time-unit labels are looked up once here and are not refreshed when the language
            // changes. The tree is built immediately, so GroupCollection is populated before any
            // view binds to it.
            _IDeviceWidget = deviceWidget;
            _TimeUnitType = new Dictionary<TimeUnitTypeInfo, string>();
            _TimeUnitType.Add(TimeUnitTypeInfo.SECONDS, _IDeviceWidget.ResourceProvider.GetString("LoggingSession_SECONDS"));
            _TimeUnitType.Add(TimeUnitTypeInfo.MINUTES, _IDeviceWidget.ResourceProvider.GetString("LoggingSession_MINUTES"));
            InitializeTreeView();
        }

        #endregion

        #region Methods
       
        /// <summary>
        /// The InitializeTreeView
        /// </summary>
        public void InitializeTreeView()
        {
            // Clearing first makes a repeated call rebuild the tree instead of adding duplicate
            // groups.
            GroupCollection.Clear();
            // The array order sets the order of the tree nodes; groups that are missing or have no
            // items are skipped.
            string[] DisplayGroup = new string[] { "ProcessVars", "OutputVars", "Diagnostics", "AllVars", "APMvariables", "WetGasvariables" };
            foreach (string itemGrp in DisplayGroup)
            {
                Group group = _IDeviceWidget.Device.GetGroup(itemGrp);
                if (group != null && group.ItemList.Count > 0)
                {
                    var GroupInfoModel = new LogVariableViewModel(group.Name)
                    {
                        Tag = group,
                        Label = _IDeviceWidget.ResourceProvider.GetString(group.Name),
                        Children = GetLogVariableItem(group)
                    };
                    GroupCollection.Add(GroupInfoModel);
                }
            }
        }

        /// <summary>
        /// The GetLogVariableItem
        /// </summary>
        /// <param name="group">The group<see cref="Group"/></param>
        /// <returns>The <see cref="List{LogVariableViewModel}"/></returns>
        private List<LogVariableViewModel> GetLogVariableItem(Group group)
        {
            // Each group item must have a GroupItemDefinition in this section; otherwise the cast
            // yields null and reading IsTrendInclude throws.
            IConfigurationElement groupElemProcessVars = _IDeviceWidget.Device.DeviceConfiguration.GetSection("groupSection").GetElement(group.Name);
            List<LogVariableViewModel> modelList = new List<LogVariableViewModel>();
            foreach (GroupItemName item in group.ItemList)
            {
                // An item is listed only if it is marked for trending and has a data item tag in
                // the NDDA configuration.
                if ((groupElemProcessVars.GetElement(item.Name) as GroupItemDefinition).IsTrendInclude)
                {
                    if (((Device)_IDeviceWidget.Device).NDDADeviceConfiguration.GetDataItemTag(item.Name) != null)
                    {
                        LogVariableViewModel Item = new LogVariableViewModel(item.Name);
                        // This one item takes a resource label in place of its configured label.
                        // UpdateLable later replaces every child label with a lookup by item name.
                        Item.Label = item.Name == "LiveCorrectionFactorRate" ? _IDeviceWidget.ResourceProvider.GetString("PWLLiveCorrectionFactor") : item.Label;
                        Item.Tag = item;
                        modelList.Add(Item);
                    }
                }
            }
            return modelList;
        }

        /// <summary>
        /// The Initialize
        /// </summary>
        public void Initialize()
        {
            // Event handlers are added on every call, so calling this twice would deliver each
            // event twice.
            _TrendGraphControl.cmnuRemoveVariable.Tag = "Normal";
            _TrendGraphControl.VariablesModified += VariablesCollectionModified;
            if (((Device)_IDeviceWidget.Device).Identity.ContainsKey("BAUDRATE"))
            {
                Object obj = ((Device)_IDeviceWidget.Device).Identity["BAUDRATE"];
                if (obj != null)
                {
                    // TryParse writes 0 when it fails, so the initial 1200 does not survive. An
                    // unparsable or unlisted rate leaves PublishingRate unchanged, and that value
                    // is still applied. Slower links get longer intervals: 1200 gives 6, and 38400
                    // gives 1.
                    int baudRate = 1200;
                    Int32.TryParse(obj.ToString(), out baudRate);
                    switch (baudRate)
                    {
                        case 1200:
                            PublishingRate = 6;
                            break;
                        case 2400:
                            PublishingRate = 5;
                            break;
                        case 4800:
                            PublishingRate = 4;
                            break;
                        case 9600:
                            PublishingRate = 3;
                            break;
                        case 19200:
                            PublishingRate = 2;
                            break;
                        case 38400:
                            PublishingRate = 1;
                            break;
                    }
                    // The interval, the high priority and the disabled interval refresh are
                    // applied only when the identity has a non-null BAUDRATE entry.
                    _IDeviceWidget.SetSubscribeInterval(PublishingRate);
                    _IDeviceWidget.WidgetSubscription.Priority = ProLink.Core.IOPriority.High;
                    _IDeviceWidget.WidgetSubscription.IsRefereshPublishIntervalAllowed = false;
                }
            }

            _IDeviceWidget.WidgetSubscription.DeviceSubscriptionEvent += subscription_DeviceSubscriptionEvent;
            _IDeviceWidget.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }

        /// <summary>
        /// Relabels each known group and its children in the new language; the culture argument is
        /// not used. Every top-level node's Tag must be a Group, as InitializeTreeView sets it, or
        /// group.Name throws.
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            foreach (var item in GroupCollection)
            {
                Group group = item.Tag as Group;
                if (group.Name == "ProcessVars")
                {
                    item.Label = _IDeviceWidget.Context.ResourceProvider.GetString("ProcessVars");
                    UpdateLable(item); ;
                }
                else if (group.Name == "OutputVars")
                {
                    item.Label = _IDeviceWidget.Context.ResourceProvider.GetString("OutputVars");
                    UpdateLable(item); ;
                }
                else if (group.Name == "Diagnostics")
                {
                    item.Label = _IDeviceWidget.Context.ResourceProvider.GetString("Diagnostics");
                    UpdateLable(item); ;
                }
                else if (group.Name == "AllVars")
                {
                    item.Label = _IDeviceWidget.Context.ResourceProvider.GetString("AllVars");
                    UpdateLable(item); ;
                }
                else if (group.Name == "APMvariables")
                {
                    item.Label = _IDeviceWidget.Context.ResourceProvider.GetString("APMvariables");
                    UpdateLable(item); ;
                }
                else if (group.Name == "WetGasvariables")
                {
                    item.Label = _IDeviceWidget.Context.ResourceProvider.GetString("WetGasvariables");
                    UpdateLable(item); ;
                }
            }
        }
        private void UpdateLable(LogVariableViewModel ItemInfo)
        {
            // Each child's Tag must be a GroupItemName. The new label is the resource string for
            // the item name, not the configured label.
            foreach (var inner in ItemInfo.Children)
            {
                GroupItemName groupItem = inner.Tag as GroupItemName;
                inner.Label = _IDeviceWidget.Context.ResourceProvider.GetString(groupItem.Name);
            }
        }



        public void UpdatePublishRate(int publishRate)
        {
            // A zero or negative rate is stored without changing the device interval, and it stops
            // graph updates in the subscription handler. This assigns the field directly, so no
            // PropertyChanged is raised.
            if (publishRate > 0)
            {
                _IDeviceWidget.SetSubscribeInterval(publishRate);
            }
            _PublishingRate = publishRate;
        }

        
        /// <summary>
        /// The Subscribe
        /// </summary>
        public virtual void Subscribe()
        {
            // Only DataItem entries are processed. Items whose definition source is "Screen" skip
            // their own subscription, but their related items are still subscribed.
            foreach (DataItem dataItem in bindableItemCollection.OfType<DataItem>())
            {
                if (dataItem.Definition.Source != "Screen")
                {
                    _IDeviceWidget.SubscribeItem(dataItem.GetItemToRead());
                }
                foreach (Item relatedDataItem in dataItem.GetRelatedDataItems())
                {
                    _IDeviceWidget.SubscribeItem(relatedDataItem);
                }
            }
        }

        /// <summary>
        /// The subscription_DeviceSubscriptionEvent
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="eventArgs">The eventArgs<see cref="SubscriptionEvent"/></param>
        private void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Results are dropped while the rate is zero or negative.
            if (PublishingRate > 0)
            {
                _TrendGraphControl.Update(eventArgs.ItemValueResultCollection);
            }
        }

        /// <summary>
        /// The VariablesCollectionModified
        /// </summary>
        /// <param name="itemName">The itemName<see cref="string"/></param>
        /// <param name="isAdded">The isAdded<see cref="bool"/></param>
        private void VariablesCollectionModified(string itemName, bool isAdded)
        {
            // An added variable is subscribed by name. If its definition has a Unit element
            // definition, the item named by that element's value is subscribed too. The positive
            // rate is then reapplied so the new subscription uses it.
            if (isAdded)
            {
                _IDeviceWidget.SubscribeItem(new ProLink.Core.Item(new ProLink.Core.ItemIdentifier(itemName)));
                var groupItemDefinition = _IDeviceWidget.Device.GetDataItemDefinition(itemName);
                if (groupItemDefinition != null && groupItemDefinition.ContainsElement("Unit"))
                {
                    if (groupItemDefinition.GetElement("Unit") as ProLink.Core.Configuration.ElementDefinition != null)
                    {
                        var unitDataItemDef = groupItemDefinition.GetElement("Unit") as ProLink.Core.Configuration.ElementDefinition;
                        _IDeviceWidget.SubscribeItem(new ProLink.Core.Item(unitDataItemDef.Value));
                    }
                }
                if (_PublishingRate > 0)
                {
                    _IDeviceWidget.SetSubscribeInterval(_PublishingRate);
                }
            }
            else
            {
                // Removal unsubscribes only the variable itself, not any unit item subscribed with
                // it.
                _IDeviceWidget.UnsubscribeItem(itemName);
            }
        }


        #endregion
        
        #region Notify property Changed
        /// <summary>
        /// The <see cref="PropertyChanged" /> event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">The propertyName<see cref="string"/></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The event is raised through the current SynchronizationContext if there is one,
            // otherwise through UIThreadContext.UIContext. Send blocks until the handlers finish.
            // Exceptions from handlers, or from a missing UI context, are logged and not rethrown.
            if (PropertyChanged != null)
            {
                try
                {
                    if (SynchronizationContext.Current != null)
                    {
                        SynchronizationContext.Current.Send(
                               state =>
                               {
                                   PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                               }, null);
                    }
                    else
                    {
                        if (PropertyChanged != null)
                        {
                            UIThreadContext.UIContext.Send(
                                state =>
                                {
                                    PropertyChanged(this,
                                        new PropertyChangedEventArgs(propertyName));
                                }, null);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Removal by a new delegate works because delegates with the same target and method
        /// compare equal. Initialize attached the handler through Context.ResourceProvider, so this
        /// detaches it only if that is the same object as ResourceProvider.
        /// </summary>
        internal void UnsubscribeLanguageChange()
        {
            _IDeviceWidget.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }
    }
}
