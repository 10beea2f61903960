/*
 * Mediates the I/O configuration wizard step for this device variant. It extends the other
 * variant's behaviour with corrected volume flow: correctedVolumeFlowUnits joins the items that
 * can lock the step, and process variable code 12 shows the corrected volume flow value. After
 * each read and each device change, SetUserDefinedLabels uses the process variable code to choose
 * the visible rate item and the Damping caption. A pending edit of a units item or of the code
 * makes EnableDisableControl disable the other listed controls and SetButtonState clear the wizard
 * button flags. Clearing or sending the edit unlocks everything again.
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
    /// Summary description for widget mediator class: ConfigureIO_WizardMediator_8800D.
    /// </summary>
    public class ConfigureIO_WizardMediator_8800D : WidgetMediatorBase
    {
        public ConfigureIO_WizardMediator_8800D(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
       
        /// <summary>
        /// Starts the Damping control on the generic caption. Later calls to SetUserDefinedLabels
        /// overwrite it once a known process variable code has been read.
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

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {            
            base.BeforeReadItems(itemsToReadCollection);            
        }
        /// <summary>
        /// Visibility and caption are recomputed before enabling. The enable list includes
        /// correctedVolumeFlowUnits and the process variable code, and runs whether or not edits
        /// are pending.
        /// </summary>
        public override void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            SetUserDefinedLabels();

            _DeviceWidget.EnableItems(new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "MassFlowUnits", "VolumeFlowUnits", "ProcessTemperatureUnits", "VelocityFlowUnits", "Damping", "PrimaryMAOVariableCode", "correctedVolumeFlowUnits" });
            
            if ((_DeviceWidget.Name == "AnalogOutputWidget1"))
            {
                _DeviceWidget.EnableItems(new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping" });
            }
        }

        /// <summary>
        /// Re-runs SetUserDefinedLabels so a process variable code arriving from the device
        /// switches the visible rate item and caption at once.
        /// </summary>
        public override void DeviceValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            
            SetUserDefinedLabels();

            // Only the four plain units items trigger the range refresh; FlowUnits and
            // correctedVolumeFlowUnits do not. The widget named AnalogOutputWidget is excluded.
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
            // Runs for every device change, returning the wizard buttons to (false, true, false)
            // whenever this step is the active one.
            SetButtonState(false);
        }
        /// <summary>
        /// FlowUnits and correctedVolumeFlowUnits can lock the step here as well as the four units
        /// and the process variable code. A hot value locks and a non-hot value unlocks; all other
        /// items are ignored.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                    case "FlowUnits":
                    case "correctedVolumeFlowUnits":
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
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                    case "FlowUnits":
                    case "correctedVolumeFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "PrimaryMAOVariableCode":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                }
            }
        }

        /// <summary>
        /// With value true, the item named by ControlName stays enabled while every other listed
        /// entry is disabled. For example, correctedVolumeFlowUnits with true disables Damping, the
        /// range values and every other units item. With value false, every entry is enabled.
        /// </summary>
        public void EnableDisableControl(string ControlName, bool value)
        {
            String[] ctrlList = {"flow_tube_calibration_number", "flow_tube_size", "FlowUnits", "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping"
                                    , "PrimaryMAOVariableCode", "MassFlowUnits", "VolumeFlowUnits", "ProcessTemperatureUnits", "processTempUnits",
                    "VelocityFlowUnits", "FlowUnits","correctedVolumeFlowUnits"};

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
        /// Acts only when the item exists and holds a pending value. It clears that value, then
        /// refreshes synchronously; otherwise the call does nothing.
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
            // Missing wizard, wrong widget type or an inactive step each leave the buttons
            // unchanged. When this step is active, true clears all three flags and false sets only
            // the second.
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
        /// Selects which rate item is visible from the process variable code and sets the damping
        /// caption. Only the corrected volume flow item is checked for null; the code item and the
        /// four other rate items must exist for the handled codes.
        /// </summary>
        public void SetUserDefinedLabels()
        {
            DataItem ProcessVariable = _DeviceWidget.GetItem("PrimaryMAOVariableCode");
            DataItem VolumeFlowRate = _DeviceWidget.GetItem("VolumeFlowRate");
            DataItem VelocityFlow = _DeviceWidget.GetItem("VelocityFlow");
            DataItem MassFlowRate = _DeviceWidget.GetItem("MassFlowRate");
            // May be absent from the widget, which is why every use below is null-checked.
            DataItem CorrectedVolumeFlowRate = _DeviceWidget.GetItem("correctedVolumeFlow_value");
            DataItem ProcessTemperature = _DeviceWidget.GetItem("ProcessTemperature");
            TextControl Dampingtextbox = _DeviceWidget.GetControl("Dampingtext")
                as TextControl;
            TextControl DampingControl = _DeviceWidget.GetControl("Damping")
                as TextControl;
            // A null value converts to 0 and is treated as volume flow. A non-numeric or
            // out-of-range value throws. A code outside 0, 4, 5, 6 and 12 leaves visibility and
            // the caption unchanged.
            switch (Convert.ToInt16(ProcessVariable.DeviceValue))
            {
                case 0://volume flow
                    VolumeFlowRate.Visible = true;
                    VelocityFlow.Visible = false;
                    MassFlowRate.Visible = false;
                    ProcessTemperature.Visible = false;
                    if (CorrectedVolumeFlowRate != null)
                    {
                        CorrectedVolumeFlowRate.Visible = false;
                    }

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
                    if (CorrectedVolumeFlowRate != null)
                    {
                        CorrectedVolumeFlowRate.Visible = false;
                    }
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
                    if (CorrectedVolumeFlowRate != null)
                    {
                        CorrectedVolumeFlowRate.Visible = false;
                    }
                    if (DampingControl != null)
                    {
                        DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("FlowDamping"));
                    }
                    break;
                // The process temperature item is shown only when the device reports the
                // temperature sensor feature.
                case 6://Temperature
                    if (Device.IsFeatureEnabled("IsWithTemperatureSensor"))
                    {
                        VolumeFlowRate.Visible = false;
                        VelocityFlow.Visible = false;
                        MassFlowRate.Visible = false;
                        ProcessTemperature.Visible = true;
                        if (CorrectedVolumeFlowRate != null)
                        {
                            CorrectedVolumeFlowRate.Visible = false;
                        }
                        if (DampingControl != null)
                        {
                            DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("TemperatureDamping"));
                        }
                    }
                    else
                    {
                        // Without the sensor feature every rate item is hidden, yet the caption
                        // still switches to temperature damping.
                        VolumeFlowRate.Visible = false;
                        VelocityFlow.Visible = false;
                        MassFlowRate.Visible = false;
                        ProcessTemperature.Visible = false;
                        if (CorrectedVolumeFlowRate != null)
                        {
                            CorrectedVolumeFlowRate.Visible = false;
                        }
                        if (DampingControl != null)
                        {
                            DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("TemperatureDamping"));
                        }
                    }
                    break;
                // Shows only the corrected volume flow value, if that item exists, and uses the
                // flow damping caption like the other flow codes.
                case 12: //Corrected Volume Flow
                    VolumeFlowRate.Visible = false;
                    VelocityFlow.Visible = false;
                    MassFlowRate.Visible = false;
                    ProcessTemperature.Visible = false;
                    if (CorrectedVolumeFlowRate != null)
                    {
                        CorrectedVolumeFlowRate.Visible = true;
                    }
                    if (DampingControl != null)
                    {
                        DampingControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("FlowDamping"));
                    }
                    break;
            }
        }

    }
}
