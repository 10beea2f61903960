/*
 * A thin progress bar fixed to a range of 0 to 100 and 16 pixels high, whose lifecycle methods do
 * nothing; callers set its value directly from an int or a double.
 */
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;

namespace ProLink.Controls
{
    /// <summary>
    /// Progress bar of a transfer (0 to 100), shown or hidden through Visible; a control of the widget
    /// definitions (IProLinkControl) that operations find by name.
    /// </summary>
    public class ProLinkProgressBar : ProgressBar, IProLinkControl
    {
        public ControlDefinition Definition { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        public bool HideorShowVisibility { get; set; }

        public bool Enabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public void Initialize()
        {
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        public ProLinkProgressBar()
        {
            Minimum = 0;
            Maximum = 100;
            Height = 16;
        }

        public bool Visible
        {
            // Hidden means Collapsed, so a hidden bar also gives up its layout space.
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void UpdateProgressBarValue(int value)
        {
            // The value is set without dispatching, so callers must already be on the UI thread;
            // the progress bar coerces a value outside 0 to 100 to the nearest limit.
            Value = value;
        }

        public void UpdateProgressBarDoubleValue(double value)
        {
            Value = value;
        }
    }
}
