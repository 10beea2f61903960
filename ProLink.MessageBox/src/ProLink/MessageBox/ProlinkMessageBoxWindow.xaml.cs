/*
 * Runs the modal box that ProlinkMessageBox.Show opens. When a ProlinkMessageBoxModel becomes its
 * DataContext, the window labels its three buttons (positive, negative and cancel) from
 * ProLinkMessageBoxButton, hides those a set does not use and picks the default one. Each button
 * click then stores a MessageBoxReturnValue in ProDialogResult and closes the window, and the
 * caller reads that field after ShowDialog returns. Escape and the close button count as Cancel.
 * The optional hyperlink either closes the box with the HyperLink code or opens a mail link.
 */
using ProLink.MessageBox.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NLog;
using System.Diagnostics;

namespace ProLink.MessageBox
{
    public partial class ProlinkMessageBoxWindow : ProlinkMessageWindow
    {
        /// <summary>
        /// Starts as Cancel, so closing the window by any route other than the three buttons or the
        /// hyperlink reports Cancel.
        /// </summary>
        public MessageBoxReturnValue ProDialogResult = MessageBoxReturnValue.Cancel;
        public readonly Logger log = LogManager.GetCurrentClassLogger();
        public ProlinkMessageBoxWindow()
        {
            InitializeComponent();
            this.DataContextChanged += ProlinkMessageBoxWindow_DataContextChanged;
            this.KeyDown += ProlinkMessageBoxWindow_KeyDown;
            try
            {
                // FindResource throws when the application has no resource with this key. The
                // window then keeps its default icon, and the error is only logged.
                Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            try
            {
                // The owner is set through the Win32 handle of the process main window, so the box
                // is owned by that window even when no WPF owner is passed. If this fails, the
                // failure is logged and the box shows without an owner.
                IntPtr intPtr = Process.GetCurrentProcess().MainWindowHandle;

                System.Windows.Interop.WindowInteropHelper interopHelper =
                    new System.Windows.Interop.WindowInteropHelper(this);

                interopHelper.Owner = intPtr;
            }
            catch (Exception msg_Ex)
            {
                log.Error(string.Format("Invalid Handle {0}", msg_Ex.Message));
            }
        }

        /// <summary>
        /// Escape is routed down the same path as the Cancel button, so it gives Cancel.
        /// </summary>
        private void ProlinkMessageBoxWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close_Click(sender, e);
            }
        }

        /// <summary>
        /// Runs each time DataContext changes, which ShowMessageBoxDialog triggers once before
        /// ShowDialog. A context that is not a ProlinkMessageBoxModel, including null, leaves the
        /// window as it is.
        /// </summary>
        void ProlinkMessageBoxWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ProlinkMessageBoxModel viewModel = this.DataContext as ProlinkMessageBoxModel;

            if (viewModel == null)
            {
                return;
            }

            // An empty string still counts as a link here; only null hides it.
            if (viewModel.LinkBinding == null)
            {
                viewModel.HyperLinkVisibility = Visibility.Collapsed;
            }
            else
            {
                viewModel.HyperLinkVisibility = Visibility.Visible;
            }

            // btnOK is the positive button, btnNoDiscard the negative one and btnCancel the cancel
            // one, and the click handlers report OkYesApply, NoDiscard and Cancel for them
            // whatever their label. Captions come from the static ProLinkMessageBoxButton
            // properties, so a caption the host never set leaves its button empty. Continue and
            // YesCancel are set up after the default-button logic instead of here.
            switch (viewModel.Button)
            {
                case MessageBoxButtons.OK:
                    btnOK.Content = ProLinkMessageBoxButton.btn_OK;
                    btnNoDiscard.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButtons.OKCancel:
                    btnOK.Content = ProLinkMessageBoxButton.btn_OK;
                    btnNoDiscard.Visibility = Visibility.Collapsed;
                    btnCancel.Content = ProLinkMessageBoxButton.btn_Cancel;
                    break;
                case MessageBoxButtons.YesNo:
                    btnOK.Content = ProLinkMessageBoxButton.btn_Yes;
                    btnNoDiscard.Content = ProLinkMessageBoxButton.btn_No;
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    btnOK.Content = ProLinkMessageBoxButton.btn_Yes;
                    btnNoDiscard.Content = ProLinkMessageBoxButton.btn_No;
                    btnCancel.Content = ProLinkMessageBoxButton.btn_Cancel;
                    break;
                case MessageBoxButtons.ApplyDiscard:
                    btnOK.Content = ProLinkMessageBoxButton.btn_Apply;
                    btnNoDiscard.Content = ProLinkMessageBoxButton.btn_Discard;
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButtons.ApplyDiscardCancel:
                    btnOK.Content = ProLinkMessageBoxButton.btn_Apply;
                    btnNoDiscard.Content = ProLinkMessageBoxButton.btn_Discard;
                    btnCancel.Content = ProLinkMessageBoxButton.btn_Cancel;
                    break;
                case MessageBoxButtons.AbortContinue:
                    // Continue goes on the positive button and Abort on the negative one, and
                    // ShowMessageBoxDialog reports these as Apply and Discard.
                    btnOK.Content = ProLinkMessageBoxButton.btn_Continue;
                    btnNoDiscard.Content = ProLinkMessageBoxButton.btn_Abort;
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButtons.Cancel:
                    btnCancel.Content = ProLinkMessageBoxButton.btn_Cancel;
                    btnNoDiscard.Visibility = Visibility.Collapsed;
                    btnOK.Visibility = Visibility.Collapsed;
                    break;


            }

