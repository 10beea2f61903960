/*
 * Offers a static message box that turns a MessageBoxButtons choice into button captions for the
 * IDisplyAlert service, waits for the tapped caption and maps it back to a MessageBoxResults
 * value. Show resolves the service, queues the dialog on the UI thread and awaits a
 * TaskCompletionSource, which the queued code completes once the alert answers. The captions come
 * from ProLinkMessageBoxButtonTitle, so the mapping depends on those captions being set and
 * different from one another. ProlinkMessageBoxModel is a plain holder for the same message
 * settings, built through chained constructors.
 */
using System;
using System.Threading.Tasks;
using ProLink.Infrastructure;
using Xamarin.Forms;

namespace ProLink.MessageBox
{
    public sealed class ProlinkMessageBox
    {
        /// <summary>
        /// Shared by every call: holds the result of whichever message box answered last, and each
        /// answer overwrites it.
        /// </summary>
        public static MessageBoxResults MessageBoxResults;
        /// <summary>
        /// The returned task completes only after the dialog is answered, or at once with None if
        /// setting up the dialog throws.
        /// </summary>
        public static async Task<MessageBoxResults> Show(string message, string title, MessageBoxButtons buttons, MessageBoxImage imageType = MessageBoxImage.None, bool isHtmlString = false)
        {
            // Carries the result from the UI-thread callback back to this awaiting caller.
            var taskCompletionSource = new TaskCompletionSource<MessageBoxResults>();
            try
            {
                var page = Application.Current.MainPage;
                var DisplayAlert = DependencyService.Get<IDisplyAlert>();

                // Each case queues work on the UI thread and breaks at once; the waiting happens
                // at the end of the method, not here.
                switch (buttons)
                {
                    case MessageBoxButtons.OK:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            string result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.OK, imageType, isHtmlString);
                            // A null result comes from HideLoading(true) closing the alert, so it
                            // maps to None; any tapped caption maps to OK.
                            MessageBoxResults = string.IsNullOrEmpty(result) ? MessageBoxResults.None : MessageBoxResults.OK;
                            taskCompletionSource.SetResult(MessageBoxResults);

                        });
                        break;
                    case MessageBoxButtons.OKCancel:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            var result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.OK, ProLinkMessageBoxButtonTitle.Cancel, imageType, isHtmlString);
                            // Anything other than the OK caption counts as Cancel, including null
                            // from an alert that was closed out.
                            MessageBoxResults = result == ProLinkMessageBoxButtonTitle.OK ? MessageBoxResults.OK : MessageBoxResults.Cancel;
                            taskCompletionSource.SetResult(MessageBoxResults);
                        });
                        break;
                    case MessageBoxButtons.YesNo:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            var result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.Yes, ProLinkMessageBoxButtonTitle.No, imageType, isHtmlString);
                            // Anything other than the Yes caption, null included, counts as No.
                            MessageBoxResults = result == ProLinkMessageBoxButtonTitle.Yes ? MessageBoxResults.Yes : MessageBoxResults.No;
                            taskCompletionSource.SetResult(MessageBoxResults);
                        });
                        break;

                    case MessageBoxButtons.YesNoCancel:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Cancel is passed first and so fills the positive slot, with Yes and
                            // No in the negative and neutral slots. The result is matched by
                            // caption, so the slot order does not change the mapping.
                            var result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.Cancel, ProLinkMessageBoxButtonTitle.Yes, ProLinkMessageBoxButtonTitle.No, imageType, isHtmlString);
                            if (result == ProLinkMessageBoxButtonTitle.Yes)
                            {
                                MessageBoxResults = MessageBoxResults.Yes;
                            }
                            else if (result == ProLinkMessageBoxButtonTitle.No)
                            {
                                MessageBoxResults = MessageBoxResults.No;
                            }
                            else
                            {
                                // Covers the Cancel caption and a null result.
                                MessageBoxResults = MessageBoxResults.Cancel;
                            }

                            taskCompletionSource.SetResult(MessageBoxResults);
                        });
                        break;
                    case MessageBoxButtons.ApplyDiscard:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            var result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.Apply, ProLinkMessageBoxButtonTitle.Discard, imageType, isHtmlString);
                            // Anything other than the Apply caption, null included, counts as
                            // Discard.
                            MessageBoxResults = result == ProLinkMessageBoxButtonTitle.Apply ? MessageBoxResults.Apply : MessageBoxResults.Discard;
                            taskCompletionSource.SetResult(MessageBoxResults);
                        });
                        break;

                    case MessageBoxButtons.ApplyDiscardCancel:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            var result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.Apply, ProLinkMessageBoxButtonTitle.Discard, ProLinkMessageBoxButtonTitle.Cancel, imageType, isHtmlString);
                            if (result == ProLinkMessageBoxButtonTitle.Apply)
                            {
                                MessageBoxResults = MessageBoxResults.Apply;
                            }
                            else if (result == ProLinkMessageBoxButtonTitle.Discard)
                            {
                                MessageBoxResults = MessageBoxResults.Discard;
                            }
                            else
                            {
                                // Covers the Cancel caption and a null result.
                                MessageBoxResults = MessageBoxResults.Cancel;
                            }

                            taskCompletionSource.SetResult(MessageBoxResults);
                        });
                        break;

                    case MessageBoxButtons.AbortContinue:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Continue fills the positive slot and Abort the negative one;
                            // anything other than Continue counts as Abort.
                            var result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.Continue, ProLinkMessageBoxButtonTitle.Abort, imageType, isHtmlString);
                            MessageBoxResults = result == ProLinkMessageBoxButtonTitle.Continue ? MessageBoxResults.Continue : MessageBoxResults.Abort;
                            taskCompletionSource.SetResult(MessageBoxResults);
                        });
                        break;

                    case MessageBoxButtons.DefaultViewerProLinkViewerClose:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            // The ProLinkFileViewer caption maps to ProLinkViewer; anything that
                            // matches neither viewer caption, null included, maps to Close.
                            var result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.DefaultViewer, ProLinkMessageBoxButtonTitle.ProLinkFileViewer, ProLinkMessageBoxButtonTitle.Close, imageType, isHtmlString);
                            if (result == ProLinkMessageBoxButtonTitle.DefaultViewer)
                            {
                                MessageBoxResults = MessageBoxResults.DefaultViewer;
                            }
                            else if (result == ProLinkMessageBoxButtonTitle.ProLinkFileViewer)
                            {
                                MessageBoxResults = MessageBoxResults.ProLinkViewer;
                            }
                            else
                            {
                                MessageBoxResults = MessageBoxResults.Close;
                            }
                            taskCompletionSource.SetResult(MessageBoxResults);
                        });
                        break;

                    case MessageBoxButtons.Continue:
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            // This case always renders the message as HTML, whatever isHtmlString
                            // was passed.
                            var result = await DisplayAlert.Show(message, title, ProLinkMessageBoxButtonTitle.Continue, imageType, true);
                            // As in the OK case, null maps to None and a tapped caption maps to
                            // Continue.
                            MessageBoxResults = string.IsNullOrEmpty(result) ? MessageBoxResults.None : MessageBoxResults.Continue;
                            taskCompletionSource.SetResult(MessageBoxResults);
                        });
                        break;
                }
            }
            catch (Exception e)
            {
                // Catches failures raised while resolving the page and service or queuing the
                // dialog; the caller then gets None.
                var plog = PLog.LogManager.GetLogger("Message Box");
                plog.Info(e.Message);
                taskCompletionSource.SetResult(MessageBoxResults.None);
            }
            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Shows an OK message with no icon and discards the result; the empty title makes
        /// GetDrawable substitute "Information" as the heading.
        /// </summary>
        public static async Task Show(string message) => await Show(message, string.Empty, MessageBoxButtons.OK, MessageBoxImage.None, false);

        /// <summary>
        /// Same as the overload above but with the given title; a blank title still becomes
        /// "Information".
        /// </summary>
        public static async Task Show(string message, string title) => await Show(message, title, MessageBoxButtons.OK, MessageBoxImage.None, false);
    }

    /// <summary>
    /// Plain holder of message box settings. Icon keeps the MessageBoxImage as its integer value,
    /// and any property a constructor does not take keeps its default.
    /// </summary>
    public class ProlinkMessageBoxModel
    {
        /// <summary>
        /// A model built from the message alone gets an OK button and the Information icon, while
        /// the two- and three-argument forms below end with the None icon.
        /// </summary>
        public ProlinkMessageBoxModel(string message) : this(message, string.Empty, MessageBoxButtons.OK, MessageBoxImage.Information)
        {
        }

        public ProlinkMessageBoxModel(string message, string caption) : this(message, caption, MessageBoxButtons.OK)
        {
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button) : this(message, caption, button, MessageBoxImage.None)
        {
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon)
        {
            Message = message;
            Caption = caption;
            Button = button;
            Icon = (int)icon;
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result)
        {
            Message = message;
            Caption = caption;
            Button = button;
            Icon = (int)icon;
            Result = result;
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxOptions option, MessageBoxResults result)
        {
            Message = message;
            Caption = caption;
            Button = button;
            Icon = (int)icon;
            Option = option;
            Result = result;
        }

        /// <summary>
        /// The only constructor that sets owner.
        /// </summary>
        public ProlinkMessageBoxModel(Page owner, string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result)
        {
            this.owner = owner;
            Message = message;
            Caption = caption;
            Button = button;
            Icon = (int)icon;
            Result = result;
        }
        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxDefaultButton defaultButton)
        {
            Message = message;
            Caption = caption;
            Button = button;
            Icon = (int)icon;
            DefaultButton = defaultButton;
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxOptions option, MessageBoxDefaultButton defaultButton)
        {
            Message = message;
            Caption = caption;
            Button = button;
            Icon = (int)icon;
            Option = option;
            DefaultButton = defaultButton;
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result, MessageBoxOptions option, MessageBoxDefaultButton defaultButton)
        {
            Message = message;
            Caption = caption;
            Button = button;
            Icon = (int)icon;
            Result = result;
            Option = option;
            DefaultButton = defaultButton;
        }

        /// <summary>
        /// The page the box belongs to; it is null unless set through the Page constructor or this
        /// setter.
        /// </summary>
        public Page owner { get; set; }

        public string Message { get; set; }

        public string Caption { get; set; }

        public MessageBoxButtons Button { get; set; }

        public int Icon { get; set; }

        public MessageBoxOptions Option { get; set; }

        public MessageBoxResults Result { get; set; }

        public MessageBoxDefaultButton DefaultButton { get; set; }
    }
}
