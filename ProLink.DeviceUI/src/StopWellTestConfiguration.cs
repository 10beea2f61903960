/*
 * Asks the user to confirm cancelling a well test transfer and, on Yes, stops the running StartCSV
 * thread of the device's well test archive operation and restores that operation's controls.
 * Execute shows a Yes/No box built from resource strings, and only Yes leads to PerformReset.
 * PerformReset looks the operation up by name on the shared device widget, aborts the thread, then
 * resets the controls through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class StopWellTestConfiguration : OperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public StopWellTestConfiguration(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            MessageBoxResults rResult = ProlinkMessageBox.Show(string.Format(_DeviceWidget.ResourceProvider.GetString($"FileTransferCancel")), _DeviceWidget.ResourceProvider.GetString($"ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Asterisk);
            switch (rResult)
            {
                case MessageBoxResults.Yes:
                    {
                        this.PerformReset();
                    }
                    break;
                case MessageBoxResults.None:
                    break;
                case MessageBoxResults.No:
                    break;
            }
            // Returns true whether the user picks Yes or No, or closes the box (None).
            return true;
        }

        public void PerformReset()
        {
            WellTestArchiveWellComputerOperation wellTest = null;
            IOperation wellTestOperation = _DeviceWidget.GetOperation("WellTestArchiveWellComputerOperation");
            if (wellTestOperation != null)
            {
                wellTest = wellTestOperation as WellTestArchiveWellComputerOperation;
                // The as-cast yields null if the named operation is another type, so nothing is
                // reset and no message is shown.
                if (wellTest != null && wellTest.StartCSV!=null && wellTest.StartCSV.IsAlive)
                {
                    wellTest.StartCSV.Abort();
                    // Clearing StartCSV after the abort makes a repeated reset do nothing, because
                    // the null check stops it first.
                    wellTest.StartCSV = null;
                    // Invoke runs the control updates on the UI thread and blocks until they
                    // finish, so the log line is written only after the screen is reset.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        wellTest.EnableOrDisableAllControls(true);
                        wellTest._ProLinkProgressBar.UpdateProgressBarValue(0);
                        wellTest._ProLinkProgressBar.Visible = false;
                        wellTest._ProlinkCancelBtn.Visible = false;
                        wellTest._CurrentWellNo.Text = _DeviceWidget.ResourceProvider.GetString("FileTransferCancelStatus");
                        
                    }));
                    log.Info($"NOC configuration opeartion stopped..");

                }
            }
        }
    }
}
