/*
 * Builds lists of FeatureKeyItem entries, each pairing a single-bit flag value with a display
 * name. One overload returns the full fixed catalog of fourteen flags. The other starts empty and
 * adds only the flags whose device type code and version rules match. Its result is therefore a
 * subset of the catalog, in ascending flag order. The flag values are distinct powers of two, so a
 * set of them fits in one integer.
 */
namespace ProLink.Core
{
    using System.Collections.Generic;

    public class FeatureKeyItemList : List<FeatureKeyItem>
    {
        /// <summary>
        /// Builds a new list on each call, so a caller can change the result without affecting
        /// later calls.
        /// </summary>
        public static FeatureKeyItemList GetFeatureKeyItemsList()
        {
            FeatureKeyItemList list;
            list = new FeatureKeyItemList
            {
                new FeatureKeyItem(1, "Custody Transfer"),
                new FeatureKeyItem(2, "Flow Only Device"),
                new FeatureKeyItem(4, "Density Only Device"),
                new FeatureKeyItem(8, "Petroleum Measurement"),
                new FeatureKeyItem(0x10, "Concentration Measurement"),
                new FeatureKeyItem(0x20, "Batcher"),
                new FeatureKeyItem(0x40, "Standard Curves"),
                new FeatureKeyItem(0x80, "Frequency Input Only"),
                new FeatureKeyItem(0x100, "Fieldbus PID Function Block"),
                new FeatureKeyItem(0x200, "Advanced Diagnostic Block"),
                new FeatureKeyItem(0x400, "Net Oil Computer"),
                new FeatureKeyItem(0x800, "Meter Verification"),
                new FeatureKeyItem(0x1000, "Transient Mist Remediation"),
                new FeatureKeyItem(0x4000, "Marine Bunkering")
            };
            return list;
        }

