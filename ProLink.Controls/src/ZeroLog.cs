/*
 * Holds one row of the zero log grid, built from nine string values read from the device. The
 * constructor maps array positions 0 through 8 in order to the index, auto zero value, auto zero
 * time and the max/min pairs of temperature, density and drive gain. Only the index and the time
 * are converted; the other values are kept as given.
 */
using System;

//Model Class for handling the data to be displayed on Grid.
namespace ProLink.Controls
{
    public class ZeroLog
    {
        /// <summary>
        /// Scratch targets for the TryParse calls in the constructor; no other member reads them.
        /// </summary>
        ushort zero;
        int val = 0;

        public int ZeroLogIndex
        {
            get;
            set;
        }
        public string ZeroLogAutoZeroValue
        {
            get;
            set;
        }

        public string ZeroLogAutoZeroTime
        {
            get;
            set;
        }

        public string ZeroLogMaxTemperature
        {
            get;
            set;
        }

        public string ZeroLogMinTemperature
        {
            get;
            set;
        }

        public string ZeroLogMaxDensity
        {
            get;
            set;
        }

        public string ZeroLogMinDensity
        {
            get;
            set;
        }

        public string ZeroLogMaxDriveGain
        {
            get ;
            set ;
        }

        public string ZeroLogMinDriveGain
        {
            get;
            set;
        }

        /// <summary>
        /// Create Instance of ZeroLog
        /// </summary>
        /// <param name="zeroLogarray">Zero Log Item array with fixed length of 9.</param>
        public ZeroLog(string[] zeroLogarray)
        {
            // With fewer than nine entries every property keeps its default: index 0 and null
            // strings.
            if (zeroLogarray.Length > 8)
            {
                UInt16.TryParse(zeroLogarray[0], out zero);
                // The index is shown one-based, so stored slot 0 displays as 1. Unparsable text
                // leaves zero at 0, so it also displays as 1.
                this.ZeroLogIndex = Convert.ToUInt16(zero) + 1;
                this.ZeroLogAutoZeroValue = zeroLogarray[1];
                if (!string.IsNullOrWhiteSpace(zeroLogarray[2]))
                {
                    if (int.TryParse(zeroLogarray[2], out val))
                    {
                        TimeSpan time = TimeSpan.FromSeconds(val);
                        // Seconds become days:hours:minutes and the seconds are dropped, so 90061
                        // gives 01:01:01. Blank or non-integer input leaves the time null.
                        this.ZeroLogAutoZeroTime = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Days, time.Hours, time.Minutes);
                    }
                }
                this.ZeroLogMaxTemperature = zeroLogarray[3];
                this.ZeroLogMinTemperature = zeroLogarray[4];
                this.ZeroLogMaxDensity = zeroLogarray[5];
                this.ZeroLogMinDensity = zeroLogarray[6];
                this.ZeroLogMaxDriveGain = zeroLogarray[7];
                this.ZeroLogMinDriveGain = zeroLogarray[8];

            }

        }


    }
}
