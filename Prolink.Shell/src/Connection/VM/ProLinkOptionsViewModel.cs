/*
 * Binds an options screen to the persisted ProLinkSettings values (aliased P) and to a language
 * list read from the internationalization XML. On construction it resolves services from the
 * container, subscribes to LanguageChanged and applies localized labels. It then loads the
 * languages, picks the one matching P.Language and copies each persisted flag and the saved
 * orientation into bindable properties. The user edits those properties; Save uses
 * SettingsModified to compare them with P, writes any differences back and changes the language
 * live only if the selection changed. oldLang, updated by the SelectedLanguage setter, is the
 * state that links selection to Save.
 */
using System;
using System.Text;
using PLog;
using System.Collections.ObjectModel;
using ProLink.Core;
using System.Windows.Input;
using System.Xml.XPath;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ProLink.Core.Client.Connection;
using ProLink.Controls;
using P = ProLink.Core.ProLinkSettings;
using ProLink.Core.Localization;
using ProLink.Controls.Enum;

namespace Prolink.Shell.Connection.VM
{
    public class ProLinkOptionsViewModel : BaseViewModel, IProLinkOprtions
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ProLinkOptionsViewModel));

        private string title;
        private IProLinkContainer container;

        private IResourceProvider resourceProvider;
        private ILicenseService licenseService;
        private IEventAggregator _eventAggregator;
        private IConnectionService _connectionService;
        /// <summary>
        /// The language that was selected just before the most recent assignment to
        /// SelectedLanguage. Save reads it to decide whether a live language switch is needed.
        /// </summary>
        private ApplicationLanguage oldLang;

        #region Bindable Properties

        /// <summary>
        /// LoadLanguages adds to this collection in place, so the setter below, including its
        /// default-selection step, runs only when a whole new collection is assigned.
        /// </summary>
        private ObservableCollection<ApplicationLanguage> _LangList = new ObservableCollection<ApplicationLanguage>();
        public ObservableCollection<ApplicationLanguage> LangList
        {
            get
            {
                return _LangList;
            }
            set
            {
                _LangList = value;
                // Assigning a non-empty list selects its first entry. This also moves the previous
                // selection into oldLang.
                if (value != null && value.Count > 0)
                {
                    SelectedLanguage = value[0];  // For initial default value

                }
                RaisePropertyChanged("LangList");
            }
        }

        private ApplicationLanguage _SelectedLanguage;
        public ApplicationLanguage SelectedLanguage
        {
            get
            {
                return _SelectedLanguage;
            }
            set
            {
                // The previous value is captured before it is overwritten. Assigning the same
                // object twice therefore makes oldLang equal to the current selection.
                oldLang = _SelectedLanguage;
                _SelectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
            }
        }

        private string _ResetinventoriesFromDisplayText = string.Empty;
        public string ResetinventoriesFromDisplayText
        {
            get
            {
                return _ResetinventoriesFromDisplayText;
            }
            set
            {
                _ResetinventoriesFromDisplayText = value;
                RaisePropertyChanged("ResetinventoriesFromDisplayText");
            }
        }

        private string _TSGraphText = string.Empty;
        public string TSGraphText
        {
            get
            {
                return _TSGraphText;
            }
            set
            {
                _TSGraphText = value;
                RaisePropertyChanged("TSGraphText");
            }
        }

        private string _TSConfidenceText = string.Empty;
        public string TSConfidenceText
        {
            get
            {
                return _TSConfidenceText;
            }
            set
            {
                _TSConfidenceText = value;
                RaisePropertyChanged("TSConfidenceText");
            }
        }

        private string _CSDefaultText = string.Empty;
        public string CSDefaultText
        {
            get
            {
                return _CSDefaultText;
            }
            set
            {
                _CSDefaultText = value;
                RaisePropertyChanged("CSDefaultText");
            }
        }

        private string _WitnessSignText = string.Empty;
        public string WitnessSignText
        {
            get
            {
                return _WitnessSignText;
            }
            set
            {
                _WitnessSignText = value;
                RaisePropertyChanged("WitnessSignText");
            }
        }

        private string _TxtLandScape = string.Empty;
        public string TxtLandScape
        {
            get
            {
                return _TxtLandScape;
            }
            set
            {
                _TxtLandScape = value;
                RaisePropertyChanged("TxtLandScape");
            }
        }

        private string _TxtDefault = string.Empty;
        public string TxtDefault
        {
            get
            {
                return _TxtDefault;
            }
            set
            {
                _TxtDefault = value;
                RaisePropertyChanged("TxtDefault");
            }
        }

        private string _TxtPortrait = string.Empty;
        public string TxtPortrait
        {
            get
            {
                return _TxtPortrait;
            }
            set
            {
                _TxtPortrait = value;
                RaisePropertyChanged("TxtPortrait");
            }
        }

        private string _TxtOrientationSettings = string.Empty;
        public string TxtOrientationSettings
        {
            get
            {
                return _TxtOrientationSettings;
            }
            set
            {
                _TxtOrientationSettings = value;
                RaisePropertyChanged("TxtOrientationSettings");
            }
        }

        private string _AdvancedSettings;
        public string AdvancedSettings
        {
            get
            {
                return _AdvancedSettings;
            }
            set
            {
                _AdvancedSettings = value;
                RaisePropertyChanged("AdvancedSettings");
            }
        }

        private string _EnableLdOptimization;
        public string EnableLdOptimization
        {
            get
            {
                return _EnableLdOptimization;
            }
            set
            {
                _EnableLdOptimization = value;
                RaisePropertyChanged("EnableLdOptimization");
            }
        }

        private string _EnableAlertSimulation;
        public string EnableAlertSimulation
        {
            get
            {
                return _EnableAlertSimulation;
            }
            set
            {
                _EnableAlertSimulation = value;
                RaisePropertyChanged("EnableAlertSimulation");
            }
        }


        /// <summary>
        /// The checkbox fields start from the persisted settings when the object is created, and
        /// ProLinkOptions_Loaded copies the same settings in again through the properties.
        /// </summary>
        private bool _IsResetinventoriesFromDisplayChecked = ProLinkSettings.EnableInventoryTotalsReset;
        public bool IsResetinventoriesFromDisplayChecked
        {
            get
            {
                return _IsResetinventoriesFromDisplayChecked;
            }
            set
            {
                _IsResetinventoriesFromDisplayChecked = value;
                RaisePropertyChanged("IsResetinventoriesFromDisplayChecked");
            }
        }

        private bool _IsTSGraphChecked = ProLinkSettings.TubeStiffnessGraph;
        public bool IsTSGraphChecked
        {
            get
            {
                return _IsTSGraphChecked;
            }
            set
            {
                _IsTSGraphChecked = value;
                RaisePropertyChanged("IsTSGraphChecked");
            }
        }

        private bool _IsTSConfidenceChecked = ProLinkSettings.TubeStiffnessConfidenceIntervals;
        public bool IsTSConfidenceChecked
        {
            get
            {
                return _IsTSConfidenceChecked;
            }
            set
            {
                _IsTSConfidenceChecked = value;
                RaisePropertyChanged("IsTSConfidenceChecked");
            }
        }

        private bool _IsCSDefaultChecked = ProLinkSettings.CustomerSignature;
        public bool IsCSDefaultChecked
        {
            get
            {
                return _IsCSDefaultChecked;
            }
            set
            {
                _IsCSDefaultChecked = value;
                RaisePropertyChanged("IsCSDefaultChecked");
            }
        }

        private bool _IsWitnessSignChecked = ProLinkSettings.WitnessSignature;
        public bool IsWitnessSignChecked
        {
            get
            {
                return _IsWitnessSignChecked;
            }
            set
            {
                _IsWitnessSignChecked = value;
                RaisePropertyChanged("IsWitnessSignChecked");
            }
        }

        private bool _IsEnableLdOptimization = ProLinkSettings.IsLDOptimizationEnabled;
        public bool IsEnableLdOptimization
        {
            get
            {
                return _IsEnableLdOptimization;
            }
            set
            {
                _IsEnableLdOptimization = value;
                RaisePropertyChanged("IsEnableLdOptimization");
            }
        }

        private bool _IsEnableAlertSimulation = ProLinkSettings.IsAlertSimulationEnabled;
        public bool IsEnableAlertSimulation
        {
            get
            {
                return _IsEnableAlertSimulation;
            }
            set
            {
                _IsEnableAlertSimulation = value;
                RaisePropertyChanged("IsEnableAlertSimulation");
            }
        }

        private string _SMVReportSettings;
        public string SMVReportSettings
        {
            get
            {
                return _SMVReportSettings;
            }
            set
            {
                _SMVReportSettings = value;
                RaisePropertyChanged("SMVReportSettings");
            }
        }

        private string _GeneralGrpLabel;
        public string GeneralGrpLabel
        {
            get
            {
                return _GeneralGrpLabel;
            }
            set
            {
                _GeneralGrpLabel = value;
                RaisePropertyChanged("GeneralGrpLabel");
            }
        }

        private string _SaveButton;
        public string SaveButton
        {
            get
            {
                return _SaveButton;
            }
            set
            {
                _SaveButton = value;
                RaisePropertyChanged("SaveButton");
            }
        }

        /// <summary>
        /// Save sets this to false whether or not anything was written. Nothing shown here sets it
        /// back to true.
        /// </summary>
        private bool _SaveBtnEnabled;
        public bool SaveBtnEnabled
        {
            get
            {
                return _SaveBtnEnabled;
            }
            set
            {
                _SaveBtnEnabled = value;
                RaisePropertyChanged("SaveBtnEnabled");
            }
        }

        /// <summary>
        /// Stored as an enum but persisted as its ToString() name. SettingsModified and
        /// SaveOrientation both compare or write that string form.
        /// </summary>
        private Orientation _SavedOrientation;
        public Orientation SavedOrientation
        {
            get
            {
                return _SavedOrientation;
            }
            set
            {
                _SavedOrientation = value;
                RaisePropertyChanged("SavedOrientation");
            }
        }

        #endregion

        #region Bindable Commands

        /// <summary>
        /// Each read builds a new Command that calls Save.
        /// </summary>
        public ICommand SaveClickedCommand
        {
            get
            {
                return new Command(() =>
                {
                    Save();
                });
            }
        }
        #endregion

        #region ctor

        /// <summary>
        /// Resolve is called on the container directly here, so the container must be non-null. The
        /// event aggregator is resolved before the load step runs.
        /// </summary>
        public ProLinkOptionsViewModel(IProLinkContainer proLinkContainer)
        {
            Container = proLinkContainer;
            _eventAggregator = container.Resolve<IEventAggregator>();
            ProLinkOptions_Loaded();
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

        #region Private Methods

        /// <summary>
        /// Writes settings only when at least one bound value differs from what is stored. Save
        /// does not reload anything afterwards, so the bound values are already the ones persisted.
        /// </summary>
        public void Save()
        {
            if (SettingsModified())
            {
                // The language is written and switched unless a previous selection exists with the
                // same Name. For example, changing from a language named "English" to one named
                // "Deutsch" switches, and reselecting "English" does not. A null oldLang always
                // counts as a change.
                if (!(oldLang != null && SelectedLanguage.Name == oldLang.Name))
                {
                    P.Language = SelectedLanguage.Code;
                    try
                    {
                        // Setting LanguageChange on the provider is expected to raise
                        // LanguageChanged, which re-runs ApplyLabels here and in the other view
                        // models that subscribe. A failure is only logged, so the new code stays
                        // stored in P.Language even if the live switch fails.
                        ResourceProvider.LanguageChange = SelectedLanguage.Code;
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occured on Fly Language Changed", ex);
                    }
                }
                // The success toast is shown before the flags are written. Its text is read from
                // the provider after any language switch, so it appears in the new language.
                DependencyService.Get<IToast>().ShowMessage(ResourceProvider.GetString("SavedSuccessfullyMsg"), ToastLength.Long);
                P.EnableInventoryTotalsReset = IsResetinventoriesFromDisplayChecked;
                P.TubeStiffnessGraph = IsTSGraphChecked;
                P.TubeStiffnessConfidenceIntervals = IsTSConfidenceChecked;
                P.CustomerSignature = IsCSDefaultChecked;
                P.WitnessSignature = IsWitnessSignChecked;
                P.IsLDOptimizationEnabled = IsEnableLdOptimization;
                P.IsAlertSimulationEnabled = IsEnableAlertSimulation;
                SaveOrientation();
            }
            SaveBtnEnabled = false;
        }

        /// <summary>
        /// Compares every persisted option with its bound counterpart and returns true at the first
        /// difference. The language is compared by Code and the orientation by its enum name.
        /// SelectedLanguage must be non-null when this runs.
        /// </summary>
        public bool SettingsModified()
        {
            if (P.EnableInventoryTotalsReset != IsResetinventoriesFromDisplayChecked ||
                P.TubeStiffnessGraph != IsTSGraphChecked ||
                P.TubeStiffnessConfidenceIntervals != IsTSConfidenceChecked ||
                P.CustomerSignature != IsCSDefaultChecked ||
                P.WitnessSignature != IsWitnessSignChecked ||
                P.IsLDOptimizationEnabled != IsEnableLdOptimization ||
                P.IsAlertSimulationEnabled != IsEnableAlertSimulation ||
                P.Language != SelectedLanguage.Code ||
                P.SavedOrientation != SavedOrientation.ToString())
                return true;
            return false;
        }

        /// <summary>
        /// The order matters here. Labels are applied first, then languages are loaded and the
        /// current one selected, and only then are the flags and orientation copied from P so the
        /// bindings show the stored state.
        /// </summary>
        private void ProLinkOptions_Loaded()
        {
            if (Container != null)
            {
                ResourceProvider = Container.Resolve<IResourceProvider>();
                _connectionService = Container.Resolve<IConnectionService>();
                // Unlike the other view models, this one subscribes without first unsubscribing.
                // Dispose(true) is what removes the handler.
                ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            }

            if (ResourceProvider != null)
            {
                ApplyLabels();
            }

            // Entries are appended to the existing LangList, so calling this again would add every
            // language a second time.
            LoadLanguages();

            var currentLanguageCode = P.Language;

            // For the entry whose Code matches P.Language, this writes that entry's Name into the
            // object already referenced by SelectedLanguage. It does not replace the selection.
            LangList.ForEach(L =>
            {
                if (L.Code == currentLanguageCode)
                {
                    SelectedLanguage.Name = L.Name;
                }
            });

            IsResetinventoriesFromDisplayChecked = P.EnableInventoryTotalsReset;
            IsTSGraphChecked = P.TubeStiffnessGraph;
            IsTSConfidenceChecked = P.TubeStiffnessConfidenceIntervals;
            IsCSDefaultChecked = P.CustomerSignature;
            IsWitnessSignChecked = P.WitnessSignature;
            IsEnableLdOptimization = P.IsLDOptimizationEnabled;
            IsEnableAlertSimulation = P.IsAlertSimulationEnabled;
            // If the stored string does not name an Orientation value, TryParse leaves result at
            // default(Orientation), the enum member with value 0.
            Orientation result;
            Enum.TryParse<Orientation>(P.SavedOrientation, out result);
            SavedOrientation = result;
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        /// <summary>
        /// Each element the root iterator yields becomes one ApplicationLanguage built from its
        /// attributes. A missing attribute yields an empty string. The entry whose code equals
        /// P.Language becomes the selection. Any exception stops loading and keeps the entries
        /// already added.
        /// </summary>
        private void LoadLanguages()
        {
            try
            {
                XPathNodeIterator iterator = InternalizationXmlHandler.Singleton.GetRootIterator();
                while (iterator.MoveNext())
                {
                    var appLang = new ApplicationLanguage
                    {
                        Name = iterator.Current.GetAttribute("name", ""),
                        Code = iterator.Current.GetAttribute("code", ""),
                        Label = iterator.Current.GetAttribute("label", ""),
                        WarningMessage = iterator.Current.GetAttribute("warningMessage", ""),
                        OKButtonLabel = iterator.Current.GetAttribute("okButtonLabel", ""),
                    };

                    LangList.Add(appLang);
                    if (appLang.Code == P.Language)
                    {
                        // Selecting here sets oldLang to the previously selected entry, which is
                        // null for the first match.
                        SelectedLanguage = appLang;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occured while loading LanguageSettings.xml file", ex);
            }
        }

        /// <summary>
        /// Re-reads every label from the resource provider. It runs at load time and on each
        /// LanguageChanged event.
        /// </summary>
        private void ApplyLabels()
        {
            AdvancedSettings = ResourceProvider.GetString("AdvancedSettings");
            EnableLdOptimization = ResourceProvider.GetString("EnableOptimization");
            EnableAlertSimulation = ResourceProvider.GetString("EnableAlertSimulation");
            TitleText = ResourceProvider.GetString("ProLinkIIIOptions");
            ResetinventoriesFromDisplayText = ResourceProvider.GetString("ResetInventoriesfromProlinkIII");
            TSGraphText = ResourceProvider.GetString("TubeStiffnessGraph");
            TSConfidenceText = ResourceProvider.GetString("TubeStiffnessConfidenceIntervals");
            CSDefaultText = ResourceProvider.GetString("CustomerSignature");
            WitnessSignText = ResourceProvider.GetString("WitnessSignature");
            SMVReportSettings = ResourceProvider.GetString("SMVReportSettings");
            GeneralGrpLabel = ResourceProvider.GetString("General");
            SaveButton = ResourceProvider.GetString("SaveButton");
            TxtLandScape = ResourceProvider.GetString("LandScapeTxt");
            TxtPortrait = ResourceProvider.GetString("PortraitTxt");
            TxtDefault = ResourceProvider.GetString("DefaultTxt");
            TxtOrientationSettings = ResourceProvider.GetString("OrientationSettingsTxt");
            LanguageTxt = ResourceProvider.GetString("Language");
        }

        /// <summary>
        /// Persists the enum name, for example "Portrait" for a value of that name, which
        /// ProLinkOptions_Loaded later parses back.
        /// </summary>
        private void SaveOrientation()
        {
            ProLinkSettings.SavedOrientation = SavedOrientation.ToString();
        }

        private string _LanguageTxt = string.Empty;
        public string LanguageTxt
        {
            get
            {
                return _LanguageTxt;
            }
            set
            {
                _LanguageTxt = value;
                RaisePropertyChanged("LanguageTxt");
            }
        }


        /// <summary>
        /// Passing true detaches the LanguageChanged handler so the provider no longer calls into
        /// this instance. Passing false does nothing.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            }
        }

        #endregion
    }

    /// <summary>
    /// One entry of the language list, filled from the attributes of one element in the
    /// internationalization XML. Code is the value stored in P.Language and passed to the resource
    /// provider.
    /// </summary>
    public class ApplicationLanguage
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Label { get; set; }
        public string WarningMessage { get; set; }
        public string OKButtonLabel { get; set; }
    }

    public class SmvFormat
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }
}