        /// <summary>
        /// Each if adds one flag when any of its code/version pairs matches. The checks are
        /// independent, so one device can get several flags, and an unlisted code gives an empty
        /// list. Flags 2, 0x40, 0x200, 0x400, 0x1000 and 0x4000 are never added here.
        /// </summary>
        public static FeatureKeyItemList GetFeatureKeyItemsList(int deviceTypecode, double version)
        {
            FeatureKeyItemList list;
            list = new FeatureKeyItemList();
            // A check of version >= 0.0 accepts any non-negative version, while code 0x41 needs
            // 6.0 or later. For example, code 0x41 at 5.9 fails every clause and gets no Custody
            // Transfer.
            if (((deviceTypecode == 0x16) && (version >= 0.0)) || ((deviceTypecode == 0x169) && (version >= 0.0)) || ((deviceTypecode == 0x2a) && (version >= 0.0)) || ((deviceTypecode == 0x24) && (version >= 0.0)) || ((deviceTypecode == 0x26) && (version >= 0.0)) || ((deviceTypecode == 0x41) && (version >= 6.0)))
            {
                list.Add(new FeatureKeyItem(1, "Custody Transfer"));
            }
            if (((deviceTypecode == 0x29) && (version >= 0.0)) || ((deviceTypecode == 0x27) && (version >= 0.0)))
            {
                list.Add(new FeatureKeyItem(4, "Density Only Device"));
            }
            // Decimal codes 40, 50 and 80 (0x28, 0x32, 0x50) sit beside hex ones. Codes 0x2a,
            // 0x24, 0x26, 0x2b and 0x2c need 3.0 or later, 0x41 needs 6.0 or later, and the other
            // listed codes match at any non-negative version.
            if (((deviceTypecode == 0x16) && (version >= 0.0)) || ((deviceTypecode == 40) && (version >= 0.0)) || ((deviceTypecode == 50) && (version >= 0.0)) || ((deviceTypecode == 80) && (version >= 0.0)) || ((deviceTypecode == 0x36) && (version >= 0.0)) || ((deviceTypecode == 0x37) && (version >= 0.0)) || ((deviceTypecode == 0x169) && (version >= 0.0)) || ((deviceTypecode == 0x2a) && (version >= 3.0)) || ((deviceTypecode == 0x24) && (version >= 3.0)) || ((deviceTypecode == 0x26) && (version >= 3.0)) || ((deviceTypecode == 0x2d) && (version >= 0.0)) || ((deviceTypecode == 0x2b) && (version >= 3.0)) || ((deviceTypecode == 0x2c) && (version >= 3.0)) || ((deviceTypecode == 0x41) && (version >= 6.0)))
            {
                list.Add(new FeatureKeyItem(8, "Petroleum Measurement"));
            }
            // Uses the same code set as the petroleum check, but 0x2a, 0x24 and 0x26 need 3.4. For
            // example, code 0x24 at 3.2 passes 3.2 >= 3.0 above but fails 3.2 >= 3.4. It gets
            // Petroleum Measurement but not Concentration Measurement.
            if (((deviceTypecode == 0x16) && (version >= 0.0)) || ((deviceTypecode == 40) && (version >= 0.0)) || ((deviceTypecode == 50) && (version >= 0.0)) || ((deviceTypecode == 80) && (version >= 0.0)) || ((deviceTypecode == 0x36) && (version >= 0.0)) || ((deviceTypecode == 0x37) && (version >= 0.0)) || ((deviceTypecode == 0x169) && (version >= 0.0)) || ((deviceTypecode == 0x2a) && (version >= 3.4)) || ((deviceTypecode == 0x24) && (version >= 3.4)) || ((deviceTypecode == 0x26) && (version >= 3.4)) || ((deviceTypecode == 0x2d) && (version >= 0.0)) || ((deviceTypecode == 0x2b) && (version >= 3.0)) || ((deviceTypecode == 0x2c) && (version >= 3.0)) || ((deviceTypecode == 0x41) && (version >= 6.0)))
            {
                list.Add(new FeatureKeyItem(0x10, "Concentration Measurement"));
            }
            // Code 0x25 matches only by exact double equality with 4.3 or 4.4. Versions 4.35 or
            // 4.5 add nothing, and so does a computed value that is not exactly the same double as
            // the literal.
            if (((deviceTypecode == 0x25) && (version == 4.3)) || ((deviceTypecode == 0x25) && (version == 4.4)) || ((deviceTypecode == 0x39) && (version >= 0.0)) || ((deviceTypecode == 0x3b) && (version >= 0.0)) || ((deviceTypecode == 0x25) && (version == 4.4)) || ((deviceTypecode == 0x41) && (version >= 6.0)))
            {
                list.Add(new FeatureKeyItem(0x20, "Batcher"));
            }
            // Frequency Input Only goes only to code 0x41 from version 6.0.
            if ((deviceTypecode == 0x41) && (version >= 6.0))
            {
                list.Add(new FeatureKeyItem(0x80, "Frequency Input Only"));
            }
            if (((deviceTypecode == 0x2b) && (version >= 3.0)) || ((deviceTypecode == 0x2c) && (version >= 3.0)))
            {
                list.Add(new FeatureKeyItem(0x100, "Fieldbus PID Function Block"));
            }
            // Meter Verification mostly needs 5.0 or later. Codes 0x2b and 0x2c need 4.0, 0x41
            // needs 7.0, and 50, 0x34, 0x36 and 0x37 match at any non-negative version. Code 0x41
            // at 6.5 therefore gets every other 0x41 flag but not this one.
            if (((deviceTypecode == 50) && (version >= 0.0)) || ((deviceTypecode == 0x34) && (version >= 0.0)) || ((deviceTypecode == 0x36) && (version >= 0.0)) || ((deviceTypecode == 0x37) && (version >= 0.0)) || ((deviceTypecode == 0x25) && (version >= 5.0)) || ((deviceTypecode == 0x29) && (version >= 5.0)) || ((deviceTypecode == 0x27) && (version >= 5.0)) || ((deviceTypecode == 0x169) && (version >= 5.0)) || ((deviceTypecode == 0x2a) && (version >= 5.0)) || ((deviceTypecode == 0x24) && (version >= 5.0)) || ((deviceTypecode == 0x26) && (version >= 5.0)) || ((deviceTypecode == 0x2b) && (version >= 4.0)) || ((deviceTypecode == 0x2c) && (version >= 4.0)) || ((deviceTypecode == 0x41) && (version >= 7.0)))
            {
                list.Add(new FeatureKeyItem(0x800, "Meter Verification"));
            }
            return list;
        }
    }
}
