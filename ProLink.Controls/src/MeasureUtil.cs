using System.Windows;

namespace ProLink.Controls
{
    /// <summary>
    /// Extension helpers that sum opposite Thickness sides, e.g. Thickness(1,2,3,4) gives Width 4
    /// and Height 6.
    /// </summary>
    public static class MeasureUtil
    {
        
        /// <summary>
        /// Provides the Thickness.Top + Thickness.Bottom
        /// </summary>
        public static double Height(this Thickness thickness)
        {
            return thickness.Top + thickness.Bottom;
        }

        /// <summary>
        /// Provides the Thickness.Left + Thickness.Right
        /// </summary>
        public static double Width(this Thickness thickness)
        {
            return thickness.Left + thickness.Right;
        }

    }
}
