/*
 * Defines the message box enums for buttons, default button, image, options, results and a
 * three-valued return code; only MessageBoxImage appears in IDisplyAlert. Every member has an
 * explicit integer, so casts to and from int depend on these numbers and not on declaration order.
 */
namespace IxleRia.MessageBox
{
    public enum MessageBoxButtons
    {
        OK = 0,
        OKCancel = 1,
        /// <summary>
        /// No member has the value 2 or 9, so casting either int gives an unnamed value.
        /// </summary>
        YesNoCancel = 3,
        YesNo = 4,
        ApplyDiscard = 5,
        ApplyDiscardCancel = 6,
        Cancel = 7,
        Continue = 8,
        AbortContinue = 10,
        DefaultViewerIxleRiaViewerClose = 11
    }

    public enum MessageBoxDefaultButton
    {
        Button1 = 1,
        Button2 = 2,
        Button3 = 3
    }

    public enum MessageBoxImage
    {
        None = 0,
        Hand = 8,
        Stop = 16,
        Error = 32,
        Question = 48,
        Exclamation = 72,
        Warning = 96,
        Asterisk = 144,
        /// <summary>
        /// Information is declared last but is 64, so sorting by value puts it before Exclamation
        /// (72).
        /// </summary>
        Information = 64
    }

    public enum MessageBoxOptions
    {
        None = 0,
        DefaultDesktopOnly = 131702,
        RightAlign = 524288,
        RtlReading = 1048576,
        ServiceNotification = 2097153
    }

    public enum MessageBoxResults
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
        Apply = 8,
        Discard = 9,
        Abort = 10,
        Continue = 11,
        DefaultViewer = 12,
        IxleRiaViewer = 13,
        Close = 14
    }

    public enum MessageBoxReturnValue
    {
        Cancel=0,
        OkYesApply=1,
        NoDiscard=2
    }
}
