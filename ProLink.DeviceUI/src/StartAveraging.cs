/*
 * Starts water density averaging by writing 1 to StartWaterDensityDetMeas. Before that, unless the
 * device's NOCState is PreferenceForWaterDetAverage, any pending hot edits are written in one
 * batch. A rejected batch shows an error box and returns false. After the start command succeeds,
 * hot items are cleared and the widget refreshes asynchronously.
 */
using System;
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
    public class StartAveraging : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public StartAveraging(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            bool isInPreference = false;
            // The state is read as an int and cast to the NOCState enum for the comparison.
            if ((NOCState)Device.ReadValue<int>("NOCState") == NOCState.PreferenceForWaterDetAverage)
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
            // Reached when in the preference state, when nothing was pending, or after the batch
            // write succeeded.
            if (
                    !StatusCode.IsGood(
                        this.Device.Write("StartWaterDensityDetMeas", val)))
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
