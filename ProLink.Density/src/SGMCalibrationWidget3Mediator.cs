/*
 * Drives the gas calibration start and accept steps. BeforeReadItems hides every gas's accepted
 * mark, flow status table and status label, and titles the page from SGMCalibrationWidget1's
 * selection. AfterReadItems and DeviceValueChanged turn StartCalibrationOnCalGas and
 * 14_CalibrationInProgress into published states and, through ApplyWizardButtonState, into wizard
 * button states. AfterSubscribe enables accept buttons and stops timers for gases whose abort
 * button is enabled once FlowCalibrationGasStatus is true. OnBack writes
 * Device.SGMCalibrationIndex back to the three calibration set items. GascalibrationOperation
 * writes the StartCalibrationOnCalGas flag that these handlers react to.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.Density
{
    /// <summary>
    /// Widget Mediator to handle data collection for the SGMCalibrationWidget3 device widget
    /// </summary>
    internal class SGMCalibrationWidget3Mediator : ProLink.DeviceUI.WidgetMediatorBase
    {
        public SGMCalibrationWidget3Mediator(string name, IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Handles any actions before widget items are submitted for read.
        /// </summary>
        /// <param name="itemsToRead">items that will be submitted for read</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            // Each gas has an accepted mark, a flow status table and a status label, and all of
            // them start hidden on every read pass. The gas 1 table is shown again in
            // AfterReadItems while a calibration is started, and GascalibrationOperation shows it
            // along with the first label.
            IProLinkStatusControl Accepted = _DeviceWidget.GetControl("AcceptedState") as IProLinkStatusControl;
            IProLinkStatusControl Accepted2 = _DeviceWidget.GetControl("Accepted2State") as IProLinkStatusControl;
            IProLinkStatusControl Accepted3 = _DeviceWidget.GetControl("Accepted3State") as IProLinkStatusControl;

            // Hide the Gas2, Gas3 start gas calibrationtable by default.
            IProLinkControl FlowCalibrationGas1 = _DeviceWidget.GetControl("FlowCalibrationGasStatus");
            IProLinkControl FlowCalibrationGas2 = _DeviceWidget.GetControl("FlowCalibrationGasStatus2");
            IProLinkControl FlowCalibrationGas3 = _DeviceWidget.GetControl("FlowCalibrationGasStatus3");

            //Initialze all the StatusLabel to not visible.
            Accepted.SetStatus("Accepted");
            Accepted.Visible = false;
           
            Accepted2.SetStatus("Accepted");
            Accepted2.Visible = false;

            Accepted3.SetStatus("Accepted");
            Accepted3.Visible = false;

            _DeviceWidget.HideControl(FlowCalibrationGas1);
            _DeviceWidget.HideControl(FlowCalibrationGas2);
            _DeviceWidget.HideControl(FlowCalibrationGas3);

            //  Hide the CalibrationStatus label by default.
            IProLinkControl CalibrationStatus1 = _DeviceWidget.GetControl("CalibrationStatus");
            IProLinkControl CalibrationStatus2 = _DeviceWidget.GetControl("CalibrationStatus2");
            IProLinkControl CalibrationStatus3 = _DeviceWidget.GetControl("CalibrationStatus3");
            _DeviceWidget.HideControl(CalibrationStatus1);
            _DeviceWidget.HideControl(CalibrationStatus2);
            _DeviceWidget.HideControl(CalibrationStatus3);


            IDeviceWidget widget = Device.Context.GetWidget("SGMCalibrationWidget1");
            ProLink.Controls.Widget widget2 = _DeviceWidget.Widget as ProLink.Controls.Widget;
            DataItem deviceselectionDataItem = widget.GetItem("SGMDeviceSelect");

            //This is done to ensure the proper header is displayed.
              if (widget2 != null)
                switch (Convert.ToInt16(deviceselectionDataItem.Value))
                {
                    // Relative Density
                    case 2:
                        {
                            widget2.SetHeaderLabel("RelativeDensityCalibration");
                        }
                        break;

                    //Molecular Weight
                    case 4:
                        {
                            widget2.SetHeaderLabel("MolecularWeightCalibration");
                        }
                        break;

                    // Specific Gravity
                    case 1:
                        {
                            widget2.SetHeaderLabel("SpecificGravityCalibration");
                        }
                        break;
                }

              //This code is done to update the text save in calibration file.
              IProLinkControl calibrationlabel = _DeviceWidget.GetControl("CalibrationStatus");
              ProLinkStaticTextBlock calibrationText = calibrationlabel as ProLinkStaticTextBlock;
              // When no calibration is in progress, the first label gets the not-started text but
              // stays hidden by the step above. GascalibrationOperation's stop branch is what
              // shows this label, and it sets its own text.
              if (Device.ReadValue<bool>("14_CalibrationInProgress"))
              {
                  _DeviceWidget.HideControl(calibrationlabel);
              }
              else
              {
                  calibrationText.SetLabelText(Device.ResourceProvider.GetString("CalibrationNotStarted"));
              }

        }

        /// <summary>
        /// Handles any actions after widget items are successfully read.
        /// </summary>
        /// <param name="eventArgs">event arguments</param>
        public override void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            Object observable = null;
            // Read the Calibrations
           StatusCode status = Device.Read("CalibrationType", out observable);
            // CalibrationType 3 shows the gas 2 layout and other values hide it; a failed or empty
            // read leaves the layout as it was.
            if (StatusCode.IsGood(status) && observable != null)
            {
                if (Convert.ToInt16(observable) == 3)//Orion does not support Auto 3 Gas External
                {
                    _DeviceWidget.ShowLayout("FlowCalibrationGas2");
                }
                else
                {
                    _DeviceWidget.HideLayout("FlowCalibrationGas2");
                }
            }

            DataItem StartCalibrationOnCalGasDataItem = _DeviceWidget.GetItem("StartCalibrationOnCalGas");
            // A missing item or an empty value counts as not started. Any value that
            // Convert.ToBoolean turns into true, such as a nonzero number, counts as started.
            if (StartCalibrationOnCalGasDataItem != null && StartCalibrationOnCalGasDataItem.Value != null && Convert.ToBoolean(StartCalibrationOnCalGasDataItem.Value) == true)
            {
                IProLinkControl FlowCalibrationGasStatus = _DeviceWidget.GetControl("FlowCalibrationGasStatus");

                // While started, this publishes the gas 1 start state and shows the gas 1 table
                // again after BeforeReadItems hid it. It also passes true so the wizard buttons
                // are all disabled.
                _DeviceWidget.PublishState("Gas1StartState");
                _DeviceWidget.ShowControl(FlowCalibrationGasStatus);
                ApplyWizardButtonState(true);
            }
            else
            {
                //On the Gas Calibrator Acceptor screen when the Accept and Abort Buttons are operational, the Abort Button should go to the state of Completed. 
                _DeviceWidget.PublishState("Gas1AcceptorAbortState");
                _DeviceWidget.PublishState("Gas2AcceptorAbortState");
                _DeviceWidget.PublishState("Gas3AcceptorAbortState");
                ApplyWizardButtonState(false);
            }
             //On the Gas Calibrator Start screen when the  Start and Pause buttons are operational, the Pause Button should go to the state of completed.
            _DeviceWidget.PublishState("GasCalibrationAbortStatus");
        }

        /// <summary>
        /// Acts only when the wizard widget exists and its active page is this one, so other pages
        /// never change the buttons. In progress sets all three states false; otherwise it sets the
        /// first two true and the third false.
        /// </summary>
        private void ApplyWizardButtonState(bool inProgress)
        {
            IDeviceWidget wizard = Device.Context.GetWidget("OrionSGMCalibrationPropertyGridWidget");
            if (wizard != null)
            {
                WizardWidget wizardWidget = wizard.Widget as ProLink.Controls.WizardWidget;
                if (wizardWidget != null)
                {
                    if (wizardWidget.GetActiveWidegt() == _DeviceWidget.Definition.Name)
                    {
                        if (inProgress)
                        {
                            wizardWidget.SetButtonState(false, false, false);
                        }
                        else
                        {
                            wizardWidget.SetButtonState(true, true, false);
                        }
                    }
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            bool status = Device.ReadValue<bool>("FlowCalibrationGasStatus");
            IProLinkControl AcceptGas1calibrationButton = _DeviceWidget.GetControl("AcceptGas1calibration"); 
            IProLinkControl AcceptGas2calibrationButton = _DeviceWidget.GetControl("AcceptGas2calibration"); 
            IProLinkControl AcceptGas3calibrationButton = _DeviceWidget.GetControl("AcceptGas3calibration"); 

            // Device-side changes are handled here between reads: a change to the start flag
            // re-applies the wizard button states from the device's current value.
            if (eventArgs.Item.Name == "StartCalibrationOnCalGas")
            {
                bool calibrationInProgress = Device.ReadValue<bool>("StartCalibrationOnCalGas");
                ApplyWizardButtonState(calibrationInProgress);
            }
            if (eventArgs.Item.Name == "14_CalibrationInProgress")
            {
                // A calibration that finishes publishes the same three acceptor abort states as
                // the not-started branch of AfterReadItems; a calibration that begins publishes
                // GasStartState.
                if (!Device.ReadValue<bool>("14_CalibrationInProgress"))
                {
                    _DeviceWidget.PublishState("Gas1AcceptorAbortState");
                    _DeviceWidget.PublishState("Gas2AcceptorAbortState");
                    _DeviceWidget.PublishState("Gas3AcceptorAbortState");
                }
                else
                {
                    _DeviceWidget.PublishState("GasStartState");
                }
            }

        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            IProLinkControl AbortGas1calibrationButton = _DeviceWidget.GetControl("AbortGas1calibration");
            IProLinkControl AbortGas2calibrationButton = _DeviceWidget.GetControl("AbortGas2calibration");
            IProLinkControl AbortGas3calibrationButton = _DeviceWidget.GetControl("AbortGas3calibration");

           
            // One device flag serves all three gases. Which gas is handled depends on which abort
            // buttons exist and are enabled, and more than one gas can be handled in a single
            // call.
            bool status = Device.ReadValue<bool>("FlowCalibrationGasStatus");

            // For gas 1 this enables its accept button, stops its timer and publishes its
            // hide-time state; gas 2 and gas 3 below follow the same pattern with their own
            // controls.
            if (status && (AbortGas1calibrationButton != null) && (AbortGas1calibrationButton.Enabled))
            {
                EnableAcceptButton(status, "AcceptGas1calibration");

                //Stop the Gas 1 Timer                
                TimerControl timer = _DeviceWidget.GetControl("Gas1Timer") as TimerControl;
                timer.StopTimer();
                _DeviceWidget.PublishState("Gas1HideTime");
            }

            if (status && (AbortGas2calibrationButton != null) && (AbortGas2calibrationButton.Enabled))
            {
                EnableAcceptButton(status, "AcceptGas2calibration");

                //Stop the Gas 2 Timer                
                TimerControl timer = _DeviceWidget.GetControl("Gas2Timer") as TimerControl;
                timer.StopTimer();
                _DeviceWidget.PublishState("Gas2HideTime");
            }

            if (status && (AbortGas3calibrationButton != null) && (AbortGas3calibrationButton.Enabled))
            {
                EnableAcceptButton(status, "AcceptGas3calibration");

                //Stop the Gas 3 Timer                
                TimerControl timer = _DeviceWidget.GetControl("Gas3Timer") as TimerControl;
                timer.StopTimer();
                _DeviceWidget.PublishState("Gas3HideTime");
            }
        }

        public void EnableAcceptButton(Boolean CalibrationGasStatus, string AcceptButton)
        {
            //1. check whether accept button is enabled or not 
            //2. enable the accept button for Gas1 if CalibrationGasStatus is True
            //do the same for Gas2 and Gas 3
            IProLinkControl AcceptGas1calibrationButton = _DeviceWidget.GetControl(AcceptButton);//get the control instance 
            // The button is only ever enabled here, never disabled; a false status or a missing
            // control leaves it unchanged.
            if (CalibrationGasStatus == true && AcceptGas1calibrationButton != null)
            {
                (AcceptGas1calibrationButton as ProLinkButton).Enabled = true;
            }         
        }

        public override void OnBack()
        {
            base.OnBack();
            // Going back restores the set index stored by SGMCalibrationWidget2Mediator to all
            // three device items, even when they already match.
            Device.Write("ActiveCalibration", Device.SGMCalibrationIndex);
            Device.Write("CalSetNumber", Device.SGMCalibrationIndex);
            Device.Write("DEN_GasCalSetIndex", Device.SGMCalibrationIndex);
        }
    }
}
