/*
 * Gathers a device's display settings from one settings file. It owns the process-variable and
 * curve-label settings objects and hands out gauge, commissioning-wizard and batching-wizard
 * settings on request, all pointed at the same path. Initialize must run before any property read,
 * since it opens the file for this object and for both owned children.
 */
namespace ProLink.Core
{
    public class DeviceSettings : SettingsBase
    {
        string _LanguageType = string.Empty;
        
        #region Constructor
        
        public DeviceSettings()
        {
            ProcessVariableSettings = new ProcessVariableWidgetSettings();
            CurveLabels = new CMCurveLabels();
        }

        /// <summary>
        /// The base call comes first because it sets _Path, which the two child initializations
        /// then reuse.
        /// </summary>
        public override void Initialize(string path)
        {
            base.Initialize(path);
            ProcessVariableSettings.Initialize(_Path);
            CurveLabels.Initialize(_Path);
        }

        #endregion

        #region Properties

        public string DisplayType
        {
            get
            {
                return GetValue("General", "DisplayType", "Analog");
            }
            set
            {
                // The old value comes through the getter, so a missing key compares as Analog.
                // Assigning Analog then writes the key but raises no event.
                string lastValue = DisplayType;

                SetValue("General", "DisplayType", value);

                if (lastValue != value)
                {
                    OnPropertyChanged("DisplayType");
                }

            }
        }

        /// <summary>
        /// Kept in memory only and never written to the file; it starts as an empty string in each
        /// new instance.
        /// </summary>
        public string LanguageType
        {
            get
            {
                return _LanguageType;
            }
            set
            {
                string lastValue = LanguageType;
                _LanguageType = value;

                if (lastValue != value)
                {
                    OnPropertyChanged("LanguageType");
                }

            }
        }

        #endregion

       /// <summary>
       /// Each call builds and initializes a new object over the same file, with name as its
       /// section, so the caller never gets a cached instance.
       /// </summary>
       public GaugeSettings GetGuageSettings(string name)
       {
         GaugeSettings guagedisplaySettings= new GaugeSettings(_Path, name);
         guagedisplaySettings.Initialize(_Path);
         return guagedisplaySettings;
       }

       public CWSettings GetCommissioningWizardSettings(string name)
       {
           CWSettings cWSettings= new CWSettings(_Path, name);
           cWSettings.Initialize(_Path);
           return cWSettings;
       }

       public BatchingWizardSettings GetBatchingWizardSettings(string name)
       {
           BatchingWizardSettings cbwizardSettings = new BatchingWizardSettings(_Path, name);
           cbwizardSettings.Initialize(_Path);
           return cbwizardSettings;
       }

       public ProcessVariableWidgetSettings ProcessVariableSettings{get; set; }
       public CMCurveLabels CurveLabels { get; set; }
    }
}
