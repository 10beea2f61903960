namespace ProLink.DeviceUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using NLog;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.MessageBox;

    /// <summary>
    /// What the configuration import screens (ProLinkIConfigurationView, ProLinkIIConfigurationView) share:
    /// the chosen file, the import on a background thread that writes the file's values to the device one by
    /// one (progress bar, rejected items in the error list, Cancel stops before the next write), and the
    /// language subscription that relabels the error list. Each screen reads its own file format.
    /// </summary>
    public abstract class ConfigurationImportViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// State of the import: the screen's Cancel turns ImportInprogress into ImportCancel.
        /// </summary>
        public enum ImportStatus
        {
            ImportNotStarted,
            ImportInprogress,
            ImportCancel,
            ImportCompleted
        }

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly List<string> _RejectedItems = new List<string>();
        private readonly ProLinkProgressBar _ProgressBar;
        private readonly ListBox _ErrorList;
        private string _FilePath;

        /// <summary>
        /// Read by the screen's Cancel and Dispose, which set ImportCancel while an import runs.
        /// </summary>
        public volatile ImportStatus _ImportStatus = ImportStatus.ImportNotStarted;

        protected ConfigurationImportViewModel(ProLinkWidgetControl view, ProLinkProgressBar progressBar, ListBox errorList)
        {
            View = view;
            _ProgressBar = progressBar;
            _ErrorList = errorList;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected ProLinkWidgetControl View { get; }

        protected ClientNDDADevice Device { get; private set; }

        protected IResourceProvider ResourceProvider { get; private set; }

        /// <summary>
        /// The file to import.
        /// </summary>
        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                _FilePath = value;
                OnFilePathChanged(value);
                OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Takes the device of the screen's context and follows its language.
        /// </summary>
        public void Initialize()
        {
            Device = View.Context.Device;
            ResourceProvider = Device.ResourceProvider;
            ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        public void UnsubscribeLanguageChange()
        {
            if (ResourceProvider != null)
            {
                ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            }
        }

        /// <summary>
        /// Checks the file's extension, then imports it on a background thread. Does nothing while an
        /// import runs.
        /// </summary>
        public void StartImport()
        {
            if (_ImportStatus == ImportStatus.ImportInprogress)
            {
                return;
            }

            if (!IsFileTypeAccepted(Path.GetExtension(FilePath)))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString(FileTypeWarning), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                return;
            }

            _RejectedItems.Clear();
            ShowRejectedItems();
            _ProgressBar.UpdateProgressBarValue(0);
            _ImportStatus = ImportStatus.ImportInprogress;
            new Thread(ImportThread) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The resource key of the message shown for a file of another type.
        /// </summary>
        protected abstract string FileTypeWarning { get; }

        protected abstract bool IsFileTypeAccepted(string extension);

        /// <summary>
        /// The item names and values the file holds, in file order; null when the user declines to import
        /// a file made for another device.
        /// </summary>
        protected abstract List<KeyValuePair<string, string>> ReadItems(StreamReader reader);

        /// <summary>
        /// Called when FilePath changes (a screen whose path box is not bound shows it here).
        /// </summary>
        protected virtual void OnFilePathChanged(string filePath)
        {
        }

        /// <summary>
        /// Asks the user on the screen's thread.
        /// </summary>
        protected MessageBoxResults AskUser(string messageKey, MessageBoxButtons buttons, MessageBoxImage image)
        {
            MessageBoxResults result = MessageBoxResults.None;
            View.Dispatcher.Invoke(new Action(() =>
            {
                result = ProlinkMessageBox.Show(ResourceProvider.GetString(messageKey), ResourceProvider.GetString("ProLinkIII"), buttons, image);
            }));
            return result;
        }

        private void ImportThread()
        {
            string message = "FileUploadcompleted";
            MessageBoxImage image = MessageBoxImage.Information;
            try
            {
                List<KeyValuePair<string, string>> items;
                using (StreamReader reader = File.OpenText(FilePath))
                {
                    items = ReadItems(reader);
                }

                if (items == null)
                {
                    _ImportStatus = ImportStatus.ImportCompleted;
                    return;
                }

                int written = 0;
                foreach (KeyValuePair<string, string> item in items)
                {
                    if (_ImportStatus == ImportStatus.ImportCancel)
                    {
                        break;
                    }

                    if (!StatusCode.IsGood(Device.Write(item.Key, item.Value)))
                    {
                        log.Error(item.Key + " - Notable to write");
                        _RejectedItems.Add(item.Key);
                        View.Dispatcher.Invoke(new Action(ShowRejectedItems));
                    }

                    written++;
                    int percentage = written * 100 / items.Count;
                    View.Dispatcher.Invoke(new Action(() => _ProgressBar.UpdateProgressBarValue(percentage)));
                }

                if (_ImportStatus == ImportStatus.ImportCancel)
                {
                    message = "DataTransferStopped";
                    image = MessageBoxImage.Warning;
                }
                else if (_RejectedItems.Count > 0)
                {
                    message = "DataTransferCompletedWithError";
                    image = MessageBoxImage.Error;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                message = "DataTransferCompletedWithError";
                image = MessageBoxImage.Error;
            }

            _ImportStatus = ImportStatus.ImportCompleted;
            AskUser(message, MessageBoxButtons.OK, image);
        }

        /// <summary>
        /// Lists the rejected items by their labels in the current language.
        /// </summary>
        private void ShowRejectedItems()
        {
            _ErrorList.Items.Clear();
            foreach (string itemName in _RejectedItems)
            {
                _ErrorList.Items.Add(ResourceProvider.GetString(itemName));
            }
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            View.Dispatcher.Invoke(new Action(ShowRejectedItems));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
