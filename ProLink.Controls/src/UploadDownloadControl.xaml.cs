using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ProLink.Controls
{
    /// <summary>
    ///The class is for showing an upload or download option with its images and label
    /// </summary>
    public partial class UploadDownloadControl : UserControl
    {


        #region Properties
        /// <summary>
        /// This is the Image source which needs to be shown in the User Control
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(UploadDownloadControl), new UIPropertyMetadata(new PropertyChangedCallback(ImagePropertyChangedCallback)));

        /// <summary>
        /// Each image property pushes its value straight into a named Image part through its
        /// callback, rather than by binding.
        /// </summary>
        public static readonly DependencyProperty ArrowSourceProperty = DependencyProperty.Register("ArrowSource", typeof(ImageSource), typeof(UploadDownloadControl), new UIPropertyMetadata(new PropertyChangedCallback(ArrowSourcePropertyChangedCallback)));
        public static readonly DependencyProperty ImageDeviceSourceProperty = DependencyProperty.Register("ImageDeviceSource", typeof(ImageSource), typeof(UploadDownloadControl), new UIPropertyMetadata(new PropertyChangedCallback(ImageDeviceSourcePropertyChangedCallback)));

        /// <summary>
        /// This is the Label which needs to be displayed in the User Control
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(UploadDownloadControl), new UIPropertyMetadata(new PropertyChangedCallback(LabelPropertyChangedCallback)));

        /// <summary>
        /// this property is for the visibility of the selected background
        /// </summary>
        public Visibility BackGroundVisibility
        {
            get
            {
                return _backGroundVisibility;
            }
            // BackGroundVisibility is a plain property, not a dependency property. The change
            // notification is what updates the SelectedbackGround border bound to it in XAML.
            set
            {
                _backGroundVisibility = value;
                OnPropertyChanged("BackGroundVisibility");
            }
        }

        /// <summary>
        /// Starts collapsed, so no tile appears selected until a caller sets it.
        /// </summary>
        private Visibility _backGroundVisibility = Visibility.Collapsed;
        /// <summary>
        /// This is the Image source which needs to be shown in the User Control
        /// </summary>
        public ImageSource ArrowSource
        {
            get { return (ImageSource)GetValue(ArrowSourceProperty); }
            set { SetValue(ArrowSourceProperty, value); }
        }

        public ImageSource ImageDeviceSource
        {
            get { return (ImageSource)GetValue(ImageDeviceSourceProperty); }
            set { SetValue(ImageDeviceSourceProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Constructor..... 
        /// </summary>
        public UploadDownloadControl()
        {
            this.InitializeComponent();
            // The hover glow is driven from code on enter and leave, not by a XAML trigger.
            MouseLeave += new MouseEventHandler(DeviceConnectOptionControl_MouseLeave);
            MouseEnter += new MouseEventHandler(DeviceConnectOptionControl_MouseEnter);
        }

        /// <summary>
        /// This is a common function used to raise property changed event
        /// </summary>
        /// <param name="propertyName">this is name of the property which needs to be notified</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// whenever the Property LabelProperty value changes, this event will be fired and will update the value in the UI.
        /// </summary>
        static void LabelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast cannot yield null here, because the property is registered only on this
            // type.
            UploadDownloadControl uploadDownloadControl = d as UploadDownloadControl;
            // The label is shown as the button's content, so setting Label retitles the button.
            uploadDownloadControl.btnDownload.Content = uploadDownloadControl.Label;
        }

        /// <summary>
        /// whenever the Property ImageSourceProperty value changes, this event will be fired and will update the value in the UI.
        /// </summary>
        static void ImagePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UploadDownloadControl uploadDownloadControl = d as UploadDownloadControl;
            ImageSourceConverter imgConverter = new ImageSourceConverter();

            // The converter created above is not used. The source is assigned directly.
            uploadDownloadControl.PART_imgSystem.Source = uploadDownloadControl.ImageSource;
        }

        /// <summary>
        /// whenever the Property ArrowSourceProperty value changes, this event will be fired and will update the value in the UI.
        /// </summary>
        static void ArrowSourcePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UploadDownloadControl uploadDownloadControl = d as UploadDownloadControl;
            ImageSourceConverter imgConverter = new ImageSourceConverter();

            uploadDownloadControl.PART_imgArrow.Source = uploadDownloadControl.ArrowSource;
        }

        /// <summary>
        /// whenever the Property ImageDeviceSourceProperty value changes, this event will be fired and will update the value in the UI.
        /// </summary>
        static void ImageDeviceSourcePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageSourceConverter imgConverter = new ImageSourceConverter();
            UploadDownloadControl uploadDownloadControl = d as UploadDownloadControl;
            uploadDownloadControl.PART_imgDownloadDevice.Source = uploadDownloadControl.ImageDeviceSource;
        }

        /// <summary>
        /// when ever the mouse is leaved, then this function will be called
        /// </summary>
        private void DeviceConnectOptionControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // FindResource searches upward from the glow rectangle and finds the storyboards in
            // the UserControl resources. The storyboard's TargetName "IsMouseOverGlow" is resolved
            // in the control's name scope.
            Storyboard storyboard = (Storyboard)IsMouseOverGlow.FindResource("MouseOverOff");
            // Each storyboard animates opacity over 0.2 seconds from its current value, so a quick
            // leave reverses a partial fade-in smoothly.
            uploadDownloadControl.BeginStoryboard(storyboard);
        }

        /// <summary>
        /// Whenever the mouse enter, this function will be called
        /// </summary>
        private void DeviceConnectOptionControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Fades the glow rectangle to full opacity. It starts at 0 in XAML, so nothing shows
            // until the first hover.
            Storyboard storyboard = (Storyboard)IsMouseOverGlow.FindResource("MouseOverOn");
            uploadDownloadControl.BeginStoryboard(storyboard);
        }

    }
}
