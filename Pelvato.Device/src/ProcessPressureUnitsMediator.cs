/*
 * Ties the process pressure value to its units item so that both are marked hot together, and
 * recolours the unit label of the ProcessPressure text control. After a read both items are
 * enabled. A user edit of either item sets or clears the hot flag on the other and recolours the
 * label; a device change resets it. MakeControlHot finds the units enumeration and sets the label
 * background; on the reset path it may also clear the hot flag and set the status of the
 * ProcessPressure item.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using NLog;

namespace Pelvato.Device
{
    public class ProcessPressureUnitsMediator : WidgetMediatorBase
    {
        public ProcessPressureUnitsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            _DeviceWidget.EnableItems(new string[] { "ProcessPressureUnits", "ProcessPressure" });
        }
        /// <param name="sender">Sender of the event</param>
        /// <param name="eventArgs">User value changed data item event argument</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs == null || eventArgs.Item == null || eventArgs.Item.Name == null)
            {
                log.Error("ProcessPressureUnitsMediator :: UserValueChanged : eventArgs or eventArgs.Item or eventArgs.Item.Name is Null");
                return;
            }

            // Both cases update the same ProcessPressure control, whose unit label shows the
            // units; #FFFF00 is used while the edited item is hot and #FFFFFF once it is not.
            switch (eventArgs.Item.Name)
            {
                case "ProcessPressureUnits":
                    if (eventArgs.Item.IsHot)
                    {
                        _DeviceWidget.SetHotItem("ProcessPressure");
                        MakeControlHot("ProcessPressure", eventArgs.Item, "#FFFF00");
                    }
                    else
                    {
                        _DeviceWidget.ClearHotItem("ProcessPressure");
                        MakeControlHot("ProcessPressure", eventArgs.Item, "#FFFFFF");
                    }
                    break;
                case "ProcessPressure":
                    if (eventArgs.Item.IsHot)
                    {
                        _DeviceWidget.SetHotItem("ProcessPressureUnits");
                        MakeControlHot("ProcessPressure", eventArgs.Item, "#FFFF00");
                    }
                    else
                    {
                        _DeviceWidget.ClearHotItem("ProcessPressureUnits");
                        MakeControlHot("ProcessPressure", eventArgs.Item, "#FFFFFF");

                    }
                    break;
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // && binds tighter than ||, so a units change always resets the label, while a
            // pressure change does so only when the pressure item is not hot.
            if (eventArgs.Item.Name == "ProcessPressureUnits" || eventArgs.Item.Name == "ProcessPressure" && eventArgs.Item.IsHot == false)
            {
                MakeControlHot("ProcessPressure", eventArgs.Item, "#FFFFFF");
            }
        }

        /// <summary>
        /// The units text comes from ProcessPressureUnits when the changed item is the pressure,
        /// otherwise from the changed item itself, which must then be an EnumDataItem or no
        /// background is set.
        /// </summary>
        private void MakeControlHot(string textCntrlName, DataItem eventArgs, string backgroundColor)
        {
            bool isHart = false;
            EnumDataItem enumDataItem = null;
            if (eventArgs.Name == "ProcessPressure")
            {
                DataItem dataItem = _DeviceWidget.GetItem("ProcessPressureUnits");
                if (dataItem != null)
                {
                    enumDataItem = dataItem as EnumDataItem;
                }
            }
            else
            {
                enumDataItem = eventArgs as EnumDataItem;
            }

            var textControl = _DeviceWidget.GetControl(textCntrlName) as TextControl;
            
           
            // While the item is hot, the background is set only if the control's own item status
            // is not Good.
            if (eventArgs.IsHot)
            {
                if (textControl != null && enumDataItem != null && textControl.DataItem != null && textControl.DataItem.Status != IOStatus.Good)
                {
                    textControl.SetUnitBackGround(enumDataItem.CurrentEnumDataValue.Text, backgroundColor);
                }
                
            }
            else
            {
                // When the item is not hot, the status must not be Good without the IsHart
                // feature; with IsHart the units text alone is enough.
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    if (textControl != null && enumDataItem != null && enumDataItem.CurrentEnumDataValue != null &&
                        enumDataItem.CurrentEnumDataValue.Name != null && textControl.DataItem.Status != IOStatus.Good)
                    {
                        textControl.SetUnitBackGround(enumDataItem.Text, backgroundColor);
                    }
                }
                else
                {
                    isHart = true;
                    if (textControl != null && enumDataItem != null && enumDataItem.Text != null)
                    {
                        textControl.SetUnitBackGround(enumDataItem.Text, backgroundColor);
                    }
                }
                if(textControl != null)
                {
                    // The pressure item is marked not hot with status LimitExceeded on the HART
                    // reset colour, or, without HART, whenever the control's status is not Good.
                    // Example: HART, colour #FFFFFF and status Good still set LimitExceeded.
                    if ((isHart && backgroundColor == "#FFFFFF") || (!isHart && (textControl.DataItem.Status != IOStatus.Good)))
                    {
                        DataItem item = _DeviceWidget.GetItem(textCntrlName);
                        if(item != null)
                        {
                            item.IsHot = false;
                            item.Status = IOStatus.LimitExceeded;
                        }
                    }
                }
            }
        }
        //NLog object
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
