/*
 * EmailAddress prefixes the mail scheme to Email at compile time, giving a link target for the
 * same address.
 */
namespace GALRAVIO.Device
{
    public static class VelledexSupportEmail
    {
        public const string Email = "support@licensing.example";
        public const string EmailAddress = "mailto:" + Email;
    }

}
