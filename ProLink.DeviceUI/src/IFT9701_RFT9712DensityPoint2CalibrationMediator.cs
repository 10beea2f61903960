/*
 * Drives the screen for a density point 2 calibration. BeforeReadItems hides the progress bar and
 * status text and marks the calibration ready to run. AfterReadItems zeroes ActualDensity and
 * loads DensityCalConstantK2 from a slice of a device string. On each subscription update, the
 * DoCal button is gated on the device's alarm state. The status control is left alone while it
 * reads CalibrationInProgress, so a running calibration's display is not disturbed.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    internal class IFT9701_RFT9712DensityPoint2CalibrationMediator : WidgetMediatorBase
    {
        public IFT9701_RFT9712DensityPoint2CalibrationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeReadItems(Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            IProLinkControl progressBar = this._DeviceWidget.GetControl("DensityCalProgressBar");
            if (null != progressBar)
            {
                (progressBar as ProLinkProgressBar).Visible = false;
            }
            // The status text is hidden only when the control really is a ProLinkStaticTextBlock;
            // other control types are left as they are.
            IProLinkControl progressStatus = this._DeviceWidget.GetControl("DensityCalProgressStatus");
            if (null != progressStatus)
            {
                var label = progressStatus as ProLinkStaticTextBlock;
                if (label != null)
                {
                    label.Visible = false;
                }
            }
            var statusControl = this._DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            if (statusControl != null)
            {
                // This is set before every read, so a reread replaces whatever status was shown
                // before with CalibrationReadytoRun.
                statusControl.SetStatus("CalibrationReadytoRun");
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // ActualDensity is reset to 0 on every read rather than taken from the device.
            this._DeviceWidget.SetValue("ActualDensity",0);
            var density = this.Device.ReadValue<string>("strSensorDensityCalNumber_Str14");
            // A null, empty or whitespace-only string leaves DensityCalConstantK2 unchanged.
            if (!string.IsNullOrWhiteSpace(density))
            {
                // Takes the five characters starting at index 5, that is, the sixth through tenth
                // characters of the device string.
                this._DeviceWidget.SetValue("DensityCalConstantK2", density.Substring(5, 5));
            }
        }
        
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            var statusControl = this._DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            if (null != statusControl && !statusControl.GetStatus().ToString().Equals("CalibrationInProgress"))
            {
                // True when the device status equals either the EMERG_SHUT_OFF or the IN_ALARM
                // value, each converted to short for the comparison. For example, when the device
                // is in alarm, DoCal is disabled and the status control is hidden.
                bool status = Convert.ToBoolean(((Device)this.Device).DeviceStatus == Convert.ToInt16(DEVICE_STATUS.EMERG_SHUT_OFF) || ((Device)this.Device).DeviceStatus == Convert.ToInt16(DEVICE_STATUS.IN_ALARM));
                DisableStartCalibrationBtn(status);
                if (!status)
                {
                    statusControl.Visible = true;
                }
                else
                {
                    statusControl.Visible = false;
                }
               
            }
        }
        /// <summary>
        /// Passing true disables the DoCal control and passing false enables it; if the widget has
        /// no such control, nothing happens.
        /// </summary>
        private void DisableStartCalibrationBtn(bool value)
        {
            IProLinkControl docalbtn = this._DeviceWidget.GetControl("DoCal");
            if (docalbtn != null)
            {
                if (!value)
                {
                    _DeviceWidget.EnableControl(docalbtn);
                }
                else
                {
                    _DeviceWidget.DisableControl(docalbtn);
                }
            }
        }
    }
}
