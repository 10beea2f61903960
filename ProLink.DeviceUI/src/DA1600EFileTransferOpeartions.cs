/*
 * Two operations run a folder-pick-then-transfer flow on a device widget. BrowseForFolderOperation
 * shows a folder dialog, stores the chosen path in the widget's "SelectFolder" user value, enables
 * the "UpdateTransfer" control and hides the status controls left by an earlier attempt.
 * UpdateTransferOperationFor1600E then shows a "please wait" text, disables that same control and
 * loads an animated gif on the UI dispatcher. After a two-second timer it runs the widget
 * operation "UpdateTransferOperation" on a new STA thread. The gif is kept in a field so that
 * Dispose can release it.
 */
using Microsoft.Practices.Composite.Logging;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DA.Modbus;
using ProLink.MessageBox;
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Browse For folder search 
    /// </summary>
    public class BrowseForFolderOperation : OperationBase
    {
        public BrowseForFolderOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Browse for a destination folder
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            bool resultItem;
            // Success depends only on SelectedPath being non-blank; dlgresult is never checked.
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            DialogResult dlgresult = dialog.ShowDialog();

            string selectedPath = dialog.SelectedPath;
            if (!string.IsNullOrWhiteSpace(selectedPath))
            {
                // The path is saved under "SelectFolder" and the status controls are hidden, so a
                // new transfer starts with no leftover progress, speed or error display.
                _DeviceWidget.SetUserValue("SelectFolder", selectedPath); 
                _DeviceWidget.GetControl("UpdateTransfer").Enabled = true;
                _DeviceWidget.GetControl("TargetLengthExceeded").Visible = false;
                _DeviceWidget.GetControl("FileTransferProgressBar").Visible = false;
                _DeviceWidget.GetControl("TrandferringSpeed").Visible = false;
                _DeviceWidget.GetControl("DestinationFolderNotExists").Visible = false;
                resultItem = true;
            }
            else
            {
                // A blank path leaves every widget value and control as it was.
                resultItem = false;
            }
            return resultItem;
        }
    }

    /// <summary>
    /// Shows the loading indicator and starts the update transfer
    /// </summary>
    public class UpdateTransferOperationFor1600E : OperationBase
    {
        /// <summary>
        /// Delays the start of the transfer; it is created anew on each Execute call.
        /// </summary>
        private System.Timers.Timer _Timer;
        /// <summary>
        /// Holds the loading gif so that Dispose can free it.
        /// </summary>
        private System.Drawing.Image image;
        public UpdateTransferOperationFor1600E(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
            _DeviceWidget.SetObject("ShowControl", true);
        }

        /// <summary>
        /// Update transfer for a file type selected
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            _DeviceWidget.SetObject("ShowControl", true);
            IProLinkControl pleasewait = _DeviceWidget.GetControl("PleaseWait");
            IProLinkControl fileviewitems = _DeviceWidget.GetControl("UpdateTransfer");
			IProLinkControl lodingControl = _DeviceWidget.GetControl("LoadingSymbol");
			// The wait text and button show only when both controls exist and have the expected
			// types. The timer below starts either way.
			if (!(pleasewait == null) && !(fileviewitems == null))
            {
                Controls.ProLinkStaticTextBlock plnkpleasewait = pleasewait as Controls.ProLinkStaticTextBlock;
                Controls.ProLinkButton plnkfileviewitems = fileviewitems as Controls.ProLinkButton;

                if ((!(plnkpleasewait == null)) && (!(plnkfileviewitems == null)))
                {
                    plnkpleasewait.Visible = true;
                    plnkfileviewitems.Enabled = false;
					if (lodingControl != null)
					{
                        // BeginInvoke queues the image loading on the WPF UI thread and returns at
                        // once, so image is set some time after Execute returns.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Normal,
                           new Action(() =>
                           {
                               // Loads the gif from a path resolved relative to the application.
                               image = System.Drawing.Image.FromFile(ProLink.Core.Util.ProLinkPath.GetAbsoultePath(@"Images\LoadingAlerts.gif"));
                               if (image!=null)
                               {
                                   Controls.AnimatedImage animatedImage = lodingControl as Controls.AnimatedImage;
                                   if (animatedImage != null)
                                   {
                                       animatedImage.LoadImage((System.Drawing.Bitmap)image);
                                       animatedImage.Visibility = Visibility.Visible;
                                   }
                               }
                           }));                       
					}
				}
            }
            // The transfer begins 2000 ms after Execute returns. Timer_Elapsed stops the timer
            // before doing anything else, so it normally fires once.
            _Timer = new System.Timers.Timer(2000);
            _Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            _Timer.Start();
            return true;
        }

        public void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _Timer.Stop();
            // Timer events arrive on a thread-pool thread, which is MTA. A dedicated thread set to
            // STA gives the named operation a single-threaded apartment instead.
            Thread UpdateTransferOperationthread = new Thread(new ThreadStart(() =>
            {
                _DeviceWidget.ExecuteOperation("UpdateTransferOperation");
            }));
            UpdateTransferOperationthread.SetApartmentState(ApartmentState.STA);
            UpdateTransferOperationthread.Start();
        }

        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Releases the gif loaded on the dispatcher, if it was loaded, before the base
                // cleanup runs.
                if (image!=null)
                {
                    image.Dispose();
                    image = null;
                }
            }
            base.Dispose(isDisposable);
            
        }
    }
  
}