            if (viewModel.Button == MessageBoxButtons.OK)
            {
                btnOK.IsDefault = true;
            }

            // For two-button sets, Button2 means the second visible button: btnCancel for
            // OKCancel, whose btnNoDiscard is hidden, and btnNoDiscard for the others. Button3
            // does not exist in these sets and is treated as Button1. For example, OKCancel with
            // Button2 makes Enter press Cancel.
            if (viewModel.Button == MessageBoxButtons.OKCancel || viewModel.Button == MessageBoxButtons.YesNo || viewModel.Button == MessageBoxButtons.ApplyDiscard)
            {
                switch (viewModel.DefaultButton)
                {
                    case MessageBoxDefaultButton.Button1:
                    case MessageBoxDefaultButton.Button3:
                        btnOK.IsDefault = true;
                        btnNoDiscard.IsDefault = false;
                        break;
                    case MessageBoxDefaultButton.Button2:
                        btnOK.IsDefault = false;
                        btnNoDiscard.IsDefault = viewModel.Button != MessageBoxButtons.OKCancel;
                        btnCancel.IsDefault = viewModel.Button == MessageBoxButtons.OKCancel;
                        break;
                }
            }
            // Three-button sets map Button1, Button2 and Button3 straight onto the positive,
            // negative and cancel buttons. The other two flags are cleared so that only one button
            // is the default.
            if (viewModel.Button == MessageBoxButtons.ApplyDiscardCancel || viewModel.Button == MessageBoxButtons.YesNoCancel)
            {
                switch (viewModel.DefaultButton)
                {
                    case MessageBoxDefaultButton.Button1:
                        btnOK.IsDefault = true;
                        btnNoDiscard.IsDefault = false;
                        btnCancel.IsDefault = false;
                        break;
                    case MessageBoxDefaultButton.Button2:
                        btnOK.IsDefault = false;
                        btnNoDiscard.IsDefault = true;
                        btnCancel.IsDefault = false;
                        break;
                    case MessageBoxDefaultButton.Button3:
                        btnOK.IsDefault = false;
                        btnNoDiscard.IsDefault = false;
                        btnCancel.IsDefault = true;
                        break;
                }
            }

            // Continue shows only the positive button, which ShowMessageBoxDialog reports as
            // Continue, and no default button is chosen for it here.
            if (viewModel.Button == MessageBoxButtons.Continue)
            {
                btnOK.Content = ProLinkMessageBoxButton.btn_Continue;
                btnNoDiscard.Visibility = Visibility.Collapsed;
                btnCancel.Visibility = Visibility.Collapsed;
            }

            // YesCancel puts its Cancel label on the negative button. That click arrives as
            // NoDiscard, and ShowMessageBoxDialog turns it into Cancel.
            if (viewModel.Button == MessageBoxButtons.YesCancel)
            {
                btnOK.Content = ProLinkMessageBoxButton.btn_Yes;
                btnNoDiscard.Content = ProLinkMessageBoxButton.btn_Cancel;
                btnCancel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Offers another way to attach a model that also copies Caption into Title. Setting null
        /// throws, because value.Caption is read after DataContext has already been cleared.
        /// </summary>
        public ProlinkMessageBoxModel prolinkMessageBoxModel
        {
            get
            {
                return this.DataContext as ProlinkMessageBoxModel;
            }
            set
            {

                this.DataContext = value;

                this.Title = value.Caption;
            }
        }


        /// <summary>
        /// Lets the box be moved by dragging with the left button; WPF's DragMove requires that
        /// button to be down.
        /// </summary>
        private void MouseLeftClick(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        //Ok / Yes / Apply
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ProDialogResult = MessageBoxReturnValue.OkYesApply;
            this.Close();
        }

        //No / Discard / Abort
        private void btnNoCancel_Click(object sender, RoutedEventArgs e)
        {
            ProDialogResult = MessageBoxReturnValue.NoDiscard;
            this.Close();
        }

        //Cancel
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ProDialogResult = MessageBoxReturnValue.Cancel;
            this.Close();
        }


        //Close Button
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the Cancel handler, so closing with this button reports Cancel, the
            // same as Escape.
            btnCancel_Click(sender, e);
        }

        /// <summary>
        /// Flag chooses between answering the box and opening help. With Flag set, the box closes
        /// with HyperLink, which ShowMessageBoxDialog returns as Yes only for the OK set. Otherwise
        /// the link is replaced with a fixed mail link and handed to Process.Start while the box
        /// stays open. Any exception, including one from a missing model, is only logged.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                if (prolinkMessageBoxModel.Flag)
                {
                    ProDialogResult = MessageBoxReturnValue.HyperLink;
                    this.Close();
                    return;
                }
                HelpLink.NavigateUri = new Uri("mailto:support@vendor.example");
                Process.Start(new ProcessStartInfo(HelpLink.NavigateUri.ToString()));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
    }
}
