/*
 * Drives the primary mA output screens, where the output is set either as a fixed current in mA or
 * as a primary-variable value mapped onto the 4-20 mA scale whose end points the device holds in
 * PrimaryVariableAt4mA and PrimaryVariableAt20mA. The editable mediator keeps the two entries in
 * step and enables only the one matching the PrimaryMaOFixed choice.
 * PrimaryOutputSettingsOperation validates and writes them, and the read-only mediator mirrors the
 * editable widget's choice. Cancelling either mediator runs
 * PrimaryOutputSettingsReadOnlyOperation, which writes 0 to PrimaryMaOutputFixed and then true to
 * FixCurrentFromPrimaryMAO.
 */
namespace ProLink.DeviceUI {
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.MessageBox;
    using ProLink.Core.UI;
    using ProLink.Controls;
    using System.Windows;


    /// <summary>
    /// Editable screen mediator: every user edit recalculates the entry that is not being edited
    /// and then switches which of the two entries is enabled.
    /// </summary>
    public class PrimaryOutputSettingsMediator : WidgetMediatorBase
    {
        public PrimaryOutputSettingsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            // Starts from the device's stored fixed current, shown as its primary-variable value
            // without marking it hot, and disables the variable entry until the first user edit
            // sets both enabled states.
            InmitializePrimaryMaOutputFixed(false);
            EnableDisableItem("MAOutputVariable", false);
            base.InitializeSubscription();
        }

