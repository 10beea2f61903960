namespace ProLink.Controls.UserControls
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using ProLink.Core;

    /// <summary>
    ///     The progress bar window.
    /// </summary>
    public partial class ProgressBarWindow 
    {
        #region Fields

        private bool _IsCancledFromDashBoard;

        /// <summary>
        /// The historical files control
        /// </summary>
        private HistoricalFilesControl _HistoricalFilesControl;

        /// <summary>
        /// The string provider
        /// </summary>
        private IResourceProvider _stringProvider;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ProgressBarWindow" /> class.
        /// </summary>
        /// <param name="resourceProvider">The resource provider.</param>
        public ProgressBarWindow(HistoricalFilesControl HistoricalObject, IResourceProvider resourceProvider)
        {
            this.InitializeComponent();
            this._HistoricalFilesControl = HistoricalObject;
            _stringProvider = resourceProvider;
            CancleButton.Content = _stringProvider.GetString("Cancel");
            // Gives this window the main process window as owner, so CenterOwner places it over
            // the application; the handle is zero when the process has no main window.
            var handle = Process.GetCurrentProcess().MainWindowHandle;
            var wih = new WindowInteropHelper(this);
            wih.Owner = handle;
        }
        #endregion

        #region Public Properties

        public bool IsCancledFromDashBoard
        {
            get { return _IsCancledFromDashBoard; }
            set { _IsCancledFromDashBoard = value; }
        }
    
        public void UpdateProgressBarValue(int value, string TextStatus)
        {
            // Invoke blocks the calling worker thread until the UI thread has applied the update,
            // so this can be called from background download threads.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                          delegate()
                          {
                              ProgressBarValueFromDashBoard.Value = value;
                              DownLoadStatus.Text = TextStatus;
                          }));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the MouseDown event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Handles the Click event of the CancleButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CancleButton_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only when the control reports that the cancel took effect;
            // otherwise it stays open and the flag is stored as false.
            bool bIsCancledFromDashBoard=_HistoricalFilesControl.CancelOperation();
            IsCancledFromDashBoard = bIsCancledFromDashBoard;
            if (bIsCancledFromDashBoard)
            {
                this.Close();
            }
           
        }

        #endregion
    }
}
