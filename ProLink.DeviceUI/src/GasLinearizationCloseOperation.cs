/*
 * Handles closing of the linearization widget when there are unsaved edits. It asks the user
 * Yes/No/Cancel and records the outcome in Device.PWLWidgetClose.ISSuccessfull. A true return lets
 * the close go ahead and a false return stops it. With no pending edits it returns true and leaves
 * the flag alone.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Windows.Controls;
using System.Timers;
using System.Text;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class GasLinearizationCloseOperation : GasLinearizationCloseWriteOperation
    {

        public GasLinearizationCloseOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        /* Added Proper handling to cancel button */
        public override bool Execute()
        {
            if (_DeviceWidget.IsDirty)
            {
                MessageBoxResults result = ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("SaveChangesWarning"),
                Device.Context.ResourceProvider.GetString("ProLinkIII"),
               MessageBoxButtons.YesNoCancel,
               MessageBoxImage.Warning);
                // Yes runs the inherited write. Its result is not checked, the flag is not set
                // here, and the method still returns true.
                if (result == MessageBoxResults.Yes)
                    base.Execute();
                if (result == MessageBoxResults.Cancel)
                {
                    Device.PWLWidgetClose.ISSuccessfull = false;  //Validation failed so variable set to its initial state
                    return false;
                }
                if (result == MessageBoxResults.No)
                {
                    _DeviceWidget.CancelChanges();
                    Device.PWLWidgetClose.ISSuccessfull = true;    //Successfully returned to initial state after cancel so variable set to true
                }
            }

            return true;
        }
    }

}
