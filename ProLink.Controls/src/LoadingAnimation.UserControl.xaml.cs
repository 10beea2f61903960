/*
 * Shows a loading animation with a text caption. The Label dependency property is registered with
 * a change callback that copies each new value into the txtState text element, so the caption
 * follows bindings, styles and direct sets alike.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        /// <summary>
        /// The metadata gives no default value, so the callback runs only once Label first changes
        /// from null, and the caption keeps its XAML text until then.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
        DependencyProperty.Register("Label", typeof(string),
        typeof(LoadingAnimation), new UIPropertyMetadata(OriginalTextSourcePropertyChangedCallback));

        public LoadingAnimation()
        {
            InitializeComponent();
        }

        public string Label
        {
            get { return  (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        private static void OriginalTextSourcePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var currentControl = d as LoadingAnimation;
            // Reads Label back through the property rather than from e.NewValue; both hold the
            // same value by the time the callback runs.
            currentControl.txtState.Text = currentControl.Label;
        }
    }
}
