/*
 * Fixed text inputs for license requests: every value, numbers included, is a string constant, and
 * C# copies constants into each caller at compile time, so a changed value needs those callers
 * rebuilt.
 */
namespace GALRAVIO.Device
{
    public static class LicenseInputParameters
    {
        public const string Comments = "";
        public const string CustomerName = "";
        public const string EmailID = "";
        public const string Level = "0";
        public const string NumberOfCopies = "1";
        public const string Options = "1";
        public const string RestrictionCount = "-1";
        public const string RestrictionType = "0";
        public const string SoftwareType = "ProLink III";
        public const string UserName = "";

        public const string Reason = "";
    }
}
