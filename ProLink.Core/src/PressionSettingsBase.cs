/*
 * Maps a process variable name to a numeric format string through a shared dictionary of
 * decimal-place counts.
 */
using System.Collections.Generic;

namespace ProLink.Core
{
    /// <summary>
    /// Holds the Pression Precision values... so can use to all the screens
    /// </summary>
    public class PressionSettingsBase
    {
        public Dictionary<string, int> precisionDic = new Dictionary<string, int>();
        /// <summary>
        /// Gets the precision.
        /// </summary>
        /// <param name="processVariable">The process variable.</param>
        /// <returns></returns>
        public string GetPrecision(string processVariable)
        {
            // Five decimals is the fallback both when the variable has no entry and when its
            // stored count is outside 0 to 4, e.g. 7 or -1.
            var precision = "0.00000";

            // Keys use the default case-sensitive comparer; a null processVariable makes
            // ContainsKey throw.
            if (this.precisionDic.ContainsKey(processVariable))
            {
                var precisionVal = this.precisionDic[processVariable];
                // Count 0 gives "0" and counts 1 to 4 give that many zeros after the point; with
                // 2, the value 3.14159 formats as "3.14".
                if (precisionVal == 0)
                {
                    precision = "0";
                }
                else if (precisionVal == 1)
                {
                    precision = "0.0";
                }
                else if (precisionVal == 2)
                {
                    precision = "0.00";
                }
                else if (precisionVal == 3)
                {
                    precision = "0.000";
                }
                else if (precisionVal == 4)
                {
                    precision = "0.0000";
                }
                else
                {
                    precision = "0.00000";
                }
            }
            return precision;
        }
    }
}
