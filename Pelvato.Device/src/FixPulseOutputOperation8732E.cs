/*
 * Fixes or releases the pulse output from the pulse_output_test1 item, with the po_mode item
 * choosing the allowed range and the simulated follow-up. When po_mode reads 1, the value may run
 * from 0 to 11000 and a simulated session also sets PULSE_OUT_FIXED. For any other or missing
 * po_mode the range is 0 to 2, and only pulse_output_value is mirrored. FixPulseOutput forwards to
 * UnfixPulseOutput, so fixing and releasing send the same pulse_output_test write and differ only
 * in the value. A failed online write shows a localized error box, with a write-protect message on
 * Modbus.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Windows;

namespace Pelvato.Device
{
    class FixPulseOutputOperation8732E : OperationBase, IOperation
    {
        /// <summary>
        /// Holds the result of the latest fix attempt, and both branches of Execute return it.
        /// </summary>
        bool isExecute;
        public FixPulseOutputOperation8732E(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        #region IOperation Members

        public override bool Execute()
        {
            DataItem poMode = (this._DeviceWidget.GetItem("po_mode"));

            // Convert.ToInt32 must give exactly 1 to enter the Frequency path. A missing item, a
            // null value, or another number such as 0 or 2 falls to the else branch, and text that
            // is not a number throws.
            if (poMode != null && poMode.Value != null && Convert.ToInt32(poMode.Value) == 1)
            {

                DataItem fpSpecificOutputTo = (this._DeviceWidget.GetItem("pulse_output_test1"));

                if (fpSpecificOutputTo != null && fpSpecificOutputTo.Value != null)
                {
                    #region Frequency
                    // check range val for sim mode/offline mode
                    if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                    {
                        // Inclusive bounds are checked only when simulated or offline: 11000
                        // passes, while 11000.1 shows the message and returns false.
                        if (Convert.ToDouble(fpSpecificOutputTo.Value) < 0 || Convert.ToDouble(fpSpecificOutputTo.Value) > 11000)
                        {
                            DisplayOutofRangeValueMessage();
                            return false;
                        }
                    }
                    // Zero takes the same FixPulseOutput call as any other value. The two branches
                    // differ only in the PULSE_OUT_FIXED flag written for a simulated device,
                    // false here and true below.
                    if (fpSpecificOutputTo.Value.ToString() == "0")
                    {
                        //call UN-FIX ON= 0
                        isExecute = FixPulseOutput(fpSpecificOutputTo.Value);

                        if (isExecute)
                        {
                            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                            {
                                this.Device.Write("pulse_output_value", fpSpecificOutputTo.Value);
                                this.Device.Write("PULSE_OUT_FIXED", false);
                            }
                            // Hot state is cleared only after the write succeeds, so a rejected
                            // value stays hot.
                            fpSpecificOutputTo.IsHot = false;
                            this._DeviceWidget.ClearHotItem("FOSetOutputTo");
                        }
                    }
                    else
                    {
                        isExecute = FixPulseOutput(fpSpecificOutputTo.Value);

                        if (isExecute)
                        {
                            // simulation mode
                            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                            {
                                this.Device.Write("pulse_output_value", fpSpecificOutputTo.Value);
                                this.Device.Write("PULSE_OUT_FIXED", true);
                            }

                            fpSpecificOutputTo.IsHot = false;
                            this._DeviceWidget.ClearHotItem("FOSetOutputTo");

                        }
                    }
                    #endregion
                }

                return isExecute;
            }
            else 
            {
                DataItem fpSpecificOutputTopo = (this._DeviceWidget.GetItem("pulse_output_test1"));

                if (fpSpecificOutputTopo != null && fpSpecificOutputTopo.Value != null)
                {
                    //check range val for sim mode/offline mode
                    if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                    {
                        // Outside mode 1 the accepted range is 0 through 2 inclusive, so 2 passes
                        // and 3 is rejected.
                        if (Convert.ToDouble(fpSpecificOutputTopo.Value) < 0 || Convert.ToDouble(fpSpecificOutputTopo.Value) > 2)
                        {
                            DisplayOutofRangeValueMessage();
                            return false;
                        }
                    }
                    // The zero branch mirrors the value and clears hot state inside itself. The
                    // non-zero branch only calls FixPulseOutput and relies on the block after it
                    // for those steps.
                    if (fpSpecificOutputTopo.Value.ToString() == "0")
                    {
                        //call UN-FIX ON= 0
                        isExecute = FixPulseOutput(fpSpecificOutputTopo.Value);

                        if (isExecute)
                        {
                            // simulation mode
                            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                            {
                                this.Device.Write("pulse_output_value", fpSpecificOutputTopo.Value);
                            }

                            fpSpecificOutputTopo.IsHot = false;
                            this._DeviceWidget.ClearHotItem("FOSetOutputTo");

                        }
                    }
                    else
                    {
                        isExecute = FixPulseOutput(fpSpecificOutputTopo.Value);
                    }
                }

                // This runs for every successful result outside mode 1, zero included. It mirrors
                // pulse_output_value in simulation or offline mode and clears the hot state.
                if (isExecute && fpSpecificOutputTopo != null)
                {
                    // simulation mode
                    if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                    {
                        this.Device.Write("pulse_output_value", fpSpecificOutputTopo.Value);
                    }
                    fpSpecificOutputTopo.IsHot = false;
                    this._DeviceWidget.ClearHotItem("FOSetOutputTo");
                }

                return isExecute;
            }

            
        }

        public void DisplayOutofRangeValueMessage()
        {
            ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("outofrange") + " \n " + DateTime.Now.ToString(), this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
        }

        //to un-fix the flow

        public bool UnfixPulseOutput(object fixingValue)
        {
            // Starts as Good and is replaced by the device's status only when online.
            StatusCode status = StatusCode.Good;
            bool isExecutedSuccessfully = false;
            // With no live transmitter nothing is sent, and success is reported so Execute can
            // update the local items itself.
            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
            {
                isExecutedSuccessfully = true;
            }
            else
            {
                ItemValueCollection localItemValues = new ItemValueCollection();
                ItemResultCollection localItemResults = null;
                DiagnosticInfoCollection localDiagnosticInfo = null;

                // The caller's value is passed through unchanged, so 0 releases the output and any
                // other accepted value fixes it.
                localItemValues.Add(new ItemValue { Name = "pulse_output_test", Value = fixingValue });

                status = Device.Write(new OperationContext(), localItemValues, out localItemResults,
                    out localDiagnosticInfo);
                if (StatusCode.IsError(status))
                {
                    // On a Modbus session the HART_EnableWriteProtection setting is read after a
                    // failure. When it is true, the status message becomes the WriteProtect key,
                    // so the box shows that resource instead of the device's own text.
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        bool writeProtect = Device.Context.Device.ReadValue<bool>("HART_EnableWriteProtection");
                        if (writeProtect)
                        {
                            status.Message = "WriteProtect";
                        }
                    }
                    StringBuilder sb = new StringBuilder();
                    sb.Append(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    sb.Append(Environment.NewLine);

                    if (!String.IsNullOrEmpty(status.Message))
                    {
                        String prefix = base._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                        bool firstPass = true;
                        // Message lines are split on Environment.NewLine and each is localized as
                        // a resource key. Lines after the first are indented to the width of the
                        // localized Device label.
                        foreach (String s in status.Message.Split(new String[] { Environment.NewLine }, StringSplitOptions.None))
                        {
                            sb.Append(prefix);
                            sb.Append(base._DeviceWidget.ResourceProvider.GetString(s));
                            sb.Append(Environment.NewLine);

                            if (firstPass)
                            {
                                prefix = new String(' ', prefix.Length);
                                firstPass = false;
                            }
                        }
                    }

                    sb.Append(DateTime.Now.ToString());

                    ProlinkMessageBox.Show(sb.ToString(),
                        base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.OK, MessageBoxImage.Error);

                    isExecutedSuccessfully = false;
                }
                else
                    isExecutedSuccessfully = true;
            }
            return isExecutedSuccessfully;
        }

        //call this method to fix the flow

        public bool FixPulseOutput(object fixingValue)
        {
            // Forwards unchanged, so fixing and releasing share one write and one error path.
            return UnfixPulseOutput(fixingValue);
        }

        #endregion
    }
}
