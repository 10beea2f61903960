/*
 * Drives the editable tertiary mA output settings, keeping a fixed mA value and its process
 * variable in step. They are linked by a linear map of the 4–20 mA span onto the device's
 * TertiaryMAOLRV..TertiaryMAOURV range. The TertiaryMaOFixed flag picks which of the two is
 * enabled for editing; the other is disabled and recomputed from it on each user change. When the
 * device reports a new TertiaryMAOSource selection, the unit from that selection's definition is
 * shown on the process variable control. Cancelling runs the read-only settings operation on Gen5
 * devices only.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class TertiaryMAOutputSettingsMediator : WidgetMediatorBase
    {
        public TertiaryMAOutputSettingsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) 
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            // The starting process variable comes from the fixed mA value read from the device,
            // not from the widget, and the process variable field starts disabled.
            InitializePrimaryMaOutputFixed(false);
            EnableDisableItem("MAOutput3Variable", false);
            base.InitializeSubscription();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            if (eventArgs != null && eventArgs.Item != null)
            {
                switch (eventArgs.Item.Name)
                {
                    case "TertiaryMAOSource":
                        EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;
                        if (enumDataItem != null)
                        {
                            if (enumDataItem.CurrentEnumDataValue != null)
                            {
                                // The selected enum value's Name is used as a data item name to
                                // look up a definition. A missing definition or empty unit leaves
                                // the shown unit unchanged.
                                DataItemDefinition def = Device.GetDataItemDefinition(enumDataItem.CurrentEnumDataValue.Name);

                                if (def != null && !string.IsNullOrEmpty(def.Unit))
                                {
                                    var item = _DeviceWidget.GetControl("MAOutput3Variable");
                                    if (item is TextControl)
                                    {
                                        (item as TextControl).SetUnitDataItem(def.Unit);
                                    }
                                }
                            }
                        }

                        break;
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The dependent field is recomputed before the enable states change and before the
            // base handler runs.
            itemValueChanged(eventArgs.Item);
            bool disableMAOutputVariable = false;

            DataItem primaryMaOFixed = _DeviceWidget.GetItem("TertiaryMaOFixed");
            if (primaryMaOFixed != null && System.Convert.ToBoolean(primaryMaOFixed.Value))
            {
                disableMAOutputVariable = true;
            }

            // Fixed mode enables TertiaryMAOFixedValue and disables MAOutput3Variable. Variable
            // mode does the reverse, and so does a missing flag item.
            EnableDisableItem("TertiaryMAOFixedValue", disableMAOutputVariable);
            EnableDisableItem("MAOutput3Variable", !disableMAOutputVariable);
            
            base.UserValueChanged(sender, eventArgs);
        }

        private void EnableDisableItem(string itemName, bool enable)
        {
            DataItem dataItem = _DeviceWidget.GetItem(itemName);
            if (dataItem != null)
            {
                dataItem.Enabled = enable;
            }
        }

        private void itemValueChanged(DataItem changedItem)
        {
            DataItem primaryMaOFixed = _DeviceWidget.GetItem("TertiaryMaOFixed");

            // Only an edit to the field that is active for the current mode triggers a recompute.
            // An edit to the other field, or a missing flag item, changes nothing.
            if (changedItem.Name == "TertiaryMAOFixedValue")
            {
                if (primaryMaOFixed != null && System.Convert.ToBoolean(primaryMaOFixed.Value))
                {
                    UpdatePrimaryMaOutputFixed(true);
                }
            }
            else if (changedItem.Name == "MAOutput3Variable")
            {
                if (primaryMaOFixed != null && !System.Convert.ToBoolean(primaryMaOFixed.Value))
                {
                    UpdateMAOutputVariable();
                }
            }
        }

        private void InitializePrimaryMaOutputFixed(bool isHot)
        {
            StatusCode status;
            double lowerRange = ReadItemValue("TertiaryMAOLRV", out status);
            double upperRange = ReadItemValue("TertiaryMAOURV", out status);
            double currentOut = ReadItemValue("TertiaryMAOFixedValue", out status);

            // With LRV 0, URV 200 and 8 mA read from the device: 200 × (8 − 4) / 16 + 0 = 50.
            double writeVariable = ((upperRange - lowerRange) * (currentOut - 4) / 16) + lowerRange;

            UpdateDataItem("MAOutput3Variable", writeVariable, isHot);
        }

        private void UpdatePrimaryMaOutputFixed(bool isHot)
        {
            StatusCode status;
            double lowerRange = ReadItemValue("TertiaryMAOLRV", out status);
            double upperRange = ReadItemValue("TertiaryMAOURV", out status);
            // Unlike the initial calculation, the mA value is the user's current entry on the
            // widget rather than a device read.
            double currentOut = GetItemValue("TertiaryMAOFixedValue");

            double writeVariable = ((upperRange - lowerRange) * (currentOut - 4) / 16) + lowerRange;

            UpdateDataItem("MAOutput3Variable", writeVariable, isHot);
        }

        private void UpdateMAOutputVariable()
        {
            StatusCode status;
            double lowerRange = ReadItemValue("TertiaryMAOLRV", out status);
            double upperRange = ReadItemValue("TertiaryMAOURV", out status);
            double primaryOut = GetItemValue("MAOutput3Variable");

            // Inverse of the mA-to-variable map: with LRV 0, URV 200 and a variable of 50, 16 × 50
            // / 200 + 4 = 8 mA. Equal LRV and URV make this a double division by zero, giving
            // infinity or NaN rather than an exception.
            double writeVariable = ((16 * (primaryOut - lowerRange)) / (upperRange - lowerRange)) + 4;

            // Written through SetUserValue rather than by assigning Value, and marked hot.
            UpdateDataItemManually("TertiaryMAOFixedValue", writeVariable, true);
        }

        /// <summary>
        /// Reads the widget's current value, not the device. It returns 0 when the item or its
        /// value is missing or the text does not parse.
        /// </summary>
        private double GetItemValue(string itemName)
        {
            double dValue = 0;
            DataItem dataItem = _DeviceWidget.GetItem(itemName);
            if (dataItem != null && dataItem.Value != null)
            {
                double.TryParse(dataItem.Value.ToString(), out dValue);
            }

            return dValue;
        }

        private void UpdateDataItem(string itemName, object value, bool isHot)
        {
            DataItem dataItem = _DeviceWidget.GetItem(itemName);
            if (dataItem != null)
            {
                dataItem.Value = value;
                dataItem.IsHot = isHot;
            }
        }

        private void UpdateDataItemManually(string itemName, object value, bool isHot)
        {
            DataItem dataItem = _DeviceWidget.GetItem(itemName);
            if (dataItem != null)
            {
                dataItem.SetUserValue(value);
                dataItem.IsHot = isHot;
            }
        }

        public override void OnCancel()
        {
            base.OnCancel();
            if (Device.IsGen5Device)
            {
                _DeviceWidget.ExecuteOperation("TertiaryOutputSettingsReadOnlyOperation");
            }
        }

        /// <summary>
        /// Reads from the device and returns 0 unless the read status is good and the data parses
        /// as a double.
        /// </summary>
        private double ReadItemValue(string itemName, out StatusCode status)
        {
            status = StatusCode.Good;

            double result = 0;

            object data = null;
            status = Device.Read(itemName, out data);
            if (StatusCode.IsGood(status) && data != null)
            {
                double.TryParse(data.ToString(), out result);
            }

            return result;
        }

    }
}
