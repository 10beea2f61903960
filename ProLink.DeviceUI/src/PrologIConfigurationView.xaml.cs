using System.Windows;
using System.Windows.Controls;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using System.IO;
using ProLink.MessageBox;
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for ProLinkIConfigurationView.xaml
    /// </summary>
    public partial class ProLinkIConfigurationView : ProLinkWidgetControl
    {
        
        /// <summary>
        /// Constructor for this class
        /// </summary>
        public ProLinkIConfigurationView()
        {
            InitializeComponent();
        }

        private ProLinkIConfigurationViewModel ProLinkIConfigurationViewModel { get; set; }
        /// <summary>
        /// Used to initialize the view
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The view model takes this view, so the view must be fully built before it is
            // created; DataContext is set only after its own Initialize has run.
            this.ProLinkIConfigurationViewModel = new ProLinkIConfigurationViewModel(this);
            this.ProLinkIConfigurationViewModel.Initialize();
            this.DataContext = this.ProLinkIConfigurationViewModel;

            ApplyLabels();
            // This handler must be removed again in Close, or the device's resource provider keeps
            // this view alive after it closes.
            this.Context.Device.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
            // The header comes from groupControl.Header, so the property change is raised only
            // after ApplyLabels has replaced that text.
            OnPropertyChanged("WidgetHeader");
        }

        /// <summary>
        /// Apply labels here
        /// </summary>
        private void ApplyLabels()
        {
             // The import button shows the "btnSave" text rather than an import label.
             groupControl.Header = this.Context.Device.ResourceProvider.GetString("ProLinkIDataUploadWidget");
             lblSelectFile.Text = this.Context.Device.ResourceProvider.GetString("ProLinkDataUploadSelectFile");
             lblImportError.Text = this.Context.Device.ResourceProvider.GetString("ProLinkDataUploadImportError");
             browseButton.Content = this.Context.Device.ResourceProvider.GetString("Browse");
             btnImport.Content = this.Context.Device.ResourceProvider.GetString("btnSave");
             btnCancel.Content = this.Context.Device.ResourceProvider.GetString("Cancel");

        }

        /// <summary>
        /// Gets the Widget Header
        /// </summary>
        /// <returns></returns>
        public override object GetWidgetHeader()
        {
            return this.groupControl.Header;
        }

        /// <summary>
        /// Must override this because we cascade a Language Change event to it.
        /// </summary>
        public override void Close()
        {
            base.Close();
            //unregister Language Change Handler.
            base.Context.Device.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            // The view model keeps its own language subscription and has to drop it here as well.
            this.ProLinkIConfigurationViewModel.UnsubscribeLanguageChange();
            base.Close();
        }

        /// <summary>
        /// Starts the import
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // A path that was picked earlier may have been moved or deleted since, so its
            // existence is checked again when Import is pressed.
            if (string.IsNullOrEmpty(ProLinkIConfigurationViewModel.FilePath) || !File.Exists(this.ProLinkIConfigurationViewModel.FilePath))
            {
                ProlinkMessageBox.Show(this.DeviceWidget.ResourceProvider.GetString("SelectDataFile"), this.DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                return;
            }

            ProLinkIConfigurationViewModel.StartImport();
        }

        // Browse for the file to import
        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openfilediag = new System.Windows.Forms.OpenFileDialog();
            openfilediag.RestoreDirectory = true;
            openfilediag.Filter = "Configuration files (*.CFG)|*.CFG|Text files (*.txt)|*.txt|All files (*.*)|*.*";


            // The settings helper may swap in its own dialog or starting folder for this widget,
            // so the returned object is the one that gets shown.
            openfilediag = (System.Windows.Forms.OpenFileDialog)(ProLinkSettings.CreateOrSaveDialogPath(openfilediag, this.DeviceWidget.Name, null));
            if (openfilediag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen path is remembered under the widget name so the next browse opens in
                // the same folder.
                ProLinkSettings.DialogPathUpdate(this.DeviceWidget.Name, openfilediag.FileName.ToString());
                this.ProLinkIConfigurationViewModel.FilePath = openfilediag.FileName.ToString();
            }
            // The working directory is put back to the application path after the dialog, whether
            // or not a file was picked.
            System.IO.Directory.SetCurrentDirectory(ProLink.Core.Util.ProLinkPath.ApplicationPath);
        }

        /// <summary>
        /// To open a popup message box to user
        /// </summary>
        /// <param name="content">content to be displayed</param>
        /// <param name="title">Message title</param>
        /// <param name="button">the buttons to be shown((ie.,OK,Yes,No,Ignore,Abort & Cancel))</param>
        /// <param name="icon">the type of icon to be visible</param>
        /// <returns></returns>
        public MessageBoxResult DisplayMessageToUser(string content, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(content, title, button, icon);
            
        }

        // Cancels the Data uploading process
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only raises a flag, and only while an import is running; the running import
            // must check the flag itself and stop.
            if (this.ProLinkIConfigurationViewModel._ImportStatus == ProLinkIConfigurationViewModel.ImportStatus.ImportInprogress)
            {
                this.ProLinkIConfigurationViewModel._ImportStatus = ProLinkIConfigurationViewModel.ImportStatus.ImportCancel;
            }
        } 
    }
}
