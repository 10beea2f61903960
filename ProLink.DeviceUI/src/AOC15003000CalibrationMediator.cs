/*
 * Keeps an AOC calibration widget in step with the device. It subscribes to
 * DiscreteBatchAOCCalibrationActive and mirrors that value into a status control. For device type
 * codes 70, 71 and 72 it also enables or disables the start and save calibration buttons according
 * to whether secure mode is on. InitializeSubscription adds the subscription and applies the
 * button rule once up front. AfterSubscribe applies the rule again on each subscription callback
 * and then updates the status. Both paths share WriteProtectionConditions, which changes controls
 * only when all three are found with the expected control types.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Linq;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Class AOC15003000CalibrationMediator.
    /// </summary>
    public class AOC15003000CalibrationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AOC15003000CalibrationMediator" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public AOC15003000CalibrationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        /// <summary>
        /// Initializes the subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Subscribing here is what puts this item's value into the result collection that
            // AfterSubscribe reads; if the item is absent there, the status falls back to False.
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchAOCCalibrationActive")));
            // Only these three device type codes get the secure-mode button handling; on any other
            // device the buttons keep whatever state the widget gives them.
            if(Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 
                || Device.Identity.DeviceTypeCode == 71)
            {
                // Runs before any subscription result arrives, so the buttons reflect secure mode
                // as soon as the widget is set up.
                WriteProtectionConditions();
            }
        }

        /// <summary>
        /// Afters the subscribe.
        /// </summary>
        /// <param name="sender">Sender of affect.</param>
        /// <param name="eventArgs">Event Arguments Subscribed Successfully.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Re-applied on each subscription callback, because IsFeatureEnabled is read at call
            // time and secure mode can change while the widget is open.
            if(Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72
                || Device.Identity.DeviceTypeCode == 71)
            {
                WriteProtectionConditions();
            }

            // Defaults to false, so a missing item or a null value shows as False rather than
            // leaving the previous status in place.
            bool batchStatus = false;
            if(eventArgs.ItemValueResultCollection.Contains("DiscreteBatchAOCCalibrationActive") &&
                eventArgs.ItemValueResultCollection["DiscreteBatchAOCCalibrationActive"].Value != null)
            {
                // Convert.ToBoolean accepts a bool, a number (nonzero gives true) or the strings
                // "True" and "False" in any case; any other string throws FormatException.
                batchStatus = Convert.ToBoolean(eventArgs.ItemValueResultCollection["DiscreteBatchAOCCalibrationActive"].Value);
            }
            // The status is passed as the text "True" or "False"; if the control is missing or is
            // not a status control, the value is read but nothing is shown.
            Core.UI.IProLinkStatusControl control = _DeviceWidget.GetControl("DiscreteBatchAOCCalibrationActive") as Core.UI.IProLinkStatusControl;
            if (control != null)
            {
                if (batchStatus)
                {
                    control.SetStatus("True");
                }
                else
                {
                    control.SetStatus("False");
                }
            }
        }

        /// <summary>
        /// To Write Protection Conditions
        /// </summary>
        private void WriteProtectionConditions()
        {
            var startAOCCalibration = _DeviceWidget.GetControl("StartAOCCalibration");
            var saveAOCCalCalibration = _DeviceWidget.GetControl("SaveAOCCalCalibration");
            var zeroFunctionNotPermitted = _DeviceWidget.GetControl("ZeroFunctionNotPermitted");
            // All three controls must exist and, below, have the expected button and text block
            // types; if any check fails, the method changes nothing and the controls keep their
            // current state.
            if (startAOCCalibration != null && saveAOCCalCalibration != null && zeroFunctionNotPermitted != null)
            {
                ProLinkButton save = saveAOCCalCalibration as ProLinkButton;
                ProLinkButton StartZeroCal = startAOCCalibration as ProLinkButton;
                ProLinkStaticTextBlock Message = zeroFunctionNotPermitted as ProLinkStaticTextBlock;

                if (save != null && StartZeroCal != null && Message != null)
                {
                    // In secure mode the start and save buttons are disabled and the message is
                    // shown; otherwise the reverse, so each call sets all three controls.
                    if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                    {
                        _DeviceWidget.DisableControl(StartZeroCal);
                        _DeviceWidget.DisableControl(save);
                        _DeviceWidget.ShowControl(Message);
                    }
                    else
                    {
                        _DeviceWidget.EnableControl(StartZeroCal);
                        _DeviceWidget.EnableControl(save);
                        _DeviceWidget.HideControl(Message);
                    }
                }
            }
        }
    }
}
