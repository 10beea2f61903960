/*
 * Handles widget events for a mass flow compensation screen. After items are read, it takes the
 * HART mass flow enable flag from the read results, or reads it from the device when the results
 * lack it. When the user changes the mass flow source, it may fill in a polling slot. That slot
 * comes from GetAvailableDefaultSlot, which scans four polled variable codes for the process
 * pressure variable. The chosen slot is then marked hot together with the source.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mass Flow Pressure And Temperature Compensation mediator.
    /// </summary>
    internal class ExternalCompensationMassFlowConfiguration : WidgetMediatorBase
    {
        /// <summary>
        /// Construction.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public ExternalCompensationMassFlowConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Initialize subscription
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Event handler while reading a existing items from device
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base handling runs before the flag lookup below.
            base.AfterReadItems(source, eventArgs);

            bool enableMassFlowSource = false;

            // The flag comes from the read results when the collection exists and holds the item.
            // Only a null collection or a missing item falls back to a medium-priority device
            // read.
            if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains(DD_ItemNames.EnableMassFlowCalcFrmHART))
            {
                enableMassFlowSource = Convert.ToBoolean(eventArgs.ItemValueResultCollection[DD_ItemNames.EnableMassFlowCalcFrmHART].Value);
            }
            else
            {
                enableMassFlowSource = Device.ReadValue<bool>(DD_ItemNames.EnableMassFlowCalcFrmHART, new OperationContext(IOPriority.Medium));
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

                // Only a user change to the mass flow source does anything here; every other item
                // falls through to the empty default.
                switch (eventArgs.Item.Name)
                {
                    case DD_ItemNames.MassFlowSource:
                        DataItem massFlowSourceItem = _DeviceWidget.GetItem(DD_ItemNames.MassFlowSource);
                        // A slot is proposed only when the source item is hot and the polling slot
                        // has no choice yet. A slot already chosen is left untouched.
                        if (massFlowSourceItem.IsHot)
                        {
                            // Both a null value and -1 count as no slot chosen.
                            if (_DeviceWidget.GetItem(DD_ItemNames.MassFlowPollingSlot).Value == null || Convert.ToInt16((_DeviceWidget.GetItem(DD_ItemNames.MassFlowPollingSlot).Value)) == -1)
                            {
                                int slot = GetAvailableDefaultSlot();
                                // The scan result is written even when it is -1. A found slot from
                                // 0 to 3 stays, and -1 is replaced just below.
                                _DeviceWidget.SetValue(DD_ItemNames.MassFlowPollingSlot, slot);

                                if (slot != -1)
                                {
                                    _DeviceWidget.SetHotItem(DD_ItemNames.MassFlowPollingSlot);
                                }
                                else
                                {
                                    // With no slot holding the process pressure variable, slot 0
                                    // is used as the default. It is still marked hot so it goes
                                    // out with the source change.
                                    _DeviceWidget.SetValue(DD_ItemNames.MassFlowPollingSlot, 0);
                                    _DeviceWidget.SetHotItem(DD_ItemNames.MassFlowPollingSlot);
                                }
                            }
                        }

                        break;

                    default:
                        break;
                }
        }

        /// <summary>
        /// Returns the index 0 to 3 of a polled variable slot whose device value equals
        /// PolledVaribale.ProcessPressure, or -1 when none matches. The four checks run in order
        /// and each match overwrites the one before, so the highest matching slot wins. For
        /// example, if codes 2 and 4 both match, the result is 3. Items missing from the widget are
        /// skipped.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            int slot = -1;
            DataItem variable1 = _DeviceWidget.GetItem(DD_ItemNames.PolledVariableCode1);
            if (variable1 != null)
            {
                // The check compares DeviceValue, what the device reports, rather than any pending
                // user value.
                if (Convert.ToInt32(variable1.DeviceValue) == (int)PolledVaribale.ProcessPressure)
                {
                    slot = 0;
                }
            }

            DataItem variable2 = _DeviceWidget.GetItem(DD_ItemNames.PolledVariableCode2);
            if (variable2 != null)
            {
                if (Convert.ToInt32(variable2.DeviceValue) == (int)PolledVaribale.ProcessPressure)
                {
                    slot = 1;
                }
            }

            DataItem variable3 = _DeviceWidget.GetItem(DD_ItemNames.DEN_PolledVariable_Code3);
            if (variable3 != null)
            {
                if (Convert.ToInt32(variable3.DeviceValue) == (int)PolledVaribale.ProcessPressure)
                {
                    slot = 2;
                }
            }

            DataItem variable4 = _DeviceWidget.GetItem(DD_ItemNames.DEN_PolledVariable_Code4);
            if (variable4 != null)
            {
                if (Convert.ToInt32(variable4.DeviceValue) == (int)PolledVaribale.ProcessPressure)
                {
                    slot = 3;
                }
            }

            return slot;
        }
    }
}
