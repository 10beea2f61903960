/*
 * SiteURL joins the scheme and URL at compile time, so editing URL changes both constants.
 */
namespace GALRAVIO.Device
{
    public static class VelledexLicenseUrl
    {
        public const string URL = "licensing.example";

        public const string SiteURL = "https://" + URL;


    }
}
