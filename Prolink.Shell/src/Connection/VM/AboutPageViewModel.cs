/*
 * Builds the text of an About screen and keeps it in step with the active UI language. The
 * constructor stores the container, resolves the resource provider from it and subscribes to its
 * LanguageChanged event, then fills every bindable label once through ApplyLabels. Each later
 * language change re-runs ApplyLabels, so all labels are re-read from the provider and rebound.
 * The version and build lines come from assembly version numbers. The license line depends on
 * LicenseService, which a caller must assign for it to appear. The one command opens a license
 * popup page.
 */
using System;
using System.Text;
using System.Windows.Input;
using AlertPopup.Extensions;
using Prolink.Shell.Connection.Pages;
using ProLink.Core;
using PLog;
using System.Reflection;

namespace Prolink.Shell.Connection.VM
{
    /// <summary>
    /// About Page View Model
    /// </summary>
    public class AboutPageViewModel : BaseViewModel, IProLinkOprtions
    {
        #region Private Members
        static readonly ILog log = LogManager.GetLogger(typeof(AboutPageViewModel));
        private string title;
        private IProLinkContainer container;

        private IResourceProvider resourceProvider;
        private ILicenseService licenseService;
        #endregion

        #region Bindable Properties

        /// <summary>
        /// Holds the two-line version and build string composed in ApplyLabels. Each bindable
        /// property in this region raises PropertyChanged under its own name, so bound labels
        /// refresh whenever ApplyLabels reassigns them.
        /// </summary>
        private string _BuildText = string.Empty;
        public string BuildText
        {
            get
            {
                return _BuildText;
            }
            set
            {
                _BuildText = value;
                RaisePropertyChanged("BuildText");
            }
        }

        private string _WarnText = string.Empty;
        public string WarnText
        {
            get
            {
                return _WarnText;
            }
            set
            {
                _WarnText = value;
                RaisePropertyChanged("WarnText");
            }
        }

        private string _LicenseText = string.Empty;
        public string LicenseText
        {
            get
            {
                return _LicenseText;
            }
            set
            {
                _LicenseText = value;
                RaisePropertyChanged("LicenseText");
            }
        }

        private string _VersionText = string.Empty;
        public string VersionText
        {
            get
            {
                return _VersionText;
            }
            set
            {
                _VersionText = value;
                RaisePropertyChanged("VersionText");
            }
        }

        private string _CopyRightText = string.Empty;
        public string CopyRightText
        {
            get
            {
                return _CopyRightText;
            }
            set
            {
                _CopyRightText = value;
                RaisePropertyChanged("CopyRightText");
            }
        }

        private string _ZenbeLioText = string.Empty;
        public string ZenbeLioText
        {
            get
            {
                return _ZenbeLioText;
            }
            set
            {
                _ZenbeLioText = value;
                RaisePropertyChanged("ZenbeLioText");
            }
        }

        private string _RightsReservedText = string.Empty;
        public string RightsReservedText
        {
            get
            {
                return _RightsReservedText;
            }
            set
            {
                _RightsReservedText = value;
                RaisePropertyChanged("RightsReservedText");
            }
        }

        #endregion

        #region Bindable Commands

        /// <summary>
        /// A new Command wrapping LicenseLableClicked is created on every read of this property, so
        /// binding sources get a fresh instance each time.
        /// </summary>
        public ICommand LicenseLableClickedCommand
        {
            get
            {
                return new Xamarin.Forms.Command(LicenseLableClicked);
            }
        }

        #endregion

        #region ctor
        /// <summary>
        /// Container must be assigned before AboutProLinkIII_Loaded runs, because that method
        /// resolves the resource provider from it.
        /// </summary>
        public AboutPageViewModel(IProLinkContainer proLinkContainer)
        {
            Container = proLinkContainer;
            AboutProLinkIII_Loaded();
        }
        #endregion

        #region Public Interface
        public string TitleText
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged("TitleText");
            }
        }

        public IProLinkContainer Container
        {
            get { return container; }
            set
            {
                container = value;
            }
        }

        public IResourceProvider ResourceProvider
        {
            get
            {
                return resourceProvider;
            }
            set
            {
                resourceProvider = value;
            }
        }

        public ILicenseService LicenseService
        {
            get
            {
                return licenseService;
            }
            set
            {
                licenseService = value;
            }
        }
        #endregion

        #region handler
        private void AboutProLinkIII_Loaded()
        {
            // When no container is given, ResourceProvider stays unset, and ApplyLabels still
            // needs it for every label.
            if (container != null)
            {
                ResourceProvider = container.Resolve<IResourceProvider>();
                // Unsubscribing before subscribing keeps the handler attached at most once, so one
                // language change never triggers duplicate label refreshes.
                ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            }

            ApplyLabels();
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        private void ApplyLabels()
        {
            // GetCallingAssembly reports the assembly of the method that called ApplyLabels; both
            // of its callers are members of this class.
            Version Version = Assembly.GetCallingAssembly().GetName().Version;
            string BuildVersion = Version.ToString(4);
            // The two resource strings are joined with a line break and used as one format string,
            // with major, minor, build and revision passed in that order as arguments 0 to 3.
            string Build = string.Format(ResourceProvider.GetString("VersionInfo") + "\r\n" + ResourceProvider.GetString("BuildInfo"), Version.Major, Version.Minor, Version.Build, Version.Revision);
            string version = string.Empty;
            version = ResourceProvider.GetString("ProlinkIIIVersion") +" "+ Version.Major.ToString() + "." + Version.Minor.ToString();
            // The suffix is added only when LicenseService has been assigned. A licensed product
            // appends the resource looked up by the product type's name, and an unlicensed one
            // appends the "NoLicense" text.
            if (licenseService != null)
            {
                if (licenseService.IsLicensed())
                {
                    version += " ";
                    version += ResourceProvider.GetString(licenseService.ProductType.ToString());
                }
                else
                {
                    version += " ";
                    version += ResourceProvider.GetString("NoLicense");
                }
            }

            TitleText = ResourceProvider.GetString("AboutProlinkIII");
            BuildText = Build;
            WarnText = ResourceProvider.GetString("WarnText");
            LicenseText = ResourceProvider.GetString("LicenseText");
            VersionText = version;
            CopyRightText = ResourceProvider.GetString("CopyRight");
            ZenbeLioText = ResourceProvider.GetString("ZenbeLio");
            RightsReservedText = ResourceProvider.GetString("RightsReserved");
        }

        private void LicenseLableClicked(object obj)
        {
            // Opens the license page as a popup. The returned task is not awaited, so the command
            // returns straight away.
            NavigationExtension.PushPopupAsync(new Prolink.Shell.Connection.Pages.LicensePage(), true);
        }

        #endregion
    }
}
