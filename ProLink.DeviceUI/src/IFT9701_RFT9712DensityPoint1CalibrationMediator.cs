/*
 * Drives the first-point density calibration widget. Before each read it hides the progress bar
 * and progress text and sets CalibrationStatus to CalibrationReadytoRun. After the read it sets
 * ActualDensity to zero and shows the first five characters of the device's stored calibration
 * number as DensityCalConstantK1. On each subscription, unless a calibration is in progress, it
 * enables or disables the DoCal button and shows or hides the status control according to the
 * device status.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
    internal class IFT9701_RFT9712DensityPoint1CalibrationMediator : WidgetMediatorBase
    {
        // Constructors
        public IFT9701_RFT9712DensityPoint1CalibrationMediator(
            string name, 
            IDeviceWidget dataConfiguration, 
            WidgetDefinition widgetDefinition) 
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        // Methods
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            // Resetting these controls before every read puts the widget back to its idle look, so
            // progress left over from an earlier run is not shown.
            base.BeforeReadItems(itemsToReadCollection);
            IProLinkControl progressBarControl = base._DeviceWidget.GetControl("DensityCalProgressBar");
            if (progressBarControl != null)
            {
                (progressBarControl as ProLinkProgressBar).Visible = false;
            }
            IProLinkControl progressBarControl_textBlockBarControl = base._DeviceWidget.GetControl("DensityCalProgressStatus");
            if (progressBarControl_textBlockBarControl != null)
            {
                ProLinkStaticTextBlock _progressBarControl_textBlockBarControl = progressBarControl_textBlockBarControl as ProLinkStaticTextBlock;
                if (_progressBarControl_textBlockBarControl != null)
                {
                    _progressBarControl_textBlockBarControl.Visible = false;
                }
            }
            IProLinkStatusControl statusControl = base._DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            if (statusControl != null)
            {
                statusControl.SetStatus("CalibrationReadytoRun");
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // ActualDensity is set to 0 after every read, whatever the read returned.
            base._DeviceWidget.SetValue("ActualDensity", 0);
            string DensityCalibrationK = Device.ReadValue<string>("strSensorDensityCalNumber_Str14");
            if (!string.IsNullOrWhiteSpace(DensityCalibrationK))
            {
                // Only the first five characters of the calibration string are shown. A null,
                // empty or whitespace-only string leaves the field unchanged.
                _DeviceWidget.SetValue("DensityCalConstantK1", DensityCalibrationK.Substring(0, 5));
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            IProLinkStatusControl statusControl = base._DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            // While the status reads CalibrationInProgress nothing here changes, so a running
            // calibration keeps its button state and status visibility.
            if ((statusControl != null) && !statusControl.GetStatus().ToString().Equals("CalibrationInProgress"))
            {
                // isPrimaryAuthorised is true exactly when DeviceStatus equals ReadOnly or
                // AuditOnly. For example, in ReadOnly the DoCal button is disabled and the status
                // control hidden. Any other status enables the button and shows the status.
                bool isPrimaryAuthorised = Convert.ToBoolean(Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.ReadOnly) || Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.AuditOnly));
                DisableStartCalibrationBtn(isPrimaryAuthorised);
                if (!isPrimaryAuthorised)
                {
                    ((IProLinkControl)statusControl).Visible = true;
                }
                else
                {
                    ((IProLinkControl)statusControl).Visible = false;
                }
            }
        }

        private void DisableStartCalibrationBtn(bool value)
        {
            IProLinkControl StartCalibration = this._DeviceWidget.GetControl("DoCal");
            if (StartCalibration != null)
            {
                // Passing true disables DoCal and false enables it. A widget with no DoCal control
                // is left untouched.
                if (!value)
                    _DeviceWidget.EnableControl(StartCalibration);
                else
                    _DeviceWidget.DisableControl(StartCalibration);
            }
        }
    }
}
