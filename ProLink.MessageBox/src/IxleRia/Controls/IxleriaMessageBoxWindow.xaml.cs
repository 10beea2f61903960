using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using IxleRia.MessageBox;
using System.Windows.Input;

namespace IxleRia.Controls
{
    /// <summary>
    /// A class that displays a ProMessageBox Window, which can simulate the normal MessageBox's behaviors.
    /// </summary>
    /// <remarks>
    /// The boxes are implemented using WPF. 
    /// </remarks>
    public partial class IxleriaMessageBoxWindow : IxleriaMessageWindow
    {
        /// <summary>
        /// Stays at its default value until one of the click handlers or Escape sets it, so closing
        /// by other means leaves the first enumeration value rather than Cancel.
        /// </summary>
        public MessageBoxReturnValue ProDialogResult;

        /// <summary>
        /// Create a new ProMessageBox window.
        /// The window uses the application's icon when one is available
        /// and can be closed with the escape key.
        /// </summary>
        public IxleriaMessageBoxWindow()
        {
            InitializeComponent();
            // Subscribed before any model is assigned so that setting the model property later
            // still configures the buttons.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(IxleriaMessageBoxWindow_DataContextChanged);
            this.KeyDown += new KeyEventHandler(IxleriaMessageBoxWindow_KeyDown);
            // The lookup throws when no "ApplicationIcon" resource exists, and the window then
            // keeps its default icon; a resource of another type yields null.
            try
            {
                this.Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch (Exception) { }
        }

        #region Methods

        /// <summary>
        /// Add KeyDown method to the window. Use escape key to close the window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IxleriaMessageBoxWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is reported the same way as the title bar close button, as Cancel.
            if (e.Key == Key.Escape) { 
                // Call close window
                Close_Click(sender, e);
            }
        }

        /// <summary>
        /// Set up the buttons' captions, visibility and default button from the IxleriaMessageBoxModel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IxleriaMessageBoxWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IxleriaMessageBoxModel model = this.DataContext as IxleriaMessageBoxModel;
            if (model == null)
                return;
            // Only captions and collapsing are set here, never visibility back to Visible, so a
            // window is expected to receive one model; reusing it with a larger button set would
            // leave earlier collapsed buttons hidden.
            switch (model.Button)
            {
                case MessageBoxButtons.OK:
                    btnOK.Content = "OK";
                    btnNoDiscard.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButtons.OKCancel:
                    btnOK.Content = "OK";
                    btnNoDiscard.Visibility = Visibility.Collapsed;
                    btnCancel.Content = "Cancel";
                    break;
                case MessageBoxButtons.YesNo:
                    btnOK.Content = "Yes";
                    btnNoDiscard.Content = "No";
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    btnOK.Content = "Yes";
                    btnNoDiscard.Content = "No";
                    btnCancel.Content = "Cancel";
                    break;
                case MessageBoxButtons.ApplyDiscard:
                    btnOK.Content = "Apply";
                    btnNoDiscard.Content = "Discard";
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButtons.ApplyDiscardCancel:
                    btnOK.Content = "Apply";
                    btnNoDiscard.Content = "Discard";
                    btnCancel.Content = "Cancel";
                    break;
            }
            // Runs after the switch so that the single OK button is always the one Enter
            // activates, whatever DefaultButton holds.
            if (model.Button == MessageBoxButtons.OK)
                btnOK.IsDefault = true;
            // With two buttons there is no third one, so Button3 falls back to the first button,
            // the same as Button1.
            if (model.Button == MessageBoxButtons.OKCancel
                 || model.Button == MessageBoxButtons.YesNo
                 || model.Button == MessageBoxButtons.ApplyDiscard)
            {
                switch (model.DefaultButton)
                {
                    case MessageBoxDefaultButton.Button1:
                        btnOK.IsDefault = true;
                        btnNoDiscard.IsDefault = false;
                        break;
                    case MessageBoxDefaultButton.Button2:
                        btnOK.IsDefault = false;
                        btnNoDiscard.IsDefault = model.Button != MessageBoxButtons.OKCancel;
                        btnCancel.IsDefault = model.Button == MessageBoxButtons.OKCancel;
                        break;
                    case MessageBoxDefaultButton.Button3:
                        btnOK.IsDefault = true;
                        btnNoDiscard.IsDefault = false;
                        break;
                }
            }
            // A DefaultButton value outside Button1 to Button3 matches no case and leaves every
            // IsDefault at its XAML value.
            if (model.Button == MessageBoxButtons.ApplyDiscardCancel
                 || model.Button == MessageBoxButtons.YesNoCancel)
            {
                switch (model.DefaultButton)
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
        }

        /// <summary>
        /// The getter returns null when the DataContext is something other than a model.
        /// </summary>
        public IxleriaMessageBoxModel model
        {
            get
            {
                return this.DataContext as IxleriaMessageBoxModel;
            }
            set
            {
                // Assigning the DataContext first raises DataContextChanged, so the buttons are
                // set up before the title is set.
                this.DataContext = value;
                // A null value throws here after the DataContext has already been cleared.
                this.Title = value.Caption;
            }
        }



        #endregion


        #region Button Event

        /// <summary>
        /// Attached to the whole grid so the borderless window can be dragged from any spot not
        /// taken by a button; DragMove only works while the left button is down, as this event
        /// guarantees.
        /// </summary>
        private void MouseLeftClick(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// When ok button was clicked, close the message box and set ProDialogResult to OkYesApply
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ProDialogResult = MessageBoxReturnValue.OkYesApply;
            Close();
        }

        /// <summary>
        /// Set ProDialogResult to NoDiscard and close the message box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNoCancel_Click(object sender, RoutedEventArgs e)
        {
            // Handles the second button, which reads No or Discard depending on the button set,
            // and reports both as NoDiscard.
            ProDialogResult = MessageBoxReturnValue.NoDiscard;
            Close();
        }

        /// <summary>
        /// When cancel button was clicked, close the message box and set ProDialogResult to Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ProDialogResult = MessageBoxReturnValue.Cancel;
            Close();
        }

        /// <summary>
        /// Close the message box and set ProDialogResult to Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Sets the same result as the Cancel button, so the caller cannot tell closing apart
            // from cancelling.
            ProDialogResult  = MessageBoxReturnValue.Cancel;
            Close();
        }
        #endregion
    }
}
