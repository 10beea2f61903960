using NLog;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ProLink.Controls
{
    public partial class CustomIPAddressControl : UserControl
    {
        private bool is255;
        private string _text;

        #region Logging

        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor

        /// Initializes a new instance of CustomIPAddressControl class
        public CustomIPAddressControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The getter rebuilds the address from the four boxes on every read. Empty boxes leave
        /// empty parts, so "10", "", "0" and "1" give "10..0.1".
        /// </summary>
        public string Text
        {
            get
            {
                /// Get value that holds IPAddress in a string
                _text = txtIP1.Text + "." + txtIP2.Text + "." + txtIP3.Text + "." + txtIP4.Text;
                return _text;
            }
            set
            {
                try
                {
                    /// Splits the value sent by the user
                    var arr = value.Split('.');
                    /// Fill the textboxes with the ip address
                    txtIP1.Text = arr[0];
                    txtIP2.Text = arr[1];
                    txtIP3.Text = arr[2];
                    txtIP4.Text = arr[3];
                    _text = value;
                }
                catch (Exception ex)
                {
                    //Argument was not the proper format
                    throw new ArgumentException(IPConstants.ErrorInputNotIPTypeMessage, ex);
                }
            }
        }

        #endregion

        #region TextBoxFiltering
        
        //This event is raised to check is the character entered is valid to the corresponding textbox

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input that contains any non-digit is rejected. MaxLength in the markup limits each
            // box to three characters.
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        //This event is used for blocking paste.

        private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Paste is blocked because pasted text would not pass through the digit filter above.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        //Triggered when the cursor leaves the textbox

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = sender as TextBox;
            if (txtBox != null)
                if (string.IsNullOrEmpty(txtBox.Text))
                {
                    txtBox.Text = string.Empty;
                }
        }

        //Moves the focus on to the next textbox after a key is released

        private void OnIP1KeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(txtIP1, txtIP2, e);
        }

        private void OnIP2KeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(txtIP2, txtIP3, e);
        }

        private void OnIP3KeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(txtIP3, txtIP4, e);
        }

        private void OnIP4KeyUp(object sender, KeyEventArgs e)
        {
            // Box 4 sends key-up through the key-down navigation with no next box, so it never
            // auto-advances.
            OnPreviewKeyDown(txtIP3, txtIP4, null, e);
        }

        //This event is triggered before the KeyUp. This checks if the space key is entered in the textbox

        private void OnIP1PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                txtIP2.Focus();
                txtIP2.Select(0, 0);
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            // BeginInvoke defers the focus move until the Right key has been handled, so the caret
            // lands at the start of the next box.
            if (txtIP1.CaretIndex == txtIP1.Text.Length && (Keyboard.IsKeyDown(Key.Right)))
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        txtIP2.Focus();
                        txtIP2.Select(0, 0);
                    }));
        }

        private void OnIP2PreviewKeyDown(object sender, KeyEventArgs e)
        {
            OnPreviewKeyDown(txtIP1, txtIP2, txtIP3, e);
        }
        private void OnIP3PreviewKeyDown(object sender, KeyEventArgs e)
        {
            OnPreviewKeyDown(txtIP2, txtIP3, txtIP4, e);
        }
        private void OnIP4PreviewKeyDown(object sender, KeyEventArgs e)
        {
            OnPreviewKeyDown(txtIP3, txtIP4, null, e);
        }

        //This event is used to change the color of the textbox according to validations
        private void OnTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextboxTextCheck(sender);
            }
            catch (Exception ex)
            {
                log.Error(IPConstants.ErrorGeneralMessage, ex);
            }
        }

        //This checks if the key is a digit key

        private bool IsValidChar(char c)
        {
            return ((c >= 'J' && c <= 'S') || (c >= '"' && c <= '+'));
        }

        //This event checks and sets the focus for the next textbox

        private void OnKeyUp(TextBox txtCurrent, TextBox txtNext, KeyEventArgs e)
        {
            char ch = Convert.ToChar(e.Key);
            if (!IsValidChar(ch) || Convert.ToChar(e.Key) == 8) //Check using Valid key array
                e.Handled = false;
            // Auto-advance happens only when three digits are present, nothing is selected, the
            // caret is at the end, and the key is not Left or Right. is255 is set after advancing
            // so repeated key-ups do not jump again; TextboxTextCheck resets it on the next edit.
            if (txtCurrent.Text.Length == 3 && txtCurrent.SelectionLength <= 0)
            {
                // A lone "0" in the next box is cleared, so typing there replaces it.
                if (txtNext.Text == "0")
                    txtNext.Text = string.Empty;
                if (Convert.ToInt16(txtCurrent.Text.ToString()) <= 255 && (!is255) && txtCurrent.CaretIndex == 3 &&
                    e.Key != Key.Right && e.Key != Key.Left)
                {
                    txtNext.Focus();
                    txtNext.Select(0, 0);
                    is255 = true;
                }
            }
        }

        //This event is used to move between textboxes and select value accordingly

        private void OnPreviewKeyDown(TextBox txtPrevious, TextBox txtCurrent, TextBox txtNext, KeyEventArgs e)
        {
            if (e.Key == Key.Tab && txtNext != null)
            {
                txtNext.Focus();
                txtNext.Select(0, 0);
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            // Backspace in an empty box, or at position 0 with no selection, moves to the end of
            // the previous box.
            if ((txtCurrent.Text == string.Empty && (Keyboard.IsKeyDown(Key.Back))) ||
                (txtCurrent.CaretIndex == 0 && (Keyboard.IsKeyDown(Key.Back)) && txtCurrent.SelectionLength <= 0))
            {
                txtPrevious.CaretIndex = txtPrevious.Text.Length;
                txtPrevious.Focus();
                return;
            }
            if (txtCurrent.CaretIndex == 0 && (Keyboard.IsKeyDown(Key.Left)))
            {
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        txtPrevious.Focus();
                        txtPrevious.Select(txtPrevious.Text.Length, 0);
                    }));
                return;
            }
            if (txtCurrent.CaretIndex == txtCurrent.Text.Length && (Keyboard.IsKeyDown(Key.Right)) &&
                txtNext != null)
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        txtNext.Focus();
                        txtNext.Select(0, 0);
                    }));
        }

        //This method will check the text validations such as no values in textbox , value greater than 255 and so on.

        private void TextboxTextCheck(object sender)
        {
            // Used common method for the all four text controls it will use 'sender' to determine the control.
            var txt = (TextBox) sender;
            if (txt != null)
            {
                if (!string.IsNullOrWhiteSpace(txt.Text))
                {
                    // Values above 255 are clamped, so "300" becomes "255". Reparsing strips
                    // leading zeros, so "007" becomes "7". Setting Text raises TextChanged again,
                    // but that second pass sees an in-range value.
                    if (Convert.ToInt32(txt.Text) > 255)
                    {
                        txt.Text = "255";
                        is255 = true;
                    }
                    else
                    {
                        is255 = false;
                    }

                    txt.Text = Convert.ToInt32(txt.Text).ToString();
                }
                else
                {
                    txt.Text = string.Empty;
                }
            }
        }

        #endregion

        #region DisableIPAddress

        /// <summary>
        /// true enables the control and gives it a white background. false disables it and greys
        /// it. When called off the UI thread, it re-invokes itself synchronously on the dispatcher.
        /// </summary>
        public void DisableIpAddress(bool value)
        {
            try
            {
                if (Dispatcher.CheckAccess())
                {
                    IsEnabled = value;
                    if (!value)
                        Background =
                            new BrushConverter().ConvertFromString("#D3D3D3") as SolidColorBrush;
                    else
                        Background =
                            new BrushConverter().ConvertFromString("#FFFFFF") as SolidColorBrush;
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.ContextIdle,
                        new DisableIpAddressDelegate(DisableIpAddress),
                        value);
                }
            }
            catch (Exception exception)
            {
                log.Error(exception.Message + "occurred in" + Name + " while enabling/disabling the control");
            }
        }

        public delegate void DisableIpAddressDelegate(bool state);

        #endregion
    }

    public static class IPConstants
    {
        public static readonly string ErrorGeneralMessage = "An Error occured in the IPAddress control.";
        public static readonly string ErrorInputNotIPTypeMessage = "Input text is not of IP address control type.";
    }
}
