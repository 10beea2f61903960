/*
 * Holds the captions the message box window puts on its buttons. Each is null until the host
 * application assigns it, and the window reads them every time a model is attached.
 */
namespace ProLink.MessageBox
{
    public static class ProLinkMessageBoxButton
    {
        public static string btn_OK { get; set; }
        public static string btn_Cancel { get; set; }
        public static string btn_Yes { get; set; }
        public static string btn_No { get; set; }
        public static string btn_Apply { get; set; }
        public static string btn_Discard { get; set; }
        public static string btn_Abort { get; set; }
        public static string btn_Continue { get; set; }
    }
}
