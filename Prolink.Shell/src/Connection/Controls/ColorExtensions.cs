/*
 * Returns a colour darkened by scaling its luminosity to 70 percent.
 */
using Xamarin.Forms;

namespace Prolink.Shell.Connection.Controls
{
    public static class ColorExtensions
    {
        public static Color Darken(this Color color) => color.WithLuminosity(color.Luminosity * .7);
    }
}