        public override void OnCancel()
        {
            base.OnCancel();
            // Runs the reset operation by name through the widget, after the base cancel handling.
            _DeviceWidget.ExecuteOperation("PrimaryOutputSettingsReadOnlyOperation");
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a change of PrimaryMAOVariableCode matters here; the name of the newly selected
            // enum value is used as a data item name to look up its unit, which is then shown on
            // the MAOutputVariable text control.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "PrimaryMAOVariableCode" && eventArgs.Item is EnumDataItem)
            {
                EnumDataItem item = (eventArgs.Item) as EnumDataItem;

                if (item.CurrentEnumDataValue != null)
                {
                    // get uom from data item definition
                    DataItemDefinition defn = Device.GetDataItemDefinition(item.CurrentEnumDataValue.Name);
                    // Nothing changes when the definition is missing or has no unit, or when the
                    // control is not a TextControl.
                    if (defn != null && !string.IsNullOrEmpty(defn.Unit))
                    {
                        // get control
                        IProLinkControl control = _DeviceWidget.GetControl("MAOutputVariable");
                        if (control is TextControl)
                        {
                            (control as TextControl).SetUnitDataItem(defn.Unit);
                        }

                    }
                }
            }
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The linked entry is recalculated before the enabled states are switched and before
            // the base handling runs.
            itemValueChanged(eventArgs.Item);
            bool mAOCurrentFixed = false;

            DataItem primaryMAOFixed = _DeviceWidget.GetItem("PrimaryMaOFixed");
            // A missing PrimaryMaOFixed item counts as variable mode: the fixed entry is disabled
            // and the variable entry enabled.
            if (primaryMAOFixed != null && Convert.ToBoolean(primaryMAOFixed.Value))
            {
                mAOCurrentFixed = true;
            }

            EnableDisableItem("PrimaryMaOutputFixed", mAOCurrentFixed);

            EnableDisableItem("MAOutputVariable", !mAOCurrentFixed);

            base.UserValueChanged(sender, eventArgs);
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
        /// Recalculates only in the direction of the active mode. A fixed-current edit updates the
        /// variable entry when PrimaryMaOFixed is true, and a variable edit updates the fixed
        /// current when it is false; edits to any other item, or a missing PrimaryMaOFixed, change
        /// nothing.
        /// </summary>
        private void itemValueChanged(DataItem changedItem)
        {
            DataItem primaryMAOFixed = _DeviceWidget.GetItem("PrimaryMaOFixed");
            if (changedItem.Name == "PrimaryMaOutputFixed")
            {
                if (primaryMAOFixed != null && Convert.ToBoolean(primaryMAOFixed.Value))
                {
                    UpdatePrimaryMaOutputFixed(true);
                }
            }
            else if (changedItem.Name == "MAOutputVariable")
            {
                if (primaryMAOFixed != null && !Convert.ToBoolean(primaryMAOFixed.Value))
                {
                    UpdateMAOutputVariable();
                }
            }
        }
        

        /// <summary>
        /// Unlike UpdatePrimaryMaOutputFixed, takes the fixed current from the device rather than
        /// from the widget entry.
        /// </summary>
        private void InmitializePrimaryMaOutputFixed(bool isHot)
        {
            StatusCode status;
            // Each read's status is overwritten by the next and never checked; ReadItemValue
            // returns 0 for a failed read or an unparsable value, so that 0 feeds into the
            // formula.
            double fourMaValue = ReadItemValue("PrimaryVariableAt4mA", out status);
            double twentyMaValue = ReadItemValue("PrimaryVariableAt20mA", out status);
            double primaryMaOutputFixed = ReadItemValue("PrimaryMaOutputFixed", out status);

            // y=mx+c
            double MAOutput = ((twentyMaValue - fourMaValue) * (primaryMaOutputFixed - 4)) / 16 + fourMaValue;

            UpdateDataItem("MAOutputVariable", MAOutput, isHot);
        }
        /// <summary>
        /// Same mapping as above, but uses the fixed current the user has entered in the widget,
        /// and marks the variable entry hot when isHot is true, as it is when called from
        /// itemValueChanged.
        /// </summary>
        private void UpdatePrimaryMaOutputFixed(bool isHot)
        {
            StatusCode status;
            double fourMaValue = ReadItemValue("PrimaryVariableAt4mA", out status);
            double twentyMaValue = ReadItemValue("PrimaryVariableAt20mA", out status);
            double primaryMAOOutput = GetItemValue("PrimaryMaOutputFixed");

            // y=mx+c
            double MAOutput = ((twentyMaValue - fourMaValue) * (primaryMAOOutput - 4)) / 16 + fourMaValue;

            UpdateDataItem("MAOutputVariable", MAOutput, isHot);
        }

        /// <summary>
        /// Inverse of the mapping, from the entered primary-variable value back to a current: with
        /// the 4 mA point at 0, the 20 mA point at 100 and an entry of 25, (25 - 0) * 16 / 100 + 4
        /// = 8 mA.
        /// </summary>
        private void UpdateMAOutputVariable()
        {
            StatusCode status;
            double fourMaValue = ReadItemValue("PrimaryVariableAt4mA", out status);
            double twentyMaValue = ReadItemValue("PrimaryVariableAt20mA", out status);
            double mAOutputVariable = GetItemValue("MAOutputVariable");

            //x=(y-c)/m
            double primaryMaOutputFixed = ((mAOutputVariable - fourMaValue) * 16) / (twentyMaValue - fourMaValue) + 4;

            // Set through SetUserValue rather than by assigning Value, and marked hot.
            UpdateDataItemManually("PrimaryMaOutputFixed", primaryMaOutputFixed, true);
        }

        /// <summary>
        /// Reads a widget item's current value as a double in the current culture, returning 0 for
        /// a missing item, a null value or text that does not parse.
        /// </summary>
        private double GetItemValue(string itemName)
        {
            double itemValue = 0;
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null && item.Value != null)
            {
                Double.TryParse(item.Value.ToString(), out itemValue);
            }
            return itemValue;
        }

