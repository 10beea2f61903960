/*
 * Keeps the pressure-compensation page's layouts in step with three device items:
 * EnableCoriolisPressureComp, PressureSource and PressurePollingSlot. After each read, all three
 * visibility updates run. A device-side change re-runs the source and polling-slot updates, and
 * also the enable-group update when the changed item is the enable flag. A user edit re-runs only
 * the update tied to the edited item. For an external source the mediator also writes
 * PressurePollingSlot from the polled-variable items, so the polling-slot layouts are always
 * refreshed after that write.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{   
    public class MCPressureMediator: WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Operation Name</param>
        /// <param name="widgetDefinition">Widget Definition</param>
        /// <seealso cref="WidgetDefinition"/>
        public MCPressureMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Override before Reading the Values
        /// </summary>
        /// <param name="itemsToReadCollection">ItemCollection</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            // Only delegates to the base, so the set of items read is left unchanged.
            base.BeforeReadItems(itemsToReadCollection);  
        }

        /// <summary>
        /// Override for Device Value Changed Event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">eventArgs</param>
        /// <seealso cref="DataItemEventArgs"/>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only the enable item drives the PressureSourceGroup layout; the other two updates
            // run for every device change, whatever item changed.
            if (eventArgs.Item.Name == "EnableCoriolisPressureComp")
            {
                EnableDisableItems();
            }
            // The source update runs before the slot update because it may write
            // PressurePollingSlot, which the slot update then reads.
            EnableDisable_PressureSource();
            EnableDisable_PollingSlotGroup();
        }

        /// <summary>
        /// Override for After ReadingItems
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="eventArgs">eventArgs</param>
        /// <seealso cref="ResultValueItemsEventArgs"/>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The enable check runs first, then the source update, which may set
            // PressurePollingSlot, and last the slot layouts, which read that value.
            EnableDisableItems();
            //Enable disable pressure source
            EnableDisable_PressureSource();
            //SET POLLING SLOT GROUP ENABLE/DISABLE PROPERTY
            EnableDisable_PollingSlotGroup();
        }

        /// <summary>
        /// Override for use Value Changed metho
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">EvenArgs</param>
        /// <seealso cref="DataItemEventArgs"/>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A change with no item has no name to dispatch on, so the base handling is all that
            // happens.
            if (eventArgs.Item == null)
                return;
            switch (eventArgs.Item.Name)
            {
                case "PressureSource":
                    EnableDisable_PressureSource();
                    break;
                case "PressurePollingSlot":
                    EnableDisable_PollingSlotGroup();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Method to Enabled the Items
        /// </summary>
        private void EnableDisableItems()
        {
            //Enable/Disable based on the Enable Coriolis Pressure Compensation Items.
            DataItem coriolisPressureCompItem = _DeviceWidget.GetItem("EnableCoriolisPressureComp");
            // A missing item or a null value leaves the group's current visibility unchanged. A
            // true value shows the group and a false one hides it.
            if (coriolisPressureCompItem != null)
            {
                if (coriolisPressureCompItem.Value != null)
                {
                    if (Convert.ToBoolean(coriolisPressureCompItem.Value))
                    {
                        _DeviceWidget.ShowLayout("PressureSourceGroup");
                    }
                    else
                    {
                        _DeviceWidget.HideLayout("PressureSourceGroup");
                    }
                }
            }

        }
        /// <summary>
        /// Method used to enable and disable Pressure Source
        /// </summary>
        private void EnableDisable_PressureSource()
        {           
            DataItem pressureSource = _DeviceWidget.GetItem("PressureSource");
            if (pressureSource != null)
            {
                if (pressureSource.Value != null)
                {
                    // The source is matched on its string form, so an integer 0 and the string "0"
                    // both select the fixed branch. A value of 2, or any other unlisted value,
                    // falls to the default and changes no layouts.
                    switch (pressureSource.Value.ToString())
                    {
                        case "0"://FIXED
                            // -1 is the value the external branch treats as unassigned, so
                            // switching back to an external source later triggers a new slot
                            // search.
                            _DeviceWidget.SetValue("PressurePollingSlot", -1);
                            _DeviceWidget.HideLayout("StPolling");
                            _DeviceWidget.ShowLayout("StFixed");
                            _DeviceWidget.HideGroup("StmAInput");
                            break;
                        case "1"://EXTERNAL
                            _DeviceWidget.ShowLayout("StPolling");
                            _DeviceWidget.HideLayout("StFixed");
                            _DeviceWidget.HideGroup("StmAInput");

                            // When the source has just been changed (the item is hot), a slot is
                            // assigned only if none is set yet, meaning the value is null or -1.
                            if (pressureSource.IsHot)
                            {
                                //Getting Already Polling Slot
                                if ((_DeviceWidget.GetItem("PressurePollingSlot").Value == null) || (Convert.ToInt16(_DeviceWidget.GetItem("PressurePollingSlot").Value) == -1))
                                {
                                    // Example: if PolledVariableCode1 is not 53 and
                                    // PolledVariableCode2 is 53, slot 1 is written and marked hot.
                                    // If neither code is 53, the search returns -1, and slot 0 is
                                    // written and marked hot instead.
                                    int ivalue = GetPressureAvaialableSlot();
                                    _DeviceWidget.SetValue("PressurePollingSlot", ivalue);
                                    if (ivalue != -1)
                                    {
                                        _DeviceWidget.SetHotItem("PressurePollingSlot");
                                    }
                                    else
                                    {
                                        _DeviceWidget.SetValue("PressurePollingSlot", 0);
                                        _DeviceWidget.SetHotItem("PressurePollingSlot");
                                    }
                                }
                                
                            }


                            // When the source did not just change, and the device is neither
                            // simulated nor offline, the slot is refreshed from the
                            // polled-variable codes. The slot is overwritten only when a match is
                            // found and is not marked hot.
                            if (!pressureSource.IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                int polleSlot = GetPressureAvaialableSlot();
                                if (polleSlot != -1)
                                {
                                    _DeviceWidget.SetValue("PressurePollingSlot", polleSlot);
                                }
                              }

                            // Called here so the polling layouts follow the slot just written
                            // rather than the earlier one.
                            EnableDisable_PollingSlotGroup();

                            break;
                        // Source 3 hides both the polling and fixed layouts and shows the mA-input
                        // group instead.
                        case "3"://User Input or mA Input
                            _DeviceWidget.HideLayout("StPolling");
                            _DeviceWidget.HideLayout("StFixed");
                            _DeviceWidget.ShowGroup("StmAInput");                            
                            break;
                        default :
                            break;
                    }
                }  
            }
        }

        /// <summary>
        /// Method to get the Pressure Available Slot by looping the Polled Variable code
        /// </summary>
        /// <returns>int</returns>
        private int GetPressureAvaialableSlot()
        {
            // PolledVariableCode1 is checked before PolledVariableCode2, so if both hold 53 slot 0
            // wins. A missing item is skipped, and each item's DeviceValue is compared, not its
            // Value.
            DataItem polledVariableItem1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVariableItem1 != null)
            {
                if (Convert.ToInt32(polledVariableItem1.DeviceValue) == 53)
                {
                    return 0;
                }
            }
            DataItem polledVariableItem2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVariableItem2 != null)
            {
                if (Convert.ToInt32(polledVariableItem2.DeviceValue) == 53)
                {
                    return 1;
                }
            }
            // -1 means neither polled-variable item holds 53; both callers treat it as no slot
            // found.
            return -1;
          }

        /// <summary>
        /// Method used to EnableDisable_PollingSlotGroup
        /// </summary>
        private void EnableDisable_PollingSlotGroup()
        {
            // For any source other than 1, both polling layouts are hidden. For source 1, slot 0
            // shows only the first polling layout and slot 1 shows only the second. Any other slot
            // value, such as -1, leaves both layouts as they were.
            DataItem pressureSource = _DeviceWidget.GetItem("PressureSource");
            if (pressureSource.Value != null)
            {
                if (pressureSource.Value.ToString() == "1") //External Pressure
                {
                    DataItem pressurePollingSlot = _DeviceWidget.GetItem("PressurePollingSlot");
                    if (pressurePollingSlot.Value != null)
                    {
                        switch (pressurePollingSlot.Value.ToString())
                        {
                            case "0":
                                _DeviceWidget.ShowLayout("PressureExternalPolling1");
                                _DeviceWidget.HideLayout("PressureExternalPolling2");  
                                break;
                            case "1":
                                _DeviceWidget.HideLayout("PressureExternalPolling1");
                                _DeviceWidget.ShowLayout("PressureExternalPolling2"); 
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    _DeviceWidget.HideLayout("PressureExternalPolling1");
                    _DeviceWidget.HideLayout("PressureExternalPolling2");  
                }
            }

        }

    }
}
