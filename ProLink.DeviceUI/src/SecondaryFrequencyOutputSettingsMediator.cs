/*
 * Keeps FO2FixedValue and SecondaryFrequencyOutputVariable in step for the secondary frequency
 * output, using freqVar = flowRef / freqRef * fixedFreq with reference values read from
 * FO2FrequencyFactor and FO2FlowRateFactor. SecondaryFOFixed decides which of the pair is editable
 * and which is derived. InitializeSubscription must run first, because it creates the
 * SecondaryFixFrequencyOutput helper that OnCancel uses for device type codes 70, 71 and 76; other
 * device types run the read-only operation on cancel. Device changes to
 * SecondaryfrequencyOutputSource set the unit on the variable's text control.
 */
namespace ProLink.DeviceUI
{
    using System;
    using Core;
    using Core.Client;
    using Core.UI;
    using Controls;

    public class SecondaryFrequencyOutputSettingsMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Null until InitializeSubscription runs; OnCancel for type codes 70, 71 and 76 would
        /// throw NullReferenceException if called earlier.
        /// </summary>
        private SecondaryFixFrequencyOutput _fixFrequencyOutput;

        public SecondaryFrequencyOutputSettingsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region Public Methods

        public override void InitializeSubscription()
        {
            // The variable is computed before the helper exists and is marked not hot.
            // FO2FixedValue starts enabled and the variable disabled until the first
            // UserValueChanged applies SecondaryFOFixed.
            InitializeFrequencyOutputVariable(false);
            this._fixFrequencyOutput = new SecondaryFixFrequencyOutput(this.Device);

            _DeviceWidget.EnableItem(ItemNames.FO2FixedValue);
            _DeviceWidget.DisableItem(ItemNames.SecondaryFrequencyOutputVariable);

            base.InitializeSubscription();
        }

        /// <summary>
        /// Event raised when user cancels the data entry
        /// </summary>
        public override void OnCancel()
        {
            base.OnCancel();
            string response = string.Empty;

            // Types 70, 71 and 76 release the fixed frequency through the helper instead of
            // running the operation.
            if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 76)
            {
                this._fixFrequencyOutput.UnFixFreq(out response);
            }
            else
            {
                _DeviceWidget.ExecuteOperation(OperationNames.FrequencyOutputSettingsReadOnlyOperation);
            }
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
                    // The string comparison is exact and case-sensitive. The unit comes from the
                    // definition of the selected source entry, and a null or empty result at any
                    // step leaves the unit unchanged.
                    if (eventArgs.Item.Name == "SecondaryfrequencyOutputSource")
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
                                        IProLinkControl dataControl = _DeviceWidget.GetControl(ItemNames.SecondaryFrequencyOutputVariable);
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
            // Recalculation happens before the enabled states are reapplied from SecondaryFOFixed
            // and before the base handler runs.
            itemValueChanged(eventArgs.Item);
            var fixValue = _DeviceWidget.GetItem(ItemNames.SecondaryFOFixed);
            bool enable = false;

            // A missing item or a null value counts as not fixed: the variable becomes editable
            // and FO2FixedValue read-only.
            if (fixValue != null && fixValue.Value != null && Convert.ToBoolean(fixValue.Value))
            {
                enable = true;
            }

            EnableDisableItem(ItemNames.FO2FixedValue, enable);

            EnableDisableItem(ItemNames.SecondaryFrequencyOutputVariable, !enable);


            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// user value changed event common function
        /// </summary>
        /// <param name="changedItem">the item change trigger the event</param>
        private void itemValueChanged(DataItem changedItem)
        {
            var fixValue = _DeviceWidget.GetItem(ItemNames.SecondaryFOFixed);

            // In fixed mode, an edit to FO2FixedValue recomputes the variable and marks it hot. In
            // unfixed mode, an edit to the variable back-computes FO2FixedValue. Edits to the
            // inactive field, or to any other item, trigger no recalculation.
            if (changedItem.Name == ItemNames.FO2FixedValue)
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
            else if (changedItem.Name == ItemNames.SecondaryFrequencyOutputVariable)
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
            // Each failed or unparsable read becomes 0. Example: FO2FrequencyFactor 2000,
            // FO2FlowRateFactor 100 and FO2FixedValue 500 give 100 / 2000 * 500 = 25. A zero
            // frequency factor divides by zero in double arithmetic and yields Infinity or NaN.
            double freqRef = ReadItemValue("FO2FrequencyFactor", out result);
            double flowRef = ReadItemValue("FO2FlowRateFactor", out result);
            double fixedFreq = ReadItemValue(ItemNames.FO2FixedValue, out result);
            double freqVar = flowRef / freqRef * fixedFreq;
            UpdateDataItem(ItemNames.SecondaryFrequencyOutputVariable, freqVar, isHot);
        }


        /// <summary>
        /// update Frequency Output Variable
        /// </summary>
        /// <param name="isHot">if the value from device , set to false, elese set to true</param>
        private void UpdateFrequencyOutputVariable(bool isHot)
        {
            StatusCode result = StatusCode.Good;
            double freqRef = ReadItemValue("FO2FrequencyFactor", out result);
            double flowRef = ReadItemValue("FO2FlowRateFactor", out result);
            // Uses the on-screen FO2FixedValue, so the user's unsaved entry drives the result
            // while the factors still come from the device.
            double fixedFreq = GetItemValue(ItemNames.FO2FixedValue);
            double freqVar = flowRef / freqRef * fixedFreq;
            UpdateDataItem(ItemNames.SecondaryFrequencyOutputVariable, freqVar, isHot);
        }

        /// <summary>
        /// update fixed frequency default the value is 0 
        /// </summary>
        private void UpdateFixedFrequency()
        {
            StatusCode result = StatusCode.Good;
            double freqRef = ReadItemValue("FO2FrequencyFactor", out result);
            double flowRef = ReadItemValue("FO2FlowRateFactor", out result);
            // Inverse of the variable formula: with the values above, 2000 / (100 / 25) = 500. A
            // zero variable or a zero flow factor leaves the fixed value at 0 instead of dividing
            // by zero.
            double freqVar = GetItemValue(ItemNames.SecondaryFrequencyOutputVariable);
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

            // Written as a user value through SetUserValue and marked hot, unlike UpdateDataItem,
            // which assigns Value directly.
            UpdateDataItemManually(ItemNames.FO2FixedValue, fixedFreq, true);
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
            // The status is the result of Device.Read. A bad status, a null value or an unparsable
            // value returns 0, which looks like a real zero unless the caller checks status.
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
