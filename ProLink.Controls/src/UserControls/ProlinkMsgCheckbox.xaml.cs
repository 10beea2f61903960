using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ProLink;
using System.Diagnostics;
using System.Windows.Interop;
using NLog;
using ProLink.Core.Util;
namespace ProLink.Controls.UserControls
{
    /// <summary>
    /// Interaction logic for ProlinkMsgCheckbox.xaml
    /// </summary>
    public partial class ProlinkMsgCheckbox
    {

        /// <summary>
        /// The result
        /// </summary>
        public static string Checkboxresult = "false";

        #region Fields

        /// <summary>
        /// The display text
        /// </summary>
        private string DisplayText;

        /// <summary>
        /// The chk text
        /// </summary>
        private string ChkText;

        public bool showMsg = true;
        #endregion

        #region Public Properties

        public string Result { get; set; }
        public string DateandTime { get; set; }
        public string LastSMVText { get; set; }
        public string LastSMVDateTimeText { get; set; }
        public string LastRunNumberText { get; set; }
        public string LastRunNumber { get; set; }
        #endregion
        #region Private Variables
        private NLog.Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProlinkMsgCheckbox" /> class.
        /// </summary>
        /// <param name="DisplayTxt">The display text.</param>
        /// <param name="chkboxTxt">The chkbox text.</param>
        public ProlinkMsgCheckbox(string DisplayTxt, string chkboxTxt)
        {
            this.DataContext = this;
            // Hooked before InitializeComponent because the window has no title bar; only a
            // left-button press starts DragMove, which throws for other buttons.
            this.MouseDown += new MouseButtonEventHandler(ProlinkMsgCheckbox_MouseDown);
            this.DisplayText = DisplayTxt;
            this.ChkText = chkboxTxt;
            this.Title = "ProlinkIII";
            try
            {
                this.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch(Exception e)
            {
                log.Error("Error occurred while loading Icon ," + e);
            }
           
            try
            {
                // Owner failures are only logged, so the dialog still opens, though CenterOwner
                // then has no owner to centre on.
                var handle = Process.GetCurrentProcess().MainWindowHandle;
                var wih = new WindowInteropHelper(this);
                wih.Owner = handle;
            }
            catch(Exception e)
            {
                log.Error("Invalid Handle " + e.Message.ToString());
            }
           
            // DataContext and fields are set before the XAML loads; ApplyLabels needs the named
            // elements, so it must follow InitializeComponent.
            this.InitializeComponent();
            this.ApplyLabels();
        }

        /// <summary>
        /// Handles the MouseDown event of the ProlinkMsgCheckbox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        void ProlinkMsgCheckbox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProlinkMsgCheckbox" /> class.
        /// </summary>
        /// <param name="Resulttext">The resulttext.</param>
        /// <param name="Result">The result.</param>
        /// <param name="DateandTimeText">The date andtime text.</param>
        /// <param name="DateTime">The date time.</param>
        /// <param name="imageSource">The image source.</param>
        /// <param name="RunNumberText">The run number text.</param>
        /// <param name="RunNumber">The run number.</param>
        public ProlinkMsgCheckbox(string Resulttext, string Result, string DateandTimeText, DateTime DateTime,string imageSource,string RunNumberText,string RunNumber)
        {
            // This constructor shows the last-result layout: the message text and checkbox are
            // hidden, and no drag handler or owner is set.
            this.Title = "ProlinkIII";
           try
            {
             this.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch(Exception e)
            {
                log.Error("Error occurred while loading Icon",e);
            }
            
            this.InitializeComponent();
            this.DataContext = this;
            // Hidden rather than Collapsed, so both keep their layout space.
            this.StPanelCheck.Visibility= Visibility.Hidden;
            this.txtMsg.Visibility =  Visibility.Hidden;
            // Throws if the resolved path is not a valid absolute URI, since no exception handling
            // surrounds it.
            this.image.Source = new BitmapImage(new Uri(ProLinkPath.GetAbsoultePath(imageSource)));
            this.LastSMVText = Resulttext;
            this.LastSMVDateTimeText = DateandTimeText;
            this.Result = Result;
            // Uses the current culture's default date format.
            this.DateandTime = DateTime.ToString();
            this.LastRunNumberText = RunNumberText;
            this.LastRunNumber = RunNumber;
            // Extra top margin offsets the content for this layout.
            StMain.Margin = new Thickness(0,25,0,0);
        }
       
        #endregion

        #region Methods

        /// <summary>
        /// Applies the labels.
        /// </summary>
        private void ApplyLabels()
        {
            this.txtMsg.Text = this.DisplayText;
            this.txtChk.Text = this.ChkText;
        }

        /// <summary>
        /// Close method.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the btnOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.chkShwMsg.IsChecked == true)
            {
                // Static and stored as text, so it holds the choice from the last dialog closed
                // with OK and is shared by all instances; closing with X leaves the previous
                // value.
                Checkboxresult = "true";
            }
            else
            {
                Checkboxresult = "false";
            }
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the Close control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }
        #endregion
    }
}
