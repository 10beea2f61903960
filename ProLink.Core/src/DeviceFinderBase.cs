/*
 * Base class for finders that collect device identities for a connection. Initialize stores the
 * connection properties and marks a search as running. Derived classes add results through
 * AddDeviceList and AddErrors, and callers poll IsInProgress, GetDeviceList, GetCurrentPollDevice
 * and GetErrors. Stop only raises a flag for derived code to check. Apart from the constructor,
 * nothing in this class resets _IsInProgress or empties the device and error collections between
 * searches.
 */
namespace ProLink.Core {
    /// <summary>
    /// Represents a base class for Device Finders, which can search or otherwise retrieve device identifiers for 
    /// a given communications medium.
    /// </summary>
    public class DeviceFinderBase {
        /// <summary>
        /// Starts idle with empty device and error collections, so the getters return empty
        /// collections rather than null before any search.
        /// </summary>
        public DeviceFinderBase() {
            this.IsStop = false;
            this._IsInProgress = false;
            this._DeviceList = new DeviceIdentifierList();

            this.ErrorCollection = new DiagnosticInfoCollection();
        }
        
        protected string _CurrentPollDevice;
        public virtual string GetCurrentPollDevice() {
            return this._CurrentPollDevice;
        }//GetCurrentPollDeviceList

        public virtual bool IsInProgress() {
            return this._IsInProgress;
        }//GetDeviceSearchState

        /// <summary>
        /// Clears any earlier Stop request but keeps devices and errors gathered by a previous
        /// search.
        /// </summary>
        public virtual void Initialize(NamedProperties connectionProperties) {
            this.ConnectionProperties = connectionProperties;
            this._IsInProgress = true;
            this.IsStop = false; 
        }//Initialize

        protected bool IsStop { get; set; }

        protected DeviceIdentifierList _DeviceList;
        public virtual DeviceIdentifierList GetDeviceList() {
            return this._DeviceList;
        }//GetDeviceList

        public NamedProperties ConnectionProperties { get; set; }
        
        public bool _IsInProgress { get; set; }
        
        /// <summary>
        /// Only sets IsStop for a derived search loop to observe, and leaves _IsInProgress
        /// unchanged.
        /// </summary>
        public virtual void Stop() {
            this.IsStop = true;
        }//Stop

        public int TimeRemaining { get; set; }

        public DiagnosticInfoCollection ErrorCollection { get;  set;}

        /// <summary>
        /// Rejects a null identity through Guard before adding it.
        /// </summary>
        protected void AddDeviceList(DeviceIdentity deviceIdentifier) {
            ProLink.Core.Util.Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");
            this._DeviceList.Add(deviceIdentifier);
        }

        public DiagnosticInfoCollection GetErrors() {
            return this.ErrorCollection;
        }

        protected void AddErrors(DiagnosticInfo diagnosticInfo) {
            this.ErrorCollection.Add(diagnosticInfo);
        }
    }//class
}
