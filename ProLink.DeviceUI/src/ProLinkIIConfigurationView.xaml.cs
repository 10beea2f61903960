using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for ProLinkIIConfigurationView.xaml
    /// </summary>
    public partial class ProLinkIIConfigurationView : ProLinkWidgetControl, IProLinkControl
    {
        private ProLinkIIConfigurationViewModel ProLinkIIConfigurationViewModel { get; set; }
        public ProLinkIIConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize widget passing own view object in constructor
        /// </summary>
        public override void Initialize()
        {
            // base.Initialize runs first because the view model and ApplyLabels both read Context.
            base.Initialize();
            this.ProLinkIIConfigurationViewModel = new ProLinkIIConfigurationViewModel(this);
            this.ProLinkIIConfigurationViewModel.Initialize();
            // The view model is initialized before it becomes the DataContext, so bindings never
            // see it half set up.
            this.DataContext = this.ProLinkIIConfigurationViewModel;

            ApplyLabels();
            this.Context.Device.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        /// <summary>
        /// Resource Provider language change call back
        /// </summary>
        /// <param name="culture">change culture</param>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            this.ApplyLabels();
            // GetWidgetHeader returns groupControl.Header, so this notification must follow
            // ApplyLabels or the old-language header is published.
            this.OnPropertyChanged("WidgetHeader");
        }

        /// <summary>
        /// Apply labels based on multi language
        /// </summary>
        private void ApplyLabels()
        {
            this.groupControl.Header = this.Context.Device.ResourceProvider.GetString ("ProLinkIIDataUploadWidget");
            this.lblSelectFile.Text = this.Context.Device.ResourceProvider.GetString("ProLinkDataUploadSelectFile");
            this.lblImportError.Text = this.Context.Device.ResourceProvider.GetString("ProLinkDataUploadImportError");
            this.browseButton.Content = this.Context.Device.ResourceProvider.GetString("Browse");
            this.btnImport.Content = this.Context.Device.ResourceProvider.GetString("btnSave");
            this.btnCancel.Content = this.Context.Device.ResourceProvider.GetString("Cancel");
        }
        /// <summary>
        /// Get header of widget
        /// </summary>
        /// <returns>header from resource manager</returns>
        public override object GetWidgetHeader()
        {
            return this.groupControl.Header;
        }

        /// <summary>
        /// Close widget and unsubscribe language change event 
        /// </summary>
        public override void Close()
        {
            if (this.Context != null && this.Context.Device != null && this.Context.Device.ResourceProvider != null)
            {
                this.Context.Device.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            }
            // The view model keeps its own language subscription and has to release it separately.
            if (this.ProLinkIIConfigurationViewModel != null)
            {
                this.ProLinkIIConfigurationViewModel.UnsubscribeLanguageChange();
            }
            base.Close();

        }

        /// <summary>
        /// Start import button click call back method
        /// </summary>
        /// <param name="sender">source object</param>
        /// <param name="e">The event</param>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Check the path again here, because the text box is bound to FilePath and the user
            // can type a path that is missing or does not exist.
            if (string.IsNullOrEmpty(this.ProLinkIIConfigurationViewModel.FilePath) ||
                !File.Exists(this.ProLinkIIConfigurationViewModel.FilePath))
            {
                ProlinkMessageBox.Show(this.DeviceWidget.ResourceProvider.GetString("SelectDataFile"), this.DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Hand);
                return;
            }

            this.ProLinkIIConfigurationViewModel.StartImport();
        }

        /// <summary>
        /// Browse button push call back method
        /// </summary>
        /// <param name="sender">source object</param>
        /// <param name="e">The event</param>
        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "Configuration files (*.MODBUS, *.HART)|*.MODBUS; *.HART|Text files (*.txt)|*.txt|All files (*.*)|*.*";

            #region Remember The Previous Selected Folder For Dialog Control
            // The settings call hands back the dialog with its starting folder taken from what was
            // saved under this widget's name. Configure the dialog before this call and show it
            // only afterwards.
            openFileDialog = (System.Windows.Forms.OpenFileDialog)ProLink.Core.ProLinkSettings.CreateOrSaveDialogPath(
                openFileDialog, this.DeviceWidget.Name, null);
            #endregion
            if(openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                #region Save The Path To Remember For Next Time
                // Save the chosen file's path under this widget's name so the next browse starts
                // from the same folder.
                ProLinkSettings.DialogPathUpdate(this.DeviceWidget.Name, openFileDialog.FileName.ToString());
                #endregion
                // With Multiselect on, FileName holds only the first selected file, so only one
                // file is ever imported.
                this.ProLinkIIConfigurationViewModel.FilePath = openFileDialog.FileName.ToString();
            }
            openFileDialog.Dispose();
            openFileDialog = null;
            // Reset the working directory to the application folder after the dialog closes, so
            // later relative paths do not resolve against the folder the user browsed to.
            System.IO.Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
        }

        /// <summary>
        /// Display message to user using the standard message box
        /// </summary>
        /// <param name="content">message</param>
        /// <param name="title">title of messge box</param>
        /// <param name="button">button type of messge box</param>
        /// <param name="icon">buttom icon </param>
        /// <returns> user response</returns>
        public MessageBoxResult DisplayMessageToUser(string content, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(content, title, button, icon);
        }

        /// <summary>
        /// Cancel button push call back method
        /// </summary>
        /// <param name="sender">source object</param>
        /// <param name="e">The event</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only changes the status flag, and only while an import is in progress.
            // Pressing it at any other time does nothing.
            if (this.ProLinkIIConfigurationViewModel._ImportStatus == ProLinkIIConfigurationViewModel.ImportStatus.ImportInprogress)
            {
                this.ProLinkIIConfigurationViewModel._ImportStatus = ProLinkIIConfigurationViewModel.ImportStatus.ImportCancel;
            }
        }

        /// <summary>
        /// Override dispose method
        /// </summary>
        /// <param name="isDisposable"></param>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (this.ProLinkIIConfigurationViewModel != null)
                {
                    // Disposing during an import flags it as cancelled, the same way the Cancel
                    // button does.
                    if (this.ProLinkIIConfigurationViewModel._ImportStatus == ProLinkIIConfigurationViewModel.ImportStatus.ImportInprogress)
                    {
                        this.ProLinkIIConfigurationViewModel._ImportStatus = ProLinkIIConfigurationViewModel.ImportStatus.ImportCancel;
                    }
                }

                base.Dispose(isDisposable);
            }
        }
    }
}
