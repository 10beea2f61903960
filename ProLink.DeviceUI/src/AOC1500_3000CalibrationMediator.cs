/*
 * Drives the AOC calibration page for a few device type codes. It subscribes to the
 * calibration-active flag, mirrors it into a status control, and sets whether the start and save
 * buttons can be pressed. Button state is recomputed both when the subscription is set up and
 * after every subscription update, with write protection first and filling-state gating second.
 * Because the second step runs last, it can re-disable buttons the first step just enabled. It
 * never re-enables buttons that secure mode disabled, since it does nothing in secure mode.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
    public class AOC1500_3000CalibrationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public AOC1500_3000CalibrationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchAOCCalibrationActive")));

            // Only device type codes 70, 71, 72 and 79 get button handling; any other code still
            // gets the subscription and the status display.
            if (Device.Identity.DeviceTypeCode == 70
                || Device.Identity.DeviceTypeCode == 72
                || Device.Identity.DeviceTypeCode == 71
                || Device.Identity.DeviceTypeCode == 79)
            {
                WriteProtectionConditions();
                EnableControls();
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            if (Device.Identity.DeviceTypeCode == 70
                || Device.Identity.DeviceTypeCode == 72
                || Device.Identity.DeviceTypeCode == 71
                || Device.Identity.DeviceTypeCode == 79)
            {
                WriteProtectionConditions();
                EnableControls();
            }

            // A missing item or a null value counts as inactive, so the status control shows
            // False.
            bool statusValue = false;
            if (eventArgs.ItemValueResultCollection.Contains("DiscreteBatchAOCCalibrationActive") && (eventArgs.ItemValueResultCollection["DiscreteBatchAOCCalibrationActive"].Value != null))
            {
               statusValue = Convert.ToBoolean(eventArgs.ItemValueResultCollection["DiscreteBatchAOCCalibrationActive"].Value);
            }


            IProLinkStatusControl statusControl = _DeviceWidget.GetControl("DiscreteBatchAOCCalibrationActive") as IProLinkStatusControl;
            // The status control is optional: if the widget has no control of that name, or it is
            // not a status control, the value is read but not shown.
            if (statusControl != null)
            {
                if (statusValue)
                {
                    statusControl.SetStatus("True");
                }
                else
                {
                    statusControl.SetStatus("False");
                }
            }
        }

        /// <summary>
        /// Restricts the buttons further only for device type code 71 over Modbus at software
        /// revision 164 or later, outside secure mode. Filling states 2 and 3 disable both buttons,
        /// any other known state enables them, and -1 leaves both at their default of enabled.
        /// Example: state 3 gives aocStart false; state 0 gives true.
        /// </summary>
        private void EnableControls()
        {
            if (Device.Identity.DeviceTypeCode == 71)
            {
                if (Device.IsFeatureEnabled("IsModbus") && Device.Identity.SoftwareRevision >= 164)
                {
                    if (!Device.IsFeatureEnabled("IsSecureModeEnabled"))
                    {
                        bool aocStart = true;
                        bool aocSave = true;

                        const int fillOilState = 2;
                        const int fillWaterState = 3;

                        if (Device.AOCfillingState != -1)
                        {
                            // Both flags share one rule: true unless the state equals either
                            // filling constant.
                            aocStart = Device.AOCfillingState != fillWaterState ? Device.AOCfillingState != fillOilState : false;
                            aocSave = Device.AOCfillingState != fillWaterState ? Device.AOCfillingState != fillOilState : false;
                        }
                        _DeviceWidget.SetControlState("StartAOCCalibration", aocStart);
                        _DeviceWidget.SetControlState("SaveAOCCalCalibration", aocSave);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when all three controls exist and are of the expected button and text-block
        /// types; otherwise nothing is touched. In secure mode both buttons are disabled and the
        /// not-permitted label is shown. Outside secure mode the buttons are enabled and the label
        /// hidden, which EnableControls may then narrow.
        /// </summary>
        private void WriteProtectionConditions()
        {
            IProLinkControl startAOCButton = _DeviceWidget.GetControl("StartAOCCalibration");
            IProLinkControl saveAOCButton = _DeviceWidget.GetControl("SaveAOCCalCalibration");
            IProLinkControl writeProtectLabel = _DeviceWidget.GetControl("ZeroFunctionNotPermitted");

            if (startAOCButton != null && saveAOCButton != null && writeProtectLabel != null)
            {
                ProLinkButton saveAOCCalButton = saveAOCButton as ProLinkButton;
                ProLinkButton startAOCCalButton = startAOCButton as ProLinkButton;
                ProLinkStaticTextBlock staticTextControl = writeProtectLabel as ProLinkStaticTextBlock;

                if (saveAOCCalButton != null && startAOCCalButton != null && staticTextControl != null)
                {
                    if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                    {
                        _DeviceWidget.DisableControl(startAOCButton);
                        _DeviceWidget.DisableControl(saveAOCButton);
                        _DeviceWidget.ShowControl(writeProtectLabel);
                    }
                    else
                    {
                        _DeviceWidget.EnableControl(startAOCButton);
                        _DeviceWidget.EnableControl(saveAOCButton);
                        _DeviceWidget.HideControl(writeProtectLabel);
                    }
                }
            }
        }
    }
} // end namespace
