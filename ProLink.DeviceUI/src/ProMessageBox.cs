/*
 * Shows the application's message box on the WPF UI thread through Dispatcher.Invoke, which waits
 * until the box closes, so these can be called from worker threads; the title is the localized
 * ProLinkIII string.
 */
using ProLink.Core;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public static class ProMessageBox
    {
        public static MessageBoxResults ShowMessageBox(string Message)
        {
            MessageBoxResults mbResults = MessageBoxResults.Retry;

            // Invoke runs the delegate synchronously, so mbResults already holds the user's choice
            // when the call returns.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(delegate
            {
                mbResults = ProlinkMessageBox.Show(Message, DeviceIdentity.stringProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.btnOKNo, MessageBoxImage.Hand);
            }));

            return mbResults;
        }

        public static bool ShowErrorMessageBox(string Message)
        {
            MessageBoxResults mbResults = MessageBoxResults.Cancel;

            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(delegate
            {
                mbResults = ProlinkMessageBox.Show(Message, DeviceIdentity.stringProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.btnOK, MessageBoxImage.Hand);
            }));

            return true;
        }
    }
}
