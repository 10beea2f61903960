/*
 * Shows a Material snackbar, with an optional action, over the content view of
 * MainActivity.Context.
 */
using Android.Graphics;
using Android.Views;
using Google.Android.Material.Snackbar;
using ProLink.Controls;
using ProLink.Controls.Enum;
using System;

namespace Prolink.Shell.Droid
{
    public class SnackBarAndroid : ISnackBar
    {
        public SnackBarAndroid()
        {
        }

        public void ShowMessage(string message, SnackbarDuration duration, string actionText = null, Action action = null, string secondActionText = null, Action secondAction = null)
        {
            // A blank message, or a context that is not an Activity, shows nothing.
            if (string.IsNullOrWhiteSpace(message)) return;

            if (MainActivity.Context is Android.App.Activity activity)
            {
                int displayDuration = 0;

                // Any duration not listed leaves displayDuration at 0.
                switch (duration)
                {
                    case ProLink.Controls.Enum.SnackbarDuration.Short:
                        displayDuration = Snackbar.LengthLong;
                        break;
                    case ProLink.Controls.Enum.SnackbarDuration.Indefinite:
                        displayDuration = Snackbar.LengthIndefinite;
                        break;
                    case ProLink.Controls.Enum.SnackbarDuration.Long:
                        displayDuration = Snackbar.LengthLong;
                        break;
                }
                var snackbar = Snackbar.Make(activity.FindViewById(Android.Resource.Id.Content), message, displayDuration);
                // The click handler invokes action only when one was supplied; actionText is
                // passed through as given.
                snackbar.SetAction(actionText, (obj) =>
                {
                    action?.Invoke();
                });
                snackbar.Show();

                // The orange action text colour is set after Show is called.
                snackbar.SetActionTextColor(Color.Orange);

            }
        }
    }
}
