/*
 * Offers static Show overloads that build a ProlinkMessageBoxModel, show it in a modal
 * ProlinkMessageBoxWindow and turn the window's raw button code into a MessageBoxResults value.
 * The shorter overloads fill in defaults and forward to longer ones: no owner, an empty caption,
 * the OK set, no icon and a None result. Every path ends in ShowMessageBoxDialog. The enums hold
 * the button sets, the default-button positions, the answers and the window's raw codes. Many enum
 * names are aliases whose value equals another member's, so they act exactly like that member in
 * every comparison and switch.
 */
using System;
using System.Windows;

namespace ProLink.MessageBox
{
    /// <summary>
    /// The values are not contiguous: 2 is unused, and Continue (8) and YesCancel (9) sit below
    /// AbortContinue (10). The window and ShowMessageBoxDialog both compare sets by value, so a new
    /// set needs cases in both places.
    /// </summary>
    public enum MessageBoxButtons
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
        ApplyDiscard = 5,
        ApplyDiscardCancel = 6,
        Cancel = 7,
        AbortContinue = 10,
        Continue = 8,
        YesCancel = 9,
        // The spelling many callers use for OK and OKCancel.
        Ok = OK,
        OkCancel = OKCancel,
        // No / Yes (the YesNo set), OK / No (OK and a negative button: the OKCancel set) and OK.
        NoYes = YesNo,
        btnOKNo = OKCancel,
        btnOK = OK,
        // Sets the screens name after their answers, shown with the buttons of the set they map to:
        // Save / Don't save / Cancel, Yes / No / Cancel in another order, Yes / Retry (Retry as Cancel), and
        // Yes / No / All (All answers as Yes).
        SaveDontSaveCancel = ApplyDiscardCancel,
        CancelYesNo = YesNoCancel,
        YesRetry = YesCancel,
        YesNoAll = YesNo,
        // The error boxes of the Pelvato operations ask for no particular set: shown with OK, the
        // one button a box needs to close.
        None = OK
    }
    /// <summary>
    /// Gives the position of the default button, counted from the positive button. No member is
    /// zero, so a model built without a default button holds 0, which matches none of the window's
    /// default-button cases.
    /// </summary>
    public enum MessageBoxDefaultButton
    {
        Button1 = 1,
        Button2 = 2,
        Button3 = 3
    }

    /// <summary>
    /// OK and Cancel get 1 and 2 by implicit numbering after None = 0. Because aliases share
    /// values, a caller testing result == MessageBoxResults.Retry also gets true for a plain Cancel
    /// answer.
    /// </summary>
    public enum MessageBoxResults
    {
        None = 0,
        OK,
        Cancel,
        Yes = 6,
        No = 7,
        Apply = 8,
        Discard = 9,
        Continue = 10,
        // The spelling some callers use for OK.
        Ok = OK,
        // Failure: no answer (None). Unspecified and Unknown: the box closed without a button, which the
        // YesNo sets report as Cancel. Affirmative and Yes_CausedByTimer: Yes.
        Failure = None,
        Unspecified = Cancel,
        Unknown = Cancel,
        Affirmative = Yes,
        Yes_CausedByTimer = Yes,
        // The answers of the SaveDontSaveCancel and YesRetry sets.
        Save = Apply,
        Retry = Cancel
    }

    /// <summary>
    /// Records which of the window's three buttons closed it. Cancel is 0 and is also the window's
    /// starting value, so a close without any button click reads as Cancel.
    /// </summary>
    public enum MessageBoxReturnValue
    {
        Cancel = 0,
        OkYesApply = 1,
        NoDiscard = 2,
        HyperLink = 3

    }

    /// <summary>
    /// Class to provide Prolinks customized method of showing a standard Windows message box
    /// </summary>
    public sealed class ProlinkMessageBox
    {
        /// <summary>
        /// Shows the text with the OK set and an empty caption. It returns OK for the button, or
        /// None when the box is closed another way, such as with Escape.
        /// </summary>
        public static MessageBoxResults Show(string messageText)
        {
            return Show(messageText, String.Empty, MessageBoxButtons.OK);
        }

        public static MessageBoxResults Show(Window owner, string messageText)
        {
            return Show(owner, messageText, String.Empty, MessageBoxButtons.OK);
        }

        public static MessageBoxResults Show(string messageText, string caption)
        {
            return Show(messageText, caption, MessageBoxButtons.OK);
        }

        public static MessageBoxResults Show(Window owner, string messageText, string caption)
        {
            return Show(owner, messageText, caption, MessageBoxButtons.OK);
        }

        /// <summary>
        /// The overloads without an owner pass null. The window's own constructor still ties it to
        /// the process main window handle.
        /// </summary>
        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button)
        {
            return Show(null, messageText, caption, button, MessageBoxImage.None, MessageBoxResults.None);
        }

        public static MessageBoxResults Show(Window owner, string messageText, string caption, MessageBoxButtons button)
        {
            return Show(owner, messageText, caption, button, MessageBoxImage.None, MessageBoxResults.None);
        }

        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon)
        {
            return Show(null, messageText, caption, button, icon, MessageBoxResults.None);
        }

        public static MessageBoxResults Show(Window owner, string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon)
        {
            return Show(owner, messageText, caption, button, icon, MessageBoxResults.None);
        }

        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result)
        {
            return Show(null, messageText, caption, button, icon, result);
        }

        public static MessageBoxResults Show(Window owner, string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result)
        {
            ProlinkMessageBoxModel model = new ProlinkMessageBoxModel(owner, messageText, caption, button, icon, result);
            return ShowMessageBoxDialog(model);
        }

        /// <summary>
        /// Shows the box with a help hyperlink. A non-null linkBinding makes the window show the
        /// link, and flag decides what clicking it does. True closes the box with the HyperLink
        /// code, which is returned as Yes only for the OK set and None otherwise. False opens a
        /// mail link and keeps the box open.
        /// </summary>
        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon, string linkBinding, bool flag)
        {
            ProLinkMsgBox proMsgBox = new ProLinkMsgBox
            {
                Message = messageText,
                Caption = caption,
                Button = button,
                Result = MessageBoxResults.None,
                LinkBinding = linkBinding,
                Flag = flag
            };
            ProlinkMessageBoxModel model = new ProlinkMessageBoxModel(null, icon, proMsgBox);
            return ShowMessageBoxDialog(model);
        }


        /// <summary>
        /// This overload and the next one differ only in the order of result and option, and both
        /// build the same model.
        /// </summary>
        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxOptions option, MessageBoxResults result)
        {
            ProlinkMessageBoxModel model = new ProlinkMessageBoxModel(messageText, caption, button, icon, option, result);
            return ShowMessageBoxDialog(model);
        }

        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result, MessageBoxOptions option)
        {
            ProlinkMessageBoxModel model = new ProlinkMessageBoxModel(messageText, caption, button, icon, option, result);
            return ShowMessageBoxDialog(model);
        }

        /// <summary>
        /// Passing defaultButton is what lets the two- and three-button sets choose which button
        /// Enter presses. Overloads without it leave the position at 0.
        /// </summary>
        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxDefaultButton defaultButton)
        {
            ProlinkMessageBoxModel model = new ProlinkMessageBoxModel(messageText, caption, button, icon, defaultButton);
            return ShowMessageBoxDialog(model);
        }

        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxOptions option, MessageBoxDefaultButton defaultButton)
        {
            ProlinkMessageBoxModel model = new ProlinkMessageBoxModel(messageText, caption, button, icon, option, defaultButton);
            return ShowMessageBoxDialog(model);
        }

        public static MessageBoxResults Show(string messageText, string caption, MessageBoxButtons button, MessageBoxImage icon, MessageBoxResults result, MessageBoxOptions option, MessageBoxDefaultButton defaultButton)
        {
            ProlinkMessageBoxModel model = new ProlinkMessageBoxModel(messageText, caption, button, icon, result, option, defaultButton);
            return ShowMessageBoxDialog(model);
        }

        /// <summary>
        /// Blocks in ShowDialog until the window closes, then maps the raw code through the button
        /// set, because one physical button means different answers in different sets. For example,
        /// the second button (NoDiscard) gives No for YesNo, Discard for ApplyDiscard, Cancel for
        /// YesCancel and Cancel for OKCancel. Any pairing not listed, such as Escape on the OK or
        /// Continue set, falls through to None.
        /// </summary>
        private static MessageBoxResults ShowMessageBoxDialog(ProlinkMessageBoxModel model)
        {
            ProlinkMessageBoxWindow prolinkMsgBox = new ProlinkMessageBoxWindow();
            // Setting DataContext fires the window's DataContextChanged handler, which labels,
            // hides and picks the default buttons. So it must happen before ShowDialog.
            prolinkMsgBox.DataContext = model;
            prolinkMsgBox.ShowDialog();

            MessageBoxReturnValue val = prolinkMsgBox.ProDialogResult;

            // A Cancel-only box has a single meaning whichever way it closed.
            if (model.Button == MessageBoxButtons.Cancel)
            {
                return MessageBoxResults.Cancel;
            }

            switch (val)
            {
                case MessageBoxReturnValue.OkYesApply:
                    if (model.Button == MessageBoxButtons.OK || model.Button == MessageBoxButtons.OKCancel)
                    {
                        return MessageBoxResults.OK;
                    }
                    if (model.Button == MessageBoxButtons.YesNo || model.Button == MessageBoxButtons.YesNoCancel || model.Button == MessageBoxButtons.YesCancel)
                    {
                        return MessageBoxResults.Yes;
                    }
                    // The AbortContinue set puts Continue on the positive button, so there
                    // Continue is reported as Apply. Its Abort button on the negative side is
                    // reported as Discard further down.
                    if (model.Button == MessageBoxButtons.ApplyDiscard || model.Button == MessageBoxButtons.ApplyDiscardCancel || model.Button == MessageBoxButtons.AbortContinue)
                    {
                        return MessageBoxResults.Apply;
                    }
                    if (model.Button == MessageBoxButtons.Continue)
                    {
                        return MessageBoxResults.Continue;
                    }
                    break;
                case MessageBoxReturnValue.NoDiscard:
                    if (model.Button == MessageBoxButtons.OK || model.Button == MessageBoxButtons.OKCancel)
                    {
                        return MessageBoxResults.Cancel;
                    }
                    if (model.Button == MessageBoxButtons.YesNo || model.Button == MessageBoxButtons.YesNoCancel)
                    {
                        return MessageBoxResults.No;
                    }
                    if (model.Button == MessageBoxButtons.YesCancel)
                    {
                        return MessageBoxResults.Cancel;
                    }
                    if (model.Button == MessageBoxButtons.ApplyDiscard || model.Button == MessageBoxButtons.ApplyDiscardCancel || model.Button == MessageBoxButtons.AbortContinue)
                    {
                        return MessageBoxResults.Discard;
                    }
                    break;

                // This case is reached from the Cancel button, from Escape and from any close
                // without a button click. Only the listed sets map it to Cancel; OK, Continue,
                // AbortContinue and YesCancel fall through to None.
                case MessageBoxReturnValue.Cancel:
                    if (model.Button == MessageBoxButtons.YesNo || model.Button == MessageBoxButtons.YesNoCancel)
                    {
                        return MessageBoxResults.Cancel;
                    }
                    if (model.Button == MessageBoxButtons.ApplyDiscard || model.Button == MessageBoxButtons.ApplyDiscardCancel)
                    {
                        return MessageBoxResults.Cancel;
                    }
                    if (model.Button == MessageBoxButtons.OKCancel)
                    {
                        return MessageBoxResults.Cancel;
                    }
                    break;
                // HyperLink is recorded only when the model's Flag is set, and only the OK set
                // turns it into an answer.
                case MessageBoxReturnValue.HyperLink:
                    if (model.Button == MessageBoxButtons.OK)
                    {
                        return MessageBoxResults.Yes;
                    }
                    break;
            }
            return MessageBoxResults.None;
        }

        /// <summary>
        /// Bundles the arguments of the link variant for the matching ProlinkMessageBoxModel
        /// constructor, which copies each property out of it.
        /// </summary>
        public class ProLinkMsgBox
        {
            public string Message { get; set; }
            public string Caption { get; set; }
            public MessageBoxButtons Button { get; set; }
            public MessageBoxResults Result { get; set; }
            public string LinkBinding { get; set; }
            public bool Flag { get; set; }
        }
    }
}
