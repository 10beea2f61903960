/*
 * Log session control contract: it takes LogSessionStatusCode updates and read results with an
 * update count, reports errors as a bool, and is keyed by a Guid.
 */
using System;



namespace ProLink.Controls
{
    public interface ILogSesionControl
    {
        void Initialize();
        void UpdateSessionStatus(LogSessionStatusCode status);

        bool GetLogErrorStatus();
        Guid SessionID { get; set; }

        void UpdateReadData(LogVariableCollection resultCollection, int noOfUpdate);
    }
}
