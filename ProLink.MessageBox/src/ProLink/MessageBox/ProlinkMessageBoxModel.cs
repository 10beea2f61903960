/*
 * Serves as the data object bound as the message box window's DataContext. The Show overloads
 * build it. The window reads Button, DefaultButton and LinkBinding when the model is attached and
 * writes HyperLinkVisibility back. ShowMessageBoxDialog reads Button again to map the answer. Each
 * constructor sets only the properties its arguments cover, and the rest keep their defaults: null
 * owner and link, None result, DefaultButton 0 and Flag false.
 */
using System.Windows;

namespace ProLink.MessageBox
{
    public class ProlinkMessageBoxModel
    {
        /// <summary>
        /// The one-argument form is the only chain that picks an icon, Asterisk; the two- and
        /// three-argument forms chain down to None.
        /// </summary>
        public ProlinkMessageBoxModel(string message) : this(message, string.Empty, MessageBoxButtons.OK, MessageBoxImage.Asterisk)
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
            // Icon is kept as the integer value of the MessageBoxImage rather than as the enum.
            Icon = (int)icon;
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result)
        {
            this.Message = message;
            this.Caption = caption;
            this.Button = button;
            this.Icon = (int)icon;
            this.Result = result;
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxOptions option, MessageBoxResults result)
        {
            this.Message = message;
            this.Caption = caption;
            this.Button = button;
            this.Icon = (int)icon;
            this.Option = MessageBoxOptions.ServiceNotification;
            this.Result = result;
        }

        public ProlinkMessageBoxModel(Window owner,string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result)
        {
            this.owner = owner;
            this.Message = message;
            this.Caption = caption;
            this.Button = button;
            this.Icon = (int)icon;
            this.Result = result;
        }

        /// <summary>
        /// Copies the link variant's fields out of the ProLinkMsgBox. LinkBinding and Flag are set
        /// only here in this type, so only this path can make the window show the link.
        /// </summary>
        public ProlinkMessageBoxModel(Window owner, MessageBoxImage icon, ProlinkMessageBox.ProLinkMsgBox MsgBoxModel)
        {
            this.owner = owner;
            this.Message = MsgBoxModel.Message;
            this.LinkBinding = MsgBoxModel.LinkBinding;
            this.Caption = MsgBoxModel.Caption;
            this.Button = MsgBoxModel.Button;
            this.Icon = (int)icon;
            this.Result = MsgBoxModel.Result;
            this.Flag = MsgBoxModel.Flag;
           
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxDefaultButton defaultButton)
        {
            this.Message = message;
            this.Caption = caption;
            this.Button = button;
            this.Icon = (int)icon;
            this.DefaultButton = defaultButton;
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxOptions option, MessageBoxDefaultButton defaultButton)
        {
            this.Message = message;
            this.Caption = caption;
            this.Button = button;
            this.Icon = (int)icon;
            this.Option = MessageBoxOptions.ServiceNotification;
            this.DefaultButton = defaultButton;
        }

        public ProlinkMessageBoxModel(string message, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result, MessageBoxOptions option, MessageBoxDefaultButton defaultButton)
        {
            this.Message = message;
            this.Caption = caption;
            this.Button = button;
            this.Icon = (int)icon;
            this.Result = result;
            this.Option = MessageBoxOptions.ServiceNotification;
            this.DefaultButton = defaultButton;
        }

   
        public Window owner { get; set; }
        public string Message { get; set; }
        public string Caption { get; set; }
        public MessageBoxButtons Button { get; set; }
        public int Icon { get; set; }
        public MessageBoxOptions Option { get; set; }
        public MessageBoxResults Result { get; set; }
        /// <summary>
        /// Stays at 0, a value with no named member, unless a constructor taking defaultButton is
        /// used.
        /// </summary>
        public MessageBoxDefaultButton DefaultButton { get; set; }
        private bool _Flag;
        /// <summary>
        /// Starts collapsed, and the window sets it from LinkBinding when the model becomes its
        /// DataContext. The model raises no change notification, so a binding picks up a new value
        /// only when it reads the property again.
        /// </summary>
        private Visibility _HyperLinkVisibility = Visibility.Collapsed;
        public Visibility HyperLinkVisibility
        {
            get
            {
                return _HyperLinkVisibility;
            }
            set
            {
                _HyperLinkVisibility = value;
            }
        }

        public string LinkBinding { get; set; }

        /// <summary>
        /// Chooses what a hyperlink click does in the window: true closes the box with the
        /// HyperLink code, and false opens the mail link and keeps the box open.
        /// </summary>
        public bool Flag
        {
            get
            {
                return _Flag;
            }
            set
            {
                _Flag = value;
            }
        }
    }
}
