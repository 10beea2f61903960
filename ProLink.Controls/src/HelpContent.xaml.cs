using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ProLink.Core.UI;

namespace ProLink.Controls
{
    public partial class HelpContent : UserControl
    {
        // **********************************************************************
        // Constructor
        // Parameters:
        //      none
        // **********************************************************************
        public HelpContent() {
            InitializeComponent();
        }

        // ***********************************************************************
        // Method: ShowText
        //
        // Description: This method shows localized help text , displayed
        // in the Message section. Both initial and localized language
        // messages are shown in the HelpContent user control
        //
        // Parameters:
        //      text --   localized string to show in the message section
        // ***********************************************************************
        public void ShowText(string text) {
            // *******************************************************************
            // If cross thread invocation is required use Dispatcher method
            // to create a delegate that can be executed on main thread
            // *******************************************************************
            if (!helpDescription.Dispatcher.CheckAccess()) {
                // Off the UI thread, the call is marshalled back to this same method, so the null
                // check and the assignment always run on the dispatcher thread.
                Delegate del = (ShowTextDelegate) ShowText;
                // Invoke blocks the caller until the text has been set, so the text is in place
                // when ShowText returns.
                helpDescription.Dispatcher.Invoke(DispatcherPriority.Normal, del, text);
            }
            else {
                // A null text keeps the description that is already shown instead of clearing it.
                if (text != null) helpDescription.Text = text;
            }
        }

        // ***********************************************************************
        // Method: ShowLabel
        //
        // Description: This method shows localized heading text , displayed
        // in the Message section. Both initial and localized language
        // messages are shown in the HelpContent user control
        //
        // Parameters:
        //      text --   localized heading string to show in the message section
        // ***********************************************************************
        public void ShowLabel(string text) {
            // *******************************************************************
            // If cross thread invocation is required use Dispatcher method
            // to create a delegate that can be executed on main thread
            // *******************************************************************
            if (!helpTitle.Dispatcher.CheckAccess()) {
                // The heading follows the same rule as ShowText: re-enter this method on the UI
                // thread before touching helpTitle.
                Delegate del = (ShowLabelDelegate) ShowLabel;
                helpTitle.Dispatcher.Invoke(DispatcherPriority.Normal, del, text);
            }
            else {
                // A null heading keeps the current title.
                if (text != null) helpTitle.Text = text;
            }
        }

        // ***********************************************************************
        // Delegates for setting text on the UI
        // ***********************************************************************

        private delegate void ShowLabelDelegate(string text);

        /// <summary>
        /// These signatures must match ShowLabel and ShowText so that each method can be cast to
        /// its delegate for Dispatcher.Invoke.
        /// </summary>
        private delegate void ShowTextDelegate(string text);
    }
}
