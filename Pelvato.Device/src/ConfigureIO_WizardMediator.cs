/*
 * Decides which controls on this I/O configuration wizard step are enabled, and what state the
 * wizard's buttons are in, by reacting to the widget's read, device-change and user-edit events.
 * After a read, the setup items are re-enabled only when no user edits are pending. While a units
 * item holds a pending user value, EnableDisableControl disables every other listed control and
 * SetButtonState sets all three wizard button flags to false. Once the value is no longer pending,
 * everything is enabled again. A units change from the device clears pending 4 mA and 20 mA edits.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace Pelvato.Device
{
    /// <summary>
    /// Summary description for widget mediator class: ConfigureIO_WizardMediator.
    /// </summary>
    public class ConfigureIO_WizardMediator : WidgetMediatorBase
    {
        public ConfigureIO_WizardMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Hot items are values the user has edited but not yet sent. The setup items are
        /// re-enabled only when there are none, so a lock set by EnableDisableControl stays in
        /// place while an edit is pending.
        /// </summary>
        public override void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {            
            base.AfterReadItems(source, eventArgs);
            ItemValueCollection itemValueCollection = _DeviceWidget.GetHotItems();
            if (itemValueCollection.Count == 0)
            {
                //Enabling the basic setup controls when no values are pending.
                _DeviceWidget.EnableItems(new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "MassFlowUnits", "VolumeFlowUnits", "ProcessTemperatureUnits", "VelocityFlowUnits", "Damping" });
            }

            // This widget gets its items enabled even when edits are pending, which lifts any lock
            // EnableDisableControl placed on them.
            if (_DeviceWidget.Name == "AnalogOutputWidget_CW")
            {
                _DeviceWidget.EnableItems(new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping", "MassFlowUnits", "VolumeFlowUnits",
                                                            "ProcessTemperatureUnits", "VelocityFlowUnits" });
            }

            // Also enables the flow tube and FlowUnits items, whether or not edits are pending.
            if (_DeviceWidget.Name == "BasicSetupConfigurationWidget")
            {
                _DeviceWidget.EnableItems(new string[] { "flow_tube_calibration_number", "flow_tube_size", "FlowUnits", "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping" });
            }

            if ((_DeviceWidget.Name == "AnalogOutputWidget1") && (itemValueCollection.Count == 0))
            {
                _DeviceWidget.EnableItems(new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping" });
            }
        }

        /// <summary>
        /// Handles a value arriving from the device. It sets the damping caption, drops pending
        /// range edits after a units change, and finally resets the wizard buttons.
        /// </summary>
        public override void DeviceValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            
            DataItem itemControl = _DeviceWidget.GetItem("PrimaryMAOVariableCode");
            ProLinkStaticTextBlock label_Text = _DeviceWidget.GetControl("Dampingtext") as ProLinkStaticTextBlock;

            if (itemControl != null && label_Text != null)
            {
                string flowValue = itemControl.Text;

                // Matches the displayed text of the process variable, not its code. The three flow
                // kinds share the flow damping caption and temperature has its own. Any other text
                // leaves the caption as it was.
                switch (flowValue)
                {
                    case "Volume Flow":
                    case "Velocity Flow":
                    case "Mass Flow":
                        label_Text.SetLabelText(_DeviceWidget.ResourceProvider.GetString("FlowDamping"));
                        break;
                    case "Process Temperature":
                        label_Text.SetLabelText(_DeviceWidget.ResourceProvider.GetString("TemperatureDamping"));
                        break;
                }
            }

            // A units change alters the meaning of the 4 mA and 20 mA values, so pending edits of
            // them are dropped. The widget named AnalogOutputWidget is exempt.
            if (_DeviceWidget.Name != "AnalogOutputWidget")
            {
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                    case "FlowUnits":
                        RefreshDependentItem("PrimaryVariableAt4mA");
                        RefreshDependentItem("PrimaryVariableAt20mA");
                        break;
                }
            }
            // Runs for every device change, so any update puts the wizard buttons back to the
            // (false, true, false) state.
            SetButtonState(false);
        }
        /// <summary>
        /// Only the five units items take part. A pending value locks the step around that item,
        /// and a non-pending value unlocks it.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                    case "VolumeFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                    case "ProcessTemperatureUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                    case "VelocityFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                    case "FlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                }
            }
            if (!eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "VolumeFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "ProcessTemperatureUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "VelocityFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "FlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                }
            }
        }

        /// <summary>
        /// With value true, ControlName is enabled and every other listed item is disabled. For
        /// example, MassFlowUnits with true keeps MassFlowUnits usable but disables Damping, both
        /// range values and the other units. With value false, ControlName is irrelevant and every
        /// listed item is enabled.
        /// </summary>
        public void EnableDisableControl(string ControlName, bool value)
        {
            String[] ctrlList = {"flow_tube_calibration_number", "flow_tube_size", "FlowUnits", "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping"
                                    , "MassFlowUnits", "VolumeFlowUnits", "ProcessTemperatureUnits", "VelocityFlowUnits", "FlowUnits"};

            if (value == true)
            {
                SetButtonState(true);
            }
            else
            {
                SetButtonState(false);
            }
            
            foreach (string ctrl in ctrlList)
            {
                if ((ControlName != ctrl) && (value == true))
                {
                    _DeviceWidget.DisableItem(ctrl);
                }
                else
                {
                    _DeviceWidget.EnableItem(ctrl);
                }
            }
        }

        /// <summary>
        /// Acts only on an item that exists and holds a pending value. It clears that value and
        /// then refreshes the widget synchronously; otherwise no refresh happens.
        /// </summary>
        public void RefreshDependentItem(string itemName)
        {
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null && item.IsHot)
            {
                // Clear Hot items
                _DeviceWidget.ClearHotItem(itemName);
                // Refresh control.
                _DeviceWidget.RefreshSync();
            }
        }
        /// <summary>
        /// Set button state from other mediator
        /// </summary>
        public void SetButtonState(bool value)
        {
            // Nothing happens if the wizard is absent or is not a WizardWidget. The buttons change
            // only while this widget's definition is the wizard's active step, so inactive steps
            // leave them alone.
            IDeviceWidget wiz = this.Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (wiz != null)
            {
                WizardWidget tWidget = wiz.Widget as WizardWidget;
                if (tWidget != null)
                {
                    if (tWidget.GetActiveWidegt() == this._DeviceWidget.Definition.Name)
                    {
                        if (value == true)
                        {
                            tWidget.SetButtonState(false, false, false);
                        }
                        else
                        {
                            tWidget.SetButtonState(false, true, false);
                        }
                    }
                }
            }
        }

    }
}
