/*
 * Asks the user to confirm recalling the last sensor baseline, then triggers the recall and
 * reports the outcome in a message box. The recall is a read of a recall data id on HART devices
 * and a write of 1 to a recall parameter otherwise. After the trigger, three fingerprint values
 * are read back, and success needs all four status codes to be good. On failure, the recall status
 * message is built into a localized, timestamped error report. Execute returns false only for a
 * failed recall.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    class ReCallLastBaselineOperation : OperationBase
    {
        #region Constructors

        public ReCallLastBaselineOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        #endregion

        #region Public Methods

        public override bool Execute()
        {
            // Cancelling the confirmation skips the whole block and still returns true, so
            // cancelling does not count as a failure.
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("RecallLastBaselineWarningMessage"),
                _DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.ProLinkIII), 
                MessageBoxButtons.OkCancel, System.Windows.MessageBoxImage.Warning) == MessageBoxResults.Ok)
            {
                object obj = null;
                StatusCode returnValue = null;
                // The HART path and the non-HART path both leave their status in returnValue,
                // which the success test and the error report use later.
                if (Device.IsFeatureEnabled(DeviceFeature.IsHart))
                {
                    returnValue = Device.Read(ProLinkDataIds.RecallFingerPrintValues, out obj);
                }
                else
                {
                    returnValue = Device.Write("Perform_Recall_Sensor_Signature", 1);
                }

                // These reads run whichever trigger path was taken, and each one's status counts
                // toward success.
                object coil_resist;
                StatusCode coil = Device.Read("coil_resist_fingerprint", out coil_resist);

                object coil_induct;
                StatusCode coil_ind = Device.Read("coil_induct_fingerprint", out coil_induct);

                object elect_resist;
                StatusCode elect_res = Device.Read("elect_resist_fingerprint", out elect_resist);

                if (StatusCode.IsGood(returnValue) && StatusCode.IsGood(coil) && StatusCode.IsGood(coil_ind) && StatusCode.IsGood(elect_res))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("RecallLastBaselineSuccessfulMessage"),
                            _DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.ProLinkIII),
                            MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Information);
                    return true;
                }
                else
                {
                    // On Modbus devices with HART write protection enabled, the status message is
                    // replaced by the write-protect id so the report names that cause.
                    if (Device.IsFeatureEnabled(DeviceFeature.IsModbus) &&
                        Device.Context.Device.ReadValue<bool>("HART_EnableWriteProtection"))
                    {
                        returnValue.Message = ProLinkDataIds.WriteProtect;
                    }

                    StringBuilder message = new StringBuilder();
                    message.Append(_DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.TransmitterRejectedValue));
                    message.Append("\r\n");
                    // The report's detail lines come only from the recall status message, not from
                    // the fingerprint read statuses.
                    if (!string.IsNullOrEmpty(returnValue.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        // Each CRLF-separated part of the status message is used as a resource
                        // key. The first line is prefixed, for example "Device: ", and later lines
                        // are indented by the same number of spaces so they align under it.
                        foreach (string item in returnValue.Message.Split(new string[] { "\r\n" },
                      StringSplitOptions.None))
                        {
                            message.Append(prefix);
                            message.Append(_DeviceWidget.ResourceProvider.GetString(item));
                            message.Append("\r\n");
                            if (first)
                            {
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }
                    message.Append(System.DateTime.Now.ToString());
                    ProlinkMessageBox.Show(message.ToString(),
                         _DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.ProLinkIII), MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error);
                }
                // Reached only when the recall or a fingerprint read did not return a good status.
                return false;
            }
            return true;
        }



        #endregion
    }
}
