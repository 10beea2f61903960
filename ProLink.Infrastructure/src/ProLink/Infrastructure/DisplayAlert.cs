/*
 * Shows Android alert dialogs and a loading spinner on the shared Android context, and returns
 * each alert's button choice as a Task<string>. Every public Show overload routes into ShowDialog.
 * ShowDialog inflates lay_alert_view, styles it from GetDrawable and wires one click handler for
 * each button title that is not empty. Every shown dialog goes into _DialogsList, and every
 * unanswered alert's completion source goes into _PendingSources; button clicks and HideLoading
 * remove entries from both. HideLoading(true) is the one path that closes everything and completes
 * all pending alert tasks with null. InitializeInfrastructure.Init must have set AndroidContext
 * before any of this runs.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using PLog;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ProLink.Infrastructure
{
    public class DisplayAlert : IDisplyAlert
    {
        /// <summary>
        /// Text that is logged, not thrown, when ShowDialog starts while an earlier alert's task is
        /// still pending.
        /// </summary>
        private string _InValidOperationException = "Only one operation can be active at a time";
        /// <summary>
        /// Every shown dialog, loading or alert, in the order it was shown; the dismissal paths
        /// that use LastOrDefault close the one added most recently.
        /// </summary>
        private List<AlertDialog> _DialogsList = new List<AlertDialog>();
        readonly ILog _Log = LogManager.GetLogger(typeof(DisplayAlert));
        /// <summary>
        /// Counter that GetRequestId reads to give each completion source its AsyncState.
        /// </summary>
        private int _RequestId;
        /// <summary>
        /// Completion source of the most recent alert, or null when none is outstanding; ShowDialog
        /// and the click handlers swap it with Interlocked.
        /// </summary>
        TaskCompletionSource<string> _CompletionSource;
        /// <summary>
        /// Every alert source not yet answered, so HideLoading(true) can complete each of them and
        /// not only the latest.
        /// </summary>
        private readonly List<TaskCompletionSource<string>> _PendingSources = new List<TaskCompletionSource<string>>();

        /// <summary>
        /// Every overload shows a dialog that cannot be cancelled. This one and the next use
        /// ProLinkMessageBoxButtonTitle.OK as the single button, so no button appears while that
        /// property is null.
        /// </summary>
        public Task<string> Show(string message, MessageBoxImage imageType, bool isHtmlString = false) => ShowDialog(message, null, false, ProLinkMessageBoxButtonTitle.OK, null, null, imageType, isHtmlString);
        public Task<string> Show(string message, string title, MessageBoxImage imageType, bool isHtmlString = false) => ShowDialog(message, title, false, ProLinkMessageBoxButtonTitle.OK, null, null, imageType, isHtmlString);
        /// <summary>
        /// Button titles fill the positive, negative and neutral slots in that order; a null or
        /// empty title leaves that slot hidden.
        /// </summary>
        public Task<string> Show(string message, string title, string button, MessageBoxImage imageType, bool isHtmlString = false) => ShowDialog(message, title, false, button, null, null, imageType, isHtmlString);
        public Task<string> Show(string message, string title, string button, string button2, MessageBoxImage imageType, bool isHtmlString = false) => ShowDialog(message, title, false, button, button2, null, imageType, isHtmlString);
        public Task<string> Show(string message, string title, string button, string button2, string button3, MessageBoxImage imageType, bool isHtmlString = false) => ShowDialog(message, title, false, button, button2, button3, imageType, isHtmlString);
        /// <summary>
        /// Builds a horizontal row holding an indeterminate spinner and the message text, and shows
        /// it as a dialog that cannot be cancelled.
        /// </summary>
        public void ShowLoading(string msg)
        {
            var padding = 30;
            var layout = new LinearLayout(InitializeInfrastructure.AndroidContext);
            layout.Orientation = Android.Widget.Orientation.Horizontal;
            layout.SetPadding(padding, padding, padding, padding);
            layout.SetGravity(Android.Views.GravityFlags.Start);
            LinearLayout.LayoutParams linearLayoutParams = new
            LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            linearLayoutParams.Gravity = GravityFlags.Start;
            layout.LayoutParameters = linearLayoutParams;
            var progressBar = new Android.Widget.ProgressBar(InitializeInfrastructure.AndroidContext);
            progressBar.Indeterminate = true;
            progressBar.SetPadding(0, 0, padding, 0);
            progressBar.LayoutParameters = linearLayoutParams;
            // Message width is 250 density-independent pixels converted to pixels; at density 2.0
            // that is 500 px.
            linearLayoutParams = new LinearLayout.LayoutParams((int)(250 * Android.Content.Res.Resources.System.DisplayMetrics.Density), LinearLayout.LayoutParams.WrapContent);
            linearLayoutParams.Gravity = GravityFlags.Center;
            var message = new TextView(InitializeInfrastructure.AndroidContext)
            {
                Text = msg,
                TextSize = 20,

            };
            message.LayoutParameters = linearLayoutParams;
            message.SetTextColor(Android.Graphics.Color.Black);
            layout.AddView(progressBar);
            layout.AddView(message);
            Android.App.AlertDialog.Builder alert = new AlertDialog.Builder(InitializeInfrastructure.AndroidContext);
            alert.SetCancelable(false);
            alert.SetView(layout);

            // The dialog is shown on the UI thread and enters _DialogsList only when this queued
            // action runs, so HideLoading must run after that to find it.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
             {
                 var dialog = alert.Show();
                 // Window width is set after Show; at density 2.0 it comes to 800 px, and the
                 // height wraps the content.
                 dialog.Window.SetLayout((int)(400 * Android.Content.Res.Resources.System.DisplayMetrics.Density), LinearLayout.LayoutParams.WrapContent);
                 _DialogsList.Add(dialog);
             });
        }

        /// <summary>
        /// Without closeAllAlerts it dismisses only the dialog added last, which may be an alert
        /// rather than the spinner; that alert's task then stays pending in _PendingSources.
        /// </summary>
        public void HideLoading(bool closeAllAlerts = false)
        {
            try
            {
                if (closeAllAlerts)
                {
                    foreach (var dialog in _DialogsList)
                    {
                        dialog?.Dismiss();
                    }
                    _DialogsList.Clear();
                    // The sources are copied and the list is cleared before any is completed, so a
                    // continuation that opens a new alert during TrySetResult keeps its new source
                    // in the list.
                    var pending = _PendingSources.ToList();
                    _PendingSources.Clear();
                    // Cleared before completion, so a ShowDialog started from a continuation does
                    // not log the one-at-a-time message.
                    Interlocked.Exchange(ref _CompletionSource, null);
                    foreach (var source in pending)
                    {
                        // Each alert task cut off here resolves to null, which ProlinkMessageBox
                        // maps to None or to the cancel-like result.
                        source.TrySetResult(null);
                    }
                }
                else
                {
                    var dialog = _DialogsList.LastOrDefault();
                    if (dialog != null)
                    {
                        dialog?.Dismiss();
                        _DialogsList.Remove(dialog);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and then rethrown to the caller.
                _Log.Error("Exception Occured", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the current counter value and then increments it, so the first call returns 0
        /// and the second returns 1.
        /// </summary>
        int GetRequestId()
        {
            if (_RequestId > int.MaxValue)
            {
                _RequestId = 0;
                return _RequestId;
            }
            return _RequestId++;
        }

        /// <summary>
        /// Maps the image type to an icon, a header color and a default title that replaces a null
        /// or whitespace title. Hand, Error, Stop and Asterisk all get the error icon in red; Stop
        /// with a blank title, for example, yields the title "Stop". Values without a case, None
        /// included, fall back to the information style.
        /// </summary>
        private (int drawable, string title, Android.Graphics.Color titleColor) GetDrawable(MessageBoxImage boxImage, string title)
        {
            switch (boxImage)
            {
                case MessageBoxImage.Warning:
                    return (Resource.Drawable.ic_waening_fill, string.IsNullOrWhiteSpace(title) ? "Warning" : title, Xamarin.Forms.Color.FromHex("#FDD835").ToAndroid());
                case MessageBoxImage.Hand:
                    return (Resource.Drawable.ic_error_fill, string.IsNullOrWhiteSpace(title) ? "Error" : title, Android.Graphics.Color.Red);
                case MessageBoxImage.Error:
                    return (Resource.Drawable.ic_error_fill, string.IsNullOrWhiteSpace(title) ? "Error" : title, Android.Graphics.Color.Red);
                case MessageBoxImage.Stop:
                    return (Resource.Drawable.ic_error_fill, string.IsNullOrWhiteSpace(title) ? "Stop" : title, Android.Graphics.Color.Red);
                case MessageBoxImage.Question:
                    return (Resource.Drawable.ic_question_fill, string.IsNullOrWhiteSpace(title) ? "Question" : title, Xamarin.Forms.Color.FromHex("#FDD835").ToAndroid());
                case MessageBoxImage.Exclamation:
                    return (Resource.Drawable.ic_waening_fill, string.IsNullOrWhiteSpace(title) ? "Warning" : title, Xamarin.Forms.Color.FromHex("#FDD835").ToAndroid());
                case MessageBoxImage.Asterisk:
                    return (Resource.Drawable.ic_error_fill, string.IsNullOrWhiteSpace(title) ? "Error" : title, Android.Graphics.Color.Red);
                case MessageBoxImage.Information:
                    return (Resource.Drawable.ic_info_fill, string.IsNullOrWhiteSpace(title) ? "Information" : title, Xamarin.Forms.Color.FromHex("#004B8D").ToAndroid());
                default:
                    return (Resource.Drawable.ic_info_fill, string.IsNullOrWhiteSpace(title) ? "Information" : title, Xamarin.Forms.Color.FromHex("#004B8D").ToAndroid());
            }
        }

        /// <summary>
        /// Builds and shows one alert and returns a task that completes with the title of the
        /// button tapped.
        /// </summary>
        private Task<string> ShowDialog(
             string Message,
             string title = null,
             bool SetCancelable = false,
             string PositiveButton = null, string NegativeButton = null, string NeutralButton = null,
             MessageBoxImage MessageImage = MessageBoxImage.None, bool isHtmlString = false)
        {
            // Each dialog gets its own completion source; if another is still pending, the call
            // is logged.
            var completionSource = new TaskCompletionSource<string>(this.GetRequestId());
            // Exchange installs the new source and returns the previous one. A previous source
            // that is not null means an earlier alert is unanswered; this is only logged, and that
            // earlier task stays pending in _PendingSources.
            if (Interlocked.Exchange(ref _CompletionSource, completionSource) != null)
            {
                PLog.LogManager.GetLogger("DisplyAlert").Info(_InValidOperationException);
            }
            _PendingSources.Add(completionSource);

            AlertDialog.Builder alert = new AlertDialog.Builder(InitializeInfrastructure.AndroidContext);

            var inflater = Android.Views.LayoutInflater.From(InitializeInfrastructure.AndroidContext);
            var dialogView = inflater.Inflate(Resource.Layout.lay_alert_view, null, false);
            var md = GetDrawable(MessageImage, title);
            dialogView.FindViewById<ImageView>(Resource.Id.AlertImage).SetImageDrawable(InitializeInfrastructure.AndroidContext.Resources.GetDrawable(md.drawable, InitializeInfrastructure.AndroidContext.Theme));
            dialogView.FindViewById<TextView>(Resource.Id.title).Text = string.IsNullOrEmpty(md.title) ? "Prolink III" : md.title;
            dialogView.FindViewById<LinearLayout>(Resource.Id.statusAlert).SetBackgroundColor(md.titleColor);
            var msgView = dialogView.FindViewById<TextView>(Resource.Id.message);
            // HTML messages are parsed into styled spannable text; plain messages are set as raw
            // text.
            if (isHtmlString)
                msgView.SetText(Android.Text.Html.FromHtml(Message), TextView.BufferType.Spannable);
            else
                msgView.Text = Message;
            // The Show overloads always pass false here, so neither the back button nor a tap
            // outside closes the dialog.
            alert.SetCancelable(SetCancelable);
            if (!string.IsNullOrEmpty(PositiveButton))
            {
                Android.Widget.Button button = dialogView.FindViewById<Android.Widget.Button>(Resource.Id.button1);
                button.Visibility = ViewStates.Visible;
                button.Text = PositiveButton;
                button.Click += delegate (object senderAlert, EventArgs args)
                {
                    // Each dialog completes only its own task; the first tap sets the result and
                    // later taps do nothing.
                    var tcs = completionSource;
                    // CompareExchange clears _CompletionSource only if it still holds this
                    // dialog's source, so the source of a newer alert is not dropped.
                    Interlocked.CompareExchange(ref _CompletionSource, null, tcs);
                    _PendingSources.Remove(tcs);
                    tcs.TrySetResult(PositiveButton);
                    // Dismisses whichever dialog was added last to _DialogsList and then removes
                    // it from the list.
                    var dialog = _DialogsList.LastOrDefault();
                    if (dialog != null)
                    {
                        dialog?.Dismiss();
                        _DialogsList.Remove(dialog);
                    }
                };
            }
            // Handled the same way as the positive button, but answers with the negative title.
            if (!string.IsNullOrEmpty(NegativeButton))
            {
                Android.Widget.Button button = dialogView.FindViewById<Android.Widget.Button>(Resource.Id.button2);
                button.Visibility = ViewStates.Visible;
                button.Text = NegativeButton;
                button.Click += delegate (object senderAlert, EventArgs args)
                {
                    var tcs = completionSource;
                    Interlocked.CompareExchange(ref _CompletionSource, null, tcs);
                    _PendingSources.Remove(tcs);
                    tcs.TrySetResult(NegativeButton);
                    var dialog = _DialogsList.LastOrDefault();
                    if (dialog != null)
                    {
                        dialog?.Dismiss();
                        _DialogsList.Remove(dialog);
                    }
                };
            }

            // Handled the same way as the positive button, but answers with the neutral title.
            if (!string.IsNullOrEmpty(NeutralButton))
            {
                Android.Widget.Button button = dialogView.FindViewById<Android.Widget.Button>(Resource.Id.button3);
                button.Visibility = ViewStates.Visible;
                button.Text = NeutralButton;
                button.Click += delegate (object senderAlert, EventArgs args)
                {
                    var tcs = completionSource;
                    Interlocked.CompareExchange(ref _CompletionSource, null, tcs);
                    _PendingSources.Remove(tcs);
                    tcs.TrySetResult(NeutralButton);
                    var dialog = _DialogsList.LastOrDefault();
                    if (dialog != null)
                    {
                        dialog?.Dismiss();
                        _DialogsList.Remove(dialog);
                    }
                };
            }
            alert.SetView(dialogView);

            // The dialog joins _DialogsList only after Show returns; the button handlers reach it
            // through LastOrDefault.
            var okDialog = alert.Show();
            _DialogsList.Add(okDialog);
            // With no buttons, only HideLoading(true) completes this task.
            return completionSource.Task;
        }
    }
}
