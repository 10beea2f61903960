using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Connection
{
    /// <summary>
    /// A draggable tile of the guided connection screens (a transmitter, a converter, a port): its template is a
    /// StackPanel "stkPanel" with the image "tplImage" (from the ImageSource path), the Title and the Status, the
    /// parts the tiles' drag handlers look up by name.
    /// </summary>
    public class ThumbControl : Thumb
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ThumbControl));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(string), typeof(ThumbControl));

        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(string), typeof(ThumbControl));

        public ThumbControl()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel), "stkPanel");
            var image = new FrameworkElementFactory(typeof(Image), "tplImage");
            image.SetBinding(Image.SourceProperty, new Binding("ImageSource") { RelativeSource = RelativeSource.TemplatedParent });
            panel.AppendChild(image);
            var title = new FrameworkElementFactory(typeof(TextBlock));
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { RelativeSource = RelativeSource.TemplatedParent });
            panel.AppendChild(title);
            var status = new FrameworkElementFactory(typeof(TextBlock));
            status.SetBinding(TextBlock.TextProperty, new Binding("Status") { RelativeSource = RelativeSource.TemplatedParent });
            panel.AppendChild(status);
            Template = new ControlTemplate(typeof(ThumbControl)) { VisualTree = panel };
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Path of the tile's image.
        /// </summary>
        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
    }
}
