/*
 * Keeps the fixed frequency and the equivalent frequency output variable in step using freqVar =
 * flowRef / freqRef * fixedFreq, where both reference values are read from the device on every
 * calculation. The FOFixed item decides which of the pair the user edits. When it is true,
 * FixedFrequency is editable and the variable is recomputed from it. When it is false, the
 * variable is editable and FixedFrequency is derived back from it. Device changes to the output
 * variable code set the unit shown on the variable's text control, and cancelling runs the
 * frequency output read-only operation.
 */
namespace ProLink.DeviceUI
{
    using System;
    using Core;
    using Core.Client;
    using Core.UI;
    using Controls;

    public class FrequencyOutputSettingsMediator : WidgetMediatorBase
    {
        public FrequencyOutputSettingsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region Public Methods

        /// <summary>
        /// The initial variable is computed from device values and marked not hot. FixedFrequency
        /// starts enabled and the variable disabled until UserValueChanged reapplies the FOFixed
        /// rule.
        /// </summary>
        public override void InitializeSubscription()
        {
            InitializeFrequencyOutputVariable(false);
            _DeviceWidget.EnableItem(ItemNames.FixedFrequency);
            _DeviceWidget.DisableItem(ItemNames.FrequencyOutputVariable);

            base.InitializeSubscription();
        }

        /// <summary>
        /// Event raised when user cancels the data entry
        /// </summary>
        public override void OnCancel()
        {
            base.OnCancel();
            _DeviceWidget.ExecuteOperation(OperationNames.FrequencyOutputSettingsReadOnlyOperation);
        }

