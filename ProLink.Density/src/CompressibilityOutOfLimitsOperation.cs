/*
 * Opens a modal alert dialog for the control that matches this operation's definition name. The
 * dialog is placed at the mouse cursor. Its width, position and icon are set on a best-effort
 * basis: if any of that setup fails, the error is logged and the dialog still opens.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.DeviceUI;
using NLog;
using ProLink.Core.UI;
using System.Windows;
using System.Windows.Media;

namespace ProLink.Density
{
    public class CompressibilityOutOfLimitsOperation : OperationBase
    {
        #region Class Logger

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        public CompressibilityOutOfLimitsOperation(ProLink.Core.Client.IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            //Get the control.
            IProLinkControl proLinkControl = _DeviceWidget.GetControl(OperationDefinition.Name);
            //Create the AlertDetailedView
            AlertDetailedView alertDetailedView = new AlertDetailedView(_DeviceWidget.Context, proLinkControl.Definition);
            // The title is the localized string for the control definition's label. It is set
            // before the guarded block, so it applies even if the later setup throws.
            alertDetailedView.Title = ResourceProvider.GetString(proLinkControl.Definition.Label);
            // A failure in any step below skips the remaining steps but does not stop ShowDialog.
            try
            {
                alertDetailedView.SetAlertDescriptionWidth(560);
                alertDetailedView.WindowStartupLocation = WindowStartupLocation.Manual;
                // Screen coordinates of the cursor at the moment Execute runs become the dialog's
                // top-left corner.
                System.Drawing.Point p = System.Windows.Forms.Control.MousePosition;
                alertDetailedView.Left = p.X;
                alertDetailedView.Top = p.Y;
                alertDetailedView.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured in setting icon CompressibilityOutOfLimitsOperation ", ex);
            }
            // This call blocks until the dialog closes. Execute returns true whether or not the
            // setup above succeeded.
            alertDetailedView.ShowDialog();
            return true;
        }
    }
}
