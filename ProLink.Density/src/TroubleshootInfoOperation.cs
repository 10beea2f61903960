/*
 * Shows a troubleshooting dialog built from the definition of the TroubleshootInfoGas3 control. It
 * sets a fixed description width, a localized title and, when it can be found, the application
 * icon.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;

using ProLink.DeviceUI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Density
{
    internal class TroubleshootInfoOperation : OperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public TroubleshootInfoOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public Unity.IUnityContainer Container
        { get;
            set; }

        public override bool Execute()
        {
            var _control = _DeviceWidget.GetControl(@"TroubleshootInfoGas3");
            // The dialog takes its content from the control's Definition, so TroubleshootInfoGas3
            // must exist on the widget.
            var AlertDetailedView = new ProLink.Controls.AlertDetailedView(_DeviceWidget.Context,_control.Definition);
            AlertDetailedView.SetAlertDescriptionWidth(550);
            AlertDetailedView.Title = base.ResourceProvider.GetString("Troubleshoot");
            // FindResource throws when the key is missing, so a missing icon is only logged and
            // the dialog still opens without it.
            try
            {
                AlertDetailedView.Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured in setting icon DriveGainStabilityAverageOutofRangeOperation ", ex);
            }
            // Execute returns true after the ShowDialog call, whatever happens in the dialog.
            AlertDetailedView.ShowDialog();

            return true;
        }
    }
}
