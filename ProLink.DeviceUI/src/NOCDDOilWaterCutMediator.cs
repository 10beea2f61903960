using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Methods available for this class:
    /// - (IDeviceWidget) _DeviceWidget to access the device proxy object.
    /// - (DataItemList) _DeviceWidget.ItemList to access all the data items shown in the widget.
    /// - (Device) Device proxy which abstracts all the properties and methods available for this device and
    /// - (DeviceManager) DeviceManager proxy which abstracts all the properties and methods used to manage the device.
    ///   IMPORTANT NOTE: Any method available for this class will take into effect immediately i.e. no more commitment is necessary.
    /// See ProlinkContol's public members to be used to manipulate the dataitems on the HMI:
    /// - SetControlValue                                                    
    /// - SetControlState  
    /// - SetControlVisibility
    /// Any other actions should be induced through the write(item) method available for this class. 
    /// </summary>
    [WidgetMediator("AE0D1702248B44CAB9E672195DBB89278")]
    public class NOCDDOilWaterCutMediator : WidgetMediatorBase
    {
        #region Constructors And Destructors

        public NOCDDOilWaterCutMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region IWidgetMediator Members

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableWellTestMode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier(WellNo)));

        }

        /// <summary>
        /// Occurs after reading all subscribed items from the device.
        /// Widget can use this method to display actual device/process 
        /// values read from the device, to provide notification or alert, 
        /// to log events, etc.
        /// </summary>        
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // do the customization at boot.
            Customize(((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection);
        }

        #endregion
        #region Private Members

        /// <summary>
        /// Well number handling for the water cut page, reading the selection from WellNo itself.
        /// It does not write anything back to the device.
        /// </summary>
        private void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            bool isWellTestModeEnabled = false;
            int selWellCfgIndex = -1;
            // read values from the widget item value collection (originDeviceDataSet).
            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("EnableWellTestMode"))
                {
                    isWellTestModeEnabled = Convert.ToBoolean(itemValueResultCollection["EnableWellTestMode"].Value);
                }

                if (itemValueResultCollection.Contains(WellNo))
                {
                    selWellCfgIndex = Convert.ToInt32(itemValueResultCollection[WellNo].Value);
                }
            }

            // Unlike the main page, this ignores the averaging state: the well number is editable
            // whenever well test mode is on.
            _DeviceWidget.EnableOrDisableItems(isWellTestModeEnabled, WellNo);

            var temporaryGasStation = _DeviceWidget.GetItem(WellNo) as EnumDataItem;
            var noneEnum = new EnumItem("0", 0) { Text = "0" };

            if (temporaryGasStation == null)
            {
                return;
            }

            // A well number of 0 is shown as "0" outside well test mode. In well test mode it is
            // replaced by well 1, and all pending user edits are then cleared.
            if (selWellCfgIndex == 0)
            {
                if (!temporaryGasStation.Enumeration.Contains(noneEnum))
                {
                    temporaryGasStation.Enumeration.Add(noneEnum);
                }

                if (isWellTestModeEnabled)
                {
                    temporaryGasStation.Enumeration.Remove(noneEnum);
                    temporaryGasStation.SetUserValue(1);
                    _DeviceWidget.ClearAllHotItems();
                }
                else
                {
                    temporaryGasStation.SetUserValue(0);
                    temporaryGasStation.Refresh();
                    _DeviceWidget.ClearAllHotItems();
                }
            }
        }



        #endregion

        #region Private Fields

        public const string WellNo = "WellNumberForDensityDetermination";

        # endregion
    }
}
