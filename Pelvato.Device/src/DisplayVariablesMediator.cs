using NLog;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Core;
using System;

namespace Pelvato.Device
{
    /// <summary>
    /// Shows process temperature and density only outside analog mode, with density limited to
    /// process fluid values 2 or 3.
    /// </summary>
    class DisplayVariablesMediator : WidgetMediatorBase
    {
        public DisplayVariablesMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// User value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // The mode test below reads the widget item's value rather than the device.
            DataItem transmitterModeItem = _DeviceWidget.GetItem("TransmitterMode");

            // Fluid is read from the device cache on every user edit, so density follows the
            // stored fluid, not an unsaved selection.
            int processFluid = Device.ReadValue<int>("ProcessFluid");

            var processTemperatureControl = _DeviceWidget.GetControl("ProcessTemperature_Display");
            var processDensityControl = _DeviceWidget.GetControl("ProcessDensity_Display");

            // Either control may be absent on some widget layouts, so visibility is changed only
            // when both exist.
            if ((processTemperatureControl != null) && (processDensityControl != null))
            {
                //Temperature and Density are visible on Analog mode in widget
                //updated to use getvalue instead of initial set value when change transmitter mode
                if (Convert.ToInt16(transmitterModeItem?.Value) == 0)
                {
                    // Mode 0 is analog mode; neither process variable is shown there.
                    processTemperatureControl.Visible = false;
                    processDensityControl.Visible = false;

                }
                else
                {
                    processTemperatureControl.Visible = true;
                    // Density is shown only for fluid codes 2 and 3; any other code hides it.
                    if (Convert.ToInt16(processFluid) == (int)ProcessFluidCompensation.MassCompSteam || Convert.ToInt16(processFluid) == (int)ProcessFluidCompensation.VolumeCompSteam)
                        processDensityControl.Visible = true;
                    else
                        processDensityControl.Visible = false;
                }
            }

        }

        /// <summary>
        /// Device value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Unlike the user-change handler, this path has no null check, so both display
            // controls must exist on the widget.
            base.DeviceValueChanged(sender, eventArgs);
            // Both values come from the device rather than the widget, so the rule tracks what the
            // transmitter actually holds.
            int transmitterMode = Device.ReadValue<int>("TransmitterMode");
            int processFluid = Device.ReadValue<int>("ProcessFluid");

            var processTemperatureControl = _DeviceWidget.GetControl("ProcessTemperature_Display");
            var processDensityControl = _DeviceWidget.GetControl("ProcessDensity_Display");
            //Temperature and Density are visible on Analog mode in widget
            //updated to use getvalue instead of initial set value when change transmitter mode
            if (Convert.ToInt16(transmitterMode) == 0)
            {
                processTemperatureControl.Visible = false;
                processDensityControl.Visible = false;

            }
            else
            {
                processTemperatureControl.Visible = true;
                if (Convert.ToInt16(processFluid) == (int)ProcessFluidCompensation.MassCompSteam || Convert.ToInt16(processFluid) == (int)ProcessFluidCompensation.VolumeCompSteam)
                    processDensityControl.Visible = true;
                else
                    processDensityControl.Visible = false;
            }
        }

        /// <summary>
        /// Shows or hides the process variables after reading items
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // After a read, visibility is set on the DataItems rather than the controls, so the
            // property grid rows follow the same rule.
            base.AfterReadItems(source, eventArgs);

            int transmitterMode = Device.ReadValue<int>("TransmitterMode");
            int processFluid = Device.ReadValue<int>("ProcessFluid");
            // These lookups assume both items are defined in the widget; a missing item throws on
            // the Visible assignment.
            DataItem controlTemp = _DeviceWidget.GetItem("ProcessTemperature_Display");
            DataItem controlDensity = _DeviceWidget.GetItem("ProcessDensity_Display");

            if (Convert.ToInt16(transmitterMode) == 0)
            { //Analog mode

                controlTemp.Visible = false;
                controlDensity.Visible = false;


            }
            else
            {
                controlTemp.Visible = true;

                if (Convert.ToInt16(processFluid) == (int)ProcessFluidCompensation.MassCompSteam || Convert.ToInt16(processFluid) == (int)ProcessFluidCompensation.VolumeCompSteam)
                    controlDensity.Visible = true;
                else
                    controlDensity.Visible = false;
            }
        }
    }
}
