/*
 * Defines the string keys used to name the navigation targets for measurement-confidence views.
 * These cover overall status, alerts, meter, process and tools pages. Several values differ from
 * their constant names, for example TYPE_MCTEMP is "MCTemperature" and TYPE_MCMULTIPHASEFS_STATUS
 * is "MCMultiPhaseFS". Compare against the value, not the name.
 */
namespace ProLink.Controls
{
    /// <summary>
    /// These are const fields, so their values are copied into every assembly that uses them at
    /// compile time. Changing a value requires rebuilding those assemblies.
    /// </summary>
    public class SMVNavigationTypes
    {
        #region Constants
        public const string TYPE_MCOVERALL_STATUS = "MCOverallStatus";
        public const string TYPE_MCALERTS = "MCAlerts";
        public const string TYPE_MCACTIVE_ALERTS = "MCActiveAlerts";
        public const string TYPE_MCINACTIVE_ALERTS = "MCInActiveAlerts";
        public const string TYPE_MCALERT_ARCHIVE = "MCAlertsArchive";
        public const string TYPE_MCMETER_STATUS = "MCMeterStatus";
        public const string TYPE_MCMETER_VERIFICATION = "MCMeterVerification";
        public const string TYPE_MCCOATING_DETECTION = "MCCoatingDetection";
        public const string TYPE_MCELECTRONICS = "MCElectronics";
        public const string TYPE_MCTRANSMITTER = "MCTransmitter";
        public const string TYPE_MCCORE_PROCESSOR = "MCCoreProcessor";
        public const string TYPE_MCSENSOR = "MCSensor";
        public const string TYPE_MCTUBES= "MCTubes";
        public const string TYPE_MCCCOILS = "MCCoils";
        public const string TYPE_MCMAGNETS = "MCMagnets";
        public const string TYPE_MCRTDTEMP = "MCRTDTemp";
        public const string TYPE_MCPROCESS_STATUS = "MCProcessStatus";
        public const string TYPE_MCFLOW_STATUS = "MCFlowStatus";
        public const string TYPE_MCMULTIPHASEFS_STATUS = "MCMultiPhaseFS";
        public const string TYPE_MCFLOW_RANGE = "MCFlowRange";
        public const string TYPE_MCZERO = "MCZero";
        public const string TYPE_MCPRESSURE = "MCPressure";
        public const string TYPE_MCDENSITY_STATUS = "MCDensityStatus";
        public const string TYPE_MCMULTIPHASEDS_STATUS = "MCMultiPhaseDS";
        public const string TYPE_MCTEMP = "MCTemperature";
        public const string TYPE_MCTOOLS = "MCTools";
        #endregion

    }
}
