/*
 * Shows error message boxes from any thread by running them on the WPF application's dispatcher.
 * Dispatcher.Invoke blocks until the box closes, so the result set inside the lambda can be read
 * afterwards. The window title is looked up by key in the string provider.
 */
using System;
using System.Text;
using System.Windows;
using ProLink.MessageBox;
using ProLink.Core;

namespace ProLink.Infrastructure
{
    public static class ProMessageBox
    {
        public static MessageBoxResults ShowMessageBox(string Message)
        {
            MessageBoxResults retVal = MessageBoxResults.NoButtonPressed;
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                retVal = ProLink.MessageBox.ProlinkMessageBox.Show(Message, DeviceIdentity.stringProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
            }));
            return retVal;
        }

        /// <summary>
        /// Message is treated as a key for the string provider, not as display text. The method
        /// returns false only when the result is NoButtonPressed.
        /// </summary>
        public static bool ShowLocalizedMessageBox(string Message)
        {

            MessageBoxResults retVal = MessageBoxResults.NoButtonPressed;
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {

                retVal = ProLink.MessageBox.ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString(Message), DeviceIdentity.stringProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);

            }));
            if (retVal == MessageBoxResults.NoButtonPressed)
                return false;

            return true;
        }
    }
}