        /// <summary>
        /// Assigns Value directly; a missing item is ignored.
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
        /// Reads straight from the device, not from the widget; a non-good status, a null value or
        /// an unparsable value all give 0, and the status is returned to the caller.
        /// </summary>
        private double ReadItemValue(string itemName, out StatusCode status)
        {
            status = StatusCode.Good;
            double val = 0;
            object _value = null;
            status = Device.Read(itemName, out _value);
            if (StatusCode.IsGood(status) && _value != null)
            {
                double.TryParse(_value.ToString(), out val);
            }
            return val;
        }
    }


    /// <summary>
    /// Read-only view: recomputes the primary-variable value from the device on initialisation and
    /// after subscribing, and sets its two radio buttons from the editable widget's PrimaryMaOFixed
    /// item after each read.
    /// </summary>
    public class PrimaryOutputSettingsReadOnlyMediator : WidgetMediatorBase
    {
        public PrimaryOutputSettingsReadOnlyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {

            InitializePrimaryMaOutputFixed();

            string primaryAOOutputNote = StringProvider.GetString("PrimaryMaOutputNote");
            base.InitializeSubscription();
        }
        /// <summary>
        /// The choice comes from the widget named PrimaryOutputPropertyGridWidget in the device
        /// context, not from this widget; if that item is missing or false, the variable button is
        /// checked.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            ProLink.Core.Client.IDeviceWidget deviceWidget = Device.Context.GetWidget("PrimaryOutputPropertyGridWidget");
            if (deviceWidget != null)
            {
                ProLink.Core.Client.DataItem item = deviceWidget.GetItem("PrimaryMaOFixed");

                if (item != null && Convert.ToBoolean(item.Value))
                {
                    (_DeviceWidget.GetControl("PrimaryMaOFixedReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
                    (_DeviceWidget.GetControl("MAOVariableReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(false);
                }
                else
                {
                    (_DeviceWidget.GetControl("PrimaryMaOFixedReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(false);
                    (_DeviceWidget.GetControl("MAOVariableReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
                }
            }
            // Pending Screen-sourced items are cleared after every read, whether or not the other
            // widget was found.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        public override void AfterSubscribe(object sender, ProLink.Core.Client.SubscriptionEvent eventArgs)
        {
            string primaryAOOutputNote = StringProvider.GetString("PrimaryMaOutputNote");
            // Refreshes the shown value from the device each time the subscription completes.
            UpdatePrimaryMaOutputFixed();

            base.AfterSubscribe(sender, eventArgs);
        }

        public override void OnCancel()
        {
            base.OnCancel();
            _DeviceWidget.ExecuteOperation("PrimaryOutputSettingsReadOnlyOperation");
        }

        /// <summary>
        /// Same mapping as the editable mediator's initialisation, always from device reads and
        /// never marking the item hot.
        /// </summary>
        private void InitializePrimaryMaOutputFixed()
        {
            StatusCode status;
            double fourMaValue = ReadItemValue("PrimaryVariableAt4mA", out status);
            double twentyMaValue = ReadItemValue("PrimaryVariableAt20mA", out status);
            double primaryMaOutputFixed = ReadItemValue("PrimaryMaOutputFixed", out status);

            // y=mx+c
            double MAOutput = ((twentyMaValue - fourMaValue) * (primaryMaOutputFixed - 4)) / 16 + fourMaValue;

            DataItem item = _DeviceWidget.GetItem("MAOutputVariable");
            if (item != null)
            {
                item.Value = MAOutput;
                item.IsHot = false;
            }

        }

        private void UpdatePrimaryMaOutputFixed()
        {
            InitializePrimaryMaOutputFixed();
        }

        private double ReadItemValue(string itemName, out StatusCode status)
        {
            status = StatusCode.Good;
            double val = 0;
            object _value = null;
            status = Device.Read(itemName, out _value);
            if (StatusCode.IsGood(status) && _value != null)
            {
                double.TryParse(_value.ToString(), out val);
            }
            return val;
        }
    }


    /// <summary>
    /// Apply step of the editable screen: optionally confirms through DeathByStupidity, validates
    /// both entries' text, writes a pending fixed current, and finally writes the active mode's
    /// value to FixCurrentFromPrimaryMAO.
    /// </summary>
    public class PrimaryOutputSettingsOperation : SequenceOperationBase
    {
        public PrimaryOutputSettingsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            int active = 0; //0 for fixed, 1 for variable
            // DeathByStupidity is consulted only when something is pending; with no hot items, the
            // validation and the final write still run.
            if (_DeviceWidget.GetHotItems().Count > 0)
            {
                if (!this.DeathByStupidity())
                {
                    return false;
                }
            }

            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            DataItem fixedRadioBtn = _DeviceWidget.GetItem("PrimaryMaOFixed");
            DataItem fixedValData = _DeviceWidget.GetItem("PrimaryMaOutputFixed");
            // Built from the current culture's decimal separator: optional leading minus, one or
            // more digits, at most one separator, then any digits. With a dot separator, 12.5, -3
            // and 12. pass, while .5, 1e3 and an empty entry fail and stop the operation with an
            // error box.
            System.Text.RegularExpressions.Regex fixedValidRegex = new System.Text.RegularExpressions.Regex("^-{0,1}\\d+" + System.Text.RegularExpressions.Regex.Escape(decimalSeparator) + "{0,1}\\d*$");
            if ((fixedValData != null) && (fixedValData.Text != null))
            {
                string val = fixedValData.Text.ToString().Trim();
                if (!(fixedValidRegex.IsMatch(val)))
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                else
                {
                    // Matches only a single digit followed by the separator, so 4. becomes 4.0
                    // while 12. is left unchanged.
                    System.Text.RegularExpressions.Regex trailingDecimalSeparatorRegex = new System.Text.RegularExpressions.Regex("^[0-9]" + System.Text.RegularExpressions.Regex.Escape(decimalSeparator) + "$");
                    if (trailingDecimalSeparatorRegex.IsMatch(val))
                        fixedValData.Text = val + "0";
                }
            }
            DataItem variableValData = _DeviceWidget.GetItem("MAOutputVariable");
            // The variable entry gets the same check and the same single-digit completion.
            System.Text.RegularExpressions.Regex variableValidRegex = new System.Text.RegularExpressions.Regex("^-{0,1}\\d+" + System.Text.RegularExpressions.Regex.Escape(decimalSeparator) + "{0,1}\\d*$");
            if ((variableValData != null) && (variableValData.Text != null))
            {
                string val = variableValData.Text.ToString().Trim();
                if (!(variableValidRegex.IsMatch(val)))
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                else
                {
                    System.Text.RegularExpressions.Regex trailingDecimalSeparatorRegex = new System.Text.RegularExpressions.Regex("^[0-9]" + System.Text.RegularExpressions.Regex.Escape(decimalSeparator) + "$");
                    if (trailingDecimalSeparatorRegex.IsMatch(val))
                        variableValData.Text = val + "0";
                }
            }
            // Fixed mode applies only when the radio item exists and is true; otherwise the
            // variable entry is used.
            if ((fixedRadioBtn != null) && (Convert.ToBoolean(fixedRadioBtn.Value) == true))
                active = 0;
            else
                active = 1;

            double value = 0;
            // A pending fixed current is written first; on success both entries lose their hot
            // flag, and on failure nothing further is written.
            if ((fixedValData != null) && (fixedValData.Value != null) && (fixedValData.IsHot == true))
            {
                if (StatusCode.IsGood(Device.Write("PrimaryMaOutputFixed", fixedValData.Value)) == false)
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                fixedValData.IsHot = false;
                if (variableValData != null)
                {
                    variableValData.IsHot = false;
                }
            }
            // The value for the final write is parsed from the active entry's Value (the
            // validation above looked at Text) and stays 0 if missing or unparsable; in variable
            // mode it is the primary-variable value, not a current.
            if (active == 0)
            {
                if ((fixedValData != null) && (fixedValData.Value != null))
                    Double.TryParse(fixedValData.Value.ToString(), out value);
            }
            else
            {
                if ((variableValData != null) && (variableValData.Value != null))
                    Double.TryParse(variableValData.Value.ToString(), out value);
            }
            // Screen-sourced hot items are cleared only when this last write succeeds.
            if (StatusCode.IsGood(Device.Write("FixCurrentFromPrimaryMAO", value)))
            {
                _DeviceWidget.ClearHotItemsBySource("Screen");
                return true;
            }
            else
            {
                ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
        }
    }

    public class PrimaryOutputSettingsReadOnlyOperation : SequenceOperationBase
    {
        public PrimaryOutputSettingsReadOnlyOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// The two writes run in order, and the second is skipped if the first is rejected; each
        /// rejection shows an error box and returns false.
        /// </summary>
        public override bool Execute()
        {
            if (StatusCode.IsGood(Device.Write("PrimaryMaOutputFixed", 0)) == false)
            {
                ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
            if (StatusCode.IsGood(Device.Write("FixCurrentFromPrimaryMAO", true)) == false)
            {
                ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }
    }

    public class LaunchTrimMAOutputsWizardOperation : SequenceOperationBase
    {
        public LaunchTrimMAOutputsWizardOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Does no work and reports success.
        /// </summary>
        public override bool Execute()
        {
            string usecaseName = string.Empty;

            return true;
        }
    }
}
