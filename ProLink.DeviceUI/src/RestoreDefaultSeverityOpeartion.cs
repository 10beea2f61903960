/*
 * On user confirmation, asks the device to restore its default alert severities and reports the
 * outcome. A Yes/No warning box asks first. On Yes, a HART-enabled device gets the request as a
 * read of "RestoreDefaultAlertSeverity", with the read value thrown away. Any other device gets a
 * write of 1 to that same item. The returned status then picks a success or failure message.
 */
using System.Text;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.Core;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class RestoreDefaultSeverityOpeartion : OperationBase
    {
        public RestoreDefaultSeverityOpeartion(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }

        public override bool Execute()
        {
            MessageBoxResults actionResult = ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("RestoreAlertSeverity"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning);
            if (actionResult == MessageBoxResults.Yes)
            {
                // Starts as Bad, but both branches below assign it before it is checked.
                StatusCode status = StatusCode.Bad;

                if (Device.IsFeatureEnabled("IsHart"))
                {
                    object dummy;
                    status = Device.Read("RestoreDefaultAlertSeverity", out dummy);
                }
                else
                {
                    status = Device.Write("RestoreDefaultAlertSeverity", 1);
                }

                if (StatusCode.IsGood(status))
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ResetAlertSeveritySuccessfull"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                else
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ResetAlertSeverityFailure"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);

                // True is returned whether the device call succeeded, failed, or the user chose
                // No; failure shows up only as the warning message.
                return true;
            }
            else
            {
                return true;
            }
        }
    }
}
