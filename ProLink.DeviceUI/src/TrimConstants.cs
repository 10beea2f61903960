/*
 * Names the five mA output keys, matching the literal keys MATrimmer looks up in its
 * supported-variables dictionary.
 */
namespace ProLink.DeviceUI
{
    public class TrimConstants
    {
        public const string MA_OUTPUT_ACTUAL = "MA_OUTPUT_ACTUAL";

        public const string MA_OUTPUT_FIXED = "MA_OUTPUT_FIXED";

        public const string MA_OUTPUT_4MA = "MA_OUTPUT_4MA";

        public const string MA_OUTPUT_20MA = "MA_OUTPUT_20MA";

        public const string MA_OUTPUT_FIXCURRENT = "MA_OUTPUT_FIXCURRENT";
    }
}
