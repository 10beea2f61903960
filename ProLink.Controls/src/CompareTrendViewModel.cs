/*
 * Builds the tree of variables a user can pick from when comparing trends on a device. The tree is
 * built once in the constructor: each top-level node is one device group, and its children are the
 * group's items that are marked for trending and have a data item tag on the device. Each node
 * keeps its Group or GroupItemName in Tag. When the language changes, the labels are read again
 * from the string provider. Property changes are raised on the current synchronization context, or
 * on the UI thread context when there is none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using GALRAVIO.Device;
using ProLink.Infrastructure;
using ProLink.Controls;
using ProLink.Core.Common;

namespace ProLink.Controls
{
    public class CompareTrendViewModel:System.ComponentModel.INotifyPropertyChanged
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly IResourceProvider _StringProvider;
        private readonly ClientNDDADevice _Device;
        private TrendGraphControl _TrendGraphControl;
        private ObservableCollection<LogVariableViewModel> _GroupCollection = new ObservableCollection<LogVariableViewModel>();
        /// <summary>
        /// Starts at 1. The setter raises PropertyChanged so that bound controls see the new rate.
        /// </summary>
        private int _PublishingRate = 1;

        private Dictionary<TimeUnitTypeInfo, string> _TimeUnitType;

        public CompareTrendViewModel(ClientNDDADevice device, IResourceProvider stringProvider)
        {
            _Device = device;
            _StringProvider = stringProvider;
            _TimeUnitType = new Dictionary<TimeUnitTypeInfo, string>();
            // These texts are read only here. The LanguageChanged handler below does not refresh
            // them, so they stay in the language that was active at construction.
            _TimeUnitType.Add(TimeUnitTypeInfo.SECONDS, _StringProvider.GetString("LoggingSession_SECONDS"));
            _TimeUnitType.Add(TimeUnitTypeInfo.MINUTES, _StringProvider.GetString("LoggingSession_MINUTES"));

            // This must run after _StringProvider is assigned, because every node label is read
            // from it.
            InitializeTreeView();

            // The handler is attached after the tree exists. It walks GroupCollection, so nodes
            // that were never added are never relabelled.
            _StringProvider.LanguageChanged += new LanguageChangedDelegate(stringProvider_LanguageChanged);
        }       

        /// <summary>
        /// The setter swaps in a whole new collection and notifies. Later language changes then
        /// relabel only the nodes in that new collection.
        /// </summary>
        public ObservableCollection<LogVariableViewModel> GroupCollection
        {
            get
            {
                return _GroupCollection;
            }
            set
            {
                _GroupCollection = value;
                OnPropertyChanged("GroupCollection");
            }
        }

        /// <summary>
        /// Relabels each group node, and each child whose Name matches an item in the group's
        /// ItemList, using the new language. Nodes whose Tag is not a Group are left untouched.
        /// </summary>
        void stringProvider_LanguageChanged(string culture)
        {
            foreach (LogVariableViewModel info in GroupCollection)
            {
                Group group = info.Tag as Group;
                if (group != null)
                {
                    info.Label = _StringProvider.GetString(group.Name);

                    if (group.ItemList != null)
                    {
                        foreach (GroupItemName itemName in group.ItemList)
                        {
                            UpdateLable(info, itemName.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares by Name, the raw item name, and not by Label. This is why GetLogVariableItem
        /// must build each child with the item name as its Name.
        /// </summary>
        private void UpdateLable(LogVariableViewModel ItemInfo, string variable)
        {
            foreach (LogVariableViewModel info in ItemInfo.Children)
            {
                if (info.Name == variable)
                {
                    info.Label = _StringProvider.GetString(variable);
                }
            }
        }

        private void InitializeTreeView()
        {
            // The order of this array sets the order of the top-level nodes. Names that the device
            // does not know are skipped below.
            string[] groupNameArray = {"ProcessVars", 
                                       "OutputVars", 
                                       "Diagnostics", 
                                       "AllVars", 
                                       "APMvariables", 
                                       "WetGasvariables"};

            foreach (string groupName in groupNameArray)
            {
                Group group = _Device.GetGroup(groupName);
                // A group is left out if it is missing or has no items, so the tree never shows an
                // empty branch.
                if (group != null && group.ItemList.Count > 0)
                {
                    // The constructor name comes from _StringProvider, but the first Label comes
                    // from the device's own ResourceProvider. After a language change, both are
                    // taken from _StringProvider.
                    LogVariableViewModel itemInfo =
                        new LogVariableViewModel(_StringProvider.GetString(group.Name))
                        {
                            Tag = group,
                            Label = _Device.ResourceProvider.GetString(group.Name),
                            Children = GetLogVariableItem(group.Name)
                        };

                    _GroupCollection.Add(itemInfo);
                }
            }
        }

        /// <summary>
        /// Looks up the group in the "groupSection" configuration section to get each item's
        /// definition. An item is kept only if its definition has IsTrendInclude set and the device
        /// configuration returns a tag for it. Returns an empty list if the group or its ItemList
        /// is null.
        /// </summary>
        private List<LogVariableViewModel> GetLogVariableItem(string groupName)
        {
            IConfigurationElement configGroupCollection =
                _Device.DeviceConfiguration.GetSection("groupSection").GetElement(groupName);
            List<LogVariableViewModel> viewModelList = new List<LogVariableViewModel>();

            Group group = _Device.GetGroup(groupName);

            if (group != null && group.ItemList != null)
            {
                foreach (GroupItemName itemName in group.ItemList)
                {
                    GroupItemDefinition itemDefinition =
                        configGroupCollection.GetElement(itemName.Name) as GroupItemDefinition;
                    if (itemDefinition.IsTrendInclude
                        && _Device.NDDADeviceConfiguration.GetDataItemTag(itemName.Name) != null)
                    {
                        LogVariableViewModel itemInfo = new LogVariableViewModel(itemName.Name);
                        itemInfo.Label = itemName.Label;
                        // Tag keeps the GroupItemName so that consumers of the tree can get back
                        // to the device item.
                        itemInfo.Tag = itemName;
                        viewModelList.Add(itemInfo);
                    }
                }
            }
            return viewModelList;
        }

        public TrendGraphControl TrendGraphControl1
        {
            get { return _TrendGraphControl; }
            set { _TrendGraphControl = value; }
        }

        public int PublishingRate
        {
            get { return _PublishingRate; }
            set
            {
                _PublishingRate = value;
                this.OnPropertyChanged("PublishingRate");
            }
        }

        public Dictionary<TimeUnitTypeInfo, string> TimeUnitType
        {
            get { return _TimeUnitType; }
            set { _TimeUnitType = value; }
        }

        #region INotifyMethods
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged synchronously with Send, so the caller waits until the handlers
        /// have run. Any exception thrown by a handler is logged and not rethrown.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                try
                {
                    // If the calling thread has a synchronization context, the event is raised
                    // through that context.
                    if (SynchronizationContext.Current != null)
                    {
                        SynchronizationContext.Current.Send((state) =>
                        {
                            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                        }, null);
                    }
                    else if (PropertyChanged != null)
                    {
                        // With no current context, for example on a plain worker thread, the event
                        // is sent to the shared UI context.
                        UIThreadContext.UIContext.Send(state =>
                        {
                            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                        }, null);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }
        #endregion
    }
}
