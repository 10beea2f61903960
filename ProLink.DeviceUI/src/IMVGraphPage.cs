namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interface contains methods for MV graph page
    /// </summary>
    public interface IMVGraphPage
    {
        /// <summary>
        /// Show the status.
        /// </summary>
        /// <param name="isSyncCompleted">When set to true syn of enty tbl data with completed</param>
        /// <param name="current">Number of data has been syced</param>
        /// <param name="total">Total no of items to be synced</param>
        void ShowStatus(bool isSyncCompleted, int current, int total);
    }
}
