/*
 * Drives a field baseline meter verification wizard step by setting which controls are visible and
 * the state of the wizard's buttons. When subscriptions start, it shows the device's
 * AlgorithmState as localized text from the AlgorithmStates enumeration, then runs
 * ShowHideControls and HideOutputBehaviorOptions. After each read it runs ShowHideControls again
 * and sets the save control's status. The wizard is looked up by name: MVFieldReferencePointWizard
 * for Step4FieldReferencePointWidget, and MeterVerificationBaselineWizard for any other widget.
 */
#region Using

using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.Infrastructure;

#endregion

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Supporting class to manage behavior of the Run MeterVerification Widget.
    /// </summary>
    public class FieldBaselineRunMeterVerificationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">mediator name</param>
        /// <param name="dataConfiguration">IWidgetMediator instance (required, not optional)</param>
        /// <param name="widgetDefinition">WidgetDefinition instance</param>
        public FieldBaselineRunMeterVerificationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Calls SetBackButtonState(true) after base initialization, so the wizard's button state
        /// is set as soon as the mediator is ready.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            SetBackButtonState(true);
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // get algorithm state and display in the lable control.
            var algo_state = _DeviceWidget.GetControl("SetAlgorithmState");
            if (algo_state != null)
            {
                var asLable = algo_state as LabelControl;
                // Device.Read assigns algoindex through its out parameter, so the enumeration
                // lookup receives the value read from the device, not the initializer.
                object algoindex = 20;
                Device.Read("AlgorithmState", out algoindex);

                // The label text is set only when both the AlgorithmStates enumeration and an item
                // matching the read value exist; otherwise the label keeps its current text.
                var algostateenumdef = Device.NDDADeviceConfiguration.GetEnumeration("AlgorithmStates");
                if (algostateenumdef != null)
                {
                    var algotext = algostateenumdef.GetItemMatchingValue(algoindex);
                    if (algotext != null)
                    {
                        // The enumeration item's Label is used as a resource key, so the displayed
                        // text comes from the context's resource provider.
                        asLable.SetLabel(Device.Context.ResourceProvider.GetString(algotext.Label));
                    }
                }
            }
            // Output behavior options are set only here, at subscription time, while
            // ShowHideControls is also run again after every read.
            ShowHideControls();
            HideOutputBehaviorOptions();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            ShowHideControls();
            // Runs after ShowHideControls because that method can return before it reaches the
            // save control, which happens when MeterVerificationProgressStatus is missing.
            var img = _DeviceWidget.GetControl("DataSaveControl") as ProlinkImageHyperlinkData;
            if (img != null)
            {
                img.SetStatus("True"); //hide save files control
            }
        }

        /// <summary>
        /// This allows the next button to be enabled Baseline Mode Buttons
        /// </summary>
        public override void OnNext()
        {

            base.OnNext();
            // Calls SetBackButtonState(true) again after the base class has handled the step
            // change.
            SetBackButtonState(true);
        }

        /// <summary>
        /// Sets the state back button true.
        /// </summary>
        public void SetBackButtonState(bool value)
        {
            IDeviceWidget iWizard;
            // Picks the wizard from the widget name. SetButtonState repeats the same choice, so
            // both must be kept in step.
            if (_DeviceWidget != null && _DeviceWidget.Name != null && _DeviceWidget.Name == "Step4FieldReferencePointWidget")
            {
                iWizard = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                iWizard = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }
            if (iWizard != null)
            {
                var wizardwidgetobj = iWizard.Widget as WizardWidget;
                if (wizardwidgetobj != null)
                {
                    // Passes value as the first argument and false for the other two; nothing
                    // happens if the wizard is not found or is not a WizardWidget.
                    wizardwidgetobj.SetButtonState(value, false, false);
                }
            }
        }

        /// <summary>
        /// To show/hide buttons, lable controls.
        /// </summary>
        private void ShowHideControls()
        {
            // The block is skipped only for Step4FieldReferencePointWidget on a device with type
            // code 78. For example, the same widget on another device type, or any other widget on
            // type 78, still resets the buttons and hides the progress controls.
            if (_DeviceWidget.Name != "Step4FieldReferencePointWidget" || _DeviceWidget.Device.Identity.DeviceTypeCode != 78)
            {
                //Hide AIR data DataGroup controls.
                HideShowButtons("HideCurrentValues", false);
                HideShowButtons("ShowCurrentValues", true);
                HideShowButtons("AbortMeterVerification", false);
                HideShowButtons("RunMeterVerification", true);

                //Shows hide whether its AIR or Live Data.
                var control = _DeviceWidget.GetControl("MeterVerificationProgressStatus");

                var statuscontrol = _DeviceWidget.GetControl("StatusControl");

                // This return exits the whole method, so a missing MeterVerificationProgressStatus
                // also leaves the BaselineProgressStatus label, SetAlgorithmState and the save
                // control below untouched.
                if (control == null) return;
                var progress = control as ProLinkProgressBar;
                //Hide the progress bar by default.
                HideShowLabelControls("BaselineCompletedStatus", false);
                HideShowLabelControls("AbortMessage", false);

                _DeviceWidget.HideControl(progress);
                _DeviceWidget.HideControl(statuscontrol);
            }

            // Reached both after the block above completes and directly when the block is skipped,
            // so these controls are hidden in either case.
            HideShowLabelControls("BaselineProgressStatus", false);
            var setAlgorithmStateCtrl = _DeviceWidget.GetControl("SetAlgorithmState");
            _DeviceWidget.HideControl(setAlgorithmStateCtrl);
            //Hide the Save results control
            var img = _DeviceWidget.GetControl("DataSaveControl") as ProlinkImageHyperlinkData;
            if (img != null)
            {
                img.SetStatus("True"); //hide save files control
                // Unlike AfterReadItems, which only sets the status, this also hides the save
                // control itself.
                img.Visible = false;
            }
        }


        /// <summary>
        /// Show/hide output behaviour controls
        /// </summary>
        private void HideOutputBehaviorOptions()
        {

            // The version stays 0 unless the device is type 0x4B with the IsModbus feature, so the
            // check below can match 181 only on such devices.
            ushort tModVersion = 0;
            if (Device.Identity.DeviceTypeCode == 0x4B && Device.IsFeatureEnabled("IsModbus"))
            {
                tModVersion = Device.ReadValue<UInt16>("TransmitterSoftwareVersionNumber");
            }
            // Each control is cast with as, so one that is missing or of another type is null when
            // it is passed to ShowControl or HideControl.
            var tStckProlink = _DeviceWidget.GetControl("FlowMustBeStopped") as ProLinkStaticTextBlock;
            var tStckProlink1 = _DeviceWidget.GetControl("StartingTheBaselineProcedureUpperVersion") as ProLinkStaticTextBlock;
            var tStckProlink2 = _DeviceWidget.GetControl("StartingTheBaselineProcedure") as ProLinkStaticTextBlock;
            var tStckProlink3 = _DeviceWidget.GetControl("FulidSelectionLayout") as ProLinkStackLayout;
            var tStckProlink4 = _DeviceWidget.GetControl("Step5FillSensorWidgetLayout") as ProLinkStackLayout;
            var tStckProlink5 = _DeviceWidget.GetControl("BaselineProcedure") as ProLinkStaticTextBlock;
            var tStckProlink6 = _DeviceWidget.GetControl("BaselineProcedureUpperVersion") as ProLinkStaticTextBlock;
            // For example, a 0x4B Modbus device reporting version 181 shows both UpperVersion text
            // blocks and hides FlowMustBeStopped, FulidSelectionLayout,
            // Step5FillSensorWidgetLayout and the plain procedure texts. Version 180, a non-Modbus
            // device or another type takes the else branch and does the reverse.
            if (Device.Identity.DeviceTypeCode == 0x4B && tModVersion == 181 && Device.IsFeatureEnabled("IsModbus"))
            {
                _DeviceWidget.HideControl(tStckProlink4);


                _DeviceWidget.HideControl(tStckProlink);
                _DeviceWidget.HideControl(tStckProlink3);
                _DeviceWidget.ShowControl(tStckProlink1);
                _DeviceWidget.HideControl(tStckProlink2);

                _DeviceWidget.HideControl(tStckProlink5);
                _DeviceWidget.ShowControl(tStckProlink6);
            }
            else
            {
                _DeviceWidget.ShowControl(tStckProlink4);

                _DeviceWidget.ShowControl(tStckProlink);
                _DeviceWidget.ShowControl(tStckProlink3);
                _DeviceWidget.HideControl(tStckProlink1);
                _DeviceWidget.ShowControl(tStckProlink2);

                _DeviceWidget.ShowControl(tStckProlink5);
                _DeviceWidget.HideControl(tStckProlink6);
            }


        }

        /// <summary>
        /// hide or show prolink label controls.
        /// </summary>
        /// <param name="name">Name of the prolink label.</param>
        /// <param name="status">to show/hide true/flase.</param>
        private void HideShowLabelControls(string name, bool status)
        {
            var control = _DeviceWidget.GetControl(name);
            if (control == null) return;
            // Only LabelControl instances are changed, through the widget's ShowControl and
            // HideControl; a control of any other type is ignored.
            var progress = control as LabelControl;
            if (progress != null)
            {
                if (status)
                    _DeviceWidget.ShowControl(progress);
                else
                    _DeviceWidget.HideControl(progress);
            }
        }
        /// <summary>
        /// hide or show prolink Button controls.
        /// </summary>
        /// <param name="name">Name of the prolink label.</param>
        /// <param name="status">To show/hide true/flase.</param>
        private void HideShowButtons(string name, bool status)
        {
            var control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                // Buttons are toggled through their own Visible property rather than through the
                // widget; controls that are not a ProLinkButton are ignored.
                var progress = control as ProLinkButton;
                if (progress != null)
                {
                    if (status)
                        progress.Visible = true;
                    else
                        progress.Visible = false;
                }
            }
        }

        /// <summary>
        /// Sets the state button false.
        /// </summary>
        public void SetButtonState(bool value)
        {
            IDeviceWidget iWizard;
            if (_DeviceWidget != null && _DeviceWidget.Name != null && _DeviceWidget.Name == "Step4FieldReferencePointWidget")
            {
                iWizard = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                iWizard = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }

            if (iWizard != null)
            {
                var wizardwidgetobj = iWizard.Widget as WizardWidget;
                if (wizardwidgetobj != null)
                {
                    // Maps value inversely onto the wizard's button state: true sends (false,
                    // false, false) and false sends (true, true, false).
                    if (value)
                    {
                        wizardwidgetobj.SetButtonState(false, false, false);
                    }
                    else
                    {
                        wizardwidgetobj.SetButtonState(true, true, false);
                    }

                }
            }
        }
    }


}
