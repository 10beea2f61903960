using System;
using System.Collections.Generic;
using System.Linq;
using GALRAVIO.Device;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator for Marine Bunker history.
    /// </summary>
    public class MarineBunkerHistoryMediator : WidgetMediatorBase, IWidgetMediator
    {
        public delegate void SetHistoryTransferEnumDelegate(int HistoricalLogCount);
        private const int BUNKER_LOG_INTEX_1 = 1;

        #region Constructors
        public MarineBunkerHistoryMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Event Handlers

        #region Methods

        /// <summary>
        /// Sets the History transfer enum.
        /// This method helps to update the available number of logs.
        /// </summary>
        /// <param name="HistoricalLogCount">The historical log count.</param>
        private void SetHistoryTransferEnum(int HistoricalLogCount)
        {
            try
            {
                EnumDataItem item = _DeviceWidget.GetItem("BunkerLogIndex") as EnumDataItem;
                // The full enumeration is copied into a new definition, so trimming it does not
                // change the shared device configuration.
                var existingList = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetEnumeration("HistoricalTransferEnumeration");
                EnumerationDefinition definition = new EnumerationDefinition();

                foreach (var enumerationMemberElement in existingList.Children)
                {
                    definition.AddElement(enumerationMemberElement);
                }

                // Elements are removed from the end until only HistoricalLogCount remain. For
                // example, 5 elements and a count of 3 remove indexes 4 and 3. A count at or above
                // the element count removes nothing.
                for (var i = existingList.GetElementCount(); i > HistoricalLogCount; i--)
                {
                    definition.RemoveElement(i - 1);
                }

                item.AttachEnumeration(definition);
                DataItem bunkerLogIndexItem = _DeviceWidget.GetItem("BunkerLogIndex");

                // With no logs, the selector is disabled and left as it was. Otherwise the first
                // log is selected both in the page and on the device.
                if (HistoricalLogCount == 0)
                {
                    _DeviceWidget.DisableItem(bunkerLogIndexItem);
                }
                else
                {
                    bunkerLogIndexItem.SetValue(BUNKER_LOG_INTEX_1);
                    Device.Write("BunkerLogIndex", BUNKER_LOG_INTEX_1);
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including a null item when BunkerLogIndex is not an
                // EnumDataItem, is only shown to the user and is not thrown further.
                ProlinkMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets the history transfer.
        /// This method does a loop for 5 times to check the availability of the logs.
        /// </summary>
        private void SetHistoricalTransfer()
        {
            // Logs are counted as consecutive slots from 1. The first slot whose PrintTime reads 0
            // ends the count, so later filled slots are not counted.
            int historicalLogCount = 0;

            //Bunker 5 logs
            for (int i = 1; i <= 5; i++)
            {
                // A failed write skips that slot without counting it or ending the loop, so the
                // count can miss gaps.
                if (StatusCode.IsGood(Device.Write("BunkerLogIndex", i)))
                {
                    object dateTime = null;
                    Device.Read("PrintTime", out dateTime);
                    if (Convert.ToInt32(dateTime) == 0) //Print Time
                    {
                        break;
                    }
                    historicalLogCount++;
                }
            }
            // The device index is reset to 1 because the probing loop leaves it at the last slot
            // it tried.
            Device.Write("BunkerLogIndex", 1);
            //Pass that much amount of history available to get the updated enum
            SetHistoryTransferEnum(historicalLogCount);
        }

        /// <summary>
        /// Called after the device value gets changed.
        /// This method is used to update the common log values.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs" /> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DeviceDateTimeFormatter format = new DeviceDateTimeFormatter();
            // Device times are copied into the Temp items in hours format for display. The raw
            // PrintTime and ResetTime items are left unchanged.
            object printTimeValue = format.DateTimeHoursFormat(_DeviceWidget.GetValue("PrintTime"));
            _DeviceWidget.SetValue("PrintTimeTemp", printTimeValue);
            object resetTimeValue = format.DateTimeHoursFormat(_DeviceWidget.GetValue("ResetTime"));
            _DeviceWidget.SetValue("ResetTimeTemp", resetTimeValue);
            UpdateDataItemsToWorkItem();
        }

        /// <summary>
        /// Initializes the subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SetHistoricalTransfer();
        }

        /// <summary>
        /// Called after reading values from the device.
        /// </summary>
        /// <param name="source">The source device.</param>
        /// <param name="eventArgs">The arguments for the value read event.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            UpdateDataItemsToWorkItem();
        }

        /// <summary>
        /// Called after user value gets changed from the graphical user interface.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs" /> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            UpdateDataItemsToWorkItem();
        }

        /// <summary>
        /// Updates the data items to work item.
        /// </summary>
        private void UpdateDataItemsToWorkItem()
        {
            var itemCollections = _DeviceWidget.GetAllItemValueCollection();
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (var item in itemCollections)
            {
                DataItem dataItem = _DeviceWidget.GetItem(item.Name);
                // Dictionary.Add throws if two items share a name. The dictionary is local and is
                // discarded when the method returns.
                dict.Add(item.Name, dataItem.Text);
            }
        }
        #endregion

        #endregion
    }
}
