/*
 * Stores the display options of one gauge, named by its section, in the shared settings file: a
 * custom numeric range, tick counts and three range strings. Doubles are written and parsed with
 * en-US formatting, so the file holds a period as the decimal mark whatever the machine's culture.
 */
using System;
using System.Globalization;

namespace ProLink.Core
{
    public class GaugeSettings : SettingsBase
    {
        private readonly CultureInfo Info = new CultureInfo("en-US");
        /// <summary>
        /// Sets path and section only; the caller must still call Initialize, as
        /// DeviceSettings.GetGuageSettings does.
        /// </summary>
        public GaugeSettings(string filePath, string section)
    {
        _Path = filePath;
        Section = section;
        }

        public double CustomRangeLowValue
        {
            get
            {
                // The default range is 0 to 100. Stored text that does not parse as a number makes
                // the getter throw FormatException.
                return Convert.ToDouble(GetValue(Section, "CustomRangeLowValue", "0"), Info);
            }

            set
            {
                SetValue(Section, "CustomRangeLowValue", Convert.ToString(value, Info));
            }
        }

        public double CustomRangeHighValue
        {
            get
            {
                return Convert.ToDouble(GetValue(Section, "CustomRangeHighValue", "100"), Info);
            }  

            set
            {
                SetValue(Section, "CustomRangeHighValue", Convert.ToString(value, Info));
            }
        }

        public int MajorTickMarks
        {
            get
            {
                // Integers are parsed with the current culture rather than Info, but plain digits
                // such as the defaults 5 and 9 parse the same everywhere.
                return Convert.ToInt32(GetValue(Section, "MajorTickMarks", "5"));
            }

            set
            {
                SetValue(Section, "MajorTickMarks", value.ToString());
            }
        }

        public int MinorTickMarks
        {
            get
            {
                return Convert.ToInt32(GetValue(Section, "MinorTickMarks", "9"));
            }

            set
            {
                SetValue(Section, "MinorTickMarks", value.ToString());
            }
        }

        public string OutputRange
        {
            get
            {
                // The three range strings come back as stored, with an empty default; nothing here
                // parses them.
                return GetValue(Section, "OutputRange", "");
            }
            set
            {
                SetValue(Section, "OutputRange", value.ToString());
            }
        }

        public string SensorLimitRange
        {
            get
            {
                return GetValue(Section, "SensorLimitRange", "");
            }
            set
            {
                SetValue(Section, "SensorLimitRange", value.ToString());
            }
        }

        public string DefaultRange
        {
            get
            {
                return GetValue(Section, "DefaultRange", "");
            }
            set
            {
                SetValue(Section, "DefaultRange", value.ToString());
            }
        }

        public string Section { get; set; }
    }
}
