/*
 * Edit view for the secondary mA output. It keeps a fixed mA value and its equivalent process
 * variable in step, using linear scaling between the variable's 4 mA and 20 mA values. When the
 * fixed flag item is set, the mA field is editable and changing it recomputes the variable; when
 * the flag is clear, the variable field is editable and changing it recomputes the mA value. The 4
 * mA and 20 mA range values are read from the device on every calculation, while the value being
 * edited comes from the widget item. When the HART secondary variable selection changes, the unit
 * shown on the variable control follows the selected variable's definition.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// SecondaryMAOutputSettingsMediator
    /// </summary>
    public class SecondaryMAOutputSettingsMediator : WidgetMediatorBase
    {

        /// <summary>
        ///  SecondaryMAOutputSettingsMediator
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="dataConfiguration">dataConfiguration</param>
        /// <param name="widgetDefinition">widgetDefinition</param>
        public SecondaryMAOutputSettingsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// InitializeSubscription
        /// </summary>
        public override void InitializeSubscription()
        {
            // Starts from the device's stored fixed mA value; isHot false keeps this starting
            // value off the hot list.
            InitializePrimaryMaOutputFixed(false);
            // The variable field starts disabled; UserValueChanged later sets both fields' enabled
            // state from the fixed flag.
            EnableDisableItem("MA2OutputVariable", false);
            base.InitializeSubscription();
        }

        /// <summary>
        /// DeviceValueChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Base handling runs first; the unit update applies only to changes of the HART
            // secondary variable code item.
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == AppConstants.ItemName.SecondaryVariableCodeHART)
            {
                if (eventArgs.Item is EnumDataItem)
                {
                    EnumDataItem enumItem = eventArgs.Item as EnumDataItem;
                    if (enumItem.CurrentEnumDataValue != null)
                    {
                        // The selected enum value's name is used as an item name to look up its
                        // definition and unit.
                        DataItemDefinition itemDef = Device.GetDataItemDefinition(enumItem.CurrentEnumDataValue.Name);
                        if (itemDef != null)
                        {
                            if (!string.IsNullOrEmpty(itemDef.Unit))
                            {
                                // Looked up by this exact control name; nothing changes unless the
                                // control is a TextControl and the definition has a non-empty
                                // unit.
                                IProLinkControl ctr = _DeviceWidget.GetControl("MAO2utputVariable");
                                if (ctr is TextControl)
                                {
                                    (ctr as TextControl).SetUnitDataItem(itemDef.Unit);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UserValueChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Recalculation runs before the enabled states are set and before the base handling.
            itemValueChanged(eventArgs.Item);
            bool isFixedValue = false;
            DataItem item = _DeviceWidget.GetItem(AppConstants.ItemName.SecondaryMaOFixed);
            if (item != null && Convert.ToBoolean(item.Value))
            {
                isFixedValue = true;
            }
            // With the fixed flag set, the mA field is enabled and the variable field disabled;
            // with it clear, the reverse. A missing flag item counts as clear.
            EnableDisableItem(AppConstants.ItemName.SecondaryMaOutputFixed, isFixedValue);
            EnableDisableItem("MA2OutputVariable", !isFixedValue);
            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// EnableDisableItem
        /// </summary>
        /// <param name="itemName">itemName</param>
        /// <param name="enable">enable</param>
        private void EnableDisableItem(string itemName, bool enable)
        {
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null)
            {
                item.Enabled = enable;
            }
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        public override void OnCancel()
        {
            base.OnCancel();
            // Runs after the base cancel handling has finished.
            _DeviceWidget.ExecuteOperation(AppConstants.OperationName.SecondaryOutputSettingsReadOnlyOperation);
        }

        /// <summary>
        /// itemValueChanged
        /// </summary>
        /// <param name="changedItem">changedItem</param>
        private void itemValueChanged(DataItem changedItem)
        {
            DataItem item = _DeviceWidget.GetItem(AppConstants.ItemName.SecondaryMaOFixed);
            // Recalculates only in the direction that matches the flag: mA edits when fixed,
            // variable edits when not fixed. Edits to other items change nothing here.
            if (changedItem.Name == AppConstants.ItemName.SecondaryMaOutputFixed)
            {
                if (item != null && Convert.ToBoolean(item.Value))
                {
                    UpdatePrimaryMaOutputFixed(true);
                }
            }
            else if (changedItem.Name == "MA2OutputVariable")
            {
                // A missing flag item blocks recalculation in this branch, as it does in the one
                // above.
                if (item != null && !Convert.ToBoolean(item.Value))
                {
                    UpdateMAOutputVariable();
                }
            }
        }

        /// <summary>
        /// InitializePrimaryMaOutputFixed
        /// </summary>
        /// <param name="isHot">isHot</param>
        private void InitializePrimaryMaOutputFixed(bool isHot)
        {
            StatusCode status;
            // status is overwritten by each read and never checked; a failed read gives 0.0.
            double varAt4 = ReadItemValue(AppConstants.ItemName.SecondaryVariableAt4mA, out status);
            double varAt20 = ReadItemValue(AppConstants.ItemName.SecondaryVariableAt20mA, out status);
            double maOutput = ReadItemValue(AppConstants.ItemName.SecondaryMaOutputFixed, out status);

            // Maps 4 mA to varAt4 and 20 mA to varAt20. For example, a range of 0 to 100 and 12 mA
            // give (100 - 0) * 8 / 16 + 0 = 50.
            double var = (varAt20 - varAt4) * (maOutput - 4.0) / 16.0 + varAt4;
            UpdateDataItem("MA2OutputVariable", var, isHot);
        }

        /// <summary>
        /// UpdatePrimaryMaOutputFixed
        /// </summary>
        /// <param name="isHot">isHot</param>
        private void UpdatePrimaryMaOutputFixed(bool isHot)
        {
            StatusCode status;
            double varAt4 = ReadItemValue(AppConstants.ItemName.SecondaryVariableAt4mA, out status);
            double varAt20 = ReadItemValue(AppConstants.ItemName.SecondaryVariableAt20mA, out status);
            // Unlike InitializePrimaryMaOutputFixed, the mA value comes from the widget item (the
            // user's entry), not from the device, and the result is marked hot.
            double maOutput = GetItemValue(AppConstants.ItemName.SecondaryMaOutputFixed);

            double var = (varAt20 - varAt4) * (maOutput - 4.0) / 16.0 + varAt4;
            UpdateDataItem("MA2OutputVariable", var, isHot);
        }

        /// <summary>
        /// UpdateMAOutputVariable
        /// </summary>
        private void UpdateMAOutputVariable()
        {
            StatusCode status;
            double varAt4 = ReadItemValue(AppConstants.ItemName.SecondaryVariableAt4mA, out status);
            double varAt20 = ReadItemValue(AppConstants.ItemName.SecondaryVariableAt20mA, out status);
            double maOutputVariable = GetItemValue("MA2OutputVariable");

            // Inverse of the mA-to-variable mapping. For example, a range of 0 to 100 and a
            // variable of 25 give 16 * 25 / 100 + 4 = 8 mA. Equal range ends give Infinity or NaN
            // under double division.
            double var = 16.0 * (maOutputVariable - varAt4) / (varAt20 - varAt4) + 4.0;
            // Written through SetUserValue rather than by assigning Value directly, and marked
            // hot.
            UpdateDataItemManually(AppConstants.ItemName.SecondaryMaOutputFixed, var, true);
        }

        /// <summary>
        /// GetItemValue
        /// </summary>
        /// <param name="itemName">itemName</param>
        /// <returns>double</returns>
        private double GetItemValue(string itemName)
        {
            double itemValue = 0.0;
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null && item.Value != null)
            {
                // A missing item, a null value or unparsable text gives 0.0.
                double.TryParse(item.Value.ToString(), out itemValue);
            }
            return itemValue;
        }

        /// <summary>
        /// UpdateDataItem
        /// </summary>
        /// <param name="itemName">itemName</param>
        /// <param name="value">value</param>
        /// <param name="isHot">isHot</param>
        private void UpdateDataItem(string itemName, object value, bool isHot)
        {
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null)
            {
                // Assigns Value directly, unlike UpdateDataItemManually, which uses SetUserValue.
                item.Value = value;
                item.IsHot = isHot;
            }
        }

        /// <summary>
        /// UpdateDataItemManually
        /// </summary>
        /// <param name="itemName">itemName</param>
        /// <param name="value">value</param>
        /// <param name="isHot">isHot</param>
        private void UpdateDataItemManually(string itemName, object value, bool isHot)
        {
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null)
            {
                item.SetUserValue(value);
                item.IsHot = isHot;
            }
        }

        /// <summary>
        /// ReadItemValue
        /// </summary>
        /// <param name="itemName">itemName</param>
        /// <param name="status">status</param>
        /// <returns>double</returns>
        private double ReadItemValue(String itemName, out StatusCode status)
        {
            status = StatusCode.Good;
            double itemValue = 0.0;
            object obj = null;
            status = Device.Read(itemName, out obj);
            if (StatusCode.IsGood(status) && obj != null)
            {
                // Only a good status with a non-null value is parsed; anything else returns 0.0.
                double.TryParse(obj.ToString(), out itemValue);
            }
            return itemValue;
        }
    }
}
