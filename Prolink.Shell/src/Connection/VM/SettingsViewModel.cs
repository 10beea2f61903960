/*
 * Groups the view models for a settings area and localizes its own header and back-button text.
 * The constructor builds an About view model and an options view model from the shared container.
 * It also builds a file explorer view model from the resource provider plus the given device and
 * connection flag. It then applies its two labels and subscribes to LanguageChanged so they follow
 * language switches triggered from the options screen.
 */
using System.Text;

using PLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.FileExplorer.VM;

namespace Prolink.Shell.Connection.VM
{
    public class SettingsViewModel : BaseViewModel
    {
        static readonly ILog log = LogManager.GetLogger(typeof(SettingsViewModel));

        public IResourceProvider ResourceProvider { get; private set; }

        private AboutPageViewModel _AboutPageVM;
        public AboutPageViewModel AboutPageVM
        {
            get
            {
                return _AboutPageVM;
            }
            set
            {
                _AboutPageVM = value;
                RaisePropertyChanged("AboutPageVM");
            }
        }

        private ProLinkOptionsViewModel _ProLinkOptionsVM;
        public ProLinkOptionsViewModel ProLinkOptionsVM
        {
            get
            {
                return _ProLinkOptionsVM;
            }
            set
            {
                _ProLinkOptionsVM = value;
                RaisePropertyChanged("ProLinkOptionsVM");
            }
        }

        private FileExplorerViewModel _FileExplorerVM;
        public FileExplorerViewModel FileExplorerVM
        {
            get
            {
                return _FileExplorerVM;
            }
            set
            {
                _FileExplorerVM = value;
                RaisePropertyChanged("FileExplorerVM");
            }
        }

        private string _SettingsTxt;
        public string SettingsTxt
        {
            get
            {
                return _SettingsTxt;
            }
            set
            {
                _SettingsTxt = value;
                RaisePropertyChanged("SettingsTxt");
            }
        }

        private string _BackBtnTxt;
        public string BackBtnTxt
        {
            get
            {
                return _BackBtnTxt;
            }
            set
            {
                _BackBtnTxt = value;
                RaisePropertyChanged("BackBtnTxt");
            }
        }

        /// <summary>
        /// The child view models are created first and each resolves its own services from the
        /// container. ResourceProvider must be assigned before ApplyLabels runs.
        /// </summary>
        public SettingsViewModel(IProLinkContainer proLinkContainer, ClientNDDADevice device, bool isDeviceConnected)
        {
            AboutPageVM = new AboutPageViewModel(proLinkContainer);
            ProLinkOptionsVM = new ProLinkOptionsViewModel(proLinkContainer);
            FileExplorerVM = new FileExplorerViewModel(proLinkContainer.Resolve<IResourceProvider>(), device, isDeviceConnected, true, true);
            ResourceProvider = proLinkContainer.Resolve<IResourceProvider>();
             ApplyLabels();

            // Removing the handler before adding it keeps it attached at most once, so each
            // language change refreshes these labels a single time.
            ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;

        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        /// <summary>
        /// Re-reads the header and back-button strings. It runs at construction and after every
        /// language change.
        /// </summary>
        private void ApplyLabels()
        {
            SettingsTxt = ResourceProvider.GetString("Settings");
            BackBtnTxt = ResourceProvider.GetString("BackTxt");
        }

    }
}
