using Prolink.Shell.Connection.LocalizationResources;

namespace Prolink.Shell.Connection.Enumerations
{
    /// <summary>
    /// Specify if connected to physical modem or simulated modem.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// The simulation.
        /// </summary>
        Simulation,
        /// <summary>
        /// The physical.
        /// </summary>
        Physical,
    }
}
