/*
 * Handles widget events for a volume flow compensation screen. After a read, it resolves the HART
 * corrected volume enable flag from the read results, or from a device read when the results lack
 * it. When the user changes the volume flow source, it fills in a volume flow polling slot if none
 * is set. The slot comes from a scan of four polled variable codes for the process pressure
 * variable, with 0 as the fallback.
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
    /// Volume Flow Pressure And Temperature Compensation mediator.
    /// </summary>
    internal class ExternalCompensationVolumeFlowConfiguration : WidgetMediatorBase
    {
        /// <summary>
        /// Construction.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public ExternalCompensationVolumeFlowConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Event handler while reading a existing items from device
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base mediator handling runs first.
            base.AfterReadItems(source, eventArgs);

            bool EnableCorrectedVolFrmHART = false;

            // A device read at medium priority happens only when the result collection is null or
            // lacks the enable item.
            if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains(DD_ItemNames.EnableCorrectedVolFrmHART))
            {
                EnableCorrectedVolFrmHART = Convert.ToBoolean(eventArgs.ItemValueResultCollection[DD_ItemNames.EnableCorrectedVolFrmHART].Value);
            }
            else
            {
                EnableCorrectedVolFrmHART = Device.ReadValue<bool>(DD_ItemNames.EnableCorrectedVolFrmHART, new OperationContext(IOPriority.Medium));
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

                // Only the volume flow source item is handled; all other user edits fall to the
                // empty default.
                switch (eventArgs.Item.Name)
                {
                    case DD_ItemNames.VolumeFlowSource:
                        // A default slot is applied only when the source item is hot and the slot
                        // value is null or -1. An existing slot choice is kept.
                        if (_DeviceWidget.GetItem(DD_ItemNames.VolumeFlowSource).IsHot)
                        {
                            if (_DeviceWidget.GetItem(DD_ItemNames.VolumeFlowPollingSlot).Value == null || Convert.ToInt16((_DeviceWidget.GetItem(DD_ItemNames.VolumeFlowPollingSlot).Value)) == -1)
                            {
                                int slot = GetAvailableDefaultSlot();
                                // A found slot (0 to 3) is written and marked hot. A result of -1
                                // is overwritten with 0 in the else branch and still marked hot.
                                _DeviceWidget.SetValue(DD_ItemNames.VolumeFlowPollingSlot, slot);

                                if (slot != -1)
                                {
                                    _DeviceWidget.SetHotItem(DD_ItemNames.VolumeFlowPollingSlot);
                                }
                                else
                                {
                                    _DeviceWidget.SetValue(DD_ItemNames.VolumeFlowPollingSlot, 0);
                                    _DeviceWidget.SetHotItem(DD_ItemNames.VolumeFlowPollingSlot);
                                }
                            }
                        }

                        break;

                    default:
                        break;
                }
        }

        /// <summary>
        /// Scans the four polled variable codes in slot order and records each slot whose
        /// DeviceValue equals PolledVaribale.ProcessPressure. Later matches replace earlier ones,
        /// so the last matching slot is returned. For example, matches in slots 0 and 1 give 1. It
        /// returns -1 when nothing matches or every item is absent.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            int slot = -1;
            DataItem variable1 = _DeviceWidget.GetItem(DD_ItemNames.PolledVariableCode1);
            if (variable1 != null)
            {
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
