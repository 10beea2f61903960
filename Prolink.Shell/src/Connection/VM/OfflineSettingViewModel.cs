/*
 * View model for the offline settings popup. It holds five toggles copied from ProLinkSettings,
 * localized labels, and the available languages with the current one's name. Only when it is given
 * a container, the constructor copies the stored settings into the toggles, fills the labels from
 * the resolved resource provider, then loads the languages and picks the current one. Changing a
 * toggle stores nothing until the save command writes all five back to ProLinkSettings and shows a
 * confirmation. Cancel calls NavigationExtension.PopPopupAsync without writing anything. The file
 * explorer and about commands have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using AlertPopup.Extensions;
using ProLink;
using ProLink.Controls;
using ProLink.Core;
using Xamarin.Forms;
namespace Prolink.Shell.Connection.VM
{
    public class OfflineSettingViewModel : BaseViewModel
    {
        /// <summary>
        /// The constructor resolves the resource provider from this container. When it is null,
        /// every property keeps its default and no languages are loaded.
        /// </summary>
        private IProLinkContainer _container;
        /// <summary>
        /// Stays null when there is no container or it resolves nothing, and ApplyLabels is skipped
        /// in that case.
        /// </summary>
        IResourceProvider ResourceProvider;
        private bool _IsEnableInventoryTotalsReset;
        /// <summary>
        /// Bound toggle. Setting it only notifies the view; ProLinkSettings changes only in
        /// SaveSettingsClicked.
        /// </summary>
        public bool IsEnableInventoryTotalsReset
        {
            get { return _IsEnableInventoryTotalsReset; }
            set { _IsEnableInventoryTotalsReset = value; RaisePropertyChanged("IsEnableInventoryTotalsReset"); }
        }
        private bool _IsTubeStiffnessGraph;
        public bool IsTubeStiffnessGraph
        {
            get { return _IsTubeStiffnessGraph; }
            set { _IsTubeStiffnessGraph = value; RaisePropertyChanged("IsTubeStiffnessGraph"); }
        }
        private bool _IsTubeStiffnessConfidenceIntervals;
        public bool IsTubeStiffnessConfidenceIntervals
        {
            get { return _IsTubeStiffnessConfidenceIntervals; }
            set
            {
                _IsTubeStiffnessConfidenceIntervals = value; RaisePropertyChanged("IsTubeStiffnessConfidenceIntervals");
            }
        }
        private bool _IsCustomerSignature;
        public bool IsCustomerSignature
        {
            get { return _IsCustomerSignature; }
            set
            {
                _IsCustomerSignature = value; RaisePropertyChanged("IsCustomerSignature");
            }
        }
        private bool _IsWitnessSignature;
        public bool IsWitnessSignature
        {
            get { return _IsWitnessSignature; }
            set
            {
                _IsWitnessSignature = value; RaisePropertyChanged("IsWitnessSignature");
            }
        }

        private List<ApplicationLanguage> _LanguageList;
        /// <summary>
        /// LoadLanguages assigns the langList instance itself here, not a copy.
        /// </summary>
        public List<ApplicationLanguage> LanguageList
        {
            get { return _LanguageList; }
            set { _LanguageList = value; RaisePropertyChanged("LanguageList"); }
        }
        /// <summary>
        /// LoadLanguages appends to this list without clearing it. It is called once per instance,
        /// from the constructor through UpdateCurrentlanguage.
        /// </summary>
        List<ApplicationLanguage> langList = new List<ApplicationLanguage>();
        private string _Selectedlanguage;
        /// <summary>
        /// Holds the Name of the language whose Code matches ProLinkSettings.Language, not the
        /// code. It stays null when no entry matches.
        /// </summary>
        public string Selectedlanguage
        {
            get { return _Selectedlanguage; }
            set { _Selectedlanguage = value; RaisePropertyChanged("Selectedlanguage"); }
        }
        //Labels 
        private string _LblResetinventoriesFromDisplay;
        public string LblResetinventoriesFromDisplay
        {
            get { return _LblResetinventoriesFromDisplay; }
            set { _LblResetinventoriesFromDisplay = value; RaisePropertyChanged("LblResetinventoriesFromDisplay"); }
        }
        private string _SaveText;
        public string SaveText
        {
            get { return _SaveText; }
            set { _SaveText = value; RaisePropertyChanged("SaveText"); }
        }
        private string _CancelText;
        public string CancelText
        {
            get { return _CancelText; }
            set { _CancelText = value; RaisePropertyChanged("CancelText"); }
        }
        private string _AboutText;
        public string AboutText
        {
            get { return _AboutText; }
            set { _AboutText = value; RaisePropertyChanged("AboutText"); }
        }
        private string _FileExplorerText;
        public string FileExplorerText
        {
            get { return _FileExplorerText; }
            set { _FileExplorerText = value; RaisePropertyChanged("FileExplorerText"); }
        }
        private string _LblTubeStiffnessGraph;
        public string LblTubeStiffnessGraph
        {
            get { return _LblTubeStiffnessGraph; }
            set
            {
                _LblTubeStiffnessGraph = value;
                RaisePropertyChanged("LblTubeStiffnessGraph");
            }
        }
        private string _LblTubeStiffnessConfidenceIntervals;
        public string LblTubeStiffnessConfidenceIntervals
        {
            get { return _LblTubeStiffnessConfidenceIntervals; }
            set
            {
                _LblTubeStiffnessConfidenceIntervals = value;
                RaisePropertyChanged("LblTubeStiffnessConfidenceIntervals");
            }
        } 
        private string _LblCustomerSignaturet;
        /// <summary>
        /// The backing field is named differently, but the notification uses the property name
        /// "LblCustomerSignature", which is what the binding listens for.
        /// </summary>
        public string LblCustomerSignature
        {
            get { return _LblCustomerSignaturet; }
            set
            {
                _LblCustomerSignaturet = value;
                RaisePropertyChanged("LblCustomerSignature");
            }
        }
        private string _LblWitnessSignature;
        public string LblWitnessSignature
        {
            get { return _LblWitnessSignature; }
            set
            {
                _LblWitnessSignature = value;
                RaisePropertyChanged("LblWitnessSignature");
            }
        }
        // Command
        public ICommand SaveCommandCommand { get { return new Command(SaveSettingsClicked); } }
        /// <summary>
        /// Each get builds a new Command. Cancel calls PopPopupAsync without awaiting it and writes
        /// no toggle back, so unsaved changes are lost.
        /// </summary>
        public ICommand CancelCommandCommand { get { return new Command(() => { NavigationExtension.PopPopupAsync(true); }); } }
        /// <summary>
        /// Executing these two commands does nothing.
        /// </summary>
        public ICommand FileExplorerCommandCommand { get { return new Command(() => {  }); } }
        public ICommand AboutCommandCommand { get { return new Command(() => {  }); } }
        public OfflineSettingViewModel(IProLinkContainer container)
        {
            _container = container;
            // A null container skips all loading, including the language list.
            if (_container != null)
            {
                ResourceProvider = _container.Resolve<IResourceProvider>();
                // Each setter raises PropertyChanged, so the view shows the stored values straight
                // away.
                IsEnableInventoryTotalsReset = ProLinkSettings.EnableInventoryTotalsReset;
                IsTubeStiffnessGraph = ProLinkSettings.TubeStiffnessGraph;
                IsTubeStiffnessConfidenceIntervals = ProLinkSettings.TubeStiffnessConfidenceIntervals;
                IsCustomerSignature = ProLinkSettings.CustomerSignature;
                IsWitnessSignature = ProLinkSettings.WitnessSignature;
                // Labels need the provider, but the language lookup below runs either way.
                if (ResourceProvider != null)
                    ApplyLabels();
                UpdateCurrentlanguage();
            }
        }
        /// <summary>
        /// Uses async void because Command wraps an Action. All five settings are written before
        /// the message box is awaited.
        /// </summary>
        async void SaveSettingsClicked()
        {
            ProLinkSettings.EnableInventoryTotalsReset = IsEnableInventoryTotalsReset;
            ProLinkSettings.TubeStiffnessGraph = IsTubeStiffnessGraph;
            ProLinkSettings.TubeStiffnessConfidenceIntervals = IsTubeStiffnessConfidenceIntervals;
            ProLinkSettings.CustomerSignature = IsCustomerSignature;
            ProLinkSettings.WitnessSignature = IsWitnessSignature;
            // The confirmation text is a fixed English string, not taken from ResourceProvider.
            await MessageBox.ProlinkMessageBox.Show("Setting has been saved Successfully");
        }
        /// <summary>
        /// Turns every node of the internationalization handler's root iterator into an
        /// ApplicationLanguage. For a node with code="de" and no label attribute, GetAttribute
        /// gives Code "de" and Label "" (empty, not null).
        /// </summary>
        void LoadLanguages()
        {
            try
            {
                InternalizationXmlHandler xmlHandler = InternalizationXmlHandler.Singleton;
                if (xmlHandler != null)
                {
                    System.Xml.XPath.XPathNodeIterator allLangs = xmlHandler.GetRootIterator();
                    if (allLangs != null)
                    {
                        while (allLangs.MoveNext())
                        {
                            ApplicationLanguage l = new ApplicationLanguage
                            {
                                Name = allLangs.Current.GetAttribute("name", ""),
                                Code = allLangs.Current.GetAttribute("code", ""),
                                Label = allLangs.Current.GetAttribute("label", ""),
                                WarningMessage = allLangs.Current.GetAttribute("warningMessage", ""),
                                OKButtonLabel = allLangs.Current.GetAttribute("okButtonLabel", "")
                            };
                            // Entries keep the XML order, and duplicates are not filtered.
                            langList.Add(l);
                        }
                        // Assigned once after the loop, so the view gets a single LanguageList
                        // notification.
                        LanguageList = langList;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. langList may then hold entries added
                // before the failure, and LanguageList may never be set.
                log.Error("Exception occured while loading LanguageSettings.xml file", ex);
            }
        }
        /// <summary>
        /// Loads the languages, then finds the current one. ForEach does not stop at a match, so if
        /// two entries share the stored code, the later one's Name wins. With codes "en" and "de"
        /// and a stored "de", the Name of the "de" entry is selected.
        /// </summary>
        void UpdateCurrentlanguage()
        {
            LoadLanguages();
            string currentLanguageCode = ProLinkSettings.Language;
            langList.ForEach(L => {
                if (L.Code == currentLanguageCode)
                {
                    Selectedlanguage = L.Name;
                }
            });
        }
        /// <summary>
        /// Log entries from this class go under the ProLinkOptions type's logger.
        /// </summary>
        private static readonly PLog.ILog log = PLog.LogManager.GetLogger(typeof(Connection.Pages.ProLinkOptions));
        /// <summary>
        /// Needs ResourceProvider to be non-null; the constructor checks this first. File Explorer
        /// and About are fixed English strings, not localized.
        /// </summary>
        void ApplyLabels()
        {
            LblResetinventoriesFromDisplay = ResourceProvider.GetString("ResetInventoriesfromProlinkIII");
            SaveText = ResourceProvider.GetString("SaveButton");
            CancelText = ResourceProvider.GetString("Cancel");
            LblTubeStiffnessGraph = ResourceProvider.GetString("TubeStiffnessGraph");
            LblTubeStiffnessConfidenceIntervals = ResourceProvider.GetString("TubeStiffnessConfidenceIntervals");
            LblCustomerSignature = ResourceProvider.GetString("CustomerSignature");
            LblWitnessSignature = ResourceProvider.GetString("WitnessSignature");
            FileExplorerText = "File Explorer";
            AboutText = "About";
        }
    }
}
