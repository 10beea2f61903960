/*
 * Mediates the I/O configuration wizard step for this device variant. It adds the process variable
 * code (PrimaryMAOVariableCode) to the items that can lock the step. After every read and every
 * device change, SetUserDefinedLabels reads that code and decides which rate item is visible and
 * what caption the Damping control shows. As in the base wizard mediator, a pending units or
 * process-variable edit makes EnableDisableControl disable the other listed controls and clear the
 * wizard button flags. A units change from the device drops pending 4 mA and 20 mA edits.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.Controls;


namespace Pelvato.Device
{
    /// <summary>
    /// Summary description for widget mediator class: ConfigureIO_WizardMediator_8600D.
    /// </summary>
    public class ConfigureIO_WizardMediator_8600D : WidgetMediatorBase
    {
        public ConfigureIO_WizardMediator_8600D(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Gives the Damping control the generic caption during subscription setup.
        /// SetUserDefinedLabels later replaces it with the flow or temperature caption once a known
        /// process variable code has been read.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            TextControl DampingControl = _DeviceWidget.GetControl("Damping") as TextControl;
            if (DampingControl != null)
            {
                DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Damping"));
            }
        }

        /// <summary>
        /// Labels and visibility are updated first, and then the items are enabled. The enabling
        /// happens regardless of pending edits, so a lock from EnableDisableControl does not
        /// survive a read.
        /// </summary>
        public override void AfterReadItems( Object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            SetUserDefinedLabels();

            _DeviceWidget.EnableItems(new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "MassFlowUnits", "VolumeFlowUnits", "ProcessTemperatureUnits", "VelocityFlowUnits", "Damping", "PrimaryMAOVariableCode" });

            // For this widget the name check re-enables three items that the preceding call
            // already covered.
            if ((_DeviceWidget.Name == "AnalogOutputWidget1"))
            {
                _DeviceWidget.EnableItems(new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping" });
            }
        }

        /// <summary>
        /// Each device change re-runs SetUserDefinedLabels, so a new process variable code from the
        /// device switches the visible rate item and the damping caption straight away.
        /// </summary>
        public override void DeviceValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            SetUserDefinedLabels();

            // Only the four units items trigger the range refresh here; FlowUnits does not. The
            // widget named AnalogOutputWidget is skipped.
            if (_DeviceWidget.Name != "AnalogOutputWidget")
            {
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                        RefreshDependentItem("PrimaryVariableAt4mA");
                        RefreshDependentItem("PrimaryVariableAt20mA");
                        break;
                }
            }
            // Runs for every device change and returns the wizard buttons to the (false, true,
            // false) state whenever this step is active.
            SetButtonState(false);
        }
        /// <summary>
        /// A pending edit of one of the four units or of the process variable code locks the step
        /// around that item; a non-pending value unlocks everything. Other items are ignored.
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
                    case "PrimaryMAOVariableCode":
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
                    case "PrimaryMAOVariableCode":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                }
            }
        }

       
        /// <summary>
        /// With value true, only ControlName stays enabled among the listed names and every other
        /// entry is disabled. With value false, every entry is enabled. The wizard buttons are set
        /// before the loop.
        /// </summary>
        public void EnableDisableControl(string ControlName, bool value)
        {
            String[] ctrlList = {"flow_tube_calibration_number", "flow_tube_size", "FlowUnits", "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping"
                                    , "PrimaryMAOVariableCode", "MassFlowUnits", "VolumeFlowUnits", "ProcessTemperatureUnits", "processTempUnits",
                    "VelocityFlowUnits", "FlowUnits"};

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
        /// Clears the item's pending value and refreshes synchronously only when the item exists
        /// and is hot; otherwise it does nothing.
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
            // The wizard is looked up by name and changed only while this widget's definition is
            // its active step. Otherwise, or when the wizard is missing or not a WizardWidget, the
            // call has no effect.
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


        /// <summary>
        /// Shows the single rate item that matches the selected process variable code and sets the
        /// damping caption to match. The data items are used without null checks, so
        /// PrimaryMAOVariableCode must always exist in the widget, and the four rate items must
        /// exist for codes 0, 4, 5 and 6.
        /// </summary>
        public void SetUserDefinedLabels()
        {
            DataItem ProcessVariable = _DeviceWidget.GetItem("PrimaryMAOVariableCode");
            DataItem VolumeFlowRate = _DeviceWidget.GetItem("VolumeFlowRate");
            DataItem VelocityFlow = _DeviceWidget.GetItem("VelocityFlow");
            DataItem MassFlowRate = _DeviceWidget.GetItem("MassFlowRate");
            DataItem ProcessTemperature = _DeviceWidget.GetItem("ProcessTemperature");
            TextControl Dampingtextbox = _DeviceWidget.GetControl("Dampingtext")
                as TextControl;
            TextControl DampingControl = _DeviceWidget.GetControl("Damping")
                as TextControl;


            // Convert.ToInt16 turns a null value into 0, which takes the volume flow case. A
            // non-numeric or out-of-range value throws instead. A code other than 0, 4, 5 or 6
            // changes neither visibility nor caption.
            switch (Convert.ToInt16(ProcessVariable.DeviceValue))
            {
                case 0://volume flow
                    VolumeFlowRate.Visible = true;
                    VelocityFlow.Visible = false;
                    MassFlowRate.Visible = false;
                    ProcessTemperature.Visible = false;
                    if (DampingControl != null)
                    {
                        DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("FlowDamping"));
                    }
                    break;
                case 4://Velocity Flow
                    VolumeFlowRate.Visible = false;
                    VelocityFlow.Visible = true;
                    MassFlowRate.Visible = false;
                    ProcessTemperature.Visible = false;
                    if (DampingControl != null)
                    {
                        DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("FlowDamping"));
                    }
                    break;
                case 5://Mass Flow
                    VolumeFlowRate.Visible = false;
                    VelocityFlow.Visible = false;
                    MassFlowRate.Visible = true;
                    ProcessTemperature.Visible = false;
                    if (DampingControl != null)
                    {
                        DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("FlowDamping"));
                    }
                    break;
                case 6://Temperature
                    // The temperature item is shown only when the device has the temperature
                    // sensor feature.
                    if (Device.IsFeatureEnabled("IsWithTemperatureSensor"))
                    {
                        VolumeFlowRate.Visible = false;
                        VelocityFlow.Visible = false;
                        MassFlowRate.Visible = false;
                        ProcessTemperature.Visible = true;
                        if (DampingControl != null)
                        {
                            DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("TemperatureDamping"));
                        }
                    }
                    else
                    {
                        // Without the sensor feature all four rate items are hidden, but the
                        // caption still reads temperature damping.
                        VolumeFlowRate.Visible = false;
                        VelocityFlow.Visible = false;
                        MassFlowRate.Visible = false;
                        ProcessTemperature.Visible = false;
                        if (DampingControl != null)
                        {
                            DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("TemperatureDamping"));
                        }
                    }
                    break;
            }
        }

    }
}
