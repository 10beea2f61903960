/*
 * Keeps the seven basic setup items (calibration number, tube size, flow units, 4 mA and 20 mA
 * values, damping and Modbus tube size) in step with user edits and device reads, and scales the
 * tube size before it is written. A user edit that makes FlowUnits hot disables the other six
 * items until FlowUnits is no longer hot. A device change of FlowUnits, or a read that leaves no
 * hot items, enables all seven again. A device change of FlowUnits also clears the hot state of
 * the 4 mA and 20 mA items and refreshes the widget.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;

using NLog;

namespace Pelvato.Device
{
    internal class BasicSetupMediator8732E : WidgetMediatorBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public BasicSetupMediator8732E(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Items are enabled only when nothing is hot, so a read that arrives while FlowUnits
            // is still hot does not undo the lock set in UserValueChanged.
            if (_DeviceWidget.GetHotItems().Count == 0)
            {
                _DeviceWidget.EnableItems(new string[] { "flow_tube_calibration_number", "flow_tube_size", "FlowUnits", "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping", "flow_tube_size_Modbus" });
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // Only the outgoing entry is replaced and the widget item keeps its value; for
            // example, a tube size of 2.5 is sent as 250.
            if (eventArgs.ItemValueCollection.Contains("flow_tube_size"))
            {
                eventArgs.ItemValueCollection["flow_tube_size"].Value = GetConvertedValue("flow_tube_size");
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "FlowUnits":
                    _DeviceWidget.EnableItems(new string[] { "flow_tube_calibration_number", "flow_tube_size", "FlowUnits", "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping", "flow_tube_size_Modbus" });
                    // Each RefreshDependentItem call starts its own RefreshAsync, so one FlowUnits
                    // change from the device triggers two refreshes.
                    RefreshDependentItem("PrimaryVariableAt4mA");
                    RefreshDependentItem("PrimaryVariableAt20mA");

                    break;
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // While FlowUnits is hot, true is passed and the other six items are disabled; once it
            // is no longer hot, false is passed and all seven are enabled.
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "FlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                }
            }
            if (!eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "FlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Converts the item values to PLC specifiec values
        /// </summary>
        /// <param name="ItemName"></param>
        /// <returns></returns>
        public short GetConvertedValue(string ItemName)
        {
            // Multiplies by 100 and truncates toward zero through the long cast, so 0.125 becomes
            // 12.5 and then 12. A missing item throws NullReferenceException and non-numeric text
            // throws FormatException; both are logged and rethrown. A null value converts to 0.
            // Unless checked arithmetic is enabled, the long-to-short cast keeps only the low 16
            // bits, so results above 32767 (a size above 327.67) do not come through intact.
            try
            {
                return (short)(long)(Convert.ToDecimal(_DeviceWidget.GetItem(ItemName).Value) * 100);
            }
            catch (System.Exception exception)
            {
                log.Error(" Error while executing Event notification's Methods", exception);
                throw;
            }
            return 0;
        }

        public void EnableDisableControl(string ControlName, bool value)
        {
            // With value true, every listed name except ControlName is disabled and ControlName
            // itself is enabled. With false, all seven are enabled, ControlName included.
            foreach (var controlName in new string[] { "flow_tube_calibration_number", "flow_tube_size", "FlowUnits", "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping", "flow_tube_size_Modbus" })
            {
                if (ControlName != controlName && value)
                {
                    _DeviceWidget.DisableItem(controlName);
                }
                else
                {
                    _DeviceWidget.EnableItem(controlName);
                }
            }
        }

        /// <summary>
        /// Refresh item name that is dependent
        /// </summary>
        /// <param name="itemName">Item name</param>
        public void RefreshDependentItem(string itemName)
        {
            DataItem item = _DeviceWidget.GetItem(itemName);
            // The hot mark is cleared only on an item that exists and is hot. The refresh runs in
            // every case, even when the item is missing.
            if (item != null && item.IsHot)
            {
                _DeviceWidget.ClearHotItem(itemName);
            }
            _DeviceWidget.RefreshAsync();
        }
    }
}