        /// <summary>
        /// This will get called when the device item value is changed.
        /// </summary>
        /// <param name="sender">device item value change event raiser</param>
        /// <param name="eventArgs">event argument passed to the event</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            if (eventArgs != null)
            {
                if (eventArgs.Item != null)
                {
                    // Only a change of the output variable code matters here. The unit comes from
                    // the definition of the currently selected enumeration entry, and a null or
                    // empty result at any step leaves the current unit in place.
                    if (eventArgs.Item.Name == ItemNames.FreqPulseOutputVariableCode)
                    {
                        if (eventArgs.Item is EnumDataItem)
                        {
                            EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;
                            if (enumDataItem.CurrentEnumDataValue != null)
                            {
                                DataItemDefinition dataItemDefinition = this.Device.GetDataItemDefinition(enumDataItem.CurrentEnumDataValue.Name);
                                if (dataItemDefinition != null)
                                {
                                    if (!string.IsNullOrEmpty(dataItemDefinition.Unit))
                                    {
                                        IProLinkControl dataControl = _DeviceWidget.GetControl(ItemNames.FrequencyOutputVariable);
                                        if (dataControl is TextControl)
                                        {
                                            (dataControl as TextControl).SetUnitDataItem(dataItemDefinition.Unit);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This will get called when the user changes the value in the user interface and leaves the changed content control.
        /// </summary>
        /// <param name="sender">Object raising the event.</param>
        /// <param name="eventArgs">DataItemEventArgs for the data items changed.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Order matters: the dependent value is recalculated first, then the enabled states
            // are set from FOFixed, and only then does the base handler see the change.
            itemValueChanged(eventArgs.Item);
            var fixValue = _DeviceWidget.GetItem(ItemNames.FOFixed);
            bool enable = false;

            // A missing item or a null value counts as not fixed, which makes the variable
            // editable and FixedFrequency read-only.
            if (fixValue != null && fixValue.Value != null && Convert.ToBoolean(fixValue.Value))
            {
                enable = true;
            }

            EnableDisableItem(ItemNames.FixedFrequency, enable);

            EnableDisableItem(ItemNames.FrequencyOutputVariable, !enable);


            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// user value changed event common function
        /// </summary>
        /// <param name="changedItem">the item change trigger the event</param>
        private void itemValueChanged(DataItem changedItem)
        {
            var fixValue = _DeviceWidget.GetItem(ItemNames.FOFixed);

            // Changing FixedFrequency while fixed recomputes the variable and marks it hot;
            // changing the variable while not fixed back-computes FixedFrequency. Other items, and
            // edits to the field that is not the active one, trigger no recalculation.
            // Convert.ToBoolean returns false for a null value.
            if (changedItem.Name == ItemNames.FixedFrequency)
            {
                if (fixValue != null)
                {
                    if (Convert.ToBoolean(fixValue.Value))
                    {
                        UpdateFrequencyOutputVariable(true);
                        return;
                    }
                }

            }
            else if (changedItem.Name == ItemNames.FrequencyOutputVariable)
            {
                if (fixValue != null)
                {
                    if (!Convert.ToBoolean(fixValue.Value))
                    {
                        UpdateFixedFrequency();
                    }
                }
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Intial frequency output variable
        /// </summary>
        /// <param name="isHot">if the value from device , set to false, elese set to true</param>       
        private void InitializeFrequencyOutputVariable(bool isHot)
        {
            StatusCode result = StatusCode.Good;
            // A failed or unparsable read yields 0 from ReadItemValue. Example: freqRef 1000,
            // flowRef 500 and fixedFreq 200 give 500 / 1000 * 200 = 100. With freqRef 0 the
            // division by zero is done in double arithmetic and gives Infinity or NaN rather than
            // an exception.
            double freqRef = ReadItemValue(ItemNames.FrequencyOutputFrequency, out result);
            double flowRef = ReadItemValue(ItemNames.FrequencyOutputFlowrate, out result);
            double fixedFreq = ReadItemValue(ItemNames.FixedFrequency, out result);
            double freqVar = flowRef / freqRef * fixedFreq;
            UpdateDataItem(ItemNames.FrequencyOutputVariable, freqVar, isHot);
        }


        /// <summary>
        /// update Frequency Output Variable
        /// </summary>
        /// <param name="isHot">if the value from device , set to false, elese set to true</param>
        private void UpdateFrequencyOutputVariable(bool isHot)
        {
            StatusCode result = StatusCode.Good;
            double freqRef = ReadItemValue(ItemNames.FrequencyOutputFrequency, out result);
            double flowRef = ReadItemValue(ItemNames.FrequencyOutputFlowrate, out result);
            // Unlike the initial calculation, FixedFrequency is taken from the on-screen item, so
            // the user's unsaved entry drives the result while the reference values still come
            // from the device.
            double fixedFreq = GetItemValue(ItemNames.FixedFrequency);
            double freqVar = flowRef / freqRef * fixedFreq;
            UpdateDataItem(ItemNames.FrequencyOutputVariable, freqVar, isHot);
        }

        /// <summary>
        /// update fixed frequency default the value is 0 
        /// </summary>
        private void UpdateFixedFrequency()
        {
            StatusCode result = StatusCode.Good;
            double freqRef = ReadItemValue(ItemNames.FrequencyOutputFrequency, out result);
            double flowRef = ReadItemValue(ItemNames.FrequencyOutputFlowrate, out result);
            // Inverse of the formula used for the variable: fixedFreq = freqRef / (flowRef /
            // freqVar). Example: freqRef 1000, flowRef 500 and freqVar 100 give a factor of 5 and
            // a fixedFreq of 200. A zero variable or a zero flowRef leaves fixedFreq at 0 instead
            // of dividing by zero.
            double freqVar = GetItemValue(ItemNames.FrequencyOutputVariable);
            double flowToFreqfactor = 0;
            double fixedFreq = 0;
            if (freqVar != 0)
            {
                flowToFreqfactor = flowRef / freqVar;
            }

            if (flowToFreqfactor != 0)
            {
                fixedFreq = freqRef / flowToFreqfactor;                
            }
            // Written through SetUserValue and marked hot, unlike UpdateDataItem, which assigns
            // Value directly.
            UpdateDataItemManually(ItemNames.FixedFrequency, fixedFreq, true);
        }

        private void EnableDisableItem(string itemName, bool enable)
        {
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null)
            {
                item.Enabled = enable;
            }
        }

        /// <summary>
        /// Returns 0 for a missing item, a null value, or text that double.TryParse rejects under
        /// the current culture.
        /// </summary>
        private double GetItemValue(string itemName)
        {
            double itemValue = 0;
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null && item.Value != null)
            {
                double.TryParse(item.Value.ToString(), out itemValue);
            }

            return itemValue;
        }

        /// <summary>
        /// Assigns Value directly and sets the hot flag; does nothing when the widget has no such
        /// item.
        /// </summary>
        private void UpdateDataItem(string itemName, object value, bool isHot)
        {
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null)
            {
                item.Value = value;
                item.IsHot = isHot;
            }
        }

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
        /// Read item value from device and convert to double
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <param name="status">result of read operation</param>
        /// <returns>item value of type double</returns>
        private double ReadItemValue(string itemName, out StatusCode status)
        {
            status = StatusCode.Good;
            object val;
            double itemValue = 0;
            // The status comes from Device.Read. A bad status, a null value or an unparsable value
            // all return 0, so a caller cannot tell a failed read from a real zero without
            // checking status.
            status = Device.Read(itemName, out val);

            if (StatusCode.IsGood(status))
            {
                if (val != null)
                {
                    double.TryParse(val.ToString(), out itemValue);
                }
            }

            return itemValue;
        }

        #endregion

    }
}
