using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Progress bar of a transfer (0 to 100), shown or hidden through Visible.
    /// </summary>
    public class ProLinkProgressBar : ProgressBar
    {
        public ProLinkProgressBar()
        {
            Minimum = 0;
            Maximum = 100;
            Height = 16;
        }

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void UpdateProgressBarValue(int value)
        {
            Value = value;
        }
    }
}
