/*
 * Shows modal message boxes on the application dispatcher so they can be called from any thread,
 * titled with the localized "ProLinkIII" string.
 */
using System.Windows;
using ProLink.MessageBox;
using ProLink.Core;
namespace ProLink.Infrastructure
{
   public static class ProMessageBox
    {
       public static MessageBoxResults ShowMessageBox(string Message)
       {
           MessageBoxResults result= MessageBoxResults.Cancel;
           // Invoke blocks until the lambda has run, so the value returned below is the box's
           // answer; it stays Cancel only if it was never assigned.
           System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                   (System.Action)(() =>
                    {
                        result = ProlinkMessageBox.Show(Message, DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                            MessageBoxImage.Hand);
                    }));

           return result;
       }
       /// <summary>
       /// Message is treated as a lookup key for the localized text. The method returns false for
       /// Cancel or No and true for any other result.
       /// </summary>
       public static bool ShowLocalizedMessageBox(string Message)
       {
           MessageBoxResults result = MessageBoxResults.Cancel;
           System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                   (System.Action)(() =>
                   {
                       result = ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString(Message), DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                           MessageBoxImage.Hand);
                   }));
           if(result==MessageBoxResults.Cancel||result==MessageBoxResults.No)
           {
               return false;
           }
           return true;
       }

    }
}
