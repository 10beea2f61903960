using NLog;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Core;
using System;

namespace Pelvato.Device
{
    /// <summary>
    /// Same visibility rule as the general mediator, except density is shown only for fluid code 2,
    /// not 3.
    /// </summary>
    class DisplayVariablesMediator_8600D : WidgetMediatorBase
    {
        /// <summary>
        /// Widget Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public DisplayVariablesMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// User value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Values are read as ushort, so a negative or oversized device value fails here rather
            // than in the comparison.
            ushort processFluid = Device.ReadValue<ushort>("ProcessFluid");
            ushort transmitterMode = Device.ReadValue<ushort>("TransmitterMode");

            IProLinkControl processTemperatureControl = _DeviceWidget.GetControl("ProcessTemperature_Display");
            IProLinkControl processDensityControl = _DeviceWidget.GetControl("ProcessDensity_Display");
            // Controls are checked for null only on this path; the device-change and after-read
            // paths assume they exist.
            if ((processTemperatureControl != null) && (processDensityControl != null))
            {
                //Temperature and Density are visible on Analog mode in widget
                //updated to use getvalue instead of initial set value when change transmitter mode
                if (Convert.ToUInt16(transmitterMode) == 0)
                {
                    processTemperatureControl.Visible = false;
                    processDensityControl.Visible = false;

                }
                else
                {
                    processTemperatureControl.Visible = true;
                    // Only fluid code 2 shows density on this model; code 3 hides it, unlike the
                    // general mediator.
                    if (Convert.ToUInt16(processFluid) == 2)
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
            // Re-evaluates visibility whenever the device reports a change, so a mode written
            // elsewhere still updates the widget.
            base.DeviceValueChanged(sender, eventArgs);
            ushort transmitterMode = Device.ReadValue<ushort>("TransmitterMode");
            ushort processFluid = Device.ReadValue<ushort>("ProcessFluid");


            var processTemperatureControl = _DeviceWidget.GetControl("ProcessTemperature_Display");
            var processDensityControl = _DeviceWidget.GetControl("ProcessDensity_Display");
            //Temperature and Density are visible on Analog mode in widget
            //updated to use getvalue instead of initial set value when change transmitter mode
            if (Convert.ToUInt16(transmitterMode) == 0)
            {
                processTemperatureControl.Visible = false;
                processDensityControl.Visible = false;

            }
            else
            {
                processTemperatureControl.Visible = true;
                if (Convert.ToUInt16(processFluid) == 2)
                    processDensityControl.Visible = true;
                else
                    processDensityControl.Visible = false;
            }

        }

        /// <summary>
        /// ATR after reading some items
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Runs after each read so the initial widget state matches the device's mode and
            // fluid.
            base.AfterReadItems(source, eventArgs);
            ushort transmitterMode = Device.ReadValue<ushort>("TransmitterMode");
            ushort processFluid = Device.ReadValue<ushort>("ProcessFluid");
            // Items must exist in the widget definition; a null item throws on the Visible
            // assignment.
            DataItem processTemperature = _DeviceWidget.GetItem("ProcessTemperature_Display");
            DataItem processDensity = _DeviceWidget.GetItem("ProcessDensity_Display");

            //Temperature and Density are visible on Analog mode in widget
            //updated to use getvalue instead of initial set value when change transmitter mode
            if (Convert.ToUInt16(transmitterMode) == 0)
            { //Analog mode

                processTemperature.Visible = false;
                processDensity.Visible = false;
            }
            else
            {
                processTemperature.Visible = true;
                if (Convert.ToUInt16(processFluid) == 2)
                    processDensity.Visible = true;
                else
                    processDensity.Visible = false;
            }

        }

    }
}
