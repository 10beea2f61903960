/*
 * Shows a short or long Android toast near the bottom centre of the screen.
 */
using Android.Widget;
using ProLink.Controls;
using ProLink.Controls.Enum;

namespace Prolink.Shell.Droid
{
    public class ToastAndroid : IToast
    {

        public ToastAndroid()
        {
        }
        public void ShowMessage(string Message, ProLink.Controls.Enum.ToastLength length)
        {
            // Blank messages are ignored. Any length other than Short maps to Android's Long, and
            // the toast sits 100 pixels above the bottom edge.
            if (string.IsNullOrWhiteSpace(Message)) return;
            var toast = Toast.MakeText(Android.App.Application.Context, Message, length == ProLink.Controls.Enum.ToastLength.Short ? Android.Widget.ToastLength.Short : Android.Widget.ToastLength.Long);
            toast.SetGravity(Android.Views.GravityFlags.Bottom | Android.Views.GravityFlags.CenterHorizontal, 0, 100);
            toast.Show();
        }
    }
}
