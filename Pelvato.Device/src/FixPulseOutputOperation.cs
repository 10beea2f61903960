/*
 * Fixes the pulse output at the value entered in the FOSetOutputTo item, or releases it when that
 * value is zero. Execute reads the item and range-checks it only in simulation or offline mode. It
 * then calls FixPulseOutput, and on success it mirrors the value into local items when no live
 * device is present and clears the item's hot state. FixPulseOutput writes POFIXED_FREQ only when
 * online and turns a rejected write into a localized error box.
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
    class FixPulseOutputOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Holds the result of the latest FixPulseOutput call made by Execute, and Execute returns
        /// it.
        /// </summary>
        bool isExecute;
        public FixPulseOutputOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        #region IOperation Members

        public override bool Execute()
        {
            DataItem fpSpecificOutputTo = (this._DeviceWidget.GetItem("FOSetOutputTo"));
            // When the item is missing or has no value, nothing is written and Execute returns
            // isExecute unchanged.
            if (fpSpecificOutputTo != null && fpSpecificOutputTo.Value != null)
            {
                // check range val for sim mode/offline mode
                if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                {
                    if (Convert.ToDouble(fpSpecificOutputTo.Value) < 0 || Convert.ToDouble(fpSpecificOutputTo.Value) > 10000)
                    {
                        DisplayOutofRangeValueMessage();
                        return false;
                    }
                }
                // A value whose string form is exactly "0" takes this branch, yet it still goes
                // through FixPulseOutput, so releasing sends the same POFIXED_FREQ write as
                // fixing.
                if (fpSpecificOutputTo.Value.ToString() == "0")
                {
                    //call UN-FIX ON= 0
                    isExecute = FixPulseOutput(fpSpecificOutputTo.Value);
                    if (isExecute)
                    {
                        if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                        {
                            Device.Write("pulse_output_value", fpSpecificOutputTo.Value);

                            // Only the Magmaster4000, 4000Ex and 4000Exd types also get
                            // POFIXED_FREQ set true locally; other types update only
                            // pulse_output_value.
                            if (this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000 || this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000Ex || this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000Exd)
                            {
                                Device.Write("POFIXED_FREQ", true);
                            }
                        }
                        // Hot state is cleared only after a successful fix, so a failed write
                        // leaves the item hot.
                        fpSpecificOutputTo.IsHot = false;
                        this._DeviceWidget.ClearHotItem("FOSetOutputTo");
                    }

                }

                // The two string tests exclude each other, so at most one branch runs per call,
                // and both run the same fix, mirror and clear steps.
                if (fpSpecificOutputTo.Value.ToString() != "0")
                {
                    isExecute = FixPulseOutput(fpSpecificOutputTo.Value);

                    if (isExecute)
                    {
                        // simulation mode
                        if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                        {
                            this.Device.Write("pulse_output_value", fpSpecificOutputTo.Value);

                            if (this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000 || this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000Ex || this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000Exd)
                            {
                                Device.Write("POFIXED_FREQ", true);
                            }
                        }
                        fpSpecificOutputTo.IsHot = false;
                        this._DeviceWidget.ClearHotItem("FOSetOutputTo");
                    }
                }
            }
            return isExecute;
        }


        public void DisplayOutofRangeValueMessage()
        {
            ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("outofrange") + " \n " + DateTime.Now.ToString(), this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
        }


        //to un-fix the flow

        public bool UnfixPulseOutput(object fixingValue)
        {
            bool isExecutedSuccesfull = false;
            // Unlike FixPulseOutput, this writes POFIXED_FREQ in every mode and shows no message;
            // it returns true only for a good status.
            if (StatusCode.IsGood(Device.Write("POFIXED_FREQ", fixingValue)))
            {
                isExecutedSuccesfull = true;
            }
            return isExecutedSuccesfull;
        }

        //call this method to fix the flow

        public bool FixPulseOutput(object fixingValue)
        {
            bool isExecutedSuccessfully = false;

            // With no live transmitter the write is skipped and success is reported, which leaves
            // Execute to update the local items itself.
            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
            {
                isExecutedSuccessfully = true;
            }
            else
            {
                ItemValueCollection localItemValues = new ItemValueCollection();
                ItemResultCollection localItemResults = null;
                DiagnosticInfoCollection localDiagnosticInfo = null;
                localItemValues.Add(new ItemValue { Name = "POFIXED_FREQ", Value = fixingValue });

                // The collection form of Write is used so the returned status and its Message can
                // be inspected; the per-item results and diagnostics are not read.
                StatusCode status = Device.Write(new OperationContext(), localItemValues, out localItemResults,
                    out localDiagnosticInfo);

                if (StatusCode.IsError(status))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    sb.Append(Environment.NewLine);

                    if (!String.IsNullOrEmpty(status.Message))
                    {
                        String prefix = base._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                        bool firstPass = true;
                        // Each line of the status message is looked up as a resource key. The
                        // first line is prefixed with the localized Device label, and later lines
                        // are indented by spaces of the same length, so an 8-character prefix
                        // makes the second line start with 8 spaces.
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

        #endregion
    }
}
