/*
 * Maps each CTL table name to a fixed integer code. Every member has an explicit value, so
 * reordering the members leaves the codes unchanged even though they are not listed in ascending
 * order.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Specifies the CTL table codes.
    /// </summary>
    internal enum CTLCode
    {
        CTL_TABLE_5A = 17,

        CTL_TABLE_23A = 49,

        CTL_TABLE_53A = 81,

        CTL_TABLE_5B = 18,

        CTL_TABLE_23B = 50,

        CTL_TABLE_53B = 82,

        CTL_TABLE_5D = 19,

        CTL_TABLE_23D = 51,

        CTL_TABLE_23E = 53,

        CTL_TABLE_53D = 83,

        CTL_TABLE_6C = 36,

        CTL_TABLE_24C = 68,

        CTL_TABLE_24E = 69,

        CTL_TABLE_54C = 100,

        CTL_TABLE_53E = 85,

        CTL_TABLE_59E = 117,

        CTL_TABLE_60E = 133,

        CTL_TABLE_59A = 113,

        CTL_TABLE_59B = 114,

        CTL_TABLE_59D = 115,

        CTL_TABLE_60A = 129,

        CTL_TABLE_60B = 130,

        CTL_TABLE_60D = 131,

        /// <summary>
        /// This is the only negative value, so it cannot collide with any of the table codes above.
        /// </summary>
        CTL_TABLE_UNKNOWN = -1,
    }
}
