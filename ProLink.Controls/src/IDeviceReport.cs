using ProLink.Core.UI;

namespace ProLink.Controls
{
    /// <summary>
    /// Interface for device report classes
    /// </summary>
    public interface IDeviceReport
    {
        /// <summary>
        /// The device context
        /// </summary>
        IDeviceContext Context { get; set; }

        /// <summary>
        /// Retrieves the data from the device, and reorganizes it to prepare for writing.
        /// </summary>
        void Process();

        /// <summary>
        /// Checks that the processed data is valid for writing after process finished
        /// </summary>
        bool PrepareToOutput();

        /// <summary>
        /// Writes the processed data
        /// </summary>
        void Output();

        /// <summary>
        /// Releases resources for data so memory can be reclaimed
        /// </summary>
        void Cleanup();
    }
}
