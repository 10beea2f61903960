/*
 * Starts oil density averaging by writing 1 to StartOilDensityDetMeas. It first hides the
 * DensityAveragingFinished control. Unless NOCState is
 * PreferenceForIntermediateWaterCutOrOilSamplDens, it also writes any pending hot edits in one
 * batch. A rejected batch shows an error box and returns false, and a failed start is logged and
 * returns false. Success clears the hot items and refreshes the widget asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using System.Windows;
using ProLink.MessageBox;
using NLog;


namespace ProLink.DeviceUI
{
    public class StartOilAveraging : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public StartOilAveraging(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            new KeyValuePair<string, bool>("StartStopAveraging", true);

            // The finished indicator is hidden before any check, so it stays hidden even if
            // Execute returns false.
            IProLinkControl text = _DeviceWidget.GetControl("DensityAveragingFinished");
            _DeviceWidget.HideControl(text);

            bool isInPreference = false;
            // The state is read as an int and cast to the NOCState enum for the comparison.
            if ((NOCState)Device.ReadValue<int>("NOCState") == NOCState.PreferenceForIntermediateWaterCutOrOilSamplDens)
            {
                isInPreference = true;
            }

            // In the preference state pending edits are not written. ClearAllHotItems below still
            // discards them once the start succeeds.
            if (!isInPreference)
            {
                ItemValueCollection hotItemValues = this._DeviceWidget.GetHotItems();
                if (hotItemValues.Count != 0)
                {

                    ItemResultCollection results;
                    DiagnosticInfoCollection diag;
                    StatusCode write = this.Device.Write(new OperationContext(), hotItemValues, out results, out diag);
                    // Per-item results are not inspected, so all edits stay hot after a rejection.
                    if (!StatusCode.IsGood(write))
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") +
                                               "\n\n" +
                                               ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                               DateTime.Now.ToString(),
                                                   ResourceProvider.GetString("ProLinkIII"),
                                                   MessageBoxButtons.OK,
                                                   MessageBoxImage.Error);

                        return false;
                    }



                }
            }

            object val = 0x01;
            if (
                    !StatusCode.IsGood(
                        this.Device.Write("StartOilDensityDetMeas", val)))
            {
                log.Error("Fail to Perform - Start Averaging Operation");
                return false;
            }

            this._DeviceWidget.ClearAllHotItems();
            _DeviceWidget.RefreshAsync();
            return true;
        }
    }

}
