/*
 * Binds scheduler-page data items to live device values. Subscribe adds each bindable item and its
 * related items to the subscription. It also builds a reverse map from each related item name to
 * the bindable items that use it, then registers the subscription with the device and starts it.
 * Each event refreshes item values.
 */
using System;
using System.Linq;
using ProLink.Core.UI;
using System.Timers;
using ProLink.Core.Client;
using System.Collections.Generic;
using ProLink.Core.Configuration;
using System.Windows.Threading;
using Unity;
using System.Windows;
using ProLink.Core;
namespace ProLink.DeviceUI
{
    public class MVSchedulerViewModel : DeviceWidget, IMVBindableWidget
    {
        public MVSchedulerViewModel(IDeviceContext context,
                                    IUnityContainer unityContainer,
                                    ClientNDDADevice device) : base (context)
            {
            Device = device;
            Initialize();
        }

        public override void Subscribe()
        {
            foreach (DataItem dataitem in BindableItemCollection.OfType<DataItem>())
            {
                // Items whose source is "Screen" are not read from the device, but their related
                // items are still subscribed and mapped.
                if (dataitem.Definition.Source != "Screen")
                {
                    _Subscription.AddItem(dataitem.GetItemToRead());
                }
                _Subscription.AddItems(dataitem.GetRelatedDataItems());
                // The reverse map lets one related item reach every bindable item that depends on
                // it. For example, two items sharing related item "X" both end up in the list
                // under "X".
                foreach (string itemName in dataitem.GetRelatedDataItems().Select(x => x.Name))
                {
                    List<DataItem> relatedItemsList = null;
                    if (RelatedItemToBindableItemMap.ContainsKey(itemName))
                    {
                        relatedItemsList = RelatedItemToBindableItemMap[itemName];
                    }
                    else
                    {
                        relatedItemsList = new List<DataItem>();
                        RelatedItemToBindableItemMap[itemName] = relatedItemsList;
                    }
                    relatedItemsList.Add(dataitem);
                }
            }
            _Subscription.PublishingInterval = 2;
            _Subscription.DeviceSubscriptionEvent += _widgetSubscription_DeviceSubscriptionEvent;
            Device.AddSubscription(_Subscription);
            _Subscription.Subscribe();
        }
        #region DeviceOperation
        private void _widgetSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            UpdateItemsValueIfNotChanged(eventArgs.ItemValueResultCollection, eventArgs.DiagnosticInfoColleciton);
        }
        #endregion
        /// <summary>
        /// Returns the existing bindable item for the name, or creates one if none exists yet.
        /// </summary>
        public DataItem CreateBindableDataItem(string ItemName)
        {
            return GetOrCreateBindableDataItem(ItemName);
        }
    }
}
