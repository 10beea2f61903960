/*
 * Keeps the unit choices of four Profibus PA analog input blocks in step with each block's
 * selected channel. After a read, each block whose units item is in the result has its unit list
 * rebuilt. When the user edits a block's channel item, that block's list is rebuilt at once. The
 * four Set…XDScaleUnits methods share one pattern: read the block's channel value, look up a named
 * enumeration in the device configuration for that channel, and attach it to the block's units
 * item. Blocks are handled independently, so changing one channel touches only its own units item.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    internal class ProfibusFunctionBlocksMediator : WidgetMediatorBase
    {
        public ProfibusFunctionBlocksMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The presence of each units item is checked, not the channel item, so a read that
            // returns only channel items refreshes no unit lists.
            if (eventArgs.ItemValueResultCollection.Contains("ProfibusPA_AI1Units"))
            {
                SetProfibusPAI1XDScaleUnits();
            }

            // Each block is checked on its own; a read containing the AI1 and AI3 units items
            // refreshes only those two.
            if (eventArgs.ItemValueResultCollection.Contains("ProfibusPA_AI2Units"))
            {
                SetProfibusPAI2XDScaleUnits();
            }

            if (eventArgs.ItemValueResultCollection.Contains("ProfibusPA_AI3Units"))
            {
                SetProfibusPAI3XDScaleUnits();
            }

            if (eventArgs.ItemValueResultCollection.Contains("ProfibusPA_AI4Units"))
            {
                SetProfibusPAI4XDScaleUnits();
            }
        }

        /// <summary>
        /// Maps channel 273 to ProfiAIVolFlowUnitEnumeration, 277 to
        /// ProfPAAIMassFlowUnitEnumeration, 281 to ProfAIDensityUnitEnumeration, 285 to
        /// ProfAITemperatureUnitEnumeration and 392 to ProfibusAIDriveGainEnumeration, then
        /// attaches the result to ProfibusPA_AI1Units.
        /// </summary>
        protected void SetProfibusPAI1XDScaleUnits()
        {
            EnumDataItem item = this._DeviceWidget.GetItem("ProfibusPA_AI1Units") as EnumDataItem;
            // If the units item is absent or is not an EnumDataItem, the as-cast gives null and
            // nothing changes.
            if (null != item)
            {
                DataItem items = this._DeviceWidget.GetItem("ProfibusPA_AI1Channel");
                // Without a channel value there is nothing to map, so the list already attached
                // stays in place.
                if (null != items && items.Value != null)
                {
                    EnumerationDefinition selectedEnumeration = null;

                    // The channel is compared by its string form, so an integer 273 and the string
                    // "273" both match.
                    if (items.Value.ToString() == "273")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfiAIVolFlowUnitEnumeration");
                    }
                    if (items.Value.ToString() == "277")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfPAAIMassFlowUnitEnumeration");
                    }
                    if (items.Value.ToString() == "281")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAIDensityUnitEnumeration");
                    }
                    if (items.Value.ToString() == "285")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAITemperatureUnitEnumeration");
                    }
                    if (items.Value.ToString() == "392")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfibusAIDriveGainEnumeration");
                    }

                    // If the channel matched none of the five values, selectedEnumeration is still
                    // null, and null is what gets attached.
                    item.AttachEnumeration(selectedEnumeration);
                }
            }
        }
        /// <summary>
        /// Same steps as for AI1, reading ProfibusPA_AI2Channel and writing ProfibusPA_AI2Units;
        /// for example, channel 281 attaches ProfAIDensityUnitEnumeration to the AI2 units item.
        /// </summary>
        protected void SetProfibusPAI2XDScaleUnits()
        {
            EnumDataItem item = this._DeviceWidget.GetItem("ProfibusPA_AI2Units") as EnumDataItem;
            if (null != item)
            {
                DataItem items = this._DeviceWidget.GetItem("ProfibusPA_AI2Channel");
                if (null != items && items.Value != null)
                {
                    // Starts as null on each call, so an earlier channel's list is never carried
                    // over.
                    EnumerationDefinition selectedEnumeration = null;

                    // The checks are separate ifs, not else-ifs; because the five strings differ,
                    // at most one assignment runs.
                    if (items.Value.ToString() == "273")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfiAIVolFlowUnitEnumeration");
                    }
                    if (items.Value.ToString() == "277")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfPAAIMassFlowUnitEnumeration");
                    }
                    if (items.Value.ToString() == "281")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAIDensityUnitEnumeration");
                    }
                    if (items.Value.ToString() == "285")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAITemperatureUnitEnumeration");
                    }
                    if (items.Value.ToString() == "392")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfibusAIDriveGainEnumeration");
                    }

                    item.AttachEnumeration(selectedEnumeration);
                }
            }
        }
        /// <summary>
        /// AI3 version of the same mapping; for example, channel 285 attaches
        /// ProfAITemperatureUnitEnumeration to ProfibusPA_AI3Units.
        /// </summary>
        protected void SetProfibusPAI3XDScaleUnits()
        {
            EnumDataItem item = this._DeviceWidget.GetItem("ProfibusPA_AI3Units") as EnumDataItem;
            if (null != item)
            {
                DataItem items = this._DeviceWidget.GetItem("ProfibusPA_AI3Channel");
                if (null != items && items.Value != null)
                {
                    EnumerationDefinition selectedEnumeration = null;

                    // The device configuration is fetched again in each branch, but only the
                    // branch that matches reaches GetEnumeration.
                    if (items.Value.ToString() == "273")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfiAIVolFlowUnitEnumeration");
                    }
                    if (items.Value.ToString() == "277")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfPAAIMassFlowUnitEnumeration");
                    }
                    if (items.Value.ToString() == "281")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAIDensityUnitEnumeration");
                    }
                    if (items.Value.ToString() == "285")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAITemperatureUnitEnumeration");
                    }
                    if (items.Value.ToString() == "392")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfibusAIDriveGainEnumeration");
                    }

                    item.AttachEnumeration(selectedEnumeration);
                }
            }
        }
        /// <summary>
        /// AI4 version, reading ProfibusPA_AI4Channel; for example, channel 392 attaches
        /// ProfibusAIDriveGainEnumeration to ProfibusPA_AI4Units.
        /// </summary>
        protected void SetProfibusPAI4XDScaleUnits()
        {
            EnumDataItem item = this._DeviceWidget.GetItem("ProfibusPA_AI4Units") as EnumDataItem;
            if (null != item)
            {
                DataItem items = this._DeviceWidget.GetItem("ProfibusPA_AI4Channel");
                if (null != items && items.Value != null)
                {
                    EnumerationDefinition selectedEnumeration = null;

                    if (items.Value.ToString() == "273")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfiAIVolFlowUnitEnumeration");
                    }
                    if (items.Value.ToString() == "277")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfPAAIMassFlowUnitEnumeration");
                    }
                    if (items.Value.ToString() == "281")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAIDensityUnitEnumeration");
                    }
                    if (items.Value.ToString() == "285")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfAITemperatureUnitEnumeration");
                    }
                    if (items.Value.ToString() == "392")
                    {
                        selectedEnumeration = ((Device)this._DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("ProfibusAIDriveGainEnumeration");
                    }

                    // An AI4 channel outside the five listed values, such as 300, also passes null
                    // here.
                    item.AttachEnumeration(selectedEnumeration);
                }
            }
        }
        /// <summary>
        /// Reacts only to user edits, not to device-side value changes. The base handler runs
        /// first. Because item names are distinct, at most one of the four checks below matches.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A match on a block's channel item refreshes that same block's units list, so the
            // user sees units that fit the new channel straight away.
            if (eventArgs.Item.Name == "ProfibusPA_AI1Channel")
            {
                SetProfibusPAI1XDScaleUnits();
            }

            if (eventArgs.Item.Name == "ProfibusPA_AI2Channel")
            {
                SetProfibusPAI2XDScaleUnits();
            }

            if (eventArgs.Item.Name == "ProfibusPA_AI3Channel")
            {
                SetProfibusPAI3XDScaleUnits();
            }

            if (eventArgs.Item.Name == "ProfibusPA_AI4Channel")
            {
                SetProfibusPAI4XDScaleUnits();
            }

        }
    }


}
