/*
 * Holds the button captions that ProlinkMessageBox passes to the alert and later compares with the
 * returned string. Each caption starts as null, and a null caption shows no button.
 */
namespace ProLink.MessageBox
{
    public static class ProLinkMessageBoxButtonTitle
    {
        public static string OK { get; set; }
        public static string Cancel { get; set; }
        public static string Yes { get; set; }
        public static string No { get; set; }
        public static string Apply { get; set; }
        public static string Discard { get; set; }
        public static string Abort { get; set; }
        public static string Continue { get; set; }
        public static string DefaultViewer { get; set; }
        public static string ProLinkFileViewer { get; set; }
        public static string Close { get; set; }
    }
}
